/*
 * Carries three strings, the data source, the database name and the port, as a display packet
 * payload. Each string is written as a four-byte int holding its character count, followed by the
 * bytes that Packets.GetBytesFromString produces. FromBytes reads the same three length-and-bytes
 * pairs back in the same order. The properties have private setters, so their values come only
 * from a constructor or from FromBytes.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketDatabaseInfo : IPacket
    {
        /// <summary>
        /// Three four-byte length prefixes, one for each string.
        /// </summary>
        public const int BASE_SIZE = 12;

        public DisplayPacketDatabaseInfo()
        {
            Datasource = "";
            Database = "";
            DBPort = "";
        }

        public DisplayPacketDatabaseInfo(string datasource, string database, string dbport)
        {
            Datasource = datasource;
            Database = database;
            DBPort = dbport;
        }

        public string Datasource
        {
            get;
            private set;
        }

        public string Database
        {
            get;
            private set;
        }

        public string DBPort
        {
            get;
            private set;
        }

        #region IPacket Members

        public int GetSize()
        {
            // Adds each string's character count to the twelve prefix bytes; for example, lengths
            // of 9, 4 and 4 give 29.
            return BASE_SIZE + Datasource.Length + Database.Length + DBPort.Length;
        }

        public int GetSizeFromBytes()
        {
            // Computed from the strings held now, so on a default-constructed instance the minimum
            // is 12.
            return BASE_SIZE + Datasource.Length + Database.Length + DBPort.Length;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                writer.Write(Datasource.Length);
                writer.Write(Packets.GetBytesFromString(Datasource));
                writer.Write(Database.Length);
                writer.Write(Packets.GetBytesFromString(Database));
                writer.Write(DBPort.Length);
                writer.Write(Packets.GetBytesFromString(DBPort));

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

                // Each prefix is used as the byte count for ReadBytes. The round trip therefore
                // relies on the prefix that ToBytes wrote matching the number of bytes
                // GetBytesFromString emitted.
                int length = reader.ReadInt32();
                Datasource = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
                length = reader.ReadInt32();
                Database = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
                length = reader.ReadInt32();
                DBPort = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
            }
        }

        #endregion
    }
}
