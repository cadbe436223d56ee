    /*
     * Parses the device's answer to a log read: a one-byte error code, a four-byte write index,
     * and any remaining bytes as file data. Serializing writes back only the five-byte head;
     * FileAdat is not written.
     */
    using TalsaTix.Communications;
    using System;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class LogReadResponseWithFileId : IPacket
        {
            public byte[] Adat;
            public byte[] FileAdat;

            public LogReadResponseWithFileId()
            {
            }

            #region MetaData
            /// <summary>
            /// One error byte plus the four-byte WriteIndex.
            /// </summary>
            public const int Size = 5;
            #endregion

            #region Fields
            private byte _error;

            private uint _writeIndex;

            #endregion

            #region Properties
            public byte Error
            {
                get { return _error; }
                set { _error = value; }
            }

            public UInt32 WriteIndex
            {
                get { return _writeIndex; }
                set { _writeIndex = value; }
            }

            #endregion

            #region IPacket Members

            public int GetSize()
            {
                return Size;
            }

            public int GetSizeFromBytes()
            {
                return Size;
            }

            public byte[] ToBytes()
            {
                using (MemoryStream ms = new MemoryStream(GetSize()))
                {
                    BinaryWriter wr = new BinaryWriter(ms);

                    wr.Write(Error);
                    wr.Write(WriteIndex);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }


            public void FromBytes(byte[] data)
            {
                if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
                if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

                // Raw input is kept by reference, including the file data part.
                Adat = data;

                using (MemoryStream ms = new MemoryStream(data))
                {
                    BinaryReader rd = new BinaryReader(ms);

                    Packets.ReadFromReader(rd, ref _error);
                    Packets.ReadFromReader(rd, ref  _writeIndex);

                    // Takes everything after the five head bytes. Example: 25 input bytes give 20
                    // bytes of file data, and exactly five give an empty FileAdat.
                    FileAdat = rd.ReadBytes(data.Length - Size);
                }
            }

            #endregion
        }  
    }
