namespace TalsaTix.Devices
{
    /// <summary>
    /// PARANCS.ALLAPOT value the reader devices store for a command that was carried out; the
    /// same value as DBParancsAllapot.Elvegezve.
    /// </summary>
    public enum ParancsAllapot : short
    {
        SIKERES = 2,
        VegrahajtasSikeres = 2,
        RogziotAllapot = 2
    }
}
