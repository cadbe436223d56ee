using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class PacketGyariAllapot : IPacket
    {
        /// <summary>
        /// 8-byte DEFAULT text + 4-byte record ID + 4-byte record index = 16 bytes.
        /// </summary>
        public const int SIZE = 16;
        #region Attribútumok

        /// <summary>
        /// DEFAULT.
        /// </summary>
        private byte[] _default;

        /// <summary>
        /// Rekord id.
        /// </summary>
        private uint _recordId;

        private uint _recordIndex;
        #endregion

        #region Konstruktor(ok)
        /// <summary>
        /// RecordIndex keeps its default of zero with this overload, and zero is still written into
        /// the packet.
        /// </summary>
        public PacketGyariAllapot(uint rekordId)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
        }

        public PacketGyariAllapot(uint rekordId, uint recordIndex)
        {
            RecordId = rekordId;
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            RecordIndex = recordIndex;
        }
        #endregion

        #region Property(k)

        public byte[] Default
        {
            get { return _default; }
            set { _default = value; }
        }

        public uint RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        public uint RecordIndex
        {
            get { return _recordIndex; }
            set { _recordIndex = value; }
        }
        #endregion


        #region Metódus(ok)

        #region IPacket interfész
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            return SIZE;
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Writes text, record ID, then record index; the receiving device expects this
                // fixed order.
                bw.Write(_default);
                bw.Write(_recordId);
                bw.Write(_recordIndex);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Ez a csomag csak küldésre szolgál, beolvasása nem támogatott.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
        #endregion

        #endregion
    }
}
