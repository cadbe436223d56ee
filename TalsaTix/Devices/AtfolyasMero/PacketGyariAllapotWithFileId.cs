/*
 * Fixed 20-byte packet made of an 8-byte text marker built from "DEFAULT" and three little-endian
 * uint values: record id, record index and file index. It is built on the constructor's values,
 * serialized with ToBytes, and can be refilled from bytes with FromBytes, which uses the same
 * field order.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        #region Constants
        /// <summary>
        /// 8 marker bytes + 3 × 4 uint bytes = 20.
        /// </summary>
        public const int SIZE = 20;
        #endregion

        #region Variables
        private byte[] _default;
        private uint _recordId;
        private uint _recordIndex;
        private uint _fileIndex;
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor takes the file id last, which matches the position of FileIndex on the
        /// wire.
        /// </summary>
        public PacketGyariAllapotWithFileId(uint rekordId, uint recordIndex, uint fileId)
        {
            this.RecordId = rekordId;
            // The seven-character marker is converted by Packets.GetBytesFromString with a length
            // of 8, so the array's size is what gives the packet its 20 bytes.
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            this.RecordIndex = recordIndex;
            this.FileIndex = fileId;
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
        public uint RecordIndex
        {
            get
            {
                return _recordIndex;
            }
            set
            {
                _recordIndex = value;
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

        #region IPaketcs
        public int GetSize()
        {
            return SIZE;
        }
        public int GetSizeFromBytes()
        {
            return SIZE;
        }
        /// <summary>
        /// The output is only 20 bytes long if Default still holds 8 bytes. A different array
        /// assigned through the setter changes the output's length and layout.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_default);
                writer.Write(_recordId);
                writer.Write(_recordIndex);
                writer.Write(_fileIndex);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Fields are read in the order they are written, and the marker is read into the existing
        /// _default array through Packets.ReadFromReader.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _default);
                Packets.ReadFromReader(reader, ref _recordId);
                Packets.ReadFromReader(reader, ref _recordIndex);
                Packets.ReadFromReader(reader, ref _fileIndex);
            }
        }
        #endregion
    }
}
