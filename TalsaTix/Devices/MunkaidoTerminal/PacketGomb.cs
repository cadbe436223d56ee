/*
 * A one-byte key press log payload. ToBytes writes Key as a single byte. FromBytes requires at
 * least one byte, reads the first one into Key and keeps the whole input in Adat, so any bytes
 * past the first are stored but otherwise ignored.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class PacketGomb : IPacket, ILog
    {
        #region Constants

        public const int SIZE = 1;

        #endregion // Constants

        #region Fields

        private byte _key;
        #endregion // Fields

        #region Constructor

        public PacketGomb()
        {

        }

        #endregion // Constructor

        #region Methods

        #region Properties
        public byte Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public byte[] Adat { get; set; }

        #endregion // Properties

        #region Overrides

        #region IPacket Members

        public Int32 GetSize()
        {
            return PacketGomb.SIZE;
        }

        public Int32 GetSizeFromBytes()
        {
            return PacketGomb.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                // The written byte count equals SIZE, so the returned buffer is exactly one byte
                // long.
                writer.Write(_key);
                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            Int32 size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _key);
            }
            // Stored after the read, so Adat changes only once the key has been read.
            Adat = data;
        }

        #endregion

        #endregion // Overrides

        #endregion // Methods
    }
}
