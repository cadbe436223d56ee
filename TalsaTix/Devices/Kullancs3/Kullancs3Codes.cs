namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// PARANCS.KOD values of the Kullancs3 output commands. Command.GetCommand turns each into the
    /// device's output command (80); the first payload byte the device then gets selects the
    /// output and the state.
    /// </summary>
    public enum CustomCommand : uint
    {
        BoostOn = 100010, // Command.RELE_BE
        BoostOff = 100012, // Command.RELE_KI
        ErtesitesekTiltasa = 100014, // Command.OC_BE
        ErtesitesekViszaallitsa = 100016, // Command.OC_KI
    }
}
