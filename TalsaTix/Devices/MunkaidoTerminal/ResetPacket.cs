/*
 * Builds a 10-byte restart command: the text RESET converted to 6 bytes, followed by the target
 * record id as a little-endian UInt32. ToBytes writes the Reset bytes, not ResetString. FromBytes
 * reads the same two parts back into the fields and leaves ResetString as it was.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class ResetPacket : IPacket
    {
        #region Constants

        /// <summary>
        /// 6 bytes of command text plus 4 bytes of record id.
        /// </summary>
        public const int BaseSize = 10;

        #endregion // Constants

        #region Fields

        private byte[] _reset = null;
        private String _resetString = null;
        private UInt32 _recordId;

        #endregion // Fields

        #region Constructor

        public ResetPacket(UInt32 rekordID)
        {
            RecordId = rekordID;
            ResetString = "RESET";
            // The text is converted once, here. Later changes to ResetString do not update Reset,
            // because that setter only stores the text.
            Reset = Packets.GetBytesFromString(ResetString, 6);
        }

        #endregion // Constructor

        #region Methods

        #region Properties
        public byte[] Reset
        {
            get { return _reset; }
            set { _reset = value; }
        }

        public String ResetString
        {
            get { return _resetString; }
            set 
            {
                _resetString = value;
            }
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }

        #endregion // Properties

        #region Overrides

        #region IPacket Members

        public int GetSize()
        {
            return ResetPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return ResetPacket.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(Reset);
                writer.Write(RecordId);

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                // Passed by reference so the helper can fill or replace the Reset array from the
                // stream.
                Packets.ReadFromReader(reader, ref _reset);
                Packets.ReadFromReader(reader, ref _recordId);
            }
        }

        #endregion

        #endregion // Overrides

        #endregion // Methods
    }
}
