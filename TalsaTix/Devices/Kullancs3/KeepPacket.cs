/*
 * Outbound command packet whose only content is the text KEEP, turned into bytes by
 * Packets.GetBytesFromString with length 5. FromBytes needs at least 5 bytes and refills only the
 * byte array, so OffString keeps its constructor value.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class KeepPacket : IPacket
    {
        public const int BaseSize = 5;

        private byte[] _off;

        private string _offString;

        public KeepPacket()
        {
            OffString = "KEEP";
            // The length 5 matches BaseSize, which GetSize reports and ToBytes uses as the initial
            // capacity of the stream.
            Off = Packets.GetBytesFromString(OffString, 5);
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
