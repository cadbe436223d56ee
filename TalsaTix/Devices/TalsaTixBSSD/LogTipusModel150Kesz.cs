namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Stored log types (NAPLO_REKORD LOG_TIPUS) of the TalsaTix BSSD (device type 150) that the
    /// display's log report tells apart. The periodic data are the full-status records: raw
    /// TalsaTixBSSDLogValueTypes.FullStatusPacketInd (20), which LogType's 150 map stores as
    /// LogType.STATUS (20); only these records carry the battery, GSM, supply, distance and
    /// temperature values that the report's chart plots.
    /// </summary>
    public enum LogTipusModel150Kesz
    {
        BSSD_PERIODIKUS_ADATOK = LogType.STATUS,
    }
}
