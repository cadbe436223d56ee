namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Parancs végrehajtása, állapot.
    /// </summary>
    public enum DBParancsAllapot : int
    {
        /// <summary>
        /// NemJottValasz is negative, which sets it apart from the normal states 0 to 2.
        /// </summary>
        NemJottValasz=-24,
        Uj=0,
        Folyamatban=1,
        Elvegezve=2
    }
}
