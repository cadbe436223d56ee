/*
 * Defines the status reply packet and an extended version that appends a full terminal status
 * block. StatusPacket carries a 2-byte parameter version and six 4-byte indexes and table
 * versions, written and read in one fixed order. StatusExtendedPacket delegates to an embedded
 * StatusPacket and RFIDTerminalFullStatusPacket and splits incoming bytes between them by
 * position.
 */
using System;
using TalsaTix.Communications;
using System.IO;

namespace TalsaTix.Devices.RFIDTerminal
{
    /// <summary>
    /// Állapotkérési válaszcsomag.
    /// </summary>
    public class StatusPacket : IPacket
    {
        /// <summary>
        /// A 2-byte ParamsVersion plus six 4-byte fields gives 2 + 24 = 26, the same total as 16 +
        /// 2 + 4 + 4.
        /// </summary>
        public const int Size = 16 + 2 + 4 + 4;

        ushort _paramsVersion;
        uint _writeFileIndex;
        uint _readFileIndex;
        uint _bentlevoTablaVerzio;
        uint _kartyaTablaVerzio;
        uint _kartyaCsoportTablaVerzio;
        uint _kartyaIndexTablaVerzio;


        public StatusPacket()
        {

        }

        public ushort ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        public uint WriteFileIndex
        {
            get { return _writeFileIndex; }
            set { _writeFileIndex = value; }
        }

        public uint ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        public uint BentlevoTablaVerzio
        {
            get { return _bentlevoTablaVerzio; }
            set { _bentlevoTablaVerzio = value; }
        }

        public uint KartyaTablaVerzio
        {
            get { return _kartyaTablaVerzio; }
            set { _kartyaTablaVerzio = value; }
        }

        public uint KartyaCsoportTablaVerzio
        {
            get { return _kartyaCsoportTablaVerzio; }
            set { _kartyaCsoportTablaVerzio = value; }
        }

        public uint KartyaIndexTablaVerzio
        {
            get { return _kartyaIndexTablaVerzio; }
            set { _kartyaIndexTablaVerzio = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return StatusPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                // This write order is the wire layout and must stay in step with the read order in
                // FromBytes.
                bw.Write(ParamsVersion);
                bw.Write(WriteFileIndex);
                bw.Write(ReadFileIndex);
                bw.Write(BentlevoTablaVerzio);
                bw.Write(KartyaTablaVerzio);
                bw.Write(KartyaCsoportTablaVerzio);
                bw.Write(KartyaIndexTablaVerzio);

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // A longer buffer is accepted; only the first 26 bytes are consumed.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);

                Packets.ReadFromReader(br, ref _paramsVersion);
                Packets.ReadFromReader(br, ref _writeFileIndex);
                Packets.ReadFromReader(br, ref _readFileIndex);
                Packets.ReadFromReader(br, ref _bentlevoTablaVerzio);
                Packets.ReadFromReader(br, ref _kartyaTablaVerzio);
                Packets.ReadFromReader(br, ref _kartyaCsoportTablaVerzio);
                Packets.ReadFromReader(br, ref _kartyaIndexTablaVerzio);
            }
        }

        #endregion
    }

    /// <summary>
    /// 3.2.4.8 Kiegészítő állapotlekérdezés válaszcsomagja álló eszközöknek (Extended Status Packet)
    /// </summary>
    public class StatusExtendedPacket : IPacket
    {
        /// <summary>
        /// Computed once, at type initialization, from both sub-packet sizes.
        /// </summary>
        public static int Size = StatusPacket.Size + RFIDTerminalFullStatusPacket.Size;

        StatusPacket _statusPacket;
        RFIDTerminalFullStatusPacket _RFIDTerminalFullStatusPacket;


        public StatusExtendedPacket()
        {
            // Both parts are created up front because FromBytes fills the existing instances
            // rather than creating new ones.
            StatusPacket = new StatusPacket();
            RFIDTerminalFullStatusPacket = new RFIDTerminalFullStatusPacket();
        }

        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        public RFIDTerminalFullStatusPacket RFIDTerminalFullStatusPacket
        {
            get { return _RFIDTerminalFullStatusPacket; }
            set { _RFIDTerminalFullStatusPacket = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return StatusExtendedPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusExtendedPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream mem = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(mem);

                // The status block is followed directly by the full status block, with no
                // separator or length prefix.
                bw.Write(StatusPacket.ToBytes());
                bw.Write(RFIDTerminalFullStatusPacket.ToBytes());

                bw.Flush();
                return mem.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The check uses the combined size, so the full status part always receives at least
            // its own declared size.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream mem = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(mem);

                // The first StatusPacket.Size bytes go to the status part, and every remaining
                // byte, including any beyond the declared Size, goes to the full status part. With
                // N bytes in total, the second part receives N - 26.
                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                _RFIDTerminalFullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
            }
        }

        #endregion
    }
}
