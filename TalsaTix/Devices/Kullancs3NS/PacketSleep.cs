/*
 * Builds the 6-byte sleep command, which holds only a constant field derived from "SLEEP". ToBytes
 * writes that field as is, and FromBytes throws, so the class is only used for sending.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>        
    /// Eszköz alvás parancsa
    /// 
    /// [        Összes mező        ]                                                                          :   6 bájt (1..6)
    /// [           SLEEP           ]                                                                          :   6 bájt (1..6)
    /// 
    /// </summary>
    public class PacketSleep : IPacket
    {
        /// <summary>
        /// The whole packet is the single 6-byte constant.
        /// </summary>
        public const int SIZE = 6;

        private Byte[] _sleep;

        #region Constructors

        public PacketSleep()
        {
            // The string is turned into a 6-byte field matching SIZE.
            this._sleep = Packets.GetBytesFromString("SLEEP", 6);
        }

        #endregion

        #region Fields

        public byte[] Sleep { get { return this._sleep; } set { this._sleep = value; } }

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
                using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                w.Write(_sleep);
                w.Flush();

                // Capacity is 6 and 6 bytes are written, so the returned buffer holds exactly the
                // command.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Parsing is not supported; any call throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
