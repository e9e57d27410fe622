namespace MW2.Database {

    /// <summary>
    /// Marks a database record stored as an asset (DatabaseItemBase).
    /// </summary>
    public interface IDatabaseItem {
    }

}
