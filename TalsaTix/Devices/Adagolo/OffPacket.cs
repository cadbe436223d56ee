/*
 * Represents the fixed OFF command as a 4-byte text field built from the string at construction.
 * ToBytes writes only that field, and FromBytes replaces it with bytes read from the input without
 * touching OffString.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class OffPacket : IPacket
    {
        public const int BaseSize = 4;
        private byte[] _off;
        private string _offString;

        #region Constructor
        public OffPacket()
        {
            OffString = "OFF";
            // Requests 4 bytes to match BaseSize; GetSize and the 4-byte capacity used by ToBytes
            // rely on Off having that length.
            Off = Packets.GetBytesFromString(OffString, 4);
        }
        #endregion

        #region Properties
        public byte[] Off
        {
            get { return _off; }
            set { _off = value; }
        }

        public string OffString
        {
            get { return _offString; }
            set { _offString = value; }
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
                BinaryWriter writer = new BinaryWriter(ms);

                // Written raw with no length prefix.
                writer.Write(Off);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input with fewer than 4 bytes is rejected before anything is read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _off);
            }
        }
        #endregion
    }
}
