/*
 * Concatenates a 26-byte StatusPacket and an RFIDReader4FullStatusPacket, and ToBytes writes the
 * two parts in that order. FromBytes hands the first StatusPacket.Size bytes to the status part
 * and everything after them to the full status part. Both parts are created in the constructor and
 * refilled in place by FromBytes.
 */
using System;

using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    public class StatusExtendedPacket
        : IPacket
    {
        /// <summary>
        /// Sum of the two parts' sizes, used both as the write capacity and as the minimum input
        /// length.
        /// </summary>
        public static int Size = StatusPacket.Size + RFIDReader4FullStatusPacket.Size;
        #region Member
        private StatusPacket _statusPacket;
        private RFIDReader4FullStatusPacket _RFIDReader4FullStatusPacket;
        #endregion
        #region Constructors
        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            RFIDReader4FullStatusPacket = new RFIDReader4FullStatusPacket();
        }
        #endregion
        #region Properties
        public StatusPacket StatusPacket
        {
            get
            {
                return _statusPacket;
            }
            set
            {
                _statusPacket = value;
            }
        }
        public RFIDReader4FullStatusPacket RFIDReader4FullStatusPacket
        {
            get
            {
                return _RFIDReader4FullStatusPacket;
            }
            set
            {
                _RFIDReader4FullStatusPacket = value;
            }
        }
        #endregion
        #region IPacket Member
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

                bw.Write(StatusPacket.ToBytes());
                bw.Write(RFIDReader4FullStatusPacket.ToBytes());

                bw.Flush();
                // The result has length Size only if each part's ToBytes returns exactly its own
                // size, since GetBuffer returns the whole internal array.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                
                #region Status ...
                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                #endregion

                #region FullStatus ...
                // Takes all remaining input, not just the full status size: with data Size+3 bytes
                // long, the full status part receives its own size plus 3 bytes.
                _RFIDReader4FullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
                #endregion
            }
        }
        #endregion
    }
}
