/*
 * Holds the terminal's raw five-byte status: an alarm byte, an error byte, a state byte and two
 * further bytes. The whole input array is also kept in Adat. FromBytes reads the first three
 * bytes, unpacks the error and state bytes into public boolean fields, then reads the last two.
 * ToBytes writes only the five raw bytes, so setting a flag field directly does not change the
 * output. MunkaidoTerminalDisplayStatusBasePacket takes its state, alarm and error words from this
 * packet.
 */
namespace TalsaTix.Devices.MunkaidoTerminal
{
    using TalsaTix.Classes;
    using TalsaTix.Communications;

    using System;
    using System.IO;

    public class MunkaidoTerminalFullStatusPacket : EntityBase, ILog, IPacket
    {
        /// <summary>
        /// Both sizes equal the five single bytes ToBytes writes.
        /// </summary>
        public static int MinSize = 5;
        public static int Size = MinSize;

        public byte Riasztas;
        public byte Error;
        public byte Allapot;
        public byte Kepernyo;
        public byte Gomb;

        public bool IsRTCHiba = false;
        public bool IsEPROMHiba = false;
        public bool IsTouchHiba = false;

        public bool IsLed1 = false;
        public bool IsLed2 = false;
        public bool IsLed3 = false;
        public bool IsZummer = false;
        public bool IsRele = false;
        public bool IsVilagitas = false;

        public MunkaidoTerminalFullStatusPacket(){ }

        public byte[] Adat { get; set; }

        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Same bit layout as the display packet, bits 0–2 of Error; Error = 2 sets only
            // IsEPROMHiba.
            IsRTCHiba = ((Error & 0x1) > 0);
            IsEPROMHiba = ((Error & 0x2) > 0);
            IsTouchHiba = ((Error & 0x4) > 0);
        }

        private void _refreshAllapot()
        {
            // Bits 0–5 of Allapot; Allapot = 0x18 sets IsZummer and IsRele.
            IsLed1 = ((Allapot & 0x1) > 0);
            IsLed2 = ((Allapot & 0x2) > 0);
            IsLed3 = ((Allapot & 0x4) > 0);
            IsZummer = ((Allapot & 0x8) > 0);
            IsRele = ((Allapot & 0x10) > 0);
            IsVilagitas = ((Allapot & 0x20) > 0);
        }

        public string ToStringAll()
        {
            // Prints the three raw bytes as decimal numbers.
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);
        }

        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                bw.Write(Riasztas);
                bw.Write(Error);
                bw.Write(Allapot);
                bw.Write(Kepernyo);
                bw.Write(Gomb);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public virtual void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref Riasztas);
                Packets.ReadFromReader(br, ref Error);
                Packets.ReadFromReader(br, ref Allapot);

                // The flags are derived as soon as their bytes are in, and the two bytes read
                // afterwards do not affect them.
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();

                Packets.ReadFromReader(br, ref Kepernyo);
                Packets.ReadFromReader(br, ref Gomb);
            }

            // Adat refers to the caller's array itself, not a copy, including any bytes beyond the
            // five read.
            Adat = data;
        }
    }
}
