using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ALLEDEXUvegvizsgalo
{
    /// <summary>
    /// A ALLEDEX Üvegvizsgáló státusza
    /// </summary>
    public class ALLEDEXUvegvizsgaloStatusPacket : IPacket
    {
        /// <summary>
        /// Alap csomag méret
        /// </summary>
        public const int BaseSize = 6;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ALLEDEXUvegvizsgaloStatusPacket()
        {
            // The status block is created here so that GetSize, GetSizeFromBytes and FromBytes can
            // call it without a null check.
            StatusBasePacket = new ALLEDEXUvegvizsgaloStatusBasePacket();
        }

        private UInt16 _paramsVersion;
        /// <summary>
        /// Paraméter verziója
        /// </summary>
        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        private UInt16 _readIndex;
        /// <summary>
        /// Az Üvegvizsgáló eseménytárolójában a kiolvasni kívánt esemény indexe
        /// </summary>
        public UInt16 ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }

        private UInt16 _writeIndex;
        /// <summary>
        /// Az Üvegvizsgáló eseménytárolójába íráshoz használt index
        /// </summary>
        public UInt16 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        /// <summary>
        /// Az Üvegvizsgáló állapota
        /// </summary>
        public ALLEDEXUvegvizsgaloStatusBasePacket StatusBasePacket { get; set; }

        #region IPacket tagok

        /// <summary>
        /// Bájtban visszaadja a csomag méretét
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            return BaseSize + StatusBasePacket.GetSize();
        }

        /// <summary>
        /// Bájtban visszaadja a csomag méretét a byte array-ből kiindulva
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return BaseSize + StatusBasePacket.GetSizeFromBytes();
        }

        /// <summary>
        /// Byte tömbbé konvertálja a csomagot
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                // The wire order is version, read index, write index, then the status block.
                // BinaryWriter writes each UInt16 little-endian.
                writer.Write(ParamsVersion);
                writer.Write(ReadIndex);
                writer.Write(WriteIndex);
                writer.Write(StatusBasePacket.ToBytes());

                writer.Flush();
                // GetBuffer() returns the whole internal array, whose length is the initial
                // capacity from GetSize().
                return memStream.GetBuffer();
            }
        }


        /// <summary>
        /// A csomag byte tömbből olvasása
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // This checks against the minimum length taken from the status block's byte-based size
            // plus 6. A null array is rejected before this check.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");


            using (MemoryStream memStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(memStream);

                // The fields are read in the same order ToBytes writes them. They go into the
                // backing fields by reference, so no property setters run.
                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _readIndex);
                Packets.ReadFromReader(reader, ref _writeIndex);

                // The rest of the data is read into the existing StatusBasePacket instance rather
                // than a new one.
                Packets.ReadFromReader(reader, StatusBasePacket);
            }
        }

        #endregion
    }
}
