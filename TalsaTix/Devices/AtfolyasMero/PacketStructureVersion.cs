/*
 * Log body for the structure-version codes (30 and 32): one little-endian uint version number. It
 * is serialized with ToBytes and parsed with FromBytes.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Struktúra verzió üzenet
    /// </summary>
    public class PacketStructureVersion : ILog, IPacket
    {
        #region Constants
        /// <summary>
        /// Csomag mérete byte-okban.
        /// </summary>
        public const int BaseSize = 4;
        #endregion

        #region Variables
        /// <summary>
        /// Struktúra verzió
        /// </summary>
        private uint _structureVersion;
        #endregion

        #region Constructor
        /// <summary>
        /// Adat starts as an empty array, not null, so readers see a zero length until FromBytes
        /// stores the received bytes.
        /// </summary>
        public PacketStructureVersion()
        {
            this.Adat = new byte[0];
        }
        #endregion

        #region Properties
        public uint StructureVersion
        {
            get
            {
                return _structureVersion;
            }
            set
            {
                _structureVersion = value;
            }
        }

        /// <summary>
        /// A napló rekord teljes bináris adata!!!
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }
        #endregion

        #region IPacket
        public int GetSize()
        {
            return PacketStructureVersion.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketStructureVersion.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(StructureVersion);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// At least 4 bytes are needed. The version is read from the first four, and the whole
        /// input is kept in Adat.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            this.Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _structureVersion);
            }
        }
        #endregion
    }
}
