using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// A log body holding only a 4-byte record id, used for log types 1 and 2.
    /// </summary>
    public class PacketResetLog : ILog
    {
        public const int BaseSize = 4;

        private uint _rekordId;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public PacketResetLog()
        {
        }

        /// <summary>
        /// Konstruktor adatbázisból.
        /// </summary>
        /// <param name="dr">Az adatbázisból kapott sor.</param>
        public PacketResetLog(DataRow dr)
            : this()
        {
            // The ADAT column must hold a byte array; a string or DBNull makes the cast throw.
            FromBytes((byte[])dr["ADAT"]);
        }

        /// <summary>
        /// A Log rekordazonosítója.
        /// </summary>
        public uint RekordId
        {
            get
            {
                return _rekordId;
            }
            set
            {
                _rekordId = value;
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
            // Fixed size: only the uint record id goes on the wire.
            return BaseSize;
        }

        /// <summary>
        /// Az adatcsomag hossza a Length értéke alapján.
        /// Akkor hasznos, ha a FromBytes metódus 'data' tömbméretét akarjuk kiszámolni.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSizeFromBytes()
        {
            return BaseSize;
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
                // BinaryWriter writes the uint little-endian, and FromBytes reads it back in the
                // same order.
                bw.Write(RekordId);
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

            // The whole input array is kept, including any bytes past the first four.
            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _rekordId);
            }
        }
    }
}
