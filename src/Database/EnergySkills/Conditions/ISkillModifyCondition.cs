namespace MW2.Database.EnergySkills.Conditions {

    /// <summary>
    /// Marks the info a skill activation or deactivation condition is created from (SkillModifyConditionInfoBase).
    /// </summary>
    public interface ISkillModifyCondition {
    }

}
