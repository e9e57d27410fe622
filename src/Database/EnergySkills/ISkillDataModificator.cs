namespace MW2.Database.EnergySkills {

    /// <summary>
    /// Marks a component that rewrites skill data (SkillDataModificatorBase).
    /// </summary>
    public interface ISkillDataModificator {
    }

}
