/*
 * Builds the reset command packet: a text marker followed by the 32-bit record id. The constructor
 * sets ResetString to "RESET" and derives the marker bytes from it with length 6, so a new
 * instance is ready for ToBytes. FromBytes overwrites the marker bytes and the id but not
 * ResetString, so after parsing the two can differ.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
	public class ResetPacket : IPacket
    {
        #region Constants
        /// <summary>
        /// Ten bytes: 6 for the marker length requested in the constructor plus 4 for the UInt32
        /// RecordId.
        /// </summary>
        public const int BaseSize = 10;
        #endregion
        #region Private Members
        private byte[] _reset;
        private string _resetString;
        private UInt32 _recordId; 
        #endregion
        #region Constructors
        public ResetPacket(UInt32 rekordID) : base()
        {
            RecordId = rekordID;
            ResetString = "RESET";
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }
        #endregion

        #region Public Properties
        public byte[] Reset
        {
            get { return this._reset; }
            set { this._reset = value; }
        }
        public string ResetString
        {
            get { return this._resetString; }
            set { this._resetString = value; }
        }
        public UInt32 RecordId
        {
            get { return this._recordId; }
            set { this._recordId = value; }
        }
        #endregion

        #region Public Methods
        #region IPacket members
        public int GetSize()
        {
            return BaseSize;
        }
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }
        public byte[] ToBytes()
        {
            using (MemoryStream dataStream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(dataStream);

                // The marker is written before RecordId; with a 6-byte marker, the id occupies
                // bytes 6 to 9, little-endian.
                writer.Write(this.Reset);
                writer.Write(this.RecordId);

                writer.Flush();
                return dataStream.GetBuffer();
            }
        }
        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Input under 10 bytes is rejected before anything is read.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream dataStream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(dataStream);
                Packets.ReadFromReader(reader, ref this._reset);
                Packets.ReadFromReader(reader, ref this._recordId);
            }
        }
        #endregion
        #endregion
    }
}
