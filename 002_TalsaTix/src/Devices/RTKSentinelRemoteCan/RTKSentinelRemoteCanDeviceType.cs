namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class RTKSentinelRemoteCanDeviceType
    {
        public const int ID = 26;
    }
}
