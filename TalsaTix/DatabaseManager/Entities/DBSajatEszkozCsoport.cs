/*
 * Holds a named group of DBDevice entries together with a DBFelhasznalo, with change-notifying
 * properties. The row constructor reads the group's Id and name and the user's Id and name; the
 * device dictionary is filled separately, keyed by each device's Id. Refresh and Copy take the
 * user and every device through their own Copy methods, so the result holds whatever those methods
 * return rather than the source's references.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBSajatEszkozCsoport : EntityBase
    {
        private int _id;
        private string _idString;
        private DBFelhasznalo _felhasznalo;
        private string _nev;
        private ObservableDictionary<uint, DBDevice> _odEszkozok;
        private bool _isDeleted;
        /// <summary>
        /// Felhasznalo and ODEszkozok are created here so the row setters, Refresh and Copy can
        /// write into them without null checks. Id = 0 matches the field default, so the setter
        /// returns early and IdString stays null.
        /// </summary>
        public DBSajatEszkozCsoport()
        {
            Id = 0;
            Nev = "";
            Felhasznalo = new DBFelhasznalo();            
            ODEszkozok = new ObservableDictionary<uint, DBDevice>();
        }

        /// <summary>
        /// IsDeleted and the devices are not read from the row; SetIsDeletedFromRow exists but is
        /// not called here.
        /// </summary>
        public DBSajatEszkozCsoport(DataRow dr) :
            this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetFelhasznaloFromRow(dr);
        }

        public int Id
        {
            get { return _id; }
            set
            {
                // The equality check comes before IdString is updated, so IdString changes only
                // when Id does: 12 gives "ECS00012". Id itself raises no change notification.
                if (value == _id) return;
                _id = value;
                IdString = string.Format("ECS{0}", value.ToString("00000"));
            }
        }


        public string IdString
        {
            get { return _idString; }
            set
            {
                if (value == _idString) return;
                _idString = value;
                OnPropertyChanged("IdString");
            }
        }


        public DBFelhasznalo Felhasznalo
        {
            get { return _felhasznalo; }
            set
            {
                if (value == _felhasznalo) return;
                _felhasznalo = value;
                OnPropertyChanged("Felhasznalo");
            }
        }


        public string Nev
        {
            get { return _nev; }
            set
            {
                if (value == _nev) return;
                _nev = value;
                OnPropertyChanged("Nev");
            }
        }

        public ObservableDictionary<uint, DBDevice> ODEszkozok
        {
            get { return _odEszkozok; }
            set
            {
                if (_odEszkozok == value) return;
                _odEszkozok = value;
                OnPropertyChanged("ODEszkozok");
            }
        }

        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted == value)
                {
                    return;
                }

                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetFelhasznaloFromRow(DataRow dr)
        {
            // Writes into the existing Felhasznalo object rather than replacing it, so this class
            // raises no Felhasznalo notification.
            Felhasznalo.Id = DataRowValue.GetRowValue(dr, "FELHASZNALO_ID", 0);
            Felhasznalo.Nev = DataRowValue.GetRowValue(dr, "FELHASZNALO_NEV", "");
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // The D column is read as an int with default 0; any positive value marks the group
            // deleted.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            return string.Format(
                    "ID: {0}; Név: {1}; Felhasználó_név: {2}; ",
                    IdString,
                    Nev,
                    Felhasznalo.Nev
                );
        }

        public void Refresh(DBSajatEszkozCsoport ecs)
        {
            Id = ecs.Id;
            Nev = ecs.Nev;
            Felhasznalo = ecs.Felhasznalo.Copy();
            IsDeleted = ecs.IsDeleted;
            // The device dictionary is emptied first, then refilled with a copy of each source
            // device keyed by its Id.
            ODEszkozok.Clear();
            foreach (DBDevice e in ecs.ODEszkozok.OC)
            {
                ODEszkozok.Add(e.Id, e.Copy());
            }
        }

        public DBSajatEszkozCsoport Copy()
        {
            // A fresh instance starts with an empty device dictionary, so the loop can add without
            // clearing.
            DBSajatEszkozCsoport ecs = new DBSajatEszkozCsoport();
            ecs.Id = Id;
            ecs.Nev = Nev;
            ecs.Felhasznalo = Felhasznalo.Copy();
            ecs.IsDeleted = IsDeleted;
            foreach (DBDevice e in _odEszkozok.OC)
            {
                ecs.ODEszkozok.Add(e.Id, e.Copy());
            }
            return ecs;
        }
    }
}
