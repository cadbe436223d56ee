/*
 * Packs a device type and a software version into a fixed 8-byte binary packet and reads them
 * back. ToBytes writes the two uint values with BinaryWriter, which uses little-endian order.
 * FromBytes checks the input length and then reads the two fields back in the same order.
 */
using System;
using System.IO;

using TalsaTix.Communications;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DisplayPacketEszkozTipusSzoftverVerzio : IPacket
    {

        /// <summary>
        /// Two 4-byte uint fields, giving 8 bytes.
        /// </summary>
        public const int SIZE = 8;

        uint _eszkozTipus = 0;
        public uint EszkozTipus
        {
            get { return _eszkozTipus; }
            set { _eszkozTipus = value; }
        }

        uint _szoftverVerzio = 0;
        public uint SzoftverVerzio
        {
            get { return _szoftverVerzio; }
            set { _szoftverVerzio = value; }
        }

        public DisplayPacketEszkozTipusSzoftverVerzio()
        {
            
        }

        public DisplayPacketEszkozTipusSzoftverVerzio(uint eszkozTipus,uint version)
        {
            EszkozTipus = eszkozTipus;
            SzoftverVerzio = version;
        }

        public override string ToString()
        {
            return string.Format("Eszköz tipus: {0}; SzoftverVErzió: {1}", EszkozTipus,SzoftverVerzio);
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(EszkozTipus);
                bw.Write(SzoftverVerzio);
                bw.Flush();
                // The stream's capacity is 8, and exactly 8 bytes are written, so the returned
                // buffer is exactly the packet.
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Longer arrays are accepted; only the first 8 bytes are read.
            if (data.Length < this.GetSizeFromBytes()) throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // The read order must match the write order in ToBytes: EszkozTipus first, then
                // SzoftverVerzio.
                Packets.ReadFromReader(br, ref _eszkozTipus);
                Packets.ReadFromReader(br, ref _szoftverVerzio);
            }
        }
    }

}
