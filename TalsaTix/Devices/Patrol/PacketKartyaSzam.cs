/*
 * Parses an 8-byte card reading into a 64-bit value. Its top byte identifies the card standard and
 * its lower bytes hold the card number. FromBytes keeps the raw input in Adat and decodes the
 * first eight bytes into KartyaSzam. GetKartyaSzabvany extracts the top byte, and GetKartyaSzam
 * masks the number to 56 bits for Mifare (standard 2) or to 32 bits for any other standard. The
 * DataRow constructor feeds the ADAT column through the same FromBytes path.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// 
    /// </summary>
    /// <LastUpdate>2015.10.30.</LastUpdate>
    public class PacketKartyaSzam : ILog, IPacket
    {
        /// <summary>
        /// 
        /// </summary>
        public const int BASE_SIZE = 8;

        /// <summary>
        /// Mifare
        /// </summary>
        public const int MIFARE = 2;

        #region Fields
        
        /// <summary>
        /// Read-only from outside the class; it is set only by FromBytes.
        /// </summary>
        private ulong _kartyaSzam;

        #endregion

        #region Classes

        /// <summary>
        /// 
        /// </summary>
        public PacketKartyaSzam()
        {
            // Starts empty so that Adat is never null before FromBytes runs.
            this.Adat = new byte[0];
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dr"></param>
        public PacketKartyaSzam(DataRow dr)
            :this()
        {
            // The ADAT column must hold a byte[]. A DBNull value fails the cast with
            // InvalidCastException, and an array shorter than 8 bytes makes FromBytes throw.
            FromBytes((byte[])dr["ADAT"]);
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public ulong KartyaSzam
        {
            get
            {
                return _kartyaSzam;
            }
        }

        /// <summary>
        /// Kártyáról történő leolvasásból származó adat
        /// </summary>
        public byte[] Adat { get; private set; }

        #endregion

        #region Additional Members

        /// <summary>
        /// Kártyaszám a kártya szabványa szerint maszkolva.
        /// </summary>
        /// <returns></returns>
        public long GetKartyaSzam()
        {
            // The standard comes from the top byte; both masks below clear that byte, so the
            // result is never negative.
            int kartyaSzabvany = GetKartyaSzabvany();
            long responseValue = 0;

            // For example, KartyaSzam 0x0211223344556677 has standard 2 and yields
            // 0x11223344556677. With top byte 0x01 instead, only the low 32 bits remain, giving
            // 0x44556677.
            if(kartyaSzabvany == MIFARE)
                responseValue = (long)KartyaSzam & 0x00FFFFFFFFFFFFFF;
            else
                responseValue = (long)KartyaSzam & 0x00000000FFFFFFFF;

            return responseValue;
        }

        /// <summary>
        /// Kártya szabványa
        /// 64 bit-ből kell az utolsó 8bitet kinyerni.
        /// </summary>
        /// <returns></returns>
        public byte GetKartyaSzabvany()
        {
            // Keeps only bits 56-63; for example, 0x0211223344556677 becomes 0x0200000000000000.
            ulong dt = KartyaSzam & 0xFF00000000000000;

            byte[] dtBytes = BitConverter.GetBytes(dt);

            // BitConverter follows the machine's byte order, and on a little-endian machine index
            // 7 holds the most significant byte.
            byte kSzabvany = dtBytes[7];

            return kSzabvany;
        }
        #endregion

        #region Packet members

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // 8 bytes, one ulong.
            return BASE_SIZE;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // -->
                bw.Write(_kartyaSzam);
                // -->

                bw.Flush();
                // Returns the stream's backing array, whose capacity was set to 8.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Checked before Adat is assigned, so rejected input leaves the previous Adat in
            // place. Adat then holds the caller's array reference, not a copy.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adatmentés
            Adat = data;

            // Feldolgozás
            using (MemoryStream ms = new MemoryStream(data))
            {
                // Only the first 8 bytes are decoded; any bytes beyond them stay available only
                // through Adat.
                BinaryReader br = new BinaryReader(ms);

                // -->
                Packets.ReadFromReader(br, ref _kartyaSzam);
                // -->
            }
        }

        #endregion
    }
}
