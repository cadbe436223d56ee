    /*
     * Builds an outgoing 16-byte command: an eight-byte text marker from "DEFAULT", then the
     * record id and the file index as four-byte little-endian values. It is write-only; FromBytes
     * throws NotSupportedException.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class PacketGyariAllapotWithFileId : IPacket
        {
            /// <summary>
            /// Takes the record id first and the file id second, the reverse of
            /// PacketInicWithFileId's constructor, though both write the record id first.
            /// </summary>
            public PacketGyariAllapotWithFileId(uint rekordId, uint fileId)
            {
                RecordId = rekordId;
                _default = Packets.GetBytesFromString("DEFAULT", 8);
                FileIndex = fileId;
            }

            #region MetaData

            /// <summary>
            /// 8 marker bytes plus two four-byte uints.
            /// </summary>
            public const int SIZE = 16;

            #endregion

            #region Fields

            private byte[] _default;
            private uint _recordId;
            private uint _fileIndex;
            #endregion

            #region Properties

            public byte[] Default
            {
                get { return _default; }
                set { _default = value; }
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

                    wr.Write(_default);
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
