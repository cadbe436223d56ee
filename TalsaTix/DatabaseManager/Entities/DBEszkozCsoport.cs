/*
 * Holds one device group record that raises change events, filled from a table row or from a view
 * whose columns carry an ESZKOZ_CSOPORT_ prefix. The static RENDSZER instance is a preset group
 * with Id 0, Nev "RENDSZER" and IsSystem true. Refresh copies values through the setters, Copy
 * uses Refresh to build a separate instance, and GetId returns Id widened to long.
 */
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using Newtonsoft.Json;
using TalsaTix.Database;
using TalsaTix.Classes;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEszkozCsoport : EntityBase, IRekord, INev
    {
        public DBEszkozCsoport()
        {
            this.Id = 0;
            this.Nev = "";
            this.Megjegyzes = "";
            this.IsDeleted = false;
            this.IsSystem = false;
        }

        /// <summary>
        /// IsSystem is not read from the row, so it stays false from the parameterless constructor.
        /// </summary>
        public DBEszkozCsoport(DataRow dr) : this()
        {
            this.SetIdFromRow(dr, "ID");
            this.SetNevFromRow(dr, "NEV");
            this.SetMegjegyzesFromRow(dr, "MEGJEGYZES");
            this.SetIsDeletedFromRow(dr);
        }
        /// <summary>
        /// RENDSZER is a single shared instance, so any change to its properties is seen by every
        /// code path that uses it.
        /// </summary>
        public static DBEszkozCsoport RENDSZER;
        /// <summary>
        /// The static constructor runs once, before the type is first used, so RENDSZER is ready on
        /// first access. Its Id of 0 is the same as that of a new, unsaved group.
        /// </summary>
        static DBEszkozCsoport()
        {
            RENDSZER = new DBEszkozCsoport();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = "";
            RENDSZER.IsDeleted = false;
            RENDSZER.IsSystem = true;
        }
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                if (value == _id)
                    return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _nev;
        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev == value)
                    return;
                _nev = value;
                OnPropertyChanged("Nev");
            }
        }

        /// <summary>
        /// This reads the prefixed view columns. IsDeleted and IsSystem are left as they are.
        /// </summary>
        public void SetPropertiesFromView(DataRow dr)
        {
            SetIdFromRow(dr, "ESZKOZ_CSOPORT_ID");
            SetNevFromRow(dr, "ESZKOZ_CSOPORT_NEV");
            SetMegjegyzesFromRow(dr, "ESZKOZ_CSOPORT_MEGJEGYZES");
        }

        private string _megjegyzes;
        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes == value)
                    return;
                _megjegyzes = value;
                OnPropertyChanged("Megjegyzes");
            }
        }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
               
                if (_isDeleted == value)
                    return;
                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        private bool _isSystem;
        public bool IsSystem
        {
            get { return _isSystem; }
            set
            {
               
                if (_isSystem == value)
                    return;
                _isSystem = value;
                OnPropertyChanged("IsSystem");
            }
        }
        #region dr
        /// <summary>
        /// The column parameter lets the same setters serve the table columns and the prefixed view
        /// columns. A missing value falls back to 0 or "".
        /// </summary>
        public void SetIdFromRow(DataRow dr,string column = "ID")
        {
            this.Id = DataRowValue.GetRowValue(dr, column, 0);
        }
        public void SetNevFromRow(DataRow dr, string column = "NEV")
        {
            this.Nev = DataRowValue.GetRowValue(dr, column, "");
        }
        public void SetMegjegyzesFromRow(DataRow dr, string column = "MEGJEGYZES")
        {
            this.Megjegyzes = DataRowValue.GetRowValue(dr, column, "");
        }
        /// <summary>
        /// Any value above 0 marks the group deleted.
        /// </summary>
        public void SetIsDeletedFromRow(DataRow dr)
        {
            this.IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }
        #endregion
        public override string ToString()
        {
            return this.Nev;
        }


        /// <summary>
        /// Json.NET serializes this object's public readable state into a single string.
        /// </summary>
        public string ToStringAll()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The setters raise change events only for the values that actually differ.
        /// </summary>
        public void Refresh(DBEszkozCsoport vcs)
        {
            this.Id = vcs.Id;
            this.Nev = vcs.Nev;
            this.Megjegyzes = vcs.Megjegyzes;
            this.IsDeleted = vcs.IsDeleted;
            this.IsSystem = vcs.IsSystem;
        }

        /// <summary>
        /// Every copied value is a number, a bool or an immutable string, so the copy and the
        /// original share no mutable members.
        /// </summary>
        public DBEszkozCsoport Copy()
        {
            DBEszkozCsoport ret = new DBEszkozCsoport();
            ret.Refresh(this);
            return ret;
        }

        public long GetId()
        {
            return Id;
        }
    }
}
