/*
 * Represents a template with an id, a name, a note, start and end times and a deleted flag, plus
 * an ObservableDictionary of DBMozgasJogcim entries keyed by their Id. The DataRow constructor
 * fills only the scalar columns, so the dictionary starts empty and IsDeleted is read only by a
 * separate SetIsDeletedFromRow call. Refresh copies the scalars from another template and rebuilds
 * the dictionary from that template's entries, and Copy uses Refresh to produce a new template.
 * Setters raise OnPropertyChanged on change, and Kezdet and Veg also always notify their formatted
 * strings.
 */
using System;
using System.Data;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// MunkaidoSablon entitás
    /// </summary>
    public class DBMunkaidoSablon : EntityBase, INev
    {
        #region Properties

        private Int32 _id;
        /// <summary>
        /// Egyedi azonosító
        /// </summary>
        public Int32 Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private String _nev;
        /// <summary>
        /// Munkaidő sablon neve
        /// </summary>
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

        private String _megjegyzes;
        /// <summary>
        /// Munkaidő sablon megjegyzése
        /// </summary>
        public String Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    OnPropertyChanged("Megjegyzes");
                }
            }
        }

        private TimeSpan _kezdet;
        /// <summary>
        /// Munkaidő sablon kezdete
        /// </summary>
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
                OnPropertyChanged("KezdetString");
            }
        }
        /// <summary>
        /// Only the Hours, Minutes and Seconds parts are shown, so a value of one day or more loses
        /// its Days part.
        /// </summary>
        public String KezdetString { get { return String.Format("{0:00}:{1:00}:{2:00}", Kezdet.Hours, Kezdet.Minutes, Kezdet.Seconds); } }

        private TimeSpan _veg;
        /// <summary>
        /// Munkaidő sablon vége
        /// </summary>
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
            }
        }
        public String VegString { get { return String.Format("{0:00}:{1:00}:{2:00}", Veg.Hours, Veg.Minutes, Veg.Seconds); } }

        private Boolean _isDeleted;
        /// <summary>
        /// Munkaidő sablon törölte jelző
        /// </summary>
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

        public Boolean IsEgeszNap { get { if (Kezdet == TimeSpan.Zero && Veg == TimeSpan.Zero) return true; else return false; } }


        private ObservableDictionary<Int16, DBMozgasJogcim> _odMozgasJogcim;
        /// <summary>
        /// Munkaidő sablon mozgásjogcímek
        /// </summary>
        public ObservableDictionary<Int16, DBMozgasJogcim> ODMozgasJogcim
        {
            get { return _odMozgasJogcim; }
            set
            {
                if (_odMozgasJogcim == value) return;
                _odMozgasJogcim = value;
                OnPropertyChanged("ODMozgasJogcim");
            }
        }

        #endregion
        #region Constructors

        public DBMunkaidoSablon()
        {
            Nev = "";
            Megjegyzes = "";
            // The dictionary is created here so that Refresh and callers can add to it straight
            // away on any constructed template.
            ODMozgasJogcim = new ObservableDictionary<Int16, DBMozgasJogcim>();
        }

        /// <summary>
        /// Construktor DBMunkaidoSablon táblához tartozó DataRow-bol
        /// </summary>
        /// <param name="dr"></param>
        public DBMunkaidoSablon(DataRow dr)
            : this()
        {
            // Reads only ID, NEV, MEGJEGYZES, KEZDET and VEG; the dictionary stays empty and
            // IsDeleted stays false until they are filled separately.
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetKezdetFromRow(dr);
            SetVegFromRow(dr);
        }

        #endregion
        #region Setters
        public void SetIdFromRow(DataRow dr)
        {
            // Unlike in DBMozgasJogcim, the id here goes through GetRowValue with 0 as the default
            // rather than a strict Parse.
            Id = DataRowValue.GetRowValue(dr, "ID", 0);
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }

        public void SetKezdetFromRow(DataRow dr)
        {
            // TimeSpan.MinValue is the default, so a template whose start comes from that default
            // is not a whole-day template by IsEgeszNap.
            Kezdet = DataRowValue.GetRowValue(dr, "KEZDET", TimeSpan.MinValue);
        }
        public void SetVegFromRow(DataRow dr)
        {
            Veg = DataRowValue.GetRowValue(dr, "VEG", TimeSpan.MinValue);
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // D is read with a Boolean default here, while DBMozgasJogcim reads D as a number
            // compared against 0.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", false);
        }

        public void Refresh(DBMunkaidoSablon e)
        {
            Id = e.Id;
            Nev = e.Nev;
            Megjegyzes = e.Megjegyzes;
            Kezdet = e.Kezdet;
            Veg = e.Veg;
            IsDeleted = e.IsDeleted;
            // The existing dictionary is cleared and refilled rather than replaced, so it keeps
            // its instance and anything bound to it. Entries are re-keyed by each entry's own Id,
            // and the DBMozgasJogcim objects themselves are shared with the source.
            ODMozgasJogcim.Clear();
            foreach (DBMozgasJogcim jogcim in e.ODMozgasJogcim.Values)
                ODMozgasJogcim.Add(jogcim.Id, jogcim);
        }
        #endregion

        /// <summary>
        /// The copy has its own dictionary, but it holds the same DBMozgasJogcim objects as the
        /// source, so editing an entry affects both templates.
        /// </summary>
        public DBMunkaidoSablon Copy()
        {
            DBMunkaidoSablon sablon = new DBMunkaidoSablon();
            sablon.Refresh(this);
            return sablon;
        }

        /// <summary>
        /// Times appear through KezdetString and VegString, so days and sub-second parts are
        /// dropped, and the dictionary contents are not included.
        /// </summary>
        public String ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("Id: {0}, Nev: {1}, Megjegyzes: {2}, Kezdet: {3}, Vég: {4}",
                Id,
                Nev,
                Megjegyzes,
                KezdetString,
                VegString));
            return sb.ToString();
        }
    }
}
