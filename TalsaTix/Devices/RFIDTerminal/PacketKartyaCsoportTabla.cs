/*
 * Builds the card group table sent to the terminal: a 3-byte header of TableSize and count, then
 * up to 17 fixed 13-byte group records. Groups are added from values or from a DataRow, and
 * AddKartyaCsoport drops additions past the limit without error. ToBytes writes the header and
 * then the records in insertion order. Both classes are write-only; FromBytes throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class PacketKartyaCsoportTabla : IPacket
    {
        public const int MAX_KARTYA_CSOPORT_DARAB = 17;
        /// <summary>
        /// TableSize 2 + count 1 bytes; a full table is 3 + 17 × 13 = 224 bytes.
        /// </summary>
        public const int BASE_SIZE = 3;

        private ushort _tableSize;
        List<PacketKartyaCsoport> _kartyaCsoportok;

        public PacketKartyaCsoportTabla()
        {
            _kartyaCsoportok = new List<PacketKartyaCsoport>();
        }


        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        /// <summary>
        /// The byte cast holds because the list never grows past 17.
        /// </summary>
        public byte Darabszam { get { return (byte)_kartyaCsoportok.Count; } }

        public void AddKartyaCsoport(ushort id, uint verzio, uint dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg)
        {
            AddKartyaCsoport(new PacketKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg));
        }

        public void AddKartyaCsoport(PacketKartyaCsoport kartyaCsoport)
        {
            // An 18th group is ignored without error; Darabszam shows how many were kept.
            if (_kartyaCsoportok.Count >= MAX_KARTYA_CSOPORT_DARAB) return;

            _kartyaCsoportok.Add(kartyaCsoport);
        }

        /// <summary>
        /// Each listed column must hold text that its target type parses. DBNull or out-of-range
        /// values make Parse throw before anything is added. NYITAS and ZARAS fill the opening
        /// start and end bytes.
        /// </summary>
        public void AddKartyaCsoport(DataRow row)
        {
            ushort id = ushort.Parse(row["id"].ToString());
            uint verzio = uint.Parse(row["verzio"].ToString());
            byte kartyaTipusId = byte.Parse(row["kartya_tipus_id"].ToString());
            uint dij = uint.Parse(row["dij"].ToString());
            byte nyitvatartasKezdet = byte.Parse(row["NYITAS"].ToString());
            byte nyitvatartasVeg = byte.Parse(row["ZARAS"].ToString());

            // Arguments pass dij before kartyaTipusId, matching the constructor but not the wire
            // order.
            AddKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg);
        }

        #region IPacket Members

        public int GetSize()
        {
            return BASE_SIZE + Darabszam * new PacketKartyaCsoport().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * new PacketKartyaCsoport().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(TableSize);
                writer.Write(Darabszam);
                foreach (PacketKartyaCsoport kartyaCsoport in _kartyaCsoportok)
                {
                    writer.Write(kartyaCsoport.ToBytes());
                }
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class PacketKartyaCsoport : IPacket
    {
        /// <summary>
        /// Index 2 + Verzio 4 + type 1 + Dij 4 + opening start 1 + opening end 1 = 13 bytes.
        /// </summary>
        public const int BASE_SIZE = 13;

        //Index	2
        private ushort _index;
        //Verzió	4
        private uint _verzio;
        //Kártyatipus	1
        private byte _kartyaTipusId;
        //Dij	4
        private uint _dij;
        //Nyitvatartás kezdet	1
        private byte _nyitvatartasKezdet;
        //Nyitvatartás vége	1
        private byte _nyitvatartasVeg;

        public PacketKartyaCsoport() { }

        /// <summary>
        /// Parameters take dij before kartyaTipusId, while ToBytes writes the type before Dij.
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

        public ushort Index { get { return _index; } }
        /// <summary>
        /// Verzio is the only field that can be changed after construction.
        /// </summary>
        public uint Verzio { get { return _verzio; } set { _verzio = value; } }
        public byte KartyaTipus { get { return _kartyaTipusId; } }
        public uint Dij { get { return _dij; } }
        public byte NyitvatartasKezdet { get { return _nyitvatartasKezdet; } }
        public byte NyitvatartasVeg { get { return _nyitvatartasVeg; } }

        #region IPacket Members

        public int GetSize()
        {
            return BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // BinaryWriter writes multi-byte values little-endian, so the terminal receives
                // the low byte of Index first.
                writer.Write(_index);
                writer.Write(_verzio);
                writer.Write(_kartyaTipusId);
                writer.Write(_dij);
                writer.Write(_nyitvatartasKezdet);
                writer.Write(_nyitvatartasVeg);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
