using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class PacketInic : IPacket
    {
        /// <summary>
        /// 5-byte INIC text field + 4-byte record index = 9 bytes.
        /// </summary>
        public const int SIZE = 9;

        /// <summary>
        /// INIC.
        /// </summary>
        private byte[] _inic;

        private uint _recordIndex;

        #region Konstruktor(ok)
        /// <summary>
        /// With this overload the record index is sent as zero.
        /// </summary>
        public PacketInic()
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
        }

        public PacketInic(uint rekordIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _recordIndex = rekordIndex;
        }
        #endregion

        #region Property(k)

        public byte[] Inic
        {
            get { return _inic; }
            set { _inic = value; }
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

                bw.Write(_inic);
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
