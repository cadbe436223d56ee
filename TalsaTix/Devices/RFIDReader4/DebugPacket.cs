/*
 * Wraps a fixed 16-byte raw message from the reader. FromBytes keeps the whole input in Adat,
 * reads the first 16 bytes into the Uzenet buffer and renders them as text in UzenetString, and
 * ToBytes writes Uzenet back out. An instance can be built empty or from a database row whose
 * ADAT_STRING column holds the bytes as hex text. The log record class copies UzenetString into
 * its AdatString for log type 9.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.Database;

namespace TalsaTix.Devices.RFIDReader4
{
    public class DebugPacket
        : ILog
        , IPacket
    {
        public const int BaseSize = 16;
        #region Member
        private byte[] _uzenet;
        #endregion
        #region Constructors
        public DebugPacket()
        {
            // Starting with a BaseSize buffer means ToBytes yields 16 bytes even before any
            // FromBytes call.
            _uzenet = new byte[DebugPacket.BaseSize];
            // Stays empty until FromBytes runs, so ToString prints an empty message before then.
            UzenetString = "";
        }
        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion
        #region Properties
        public byte[] Uzenet
        {
            get
            {
                return _uzenet;
            }
            set
            {
                _uzenet = value;
            }
        }

        public string UzenetString { get; set; }
        public byte[] Adat { get; private set; }
        #endregion
        #region Method
        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }
        
        #endregion
        #region IPacket Member
        public int GetSize()
        {
            return DebugPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return DebugPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(this.Uzenet);

                bw.Flush();
                // GetBuffer returns the stream's whole internal array, so the result is exactly
                // BaseSize long only while Uzenet holds 16 bytes.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the caller's whole array, including any bytes past the first 16.
            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _uzenet);
                UzenetString = Packets.ByteDumpWithoutAppendLine(this._uzenet, " ");
            }
        }

        #endregion
    }
}
