/*
 * Represents a zone with a name, a note, a capacity and a deleted flag, filled from a DataRow
 * through the SetXFromRow helpers and raising OnPropertyChanged on each real change. Refresh and
 * Copy move the same five fields, one into an existing zone and one into a new one, and GetId
 * gives the id as a long for IRekord. Three shared static zones with fixed ids 0, 1 and 2 are
 * built once in the static constructor. KULTER's name is also the default zone name in
 * DBVendegTartozkodasHely.
 */
using TalsaTix.Database;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBZona : EntityBase, IRekord, INev
    {
        /// <summary>
        /// Public static fields, so each reader gets the same mutable object, and a change to its
        /// properties is seen everywhere it is used.
        /// </summary>
        public static DBZona RENDSZER;
        public static DBZona BELTER;
        public static DBZona KULTER;

        static DBZona()
        {
            RENDSZER = new DBZona();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;

            BELTER = new DBZona();
            BELTER.Id = 1;
            BELTER.Nev = "BELTÉR";
            BELTER.Megjegyzes = BELTER.Nev;

            KULTER = new DBZona();
            KULTER.Id = 2;
            KULTER.Nev = "KÜLTÉR";
            KULTER.Megjegyzes = KULTER.Nev;
        }

        public DBZona()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            Kapacitas = 0;
        }

        /// <summary>
        /// Reads ID, NEV, MEGJEGYZES and KAPACITAS; the D column is left to SetIsDeletedFromRow.
        /// </summary>
        public DBZona(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetKapacitasFromRow(dr);
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // Rebuilt before the change check: Id 1 gives "Z00001", and the constructor's Id =
                // 0 gives "Z00000".
                IdString = string.Format("Z{0}", value.ToString("00000"));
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

        private string _nev;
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

        private string _megjegyzes;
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

        private int _kapacitas;
        public int Kapacitas
        {
            get { return _kapacitas; }
            set
            {
                if (_kapacitas != value)
                {
                    _kapacitas = value;
                    OnPropertyChanged("Kapacitas");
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
                    OnPropertyChanged("IsDeleted");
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
        /// A rowból beállítja a NEV-et a Nev-be
        /// </summary>
        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }
        /// <summary>
        /// A rowból beállítja a MEGJEGYZES-t a Megjegyzes-be
        /// </summary>
        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }
        /// <summary>
        /// A rowból beállítja a KAPACITAS-t az Kapacitas-ba
        /// </summary>
        public void SetKapacitasFromRow(DataRow dr)
        {
            // Read with int.Parse rather than GetRowValue, so a DBNull or non-numeric capacity
            // throws FormatException and stops the DataRow constructor.
            Kapacitas = int.Parse(dr["KAPACITAS"].ToString());
        }
        /// <summary>
        /// A rowból beállítja a D-t az IsDeleted-be
        /// </summary>
        /// <param name="dr"></param>
        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any D value above 0 counts as deleted.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            return string.Format("ID: {0}; Név: {1}; Megjegyzés: {2}; Kapacitás: {3} ", IdString, Nev, Megjegyzes, Kapacitas);
        }

        public void Refresh(DBZona z)
        {
            // Assigning through the setters raises notifications only for fields that differ, and
            // the Id setter also refreshes IdString.
            Id = z.Id;
            Nev = z.Nev;
            Megjegyzes = z.Megjegyzes;
            Kapacitas = z.Kapacitas;
            IsDeleted = z.IsDeleted;
        }

        public DBZona Copy()
        {
            // Copies the same five fields as Refresh, directly into a new zone, so later changes
            // to the copy leave the source and the static instances untouched.
            DBZona zona = new DBZona();
            zona.Id = Id;
            zona.Nev = Nev;
            zona.Megjegyzes = Megjegyzes;
            zona.Kapacitas = Kapacitas;
            zona.IsDeleted = IsDeleted;
            return zona;
        }


        public long GetId()
        {
            // Reads the backing field that the Id getter also returns, widened to long for
            // IRekord.
            return _id;
        }
    }
}
