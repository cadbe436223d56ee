namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Program modul sorrendje.
    /// </summary>
    public enum ProgramModul
    {
        /// <summary>
        /// Spacing of 1000 gives each module room for its own sub-values, and the value also sets
        /// the module order.
        /// </summary>
        RENDSZER = 0,
        NYOMKOVETO = 1000,
        BELEPTETO = 2000,
        ERTESITESEK = 3000,
    }
}
