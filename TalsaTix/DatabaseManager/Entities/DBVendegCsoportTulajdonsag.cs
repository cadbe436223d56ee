using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Vendégcsoport Tulajdonságait tároló osztály, ez az osztály egy bizonyos vendég csoporthoz tartozó
    /// recordot tárolja a vendég csoport tulajdonság táblájából
    /// </summary>
    public class DBVendegCsoportTulajdonsag : EntityBase
    {
        /// <summary>
        /// One row of a group's permission table; Tulajdonsag is never null after construction.
        /// </summary>
        public DBVendegCsoportTulajdonsag()
        {
            Id = 0;
            Tulajdonsag = new DBTulajdonsag();
        }

        public DBVendegCsoportTulajdonsag(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetTulajdonsagNevFromRow(dr);
            SetTulajdonsagMegjegyzesFromRow(dr);
            // The property's id, name and note are written into this instance's own Tulajdonsag
            // object.
            SetJogFromRow(dr);
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // Example: 15 gives "VCST00015"; it is recalculated on every assignment, even when
                // the value is the same.
                IdString = string.Format("VCST{0}", value.ToString("00000"));
                if (value == _id) return;
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _idString;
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

        private bool _jog;
        /// <summary>
        /// Megadja hogy a DBVendegCsoport-nak van-e erre a tulajdonságra joga. Nem elírás, így van elnevezve az adatbázisban.
        /// </summary>
        public bool Jog
        {
            get { return _jog; }
            set
            {
                if (_jog != value)
                {
                    _jog = value;
                    OnPropertyChanged("Jog");
                }
            }
        }

        /// <summary>
        /// A row ID-ját beállítja az Id-jába
        /// </summary>
        /// <param name="dr"></param>
        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }
        /// <summary>
        /// A rowból a TULAJDONSAG_ID-t és a TULAJDONSAG_NEV-t beállítja az Id-jába és Nev-ébe
        /// </summary>
        /// <param name="dr"></param>
        public void SetTulajdonsagNevFromRow(DataRow dr)
        {
            // Throws if TULAJDONSAG_ID is null, whereas DBVendegTulajdonsag falls back to 0 for
            // the same column.
            Tulajdonsag.Id = int.Parse(dr["TULAJDONSAG_ID"].ToString());
            Tulajdonsag.Nev = DataRowValue.GetRowValue(dr, "TULAJDONSAG_NEV", "");
        }
        /// <summary>
        /// A rowból beállítja a TULAJDONSAG_MEGJEGYZES-t Tulajdonsag megjegyzésébe
        /// </summary>
        public void SetTulajdonsagMegjegyzesFromRow(DataRow dr)
        {
            Tulajdonsag.Megjegyzes = DataRowValue.GetRowValue(dr, "TULAJDONSAG_MEGJEGYZES", "");
        }
        /// <summary>
        /// A rowból beállítja a JOG-ot a Jogba
        /// </summary>
        public void SetJogFromRow(DataRow dr)
        {
            // Any positive JOG value grants the permission; zero or a missing value denies it.
            Jog = DataRowValue.GetRowValue(dr, "JOG", 0) > 0 ? true : false;
        }

        public override string ToString()
        {
            return IdString;
        }

        public string ToStringAll()
        {
            return string.Format("ID: {0}; Tulajdonsag_id: {1}; Tulajdonság_név: {2}; Jog: {3}", IdString, Tulajdonsag.IdString,
                Tulajdonsag.Nev, Jog == true ? 1 : 0);
        }

        /// <summary>
        /// The property is refreshed in place rather than replaced, so object identity is kept
        /// across refreshes.
        /// </summary>
        public void Refresh(DBVendegCsoportTulajdonsag e)
        {
            Id = e.Id;
            Tulajdonsag.Refresh(e.Tulajdonsag);
            Jog = e.Jog;
        }

        public DBVendegCsoportTulajdonsag Copy()
        {
            DBVendegCsoportTulajdonsag vd = new DBVendegCsoportTulajdonsag();
            vd.Refresh(this);
            return vd;
        }

    }

}
