using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MultiRFIDReader
{
    public class PacketKartyaSzam : ILog
    {
        /// <summary>
        /// Always 8 bytes on the wire. The top byte holds the card standard, and the card number
        /// sits in the lower bytes.
        /// </summary>
        public const int BASE_SIZE = 8; // kártyaszám (4 vagy 8 byte)
        public const int MIFARE = 0x02;

        #region Private fields

        private UInt64 _kartyaSzam;

        #endregion

        #region Constructors
        public PacketKartyaSzam()
            : base()
        {
            this.Adat = new byte[0];
        }

        public PacketKartyaSzam(DataRow dr)
            : this()
        {
            FromBytes((byte[])dr["ADAT"]);
        }

        #endregion

        #region Properties

        /// <summary>
        /// GET
        /// </summary>
        public UInt64 KartyaSzam
        {
            get { return _kartyaSzam; }
        }

        /// <summary>
        /// GET 
        /// </summary>
        public byte[] Adat { get; private set; }

        #endregion

        #region Public methos

        /// <summary>
        /// Kiolvassa a kártya számot.
        /// </summary>
        /// <returns></returns>
        public Int64 GetKartyaSzam()
        {
            // MiFare
            int sztd = GetKartyaSzabvany();
            Int64 szam = 0;
            // For MIFARE the low 7 bytes are the number. Otherwise only the low 4 bytes are.
            // Example: 0x0200001122334455 gives 0x1122334455.
            if (sztd == MIFARE)
                szam = (Int64)(_kartyaSzam & 0x00FFFFFFFFFFFFFF);
            else
                szam = (Int64)(_kartyaSzam & 0x00000000FFFFFFFF);
            return szam;
        }

        /// <summary>
        /// Kiolvassa a kártya fajtáját
        /// </summary>
        /// <returns></returns>
        public Byte GetKartyaSzabvany()
        {
            UInt64 sztd = _kartyaSzam & 0xFF00000000000000;
            // After the mask only the top byte is non-zero. On a little-endian machine
            // BitConverter puts it at index 7.
            Byte szt = BitConverter.GetBytes(sztd)[7];
            return szt;
        }

        #endregion

        #region IPacket Members

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            return 8;
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return 8;
        }

        /// <summary>
        /// A kártyaolvasó felé küldhető byte tömböt generálja ebből a csomagból
        /// </summary>
        /// <returns>byte tömb a kártyaolvasó felé küldendő csomagból</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter bWriter = new BinaryWriter(memStream);
                bWriter.Write(_kartyaSzam);
                bWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        /// <summary>
        /// A kártyaolvasótól kapott byte tömbből csinál csomagot
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader bReader = new BinaryReader(memStream);
                //0-7 kártyaszám (4 vagy 8 byte)
                //MSB 0x02=MiFare
                Packets.ReadFromReader(bReader, ref _kartyaSzam);
            }
        }

        #endregion
    }
}
