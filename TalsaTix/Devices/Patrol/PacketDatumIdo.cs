using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Dátum idő packet.
    /// </summary>
    public class PacketDatumIdo : IPacket, ILog
    {
        /// <summary>
        /// Méret.
        /// </summary>
        public const int SIZE = 6;

        /// <summary>
        /// Dátum idő.
        /// </summary>
        private MicroDateTime _datumIdo;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public PacketDatumIdo()
        {
            this._datumIdo = new MicroDateTime();
        }

        /// <summary>
        /// Dátum idő.
        /// </summary>
        public MicroDateTime DatumIdo
        {
            get { return this._datumIdo; }
            set
            { this._datumIdo = value; }
        }

        /// <summary>
        /// Adat.
        /// </summary>
        public byte[] Adat { get; set; }

        /// <summary>
        /// Méret.
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            return SIZE;
        }

        /// <summary>
        /// Méret a byte hosszból.
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        /// <summary>
        /// Byte array készítése.
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            // The stream capacity is set to GetSize, but GetBuffer hands back the stream's whole
            // internal array rather than a trimmed copy of what was written.
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);
                // The packet body is only the serialized MicroDateTime. SIZE assumes it takes 6
                // bytes.
                br.Write(this._datumIdo.ToBytes());
                br.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Kiolvasás byte tömbből.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if( data == null )
                throw new ArgumentNullException("A 'data' értéke null.");

            // GetSizeFromBytes is the fixed 6 here, so shorter input is rejected before any
            // reading starts.
            int minsize = this.GetSizeFromBytes();
            if (data.Length < minsize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // The date object is filled in place, so this instance keeps the same
                // MicroDateTime it was built with.
                Packets.ReadFromReader(reader, this._datumIdo);
            }

            // Adat is only assigned after a successful read. If reading throws, the previous Adat
            // stays.
            this.Adat = data;
        }

    }
}
