/*
 * Wraps a single IDPacketNew and hands all sizing and serialization to it, so this packet's bytes
 * are the inner packet's bytes. The wrapped instance is created in the constructor and has no
 * setter; FromBytes fills that same object in place.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class IDExtendedPacket : IPacket
    {
        public const int BaseSize = 0;
        private IDPacketNew _idPacket;

        #region Constructor
        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }
        #endregion

        #region Properties
        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
        }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return (IDPacket.GetSize());
        }

        public int GetSizeFromBytes()
        {
            // The minimum accepted input length is the inner packet's full size, so shorter data
            // is rejected before any reading.
            return IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // Writes the inner packet's bytes with no header of its own.
                writer.Write(IDPacket.ToBytes());

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, _idPacket);
            }
        }
        #endregion
    }
}
