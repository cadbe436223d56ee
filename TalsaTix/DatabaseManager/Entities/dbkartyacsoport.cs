using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Kártya csoport.
    /// </summary>
    /// <remarks>21-es bevitel</remarks>
    public class DBKartyaCsoport : EntityBase
    {
        /// <summary>
        /// Belső rendszeresemények számára kitekintett kártyacsoport.
        /// </summary>
        public static DBKartyaCsoport RENDSZER;
        /// <summary>
        /// The shared default groups. RENDSZER has Id 0 and NORMAL has Id 1, and both are open from
        /// 0 to 24.
        /// </summary>
        public static DBKartyaCsoport NORMAL;

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString follows every Id assignment. Id 3 gives "KCS00003".
                this.IdString = String.Format("KCS{0}", value.ToString("00000"));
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
        public string Nev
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
        public string Megjegyzes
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

        private int _dij;
        public int Dij
        {
            get { return _dij; }
            set
            {
                if (_dij != value)
                {
                    _dij = value;
                    this.OnPropertyChanged("Dij");
                }
            }
        }

        private int _nyitas;
        public int Nyitas
        {
            get { return _nyitas; }
            set
            {
                if (value != _nyitas)
                {
                    _nyitas = value;
                    this.OnPropertyChanged("Nyitas");
                }
            }
        }

        private int _zaras;
        public int Zaras
        {
            get { return _zaras; }
            set
            {
                if (_zaras != value)
                {
                    _zaras = value;
                    this.OnPropertyChanged("Zaras");
                }
            }
        }

        private DBKartyaTipus _kartyaTipus;
        public DBKartyaTipus KartyaTipus
        {
            get { return _kartyaTipus; }
            set
            {
                if (_kartyaTipus != value)
                {
                    _kartyaTipus = value;
                    this.OnPropertyChanged("KartyaTipus");
                }
            }
        }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted != value)
                {
                    _isDeleted = value;
                    this.OnPropertyChanged("IsDeleted");
                }
            }
        }

        static DBKartyaCsoport()
        {
            RENDSZER = new DBKartyaCsoport();
            RENDSZER.Id = 0;
            // Reading DBKartyaTipus.RENDSZER and NORMAL here runs DBKartyaTipus's static
            // constructor first.
            RENDSZER.KartyaTipus = DBKartyaTipus.RENDSZER;//a rendszerkártyacsoport típushoz tartozó kártyatipus rendszer
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;
            RENDSZER.Dij = 0;
            RENDSZER.Nyitas = 0;
            // Nyitas and Zaras are used here as whole hours. 0 to 24 covers the full day.
            RENDSZER.Zaras = 24;

            NORMAL = new DBKartyaCsoport();
            NORMAL.Id = 1;
            NORMAL.KartyaTipus = DBKartyaTipus.NORMAL;
            NORMAL.Nev = "NORMAL";
            NORMAL.Megjegyzes = NORMAL.Nev;
            NORMAL.Dij = 0;
            NORMAL.Nyitas = 0;
            NORMAL.Zaras = 24;
        }

        public DBKartyaCsoport()
        {
            this.Id = 0;
            this.Nev = "";
            this.Megjegyzes = "";
            this.Dij = 0;
            this.Nyitas = 0;
            // A new group defaults to Zaras 0, unlike the 24 used by the shared RENDSZER and
            // NORMAL groups.
            this.Zaras = 0;
            // Each group gets its own KartyaTipus object. SetKartyaTipusFromRow and Refresh write
            // into it in place.
            this.KartyaTipus = new DBKartyaTipus();
        }
        /// <summary>
        /// Kontruktor a DBKartyaCsoport tulajdonságainak SELECT hívásból származó DataRow alapján való beállítására.
        /// </summary>
        /// <param name="dr">DataRow típus ami tartalmazza a DBKartyaCsoport tulajdonságainak SELECT hívásból származó DataRow típusú paraméterét.</param>
        public DBKartyaCsoport(DataRow dr)
            : this()
        {
            this.SetIdFromRow(dr);
            this.SetNevFromRow(dr);
            this.SetMegjegyzesFromRow(dr);
            this.SetDijFromRow(dr);
            this.SetNyitasFromRow(dr);
            this.SetZarasFromRow(dr);
            // The D column is not read here, so IsDeleted stays false unless SetIsDeletedFromRow
            // is called.
            this.SetKartyaTipusFromRow(dr);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja az eszközök Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetIdFromRow(DataRow dr)
        {
            // Int32.Parse throws when ID is NULL or not numeric.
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
        /// Selectből a DataRow alapján beállítja a Dij tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetDijFromRow(DataRow dr)
        {
            this.Dij = DataRowValue.GetRowValue<Int32>(dr, "DIJ", 0);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a Nyitas tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetNyitasFromRow(DataRow dr)
        {
            this.Nyitas = DataRowValue.GetRowValue<Int32>(dr, "NYITAS", 0);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja a Zaras tulajdonságot.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetZarasFromRow(DataRow dr)
        {
            this.Zaras = DataRowValue.GetRowValue<Int32>(dr, "ZARAS", 0);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a KartyaTipus Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetKartyaTipusFromRow(DataRow dr)
        {
            // This changes the existing KartyaTipus object. If that object is a shared one, such
            // as DBKartyaTipus.NORMAL, the change reaches every holder of it.
            this.KartyaTipus.Id = DataRowValue.GetRowValue<int>(dr, "KARTYA_TIPUS_ID", 0);
            this.KartyaTipus.Nev = DataRowValue.GetRowValue<string>(dr, "KARTYA_TIPUS_NEV", "");
        }

        /// <summary>
        /// A kártyacsoport törölt-e?
        /// </summary>
        /// <param name="dr"></param>
        public void SetIsDeletedFromRow(System.Data.DataRow dr)
        {
            this.IsDeleted = DataRowValue.GetRowValue<int>(dr, "D", 0) > 0;
        }

        /// <summary>
        /// Az entitáshoz társított név string-jével tér vissza.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This returns null if Nev has been set to null. The constructors set it to "".
            return this.Nev;
        }

        /// <summary>
        /// Az entitás tulajdonságaival tér vissza.
        /// </summary>
        /// <returns></returns>
        public string ToStringAll()
        {
            return String.Format("ID: {0}; Név: {1}; Megjegyzés: {2}; Díj: {3}; Nyitas: {4}; Zaras: {5}; KT_id: {6}; KT_név: {7}; ", this.IdString, this.Nev, this.Megjegyzes, this.Dij, this.Nyitas, this.Zaras, this.KartyaTipus.IdString, this.KartyaTipus.Nev);
        }
        /// <summary>
        /// Az entitás értékeivel frissít.
        /// </summary>
        /// <param name="kcs"></param>
        public void Refresh(DBKartyaCsoport kcs)
        {
            this.Id = kcs.Id;
            this.Nev = kcs.Nev;
            this.Megjegyzes = kcs.Megjegyzes;
            this.Dij = kcs.Dij;
            this.Nyitas = kcs.Nyitas;
            this.Zaras = kcs.Zaras;
            // The card type is copied into this group's own KartyaTipus object, not assigned by
            // reference.
            this.KartyaTipus.Refresh(kcs.KartyaTipus);
            this.IsDeleted = kcs.IsDeleted;
        }
        /// <summary>
        /// Visszaad egy új, ezzel megegyező tulajdonságú példányt.
        /// </summary>
        /// <returns></returns>
        public DBKartyaCsoport Copy()
        {
            // Unlike Refresh, Copy gives the new group a fresh KartyaTipus created by Copy, so the
            // two groups never share it.
            DBKartyaCsoport i = new DBKartyaCsoport();
            i.Id = this.Id;
            i.Nev = this.Nev;
            i.Megjegyzes = this.Megjegyzes;
            i.Dij = this.Dij;
            i.Nyitas = this.Nyitas;
            i.Zaras = this.Zaras;
            i.KartyaTipus = this.KartyaTipus.Copy();
            i.IsDeleted = this.IsDeleted;
            return i;
        }
    }
}
