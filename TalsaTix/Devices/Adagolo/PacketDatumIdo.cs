/*
 * Wraps a 6-byte date-time value and hands its serialization to the MicroDateTime object it holds.
 * Parsing fills that existing object in place and only then records the raw input in Adat.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class PacketDatumIdo : IPacket, ILog
    {
        public const int SIZE = 6;
        /// <summary>
        /// Created in the constructor; the DatumIdo setter can replace it, and FromBytes then fills
        /// the replacement.
        /// </summary>
        private MicroDateTime _datumIdo;

        #region Constructor
        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();
        }
        #endregion

        #region Properties
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }
        #endregion

        #region ILog Members
        public byte[] Adat { get; set; }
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(_datumIdo.ToBytes());

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Input shorter than 6 bytes is rejected before the stream is opened.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, _datumIdo);
            }

            // Set only after parsing finishes, so if reading throws, Adat keeps its previous
            // value.
            Adat = data;
        }
        #endregion
    }
}
