using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Status answer: 22 bytes of version and index fields, then the 7-byte base status, 29 bytes
    /// in all.
    /// </summary>
    public class RFIDReaderStatusPacket : IPacket
    {
        public const int BaseSize = 22;

        public UInt16 ParamsVersion;
        public UInt32 BentlevoTablaVerzio;
        public UInt32 KartyaTablaVerzio;
        public UInt32 KartyaCsoportTablaVerzio;
        public UInt32 KartyaIndexTablaVerzio;
        public UInt16 ReadIndex;
        public UInt16 WriteIndex;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public RFIDReaderStatusPacket()
        {
            StatusBasePacket = new RFIDReaderStatusBasePacket();
        }

        public RFIDReaderStatusBasePacket StatusBasePacket
        {
            get;
            set;
        }

        /// <summary>
        /// Az objektum aktuális hossza.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSize()
        {
            return BaseSize + StatusBasePacket.GetSize();
        }

        /// <summary>
        /// Az adatcsomag hossza a Length értéke alapján.
        /// Akkor hasznos, ha a FromBytes metódus 'data' tömbméretét akarjuk kiszámolni.
        /// </summary>
        /// <returns>A byte array hossza.</returns>
        public int GetSizeFromBytes()
        {
            return BaseSize + StatusBasePacket.GetSizeFromBytes();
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
                // The order of writes fixes the wire layout of 2 + 4×4 + 2 + 2 = 22 bytes and must
                // match FromBytes.
                bw.Write(ParamsVersion);
                bw.Write(BentlevoTablaVerzio);
                bw.Write(KartyaTablaVerzio);
                bw.Write(KartyaCsoportTablaVerzio);
                bw.Write(KartyaIndexTablaVerzio);
                bw.Write(ReadIndex);
                bw.Write(WriteIndex);
                bw.Write(StatusBasePacket.ToBytes());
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

            // Unlike the other packets, the raw data is not stored here.
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref ParamsVersion);
                Packets.ReadFromReader(br, ref BentlevoTablaVerzio);
                Packets.ReadFromReader(br, ref KartyaTablaVerzio);
                Packets.ReadFromReader(br, ref KartyaCsoportTablaVerzio);
                Packets.ReadFromReader(br, ref KartyaIndexTablaVerzio);
                Packets.ReadFromReader(br, ref ReadIndex);
                Packets.ReadFromReader(br, ref WriteIndex);
                // The base status is read from the remaining stream right after the 22 fixed
                // bytes.
                Packets.ReadFromReader(br, StatusBasePacket);
            }
        }
    }
}
