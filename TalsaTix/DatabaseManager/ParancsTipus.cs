namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// PARANCS.KOD values that the database manager itself queues. The row EszkozRepository writes when a
    /// device is registered carries KOD 0. The device classes' command passes send every code below 255
    /// to the device as its command byte, so the device gets command 0 at its first connection
    /// (ParkolohelyFigyelo marks every row done unsent, the RTK weather-station base acts on 100058 only).
    /// </summary>
    public enum ParancsTipus
    {
        PARANCS_TIPUS_ESZKOZ_HOZZA_ADAS = 0,
    }
}
