/*
 * Builds an outgoing 13-byte request: a 5-byte field made from the text "INIC", then a record id
 * and a file index, each written as a little-endian UInt32. It cannot be parsed back; FromBytes
 * throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// 5 bytes of request text plus two 4-byte values.
        /// </summary>
        public const int SIZE = 13;

        private Byte[] _inic;
        private UInt32 _recordId;
        private UInt32 _fileIndex;

        /// <summary>
        /// Takes the file index first, but ToBytes writes the record id before the file index.
        /// </summary>
        public PacketInicWithFileId(UInt32 fileIndex, UInt32 recordId)
        {
            // The length of 5 is what keeps the total at SIZE. A different length changes the
            // bytes written without changing SIZE.
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }

        #region Public Properties

        /// <summary>
        /// Kérés: "INIC"
        /// </summary>
        public Byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        /// <summary>
        /// Paraméter rekord id, amire reset-elünk
        /// </summary>
        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
        #endregion

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

        #region Interface Members
        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_inic);
                bw.Write(_recordId);
                bw.Write(_fileIndex);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
