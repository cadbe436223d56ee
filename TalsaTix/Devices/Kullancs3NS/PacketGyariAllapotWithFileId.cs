/*
 * Builds the 16-byte factory-default command: an 8-byte field derived from "DEFAULT", a UInt32
 * parameter record id and a UInt32 file start index. The constructor sets all three fields.
 * ToBytes writes them in layout order, and FromBytes throws, so the class is only used for
 * sending.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// File ID bővítéssel kiegészített "Gyari beállítás" csomag.
    /// 
    /// [           Összes mező         ]                                                                      :   16 bájt (1..16)
    /// [             DEFAULT           ]                                                                      :    8 bájt (1..8)
    /// [        Paraméter rekord       ]                                                                      :    4 bájt (9..12)
    /// [          Fájl kezdő           ]                                                                      :    4 bájt (13..16)
    /// 
    /// </summary>    
    public class PacketGyariAllapotWithFileId : IPacket
    {
        /// <summary>
        /// 8 + 4 + 4: the constant field, the record id and the file index.
        /// </summary>
        public const int SIZE = 16;

        private Byte[] _default;
        private UInt32 _recordId;
        private UInt32 _fileIndex;
        #region Constructors

        public PacketGyariAllapotWithFileId(UInt32 rekordId, UInt32 fileId)
        {
            this.RecordId = rekordId;
            // The string is turned into an 8-byte field to fill bytes 1 to 8 of the layout.
            this._default = Packets.GetBytesFromString("DEFAULT", 8);
            // The fileId argument is stored as FileIndex, the position counting starts from.
            this.FileIndex = fileId;
        }

        #endregion

        #region Fields

        public byte[] Default { get { return this._default; } set { this._default = value; } }
        public UInt32 RecordId { get { return this._recordId; } set { this._recordId = value; } }
        
        // Mettől kezdve számítson
        public UInt32 FileIndex { get { return this._fileIndex; } set { this._fileIndex = value; } }

        #endregion

        #region IPacket Members

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
                using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter w = new BinaryWriter(stream);

                // Field order must stay constant, record id, file index to match the documented
                // byte positions.
                w.Write(_default);
                w.Write(_recordId);
                w.Write(this._fileIndex);

                w.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Parsing is not supported; any call throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
