/*
 * Local setting keys stored as a byte: card reader serial port name and speed.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum SettingsLocalNev : byte
    {
        KartyaOlvasoSorosPortNev = 1,
        KartyaOlvasoSorosPortSebesseg = 2,
    }
}
