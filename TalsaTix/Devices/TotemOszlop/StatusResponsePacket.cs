/*
 * Decodes the device's 8-byte status reply: serial number, output byte, parameter version and
 * software byte. FromBytes reads the fields in the same order that ToBytes writes them. The
 * Szoftver value is what TotemOszlopDisplayStatusBasePacket.RefreshFromStatusResponse copies.
 */
using System;
using System.IO;
using TalsaTix.Communications;



namespace TalsaTix.Devices.TotemOszlop
{
    public class StatusResponsePacket : IPacket
    {
        /// <summary>
        /// 8 = 4 (GyariSzam) + 1 (Out) + 2 (ParamsVersion) + 1 (Szoftver), all little-endian as
        /// BinaryWriter writes them.
        /// </summary>
        public static int Size = 8;

        private uint _gyariSzam;
        private byte _out;
        private ushort _paramsVersion;
        private byte _szoftver;

        public uint GyariSzam { get { return _gyariSzam; } set { _gyariSzam = value; } }
        public byte Out { get { return _out; } set { _out = value; } }
        public ushort ParamsVersion { get { return _paramsVersion; } set { _paramsVersion = value; } }
        public byte Szoftver { get { return _szoftver; } set { _szoftver = value; } }

        public StatusResponsePacket()
        {
        }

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
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(ms);
                // This field order is the wire layout, and any change here needs the same change
                // in FromBytes.
                writer.Write(this.GyariSzam);
                writer.Write(this.Out);
                writer.Write(this.ParamsVersion);
                writer.Write(this.Szoftver);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            var size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Only a lower bound is enforced; a longer array is accepted and its extra bytes are
            // not read.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream m = new System.IO.MemoryStream(data))
            {
                var reader = new BinaryReader(m);
                Packets.ReadFromReader(reader, ref  _gyariSzam);
                Packets.ReadFromReader(reader, ref _out);
                Packets.ReadFromReader(reader, ref _paramsVersion);
                Packets.ReadFromReader(reader, ref _szoftver);
            }
        }
    }
}
