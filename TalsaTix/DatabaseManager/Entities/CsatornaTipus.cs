namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A csatorna típusa.
    /// </summary>
    public enum CsatornaTipus : int
    {
        /// <summary>
        /// Rendszer típusú csatorna.
        /// Nincs fizikai másolata ennek a felsoroláseleme, csak technikai célból létezik.
        /// </summary>
        Rendszer = 0,

        /// <summary>
        /// A csatorna egy soros port.
        /// </summary>
        SorosPort = 1,

        /// <summary>
        /// A csatorna egy automatikusan kiosztott TCP/IP.
        /// </summary>
        TCP_IP = 2,

        /// <summary>
        /// A csatorna egy fix IP-s kommunikáció.
        /// </summary>
        FIX_TCP_IP = 3,

        // database manager and server: the names DBCsatorna and FormSzerver use for the two IP channel kinds above
        TCP = 2,
        UDP = 3,
        IPv4 = 2,
        IPv6 = 3,
    }
}
