using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3
{
    //! A PacketDatumIdo osztály
    //! Feladata a dátumidő csomag értelmezése
    public class PacketDatumIdo : IPacket, ILog
    {
        #region Class memebers

        /// <summary>
        /// The date-time field takes 6 bytes, which has to match what MicroDateTime reads and
        /// writes.
        /// </summary>
        public const int SIZE = 6;

        private MicroDateTime _datumIdo;

        #endregion

        #region Konstruktor

        //! Konstruktor
        public PacketDatumIdo()
        {
            // The field is created here because FromBytes fills this existing instance rather than
            // replacing it.
            _datumIdo = new MicroDateTime();
        }

        #endregion

        #region Property

        public MicroDateTime DatumIdo 
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        public byte[] Adat { get; set; }

        #endregion

        #region IPacket members

        //! Visszaadja a méretet, ami a használt byteok mérete.
        //! De lehetnek a csomagnak olyan részei, amelyek üresen vannak!
        //! @return a csomag mérete byteban
        public int GetSize()
        {
            return PacketDatumIdo.SIZE;
        }

        //! A bináris üzenet mérete byte-ban.
        //! @return a csomag mérete byteban
        public int GetSizeFromBytes()
        {
            return PacketDatumIdo.SIZE;
        }

        //! Ez állítja össze a csomagot byte tömbbé, hogy kiküldhető legyen
        //! a csatornán.
        //! @return A csomagot byte tömben
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                // The length written is whatever MicroDateTime.ToBytes returns. It matches SIZE
                // only if that encoding is 6 bytes.
                bw.Write(_datumIdo.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        //! A byte tömből összerakja a csomagot
        //! param data byte[] amiből a csomagot szerkeszteni kell
        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                // The date is read into the existing object, so a DatumIdo that was set to null
                // here would fail.
                Packets.ReadFromReader(br, _datumIdo);
            }
            // Adat keeps the whole input array, not just the 6 bytes that were consumed.
            Adat = data;
        }

        #endregion
    }
}
