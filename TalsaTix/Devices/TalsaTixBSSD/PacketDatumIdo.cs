/*
 * Payload for log type 7: a 6-byte MicroDateTime that is read from and written back to the record
 * bytes. Adat keeps the raw input and is set only after the read succeeds.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    public class PacketDatumIdo : IPacket, ISpecPacket, ILog
    {
        #region Fields

        /// <summary>
        /// Byte length of the serialized MicroDateTime, used as both the write size and the minimum
        /// read size.
        /// </summary>
        public const int SIZE = 6;
        private MicroDateTime _datumIdo;

        #endregion Fields

        #region Constructors

        public PacketDatumIdo()
        {
            this._datumIdo = new MicroDateTime();
        }

        #endregion Constructors

        #region Properties

        public MicroDateTime DatumIdo
        {
            get
            {
                return this._datumIdo;
            }
            set
            {
                this._datumIdo = value;
            }
        }

        public byte[] Adat { get; set; }

        #endregion Properties

        #region Methods

        #region IPacket Members

        public int GetSize()
        {
            return PacketDatumIdo.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketDatumIdo.SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter br = new BinaryWriter(ms);

                br.Write(this._datumIdo.ToBytes());
                br.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int len = this.GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input longer than 6 bytes passes this check and is stored whole in Adat.
            if (data.Length < len)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, this._datumIdo);
            }

            this.Adat = data;
        }

        #endregion IPacket Members

        #endregion Methods
    }
}
