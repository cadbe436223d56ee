/*
 * Holds the decoded status of a patrol unit for display: three bit masks (state, error, alarm),
 * plus GSM, battery, GPS, odometer, last-movement time and a file count, each exposed as a
 * property that raises change notifications. Data arrives by three paths: FromBytes reads the
 * binary layout that ToBytes writes, RefreshFromFullStatusPacket copies from a
 * PatrolFullStatusPacket, and Refresh copies from another instance of this class. Each path sets a
 * mask first and then calls the matching _refresh method, which splits the mask into individual
 * boolean flags, so the flags are current only after that call. The error text is built from those
 * flags, so building it must follow _refreshError.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Patrol
{
    public class PatrolDisplayStatusBasePacket: AStatusBasePacket, IGPS
    {
        #region Tagok
        /// <summary>
        /// Smallest byte count FromBytes accepts, returned by GetSizeFromBytes. Size holds the same
        /// 46 and is used by GetSize, so ToBytes starts its stream with that capacity.
        /// </summary>
        public static int MinSize = 46;
        public static int Size = 46;

        /// <summary>
        /// State bit mask; _refreshAllapot reads bits 0 to 7 of it, in order, into IsTap through
        /// IsWatchdogJelzes.
        /// </summary>
        private uint _allapot; 
        /// <summary>
        /// Alarm bit mask; _refreshRiasztas reads bits 0 to 3 of it into IsMozgasRiasztas,
        /// IsTapfeszultsegMegvaltozottRiasztas, IsHivasRiasztas and IsPanikRiasztas.
        /// </summary>
        private uint _riasztas; 
        /// <summary>
        /// The seven error flags from here to _isFlashHiba are decoded from the base class's _error
        /// mask by _refreshError, not from a field of this class.
        /// </summary>
        private bool _isGSzenzorHiba; 
        private bool _isRTCHiba; 
        private bool _isSDHiba; 
        private bool _isW1HomeroHiba; 
        private bool _isGPSHiba; 
        private bool _isGSMHiba;
        private bool _isFlashHiba;
        private bool _isMozgasRiasztas;
        private bool _isTapfeszultsegMegvaltozottRiasztas;
        private bool _isHivasRiasztas;
        private bool _isPanikRiasztas;
        private bool _isTap;
        private bool _isGSMTap; 
        private bool _isGSMKapcsolat;
        private bool _isGPRSKapcsolat;
        private bool _isGPSValos;
        private bool _isRFIDBekapcsolva;
        private bool _isMozgas;
        private bool _isWatchdogJelzes; 
        private byte _gsmTereroSzazalek;
        private byte _akkuSzintSzazalek;
        private byte _gpsSebessegKMH;
        private byte _gpsMuholdakSzama;
        private double _gpsSzelesseg;
        private double _gpsHosszusag;
        private uint _kilometerora;
        /// <summary>
        /// Starts at DateTime.MinValue; RefreshFromFullStatusPacket only ever moves it to a later
        /// time, while FromBytes and Refresh overwrite it outright.
        /// </summary>
        private DateTime _dtUtolsoMozgas;        
        private uint _maxFileSzam; 
        #endregion

        #region Konstruktorok
        /// <summary>
        /// Leaves every value at its default: masks zero, flags false, numbers zero and
        /// DTUtolsoMozgas at DateTime.MinValue.
        /// </summary>
        public PatrolDisplayStatusBasePacket()
            : base()
        {

        }

        /// <summary>
        /// Because a new instance's DTUtolsoMozgas is DateTime.MinValue, any later server time
        /// passes the forward-only check in RefreshFromFullStatusPacket, so the last movement time
        /// becomes now whenever pfsp reports a movement alarm.
        /// </summary>
        public PatrolDisplayStatusBasePacket(PatrolFullStatusPacket pfsp)
            :this()
        {
            RefreshFromFullStatusPacket(DateTimeServer.Instance.DTNow, pfsp);
        }
        #endregion

        #region Public
        /// <summary>
        /// Őrszolgálati egység állapota
        /// </summary>
        public uint Allapot 
        { 
            get { return _allapot; }
            set
            {
                if (_allapot != value)
                {
                    _allapot = value;
                    OnPropertyChanged("Allapot");
                }

                // Raised even when the value is unchanged, so bound views re-read the bit string
                // on every assignment, including repeated refreshes with the same mask.
                OnPropertyChanged("AllapotBitString");
            }
        }

        public string AllapotBitString
        {
            get
            {
                // Binary form padded to at least 8 digits, one per decoded state bit; for example,
                // 5 gives 00000101. Values above 255 give longer strings, because PadLeft never
                // truncates.
                return Convert.ToString(_allapot, 2).PadLeft(8, '0');
            }
        }

        /// <summary>
        /// Őrszolgálati egység riasztása
        /// </summary>
        public uint Riasztas 
        { 
            get { return _riasztas; }
            set
            {
                if (_riasztas != value )
                {
                    _riasztas = value;
                    OnPropertyChanged("Riasztas");
                }

                // Raised on every assignment, as with AllapotBitString, so the text is re-read
                // even when the mask repeats.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        public string RiasztasBitString
        {
            get
            {
                // Padded to at least 9 digits; for example, 5 gives 000000101. Only bits 0 to 3
                // are turned into flags.
                return Convert.ToString(_riasztas, 2).PadLeft(9, '0');
            }
        }

        /// <summary>
        /// G szenzor hiba?
        /// </summary>
        public bool IsGSzenzorHiba
        {
            get
            {
                return _isGSzenzorHiba;
            }
            set
            {
                if (_isGSzenzorHiba != value)
                {
                    _isGSzenzorHiba = value;
                    OnPropertyChanged("IsGSzenzorHiba");
                }
            }
        }

        /// <summary>
        /// RTC hiba?
        /// </summary>
        public bool IsRTCHiba
        {
            get
            {
                return _isRTCHiba;
            }
            set
            {
                if (_isRTCHiba != value)
                {
                    _isRTCHiba = value;
                    OnPropertyChanged("IsRTCHiba");
                }
            }
        }

        /// <summary>
        /// SD hiba?
        /// </summary>
        public bool IsSDHiba
        {
            get
            {
                return _isSDHiba;
            }
            set
            {
                if (_isSDHiba != value)
                {
                    _isSDHiba = value;
                    OnPropertyChanged("IsSDHiba");
                }
            }
        }

        /// <summary>
        /// W1 Hőmérő hiba?
        /// </summary>
        public bool IsW1HomeroHiba
        {
            get
            {
                return _isW1HomeroHiba;
            }
            set
            {
                if (_isW1HomeroHiba != value)
                {
                    _isW1HomeroHiba = value;
                    OnPropertyChanged("IsW1HomeroHiba");
                }
            }
        }

        /// <summary>
        /// GPS hiba?
        /// </summary>
        public bool IsGPSHiba
        {
            get
            {
                return _isGPSHiba;
            }
            set
            {
                if (_isGPSHiba != value)
                {
                    _isGPSHiba = value;
                    OnPropertyChanged("IsGPSHiba");
                }
            }
        }

        /// <summary>
        /// GSM hiba?
        /// </summary>
        public bool IsGSMHiba
        {
            get
            {
                return _isGSMHiba;
            }
            set
            {
                if (_isGSMHiba != value)
                {
                    _isGSMHiba = value;
                    OnPropertyChanged("IsGSMHiba");
                }
            }
        }

        /// <summary>
        /// Flash hiba?
        /// </summary>
        public bool IsFlashHiba
        {
            get
            {
                return _isFlashHiba;
            }
            set
            {
                if (_isFlashHiba != value)
                {
                    _isFlashHiba = value;
                    OnPropertyChanged("IsFlashHiba");
                }
            }
        }

        public bool IsMozgasRiasztas
        {
            get
            {
                return _isMozgasRiasztas;
            }
            set
            {
                if (_isMozgasRiasztas != value)
                {
                    _isMozgasRiasztas = value;
                    OnPropertyChanged("IsMozgasRiasztas");
                }
            }
        }

        public bool IsTapfeszultsegMegvaltozottRiasztas
        {
            get
            {
                return _isTapfeszultsegMegvaltozottRiasztas;
            }
            set
            {
                if (_isTapfeszultsegMegvaltozottRiasztas != value)
                {
                    _isTapfeszultsegMegvaltozottRiasztas = value;
                    OnPropertyChanged("IsTapfeszultsegMegvaltozottRiasztas");
                }
            }
        }

        /// <summary>
        /// Hivás riasztása?
        /// </summary>
        public bool IsHivasRiasztas
        {
            get
            {
                return _isHivasRiasztas;
            }
            set
            {
                if (_isHivasRiasztas != value)
                {
                    _isHivasRiasztas = value;
                    OnPropertyChanged("IsHivasRiasztas");
                }
            }
        }

        /// <summary>
        /// Pánik riasztás?
        /// </summary>
        public bool IsPanikRiasztas
        {
            get
            {
                return _isPanikRiasztas;
            }
            set
            {
                if (_isPanikRiasztas != value)
                {
                    _isPanikRiasztas = value;
                    OnPropertyChanged("IsPanikRiasztas");
                }
            }
        }

        /// <summary>
        /// Van tap feszültség?
        /// </summary>
        public bool IsTap
        {
            get
            {
                return _isTap;
            }
            set
            {
                if (_isTap != value)
                {
                    _isTap = value;
                    OnPropertyChanged("IsTap");
                }
            }
        }

        /// <summary>
        /// GSM tap van?
        /// </summary>
        public bool IsGSMTap
        {
            get
            {
                return _isGSMTap;
            }
            set
            {
                if (_isGSMTap != value)
                {
                    _isGSMTap = value;
                    OnPropertyChanged("IsGSMTap");
                }
            }
        }

        /// <summary>
        /// GSM kapcsolat?
        /// </summary>
        public bool IsGSMKapcsolat
        {
            get
            {
                return _isGSMKapcsolat;
            }
            set
            {
                if (_isGSMKapcsolat != value)
                {
                    _isGSMKapcsolat = value;
                    OnPropertyChanged("IsGSMKapcsolat");
                }
            }
        }

        /// <summary>
        /// GPRS kapcsolat?
        /// </summary>
        public bool IsGPRSKapcsolat
        {
            get
            {
                return _isGPRSKapcsolat;
            }
            set
            {
                if (_isGPRSKapcsolat != value)
                {
                    _isGPRSKapcsolat = value;
                    OnPropertyChanged("IsGPRSKapcsolat");
                }
            }
        }

        /// <summary>
        /// GPS valós adat?
        /// </summary>
        public bool IsGPSValos
        {
            get
            {
                return _isGPSValos;
            }
            set
            {
                if (_isGPSValos != value)
                {
                    _isGPSValos = value;
                    OnPropertyChanged("IsGPSValos");
                }
            }
        }

        /// <summary>
        /// GPS válos string
        /// </summary>
        public string IsGPSValosString
        {
            get
            {
                return IsGPSValos ? "Érvényes" : "Érvénytelen";
            }
        }

        /// <summary>
        /// RFID olvasó be van kapcsolva?
        /// </summary>
        public bool IsRFIDBekapcsolva
        {
            get
            {
                return _isRFIDBekapcsolva;
            }
            set
            {
                if (_isRFIDBekapcsolva != value)
                {
                    _isRFIDBekapcsolva = value;
                    OnPropertyChanged("IsRFIDBekapcsolva");
                }
            }
        }

        /// <summary>
        /// Van mozgás?
        /// </summary>
        public bool IsMozgas
        {
            get
            {
                return _isMozgas;
            }
            set
            {
                if (_isMozgas != value)
                {
                    _isMozgas = value;
                    OnPropertyChanged("IsMozgas");
                }
            }
        }

        /// <summary>
        /// Watchdog jelzés?
        /// </summary>
        public bool IsWatchdogJelzes
        {
            get
            {
                return _isWatchdogJelzes;
            }
            set
            {
                if (_isWatchdogJelzes != value)
                {
                    _isWatchdogJelzes = value;
                    OnPropertyChanged("IsWatchdogJelzes");
                }
            }
        }

        public byte GSMTereroSzazalek
        {
            get { return _gsmTereroSzazalek; }
            set 
            { 
                if (_gsmTereroSzazalek != value)
                {
                    _gsmTereroSzazalek = value; 
                    OnPropertyChanged("GSMTereroSzazalek");
                }
            }
        }

        public byte AkkuSzintSzazalek
        {
            get { return _akkuSzintSzazalek; }
            set 
            { 
                if (_akkuSzintSzazalek != value)
                {
                    _akkuSzintSzazalek = value; 
                    OnPropertyChanged("AkkuSzintSzazalek");
                }
            }
        }

        public byte GPSSebessegKMH
        {
            get { return _gpsSebessegKMH; }
            set 
            { 
                if (_gpsSebessegKMH != value)
                {
                    _gpsSebessegKMH = value; 
                    OnPropertyChanged("GPSSebessegKMH");
                }
            }
        }

        public byte GPSMuholdakSzama
        {
            get { return _gpsMuholdakSzama; }
            set 
            { 
                if (_gpsMuholdakSzama != value)
                {
                    _gpsMuholdakSzama = value; 
                    OnPropertyChanged("GPSMuholdakSzama");
                }
            }
        }

        public double GPSSzelesseg
        {
            get { return _gpsSzelesseg; }
            set 
            { 
                if (_gpsSzelesseg != value)
                {
                    _gpsSzelesseg = value; 
                    OnPropertyChanged("GPSSzelesseg");
                    // The direction letter depends only on the sign, so it is announced together
                    // with the value.
                    OnPropertyChanged("GPSSzelessegiIrany");
                }
            }
        }

        public double GPSHosszusag
        {
            get { return _gpsHosszusag; }
            set 
            {
                if (_gpsHosszusag != value)
                {
                    _gpsHosszusag = value; 
                    OnPropertyChanged("GPSHosszusag");
                    // Same pairing as latitude: the east/west letter follows the sign of this
                    // value.
                    OnPropertyChanged("GPSHosszusagiIrany");
                }
            }
        }

        public string GPSSzelessegiIrany
        {
            get 
            {
                // Negative latitude gives D, while zero or positive gives É; for example, -33.9
                // gives D and 0 gives É.
                if (GPSSzelesseg < 0)
                {
                    return "D";
                }

                return "É";
            }
        }

        public string GPSHosszusagiIrany
        {
            get 
            {
                // Negative longitude gives Ny, while zero or positive gives K; for example, -0.1
                // gives Ny.
                if (GPSHosszusag < 0)
                {
                    return "Ny";
                }

                return "K";
            }
        }

        public string GPSSzelessegString
        {
            get
            {
                // Formatted with the current culture, so the decimal separator may be a comma
                // rather than a dot.
                return GPSSzelesseg.ToString();
            }
        }

        public string GPSHosszusagString
        {
            get
            {
                return GPSHosszusag.ToString();
            }
        }

        public string GPSSzelessegStringJS
        {
            get
            {
                // Turns a comma decimal separator into a dot, so 47,5 becomes 47.5; text that
                // already uses a dot passes through unchanged.
                return GPSSzelessegString.Replace(",", ".");
            }
        }

        public string GPSHosszusagStringJS
        {
            get
            {
                return GPSHosszusagString.Replace(",", ".");
            }
        }

        public uint Kilometerora
        {
            get { return _kilometerora; }
            set
            {
                if (_kilometerora != value)
                {
                    _kilometerora = value;
                    OnPropertyChanged("Kilometerora");
                    // KilometeroraKM is computed from this value, so it is announced as changed
                    // too.
                    OnPropertyChanged("KilometeroraKM");
                }
            }
        }

        public double KilometeroraKM
        {
            get
            {
                // Dividing by 1000.0 rather than 1000 keeps the fraction: 12345 gives 12.345
                // instead of 12.
                return Kilometerora / 1000.0;
            }
        }

        public DateTime DTUtolsoMozgas
        {
            get { return _dtUtolsoMozgas; }
            set
            {
                if (_dtUtolsoMozgas != value)
                {
                    _dtUtolsoMozgas = value;
                    OnPropertyChanged("DTUtolsoMozgas");
                    OnPropertyChanged("DTUtolsoMozgasString");
                }
            }
        }

        public string DTUtolsoMozgasString
        {
            get
            {
                // Fixed pattern with a four-digit year, dot-separated date and 24-hour time with
                // seconds; DateTime.MinValue formats as year 0001.
                return DTUtolsoMozgas.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }

        public uint MaxFileSzam
        {
            get { return _maxFileSzam; }
            set {
                if (_maxFileSzam != value)
                {
                    _maxFileSzam = value;
                    OnPropertyChanged("MaxFileSzam");
                }
            }
        }
        #endregion

        #region Metódusok
        private void _refreshRiasztas()
        {
            // Each flag is true when its bit is set; for example, Riasztas 5 (binary 101) sets
            // IsMozgasRiasztas and IsHivasRiasztas and clears the other two. The setters notify
            // only for flags that actually change.
            IsMozgasRiasztas = ((_riasztas & (1 << 0)) > 0);
            IsTapfeszultsegMegvaltozottRiasztas = ((_riasztas & (1 << 1)) > 0);
            IsHivasRiasztas = ((_riasztas & (1 << 2)) > 0);
            IsPanikRiasztas = ((_riasztas & (1 << 3)) > 0);
        }
        
        private void _refreshError()
        {
            // Bits 0 to 6 of the base class's _error map in order onto the seven error flags, and
            // higher bits are not looked at. _setErrorString reads these flags, so this must run
            // before it.
            IsGSzenzorHiba = ((_error & (1 << 0)) > 0);
            IsRTCHiba = ((_error & (1 << 1)) > 0);
            IsSDHiba = ((_error & (1 << 2)) > 0);
            IsW1HomeroHiba = ((_error & (1 << 3)) > 0);
            IsGPSHiba = ((_error & (1 << 4)) > 0);
            IsGSMHiba = ((_error & (1 << 5)) > 0);
            IsFlashHiba = ((_error & (1 << 6)) > 0);
        }

        private void _refreshAllapot()
        {
            // Bits 0 to 7 map in order; for example, 0x11 (binary 10001) sets IsTap and IsGPSValos
            // and clears the other six flags.
            IsTap = ((_allapot & (1 << 0)) > 0);
            IsGSMTap = ((_allapot & (1 << 1)) > 0);
            IsGSMKapcsolat = ((_allapot & (1 << 2)) > 0);
            IsGPRSKapcsolat = ((_allapot & (1 << 3)) > 0);
            IsGPSValos = ((_allapot & (1 << 4)) > 0);
            IsRFIDBekapcsolva = ((_allapot & (1 << 5)) > 0);
            IsMozgas = ((_allapot & (1 << 6)) > 0);
            IsWatchdogJelzes = ((_allapot & (1 << 7)) > 0);
        }

        /// <summary>
        /// Copies from another display packet. The cast throws InvalidCastException for any other
        /// AStatusBasePacket subtype, and a null s fails at the first read. Each mask is assigned
        /// through its property and then decoded into flags, so listeners see only the values that
        /// differ.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            PatrolDisplayStatusBasePacket pdsbp = (PatrolDisplayStatusBasePacket)s;

            Allapot = pdsbp.Allapot;
            _refreshAllapot();

            Error = pdsbp.Error;
            _refreshError();
            // The text is taken from the source as it is rather than rebuilt with _setErrorString.
            ErrorString = pdsbp.ErrorString;

            Riasztas = pdsbp.Riasztas;
            _refreshRiasztas();

            GSMTereroSzazalek = pdsbp.GSMTereroSzazalek;
            AkkuSzintSzazalek = pdsbp.AkkuSzintSzazalek;
            GPSSebessegKMH = pdsbp.GPSSebessegKMH;

            GPSSzelesseg = pdsbp.GPSSzelesseg;
            GPSHosszusag = pdsbp.GPSHosszusag;

            GPSMuholdakSzama = pdsbp.GPSMuholdakSzama;
            Kilometerora = pdsbp.Kilometerora;
            DTUtolsoMozgas = pdsbp.DTUtolsoMozgas;
            MaxFileSzam = pdsbp.MaxFileSzam;
        }

        /// <summary>
        /// Creates a fresh instance and runs Refresh on it with this as the source, so the copy
        /// holds every value that Refresh assigns.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            PatrolDisplayStatusBasePacket pdspCopy = new PatrolDisplayStatusBasePacket();
            pdspCopy.Refresh(this);

            return pdspCopy;
        }

        /// <summary>
        /// Takes the live values from a full status packet; dt is the time to record as the last
        /// movement. Kilometerora and MaxFileSzam are not assigned here and keep their previous
        /// values.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(DateTime dt, PatrolFullStatusPacket sbp)
        {
            Allapot = sbp.Allapot;
            _refreshAllapot();

            Error = sbp.Error;
            _refreshError();
            // Builds the text from the flags that _refreshError has just set, so the two calls
            // must stay in this order.
            _setErrorString();

            Riasztas = sbp.Riasztas;
            _refreshRiasztas();

            GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            AkkuSzintSzazalek = sbp.AkkuSzintSzazalek;
            GPSSebessegKMH = sbp.GPSSebessegKMH;

            // The full packet's Double variants supply the coordinates, matching the double fields
            // here.
            GPSSzelesseg = sbp.GPSSzelessegDouble;
            GPSHosszusag = sbp.GPSHosszusagDouble;

            GPSMuholdakSzama = sbp.GPSMuholdakSzama;

            // The last movement time only moves forward, and only on a movement alarm read from
            // sbp, not from this object's own flag. For example, with DTUtolsoMozgas at 10:00 and
            // dt at 10:05, an alarm sets 10:05; with no alarm, or with dt at 09:55, it stays at
            // 10:00.
            if (DTUtolsoMozgas < dt)
            {
                if (sbp.IsMozgasRiasztas)
                {
                    DTUtolsoMozgas = dt;
                }
            }
        }

        /// <summary>
        /// Returns the base Error mask without change; the individual bits are decoded into flags
        /// only by _refreshError.
        /// </summary>
        public override uint GetError()
        {
            return Error;
        }

        /// <summary>
        /// Appends one line per set error flag, in bit order, then strips the final newline that
        /// AppendLine added. For example, GPS and GSM errors give "GPS hiba", a newline and "GSM
        /// hiba"; no set flags give an empty string.
        /// </summary>
        private void _setErrorString()
        {
            StringBuilder sb = new StringBuilder();

            if (IsGSzenzorHiba) sb.AppendLine("G szenzor hiba");
            if (IsRTCHiba) sb.AppendLine("RTC hiba");
            if (IsSDHiba) sb.AppendLine("SD hiba");
            if (IsW1HomeroHiba) sb.AppendLine("W1 hőmérő hiba");
            if (IsGPSHiba) sb.AppendLine("GPS hiba");
            if (IsGSMHiba) sb.AppendLine("GSM hiba");
            if (IsFlashHiba) sb.AppendLine("Flash hiba");

            ErrorString = sb.ToString();

            // Trimmed only when something was appended, since an empty string has no trailing
            // newline to remove.
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - Environment.NewLine.Length);
        }

        #region IPacket
        public override int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// FromBytes uses this as the fewest bytes it accepts before it starts reading.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return MinSize;
        }

        public override byte[] ToBytes()
        {
            // The capacity starts at Size, and the stream grows if more bytes are written.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // The order of the writes here defines the layout and must match the reads in
                // FromBytes one for one: state, error, alarm, three single bytes, two doubles, the
                // satellite count, odometer, movement time and file count.
                writer.Write(Allapot);
                writer.Write(Error);
                writer.Write(Riasztas);
                writer.Write(GSMTereroSzazalek);
                writer.Write(AkkuSzintSzazalek);
                writer.Write(GPSSebessegKMH);
                writer.Write(GPSSzelesseg);
                writer.Write(GPSHosszusag);
                writer.Write(GPSMuholdakSzama);
                writer.Write(Kilometerora);
                // The time is written through MicroDateTime, and FromBytes reads it back through
                // the same type.
                writer.Write(new MicroDateTime(DTUtolsoMozgas).ToBytes());
                writer.Write(MaxFileSzam);
                writer.Flush();

                // GetBuffer hands back the stream's internal array directly, and that array's
                // length is the stream's capacity.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Reads the layout written by ToBytes into the backing fields, then decodes the masks into
        /// flags and rebuilds the error text.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int iSize = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input shorter than MinSize is rejected before any reading starts; longer input
            // passes this check.
            if (data.Length < iSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);
                // Reading by ref into the backing fields bypasses the setters, so the masks,
                // numbers and coordinates read here raise no change notifications.
                Packets.ReadFromReader(reader, ref _allapot);
                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _riasztas);
                Packets.ReadFromReader(reader, ref _gsmTereroSzazalek);
                Packets.ReadFromReader(reader, ref _akkuSzintSzazalek);
                Packets.ReadFromReader(reader, ref _gpsSebessegKMH);
                Packets.ReadFromReader(reader, ref _gpsSzelesseg);
                Packets.ReadFromReader(reader, ref _gpsHosszusag);
                Packets.ReadFromReader(reader, ref _gpsMuholdakSzama);
                Packets.ReadFromReader(reader, ref _kilometerora);

                MicroDateTime mdt = new MicroDateTime();
                Packets.ReadFromReaderCheckLength(reader, mdt);
                // Assigned through the property, so unlike the fields read above it raises change
                // notifications.
                DTUtolsoMozgas = mdt.ToDateTime();
                
                Packets.ReadFromReader(reader, ref _maxFileSzam);
                // The masks went straight into the fields, so the flags and the error text are
                // derived here. _setErrorString must come after _refreshError.
                _refreshAllapot();
                _refreshError();
                _refreshRiasztas();
                _setErrorString();
            }
        }
        #endregion
        #endregion
    }
}
