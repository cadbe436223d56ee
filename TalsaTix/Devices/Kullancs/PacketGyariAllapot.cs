/*
 * Builds a 12-byte outgoing command: the text DEFAULT in an 8-byte field followed by a record id.
 * The class only serializes, and FromBytes throws NotSupportedException.
 */
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class PacketGyariAllapot : IPacket
    {
        #region Private mezők

        private byte[] _default;
        private uint _recordId;
        #endregion

        #region Konstruktor

        public PacketGyariAllapot(uint rekordId)
        {
            RecordId = rekordId;
            // The text is requested as 8 bytes so that, with the 4-byte uint, the total matches
            // GetSize: 8 + 4 = 12.
            _default = TalsaTix.Communications.Packets.GetBytesFromString("DEFAULT", 8);
        }
        #endregion

        #region IPacket Members

        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public int GetSize()
        {
            return 12;
        }

        public int GetSizeFromBytes()
        {
            return 12;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(_default);
                // BinaryWriter writes the uint as 4 little-endian bytes after the text field.
                bw.Write(_recordId);

                
                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
