/*
 * Builds an outbound packet of one number byte followed by a raw data block, for sending only,
 * since reading back from bytes is rejected. The size comes from the current Data array, so the
 * stream used by ToBytes is given exactly 1 + Data.Length bytes of capacity and fills it.
 */
using System;

using System.IO;

using TalsaTix.Interfaces;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Adagolo
{
    public class DataPacket : IPacket
    {
        public const int BaseSize = 1;

        public const byte LiterConv1 = 0;
        public const byte LiterMul1 = 1;
        public const byte Liter = 2;

        private byte _num;
        private byte[] _data;

        #region Constructor
        public DataPacket(byte num, byte[] data)
        {
            _num = num;
            Data = data;
        }
        #endregion

        #region Properties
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
        #endregion

        #region IPacket Members

        public int GetSize()
        {
            // Data must be non-null here; an empty array gives a one-byte packet.
            return BaseSize + Data.Length;
        }

        public int GetSizeFromBytes()
        {
            return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);

                writer.Write(Num);
                // BinaryWriter writes the array raw with no length prefix, so the block length is
                // not carried in the packet.
                writer.Write(Data);

                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
