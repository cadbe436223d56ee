/*
 * Carries a status snapshot of the controller: the parameter and structure versions, the log read
 * and write indexes, and the current record and file index. ToBytes and FromBytes share one fixed
 * 18-byte layout and one field order, so any change must be made in both. StatusExtendedPacket
 * hands the first Size bytes of its own data to this class's FromBytes, so this layout also fixes
 * where the extended part begins.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// 2+4+2+2+4+4 = 18 bytes. StatusExtendedPacket builds its Size from this constant, so
        /// changing it also moves the split point there.
        /// </summary>
        public const int Size = 18;

        /// <summary>
        /// Paraméterek verziója.
        /// </summary>
        private ushort _paramsVersion;

        /// <summary>
        /// Struktúrák verziója.
        /// </summary>
        private uint _structureVersion;

        /// <summary>
        /// Olvasási index.
        /// </summary>
        private ushort _readIndex;

        /// <summary>
        /// Írási index.
        /// </summary>
        private ushort _writeIndex;

        /// <summary>
        /// Rekord index.
        /// </summary>
        private uint _recordIndex;

        /// <summary>
        /// File index.
        /// </summary>
        private uint _fileIndex;

        #region Konstruktorok
        public StatusPacket()
        {
        } 
        #endregion

        #region Property-k
        /// <summary>
        /// Paraméterek verziója.
        /// </summary>
        public ushort ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }       
        
        /// <summary>
        /// Struktúrák verziója.
        /// </summary>
        public uint StructureVersion
        {
            get { return _structureVersion; }
            set { _structureVersion = value; }
        }

        /// <summary>
        /// ReadIndex and WriteIndex are 16-bit in the packet, while RecordIndex and FileIndex are
        /// 32-bit.
        /// </summary>
        public ushort ReadIndex
        {
            get { return _readIndex; }
            set { _readIndex = value; }
        }

        public ushort WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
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

        #region Metódusok
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            // Capacity 18 equals the number of bytes written, so GetBuffer returns exactly the
            // 18-byte packet.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Offsets: ParamsVersion 0–1, StructureVersion 2–5, ReadIndex 6–7, WriteIndex 8–9,
                // RecordIndex 10–13, FileIndex 14–17. Values are little-endian, so ParamsVersion =
                // 1 is written as 01 00.
                bw.Write(ParamsVersion);
                bw.Write(StructureVersion);

                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(RecordIndex);
                bw.Write(FileIndex);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kitölti a csomagot a megadott byte tömb alapján.
        /// </summary>
        /// <param name="data">Byte tömb.</param>
        public void FromBytes(byte[] data)
        {
            // Input shorter than this throws PacketException. Longer input is accepted.
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // The read order must match the write order in ToBytes. Swapping any two lines
                // misplaces every field after them.
                Packets.ReadFromReader(br, ref _paramsVersion);
                Packets.ReadFromReader(br, ref _structureVersion);
                Packets.ReadFromReader(br, ref _readIndex);
                Packets.ReadFromReader(br, ref _writeIndex);
                Packets.ReadFromReader(br, ref _recordIndex);
                Packets.ReadFromReader(br, ref _fileIndex);
            }
        }
        #endregion
    }
}
