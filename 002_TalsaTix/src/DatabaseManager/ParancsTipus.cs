namespace TalsaTix.DatabaseManager
{
    /// <summary>
    /// PARANCS.KOD values that the database manager itself queues. The row EszkozRepository writes when a
    /// device is registered carries KOD 0, which the device classes pass over (they act on Kod > 0).
    /// </summary>
    public enum ParancsTipus
    {
        PARANCS_TIPUS_ESZKOZ_HOZZA_ADAS = 0,
    }
}
