/*
 * Carries database connection details as a display packet payload: data source, database, port,
 * user name and password. The five-argument constructor keeps both the plain credentials and the
 * Base64 forms made by Base64Encoder. ToBytes writes five strings, each behind an int length
 * prefix, and uses the Base64 forms for the two credentials. FromBytes reads them back in the same
 * order and decodes the credentials into Username and Password. Only the plain properties are
 * assigned there, so the Encoded properties keep whatever they held before.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketDatabaseInfoFull : IPacket
    {
        /// <summary>
        /// Five four-byte length prefixes, one for each string.
        /// </summary>
        public const int BASE_SIZE = 20;

        /// <summary>
        /// All strings start empty, so GetSize and ToBytes can read their lengths.
        /// </summary>
        public DisplayPacketDatabaseInfoFull()
        {
            Datasource = "";
            Database = "";
            DBPort = "";
            Username = "";
            Password = "";
            UsernameEncoded = "";
            PasswordEncoded = "";
        }

        public DisplayPacketDatabaseInfoFull(string datasource, string database, string dbport, string username, string password)
        {
            Datasource = datasource;
            Database = database;
            DBPort = dbport;
            Username = username;
            Password = password;
            // The encodings are derived once here, and their private setters keep them from being
            // reassigned outside this class.
            UsernameEncoded = TalsaTix.Classes.Base64Encoder.Base64Encode(Username);
            PasswordEncoded = TalsaTix.Classes.Base64Encoder.Base64Encode(Password);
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

        public string Username
        {
            get;
            private set;
        }

        public string Password
        {
            get;
            private set;
        }

        public string UsernameEncoded
        {
            get;
            private set;
        }

        public string PasswordEncoded
        {
            get;
            private set;
        }

        #region IPacket Members

        public int GetSize()
        {
            // Counts the encoded credentials, not the plain ones, because the encoded forms are
            // what ToBytes writes.
            return BASE_SIZE + Datasource.Length + Database.Length + DBPort.Length + UsernameEncoded.Length + PasswordEncoded.Length;
        }

        public int GetSizeFromBytes()
        {
            // Based on the strings held before reading, so a default instance requires only 20
            // bytes.
            return BASE_SIZE + Datasource.Length + Database.Length + DBPort.Length + UsernameEncoded.Length + PasswordEncoded.Length;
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
                // The credentials are sent in their Base64 form, not as the plain values.
                writer.Write(UsernameEncoded.Length);
                writer.Write(Packets.GetBytesFromString(UsernameEncoded));
                writer.Write(PasswordEncoded.Length);
                writer.Write(Packets.GetBytesFromString(PasswordEncoded));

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

                // The fields must be read in the exact order ToBytes wrote them, each as a length
                // prefix followed by that many bytes.
                int length = reader.ReadInt32();
                Datasource = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
                length = reader.ReadInt32();
                Database = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
                length = reader.ReadInt32();
                DBPort = Packets.GetStringFromBytes(reader.ReadBytes(length), 0);
                length = reader.ReadInt32();
                // Turns the received Base64 text back into the plain user name; UsernameEncoded is
                // not updated here.
                Username = TalsaTix.Classes.Base64Encoder.Base64Decode(Packets.GetStringFromBytes(reader.ReadBytes(length), 0));
                length = reader.ReadInt32();
                Password = TalsaTix.Classes.Base64Encoder.Base64Decode(Packets.GetStringFromBytes(reader.ReadBytes(length), 0));
            }
        }

        #endregion
    }
}
