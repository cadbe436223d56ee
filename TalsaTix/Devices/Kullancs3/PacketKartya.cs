using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    //! A PacketKartya osztály
    //! Feladata a kártya csomag értelmezése
    public class PacketKartya : IPacket, ILog
    {
        /// <summary>
        /// The card record is one 8-byte little-endian integer that packs both the card number and
        /// its standard.
        /// </summary>
        public const int SIZE = 8;

        private UInt64 _kartya;

        //! A kártya 4 bájton kapott száma.
        private UInt32 _kartyaSzam;

        //! A kártyaszabvány csak 1 bájtot foglal
        private UInt16 _kartyaSzabvany;

        //! konstruktor
        public PacketKartya()
        {
        }

        #region Property

        //! a kártya 8 bájtos száma
        public UInt64 Kartya
        {
            get { return _kartya; }
            set { _kartya = value; }
        }

        //! a kártyán lévő szám
        public UInt32 KartyaSzam
        {
            get { return _kartyaSzam; }
            // The equality check skips reassigning an unchanged value.
            set
            {
                if (this._kartyaSzam != value)
                {
                    this._kartyaSzam = value;
                }
            }
        }

        //! a kártya szabványa
        public UInt16 KartyaSzabvany
        {
            get { return _kartyaSzabvany; }
            set
            {
                if (this._kartyaSzabvany != value)
                {
                    this._kartyaSzabvany = value;
                }
            }
        }

        public byte[] Adat { get; set; }

        #endregion

        #region IPacket members

        //! Visszaadja a méretet, ami a használt byteok mérete.
        //! De lehetnek a csomagnak olyan részei, amelyek üresen vannak!
        //! @return a csomag mérete byteban
        public int GetSize()
        {
            return PacketKartya.SIZE;
        }

        //! A bináris üzenet mérete byte-ban.
        //! @return a csomag mérete byteban
        public int GetSizeFromBytes()
        {
            return PacketKartya.SIZE;
        }

        //! Ez állítja össze a csomagot byte tömbbé, hogy kiküldhető legyen
        //! a csatornán.
        //! @return A csomagot byte tömbben
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // Only the packed 8-byte value is written. KartyaSzam and KartyaSzabvany are not
                // folded back into it, so set Kartya directly before sending.
                bw.Write(_kartya);
                
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        //! A byte tömből összerakja a csomagot
        //! @param data byte[] amiből a csomagot szerkeszteni kell
        public void FromBytes(byte[] data)
        {
            // The size is fetched before the null check; a null input still throws
            // ArgumentNullException.
            int size = GetSizeFromBytes();
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                Packets.ReadFromReader(br, ref _kartya);

                //az alsó 4 bájt a kártyaszám
                KartyaSzam = (uint)(_kartya & 0x00000000ffffffff);
                
                //a legfelső bájt a szabvány
                UInt64 part_high = _kartya & 0xff00000000000000;
                // On a little-endian machine, index 7 of the 8 bytes is the most significant byte.
                // For example 0x0500000012345678 gives standard 5 and number 0x12345678.
                KartyaSzabvany = BitConverter.GetBytes(part_high)[7];
            }
            // The raw input, including any bytes past the 8 that were read, is kept for later
            // storage.
            Adat = data;
        }

        #endregion
    }
}
