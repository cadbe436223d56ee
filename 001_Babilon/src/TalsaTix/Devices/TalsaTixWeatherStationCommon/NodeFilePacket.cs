using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Node File Packet osztálya.
    /// </summary>
    public class NodeFilePacket : ILog, IPacket
    {
        /// <summary>
        /// A minimum méret bájtokban kifejezve.
        /// </summary>
        public const int BaseSize = 6;

        private ushort _projectId;
        private uint _factoryId;
        private byte[] _buffer;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public NodeFilePacket()
        {
            // Starting with an empty array lets ToBytes write the header alone without a null
            // buffer.
            _buffer = new byte[0];
        }
        /// <summary>
        /// Inicializálja a csomagot.
        /// </summary>
        /// <param name="length">A tömb hossza bájtokban kifejezve.</param>
        public void Init(int length)
        {
            _buffer = new byte[length];
        }

        /// <summary>
        /// Getter.
        /// Projekt azonosító.
        /// </summary>
        /// <returns>Azonosító.</returns>
        public ushort ProjectId
        {
            get { return _projectId; }
        }
        /// <summary>
        /// Getter.
        /// Device azonosító.
        /// </summary>
        /// <returns>Azonosító.</returns>
        public uint FactoryId
        {
            get { return _factoryId; }
        }

        /// <summary>
        /// Getter és setter.
        /// Adatbuffer.
        /// </summary>
        public byte[] Buffer
        {
            get
            {
                return _buffer;
            }
            set
            {
                _buffer = value;
            }
        }
        /// <summary>
        /// Ez tartalmazza a fogadott forrásadatot.
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        /// <summary>
        /// Lekérdezi a csomag méretét bájtokban kifejezve.
        /// </summary>
        /// <returns>Méret bájtokban kifejezve.</returns>
        public int GetSize()
        {
            // This returns only the fixed header size and never counts the buffer length.
            return BaseSize;
        }

        /// <summary>
        /// Lekérdezi a érvelyes csomag méretét bájtokban kifejezve.
        /// </summary>
        /// <returns>Méret bájtokban kifejezve.</returns>
        public int GetSizeFromBytes()
        {
            return 6;
        }

        /// <summary>
        /// A csomagot bájttömmbé alakítja.
        /// </summary>
        /// <returns>Bájttömb.</returns>
        public byte[] ToBytes()
        {
            // GetSize is only a starting capacity; the stream grows to fit the 6-byte header plus
            // the whole buffer.
            using (var stream = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(stream);

                // The wire layout is a 2-byte project id, a 4-byte factory id, then the raw buffer
                // with no length prefix. FromBytes reads it back in the same order, e.g. a 10-byte
                // buffer gives 16 bytes.
                writer.Write(_projectId);
                writer.Write(_factoryId);
                writer.Write(_buffer);

                writer.Flush();

                return stream.ToArray();
            }
        }

        /// <summary>
        /// A csomag adatait a forrás bájttömb alapján állítja be.
        /// </summary>
        /// <param name="data">Forrás bájttömb.</param>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Six bytes is the header alone, so a packet may carry no file content at all.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // The whole received array is kept as it arrived, header included.
            Adat = data;

            using (var stream = new MemoryStream(data))
            {
                var reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _projectId);
                Packets.ReadFromReader(reader, ref _factoryId);

                // Everything after the 6-byte header is file content; with exactly 6 bytes the
                // buffer comes back empty.
                _buffer = reader.ReadBytes(data.Length - BaseSize);
            }
        }
    }
}
