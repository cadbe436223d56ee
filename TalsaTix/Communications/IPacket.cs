/*
 * Binary packet contract: size queries plus ToBytes and FromBytes serialization.
 */
namespace TalsaTix.Communications
{
    public interface IPacket
    {
        #region Methods
        int GetSize();
        int GetSizeFromBytes();
        byte[] ToBytes();
        void FromBytes(byte[] data);
        #endregion Methods
    }
}
