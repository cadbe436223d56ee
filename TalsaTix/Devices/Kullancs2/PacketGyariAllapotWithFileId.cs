/*
 * Builds and parses a 20-byte factory-state message that adds a trailing file index to the plain
 * factory-state layout. The only constructor fills all four fields. ToBytes and FromBytes follow
 * the same order: an eight-byte tag made from "DEFAULT", the record id, the record index and the
 * file index, each number an unsigned 32-bit value. FromBytes also replaces the tag with whatever
 * the first eight input bytes hold.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public partial class PacketGyariAllapotWithFileId : IPacket
    {

        /// <summary>
        /// Same as the factory-reset message plus a 32-bit file index: 8 + 4 + 4 + 4 = 20.
        /// </summary>
        public const int SIZE = 20;

        #region Construct

        /// <summary>
        /// The fileId argument is stored as FileIndex and written last.
        /// </summary>
        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 recordIndex, UInt32 fileId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            RecordIndex = recordIndex;
            FileIndex = fileId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must stay 8 bytes long to keep the numeric fields at offsets 8, 12 and 16 and the output
        /// at SIZE.
        /// </summary>
        byte[] _default;
        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        private UInt32 _recordId;
        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        private UInt32 _recordIndex;
        public UInt32 RecordIndex
        {
            get { return _recordIndex; }
            set { _recordIndex = value; }
        }

        private UInt32 _fileIndex;
        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        public int GetSize() { return SIZE; }

        public int GetSizeFromBytes() { return SIZE; }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Shorter input is rejected before any field changes, so a failed parse leaves the
            // object as it was.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                _default = reader.ReadBytes(8);
                _recordId = reader.ReadUInt32();
                _recordIndex = reader.ReadUInt32();
                // Read from offsets 16-19, and input beyond 20 bytes is ignored.
                _fileIndex = reader.ReadUInt32();
            }
        }
        #endregion

        #region IPacket belső implementáció

        #region To-From Bytes

        /// <summary>
        /// Field order: tag, record id, record index, file index, each number little-endian.
        /// </summary>
        public byte[] ToBytes()
        {

            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_recordIndex);
                bw.Write(_fileIndex);
                bw.Flush();
                // GetBuffer returns the stream's own array, sized by GetSize; for example, file
                // index 3 ends it with 03 00 00 00 at offsets 16-19.
                return ms.GetBuffer();
            }
        }

        #endregion

        #endregion
    }

}
