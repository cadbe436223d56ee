/*
 * Serialises and parses a device identification packet: a nested IDPacket comes first, followed by
 * 12 bytes of count and limit fields. ToBytes and FromBytes handle the fields in the same order,
 * so a change to one must be mirrored in the other. Both size methods add BaseSize to the size of
 * the current nested IDPacket. FromBytes overwrites the existing fields and the nested packet
 * rather than creating new objects.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Kullancs2
{
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// Byte count of the fields after the nested IDPacket: 2 (MaxNaploIndex) + 4
        /// (ParancsTablaRekordId) + four single bytes + 2 (MaxDataLength) = 12.
        /// </summary>
        public const int BaseSize = 12;

        /// <summary>
        /// Created once in the constructor and never replaced; FromBytes refills this same
        /// instance, so callers holding the IDPacket reference see the parsed values.
        /// </summary>
        private IDPacket _idPacket = null;
        private ushort _maxNaploIndex = 0;
        private uint _parancsTablaRekordId = 0;
        private byte _dataCount = 0;
        private byte _modeCount = 0;
        private byte _structureCount = 0;
        private byte _structureParameterCount = 0;
        private ushort _maxDataLength = 0;

        public IDExtendedPacket()
        {
            _idPacket = new IDPacket();
        }

        public IDPacket IDPacket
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

        public ushort MaxDataLength
        {
            get { return _maxDataLength; }
            set { _maxDataLength = value; }
        }

        public int GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        /// <summary>
        /// Same as GetSize: the nested packet's size comes from the current instance, not from the
        /// incoming bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                // The nested packet comes first, then the fields in BinaryWriter's little-endian
                // layout; FromBytes reads them back in exactly this sequence.
                writer.Write(IDPacket.ToBytes());
                writer.Write(MaxNaploIndex);
                writer.Write(ParancsTablaRekordId);
                writer.Write(DataCount);
                writer.Write(ModeCount);
                writer.Write(StructureCount);
                writer.Write(StructureParameterCount);
                writer.Write(MaxDataLength);

                writer.Flush();

                // GetBuffer returns the stream's internal array without copying it; that array was
                // allocated at GetSize() bytes.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The size is checked before anything is read, so a short buffer fails with
            // PacketException before any field is overwritten.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, _idPacket);
                Packets.ReadFromReader(reader, ref _maxNaploIndex);
                Packets.ReadFromReader(reader, ref _parancsTablaRekordId);
                Packets.ReadFromReader(reader, ref _dataCount);
                Packets.ReadFromReader(reader, ref _modeCount);
                Packets.ReadFromReader(reader, ref _structureCount);
                Packets.ReadFromReader(reader, ref _structureParameterCount);
                Packets.ReadFromReader(reader, ref _maxDataLength);
            }
        }
    }
}
