/*
 * Wraps one 6-byte MicroDateTime timestamp as a packet that can also be logged. ToBytes writes the
 * timestamp's own byte form. FromBytes parses the data into the existing MicroDateTime instance
 * and then keeps the raw input in Adat. RTKSentinelRemoteCanDBNaploRekordSpec reads DatumIdo from
 * this packet to build its local-time string.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// A dátum-idő csomag.
    /// </summary>
    public class PacketDatumIdo : IPacket, ILog
    {
        /// <summary>
        /// Serves both as the stream capacity in ToBytes and as the minimum input length in
        /// FromBytes.
        /// </summary>
        public const int SIZE = 6;

        private MicroDateTime _datumIdo; //6

        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();
        }

        /// <summary>
        /// A packet-ben szereplő adatok összefüggő array-e.
        /// </summary>
        public byte[] Adat { get; set; }

        /// <summary>
        /// Az időpont.
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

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
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(_datumIdo.ToBytes());

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                Packets.ReadFromReader(reader, _datumIdo);
            }

            // Assigned only after parsing, so if reading throws, Adat keeps its previous value.
            Adat = data;

        }

        #endregion
    }
}
