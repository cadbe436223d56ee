/*
 * Models the reply to a log read: a five-byte head of error code and write index, followed by a
 * file payload of any length.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class LogReadResponseWithFileId : IPacket
    {
        /// <summary>
        /// Error is one byte and WriteIndex four bytes, little-endian as BinaryWriter writes them.
        /// </summary>
        public const int Size = 5;
        private byte _error;
        private UInt32 _writeIndex;


        public byte[] Adat;
        public byte[] FileAdat;

        public LogReadResponseWithFileId() { }

        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }
        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Only the five-byte head is written; FileAdat is not included.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(Error);
                w.Write(WriteIndex);


                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream m = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(m);
                
                Packets.ReadFromReader(r, ref _error);
                Packets.ReadFromReader(r, ref _writeIndex);

                // Everything past the head becomes FileAdat, so input of exactly five bytes gives
                // an empty array.
                FileAdat = r.ReadBytes(data.Length - Size);
            }
        }
    }
}
