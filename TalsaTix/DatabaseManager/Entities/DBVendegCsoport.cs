/*
 * Represents a guest group with a name, a note, a deleted flag, a DBCsatolo reference, a work-time
 * template id and a dictionary of group property records. Rows fill the basic fields and the
 * DBCsatolo through the SetXFromRow helpers. Refresh copies another group into this one, and Copy
 * builds a fresh instance through Refresh. GetIdList turns a set of groups into a comma-separated
 * id string for SQL, and GetId exposes the id as a long for IRekord.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBVendegCsoport : EntityBase, IRekord, INev
    {
        /// <summary>
        /// Shared static instance; every reader, including DBVendeg.RENDSZER, gets this same
        /// object.
        /// </summary>
        public static DBVendegCsoport RENDSZER;

        static DBVendegCsoport()
        {
            RENDSZER = new DBVendegCsoport();
            RENDSZER.Id = 0;
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = RENDSZER.Nev;
        }

        public DBVendegCsoport()
        {
            Id = 0;
            Nev = "";
            Megjegyzes = "";
            TulajdonsagList = new Dictionary<int, DBVendegCsoportTulajdonsag>();
            Csatolo = new DBCsatolo();
        }

        /// <summary>
        /// Reads ID, NEV, MEGJEGYZES and the DBCsatolo id and name; D, the work-time template id
        /// and the property records are not taken from the row here.
        /// </summary>
        public DBVendegCsoport(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetCsatoloFromRow(dr);
        }

        /// <summary>
        /// Az Id-k vesszővel elválasztott listája SQL IN feltételhez (pl. 2,3,4); üres szótár esetén -1
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        public static string GetIdList(ObservableDictionary<int, DBVendegCsoport> dict)
        {
            StringBuilder sb = new StringBuilder();
            if (dict.Count == 0)
                sb.Append("-1");
            else
            {
                // isFirst suppresses the separator before the first id. Groups with ids 2, 3 and 4
                // give "2,3,4", in the order that dict.OC yields them.
                bool isFirst = true;
                foreach (DBVendegCsoport v in dict.OC)
                {
                    if (!isFirst)
                        sb.Append(",");
                    else
                        isFirst = false;
                    sb.Append(string.Format("{0}", v.Id));
                }
            }
            return sb.ToString();
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // Rebuilt before the change check: Id 12 gives "VCS00012", and the constructor's
                // Id = 0 gives "VCS00000".
                IdString = string.Format("VCS{0}", value.ToString("00000"));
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

        private DBCsatolo _csatolo;
        public DBCsatolo Csatolo
        {
            get { return _csatolo; }
            set
            {
                if (_csatolo == value) return;
                _csatolo = value;
                OnPropertyChanged("Csatolo");
            }
        }


        private Dictionary<int, DBVendegCsoportTulajdonsag> _tulajdonsagList;
        public Dictionary<int, DBVendegCsoportTulajdonsag> TulajdonsagList
        {
            get { return _tulajdonsagList; }
            set
            {
                if (value != _tulajdonsagList)
                {
                    _tulajdonsagList = value;
                    OnPropertyChanged("TulajdonsagList");
                }
            }
        }

        private int _munkaidoSablonId;
        public int MunkaidoSablonId
        {
            get { return _munkaidoSablonId; }
            set
            {
                if (_munkaidoSablonId != value)
                {
                    _munkaidoSablonId = value;
                    OnPropertyChanged("MunkaidoSablonId");
                }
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
        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }
        public void SetCsatoloFromRow(DataRow dr)
        {
            // short.Parse throws FormatException on DBNull, whose text is empty, and
            // OverflowException outside -32768..32767. The id and name go into the existing
            // Csatolo object rather than a new one.
            Csatolo.Id = short.Parse(dr["CSATOLO_ID"].ToString());
            Csatolo.Nev = DataRowValue.GetRowValue(dr, "CSATOLO_NEV", "");
        }
        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Any D value above 0 marks the group deleted.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", 0) > 0 ? true : false;
        }

        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            return string.Format("ID: {0}; Nev: {1}; Megjegyzés: {2}; ", IdString, Nev, Megjegyzes);
        }

        /// <summary>
        /// Copies Id, Nev, Megjegyzes, the DBCsatolo contents and MunkaidoSablonId. It then swaps
        /// in a new dictionary of copied property records, so this group holds Copy results instead
        /// of vcs's own property objects, and a TulajdonsagList notification is raised.
        /// </summary>
        public void Refresh(DBVendegCsoport vcs)
        {
            Id = vcs.Id;
            Nev = vcs.Nev;
            Megjegyzes = vcs.Megjegyzes;
            Csatolo.Refresh(vcs.Csatolo);
            MunkaidoSablonId = vcs.MunkaidoSablonId;
            TulajdonsagList = new Dictionary<int, DBVendegCsoportTulajdonsag>();
            foreach (int key in vcs.TulajdonsagList.Keys)
            {
                TulajdonsagList.Add(key, vcs.TulajdonsagList[key].Copy());
            }
        }

        public DBVendegCsoport Copy()
        {
            // The fresh instance has its own DBCsatolo from the constructor, which Refresh fills
            // in place, so the copy does not share it with the source.
            DBVendegCsoport vcs = new DBVendegCsoport();
            vcs.Refresh(this);
            return vcs;
        }

        public long GetId()
        {
            // Widened from int to long to match IRekord.
            return Id;
        }

    }
}
