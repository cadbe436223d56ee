namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    /// <summary>
    /// Names of the CALNETIAMeteorologiaParameters entries; the constructor adds none, so it has no members yet.
    /// </summary>
    public enum CALNETIAMeteorologiaParameterName
    {
    }
}
