    /*
     * Reads and writes the eight-byte body shared by Reset, Inic and factory-state log records: a
     * record id, then an initialization file number, each a four-byte unsigned value.
     * BaseLogPacket picks this class for those three types. It can also be rebuilt from a stored
     * row whose ADAT_STRING column holds the bytes as hex.
     */
    using System;
    using System.Data;
    using System.IO;
    using TalsaTix.Communications;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        /// <summary>
        /// Log csomag felépítése.
        /// </summary>
        public class PacketResetLog : ILog
        {
            public PacketResetLog()
            {
                
            }

            /// <summary>
            /// The row must have an ADAT_STRING column that decodes to at least eight bytes, or the
            /// indexer or FromBytes throws.
            /// </summary>
            public PacketResetLog(DataRow dr)
                : this()
            {
                FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
            }

            #region MetaData

            public const int BaseSize = 8;

            #endregion

            #region Fields

            private uint _rekordId;
            private uint _inicializalasFileSorszam;

            #endregion

            #region Properties

            /// <summary>
            /// Utolsó log rekordja.
            /// </summary>
            public uint RekordId
            {
                get { return _rekordId; }
                set { _rekordId = value; }
            }

            /// <summary>
            /// Inicializálás file sorszáma.
            /// </summary>
            public uint InicializalasFileSorszam
            {
                get { return _inicializalasFileSorszam; }
                set { _inicializalasFileSorszam = value; }
            }

            public byte[] Adat { get; private set; }

            #endregion

            #region Overrides

            public override string ToString()
            {
            
                return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
                    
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

                    // Example: RekordId 5 and InicializalasFileSorszam 2 are written as 05 00 00
                    // 00 02 00 00 00.
                    wr.Write(RekordId);
                    wr.Write(InicializalasFileSorszam);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                // Both checks run before Adat or the fields are touched, so bad input leaves the
                // previous values in place.
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                // Keeps the caller's array even if it is longer than eight bytes; only the first
                // eight are read.
                Adat = data;
                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref _rekordId);
                    Packets.ReadFromReader(rd, ref _inicializalasFileSorszam);
                }
            }

            #endregion
        }
    }
