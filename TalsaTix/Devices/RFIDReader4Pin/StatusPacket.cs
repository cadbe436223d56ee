/*
 * Carries the reader's status as a fixed 26-byte record: a 16-bit parameter version followed by
 * six 32-bit values, namely the write and read file indexes and four table versions. ToBytes
 * writes the fields with BinaryWriter in declaration order, and FromBytes reads them back in the
 * same order. The two field lists and the split offset that StatusExtendedPacket uses must
 * therefore stay aligned.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class StatusPacket : IPacket
    {
        #region Konstansok

        /// <summary>
        /// 2 bytes for ParamsVersion plus 6 × 4 for the UInt32 fields. StatusExtendedPacket
        /// hard-codes this 26 when it splits its input.
        /// </summary>
        public const int Size = 26; // (2 + 6 * 4) bájt

        #endregion

        #region Privát adattagok

        private UInt16 _paramsVersion;
        /// <summary>
        /// Wire offsets: ParamsVersion at 0-1, WriteFileIndex at 2-5, ReadFileIndex at 6-9, then
        /// the four table versions at 10, 14, 18 and 22.
        /// </summary>
        private UInt32 _writeFileIndex;
        private UInt32 _readFileIndex;
        private UInt32 _bentlevoTablaVerzio;
        private UInt32 _kartyaTablaVerzio;
        private UInt32 _kartyaCsoportTablaVerzio;
        private UInt32 _kartyaIndexTablaVerzio;

        #endregion

        #region Konstruktorok

        public StatusPacket()
        {
        }

        #endregion

        #region Properties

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

        #endregion

        #region Interface Members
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
                // Written little-endian with no padding. For example, ParamsVersion 0x0102 becomes
                // 02 01, and the next field starts at byte 2.
                bw.Write(ParamsVersion);
                bw.Write(WriteFileIndex);
                bw.Write(ReadFileIndex);
                bw.Write(BentlevoTablaVerzio);
                bw.Write(KartyaTablaVerzio);
                bw.Write(KartyaCsoportTablaVerzio);
                bw.Write(KartyaIndexTablaVerzio);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 26 bytes is rejected. Longer input is accepted, and bytes past 26
            // are ignored.
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The reads must follow the same field order as ToBytes, or every value after the
                // first mismatch shifts.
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
