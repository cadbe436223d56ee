/*
 * Carries a fixed 16-byte device debug message. FromBytes checks the input length, keeps the raw
 * input in Adat, reads the message bytes and turns them into a space-separated byte dump in
 * UzenetString, which ToString shows. The DataRow constructor first turns the hex text of the
 * ADAT_STRING column into bytes and then calls FromBytes. ToBytes writes the message bytes back
 * out unchanged.
 */
using System;
using System.IO;
using System.Data;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Eszköz debug logolás csomag.
    /// </summary>
    public class DebugPacket : ILog, IPacket
    {
        #region Constants
        /// <summary>
        /// GetSize and GetSizeFromBytes both return this value, so FromBytes rejects any input
        /// shorter than 16 bytes.
        /// </summary>
        public const int BaseSize = 16;

        #endregion // Constants

        #region Fields
        private byte[] _uzenet;

        #endregion // Fields

        #region Constructor

        public DebugPacket()
            : base()
        {
            // Starts with a zeroed buffer of BaseSize bytes and an empty text, so ToString and
            // ToBytes work before anything is parsed.
            _uzenet = new byte[16];
            UzenetString = "";
        }

        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion // Constructor

        #region Methods
        
        #region Properties
        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public string UzenetString { get; set; }

        #endregion // Properties

        #region Overrides
        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        #region ILog Members
        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket Members
        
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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(Uzenet);
                writer.Flush();
                // The stream starts with GetSize bytes of capacity, so when exactly that many
                // bytes are written the returned buffer has exactly that length.
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // The raw input is stored before reading starts, so Adat holds it even if a later read
            // throws.
            Adat = data;

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                // Passed by reference so the helper can fill or replace the message buffer.
                Packets.ReadFromReader(reader, ref _uzenet);

                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }
        
        #endregion
        #endregion // Overrides

        #endregion // Methods
    }
}
