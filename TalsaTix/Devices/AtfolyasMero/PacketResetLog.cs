/*
 * Log body for the Reset and factory-default codes (1 and 2): a single little-endian uint record
 * id. It can be filled from received bytes or from a stored row's ADAT_STRING.
 */
using TalsaTix.Communications;
using System;
using System.Data;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Reset és Gyári állapot üzenetek
    /// </summary>
    public class PacketResetLog : ILog, IPacket
    {
        #region Constants
        /// <summary>
        /// Csomag mérete byte-okban.
        /// </summary>
        public const int BaseSize = 4;
        #endregion

        #region Properties
        /// <summary>
        /// Rekord Id-ja
        /// </summary>
        private uint _rekordId;
        #endregion

        #region Constructor
        public PacketResetLog()
        {
        }

        /// <summary>
        /// ADAT_STRING is converted by Packets.GetByteArrayFromHexText and must give at least 4
        /// bytes, or FromBytes throws.
        /// </summary>
        public PacketResetLog(DataRow dr):this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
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

        /// <summary>
        /// A napló rekord teljes bináris adata!!!
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }
        #endregion

        #region ILog
        public override string ToString()
        {
            return string.Format("RekordId: {0}; ",
                RekordId);
        }
        #endregion

        #region IPacket
        public int GetSize()
        {
            return PacketResetLog.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketResetLog.BaseSize;
        }

        /// <summary>
        /// The output is always 4 bytes, since one uint exactly fills the preallocated stream.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(RekordId);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Only the first 4 bytes are read. The whole array, including any extra bytes, is kept in
        /// Adat.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            this.Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _rekordId);
            }
        }
        #endregion
    }
}
