/*
 * Builds three outgoing packet types for the Infopult device. Each implements IPacket by writing
 * its properties in a fixed order through a BinaryWriter into a MemoryStream. MenuTextPacket
 * carries nine text fields, LiterPacket one identifier string plus byte and ushort values, and
 * FekPacket only numbers. Callers set the properties and then call ToBytes. GetSize and
 * GetSizeFromBytes report the fixed length, and FromBytes always throws, so none of these types
 * can be filled from received bytes.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Nine fixed-width text fields: H1 takes 33 bytes and the other eight 17 each, 33 + 8 × 17 =
    /// 169.
    /// </summary>
    public class MenuTextPacket : IPacket
    {
        #region Publikus konstansok

        public const int BaseSize = 169;
        #endregion

        #region Privát tagváltozók
        /// <summary>
        /// The text fields start as null because the constructor sets nothing, and ToBytes passes
        /// them to Packets.GetBytesFromString unchanged; LiterPacket, by contrast, gives its string
        /// an empty default.
        /// </summary>
        private String _h1;
        private String _j1;
        private String _j2;
        private String _j3;
        private String _j4;
        private String _b1;
        private String _b2;
        private String _b3;
        private String _b4;
        /// <summary>
        /// These widths are instance fields, but nothing in the class changes them after
        /// initialization, so every packet uses the same widths.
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

        #endregion

        #region Publikus konstruktorok

        public MenuTextPacket()
        {
        }

        #endregion

        #region Property-k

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
        #endregion

        #region Publikus metódusok és property-k

        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket interfész tagjai


        /// <summary>
        /// Returns the constant instead of adding up the widths, so the stream capacity chosen in
        /// ToBytes depends on BaseSize matching them.
        /// </summary>
        public int GetSize()
        {
            return BaseSize;
        }

        /// <summary>
        /// Same value as GetSize, because the packet has no variable-length part.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            // The capacity is preset to the packet size, and that capacity decides the length of
            // the array returned below.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // Each string is written with its own field length, and the order below fixes the
                // layout; changing a length also requires changing BaseSize.
                bw.Write(Packets.GetBytesFromString(H1, _h1Length));
                bw.Write(Packets.GetBytesFromString(J1, _j1Length));
                bw.Write(Packets.GetBytesFromString(J2, _j2Length));
                bw.Write(Packets.GetBytesFromString(J3, _j3Length));
                bw.Write(Packets.GetBytesFromString(J4, _j4Length));
                bw.Write(Packets.GetBytesFromString(B1, _b1Length));
                bw.Write(Packets.GetBytesFromString(B2, _b2Length));
                bw.Write(Packets.GetBytesFromString(B3, _b3Length));
                bw.Write(Packets.GetBytesFromString(B4, _b4Length));
                // Flush pushes any bytes still held by the writer into the stream before its
                // buffer is read.
                bw.Flush();

                // GetBuffer returns the stream's internal array rather than a copy trimmed to the
                // written length, so the result's length is the stream's capacity.
                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            // This packet is only ever sent, so parsing it is not supported.
            throw new NotSupportedException();
        }

        #endregion
    } // class

    /// <summary>
    /// Layout: an 11-byte id, four single bytes and a ushort, 11 + 4 + 2 = 17.
    /// </summary>
    public class LiterPacket : IPacket
    {
        #region Publikus konstansok

        public const int BaseSize = 17;
        #endregion

        #region Privát tagváltozók
        private string _mozdonyId;
        private byte _mmLiter1;
        private byte _mmLiter2;
        private byte _mmLiter3;
        private byte _mmFordulat;
        /// <summary>
        /// The only two-byte value, written last after the four single bytes.
        /// </summary>
        private ushort _mmFordulatMul;
        /// <summary>
        /// Width of the identifier field, the 11 in the 11 + 4 + 2 layout, passed to
        /// GetBytesFromString in ToBytes.
        /// </summary>
        private byte _mozdonyIdLength = 11;
        #endregion

        #region Publikus konstruktorok

        public LiterPacket()
        {
            MozdonyId = "";
        }

        #endregion

        #region Property-k

        public string MozdonyId
        {
            get { return _mozdonyId; }
            set { _mozdonyId = value; }
        }

        public byte MMLiter1
        {
            get { return _mmLiter1; }
            set { _mmLiter1 = value; }
        }

        public byte MMLiter2
        {
            get { return _mmLiter2; }
            set { _mmLiter2 = value; }
        }

        public byte MMLiter3
        {
            get { return _mmLiter3; }
            set { _mmLiter3 = value; }
        }

        public byte MMFordulat
        {
            get { return _mmFordulat; }
            set { _mmFordulat = value; }
        }

        public ushort MMFordulatMul
        {
            get { return _mmFordulatMul; }
            set { _mmFordulatMul = value; }
        }

        #endregion

        #region Publikus metódusok és property-k

        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket interfész tagjai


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
            // As in MenuTextPacket, the capacity equals BaseSize and determines the length of the
            // array GetBuffer returns.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // MozdonyId defaults to "" in the constructor so the string conversion always
                // receives text.
                bw.Write(Packets.GetBytesFromString(MozdonyId, _mozdonyIdLength));
                // The four bytes go out in this order, one byte each at offsets 11 to 14, right
                // after the identifier field.
                bw.Write(MMLiter1);
                bw.Write(MMLiter2);
                bw.Write(MMLiter3);
                bw.Write(MMFordulat);
                // The ushort fills offsets 15 and 16, low byte first, because BinaryWriter is
                // little-endian; for example, 300 (0x012C) is written as 0x2C and then 0x01.
                bw.Write(MMFordulatMul);
                bw.Flush();

                // The internal buffer is returned directly, so its length is the stream's
                // capacity, which starts at 17.
                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            // Send-only; parsing is not supported.
            throw new NotSupportedException();
        }

        #endregion
    } // class

    /// <summary>
    /// A numeric-only packet with no string field, so its length does not depend on any text
    /// conversion.
    /// </summary>
    public class FekPacket : IPacket
    {
        #region Publikus konstansok

        /// <summary>
        /// Three single bytes and a ushort, 1 + 1 + 1 + 2 = 5, the same total GetSize computes.
        /// </summary>
        public const int BaseSize = 5;
        #endregion

        #region Privát tagváltozók
        private byte _mmFekRPM;
        private byte _mmFekInput;
        private byte _mmFekInputPol;
        private ushort _mmFekRPMLimit;
        #endregion

        #region Publikus konstruktorok

        public FekPacket()
        {
        }

        #endregion

        #region Property-k

        public byte MMFekRPM
        {
            get { return _mmFekRPM; }
            set { _mmFekRPM = value; }
        }

        public byte MMFekInput
        {
            get { return _mmFekInput; }
            set { _mmFekInput = value; }
        }

        public byte MMFekInputPol
        {
            get { return _mmFekInputPol; }
            set { _mmFekInputPol = value; }
        }

        public ushort MMFekRPMLimit
        {
            get { return _mmFekRPMLimit; }
            set { _mmFekRPMLimit = value; }
        }
        #endregion

        #region Publikus metódusok és property-k

        public byte[] Adat { get; private set; }

        #endregion

        #region IPacket interfész tagjai


        public int GetSize()
        {
            // Adds up the field widths instead of returning BaseSize. Both give 5, but
            // GetSizeFromBytes uses the constant, so the two must be changed together.
            return 1 + 1 + 1 + 2;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            // The capacity comes from GetSize, so it sets the length of the array GetBuffer
            // returns.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // On the wire, MMFekRPM sits at offset 0, MMFekInput at 1 and MMFekInputPol at 2,
                // followed by the two-byte limit at offsets 3 and 4.
                bw.Write(MMFekRPM);
                bw.Write(MMFekInput);
                bw.Write(MMFekInputPol);
                // Written with BinaryWriter, so the ushort goes out in little-endian byte order.
                bw.Write(MMFekRPMLimit);
                bw.Flush();

                // Returns the stream's internal array directly, not a trimmed copy.
                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            // Send-only; parsing is not supported.
            throw new NotSupportedException();
        }

        #endregion
    } // class
} // namespace
