/*
 * Builds a fixed 5-byte outgoing command holding the text INIC; it only serializes, and FromBytes
 * throws NotSupportedException.
 */
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs
{
    public class PacketInic : IPacket
    {
        private byte[] _inic;

        public PacketInic()
        {
            // The text is requested as a 5-byte field to match GetSize, so the written command
            // fills the buffer.
            _inic = Packets.GetBytesFromString("INIC", 5);
        }
        
        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
        }

        public int GetSize()
        {
            return 5;
        }

        public int GetSizeFromBytes()
        {
            return 5;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream buffer = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(buffer);

                bw.Write(_inic);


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
