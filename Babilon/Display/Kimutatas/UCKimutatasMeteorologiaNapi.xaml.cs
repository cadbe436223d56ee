/*
 * A WPF user control that lists daily derived meteorological records for one or more devices in a
 * data grid, and draws them as 22 line series in a chart when exactly one device is selected. A
 * refresh click gathers the selected devices, or every device when none is selected, and reads the
 * date filter. It then starts the query through a delegate's BeginInvoke. The callback uses the
 * SynchronizationContext captured at construction to run the result handling on that context with
 * Send: it fills the chart, replaces OCEntities and closes the progress bar. The query runs inside
 * one DataManager transaction across all devices, names each row after its device, and commits, or
 * rolls back and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasMeteorologiaNapi.xaml
    /// </summary>
    public partial class UCKimutatasMeteorologiaNapi : UserControl, IDisposable
    {
        /// <summary>
        /// Display name of this view, inserted into the progress bar text and the error messages.
        /// </summary>
        protected string _ucName = "";
        /// <summary>
        /// Captured in the constructor, so it is the context of the thread that created the
        /// control; LekerdezesCallbackMethod uses it to get from the worker thread back to that
        /// thread.
        /// </summary>
        private System.Threading.SynchronizationContext _context;
        /// <summary>
        /// Set only by the DeviceInformation constructor; _device is the one SelectEszkoz
        /// preselects in the device combo.
        /// </summary>
        protected DeviceInformation _deviceInformation = null;
        protected DBDevice _device = null;

        /// <summary>
        /// One series per daily value, registered with ucChart once in the constructor and kept as
        /// fields so _updateEntities can add points to them after each ResetChart.
        /// </summary>
        private ChartElement _ceKozepHomerseklet;
        private ChartElement _ceMinimumHomerseklet;
        private ChartElement _ceMaximumHomerseklet;
        private ChartElement _ceCsapadekOsszeg;
        private ChartElement _ceAtlagSzelirany;
        private ChartElement _ceMaximumSzellokes;
        private ChartElement _ceAtlagSzelsebesseg;
        private ChartElement _ceAtlagParatartalom;
        private ChartElement _ceAtlagBesugarzas;
        private ChartElement _ceAtlagTalajhomerseklet;
        private ChartElement _ceMinimumTalajhomerseklet;
        private ChartElement _ceMaximumTalajhomerseklet;
        private ChartElement _ceAtlagTalajnedvesseg1;
        private ChartElement _ceMinimumTalajnedvesseg1;
        private ChartElement _ceMaximumTalajnedvesseg1;
        private ChartElement _ceAtlagTalajnedvesseg2;
        private ChartElement _ceMinimumTalajnedvesseg2;
        private ChartElement _ceMaximumTalajnedvesseg2;
        private ChartElement _ceAtlagTalajnedvesseg3;
        private ChartElement _ceMinimumTalajnedvesseg3;
        private ChartElement _ceMaximumTalajnedvesseg3;
        private ChartElement _ceLevelnedvessegSum;

        /// <summary>
        /// Parameterless constructor: loads the XAML parts, hooks Loaded, and creates and registers
        /// all series, but does not preselect a device or set a date range.
        /// </summary>
        public UCKimutatasMeteorologiaNapi()
        {
            InitializeComponent();
            _ucName = "Napi származtatott adatok";
            _context = System.Threading.SynchronizationContext.Current;
            Loaded += UCKimutatasMeteorologiaNapi_Loaded;

            _ceKozepHomerseklet = new ChartElement(ChartViewType.Vonal, "Középhőmérséklet", System.Windows.Media.Brushes.Red);
            ucChart.AddChartElement(_ceKozepHomerseklet);
            _ceMinimumHomerseklet = new ChartElement(ChartViewType.Vonal, "Minimum hőmérséklet", System.Windows.Media.Brushes.DarkGreen);
            ucChart.AddChartElement(_ceMinimumHomerseklet);
            _ceMaximumHomerseklet = new ChartElement(ChartViewType.Vonal, "Maximum hőmérséklet", System.Windows.Media.Brushes.Violet);
            ucChart.AddChartElement(_ceMaximumHomerseklet);
            _ceCsapadekOsszeg = new ChartElement(ChartViewType.Vonal, "Csapadék összeg", System.Windows.Media.Brushes.PaleVioletRed);
            ucChart.AddChartElement(_ceCsapadekOsszeg);
            _ceAtlagSzelirany = new ChartElement(ChartViewType.Vonal, "Átlag szélirány", System.Windows.Media.Brushes.Turquoise);
            ucChart.AddChartElement(_ceAtlagSzelirany);
            _ceMaximumSzellokes = new ChartElement(ChartViewType.Vonal, "Maximum széllökés", System.Windows.Media.Brushes.Tomato);
            ucChart.AddChartElement(_ceMaximumSzellokes);
            _ceAtlagSzelsebesseg = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesseg", System.Windows.Media.Brushes.DarkOrange);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg);
            _ceAtlagParatartalom = new ChartElement(ChartViewType.Vonal, "Átlag páratartalom", System.Windows.Media.Brushes.DarkOrchid);
            ucChart.AddChartElement(_ceAtlagParatartalom);
            _ceAtlagBesugarzas = new ChartElement(ChartViewType.Vonal, "Átlag besugárzás", System.Windows.Media.Brushes.DeepPink);
            ucChart.AddChartElement(_ceAtlagBesugarzas);
            _ceAtlagTalajhomerseklet = new ChartElement(ChartViewType.Vonal, "Átlag talajhőmérséklet", System.Windows.Media.Brushes.DodgerBlue);
            ucChart.AddChartElement(_ceAtlagTalajhomerseklet);
            _ceMinimumTalajhomerseklet = new ChartElement(ChartViewType.Vonal, "Minimum talajhőmérséklet", System.Windows.Media.Brushes.Cyan);
            ucChart.AddChartElement(_ceMinimumTalajhomerseklet);
            _ceMaximumTalajhomerseklet = new ChartElement(ChartViewType.Vonal, "Maximum talajhőmérséklet", System.Windows.Media.Brushes.CadetBlue);
            ucChart.AddChartElement(_ceMaximumTalajhomerseklet);
            _ceAtlagTalajnedvesseg1 = new ChartElement(ChartViewType.Vonal, "Átlag talajnedvesség 1", System.Windows.Media.Brushes.Chocolate);
            ucChart.AddChartElement(_ceAtlagTalajnedvesseg1);
            _ceMinimumTalajnedvesseg1 = new ChartElement(ChartViewType.Vonal, "Minimum talajnedvesség 1", System.Windows.Media.Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceMinimumTalajnedvesseg1);
            _ceMaximumTalajnedvesseg1 = new ChartElement(ChartViewType.Vonal, "Maximum talajnedvesség 1", System.Windows.Media.Brushes.Thistle);
            ucChart.AddChartElement(_ceMaximumTalajnedvesseg1);
            _ceAtlagTalajnedvesseg2 = new ChartElement(ChartViewType.Vonal, "Átlag talajnedvesség 2", System.Windows.Media.Brushes.Chocolate);
            ucChart.AddChartElement(_ceAtlagTalajnedvesseg2);
            _ceMinimumTalajnedvesseg2 = new ChartElement(ChartViewType.Vonal, "Minimum talajnedvesség 2", System.Windows.Media.Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceMinimumTalajnedvesseg2);
            _ceMaximumTalajnedvesseg2 = new ChartElement(ChartViewType.Vonal, "Maximum talajnedvesség 2", System.Windows.Media.Brushes.Thistle);
            ucChart.AddChartElement(_ceMaximumTalajnedvesseg2);
            _ceAtlagTalajnedvesseg3 = new ChartElement(ChartViewType.Vonal, "Átlag talajnedvesség 3", System.Windows.Media.Brushes.Chocolate);
            ucChart.AddChartElement(_ceAtlagTalajnedvesseg3);
            _ceMinimumTalajnedvesseg3 = new ChartElement(ChartViewType.Vonal, "Minimum talajnedvesség 3", System.Windows.Media.Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceMinimumTalajnedvesseg3);
            _ceMaximumTalajnedvesseg3 = new ChartElement(ChartViewType.Vonal, "Maximum talajnedvesség 3", System.Windows.Media.Brushes.Thistle);
            ucChart.AddChartElement(_ceMaximumTalajnedvesseg3);
            _ceLevelnedvessegSum = new ChartElement(ChartViewType.Vonal, "Levélnedvesség összeg", System.Windows.Media.Brushes.Thistle);
            ucChart.AddChartElement(_ceLevelnedvessegSum);
        }

        /// <summary>
        /// Chains to this() first, so mddcbEszkoz, dts and the chart series exist before
        /// SelectEszkoz and Init use them.
        /// </summary>
        public UCKimutatasMeteorologiaNapi(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
            Init();
        }

        public ObservableCollection<DBMeteorologiaSzarmaztatottAdatNapi> OCEntities
        {
            get { return (ObservableCollection<DBMeteorologiaSzarmaztatottAdatNapi>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// The metadata default is one collection created once and shared by every instance that
        /// has not yet assigned OCEntities; _updateEntities replaces it with a fresh collection per
        /// query result.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBMeteorologiaSzarmaztatottAdatNapi>), typeof(UCKimutatasMeteorologiaNapi), new PropertyMetadata(new ObservableCollection<DBMeteorologiaSzarmaztatottAdatNapi>()));

        /// <summary>
        /// Reads the filter straight from the date selector; refresh_OnClick calls
        /// dts.RefreshDateTimeFilter before reading it.
        /// </summary>
        private FilterDateTime FDT { get { return dts.FilterDateTime; } }

        /// <summary>
        /// Empties the grid rows and the chart and sets the date selector to the current month; it
        /// does not start a query.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            dts.SelectThisMonth();
        }

        public void LoadSettings(SettingsKimutatasMeteorologiaSzarmaztatottAdatNapi settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        /// <summary>
        /// Returns without saving when dataGrid is not set; otherwise stores grid settings first,
        /// then chart settings.
        /// </summary>
        public void SaveSettings()
        {
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Saves settings before clearing rows and disposing the chart, so the chart's settings are
        /// stored while it is still alive.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }

        /// <summary>
        /// Matches _lekerdezes, so that method can be run through BeginInvoke and its result
        /// collected with EndInvoke.
        /// </summary>
        public delegate List<DBMeteorologiaSzarmaztatottAdatNapi> AsyncLekerdezesDelegate(List<DBDevice> listEszkoz, FilterDateTime filter);

        /// <summary>
        /// Does nothing without a device; otherwise it makes sure the device list is loaded and
        /// selects the first item whose Id equals _device.Id. Nothing is selected when no Id
        /// matches.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(d);
                    break;
                }
            }
        }

        /// <summary>
        /// Loads the device list only while ItemsSource is null, so it is fetched and sorted by Nev
        /// ascending once per control; later drop-downs and the direct calls from SelectEszkoz and
        /// refresh_OnClick reuse it.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMeteorologiaSajatEszkozok();
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        #region Events
        /// <summary>
        /// Only unsubscribes itself, so the handler runs once even if the control is loaded again.
        /// </summary>
        private void UCKimutatasMeteorologiaNapi_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasMeteorologiaNapi_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasMeteorologiaNapi_Loaded",
                    string.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        /// <summary>
        /// An empty selection means all devices: with three devices and none selected, all three
        /// are queried. LekerdezesAsync returns at once, so exceptions raised during the query
        /// itself are reported by the callback, not by this catch.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<DBDevice> listEszkoz = new List<DBDevice>();
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice dbDevice in mddcbEszkoz.Items)
                    {
                        listEszkoz.Add(dbDevice);
                    }
                }
                else
                {
                    foreach (DBDevice dbDevice in mddcbEszkoz.SelectedItems)
                    {
                        listEszkoz.Add(dbDevice);
                    }
                }

                dts.RefreshDateTimeFilter();
                LekerdezesAsync(listEszkoz, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                    string.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }
        /// <summary>
        /// Runs on the captured context after the query. The chart is filled only when exactly one
        /// device is selected, because points from several devices would land in the same series.
        /// Otherwise lChart is shown instead. The count is read at callback time, not at query
        /// time. The grid always receives every row.
        /// </summary>
        private void _updateEntities(List<DBMeteorologiaSzarmaztatottAdatNapi> entities)
        {
            ucChart.ResetChart();
            if (mddcbEszkoz.SelectedItems.Count == 1)
            {
                // BeginUpdate/EndUpdate bracket the bulk adds of 22 points per row.
                ucChart.BeginUpdate();
                foreach (var v in entities)
                {
                    _ceKozepHomerseklet.Add(v.KezdoDatumIdo, (double)v.HomersekletAtlag);
                    _ceMinimumHomerseklet.Add(v.KezdoDatumIdo, (double)v.HomersekletMinimum);
                    _ceMaximumHomerseklet.Add(v.KezdoDatumIdo, (double)v.HomersekletMaximum);
                    _ceCsapadekOsszeg.Add(v.KezdoDatumIdo, (double)v.CsapadekSum);
                    _ceAtlagSzelirany.Add(v.KezdoDatumIdo, (double)v.SzeliranyAtlag);
                    _ceMaximumSzellokes.Add(v.KezdoDatumIdo, (double)v.SzellokesMaximum);
                    _ceAtlagSzelsebesseg.Add(v.KezdoDatumIdo, (double)v.SzelsebessegAtlag);
                    _ceAtlagParatartalom.Add(v.KezdoDatumIdo, (double)v.ParatartalomAtlag);
                    _ceAtlagBesugarzas.Add(v.KezdoDatumIdo, (double)v.BesugarzasAtlag);
                    _ceAtlagTalajhomerseklet.Add(v.KezdoDatumIdo, (double)v.TalajhomersekletAtlag);
                    _ceMinimumTalajhomerseklet.Add(v.KezdoDatumIdo, (double)v.TalajhomersekletMinimum);
                    _ceMaximumTalajhomerseklet.Add(v.KezdoDatumIdo, (double)v.TalajhomersekletMaximum);
                    _ceAtlagTalajnedvesseg1.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg1Atlag);
                    _ceMinimumTalajnedvesseg1.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg1Minimum);
                    _ceMaximumTalajnedvesseg1.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg1Maximum);
                    _ceAtlagTalajnedvesseg2.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg2Atlag);
                    _ceMinimumTalajnedvesseg2.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg2Minimum);
                    _ceMaximumTalajnedvesseg2.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg2Maximum);
                    _ceAtlagTalajnedvesseg3.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg3Atlag);
                    _ceMinimumTalajnedvesseg3.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg3Minimum);
                    _ceMaximumTalajnedvesseg3.Add(v.KezdoDatumIdo, (double)v.Talajnedvesseg3Maximum);
                    _ceLevelnedvessegSum.Add(v.KezdoDatumIdo, (double)v.LevelnedvessegSum);
                }
                ucChart.EndUpdate();
                lChart.Visibility = Visibility.Hidden;
            }
            else
                lChart.Visibility = Visibility.Visible;
            // Assigning a new collection rather than adding to the old one raises a single
            // property change for the grid binding.
            OCEntities = new ObservableCollection<DBMeteorologiaSzarmaztatottAdatNapi>(entities);
        }

        /// <summary>
        /// Hands the grid to Utils.ExportCSV8; any failure is logged and shown in a message box.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!", null);
            }
        }
        #endregion

        /// <summary>
        /// On any tab change, every tab item gets ChangeImage called. The foreach casts each item
        /// to MyImageTabItem, so an item of another type throws InvalidCastException.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            foreach (MyImageTabItem item in tc.Items)
            {
                _changeTabItemIcon(item);
            }
        }

        /// <summary>
        /// The as-cast yields null for a TabItem that is not a MyImageTabItem, and the call then
        /// throws NullReferenceException.
        /// </summary>
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread, passing the delegate itself as
        /// state so the callback can call EndInvoke on it. The callback marshals with Send to the
        /// context captured on the creating thread. If this method runs on that thread, the
        /// callback's update and CloseProgressBar cannot run until this method has returned.
        /// </summary>
        private void LekerdezesAsync(List<DBDevice> listEszkoz, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate process = new AsyncLekerdezesDelegate(_lekerdezes);
            // This call returns immediately; the progress bar is shown afterwards.
            process.BeginInvoke(listEszkoz, filter, LekerdezesCallbackMethod, process);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Invoked on the worker thread when the query ends. Send blocks that thread until the
        /// delegate below has run on the captured context.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            System.Threading.SendOrPostCallback cb = delegate(object o)
            {
                try
                {
                    IAsyncResult result1 = (IAsyncResult)o;
                    AsyncLekerdezesDelegate lek = (AsyncLekerdezesDelegate)result1.AsyncState;
                    // EndInvoke rethrows any exception from _lekerdezes, so query failures land in
                    // this catch. The finally closes the progress bar whether the result was used
                    // or not.
                    List<DBMeteorologiaSzarmaztatottAdatNapi> js = lek.EndInvoke(result1);
                    _updateEntities(js);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                        String.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };
            _context.Send(cb, ar);
        }

        /// <summary>
        /// All devices are read in one transaction, one repository call per device Id, and the
        /// lists are concatenated in device order. Progress is set after each device. On any
        /// exception the transaction is rolled back and the exception is thrown on, reaching the
        /// caller through EndInvoke.
        /// </summary>
        private List<DBMeteorologiaSzarmaztatottAdatNapi> _lekerdezes(List<DBDevice> listEszkoz, FilterDateTime fdt)
        {
            try
            {
                DataSources.Instance.DataManager.BeginTransaction(true);
                List<DBMeteorologiaSzarmaztatottAdatNapi> ret = new List<DBMeteorologiaSzarmaztatottAdatNapi>();
                MeteorologiaSzarmaztatottAdatRepository repo =
                    new MeteorologiaSzarmaztatottAdatRepository(DataSources.Instance.CreateRepositoryInfo());
                // Counts finished devices for the progress percentage.
                int iProgressStatus = 0;

                // With an empty device list the loop does not run, so there is no division by
                // zero; the transaction is committed and an empty list is returned.
                foreach (DBDevice di in listEszkoz)
                {
                    var list = repo.MeteorologiaSzarmaztatottAdatNapiLekerdezes(di.Id, fdt);
                    foreach (DBMeteorologiaSzarmaztatottAdatNapi t in list)
                    {
                        // The device name is copied onto every row of that device, so rows from
                        // several devices can be told apart in the grid.
                        t.EszkozNev = di.Nev;
                    }
                    ret.AddRange(list);
                    iProgressStatus++;
                    // Percentage of devices done, truncated to int: with three devices it steps
                    // through 33, 66 and 100.
                    Program.SetProgressBarValue((int)((((double)iProgressStatus) / listEszkoz.Count) * 100.0));
                }
                DataSources.Instance.DataManager.Commit();
                return ret;
            }
            catch (Exception ex)
            {
                DataSources.Instance.DataManager.Rollback();
                throw ex;
            }
        }
    }
}
