/*
 * Carries a single 2-byte version number, Verzio, which ToBytes writes little-endian and FromBytes
 * reads back. FromBytes needs at least 2 bytes, ignores any bytes beyond them and, unlike the log
 * payloads, keeps no copy of the input.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
    public class PacketAsyncParamsVersion : IPacket
    {
        public const Int32 BaseSize = 2;

        /// <summary>
        /// Stored as a ushort, so it ranges from 0 to 65535.
        /// </summary>
        private ushort _verzio;

        public PacketAsyncParamsVersion()
        {
        }

        #region Properties

        public ushort Verzio
        {
            get
            {
                return _verzio;
            }
            set
            {
                _verzio = value;
            }
        }


        #endregion

        #region IPacket Members

        public Int32 GetSize()
        {
            return BaseSize;
        }

        public Int32 GetSizeFromBytes()
        {
            return BaseSize;
        }

        public Byte[] ToBytes()
        {
            using (MemoryStream msResult = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(msResult);

                bw.Write(Verzio);

                bw.Flush();

                return msResult.GetBuffer();
            }
        }

        public void FromBytes(Byte[] data)
        {
            if (data == null)
                throw new System.ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream msData = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(msData);

                // Only the first two bytes are consumed; a null or shorter array is rejected by
                // the checks above.
                Packets.ReadFromReader(br, ref _verzio);
            }
        }

        #endregion
    }
}
