/*
 * Carries a device status snapshot of two version numbers and four indices, serialized to a fixed
 * 18-byte little-endian layout. ToBytes and FromBytes use the same field order, and both size
 * methods return the constant Size.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 2 + 4 + 2*2 + 2*4 = 18 bytes, matching the six fields in write order.
        /// </summary>
        public const int Size = sizeof(UInt16) + sizeof(UInt32) + 2 * sizeof(UInt16) + 2 * sizeof(UInt32);

        private UInt16 _paramsVersion;
        private UInt32 _structureVersion;
        private UInt16 _readIndex;
        private UInt16 _writeIndex;
        private UInt32 _recordIndex;
        private UInt32 _fileIndex;

        /// <summary>
        /// Leaves all fields at zero; fill them through the setters or FromBytes.
        /// </summary>
        public StatusPacket()
        {
        }

        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }
        public UInt32 StructureVersion
        {
            get { return _structureVersion; }
            set { _structureVersion = value; }
        }
        public UInt16 ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }
        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }
        public UInt32 RecordIndex
        {
            get { return _recordIndex; }
            set { _recordIndex = value; }
        }
        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            // Buffer capacity starts at Size, and each Write appends its value in little-endian
            // order.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The order ParamsVersion, StructureVersion, ReadIndex, WriteIndex, RecordIndex,
                // FileIndex must stay identical to FromBytes, or the two sides disagree on every
                // field after the change.
                bw.Write(ParamsVersion);
                bw.Write(StructureVersion);
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(RecordIndex);
                bw.Write(FileIndex);

                bw.Flush();
                byte[] result = ms.GetBuffer();
                return result;
            }
        }
        public void FromBytes(byte[] data)
        {
            // Size is fetched before the null test; it is a constant, so that order does not
            // matter.
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only short input is rejected: a 17-byte array fails, while a 20-byte array passes
            // and its last two bytes are not read.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _paramsVersion);
                Packets.ReadFromReader(br, ref _structureVersion);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _recordIndex);
                Packets.ReadFromReader(br, ref _fileIndex);
            }
        }

        #endregion
    }
}
