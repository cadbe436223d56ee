namespace TalsaTix.Devices.ALLEDEXUvegvizsgalo
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class ALLEDEXUvegvizsgaloDeviceType
    {
        public const int ID = 3;
    }
}
