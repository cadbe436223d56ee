namespace TalsaTix.Communications
{
    /// <summary>
    /// Beérkezett csomag ellenőrzője
    /// </summary>
    public interface IDataValidator
    {
        /// <summary>
        /// Kimenő csomag
        /// </summary>
        byte[] OutputPacket { get; set; }

        /// <summary>
        /// Eredmény csomag
        /// </summary>
        byte[] ResultPacket { get; }

        /// <summary>
        /// Beérkezett csomag ellenőrzése
        /// </summary>
        bool Validate(ReceivedPacket data);
    }
}
