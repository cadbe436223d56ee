/*
 * Serializes and parses a composite binary packet: a nested IDPacketNew followed by a 2-byte
 * MaxNaploIndex and a 4-byte ParancsTablaRekordId. ToBytes writes the nested packet's bytes first
 * and then the two fields, using BinaryWriter, which writes in little-endian order. FromBytes
 * reads them back in the same order from one stream and fills the nested packet in place. Both
 * size methods add the fixed 6-byte tail to the nested packet's current size.
 */
using TalsaTix.Communications;
using System;
using System.IO;


namespace TalsaTix.Devices.Kullancs3
{
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// Fixed tail length: 2 bytes for the ushort MaxNaploIndex plus 4 bytes for the uint
        /// ParancsTablaRekordId.
        /// </summary>
        public const int BaseSize = 2 + 4;

        private IDPacketNew _idPacket;
        private ushort _maxNaploIndex;
        private uint _parancsTablaRekordId;

        public IDExtendedPacket()
            : base()
        {
            // Created once here and never replaced, because IDPacket has no setter; FromBytes
            // fills this same instance.
            _idPacket = new IDPacketNew();
        }

        
        #region Properties

        public IDPacketNew IDPacket
        {
            get
            {
                return _idPacket;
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

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return BaseSize + this.IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BaseSize + this.IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            // The stream starts with capacity GetSize(), and the result is the stream's underlying
            // buffer rather than a trimmed copy.
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(this.IDPacket.ToBytes());

                binWriter.Write(MaxNaploIndex);
                binWriter.Write(ParancsTablaRekordId);

                binWriter.Flush();

                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum length comes from the nested packet's size before anything is read; for
            // example, a nested size of 10 requires at least 16 bytes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader binReader = new BinaryReader(memStream);

                // Order matters: the nested packet is at the front of the data, so it must be read
                // before the two tail fields.
                Packets.ReadFromReader(binReader, _idPacket);
                Packets.ReadFromReader(binReader, ref _maxNaploIndex);
                Packets.ReadFromReader(binReader, ref _parancsTablaRekordId);
            }

        }

        #endregion
    }
    
}
