/*
 * Holds one DBBeallitasDinamikus row: a Nev/Ertek string pair tied to an EszkozId, with a deleted
 * flag taken from column D and a Verzio number. The row constructor fills every property from its
 * own column. Refresh copies another instance property by property, and Copy builds a separate
 * duplicate on top of Refresh. The setters raise change notifications only when the value differs.
 */
using System.Data;
using TalsaTix.Database;
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using Newtonsoft.Json;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBBeallitasDinamikus : EntityBase, INev
    {
        #region Attributes
        private int _id;
        private string _nev;
        private string _ertek;
        private int _eszkozId;
        private bool _isDeleted;
        private long _verzio;
        #endregion

        #region ctor

        public DBBeallitasDinamikus()
            : base()
        {
            // Name and value start empty rather than null, matching the empty-string defaults the
            // row setters fall back on.
            Nev = "";
            Ertek = "";
        }

        public DBBeallitasDinamikus(DataRow dr)
            : this()
        {
            // Each setter reads its own column, so their order doesn't affect the result. ID and
            // VERZIO must be present and numeric, because they are parsed directly instead of
            // being read with a default.
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetErtekFromRow(dr);
            SetEszkozIdFromRow(dr);
            SetIsDeletedFromRow(dr);
            SetVerzioFromRow(dr);
        }

        #endregion

        #region Properties
        public int Id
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

        public string Ertek
        {
            get { return _ertek; }
            set
            {
                if (_ertek != value)
                {
                    _ertek = value;
                    OnPropertyChanged("Ertek");
                }
            }
        }

        public int EszkozId
        {
            get { return _eszkozId; }
            set
            {
                if (_eszkozId != value)
                {
                    _eszkozId = value;
                    OnPropertyChanged("EszkozId");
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

        public long Verzio
        {
            get
            {
                return _verzio;
            }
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

        #region SetFromRow

        public void SetIdFromRow(DataRow dr)
        {
            // Parses the cell's text form; a DBNull cell becomes an empty string, so int.Parse
            // throws FormatException and the row constructor fails.
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetErtekFromRow(DataRow dr)
        {
            Ertek = DataRowValue.GetRowValue(dr, "ERTEK", "");
        }

        public void SetEszkozIdFromRow(DataRow dr)
        {
            EszkozId = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", 0);
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Column D is read as an int with default 0: any positive value marks the setting
            // deleted (1 gives true), while 0 or a negative value gives false.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            // Same direct parsing as ID, here into a long, with the same failure on an empty or
            // non-numeric cell.
            Verzio = long.Parse(dr["VERZIO"].ToString());
        }
        #endregion

        #region Misc
        public void Refresh(DBBeallitasDinamikus e)
        {
            // Copying through the setters raises a notification only for the properties whose
            // value differs from e; e must not be null.
            Id = e.Id;
            Nev = e.Nev;
            Ertek = e.Ertek;
            EszkozId = e.EszkozId;
            IsDeleted = e.IsDeleted;
            Verzio = e.Verzio;
        }

        public DBBeallitasDinamikus Copy()
        {
            // The new instance starts from the parameterless constructor and then takes every
            // value from this one, so later changes to either object don't reach the other.
            DBBeallitasDinamikus ret = new DBBeallitasDinamikus();
            ret.Refresh(this);
            return ret;
        }

        public override string ToString()
        {
            // Only the name is shown; a null name would format as an empty string.
            return string.Format("{0}", Nev);
        }

        public string ToStringAll()
        {
            // Serializes every public property to JSON with Newtonsoft's default settings.
            return JsonConvert.SerializeObject(this);
        }
        #endregion

    }
}
