/*
 * Models one card transaction for binding, as notifying properties, many of them paired with a
 * display string that the DateTime or TimeSpan setter derives. Rows from a query fill an instance
 * through the SetXFromRow methods, which the DataRow constructor calls in a fixed order. Refresh
 * copies another instance field by field, Copy builds on Refresh, and RefreshIdotartam derives the
 * duration from the start and end times. CreateTranzakcioListMozgasJogcimmel takes a list of such
 * transactions and inserts, after each exit carrying a movement reason, a synthetic Event
 * transaction that covers the time until the next one starts.
 */
using System;
using System.Collections.Generic;
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Media;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One card transaction: an entry/exit pair with start and end records, a duration and movement
    /// reason fields, raised as property change notifications for binding.
    /// </summary>
    public class DBTranzakcio : EntityBase
    {
        /// <summary>
        /// Database identity. The DataRow constructor does not fill it, so it stays 0 unless
        /// SetIdFromRow or Refresh sets it.
        /// </summary>
        private int _id;

        /// <summary>
        /// Entry identifier, parsed strictly from BELEPESI_AZONOSITO by the DataRow constructor.
        /// </summary>
        private uint _belepesiAzonosito;
        private DBKartya _kartya;
        private DBZona _belepesiZona;

        /// <summary>
        /// Raw state code as read from ALLAPOT. The constructor does not set
        /// _tranzakcioAllapotString, so it is null until SetAllapotFromRow or Refresh fills it.
        /// </summary>
        private int _tranzakcioAllapot;
        private string _tranzakcioAllapotString;

        private int _kezdoRekordId;
        private DateTime _kezdoDatumIdo;
        /// <summary>
        /// Each ...String field mirrors the DateTime above it in yyyy.MM.dd HH:mm:ss form, or holds
        /// empty text for DateTime.MinValue. The DateTime setter keeps it current, but the string
        /// can also be set on its own.
        /// </summary>
        private string _kezdoDatumIdoString;

        private int _vegRekordId;
        private DateTime _vegDatumIdo;
        private string _vegDatumIdoString;

        /// <summary>
        /// Entry and exit times are kept apart from the record start and end times. Follow-up
        /// periods copy the source exit time into BelepesDatumIdo and the source record end into
        /// KezdoDatumIdo.
        /// </summary>
        private DateTime _belepesDatumIdo;
        private string _belepesDatumIdoString;

        private DateTime _kilepesDatumIdo;
        private string _kilepesDatumIdoString;

        private TimeSpan _idotartam;
        /// <summary>
        /// Display form of _idotartam, produced by the Idotartam setter.
        /// </summary>
        private string _idotartamString;

        /// <summary>
        /// Reason recorded for the exit of this transaction. CreateTranzakcioListMozgasJogcimmel
        /// reads it to decide whether a follow-up Event period is added.
        /// </summary>
        private short _kilepesMozgasJogcimId;
        private string _kilepesMozgasJogcimNev;
        private int _kilepesMozgasJogcimSzin;

        /// <summary>
        /// Reason of the period the row itself represents. For a synthetic Event period it is
        /// copied from the exit reason of the source transaction.
        /// </summary>
        private short _mozgasJogcimId;
        private string _mozgasJogcimNev;
        private int _mozgasJogcimSzin;
        /// <summary>
        /// Kept separately from _mozgasJogcimSzin: setting the color code does not change the
        /// brush, which the constructor sets to green.
        /// </summary>
        private Brush _mozgasJogcimBrush;

        #region Contructor
        /// <summary>
        /// Every DateTime starts at DateTime.MinValue, which the date setters and RefreshIdotartam
        /// treat as "not set" and show as an empty string.
        /// </summary>
        public DBTranzakcio()
        {
            this.Id = 0;

            // Kartya and BelepesiZona are never null after construction, so the row setters can
            // write into their members directly.
            this.Kartya = new DBKartya();
            this.BelepesiZona = new DBZona();

            // A zero span makes the Idotartam setter produce empty text, so this line and the next
            // both leave IdotartamString empty.
            this.Idotartam = new TimeSpan();
            this.IdotartamString = "";

            // Each MinValue assignment runs the setter, which sets the matching display string to
            // empty text. The field already holds MinValue by default, so no DateTime notification
            // is raised.
            this.BelepesDatumIdo = DateTime.MinValue;

            this.KezdoDatumIdo = DateTime.MinValue;

            this.KilepesDatumIdo = DateTime.MinValue;

            this.VegDatumIdo = DateTime.MinValue;

            // The exit reason name starts as empty text, and the exit reason Id stays 0 from its
            // field default.
            KilepesMozgasJogcimNev = "";

            // A new transaction counts as a plain exit (KILEPES) until something else sets the
            // movement reason.
            this.MozgasJogcimId = DBMozgasJogcim.KILEPES.Id;
            this.MozgasJogcimNev = DBMozgasJogcim.KILEPES.Nev;
            this.MozgasJogcimSzin = DBMozgasJogcim.KILEPES.Szin;
            this.MozgasJogcimBrush = Brushes.Green;
        }
        /// <summary>
        /// Fills only identity, card, guest, the four timestamps and the duration; Id, state and
        /// movement reasons stay at the defaults.
        /// </summary>
        public DBTranzakcio(DataRow dr)
            : this()
        {
            // BELEPESI_AZONOSITO, KARTYA_ID and VENDEG_ID are parsed strictly, so a DBNull or
            // non-numeric value in any of them makes this constructor throw. The date and duration
            // columns fall back to defaults instead.
            SetBelepesiAzonositoFromRow(dr);
            SetKartyaFromRow(dr);
            // Runs after SetKartyaFromRow and writes into Kartya.Vendeg, so the row needs a
            // VENDEG_ID column that parses as an integer.
            SetKartyaVendegFromRow(dr);
            SetKezdoDatumIdoFromRow(dr);
            SetVegDatumIdoFromRow(dr);
            SetBelepesDatumIdoFromRow(dr);
            SetKilepesDatumIdoFromRow(dr);
            // Runs after the four dates and takes the stored IDOTARTAM value rather than computing
            // it from KezdoDatumIdo and VegDatumIdo, so the two need not agree.
            SetIdotartamFromRow(dr);
        }

        #endregion

        #region ListHelper
        /// <summary>
        /// Minden mozgás jogcímmel kilépő tranzakció után létrehoz 1 mozgás jogcím tranzakciót
        /// </summary>
        public static List<DBTranzakcio> CreateTranzakcioListMozgasJogcimmel(List<DBTranzakcio> tr, DateTime maxDatumIdo)
        {
            // The output keeps the input order, and each source transaction is followed directly
            // by its synthetic period, if it has one. An empty input gives an empty list, and the
            // input list itself is only read.
            List<DBTranzakcio> o = new List<DBTranzakcio>();
            // Example: A exits with reason X, B is a plain exit, C exits with reason Y. The result
            // is A, A', B, C, C', where A' runs from the end of A to the start of B, and C' from
            // the end of C to maxDatumIdo.
            for (int i = 0; i < tr.Count; i++)
            {
                DBTranzakcio t = tr[i];
                o.Add(t);
                // Plain exits and exits with no reason get no follow-up period.
                if (t.KilepesMozgasJogcimId != DBMozgasJogcim.KILEPES.Id)
                {
                    if (t.KilepesMozgasJogcimId != DBMozgasJogcim.NINCS_JOGCIM.Id)
                    {
                        // The gap ends where the next transaction starts; the last one in the list
                        // has no successor, so its gap is closed at maxDatumIdo instead.
                        if (i < tr.Count - 1)
                        {
                            DBTranzakcio t2 = new DBTranzakcio();
                            // The card object is shared with the source transaction, not copied.
                            t2.Kartya = t.Kartya;

                            // The follow-up starts at the record and time where the source
                            // transaction ended.
                            t2.KezdoRekordId = t.VegRekordId;

                            t2.BelepesDatumIdo = t.KilepesDatumIdo;
                            // The period takes the exit reason of its source as its own reason, so
                            // it shows that reason's name and color code.
                            t2.MozgasJogcimSzin = t.KilepesMozgasJogcimSzin;
                            t2.MozgasJogcimNev = t.KilepesMozgasJogcimNev;
                            t2.MozgasJogcimId = t.KilepesMozgasJogcimId;

                            t2.KezdoDatumIdo = t.VegDatumIdo;
                            t2.KilepesMozgasJogcimId = t.KilepesMozgasJogcimId;
                            t2.KilepesMozgasJogcimNev = t.KilepesMozgasJogcimNev;

                            // The follow-up is marked as an Event. Its Id, BelepesiAzonosito and
                            // KilepesDatumIdo stay at the constructor defaults, and its brush
                            // stays green.
                            t2.TranzakcioAllapot = (int)TranzakcioAllapotEnum.Event;

                            // Example: exit at 10:00 with a reason and next entry at 10:45 gives a
                            // 45-minute Event period.
                            t2.VegDatumIdo = tr[i + 1].KezdoDatumIdo;

                            // Idotartam stays zero when either end is MinValue, and it can be
                            // negative if the next transaction starts before this one ends.
                            t2.RefreshIdotartam();
                            o.Add(t2);
                        }
                        else
                        {
                            // Fills the same fields as the branch above. Only the end time
                            // differs.
                            DBTranzakcio t2 = new DBTranzakcio();
                            t2.Kartya = t.Kartya;

                            t2.KezdoRekordId = t.VegRekordId;

                            t2.BelepesDatumIdo = t.KilepesDatumIdo;
                            t2.MozgasJogcimSzin = t.KilepesMozgasJogcimSzin;
                            t2.MozgasJogcimNev = t.KilepesMozgasJogcimNev;
                            t2.MozgasJogcimId = t.KilepesMozgasJogcimId;

                            t2.KezdoDatumIdo = t.VegDatumIdo;
                            t2.KilepesMozgasJogcimId = t.KilepesMozgasJogcimId;
                            t2.KilepesMozgasJogcimNev = t.KilepesMozgasJogcimNev;

                            t2.TranzakcioAllapot = (int)TranzakcioAllapotEnum.Event;

                            // Example: the last transaction ends at 16:20 with a reason and
                            // maxDatumIdo is 18:00. That gives a 1 h 40 min period, shown as 01ó
                            // 40p 00mp.
                            t2.VegDatumIdo = maxDatumIdo;

                            t2.RefreshIdotartam();
                            o.Add(t2);
                        }
                    }
                }
            }
            return o;
        }
        #endregion
        #region Set Properties
        /// <summary>
        /// Like the other plain properties below, an unchanged value returns early, so no
        /// PropertyChanged is raised for it.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                if (value == _id) return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public uint BelepesiAzonosito
        {
            get { return _belepesiAzonosito; }
            set
            {
                if (value == _belepesiAzonosito) return;
                _belepesiAzonosito = value;
                OnPropertyChanged("BelepesiAzonosito");
            }
        }


        /// <summary>
        /// Assigning a different card replaces the reference and copies nothing into the old
        /// object. Refresh is what updates the existing card in place.
        /// </summary>
        public DBKartya Kartya
        {
            get { return _kartya; }
            set
            {
                if (value == _kartya) return;
                _kartya = value;
                OnPropertyChanged("Kartya");
            }
        }
        public DBZona BelepesiZona
        {
            get { return _belepesiZona; }
            set
            {
                if (value == _belepesiZona) return;
                _belepesiZona = value;
                OnPropertyChanged("BelepesiZona");
            }
        }

        #region Tranzakció állapot

        public int TranzakcioAllapot
        {
            get { return _tranzakcioAllapot; }
            set
            {
                if (value == _tranzakcioAllapot) return;
                _tranzakcioAllapot = value;
                OnPropertyChanged("TranzakcioAllapot");
            }
        }

        /// <summary>
        /// Not derived from TranzakcioAllapot: setting the code leaves this text as it was.
        /// </summary>
        public string TranzakcioAllapotString
        {
            get { return _tranzakcioAllapotString; }
            set
            {
                if (value == _tranzakcioAllapotString) return;
                _tranzakcioAllapotString = value;
                OnPropertyChanged("TranzakcioAllapotString");
            }
        }

        #endregion
        #region Rekord Kezd Adatok

        public int KezdoRekordId
        {
            get { return _kezdoRekordId; }
            set
            {
                if (value == _kezdoRekordId) return;
                _kezdoRekordId = value;
                OnPropertyChanged("KezdoRekordId");
            }
        }

        public DateTime KezdoDatumIdo
        {
            get { return _kezdoDatumIdo; }
            set
            {
                // Assigning the string first keeps it in step even when the DateTime itself does
                // not change.
                if (value == DateTime.MinValue) KezdoDatumIdoString = "";
                else KezdoDatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_kezdoDatumIdo != value)
                {
                    _kezdoDatumIdo = value;
                    // The notification uses this property's name, and the string setter raises
                    // its own property's name.
                    OnPropertyChanged("KezdoDatumIdo");
                }
            }
        }
        public string KezdoDatumIdoString
        {
            get
            {
                return _kezdoDatumIdoString;
            }
            set
            {
                if (_kezdoDatumIdoString != value)
                {
                    _kezdoDatumIdoString = value;
                    OnPropertyChanged("KezdoDatumIdoString");
                }
            }
        }
        #endregion
        #region Rekord Vég Adatok

        public int VegRekordId
        {
            get { return _vegRekordId; }
            set
            {
                if (value == _vegRekordId) return;
                _vegRekordId = value;
                OnPropertyChanged("VegRekordId");
            }
        }

        public DateTime VegDatumIdo
        {
            get { return _vegDatumIdo; }
            set
            {
                if (value == DateTime.MinValue) VegDatumIdoString = "";
                else VegDatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_vegDatumIdo != value)
                {
                    _vegDatumIdo = value;
                    OnPropertyChanged("VegDatumIdo");
                }
            }
        }
        public string VegDatumIdoString
        {
            get
            {
                return _vegDatumIdoString;
            }
            set
            {
                if (_vegDatumIdoString != value)
                {
                    _vegDatumIdoString = value;
                    OnPropertyChanged("VegDatumIdoString");
                }
            }
        }
        #endregion

        #region Belépés adatok de kevésbé lényegesek

        public DateTime BelepesDatumIdo
        {
            get { return _belepesDatumIdo; }
            set
            {
                if (value == DateTime.MinValue) BelepesDatumIdoString = "";
                else BelepesDatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_belepesDatumIdo != value)
                {
                    _belepesDatumIdo = value;
                    OnPropertyChanged("BelepesDatumIdo");
                }
            }
        }

        public string BelepesDatumIdoString
        {
            get
            {
                return _belepesDatumIdoString;
            }
            set
            {
                if (_belepesDatumIdoString != value)
                {
                    _belepesDatumIdoString = value;
                    OnPropertyChanged("BelepesDatumIdoString");
                }
            }
        }

        #endregion
        #region Kilépés Dátum idõ

        public DateTime KilepesDatumIdo
        {
            get { return _kilepesDatumIdo; }
            set
            {
                if (value == DateTime.MinValue) KilepesDatumIdoString = "";
                else KilepesDatumIdoString = value.ToString("yyyy.MM.dd HH:mm:ss");
                if (_kilepesDatumIdo != value)
                {
                    _kilepesDatumIdo = value;
                    OnPropertyChanged("KilepesDatumIdo");
                }
            }
        }

        public string KilepesDatumIdoString
        {
            get
            {
                return _kilepesDatumIdoString;
            }
            set
            {
                if (_kilepesDatumIdoString != value)
                {
                    _kilepesDatumIdoString = value;
                    OnPropertyChanged("KilepesDatumIdoString");
                }
            }
        }
        #endregion
        #region Idõtartam

        public TimeSpan Idotartam
        {
            get { return _idotartam; }
            set
            {
                // Empty text for zero; days are shown only from 24 hours up, e.g. 1 day 2 h 3 min
                // 4 s gives "01n 02ó 03p 04mp", while 2 h 3 min gives "02ó 03p 00mp".
                if (value.TotalSeconds == 0)
                    IdotartamString = "";
                else if (value.Days > 0)
                {
                    IdotartamString = String.Format("{0:00}n {1:00}ó {2:00}p {3:00}mp", value.Days, value.Hours, value.Minutes, value.Seconds);
                }
                else
                {
                    // A negative span, such as RefreshIdotartam can produce, has Days not above
                    // zero and takes this shorter format.
                    IdotartamString = String.Format("{0:00}ó {1:00}p {2:00}mp", value.Hours, value.Minutes, value.Seconds);
                }
                // The text is set before this check, so it is rewritten even when the span is
                // equal.
                if (_idotartam != value)
                {
                    _idotartam = value;
                    OnPropertyChanged("Idotartam");
                }
            }
        }

        public string IdotartamString
        {
            get { return _idotartamString; }
            set
            {
                if (_idotartamString != value)
                {
                    _idotartamString = value;
                    OnPropertyChanged("IdotartamString");
                }
            }
        }
        #endregion
        #region Kilépés Mozgas Jogcim

        public Int16 KilepesMozgasJogcimId
        {
            get { return _kilepesMozgasJogcimId; }
            set
            {
                if (_kilepesMozgasJogcimId != value)
                {
                    _kilepesMozgasJogcimId = value;
                    OnPropertyChanged("KilepesMozgasJogcimId");
                }
            }
        }

        public string KilepesMozgasJogcimNev
        {
            get { return _kilepesMozgasJogcimNev; }
            set
            {
                if (_kilepesMozgasJogcimNev != value)
                {
                    _kilepesMozgasJogcimNev = value;
                    OnPropertyChanged("KilepesMozgasJogcimNev");
                }
            }
        }


        /// <summary>
        /// CreateTranzakcioListMozgasJogcimmel copies this value into MozgasJogcimSzin of a
        /// follow-up period.
        /// </summary>
        public int KilepesMozgasJogcimSzin
        {
            get { return _kilepesMozgasJogcimSzin; }
            set
            {
                if (_kilepesMozgasJogcimSzin != value)
                {
                    _kilepesMozgasJogcimSzin = value;
                    OnPropertyChanged("KilepesMozgasJogcimSzin");
                }
            }
        }
        #endregion
        #region Mozgás Jogcim

        /// <summary>
        /// Setting the Id does not look up the name or color. The three reason properties stay in
        /// step only because the code assigns them together.
        /// </summary>
        public Int16 MozgasJogcimId
        {
            get { return _mozgasJogcimId; }
            set
            {
                if (_mozgasJogcimId != value)
                {
                    _mozgasJogcimId = value;
                    OnPropertyChanged("MozgasJogcimId");
                }
            }
        }
        public string MozgasJogcimNev
        {
            get { return _mozgasJogcimNev; }
            set
            {
                if (_mozgasJogcimNev != value)
                {
                    _mozgasJogcimNev = value;
                    OnPropertyChanged("MozgasJogcimNev");
                }
            }
        }

        public int MozgasJogcimSzin
        {
            get { return _mozgasJogcimSzin; }
            set
            {
                if (_mozgasJogcimSzin != value)
                {
                    _mozgasJogcimSzin = value;
                    OnPropertyChanged("MozgasJogcimSzin");
                }
            }
        }

        public Brush MozgasJogcimBrush
        {
            get { return _mozgasJogcimBrush; }
            set
            {
                if (_mozgasJogcimBrush != value)
                {
                    _mozgasJogcimBrush = value;
                    OnPropertyChanged("MozgasJogcimBrush");
                }
            }
        }
        #endregion
        #endregion
        #region Functions
        #region Setting Datarow

        public void SetIdFromRow(DataRow dr)
        {
            // Parsing throws when the column is DBNull or not an integer, unlike the GetRowValue
            // reads that fall back to a default.
            this.Id = Int32.Parse(dr["ID"].ToString());
        }

        public void SetBelepesiAzonositoFromRow(DataRow dr)
        {
            // UInt32.Parse rejects empty text, negative numbers and values above UInt32.MaxValue.
            this.BelepesiAzonosito = UInt32.Parse(dr["BELEPESI_AZONOSITO"].ToString());
        }

        public void SetKartyaFromRow(DataRow dr)
        {
            // The card Id must be present and numeric. A missing KARTYA_SZAM becomes 0.
            this.Kartya.Id = Int32.Parse(dr["KARTYA_ID"].ToString());
            this.Kartya.Szam = DataRowValue.GetRowValue(dr, "KARTYA_SZAM", (Int64)0);

        }

        public void SetKartyaVendegFromRow(DataRow dr)
        {
            // Dereferences Kartya.Vendeg, so the card must already carry a guest object. A missing
            // VENDEG_NEV becomes empty text.
            this.Kartya.Vendeg.Id = Int32.Parse(dr["VENDEG_ID"].ToString());
            this.Kartya.Vendeg.Nev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
        }

        public void SetAllapotFromRow(DataRow dr)
        {
            // ALLAPOT is parsed strictly and throws on DBNull or non-numeric text.
            Int32 allapot = Int32.Parse(dr["ALLAPOT"].ToString());

            this.TranzakcioAllapot = allapot;

            // Values in the enum show their name, others show the raw number.
            if (Enum.IsDefined(typeof(TranzakcioAllapotEnum), allapot))
                TranzakcioAllapotString = ((TranzakcioAllapotEnum)allapot).ToString();
            else
                TranzakcioAllapotString = allapot.ToString();
        }

        public void SetIdotartamFromRow(DataRow dr)
        {
            UInt32 Idotartam = DataRowValue.GetRowValue(dr, "IDOTARTAM", (UInt32)0);
            // IDOTARTAM is read as whole seconds; a missing value gives a zero duration.
            this.Idotartam = TimeSpan.FromSeconds(Idotartam);
        }
        public void SetKezdoDatumIdoFromRow(DataRow dr)
        {
            // Each date read maps a missing value to DateTime.MinValue, which the setter turns
            // into empty display text.
            this.KezdoDatumIdo = DataRowValue.GetRowValue(dr, "KEZDO_DATUM_IDO", DateTime.MinValue);
        }
        public void SetVegDatumIdoFromRow(DataRow dr)
        {
            this.VegDatumIdo = DataRowValue.GetRowValue(dr, "VEG_DATUM_IDO", DateTime.MinValue);
        }

        public void SetBelepesDatumIdoFromRow(DataRow dr)
        {
            this.BelepesDatumIdo = DataRowValue.GetRowValue(dr, "BELEPES_DATUM_IDO", DateTime.MinValue);
        }
        public void SetKilepesDatumIdoFromRow(DataRow dr)
        {
            this.KilepesDatumIdo = DataRowValue.GetRowValue(dr, "KILEPES_DATUM_IDO", DateTime.MinValue);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Shows only the Id, which is 0 for rows built by the DataRow constructor and for
        /// synthetic Event periods.
        /// </summary>
        public override string ToString()
        {
            return Id.ToString();
        }
        public string ToStringAll()
        {
            // Reads the state through the field, which is null unless SetAllapotFromRow or Refresh
            // set it; string.Format prints a null argument as empty text. Kartya and Kartya.Vendeg
            // are dereferenced here.
            return string.Format("ID: {0}; Belépési azonosító: {1}; Kártya_id: {2}; Kártya_szám: {3}; Vendég_id: {4};  Vendég_név: {5}; Állapot: {6}; Belépés Dátum idő: {7}; Kilépés Dátum idő: {8}; Időtartam: {9}; ",
                Id.ToString(), BelepesiAzonosito, Kartya.IdString, Kartya.Szam, Kartya.Vendeg.IdString, Kartya.Vendeg.Nev, _tranzakcioAllapotString, BelepesDatumIdoString, KilepesDatumIdoString, IdotartamString);
        }
        #endregion
        #region Refresh
        /// <summary>
        /// Copies every field from e, but Kartya and BelepesiZona are updated in place through
        /// their own Refresh, so this instance keeps its own objects.
        /// </summary>
        public void Refresh(DBTranzakcio e)
        {
            Id = e.Id;
            BelepesiAzonosito = e.BelepesiAzonosito;

            // Passes the card and zone of e to the Refresh of this instance's own objects, so
            // anything bound to them sees the new values.
            Kartya.Refresh(e.Kartya);
            BelepesiZona.Refresh(e.BelepesiZona);

            TranzakcioAllapot = e.TranzakcioAllapot;
            TranzakcioAllapotString = e.TranzakcioAllapotString;

            KezdoRekordId = e.KezdoRekordId;
            // Each DateTime is copied before its string, so the string from e replaces the one the
            // setter derived. A text that was set independently on e survives the copy.
            KezdoDatumIdo = e.KezdoDatumIdo;
            KezdoDatumIdoString = e.KezdoDatumIdoString;

            VegRekordId = e.VegRekordId;
            VegDatumIdo = e.VegDatumIdo;
            VegDatumIdoString = e.VegDatumIdoString;

            // Same order for the duration: IdotartamString ends up equal to that of e, even if it
            // differs from the formatted Idotartam.
            Idotartam = e.Idotartam;
            IdotartamString = e.IdotartamString;

            BelepesDatumIdo = e.BelepesDatumIdo;
            BelepesDatumIdoString = e.BelepesDatumIdoString;

            KilepesDatumIdo = e.KilepesDatumIdo;
            KilepesDatumIdoString = e.KilepesDatumIdoString;

            KilepesMozgasJogcimId = e.KilepesMozgasJogcimId;
            KilepesMozgasJogcimNev = e.KilepesMozgasJogcimNev;
            KilepesMozgasJogcimSzin = e.KilepesMozgasJogcimSzin;

            MozgasJogcimId = e.MozgasJogcimId;
            MozgasJogcimNev = e.MozgasJogcimNev;
            MozgasJogcimSzin = e.MozgasJogcimSzin;
            MozgasJogcimBrush = e.MozgasJogcimBrush;
        }

        #endregion
        #region Copy
        /// <summary>
        /// The copy has its own card and zone objects filled from this one; the Brush reference is
        /// shared.
        /// </summary>
        public DBTranzakcio Copy()
        {
            // The new instance starts from the parameterless constructor defaults, including its
            // own card and zone objects, which Refresh then fills.
            DBTranzakcio element = new DBTranzakcio();
            element.Refresh(this);
            return element;
        }
        #endregion Copy

        #region Calc
        /// <summary>
        /// Leaves the current duration untouched when either end is unset, rather than clearing it.
        /// </summary>
        public void RefreshIdotartam()
        {
            if (KezdoDatumIdo == DateTime.MinValue)
                return;
            if (VegDatumIdo == DateTime.MinValue)
                return;
            // Example: start 08:00:00 and end 09:30:15 give 01:30:15, shown as 01ó 30p 15mp. An
            // end before the start gives a negative span.
            Idotartam = VegDatumIdo - KezdoDatumIdo;
        }
        #endregion

        /// <summary>
        /// True only when both ends are set and the end is strictly after the start; equal times
        /// count as invalid.
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                // Example: start and end both at 10:00:00 give false, and so does a record with
                // either time unset.
                if (KezdoDatumIdo != DateTime.MinValue && VegDatumIdo != DateTime.MinValue && VegDatumIdo > KezdoDatumIdo)
                    return true;
                else
                    return false;
            }
        }
        #endregion Functions



    }
}
