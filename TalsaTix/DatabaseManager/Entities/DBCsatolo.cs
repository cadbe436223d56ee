/*
 * Models a node of a parent–child hierarchy keyed by a short Id, where ApaId names the parent's
 * Id. CreateCsatoloTreeView links the nodes in a dictionary by scanning it once per node, filling
 * each node's child list and Apa reference. The Jog setter pushes true down to all descendants and
 * false up through all ancestors. Refresh deep-copies the child list but copies neither Apa nor
 * Jog.
 */
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Interfaces;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBCsatolo : EntityBase, INev
    {
        private short _id;
        private short _apaId;
        private string _nev;
        private bool _isDeleted;
        private List<DBCsatolo> _listGyerekCsatolo;
        private bool _jog;
        private DBCsatolo _apa;
        #region CONSTRUCTORS

        public DBCsatolo()
        {
            // A new node starts with Id 1 and an empty child list, so a default DBCeg's Csatolo
            // also carries Id 1.
            Id = 1;
            Nev = "";
            ListGyerekCsatolo = new List<DBCsatolo>();
        }

        public DBCsatolo(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetApaIdFromRow(dr);
            SetNevFromRow(dr);
        }

        #endregion

        #region STATIC METHODS

        /// <summary>
        /// Call this once the dictionary holds every node. A node whose ApaId matches no other node
        /// ends up with Apa null.
        /// </summary>
        public static void CreateCsatoloTreeView(ObservableDictionary<short,DBCsatolo> dict)
        {
            foreach (var csatolo in dict.Values)
            {
                csatolo._createListGyerekCsatolo(dict);
            }
        }

        #endregion

        #region PROPERTIES

        public short Id { get { return _id; } set { if (_id != value) { _id = value; OnPropertyChanged("Id"); } } }

        public short ApaId { get { return _apaId; } set { if (_apaId != value) { _apaId = value; OnPropertyChanged("ApaId"); } } }

        public string Nev { get { return _nev; } set { if (_nev != value) { _nev = value; OnPropertyChanged("Nev"); } } }

        public bool IsDeleted { get { return _isDeleted; } set { if (_isDeleted != value) { _isDeleted = value; OnPropertyChanged("IsDeleted"); } } }

        public List<DBCsatolo> ListGyerekCsatolo { get { return _listGyerekCsatolo; } set { if (_listGyerekCsatolo != value) { _listGyerekCsatolo = value; OnPropertyChanged("ListGyerekCsatolo"); } } }

        /// <summary>
        /// The propagation runs even when the value is unchanged. For a chain A→B→C, setting B.Jog
        /// to true also sets C but not A, and setting B.Jog to false also clears A but not C.
        /// </summary>
        public bool Jog { get { return _jog; } set { if (_jog != value) { _jog = value; OnPropertyChanged("Jog"); }
            if (value)
            {
                foreach (var csatolo in ListGyerekCsatolo)
                {
                    csatolo.Jog = value;
                }
            }
            else
            {
                if (Apa != null)
                    Apa.Jog = value;
            }
            } }

        public DBCsatolo Apa { get { return _apa; } set { if (_apa != value) { _apa = value; OnPropertyChanged("Apa"); } } }

        #endregion

        #region METHODS

        /// <summary>
        /// Clearing first lets the tree be rebuilt repeatedly without duplicate children.
        /// </summary>
        private void _createListGyerekCsatolo(ObservableDictionary<short,DBCsatolo> dict)
        {
            ListGyerekCsatolo.Clear();
            Apa = null;
            foreach (var value in dict.Values)
            {
                // The Id != Id test keeps a node whose ApaId equals its own Id from becoming its
                // own child or parent, so such a node acts as a root.
                if (value.ApaId == Id && value.Id != Id)
                    ListGyerekCsatolo.Add(value);
                if (value.Id == ApaId && value.Id != Id)
                    Apa = value;
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = short.Parse(dr["ID"].ToString());
        }

        public void SetApaIdFromRow(DataRow dr)
        {
            ApaId = short.Parse(dr["APA_ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = Database.DataRowValue.GetRowValue(dr, "NEV", "");
        }

        /// <summary>
        /// Children are replaced by recursive copies. Those copies have Apa null, so the copied
        /// subtree is not linked upward until CreateCsatoloTreeView runs on it.
        /// </summary>
        public void Refresh(DBCsatolo e)
        {
            Id = e.Id;
            ApaId = e.ApaId;
            Nev = e.Nev;
            IsDeleted = e.IsDeleted;

            ListGyerekCsatolo.Clear();
            foreach (var p in e.ListGyerekCsatolo)
            {
                ListGyerekCsatolo.Add(p.Copy());
            }
        }

        public DBCsatolo Copy()
        {
            DBCsatolo p = new DBCsatolo();
            p.Refresh(this);

            return p;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            return Nev;
        }

        public string ToStringAll()
        {
            return string.Format("ID: {0}; Tipus: {1};", Id, Nev);
        }
        #endregion
    }
}
