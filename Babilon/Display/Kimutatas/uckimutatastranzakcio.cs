/*
 * Shows one person's transactions over a date range, both in a grid bound to OCEntities and on a
 * timeline bar (ucSav). Refresh takes the person from the combo box, updates the date filter and
 * runs the repository query on a background delegate while a progress bar is shown. The callback
 * sends the result back to the UI thread captured in the constructor, replaces OCEntities and
 * redraws the bar. Clicking a bar segment or the empty canvas opens a popup whose enter and exit
 * buttons open the registration window, either prefilled from the clicked transaction or general
 * for the selected person. A confirmed dialog triggers a new refresh, and SetTranzakciok fills the
 * control from a work-time record without running a query.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Babilon.Display.Controls;
using Babilon.Display.Utils;
using Babilon.Display.Windows;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasTranzakcio : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// The grid binds to this property; _updateEntities assigns a whole new collection instead
        /// of editing the current one, so bindings must follow the property rather than keep a
        /// reference to one instance.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(System.Collections.ObjectModel.ObservableCollection<DBTranzakcio>),
            typeof(UCKimutatasTranzakcio), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<DBTranzakcio>()));

        #endregion

        #region Constructor

        /// <summary>
        /// Captured in the constructor, so the control has to be built on the UI thread; the query
        /// callback uses it to run the result handling back on that thread.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        /// <summary>
        /// Set by refresh or SetTranzakciok. It is the person for general registration windows
        /// opened without a transaction, and it gates the canvas-click popup.
        /// </summary>
        private DBVendeg _selectedVendeg;
        protected readonly string _ucName = "";

        /// <summary>
        /// Transaction behind the last clicked bar segment; when it is null, the popup buttons open
        /// a general window for _selectedVendeg instead.
        /// </summary>
        private DBTranzakcio _aktualisTranzakcio;

        public UCKimutatasTranzakcio()
        {
            InitializeComponent();

            _ucName = "személy tranzakció";
            _context = System.Threading.SynchronizationContext.Current;

            ucSav.InitSize(980);
            // A segment click passes the clicked Border as sender; a click on the empty canvas
            // arrives through CanvasClickEvent.
            ucSav.BorderClickEvent += ucSav_BorderClickEvent;
            ucSav.CanvasClickEvent += ucSav_CanvasClickEvent;
        }
        #endregion

        #region Properties
        public System.Collections.ObjectModel.ObservableCollection<DBTranzakcio> OCEntities
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<DBTranzakcio>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Current bounds of the date selector; refresh calls dts.RefreshDateTimeFilter first so
        /// the query uses the latest values.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        /// <summary>
        /// Returns to an empty state: no rows, empty bar, no person selected, and the date range
        /// set to this month.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();  
            ucSav.Clear();
            mddcbSzemely.UnselectAll();
            dts.SelectThisMonth();
        }

        public virtual void Dispose()
        {
            OCEntities.Clear();
            ucSav.Clear();
        }
        #endregion        

        #region Private events

        #region Button events

        /// <summary>
        /// Empty-canvas click: clears the current transaction so the popup acts on the person
        /// alone. The popup opens only when rows are loaded and a person was picked by a refresh or
        /// SetTranzakciok.
        /// </summary>
        void ucSav_CanvasClickEvent(object sender)
        {
            try
            {
                if (OCEntities.Count > 0)
                {
                    _aktualisTranzakcio = null;
                    if (_selectedVendeg != null)
                    {
                        
                        popUpSmart.IsOpen = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ucSav_CanvasClickEvent");
            }
        }
        /// <summary>
        /// The Border's DataContext holds the transaction it draws. A sender that is not a Border
        /// leaves tb null, and the resulting exception is caught and logged.
        /// </summary>
        void ucSav_BorderClickEvent(object sender)
        {
            try
            {
                Border tb = sender as Border;
                DBTranzakcio tr = tb.DataContext as DBTranzakcio;
                _aktualisTranzakcio = tr;
                popUpSmart.IsOpen = true;

            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ucSav_BorderClickEvent");
            }
        }
        private void PopUpGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks mouse presses inside the popup as handled so they do not bubble up to the
            // elements underneath.
            e.Handled = true;
        }
        /// <summary>
        /// With a current transaction, the window receives its start and end times, record ids,
        /// movement reasons, card and card owner in Beleptetes mode. Without one, it opens in
        /// Altalanos mode for _selectedVendeg with open-ended dates, ids -1 and reasons 0, and the
        /// event-type selector is hidden. A true dialog result reruns the query.
        /// </summary>
        protected void bBeleptetes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closed first so the popup does not stay on top of the modal window.
                popUpSmart.IsOpen = false;

                if (_aktualisTranzakcio != null)
                {
                    DBTranzakcio tr = _aktualisTranzakcio;
                    var w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, (int)tr.MozgasJogcimId, (int)tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Beleptetes);
                    w.Owner = System.Windows.Application.Current.MainWindow;
                    w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    w.ShowInTaskbar = false;

                    bool? result = w.ShowDialog();
                    if (result == true)
                        refresh_OnClick(null, null);
                }
                else
                {
                    var w = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos);
                    w.cbEsemenyTipus.Visibility = System.Windows.Visibility.Collapsed;
                    w.lEsemenyTipus.Visibility = System.Windows.Visibility.Collapsed;
                    w.Owner = System.Windows.Application.Current.MainWindow;
                    w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    w.ShowInTaskbar = false;

                    bool? result = w.ShowDialog();
                    if (result == true)
                        refresh_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBeleptetes_Click", "Hiba a személy beléptetésekor!");
            }
        }

        /// <summary>
        /// Mirrors the enter handler in Kileptetes mode. In the general case the movement reason is
        /// switched off and the event type is preset to exit instead of being hidden.
        /// </summary>
        protected void bKileptetes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;
                if (_aktualisTranzakcio != null)
                {
                    DBTranzakcio tr = _aktualisTranzakcio;
                    var w = new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, (int)tr.MozgasJogcimId, (int)tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Kileptetes);
                    w.Owner = System.Windows.Application.Current.MainWindow;
                    w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    w.ShowInTaskbar = false;

                    bool? result = w.ShowDialog();
                    if (result == true)
                        refresh_OnClick(null, null);
                }
                else
                {
                    var w = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos);
                    w.IsMozgasJogcim = false;
                    w.SetEsemenyTipusKilepes();
                    w.Owner = System.Windows.Application.Current.MainWindow;
                    w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    w.ShowInTaskbar = false;

                    bool? result = w.ShowDialog();
                    if (result == true)
                        refresh_OnClick(null, null);
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bKileptetes_Click", "Hiba a személy kiléptetésekor!");
            }
        }

        /// <summary>
        /// Reloads the person list each time the drop-down opens and sorts it by name; refresh also
        /// calls it so the list is current before the selection is read.
        /// </summary>
        private void MaxDropDownComboBoxSzemely_DropDownEvent(object sender)
        {
            mddcbSzemely.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().Values;
            mddcbSzemely.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// Stops with a warning when no person is chosen. Otherwise it stores the choice in
        /// _selectedVendeg and queries only that person for the refreshed date range; the rows
        /// arrive later through LekerdezesCallbackMethod.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxSzemely_DropDownEvent(null);

                List<DBVendeg> listVendeg = new List<DBVendeg>();
                if (mddcbSzemely.SelectedItem == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon személyt!", "Figyelmeztetés");
                    return;
                }
                _selectedVendeg = mddcbSzemely.SelectedItem as DBVendeg;
                listVendeg.Add(_selectedVendeg);
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(FDT, listVendeg);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Writes the grid's contents to a CSV file.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Opens the general registration window for _selectedVendeg, with no transaction.
        /// </summary>
        private void bTranzakcioEsemeny_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _showWindowTranzakcioEsemeny();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UjTranzakcioEsemeny_Click", string.Format("Hiba a tranzakció esemény ablak megnyitásakor!"));
            }
        }

        /// <summary>
        /// Double-clicking a row opens the registration window prefilled from that row in Altalanos
        /// mode; with no selected row it warns and stops.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var tr = dataGrid.SelectedItem as DBTranzakcio;
                if (tr == null)
                {
                    MessageBoxWindow.Show("Nincs kijelölt tranzakció!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                _showWindowTranzakcioEsemeny(new List<DBTranzakcio>() { tr });
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "dataGrid_MouseDoubleClick", string.Format("Hiba a {0} eseményinek lekérdezésekor!", _ucName));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fills the control from a work-time record without a query. It selects the record's
        /// person in the combo box by Id, resets the date selector and copies fdt into its filter,
        /// shows the record's transactions, then switches to the tab at index 1. If no person
        /// matches, _selectedVendeg keeps its previous value.
        /// </summary>
        public void SetTranzakciok(DBMunkaido munkaido, FilterDateTime fdt)
        {
            var mddc = mddcbSzemely;
            mddc.Clear();
            mddc.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().OC;
            foreach (DBVendeg v in mddc.Items)
            {
                if (v.Id == munkaido.Vendeg.Id)
                {
                    mddc.SetSelectedItem(v);
                    _selectedVendeg = v;
                    break;
                }
            }
            dts.SelectDefault();
            FDT.Refresh(fdt);

            _updateEntities(munkaido.ListTranzakcio);
            tc.SelectedIndex = 1;
        }

        /// <summary>
        /// Only the first list element is used; a null or empty list gives a general window for
        /// _selectedVendeg. The movement reason is switched off in both cases.
        /// </summary>
        private void _showWindowTranzakcioEsemeny(List<DBTranzakcio> tranzakciok = null)
        {
            DBTranzakcio tr = tranzakciok != null && tranzakciok.Count > 0 ? tranzakciok[0] : null;
            var w = tr != null
                ? new WindowTranzakcioEsemenyRegisztracio(tr.KezdoDatumIdo, tr.VegDatumIdo, tr.KezdoRekordId, tr.VegRekordId, (int)tr.MozgasJogcimId, (int)tr.KilepesMozgasJogcimId, tr.Kartya.Vendeg, tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                : new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos);
            w.IsMozgasJogcim = false;
            w.Owner = System.Windows.Application.Current.MainWindow;
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            w.ShowInTaskbar = false;

            bool? result = w.ShowDialog();
            if (result == true)
                refresh_OnClick(null, null);
        }
        /// <summary>
        /// Replaces the bound collection, then redraws the bar from the same list.
        /// </summary>
        private void _updateEntities(List<DBTranzakcio> entities)
        {
            OCEntities = new System.Collections.ObjectModel.ObservableCollection<DBTranzakcio>(entities);
            _drawSav(entities);
        }
        /// <summary>
        /// Counts valid transactions per card-owner Id. The bar shows the list when a person is
        /// selected or when the valid rows belong to exactly one owner; otherwise it is emptied and
        /// labelled. Example: with no selection, valid rows for owners 5, 5 and 7 give two keys, so
        /// the bar stays empty.
        /// </summary>
        private void _drawSav(List<DBTranzakcio> tr)
        {
            Dictionary<int, DBEsemenyOsszesites> dic = new Dictionary<int, DBEsemenyOsszesites>();
            foreach (DBTranzakcio t in tr)
            {
                if (t.IsValid)
                {
                    if (dic.ContainsKey(t.Kartya.Vendeg.Id))
                    {
                        dic[t.Kartya.Vendeg.Id].TSBenttartozkodasiIdo += t.Idotartam;
                        dic[t.Kartya.Vendeg.Id].EsemenyekSzama++;
                    }
                    else
                    {
                        DBEsemenyOsszesites eo = new DBEsemenyOsszesites();
                        eo.Nev = t.Kartya.Vendeg.Nev;
                        eo.TSBenttartozkodasiIdo = t.Idotartam;
                        eo.EsemenyekSzama = 1;
                        dic.Add(t.Kartya.Vendeg.Id, eo);
                    }
                }
            }
            if (mddcbSzemely.SelectedItem != null || dic.Count == 1)
                ucSav.InitTranzakcio(tr, FDT);
            else
            {
                ucSav.InitTranzakcio(new List<DBTranzakcio>(), FDT);
                ucSav.SetName("Akkor jelennek meg adatok, ha 1 db személy van kiválasztva");
            }
        }
        /// <summary>
        /// On every tab change each tab's icon is updated; the tab items are expected to be
        /// MyImageTabItem.
        /// </summary>
        private void tc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;

            foreach (var item in tc.Items)
            {
                _changeTabItemIcon(item as TabItem);
            }
        }
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Asynchronous
        /// <summary>
        /// Signature of _lekerdezes, so that it can run on a thread-pool thread through
        /// BeginInvoke.
        /// </summary>
        public delegate List<DBTranzakcio> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBVendeg> listVendeg);

        /// <summary>
        /// The delegate is passed as its own async state so the callback can call EndInvoke on it.
        /// The progress bar opened here is closed by the callback.
        /// </summary>
        private void LekerdezesAsync(FilterDateTime fdt, List<DBVendeg> listVendeg)
        {
            var task = new AsyncLekerdezesDelegate(_lekerdezes);
            task.BeginInvoke(fdt, listVendeg, LekerdezesCallbackMethod, task);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread; Send blocks it while the handler runs on the UI thread.
        /// EndInvoke rethrows any query exception, which is logged and shown, and the progress bar
        /// closes in either case.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback method = delegate
            {
                try
                {
                    IAsyncResult result = ar;
                    AsyncLekerdezesDelegate task;
                    task = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<DBTranzakcio> entities = task.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            this._context.Send(method, ar);
        }


        /// <summary>
        /// Runs off the UI thread. It queries each person in turn through one repository and
        /// appends the results, reporting the share done; for example, 1 of 4 persons gives 25.
        /// Refresh passes a single person, so progress goes straight to 100. An empty list returns
        /// an empty result with no progress updates.
        /// </summary>
        private List<DBTranzakcio> _lekerdezes(FilterDateTime fdt, List<DBVendeg> listVendeg)
        {
            List<DBTranzakcio> list = new List<DBTranzakcio>();
            int progressVendeg = 0;
            var repo = new TranzakcioRepository(DataSources.Instance.CreateRepositoryInfo());
            foreach (DBVendeg v in listVendeg)
            {
                List<DBTranzakcio> listTranzakcio = repo.TranzakcioLekerdezesVendeghez(fdt, v.Id);
                list.AddRange(listTranzakcio);
                progressVendeg++;
                Program.SetProgressBarValue((int)((double)progressVendeg / (double)listVendeg.Count * 100));
            }
            return list;
        }
        #endregion
        #endregion
    }
}
