using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Kilépési kérelem.
    /// </summary>
    public class PacketKartyaSzam : ILog
    {
        /// <summary>
        /// Card-number body: a single 4-byte uint, used for log types 100 and 102.
        /// </summary>
        public const int BASE_SIZE = 4;

        // A kártya száma.
        private uint _kartyaSzam;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public PacketKartyaSzam()
        {
            Adat = new byte[0];
        }

        /// <summary>
        /// Konstruktor adatbázisból.
        /// </summary>
        /// <param name="dr">Az adatbázisból kapott sor.</param>
        public PacketKartyaSzam(DataRow dr)
            : this()
        {
            // The ADAT column must hold a byte array for the cast.
            FromBytes((byte[])dr["ADAT"]);
        }

        /// <summary>
        /// A kártya száma.
        /// </summary>
        public uint KartyaSzam
        {
            // Read-only; it is set only by FromBytes.
            get
            {
                return _kartyaSzam;
            }
        }

        /// <summary>
        /// A beérkezett adatcsomag.
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSize()
        {
            return BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// Az objektum byte reprezentációja.
        /// </summary>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(_kartyaSzam);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// A byte array alapján hozzáadja az adatokat az objektumhoz.
        /// </summary>
        /// <param name="data">A byte array.</param>
        /// Akkor dobódik, ha a 'data' értéke null.
        /// <exception cref="System.ArgumentNullException"></exception>
        /// Akkor dobódik, ha a 'data' nem tartalmaz nulla megjelenítésű adatot v. ha a 'data' mérete kisebb, mint amit a 'GetSize' visszaadott.
        /// <exception cref="Quarinor.Communications.PacketException"></exception>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Only the first 4 bytes are parsed, little-endian.
                Packets.ReadFromReader(br, ref _kartyaSzam);
            }
        }
    }
}
