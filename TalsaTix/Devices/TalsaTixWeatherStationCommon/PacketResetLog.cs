/*
 * Payload of system reset and start log records: two UInt32 values, RekordId then
 * InicializalasFileSorszam, 8 bytes in all. It can be parsed from raw bytes or from a database
 * row's hex ADAT_STRING column. ToBytes writes the two values back little-endian, as BinaryWriter
 * does. DBNaploRekordSpec decodes the same stored bytes in the same order.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using System.Data;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon {
    public class PacketResetLog : ISpecPacket, ILog {

        /// <summary>
        /// 4 + 4 = 8 bytes; both GetSize and the FromBytes check use it.
        /// </summary>
        public const int BaseSize = sizeof(UInt32) /* RekordId */ +
                                    sizeof(UInt32) /* InicializalasFileSorszam */;

        private UInt32 _rekordId;
        public uint RekordId {
            get { return _rekordId; }
            set { _rekordId = value; }
        }

        private UInt32 _inicializalasFileSorszam;

        public UInt32 InicializalasFileSorszam {
            get { return _inicializalasFileSorszam; }
            set { _inicializalasFileSorszam = value; }
        }

        public byte[] Adat { get; private set; }

        public PacketResetLog()
        {
            Adat = new byte[0];
        }

        /// <summary>
        /// Parses the hex ADAT_STRING column. If the hex decodes to fewer than 8 bytes, FromBytes
        /// throws PacketException.
        /// </summary>
        public PacketResetLog(DataRow dr):this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }


        public override string ToString()
        {
            return String.Format("RekordId: {0}; InicializalasFileSorszam: {1}",
                RekordId, InicializalasFileSorszam);
        }

        public int GetSize()
        {
            return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(RekordId);

                writer.Write(InicializalasFileSorszam);

                writer.Flush();

                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            /* Ellenőrzés. */
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            // Adat keeps the full input, so bytes past the first 8 are kept but not parsed.
            Adat = data;

            /* Olvasás. */
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                // The read order must match ToBytes: RekordId first, then
                // InicializalasFileSorszam.
                Packets.ReadFromReader(reader, ref _rekordId);

                Packets.ReadFromReader(reader, ref _inicializalasFileSorszam);
            }
        }
    }
}
