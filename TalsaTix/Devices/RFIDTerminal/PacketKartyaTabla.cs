/*
 * Builds the card table sent to the terminal: TableSize and count in 3 bytes, then up to 13 fixed
 * 16-byte PacketKartya records. Cards come from values or DataRows, and additions past the limit
 * are dropped without error. GetMaxVerzio reports the highest card version held.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class PacketKartyaTabla:IPacket
    {
        public const int MAX_KARTYA_DARAB = 13;
        /// <summary>
        /// A full table is 3 + 13 × 16 = 211 bytes.
        /// </summary>
        public const int BASE_SIZE = 3;

        ushort _tableSize;
        List<PacketKartya> _kartyak;

        public PacketKartyaTabla() {
            _kartyak = new List<PacketKartya>();
        }


        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        public byte Darabszam { get { return (byte)_kartyak.Count; } }

        public void AddCard(ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted)
        {
            AddCard(new PacketKartya(id, verzio, kartyaSzam, kartyaSzabvany, kartyaCsoportId, jog, deleted));
        }

        public void AddCard(PacketKartya card)
        {
            // A 14th card is ignored without error.
            if (_kartyak.Count >= MAX_KARTYA_DARAB) return;

            _kartyak.Add(card);
        }

        public void AddCard(DataRow row)
        {
            ushort id = ushort.Parse(row["id"].ToString());
            uint verzio = uint.Parse(row["verzio"].ToString());
            // Parsed as a signed long and cast to ulong. PacketKartya then combines it with
            // szabvany as szabvany × 2^56 + szam, so szabvany 1 and szam 5 give 72057594037927941.
            ulong szam = (ulong)long.Parse(row["szam"].ToString());
            uint szabvany = 0;
            // A null szabvany counts as 0, which leaves the card number unchanged.
            if(!(row["szabvany"] is System.DBNull))
                szabvany = uint.Parse(row["szabvany"].ToString());
            byte kartyaCsoportId = byte.Parse(row["kartya_csoport_id"].ToString());
            byte jog = byte.Parse(row["jog"].ToString());
            // Any d value above 0 makes PacketKartya force jog to 0.
            int deleted = int.Parse(row["d"].ToString());

            AddCard(id, verzio, szam, szabvany, kartyaCsoportId, jog, deleted);
        }

        public uint GetMaxVerzio()
        {
            // Returns 0 for an empty table.
            uint verzio = 0;
            foreach (PacketKartya kartya in _kartyak)
            {
                if (kartya.Verzio > verzio) verzio = kartya.Verzio;
            }
            return verzio;
        }

        #region IPacket Members

        public int GetSize()
        {
            return BASE_SIZE + Darabszam * new PacketKartya().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * new PacketKartya().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write(TableSize);
                writer.Write(Darabszam);
                foreach(PacketKartya card in _kartyak)
                {
                    writer.Write(card.ToBytes());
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
}
