/*
 * Holds a fixed 16-byte debug message from the device, together with a space-separated byte dump
 * of it for display and logging. A packet is filled either from raw bytes through FromBytes, or
 * from a database row whose ADAT_STRING column carries the same bytes as hex text, which is
 * converted to bytes and handed to FromBytes. ToBytes writes the message bytes back unchanged.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using System.Data;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class DebugPacket : ILog, IPacket
    {
        public const int BaseSize = 16; // a packetnak a saját mérete

        private byte[] _uzenet;

        public DebugPacket()
        {
            _uzenet = new byte[BaseSize];
            UzenetString = "";
        }

        /// <summary>
        /// Chains to the default constructor first, so the 16-byte buffer exists before FromBytes
        /// reads into it by reference.
        /// </summary>
        public DebugPacket(DataRow dr)
            : this()
        {
            FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
        }

        public byte[] Uzenet
        {
            get { return _uzenet; }
            set { _uzenet = value; }
        }

        public String UzenetString
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("Üzenet: {0}; ", UzenetString);
        }

        /// <summary>
        /// A packet-ben szereplő adatok összefüggő array-e.
        /// </summary>
        public byte[] Adat
        {
            get;
            private set;
        }

        #region IPacket Members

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
            using (MemoryStream file = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(Uzenet);

                writer.Flush();
                return file.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");

            // Keeps a reference to the caller's whole array, including any bytes past the first
            // 16, and stores it before parsing starts.
            Adat = data;

            using (MemoryStream file = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(file);
                Packets.ReadFromReader(reader, ref _uzenet);
                UzenetString = Packets.ByteDumpWithoutAppendLine(_uzenet, " ");
            }
        }

        #endregion
    }
}
