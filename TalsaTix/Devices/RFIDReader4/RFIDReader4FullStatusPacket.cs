/*
 * Parses and writes the reader's three-byte full status record: Riasztas, Error and Allapot, one
 * byte each in that order. FromBytes fills the public byte fields, decodes Error into the RTC and
 * flash flags and Allapot into eight I/O flags, and keeps the received array in Adat.
 * RFIDReader4DisplayStatusBasePacket takes the byte fields from here through
 * RefreshFromFullStatusPacket.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4
{
    public class RFIDReader4FullStatusPacket : Classes.EntityBase, ILog, Communications.IPacket
    {
        public static int MinSize = 3;
        public static int Size = 3;

        public byte Riasztas;
        public byte Error;
        public byte Allapot;
        public bool IsRTCHiba;
        public bool IsFlashHiba;
        public bool IsLed1;
        public bool IsLed2;
        public bool IsZummer;
        public bool IsRele;
        public bool IsIn1;
        public bool IsIn2;
        public bool IsOut1;
        public bool IsOut2;

        public RFIDReader4FullStatusPacket()
        {
        }

        /// <summary>
        /// Amit a készülék küldött vagy kapott.
        /// </summary>
        public byte[] Adat { get; set; }

        /// <summary>
        /// Riasztás refresh.
        /// </summary>
        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// Error refresh.
        /// </summary>
        private void _refreshError()
        {
            // Error 2 sets only IsFlashHiba; bits above the lowest two are not decoded.
            IsRTCHiba = (Error & 1) > 0;
            IsFlashHiba = (Error & 2) > 0;
        }

        /// <summary>
        /// Állapot refresh.
        /// </summary>
        private void _refreshAllapot()
        {
            // Same bit layout as the display packet. For example, Allapot 0x81 sets only IsLed1
            // and IsOut2.
            IsLed1 = (Allapot & 1) > 0;
            IsLed2 = (Allapot & 2) > 0;
            IsZummer = (Allapot & 4) > 0;
            IsRele = (Allapot & 8) > 0;
            IsIn1 = (Allapot & 16) > 0;
            IsIn2 = (Allapot & 32) > 0;
            IsOut1 = (Allapot & 64) > 0;
            IsOut2 = (Allapot & 128) > 0;
        }

        public string ToStringAll()
        {
            // {0:X} prints without padding, so Riasztas 5 shows as 5 and Riasztas 200 as C8.
            return string.Format("Riasztás[hex]: {0:X}; Hiba[hex]: {1:X}; Állapot[hex]: {2:X}; ",
                              Riasztas, Error, Allapot);

        }

        public virtual byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                // Written in the same order FromBytes reads them: Riasztas, Error, Allapot.
                bw.Write(Riasztas);
                bw.Write(Error);
                bw.Write(Allapot);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }

        public virtual void FromBytes(byte[] data)
        {
            // Any array of at least three bytes is accepted; extra bytes are not read.
            int packetSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < packetSize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var stream = new MemoryStream(data))
            {
                var br = new BinaryReader(stream);
                Communications.Packets.ReadFromReader(br, ref Riasztas);
                Communications.Packets.ReadFromReader(br, ref Error);
                Communications.Packets.ReadFromReader(br, ref Allapot);
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();
            }

            // Set only after parsing succeeds, since the checks above throw first. It keeps the
            // caller's whole array, including any bytes beyond the three that were read.
            this.Adat = data;
        }
    }
}
