/*
 * Outbound command packet carrying the text OFF, turned into bytes by Packets.GetBytesFromString
 * with length 4. FromBytes reads 4 bytes back into Off but leaves OffString as the constructor set
 * it.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class OffPacket : IPacket
    {
        public const int BaseSize = 4;

        private byte[] _off;

        private string _offString;

        public OffPacket()
        {
            OffString = "OFF";
            // Length 4 matches BaseSize, which GetSize reports and ToBytes uses as the initial
            // capacity of the stream.
            Off = Packets.GetBytesFromString(OffString, 4);
        }
        public byte[] Off
        {
            get { return _off; }
            set { _off = value; }
        }

        public string OffString
        {
            get { return _offString; }
            set { _offString = value; }
        }

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize())) 
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(Off); 
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Inputs shorter than 4 bytes are rejected before reading; any extra bytes are
            // ignored.
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _off);
              
            }
        }
    }
}
