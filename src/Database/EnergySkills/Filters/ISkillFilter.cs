namespace MW2.Database.EnergySkills.Filters {

    /// <summary>
    /// Marks a filter that picks the objects of a skill element (SkillFilterBase).
    /// </summary>
    public interface ISkillFilter {
    }

}
