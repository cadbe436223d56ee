/*
 * Shows monthly derived meteorological records for one or more devices in a data grid and, when
 * exactly one device is selected, as a set of line series in a chart. The constructor creates one
 * chart series per record field. The device-taking constructor also preselects that device and
 * resets the view to the current month. A refresh click collects the devices and the date filter
 * and runs the query on a worker thread, inside one database transaction, while advancing a
 * progress bar. The completion callback is sent back to the captured UI context, where the results
 * fill the chart series and replace the bound collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Interaction logic for UCKimutatasMeteorologiaHavi.xaml
    /// </summary>
    public partial class UCKimutatasMeteorologiaHavi : IDisposable
    {
        #region Delegates

        /// <summary>
        /// Signature of the worker query started with BeginInvoke. The delegate instance is also
        /// passed as the async state, so the callback can recover it and call EndInvoke on it.
        /// </summary>
        public delegate List<DBMeteorologiaSzarmaztatottAdatHavi> AsyncLekerdezesDelegate(List<DBDevice> listEszkoz,
                                                                                  FilterDateTime filter);

        /// <summary>
        /// Captured from the constructing thread. LekerdezesCallbackMethod sends all result
        /// handling through it, so the control must be created on the UI thread.
        /// </summary>
        private readonly SynchronizationContext _context;

        #endregion

        /// <summary>
        /// Display name inserted into the progress and error message texts; set in the
        /// parameterless constructor.
        /// </summary>
        protected string _ucName = "";

        /// <summary>
        /// Supplied only by the DeviceInformation constructor. A null _device makes SelectEszkoz do
        /// nothing, so nothing is preselected.
        /// </summary>
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        /// Bound collection for the grid. _updateEntities replaces it with a new collection after
        /// each query instead of editing it in place, and Init and Dispose clear it.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof (ObservableCollection<DBMeteorologiaSzarmaztatottAdatHavi>),
                                        typeof (UCKimutatasMeteorologiaHavi),
                                        new PropertyMetadata(new ObservableCollection<DBMeteorologiaSzarmaztatottAdatHavi>
                                            ()));

        /// <summary>
        /// CLR wrapper over the dependency property; assigning it raises the change notification
        /// that bindings rely on.
        /// </summary>
        public ObservableCollection<DBMeteorologiaSzarmaztatottAdatHavi> OCEntities
        {
            get { return (ObservableCollection<DBMeteorologiaSzarmaztatottAdatHavi>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// One series per field of the monthly record. Each is created and registered with ucChart
        /// in the constructor and filled point by point in _updateEntities.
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

        public UCKimutatasMeteorologiaHavi()
        {
            // InitializeComponent must run first, because the series are added to ucChart, which
            // it creates.
            InitializeComponent();

            _ucName = "Havi származtatott adatok";
            // Read here rather than later, because the query callback runs on a worker thread
            // where Current would not be the UI context.
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasMeteorologiaHavi_Loaded;

            _ceKozepHomerseklet = new ChartElement(ChartViewType.Vonal, "Középhőmérséklet", Brushes.Red);
            ucChart.AddChartElement(_ceKozepHomerseklet);

            _ceMinimumHomerseklet = new ChartElement(ChartViewType.Vonal, "Minimum hőmérséklet", Brushes.DarkGreen);
            ucChart.AddChartElement(_ceMinimumHomerseklet);

            _ceMaximumHomerseklet = new ChartElement(ChartViewType.Vonal, "Maximum hőmérséklet", Brushes.Violet);
            ucChart.AddChartElement(_ceMaximumHomerseklet);

            _ceCsapadekOsszeg = new ChartElement(ChartViewType.Vonal, "Csapadék összeg", Brushes.PaleVioletRed);
            ucChart.AddChartElement(_ceCsapadekOsszeg);

            _ceAtlagSzelirany = new ChartElement(ChartViewType.Vonal, "Átlag szélirány", Brushes.Turquoise);
            ucChart.AddChartElement(_ceAtlagSzelirany);

            _ceMaximumSzellokes = new ChartElement(ChartViewType.Vonal, "Maximum széllökés", Brushes.Tomato);
            ucChart.AddChartElement(_ceMaximumSzellokes);

            _ceAtlagSzelsebesseg = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesseg", Brushes.DarkOrange);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg);

            _ceAtlagParatartalom = new ChartElement(ChartViewType.Vonal, "Átlag páratartalom", Brushes.DarkOrchid);
            ucChart.AddChartElement(_ceAtlagParatartalom);

            _ceAtlagBesugarzas = new ChartElement(ChartViewType.Vonal, "Átlag besugárzás", Brushes.DeepPink);
            ucChart.AddChartElement(_ceAtlagBesugarzas);

            _ceAtlagTalajhomerseklet = new ChartElement(ChartViewType.Vonal, "Átlag talajhőmérséklet", Brushes.DodgerBlue);
            ucChart.AddChartElement(_ceAtlagTalajhomerseklet);

            _ceMinimumTalajhomerseklet = new ChartElement(ChartViewType.Vonal, "Minimum talajhőmérséklet", Brushes.Cyan);
            ucChart.AddChartElement(_ceMinimumTalajhomerseklet);

            _ceMaximumTalajhomerseklet = new ChartElement(ChartViewType.Vonal, "Maximum talajhőmérséklet", Brushes.CadetBlue);
            ucChart.AddChartElement(_ceMaximumTalajhomerseklet);


            _ceAtlagTalajnedvesseg1 = new ChartElement(ChartViewType.Vonal, "Átlag talajnedvesség 1", Brushes.Chocolate);
            ucChart.AddChartElement(_ceAtlagTalajnedvesseg1);

            _ceMinimumTalajnedvesseg1 = new ChartElement(ChartViewType.Vonal, "Minimum talajnedvesség 1", Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceMinimumTalajnedvesseg1);

            _ceMaximumTalajnedvesseg1 = new ChartElement(ChartViewType.Vonal, "Maximum talajnedvesség 1", Brushes.Thistle);
            ucChart.AddChartElement(_ceMaximumTalajnedvesseg1);


            _ceAtlagTalajnedvesseg2 = new ChartElement(ChartViewType.Vonal, "Átlag talajnedvesség 2", Brushes.Chocolate);
            ucChart.AddChartElement(_ceAtlagTalajnedvesseg2);

            _ceMinimumTalajnedvesseg2 = new ChartElement(ChartViewType.Vonal, "Minimum talajnedvesség 2", Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceMinimumTalajnedvesseg2);

            _ceMaximumTalajnedvesseg2 = new ChartElement(ChartViewType.Vonal, "Maximum talajnedvesség 2", Brushes.Thistle);
            ucChart.AddChartElement(_ceMaximumTalajnedvesseg2);


            _ceAtlagTalajnedvesseg3 = new ChartElement(ChartViewType.Vonal, "Átlag talajnedvesség 3", Brushes.Chocolate);
            ucChart.AddChartElement(_ceAtlagTalajnedvesseg3);

            _ceMinimumTalajnedvesseg3 = new ChartElement(ChartViewType.Vonal, "Minimum talajnedvesség 3", Brushes.CornflowerBlue);
            ucChart.AddChartElement(_ceMinimumTalajnedvesseg3);

            _ceMaximumTalajnedvesseg3 = new ChartElement(ChartViewType.Vonal, "Maximum talajnedvesség 3", Brushes.Thistle);
            ucChart.AddChartElement(_ceMaximumTalajnedvesseg3);

            _ceLevelnedvessegSum = new ChartElement(ChartViewType.Vonal, "Levélnedvesség összeg", Brushes.Thistle);
            ucChart.AddChartElement(_ceLevelnedvessegSum);

        }

        /// <summary>
        /// this() runs first, so the chart and the device combo exist. _device must be assigned
        /// before SelectEszkoz, which returns early on null. Init then clears old data and selects
        /// the current month.
        /// </summary>
        public UCKimutatasMeteorologiaHavi(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
            Init();
        }

        /// <summary>
        /// Current date filter of the dts selector. refresh_OnClick reads it only after
        /// RefreshDateTimeFilter, so it reflects the latest UI input.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #region Functions

        /// <summary>
        /// Resets the view: empties the grid collection, clears the chart and sets the date
        /// selector to this month. No query runs until refresh is clicked.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            dts.SelectThisMonth();
        }

        /// <summary>
        /// Applies persisted layout objects to the grid and the chart; SaveSettings writes them
        /// back through the same controls.
        /// </summary>
        public void LoadSettings(SettingsKimutatasMeteorologiaSzarmaztatottAdatHavi settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        public void SaveSettings()
        {
            // Returns without saving anything when the grid does not exist.
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }


        /// <summary>
        /// Saves settings before clearing, so the grid state is persisted while it still holds the
        /// data.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
        }

        /// <summary>
        /// Fills the device list if needed, then selects the entry whose Id equals _device.Id.
        /// Matching is by Id, not by reference. If no entry matches, the selection is left
        /// unchanged.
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

        #endregion

        #region Widgets

        /// <summary>
        /// Loads and sorts the device list only while ItemsSource is null, so later calls reuse the
        /// first list. The sender is unused, which is why other methods pass null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMeteorologiaSajatEszkozok();
                mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending); 
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Only detaches itself, so the handler body runs once per control instance. A failure is
        /// logged and shown with the control name.
        /// </summary>
        private void UCKimutatasMeteorologiaHavi_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasMeteorologiaHavi_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasMeteorologiaHavi_Loaded",
                                                  String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        

        /// <summary>
        /// Builds the device list for the query. An empty selection means every listed device; for
        /// example, 5 listed and none selected queries 5, while 2 selected queries just those 2.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ensures the combo has items even if its drop-down was never opened, otherwise
                // the empty-selection branch would find nothing to query.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                List<DBDevice> listEszkoz = new List<DBDevice>();
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (var v in mddcbEszkoz.Items)
                    {
                        listEszkoz.Add((DBDevice) v);
                    }
                }
                else
                {
                    foreach (var v in mddcbEszkoz.SelectedItems)
                    {
                        listEszkoz.Add((DBDevice) v);
                    }
                }

                // Commits the selector input into its filter before FDT is read.
                dts.RefreshDateTimeFilter();
                // Returns immediately; the results arrive later through LekerdezesCallbackMethod.
                LekerdezesAsync(listEszkoz, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                                                  String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Runs on the UI thread. The chart is always reset but refilled only when exactly one
        /// device is selected; otherwise the lChart element is shown instead. The selection is read
        /// when the results arrive, not when refresh was clicked.
        /// </summary>
        private void _updateEntities(List<DBMeteorologiaSzarmaztatottAdatHavi> entities)
        {
            ucChart.ResetChart();
            if (mddcbEszkoz.SelectedItems.Count == 1)
            {
                // Points are added between BeginUpdate and EndUpdate so the chart is redrawn once,
                // not after every point.
                ucChart.BeginUpdate();
                foreach (DBMeteorologiaSzarmaztatottAdatHavi e in entities)
                {
                    // Each record adds one point to every series, keyed by its start time
                    // KezdoDatumIdo, with the value converted to double.
                    _ceKozepHomerseklet.Add(e.KezdoDatumIdo, (double) e.HomersekletAtlag);
                    _ceMinimumHomerseklet.Add(e.KezdoDatumIdo, (double) e.HomersekletMinimum);
                    _ceMaximumHomerseklet.Add(e.KezdoDatumIdo, (double) e.HomersekletMaximum);
                    _ceCsapadekOsszeg.Add(e.KezdoDatumIdo, (double) e.CsapadekSum);
                    _ceAtlagSzelirany.Add(e.KezdoDatumIdo, (double) e.SzeliranyAtlag);
                    _ceMaximumSzellokes.Add(e.KezdoDatumIdo, (double) e.SzellokesMaximum);
                    _ceAtlagSzelsebesseg.Add(e.KezdoDatumIdo, (double) e.SzelsebessegAtlag);
                    _ceAtlagParatartalom.Add(e.KezdoDatumIdo, (double) e.ParatartalomAtlag);
                    _ceAtlagBesugarzas.Add(e.KezdoDatumIdo, (double) e.BesugarzasAtlag);
                    _ceAtlagTalajhomerseklet.Add(e.KezdoDatumIdo, (double) e.TalajhomersekletAtlag);
                    _ceMinimumTalajhomerseklet.Add(e.KezdoDatumIdo, (double) e.TalajhomersekletMinimum);
                    _ceMaximumTalajhomerseklet.Add(e.KezdoDatumIdo, (double) e.TalajhomersekletMaximum);
                    _ceAtlagTalajnedvesseg1.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg1Atlag);
                    _ceMinimumTalajnedvesseg1.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg1Minimum);
                    _ceMaximumTalajnedvesseg1.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg1Maximum);
                    _ceAtlagTalajnedvesseg2.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg2Atlag);
                    _ceMinimumTalajnedvesseg2.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg2Minimum);
                    _ceMaximumTalajnedvesseg2.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg2Maximum);
                    _ceAtlagTalajnedvesseg3.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg3Atlag);
                    _ceMinimumTalajnedvesseg3.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg3Minimum);
                    _ceMaximumTalajnedvesseg3.Add(e.KezdoDatumIdo, (double) e.Talajnedvesseg3Maximum);

                    _ceLevelnedvessegSum.Add(e.KezdoDatumIdo, (double) e.LevelnedvessegSum);
                }

                ucChart.EndUpdate();
                lChart.Visibility = Visibility.Collapsed;

            }
            else
                lChart.Visibility = Visibility.Visible;

            // The grid receives all records, for one or many devices, whichever branch ran above.
            OCEntities = new ObservableCollection<DBMeteorologiaSzarmaztatottAdatHavi>(entities);
        }

 

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes the grid's contents through the CSV export helper. Any exception is
                // logged and shown rather than propagated.
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        #endregion

        #region TabControl

        /// <summary>
        /// On any tab change, every item of the sending TabControl is treated as a MyImageTabItem
        /// and asked to update its image.
        /// </summary>
        private void tc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var tc = sender as System.Windows.Controls.TabControl;
            if (tc == null) return;
            foreach (MyImageTabItem v in tc.Items)
            {
                _changeTabItemIcon(v);
            }
        }

        private void _changeTabItemIcon(System.Windows.Controls.TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion

        #region Lekérdezés

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread and calls LekerdezesCallbackMethod
        /// when it ends. The delegate itself is the async state for EndInvoke. The progress bar is
        /// then shown on the UI thread.
        /// </summary>
        private void LekerdezesAsync(List<DBDevice> listEszkoz,
                                     TalsaTix.DatabaseManager.Entities.FilterDateTime filter)
        {
            var d = new AsyncLekerdezesDelegate(_lekerdezes);

            d.BeginInvoke(listEszkoz, filter, LekerdezesCallbackMethod, d);

            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Invoked on the worker thread. Send blocks that thread until the UI-side lambda finishes.
        /// EndInvoke rethrows any exception from _lekerdezes, which is logged there. The finally
        /// block closes the progress bar on success and on failure.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            var cb = new SendOrPostCallback(
                (o) =>
                    {
                        try
                        {
                            IAsyncResult a = (IAsyncResult) o;
                            var d = (AsyncLekerdezesDelegate) a.AsyncState;
                            List<DBMeteorologiaSzarmaztatottAdatHavi> result = d.EndInvoke(a);
                            _updateEntities(result);
                        }
                        catch (Exception ex)
                        {
                            Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                                                              String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                        }
                        finally
                        {
                            Program.CloseProgressBar();
                        }
                    }
                );

            _context.Send(cb, ar);
        }

        /// <summary>
        /// Queries every device inside one transaction and tags each record with its device name
        /// (EszkozNev) so grid rows can be told apart. An empty device list skips the loop, commits
        /// and returns an empty list.
        /// </summary>
        private List<DBMeteorologiaSzarmaztatottAdatHavi> _lekerdezes(List<DBDevice> listEszkoz, FilterDateTime fdt)
        {
            try
            {
                // Everything up to Commit shares this one transaction; any exception rolls it back
                // below.
                DataSources.Instance.DataManager.BeginTransaction(true);

                var retval = new List<DBMeteorologiaSzarmaztatottAdatHavi>();

                var repo = new MeteorologiaSzarmaztatottAdatRepository(DataSources.Instance.CreateRepositoryInfo());

                int asyncProgress = 0;
                foreach (DBDevice device in listEszkoz)
                {
                    // One repository call per device, with the same date filter for all devices.
                    var resultEszkoz = repo.MeteorologiaSzarmaztatottAdatHaviLekerdezes(device.Id, fdt);
                    foreach (DBMeteorologiaSzarmaztatottAdatHavi v in resultEszkoz)
                    {
                        v.EszkozNev = device.Nev;
                    }
                    retval.AddRange(resultEszkoz);
                    asyncProgress++;
                    // Percent of devices done, truncated by the int cast: with 3 devices the bar
                    // goes 33, 66, 100. The loop only runs when Count is positive, so the division
                    // never has a zero divisor.
                    Program.SetProgressBarValue((int) (((double) asyncProgress / listEszkoz.Count) * 100.0));
                }

                DataSources.Instance.DataManager.Commit();

                return retval;
            }
            catch (Exception ex)
            {
                // The transaction is rolled back before rethrowing, so EndInvoke in the callback
                // receives the failure.
                DataSources.Instance.DataManager.Rollback();
                throw ex;
            }
        }

        #endregion

    }
}
