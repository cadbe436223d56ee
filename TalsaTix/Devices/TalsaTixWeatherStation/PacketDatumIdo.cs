    /*
     * Wraps a MicroDateTime as both a date-time log body and a standalone packet. It serializes
     * through the value's own ToBytes. It reads by filling the existing instance created in the
     * constructor.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class PacketDatumIdo : IPacket, ILog
        {
            public PacketDatumIdo()
            {
                // FromBytes passes this object to the reader rather than replacing it, so it must
                // exist before any read.
                _datumIdo = new MicroDateTime();
            }

            #region MetaData

            /// <summary>
            /// The reported size is this constant, not computed from what DatumIdo serializes to.
            /// </summary>
            public const int SIZE = 6;

            #endregion

            #region Fields

            private MicroDateTime _datumIdo;

            #endregion

            #region Properties

            public MicroDateTime DatumIdo
            {
                get { return _datumIdo; }
                set { _datumIdo = value; }
            }

            public byte[] Adat { get; set; }

            #endregion

            #region IPacket Members

            public int GetSize()
            {
                return SIZE;
            }

            public int GetSizeFromBytes()
            {
                return SIZE;
            }

            public byte[] ToBytes()
            {
                using (MemoryStream ms = new MemoryStream(GetSize()))
                {
                    BinaryWriter wr = new BinaryWriter(ms);

                    wr.Write(_datumIdo.ToBytes());

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                int size = GetSizeFromBytes();

                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, _datumIdo);
                }

                // Set only after a successful read, so a failed read leaves the previous raw bytes
                // in Adat.
                Adat = data;
            }

            #endregion
        }  
    }
