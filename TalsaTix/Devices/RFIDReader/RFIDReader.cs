/*
 * Builds the binary packets exchanged with the RFID reader. There are three command packets
 * (reset, factory default, init), four table packets filled from database rows with their
 * fixed-size items, an extended identity packet and an asynchronous parameter version packet.
 * Every class follows one IPacket pattern: GetSize gives the byte count, ToBytes writes the fields
 * with a BinaryWriter into a MemoryStream of that capacity and returns its buffer, and FromBytes,
 * where it is supported, checks for null and a minimum length before reading fields in the written
 * order. A table is filled through its Add methods up to its cap and given a TableSize before
 * ToBytes. Its count byte always comes from the list, never from TableSize.
 */
using System;
using System.Data;
using System.Collections.Generic;

using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;
using TalsaTix.Devices;

namespace TalsaTix.Devices.RFIDReader
{
    #region Packet structures
    /// <summary>
    /// Extended device identity: an IDPacket followed by the command-table record id (4 bytes), the
    /// maximum log index (2 bytes) and the capability field (4 bytes), 10 bytes in all.
    /// BinaryWriter writes them little-endian.
    /// </summary>
    public class IDExtendedPacket : IPacket
    {
        /// <summary>
        /// Counts only the three trailing fields, 4 + 2 + 4 = 10 bytes. The embedded IDPacket's own
        /// size is added on top in GetSize and GetSizeFromBytes.
        /// </summary>
        public const int BaseSize = 10;

        /// <summary>
        /// Created once in the constructor and exposed without a setter. FromBytes passes this
        /// instance to the reader helper without ref, so the helper cannot swap it for another
        /// object, and references taken from IDPacket keep pointing at it.
        /// </summary>
        private IDPacket _idPacket;
        private UInt32 _parancsTablaRekordId;
        private UInt16 _maxNaploIndex;
        private UInt32 _kepesseg;

        public IDExtendedPacket()
        {
            this._idPacket = new IDPacket();
        }

        public IDPacket IDPacket
        {
            get { return this._idPacket; }
        }
        public UInt32 ParancsTablaRekordId
        {
            get { return this._parancsTablaRekordId; }
            set { this._parancsTablaRekordId = value; }
        }
        public UInt16 MaxNaploIndex
        {
            get { return this._maxNaploIndex; }
            set { this._maxNaploIndex = value; }
        }
        public UInt32 Kepesseg
        {
            get { return this._kepesseg; }
            set { this._kepesseg = value; }
        }

        #region IPacket Members

        /// <summary>
        /// Example: if IDPacket.GetSize() returns n, the whole packet is n + 10 bytes, with the
        /// IDPacket bytes first and the record id starting at offset n.
        /// </summary>
        public int GetSize()
        {
            return IDExtendedPacket.BaseSize + this.IDPacket.GetSize();
        }

        /// <summary>
        /// The incoming length must cover the embedded IDPacket as well as the 10 fixed bytes.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return IDExtendedPacket.BaseSize + this.IDPacket.GetSize();
        }

        /// <summary>
        /// The stream's capacity is set to GetSize(). When the bytes written match that count,
        /// GetBuffer returns an array of exactly that length, so IDPacket.ToBytes has to yield
        /// IDPacket.GetSize() bytes for the offsets of the later fields to hold.
        /// </summary>
        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                bw.Write(this.IDPacket.ToBytes());
                // BinaryWriter writes integers little-endian, so a record id of 1 goes out as 01
                // 00 00 00.
                bw.Write(this.ParancsTablaRekordId);
                bw.Write(this.MaxNaploIndex);
                bw.Write(this.Kepesseg);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Fills the backing fields directly, so the property values change only as a side effect
        /// of this call. Bytes past the expected length are left unread.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // The minimum length comes from the embedded IDPacket as it stands before parsing,
            // plus the 10 fixed bytes.
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                // Fields are read in the same order they are written. Changing the order breaks
                // the wire layout.
                Packets.ReadFromReader(br, this._idPacket);
                Packets.ReadFromReader(br, ref _parancsTablaRekordId);
                Packets.ReadFromReader(br, ref _maxNaploIndex);
                Packets.ReadFromReader(br, ref this._kepesseg);
            }
        }

        #endregion
    }

    /// <summary>
    /// Reset command: 6 bytes of "RESET" text followed by the 4-byte record id, 10 bytes in all.
    /// </summary>
    public class ResetPacket : IPacket
    {
        /// <summary>
        /// 6 bytes of marker text plus the 4-byte record id.
        /// </summary>
        public const int BaseSize = 10;

        /// <summary>
        /// Raw marker bytes as they are sent. ResetString holds the text they were made from, and
        /// FromBytes updates only these bytes, not the text.
        /// </summary>
        private byte[] _reset;
        private String _resetString;
        private UInt32 _recordId;

        /// <summary>
        /// This is the only constructor, so a received reset packet can only be parsed into an
        /// instance built with some record id. FromBytes then overwrites RecordId and Reset.
        /// </summary>
        public ResetPacket(uint rekordID)
        {
            this.RecordId = rekordID;
            this.ResetString = "RESET";
            // Reset must hold exactly 6 bytes, because BaseSize assumes 6 + 4.
            this.Reset = Packets.GetBytesFromString(this.ResetString, 6);
        }

        public byte[] Reset
        {
            get { return this._reset; }
            set { this._reset = value; }
        }
        /// <summary>
        /// Setting ResetString does not rebuild Reset; only the constructor turns the text into
        /// bytes, so ToBytes sends Reset as it stands.
        /// </summary>
        public String ResetString
        {
            get { return this._resetString; }
            set { this._resetString = value; }
        }
        public UInt32 RecordId
        {
            get { return this._recordId; }
            set { this._recordId = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return ResetPacket.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return ResetPacket.BaseSize;
        }

        /// <summary>
        /// Marker first, then record id. Example: record id 258 ends the packet with 02 01 00 00.
        /// </summary>
        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this.Reset);
                bw.Write(this.RecordId);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the marker and the record id in the order ToBytes writes them; data of fewer than
        /// 10 bytes is refused with a PacketException before any field changes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                // Passing the array by ref lets the helper assign a new array to _reset, so Reset
                // may refer to a different array after parsing.
                Packets.ReadFromReader(br, ref this._reset);
                Packets.ReadFromReader(br, ref this._recordId);
            }
        }

        #endregion
    }

    //DEFAULT
    public class PacketGyariAllapot : IPacket
    {
        /// <summary>
        /// Factory-default command: the record id plus an 8-byte DEFAULT marker, built once here.
        /// Changing Default later does not go through this conversion.
        /// </summary>
        public PacketGyariAllapot(UInt32 rekordId)
        {
            this.RecordId = rekordId;
            this._default = Packets.GetBytesFromString("DEFAULT", 8);
            
        }

        private byte[] _default;
        /// <summary>
        /// Whatever array is assigned here is written in full by ToBytes.
        /// </summary>
        public byte[] Default
        {
            get { return this._default; }
            set { this._default = value; }
        }

		private UInt32 _recordId;
		public UInt32 RecordId
		{
			get { return this._recordId; }
			set { this._recordId = value; }
		}

        #region IPacket Members

        /// <summary>
        /// Fixed 12 bytes: the 8-byte marker plus the 4-byte record id. The count matches the
        /// written bytes only while Default stays 8 bytes long.
        /// </summary>
        public int GetSize()
        {
            return 12;
        }

        public int GetSizeFromBytes()
        {
            return 12;
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                // Marker first, then the record id, the same layout as ResetPacket but with an
                // 8-byte marker.
                bw.Write(this._default);
				bw.Write(this._recordId);
				bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// This packet can only be built and written; parsing always throws NotSupportedException.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Init command: only the 5-byte "INIT" marker, with no parameters.
    /// </summary>
    public class PacketInic : IPacket
    {
        /// <summary>
        /// The marker is 5 bytes, one more than the four letters of INIT, and it makes up the whole
        /// packet.
        /// </summary>
        public PacketInic()
        {
            this._inic = Packets.GetBytesFromString("INIT", 5);
        }

        private Byte[] _inic;
        public Byte[] Inic
        {
            get { return this._inic; }
            set { this._inic = value; }
        }

        #region IPacket Members

        /// <summary>
        /// Stays 5 no matter what Inic holds; the written length matches it only while Inic is 5
        /// bytes.
        /// </summary>
        public int GetSize()
        {
            return 5;
        }

        public int GetSizeFromBytes()
        {
            return 5;
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                bw.Write(this._inic);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion

    #region Aszinkron paraméterek
    #region Bentlevo tabla
    /// <summary>
    /// Table of guests currently inside. Header: table size (2 bytes) and item count (1 byte),
    /// followed by the items at 16 bytes each. At most 14 items fit: 3 + 14 × 16 = 227 bytes.
    /// </summary>
    public class PacketBentlevoTabla : IPacket
    {
        /// <summary>
        /// Header size: TableSize (2 bytes) plus the count byte (1 byte).
        /// </summary>
        public const int BASE_SIZE = 3;
        public const int MAX_BENTLEVO_COUNT = 14;

        /// <summary>
        /// Written as the caller sets it. Nothing here derives it from the items, so it stays 0
        /// unless set before ToBytes.
        /// </summary>
        private UInt16 _tableSize;
        private List<PacketBentlevo> _vendegek;

        public PacketBentlevoTabla()
        {
            this._vendegek = new List<PacketBentlevo>();
        }

        public UInt16 TableSize
        {
            get { return this._tableSize; }
            set { this._tableSize = value; }
        }
        public Byte Darabszam
        {
            // Item count as one byte. The add limit keeps it far below 255.
            get { return (Byte)this._vendegek.Count; }
        }

        /// <summary>
        /// Wraps plain values into one 16-byte item; the 14-item cap of the other overload applies.
        /// </summary>
        public void AddVendeg(UInt16 index, UInt32 verzio, UInt32 belepesi_ido, UInt16 kartya_id, UInt32 osszeg)
        {
            this.AddVendeg(new PacketBentlevo(index, verzio, belepesi_ido, kartya_id, osszeg));
        }
        /// <summary>
        /// Items beyond the limit are dropped without an error. The caller has to send the rest in
        /// a further packet.
        /// </summary>
        public void AddVendeg(PacketBentlevo vendeg)
        {
            if (this._vendegek.Count < MAX_BENTLEVO_COUNT)
                this._vendegek.Add(vendeg);
        }
        /// <summary>
        /// Columns are parsed with Parse, so a null or out-of-range value throws instead of being
        /// stored.
        /// </summary>
        public void AddVendeg(DataRow row)
        {
            UInt16 index = UInt16.Parse(row["id"].ToString());
            UInt32 verzio = UInt32.Parse(row["verzio"].ToString());
            UInt32 belepesi_azonosito = UInt32.Parse(row["belepesi_azonosito"].ToString());
            UInt16 kartya_id = UInt16.Parse(row["kartya_id"].ToString());
            UInt32 osszeg = UInt32.Parse(row["osszeg"].ToString()) ;
            this.AddVendeg(index, verzio, belepesi_azonosito, kartya_id, osszeg);
        }

        #region IPacket Members

        /// <summary>
        /// Example: with 2 guests the packet is 3 + 2 × 16 = 35 bytes. A fresh PacketBentlevo is
        /// created only to read the fixed item size.
        /// </summary>
        public int GetSize()
        {
            return PacketBentlevoTabla.BASE_SIZE + this.Darabszam * new PacketBentlevo().GetSize();
        }

        /// <summary>
        /// Gives the same value as GetSize, since the item size is fixed. It depends on the items
        /// already added, not on incoming data.
        /// </summary>
        public int GetSizeFromBytes()
        {
            return PacketBentlevoTabla.BASE_SIZE + this.Darabszam * new PacketBentlevo().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                // Header order is size first, then count. The reader depends on this order.
                bw.Write(this._tableSize);
                // The count is the list size at the moment of writing, so items added after
                // ToBytes are not in the returned bytes.
                bw.Write(this.Darabszam);
                foreach (PacketBentlevo vendeg in _vendegek)
                {
                    bw.Write(vendeg.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// One guest entry: index 2 + version 4 + entry id 4 + card id 2 + amount 4 = 16 bytes, written
    /// in this order.
    /// </summary>
    public class PacketBentlevo : IPacket
    {
        /// <summary>
        /// 2 + 4 + 4 + 2 + 4 = 16 bytes.
        /// </summary>
        public const int SIZE = 16;

        private UInt16 _Index;
        private UInt32 _Verzio;
        private UInt32 _belepesiAzonosito;
        private UInt16 _kartyaId;
        private UInt32 _osszeg;

        /// <summary>
        /// Lets the table ask for the item size without real data; all fields stay 0.
        /// </summary>
        public PacketBentlevo()
        {

        }

        public PacketBentlevo(UInt16 index, UInt32 verzio, UInt32 belepesiAzonosito, UInt16 kartyaId, UInt32 osszeg)
        {
            this._Index = index;
            this._Verzio = verzio;
            this._belepesiAzonosito = belepesiAzonosito;
            this._kartyaId = kartyaId;
            this._osszeg = osszeg;
        }
        
        public UInt16 Index
        { get { return this._Index; } }
        public UInt32 Verzio
        { get { return this._Verzio; } }
        public UInt32 BelepesiAzonosito
        { get { return this._belepesiAzonosito; } }
        public UInt16 KartyaId
        { get { return this._kartyaId; } }
        public UInt32 Osszeg
        { get { return this._osszeg; } }

        #region IPacket Members

        public int GetSize()
        {
            return PacketBentlevo.SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketBentlevo.SIZE;
        }

        /// <summary>
        /// Fields go out in declaration order, little-endian. Example: index 1 starts the item with
        /// 01 00, and card id 300 is written as 2C 01.
        /// </summary>
        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                bw.Write(this._Index);
                bw.Write(this._Verzio);
                bw.Write(this._belepesiAzonosito);
                bw.Write(this._kartyaId);
                bw.Write(this._osszeg);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion

    #region Kártya típus tábla
    /// <summary>
    /// Card table. Header of 3 bytes (size 2, count 1), then up to 18 cards at 12 bytes each: 3 +
    /// 18 × 12 = 219 bytes.
    /// </summary>
    public class PacketKartyaTabla : IPacket
    {
        public const int MAX_KARTYA_DARAB = 18;
        public const int BASE_SIZE = 3;

        private UInt16 _tableSize;
        private List<PacketKartya> _kartyak;

        public PacketKartyaTabla()
        {
            this._kartyak = new List<PacketKartya>();
        }

        public UInt16 TableSize
        {
            get { return this._tableSize; }
            set { this._tableSize = value; }
        }
        /// <summary>
        /// The count byte comes from the list. The cap of 18 keeps it between 0 and 18, so the Byte
        /// cast never wraps.
        /// </summary>
        public Byte Darabszam
        {
            get { return (Byte)this._kartyak.Count; }
        }

        /// <summary>
        /// The deleted flag is handed on to PacketKartya, which zeroes the right when the flag is
        /// above 0.
        /// </summary>
        public void AddCard(UInt16 id, UInt32 verzio, UInt32 kartyaSzam, Byte kartyaCsoportId, Byte jog, int deleted)
        {
            this.AddCard(new PacketKartya(id, verzio, kartyaSzam, kartyaCsoportId, jog, deleted));
        }
        /// <summary>
        /// Cards beyond MAX_KARTYA_DARAB are dropped without an error.
        /// </summary>
        public void AddCard(PacketKartya card)
        {
            if (this._kartyak.Count < PacketKartyaTabla.MAX_KARTYA_DARAB)
                this._kartyak.Add(card);
        }
        /// <summary>
        /// Each column is parsed from its ToString form. A DBNull value turns into an empty string,
        /// and Parse throws a FormatException on it instead of storing a default.
        /// </summary>
        public void AddCard(DataRow row)
        {
            UInt16 id = UInt16.Parse(row["id"].ToString());
            UInt32 verzio = UInt32.Parse(row["verzio"].ToString());
            // Parsed as a long, then cast to uint. In the default unchecked context this keeps the
            // low 32 bits: 4294967297 becomes 1.
            UInt32 kartyaSzam = (UInt32)Int64.Parse(row["szam"].ToString());
            Byte kartyaCsoportId = Byte.Parse(row["kartya_csoport_id"].ToString());
            Byte jog = Byte.Parse(row["jog"].ToString());
            // A "d" value above 0 marks the card deleted; the constructor then sends it with right
            // 0.
            int deleted = int.Parse(row["d"].ToString());
            this.AddCard(id, verzio, kartyaSzam, kartyaCsoportId, jog, deleted);
        }

        /// <summary>
        /// Highest version among the queued cards, or 0 when the table is empty.
        /// </summary>
        public UInt32 GetMaxVerzio()
        {
            // Example: cards with versions 3, 7 and 5 give 7. A card with version 0 never raises
            // the result above the starting 0.
            UInt32 maxVerzio = 0;
            foreach (var card in _kartyak)
            {
                if (card.Verzio > maxVerzio)
                    maxVerzio = card.Verzio;
            }
            return maxVerzio;
        }

        #region IPacket Members

        /// <summary>
        /// Example: 5 cards give 3 + 5 × 12 = 63 bytes.
        /// </summary>
        public int GetSize()
        {
            return PacketKartyaTabla.BASE_SIZE + this.Darabszam * new PacketKartya().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return PacketKartyaTabla.BASE_SIZE + this.Darabszam * new PacketKartya().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                // The same header as the other tables: TableSize, then the count byte, then each
                // 12-byte card in the order it was added.
                bw.Write(this._tableSize);
                bw.Write(this.Darabszam);
                foreach (PacketKartya kartya in _kartyak)
                {
                    bw.Write(kartya.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// One card: index 2 + version 4 + card number 4 + group 1 + right 1 = 12 bytes.
    /// </summary>
    public class PacketKartya : IPacket
    {
        public const int BASE_SIZE = 12;

        private UInt16 _index;
        private UInt32 _verzio;
        private UInt32 _kartyaSzam;
        private Byte _KartyaCsoportId;
        private Byte _jog;

        public PacketKartya()
        {

        }

        /// <summary>
        /// The deleted flag is not stored; it only decides whether jog is kept. After construction
        /// a deleted card looks the same as one whose right is 0.
        /// </summary>
        public PacketKartya(UInt16 id, UInt32 verzio, UInt32 kartyaSzam, Byte kartyaCsoportId, Byte jog, int deleted)
        {
            this._index = id;
            this._verzio = verzio;
            this._kartyaSzam = kartyaSzam;
            this._KartyaCsoportId = kartyaCsoportId;
            this._jog = jog;

            // Deleted cards are still sent, with right 0, so the reader overwrites the entry
            // instead of keeping the old right.
            if (deleted > 0)
                this._jog = 0;
        }
        
        public UInt16 Index
        { get { return this._index; } }
        /// <summary>
        /// Verzio is the only field settable after construction. ToBytes writes the value it holds
        /// at the time of the call.
        /// </summary>
        public UInt32 Verzio
        { get { return this._verzio; } set { this._verzio = value; } }
        public UInt32 KartyaSzam
        { get { return this._kartyaSzam; } }
        public Byte KartyaCsoport
        { get { return this._KartyaCsoportId; } }
        public Byte Jog
        { get { return this._jog; } }

        #region IPacket Members

        public int GetSize()
        {
            return PacketKartya.BASE_SIZE;
        }

        public int GetSizeFromBytes()
        {
            return PacketKartya.BASE_SIZE;
        }

        /// <summary>
        /// Writes 2 + 4 + 4 + 1 + 1 bytes in declaration order. Example: card number 1 is written
        /// as 01 00 00 00 at offsets 6–9.
        /// </summary>
        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this._index);
                bw.Write(this._verzio);
                bw.Write(this._kartyaSzam);
                bw.Write(this._KartyaCsoportId);
                bw.Write(this._jog);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion

    #region Kártyacsoport tábla
    /// <summary>
    /// Card group table. Header of 3 bytes, then up to 17 groups at 13 bytes each: 3 + 17 × 13 =
    /// 224 bytes.
    /// </summary>
    public class PacketKartyaCsoportTabla : IPacket
    {
        public const int MAX_KARTYA_CSOPORT_DARAB = 17;
        public const int BASE_SIZE = 3;

        private UInt16 _tableSize;
        private List<PacketKartyaCsoport> _kartyaCsoportok;

        public PacketKartyaCsoportTabla()
        {
            this._kartyaCsoportok = new List<PacketKartyaCsoport>();
        }

        public UInt16 TableSize
        {
            get { return this._tableSize; }
            set { this._tableSize = value; }
        }
        /// <summary>
        /// With the cap of 17, the count byte ranges from 0 to 17.
        /// </summary>
        public Byte Darabszam
        {
            get { return (Byte)this._kartyaCsoportok.Count; }
        }

        public void AddKartyaCsoport(UInt16 id, UInt32 verzio, UInt32 dij, Byte kartyaTipusId, Byte nyitvatartasKezdet, Byte nyitvatartasVeg)
        {
            this.AddKartyaCsoport(new PacketKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg));
        }
        public void AddKartyaCsoport(PacketKartyaCsoport kartyaCsoport)
        {
            // Groups beyond the limit are dropped without an error.
            if (this._kartyaCsoportok.Count < PacketKartyaCsoportTabla.MAX_KARTYA_CSOPORT_DARAB)
                this._kartyaCsoportok.Add(kartyaCsoport);
        }
        public void AddKartyaCsoport(DataRow row)
        {
            UInt16 id = UInt16.Parse(row["id"].ToString());
            UInt32 verzio = UInt32.Parse(row["verzio"].ToString());
            // The card type is read before the fee, but the two are passed in the constructor's
            // order, with the fee first.
            Byte kartyaTipusId = Byte.Parse(row["kartya_tipus_id"].ToString());
            UInt32 dij = UInt32.Parse(row["dij"].ToString());
            // Opening and closing values must each fit in one byte (0–255); larger values make
            // Byte.Parse throw.
            Byte nyitvatartasKezdet = Byte.Parse(row["NYITAS"].ToString());
            Byte nyitvatartasVeg = Byte.Parse(row["ZARAS"].ToString());
            this.AddKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg);
        }

        #region IPacket Members

        /// <summary>
        /// Example: 4 groups give 3 + 4 × 13 = 55 bytes.
        /// </summary>
        public int GetSize()
        {
            return PacketKartyaCsoportTabla.BASE_SIZE + this.Darabszam * new PacketKartyaCsoport().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return PacketKartyaCsoportTabla.BASE_SIZE + this.Darabszam * new PacketKartyaCsoport().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this._tableSize);
                bw.Write(this.Darabszam);
                foreach (PacketKartyaCsoport kartyaCsoport in _kartyaCsoportok)
                {
                    bw.Write(kartyaCsoport.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// One group: index 2 + version 4 + card type 1 + fee 4 + opening 1 + closing 1 = 13 bytes. The
    /// wire order puts card type before fee, which differs from the constructor's parameter order.
    /// </summary>
    public class PacketKartyaCsoport : IPacket
    {
        public const int BASE_SIZE = 13;

        private UInt16 _index;
        private UInt32 _verzio;
        private Byte _kartyaTipusId;
        private UInt32 _dij;
        private Byte _nyitvatartasKezdet;
        private Byte _nyitvatartasVeg;
        
        public PacketKartyaCsoport()
        {

        }

        /// <summary>
        /// Values are stored as given. Nothing checks the opening value against the closing value,
        /// so equal or reversed hours are sent unchanged.
        /// </summary>
        public PacketKartyaCsoport(UInt16 id, UInt32 verzio, UInt32 dij, Byte kartyaTipusId, Byte nyitvatartasKezdet, Byte nyitvatartasVeg)
        {
            this._index = id;
            this._verzio = verzio;
            this._dij = dij;
            this._kartyaTipusId = kartyaTipusId;
            this._nyitvatartasKezdet = nyitvatartasKezdet;
            this._nyitvatartasVeg = nyitvatartasVeg;
        }

        public UInt16 Index
        { get { return this._index; } }
        public UInt32 Verzio
        { get { return this._verzio; } set { this._verzio = value; } }
        public Byte KartyaTipus
        { get { return this._kartyaTipusId; } }
        public UInt32 Dij
        { get { return this._dij; } }
        public Byte NyitvatartasKezdet
        { get { return this._nyitvatartasKezdet; } }
        public Byte NyitvatartasVeg
        { get { return this._nyitvatartasVeg; } }

        #region IPacket Members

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
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this._index);
                bw.Write(this._verzio);
                // The card type sits at offset 6 and the 4-byte fee at offsets 7–10. The opening
                // and closing bytes follow at offsets 11 and 12.
                bw.Write(this._kartyaTipusId);
                bw.Write(this._dij);
                bw.Write(this._nyitvatartasKezdet);
                bw.Write(this._nyitvatartasVeg);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion

    #region Index tábla
    /// <summary>
    /// Index table. Header: size 2 + count 1 + index 2 + version 4 = 9 bytes, then up to 110 card
    /// ids at 2 bytes each: 9 + 220 = 229 bytes.
    /// </summary>
    public class PacketIndexTabla : IPacket
    {
        public const int INDEX_MAX_DARABSZAM = 110;
        public const int BASE_SIZE = 9;

        private UInt32 _verzio;
        private UInt16 _tableSize;
        /// <summary>
        /// _index and _verzio are header values set by the caller. They are separate from the card
        /// ids held in _indexes.
        /// </summary>
        private UInt16 _index;
        private List<PacketIndexTablaElement> _indexes;

        public PacketIndexTabla()
        {
            this._indexes = new List<PacketIndexTablaElement>();
        }

        public UInt32 Verzio
        {
            get { return this._verzio; }
            set { this._verzio = value; }
        }
        public UInt16 TableSize
        {
            get { return this._tableSize; }
            set { this._tableSize = value; }
        }
        public UInt16 Index
        {
            get { return this._index; }
            set { this._index = value; }
        }
        public Byte Darabszam
        {
            get { return (Byte)this._indexes.Count; }
        }

        /// <summary>
        /// Wraps a card id in a 2-byte element; the 110-id cap of the other overload applies.
        /// </summary>
        public void AddIndex(UInt16 kartyaId)
        {
            this.AddIndex(new PacketIndexTablaElement(kartyaId));
        }
        public void AddIndex(PacketIndexTablaElement indexElement)
        {
            // Ids beyond INDEX_MAX_DARABSZAM are dropped without an error.
            if (this._indexes.Count < PacketIndexTabla.INDEX_MAX_DARABSZAM)
                this._indexes.Add(indexElement);
        }

        public void AddIndex(DataRow row)
        {
            // Parsed as an int and then cast, so values above 65535 keep only their low 16 bits,
            // for example 65537 becomes 1.
            UInt16 kartyaId = (UInt16)(int.Parse(row["kartya_id"].ToString()));
            this.AddIndex(kartyaId);
        }

        #region IPacket Members

        /// <summary>
        /// Example: 10 ids give 9 + 10 × 2 = 29 bytes.
        /// </summary>
        public int GetSize()
        {
            return PacketIndexTabla.BASE_SIZE + this.Darabszam * new PacketIndexTablaElement().GetSize();
        }

        public int GetSizeFromBytes()
        {
            return PacketIndexTabla.BASE_SIZE + this.Darabszam * new PacketIndexTablaElement().GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                // Header fields are written in the order size, count, index, version, not in
                // declaration order; the reader depends on this order.
                bw.Write(this._tableSize);
                bw.Write(this.Darabszam);
                bw.Write(this._index);
                // With size at offsets 0–1, count at 2 and index at 3–4, the version fills offsets
                // 5–8, and the card ids start at offset 9.
                bw.Write(this._verzio);

                foreach (PacketIndexTablaElement element in _indexes)
                {
                    bw.Write(element.ToBytes());
                }

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// One index entry: a 2-byte card id.
    /// </summary>
    public class PacketIndexTablaElement : IPacket
    {
        public const int BASE_SIZE = 2;

        private UInt16 _kartyaId;

        public PacketIndexTablaElement()
        {

        }

        public PacketIndexTablaElement(UInt16 kartyaId)
        {
            this._kartyaId = kartyaId;
        }

        public UInt16 KartyaId
        { get { return this._kartyaId; } }

        #region IPacket Members

        /// <summary>
        /// Returns the literal 2 rather than BASE_SIZE; the two have to stay equal for the table
        /// sizes to match the written bytes.
        /// </summary>
        public int GetSize()
        {
            return 2;
        }

        public int GetSizeFromBytes()
        {
            return 2;
        }

        /// <summary>
        /// Example: card id 300 is written as 2C 01.
        /// </summary>
        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this._kartyaId);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    #endregion

    #region PacketAsyncParamsVersion
    /// <summary>
    /// Version of the asynchronous parameter set, as a 2-byte value.
    /// </summary>
    public class PacketAsyncParamsVersion : IPacket
    {
        /// <summary>
        /// The whole packet is one UInt16 version.
        /// </summary>
        public const int BaseSize = 2;
        private UInt16 _verzio;

        public PacketAsyncParamsVersion()
        {
        }

        public UInt16 Verzio
        {
            get { return this._verzio; }
            set { this._verzio = value; }
        }

        #region IPacket Members

        public int GetSize()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        /// <summary>
        /// Example: Verzio 261 is written as 05 01.
        /// </summary>
        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(this._verzio);

                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Only the first 2 bytes are read, and any further bytes in data are ignored. An array of
        /// 0 or 1 byte is refused with a PacketException before Verzio changes.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < GetSizeFromBytes())
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
                Packets.ReadFromReader(br, ref _verzio);
            }
        }

        #endregion
    }
    #endregion
    #endregion
}
