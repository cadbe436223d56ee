/*
 * Turns card records and card-group records into fixed-layout little-endian byte images, built
 * either from explicit values or from database rows. PacketKartyaTabla and
 * PacketKartyaCsoportTabla each collect element packets up to a fixed cap. Their ToBytes then
 * writes a 3-byte head, holding the caller-set TableSize and the element count, followed by each
 * element's own ToBytes output in insertion order. Every size constant equals the sum of the field
 * widths actually written. Each ToBytes presets its MemoryStream to GetSize(), so GetBuffer hands
 * back exactly the written bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Holds up to 13 cards; nothing here computes TableSize, so the caller sets it before ToBytes.
    /// </summary>
    public class PacketKartyaTabla : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// AddCard drops every card past this count without error, and the cap keeps Darabszam
        /// within a byte.
        /// </summary>
        public const int MAX_KARTYA_DARAB = 13;    // A szptover eseten maximalis kartyadarabszam
        /// <summary>
        /// Two bytes of TableSize plus one byte of Darabszam, the head that ToBytes writes before
        /// the cards.
        /// </summary>
        public const int BASE_SIZE        = 3;

        private ushort               _tableSize;
        /// <summary>
        /// Insertion order here is the order in which cards appear in the byte image.
        /// </summary>
        private List<PacketKartya>   _kartyak;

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
            // The cap of 13 keeps this byte cast from truncating.
            get { return (byte)_kartyak.Count; }
        }

        public void AddCard(ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted)
        {
            // Convenience overload; the card-number combining and the deleted handling happen in
            // the PacketKartya constructor.
            AddCard(new PacketKartya(id, verzio, kartyaSzam, kartyaSzabvany, kartyaCsoportId, jog, deleted));
        }

        public void AddCard(PacketKartya card)
        {
            // Cards past the 13th are lost without notice unless the caller starts another table.
            if (_kartyak.Count >= MAX_KARTYA_DARAB)
                return;
            _kartyak.Add(card);
        }

        public void AddCard(System.Data.DataRow row)
        {
            // Each column goes through ToString and Parse, so a DBNull in any column other than
            // szabvany yields an empty string and Parse throws FormatException.
            ushort  id              = ushort.Parse(    row["id"].ToString()                );
            uint    verzio          = uint.Parse(     row["verzio"].ToString()             );
            // Parsed as a signed long and reinterpreted as ulong, so a negative value becomes a
            // very large card number.
            ulong   szam            = (ulong)long.Parse(  row["szam"].ToString()                      );

            uint    szabvany        = 0;

            // A missing standard leaves 0, so the top byte of the combined card number stays zero.
            if (!(row["szabvany"] is DBNull))
                szabvany = uint.Parse(row["szabvany"].ToString()                );

            byte    kartyacsoportId = byte.Parse(   row["kartya_csoport_id"].ToString()  );
            byte    jog             = byte.Parse(   row["jog"].ToString()                );
            // Any positive d makes the constructor set jog to 0.
            int     deleted         = int.Parse(    row["d"].ToString()                  );

            AddCard(id, verzio, szam, szabvany, kartyacsoportId, jog, deleted);
        }

        public uint GetMaxVerzio()
        {
            // Starts from 0, so an empty table reports version 0.
            uint maxVerzio = 0;

            foreach(PacketKartya k in _kartyak)
            {
                if (k.Verzio > maxVerzio)
                    maxVerzio = k.Verzio;
            }

            return maxVerzio;
        }       

        public int GetSize()
        {
            // A throwaway PacketKartya is built only to read the per-card size; for example, 13
            // cards give 3 + 13 × 16 = 211 bytes.
            return PacketKartyaTabla.BASE_SIZE + Darabszam * new PacketKartya().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return PacketKartyaTabla.BASE_SIZE + Darabszam * new PacketKartya().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            // The capacity is preset to GetSize() and the writes fill it exactly, so GetBuffer
            // returns an array of exactly that length and not a larger internal buffer.
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(TableSize);
                binWriter.Write(Darabszam);

                foreach(PacketKartya k in _kartyak )
                {
                    binWriter.Write(k.ToBytes());
                }

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// One 16-byte card record: index, version, combined standard-and-number, group id and jog.
    /// </summary>
    public class PacketKartya : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// 2 (index) + 4 (version) + 8 (card number) + 1 (group) + 1 (jog) = 16, matching what
        /// ToBytes writes.
        /// </summary>
        public const int BASE_SIZE = 16; 

        private ushort _index;              
        private uint   _verzio;             
        private ulong  _kartyaSzam;         
        private byte   _KartyaCsoportId;    
        private byte   _jog;               

        public PacketKartya()
        { }

        public PacketKartya( ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted )
        {
            _index            = id;
            _verzio           = verzio;
            _kartyaSzam       = GetSzamEsTipus( kartyaSzam, kartyaSzabvany );
            _KartyaCsoportId  = kartyaCsoportId;
            _jog              = jog;
            // A deleted card is still kept and sent, but with jog forced to 0.
            if( deleted > 0 )
                _jog = 0;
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

        // http://en.wikipedia.org/wiki/Magnetic_stripe_card
        public ulong GetSzamEsTipus(ulong szam, uint szabvany)
        {
            // Multiplying by 2^56 moves the standard into the top byte, and the number is added
            // below it: standard 2 with number 1000 gives 144115188075856872. The two stay apart
            // only while the standard is below 256 and the number below 2^56, because ulong
            // arithmetic here is unchecked.
            ulong szamEsTipus = szabvany;
            szamEsTipus = szamEsTipus * (ulong)Math.Pow(2,56);

            return szamEsTipus + szam;
        }

        public int GetSize()
        {
            return PacketKartya.BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketKartya.BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                // Write order fixes the layout: index at offset 0, version at 2, card number at 6,
                // group at 14 and jog at 15.
                binWriter.Write(_index);
                binWriter.Write(_verzio);
                binWriter.Write(_kartyaSzam);
                binWriter.Write(_KartyaCsoportId);
                binWriter.Write(_jog);

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same head-plus-elements layout as PacketKartyaTabla, holding at most 17 card groups.
    /// </summary>
    public class PacketKartyaCsoportTabla : TalsaTix.Communications.IPacket
    {
        public const int MAX_KARTYA_CSOPORT_DARAB = 17;
        public const int BASE_SIZE = 3;

        private ushort                  _tableSize;
        private List<PacketKartyaCsoport>  _kartyaCsoportok;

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

        public void AddKartyaCsoport(ushort id, uint verzio, uint dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg)
        {
            AddKartyaCsoport(new PacketKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg));
        }

        public void AddKartyaCsoport(PacketKartyaCsoport kartyaCsoport)
        {
            // Groups past the 17th are dropped without notice.
            if (_kartyaCsoportok.Count >= PacketKartyaCsoportTabla.MAX_KARTYA_CSOPORT_DARAB)
                return;

            _kartyaCsoportok.Add(kartyaCsoport);
        }

        public void AddKartyaCsoport(System.Data.DataRow row)
        {
            ushort id = ushort.Parse(   row["id"].ToString()                );
            uint verzio = uint.Parse(  row["verzio"].ToString()             );
            // No column is checked for DBNull, so a null in any of them, for example NYITAS or
            // ZARAS, makes Parse throw FormatException.
            byte kartyaTipusId = byte.Parse( row["kartya_tipus_id"].ToString() );
            uint dij = uint.Parse(     row["dij"].ToString()                );
            byte nyitvatartasKezdet = byte.Parse( row["NYITAS"].ToString()          );
            byte nyitvatartasVeg = byte.Parse(    row["ZARAS"].ToString()          );

            AddKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg);
        }


        public int GetSize()
        {
            // Example: 17 groups give 3 + 17 × 13 = 224 bytes.
            return PacketKartyaCsoportTabla.BASE_SIZE + Darabszam * new PacketKartyaCsoport().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return PacketKartyaCsoportTabla.BASE_SIZE + Darabszam * new PacketKartyaCsoport().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(TableSize);
                binWriter.Write(Darabszam);

                foreach (PacketKartyaCsoport k in _kartyaCsoportok)
                {
                    binWriter.Write(k.ToBytes());
                }

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// One 13-byte card group record.
    /// </summary>
    public class PacketKartyaCsoport : TalsaTix.Communications.IPacket
    {
        /// <summary>
        /// 2 (index) + 4 (version) + 1 (type) + 4 (dij) + 1 + 1 (opening and closing bytes) = 13.
        /// </summary>
        public const int BASE_SIZE = 13;

        private ushort _index;            
        private uint   _verzio;           
        private byte   _kartyaTipusId;    
        private uint   _dij;
        private byte   _nyitvatartasKezdet;
        private byte   _nyitvatartasVeg;

        public PacketKartyaCsoport()
        { }

        /// <summary>
        /// The parameter order puts dij before kartyaTipusId, but ToBytes writes kartyaTipusId
        /// first.
        /// </summary>
        public PacketKartyaCsoport( ushort id, uint verzio, uint dij, byte kartyaTipusId, byte nyitvatartasKezdet, byte nyitvatartasVeg )
        {
            _index              = id;             
            _verzio             = verzio;             
            _dij                = dij;
            _kartyaTipusId      = kartyaTipusId;    
            _nyitvatartasKezdet = nyitvatartasKezdet;
            _nyitvatartasVeg    = nyitvatartasVeg;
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
            return PacketKartyaCsoport.BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketKartyaCsoport.BASE_SIZE;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter binWriter = new BinaryWriter(memStream);

                binWriter.Write(_index);
                binWriter.Write(_verzio);
                // kartyaTipusId sits at offset 6, dij at 7–10, and the two opening-hours bytes at
                // 11 and 12.
                binWriter.Write(_kartyaTipusId);
                binWriter.Write(_dij);
                binWriter.Write(_nyitvatartasKezdet);
                binWriter.Write(_nyitvatartasVeg);

                binWriter.Flush();
                return memStream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }
}
