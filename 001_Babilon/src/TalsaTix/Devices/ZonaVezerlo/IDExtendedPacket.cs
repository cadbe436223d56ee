/*
 * Serializes a device identification block followed by extended limits to and from a fixed
 * little-endian byte layout. The embedded IDPacketNew comes first, then twelve bytes of this
 * class's own fields, so the total size depends on IDPacketNew.GetSize(). ToBytes and FromBytes
 * walk the fields in the same order, and that shared order is the only thing tying the two layouts
 * together.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// Twelve bytes of own fields: MaxNaploIndex 2 + ParancsTablaRekordId 4 + four single-byte
        /// counts 4 + MaxDataLength 2 = 12.
        /// </summary>
        public const int BaseSize = 12; // + IDPacketNew.Size

        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private uint _parancsTablaRekordId;
        private byte _dataCount;
        private byte _modeCount;
        private byte _structureCount;
        private byte _structureParameterCount;
        private UInt16 _maxDataLength;

        public IDExtendedPacket()
        {
            // Created here so IDPacket is never null and GetSize can be called before FromBytes.
            _idPacket = new IDPacketNew();
        }

        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
        }
        public UInt16 MaxNaploIndex
        {
            get { return _maxNaploIndex; }
            set { _maxNaploIndex = value; }
        }
        public uint ParancsTablaRekordId
        {
            get { return _parancsTablaRekordId; }
            set { _parancsTablaRekordId = value; }
        }
        public byte DataCount
        {
            get { return _dataCount; }
            set { _dataCount = value; }
        }
        public byte ModeCount
        {
            get { return _modeCount; }
            set { _modeCount = value; }
        }
        public byte StructureCount
        {
            get { return _structureCount; }
            set { _structureCount = value; }
        }
        public byte StructureParameterCount
        {
            get { return _structureParameterCount; }
            set { _structureParameterCount = value; }
        }
        public UInt16 MaxDataLength
        {
            get { return _maxDataLength; }
            set { _maxDataLength = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        /// <summary>
        /// Gives the same result as GetSize, because the expected length does not depend on the
        /// incoming bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            // Buffer capacity is preset to the full packet size, and BinaryWriter writes the
            // integers little-endian.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The field order here must mirror FromBytes, because swapping any two writes
                // changes the byte layout.
                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                bw.Write(DataCount);
                bw.Write(ModeCount);
                bw.Write(StructureCount);
                bw.Write(StructureParameterCount);
                bw.Write(MaxDataLength);
                bw.Flush();
                byte[] result = ms.GetBuffer();
                return result;
            }
        }
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The check only rejects short input, so an array with trailing bytes beyond the
            // packet is accepted.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Receives the instance created in the constructor, so _idPacket itself is not
                // replaced, and the following reads continue from the same reader.
                Packets.ReadFromReader(br, _idPacket);
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
                Packets.ReadFromReader(br, ref _dataCount);
                Packets.ReadFromReader(br, ref _modeCount);
                Packets.ReadFromReader(br, ref _structureCount);
                Packets.ReadFromReader(br, ref _structureParameterCount);
                Packets.ReadFromReader(br, ref _maxDataLength);
            }
        }

        #endregion
    }
}
