/*
 * Wraps a MicroDateTime as a fixed 6-byte date-time packet. ToBytes emits the MicroDateTime's own
 * bytes. FromBytes checks the length, lets Packets.ReadFromReader fill the existing _datumIdo
 * instance and only then stores the input in Adat.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Database;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketDatumIdo : IPacket, ILog
    {
        #region Konstansok

        /// <summary>
        /// This is the minimum length FromBytes accepts; the encoding itself comes from
        /// MicroDateTime.
        /// </summary>
        public const int SIZE = 6; // 6 bájt

        #endregion

        #region Privát adattagok

        private MicroDateTime _datumIdo;

        #endregion

        #region Konstruktorok

        public PacketDatumIdo()
        {
            // Created up front because FromBytes reads into this instance rather than replacing
            // it.
            _datumIdo = new MicroDateTime();
        }

        #endregion

        #region Properties

        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        public byte[] Adat
        {
            get;
            set;
        }

        #endregion

        #region Interface Members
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
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_datumIdo.ToBytes());
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, _datumIdo);
            }
            // Set only after the read has finished, so a read that throws leaves the previous Adat
            // in place.
            Adat = data;
        }

        #endregion
    }
}
