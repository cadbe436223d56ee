/*
 * Wraps a single int display version as a fixed four-byte payload. ToBytes writes the int with a
 * BinaryWriter, and FromBytes reads it back through Packets.ReadFromReader into the same field.
 * Both directions therefore work on one four-byte value, and GetSize and GetSizeFromBytes both
 * report that width.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketDisplayVersion : IPacket 
    {
        /// <summary>
        /// The width of the one int field.
        /// </summary>
        public const int SIZE = 4;

        int _displayVersion;

        #region IPacket Members

        /// <summary>
        /// The version stays at zero with this constructor.
        /// </summary>
        public DisplayPacketDisplayVersion()
        {
        }

        public DisplayPacketDisplayVersion(int version)
        {
            DisplayVersion = version;
        }        

        public int DisplayVersion
        {
            get
            {
                return _displayVersion;
            }
            set
            {
                _displayVersion = value;
            }
        }

        public int GetSize()
        {
            return DisplayPacketDisplayVersion.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return DisplayPacketDisplayVersion.SIZE;
        }

        public byte[] ToBytes()
        {
            // The capacity equals the four written bytes, so the returned buffer is exactly the
            // encoded int.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);

                writer.Write(_displayVersion);                
                
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            // Null input raises ArgumentNullException, and input shorter than four bytes raises
            // PacketException.
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            else if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref _displayVersion);
            }
        }

        #endregion
    }
}
