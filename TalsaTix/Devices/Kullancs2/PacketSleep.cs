/*
 * Builds and parses a sleep command that consists only of a six-byte tag made from the text
 * "SLEEP". The constructor sets the tag, and ToBytes writes it raw. FromBytes replaces it with the
 * first six bytes of any input that is at least six long.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public partial class PacketSleep : IPacket
    {
        /// <summary>
        /// Sleep command made only of the 6-byte "SLEEP" tag.
        /// </summary>
        public const int SIZE = 6;
        #region Construct

        public PacketSleep() 
        {
           _sleep = Packets.GetBytesFromString("SLEEP", 6);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Its length alone decides the message size, since nothing else is written.
        /// </summary>
        byte[] _sleep;
        public byte[] Sleep
        {
            get { return _sleep; }
            set
            {
                _sleep = value;
            }
        }

        #endregion

        #region IPacket belső implementáció

        /// <summary>
        /// Returns a literal 6 rather than SIZE; both must be kept equal.
        /// </summary>
        public int GetSize() { return 6; }

        public int GetSizeFromBytes() { return 6; }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // The input is not compared to the "SLEEP" tag, so any six bytes are accepted and
                // stored.
                _sleep = reader.ReadBytes(6);
            }
        }

        #region To-From Bytes

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_sleep);

                bw.Flush();
                // Returns the stream's underlying array, which is six long when the tag is.
                return ms.GetBuffer();
            }
        }

        #endregion

        #endregion

    }
}
