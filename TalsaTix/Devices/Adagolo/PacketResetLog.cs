/*
 * Describes an 8-byte log entry: RekordId followed by InicializalasFileSorszam, both little-endian
 * 32-bit unsigned values. An entry is built either from raw bytes or from a stored row whose
 * ADAT_STRING column holds the bytes as hex text, and parsing keeps the raw input in Adat.
 * ToString shows both numbers, and ToBytes writes them back in the same order.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using System.Data;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketResetLog : ILog, IPacket
    {
        public const int BaseSize = 8;
        private uint _rekordId;
        private uint _inicializalasFileSorszam;

        #region Constructor
        public PacketResetLog() : base() { }
        public PacketResetLog(DataRow dr)
            : this()
        {
            // The row must have an ADAT_STRING column; its hex text is turned into bytes and
            // parsed like any other input.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Properties
        public uint RekordId
        {
            get { return this._rekordId; }
            set { this._rekordId = value; }
        }

        public uint InicializalasFileSorszam
        {
            get { return this._inicializalasFileSorszam; }
            set { this._inicializalasFileSorszam = value; }
        }
        #endregion

        #region ILog Members
        public byte[] Adat {get; private set; }
        #endregion

        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(this._rekordId);
                writer.Write(this._inicializalasFileSorszam);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 8 bytes is rejected, and Adat is set only once that check passes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref this._rekordId);
                // The reads follow the write order in ToBytes; swapping them would exchange the
                // two numbers.
                Packets.ReadFromReader(reader, ref this._inicializalasFileSorszam);
            }
        }
        #endregion
    }
}
