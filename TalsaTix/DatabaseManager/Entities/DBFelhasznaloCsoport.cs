/*
 * Represents a user group with change notification on its properties, filling from a database row
 * and deep copying. Two built-in system groups are held statically, and the group's program
 * functions live in FunctionList keyed by function id. Copy and Refresh together produce a copy
 * that shares no function entries with its source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalsaTix.Interfaces;
using System.Windows.Controls;
using System.Data;
using TalsaTix.Database;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBFelhasznaloCsoport : EntityBase, INev
    {
        /// <summary>
        /// Single shared instances built in the static constructor, with ids 0 and 1 and IsSystem
        /// set.
        /// </summary>
        public static DBFelhasznaloCsoport RENDSZER;
        public static DBFelhasznaloCsoport FEJLESZTO;

        public const int ADMIN = 100;
        public const int ALTALANOS = 101;
        
        private int _id;
        private string _idString;
        private string _nev;
        private string _megjegyzes;
        private bool _isDeleted;
        private bool _isSystem;
        private DBCsatolo _csatolo;
        private Dictionary<int, DBFelhasznaloCsoportProgramFunkcio> _functionList;
        
        static DBFelhasznaloCsoport()
        {
            RENDSZER = new DBFelhasznaloCsoport();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = "RENDSZER";
            RENDSZER.IsDeleted = false;
            RENDSZER.IsSystem = true;

            FEJLESZTO = new DBFelhasznaloCsoport();
            FEJLESZTO.Id = 1;
            FEJLESZTO.Nev = "FEJLESZTO";
            FEJLESZTO.Megjegyzes = "FEJLESZTO";
            FEJLESZTO.IsDeleted = false;
            FEJLESZTO.IsSystem = true;
        }

        public DBFelhasznaloCsoport()
            : base()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            Csatolo = new DBCsatolo();
            FunctionList = new Dictionary<int, DBFelhasznaloCsoportProgramFunkcio>();
        }

        /// <summary>
        /// Reads ID, NEV, MEGJEGYZES and the CSATOLO_ID and CSATOLO_NEV columns; IsDeleted and
        /// IsSystem stay false unless SetIsDeletedFromRow and SetIsSystemFromRow are called
        /// separately.
        /// </summary>
        public DBFelhasznaloCsoport(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetCsatoloFromRow(dr);
        }

        public DBFelhasznaloCsoport(int kod, string nev)
            : this()
        {
            Id = kod;
            Nev = nev;
        }

        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is recomputed before the equality check so it is set even when the
                // value is unchanged: the default constructor's Id = 0 matches the field's initial
                // 0 and would otherwise leave IdString null. For example 42 gives FCS00042, and
                // ids above 99999 give more digits.
                IdString = string.Format("FCS{0}", value.ToString("00000"));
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
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }
        public string Megjegyzes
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
        public bool IsDeleted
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
        public bool IsSystem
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
        public DBCsatolo Csatolo
        {
            get { return _csatolo; }
            set
            {
                if (_csatolo == value) return;
                _csatolo = value;
                OnPropertyChanged("Csatolo");
            }
        }
        public Dictionary<int, DBFelhasznaloCsoportProgramFunkcio> FunctionList
        {
            get { return _functionList; }
            set
            {
                if (_functionList != value)
                {
                    _functionList = value;
                    OnPropertyChanged("FunctionList");
                }
            }
        }

        /// <summary>
        /// int.Parse on the cell's text throws for DBNull, whose text is empty, or for a
        /// non-numeric value, so rows must carry a numeric ID.
        /// </summary>
        public void SetIdFromRow(DataRow dr)
        {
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
        /// <summary>
        /// Updates the existing Csatolo object in place rather than replacing it; short.Parse
        /// throws for DBNull or for values outside -32768 to 32767.
        /// </summary>
        public void SetCsatoloFromRow(DataRow dr)
        {
            Csatolo.Id = short.Parse(dr["CSATOLO_ID"].ToString());
            Csatolo.Nev = DataRowValue.GetRowValue(dr, "CSATOLO_NEV", "");
        }
        /// <summary>
        /// Any value above 0 in column D counts as deleted, with 0 passed to GetRowValue as the
        /// fallback.
        /// </summary>
        public void SetIsDeletedFromRow(DataRow dr)
        {
            IsDeleted = (DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false);
        }
        public void SetIsSystemFromRow(DataRow dr)
        {
            IsSystem = (DataRowValue.GetRowValue(dr, "S", 0) > 0 ? true : false);
        }

        public override string ToString()
        {
            return Nev;
        }
        /// <summary>
        /// Lists id, name and note, then each FunctionList entry as FCSPF: followed by its own
        /// text; FEJLESZTO with no functions gives ID: FCS00001; Név: FEJLESZTO; Megjegyzés:
        /// FEJLESZTO; followed by a trailing space.
        /// </summary>
        public string ToStringAll()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("ID: {0}; Név: {1}; Megjegyzés: {2}; ", IdString, Nev, Megjegyzes));
            foreach (var fcspf in FunctionList.Values)
            {
                sb.Append(string.Format("FCSPF: {0} ", fcspf.ToString()));
            }

            return sb.ToString();
        }
        /// <summary>
        /// Fills a fresh object through Refresh, so the copy gets its own FunctionList and its own
        /// Csatolo instance.
        /// </summary>
        public DBFelhasznaloCsoport Copy()
        {
            DBFelhasznaloCsoport fcs = new DBFelhasznaloCsoport();
            fcs.Refresh(this);

            return fcs;
        }

        /// <summary>
        /// Copies every field from the given group. FunctionList is always replaced by a new
        /// dictionary, which raises a change notification even for equal contents, and each entry
        /// is copied with its own Copy. Csatolo is updated in place, so the target keeps its
        /// Csatolo object. The source's FunctionList and Csatolo must not be null.
        /// </summary>
        public void Refresh(DBFelhasznaloCsoport fcs)
        {
            Id = fcs.Id;
            Nev = fcs.Nev;
            Megjegyzes = fcs.Megjegyzes;
            IsDeleted = fcs.IsDeleted;
            IsSystem = fcs.IsSystem;
            FunctionList = new Dictionary<int, DBFelhasznaloCsoportProgramFunkcio>();
            foreach (var programFunkcioId in fcs.FunctionList.Keys)
            {
                FunctionList.Add(programFunkcioId, fcs.FunctionList[programFunkcioId].Copy());
            }
            Csatolo.Refresh(fcs.Csatolo);
        }
    }
}
