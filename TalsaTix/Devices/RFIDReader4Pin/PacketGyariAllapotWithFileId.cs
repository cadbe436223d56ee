/*
 * Builds an outgoing 16-byte request: an 8-byte field made from the text "DEFAULT", then a record
 * id and a file index, each a little-endian UInt32. It only serializes; FromBytes throws
 * NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        /// <summary>
        /// 8 bytes of request text plus two 4-byte values.
        /// </summary>
        public const int SIZE = 16;

        private Byte[] _default;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        /// <summary>
        /// Takes the record id first and the file id second, the reverse of PacketInicWithFileId's
        /// constructor. Both packets still put the record id before the file index on the wire.
        /// </summary>
        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }

        #region Public Properties

        /// <summary>
        /// Kérés: "DEFAULT"
        /// </summary>
        public Byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        /// <summary>
        /// Paraméter rekord id, amire reset-elünk
        /// </summary>
        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #endregion

        #region Interface Members
        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The wire order is the text, then _recordId, then _fileIndex.
                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_fileIndex);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
