/*
 * Serializes a one-byte number followed by a raw byte array into one buffer for sending, and
 * defines ten named byte constants with values 0 through 9. Only the sending direction exists,
 * since parsing always throws.
 */
using System;
using System.IO;

namespace TalsaTix.Devices.Infopult
{
    public class DataPacket : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// Size of the fixed part, which is the single Num byte written before the payload.
        /// </summary>
        public const int BaseSize = 1;

        public const byte LiterConv1 = 0;
        public const byte LiterConv2 = 1;
        public const byte LiterMul1 = 2;
        public const byte LiterMul2 = 3;
        public const byte MenuText1 = 4;
        public const byte MenuText2 = 5;
        public const byte Liter = 6;
        public const byte Fek = 7;
        public const byte LiterConv3 = 8;
        public const byte LiterMul3 = 9;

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
            // The fixed byte plus the payload, so a 4-byte Data gives 5.
            return BaseSize + Data.Length;
        }

        public int GetSizeFromBytes()
        {
            // Only the fixed part is reported, because the payload length cannot be known before
            // parsing.
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Num);
                bw.Write(Data);

                bw.Flush();

                // The stream's capacity was preset to GetSize() and exactly that many bytes are
                // written, so the returned internal buffer has no spare bytes.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
