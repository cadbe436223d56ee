/*
 * Holds one record with an Int16 Id, a name, an Int32 Szin value, two daily durations, start and
 * end times and several flags, each exposed as a property that calls OnPropertyChanged from
 * EntityBase when its value changes. The DataRow constructor fills the fields through the public
 * SetXFromRow methods, which read named columns either with a strict Parse or with
 * DataRowValue.GetRowValue and a default. The TimeSpan setters always notify their formatted
 * string companions, and Kezdet and Veg also notify IsEgeszNap, so bound views re-read the derived
 * text even when the value is unchanged. Refresh copies every property from another instance, Copy
 * builds a new instance through Refresh, and two shared static instances are created once in the
 * static constructor.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBMozgasJogcim : EntityBase, IRekord, INev
    {
        /// <summary>
        /// Shared record with Id 0, created once by the static constructor; it is a single mutable
        /// object, so setting any of its properties changes it for every caller that reads
        /// DBMozgasJogcim.KILEPES.
        /// </summary>
        public static DBMozgasJogcim KILEPES;
        public static DBMozgasJogcim NINCS_JOGCIM;

        /// <summary>
        /// Runs once before the type is first used. NapiMunkaido is set to 24 hours, whose Hours
        /// component is 0 because the whole day lands in Days, so NapiMunkaidoString reads 00:00:00
        /// for this record.
        /// </summary>
        static DBMozgasJogcim()
        {
            KILEPES = new DBMozgasJogcim();
            KILEPES.Id = 0;
            KILEPES.Nev = "Kilépés";
            KILEPES.Szin = 8388863;
            KILEPES.IsMaSzamit = true;
            KILEPES.IsHolnaptolSzamit = true;
            KILEPES.IsSystem = true;
            KILEPES.NapiMunkaido = TimeSpan.FromTicks(TimeSpan.TicksPerHour * 24);

            // Only Id, Nev, Szin and IsSystem are set here, so NINCS_JOGCIM keeps its other flags
            // false and its TimeSpan values at zero, which makes IsEgeszNap true for it.
            NINCS_JOGCIM = new DBMozgasJogcim();
            NINCS_JOGCIM.Id = 1;
            NINCS_JOGCIM.Nev = "Nem használt";
            NINCS_JOGCIM.Szin = 0;
            NINCS_JOGCIM.IsSystem = true;
        }

        #region Properties

        private Int16 _id;
        public Int16 Id
        {
            get { return _id; }
            set
            {
                // The setter compares before assigning, so OnPropertyChanged fires only on a real
                // change; every stored property below repeats this pattern.
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private String _nev;
        public String Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        private Int32 _szin;
        public Int32 Szin
        {
            get { return _szin; }
            set
            {
                if (_szin != value)
                {
                    _szin = value;
                    OnPropertyChanged("Szin");
                }
            }
        }

        private TimeSpan _napiMunkaido;
        public TimeSpan NapiMunkaido
        {
            get { return _napiMunkaido; }
            set
            {
                if (_napiMunkaido != value)
                {
                    _napiMunkaido = value;
                    OnPropertyChanged("NapiMunkaido");
                }
                // This is raised outside the change check, so every assignment, even of the same
                // value, tells bindings to re-read NapiMunkaidoString.
                OnPropertyChanged("NapiMunkaidoString");
            }
        }
        /// <summary>
        /// Only the Hours, Minutes and Seconds components are formatted, so days and fractions of a
        /// second are dropped: 1 day 2:03:04.5 shows as 02:03:04.
        /// </summary>
        public String NapiMunkaidoString { get { return String.Format("{0:00}:{1:00}:{2:00}", NapiMunkaido.Hours, NapiMunkaido.Minutes, NapiMunkaido.Seconds); } }

        private TimeSpan _napiMunkaidoOsszesJogcimmel;
        public TimeSpan NapiMunkaidoOsszesJogcimmel
        {
            get { return _napiMunkaidoOsszesJogcimmel; }
            set
            {
                if (_napiMunkaidoOsszesJogcimmel != value)
                {
                    _napiMunkaidoOsszesJogcimmel = value;
                    OnPropertyChanged("NapiMunkaidoOsszesJogcimmel");
                }
                OnPropertyChanged("NapiMunkaidoOsszesJogcimmelString");
            }
        }
        public String NapiMunkaidoOsszesJogcimmelString { get { return String.Format("{0:00}:{1:00}:{2:00}", NapiMunkaidoOsszesJogcimmel.Hours, NapiMunkaidoOsszesJogcimmel.Minutes, NapiMunkaidoOsszesJogcimmel.Seconds); } }

        private Boolean _isDeleted;
        public Boolean IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    OnPropertyChanged("IsDeleted");
                }
            }
        }

        private TimeSpan _kezdet;
        public TimeSpan Kezdet
        {
            get { return _kezdet; }
            set
            {
                if (_kezdet != value)
                {
                    _kezdet = value;
                    OnPropertyChanged("Kezdet");
                }
                // Kezdet feeds both KezdetString and IsEgeszNap, so both are notified on each
                // assignment.
                OnPropertyChanged("KezdetString");
                OnPropertyChanged("IsEgeszNap");
            }
        }
        public String KezdetString { get { return String.Format("{0:00}:{1:00}:{2:00}", Kezdet.Hours, Kezdet.Minutes, Kezdet.Seconds); } }

        private TimeSpan _veg;
        public TimeSpan Veg
        {
            get { return _veg; }
            set
            {
                if (_veg != value)
                {
                    _veg = value;
                    OnPropertyChanged("Veg");
                }
                OnPropertyChanged("VegString");
                OnPropertyChanged("IsEgeszNap");
            }
        }
        public String VegString { get { return String.Format("{0:00}:{1:00}:{2:00}", Veg.Hours, Veg.Minutes, Veg.Seconds); } }

        /// <summary>
        /// True only when Kezdet and Veg are both exactly zero; any other pair gives false,
        /// including a value left at TimeSpan.MinValue by the row setters.
        /// </summary>
        public Boolean IsEgeszNap { get { if (Kezdet == TimeSpan.Zero && Veg == TimeSpan.Zero) return true; else return false; } }

        private Boolean _isMaSzamit;
        public Boolean IsMaSzamit
        {
            get { return _isMaSzamit; }
            set
            {
                if (_isMaSzamit != value)
                {
                    _isMaSzamit = value;
                    OnPropertyChanged("IsMaSzamit");
                }
            }
        }

        private Boolean _isHolnaptolSzamit;
        public Boolean IsHolnaptolSzamit
        {
            get { return _isHolnaptolSzamit; }
            set
            {
                if (_isHolnaptolSzamit != value)
                {
                    _isHolnaptolSzamit = value;
                    OnPropertyChanged("IsHolnaptolSzamit");
                }
            }
        }

        private Boolean _isSystem;
        public Boolean IsSystem
        {
            get { return _isSystem; }
            set
            {
                if (_isSystem != value)
                {
                    _isSystem = value;
                    OnPropertyChanged("IsSystem");
                }
            }
        }

        private Int64 _verzio;
        public Int64 Verzio
        {
            get { return _verzio; }
            set
            {
                if (value != _verzio)
                {
                    _verzio = value;
                    OnPropertyChanged("Verzio");
                }
            }
        }
        #endregion

        #region Constructors
        public DBMozgasJogcim()
        {
            // Nev starts as an empty string, so ToString returns "" rather than null on a new
            // instance.
            Nev = "";
        }

        /// <summary>
        /// Fills all properties except IsDeleted and Verzio; a caller that needs those must also
        /// call SetIsDeletedFromRow and SetVerzioFromRow with the same row.
        /// </summary>
        public DBMozgasJogcim(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetSzinFromRow(dr);
            SetNapiMunkaidoFromRow(dr);
            SetNapiMunkaidoOsszesJogcimmelFromRow(dr);
            SetKezdetFromRow(dr);
            SetVegFromRow(dr);
            SetIsMaSzamitFromRow(dr);
            SetIsHolnaptolSzamitFromRow(dr);
            SetIsSystemFromRow(dr);
        }
        #endregion

        #region Setters
        /// <summary>
        /// The ID column's text is parsed strictly: DBNull turns into an empty string and
        /// Int16.Parse throws, as it does for any value outside -32768..32767.
        /// </summary>
        public void SetIdFromRow(DataRow dr) { Id = Int16.Parse(dr["ID"].ToString()); }
        public void SetNevFromRow(DataRow dr) { Nev = DataRowValue.GetRowValue(dr, "NEV", ""); }
        public void SetSzinFromRow(DataRow dr) { Szin = DataRowValue.GetRowValue(dr, "SZIN", 0); }
        public void SetNapiMunkaidoFromRow(DataRow dr) { NapiMunkaido = DataRowValue.GetRowValue(dr, "NAPI_MUNKAIDO", TimeSpan.Zero); }
        public void SetNapiMunkaidoOsszesJogcimmelFromRow(DataRow dr) { NapiMunkaidoOsszesJogcimmel = DataRowValue.GetRowValue(dr, "NAPI_MUNKAIDO_OSSZES", TimeSpan.Zero); }
        /// <summary>
        /// TimeSpan.MinValue is passed as the default rather than zero, so if it is used,
        /// IsEgeszNap stays false.
        /// </summary>
        public void SetKezdetFromRow(DataRow dr) { Kezdet = DataRowValue.GetRowValue(dr, "KEZDET", TimeSpan.MinValue); }
        public void SetVegFromRow(DataRow dr) { Veg = DataRowValue.GetRowValue(dr, "VEG", TimeSpan.MinValue); }
        /// <summary>
        /// Flag columns are numeric: any value above 0 becomes true, and 0 or a negative value
        /// becomes false.
        /// </summary>
        public void SetIsDeletedFromRow(DataRow dr) { IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false; }
        public void SetIsMaSzamitFromRow(DataRow dr) { IsMaSzamit = DataRowValue.GetRowValue(dr, "MA", 0) > 0 ? true : false; }
        public void SetIsHolnaptolSzamitFromRow(DataRow dr) { IsHolnaptolSzamit = DataRowValue.GetRowValue(dr, "HOLNAPTOL", 0) > 0 ? true : false; }
        public void SetIsSystemFromRow(DataRow dr) { IsSystem = DataRowValue.GetRowValue(dr, "S", 0) > 0 ? true : false; }
        /// <summary>
        /// This is a strict parse, like SetIdFromRow: a DBNull or text outside the Int64 range
        /// throws.
        /// </summary>
        public void SetVerzioFromRow(DataRow dr) { Verzio = Int64.Parse(dr["VERZIO"].ToString()); }

        /// <summary>
        /// Each value is assigned through its public setter, so listeners are notified for each
        /// property that actually differs. Unlike the DataRow constructor, this also carries
        /// IsDeleted and Verzio across.
        /// </summary>
        public void Refresh(DBMozgasJogcim e)
        {
            Id = e.Id;
            Nev = e.Nev;
            Szin = e.Szin;
            NapiMunkaido = e.NapiMunkaido;
            NapiMunkaidoOsszesJogcimmel = e.NapiMunkaidoOsszesJogcimmel;
            Kezdet = e.Kezdet;
            Veg = e.Veg;
            IsMaSzamit = e.IsMaSzamit;
            IsHolnaptolSzamit = e.IsHolnaptolSzamit;
            IsDeleted = e.IsDeleted;
            IsSystem = e.IsSystem;

            Verzio = e.Verzio;
        }
        #endregion

        /// <summary>
        /// Only the properties assigned in Refresh carry over to the new instance.
        /// </summary>
        public DBMozgasJogcim Copy()
        {
            DBMozgasJogcim jogcim = new DBMozgasJogcim();
            jogcim.Refresh(this);
            return jogcim;
        }

        public override string ToString() { return Nev; }
        public string ToStringAll() { return String.Format("ID: {0}; Név: {1};", Id, Nev); }

        #region Interfaces

        /// <summary>
        /// Id is widened from Int16, so the result always lies in -32768..32767.
        /// </summary>
        public Int64 GetId() { return Id; }

        #endregion
    }
}
