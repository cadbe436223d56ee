/*
 * Body for the NEW_DB_FILE, RESET_NORMAL and RESET_ELSO record types: two unsigned 32-bit values,
 * RekordId and InicializalasFileSorszam, in an 8-byte little-endian layout. It is filled from a
 * byte array or from the hex text of a data row's ADAT_STRING column, and ToString shows both
 * values.
 */
using System;
using System.IO;
using System.Data;

using TalsaTix.Communications;


namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Reset log csomag
    /// </summary>
    public class PacketResetLog : ILog, IPacket
    {
        #region Publikus konstansok

        /// <summary>
        /// Base méret
        /// </summary>
        public const int BaseSize = 8;

        #endregion

        #region Privát tagváltozók
        private uint _rekordId;
        private uint _inicializalasFileSorszam;
        #endregion

        #region Konstruktorok

        public PacketResetLog()
        {
        }

        public PacketResetLog(DataRow dr)
            : this()
        {
            // Converts the row's ADAT_STRING hex text to bytes and parses them; fewer than 8 bytes
            // makes the constructor throw PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region Property-k

        /// <summary>
        /// RekordId
        /// </summary>
        public uint RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        /// <summary>
        /// Inicializalas File sorszámok
        /// </summary>
        public uint InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        #endregion

        #region Public metódusok és property

        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

        #endregion

        #region IPacket interfész tagjai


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
            using (MemoryStream ms = new MemoryStream( GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // RekordId takes the first 4 bytes and InicializalasFileSorszam the next 4;
                // FromBytes reads them in the same order.
                bw.Write(RekordId);

                bw.Write(InicializalasFileSorszam);

                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 8 bytes throws PacketException; longer arrays are accepted and kept whole
            // in Adat.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // RekordId
                Packets.ReadFromReader(br, ref _rekordId);

                // Inicializalas File sorszámok
                Packets.ReadFromReader(br, ref _inicializalasFileSorszam);

            }


        }

        #endregion
    } // class
} // namespace
