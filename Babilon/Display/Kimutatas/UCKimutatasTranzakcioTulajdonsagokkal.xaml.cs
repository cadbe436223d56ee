/*
 * Shows one chosen person's transactions in a date range, both as a grid and as a timeline bar.
 * The grid gets one extra column for each group property whose Jog flag is set. Refresh checks the
 * combo selection, then runs the database query on a worker through a delegate's BeginInvoke. The
 * worker loads properties and transactions inside a database transaction, then sends the dynamic
 * column rebuild to the UI thread through the captured SynchronizationContext before returning.
 * The completion callback also runs on the UI thread, where EndInvoke yields the rows or the
 * exception. Bar and grid clicks open the event registration window, and a confirmed dialog
 * triggers another refresh.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Windows;
using System.Collections.ObjectModel;
using Kereso = TalsaTix.WPF.Controls;
using TalsaTix.Classes;
using System.Windows.Media.Animation;
using TalsaTix.WPF.Controls;
using System.Collections.Generic;
using System.Data;
using Babilon.Display.Windows;


namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasTranzakcioTulajdonsagokkal.xaml
    /// </summary>
    public partial class UCKimutatasTranzakcioTulajdonsagokkal : UserControl
    {
        /// <summary>
        /// Captured in the constructor, which runs on the UI thread, so Send calls from the worker
        /// and from the async callback run their delegates on that thread and block until they
        /// finish.
        /// </summary>
        System.Threading.SynchronizationContext _context;
        protected string _ucName = "";
        /// <summary>
        /// Set only by a refresh that has a selection; it is the person for registration windows
        /// not tied to a transaction, and it gates the popup on empty-canvas clicks.
        /// </summary>
        DBVendeg _selectedVendeg;
        /// <summary>
        /// Transaction under the last bar click; it is null after a click on empty canvas, which
        /// sends the enter and exit buttons down their general-window branch.
        /// </summary>
        private DBTranzakcio _aktualisTranzakcio;

        /// <summary>
        /// Columns added at run time for properties, kept so that the next query removes only these
        /// and leaves the columns declared in XAML in place.
        /// </summary>
        List<DataGridTextColumn> _listDataGridTextColumn = new List<DataGridTextColumn>();

        public UCKimutatasTranzakcioTulajdonsagokkal()
        {
            InitializeComponent();
            _ucName = "személy tranzakció tulajdonságokkal";
            _context = System.Threading.SynchronizationContext.Current;
            ucSav.InitSize(980);

            ucSav.BorderClickEvent += ucSav_BorderClickEvent;
            ucSav.CanvasClickEvent += ucSav_CanvasClickEvent;
        }

        public ObservableCollection<DBTranzakcio> OCEntities
        {
            get { return (ObservableCollection<DBTranzakcio>)this.GetValue(OCEntitiesProperty); }
            set { this.SetValue(OCEntitiesProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OCEntities.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBTranzakcio>), typeof(UCKimutatasTranzakcioTulajdonsagokkal), new PropertyMetadata(new ObservableCollection<DBTranzakcio>()));

        #region properties
        /// <summary>
        /// Date filter of the dts selector; refresh_OnClick calls RefreshDateTimeFilter before
        /// reading this so the query gets whatever that call updates.
        /// </summary>
        FilterDateTime FDT
        {
            get
            {
                return dts.FilterDateTime;
            }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Resets to no results, no selected person and the current month.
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
        #region events

        /// <summary>
        /// Click on an empty part of the bar: the popup opens only when results exist and a person
        /// was refreshed, and clearing the current transaction makes the popup buttons open a
        /// general window.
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
            catch (Exception _ex)
            {
                Program.LogException(_ex, "ucSav_CanvasClickEvent", String.Empty);
            }
        }

        void ucSav_BorderClickEvent(object sender)
        {
            try
            {
                // The bar passes the clicked Border as sender with the transaction as its
                // DataContext; any other sender gives a null reference that is caught and logged
                // below.
                Border _b = sender as Border;
                DBTranzakcio _tr=_b.DataContext as DBTranzakcio;
                _aktualisTranzakcio = _tr;                
                popUpSmart.IsOpen = true;
            }
            catch (Exception _ex)
            {
                Program.LogException(_ex, "ucSav_BorderClickEvent", String.Empty);
            }
        }

        private void PopUpGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled so it does not route on to parent elements.
            e.Handled = true;
        }

        protected void bBeleptetes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The popup is closed before the modal dialog opens.
                popUpSmart.IsOpen = false;
                if (_aktualisTranzakcio != null)
                {
                    DBTranzakcio _tr = _aktualisTranzakcio;
                    // Pre-fills the window with the clicked transaction's time span, record ids,
                    // movement reasons, card and card holder in entry mode; on OK the query reruns
                    // so the grid and bar show the change.
                    if (new WindowTranzakcioEsemenyRegisztracio(_tr.KezdoDatumIdo, _tr.VegDatumIdo, _tr.KezdoRekordId, _tr.VegRekordId,
                        _tr.MozgasJogcimId, _tr.KilepesMozgasJogcimId, _tr.Kartya.Vendeg, _tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Beleptetes)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,

                    }.ShowDialog() == true)
                        refresh_OnClick(null, null);
                }
                else
                {
                    // Not tied to a transaction: the full DateTime range, -1 record ids, zero
                    // reasons and no card leave only the refreshed person, and the event type
                    // controls are hidden below.
                    WindowTranzakcioEsemenyRegisztracio _ablak = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };
                    _ablak.lEsemenyTipus.Visibility = Visibility.Collapsed;
                    _ablak.cbEsemenyTipus.Visibility = Visibility.Collapsed;
                    if (_ablak.ShowDialog() == true)
                        refresh_OnClick(null, null);
                }
            }
            catch (Exception _ex)
            {
                Program.LogExceptionAndMessageBox(_ex, "bBeleptetes_Click", "Hiba a személy beléptetésekor!");
            }
        }

        protected void bKileptetes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                popUpSmart.IsOpen = false;
                if (_aktualisTranzakcio != null)
                {
                    DBTranzakcio _tr = _aktualisTranzakcio;
                    if (new WindowTranzakcioEsemenyRegisztracio(_tr.KezdoDatumIdo, _tr.VegDatumIdo, _tr.KezdoRekordId, _tr.VegRekordId,
                        _tr.MozgasJogcimId, _tr.KilepesMozgasJogcimId, _tr.Kartya.Vendeg, _tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Kileptetes)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                        
                    }.ShowDialog() == true)
                        refresh_OnClick(null, null);
                }
                else
                {
                    // Same general window as for entry, but switched to the exit event type with
                    // movement reason turned off.
                    WindowTranzakcioEsemenyRegisztracio _ablak = new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        ShowInTaskbar = false,
                    };
                    _ablak.IsMozgasJogcim = false;
                    _ablak.SetEsemenyTipusKilepes();
                    if (_ablak.ShowDialog() == true)
                        refresh_OnClick(null, null);
                }
            }
            catch (Exception _ex)
            {
                Program.LogExceptionAndMessageBox(_ex, "bKileptetes_Click", "Hiba a személy kiléptetésekor!");
            }
        }

        void MaxDropDownComboBoxSzemely_DropDownEvent(object sender)
        {
            // Reloads every person from the provider and sorts by Nev each time the list is
            // opened.
            mddcbSzemely.ItemsSource = DBVendegProvider.Instance.GetOsszesVendeg().Values;

            mddcbSzemely.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
            
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the combo list before the selection is read.
                MaxDropDownComboBoxSzemely_DropDownEvent(null);
                 
                List<DBVendeg> listVendeg = new List<DBVendeg>();
                // Without a person nothing is queried and the previous results stay on screen.
                if (mddcbSzemely.SelectedItem == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon személyt!", "Figyelmeztetés");
                    return;
                }
                _selectedVendeg = mddcbSzemely.SelectedItem as DBVendeg;
                listVendeg.Add(_selectedVendeg);
                dts.RefreshDateTimeFilter();

                // The list holds a single person, although the query accepts several and reports
                // progress per person.
                LekerdezesAsync(FDT, listVendeg);
            }
            catch (Exception _ex)
            {
                Program.LogExceptionAndMessageBox(_ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception _ex)
            {
                Program.LogExceptionAndMessageBox(_ex, "Export", "Hiba az exportáláskor!");
                return;
            }
        }
        #endregion

        #region visual methods
        void _updateEntities(List<DBTranzakcioTulajdonsagokkal> entities)
        {
            // Replaces the collection instance instead of clearing it, so bindings on OCEntities
            // pick up the new one through the dependency property.
            OCEntities = new ObservableCollection<DBTranzakcio>(entities);
            _drawSav(entities.ToList<DBTranzakcio>());
        }

        void _drawSav(List<DBTranzakcio> tr)
        {
            // Per person Id, sums the duration and counts the valid transactions and skips invalid
            // ones; for example, two valid rows for Id 5 with durations 10 and 20 give one entry
            // with 30 and a count of 2.
            Dictionary<int, DBEsemenyOsszesites> _l = new Dictionary<int, DBEsemenyOsszesites>();

            foreach (DBTranzakcio _tr in tr)
            {
                if (_tr.IsValid)
                {
                    if (_l.ContainsKey(_tr.Kartya.Vendeg.Id))
                    {
                        _l[_tr.Kartya.Vendeg.Id].TSBenttartozkodasiIdo += _tr.Idotartam;
                        _l[_tr.Kartya.Vendeg.Id].EsemenyekSzama += 1;
                    }
                    else
                    {
                        DBEsemenyOsszesites _eo = new DBEsemenyOsszesites();
                        _eo.Nev = _tr.Kartya.Vendeg.Nev;
                        
                        _eo.TSBenttartozkodasiIdo = _tr.Idotartam;
                        _eo.EsemenyekSzama = 1;
                        _l.Add(_tr.Kartya.Vendeg.Id, _eo);
                    }
                }
            }
            // The bar gets every transaction, invalid ones included, when a person is selected or
            // when the valid ones belong to exactly one person; otherwise it is emptied and shows
            // a notice.
            if ((mddcbSzemely.SelectedItem != null) || (_l.Count == 1))
            {
                ucSav.InitTranzakcio(tr, FDT);
            }
            else
            {
                ucSav.InitTranzakcio(new List<DBTranzakcio>(), FDT);
                ucSav.SetName(String.Format("Akkor jelennek meg adatok, ha 1 db személy van kiválasztva"));
            }
        }
        

        private void bTranzakcioEsemeny_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _showWindowTranzakcioEsemeny();
            }
            catch (Exception _ex)
            {
                Program.LogExceptionAndMessageBox(_ex, "UjTranzakcioEsemeny_Click", String.Format("Hiba a tranzakció esemény ablak megnyitásakor!"));
            }
        }
        #endregion

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DBTranzakcio _tr = dataGrid.SelectedItem as DBTranzakcio;
                if (_tr == null)
                {
                    MessageBoxWindow.Show("Nincs kijelölt tranzakció!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                _showWindowTranzakcioEsemeny(new List<DBTranzakcio> { _tr });
            }
            catch (Exception _ex)
            {
                Program.LogExceptionAndMessageBox(_ex, "dataGrid_MouseDoubleClick", String.Format("Hiba a {0} eseményinek lekérdezésekor!", _ucName));
            }
        }

        private void _showWindowTranzakcioEsemeny(List<DBTranzakcio> tranzakciok = null)
        {
            // Only the first transaction is used; a null or empty list opens the general window
            // for the refreshed person.
            DBTranzakcio _tr = tranzakciok != null && tranzakciok.Count > 0 ? tranzakciok[0] : null;
            WindowTranzakcioEsemenyRegisztracio _ablak = _tr != null
                ? new WindowTranzakcioEsemenyRegisztracio(_tr.KezdoDatumIdo, _tr.VegDatumIdo, _tr.KezdoRekordId, _tr.VegRekordId, _tr.MozgasJogcimId, _tr.KilepesMozgasJogcimId, _tr.Kartya.Vendeg, _tr.Kartya, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos)
                : new WindowTranzakcioEsemenyRegisztracio(DateTime.MinValue, DateTime.MaxValue, -1, -1, 0, 0, _selectedVendeg, null, WindowTranzakcioEsemenyRegisztracioTipus.Altalanos);
            _ablak.Owner = System.Windows.Application.Current.MainWindow;
            _ablak.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _ablak.ShowInTaskbar = false;
            // Movement reason is turned off in both branches.
            _ablak.IsMozgasJogcim = false;
            if (_ablak.ShowDialog() == true) 

                refresh_OnClick(null, null);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl _tc = sender as TabControl;
            if (_tc == null) return;
            // SelectionChanged is a routed event, so selection changes in nested selectors also
            // arrive here; each item is cast to MyImageTabItem for its image refresh, and an item
            // of another type throws InvalidCastException.
            foreach (MyImageTabItem _ti in _tc.Items)
            {
                _changeTabItemIcon(_ti);
            }
        }


        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }


        #region Async
        void LekerdezesAsync(FilterDateTime fdt, List<DBVendeg> listVendeg)
        {
            // BeginInvoke runs _lekerdezes on a thread-pool thread; the delegate itself is passed
            // as state so the callback can call EndInvoke on it.
            AsyncLekerdezesDelegate _del = new AsyncLekerdezesDelegate(_lekerdezes);
            _del.BeginInvoke(fdt, listVendeg, LekerdezesCallbackMethod, _del);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // The callback runs on the worker thread, and all of its work is sent to the UI
            // thread. EndInvoke returns the list or rethrows the worker's exception, which is
            // logged and shown, and the progress bar closes either way.
            System.Threading.SendOrPostCallback del = delegate(object o)
            {
                try
                {
                    IAsyncResult _ar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate _del = (AsyncLekerdezesDelegate)_ar.AsyncState;
                    List<DBTranzakcioTulajdonsagokkal> entities = _del.EndInvoke(_ar);
                    _updateEntities(entities);
                }
                catch (Exception _ex)
                {
                    Program.LogExceptionAndMessageBox(_ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(del, ar);

        }

        public delegate List<DBTranzakcioTulajdonsagokkal> AsyncLekerdezesDelegate(FilterDateTime fdt, List<DBVendeg> listVendeg);

        /// <summary>
        /// Runs on a worker. Collects the permitted properties of each person's group, loads each
        /// person's property values and transactions, commits, sorts by person name and places each
        /// row's values into ListTulajdonsag by property order. On failure it rolls back and
        /// rethrows so EndInvoke reports the error.
        /// </summary>
        List<DBTranzakcioTulajdonsagokkal> _lekerdezes(FilterDateTime fdt, List<DBVendeg> listVendeg)
        {            
            try
            {
                DataSources.Instance.DataManager.BeginTransaction(true);
                List<DBTranzakcioTulajdonsagokkal> result = new List<DBTranzakcioTulajdonsagokkal>();
                Dictionary<int, DBVendeg> _diVendeg = new Dictionary<int, DBVendeg>();
                int _currVendegProgress=0;

                Dictionary<int, DBTulajdonsag> _diTulajdonsag = new Dictionary<int, DBTulajdonsag>();
                Dictionary<int, int> _diTulajdonsagSorrend = new Dictionary<int, int>();
                int _sorrend = 0;
                Dictionary<int, DBVendegCsoport> _diVendegCsoport = new Dictionary<int, DBVendegCsoport>();

                VendegCsoportRepository _vcr = new VendegCsoportRepository(DataSources.Instance.CreateRepositoryInfo());
                VendegRepository _vr = new VendegRepository(DataSources.Instance.CreateRepositoryInfo());
                TranzakcioRepository tranzakcioRepository = new TranzakcioRepository(DataSources.Instance.CreateRepositoryInfo());             

                {
                    foreach (DBVendeg _vendeg in listVendeg)
                    {
                        // Each group is queried once; only properties with Jog set are kept, each
                        // new Id getting the next order number. Example: group properties A (Jog),
                        // B (no Jog) and C (Jog) give A→0 and C→1.
                        if (!_diVendegCsoport.ContainsKey(_vendeg.VendegCsoport.Id))
                        {
                            _diVendegCsoport.Add(_vendeg.VendegCsoport.Id, _vendeg.VendegCsoport);
                            Dictionary<int, DBVendegCsoportTulajdonsag> _dvcto = _vcr.VendegCsoportTulajdonsagLekerdezes(_vendeg.VendegCsoport);
                            foreach (DBVendegCsoportTulajdonsag _vcto in _dvcto.Values)
                            {
                                if ((_vcto.Jog) && (!_diTulajdonsag.ContainsKey(_vcto.Tulajdonsag.Id)))
                                {
                                    _diTulajdonsag.Add(_vcto.Tulajdonsag.Id, _vcto.Tulajdonsag);
                                    _diTulajdonsagSorrend.Add(_vcto.Tulajdonsag.Id, _sorrend++);
                                }
                            }
                        }
                    }

                    foreach (DBVendeg _vendeg in listVendeg)
                    {
                        // Overwrites the property dictionary on the passed DBVendeg object itself.
                        _vendeg.ODTulajdonsag = new ObservableDictionary<int, DBVendegTulajdonsag>(_vr.VendegTulajdonsagLekerdezes(_vendeg));

                        // Add throws on a duplicate person Id, so listVendeg must hold each person
                        // only once.
                        _diVendeg.Add(_vendeg.Id, _vendeg);
                        List<DBTranzakcio> tranzakciok = tranzakcioRepository.TranzakcioLekerdezesVendeghez(fdt, _vendeg.Id);
                        foreach (DBTranzakcio _t in tranzakciok)
                        {
                            DBTranzakcioTulajdonsagokkal _tto = new DBTranzakcioTulajdonsagokkal(_t);
                            result.Add(_tto);
                        }
                        _currVendegProgress++;
                        // Percentage of persons done: with one person it goes straight to 100, and
                        // with three it steps through 33, 66 and 100.
                        Program.SetProgressBarValue((int)(((double)_currVendegProgress / (double)listVendeg.Count) * 100));
                    }
                }
                DataSources.Instance.DataManager.Commit();
                result.Sort((DBTranzakcioTulajdonsagokkal a, DBTranzakcioTulajdonsagokkal b) => a.Kartya.Vendeg.Nev.CompareTo(b.Kartya.Vendeg.Nev));

                foreach (DBTranzakcioTulajdonsagokkal _res in result)
                {
                    // One empty slot per collected property, then the person's values are placed
                    // at their order numbers, and properties outside the collected set are
                    // ignored. Continuing the example, C's value lands in slot 1 and A's slot
                    // stays "".
                    for (int _interator = 0; _interator < _diTulajdonsag.Count; _interator++)
                    {
                        _res.ListTulajdonsag.Add("");
                    }
                    foreach (DBVendegTulajdonsag _vt in _diVendeg[_res.Kartya.Vendeg.Id].ODTulajdonsag.Values)
                    {
                        if (_diTulajdonsag.ContainsKey(_vt.Tulajdonsag.Id))
                            _res.ListTulajdonsag[_diTulajdonsagSorrend[_vt.Tulajdonsag.Id]] = _vt.Ertek;                    
                    }
                }

                // Column changes must happen on the UI thread; Send waits, so the columns exist
                // before the callback assigns the rows.
                System.Threading.SendOrPostCallback del = delegate(object o)
                {
                    try
                    {
                        foreach (DataGridTextColumn _dg in _listDataGridTextColumn)
                        {
                            dataGrid.Columns.Remove(_dg);
                        }
                        _listDataGridTextColumn.Clear();
                        int _iCount = 0;
                        foreach (DBTulajdonsag _dt in _diTulajdonsag.Values)
                        {
                            // The running counter binds the column of the n-th enumerated property
                            // to ListTulajdonsag[n], with the property name as header.
                            DataGridTextColumn _tc = new DataGridTextColumn() { Header = _dt.Nev, Binding = new System.Windows.Data.Binding(String.Format("ListTulajdonsag[{0}]", _iCount++)) };
                            dataGrid.Columns.Add(_tc);
                            _listDataGridTextColumn.Add(_tc);
                        }
                    }
                    catch(Exception _ex)
                    {
                        Program.LogException(_ex, "LekerdezesCallbackMethod", String.Format("Hiba a {0} lekérdezésekor!", _ucName));
                    }
                };
                _context.Send(del, null);
                 
                return result;
            }
            catch (Exception _exLekerdezes)
            {
                // Undoes the database transaction begun above before rethrowing.
                DataSources.Instance.DataManager.Rollback();
                throw _exLekerdezes;
            }
        }
        #endregion
    }

     
}
