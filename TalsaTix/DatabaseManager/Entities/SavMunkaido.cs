/*
 * Builds one summary row per DBMunkaido record, keyed by its Vendeg id, where each row totals
 * Idotartam per MozgasJogcimId and carries a brush per colour. CreateSavFromMunkaido clears the
 * static brush cache and then calls _createSavRow for each record. _createSavRow turns each valid
 * DBTranzakcio into an item through _createSavItemFromTranzakcio. When the entry's
 * KilepesMozgasJogcimId qualifies, it also adds a synthesized item covering the gap up to the next
 * entry. It finishes by assigning cached brushes. GetMaxIdotartam returns the largest row total.
 */
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace TalsaTix.DatabaseManager.Entities
{
    public class SavMunkaido : EntityBase
    {
        #region Property

        private Dictionary<int, SavRowMunkaido> _dictSavRow;
        public Dictionary<int, SavRowMunkaido> DictSavRow
        {
            get { return _dictSavRow; }
            set { if (_dictSavRow != value) { _dictSavRow = value; OnPropertyChanged("DictSavRow"); } }
        }

        #endregion

        #region Constructor

        public SavMunkaido()
        {
            DictSavRow = new Dictionary<int, SavRowMunkaido>();
        } 

        #endregion

        #region Static methods
        /// <summary>
        /// Cache keyed by the ARGB value in Szin. Because it is static it is shared by every call,
        /// and all items of one colour receive the same Brush instance.
        /// </summary>
        static Dictionary<int, Brush> _dictBrush = new Dictionary<int, Brush>();

        public static SavMunkaido CreateSavFromMunkaido(List<DBMunkaido> list, FilterDateTime fdt, List<short> listMozgasJogcim)
        {
            SavMunkaido savMunkaido = new SavMunkaido();
            _dictBrush.Clear();
            foreach (DBMunkaido entity in list)
            {
                SavRowMunkaido savrm = _createSavRow(entity, fdt, listMozgasJogcim); 
                // Dictionary.Add throws ArgumentException if two records in list have the same
                // Vendeg id.
                savMunkaido.DictSavRow.Add(savrm.Vendeg.Id, savrm);
            }

            return savMunkaido;
        }



        private static SavRowMunkaido _createSavRow(DBMunkaido munkaido, FilterDateTime fdt, List<short> listMozgasJogcim)
        {
            SavRowMunkaido ret = new SavRowMunkaido();
            ret.Munkaido = munkaido;
            ret.FDT = fdt;

            for (int i = 0; i < munkaido.ListTranzakcio.Count; i++)
            {
                DBTranzakcio tr = munkaido.ListTranzakcio[i];
                if (tr.IsValid)
                {
                    ret.AddSavItemMunkaido(_createSavItemFromTranzakcio(tr));             
                    // The gap after an entry is credited only when its KilepesMozgasJogcimId is
                    // neither KILEPES nor NINCS_JOGCIM and appears in listMozgasJogcim.
                    if (tr.KilepesMozgasJogcimId != DBMozgasJogcim.KILEPES.Id &&
                        tr.KilepesMozgasJogcimId != DBMozgasJogcim.NINCS_JOGCIM.Id &&
                        listMozgasJogcim.Contains(tr.KilepesMozgasJogcimId))
                    {
                        if (i < munkaido.ListTranzakcio.Count - 1) // only if a further entry follows
                        {
                            // The synthesized entry runs from tr's VegDatumIdo to the next entry's
                            // KezdoDatumIdo and uses tr's KilepesMozgasJogcimId as its
                            // MozgasJogcimId. Its Idotartam is therefore merged into the row under
                            // that id.
                            DBTranzakcio ujKilepes = new DBTranzakcio();
                            ujKilepes.Kartya = tr.Kartya;
                            ujKilepes.KezdoRekordId = tr.VegRekordId;
                            ujKilepes.BelepesDatumIdo = tr.KilepesDatumIdo;
                            ujKilepes.MozgasJogcimSzin = tr.KilepesMozgasJogcimSzin;
                            ujKilepes.MozgasJogcimId = tr.KilepesMozgasJogcimId;
                            ujKilepes.MozgasJogcimNev = tr.KilepesMozgasJogcimNev;
                            ujKilepes.KezdoDatumIdo = tr.VegDatumIdo;
                            ujKilepes.KilepesMozgasJogcimId = tr.KilepesMozgasJogcimId;
                            ujKilepes.KilepesMozgasJogcimNev = tr.KilepesMozgasJogcimNev;
                            ujKilepes.TranzakcioAllapot = 4;
                            ujKilepes.VegDatumIdo = munkaido.ListTranzakcio[i + 1].KezdoDatumIdo; 
                            ujKilepes.RefreshIdotartam();

                            // If ujKilepes is not IsValid, the factory returns null and
                            // AddSavItemMunkaido ignores it.
                            ret.AddSavItemMunkaido(_createSavItemFromTranzakcio(ujKilepes));             
                        }
                    }
                }
            }
            // Brushes are assigned after all additions. Items are merged per MozgasJogcimId, so
            // only the surviving item of each id needs one.
            foreach (SavItemMunkaido si in ret.DistSavItem.Values)
            {
                if (!_dictBrush.ContainsKey(si.Szin))
                {
                    Brush b = ImageProcessing.CreateBrushFromARGB(si.Szin);
                    _dictBrush.Add(si.Szin, b);
                }
                si.Brush = _dictBrush[si.Szin];
            }


            return ret;
        }



        /// <summary>
        /// Returns null for an invalid entry; callers rely on AddSavItemMunkaido skipping null.
        /// </summary>
        private static SavItemMunkaido _createSavItemFromTranzakcio(DBTranzakcio tr)
        {
            SavItemMunkaido ret = null;
            if (tr.IsValid)
            {
                ret = new SavItemMunkaido();
                ret.Idotartam = tr.Idotartam;
                ret.MozgasJogcimId = tr.MozgasJogcimId;
                ret.MozgasJogcimNev = tr.MozgasJogcimNev;
                ret.Szin = tr.MozgasJogcimSzin;
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Returns zero when there are no rows. Example: rows totalling 7h and 9h give 9h.
        /// </summary>
        public TimeSpan GetMaxIdotartam()
        {
            TimeSpan ts = new TimeSpan();
            foreach (var item in DictSavRow.Values)
            {
                TimeSpan ts2 = item.GetSumIdotartam();
                if (ts2.Ticks > ts.Ticks)
                    ts = ts2;
            }
            return ts;
        }


    }
}
