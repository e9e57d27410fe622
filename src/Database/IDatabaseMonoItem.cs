namespace MW2.Database {

    /// <summary>
    /// Marks a database record stored as a component (DatabaseMonoItemBase).
    /// </summary>
    public interface IDatabaseMonoItem {
    }

}
