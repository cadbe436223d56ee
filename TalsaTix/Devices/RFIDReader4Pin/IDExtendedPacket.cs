/*
 * Combines an IDPacketNew with a 16-bit MaxNaploIndex and a 32-bit ParancsTablaRekordId into one
 * packet. Its size is the 6 bytes of the two numbers plus whatever the nested packet reports.
 * ToBytes and FromBytes both handle the nested packet first, then MaxNaploIndex, then
 * ParancsTablaRekordId, so the two orders must stay in step.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class IDExtendedPacket : IPacket
    {
        #region Konstansok

        /// <summary>
        /// Covers only the two trailing fields, 2 bytes for the UInt16 plus 4 for the UInt32. The
        /// nested packet's size is added at run time.
        /// </summary>
        public const int BaseSize = 6; // (2 + 4) bájt

        #endregion

        #region Private adattagok

        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private UInt32 _parancsTablaRekordId;

        #endregion

        #region Konstruktorok

        public IDExtendedPacket()
        {
            // Created here so that GetSize and FromBytes can ask it for its size before any data
            // arrives.
            _idPacket = new IDPacketNew();
        }

        #endregion

        #region Properties

        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
            set { _idPacket = value; }
        }

        public UInt16 MaxNaploIndex
        {
            get { return _maxNaploIndex; }
            set { _maxNaploIndex = value; }
        }

        public UInt32 ParancsTablaRekordId
        {
            get { return _parancsTablaRekordId; }
            set { _parancsTablaRekordId = value; }
        }

        #endregion

        #region Interface IPacket Members
        public int GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            // Uses the nested packet's current GetSize, so the minimum accepted length follows
            // whichever IDPacketNew instance is assigned.
            return BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The nested packet is read in place first. The reader then continues after its
                // bytes with the index and the record id.
                Packets.ReadFromReader(br, _idPacket);
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
            }
        }

        #endregion
    }
}
