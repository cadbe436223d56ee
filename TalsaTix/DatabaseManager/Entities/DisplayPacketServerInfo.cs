/*
 * Carries a server name, a computer name and a server IP address as three strings, each behind an
 * int length prefix. ToBytes writes each length followed by the bytes from
 * Packets.GetBytesFromString, and FromBytes reads the three pairs back in the same order. Unlike
 * the other two string properties, ServerIP has a public setter, so it can be changed after
 * construction.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketServerInfo : IPacket
    {
        public const string ServerNameString = "BABILON.SZERVER";

        /// <summary>
        /// Three four-byte length prefixes.
        /// </summary>
        public const int BASE_SIZE = 12;

        public DisplayPacketServerInfo()
        {
            ServerName = "";
            ComputerName = "";
            ServerIP = "";
        }

        public DisplayPacketServerInfo(string serverName, string computerName, string serverIP)
        {
            ServerName = serverName;
            ComputerName = computerName;
            ServerIP = serverIP;
        }

        public string ServerName
        {
            get;
            private set;
        }

        public string ComputerName
        {
            get;
            private set;
        }

        public string ServerIP
        {
            get;
            set;
        }

        #region IPacket Members

        public int GetSize()
        {
            // The prefix bytes plus each string's character count; names of 6 and 8 characters and
            // an IP of 11 characters give 37.
            return BASE_SIZE + ServerName.Length + ComputerName.Length + ServerIP.Length;
        }

        public int GetSizeFromBytes()
        {
            // Only the prefix bytes are required, so the check does not depend on the strings held
            // before reading.
            return BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                writer.Write(ServerName.Length);
                writer.Write(Packets.GetBytesFromString(ServerName));
                writer.Write(ComputerName.Length);
                writer.Write(Packets.GetBytesFromString(ComputerName));
                writer.Write(ServerIP.Length);
                writer.Write(Packets.GetBytesFromString(ServerIP));

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("Az 'adat' értéke null.");
            else if (data.Length < GetSizeFromBytes())
                throw new ArgumentException("Az 'adat' értéke kisebb a minimálisnál.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                // Each int prefix sets how many bytes the following ReadBytes takes.
                int length = reader.ReadInt32();
                ServerName = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);

                length = reader.ReadInt32();
                ComputerName = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
                length = reader.ReadInt32();
                ServerIP = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
            }
        }

        #endregion
    }
}
