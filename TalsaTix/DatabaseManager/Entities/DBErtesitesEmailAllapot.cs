namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Értesítés email küldésének állapota.
    /// </summary>
    public enum DBErtesitesEmailAllapot : int
    {
        /// <summary>
        /// KuldeniKell is 3, after Elkuldve, so the numbers do not follow the sending order.
        /// </summary>
        NincsKuldve = 0,
        Folyamatban = 1,
        Elkuldve = 2,
        KuldeniKell=3,
    }
}
