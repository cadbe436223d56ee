using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Naplóban levő reset log info kinyerésére készül. Benne van a rekordid
    /// aztán az inicializálás file sorszáma. Egy reset sorban ez 8 byte.
    /// </summary>
    public class PacketResetLog : ILog, IPacket
    {
        /// <summary>
        /// Two 4-byte uints: the record id followed by the initialisation file sequence number.
        /// </summary>
        public const int BaseSize = 8;
        
        /// <summary>
        /// Rekord id.
        /// </summary>
        private uint _rekordId;
        
        /// <summary>
        /// Inicializálás file sorszáma.
        /// </summary>
        private uint _inicializalasFileSorszam;

        #region Konstruktorok

        /// <summary>
        /// Konstruktor
        /// </summary>
        public PacketResetLog()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="dr"></param>
        public PacketResetLog(DataRow dr)
            : this()
        {
            // The payload comes from the database as hex text in ADAT_STRING and is parsed like
            // device bytes.
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region Getterek-setterek

        /// <summary>
        /// Rekord id.
        /// </summary>
        public uint RekordId
        {
            get { return this._rekordId; }
            set { this._rekordId = value; }
        }

        /// <summary>
        /// Inicializálás file sorszáma.
        /// </summary>
        public uint InicializalasFileSorszam
        {
            get { return this._inicializalasFileSorszam; }
            set
            { this._inicializalasFileSorszam = value; }
        }

        public byte[] Adat { get; private set; }

        #endregion

        #region Metódúsok

        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}", this.RekordId, this.InicializalasFileSorszam);
        }

        /// <summary>
        /// Méret.
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            return PacketResetLog.BaseSize;
        }

        /// <summary>
        /// Méret a byte hosszból.
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return PacketResetLog.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                // The write order must match the read order in FromBytes: record id first, then
                // the file sequence number.
                br.Write(this.RekordId);
                br.Write(this.InicializalasFileSorszam);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kiolvasás byte tömbből.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            
            // At least 8 bytes are needed. Any extra trailing bytes are ignored.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat is kept before parsing, so it holds the input even if a read fails.
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // Record id first, then the initialisation file number. Swapping these would swap
                // the two values silently.
                Packets.ReadFromReader(reader, ref this._rekordId);
                Packets.ReadFromReader(reader, ref this._inicializalasFileSorszam);
            }
        }

        #endregion
    }
}
