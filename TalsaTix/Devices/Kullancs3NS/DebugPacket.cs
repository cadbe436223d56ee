/*
 * Holds a fixed 16-byte debug message, the body that BaseLogPacket creates for log type 9.
 * FromBytes reads the bytes into Uzenet and stores a space-separated dump of them in UzenetString,
 * which ToString shows. ToBytes writes Uzenet back unchanged. The DataRow constructor first
 * converts the hex text in ADAT_STRING into bytes.
 */
using System;
using System.Data;
using System.IO;
using Newtonsoft.Json.Converters;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Debug packet in log.
    /// </summary>
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;
        private byte[] _uzenet;

        public DebugPacket()
        {
            // Starts with 16 zero bytes so that ToBytes writes the full length even before any
            // read.
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        public DebugPacket(DataRow dr): this()
        {
            // Expects the ADAT_STRING column to hold hex text; input that gives fewer than 16
            // bytes makes FromBytes throw.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #region Proeprties

        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public string UzenetString { get; set; }

        public byte[] Adat { get; private set; }

        #endregion

        #region Methods 

        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", UzenetString);
        }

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
            using(var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(Uzenet);

                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if(data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than the fixed 16 bytes is rejected.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            Adat = data;

            using(var msIn = new MemoryStream(data))
            {
                var brIn = new BinaryReader(msIn);

                Packets.ReadFromReader(brIn, ref _uzenet);
                // UzenetString is only updated here; assigning Uzenet directly leaves the text as
                // it was.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion
    }
}
