namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class CALNETIAMeteorologiaDeviceType
    {
        public const int ID = 96;
    }
}
