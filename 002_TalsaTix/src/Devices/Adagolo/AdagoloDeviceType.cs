namespace TalsaTix.Devices.Adagolo
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class AdagoloDeviceType
    {
        public const int ID = 77;
    }
}
