/*
 * Shows a per-person summary table of durations broken down by MozgasJogcim, plus a chart in
 * ucSav, for a date range and an optional set of selected DBVendegCsoport groups. refresh_OnClick
 * collects the selected groups and calls LekerdezesAsync, which runs _lekerdezes on a thread-pool
 * thread. _lekerdezes fetches one DBMunkaido per DBVendeg inside a database transaction.
 * LekerdezesCallbackMethod then marshals the result back through the SynchronizationContext
 * captured in the constructor. _updateEntities replaces OCEntities and _drawSav rebuilds the chart
 * and a pivot DataTable whose columns depend on which MozgasJogcim ids appear in the data.
 * Clicking a chart header label raises MunkaidoEvent with that row's DBMunkaido and
 * FilterDateTime.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Babilon.Display.Controls;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasVendegOsszesitettMozgasJogcimmel : UserControl
    {
        #region Vars

        /// <summary>
        /// Text inserted into the progress bar caption and error messages; set once in the
        /// constructor.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// Captured in the constructor, so the control must be constructed on the UI thread for
        /// LekerdezesCallbackMethod to run UI updates there.
        /// </summary>
        private SynchronizationContext _context;

        public delegate void MunkaidoEventHandler(object sender, DBMunkaido munkaido, FilterDateTime fdt);

        #endregion Vars

        #region Properties

        /// <summary>
        /// The default collection in this metadata is a single object shared by every instance
        /// until OCEntities is assigned; _updateEntities always assigns a new collection rather
        /// than filling that default.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof(ObservableCollection<DBMunkaido>),
            typeof(UCKimutatasVendegOsszesitettMozgasJogcimmel),
            new PropertyMetadata(new ObservableCollection<DBMunkaido>()));

        public ObservableCollection<DBMunkaido> OCEntities
        {
            get { return (ObservableCollection<DBMunkaido>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        public static readonly DependencyProperty OCMozgasJogcimProperty = DependencyProperty.Register(
            "OCMozgasJogcim", typeof(ObservableCollection<DBMozgasJogcim>),
            typeof(UCKimutatasVendegOsszesitettMozgasJogcimmel),
            new PropertyMetadata(new ObservableCollection<DBMozgasJogcim>()));

        public ObservableCollection<DBMozgasJogcim> OCMozgasJogcim
        {
            get { return (ObservableCollection<DBMozgasJogcim>) GetValue(OCMozgasJogcimProperty); }
            set { SetValue(OCMozgasJogcimProperty, value); }
        }

        /// <summary>
        /// Reads the filter currently held by dts; refresh_OnClick calls dts.RefreshDateTimeFilter
        /// first so this returns the values the user entered.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion Properties

        #region Events

        public event MunkaidoEventHandler MunkaidoEvent;

        /// <summary>
        /// Copying the delegate to a local keeps an unsubscription between the null check and the
        /// call from producing a null invocation.
        /// </summary>
        private void RaiseMunkaidoEvent(object sender, DBMunkaido munkaido, FilterDateTime fdt)
        {
            MunkaidoEventHandler handler = MunkaidoEvent;
            if (handler != null) handler(sender, munkaido, fdt);
        }

        #endregion Events

        #region Constructor

        public UCKimutatasVendegOsszesitettMozgasJogcimmel()
        {
            InitializeComponent();
            _ucName = "Személy összesített mozgások jogcímmel";
            _context = SynchronizationContext.Current;
            OCMozgasJogcim = DBMozgasJogcimProvider.Instance.ODMozgasJogcim.OC;

            ucSav.InitSize(100, 630, 60);
            ucSav.ClearHeader();
            // Routes clicks on chart header labels to ucSav_HeaderLabelClickEvent, which turns
            // them into MunkaidoEvent.
            ucSav.HeaderLabelClickEvent += ucSav_HeaderLabelClickEvent;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Resets the control to its start state: empty results and chart, no group or MozgasJogcim
        /// selection, and the current month as the date range.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucSav.Clear();

            mddcbVendegCsoport.Clear();
            mddcbMozgasJogcim.Clear();

            dts.SelectThisMonth();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }

        #endregion Methods

        #region EventHandling

        /// <summary>
        /// Expects an AutoSizeTextBlock whose DataContext is a SavRowMunkaido; any other sender
        /// causes a NullReferenceException that is logged, and no event is raised.
        /// </summary>
        private void ucSav_HeaderLabelClickEvent(object sender)
        {
            try
            {
                AutoSizeTextBlock tbl = sender as AutoSizeTextBlock;

                SavRowMunkaido savrm = tbl.DataContext as SavRowMunkaido;

                RaiseMunkaidoEvent(this, savrm.Munkaido, savrm.FDT);
            }
            catch (Exception e)
            {
                Program.LogException(e, "ucSav_HeaderLabelClickEvent");
            }
        }

        /// <summary>
        /// The item list is reloaded from the provider each time the drop-down opens and sorted by
        /// Nev.
        /// </summary>
        private void MaxDropDownComboBoxVendegCsoport_DropDownEvent(object sender)
        {
            mddcbVendegCsoport.ItemsSource = DBVendegCsoportProvider.Instance.GetOsszesVendegCsoport().Values;
            mddcbVendegCsoport.Sort("Nev", ListSortDirection.Ascending);
        }

        private void MaxDropDownComboBoxMozgasJogcim_DropDownEvent(object sender)
        {
            mddcbMozgasJogcim.ItemsSource = DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim().Values;
            mddcbMozgasJogcim.Sort("Nev", ListSortDirection.Ascending);
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the group list before its selection is read.
                MaxDropDownComboBoxVendegCsoport_DropDownEvent(null);
                DBMozgasJogcimProvider.Instance.GetOsszesMozgasJogcim();

                // When nothing is selected, an empty list is passed on to the query.
                List<DBVendegCsoport> listVendegCsoport = new List<DBVendegCsoport>();
                var selectedVendegCsoportok = mddcbVendegCsoport.SelectedItems;
                if(selectedVendegCsoportok.Count > 0)
                {
                    foreach (DBVendegCsoport vcs in selectedVendegCsoportok)
                    {
                        listVendegCsoport.Add(vcs);
                    }
                }

                // The filter must be refreshed before FDT is read, or the query would use stale
                // dates.
                dts.RefreshDateTimeFilter();
                // Returns immediately; the results arrive later through LekerdezesCallbackMethod
                // on the UI thread.
                LekerdezesAsync(FDT, listVendegCsoport);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGridJogcim);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Assigning a new collection raises the dependency property change, so bindings pick up
        /// the new list.
        /// </summary>
        private void _updateEntities(List<DBMunkaido> entities)
        {
            OCEntities = new ObservableCollection<DBMunkaido>(entities);

            _drawSav(entities);
        }

        /// <summary>
        /// Builds the chart from the query result, filtered to the selected MozgasJogcim ids (an
        /// empty list when none are selected). It then pivots the chart rows into a DataTable with
        /// two fixed columns followed by one column per MozgasJogcim id met.
        /// </summary>
        private void _drawSav(List<DBMunkaido> listMunkaido)
        {
            List<short> byMozgasJogcim = new List<short>();
            if (mddcbMozgasJogcim.SelectedItems.Count > 0)
            {
                foreach (DBMozgasJogcim item in mddcbMozgasJogcim.SelectedItems)
                {
                    byMozgasJogcim.Add(item.Id);
                }
            }
            SavMunkaido sav = SavMunkaido.CreateSavFromMunkaido(listMunkaido, FDT, byMozgasJogcim);

            ucSav.InitSavMunkaido("Összesített mozgások", sav);


            DataTable dt = new DataTable();
            dt.Columns.Add("Személy");
            dt.Columns.Add("Személy csoport");

            // Maps a MozgasJogcim id to its slot among the duration columns, which start after the
            // two fixed columns. Slots are assigned in first-seen order across all rows. For
            // example, row 1 with ids 5 and 7 gives 5→0 and 7→1; a later row with ids 7 and 9 adds
            // 9→2 and a third duration column.
            Dictionary<short, int> osszesMozgasJogcimHely = new Dictionary<short, int>();
            int jogcimCount = 0;
            foreach (SavRowMunkaido item in sav.DictSavRow.Values)
            {
                List<object> values = new List<object>();
                values.Add(item.Vendeg.Nev);
                values.Add(item.Vendeg.VendegCsoport.Nev);

                foreach (SavItemMunkaido savItemMunkaido in item.DistSavItem.Values)
                {
                    if (!osszesMozgasJogcimHely.ContainsKey(savItemMunkaido.MozgasJogcimId))
                    {
                        osszesMozgasJogcimHely.Add(savItemMunkaido.MozgasJogcimId, jogcimCount);
                        dt.Columns.Add(savItemMunkaido.MozgasJogcimNev);
                        jogcimCount++;
                    }
                }

                // One zero-initialised slot for every id known so far, so this row's values line
                // up with the columns existing at this point. Rows added earlier simply have no
                // value in columns created later.
                List<TimeSpan> idotartamok = new List<TimeSpan>();
                for (int i = 0; i < osszesMozgasJogcimHely.Count; i++)
                {
                    idotartamok.Add(new TimeSpan());
                }

                foreach (SavItemMunkaido savItemMunkaido in item.DistSavItem.Values)
                {
                    // Durations are summed into the id's slot, so several items with the same
                    // MozgasJogcimId accumulate.
                    idotartamok[osszesMozgasJogcimHely[savItemMunkaido.MozgasJogcimId]] += savItemMunkaido.Idotartam;
                }

                foreach (TimeSpan ido in idotartamok)
                {
                    // A zero total is shown as an empty cell. Otherwise the value is whole hours
                    // from TotalHours plus the minutes component, with seconds dropped. For
                    // example, 1 day 2 h 5 min 40 s has TotalHours 26.09 and gives "26:05", not
                    // wrapping past 24.
                    if (ido.TotalSeconds == 0)
                        values.Add("");
                    else
                    {
                        int hours = (int) Math.Floor(ido.TotalHours);
                        values.Add(String.Format("{0:00}:{1:00}", hours, ido.Minutes));
                    }
                }

                dt.Rows.Add(values.ToArray());
            }

            // The grid's columns are rebuilt on every draw because the set of duration columns
            // depends on the data. Each column binds to the DataTable column of the same name.
            dataGridJogcim.Columns.Clear();
            foreach (DataColumn column in dt.Columns)
            {
                DataGridTextColumn textColumn = new DataGridTextColumn
                                                {
                                                    Header = column.ColumnName,
                                                    Binding = new System.Windows.Data.Binding(column.ColumnName)
                                                };
                dataGridJogcim.Columns.Add(textColumn);
            }

            dataGridJogcim.ItemsSource = dt.AsDataView();
        }

        private void _munkaidoTranzakciok()
        {
            try
            {

            }
            catch (Exception e)
            {
                Program.LogExceptionAndMessageBox(e, "_munkaidoTranzakciok",
                                           String.Format("Hiba a {0} tranzakcióinak megnyitásakor!", _ucName));
            }
        }

        private void bTranzakcio_Click(object sender, RoutedEventArgs e)
        {
            _munkaidoTranzakciok();
        }

        private void dataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _munkaidoTranzakciok();
        }

        /// <summary>
        /// OnSelectionChanged, ha valamelyik tabra átvált a user
        /// </summary>
        /// <param name="sender">UI TabContorl</param>
        /// <param name="e">RoutedEventArgs</param>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;

            // Every tab item must be a MyImageTabItem, since the foreach casts each item to that
            // type.
            foreach (MyImageTabItem myItem in tc.Items)
            {
                _changeTabItemIcon(myItem);
            }
        }

        /// <summary>
        /// changeTabItemIcon
        /// Segédfüggvény, ami meghívja a tabitemen levő saját changeImage fügvényünket
        /// </summary>
        /// <param name="ti">TabItem</param>
        private void _changeTabItemIcon(TabItem ti)
        {
            var myItem = ti as MyImageTabItem;
            myItem.ChangeImage();
        }

        #endregion EventHandling
        #region Network

        private delegate List<DBMunkaido> AsyncLekerdezesDelegate(FilterDateTime fdt,
                                                                  List<DBVendegCsoport> listVendegCsoport);

        /// <summary>
        /// Delegate BeginInvoke runs _lekerdezes on a thread-pool thread. The delegate itself is
        /// passed as the async state so the callback can call EndInvoke on it. The progress bar
        /// opened here is closed by the callback in every case.
        /// </summary>
        private void LekerdezesAsync(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
        {
            AsyncLekerdezesDelegate lekerdezesDelegate = new AsyncLekerdezesDelegate(_lekerdezes);

            lekerdezesDelegate.BeginInvoke(fdt, listVendegCsoport, LekerdezesCallbackMethod, lekerdezesDelegate);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true);
        }

        /// <summary>
        /// Runs on the worker thread after _lekerdezes finishes. Send blocks that thread until the
        /// lambda has run on the UI context. EndInvoke rethrows any exception from _lekerdezes,
        /// which is then shown to the user, and the finally block closes the progress bar whether
        /// the update succeeded or failed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
                {
                    try
                    {
                        IAsyncResult res = (IAsyncResult) o;
                        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate) res.AsyncState;

                        List<DBMunkaido> list = del.EndInvoke(res);

                        _updateEntities(list);
                    }
                    catch (Exception e)
                    {
                        Program.LogExceptionAndMessageBox(e, "LekerdezesCallbackMethod",
                                                   String.Format("Hiba a {0} lekérdezésekor!", _ucName));
                    }
                    finally
                    {
                        Program.CloseProgressBar();
                    }
                };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Runs off the UI thread and issues one repository query per DBVendeg returned for the
        /// groups, all inside one transaction. Progress is counter / count * 100 truncated, e.g. 3
        /// of 8 gives 37. With no DBVendeg the loop never runs, so there is no division by zero. On
        /// any failure the transaction is rolled back and the exception rethrown so EndInvoke
        /// surfaces it.
        /// </summary>
        private List<DBMunkaido> _lekerdezes(FilterDateTime fdt, List<DBVendegCsoport> listVendegCsoport)
        {
            try
            {
                DataSources.Instance.DataManager.BeginTransaction(true);

                List<DBMunkaido> listMunkaido = new List<DBMunkaido>();

                VendegKimutatasRepository vendegKimutatasRep = new VendegKimutatasRepository(DataSources.Instance.CreateRepositoryInfo());

                List<DBVendeg> vendegs = vendegKimutatasRep.VendegIdLekerdezesVendegCsoportokhoz(listVendegCsoport);
                int counter = 0;
                foreach (DBVendeg vendeg in vendegs)
                {
                    DBMunkaido munkaido = vendegKimutatasRep.MunkaidoLekerdezesVendegIdMozgasJogcimmel(fdt, vendeg);
                    listMunkaido.Add(munkaido);
                    counter++;
                    Program.SetProgressBarValue((int) (((double) counter)/(vendegs.Count)*100));
                }

                // Sorts rows by Vendeg.Nev using string CompareTo, which is culture-sensitive;
                // this order carries through to the chart rows.
                listMunkaido.Sort((a, b) => a.Vendeg.Nev.CompareTo(b.Vendeg.Nev));

                DataSources.Instance.DataManager.Commit();
                
                return listMunkaido;
            }
            catch (Exception e)
            {
                DataSources.Instance.DataManager.Rollback();
                throw e;
            }
        }

        #endregion Network


    }
}
