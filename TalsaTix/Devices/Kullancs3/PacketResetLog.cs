/*
 * Body of log records of types 1, 2 and 3 in BaseLogPacket: two 4-byte unsigned values, RekordId
 * first and then InicializalasFileSorszam. It can be filled from device bytes through FromBytes,
 * or from a stored row whose ADAT_STRING column holds the same bytes as hex text. ToString shows
 * both values.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;

namespace TalsaTix.Devices.Kullancs3
{
    public class PacketResetLog : ILog, IPacket
    {
        /// <summary>
        /// 4 + 4 bytes for the two fields.
        /// </summary>
        public const int BaseSize = 8;
        private uint _rekordId;
        private uint _inicializalasFileSorszam;

        //! Konstruktor
        public PacketResetLog()
        {
        }

        #region Konstruktor

        /// <summary>
        /// Adatbázisból történő beolvasás
        /// </summary>
        /// <param name="dr">Adatok</param>
        public PacketResetLog(DataRow dr)
            : this()
        {
            // Sends the hex text through the same FromBytes path, so a row whose text converts to
            // fewer than 8 bytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region Property

        public uint RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        public uint InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        public byte[] Adat { get; private set; }

        #endregion

        public override string ToString()
        {
            return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(RekordId);
                bw.Write(InicializalasFileSorszam);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new System.ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
            {
                throw new PacketException("A 'data' mérete túl kicsi.");
            }

            // Adat keeps the whole input, including anything past the 8 bytes read.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                // The read order must mirror ToBytes, with RekordId first.
                Packets.ReadFromReader(br, ref _rekordId);
                Packets.ReadFromReader(br, ref _inicializalasFileSorszam);
            }
        }
    }
}
