namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Raw log record types of the BSSD, as its BaseLogPacket picks the payload for them: 1 to 3
    /// reset logs, 7 time setting, 9 (and 6) debug, 20 full status; 4, 5, 6 and 8 store nothing
    /// beyond date and type.
    /// </summary>
    public enum TalsaTixBSSDLogValueTypes
    {
        ResetInd = 1,
        StartInd = 2,
        SleepInd = 3,
        ParameterUpdateInd = 4,
        SettingsUpdateInd = 5,
        ChxStatusInd = 6,
        DatumIdoPontosit = 7,
        GsmStatusInd = 8,
        DebugPacketInd = 9,
        FullStatusPacketInd = 20
    }
}
