/*
 * A write-only command packet that carries the keyword "SLEEP" as a 6-byte array. ToBytes writes
 * those bytes unchanged and FromBytes always throws NotSupportedException, so this type can be
 * sent but not parsed.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class PacketSleep : IPacket
    {
        public const int SIZE = 6; // a packetnak a saját mérete

        private byte[] _sleep;

        public PacketSleep()
        {
            // The requested length 6 matches SIZE.
            _sleep = Packets.GetBytesFromString("SLEEP", 6);
        }

        public byte[] Sleep
        {
            get { return _sleep; }
            set { _sleep = value; }
        }

        #region IPacket Members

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
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(_sleep);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
