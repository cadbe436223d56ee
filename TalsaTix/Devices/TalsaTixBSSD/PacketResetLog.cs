/*
 * Holds the 8-byte payload of a reset log entry: a record id followed by an initialization file
 * sequence number. It is parsed either from raw bytes or from a stored row's hex text, and both
 * routes go through FromBytes, which keeps the input in Adat and reads the two values in order.
 * ToBytes writes the same two values in the same order, and ToString prints both. BaseLogPacket
 * creates this payload for log types 1, 2 and 3.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class PacketResetLog : ISpecPacket, ILog
    {
        #region Fields

        /// <summary>
        /// Two uint fields of 4 bytes each, written and read in the same order.
        /// </summary>
        public const int BaseSize = 8;

        private uint _rekordId;
        private uint _inicializalasFileSorszam;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Both values stay at zero until FromBytes or the setters fill them.
        /// </summary>
        public PacketResetLog() { }
        public PacketResetLog(DataRow dr)
            : this()
        {
            // The stored row holds the payload as hex text, decoded before parsing.
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion Constructors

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

        public override string ToString()
        {
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}",
                this.RekordId,
                this.InicializalasFileSorszam);
        }

        #region IPacket Members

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
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);

                // This order must match the read order in FromBytes, with RekordId first, or the
                // two values come back swapped.
                br.Write(this.RekordId);
                br.Write(this.InicializalasFileSorszam);
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Longer input is accepted; only the first 8 bytes are read.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the whole input, including any bytes past the first 8.
            this.Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Reads by reference straight into the backing fields, so the properties return
                // the parsed values without going through their setters.
                Packets.ReadFromReader(br, ref this._rekordId);
                Packets.ReadFromReader(br, ref this._inicializalasFileSorszam);
            }
        }

        #endregion IPacket Members
    }
}
