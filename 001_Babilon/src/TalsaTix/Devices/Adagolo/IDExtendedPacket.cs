/*
 * Wraps a single IDPacketNew as an IPacket. Size queries, serialization and parsing are all handed
 * to the inner packet, so the wrapper adds no bytes of its own and BaseSize stays 0.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class IDExtendedPacket : IPacket
    {
        public const int BaseSize = 0;
        /// <summary>
        /// Created once in the constructor and never replaced, so FromBytes fills this same
        /// instance and callers holding IDPacket see the parsed values.
        /// </summary>
        private IDPacketNew _idPacket;
        public IDExtendedPacket()
        {
            this._idPacket = new IDPacketNew();
        }
        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
        }
        public int GetSize()
        {
            return this.IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return this.IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(this.IDPacket.ToBytes());

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum length is the inner packet's full GetSize, so a shorter array is
            // rejected before any byte is read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Reading goes through the shared Packets helper with the reader at offset 0, so
                // the inner packet's fields come from the start of data.
                TalsaTix.Communications.Packets.ReadFromReader(br, _idPacket);
               
            }
        }
    }
}
