/*
 * Body of a log entry of type 1, 2 or 3 in BaseLogPacket: two 32-bit values, RekordId and
 * InicializalasFileSorszam, 8 bytes in all. It is filled from raw bytes, or from a DataRow whose
 * ADAT_STRING column holds the body as hex text. ToString formats both values for BaseLogPacket's
 * ToString.
 */
using System;
using System.IO;
using System.Data;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class PacketResetLog : ILog
    {
        /// <summary>
        /// RekordId 4 + InicializalasFileSorszam 4 bytes.
        /// </summary>
        public const int BaseSize = 8;

        private uint _rekordId;
        private uint _inicializalasFileSorszam;

        public PacketResetLog() { }
    
        public PacketResetLog(DataRow dr)
            : this()
        {
            // The hex text is turned into bytes and parsed by FromBytes, so text yielding fewer
            // than 8 bytes throws PacketException.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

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

        public override string ToString()
        {
            return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }
        #region IPacket members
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
                writer.Write(RekordId);
                writer.Write(InicializalasFileSorszam);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            // Bytes beyond the first 8 are not read but stay in Adat.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _rekordId);
                Packets.ReadFromReader(reader, ref _inicializalasFileSorszam);
            }
        }
        #endregion
    }  
}
