    /*
     * Builds the outgoing six-byte sleep command. Its whole content is the marker made from
     * "SLEEP" at a requested length of six bytes, and it cannot be parsed.
     */
    using System;
    using TalsaTix.Communications;
    using System.IO;

    namespace TalsaTix.Devices.TalsaTixWeatherStation
    {
        public class PacketSleep : IPacket
        {
            public PacketSleep()
            {
                _sleep = Packets.GetBytesFromString("SLEEP", 6);
            }

            #region MetaData

            public const int SIZE = 6;

            #endregion

            #region Fields

            private byte[] _sleep;

            #endregion

            #region Properties

            public byte[] Sleep
            {
                get { return _sleep; }
                set { _sleep = value; }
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

                    // The marker is written as raw bytes with no length prefix, so the output
                    // length is the marker array's length.
                    wr.Write(_sleep);
                   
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
