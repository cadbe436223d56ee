/*
 * Builds the 9-byte initialization command: a 5-byte field derived from "INIC" followed by a
 * little-endian UInt32 file start index. The constructor sets both fields and ToBytes writes them
 * in that order. FromBytes throws, so the packet is only built for sending.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// File ID bővítéssel kiegészített "Inicializálás" csomag.
    /// 
    /// [             Összes mező      ]                                                                       :   9 bájt (1..9)
    /// [               INIC           ]                                                                       :   5 bájt (1..5)
    /// [            Fájl kezdő        ]                                                                       :   4 bájt (6..9)
    /// 
    /// 
    /// </summary>    
    public class PacketInicWithFileId : IPacket
    {
        /// <summary>
        /// 5 bytes for the constant field plus 4 for the file index.
        /// </summary>
        public const int SIZE = 9;

        private Byte[] _inic;
        private UInt32 _fileIndex;
        #region Constructors

        public PacketInicWithFileId(UInt32 fileIndex){

            // The string is turned into a 5-byte field to match bytes 1 to 5 of the layout.
            this._inic = Packets.GetBytesFromString("INIC", 5);
            this._fileIndex = fileIndex;
        }

        #endregion

        #region Fields

        public byte[] Inic { get { return this._inic; } set { this._inic = value; } }
        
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

                // The constant precedes the index, matching positions 1 to 5 and 6 to 9.
                w.Write(_inic);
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
