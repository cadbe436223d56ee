/*
 * Fixed 26-byte device status: a 2-byte parameter version followed by six 4-byte values, all
 * little-endian. The six are the write and read file indexes and four table versions. ToBytes and
 * FromBytes use the same field order, and StatusExtendedPacket uses Size to split its input
 * between this packet and the full status part.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class StatusPacket
        : IPacket
    {
        /// <summary>
        /// 2 bytes for ParamsVersion plus six uints of 4 bytes each; StatusExtendedPacket reads
        /// exactly this many bytes for this part.
        /// </summary>
        public const int Size = 26;
        #region Member
        private ushort _paramsVersion;
        private uint _writeFileIndex;
        private uint _readFileIndex;
        private uint _bentlevoTablaVerzio;
        private uint _kartyaTablaVerzio;
        private uint _kartyaCsoportTablaVerzio;
        private uint _kartyaIndexTablaVerzio;
        #endregion
        #region Constructors
        public StatusPacket()
        {
        }
        #endregion
        #region Properties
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
        public uint WriteFileIndex
        {
            get
            {
                return _writeFileIndex;
            }
            set
            {
                _writeFileIndex = value;
            }
        }
        public uint ReadFileIndex
        {
            get
            {
                return _readFileIndex;
            }
            set
            {
                _readFileIndex = value;
            }
        }
        public uint BentlevoTablaVerzio
        {
            get
            {
                return _bentlevoTablaVerzio;
            }
            set
            {
                _bentlevoTablaVerzio = value;
            }
        }
        public uint KartyaTablaVerzio
        {
            get
            {
                return _kartyaTablaVerzio;
            }
            set
            {
                _kartyaTablaVerzio = value;
            }
        }
        public uint KartyaCsoportTablaVerzio
        {
            get
            {
                return _kartyaCsoportTablaVerzio;
            }
            set
            {
                _kartyaCsoportTablaVerzio = value;
            }
        }
        public uint KartyaIndexTablaVerzio
        {
            get
            {
                return _kartyaIndexTablaVerzio;
            }
            set
            {
                _kartyaIndexTablaVerzio = value;
            }
        }
        #endregion
        #region IPacket Member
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Offsets are ParamsVersion 0-1, WriteFileIndex 2-5, ReadFileIndex 6-9,
                // BentlevoTablaVerzio 10-13, KartyaTablaVerzio 14-17, KartyaCsoportTablaVerzio
                // 18-21 and KartyaIndexTablaVerzio 22-25. Reordering these lines changes the wire
                // layout and must be mirrored in FromBytes.
                bw.Write(ParamsVersion);
                // For example, ParamsVersion 3 and WriteFileIndex 1 start the output with 03 00 01
                // 00 00 00.
                bw.Write(WriteFileIndex);
                bw.Write(ReadFileIndex);
                bw.Write(BentlevoTablaVerzio);
                bw.Write(KartyaTablaVerzio);
                bw.Write(KartyaCsoportTablaVerzio);
                bw.Write(KartyaIndexTablaVerzio);

                bw.Flush();
                // Exactly 26 bytes are written into a 26-byte capacity, so the returned buffer has
                // no unused tail.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Extra bytes after offset 25 are accepted and ignored.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Each read must match the width and order of the matching write in ToBytes. All
                // six uints have the same width, so swapping two of these reads would exchange
                // their values without any error.
                Packets.ReadFromReader(br, ref _paramsVersion);
                Packets.ReadFromReader(br, ref _writeFileIndex);
                Packets.ReadFromReader(br, ref _readFileIndex);
                Packets.ReadFromReader(br, ref _bentlevoTablaVerzio);
                Packets.ReadFromReader(br, ref _kartyaTablaVerzio);
                Packets.ReadFromReader(br, ref _kartyaCsoportTablaVerzio);
                Packets.ReadFromReader(br, ref _kartyaIndexTablaVerzio);
            }
        }
        #endregion
    }
}
