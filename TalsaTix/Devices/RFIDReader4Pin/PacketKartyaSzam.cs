/*
 * Decodes an 8-byte card identifier whose top byte names the card standard and whose lower bytes
 * hold the card number. FromBytes keeps the raw input in Adat and reads the UInt64.
 * GetKartyaSzabvany extracts the top byte, and GetKartyaSzam masks the number to 56 or 32 bits
 * depending on whether that byte equals the value the caller passes.
 */
using System;
using System.Text;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketKartyaSzam : ILog, IPacket
    {
        public const int BASE_SIZE = 8;
        /// <summary>
        /// Only FromBytes sets this field; the property over it is read-only.
        /// </summary>
        private UInt64 _kartyaSzamSzabvany;
        
        public PacketKartyaSzam()
        {
            // Adat starts as an empty array rather than null, so it is usable before any data is
            // read.
            Adat = new byte[0];
        }

        public PacketKartyaSzam(DataRow dr)
            : this()
        {
            // The ADAT column must hold a byte[] of at least 8 bytes for the cast and the length
            // check to pass.
            FromBytes((byte[])dr["ADAT"]);
        }

        public UInt64 KartyaSzamSzabvany
        {
            get { return _kartyaSzamSzabvany; }
        }

        public byte[] Adat { get; private set; }

        #region Interface Members

        /// <summary>
        /// Visszaadja a kártyaszámot: MIFARE szabvány esetén az alsó 56 bitet, egyébként az alsó 32 bitet.
        /// </summary>
        /// <param name="mifare"></param>
        /// <returns></returns>
        public Int64 GetKartyaSzam(Int32 mifare)
        {
            Int32 tipus = GetKartyaSzabvany();
            Int64 kartyaSzam = 0;
            // Example: for 0x0212345678ABCDEF the type is 0x02. If mifare is 2 the result is
            // 0x12345678ABCDEF, otherwise it is 0x78ABCDEF.
            if (tipus == mifare)
                kartyaSzam = ((Int64)KartyaSzamSzabvany & 0xFFFFFFFFFFFFFF);
            else
                kartyaSzam = ((Int64)KartyaSzamSzabvany & 0xFFFFFFFF);
            return kartyaSzam;
        }

        /// <summary>
        /// Visszaadja a kártya szabványát, amely a legfelső bájton található.
        /// </summary>
        /// <returns></returns>
        public Byte GetKartyaSzabvany()
        {
            UInt64 bitMask = KartyaSzamSzabvany & 0xFF00000000000000;
            // After masking, index 7 of BitConverter's bytes is the top byte on little-endian
            // machines, giving 0x02 for 0x0212345678ABCDEF.
            return BitConverter.GetBytes(bitMask)[7];
        }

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
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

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
