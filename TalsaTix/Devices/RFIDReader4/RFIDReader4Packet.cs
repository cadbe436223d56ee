/*
 * Builds outgoing fixed-layout tables and parses log entries. PacketKartyaTabla,
 * PacketKartyaCsoportTabla and PacketIndexTabla each write a small header followed by equally
 * sized records, and each caps its record count. Records arrive as values or as DataRows, and the
 * DataRows are parsed column by column through ToString. These table and record types only
 * serialize; their FromBytes throws. BaseLogPacket works the other way round: its constructor
 * picks a payload object from the type byte, and its FromBytes reads the 2-byte prefix, shifts the
 * entry's time and then reads the payload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Layout: TableSize (2 bytes), record count (1 byte), then up to 13 PacketKartya records of 16
    /// bytes each.
    /// </summary>
    public class PacketKartyaTabla : TalsaTix.Communications.IPacket
    {
        public const int MAX_KARTYA_DARAB = 13;
        public const int BASE_SIZE = 3;

        private ushort _tableSize;
        List<PacketKartya> _kartyak;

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
            // The byte cast cannot truncate, because AddCard keeps the count at 13 or below.
            get { return (byte)_kartyak.Count; }
        }

        public void AddCard(ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted)
        {
            AddCard(new PacketKartya(id, verzio, kartyaSzam, kartyaSzabvany, kartyaCsoportId, jog, deleted));
        }

        public void AddCard(PacketKartya card)
        {
            // Records beyond MAX_KARTYA_DARAB are dropped silently; callers can compare Darabszam
            // with the number they added.
            if (_kartyak.Count >= MAX_KARTYA_DARAB)
                return;

            _kartyak.Add(card); 
        }

        /// <summary>
        /// Each column is read through ToString and Parse, so a DBNull (which gives an empty
        /// string) or a non-numeric value throws a FormatException, and a value out of range throws
        /// an OverflowException. Only "szabvany" may be DBNull.
        /// </summary>
        public void AddCard(DataRow row)
        {
            ushort id = ushort.Parse(row["id"].ToString());
            uint verzio = uint.Parse(row["verzio"].ToString());
            // Parsed as a signed long and then cast, so a negative value such as -1 becomes
            // 0xFFFFFFFFFFFFFFFF.
            ulong kartyaSzam = (ulong)long.Parse(row["szam"].ToString());
            uint kartyaSzabvany = 0;
            if(!(row["szabvany"] is System.DBNull))
                kartyaSzabvany = uint.Parse(row["szabvany"].ToString());
            byte kartyaCsoportId = byte.Parse(row["kartya_csoport_id"].ToString());
            byte jog = byte.Parse(row["jog"].ToString());
            int deleted = int.Parse(row["d"].ToString());

            AddCard(id, verzio, kartyaSzam, kartyaSzabvany, kartyaCsoportId, jog, deleted);
        }

        /// <summary>
        /// Returns 0 for an empty table, and also when every Verzio is 0.
        /// </summary>
        public uint GetMaxVerzio()
        {
            uint max = 0;

            foreach (PacketKartya record in _kartyak)
            {
                if (record.Verzio > max)
                    max = record.Verzio;
            }

            return max;
        }

        /// <summary>
        /// Example: 13 records give 3 + 13 * 16 = 211 bytes, which is also the MemoryStream
        /// capacity used by ToBytes.
        /// </summary>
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
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(TableSize);
                bw.Write(Darabszam);

                foreach (PacketKartya record in _kartyak)
                {
                    bw.Write(record.ToBytes());
                }

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Only serialization is supported; parsing throws NotImplementedException.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 16 bytes in this order: index (2), verzio (4), the combined number (8), group id (1) and jog
    /// (1).
    /// </summary>
    public class PacketKartya : TalsaTix.Communications.IPacket
    {
        public const int BASE_SIZE = 16;

        private ushort _index;
        private uint _verzio;
        private ulong _kartyaSzam;
        private byte _KartyaCsoportId;
        private byte _jog;

        public PacketKartya() { }

        public PacketKartya(ushort id, uint verzio, ulong kartyaSzam, uint kartyaSzabvany, byte kartyaCsoportId, byte jog, int deleted)
        {
            _index = id;
            _verzio = verzio;
            // The stored number already has kartyaSzabvany folded into its top byte, so the
            // KartyaSzam getter returns the combined value, not the plain number.
            _kartyaSzam = GetSzamEsTipus(kartyaSzam, kartyaSzabvany);
            _KartyaCsoportId = kartyaCsoportId;
            _jog = jog;

            // Any positive deleted value forces jog to 0 and keeps the record in the table.
            if(deleted > 0)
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

        /// <summary>
        /// Multiplying by 2^56 moves szabvany into the top byte. Example: szabvany 2 and szam
        /// 0x1234 give 0x0200000000001234. Under unchecked arithmetic, only the low byte of
        /// szabvany survives. A szam of 2^56 or more adds into that top byte.
        /// </summary>
        public ulong GetSzamEsTipus(ulong szam, uint szabvany)
        {
            ulong tmpSzabvany = (ulong)szabvany;
            tmpSzabvany = tmpSzabvany * 0x100000000000000;
            return tmpSzabvany + szam;
        }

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
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(_index);
                bw.Write(_verzio);
                bw.Write(_kartyaSzam);
                bw.Write(_KartyaCsoportId);
                bw.Write(_jog);

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Layout: TableSize (2 bytes), record count (1 byte), then up to 17 PacketKartyaCsoport
    /// records of 13 bytes each. Extra records are dropped silently.
    /// </summary>
    public class PacketKartyaCsoportTabla : TalsaTix.Communications.IPacket
    {
        public const int MAX_KARTYA_CSOPORT_DARAB = 17;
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
            if (_kartyaCsoportok.Count >= MAX_KARTYA_CSOPORT_DARAB)
                return;

            _kartyaCsoportok.Add(kartyaCsoport);
        }

        /// <summary>
        /// As with the other DataRow overloads, a DBNull or non-numeric column throws a
        /// FormatException. "NYITAS" and "ZARAS" must fit in a byte (0–255), otherwise byte.Parse
        /// throws an OverflowException.
        /// </summary>
        public void AddKartyaCsoport(DataRow row)
        {
            ushort id = ushort.Parse(row["id"].ToString());
            uint verzio = uint.Parse(row["verzio"].ToString());
            byte kartyaTipusId = byte.Parse(row["kartya_tipus_id"].ToString());
            uint dij = uint.Parse(row["dij"].ToString());
            byte nyitvatartasKezdet = byte.Parse(row["NYITAS"].ToString());
            byte nyitvatartasVeg = byte.Parse(row["ZARAS"].ToString());

            AddKartyaCsoport(id, verzio, dij, kartyaTipusId, nyitvatartasKezdet, nyitvatartasVeg);
        }

        /// <summary>
        /// Example: 17 records give 3 + 17 * 13 = 224 bytes.
        /// </summary>
        public int GetSize()
        {
            return BASE_SIZE + Darabszam * (new PacketKartyaCsoport()).GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * (new PacketKartyaCsoport()).GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(TableSize);
                bw.Write(Darabszam);

                foreach (PacketKartyaCsoport record in _kartyaCsoportok)
                {
                    bw.Write(record.ToBytes());
                }

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 13 bytes: index (2), verzio (4), type id (1), dij (4), and the two NyitvatartasKezdet and
    /// NyitvatartasVeg bytes (1 each).
    /// </summary>
    public class PacketKartyaCsoport : TalsaTix.Communications.IPacket
    {
        public const int BASE_SIZE = 13;

        private ushort _index;
        private uint _verzio;
        private byte _kartyaTipusId;
        private uint _dij;
        private byte _nyitvatartasKezdet;
        private byte _nyitvatartasVeg;

        public PacketKartyaCsoport() {}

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

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(_index);
                bw.Write(_verzio);
                // The wire order puts the type id before dij, the reverse of the constructor's
                // parameter order, so keep them straight when editing.
                bw.Write(_kartyaTipusId);
                bw.Write(_dij);
                bw.Write(_nyitvatartasKezdet);
                bw.Write(_nyitvatartasVeg);

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Layout: TableSize (2 bytes), count (1 byte), Index (2 bytes), Verzio (4 bytes), then up to
    /// 110 two-byte ids. Extra ids are dropped silently.
    /// </summary>
    public class PacketIndexTabla : TalsaTix.Communications.IPacket
    {
        public const int INDEX_MAX_DARABSZAM = 110;
        /// <summary>
        /// 2 + 1 + 2 + 4 = 9 bytes before the ids. A full table is 9 + 110 * 2 = 229 bytes.
        /// </summary>
        public const int BASE_SIZE = 9;

        private uint _verzio;
        private ushort _tableSize;
        private ushort _index;
        List<PacketIndexTablaElement> _indexes;

        public PacketIndexTabla()
        {
            _indexes = new List<PacketIndexTablaElement>();
        }

        /// <summary>
        /// verzio = kartya tabla (kartyateli tabla) verzioja
        /// </summary>
        public uint Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        public ushort TableSize
        {
            get { return _tableSize; }
            set { _tableSize = value; }
        }

        public ushort Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public byte Darabszam
        {
            get { return (byte)_indexes.Count; }
        }

        public void AddIndex(ushort kartyaId)
        {
            AddIndex(new PacketIndexTablaElement(kartyaId));
        }

        public void AddIndex(PacketIndexTablaElement indexElement)
        {
            if (_indexes.Count >= INDEX_MAX_DARABSZAM)
                return;

            _indexes.Add(indexElement);
        }

        public void AddIndex(DataRow row)
        {
            // Parsed as int and cast, so under unchecked arithmetic 65536 becomes 0 and -1 becomes
            // 65535.
            ushort kartyaId = (ushort)int.Parse(row["kartya_id"].ToString());

            AddIndex(kartyaId);
        }

        public int GetSize()
        {
            return BASE_SIZE + Darabszam * (new PacketIndexTablaElement()).GetSize();
        }

        public int GetSizeFromBytes()
        {
            return BASE_SIZE + Darabszam * (new PacketIndexTablaElement()).GetSizeFromBytes();
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                // The count comes second here, before Index and Verzio, which differs from the
                // property order above.
                bw.Write(_tableSize);
                bw.Write(Darabszam);
                bw.Write(_index);
                bw.Write(_verzio);

                foreach (PacketIndexTablaElement record in _indexes)
                {
                    bw.Write(record.ToBytes());
                }

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A single 2-byte id, written little-endian.
    /// </summary>
    public class PacketIndexTablaElement : TalsaTix.Communications.IPacket
    {
        public const int BASE_SIZE = 2;

        private ushort _kartyaId;

        public PacketIndexTablaElement() { }

        public PacketIndexTablaElement(ushort kartyaId)
        {
            _kartyaId = kartyaId;
        }

        public ushort KartyaId
        {
            get { return _kartyaId; }
        }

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
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(_kartyaId);

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A log entry: type byte, SecOffset byte, then an optional payload whose type depends on the
    /// type byte. DTDatumIdo starts at a base time supplied by the caller and is shifted during
    /// FromBytes.
    /// </summary>
    public class BaseLogPacket : TalsaTix.Communications.IPacket
    {
        public const int BaseSize = 2;

        public byte LogTipus;
        public byte SecOffset;

        private uint _sorszam;
        private DateTime _dtDatumIdo;       // UTC, külsős megjelenítéshez
        private MicroDateTime _uDatumIdo;   // UTC, RFIDReader-en belül
        /// <summary>
        /// Seconds added to every entry's time on top of its own SecOffset.
        /// FileAdatKibontasWithFileId fills it with the SecOffset total of earlier NapValtas
        /// entries.
        /// </summary>
        public int SecOffsetExt = 0;

        public ILog ILog { get; set; }

        public byte[] Adat { get; private set; }

        public uint Sorszam
        {
            get { return _sorszam; }
            set { _sorszam = value; }
        }

        public DateTime DTDatumIdo
        {
            get { return _dtDatumIdo; }
            set { _dtDatumIdo = value; }
        }

        public MicroDateTime UDatumIdo
        {
            get { return _uDatumIdo; }
            set { _uDatumIdo = value; }
        }

        public uint NaploLogFileRekordId { get; set; }

        public BaseLogPacket()
        {
            UDatumIdo = new MicroDateTime();
        }

        /// <summary>
        /// The payload object must exist before FromBytes, because it is read in place after the
        /// 2-byte prefix. dt is only the base time; the offsets are added later.
        /// </summary>
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : this()
        {
            LogTipus = type;
            SecOffsetExt = secOffsetExt;

            switch (LogTipus)
            {
                case (byte)LogTipusok.DEBUG:
                    ILog = new DebugPacket();
                    break;

                case (byte)LogTipusok.ResetCold:
                case (byte)LogTipusok.ResetWarm:
                case (byte)LogTipusok.ResetHandshake:
                    ILog = new PacketResetLog();
                    break;
                case (byte)LogTipusok.DatumIdoBeallit:
                    ILog = new PacketDatumIdo();
                    break;
                case (byte)LogTipusok.RFIDReader4Status:
                    ILog = new RFIDReader4FullStatusPacket();
                    break;
                case (byte)LogTipusok.NemEnged:
                case (byte)LogTipusok.Engedelyezett:
                case (byte)LogTipusok.Tiltott:
                case (byte)LogTipusok.Azonosítatlan:
                case (byte)LogTipusok.NemRegisztraltKartyaCsoport:
                case (byte)LogTipusok.NyitvatartasonKivul:
                    ILog = new PacketKartyaSzam();
                    break;
                case (byte)LogTipusok.GombLenyomva:
                    ILog = new PacketGomb();
                    break;
                // An unknown type leaves ILog null, so only the 2-byte prefix is read and written,
                // and ToString shows an empty Log part.
                default:
                    break;
            }

            _dtDatumIdo = dt;
        }

        public override string ToString()
        {
            return string.Format("LogType:{0}; Index:{1}; UTC:{2}; Log:{3}", LogTipus, Sorszam, UDatumIdo.ToDateTime().ToString("yyyy.MM.dd HH:mm:ss"), ILog != null ? ILog.ToString() : string.Empty);
        }

        /// <summary>
        /// A null ILog gives 2, otherwise the payload size plus 2.
        /// </summary>
        public int GetSize()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        public int GetSizeFromBytes()
        {
            if (ILog != null)
                return ILog.GetSize() + BaseSize;
            else
                return BaseSize;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(this.GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(stream);

                bw.Write(LogTipus);
                bw.Write(SecOffset);
                
                if(ILog!=null)
                    bw.Write(ILog.ToBytes());

                bw.Flush();
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// The length check covers only the 2-byte prefix; the payload's size is not checked here.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < BaseSize)
                throw new TalsaTix.Communications.PacketException("A 'data' mérete túl kicsi.");

            this.Adat = data;

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                TalsaTix.Communications.Packets.ReadFromReader(br, ref LogTipus);
                TalsaTix.Communications.Packets.ReadFromReader(br, ref SecOffset);

                // Adds to the current value, so each call shifts the time again. Example: base
                // 08:00:00, SecOffset 30 and SecOffsetExt 3600 give 09:00:30. SecOffset is a byte,
                // so one entry adds at most 255 seconds on its own.
                DTDatumIdo = DTDatumIdo.AddSeconds(SecOffset + SecOffsetExt);
                // UDatumIdo is rebuilt from the shifted time, so ToString, which formats
                // UDatumIdo, shows the shifted time.
                UDatumIdo = new MicroDateTime(DTDatumIdo);

                // The payload is read from the same reader, so it starts right after the 2-byte
                // prefix.
                if (ILog != null)
                    TalsaTix.Communications.Packets.ReadFromReader(br, ILog);
            }
        }
    }
}
