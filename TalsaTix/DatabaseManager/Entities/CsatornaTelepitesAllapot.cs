namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A csatornatelepítés állapota
    /// </summary>
    public enum CsatornaTelepitesAllapot : int
    {
        /// <summary>
        /// Nem ismert a csatorna állapota.
        /// </summary>
        Ismeretlen = 0,

        /// <summary>
        /// A beállítottt soros port nincs megnyitva.
        /// </summary>
        SorosPortNincsMegnyitva = 1,

        /// <summary>
        /// A beállított soros port megnyitva.
        /// </summary>
        SorosPortMegnyitva = 2,

        /// <summary>
        /// Figyeli a beállított port bejövő kéréseit.
        /// </summary>
        TCPPortFigyelve = 3,

        /// <summary>
        /// Nem figyeli a beállított portot.
        /// </summary>
        TCPPortNincsFigyelve = 4,
    }
}
