/*
 * Represents a 4-byte OFF command. The constructor fills Off from the text "OFF" through
 * Packets.GetBytesFromString with length 4. ToBytes writes those bytes into a stream of capacity
 * 4, and FromBytes reads 4 bytes back into Off.
 */
using System;
using System.IO;
using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs2
{
    public class OffPacket : IPacket
    {
        public const int BaseSize = 4;
        #region Construct

        public OffPacket() 
        {
            OffString = "OFF";
            Off = Packets.GetBytesFromString(OffString, 4);
        }
        #endregion

        #region Properties

        private byte[] _off;
        public byte[] Off
        {
            get { return _off; }
            set
            {
                _off = value;
            }
        }

        private string _offString;
        public string OffString
        {
            get { return _offString; }
            set
            {
                _offString = value;
            }
        }

        #endregion

        #region IPacket belső implementáció

        public int GetSize() { return 4; }

        public int GetSizeFromBytes() { return 4; }

        #region To-From Bytes

        /// <summary>
        /// The result is the stream's own array, which is 4 long as long as Off holds no more than
        /// 4 bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(_off);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Only Off changes; OffString keeps "OFF" whatever bytes arrive. Input shorter than 4
        /// bytes is refused with PacketException, and null with ArgumentNullException.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                Packets.ReadFromReader(br, ref _off);
            }
        }
        #endregion

        #endregion

    }
}
