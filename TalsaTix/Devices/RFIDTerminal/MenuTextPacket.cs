/*
 * Builds an outgoing fixed-size menu text packet made of one header text, eight further texts and
 * eight 16-bit values. Each text goes through Packets.GetBytesEncoding1250 with its own fixed
 * field width. The caller fills the properties before calling ToBytes. The packet can't be parsed
 * back, because FromBytes throws.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices.RFIDTerminal;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class MenuTextPacket : IPacket
    {
        /// <summary>
        /// 185 is 33 header bytes, plus 8 × 17 text bytes, plus 8 × 2 bytes for the ushort fields.
        /// It has to change whenever a field width or the field count changes.
        /// </summary>
        public const int BaseSize = 185;
        /// <summary>
        /// This width is used for every J and B text.
        /// </summary>
        private const int TEXT_LENGTH = 17;

        private string _h1;
        private string _j1;
        private string _j2;
        private string _j3;
        private string _j4;
        private string _b1;
        private string _b2;
        private string _b3;
        private string _b4;

        private ushort _ij1;
        private ushort _ij2;
        private ushort _ij3;
        private ushort _ij4;
        private ushort _ib1;
        private ushort _ib2;
        private ushort _ib3;
        private ushort _ib4;

        public MenuTextPacket() { }

        public string H1 { get { return _h1; } set { _h1 = value; }}
        public string J1 { get { return _j1; } set { _j1 = value; } }
        public string J2 { get { return _j2; } set { _j2 = value; } }
        public string J3 { get { return _j3; } set { _j3 = value; } }
        public string J4 { get { return _j4; } set { _j4 = value; } }
        public string B1 { get { return _b1; } set { _b1 = value; } }
        public string B2 { get { return _b2; } set { _b2 = value; } }
        public string B3 { get { return _b3; } set { _b3 = value; } }
        public string B4 { get { return _b4; } set { _b4 = value; } }

        public ushort IJ1 { get { return _ij1; } set { _ij1 = value; } }
        public ushort IJ2 { get { return _ij2; } set {_ij2 = value; } }
        public ushort IJ3 { get { return _ij3; } set {_ij3 = value; } }
        public ushort IJ4 { get { return _ij4; } set {_ij4 = value; } }
        public ushort IB1 { get { return _ib1; } set {_ib1 = value; } }
        public ushort IB2 { get { return _ib2; } set {_ib2 = value; } }
        public ushort IB3 { get { return _ib3; } set {_ib3 = value; } }
        public ushort IB4 { get { return _ib4; } set { _ib4 = value; } }


        /// <summary>
        /// These are the per-field widths handed to the encoder: 33 bytes for the header text and
        /// 17 for each of the other eight.
        /// </summary>
        private byte _h1Length = 33;
        private byte _j1Length = (byte)TEXT_LENGTH;
        private byte _j2Length = (byte)TEXT_LENGTH;
        private byte _j3Length = (byte)TEXT_LENGTH;
        private byte _j4Length = (byte)TEXT_LENGTH;
        private byte _b1Length = (byte)TEXT_LENGTH;
        private byte _b2Length = (byte)TEXT_LENGTH;
        private byte _b3Length = (byte)TEXT_LENGTH;
        private byte _b4Length = (byte)TEXT_LENGTH;
        public byte[] Adat { get; private set; }


        public int GetSize()
        {
            return BaseSize;
        }

		public int GetSizeFromBytes()
		{
			return BaseSize;
		}

        public byte[] ToBytes()
        {
            // The capacity is BaseSize, so the returned buffer is 185 bytes when each encoded text
            // has exactly its field width.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                var writer = new BinaryWriter(ms);
                // The texts are written in the order H1, J1–J4, B1–B4. Reordering these lines
                // changes the layout of the packet the terminal receives.
                writer.Write(Packets.GetBytesEncoding1250(H1, _h1Length));
                writer.Write(Packets.GetBytesEncoding1250(J1, _j1Length));
                writer.Write(Packets.GetBytesEncoding1250(J2, _j2Length));
                writer.Write(Packets.GetBytesEncoding1250(J3, _j3Length));
                writer.Write(Packets.GetBytesEncoding1250(J4, _j4Length));
                writer.Write(Packets.GetBytesEncoding1250(B1, _b1Length));
                writer.Write(Packets.GetBytesEncoding1250(B2, _b2Length));
                writer.Write(Packets.GetBytesEncoding1250(B3, _b3Length));
                writer.Write(Packets.GetBytesEncoding1250(B4, _b4Length));
                // The eight 16-bit values follow all the texts, in the order IJ1–IJ4 then IB1–IB4.
                // BinaryWriter writes each one as two little-endian bytes.
                writer.Write(IJ1);
                writer.Write(IJ2);
                writer.Write(IJ3);
                writer.Write(IJ4);
                writer.Write(IB1);
                writer.Write(IB2);
                writer.Write(IB3);
                writer.Write(IB4);
                writer.Flush();
                return ms.GetBuffer();
            }
        }


        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
