/*
 * Serializes a one-byte number followed by a byte array into an outgoing packet. Reading is not
 * supported, since FromBytes throws.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.RFIDTerminal;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class DataPacket : IPacket
    {
        public const int BaseSize = 1;

        public const byte MenuText1 = 0;
        public const byte MenuText2 = 1;

        private byte _num;
        private byte[] _data;

        public DataPacket(byte num, byte[] data)
        {
            _num = num;
            Data = data;
        }

        public byte Num
        {
            get { return _num; }
            set { _num = value; }
        }
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public int GetSize()
        {
            // The size is the one Num byte plus the payload, so 16 data bytes give 17.
            return BaseSize + Data.Length;
        }

        public int GetSizeFromBytes()
        {
            // Only the fixed Num byte is counted, not the variable-length payload.
            return BaseSize;
        }


        public byte[] ToBytes()
        {
            // The capacity is exactly GetSize(), so GetBuffer returns an array of that length
            // holding Num followed by Data.
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(ms);
                writer.Write(Num);
                writer.Write(Data);
                writer.Flush();
                return ms.GetBuffer();
            }
        }
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
