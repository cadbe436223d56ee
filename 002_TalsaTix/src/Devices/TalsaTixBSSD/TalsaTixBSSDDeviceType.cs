namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class TalsaTixBSSDDeviceType
    {
        public const int ID = 150;
    }
}
