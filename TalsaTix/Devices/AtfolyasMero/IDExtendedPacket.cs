/*
 * Serializes and parses an identification block: an IDPacketNew followed by seven fixed counters
 * and limits, written with BinaryWriter's little-endian layout. The embedded ID packet's size is
 * added to the fixed 12 bytes, so the size depends on whatever IDPacket currently holds. FromBytes
 * reads the fields in the same order that ToBytes writes them, so any new field must be added at
 * the same position in both.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// IDPacket + további n darab változó.
    /// A változó definiálása olyan, mintha ITF-ből kérdeznénk le:
    /// DFC: 26 41 05 BB BB
    /// </summary>
    public class IDExtendedPacket:IPacket
    {
        #region Constants
        /// <summary>
        /// 2:_maxNaploIndex
        /// + 4:_parancsTablaRekordId
        /// + 1:_dataCount
        /// + 1:_modeCount
        /// + 1:_structureCount
        /// + 1:_structureParameterCount
        /// + 2:_maxDataLength
        /// </summary>
        public const int BaseSize = 2 + 4 + 1 + 1 + 1 + 1 + 2;
        #endregion

        #region Variables
        /// <summary>
        /// Created in the constructor and swapped through the IDPacket setter. GetSize and ToBytes
        /// call into it, so it must not be set to null.
        /// </summary>
        private IDPacketNew _idPacket;
        private ushort _maxNaploIndex;
        private uint _parancsTablaRekordId;
        private byte _dataCount;
        private byte _modeCount;
        private byte _structureCount;
        private byte _structureParameterCount;
        private ushort _maxDataLength;
        #endregion

        #region Constructor
        /// <summary>
        /// The counters start at 0, and only the nested ID packet is created.
        /// </summary>
        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }
        #endregion

        #region Properties
        public IDPacketNew IDPacket
        {
            get
            {
                return _idPacket;
            }
            set
            {
                _idPacket = value;
            }
        }
        public ushort MaxNaploIndex
        {
            get
            {
                return _maxNaploIndex;
            }
            set
            {
                _maxNaploIndex = value;
            }
        }
        public uint ParancsTablaRekordId
        {
            get
            {
                return _parancsTablaRekordId;
            }
            set
            {
                _parancsTablaRekordId = value;
            }
        }
        public byte DataCount
        {
            get
            {
                return _dataCount;
            }
            set
            {
                _dataCount = value;
            }
        }
        public byte ModeCount
        {
            get
            {
                return _modeCount;
            }
            set
            {
                _modeCount = value;
            }
        }
        public byte StructureCount
        {
            get
            {
                return _structureCount;
            }
            set
            {
                _structureCount = value;
            }
        }
        public byte StructureParameterCount
        {
            get
            {
                return _structureParameterCount;
            }
            set
            {
                _structureParameterCount = value;
            }
        }
        public ushort MaxDataLength
        {
            get
            {
                return _maxDataLength;
            }
            set
            {
                _maxDataLength = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Example: if IDPacket.GetSize() returns 20, the whole packet is 12 + 20 = 32 bytes.
        /// </summary>
        public int GetSize()
        {
            return BaseSize + this.IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BaseSize + this.IDPacket.GetSize();
        }

        /// <summary>
        /// The ID packet comes first, then the fields in the order the BaseSize breakdown lists
        /// them: ushort, uint, four bytes and a closing ushort.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(this.IDPacket.ToBytes());
                writer.Write(MaxNaploIndex);
                writer.Write(ParancsTablaRekordId);
                writer.Write(DataCount);
                writer.Write(ModeCount);
                writer.Write(StructureCount);
                writer.Write(StructureParameterCount);
                writer.Write(MaxDataLength);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// The minimum length uses the current IDPacket's size, because it is computed before
        /// anything is read.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // The ID packet is read in place into the existing instance, and the remaining
                // fields continue from where it stopped.
                Packets.ReadFromReader(reader, _idPacket);
                Packets.ReadFromReader(reader, ref _maxNaploIndex);
                Packets.ReadFromReader(reader, ref _parancsTablaRekordId);
                Packets.ReadFromReader(reader, ref _dataCount);
                Packets.ReadFromReader(reader, ref _modeCount);
                Packets.ReadFromReader(reader, ref _structureCount);
                Packets.ReadFromReader(reader, ref _structureParameterCount);
                Packets.ReadFromReader(reader, ref _maxDataLength);
            }
        }
        #endregion
    }
}
