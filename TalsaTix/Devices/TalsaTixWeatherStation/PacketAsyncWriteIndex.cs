    /*
     * Carries a single four-byte write index, written little-endian by BinaryWriter and read from
     * the first four bytes of a buffer. Extra input bytes are ignored and the raw input is not
     * kept.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class PacketAsyncWriteIndex : IPacket
        {
            #region MetaData
            public const int BaseSize = 4;
            #endregion

            #region Fields
            private uint _writeIndex;
            #endregion

            #region Constructor
            public PacketAsyncWriteIndex()
            {
            }
            #endregion

            #region Properties
            public UInt32 WriteIndex
            {
                get { return _writeIndex; }
                set { _writeIndex = value; }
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

                    // Example: WriteIndex 258 is written as bytes 02 01 00 00.
                    wr.Write(WriteIndex);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                // Shorter input throws before anything is read, leaving WriteIndex unchanged.
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref _writeIndex);
                }

            }

            #endregion
        }  
    }
