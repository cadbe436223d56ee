using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// 5-byte INIC text + 4-byte record index + 4-byte file index = 13 bytes.
        /// </summary>
        public const int SIZE = 13;

        /// <summary>
        /// INIC.
        /// </summary>
        private byte[] _inic;

        private uint _recordIndex;

        private uint _fileIndex;

        #region Konstruktor(ok)
        /// <summary>
        /// The arguments come in as file index then record index, but on the wire the record index
        /// comes first.
        /// </summary>
        public PacketInicWithFileId(uint fileIndex, uint rekordIndex)
        {
            _inic = Packets.GetBytesFromString("INIC", 5);
            _fileIndex = fileIndex;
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

        public uint FileIndex
        {
            get { return _fileIndex; }
            set { _fileIndex = value; }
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
                bw.Write(_fileIndex);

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
