namespace MW2.Database {

    /// <summary>
    /// Marks a module of a database record, such as the modules of a map (MapModuleBase).
    /// </summary>
    public interface IDatabaseItemModule {
    }

}
