using System;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{

    /// <summary>
    /// One 16-byte card record: index 2, version 4, card number with standard 8, group 1, right 1,
    /// written little-endian in that order.
    /// </summary>
    public class PacketKartya : IPacket
    {
        public const int BASE_SIZE = 16;

        //2 nagyon fontos dolog:
        //index: a szervernél az id mező
        //kartya id: a kártyán lévő azonosító

        //Index		2
        private ushort _index;
        //Verzió	4
        private uint _verzio;
        //Kártya	8
        private ulong _kartyaSzam;
        //Kártya csoport ID	1
        private byte _KartyaCsoportId;
        //Jog	1
        /*
        0 – Kártya tiltva (1. nem használjuk) ( kártya le van tilva kapuszervíz csak zöldeket az egész hálózatban)
        1 - Normál felhasználó( kapuba be, tömegközlekedésben max 4X plussz két útátszállás)
        2 – Szervíz (kapuba ki)
        3 – ki (Kapuba ki ha nem érte meg az árat és kap egy nyitás 3-s kártyát, ha a vissza tehetjük 2-es kártyára)
        4 – rendkívüli ki (kapuszerviz be)
        5 – rendkívüli be (kapuszerviz ki)
        */
        private byte _jog;

        public PacketKartya() { }

        /// <summary>
        /// A deleted row is still sent but with right 0, so the terminal keeps the slot and refuses
        /// the card.
        /// </summary>
        public PacketKartya(ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted)
        {
            _index = id;
            _verzio = verzio;
            _kartyaSzam = GetSzamEsTipus(kartyaSzam, kartyaSzabvany);
            _KartyaCsoportId = kartyaCsoportId;
            _jog = jog;
            if (deleted > 0) _jog = 0;
        }

        public ushort Index { get { return _index; } }
        public uint Verzio { get { return _verzio; } set { _verzio =value; } }
        public ulong KartyaSzam { get { return _kartyaSzam; } }
        public byte KartyaCsoport { get { return _KartyaCsoportId; } }
        public byte Jog { get { return _jog; } }

        /// <summary>
        /// Puts the standard into the top byte above the number, e.g. standard 3 and number 0x1234
        /// give 0x0300000000001234. A number of 2^56 or more runs into the standard byte, and a
        /// standard of 256 or more overflows out of the 64 bits.
        /// </summary>
        public ulong GetSzamEsTipus(ulong szam, uint szabvany)
        {
            ulong kartyaSzam = szabvany;
            // 2^56 is exact as a double, so the cast loses nothing.
            kartyaSzam *= (ulong)Math.Pow(2, 56);
            kartyaSzam += szam;
            return kartyaSzam;
        }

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
                writer.Write(_index);
                writer.Write(_verzio);
                writer.Write(_kartyaSzam);
                writer.Write(_KartyaCsoportId);
                writer.Write(_jog);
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
