/*
 * Outgoing-only command packet. It holds a marker built by GetBytesFromString from the text
 * "DEFAULT" with length argument 8, then a record id and a file index as little-endian uints.
 * FromBytes always throws NotSupportedException, so this type can be serialized but not parsed.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketGyariAllapotWithFileId
        : IPacket
    {
        /// <summary>
        /// 8 bytes for the marker plus 4 each for RecordId and FileIndex; this total holds only
        /// while Default stays 8 bytes long.
        /// </summary>
        public const int SIZE = 16;
        #region Member
        private byte[] _default;
        private uint _recordId;
        private uint _fileIndex;
        #endregion
        #region Constructors
        /// <summary>
        /// Takes the record id first and the file id second, the reverse of PacketInicWithFileId's
        /// constructor, though both classes write the record id before the file index.
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            FileIndex = fileId;
        }
        #endregion
        #region Properties
        public byte[] Default
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
            }
        }
        public uint RecordId
        {
            get
            {
                return _recordId;
            }
            set
            {
                _recordId = value;
            }
        }
        public uint FileIndex
        {
            get
            {
                return _fileIndex;
            }
            set
            {
                _fileIndex = value;
            }
        }
        #endregion
        #region IPacket Member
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

                // Example: RecordId 1 and FileIndex 2 put 01 00 00 00 at offsets 8-11 and 02 00 00
                // 00 at offsets 12-15.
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
