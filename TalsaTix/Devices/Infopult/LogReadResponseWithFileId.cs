/*
 * Parses a log read response: a one-byte error code, a four-byte WriteIndex and, after those 5
 * bytes, any number of file data bytes, which are kept in FileAdat. ToBytes writes only the 5-byte
 * head.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// LogReadResponse csomag fileId-val
    /// </summary>
    public class LogReadResponseWithFileId : IPacket
    {
        #region Publikus konstansok
        /// <summary>Méret</summary>
        public const int Size = 5;
        #endregion

        #region Privát tagváltozók
        private byte _error;
        private uint _writeIndex;
        #endregion

        #region Publikus változók
        /// <summary>Csomag teljes adata</summary>
        public byte[] Adat;

        /// <summary>
        /// Every byte of the received data after the first 5.
        /// </summary>
        public byte[] FileAdat;
        #endregion

        #region Konstruktorok
        public LogReadResponseWithFileId()
        {
        }
        #endregion

        #region Property-k

        /// <summary>
        /// Readbaseindex hibakód
        /// </summary>
        public byte Error
        {
            get { return _error; }
            set { _error = value; }
        }

        /// <summary>
        /// WriteIndex sorszám, amelyhez a válasz érkezett
        /// </summary>
        public uint WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #endregion

        #region IPacket interfész tagjai


        public int GetSize()
        {
            return Size;
        }

        public int GetSizeFromBytes()
        {
            return Size;
        }

        public byte[] ToBytes()
        {

            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // Only Error and WriteIndex are written, little-endian; FileAdat is not included.
                bw.Write(Error);

                bw.Write(WriteIndex);

                bw.Flush();

                return ms.GetBuffer();

            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // The 5 head bytes are required; the file data may be empty.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            Adat = data;

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader( br, ref _error);
                Packets.ReadFromReader(br, ref _writeIndex);
                // Takes the rest of the array: a 125-byte response leaves 120 bytes here, and a
                // response of exactly 5 bytes leaves an empty array.
                FileAdat = br.ReadBytes(data.Length - 5);
            }
        }
        #endregion
    } // class
} // namespace
