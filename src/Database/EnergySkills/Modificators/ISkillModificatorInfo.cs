namespace MW2.Database.EnergySkills.Modificators {

    /// <summary>
    /// Marks the info a skill modificator is created from (SkillModificatorInfoBase).
    /// </summary>
    public interface ISkillModificatorInfo {
    }

}
