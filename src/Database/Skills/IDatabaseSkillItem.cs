namespace MW2.Database.Skills {

    /// <summary>
    /// Marks an element of a skill of the older skill system (SkillInfoElementBase).
    /// </summary>
    public interface IDatabaseSkillItem {
    }

}
