namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Egy bejárt útvonal minősítése.
    /// </summary>
    public enum BejartUtvonalAllapotTipus : int
    {
        /// <summary>
        /// Starts at 1, so 0 is not a defined rating.
        /// </summary>
        Teljesitve = 1,
        Idotullepes = 2,
        Hianyos = 3,
        RosszSorrend = 4,
    }
}
