/*
 * Joins a StatusPacket and a PatrolFullStatusPacket into one packet, with the first always
 * occupying the leading StatusPacket.Size (10) bytes. ToBytes concatenates the two inner
 * serializations in that order. FromBytes splits the incoming data at that offset and lets each
 * inner packet parse its own part. Both inner packets are created in the constructor, and
 * FromBytes fills whichever instances are assigned at that moment.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// 
    /// </summary>
    /// <CreateDate>2017.01.12.</CreateDate>
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// 
        /// </summary>
        public static int Size = StatusPacket.Size + PatrolFullStatusPacket.Size;

        #region Fields

        /// <summary>
        /// Can be replaced through the property setter; FromBytes parses into whatever instance is
        /// held here.
        /// </summary>
        private StatusPacket _statusPacket;
        private PatrolFullStatusPacket _PatrolFullStatusPacket;

        #endregion

        #region Classes

        /// <summary>
        /// 
        /// </summary>
        public StatusExtendedPacket()
        {
            // Both inner packets must exist before FromBytes or ToBytes, which call into them
            // directly.
            this.StatusPacket = new StatusPacket();
            this.PatrolFullStatusPacket = new PatrolFullStatusPacket();
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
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

        /// <summary>
        /// 
        /// </summary>
        public PatrolFullStatusPacket PatrolFullStatusPacket
        {
            get
            {
                return _PatrolFullStatusPacket;
            }
            set
            {
                _PatrolFullStatusPacket = value;
            }
        }

        #endregion
        
        #region Packet members

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSize()
        {
            // 10 plus PatrolFullStatusPacket.Size, held in a static field computed once by its
            // initializer.
            return Size;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetSizeFromBytes()
        {
            return Size;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // -->
                bw.Write(this.StatusPacket.ToBytes());
                // The full status bytes follow directly after the 10 status bytes.
                bw.Write(this.PatrolFullStatusPacket.ToBytes());
                // -->

                bw.Flush();
                // Returns the stream's backing array, whose capacity was set from the combined
                // size.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // The minimum is the combined size; longer input is allowed.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // -->
                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                // Everything after the first 10 bytes goes to the full status packet, including
                // any extra trailing bytes; for example, 60 bytes of input hands it 50.
                _PatrolFullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
                // -->
            }
        }

        #endregion
    }
}
