/*
 * Debug-type log body: a fixed 16-byte block kept as raw bytes together with a readable dump for
 * ToString. It can be built from a stored row's ADAT_STRING or filled by BaseLogPacket when the
 * log type is 9.
 */
using TalsaTix.Communications;
using System;
using System.Data;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    /// <summary>
    /// Debug üzenet
    /// </summary>
    public class DebugPacket : ILog, IPacket
    {
        #region Constants
        /// <summary>
        /// Üzenet mérete
        /// </summary>
        public const int BaseSize = 16;
        #endregion

        #region Variables
        private byte[] _uzenet;
        #endregion

        #region Constructor
        public DebugPacket()
        {
            // UzenetString starts as an empty string, not null, so ToString works before any data
            // is loaded.
            _uzenet = new byte[BaseSize];
            this.UzenetString = "";
        }

        /// <summary>
        /// The stored ADAT_STRING text is converted to bytes by Packets.GetByteArrayFromHexText and
        /// then parsed exactly as received data.
        /// </summary>
        public DebugPacket(DataRow dr):this()
        {
            this.FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Üzenet bájtokban
        /// </summary>
        public byte[] Uzenet
        {
            get
            {
                return _uzenet;
            }
            set
            {
                _uzenet = value;
            }
        }
        /// <summary>
        /// Üzenet stringként
        /// </summary>
        public string UzenetString { get; set; }

        /// <summary>
        /// A napló rekord teljes bináris adata!!!
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }
        #endregion

        #region ILog
        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ",
                UzenetString);
        }
        #endregion

        #region IPacket
        public int GetSize()
        {
            return DebugPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return DebugPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Uzenet);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Input shorter than 16 bytes is rejected. Longer input is accepted, and the whole array
        /// is kept in Adat while the message itself is read into the existing 16-byte buffer.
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
                Packets.ReadFromReader(reader, ref _uzenet);
                // The dump is rebuilt from the newly read bytes with a space separator, so
                // UzenetString stays in step with Uzenet after each FromBytes. Setting Uzenet
                // directly does not update it.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }
        #endregion
    }
}
