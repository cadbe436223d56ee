/*
 * Request and response packets for a flash write. The request carries a UInt32 FlashAddress
 * followed by a raw data block, and the response carries a single result byte. The request's
 * length varies with its data, so its GetSizeFromBytes gives only the 4-byte minimum, and
 * FromBytes treats every byte after the address as data. The response exposes its byte through
 * Result and IsSuccess and gets a value only from FromBytes.
 */
using TalsaTix.Communications;
using System;
using System.IO;

namespace TalsaTix.Devices
{
    public class FlashWriteRequestPacket : IPacket
    {
        private UInt32 _FlashAddress;
        public Byte[] _Data;

        public FlashWriteRequestPacket(UInt32 flashAddress, Byte[] data)
        {
            FlashAddress = flashAddress;
            _Data = data;
        }

        public UInt32 FlashAddress
        {
            get { return _FlashAddress; }
            set { _FlashAddress = value; }
        }

        public byte[] Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// 4 address bytes plus the data block. Data must be non-null here and in ToBytes.
        /// </summary>
        public int GetSize()
        {
            return 4 + Data.Length;
        }

        public int GetSizeFromBytes()
        {
            return 4;
        }

        /// <summary>
        /// The address goes out little-endian, followed by the data with no length prefix. The
        /// receiver recovers the data length only from the total length.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_FlashAddress);
                writer.Write(_Data);

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// A 10-byte input gives FlashAddress from the first 4 bytes and a 6-byte Data. Exactly 4
        /// bytes gives an empty Data.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' erteke null.");
            if (data.Length < GetSizeFromBytes())
                throw new ArgumentException("A 'data' merete tul kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                _FlashAddress = reader.ReadUInt32();
                _Data = reader.ReadBytes(data.Length - 4);
            }
        }
    }

    public class FlashWriteResponsePacket : IPacket
    {
        private Byte _Result;

        public FlashWriteResponsePacket()
        {
        }

        public byte Result
        {
            get { return _Result; }
        }

        /// <summary>
        /// Any non-zero Result counts as success: 0 gives false, while 1 or 255 gives true.
        /// </summary>
        public bool IsSuccess
        {
            get { return _Result > 0; }
        }

        public int GetSize()
        {
            return 1;
        }

        public int GetSizeFromBytes()
        {
            return 1;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(_Result);

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' erteke null.");
            if (data.Length < GetSizeFromBytes())
                throw new ArgumentException("A 'data' merete tul kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                _Result = reader.ReadByte();
            }
        }
    }
}
