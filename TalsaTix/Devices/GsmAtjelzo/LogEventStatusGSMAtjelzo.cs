/*
 * Represents a fixed 24-byte status log event made of eight bytes of status fields followed by a
 * 16-byte message. FromBytes splits the combined GSM status byte into a signal percentage and a
 * 3-bit status code, and decodes the message as code page 1250 text. ToBytes writes the raw fields
 * back. The size and conversion methods are virtual, so a derived class can change the layout.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using System;
using System.IO;
using System.Text;

namespace TalsaTix.Devices.GsmAtjelzo
{
    //==========================
    // Státusz log esemény
    //==========================

    public class LogEventStatusGSMAtjelzo : ILog, IPacket
    {
        /// <summary>
        /// Riasztas, Hiba, Allapot, the raw GSM status byte and GSMSocketReady (5 bytes),
        /// Tapfeszultseg (2) and FifoCnt (1) make up the 8, and the message makes up the 16; both
        /// of these sizes are static and mutable.
        /// </summary>
        public static int MinSize = 8 + 16; 
        public static int Size = 8 + 16;    // Fix méret 24 byte

        public byte Riasztas;
        public byte Hiba;
        public byte Allapot;
        public UInt16 Tapfeszultseg;
        /// <summary>
        /// Raw byte with signal strength in its low 5 bits and a status code in its top 3 bits.
        /// ToBytes writes this byte, not the two derived properties, so setting those properties
        /// does not change the output.
        /// </summary>
        private byte _GSMStatusz;
        public byte GSMSocketReady;
        public byte FifoCnt;

        public byte GSMTereroSzazalek { get; set; }
        public byte GSMStatusz { get; set; }      
        public string MsgString { get; set; }

        public byte[] Adat { get; set; }

        private byte[] _Msg;

        public LogEventStatusGSMAtjelzo()
        {
            _Msg = new byte[16];
            MsgString = "";
        }

        public static byte ConvertGSMTerero(byte val)
        {
            // Inputs above 31 are clamped, then scaled to 0..100 with truncation: 15 gives
            // 15/31*100 = 48.4, returned as 48, and 31 or more gives 100.
            if (val > 31) { val = 31; }
            return (byte)(((double)val / 31) * 100);
        }

        public string ToStringAll()
        {
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Hiba, Allapot);
        }

        private static string GetString(byte[] b, int count)
        {
            Encoding win1250 = Encoding.GetEncoding(1250);
            // Null characters are removed, so zero padding in the message does not appear in the
            // text.
            return win1250.GetString(b, 0, count).Replace("\0", "");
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Riasztas);
                writer.Write(Hiba);
                writer.Write(Allapot);
                writer.Write(_GSMStatusz);
                writer.Write(GSMSocketReady);
                writer.Write(Tapfeszultseg);
                writer.Write(FifoCnt);
                writer.Write(_Msg);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public virtual void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null) { throw new ArgumentNullException("A 'data' értéke null."); }
            if (data.Length < minSize) { throw new PacketException("A 'data' mérete túl kicsi."); }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                Packets.ReadFromReader(reader, ref Riasztas);
                Packets.ReadFromReader(reader, ref Hiba);
                Packets.ReadFromReader(reader, ref Allapot);
                Packets.ReadFromReader(reader, ref _GSMStatusz);
                Packets.ReadFromReader(reader, ref GSMSocketReady);
                Packets.ReadFromReader(reader, ref Tapfeszultseg);
                Packets.ReadFromReader(reader, ref FifoCnt);
                Packets.ReadFromReader(reader, ref _Msg);
                // Example: a raw byte 0xA7 has low bits 7, giving 7/31*100 = 22.6, stored as 22,
                // and its top bits 5 become GSMStatusz.
                GSMTereroSzazalek = ConvertGSMTerero((byte)(_GSMStatusz & 0x1F));
                GSMStatusz = (byte)((_GSMStatusz & 0xE0) >> 5);

                MsgString = GetString(_Msg, 16);
            }
            // Adat keeps the whole input, and it is set only after every field has been read.
            Adat = data;
        }
    }
}
