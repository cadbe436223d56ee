namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// ESZKOZ_TIPUS id of the family, as the 001 Parser.cs switch uses it.
    /// </summary>
    public static class AtfolyasMeroDeviceType
    {
        public const int ID = 11;
    }
}
