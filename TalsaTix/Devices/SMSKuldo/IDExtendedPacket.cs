/*
 * Lays out an extended identification block: the nested IDPacketNew bytes followed by 12 bytes of
 * log-index, command-record and table-count fields. ToBytes and FromBytes walk the fields in the
 * same order, so adding or reordering a field means changing both methods and BaseSize. The total
 * size depends on the nested packet's GetSize, so the length check in FromBytes uses whatever
 * IDPacketNew reports.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// 2 (MaxNaploIndex) + 4 (ParancsTablaRekordId) + 4 × 1 (the four counts) + 2
        /// (MaxDataLength) = 12, not counting IDPacket.
        /// </summary>
        public const int BaseSize = 12;

        /// <summary>
        /// FromBytes reads into this existing instance, so the constructor's object, or any
        /// replacement set through IDPacket, must be non-null before parsing.
        /// </summary>
        private IDPacketNew _idPacket;
        private ushort _maxNaploIndex;              // A naplóban szereplő maximális érték. Az ID után tárolodik.
        private uint _parancsTablaRekordId;         // Hibás parancs, fájlt átküldve ilyenkor megmondja, hogy melyik rekordban van. Ha nincs beazonosított hiba, akkor NO_RECORD_ID, azaz 0xFFFFFFFF
        private byte _dataCount;                   // A Data tömb összes elemének a száma.
        private byte _modeCount;                   // A Mode tömb összes elemének a száma.
        private byte _structureCount;              // A Structures tömb összes elemének a száma.
        private byte _structureParameterCount;     // A StructureParameters tömb összes eleménehk a száma.
        private ushort _maxDataLength;              // Az adatgyűjtés bytes-ban értendő maximális mérete

        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }

        #region Properties

        public IDPacketNew IDPacket
        {
            get
            {
                return _idPacket;
            }
            set
            {
                _idPacket = value;
            }
        }

        public ushort MaxNaploIndex
        {
            get
            {
                return _maxNaploIndex;
            }
            set
            {
                _maxNaploIndex = value;
            }
        }

        public uint ParancsTablaRekordId
        {
            get
            {
                return _parancsTablaRekordId;
            }
            set
            {
                _parancsTablaRekordId = value;
            }
        }

        public byte DataCount
        {
            get
            {
                return _dataCount;
            }
            set
            {
                _dataCount = value;
            }
        }

        public byte ModeCount
        {
            get
            {
                return _modeCount;
            }
            set
            {
                _modeCount = value;
            }
        }

        public byte StructureCount
        {
            get
            {
                return _structureCount;
            }
            set
            {
                _structureCount = value;
            }
        }

        public byte StructureParameterCount
        {
            get
            {
                return _structureParameterCount;
            }
            set
            {
                _structureParameterCount = value;
            }
        }

        public ushort MaxDataLength
        {
            get
            {
                return _maxDataLength;
            }
            set
            {
                _maxDataLength = value;
            }
        }

        #endregion

        #region IPacket Members

        /// <summary>
        /// Example: if IDPacket reports 20 bytes, the packet is 32 bytes; GetSizeFromBytes computes
        /// the same value.
        /// </summary>
        public Int32 GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public Int32 GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                // BinaryWriter writes each integer that follows in little-endian byte order, and
                // the reads in FromBytes follow the same order.
                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                bw.Write(DataCount);
                bw.Write(ModeCount);
                bw.Write(StructureCount);
                bw.Write(StructureParameterCount);
                bw.Write(MaxDataLength);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            // Only the minimum length is checked; any bytes beyond BaseSize plus the IDPacket size
            // are left unread.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                // IDPacket
                Packets.ReadFromReader(br, _idPacket);

                // The nested packet is read first, so the reader sits just after its bytes when
                // this index field is read.
                Packets.ReadFromReader(br, ref _maxNaploIndex);

                Packets.ReadFromReader(br, ref _parancsTablaRekordId);

                // The four counts are single bytes, so each is limited to the range 0–255.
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
