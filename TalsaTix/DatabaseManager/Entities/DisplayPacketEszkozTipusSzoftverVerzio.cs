/*
 * Packs a device type and a software version, each a 32-bit unsigned value, into a fixed 8-byte
 * little-endian packet and unpacks it again. ToBytes writes and FromBytes reads the two values in
 * the same order.
 */
using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketEszkozTipusSzoftverVerzio : IPacket
    {
        public const int SIZE = 8;

        private uint _eszkozTipus;
        private uint _szoftverVerzio;

        public DisplayPacketEszkozTipusSzoftverVerzio()
        { }

        public DisplayPacketEszkozTipusSzoftverVerzio(uint eszkozTipus, uint version)
        {
            EszkozTipus = eszkozTipus;
            SzoftverVerzio = version;
        }

        public uint EszkozTipus
        {
            set { _eszkozTipus = value; }
            get { return _eszkozTipus; }
        }
        public uint SzoftverVerzio
        {
            set { _szoftverVerzio = value; }
            get { return _szoftverVerzio; }
        }

        public override string ToString()
        {
            return string.Format("Eszköz tipus: {0}; SzoftverVErzió: {1}", EszkozTipus, SzoftverVerzio);
        }

        public int GetSize()
        {
            return SIZE;
        }

        public int GetSizeFromBytes()
        {
            return SIZE;
        }

        public byte[] ToBytes()
        {
            // The stream starts with capacity SIZE and exactly SIZE bytes are written, so
            // GetBuffer returns exactly 8 bytes. Writing more would grow the buffer, and GetBuffer
            // could then include unused trailing bytes. For example, type 1 and version 258 give
            // 01 00 00 00 02 01 00 00.
            using(MemoryStream stream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(stream);

                writer.Write(EszkozTipus);
                writer.Write(SzoftverVerzio);

                writer.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Longer arrays are accepted; only the first 8 bytes are read.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(stream);

                Packets.ReadFromReader(reader, ref _eszkozTipus);
                Packets.ReadFromReader(reader, ref _szoftverVerzio);
            }
        }
    }
}
