/*
 * Holds a postal address (id, city, postal code, street and house number) read from a DataRow with
 * unprefixed column names. It supports in-place Refresh, Copy and field-by-field comparison
 * through IsEqual. Setters raise OnPropertyChanged only on change.
 */
using System;
using System.Data;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCim : EntityBase
    {
        private int _id;
        private string _varos;
        private string _utcaHazszam;
        private int _iranyitoszam;

        #region CONSTRUCTORS

        /// <summary>
        /// Id and Iranyitoszam are left at 0, and only the strings are set to "".
        /// </summary>
        public DBCim()
            : base()
        {
            Varos = "";
            UtcaHazszam = "";
        }

        public DBCim(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetVarosFromRow(dr);
            SetIranyitoszamFromRow(dr);
            SetUtcaHazszamFromRow(dr);
        }

        #endregion

        #region PROPERTIES

        public int Id { get { return _id; } set { if (_id != value) { _id = value; OnPropertyChanged("Id"); } } }

        public string Varos { get { return _varos; } set { if (_varos != value) { _varos = value; OnPropertyChanged("Varos"); } } }

        public string UtcaHazszam { get { return _utcaHazszam; } set { if (_utcaHazszam != value) { _utcaHazszam = value; OnPropertyChanged("UtcaHazszam"); } } }

        public int Iranyitoszam { get { return _iranyitoszam; } set { if (_iranyitoszam != value) { _iranyitoszam = value; OnPropertyChanged("Iranyitoszam"); } } }

        #endregion

        #region SET FROM ROW

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetVarosFromRow(DataRow dr)
        {
            Varos = Database.DataRowValue.GetRowValue(dr,"VAROS","");
        }

        public void SetIranyitoszamFromRow(DataRow dr)
        {
            // Unlike Varos and UtcaHazszam, the postal code has no fallback, so an empty or
            // non-numeric cell throws. Being an int, a leading zero is lost: "0123" becomes 123.
            Iranyitoszam = int.Parse(dr["IRANYITOSZAM"].ToString());
        }

        public void SetUtcaHazszamFromRow(DataRow dr)
        {
            UtcaHazszam = Database.DataRowValue.GetRowValue(dr,"UTCA_HAZSZAM","");
        }

        #endregion

        #region METHODS

        public void Refresh(DBCim e)
        {
            Id = e.Id;
            Varos = e.Varos;
            Iranyitoszam = e.Iranyitoszam;
            UtcaHazszam = e.UtcaHazszam;
        }

        public DBCim Copy()
        {
            DBCim p = new DBCim();
            p.Refresh(this);

            return p;
        }

        /// <summary>
        /// Compares all four fields, with ordinal string equality. Equal addresses with different
        /// Id values count as different.
        /// </summary>
        public bool IsEqual(DBCim e)
        {
            if (this.Id != e.Id || this.Varos != e.Varos || this.Iranyitoszam != e.Iranyitoszam || this.UtcaHazszam != e.UtcaHazszam)
                return false;
            else
                return true;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            // For example, 1234, "Town" and "Main St 5" give "1234 Town, Main St 5".
            return String.Format("{0} {1}, {2}", Iranyitoszam, Varos, UtcaHazszam);
        }

        public string ToStringAll()
        {
            return String.Format("ID: {0}; Irányítószám: {1}; Város: {2}; UtcaHázszám: {3}", Id, Iranyitoszam, Varos, UtcaHazszam);
        }
        #endregion
    }
}
