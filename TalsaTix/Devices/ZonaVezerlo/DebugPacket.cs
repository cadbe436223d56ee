/*
 * Wraps a 16-byte debug message that is handled as raw bytes. FromBytes checks the length, keeps
 * the input in Adat, reads the message into Uzenet and builds UzenetString, a space-separated byte
 * dump that ToString prints. ToBytes writes Uzenet back out. The DataRow constructor decodes the
 * ADAT_STRING hex column through FromBytes.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Database;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16;
        /// <summary>
        /// Preallocated to 16 zero bytes by the default constructor, so ToBytes writes a full-size
        /// message even before any FromBytes call.
        /// </summary>
        private byte[] _uzenet;


        public DebugPacket()
        {
            _uzenet = new byte[BaseSize];
            // Empty until FromBytes builds the dump. Until then ToString prints "Üzenet: ; ".
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        /// <summary>
        /// Alarm távoli üzenet.
        /// </summary>
        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }
       
        public string UzenetString { get; set; }

        /// <summary>
        /// Adat.
        /// </summary>
        public byte[] Adat { get; private set; }

        public override string ToString()
        {
            return string.Format
                (
                    "Üzenet: {0}; ",
                    UzenetString
                );
        }

        #region "IPacket interfész"
        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSize()
        {
            return BaseSize;
        }

        /// <summary>
        /// Visszaadja ennek a csomagnak a méretét.
        /// </summary>
        /// <returns>Csomag mérete.</returns>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Csomag konvertálása byte tömbbé.
        /// </summary>
        /// <returns>Byte tömb.</returns>
        public byte[] ToBytes()
        {
            // Capacity equals GetSize(). GetBuffer returns the stream's internal array, whose
            // length stays 16 as long as Uzenet is no longer than 16 bytes.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(Uzenet);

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
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input shorter than 16 bytes throws PacketException. Longer input is accepted and
            // referenced whole by Adat.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _uzenet);

                // Rebuilt from the message just read, so the text and Uzenet stay in step.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }
        #endregion
    }
}
