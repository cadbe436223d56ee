/*
 * Composite packet made of an IDPacketNew followed by a 2-byte MaxNaploIndex and a 4-byte
 * ParancsTablaRekordId. Both directions use that same order, and BinaryWriter writes the integers
 * little-endian. Its size is the fixed 6 bytes plus whatever the embedded IDPacket reports. Both
 * sizing methods and ToBytes therefore need IDPacket to be non-null, and replacing it through the
 * setter changes the expected length.
 */
using System;

using TalsaTix.Database;
using TalsaTix.Communications;

using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class IDExtendedPacket
        : IPacket
    {
        /// <summary>
        /// Covers only the trailing fields: 2 bytes for the ushort plus 4 for the uint.
        /// </summary>
        public const int BaseSize = 6;
        #region Member
        private IDPacketNew _idPacket;
        private ushort _maxNaploIndex;
        private uint _parancsTablaRekordId;
        #endregion
        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }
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
        #region IPacket Members

        public int GetSize()
        {
            // Example: if IDPacket.GetSize() returns 10, the packet is 16 bytes, with
            // MaxNaploIndex at offsets 10-11 and ParancsTablaRekordId at 12-15.
            return BaseSize + IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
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
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The existing _idPacket object is passed rather than replaced. The embedded part
                // is read first, so the reader sits at its end before the two trailing fields are
                // read.
                Packets.ReadFromReader(br, _idPacket);
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
            }
        }

        #endregion
    }
}
