using System.Data;
using TalsaTix.Classes;
using System;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Card type. RENDSZER (Id 0) and NORMAL (Id 1) are shared instances used by the matching
    /// DBKartyaCsoport defaults.
    /// </summary>
    public class DBKartyaTipus : EntityBase
    {
        public static DBKartyaTipus RENDSZER;
        public static DBKartyaTipus NORMAL;

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is refreshed on every assignment. Id 1 gives "KT00001".
                this.IdString = String.Format("KT{0}", value.ToString("00000"));
                if (value != this._id)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        private string _idString;
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString != value)
                {
                    _idString = value;
                    this.OnPropertyChanged("IdString");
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
                    this.OnPropertyChanged("Nev");
                }
            }
        }

        private String _megjegyzes;
        public String Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes != value)
                {
                    _megjegyzes = value;
                    this.OnPropertyChanged("Megjegyzes");
                }
            }
        }

        static DBKartyaTipus()
        {
            RENDSZER = new DBKartyaTipus();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;

            NORMAL = new DBKartyaTipus();
            NORMAL.Id = 1;
            NORMAL.Nev = "NORMAL";
            NORMAL.Megjegyzes = "NORMAL";
        }

        /// <summary>
        /// Only NORMAL is listed, so RENDSZER never appears among the selectable types. The list
        /// holds the shared instance itself, not a copy.
        /// </summary>
        public static ObservableDictionary<int, DBKartyaTipus> GetOsszesKartyaTipus()        
        {
            ObservableDictionary<int, DBKartyaTipus> list = new ObservableDictionary<int, DBKartyaTipus>();
            list.Add(DBKartyaTipus.NORMAL.Id, DBKartyaTipus.NORMAL);            
            return list;
        }

        public DBKartyaTipus()
        {
            this.Id = 0;
            this.Nev = "";
            this.Megjegyzes = "";
        }
        /// <summary>
        /// Kontruktor a DBKartyaTipus tulajdonságainak SELECT hívásból származó DataRow alapján való beállítására.
        /// </summary>
        /// <param name="dr">DataRow típus ami tartalmazza a DBKartyaTipus tulajdonságainak SELECT hívásból származó DataRow típusú paraméterét.</param>
        public DBKartyaTipus(DataRow dr)
            : this()
        {
            this.SetIdFromRow(dr);
            this.SetNevFromRow(dr);
            this.SetMegjegyzesFromRow(dr);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a kártyatípus Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetIdFromRow(DataRow dr)
        {
            // This throws when ID is NULL or not numeric.
            this.Id = Int32.Parse(dr["ID"].ToString());
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a Nev tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetNevFromRow(DataRow dr)
        {
            this.Nev = DataRowValue.GetRowValue<String>(dr, "NEV", "");
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a Megjegyzes tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetMegjegyzesFromRow(DataRow dr)
        {
            this.Megjegyzes = DataRowValue.GetRowValue<String>(dr, "MEGJEGYZES", "");
        }

        /// <summary>
        /// Az entitáshoz társított név string-jével tér vissza.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Nev;
        }

        /// <summary>
        /// Az entitás tulajdonságaival tér vissza.
        /// </summary>
        /// <returns></returns>
        public string ToStringAll()
        {
            return String.Format("ID: {0}; Nev: {1}; Megjegyzés: {2}; ", this.IdString, this.Nev, this.Megjegyzes);
        }
        /// <summary>
        /// Az entitás értékeivel frissít.
        /// </summary>
        /// <param name="kt"></param>
        public void Refresh(DBKartyaTipus kt)
        {
            // This copies values into this object. Refresh is used in place by DBKartyaCsoport, so
            // this object may be one of the shared static instances.
            this.Id = kt.Id;
            this.Nev = kt.Nev;
            this.Megjegyzes = kt.Megjegyzes;
        }
        /// <summary>
        /// Visszaad egy új, ezzel megegyező tulajdonságú példányt.
        /// </summary>
        /// <returns></returns>
        public DBKartyaTipus Copy()
        {
            DBKartyaTipus i = new DBKartyaTipus();
            i.Id = this.Id;
            i.Nev = this.Nev;
            i.Megjegyzes = this.Megjegyzes;
            return i;
        }
    }
}
