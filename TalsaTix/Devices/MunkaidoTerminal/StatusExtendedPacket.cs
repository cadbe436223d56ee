/*
 * Combines a StatusPacket and a MunkaidoTerminalFullStatusPacket into one message, with the status
 * part first. ToBytes joins their bytes in that order. FromBytes hands the first StatusPacket.Size
 * bytes to the status part and everything after them to the full status part.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    public class StatusExtendedPacket : IPacket
    {
        #region Constructor

        public StatusExtendedPacket()
            : base()
        {
            // Both parts are created here so that ToBytes and FromBytes have objects to work on.
            this.StatusPacket = new StatusPacket();
            this.MunkaidoTerminalFullStatusPacket = new MunkaidoTerminalFullStatusPacket();
        }

        #endregion // Constructor

        #region Methods
        private StatusPacket _statusPacket;
        private MunkaidoTerminalFullStatusPacket _MunkaidoTerminalFullStatusPacket;

        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public MunkaidoTerminalFullStatusPacket MunkaidoTerminalFullStatusPacket
        {
            get { return _MunkaidoTerminalFullStatusPacket; }
            set { _MunkaidoTerminalFullStatusPacket = value; }
        }

        /// <summary>
        /// This static value is computed once from the two parts' sizes. With StatusPacket.Size at
        /// 26, the total is 26 plus the full status size.
        /// </summary>
        public static int Size = StatusPacket.Size + MunkaidoTerminalFullStatusPacket.Size;

        #region Overrides

        #region IPacket Members

        public Int32 GetSize()
        {
            return MunkaidoTerminal.StatusExtendedPacket.Size;
        }

        public Int32 GetSizeFromBytes()
        {
            return MunkaidoTerminal.StatusExtendedPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(StatusPacket.ToBytes());
                writer.Write(MunkaidoTerminalFullStatusPacket.ToBytes());

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                // The first 26 bytes go to the status part, matching the order in which ToBytes
                // writes it.
                _statusPacket.FromBytes(reader.ReadBytes(StatusPacket.Size));
                // Takes all remaining bytes, not just the full status size, so any trailing bytes
                // also reach that part's FromBytes.
                _MunkaidoTerminalFullStatusPacket.FromBytes(reader.ReadBytes(data.Length - StatusPacket.Size));
            }
        }

        #endregion
        #endregion // Overrides

        #endregion // Methods
    }
}
