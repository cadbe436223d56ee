/*
 * Log payload holding one UInt32 record id (4 bytes). It can be parsed from raw bytes or from a
 * DataRow's ADAT_STRING hex text, and ToBytes writes it back little-endian. FromBytes keeps the
 * input in Adat and reads only its first four bytes.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class PacketResetLog : ILog
    {
        public const Int32 BaseSize = 4;

        private UInt32 _rekordId;

        public PacketResetLog()
        {
        }

        /// <summary>
        /// The hex text must decode to at least 4 bytes; otherwise FromBytes throws
        /// PacketException.
        /// </summary>
        public PacketResetLog(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Properties

        public UInt32 RekordId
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

        public Byte[] Adat { get; private set; }

        #endregion

        public override string ToString()
        {
            return string.Format("RekordId: {0}; ", RekordId);
        }

        #region IPacket Members

        public System.Int32 GetSize()
        {
            return BaseSize;
        }

        public System.Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public System.Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(this.RekordId);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(System.Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat holds the whole input array, including any bytes after the four that are read.
            this.Adat = data;

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                Packets.ReadFromReader(br, ref _rekordId);
            }
        }

        #endregion
    }
}
