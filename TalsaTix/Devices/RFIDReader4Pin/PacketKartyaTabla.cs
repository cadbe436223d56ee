/*
 * Builds outbound packets of card records for the reader: a three-byte head of table size and
 * count, then fixed 18-byte card records. Cards come from values or from a DataRow. The DataRow
 * path fills in missing standard and PIN values, and deleted rows lose their rights. The standard
 * is folded into the top byte of the 64-bit card number. At most 13 cards fit in one packet, and
 * GetMaxVerzio reports the highest version added.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Communications;
using System.IO;
using System.Data;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    /// <summary>
    /// Kártya táblából feltöltés packet: PacketKartyaTabla, és PacketKartya
    /// </summary>

    public class PacketKartyaTabla : IPacket
    {
        /// <summary>
        /// Adds past 13 are dropped silently. A full packet is 3 + 13 × 18 = 237 bytes.
        /// </summary>
        public const int MAX_KARTYA_DARAB = 13;
        public const int BASE_SIZE = 3; //2: TableSize; 1: Darabszam
        private ushort _tableSize;
        private List<PacketKartya> _kartyak;
        public PacketKartyaTabla()
        {
            _kartyak = new List<PacketKartya>();
        }

        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        public byte Darabszam
        {
            get { return (byte)_kartyak.Count; }
        }

        public void AddCard(UInt16 id, UInt32 verzio, UInt64 kartyaSzam, UInt32 kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted, UInt16 pin)
        {
            AddCard(new PacketKartya(id, verzio, kartyaSzam, kartyaSzabvany, kartyaCsoportId, jog, deleted, pin));
        }

        public void AddCard(PacketKartya card)
        {
            if (_kartyak.Count >= MAX_KARTYA_DARAB)
                return;
            _kartyak.Add(card);
        }

        public void AddCard(DataRow row)
        {
            UInt16 id = UInt16.Parse(row["id"].ToString());
            UInt32 verzio = UInt32.Parse(row["verzio"].ToString());
            UInt64 szam = (UInt64)long.Parse(row["szam"].ToString());
            // A DBNull szabvany becomes 0, so the top byte of the card number stays 0.
            UInt32 szabvany = 0;
            if (!(row["szabvany"] is DBNull))
                szabvany = UInt32.Parse(row["szabvany"].ToString());
            byte csoport = byte.Parse(row["kartya_csoport_id"].ToString());
            byte jog = byte.Parse(row["jog"].ToString());
            int d = int.Parse(row["d"].ToString());
            // 0xFFFF is used when pin is DBNull or outside 1000–9999. For example, 123 gives
            // 0xFFFF, while 4321 is kept as 4321.
            UInt16 pin = 0xFFFF;
            if (!(row["pin"] is DBNull))
            {
                long l = long.Parse(row["pin"].ToString());
                if (l >= 1000 && l < 10000)
                    pin = (UInt16)l;
            }
            AddCard(id, verzio, szam, szabvany, csoport, jog, d, pin);
        }

        /// <summary>
        /// Returns 0 when no cards were added, since the search starts from 0 and only larger
        /// versions replace it.
        /// </summary>
        public UInt32 GetMaxVerzio()
        {
            UInt32 maxVerzio = 0;

            foreach (PacketKartya p in _kartyak)
            {
                if (p.Verzio > maxVerzio)
                    maxVerzio = p.Verzio;
            }

            return maxVerzio;
        }

        public int GetSize()
        {
            return BASE_SIZE + Darabszam * (new PacketKartya()).GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * (new PacketKartya()).GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);

                w.Write(TableSize);
                w.Write(Darabszam);
                foreach (PacketKartya p in _kartyak)
                {
                    w.Write(p.ToBytes());
                }

                w.Flush();
                return m.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// PacketKartyaTabla adattagja, 
    /// </summary>
    public class PacketKartya : IPacket
    {
        /// <summary>
        /// The standard has no field of its own; it is carried inside _kartyaSzam.
        /// </summary>
        public const int BASE_SIZE = 18; //id: 2, verzio: 4, kartyaSzam: 8, KartyaCsoportId: 1, jog: 1, pin: 2
        private ushort _index;
        private uint _verzio;
        private ulong _kartyaSzam;
        private byte _KartyaCsoportId;
        private byte _jog;//van/nincsen, admin/ellenőr/... stb
        private ushort _pin;

        public PacketKartya()
        {
        }

        public PacketKartya(ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted, ushort pin)
        {
            _index = id;
            _verzio = verzio;
            _kartyaSzam = GetSzamEsTipus(kartyaSzam, kartyaSzabvany);
            _KartyaCsoportId = kartyaCsoportId;
            _jog = jog;
            // Any positive deleted value forces jog to 0, whatever jog was passed.
            if (deleted > 0)
                _jog = 0;
            _pin = pin;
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

        public ulong KartyaSzam
        {
            get { return _kartyaSzam; }
        }

        public byte KartyaCsoport
        {
            get { return _KartyaCsoportId; }
        }

        public byte Jog
        {
            get { return _jog; }
        }

        public ushort Pin
        {
            get { return _pin; }
        }

        /// <summary>
        /// Moves the standard into the top byte by multiplying by 2^56, which a double holds
        /// exactly, and then adds the number. Example: szabvany 2 and szam 0x1234 give
        /// 0x0200000000001234. A number of 2^56 or more carries into the top byte.
        /// </summary>
        public ulong GetSzamEsTipus(ulong szam, uint szabvany)
        {
            ulong st = szabvany;
            st *= (ulong)Math.Pow(2, 56);
            return st + szam;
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
        /// Writes the 18 bytes in the BASE_SIZE order. The stream capacity matches, so GetBuffer
        /// returns exactly 18 bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream m = new MemoryStream(GetSize()))
            {
                BinaryWriter w = new BinaryWriter(m);
                w.Write(_index);
                w.Write(_verzio);
                w.Write(_kartyaSzam);
                w.Write(_KartyaCsoportId);
                w.Write(_jog);
                w.Write(_pin);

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
}
