/*
 * Holds a card read log payload: one 64-bit value whose top byte is the card standard and whose
 * lower bytes are the card number, followed by a 16-bit movement entitlement code. FromBytes and
 * ToBytes use that order, 8 bytes and then 2. The DataRow constructor parses the binary ADAT
 * column. GetKartyaSzabvany and GetKartyaSzam split the 64-bit value each time they are called
 * instead of storing the parts.
 */
using System;
using System.Text;
using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketKartyaSzam: ILog, IPacket
    {
        #region Constants

        /// <summary>
        /// 8 bytes for the combined card value plus 2 bytes for the entitlement code, in that order
        /// on the wire.
        /// </summary>
        public const int BASE_SIZE = 2 + 8;

        #endregion // Constants

        #region Fields

        private UInt64 _kartyaSzamSzabvany;
        private Int16 _mozgasJogcim;
       
        #endregion // Fields

        #region Constructor

        public PacketKartyaSzam()
        {
            // Adat starts as an empty array rather than null, so it can be used before FromBytes
            // runs.
            Adat = new byte[0];
        }

        public PacketKartyaSzam(DataRow dr) : this()
        {
            // The ADAT column is cast straight to a byte array, so it must hold binary data,
            // unlike the hex text columns the other payloads decode.
            FromBytes((byte[])dr["ADAT"]);
        }

        #endregion // Constructor

        #region Methods

        public UInt64 KartyaSzamSzabvany { get { return _kartyaSzamSzabvany; } }
        public Int16 MozgasJogcim { get { return _mozgasJogcim; } }
        
        /// <summary>
        /// Kártyaszám lekérdezése.
        /// </summary>
        public Int64 GetKartyaSzam(int mifare)
        {
            int kartyaSzabvany = GetKartyaSzabvany();
            Int64 ks = 0;
            // For 0x0400001122334455 the standard byte is 0x04. If that equals mifare, the number
            // keeps the low 56 bits, 0x00001122334455; otherwise it keeps only the low 32 bits,
            // 0x22334455.
            if (kartyaSzabvany == mifare)
                ks = (Int64)KartyaSzamSzabvany & 0x00FFFFFFFFFFFFFF;
            else
                ks = (Int64)KartyaSzamSzabvany & 0x00000000FFFFFFFF;
            return ks;
        }

        /// <summary>
        /// Kártya szabvány lekérdezése.
        /// </summary>
        public byte GetKartyaSzabvany()
        {
            // Masks everything but the top byte. On a little-endian machine BitConverter puts that
            // byte at index 7, so 0x0400001122334455 yields 0x04.
            UInt64 tmp = KartyaSzamSzabvany & 0xFF00000000000000;
            byte[] ba = BitConverter.GetBytes(tmp);
            byte ks = ba[7];
            return ks;
        }

        #region Overrides

        #region IPacket Members

        public Int32 GetSize()
        {
            return PacketKartyaSzam.BASE_SIZE;
        }

        public Int32 GetSizeFromBytes()
        {
            return PacketKartyaSzam.BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);
                
                writer.Write(_kartyaSzamSzabvany);
                writer.Write(_mozgasJogcim);

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            // The raw input is stored before reading starts, so Adat holds it even if a later read
            // throws.
            Adat = data;
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _kartyaSzamSzabvany);
                Packets.ReadFromReader(reader, ref _mozgasJogcim);
            }
        }

        #endregion

        #endregion // Overrides

        #region ILog Members
        public byte[] Adat { get; private set; }

        #endregion
        #endregion // Methods
    }
}
