using TalsaTix.Communications;
namespace TalsaTix.Communications
{
    /// <summary>
    /// GetSize gives the size of a built packet, while GetSizeFromBytes reads it from raw bytes;
    /// FromBytes and ToBytes are expected to round-trip.
    /// </summary>
    public interface IPacket
    {
        /// <summary>
        /// Adatcsomag méretének visszaadása
        /// </summary>
        /// <returns>Csomag mérete</returns>
        int GetSize();

        /// <summary>
        /// Adatcsomag méretének megállapítása bájt tömbből
        /// </summary>
        /// <returns>Csomag mérete</returns>
        int GetSizeFromBytes();

        /// <summary>
        /// Csomag tartalmának visszaadása bájt tömbként
        /// </summary>
        /// <returns>Csomag tartalma</returns>
        byte[] ToBytes();

        /// <summary>
        /// Csomag feltöltése bájt tömbből
        /// </summary>
        /// <param name="data">Adat</param>
        void FromBytes(byte[] data);
    }
}
