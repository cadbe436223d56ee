    /*
     * Holds a debug log body: a fixed 16-byte raw message plus a readable dump of those bytes.
     * BaseLogPacket creates it for Debug records, or it is rebuilt from a stored row whose
     * ADAT_STRING column holds the bytes as hex text. FromBytes fills both the raw array and the
     * dump string.
     */
    using System;
    using System.Data;
    using System.IO;
    using TalsaTix.Communications;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        /// <summary>
        /// Debug üzenet log csomagja.
        /// </summary>
        public class DebugPacket : ILog
        {
            public DebugPacket()
            {
                // Starts as 16 zero bytes so ToBytes yields a full-length body before any read.
                _uzenet = new byte[BaseSize];
                UzenetString = "";
            }

            /// <summary>
            /// The ADAT_STRING column must exist and decode to at least 16 bytes, or the indexer or
            /// FromBytes throws.
            /// </summary>
            public DebugPacket(DataRow dr) : this()
            {
                FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
            }

            #region MetaData

            public const int BaseSize = 16;

            #endregion

            #region Fields

            private byte[] _uzenet;

            #endregion

            #region Properties

            public byte[] Uzenet
            {
                get { return _uzenet; }
                set { _uzenet = value; }
            }

            public string UzenetString { get; set; }

            public byte[] Adat { get; private set; }

            #endregion

            #region Overrides

            public override string ToString()
            {
                return String.Format("Üzenet: {0}; ", UzenetString);
            }

            #endregion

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
                    BinaryWriter wr = new BinaryWriter(ms);

                    // Writes whatever array Uzenet holds, so the output matches BaseSize only
                    // while Uzenet stays 16 bytes long.
                    wr.Write(Uzenet);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                Adat = data;
                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref _uzenet);

                    // The dump is rebuilt from the bytes just read, joined by single spaces.
                    // UzenetString is refreshed only here, so assigning Uzenet later does not
                    // update it.
                    UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
                }
            }

            #endregion
        }
    }
