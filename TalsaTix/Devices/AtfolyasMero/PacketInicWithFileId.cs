/*
 * Fixed 13-byte packet: a 5-byte marker made from "INIC", then a record index and a file index,
 * each a little-endian uint. ToBytes and FromBytes share the field order.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class PacketInicWithFileId : IPacket
    {
        #region Constants
        /// <summary>
        /// 5 marker bytes + 4 + 4 = 13.
        /// </summary>
        public const int SIZE = 13;
        #endregion

        #region Variables
        private byte[] _inic;
        private uint _recordIndex;
        private uint _fileIndex;
        #endregion

        #region Constructor
        /// <summary>
        /// The parameters come file index first, but the bytes put the record index first. Swapping
        /// the arguments would put each value in the other's slot.
        /// </summary>
        public PacketInicWithFileId( uint fileIndex, uint rekordIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            _recordIndex = rekordIndex;
        }
        #endregion

        #region Properties
        public byte[] Inic
        {
            get
            {
                return _inic;
            }
            set
            {
                _inic = value;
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

        #region IPacket
        public int GetSize()
        {
            return SIZE;
        }
        public int GetSizeFromBytes()
        {
            return SIZE;
        }
        /// <summary>
        /// Record index before file index, matching FromBytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(_inic);
                writer.Write(_recordIndex);
                writer.Write(_fileIndex);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _inic);
                Packets.ReadFromReader(reader, ref _recordIndex);
                Packets.ReadFromReader(reader, ref _fileIndex);
            }
        }
        #endregion
    }
}
