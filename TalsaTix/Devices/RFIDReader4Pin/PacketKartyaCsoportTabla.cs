/*
 * Builds outbound packets of card group records for the reader: a three-byte head of table size
 * and count, then fixed 13-byte group records. Groups are added from values or from a DataRow,
 * capped at 17 per packet, and serialized with ToBytes. Reading back is not supported.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using System.IO;
using System.Data;
namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class PacketKartyaCsoportTabla : IPacket
    {
        /// <summary>
        /// Adds past 17 are dropped silently. A full packet is 3 + 17 × 13 = 224 bytes.
        /// </summary>
        public const int MAX_KARTYA_CSOPORT_DARAB = 17;
        public const int BASE_SIZE = 3; //2: TableSize; 1: Darabszam
        private ushort _tableSize;
        private List<PacketKartyaCsoport> _kartyaCsoportok;

        public PacketKartyaCsoportTabla()
        {
            _kartyaCsoportok = new List<PacketKartyaCsoport>();
        }

        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        public byte Darabszam
        {
            get { return (byte)_kartyaCsoportok.Count; }
        }

        public void AddKartyaCsoport(UInt16 id, UInt32 verzio, UInt32 dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg)
        {
            AddKartyaCsoport(new PacketKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg));
        }

        public void AddKartyaCsoport(PacketKartyaCsoport kartyaCsoport)
        {
            if (_kartyaCsoportok.Count >= MAX_KARTYA_CSOPORT_DARAB)
                return;
            _kartyaCsoportok.Add(kartyaCsoport);
        }

        /// <summary>
        /// Each column is turned to text and parsed. A byte column above 255, or a DBNull value
        /// whose text is empty, makes Parse throw before any group is added.
        /// </summary>
        public void AddKartyaCsoport(DataRow row)
        {
            ushort id = ushort.Parse(row["id"].ToString());
            uint verzio = uint.Parse(row["verzio"].ToString());
            byte kartyaTipusId = byte.Parse(row["kartya_tipus_id"].ToString());
            uint dij = uint.Parse(row["dij"].ToString());
            byte nyitas = byte.Parse(row["NYITAS"].ToString());
            byte zaras = byte.Parse(row["ZARAS"].ToString());
            AddKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitas, zaras);
        }

        public int GetSize()
        {
            return BASE_SIZE + Darabszam * (new PacketKartyaCsoport()).GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * (new PacketKartyaCsoport()).GetSizeFromBytes();
        }

        /// <summary>
        /// Writes TableSize and the count, then each group's 13 bytes in the order they were added.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(TableSize);
                w.Write(Darabszam);
                foreach (PacketKartyaCsoport p in _kartyaCsoportok)
                {
                    w.Write(p.ToBytes());
                }

                w.Flush();
                return m.GetBuffer();
            }
        }

        /// <summary>
        /// Only sending is supported; parsing throws.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// PacketKartyaCsoportTabla adattagja
    /// </summary>
    public class PacketKartyaCsoport : IPacket
    {
        public const int BASE_SIZE = 13; //id: 2, verzio: 4, kartyaTipusId: 1, dij 4, nyitvatartasKezdet: 1, nyitvatartasVeg: 1      
        
        private ushort _index;
        private uint _verzio;
        private byte _kartyaTipusId;
        private uint _dij;
        private byte _nyitvatartasKezdet;
        private byte _nyitvatartasVeg;
        public PacketKartyaCsoport()
        {

        }

        /// <summary>
        /// The parameters put dij before kartyaTipusId, while ToBytes writes the type byte first.
        /// Callers must follow this parameter order, not the wire order.
        /// </summary>
        public PacketKartyaCsoport(ushort id, uint verzio, uint dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg)
        {
            _index = id;
            _verzio = verzio;
            _dij = dij;
            _kartyaTipusId = kartyaTipusId;
            _nyitvatartasKezdet = nyitvatartasKezdet;
            _nyitvatartasVeg = nyitvatartasVeg;
        }

        public ushort Index
        {
            get { return _index; }
        }

        public uint Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        public byte KartyaTipus
        {
            get { return _kartyaTipusId; }
        }

        public uint Dij
        {
            get { return _dij; }
        }

        public byte NyitvatartasKezdet
        {
            get { return _nyitvatartasKezdet; }
        }

        public byte NyitvatartasVeg
        {
            get { return _nyitvatartasVeg; }
        }

        public int GetSize()
        {
            return BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        /// <summary>
        /// Wire layout, all little-endian: _index 2, _verzio 4, _kartyaTipusId 1, _dij 4,
        /// _nyitvatartasKezdet 1, _nyitvatartasVeg 1, for 13 bytes. The stream capacity equals
        /// this, so GetBuffer returns exactly 13 bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);
                w.Write(_index);
                w.Write(_verzio);
                w.Write(_kartyaTipusId);
                w.Write(_dij);
                w.Write(_nyitvatartasKezdet);
                w.Write(_nyitvatartasVeg);

                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }
}
