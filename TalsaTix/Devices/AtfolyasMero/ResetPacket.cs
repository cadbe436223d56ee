/*
 * Fixed 10-byte reset packet: a 6-byte marker made from "RESET" followed by a little-endian uint
 * record id. The constructor builds the marker bytes from ResetString once. ToBytes writes the
 * marker and the id, and FromBytes reads them back in the same order.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class ResetPacket:IPacket
    {
        #region Constants
        /// <summary>
        /// 6 marker bytes + 4 id bytes = 10.
        /// </summary>
        public const int BaseSize = 10;
        #endregion

        #region Variables
        private byte[] _reset;
        private string _resetString;
        private uint _recordId;
        #endregion

        #region Constructor
        /// <summary>
        /// ResetString has to be assigned before Reset, because the marker bytes are derived from
        /// it.
        /// </summary>
        public ResetPacket(uint rekordID)
        {
            this.RecordId = rekordID;
            this.ResetString = "RESET";
            // The five-character text is converted by Packets.GetBytesFromString with a length of
            // 6, which gives the marker its six bytes.
            this.Reset = Packets.GetBytesFromString(ResetString, 6);
        }
        #endregion

        #region Properties
        public byte[] Reset
        {
            get
            {
                return _reset;
            }
            set
            {
                _reset = value;
            }
        }
        /// <summary>
        /// Changing ResetString after construction does not rebuild Reset, so serialization keeps
        /// using the old bytes.
        /// </summary>
        public string ResetString
        {
            get
            {
                return _resetString;
            }
            set
            {
                _resetString = value;
            }
        }
        public uint RecordId
        {
            get
            {
                return _recordId;
            }
            set
            {
                _recordId = value;
            }
        }
        #endregion

        #region IPacket
        /// <summary>
        /// A csomag mérete byte-okban.
        /// </summary>
        /// <returns>A csomag mérete byte-okban.</returns>
        public int GetSize()
        {
            return BaseSize;
        }

        /// <summary>
        /// A csomagnak a bináris adatból számított mérete byte-okban.
        /// </summary>
        /// <returns>A csomagnak a bináris adatból számított mérete byte-okban.</returns>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        /// <summary>
        /// Binárissá alakítja a csomagot byte-tömb sorozatokká.
        /// </summary>
        /// <returns>A csomag egy adott időpillanatban.</returns>
        public byte[] ToBytes()
        {
            // The output is 10 bytes only while Reset holds 6 bytes. A differently sized array
            // assigned through Reset shifts the record id.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(Reset);
                writer.Write(RecordId);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Byte-tömb sorozatokból visszaalakítja a csomagot annak előtte interpretálható adattá.
        /// </summary>
        /// <param name="data">A byte-tömb.</param>
        public void FromBytes(byte[] data)
        {
            // The marker is read into the existing _reset array through Packets.ReadFromReader,
            // and the id follows it. ResetString is not updated from the bytes read.
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _reset);
                Packets.ReadFromReader(reader, ref _recordId);
            }
        }
        #endregion
    }
}
