using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Log egy olvasófej üzeméből.
    /// </summary>
    public class DebugPacket : ILog
    {
        public const int BaseSize = 1;
        // Uzenet hossza.
        private byte _length;
        // Uzenet.
        private byte[] _uzenet;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public DebugPacket()
        {
            // Starts empty so GetSize and ToBytes work before any data has been read.
            _uzenet = new byte[0x00];
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="size">Az üzenet hossza.</param>
        public DebugPacket(byte size)
        {
            _uzenet = new byte[size];
        }

        /// <summary>
        /// Konstruktor adatbázisból.
        /// </summary>
        /// <param name="dr">Az adatbázisból kapott sor.</param>
        public DebugPacket(DataRow dr)
            : this()
        {
            // The ADAT column must hold a byte array; any other type makes the cast throw.
            FromBytes((byte[])dr["ADAT"]);
        }

        /// <summary>
        /// Az üzenet hossza.
        /// </summary>
        public byte Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }

        /// <summary>
        /// Az üzenet.
        /// </summary>
        public byte[] Uzenet
        {
            get
            {
                return _uzenet;
            }
            set
            {
                _uzenet = value;
            }
        }

        /// <summary>
        /// Az üzenet, mint String.
        /// </summary>
        public string UzenetString
        {
            get;
            set;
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
            // Counts the one-byte length field and the message bytes, as ToBytes writes them.
            return BaseSize + Uzenet.Length;
        }

        /// <summary>
        /// Az adatcsomag hossza a Length értéke alapján.
        /// Akkor hasznos, ha a FromBytes metódus 'data' tömbméretét akarjuk kiszámolni.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSizeFromBytes()
        {
            return Length + Uzenet.Length;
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
                bw.Write(Length);
                bw.Write(Uzenet);
                bw.Flush();

                // GetBuffer returns the stream's whole backing array, so its length is the
                // capacity given to the constructor and not only the bytes written.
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

            // A fresh instance has Length 0 and an empty message, so this check passes for any
            // non-null array; the real length is only known once the first byte is read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The first byte is the message length and sizes the buffer read next, so the
                // length must be read before the message bytes.
                Packets.ReadFromReader(br, ref _length);
                _uzenet = new byte[Length];
                Packets.ReadFromReader(br, ref _uzenet);
                // The readable form is bytes separated by single spaces and is rebuilt on every
                // parse.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }
    }
}
