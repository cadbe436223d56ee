/*
 * Holds one program module entity with change-notifying properties, plus four fixed module
 * instances built once in the static constructor: a root with Id 0 and three children with Ids
 * 1000, 2000 and 3000, whose ApaId is the root's Id. The static getters build dictionaries of
 * these instances keyed by Id and filter out some Ids. Instances can also be filled from a DataRow
 * through the SetXFromRow methods, which the row constructor calls after the default constructor
 * has reset the fields. Copy and IsEqual let callers edit a detached duplicate and compare it
 * back.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;
using System.Windows.Media.Imaging;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBProgramModul : EntityBase
    {
        private int _id;
        private string _idString;
        private string _nev;
        private string _megjegyzes;
        private int _apaId;
        private bool _isActive;
        private BitmapImage _kep;
        private bool _isDeleted;
        private bool _isSystem;

        /// <summary>
        /// Module instances filled in by the static constructor; their Ids are the keys used by the
        /// GetXProgramModulok methods below.
        /// </summary>
        public static DBProgramModul RENDSZER;
        public static DBProgramModul NYOMKOVETO;
        public static DBProgramModul BELEPTETO;
        public static DBProgramModul ERTESITESEK;


        /// <summary>
        /// RENDSZER must be built first, because the other three read RENDSZER.Id (0) for their
        /// ApaId. Only RENDSZER has IsSystem set to true.
        /// </summary>
        static DBProgramModul()
        {
            RENDSZER = new DBProgramModul();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;
            // The root's parent is itself, since ApaId takes its own Id, 0.
            RENDSZER.ApaId = RENDSZER.Id;
            RENDSZER.IsActive = false;
            RENDSZER.IsDeleted = false;
            RENDSZER.IsSystem = true;

            NYOMKOVETO = new DBProgramModul
            {
                Id = 1000,
                Nev = "Nyomkövető",
                Megjegyzes = "Nyomkövető modul leírása",
                ApaId = RENDSZER.Id,
                IsActive = false,
                IsDeleted = false,
                IsSystem = false,
            };

            BELEPTETO = new DBProgramModul
            {
                Id = 2000,
                Nev = "Beléptető",
                Megjegyzes = "Beléptető modul leírása",
                ApaId = RENDSZER.Id,
                IsActive = false,
                IsDeleted = false,
                IsSystem = false,
            };

            ERTESITESEK = new DBProgramModul
            {
                Id = 3000,
                Nev = "Értesítések",
                Megjegyzes = "Értesítések modul leírása",
                ApaId = RENDSZER.Id,
                IsActive = false,
                IsDeleted = false,
                IsSystem = false,
            };
        }

        /// <summary>
        /// ApaId, IsDeleted, IsSystem and Kep are left at their defaults (0, false, false, null).
        /// Assigning Id = 0 still runs the setter, which fills IdString with "PM00000" even though
        /// the value is unchanged.
        /// </summary>
        public DBProgramModul()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            IsActive = false;
        }

        /// <summary>
        /// Runs the default constructor first, so IdString and the text fields are set before the
        /// row is read. SetIdFromRow throws if the ID cell is not an integer. IsDeleted, IsSystem
        /// and Kep are not read from the row.
        /// </summary>
        public DBProgramModul(DataRow dr) :
            this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetApaIdFromRow(dr);
            SetIsActiveFromRow(dr);
        }

        /// <summary>
        /// Builds a new dictionary on each call, keyed 0, 1000, 2000 and 3000. Because it is new
        /// each time, the Remove calls in the two getters below do not affect one another.
        /// </summary>
        public static ObservableDictionary<int, DBProgramModul> GetOsszesDBProgramModulok()
        {
            ObservableDictionary<int, DBProgramModul> tmp = new ObservableDictionary<int, DBProgramModul>();
            tmp.Add(RENDSZER.Id, RENDSZER);
            tmp.Add(NYOMKOVETO.Id, NYOMKOVETO);
            tmp.Add(BELEPTETO.Id, BELEPTETO);
            tmp.Add(ERTESITESEK.Id, ERTESITESEK);
            return tmp;
        }

        /// <summary>
        /// All fixed modules except the root, so the result holds the Ids 1000, 2000 and 3000.
        /// </summary>
        public static ObservableDictionary<int, DBProgramModul> GetDBProgramModulok()
        {
            ObservableDictionary<int, DBProgramModul> tmp = GetOsszesDBProgramModulok();
            tmp.Remove(RENDSZER.Id);
            return tmp;
        }

        /// <summary>
        /// Drops both the root and NYOMKOVETO, leaving only the Ids 2000 and 3000.
        /// </summary>
        public static ObservableDictionary<int, DBProgramModul> GetAktualisProgramModulok()
        {
            ObservableDictionary<int, DBProgramModul> tmp = GetOsszesDBProgramModulok();
            tmp.Remove(RENDSZER.Id);
            tmp.Remove(NYOMKOVETO.Id);
            return tmp;
        }

        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is refreshed before the equality check, so even an unchanged Id
                // rewrites it. The format pads to five digits: 1000 gives "PM01000", and 123456
                // gives "PM123456".
                IdString = string.Format("PM{0}", value.ToString("00000"));

                if (value == _id) return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }


        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString == value) return;
                _idString = value;
                OnPropertyChanged("IdString");
            }
        }


        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev == value)
                {
                    return;
                }

                _nev = value;
                OnPropertyChanged("Nev");
            }
        }


        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes == value)
                {
                    return;
                }

                _megjegyzes = value;
                OnPropertyChanged("Megjegyzes");
            }
        }


        /// <summary>
        /// Unlike the other properties, ApaId raises no change notification.
        /// </summary>
        public int ApaId
        {
            get { return _apaId; }
            set
            {
                if (value == _apaId) return;
                _apaId = value;
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }


        public BitmapImage Kep
        {
            get { return _kep; }
            set
            {
                if (_kep == value)
                {
                    return;
                }

                _kep = value;
                OnPropertyChanged("Kep");
            }
        }


        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted == value)
                {
                    return;
                }

                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }


        public bool IsSystem
        {
            get { return _isSystem; }
            set
            {
                if (_isSystem == value)
                {
                    return;
                }

                _isSystem = value;
                OnPropertyChanged("IsSystem");
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            // int.Parse on the cell text throws for a null cell (DBNull prints as an empty string)
            // or for any non-integer text.
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }

        public void SetApaIdFromRow(DataRow dr)
        {
            ApaId = DataRowValue.GetRowValue(dr, "APA_ID", 0);
        }

        public void SetIsActiveFromRow(DataRow dr)
        {
            // AKTIV is read as a short with default 0. Only values above zero count as active, so
            // 0 and negative values both give false.
            IsActive = DataRowValue.GetRowValue(dr, "AKTIV", (short)0) > 0 ? true : false;
        }


        public override string ToString()
        {
            // Returns the name only; ToStringAll adds the Id, note and parent.
            return Nev;
        }

        public string ToStringAll()
        {
            // Uses IdString rather than Id, and leaves out IsActive, IsDeleted and IsSystem.
            return string.Format(
                    "ID: {0}; Név: {1}; Megjegyzés: {2}, ApaId: {3}; ",
                    IdString,
                    Nev,
                    Megjegyzes,
                    ApaId
                );
        }

        /// <summary>
        /// Builds a detached instance field by field. Kep is not carried over, so the copy has no
        /// image.
        /// </summary>
        public DBProgramModul Copy()
        {
            DBProgramModul pf = new DBProgramModul();
            pf.Id = Id;
            pf.Nev = Nev;
            pf.Megjegyzes = Megjegyzes;
            pf.IsActive = IsActive;
            pf.ApaId = ApaId;
            pf.IsDeleted = IsDeleted;
            pf.IsSystem = IsSystem;

            return pf;
        }

        /// <summary>
        /// Compares content fields only; Id, IdString, IsSystem and Kep are ignored. Two modules
        /// with different Ids but the same name, note, parent and flags therefore count as equal.
        /// Passing null throws on the first field access.
        /// </summary>
        public bool IsEqual(DBProgramModul pf)
        {
            if (Nev != pf.Nev ||
                    Megjegyzes != pf.Megjegyzes ||
                    ApaId != pf.ApaId ||
                    IsActive != pf.IsActive ||
                    IsDeleted != pf.IsDeleted)
            {
                return false;
            }
            return true;
        }
    }
}
