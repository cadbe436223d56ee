/*
 * Wraps a single MicroDateTime as a 6-byte log body; BaseLogPacket uses it for DATUM_IDO records.
 * The time is handed to Packets.ReadFromReader to be read and is written back as the time's own
 * bytes.
 */
using System;
using System.IO;

using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.Log;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Dátum-idő csomag
    /// </summary>
    public class PacketDatumIdo : IPacket,
        ILog
    {
        #region Publikus konstansok
        /// <summary>Méret</summary>
        public const int SIZE = 6;
        #endregion

        #region Privát tagváltozók
        private MicroDateTime _datumIdo;
        #endregion

        #region Konstruktorok
        public PacketDatumIdo()
        {
            _datumIdo = new MicroDateTime();
        }

        #endregion

        #region Property-k
        public MicroDateTime DatumIdo
        {
            get { return _datumIdo; }
            set { _datumIdo = value; }
        }

        #endregion

        #region IPacket interfész tagjai


        /// <summary>
        /// Unlike in the other packets, the setter is public; FromBytes sets it only after a
        /// successful read.
        /// </summary>
        public byte[] Adat { get; set; }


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
            int ts = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 6 bytes throws PacketException before anything is read.
            if (data.Length < ts)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // _datumIdo is handed to Packets.ReadFromReader as the target; no new instance is
                // created here.
                Packets.ReadFromReader(br, _datumIdo);

            }

            // Set after parsing, so a read that throws leaves the previous Adat in place.
            Adat = data;
        }

        #endregion
    } // class
} // namespace
