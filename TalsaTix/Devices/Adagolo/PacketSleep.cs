/*
 * Builds the fixed SLEEP command as a 6-byte text field; it is send-only, and FromBytes rejects
 * any input.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketSleep : IPacket
    {
        public const int SIZE = 6;
        private byte[] _sleep;

        #region Constructor
        public PacketSleep()
        {
            // Requests 6 bytes, matching the literal 6 returned by GetSize and the capacity used
            // by ToBytes.
            _sleep = Packets.GetBytesFromString("SLEEP", 6);
        }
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
            return 6;
        }

        public int GetSizeFromBytes()
        {
            return 6;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // Written raw with no length prefix, so the packet holds only the text field.
                writer.Write(_sleep);

                writer.Flush();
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
