namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Tranzakció állapotát meghatározó enum.
    /// </summary>
    public enum TranzakcioAllapotEnum
    {
        /// <summary>
        /// Folyamatban is 0, so a transaction that was never given a state counts as in progress.
        /// </summary>
        Folyamatban = 0,
        Belepve = 1,
        Kilepve = 2,
        Lezarva = 3,
        Virtualis = 4,
        // database manager: the state DBTranzakcio gives the rows it makes from an event in the middle of a visit
        Event = 5,
    }
}
