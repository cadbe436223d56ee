/*
 * Builds and parses a nine-byte INIC message: a five-byte tag made from the text "INIC", followed
 * by an unsigned 32-bit record index in little-endian order. Both constructors set the tag.
 * FromBytes replaces the tag and the index from the first nine bytes of its input after the null
 * and length checks.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public partial class PacketInic : IPacket
    {
        /// <summary>
        /// 5-byte "INIC" tag followed by a 32-bit record index: 5 + 4 = 9.
        /// </summary>
        public const int SIZE = 9;
        #region Construct

      
        /// <summary>
        /// The parameterless form leaves the record index at 0, which is still sent.
        /// </summary>
        public PacketInic() 
        {
           // Padded to 5 bytes so the record index starts at offset 5.
           _inic = Packets.GetBytesFromString("INIC", 5);
        }

        /// <summary>
        /// Record index 5 serializes as the tag followed by 05 00 00 00.
        /// </summary>
        public PacketInic(UInt32 rekordIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _recordIndex = rekordIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Written raw with no length prefix, so its length decides where the record index lands.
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

        #endregion

        #region IPacket belső implementáció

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

                // ReadBytes(5) returns five bytes here because the length check guarantees at
                // least nine.
                _inic = reader.ReadBytes(5);
                _recordIndex = reader.ReadUInt32();
            }
        }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_inic);
                bw.Write(_recordIndex);

                
                bw.Flush();
                // The stream's own array is returned, and with a five-byte tag it holds exactly
                // nine bytes.
                return ms.GetBuffer();
            }
        }

        #endregion

        #endregion

    }
}
