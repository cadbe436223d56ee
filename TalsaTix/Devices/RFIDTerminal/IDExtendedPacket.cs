/*
 * Serializes and parses a packet made of an embedded IDPacketNew followed by a 2-byte
 * MaxNaploIndex and a 4-byte ParancsTablaRekordId. ToBytes and FromBytes must keep the same field
 * order, because the reader takes bytes by position and has no tags to match.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Fejléc.
    /// </summary>
    public class IDExtendedPacket : IPacket
    {
        /// <summary>FELADÓ: IDPacketNew ID (21B) + MAX_NAPLO_INDEX (2B) + PARANCS_TABLA_REK_ID (4B) = 27B </summary>
        public const int BaseSize = 6;

        IDPacketNew _idPacket;
        ushort _maxNaploIndex;
        uint _parancsTablaRekordId;


        public IDExtendedPacket()
        {
            // The embedded packet is created here and has no setter, so FromBytes fills this
            // instance in place rather than replacing it.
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
            // BaseSize covers only the two trailing fields (2 + 4 = 6), so the total depends on
            // the size the embedded packet reports.
            return IDExtendedPacket.BaseSize + IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return IDExtendedPacket.BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);

                bw.Flush();
                // GetBuffer returns the stream's whole internal array. Its length equals GetSize()
                // as long as the written bytes fit the initial capacity.
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);
                // The reads follow the ToBytes order: the embedded packet first, then the 2-byte
                // and 4-byte fields.
                Packets.ReadFromReader(br, IDPacket);
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
            }
        }

        #endregion
    }
}
