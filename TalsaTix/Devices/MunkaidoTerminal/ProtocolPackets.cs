/*
 * Builds outgoing byte images for a menu text block and for a numbered data wrapper.
 * MenuTextPacket writes nine fixed-width text fields, one of 33 bytes and eight of 17, followed by
 * eight 2-byte values, 185 bytes in all. DataPacket writes a one-byte number followed by a
 * caller-supplied byte array, with no length field between them.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    #region LCD

    public class MenuTextPacket : IPacket
    {
        /// <summary>
        /// 33 + 8 × 17 text bytes plus 8 × 2 value bytes = 185. This holds only while each encoded
        /// text comes back at exactly its given length.
        /// </summary>
        public const int BaseSize = 185;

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
        /// <summary>
        /// Per-field byte widths passed to the encoder; changing any of them changes the layout and
        /// has to be matched in BaseSize.
        /// </summary>
        private byte _h1Length = 33;
        private byte _j1Length = 17;
        private byte _j2Length = 17;
        private byte _j3Length = 17;
        private byte _j4Length = 17;
        private byte _b1Length = 17;
        private byte _b2Length = 17;
        private byte _b3Length = 17;
        private byte _b4Length = 17;

        public MenuTextPacket()
        {
        }

        #region Property

        public string H1
        {
            get { return _h1; }
            set { _h1 = value; }
        }

        public string J1
        {
            get { return _j1; }
            set { _j1 = value; }
        }

        public string J2
        {
            get { return _j2; }
            set { _j2 = value; }
        }

        public string J3
        {
            get { return _j3; }
            set { _j3 = value; }
        }

        public string J4
        {
            get { return _j4; }
            set { _j4 = value; }
        }

        public string B1
        {
            get { return _b1; }
            set { _b1 = value; }
        }

        public string B2
        {
            get { return _b2; }
            set { _b2 = value; }
        }

        public string B3
        {
            get { return _b3; }
            set { _b3 = value; }
        }

        public string B4
        {
            get { return _b4; }
            set { _b4 = value; }
        }

        public ushort IJ1
        {
            get { return _ij1; }
            set { _ij1 = value; }
        }

        public ushort IJ2
        {
            get { return _ij2; }
            set { _ij2 = value; }
        }

        public ushort IJ3
        {
            get { return _ij3; }
            set { _ij3 = value; }
        }

        public ushort IJ4
        {
            get { return _ij4; }
            set { _ij4 = value; }
        }

        public ushort IB1
        {
            get { return _ib1; }
            set { _ib1 = value; }
        }

        public ushort IB2
        {
            get { return _ib2; }
            set { _ib2 = value; }
        }

        public ushort IB3
        {
            get { return _ib3; }
            set { _ib3 = value; }
        }

        public ushort IB4
        {
            get { return _ib4; }
            set { _ib4 = value; }
        }

        #endregion

        public byte[] Adat { get; private set; }

        #region IPacket Members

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
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                // Texts go first, in the order H1, J1–J4, B1–B4, then the numbers in the matching
                // order IJ1–IJ4, IB1–IB4. H1 fills offsets 0–32, and the numbers start at offset
                // 169.
                binWriter.Write(Packets.GetBytesEncoding1250(H1,_h1Length));
                binWriter.Write(Packets.GetBytesEncoding1250(J1,_j1Length));
                binWriter.Write(Packets.GetBytesEncoding1250(J2,_j2Length));
                binWriter.Write(Packets.GetBytesEncoding1250(J3,_j3Length));
                binWriter.Write(Packets.GetBytesEncoding1250(J4,_j4Length));
                binWriter.Write(Packets.GetBytesEncoding1250(B1 ,_b1Length));
                binWriter.Write(Packets.GetBytesEncoding1250(B2, _b2Length));
                binWriter.Write(Packets.GetBytesEncoding1250(B3, _b3Length));
                binWriter.Write(Packets.GetBytesEncoding1250(B4, _b4Length));
                binWriter.Write(IJ1);
                binWriter.Write(IJ2);
                binWriter.Write(IJ3);
                binWriter.Write(IJ4);
                binWriter.Write(IB1);
                binWriter.Write(IB2);
                binWriter.Write(IB3);
                binWriter.Write(IB4);

                binWriter.Flush();
                // The stream capacity is 185, so GetBuffer returns exactly the written bytes as
                // long as the layout adds up.
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// A one-byte number followed by raw payload bytes.
    /// </summary>
    public class DataPacket : IPacket
    {
        public const int BaseSize = 1;

        /// <summary>
        /// Predefined values for Num.
        /// </summary>
        public const byte MenuText1 = 0;
        public const byte MenuText2 = 1;

        private byte _num;
        private byte[] _data;

        public DataPacket(byte num, byte[] data)
        {
            _num = num;
            Data = data;
        }

        public byte Num
        {
            get { return _num; }
            set { _num = value; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            // Data must not be null, since this method and ToBytes both dereference it. Example: a
            // 185-byte payload gives 186.
            return 1 + Data.Length; 
        }

        public int GetSizeFromBytes()
        {
            // Counts only the number byte, since the payload length is not part of the packet.
            return 1;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(Num);
                // BinaryWriter.Write(byte[]) writes the bytes with no length prefix.
                binWriter.Write(Data);

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    #endregion

}
