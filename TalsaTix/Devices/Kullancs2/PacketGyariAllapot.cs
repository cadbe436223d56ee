/*
 * Builds and parses a 16-byte factory-state message: an eight-byte tag made from the text
 * "DEFAULT", then a record id and a record index as little-endian unsigned 32-bit values. Both
 * constructors set the tag, so ToBytes can be called right after construction. FromBytes
 * overwrites all three fields from a buffer of at least SIZE bytes, including the tag, which it
 * does not check against "DEFAULT".
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public partial class PacketGyariAllapot : IPacket
    {

        /// <summary>
        /// 8-byte "DEFAULT" tag plus two 32-bit values: 8 + 4 + 4 = 16.
        /// </summary>
        public const int SIZE = 16;


        #region Construct

        /// <summary>
        /// RecordIndex stays 0 with this constructor but is still written.
        /// </summary>
        public PacketGyariAllapot(UInt32 rekordId)
        {
            RecordId = rekordId;
            // Fixed at 8 bytes so the record id always starts at offset 8.
            _default = Packets.GetBytesFromString("DEFAULT", 8);
        }

        public PacketGyariAllapot(UInt32 rekordId, UInt32 recordIndex)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            RecordIndex = recordIndex;
        }


        #endregion

        #region Properties

        /// <summary>
        /// The tag is written first as raw bytes with no length prefix, so an array of another
        /// length assigned through Default shifts every later offset and the output size away from
        /// SIZE.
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

        public int GetSize() { return SIZE; }

        public int GetSizeFromBytes() { return SIZE; }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // The tag comes from offsets 0-7, the record id from 8-11 and the record index
                // from 12-15, and any bytes after the 16th are ignored.
                _default = reader.ReadBytes(8);
                _recordId = reader.ReadUInt32();
                _recordIndex = reader.ReadUInt32();
            }
        }
        #endregion

        #region IPacket belső implementáció

        #region To-From Bytes

        /// <summary>
        /// Order is tag, record id, record index; the receiver depends on these offsets.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_recordIndex);

                bw.Flush();
                // Returns the stream's underlying array, which is exactly 16 long only when the
                // tag is 8 bytes; for example, id 1 and index 2 give the tag, then 01 00 00 00,
                // then 02 00 00 00.
                return ms.GetBuffer();
            }
        }

        #endregion

        #endregion
    }
}
