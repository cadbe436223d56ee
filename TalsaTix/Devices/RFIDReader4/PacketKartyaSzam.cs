/*
 * Holds an 8-byte card value. GetKartyaSzabvany returns its top byte, and GetKartyaSzam returns
 * the lower bytes as the card number. FromBytes reads the value as a little-endian ulong and keeps
 * the raw input in Adat. The log record class calls both helpers for card log types, passing the
 * MIFARE standard code to GetKartyaSzam.
 */
using System;
using System.Text;

using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.Database;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketKartyaSzam
        : ILog
        ,IPacket
    {
        public const int BASE_SIZE = 8;
        #region Member
        private ulong _kartyaSzamSzabvany;
        #endregion
        #region Constructors
        public PacketKartyaSzam()
        {
            Adat = new byte[0];
        }
        public PacketKartyaSzam(DataRow dr)
            : this() 
        {
            // The ADAT column must hold a byte array; a DBNull or any other value makes the cast
            // throw.
            FromBytes((byte[])dr["ADAT"]);
        }
        #endregion
        #region Properties
        public ulong KartyaSzamSzabvany
        {
            get
            {
                return _kartyaSzamSzabvany;
            }
        }
        public byte[] Adat { get; private set; }
        #endregion
        #region Method
        /// <summary>
        /// Example: value 0x01AABBCC11223344 has standard 0x01. With mifare 1 the result keeps 56
        /// bits, 0xAABBCC11223344; with any other mifare it keeps only the low 32 bits, 0x11223344.
        /// </summary>
        public long GetKartyaSzam(int mifare)
        {
            int szabvany = GetKartyaSzabvany();
            long res = 0;
            if (szabvany == mifare)
                res = (long)KartyaSzamSzabvany & 0x00FFFFFFFFFFFFFF;
            else
                res = (long)KartyaSzamSzabvany & 0xFFFFFFFF;
            return res;
        }
        public byte GetKartyaSzabvany()
        {
            ulong szab = KartyaSzamSzabvany & 0xFF00000000000000;
            // Index 7 is the most significant byte on a little-endian machine, so
            // 0x01AABBCC11223344 yields 1.
            byte szabvany = BitConverter.GetBytes(szab)[7];
            return szabvany;
        }
        #endregion
        #region IPacket Member
        public int GetSize()
        {
            return BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }
        
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_kartyaSzamSzabvany);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _kartyaSzamSzabvany);
            }
        }
        #endregion
    }
}
