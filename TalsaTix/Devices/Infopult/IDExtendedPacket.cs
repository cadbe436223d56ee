/*
 * Serializes an ID packet extended with a log index and a command-table record id. The nested
 * IDPacketNew comes first, then MaxNaploIndex as two bytes and ParancsTablaRekordId as four bytes,
 * little-endian as BinaryWriter writes them, and FromBytes reads the three parts back in the same
 * order.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.Infopult
{
    public class IDExtendedPacket : IPacket
    {
        #region BaseSize
        /// <summary>
        /// Size of the two trailing fields alone, 2 bytes of MaxNaploIndex plus 4 of
        /// ParancsTablaRekordId; the nested packet's size is added on top of it.
        /// </summary>
        public const Int32 BaseSize = 6;
        #endregion

        #region Változók
        private IDPacketNew _idPacket;
        private UInt16 _maxNaploIndex;
        private UInt32 _parancsTablaRekordId;
        #endregion

        #region Konstruktor
        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();

        }
        #endregion

        #region Tulajdonságok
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
        #endregion

        #region IPacket
        public Int32 GetSize()
        {
            return BaseSize + IDPacket.GetSize();
        }

        /// <summary>
        /// Same as GetSize, because the nested packet's size comes from the object and not from the
        /// incoming bytes.
        /// </summary>
        public Int32 GetSizeFromBytes()
        {
            return BaseSize + IDPacket.GetSize();
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                bw.Flush();
                // GetBuffer returns the stream's own array, whose length is the capacity taken
                // from GetSize when the writes fit in it.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, _idPacket);
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
            }
        }
        #endregion
    }
}
