/*
 * Builds an outgoing command made of the "DEFAULT" marker bytes, a record id, a record index and a
 * file index. ToBytes lays these out in exactly that order. The constructor is the only way the
 * values are set up, and FromBytes throws NotSupportedException, so the packet can be sent but not
 * decoded.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class PacketGyariAllapotWithFileId : IPacket
    {
        /// <summary>
        /// 20 bytes: the 8 bytes requested for the marker plus three 4-byte uints.
        /// </summary>
        public const int SIZE = 20;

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

        private uint _fileIndex;
        #endregion

        #region Konstruktor(ok)
        public PacketGyariAllapotWithFileId(uint rekordId, uint recordIndex, uint fileId)
        {
            RecordId = rekordId;
            // Requested at 8 bytes, so the marker takes offsets 0–7 and RecordId starts at offset
            // 8.
            _default = Packets.GetBytesFromString("DEFAULT", 8);
            RecordIndex = recordIndex;
            // The fileId argument is stored as FileIndex, the last 4 bytes of the packet.
            FileIndex = fileId;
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
            // With capacity 20 and exactly 20 bytes written, GetBuffer returns the packet itself.
            // A Default array of another length changes the packet size.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Layout: marker at 0–7, RecordId at 8–11, RecordIndex at 12–15 and FileIndex at
                // 16–19, each uint written little-endian by BinaryWriter.
                bw.Write(_default);
                bw.Write(_recordId);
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
