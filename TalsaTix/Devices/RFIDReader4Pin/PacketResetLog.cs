/*
 * Holds a log entry with two 32-bit values, a record id followed by an initialisation file
 * sequence number, in an 8-byte little-endian layout. It can be built from raw bytes or from a
 * stored row's hex text in ADAT_STRING. FromBytes keeps the input in Adat and reads both values in
 * order, and ToBytes writes them back in the same order.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketResetLog : ILog, IPacket
    {
        #region Constants

        /// <summary>
        /// RekordId (4 bytes) followed by InicializalasFileSorszam (4 bytes).
        /// </summary>
        public const int BaseSize = 8; // 8 bytes

        #endregion

        #region Private adattagok

        private UInt32 _rekordId;
        private UInt32 _inicializalasFileSorszam;

        #endregion

        #region "Konstruktor"

        public PacketResetLog()
            : base()
        {
        }

        public PacketResetLog(DataRow dr)
            : this()
        {
            // The decoded hex text passes through the same 8-byte minimum as raw input.
            FromBytes(TalsaTix.Communications.Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region "Properties"

        public UInt32 RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        public UInt32 InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        public byte[] Adat { get; private set; }

        #endregion

        #region Override metódusok
        public override string ToString()
        {
            return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

        #endregion

        #region Interface metódusok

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
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(RekordId);
                bw.Write(InicializalasFileSorszam);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            // Kept before parsing, so Adat reflects the input even when it is longer than 8 bytes.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Bytes 0-3 become the record id and bytes 4-7 the file sequence number; for
                // example, 01 00 00 00 02 00 00 00 gives 1 and 2. SetEszkozNaploSpecFromRow relies
                // on the same offsets.
                Packets.ReadFromReader(br, ref _rekordId);
                Packets.ReadFromReader(br, ref _inicializalasFileSorszam);
            }
        }

        #endregion
    }
}
