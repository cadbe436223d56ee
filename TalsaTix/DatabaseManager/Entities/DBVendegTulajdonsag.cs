/*
 * Holds one property value of a guest: an id, the DBTulajdonsag it belongs to and its text value,
 * loaded from a DataRow and copied into DBVendeg's property set. Changes to Id and Ertek raise
 * OnPropertyChanged, while IdString is derived from Id on each read.
 */
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Vendég Tulajdonságait tároló osztály
    /// </summary>
    public class DBVendegTulajdonsag : EntityBase
    {
        public DBVendegTulajdonsag()
        {
            Id = 0;
            Tulajdonsag = new DBTulajdonsag();
            Ertek = "";
        }

        public DBVendegTulajdonsag(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetTulajdonsagFromRow(dr);
            SetErtekFromRow(dr);
        }

        private int _id;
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

        public string IdString
        {
            // Computed on each read, not stored, so changing Id raises only the "Id" notification
            // and no "IdString" one; Id 12 gives "VT00012".
            get { return string.Format("VT{0}", Id.ToString("00000")); }
        }

        private DBTulajdonsag _tulajdonsag;
        public DBTulajdonsag Tulajdonsag
        {
            get { return _tulajdonsag; }
            set
            {
                if (_tulajdonsag != value)
                {
                    _tulajdonsag = value;
                    OnPropertyChanged("Tulajdonsag");
                }
            }
        }

        private string _ertek;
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

        /// <summary>
        /// A row ID-ját beállítja az Id-jába
        /// </summary>
        /// <param name="dr"></param>
        public void SetIdFromRow(DataRow dr)
        {
            // A DBNull or non-numeric ID makes int.Parse throw FormatException.
            Id = int.Parse(dr["ID"].ToString());
        }
        /// <summary>
        /// A rowból a TULAJDONSAG_ID-t és a TULAJDONSAG_NEV-t beállítja az Id-jába és Nev-ébe
        /// </summary>
        /// <param name="dr"></param>
        public void SetTulajdonsagFromRow(DataRow dr)
        {
            // Writes into the existing Tulajdonsag object; unlike ID, the property id goes through
            // GetRowValue with 0 as the default.
            Tulajdonsag.Id = DataRowValue.GetRowValue(dr, "TULAJDONSAG_ID", 0);
            Tulajdonsag.Nev = DataRowValue.GetRowValue(dr, "TULAJDONSAG_NEV", "");
        }
        /// <summary>
        /// A rowból beállítja az ERTEK-et az Ertek-be
        /// </summary>
        public void SetErtekFromRow(DataRow dr)
        {
            Ertek = DataRowValue.GetRowValue(dr, "ERTEK", "");
        }

        public override string ToString()
        {
            // Returns only IdString, which is what DBVendeg.ToStringAll prints for each property.
            return IdString;
        }

        public string ToStringAll()
        {
            return string.Format("ID: {0}; Tulajdonság_id: {1}; Tulajdonság_név: {2}; Érték: {3}; ", IdString, Tulajdonsag.IdString,
                Tulajdonsag.Nev, Ertek);
        }


        /// <summary>
        /// Sets the fields directly rather than through a Refresh method. It assigns the result of
        /// Tulajdonsag.Copy() instead of the source's own reference, which DBVendeg.Refresh relies
        /// on when refilling its property set.
        /// </summary>
        public DBVendegTulajdonsag Copy()
        {
            DBVendegTulajdonsag vt = new DBVendegTulajdonsag();
            vt.Id = Id;
            vt.Tulajdonsag = Tulajdonsag.Copy();
            vt.Ertek = Ertek;
            return vt;
        }

    }
}
