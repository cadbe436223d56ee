/*
 * Carries a single key byte as a 1-byte packet. FromBytes rejects null or empty input, reads the
 * first byte into Key and keeps the whole input in Adat. ToBytes writes the byte back.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketGomb : IPacket, ILog
    {
        
        /// <summary>
        /// One byte, so any non-empty array passes the length check in FromBytes.
        /// </summary>
        public const int SIZE = 1; // 1 bajt

        private Byte _key;

        #region Public Properties

        public Byte Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public byte[] Adat { get; set; }
        #endregion

        #region Interface Members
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
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_key);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _key);
            }
            // Stored after the read, so Adat holds the full input even when it is longer than
            // SIZE.
            Adat = data;
        }

        #endregion
    }
}
