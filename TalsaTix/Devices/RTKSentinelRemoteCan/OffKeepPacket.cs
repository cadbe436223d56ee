/*
 * Defines two fixed command packets that each carry only a text keyword as bytes: OffPacket holds
 * "OFF" in 4 bytes and KeepPacket holds "KEEP" in 5. Each constructor asks for its keyword as a
 * byte array of BaseSize length. ToBytes writes that array unchanged, and FromBytes checks for
 * null and minimum length before reading the bytes back into the same field.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class OffPacket : IPacket
    {
        public const int BaseSize = 4; // a packetnak a saját mérete

        private byte[] _off;
        private String _offString;

        public OffPacket()
        {
            OffString = "OFF";
            // The length argument matches BaseSize; changing one without the other changes how
            // many bytes the packet writes.
            Off = Packets.GetBytesFromString(OffString, 4);
        }

        public byte[] Off
        {
            get { return _off; }
            set { _off = value; }
        }

        public String OffString
        {
            get { return _offString; }
            set { _offString = value; }
        }

        #region IPacket Members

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
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(Off);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                // Only the byte field is refreshed; OffString keeps the text the constructor set.
                Packets.ReadFromReader(reader, ref _off);
            }
        }

        #endregion
    }

    /// <summary>
    /// Same shape as OffPacket, one byte longer so that the four-letter keyword fits.
    /// </summary>
    public class KeepPacket : IPacket
    {
        public const int BaseSize = 5; // a packetnak a saját mérete

        private byte[] _off;
        private String _offString;

        public KeepPacket()
        {
            // The fields keep the Off names used by OffPacket even though here they hold the KEEP
            // keyword.
            OffString = "KEEP";
            Off = Packets.GetBytesFromString(OffString, 5);
        }

        public byte[] Off
        {
            get { return _off; }
            set { _off = value; }
        }

        public String OffString
        {
            get { return _offString; }
            set { _offString = value; }
        }

        #region IPacket Members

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
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(Off);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                // As in OffPacket, reading leaves OffString unchanged.
                Packets.ReadFromReader(reader, ref _off);
            }
        }

        #endregion
    }
}
