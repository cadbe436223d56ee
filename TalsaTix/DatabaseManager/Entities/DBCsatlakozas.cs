/*
 * Represents one device connection session: connect and disconnect times, each kept both as a
 * DateTime and as a MicroDateTime, plus derived display strings, an online flag and the time spent
 * connected. Setting either DateTime reformats its text and calls _refreshIsOnline, which counts
 * the session as online while the connect time is later than the disconnect time. As an IPacket it
 * serializes only the two MicroDateTime values into a 12-byte payload. FromBytes reads them back
 * in the same order and rebuilds the DateTimes and the online state. The elapsed-time value since
 * the last log entry is guarded by a lock and, when it changes, regenerates a short and a full
 * text form.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.Devices;
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCsatlakozas : EntityBase, IPacket
    {
        private int _id;
        private string _idString;
        private DBDevice _eszkoz;
        private string _ip;
        
        /// <summary>
        /// Each MicroDateTime field mirrors the DateTime beside it. The row setters and FromBytes
        /// keep the two in step, while the UDT properties alone do not touch the DateTime side.
        /// </summary>
        private MicroDateTime _udtCsatlakozas;
        private DateTime _dtCsatlakozas;
        private string _dtCsatlakozasString;
        private MicroDateTime _udtLecsatlakozas;
        private DateTime _dtLecsatlakozas;
        private string _dtLecsatlakozasString;
        private TimeSpan _tsUtolsoNaplotolElteltIdo;
        private string _tsUtolsoNaplotolElteltIdoString;
        private string _tsUtolsoNaplotolElteltIdoStringFull;
        private bool _isOnline;
        private string _isOnlineString;
        private TimeSpan _benttartozkodasiIdo;
        /// <summary>
        /// Guards only TSUtolsoNaplotolElteltIdo, which is read and written under this lock.
        /// </summary>
        private object _lockTSUtolsoNaplotolElteltIdo = new object();
        #region Constructors
        public DBCsatlakozas()
        {
            _lockTSUtolsoNaplotolElteltIdo = new object();
            Eszkoz = new DBDevice();
            UDTCsatlakozas = new MicroDateTime();
            // Writes the backing fields directly instead of using the properties, so
            // _refreshIsOnline and DateTimeServer are not invoked during construction.
            _dtCsatlakozas = DateTime.MinValue;
            UDTLecsatlakozas = new MicroDateTime();
            _dtLecsatlakozas = DateTime.MinValue;
            IP = "";
            TSUtolsoNaplotolElteltIdo = new TimeSpan();
            TSUtolsoNaplotolElteltIdoString = "";
            TSUtolsoNaplotolElteltIdoStringFull = "";
            _benttartozkodasiIdo = new TimeSpan();
            IsOnlineString = "";
            DTCsatlakozasString = "";
            DTLecsatlakozasString = "";
        }

        /// <summary>
        /// DTCsatlakozas is set before DTLecsatlakozas. Until the second call, the disconnect time
        /// is still MinValue, so the intermediate state briefly counts as online.
        /// </summary>
        public DBCsatlakozas(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetEszkozIdFromRow(dr);
            SetEszkozNevFromRow(dr);
            SetDTCsatlakozasFromRow(dr);
            SetDTLecsatlakozasFromRow(dr);
            SetIPFromRow(dr);
        }
        #endregion

        #region Properties
        /// <summary>
        /// IdString is rebuilt on every assignment as "CS" plus the id padded to five digits, e.g.
        /// 42 gives "CS00042". Larger ids simply get more digits, e.g. 123456 gives "CS123456".
        /// </summary>
        public int Id { get { return _id; } set { IdString = string.Format("CS{0}",value.ToString("00000")); if (_id != value) { _id = value; OnPropertyChanged("Id"); } } }

        public string IdString { get { return _idString; } set { if (_idString != value) { _idString = value; OnPropertyChanged("IdString"); } } }

        public DBDevice Eszkoz { get { return _eszkoz; } set { if (_eszkoz != value) { _eszkoz = value; OnPropertyChanged("Eszkoz"); } } }

        public string IP { get { return _ip; } set {if (_ip != value) { _ip = value; OnPropertyChanged("IP"); } } }

        /// <summary>
        /// Raises no change notification and does not update DTCsatlakozas.
        /// </summary>
        public Devices.MicroDateTime UDTCsatlakozas { get { return _udtCsatlakozas; } set { _udtCsatlakozas = value; } }

        /// <summary>
        /// MinValue means unset and yields an empty text. The online state is recomputed on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public DateTime DTCsatlakozas { get { return _dtCsatlakozas; } set { if (value != DateTime.MinValue) DTCsatlakozasString = value.ToString("yyyy.MM.dd HH:mm:ss"); else DTCsatlakozasString = ""; if (_dtCsatlakozas != value) { _dtCsatlakozas = value; OnPropertyChanged("DTCsatlakozas"); } _refreshIsOnline(); } }

        public string DTCsatlakozasString { get { return _dtCsatlakozasString; } set { if (_dtCsatlakozasString != value) { _dtCsatlakozasString = value; OnPropertyChanged("DTCsatlakozasString"); } } }

        public Devices.MicroDateTime UDTLecsatlakozas { get { return _udtLecsatlakozas; } set { _udtLecsatlakozas = value; } }

        public DateTime DTLecsatlakozas { get { return _dtLecsatlakozas; } set { if (value != DateTime.MinValue) DTLecsatlakozasString = value.ToString("yyyy.MM.dd HH:mm:ss"); else DTLecsatlakozasString = ""; if (_dtLecsatlakozas != value) { _dtLecsatlakozas = value; OnPropertyChanged("DTLecsatlakozas"); } _refreshIsOnline(); } }

        public string DTLecsatlakozasString { get { return _dtLecsatlakozasString; } set { if (_dtLecsatlakozasString != value) { _dtLecsatlakozasString = value; OnPropertyChanged("DTLecsatlakozasString"); } } }

        /// <summary>
        /// Picks the text by magnitude. Under one hour it gives minutes:seconds, e.g. 754 s gives
        /// "12:34". Under a day it gives hours and minutes, e.g. 5400 s gives "01ó30p". Under 100
        /// days it gives days and hours, e.g. 3 days 5 hours gives "03n05ó". Beyond that the short
        /// text is "  ∞  ". The texts are regenerated only when the TimeSpan changes.
        /// </summary>
        public TimeSpan TSUtolsoNaplotolElteltIdo { get {lock(_lockTSUtolsoNaplotolElteltIdo){ return _tsUtolsoNaplotolElteltIdo;} } set { lock(_lockTSUtolsoNaplotolElteltIdo){ if (_tsUtolsoNaplotolElteltIdo != value) { _tsUtolsoNaplotolElteltIdo = value; if (_tsUtolsoNaplotolElteltIdo.TotalSeconds < 60 * 60) { TSUtolsoNaplotolElteltIdoString = string.Format("{0:00}:{1:00}", _tsUtolsoNaplotolElteltIdo.Minutes, _tsUtolsoNaplotolElteltIdo.Seconds); TSUtolsoNaplotolElteltIdoStringFull = string.Format("{0:00} perc {1:00} másodperc", _tsUtolsoNaplotolElteltIdo.Minutes, _tsUtolsoNaplotolElteltIdo.Seconds); } else if (_tsUtolsoNaplotolElteltIdo.TotalSeconds < 24 * 60 * 60) { TSUtolsoNaplotolElteltIdoString = string.Format("{0:00}ó{1:00}p", _tsUtolsoNaplotolElteltIdo.Hours, _tsUtolsoNaplotolElteltIdo.Minutes); TSUtolsoNaplotolElteltIdoStringFull = string.Format("{0:00} óra {1:00} perc {2:00 másodperc}", _tsUtolsoNaplotolElteltIdo.Hours, _tsUtolsoNaplotolElteltIdo.Minutes, _tsUtolsoNaplotolElteltIdo.Seconds); } else if (_tsUtolsoNaplotolElteltIdo.TotalSeconds < 24 * 60 * 60 * 100) { TSUtolsoNaplotolElteltIdoString = string.Format("{0:00}n{1:00}ó", _tsUtolsoNaplotolElteltIdo.Days, _tsUtolsoNaplotolElteltIdo.Hours); TSUtolsoNaplotolElteltIdoStringFull = string.Format("{0:00} nap {1:00} óra {2:00} perc {3:00} másodperc", _tsUtolsoNaplotolElteltIdo.Days, _tsUtolsoNaplotolElteltIdo.Hours, _tsUtolsoNaplotolElteltIdo.Minutes, _tsUtolsoNaplotolElteltIdo.Seconds); } else { TSUtolsoNaplotolElteltIdoString = "  ∞  "; TSUtolsoNaplotolElteltIdoStringFull = string.Format("{0:00} nap {1:00} óra {2:00} perc {3:00} másodperc", _tsUtolsoNaplotolElteltIdo.Days, _tsUtolsoNaplotolElteltIdo.Hours, _tsUtolsoNaplotolElteltIdo.Minutes, _tsUtolsoNaplotolElteltIdo.Seconds); } OnPropertyChanged("TSUtolsoNaplotolElteltIdo"); } } }
        }

        public string TSUtolsoNaplotolElteltIdoString
        {
            get { return _tsUtolsoNaplotolElteltIdoString; }
            set
            {
                if (_tsUtolsoNaplotolElteltIdoString != value)
                {
                    _tsUtolsoNaplotolElteltIdoString = value;
                    OnPropertyChanged("TSUtolsoNaplotolElteltIdoString");
                }
            }
        }


        public string TSUtolsoNaplotolElteltIdoStringFull
        {
            get { return _tsUtolsoNaplotolElteltIdoStringFull; }
            set
            {
                if (_tsUtolsoNaplotolElteltIdoStringFull != value)
                {
                    _tsUtolsoNaplotolElteltIdoStringFull = value;
                    OnPropertyChanged("TSUtolsoNaplotolElteltIdoStringFull");
                }
            }
        }

        public bool IsOnline { get { return _isOnline; } set { if (_isOnline != value) { _isOnline = value; OnPropertyChanged("IsOnline"); } } }

        public string IsOnlineString { get { return _isOnlineString; } set { if (_isOnlineString != value) { _isOnlineString = value; OnPropertyChanged("IsOnlineString"); } } }

        public TimeSpan BenttartozkodasiIdo { get { return _benttartozkodasiIdo; } set { if (_benttartozkodasiIdo != value) { _benttartozkodasiIdo = value; OnPropertyChanged("BenttartozkodasiIdo"); } } }

        /// <summary>
        /// True only when both times are set and the disconnect is strictly later than the connect.
        /// </summary>
        public bool IsValid
        { 
        get
            {
                if (DTCsatlakozas != DateTime.MinValue && DTLecsatlakozas != DateTime.MinValue && DTLecsatlakozas > DTCsatlakozas)
                    return true;
                else
                    return false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Online when the connect time is later than the disconnect time. For example, a connect
        /// at 10:00 with the disconnect still at MinValue is online, and the duration runs up to
        /// DateTimeServer's current time. Otherwise the duration is disconnect minus connect, which
        /// is zero when both are MinValue.
        /// </summary>
        private void _refreshIsOnline()
        {
            if (_dtCsatlakozas > _dtLecsatlakozas)
            {
                IsOnline = true;
                IsOnlineString = "Igen";
                BenttartozkodasiIdo = DateTimeServer.Instance.DTNow - DTCsatlakozas;
            }
            else
            {
                IsOnline = false;
                IsOnlineString = "Nem";
                BenttartozkodasiIdo = DTLecsatlakozas - DTCsatlakozas;
            }
        }

        #region Set from row

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetEszkozIdFromRow(DataRow dr)
        {
            // The device id is parsed as uint, so a negative or empty value throws.
            Eszkoz.Id = uint.Parse(dr["ESZKOZ_ID"].ToString());
        }

        public void SetEszkozNevFromRow(DataRow dr)
        {
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public void SetDTCsatlakozasFromRow(DataRow dr)
        {
            // A missing connect time falls back to MinValue, which leaves DTCsatlakozasString
            // empty.
            DTCsatlakozas = DataRowValue.GetRowValue(dr, "CSATLAKOZAS_DATUM_IDO", DateTime.MinValue);
            // Builds the MicroDateTime from the DateTime just set, so both forms agree for
            // row-loaded sessions.
            UDTCsatlakozas = new MicroDateTime(DTCsatlakozas);
        }

        public void SetDTLecsatlakozasFromRow(DataRow dr)
        {
            DTLecsatlakozas = DataRowValue.GetRowValue(dr, "LECSATLAKOZAS_DATUM_IDO", DateTime.MinValue);
            UDTLecsatlakozas = new MicroDateTime(DTLecsatlakozas);
        }

        public void SetIPFromRow(DataRow dr)
        {
            IP = DataRowValue.GetRowValue(dr, "IP", "");
        }

        #endregion

        /// <summary>
        /// The DateTime setters recompute IsOnline and BenttartozkodasiIdo from the copied times.
        /// The last three assignments then overwrite them with the source's stored values. Copying
        /// TSUtolsoNaplotolElteltIdo regenerates both of its texts.
        /// </summary>
        public void Refresh(DBCsatlakozas dbcs)
        {
            Id = dbcs.Id;
            Eszkoz.Refresh(dbcs.Eszkoz);
            IP = dbcs.IP;
            UDTCsatlakozas = dbcs.UDTCsatlakozas;
            DTCsatlakozas = dbcs.DTCsatlakozas;
            UDTLecsatlakozas = dbcs.UDTLecsatlakozas;
            DTLecsatlakozas = dbcs.DTLecsatlakozas;
            TSUtolsoNaplotolElteltIdo = dbcs.TSUtolsoNaplotolElteltIdo;
            IsOnline = dbcs.IsOnline;
            IsOnlineString = dbcs.IsOnlineString;
            BenttartozkodasiIdo = dbcs.BenttartozkodasiIdo;
        }

        public DBCsatlakozas Copy()
        {
            DBCsatlakozas p = new DBCsatlakozas();
            p.Refresh(this);

            return p;
        }

        /// <summary>
        /// A fixed length, used as the MemoryStream capacity in ToBytes and as the minimum input
        /// length in FromBytes.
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
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(UDTCsatlakozas.ToBytes());
                bw.Write(UDTLecsatlakozas.ToBytes());
                bw.Flush();

                // GetBuffer returns the stream's whole internal array rather than a copy trimmed
                // to Length. Its length equals the bytes written only when they total exactly the
                // capacity.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Rejects null or too-short input before reading. The connect time is read first and the
        /// disconnect time second, matching the order ToBytes writes them.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < this.GetSizeFromBytes())
                throw new ArgumentException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                // Reads into the existing MicroDateTime object, then converts it so that the
                // DateTime setter updates the text and online state.
                Packets.ReadFromReader(br, UDTCsatlakozas);
                DTCsatlakozas = UDTCsatlakozas.ToDateTime();
                Packets.ReadFromReader(br, UDTLecsatlakozas);
                DTLecsatlakozas = UDTLecsatlakozas.ToDateTime();

                _refreshIsOnline();
            }
        }
        #endregion
    }
}
