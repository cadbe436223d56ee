/*
 * Encodes and decodes the device status packet, which has six little-endian fields: two version
 * numbers, a read index and a write index, a record index and a file index. ToBytes always writes
 * all six fields (Size). FromBytes needs only the first five (BaseSize) and reads FileIndex only
 * when more bytes follow. StatusBasePacket is created in the constructor but is not part of the
 * bytes read or written here.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Kullancs2
{
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 2 + 4 + 2 + 2 + 4 + 4 = 18 bytes for all six fields; BaseSize drops the 4-byte
        /// FileIndex, giving 14.
        /// </summary>
        public const int Size = 18;
        public const int BaseSize = 14;

        private ushort _paramsVersion = 0;
        private uint _structureVersion = 0;
        private ushort _readIndex = 0;
        private ushort _writeIndex = 0;
        private uint _recordIndex = 0;
        private uint _fileIndex = 0;

        public StatusPacket()
        {
            StatusBasePacket = new Kullancs2StatusBasePacket();
        }

        public ushort ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        public uint StructureVersion
        {
            get { return _structureVersion; }
            set { _structureVersion = value; }
        }

        public ushort ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }

        public ushort WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        public uint RecordIndex
        {
            get { return _recordIndex; }
            set { _recordIndex = value; }
        }

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        public Kullancs2StatusBasePacket StatusBasePacket { get; set; }

        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// This is the minimum length FromBytes accepts, not the size ToBytes produces.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(ParamsVersion);
                writer.Write(StructureVersion);
                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(RecordIndex);
                writer.Write(FileIndex);

                writer.Flush();

                // The six writes fill the 18-byte initial capacity exactly, so the returned
                // internal array is 18 bytes long.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int actualBaseSize = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < actualBaseSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _structureVersion);
                Packets.ReadFromReader(reader, ref _readIndex);
                Packets.ReadFromReader(reader, ref _writeIndex);
                Packets.ReadFromReader(reader, ref _recordIndex);
                // A 14-byte input leaves _fileIndex at its previous value rather than resetting
                // it.
                if (data.Length > actualBaseSize)
                    Packets.ReadFromReader(reader, ref _fileIndex);
            }
        }
    }
}
