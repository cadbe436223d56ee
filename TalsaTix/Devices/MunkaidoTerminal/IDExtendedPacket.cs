/*
 * Extends a nested IDPacketNew with a 16-bit maximum log index and a 32-bit command table record
 * id. On the wire the nested packet's bytes come first, then MaxNaploIndex, then
 * ParancsTablaRekordId, each in the little-endian order that BinaryWriter uses. FromBytes reads
 * the parts back in the same order, so both methods must change together.
 */
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.MunkaidoTerminal;
using System;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class IDExtendedPacket : IPacket
    {
        #region Constants

        /// <summary>
        /// The two trailing fields take 6 bytes. GetSize adds IDPacket.GetSize() to this, so the
        /// total follows the nested packet's size.
        /// </summary>
        public const int BaseSize = sizeof(UInt16) + sizeof(UInt32);

        #endregion // Constants

        #region Fields

        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private UInt32 _parancsTablaRekordId;
        #endregion // Fields

        #region Constructor

        public IDExtendedPacket()
        {
            // The nested packet is created once here and exposed only through a getter. FromBytes
            // therefore works on this same instance rather than replacing it.
            _idPacket = new IDPacketNew();
        }

        #endregion // Constructor

        #region Properties

        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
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

        #endregion // Properties

        #region Methods

        #region IPacket Members

        public int GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(IDPacket.ToBytes());
                writer.Write(MaxNaploIndex);
                writer.Write(ParancsTablaRekordId);

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                // Passed without ref, so _idPacket keeps pointing at the same object while the
                // helper reads it from the stream.
                Packets.ReadFromReader(reader, _idPacket);
                Packets.ReadFromReader(reader, ref _maxNaploIndex);
                Packets.ReadFromReader(reader, ref _parancsTablaRekordId);
            }
        }

        #endregion
        #endregion // Methods
    }
}
