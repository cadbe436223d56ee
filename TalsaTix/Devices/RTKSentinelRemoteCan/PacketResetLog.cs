/*
 * Holds a log body of two 32-bit unsigned values, RekordId followed by InicializalasFileSorszam,
 * which BinaryWriter lays out as 8 little-endian bytes. The body can be filled from raw bytes or
 * from a data row whose ADAT_STRING column holds those bytes as hex text.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using System.Data;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class PacketResetLog : ILog
    {
        #region Vars

        public const int BaseSize = 8;  //recordId: long (4 byte), inicializalasFileSorszam: long (4 byte)

        private uint _rekordId;
        private uint _inicializalasFileSorszam;

        #endregion

        public PacketResetLog()
        {
        }

        /// <summary>
        /// The hex text is turned into bytes and goes through FromBytes, so the same null and
        /// length checks apply, and a result shorter than 8 bytes throws PacketException.
        /// </summary>
        public PacketResetLog(DataRow dr)
            : this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region ILog tagjai
        public uint RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        /// <summary>
        /// Az inicializálás file sorszáma
        /// </summary>
        public uint InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        public byte[] Adat
        {
            get;
            private set;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}",
                RekordId,
                InicializalasFileSorszam);
        }


        #region IPacket tagjai

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// The field order here must match FromBytes: RekordId first, then
        /// InicializalasFileSorszam.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(stream);

                writer.Write(this.RekordId);
                writer.Write(this.InicializalasFileSorszam);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");

            // Input longer than 8 bytes is accepted.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException(@"A 'data' mérete túl kicsi.");

            // Adat keeps the caller's array as it was given.
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _rekordId);
                Packets.ReadFromReader(reader, ref _inicializalasFileSorszam);
            }
        }


        #endregion
    }
}
