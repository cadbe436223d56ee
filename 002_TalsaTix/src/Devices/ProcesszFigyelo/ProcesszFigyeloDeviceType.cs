namespace TalsaTix.Devices.ProcesszFigyelo
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class ProcesszFigyeloDeviceType
    {
        public const int ID = 5;
    }
}
