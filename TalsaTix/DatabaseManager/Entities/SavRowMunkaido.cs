/*
 * Summarises one DBMunkaido record as one SavItemMunkaido per MozgasJogcimId, each holding the
 * total Idotartam for that id. AddSavItemMunkaido merges items that share an id. GetSumIdotartam
 * adds the per-id totals into the row total.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using System;
using System.Collections.Generic;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SavRowMunkaido : EntityBase
    {
        #region Property

        private DBMunkaido _munkaido;
        private FilterDateTime _fdt;
        private Dictionary<short, SavItemMunkaido> _distSavItem;

        /// <summary>
        /// Reads through Munkaido, so Munkaido must be set before this is used.
        /// </summary>
        public DBVendeg Vendeg
        {
            get { return Munkaido.Vendeg; }
        }

        #region Notify property
        public DBMunkaido Munkaido
        {
            get { return _munkaido; }
            set { if (_munkaido != value) { _munkaido = value; OnPropertyChanged("Munkaido"); } }

        }
        public FilterDateTime FDT
        {
            get { return _fdt; }
            set { if (_fdt != value) { _fdt = value; OnPropertyChanged("FDT"); } }
        }
        public Dictionary<short, SavItemMunkaido> DistSavItem
        {
            get { return _distSavItem; }
            set { if (_distSavItem != value) { _distSavItem = value; OnPropertyChanged("DistSavItem"); } }
        } 
        #endregion
        #endregion


        #region Constructor
        public SavRowMunkaido()
        {
            DistSavItem = new Dictionary<short, SavItemMunkaido>();
        }
        #endregion

        #region Methods

        public void AddSavItemMunkaido(SavItemMunkaido si)
        {
            if (si == null)
                return;
            // The first item for an id is stored as is. Later items only add their Idotartam to
            // it, so that first object is modified. Example: 2h then 30m under one id leave one
            // item of 2h30m.
            if (!DistSavItem.ContainsKey(si.MozgasJogcimId))
                DistSavItem.Add(si.MozgasJogcimId, si);
            else
                DistSavItem[si.MozgasJogcimId].Idotartam += si.Idotartam;
        }

        public TimeSpan GetSumIdotartam()
        {
            TimeSpan ret = new TimeSpan();
            foreach (SavItemMunkaido item in DistSavItem.Values)
            {
                ret = ret.Add(item.Idotartam);
            }
            return ret;
        } 
        #endregion

    }
}
