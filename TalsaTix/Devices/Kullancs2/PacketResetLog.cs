/*
 * Logs a reset by its 4-byte record id. FromBytes reads the id from the start of a buffer and
 * keeps the whole buffer in Adat, and ToBytes writes the id back. The DataRow constructor converts
 * the ADAT_STRING column from hex text and sends it through FromBytes. ToString shows the id for
 * display in the log.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using Newtonsoft.Json;


namespace TalsaTix.Devices.Kullancs2
{
    public class PacketResetLog : ILog, IPacket
    {
        public const int BaseSize = 4;

        #region Construct

        public PacketResetLog(){}

        public PacketResetLog(DataRow dr)
            : this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion

        #region Properties

        private uint _rekordId;
        public uint RekordId
        {
            get { return _rekordId; }
            set
            {
                _rekordId = value;
            }
        }

        public byte[] Adat
        {
            get;
            private set;
        }


        #endregion

        #region Functions

        public override string ToString()
        {
            return String.Format("RekordId: {0}; ", this.RekordId);
        }


        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return BaseSize; }

        public int GetSizeFromBytes() { return BaseSize; }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // BinaryWriter writes the uint in little-endian order, so id 1 goes out as 01 00
                // 00 00, filling the 4-byte capacity exactly.
                bw.Write(RekordId);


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

            // Adat is the caller's array itself. It is stored before parsing, so it stays set even
            // if the read below throws.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _rekordId);
            }
        }
        #endregion
        #endregion
    }
}
