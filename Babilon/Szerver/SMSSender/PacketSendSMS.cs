/*
 * Carries one SMS request, made of a phone number and a message text, and converts it to and from
 * a fixed 178-byte packet: 20 bytes of phone number followed by 158 bytes of message. Each string
 * goes through Packets.GetBytesFromString with its own field length, and FromBytes reads the two
 * fields back using the same lengths. The second constructor takes both values from a DBErtesites
 * record and its Felhasznalo.
 */
using System;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using System.IO;

namespace Babilon.Szerver.SMSSender
{
    public class PacketSendSMS : IPacket
    {
        /// <summary>
        /// This gives 158 + 20 = 178. The lengths are compile-time constants, so this static
        /// initializer already sees them even though they are declared below it.
        /// </summary>
        public static int BaseSize = UzenetLength + TelefonszamLength;

        /// <summary>
        /// Telefonszám.
        /// </summary>
        string _telefonszam;
        private const int TelefonszamLength = 20;
        /// <summary>
        /// Üzenet.
        /// </summary>
        string _uzenet;
        private const int UzenetLength = 158;

        #region Konstruktorok

        public PacketSendSMS()
        {
            Telefonszam = "";
            Uzenet = "";
        }

        public PacketSendSMS(DBErtesites hiba)
        {
            Telefonszam = hiba.Felhasznalo.Telefonszam;
            Uzenet = hiba.SMSUzenet;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Telefonszám.
        /// </summary>
        public string Telefonszam
        {
            get { return _telefonszam; }
            set { _telefonszam = value; }
        }
        /// <summary>
        /// Üzenet.
        /// </summary>
        public string Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }
        #endregion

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
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Packets.GetBytesFromString(_telefonszam, TelefonszamLength));
                writer.Write(Packets.GetBytesFromString(_uzenet, UzenetLength));
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads exactly 20 and then 158 bytes, so the order must match ToBytes. Bytes beyond 178
        /// are ignored.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data.Length < this.GetSizeFromBytes())
                throw new Exception("A csomag mérete túl kicsi.");
            using (Stream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                this.Telefonszam = Packets.GetStringFromBytes(reader.ReadBytes(TelefonszamLength), 0);
                this.Uzenet = Packets.GetStringFromBytes(reader.ReadBytes(UzenetLength), 0);
            }
        }

        #endregion
    }
}
