    /*
     * Carries a single two-byte parameter version number. BinaryWriter writes it little-endian,
     * and it is read back from the first two bytes of a buffer.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class PacketAsyncParamsVersion : IPacket
        {
            #region MetaData
            public const int BaseSize = 2;
            #endregion

            #region Fields
            private ushort _verzio;
            #endregion

            #region Constructor
            public PacketAsyncParamsVersion()
            {
            }
            #endregion

            #region Properties
            public UInt16 Verzio
            {
                get { return _verzio; }
                set { _verzio = value; }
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

                    // Example: Verzio 0x0102 is written as bytes 02 01.
                    wr.Write(Verzio);
                                        
                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                // Anything past the first two bytes is ignored. Unlike the log packets, the raw
                // input is not kept.
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref _verzio);
                }
            }

            #endregion
        }  
    }
