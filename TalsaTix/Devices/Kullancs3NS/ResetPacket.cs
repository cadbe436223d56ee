/*
 * Builds and parses the 10-byte restart command: a 6-byte constant derived from "RESET" followed
 * by a little-endian UInt32 record id. The constructor fills both fields, ToBytes writes them in
 * that order, and FromBytes reads them back in the same order after length checks.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Újraindítás (RESET) parancs csomagja.
    /// 
    /// [               Összes mező                 ]                                                          :   10 bájt (1..10)
    /// [               RESET konstans              ]                                                          :    6 bájt (1..6)
    /// [               Rekord azonosító            ]                                                          :    4 bájt (7..10)
    /// </summary>
    public class ResetPacket : IPacket
    {
        /// <summary>
        /// 6 bytes of constant plus 4 bytes of record id.
        /// </summary>
        public const int BaseSize = 10;

        private Byte[] _reset;
        private string _resetString;
        private UInt32 _recordId;

        #region Constructors

        public ResetPacket(UInt32 rekordID)
        {
            this.RecordId = rekordID;
            _resetString = "RESET";
            // The string is turned into a 6-byte field to cover bytes 1 to 6 of the layout.
            this.Reset = Packets.GetBytesFromString(_resetString, 6);
        }

        #endregion

        #region Fields

        public byte[] Reset { get { return this._reset; } set { this._reset = value; } }
        /// <summary>
        /// Changing ResetString afterwards does not rebuild Reset; only the constructor derives the
        /// bytes from it.
        /// </summary>
        public string ResetString { get { return this._resetString; } set { this._resetString = value; } }
        
        public UInt32 RecordId { get { return this._recordId; } set { this._recordId = value; } }

        #endregion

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
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                w.Write(this.Reset);
                // The record id follows the constant, at bytes 7 to 10, written little-endian.
                w.Write(this.RecordId);
                w.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // At least 10 bytes are required; extra bytes are left unread.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader r = new BinaryReader(stream);

                // The constant is read first so that the reader is positioned at the record id.
                Packets.ReadFromReader(r, ref this._reset);
                Packets.ReadFromReader(r, ref this._recordId);
            }
        }

        #endregion
    }
}
