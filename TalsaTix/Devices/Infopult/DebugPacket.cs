/*
 * Holds a fixed 16-byte debug message as raw bytes and as a text dump of those bytes. It is read
 * either from a byte array or from the hex text in a data row's ADAT_STRING column, and it is
 * written back as the raw bytes.
 */
using System;
using System.IO;
using System.Data;

using TalsaTix.Log;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Debug csomag
    /// </summary>
    public class DebugPacket : ILog, IPacket
    {
        #region Publikus konstansok

        /// <summary>
        /// Base méret
        /// </summary>
        public const int BaseSize = 16;

        #endregion

        #region Privát tagváltozók
        private byte[] _uzenet;
        #endregion

        #region Konstruktorok

        public DebugPacket()
        {
            // Allocates the 16-byte buffer that FromBytes reads into by reference.
            _uzenet = new byte[BaseSize];
            // Starts empty so ToString has text before any data is read.
            UzenetString = "";
        }

        public DebugPacket( DataRow dr)
            : this()
        {
            // The hex text of the ADAT_STRING column is converted to bytes and parsed like a
            // device packet; a parse error propagates out of the constructor.
            FromBytes( Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }
        #endregion

        #region Property-k

        /// <summary>
        /// Üzenet
        /// </summary>
        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        /// <summary>
        /// Üzenet szöveg
        /// </summary>
        public String UzenetString { get; set; }

        #endregion

        #region Public metódusok és property

        public override string ToString()
        {
            return String.Format("Üzenet: {0}; ", UzenetString);
        }

        #endregion

        #region IPacket interfész tagjai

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

            using (MemoryStream ms = new MemoryStream( GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The array is written as it is, so if Uzenet was replaced with an array of
                // another length, the output length no longer matches GetSize.
                bw.Write(Uzenet);

                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Fewer than 16 bytes throws PacketException; the whole array, extra bytes included,
            // is kept in Adat.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;


            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Uzenet byte tömb
                Packets.ReadFromReader(br, ref _uzenet);

                // The text form is built from the bytes with a single space as the separator
                // argument; ToString shows it.
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion
    } // class
} // namespace
