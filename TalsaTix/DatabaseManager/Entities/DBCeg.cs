/*
 * Holds one company record together with a linked DBCsatolo and DBCim, filled from a DataRow in
 * which the nested objects' columns carry the CSATOLO_ and CIM_ prefixes. Every setter raises
 * OnPropertyChanged only when the value actually changes. The DataRow constructor does not read
 * IsDeleted or Verzio, so SetIsDeletedFromRow and SetVerzioFromRow must be called separately when
 * those columns are present. Refresh copies another instance into this one, updating Csatolo and
 * Cim through their own Refresh instead of replacing them. Copy builds a new instance through
 * Refresh.
 */
using System.Data;
using TalsaTix.Interfaces;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCeg : EntityBase, INev
    {
        private short _id;
        private DBCsatolo _csatolo;
        private string _nev;
        private string _teljesNev;
        private string _megjegyzes;
        private DBCim _cim;
        private string _cegjegyzekSzam;
        private string _adoszam;
        private bool _isDeleted;
        private long _verzio;
        #region CONSTRUCTORS

        /// <summary>
        /// Creates the nested objects and non-null strings up front, because SetCsatoloFromRow and
        /// SetCimFromRow write into Csatolo and Cim rather than creating them.
        /// </summary>
        public DBCeg()
            : base()
        {
            Csatolo = new DBCsatolo();
            Cim = new DBCim();
            Nev = "";
            TeljesNev = "";
            Megjegyzes = "";
            Adoszam = "";
            CegjegyzekSzam = "";
        }

        /// <summary>
        /// Chains to the default constructor so that Csatolo and Cim exist before the row setters
        /// fill them.
        /// </summary>
        public DBCeg(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetCsatoloFromRow(dr);
            SetNevFromRow(dr);
            SetTeljesNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetCimFromRow(dr);
            SetCegjegyzekSzamFromRow(dr);
            SetAdoszamFromRow(dr);
        }

        #endregion

        #region PROPERTIES

        public short Id { get { return _id; } set { if (_id != value) { _id = value; OnPropertyChanged("Id"); } } }

        public DBCsatolo Csatolo { get { return _csatolo; } set { if (_csatolo != value) { _csatolo = value; OnPropertyChanged("Csatolo"); } } }

        public string Nev { get { return _nev; } set { if (_nev != value) { _nev = value; OnPropertyChanged("Nev"); } } }

        public string TeljesNev { get { return _teljesNev; } set { if (_teljesNev != value) { _teljesNev = value; OnPropertyChanged("TeljesNev"); } } }

        public string Megjegyzes { get { return _megjegyzes; } set { if (_megjegyzes != value) { _megjegyzes = value; OnPropertyChanged("Megjegyzes"); } } }

        public DBCim Cim { get { return _cim; } set { if (_cim != value) { _cim = value; OnPropertyChanged("Cim"); } } }

        public string CegjegyzekSzam { get { return _cegjegyzekSzam; } set { if (_cegjegyzekSzam != value) { _cegjegyzekSzam = value; OnPropertyChanged("CegjegyzekSzam"); } } }

        public string Adoszam { get { return _adoszam; } set { if (_adoszam != value) { _adoszam = value; OnPropertyChanged("Adoszam"); } } }

        public bool IsDeleted { get { return _isDeleted; } set { if (_isDeleted != value) { _isDeleted = value; OnPropertyChanged("IsDeleted"); } } }

        public long Verzio { get { return _verzio; } set { if (value != _verzio) { _verzio = value; OnPropertyChanged("Verzio"); } } }

        #endregion

        #region SET FROM ROW

        public void SetIdFromRow(DataRow dr)
        {
            // Parses the column's text, so a DBNull (text "") or a value outside the short range
            // throws instead of falling back to a default.
            Id = short.Parse(dr["ID"].ToString());
        }

        public void SetCsatoloFromRow(DataRow dr)
        {
            Csatolo.Id = short.Parse(dr["CSATOLO_ID"].ToString());
            // "" is passed to GetRowValue as the fallback value for the name.
            Csatolo.Nev = DataRowValue.GetRowValue(dr, "CSATOLO_NEV", "");
        }

        public void SetCimFromRow(DataRow dr)
        {
            // The address id is parsed strictly, while the other address columns go through
            // GetRowValue with a fallback.
            Cim.Id = int.Parse(dr["CIM_ID"].ToString());
            Cim.Varos = DataRowValue.GetRowValue(dr, "CIM_VAROS", "");
            Cim.Iranyitoszam = DataRowValue.GetRowValue(dr, "CIM_IRANYITOSZAM", 0);
            Cim.UtcaHazszam = DataRowValue.GetRowValue(dr, "CIM_UTCA_HAZSZAM", "");
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetTeljesNevFromRow(DataRow dr)
        {
            TeljesNev = DataRowValue.GetRowValue(dr, "TELJES_NEV", "");
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }

        public void SetCegjegyzekSzamFromRow(DataRow dr)
        {
            CegjegyzekSzam = DataRowValue.GetRowValue(dr, "CEGJEGYZEKSZAM", "");
        }

        public void SetAdoszamFromRow(DataRow dr)
        {
            Adoszam = DataRowValue.GetRowValue(dr, "ADOSZAM", "");
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any positive value in column D marks the record deleted. 0, or the fallback 0,
            // leaves it not deleted.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public void SetVerzioFromRow(DataRow dr)
        {
            Verzio = long.Parse(dr["VERZIO"].ToString());
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Csatolo and Cim keep their current instances and take the source's values, so existing
        /// references to them stay valid.
        /// </summary>
        public void Refresh(DBCeg e)
        {
            Id = e.Id;
            Csatolo.Refresh(e.Csatolo);
            Nev = e.Nev;
            TeljesNev = e.TeljesNev;
            Megjegyzes = e.Megjegyzes;
            Cim.Refresh(e.Cim);
            CegjegyzekSzam = e.CegjegyzekSzam;
            Adoszam = e.Adoszam;
            IsDeleted = e.IsDeleted;
            Verzio = e.Verzio;
        }

        public DBCeg Copy()
        {
            DBCeg p = new DBCeg();
            p.Refresh(this);
            return p;
        }
        #endregion
        #region toString
        /// <summary>
        /// Shows only the name, e.g. Nev "Alfa" gives "Alfa".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}", Nev);
        }

        public string ToStringAll()
        {
            return string.Format("ID: {0}; Név: {1}; Adoszam: {2};", Id, Nev, Adoszam);
        }
        #endregion
    }
}
