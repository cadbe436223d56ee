/*
 * Holds the record id of a reset-type log entry. FromBytes keeps the raw bytes in Adat and decodes
 * RekordId from them. ToBytes writes RekordId back as four bytes.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    /// <summary>
    /// Log payload for log types 3 and 4, holding only a 4-byte record id.
    /// </summary>
    public class PacketResetLog : ILog, IPacket
    {
        #region Constans

        public const int BaseSize = 4;

        #endregion

        #region Private fields

        private uint _rekordId;

        #endregion

        #region Constructor

        /// <summary>
        /// RekordId stays 0 and Adat stays null until FromBytes runs.
        /// </summary>
        public PacketResetLog()
        {
            
        }

        public PacketResetLog(DataRow dr)
            : this()
        {
            // The row holds the hex text of the packet; at least 4 bytes must decode.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public uint RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// This is the caller's own array, not a copy, and only FromBytes sets it.
        /// </summary>
        public byte[] Adat { get; private set; }

        #endregion

        #region Override methods

        /// <summary>
        /// Example: RekordId 7 gives "RekordId: 7; ".
        /// </summary>
        public override string ToString()
        {
            return string.Format("RekordId: {0}; ", RekordId);
        }

        #endregion

        #region IPacket Members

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
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                // BinaryWriter writes the uint little-endian, so RekordId 1 becomes 01 00 00 00.
                bw.Write(RekordId);

                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        /// <summary>
        /// Bytes beyond the first four are kept in Adat but not decoded.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            // Adat is assigned before decoding, so it is already set if the read that follows
            // throws.
            Adat = data;
            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                Packets.ReadFromReader(br, ref _rekordId);
            }
        }

        #endregion
    }
}
