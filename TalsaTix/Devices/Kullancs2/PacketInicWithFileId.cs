/*
 * Builds and parses a 13-byte INIC message with two unsigned 32-bit values after a five-byte tag
 * made from "INIC": the record index at offset 5 and the file index at offset 9. ToBytes and
 * FromBytes read and write in that same order. Both follow the same null check, length check and
 * stream pattern as the single-index INIC message.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public partial class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// 5-byte "INIC" tag plus record index and file index: 5 + 4 + 4 = 13.
        /// </summary>
        public const int SIZE = 13;
        #region Construct

        /// <summary>
        /// The constructor takes the file index first, but the message writes the record index
        /// first.
        /// </summary>
        public PacketInicWithFileId(UInt32 fileIndex, UInt32 rekordIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            _recordIndex = rekordIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The tag is written as raw bytes with no length prefix, so only a five-byte array keeps
        /// both indexes at their offsets and the output at SIZE.
        /// </summary>
        byte[] _inic;
        public byte[] Inic
        {
            get { return _inic; }
            set
            {
                _inic = value;
            }
        }

        UInt32 _recordIndex;
        public UInt32 RecordIndex
        {
            get { return _recordIndex; }
            set
            {
                _recordIndex = value;
            }
        }

        UInt32 _fileIndex;
        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set
            {
                _fileIndex = value;
            }
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return SIZE; }

        public int GetSizeFromBytes() { return SIZE; }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input under 13 bytes throws before any field is touched, and extra trailing bytes
            // are ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                _inic = reader.ReadBytes(5);
                _recordIndex = reader.ReadUInt32();
                // The file index comes from offsets 9-12, so bytes 07 00 00 00 there give 7.
                _fileIndex = reader.ReadUInt32();
            }
        }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_inic);
                // The record index goes before the file index on the wire.
                bw.Write(_recordIndex);
                bw.Write(_fileIndex);

                
                bw.Flush();
                // Returns the stream's own array, which matches GetSize when the tag is five
                // bytes.
                return ms.GetBuffer();
            }
        }

        #endregion

        #endregion

    }
}
