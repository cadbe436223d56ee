namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// A log entry with no fields of its own: DBNaploRekordSpec stores its raw payload (Adat) as hex.
    /// </summary>
    public interface ISpecPacket : ILog
    {
    }
}
