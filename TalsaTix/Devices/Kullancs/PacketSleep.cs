/*
 * Builds a fixed 6-byte outgoing command holding the text SLEEP; it only serializes, and FromBytes
 * throws NotSupportedException.
 */
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class PacketSleep : IPacket
    {
        /// <summary>
        /// Same value that GetSize and GetSizeFromBytes return as a literal, and the field length
        /// requested in the constructor.
        /// </summary>
        public const int SIZE = 6;

        private byte[] _sleep;

        public PacketSleep()
        {
            _sleep = Packets.GetBytesFromString("SLEEP", 6);
        }
        
        public byte[] Sleep
        {
            get { return _sleep; }
            set { _sleep = value; }
        }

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
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(_sleep);


                bw.Flush();

                return buffer.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new System.NotSupportedException();
        }
    }
}
