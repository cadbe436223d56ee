/*
 * Holds a terminal status record of seven fixed fields: a 16-bit parameter version followed by six
 * 32-bit values, which are the write and read file indexes and four table versions. ToBytes and
 * FromBytes handle the fields in the same order, so any field added or moved must change in both
 * methods and in Size.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 2 bytes for ParamsVersion plus 6 times 4 bytes for the UInt32 fields gives 26.
        /// StatusExtendedPacket also uses this value to split its input.
        /// </summary>
        public const int Size = 26;
        #region Fields
        /// <summary>
        /// Encoded offsets: ParamsVersion at 0, WriteFileIndex at 2, ReadFileIndex at 6,
        /// BentlevoTablaVerzio at 10, KartyaTablaVerzio at 14, KartyaCsoportTablaVerzio at 18 and
        /// KartyaIndexTablaVerzio at 22.
        /// </summary>
        private UInt16 _paramsVersion;
        private UInt32 _writeFileIndex;
        private UInt32 _readFileIndex;
        private UInt32 _bentlevoTablaVerzio;
        private UInt32 _kartyaTablaVerzio;
        private UInt32 _kartyaCsoportTablaVerzio;
        private UInt32 _kartyaIndexTablaVerzio;

        #endregion //Fields
        #region Constructor

        public StatusPacket()
        {

        }

        #endregion //Constructor

        #region Methods

        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        public UInt32 WriteFileIndex
        {
            get { return _writeFileIndex; }
            set { _writeFileIndex = value; }
        }

        public UInt32 ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        public UInt32 BentlevoTablaVerzio
        {
            get { return _bentlevoTablaVerzio; }
            set { _bentlevoTablaVerzio = value; }
        }

        public UInt32 KartyaTablaVerzio
        {
            get { return _kartyaTablaVerzio; }
            set { _kartyaTablaVerzio = value; }
        }

        public UInt32 KartyaCsoportTablaVerzio
        {
            get { return _kartyaCsoportTablaVerzio; }
            set { _kartyaCsoportTablaVerzio = value; }
        }

        public UInt32 KartyaIndexTablaVerzio
        {
            get { return _kartyaIndexTablaVerzio; }
            set { _kartyaIndexTablaVerzio = value; }
        }

        public Int32 GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                // The write order fixes the offsets listed at the fields. ReadFileIndex, for
                // example, always lands at byte 6.
                writer.Write(ParamsVersion);
                writer.Write(WriteFileIndex);
                writer.Write(ReadFileIndex);
                writer.Write(BentlevoTablaVerzio);
                writer.Write(KartyaTablaVerzio);
                writer.Write(KartyaCsoportTablaVerzio);
                writer.Write(KartyaIndexTablaVerzio);

                writer.Flush();
                // Exactly 26 bytes are written into a stream created with a capacity of 26, so the
                // returned buffer is 26 bytes long.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Any input of 26 bytes or more is accepted, and only the first 26 bytes are read.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);
                // The reads follow the same field order as ToBytes, so each value comes from the
                // offset it was written to.
                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _writeFileIndex);
                Packets.ReadFromReader(reader, ref _readFileIndex);
                Packets.ReadFromReader(reader, ref _bentlevoTablaVerzio);
                Packets.ReadFromReader(reader, ref _kartyaTablaVerzio);
                Packets.ReadFromReader(reader, ref _kartyaCsoportTablaVerzio);
                Packets.ReadFromReader(reader, ref _kartyaIndexTablaVerzio);
            }
        }

        #endregion //Methods
    }
}
