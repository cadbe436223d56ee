using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Bázis napló olvasás válasz
    /// </summary>
    public class LogReadResponseWithFileId : IPacket
    {
        /// <summary>
        /// Wire layout is one error byte followed by a little-endian uint write index, 1 + 4 = 5
        /// bytes; any bytes after that are the file payload.
        /// </summary>
        public const int Size = 5;

        private byte _error;
        private uint _writeIndex;
        public byte[] Adat;
        public byte[] FileAdat;

        /// <remarks>
        /// Létrehoz egy példányt.
        /// </remarks>
        public LogReadResponseWithFileId()
        {
        }

        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        /// <summary>
        /// Visszatér a csomag méretével.
        /// </summary>
        public int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Becsüli a csomag méretét, az adatokból.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// Visszatér a csomagnak megfelelő byte tömbbel.
        /// </summary>
        public byte[] ToBytes()
        {
            using (var ret = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ret);

                writer.Write(Error);
                writer.Write(WriteIndex);

                writer.Flush();
                // GetBuffer returns the whole internal buffer, which here is exactly Size bytes
                // because the capacity was preset and nothing more is written.
                return ret.GetBuffer();
            }
        }

        /// <summary>
        /// Felépíti a csomagot a paraméterül kapott byte tömbből.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// Dobódik, ha a data null.
        /// </exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                // Fields must be read in the same order ToBytes writes them: error, then write
                // index.
                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _writeIndex);
                // Everything past the 5-byte header is taken as file data, so a 5-byte input
                // yields an empty array.
                FileAdat = reader.ReadBytes(data.Length - 5);
            }
        }
    }
}
