/*
 * Represents a device status packet: a 17-byte header holding mode, parameter version, last file
 * and log indexes and last log date-time, followed by the 5-byte PacketStatusBase. GetSize and
 * GetSizeFromBytes add the nested packet's size to BaseSize, giving 22 bytes. ToBytes and
 * FromBytes walk the same field order. FromBytes writes into the backing fields and fills the two
 * nested objects in place.
 */
using System;
using TalsaTix.Communications;
using TalsaTix.Devices;
using System.IO;

namespace Babilon.Szerver.SMSSender
{
    public class PacketStatus : IPacket
    {
        /// <summary>
        /// Alap méret.
        /// </summary>
        public const int BaseSize = 17;

        /// <summary>
        /// Eszköz üzemejelző.
        /// </summary>
        private byte _mode;
        /// <summary>
        /// Paraméter verzió.
        /// </summary>
        private UInt16 _paramsVersion;
        /// <summary>
        /// A legutoljára rögzített fájl indexe.
        /// </summary>
        private UInt32 _lastFileIndex;
        /// <summary>
        /// A legutoljára rögzített log esemény indexe.
        /// </summary>
        private UInt32 _lastLogIndex;
        /// <summary>
        /// A legutoljára rögzített log dátum-idő.
        /// </summary>
        private MicroDateTime _lastLogDateTime;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public PacketStatus()
        {
            this.LastLogDateTime = new MicroDateTime();
            // FromBytes and both size methods dereference StatusBasePacket, so setting it to null
            // through the setter makes them throw.
            this.StatusBasePacket = new PacketStatusBase();
        }

        /// <summary>
        /// Eszköz üzemjelző.
        /// </summary>
        public byte Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Paraméter verzió.
        /// </summary>
        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        /// <summary>
        /// A legutoljára rögzített fájl indexe.
        /// </summary>
        public UInt32 LastFileIndex
        {
            get { return _lastFileIndex; }
            set { _lastFileIndex = value; }
        }

        /// <summary>
        /// A legutoljára rögzített log esemény indexe.
        /// </summary>
        public UInt32 LastLogIndex
        {
            get { return _lastLogIndex; }
            set { _lastLogIndex = value; }
        }

        /// <summary>
        /// A legutoljára rögzített log dátum-idő.
        /// </summary>
        public MicroDateTime LastLogDateTime
        {
            get { return _lastLogDateTime; }
            set { _lastLogDateTime = value; }
        }

        /// <summary>
        /// A szerkezetet alkotó alapvető eszköz státuszcsomag.
        /// </summary>
        public PacketStatusBase StatusBasePacket { get; set; }

        #region IPacket Made

        public int GetSize()
        {
            // For example, 17 + 5 = 22 with the default PacketStatusBase.
            return BaseSize + this.StatusBasePacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BaseSize + this.StatusBasePacket.GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // Wire order is mode (1 byte), params version (2), file index (4) and log index
                // (4), all little-endian. Then come the log date-time bytes and finally the nested
                // status bytes. FromBytes reads in this same order.
                writer.Write(this.Mode);
                writer.Write(this.ParamsVersion);
                writer.Write(this.LastFileIndex);
                writer.Write(this.LastLogIndex);
                writer.Write(this.LastLogDateTime.ToBytes());

                // The nested bytes go last, so its fields start right after the 17-byte header.
                writer.Write(this.StatusBasePacket.ToBytes());
                writer.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum includes the nested packet, so a buffer shorter than 22 bytes is
            // rejected before any field changes.
            if (data.Length < this.GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                Packets.ReadFromReader(reader, ref _mode);
                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _lastFileIndex);
                Packets.ReadFromReader(reader, ref _lastLogIndex);
                // The date-time and the nested packet are passed as object references and filled
                // in place, so neither may be null here.
                Packets.ReadFromReader(reader, _lastLogDateTime);

                Packets.ReadFromReader(reader, this.StatusBasePacket);
            }
        }

        #endregion
    }
}
