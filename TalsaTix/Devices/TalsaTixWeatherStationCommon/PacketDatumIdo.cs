/*
 * Payload of time-setting log records: a single 6-byte MicroDateTime. FromBytes keeps the raw
 * input in Adat and passes the existing DatumIdo object to the reader. ToBytes writes that
 * object's bytes back.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    public class PacketDatumIdo : ISpecPacket, ILog {
        /// <summary>
        /// MicroDateTime byte length. DBNaploRekordSpec checks for the same 6 bytes before
        /// decoding.
        /// </summary>
        public const int SIZE = 6;

        private MicroDateTime _datumIdo;

        public MicroDateTime DatumIdo {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        public byte[] Adat { get; set; }

        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();

            Adat = new byte[0];
        }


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
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_datumIdo.ToBytes());

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {

            int size = GetSizeFromBytes();

            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the full input, including any bytes beyond the 6 that are parsed.
            Adat = data;

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, _datumIdo);
            }
        }
    }
}
