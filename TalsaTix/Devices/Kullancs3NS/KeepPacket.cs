/*
 * Fixed five-byte packet whose content comes from the text "KEEP", turned into bytes by
 * Packets.GetBytesFromString with a length of 5. ToBytes writes Off as it is. FromBytes reads
 * bytes back into Off. OffString is set only by the constructor and is not changed by reading.
 */
using System;
using Newtonsoft.Json.Converters;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class KeepPacket : IPacket
    {
        public const int BaseSize = 5;
        private byte[] _off;
        private string _offString;

        #region Constructors

        public KeepPacket()
        {
            OffString = "KEEP";
            // Asks for 5 bytes from a 4-character string; how the extra byte is filled is left to
            // Packets.GetBytesFromString.
            Off = Packets.GetBytesFromString(OffString, BaseSize);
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

        #region Methods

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
            using (var msOut = new MemoryStream(GetSize()))
            {
                var brOut = new BinaryWriter(msOut);

                brOut.Write(Off);

                brOut.Flush();
                return msOut.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 5 bytes is rejected; unlike the other packets, the input array is
            // not kept in an Adat property.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var memoryStream = new MemoryStream(data))
            {
                var binaryReader = new BinaryReader(memoryStream);

                Packets.ReadFromReader(binaryReader, ref _off);
            }
        }

        #endregion
    }
}
