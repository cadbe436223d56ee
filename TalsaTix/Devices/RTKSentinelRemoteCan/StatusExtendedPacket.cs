/*
 * Joins a 10-byte StatusPacket with a full status packet into one packet. ToBytes writes the
 * status bytes followed by the full status bytes. FromBytes splits the input at StatusPacket.Size:
 * the first 10 bytes go to the status part and all remaining bytes go to the full status part.
 * Both parts are parsed into the instances the constructor created.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// The 10 equals StatusPacket.Size, the first part of the layout.
        /// </summary>
        public static int Size = 10 + RTKSentinelRemoteCanFullStatusPacket.Size; // a packetnak a saját mérete

        private StatusPacket _statusPacket;
        private RTKSentinelRemoteCanFullStatusPacket _RTKSentinelRemoteCanFullStatusPacket;

        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public RTKSentinelRemoteCanFullStatusPacket RTKSentinelRemoteCanFullStatusPacket
        {
            get { return _RTKSentinelRemoteCanFullStatusPacket; }
            set { _RTKSentinelRemoteCanFullStatusPacket = value; }
        }

        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            RTKSentinelRemoteCanFullStatusPacket = new RTKSentinelRemoteCanFullStatusPacket();
        }
        
        #region IPacket Members

        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(StatusPacket.ToBytes());
                writer.Write(RTKSentinelRemoteCanFullStatusPacket.ToBytes());
                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                // Parses into the existing instance, so the StatusPacket property must not have
                // been set to null.
                _statusPacket.FromBytes(reader.ReadBytes(StatusPacket.Size));
                // Everything after the first 10 bytes goes to the full status part, so extra
                // trailing input is passed on. For example, an input of Size + 3 bytes hands it F
                // + 3 bytes, where F is RTKSentinelRemoteCanFullStatusPacket.Size.
                _RTKSentinelRemoteCanFullStatusPacket.FromBytes(reader.ReadBytes(data.Length - StatusPacket.Size));
            }
        }

        #endregion
    }
}
