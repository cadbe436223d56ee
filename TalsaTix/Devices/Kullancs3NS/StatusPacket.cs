/*
 * Encodes and decodes the 10-byte device status: a UInt16 parameter version followed by UInt32
 * write and read file indexes, all little-endian. ToBytes writes the three fields in that order
 * and FromBytes reads them in the same order, so the two must change together.
 * StatusExtendedPacket uses this class for the first 10 bytes of its layout.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Kullancs3NS státusz csomag.
    /// 
    /// [                       Összes mező ]                                                                  :  10 bájt (1..10)
    /// 
    /// Paraméter verzió: u16                                                                                   :   2 bájt (1..2)
    /// Írás file sorszáma: u32                                                                                 :   4 bájt (3..6)
    /// Olvasás file sorszáma: u32                                                                              :   4 bájt (7..10)
    /// 
    /// </summary>
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 2 + 4 + 4 for the version and the two file indexes.
        /// </summary>
        public const int Size = 10;

        private UInt16 _paramsVersion;
        private UInt32 _writeFileIndex;
        private UInt32 _readFileIndex;

        #region Constructors

        public StatusPacket()
        {
        }

        #endregion

        #region Fields

        public UInt16 ParamsVersion { get { return this._paramsVersion; } set { this._paramsVersion = value; } }
        public UInt32 WriteFileIndex { get { return this._writeFileIndex; } set { this._writeFileIndex = value; } }
        public UInt32 ReadFileIndex { get { return this._readFileIndex; } set { this._readFileIndex = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return StatusPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                // With version 3, write index 7 and read index 5, the output is 03 00 07 00 00 00
                // 05 00 00 00.
                w.Write(this.ParamsVersion);
                w.Write(this.WriteFileIndex);
                w.Write(this.ReadFileIndex);

                w.Flush();

                // Capacity is 10 and 10 bytes are written, so the internal buffer holds exactly
                // the packet.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = this.GetSizeFromBytes();

            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // At least 10 bytes are required; bytes after the tenth are not read.
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                // The read order must mirror ToBytes: version, then write index, then read index.
                Packets.ReadFromReader(r, ref this._paramsVersion);
                Packets.ReadFromReader(r, ref this._writeFileIndex);
                Packets.ReadFromReader(r, ref this._readFileIndex);
            }
        }

        #endregion
    }
}
