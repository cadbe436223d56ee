namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Entry identifier the reader sends when the entry was made by card alone; the card id then
    /// stands as the identifier.
    /// </summary>
    public enum BelepesiAzonosito : uint
    {
        KARTYA = 0
    }
}
