/*
 * Builds the fixed 4-byte OFF command. The constructor turns the word into bytes, ToBytes writes
 * those bytes as the whole packet, and FromBytes reads them back into Off after checking the
 * length.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class OffPacket : IPacket
    {
        public const int BaseSize = 4;
        private byte[] _off;
        private string _offString;

        public OffPacket()
        {
            OffString = "OFF";

            // The 3-letter word is padded to 4 bytes, which is the whole packet and matches
            // BaseSize.
            Off = Packets.GetBytesFromString(OffString, 4);
        }

        /// <summary>
        /// Off is the only thing written to the wire. Setting OffString later does not re-encode
        /// it.
        /// </summary>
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

        public int GetSize()
        {
            return 4;
        }

        public int GetSizeFromBytes()
        {
            return 4;
        }

        public byte[] ToBytes()
        {
            // The capacity is 4, so GetBuffer returns exactly 4 bytes while Off stays 4 long. A
            // longer Off makes the stream grow.
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(Off);


                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        /// <summary>
        /// Only the command word is read; no record id follows in this packet.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Any array shorter than 4 bytes is rejected before anything is read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream buffer = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(buffer);

                Packets.ReadFromReader(br, ref _off);
            }
        }
    }
}
