    /*
     * Holds the two-byte body of a SecOffset log record, an unsigned count of seconds.
     * LogFileWithFileId uses Offset as the time shift for this record and for the records after it
     * in the same file. The shift can therefore range from 0 to 65535 seconds, about 18.2 hours.
     */
    using System;
    using System.IO;
    using TalsaTix.Communications;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class SecOffsetPacket : ILog
        {
            public SecOffsetPacket()
            {

            }

            #region MetaData

            public const int BaseSize = 2;

            #endregion

            #region Fields

            private ushort _offset;

            #endregion

            #region Properties

            public ushort Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }

            public byte[] Adat { get; private set; }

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

                    // Example: Offset 3600 is written as bytes 10 0E.
                    wr.Write(Offset);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref _offset);

                    
                }

                // Set only after a successful read, so input that fails the size check leaves the
                // previous Adat.
                Adat = data;
            }

            #endregion
        }
    }
