/*
 * Holds one 16-bit params version as a fixed 2-byte packet, written with BinaryWriter and read
 * back with Packets.ReadFromReader.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// Matches the literal 2 that GetSize and GetSizeFromBytes return, so a layout change means
        /// updating all three.
        /// </summary>
        public const int Size = 2;
        UInt16 _paramsVersion; //2
        public StatusPacket() { }

        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }


        public int GetSize()
        {
            return 2;
        }

        public int GetSizeFromBytes()
        {
            return 2;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The single UInt16 is the whole payload, written little-endian.
                bw.Write(ParamsVersion);


                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Longer arrays pass the check, and only their first two bytes are read.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The field is filled through out, so the ParamsVersion setter is bypassed.
                Packets.ReadFromReader(br, out _paramsVersion);

            }
        }
    }
}
