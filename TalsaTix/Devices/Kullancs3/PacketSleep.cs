/*
 * Builds the outbound SLEEP command: the text is turned into bytes by Packets.GetBytesFromString
 * with length 6 and sent as the whole packet. It cannot be parsed; FromBytes throws
 * NotSupportedException.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    public class PacketSleep : IPacket
    {
        public const int SIZE = 6;

        private byte[] _sleep;

        public PacketSleep()
        {
            // Length 6 matches SIZE, the value GetSize reports.
            _sleep = Packets.GetBytesFromString("SLEEP", 6);
        }

        public byte[] Sleep
        {
            get { return _sleep; }
            set { _sleep = value; }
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
                bw.Write(_sleep);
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
