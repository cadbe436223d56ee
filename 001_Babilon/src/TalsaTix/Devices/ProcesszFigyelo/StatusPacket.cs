/*
 * Wraps a parameter version number as a two-byte packet: ToBytes writes ParamsVersion as an
 * unsigned 16-bit value and FromBytes reads it back. The ProcesszFigyeloStatusBasePacket created
 * in the constructor takes no part in the bytes written or read here.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.IO;

namespace TalsaTix.Devices.ProcesszFigyelo
{
    #region Nem publikus osztályok

    public class StatusPacket : IPacket
    {
        /// <summary>
        /// Fixed at the width of the UInt16 ParamsVersion, whatever StatusBasePacket contains.
        /// </summary>
        public const int BaseSize = 2;

        private UInt16 _paramsVersion = 0;

        public StatusPacket()
        {
            StatusBasePacket = new ProcesszFigyeloStatusBasePacket();
        }

        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        public ProcesszFigyeloStatusBasePacket StatusBasePacket { get; set; }

        public int GetSize() { return StatusPacket.BaseSize; }

        public int GetSizeFromBytes() { return StatusPacket.BaseSize; }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // BinaryWriter writes the UInt16 little-endian. For example, 258 becomes the bytes
                // 0x02, 0x01.
                bw.Write(ParamsVersion);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reads into the backing field; any bytes beyond the first two are ignored.
                Packets.ReadFromReader(br, ref _paramsVersion);
            }
        }
    }

    #endregion Nem publikus osztályok
}
