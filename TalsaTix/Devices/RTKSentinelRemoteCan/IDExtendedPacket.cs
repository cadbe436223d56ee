/*
 * Extends an IDPacketNew with a 2-byte maximum log index and a 4-byte command table record id. The
 * wire layout is the ID packet's own bytes first, then MaxNaploIndex and then
 * ParancsTablaRekordId, written little-endian by BinaryWriter. FromBytes reads the same fields
 * back in that order into the existing inner packet and fields.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// Counts only the two trailing fields: 2 bytes for the ushort plus 4 for the uint.
        /// </summary>
        public const int BaseSize = 6; // a packetnak a saját mérete

        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private uint _parancsTablaRekordId;

        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }

        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
        }

        public ushort MaxNaploIndex
        {
            get { return _maxNaploIndex; }
            set { _maxNaploIndex = value; }
        }

        public uint ParancsTablaRekordId
        {
            get { return _parancsTablaRekordId; }
            set { _parancsTablaRekordId = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            // Grows with the inner packet: an ID packet of n bytes gives a total of n + 6.
            return BaseSize + IDPacket.GetSize(); 
        }

        public int GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(IDPacket.ToBytes());
                writer.Write(MaxNaploIndex);
                writer.Write(ParancsTablaRekordId);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Rejects input shorter than the inner packet plus 6 bytes before any field is read.
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                Packets.ReadFromReader(reader, _idPacket);
                Packets.ReadFromReader(reader, ref _maxNaploIndex);
                Packets.ReadFromReader(reader, ref _parancsTablaRekordId);
            }
        }

        #endregion
    }
}
