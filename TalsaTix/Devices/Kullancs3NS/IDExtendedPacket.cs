/*
 * Serializes a nested IDPacketNew followed by a 16-bit MaxNaploIndex and a 32-bit
 * ParancsTablaRekordId, and parses the same layout back. The length is the fixed 6-byte tail plus
 * whatever the nested packet reports. ToBytes and FromBytes must keep the same field order: nested
 * packet, then index, then record id.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// Size of the tail only: 2 bytes for the UInt16 MaxNaploIndex plus 4 for the UInt32
        /// ParancsTablaRekordId.
        /// </summary>
        public const int BaseSize = 6;

        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private UInt32 _parancsTablaRekordId;

        public IDExtendedPacket()
        {
            // Created once and exposed without a setter, so FromBytes fills this same instance in
            // place.
            this._idPacket = new IDPacketNew();
        }

        #region Fields

        public IDPacketNew IDPacket { get { return this._idPacket; } }

        public UInt16 MaxNaploIndex { get { return this._maxNaploIndex; } set { this._maxNaploIndex = value; } }

        public UInt32 ParancsTablaRekordId { get { return this._parancsTablaRekordId; } set { this._parancsTablaRekordId = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return IDExtendedPacket.BaseSize + this.IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            // The expected input length comes from the current nested instance, the same as
            // GetSize.
            return IDExtendedPacket.BaseSize + this.IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                w.Write(this.IDPacket.ToBytes());
                w.Write(this.MaxNaploIndex);
                w.Write(this.ParancsTablaRekordId);

                w.Flush();

                // GetBuffer returns the stream's internal array, whose capacity was set to
                // GetSize.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                // The nested packet is read first because it sits at the start of the layout.
                Packets.ReadFromReader(r, this._idPacket);
                Packets.ReadFromReader(r, ref this._maxNaploIndex);
                Packets.ReadFromReader(r, ref this._parancsTablaRekordId);
            }
        }

        #endregion
    }
}
