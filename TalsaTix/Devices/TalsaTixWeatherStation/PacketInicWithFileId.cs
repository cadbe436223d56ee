    /*
     * Builds an outgoing 13-byte command: a five-byte marker from "INIC", then the record id and
     * file index as four-byte little-endian values. Parsing is not supported.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class PacketInicWithFileId : IPacket
        {
            /// <summary>
            /// Argument order is file index then record id, while ToBytes writes the record id
            /// before the file index.
            /// </summary>
            public PacketInicWithFileId(uint fileIndex, uint recordId)
            {
                _inic = Packets.GetBytesFromString("INIC", 5);
                _fileIndex = fileIndex;
                RecordId = recordId;
            }

            #region MetaData

            /// <summary>
            /// 5 marker bytes plus two four-byte uints.
            /// </summary>
            public const int SIZE = 13;

            #endregion

            #region Fields

            private byte[] _inic;
            private uint _recordId;
            private uint _fileIndex;

            #endregion

            #region Properties

            public byte[] Inic
            {
                get { return _inic; }
                set { _inic = value; }
            }

            public uint RecordId
            {
                get { return _recordId; }
                set { _recordId = value; }
            }

            public uint FileIndex
            {
                get { return _fileIndex; }
                set { _fileIndex = value; }
            }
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

                    wr.Write(_inic);
                    wr.Write(_recordId);
                    wr.Write(_fileIndex);

                    wr.Flush();

                    return ms.GetBuffer();
                }
            }

            public void FromBytes(byte[] data)
            {
                throw new NotSupportedException();
            }

            #endregion
        }  
    }
