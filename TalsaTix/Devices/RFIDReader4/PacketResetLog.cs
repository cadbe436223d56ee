/*
 * Log payload of two little-endian uints, a record id and an initialization file number, 8 bytes
 * in all. It can be parsed from raw bytes or from a database row that holds them as hex text. The
 * log record class reads it for log types 1 to 3, and decodes the same layout directly with
 * BitConverter when a record comes from the database.
 */
using System;

using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.Database;

namespace TalsaTix.Devices.RFIDReader4
{
    public class PacketResetLog
        : ILog
        , IPacket
    {
        /// <summary>
        /// 4 bytes for RekordId plus 4 for InicializalasFileSorszam.
        /// </summary>
        public const int BaseSize = 8;
        #region Member
        private uint _rekordId;
        private uint _inicializalasFileSorszam;
        #endregion
        #region Constructors
        public PacketResetLog()
        {
        }
        public PacketResetLog(DataRow dr)
            : this()
        {
            // ADAT_STRING must decode to at least 8 bytes, or FromBytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion
        #region Properties

        public uint RekordId
        {
            get
            {
                return _rekordId;
            }
            set
            {
                _rekordId = value;
            }
        }
        public uint InicializalasFileSorszam
        {
            get
            {
                return _inicializalasFileSorszam;
            }
            set
            {
                _inicializalasFileSorszam = value;
            }
        }
        public byte[] Adat { get; private set; }
        #endregion
        #region Method
        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }
        #endregion
        #region IPacket Member
        public int GetSize()
        {
            return PacketResetLog.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketResetLog.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Example: RekordId 1 and InicializalasFileSorszam 2 give 01 00 00 00 02 00 00 00.
                // This field order must match FromBytes and the row-based decoding in
                // RFIDReader4DBNaploRekord.
                bw.Write(this.RekordId);
                bw.Write(this.InicializalasFileSorszam);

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

            // Adat keeps the whole input before parsing, including bytes past the first 8.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _rekordId);
                Packets.ReadFromReader(br, ref _inicializalasFileSorszam);
            }
        }

        #endregion
    }
}
