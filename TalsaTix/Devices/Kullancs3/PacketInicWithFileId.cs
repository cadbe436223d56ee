/*
 * Builds an outbound 13-byte packet: the text INIC with length 5, followed by RecordId and
 * FileIndex as 4-byte values. It cannot be parsed; FromBytes throws NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class PacketInicWithFileId : IPacket
    {
        public const int SIZE = 13;

        private byte[] _inic;

        private uint _recordId;

        private uint _fileIndex;

        /// <summary>
        /// The file index is the first argument but is written after RecordId, so the argument
        /// order differs from the wire order.
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint recordId)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
            RecordId = recordId;
        }

        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public UInt32 FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
        }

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
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // 5 + 4 + 4 = 13 bytes, matching SIZE.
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
    }
}
