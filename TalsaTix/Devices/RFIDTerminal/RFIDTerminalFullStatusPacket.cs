/*
 * Parses the terminal's five-byte full status reply. The reply holds an alarm byte, an error byte
 * and a state byte, followed by a screen byte and a button byte. The error and state bits are
 * unpacked into public boolean fields. Only reading is supported, because ToBytes throws.
 * RFIDTerminalDisplayStatusBasePacket takes its state, alarm and error values from the byte fields
 * here.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class RFIDTerminalFullStatusPacket : EntityBase, ILog, IPacket
    {
        public byte Riasztas;
        public byte Error;
        public byte Allapot;
        public byte Kepernyo;
        public byte Gomb;

        public bool IsRTCHiba;
        public bool IsEPROMHiba;
        public bool IsTouchHiba;

        public bool IsLed1;
        public bool IsLed2;
        public bool IsLed3;
        public bool IsZummer;
        public bool IsRele;
        public bool IsVilagitas;

        /// <summary>
        /// One byte each is used for alarm, error, state, screen and button.
        /// </summary>
        public static int MinSize = 5;
        public static int Size = 5;
        public byte[] Adat { get; set; }

        public RFIDTerminalFullStatusPacket()
        {
        }

        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// This uses the same bit layout as the display status block: bit 0 is RTC, bit 1 is EPROM
        /// and bit 2 is touch.
        /// </summary>
        private void _refreshError()
        {
            IsRTCHiba = ((Error) & 0x01) > 0;
            IsEPROMHiba = ((Error >> 1) & 0x01) > 0;
            IsTouchHiba = ((Error >> 2) & 0x01) > 0;
        }

        private void _refreshAllapot()
        {
            // Bits 0–5 of the state byte give LED1–3, buzzer, relay and lighting. For example,
            // 0x28 (binary 101000) sets only the buzzer and lighting flags.
            IsLed1 = ((Allapot) & 0x01) > 0;
            IsLed2 = ((Allapot >> 1) & 0x01) > 0;
            IsLed3 = ((Allapot >> 2) & 0x01) > 0;
            IsZummer = ((Allapot >> 3) & 0x01) > 0;
            IsRele = ((Allapot >> 4) & 0x01) > 0;
            IsVilagitas = ((Allapot >> 5) & 0x01) > 0;
        }

        public string ToStringAll()
        {
            // The values are printed as decimal numbers, for example "Riasztás: 0; Hiba: 4;
            // Állapot: 40; ".
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);
        }

        #region IPacket Members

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
            throw new NotSupportedException();
        }

        public virtual void FromBytes(byte[] data)
        {
            // Inputs longer than five bytes are accepted, but only the first five are read.
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref Riasztas);
                Packets.ReadFromReader(reader, ref Error);
                Packets.ReadFromReader(reader, ref Allapot);
                // The flags are decoded right after the three bytes they depend on, before the
                // screen and button bytes are read.
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();

                Packets.ReadFromReader(reader, ref Kepernyo);
                Packets.ReadFromReader(reader, ref Gomb);
            }
            // The whole input array is kept, including any bytes past the fifth.
            Adat = data;
        }

        #endregion
    }
}
