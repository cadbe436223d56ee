using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    /// <summary>
    /// Kiterjesztett ID csomag.
    /// </summary>
    public class IDExtendedPacket : IPacket
    {
        #region "Konstansok"
        /// <summary>
        /// Alapméret ennek a csomagnak.
        /// </summary>
        public const int BaseSize = 12;
        #endregion

        #region "Attribútumok"
        /// <summary>
        /// ID csomag.
        /// </summary>
        private IDPacketNew _idPacket;

        /// <summary>
        /// Maximum napló index.
        /// </summary>
        private ushort _maxNaploIndex;

        /// <summary>
        /// Parancs tábla rekord id.
        /// </summary>
        private uint _parancsTablaRekordId;

        /// <summary>
        /// Adat szám.
        /// </summary>
        private byte _dataCount;

        /// <summary>
        /// Mode db szám.
        /// </summary>
        private byte _modeCount;

        /// <summary>
        /// Struktúra szám.
        /// </summary>
        private byte _structureCount;

        /// <summary>
        /// Struktúra paraméterek száma.
        /// </summary>
        private byte _structureParameterCount;

        /// <summary>
        /// Maximális adathossz.
        /// </summary>
        private ushort _maxDataLength;
        #endregion

        #region "Konstruktor(ok)"
        /// <summary>
        /// Alapértelmezett konstruktor.
        /// </summary>
        public IDExtendedPacket()
        {
            _idPacket = new IDPacketNew();
        }
        #endregion

        #region "Property(k)"
        /// <summary>
        /// ID csomag.
        /// </summary>
        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
        }

        /// <summary>
        /// Maximum napló index.
        /// </summary>
        public ushort MaxNaploIndex
        {
            get { return _maxNaploIndex; }
            set { _maxNaploIndex = value; }
        }

        /// <summary>
        /// Parancs tábla rekord id.
        /// </summary>
        public uint ParancsTablaRekordId
        {
            get { return _parancsTablaRekordId; }
            set { _parancsTablaRekordId = value; }
        }

        /// <summary>
        /// Adat szám.
        /// </summary>
        public byte DataCount
        {
            get { return _dataCount; }
            set { _dataCount = value; }
        }

        /// <summary>
        /// Mode db szám.
        /// </summary>
        public byte ModeCount
        {
            get { return _modeCount; }
            set { _modeCount = value; }
        }

        /// <summary>
        /// Struktúra szám.
        /// </summary>
        public byte StructureCount
        {
            get { return _structureCount; }
            set { _structureCount = value; }
        }

        /// <summary>
        /// Struktúra paraméterek száma.
        /// </summary>
        public byte StructureParameterCount
        {
            get { return _structureParameterCount; }
            set { _structureParameterCount = value; }
        }

        /// <summary>
        /// Maximális adathossz.
        /// </summary>
        public ushort MaxDataLength
        {
            get { return _maxDataLength; }
            set { _maxDataLength = value; }
        }
        #endregion

        #region "Metódus(ok)"
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            // 12 fixed bytes follow the embedded ID packet: 2 (MaxNaploIndex) + 4
            // (ParancsTablaRekordId) + 4 single bytes + 2 (MaxDataLength).
            return BaseSize + IDPacket.GetSize();
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            // The ID packet size is taken from the current instance, not from the incoming bytes,
            // so the check in FromBytes assumes that size is fixed.
            return BaseSize + IDPacket.GetSize();
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            // The stream grows if more bytes are written, so the capacity is only a starting size.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Field order must match FromBytes exactly; BinaryWriter writes the multi-byte
                // values little-endian.
                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                bw.Write(DataCount);
                bw.Write(ModeCount);
                bw.Write(StructureCount);
                bw.Write(StructureParameterCount);
                bw.Write(MaxDataLength);
                bw.Flush();

                // GetBuffer returns the whole internal buffer, which may be longer than the bytes
                // written; here it equals the capacity when exactly GetSize bytes are written.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kitölti a csomagot a megadott byte tömb alapján.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Only a minimum length is checked; trailing bytes beyond the packet are ignored.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The ID packet is read first, from the same reader, so the following fields start
                // right after it.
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
