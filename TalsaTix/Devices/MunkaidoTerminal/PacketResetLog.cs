/*
 * Parses and writes the payload of a device restart log: two little-endian UInt32 values, the
 * record id of the command that caused the restart and the number of the initialization file.
 * FromBytes rejects input shorter than 8 bytes, keeps the raw input in Adat and reads both values
 * in order. ToBytes writes them in the same order. The DataRow constructor decodes the hex
 * ADAT_STRING column first. MunkaidoTerminalDBNaploRekord reads the same two values from stored
 * data at offsets 0 and 4, so the field order must stay fixed.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using System.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketResetLog : ILog, IPacket
    {
        #region Constants

        /// <summary>
        /// Two 4-byte fields. Input bytes beyond these are kept in Adat but not read.
        /// </summary>
        public const int BaseSize = 8;

        #endregion // Constants

        #region Fields

        /// <summary>
        /// Az újraindítást kiváltó façade parancs adatbázis rekordjának azonosítója.
        /// </summary>
        private UInt32 _rekordId;

        /// <summary>
        /// Az újraindítást kiváltó inicializálás fájl sorszáma.
        /// </summary>
        private UInt32 _inicializalasFileSorszam;

        #endregion // Fields

        #region Constructor

        public PacketResetLog()
            : base()
        {
            
        }

        public PacketResetLog(DataRow dr)
            : this()
        {
            // The column holds hex text, which is turned back into bytes before parsing.
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        #endregion // Constructor

        #region Methods

        #region Properties
        public UInt32 RekordId
        {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        public UInt32 InicializalasFileSorszam
        {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        #endregion // Properties

        #region Overrides
        public override string ToString()
        {
            // Produces text such as RekordId: 5; InicializalasFileSorszam: 2.
            return string.Format("RekordId: {0}; InicializalasFileSorszam: {1}", RekordId, InicializalasFileSorszam);
        }

        #region ILog Members
        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket Members

        public Int32 GetSize()
        {
            return PacketResetLog.BaseSize;
        }

        public Int32 GetSizeFromBytes()
        {
            return PacketResetLog.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_rekordId);
                writer.Write(_inicializalasFileSorszam);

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

            // Stored before reading starts, so Adat holds the input even if a later read throws.
            Adat = data;

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _rekordId);
                Packets.ReadFromReader(reader, ref _inicializalasFileSorszam);
            }
        }
        
        #endregion
        #endregion // Overrides

        #endregion // Methods
    }
}
