/*
 * Builds one DBKimutatasKorrigaltMunkaido row per DBVendeg for the DBVendegCsoport items chosen in
 * mddcbVendegCsoport over the date range in dts. A chosen row can be handed on through
 * KorrigaltMunkaidoEvent. refresh_OnClick copies the selected groups and reads the filter, then
 * starts _lekerdezes on a thread-pool thread with the delegate's BeginInvoke.
 * LekerdezesCallbackMethod marshals back to the UI context captured in the constructor, puts the
 * EndInvoke result into OCEntities and closes the progress bar. _lekerdezes resolves the groups to
 * DBVendeg entries, loads the calendar for the range once and caches one DBMunkaidoSablon per
 * group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Properties;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Windows.Input;


namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasVendegKorrigaltMunkaido.xaml
    /// </summary>
    public partial class UCKimutatasVendegKorrigaltMunkaido : UserControl
    {
        #region "Delegates and Events"
        /// <summary>
        /// Subscribers get the chosen row together with the FilterDateTime read at that moment, so
        /// they can work on the same date range.
        /// </summary>
        public delegate void KorrigaltMunkaidoEventHandler(object sender, DBKimutatasKorrigaltMunkaido munkaido, FilterDateTime fdt);
        public event KorrigaltMunkaidoEventHandler KorrigaltMunkaidoEvent;
        private void RaiseKorrigaltMunkaidoEvent(object sender, DBKimutatasKorrigaltMunkaido munkaido, FilterDateTime fdt)
        {
            // With no subscriber attached, _showTranzakciok has no visible effect for a valid
            // selection.
            if (KorrigaltMunkaidoEvent != null)
                KorrigaltMunkaidoEvent(sender, munkaido, fdt);
        }
        #endregion "Delegates and Events"

        /// <summary>
        /// Backs OCEntities for binding; each query result replaces the collection instead of
        /// filling this default instance.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBKimutatasKorrigaltMunkaido>),
                                      typeof(UCKimutatasVendegKorrigaltMunkaido), new PropertyMetadata(new ObservableCollection<DBKimutatasKorrigaltMunkaido>()));
        /// <summary>
        /// Captured at construction; LekerdezesCallbackMethod posts result handling through it so
        /// OCEntities and the progress bar are touched on the creating thread.
        /// </summary>
        private SynchronizationContext _context;
        protected string _ucName = "";

        public UCKimutatasVendegKorrigaltMunkaido()
        {
            InitializeComponent();
            _ucName = "Személy korrigált munkaidő";
            _context = SynchronizationContext.Current;
        }

        //Entities
        public ObservableCollection<DBKimutatasKorrigaltMunkaido> OCEntities
        {
            get { return (ObservableCollection<DBKimutatasKorrigaltMunkaido>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get 
            {
                return dts.FilterDateTime;
            }
        }

        /// <summary>
        /// Resets to no rows, an empty group drop-down and the current month as date range.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            mddcbVendegCsoport.Clear();
            dts.SelectThisMonth();
        }

        /// <summary>
        /// The class does not implement IDisposable, so this runs only when called directly; it
        /// just empties the bound collection.
        /// </summary>
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }

        /// <summary>
        /// Reloads every DBVendegCsoport, sorted by Nev, whenever the list opens; refresh_OnClick
        /// also calls it with a null sender before reading the selection.
        /// </summary>
        private void MaxDropDownComboBoxVendegCsoport_DropDownEvent(object sender)
        {
            mddcbVendegCsoport.ItemsSource = DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport().Values;
            mddcbVendegCsoport.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        //TOOLBAR
        //REFRESH
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxVendegCsoport_DropDownEvent(null);
                List<DBVendegCsoport> listVendegCsoport = new List<DBVendegCsoport>();
                var it = mddcbVendegCsoport.SelectedItems;
                // With nothing selected an empty list is passed on unchanged; what an empty list
                // yields is decided by VendegIdLekerdezesVendegCsoportokhoz.
                if(it.Count>0)
                {
                    foreach (DBVendegCsoport item in it)
                    {
                        listVendegCsoport.Add(item);    
                    }
                }
                // Updates the filter before FDT is handed to the background query.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(FDT, listVendegCsoport);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        //EXPORT
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGridJogcim);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        //END TOOLBAR

        //UPDATE
        private void _updateEntities(List<DBKimutatasKorrigaltMunkaido> entities)
        {
            // Assigns a new collection so the grid rebinds in one step; called on the UI thread
            // from LekerdezesCallbackMethod.
            OCEntities = new ObservableCollection<DBKimutatasKorrigaltMunkaido>(entities);
        }

        private void bVendegMozgasJogcimmel_Click(object sender, RoutedEventArgs e)
        {
            _showTranzakciok();
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marks the double-click handled so it goes no further; with no row selected it
            // returns quietly, whereas the button path warns through _showTranzakciok.
            e.Handled = true;
            if (dataGridJogcim.SelectedItem == null) return;
            _showTranzakciok();
        }

        private void _showTranzakciok()
        {
            try
            {
                // A null selection or one of another type both lead to the warning below.
                DBKimutatasKorrigaltMunkaido item = dataGridJogcim.SelectedItem as DBKimutatasKorrigaltMunkaido;
                if (item == null)
                {
                    Program.ShowWarningMessageBox("Nincs kijelölt személy!", "Figyelmeztetés");
                    return;
                }

                // Hands the row and the current FDT to subscribers; the handling itself happens in
                // their code.
                RaiseKorrigaltMunkaidoEvent(this, item, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Vendeg_OnClick", "Hiba a kártya tulajdonosának megnyitásakor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            // The foreach casts every tab item to MyImageTabItem, so any other item type throws
            // InvalidCastException; every tab refreshes its image.
            foreach (TalsaTix.WPF.Controls.MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as TalsaTix.WPF.Controls.MyImageTabItem).ChangeImage();
        }
        //END UPDATE

        #region "Aszinkron lekérdezés"
        delegate List<DBKimutatasKorrigaltMunkaido> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport);

        ///<summary>
        /// Aszinkron lekérdezés
        ///</summary>
        private void LekerdezesAsync(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
        {
            // The delegate instance is also the async state, so the callback completes the same
            // instance with EndInvoke.
            AsyncLekerdezesDelegate asyncT = _lekerdezes;
            // Starts _lekerdezes on a thread-pool thread; the callback runs on that thread when it
            // ends, also after an exception.
            asyncT.BeginInvoke(fdt, listVendegCsoport, LekerdezesCallbackMethod, asyncT);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        ///<summary>
        /// Lekérdezés kész
        ///</summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the captured context via Send, which blocks the worker thread until the grid
            // is updated.
            SendOrPostCallback o = delegate
            {
                try
                {
                    IAsyncResult result = ar;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception from _lekerdezes, which is logged in the
                    // catch below.
                    List<DBKimutatasKorrigaltMunkaido> entities = del.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // In finally so the progress bar closes whether the query succeeded or failed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(o, ar);
        }
        #endregion

        #region "Lekérdezések"
        /// <summary>
        /// Runs on the worker thread; only the filter and group list passed in are used as input.
        /// </summary>
        private List<DBKimutatasKorrigaltMunkaido> _lekerdezes(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
        {
            List<DBKimutatasKorrigaltMunkaido> entities = new List<DBKimutatasKorrigaltMunkaido>();

            VendegKimutatasRepository vkR = new VendegKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());
            List<DBVendeg> lv = vkR.VendegIdLekerdezesVendegCsoportokhoz(listVendegCsoport);

            // Keyed by VendegCsoport Id so each group's DBMunkaidoSablon is read once, however
            // many DBVendeg entries share it.
            Dictionary<int, DBMunkaidoSablon> vendegMunkaidoSablonok = new Dictionary<int, DBMunkaidoSablon>();

            int total = 0;
            // The calendar is read once for the whole MettolDatum–MeddigDatum range and the same
            // result is passed to every per-person calculation.
            KalendarRepository kR = new KalendarRepository(new RepositoryInfo(DataSources.Instance.DataManager));
            //Kalendárium lekérdezése
            var kat = kR.KalendarLekerdezes(fdt.MettolDatum, fdt.MeddigDatum);

            MunkaidoSablonRepository msR = new MunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());
            RelVendegCsoportMunkaidoSablonRepository rvcmR = new RelVendegCsoportMunkaidoSablonRepository(DataSources.Instance.CreateRepositoryInfo());

            foreach (DBVendeg i in lv)
            {
                // The first DBVendeg of a group fills the cache, e.g. five entries in two groups
                // cause two template reads, not five.
                if(! vendegMunkaidoSablonok.ContainsKey(i.VendegCsoport.Id))
                {
                    int ms = rvcmR.VendegCsoportMunkaidoSablonIdLekerdezes(i.VendegCsoport.Id);
                    DBMunkaidoSablon mss = msR.MunkaidoSablonLekerdezes(ms);
                    vendegMunkaidoSablonok.Add(i.VendegCsoport.Id, mss);
                }

                // The lookup cannot miss because the block above adds the key whenever it is
                // absent.
                DBKimutatasKorrigaltMunkaido k = vkR.KorrigaltMunkaidoLekerdezesVendegIdMozgasJogcimmel(fdt, i, vendegMunkaidoSablonok[i.VendegCsoport.Id], kat);
                entities.Add(k);
                total++;
                // Percentage of DBVendeg entries done, e.g. 4 entries give 25, 50, 75, 100; an
                // empty list skips the loop, so no division happens.
                Program.SetProgressBarValue((int)(total / (double)lv.Count * 100));
            }

            // Orders rows by VendegNev using String.CompareTo, which compares by the current
            // culture; List.Sort is not stable, so equal names may come in any order.
            entities.Sort(delegate(DBKimutatasKorrigaltMunkaido a, DBKimutatasKorrigaltMunkaido b)
            {
                return a.VendegNev.CompareTo(b.VendegNev);
            });

            return entities;
        }

        #endregion

    }
}
