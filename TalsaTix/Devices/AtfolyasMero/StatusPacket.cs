/*
 * Holds the fields of a status message from the device and converts them to and from a fixed
 * 18-byte buffer. ToBytes writes the six properties in a set order, and FromBytes reads them back
 * in that same order after checking the buffer length. GetSize and GetSizeFromBytes both return
 * the constant Size, so the packet length never depends on its contents.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Státusz üzenet MCU -tól
    /// </summary>
    public class StatusPacket:IPacket
    {
        /// <summary>
        /// The layout is 2 + 4 + 2 + 2 + 4 + 4 = 18 bytes: ParamsVersion, StructureVersion,
        /// ReadIndex, WriteIndex, RecordIndex, FileIndex.
        /// </summary>
        public const int Size = 18;
        /// <summary>
        /// BaseSize holds the same 18 as Size, but GetSize and GetSizeFromBytes return Size. If the
        /// layout changes, both constants must change together.
        /// </summary>
        public const int BaseSize = 18;

        /// <summary>
        /// FromBytes passes these backing fields by ref to Packets.ReadFromReader. C# cannot pass a
        /// property by ref, so these must stay plain fields.
        /// </summary>
        private ushort _paramsVersion;
        private uint _structureVersion;
        /// <summary>
        /// ReadIndex and WriteIndex are 16-bit values, so on the wire they range from 0 to 65535.
        /// </summary>
        private ushort _readIndex;
        private ushort _writeIndex;

        private uint _recordIndex;
        private uint _fileIndex;

        public StatusPacket()
        {
        }

        public ushort ParamsVersion
        {
            get
            {
                return _paramsVersion;
            }
            set
            {
                _paramsVersion = value;
            }
        }
        public uint StructureVersion
        {
            get
            {
                return _structureVersion;
            }
            set
            {
                _structureVersion = value;
            }
        }
        public ushort ReadIndex
        {
            get
            {
                return _readIndex;
            }
            set
            {
                _readIndex = value;
            }
        }
        public ushort WriteIndex
        {
            get
            {
                return _writeIndex;
            }
            set
            {
                _writeIndex = value;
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

        public int GetSize()
        {
            return Size;
        }
        public int GetSizeFromBytes()
        {
            return Size;
        }
        /// <summary>
        /// Fields are written little-endian in the layout order. Reordering them breaks
        /// compatibility with the device.
        /// </summary>
        public byte[] ToBytes()
        {
            // The capacity is exactly 18 and exactly 18 bytes are written, so GetBuffer returns an
            // array of length 18. If a field grew without Size changing, the stream would
            // reallocate and GetBuffer would return a longer array padded with zeros.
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
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Only the first 18 bytes are read. Extra trailing bytes are ignored.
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
                // The read order here must match the write order in ToBytes field for field.
                // Otherwise the values shift into the wrong properties.
                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _structureVersion);
                Packets.ReadFromReader(reader, ref _readIndex);
                Packets.ReadFromReader(reader, ref _writeIndex);

                Packets.ReadFromReader(reader, ref _recordIndex);
                Packets.ReadFromReader(reader, ref _fileIndex);
            }
        }
    }
}
