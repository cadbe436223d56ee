/*
 * Shows hourly derived meteorological data for one or more devices, both as rows in a data grid
 * bound to OCEntities and as line series on ucChart. The constructor creates one ChartElement per
 * measured quantity and registers it on the chart, and the DeviceInformation constructor also
 * preselects that device. A refresh gathers the chosen devices and runs _lekerdezes asynchronously
 * through the delegate's BeginInvoke inside a DataManager transaction. The result comes back
 * through the SynchronizationContext captured at construction, so _updateEntities runs on that
 * context. The chart is filled only when exactly one device is selected, while the grid always
 * receives the rows.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasMeteorologiaOrai : UserControl, IDisposable
    {
        /// <summary>
        /// The default value in the metadata is a single collection object, so every instance reads
        /// that same object until _updateEntities assigns its own collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBMeteorologiaSzarmaztatottAdatOrai>), typeof(UCKimutatasMeteorologiaOrai), new PropertyMetadata(new ObservableCollection<DBMeteorologiaSzarmaztatottAdatOrai>()));

        /// <summary>
        /// Captured from the constructing thread; LekerdezesCallbackMethod sends results through
        /// it, so the control must be constructed on the UI thread or _context will not route the
        /// update back there.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Display name inserted into the progress bar text and into every error message of this
        /// control.
        /// </summary>
        protected string _ucName = "";

        #region ChartElements

        /// <summary>
        /// One series per quantity shown on the chart; each is filled in _updateEntities from the
        /// matching property of DBMeteorologiaSzarmaztatottAdatOrai, with the entity's
        /// KezdoDatumIdo as the x value.
        /// </summary>
        private ChartElement _ceKozepHomerseklet;
        private ChartElement _ceMinimumHomerseklet;
        private ChartElement _ceMaximumHomerseklet;
        private ChartElement _ceCsapadekOsszeg;
        private ChartElement _ceAtlagSzelirany;
        private ChartElement _ceMaximumSzellokes;
        private ChartElement _ceMaximumSzellokes_10;
        private ChartElement _ceMaximumSzellokes_20;
        private ChartElement _ceMaximumSzellokes_30;
        private ChartElement _ceMaximumSzellokes_40;
        private ChartElement _ceMaximumSzellokes_50;
        private ChartElement _ceMaximumSzellokes_60;
        private ChartElement _ceAtlagSzelsebesseg;
        private ChartElement _ceAtlagSzelsebesseg_10;
        private ChartElement _ceAtlagSzelsebesseg_20;
        private ChartElement _ceAtlagSzelsebesseg_30;
        private ChartElement _ceAtlagSzelsebesseg_40;
        private ChartElement _ceAtlagSzelsebesseg_50;
        private ChartElement _ceAtlagSzelsebesseg_60;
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

        #endregion

        public UCKimutatasMeteorologiaOrai()
        {
            InitializeComponent();
            _ucName = "Órai származtatott adatok";
            // Must come after InitializeComponent is irrelevant here, but it must run on the
            // thread that later handles the results, since _context.Send executes _updateEntities
            // there.
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasMeteorologiaOrai_Loaded;

            // Every series is created as ChartViewType.Vonal and registered immediately, so the
            // chart holds them in the order written here; the numbered wind series pair _10 to
            // "(0-10)" through _60 to "(50-60)", and the gust and speed families reuse the same
            // six brushes.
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
            _ceMaximumSzellokes_10 = new ChartElement(ChartViewType.Vonal, "Maximum széllökés (0-10)", Brushes.DarkOliveGreen);
            ucChart.AddChartElement(_ceMaximumSzellokes_10);
            _ceMaximumSzellokes_20 = new ChartElement(ChartViewType.Vonal, "Maximum széllökés (10-20)", Brushes.Tan);
            ucChart.AddChartElement(_ceMaximumSzellokes_20);
            _ceMaximumSzellokes_30 = new ChartElement(ChartViewType.Vonal, "Maximum széllökés (20-30)", Brushes.SteelBlue);
            ucChart.AddChartElement(_ceMaximumSzellokes_30);
            _ceMaximumSzellokes_40 = new ChartElement(ChartViewType.Vonal, "Maximum széllökés (30-40)", Brushes.YellowGreen);
            ucChart.AddChartElement(_ceMaximumSzellokes_40);
            _ceMaximumSzellokes_50 = new ChartElement(ChartViewType.Vonal, "Maximum széllökés (40-50)", Brushes.Brown);
            ucChart.AddChartElement(_ceMaximumSzellokes_50);
            _ceMaximumSzellokes_60 = new ChartElement(ChartViewType.Vonal, "Maximum széllökés (50-60)", Brushes.DarkMagenta);
            ucChart.AddChartElement(_ceMaximumSzellokes_60);
            _ceAtlagSzelsebesseg = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesseg", Brushes.DarkOrange);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg);
            _ceAtlagSzelsebesseg_10 = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesség (0-10)", Brushes.DarkOliveGreen);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg_10);
            _ceAtlagSzelsebesseg_20 = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesség (10-20)", Brushes.Tan);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg_20);
            _ceAtlagSzelsebesseg_30 = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesség (20-30)", Brushes.SteelBlue);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg_30);
            _ceAtlagSzelsebesseg_40 = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesség (30-40)", Brushes.YellowGreen);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg_40);
            _ceAtlagSzelsebesseg_50 = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesség (40-50)", Brushes.Brown);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg_50);
            _ceAtlagSzelsebesseg_60 = new ChartElement(ChartViewType.Vonal, "Átlag szélsebesség (50-60)", Brushes.DarkMagenta);
            ucChart.AddChartElement(_ceAtlagSzelsebesseg_60);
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
            // The three soil moisture groups share the Chocolate, CornflowerBlue and Thistle
            // brushes, so only the label tells group 1, 2 and 3 apart on the chart.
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

        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        /// Runs the parameterless constructor first so the chart series and _context exist, then
        /// stores the device and preselects it in the device combo box; a null di throws when
        /// DBDevice is read.
        /// </summary>
        public UCKimutatasMeteorologiaOrai(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        /// <summary>
        /// CLR wrapper over OCEntitiesProperty; the grid sees a new result set because
        /// _updateEntities assigns a fresh collection here rather than adding items.
        /// </summary>
        public ObservableCollection<DBMeteorologiaSzarmaztatottAdatOrai> OCEntities
        {
            get { return (ObservableCollection<DBMeteorologiaSzarmaztatottAdatOrai>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// Reads the date-time selector's current filter; refresh_OnClick calls
        /// dts.RefreshDateTimeFilter before reading it so the query uses the latest selector
        /// values.
        /// </summary>
        private FilterDateTime FDT { get { return dts.FilterDateTime; } }

        /// <summary>
        /// Resets the view to an empty grid and chart and sets the selector to today, without
        /// starting a query.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();
            dts.SelectToday();
        }

        /// <summary>
        /// Hands the stored grid and chart settings objects to the controls; a null settings
        /// argument throws on the first access.
        /// </summary>
        public void LoadSettings(SettingsKimutatasMeteorologiaSzarmaztatottAdatOrai settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        /// <summary>
        /// Returns without saving anything when dataGrid is null; otherwise the grid settings are
        /// saved before the chart settings.
        /// </summary>
        public void SaveSettings()
        {
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        /// <summary>
        /// Saves settings before tearing down, because after ucChart.Dispose the chart's settings
        /// may no longer be usable; derived classes can extend this through the virtual override.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }

        #region select

        /// <summary>
        /// Does nothing without a stored device; otherwise it makes sure the combo box list is
        /// loaded and selects the first item whose Id equals the stored device's Id.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;

            // Called with a null sender only to trigger the lazy load, since ItemsSource would
            // otherwise still be null and the foreach below would have nothing to match.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                // Matching is by Id, so a DBDevice from DeviceInformation selects the list entry
                // even when the two are different objects; with no match nothing is selected.
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SetSelectedItem(d);
                    break;
                }
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Loads the device list only while ItemsSource is null, so later drop-downs reuse the
        /// first loaded list sorted ascending by "Nev"; sender is unused, which lets other methods
        /// call this with null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMeteorologiaSajatEszkozok();
                mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Only unsubscribes itself so the handler runs once per control; a failure is logged and
        /// shown with the control name.
        /// </summary>
        private void UCKimutatasMeteorologiaOrai_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasMeteorologiaOrai_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasMeteorologiaOrai_Loaded",
                    string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// Builds the device list, refreshes the date filter, and starts the asynchronous query;
        /// exceptions raised before the query starts are reported here, while query failures are
        /// reported in LekerdezesCallbackMethod.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ensures Items is populated, otherwise an untouched combo box would yield an
                // empty device list in the branch below.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<DBDevice> listEszkoz = new List<DBDevice>();
                // No selection means every device in the combo box is queried; for example, with
                // three listed devices and none selected, all three are passed on.
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice d in mddcbEszkoz.Items)
                    {
                        listEszkoz.Add(d);
                    }
                }
                else
                {
                    foreach (DBDevice d in mddcbEszkoz.SelectedItems)
                    {
                        listEszkoz.Add(d);
                    }
                }
                dts.RefreshDateTimeFilter();
                // Returns at once; the rows arrive later through LekerdezesCallbackMethod, which
                // also closes the progress bar.
                LekerdezesAsync(listEszkoz, FDT);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Runs on the captured context via Send. The chart is always reset so old series
        /// disappear, but it is refilled only when exactly one device is selected; with several or
        /// zero selected devices, rows from different devices would mix in the same series, so the
        /// lChart label is shown instead.
        /// </summary>
        private void _updateEntities(List<DBMeteorologiaSzarmaztatottAdatOrai> entities)
        {
            ucChart.ResetChart();
            if (mddcbEszkoz.SelectedItems.Count == 1)
            {
                // BeginUpdate and EndUpdate bracket all point additions so the chart can defer
                // redrawing until every series holds its points.
                ucChart.BeginUpdate();
                // Each entity adds one point to every series at its KezdoDatumIdo, so all series
                // end up with the same number of points as entities.
                foreach (DBMeteorologiaSzarmaztatottAdatOrai e in entities)
                {
                    _ceKozepHomerseklet.Add(e.KezdoDatumIdo, e.HomersekletAtlag);
                    _ceMinimumHomerseklet.Add(e.KezdoDatumIdo, e.HomersekletMinimum);
                    _ceMaximumHomerseklet.Add(e.KezdoDatumIdo, e.HomersekletMaximum);
                    _ceCsapadekOsszeg.Add(e.KezdoDatumIdo, e.CsapadekSum);
                    _ceAtlagSzelirany.Add(e.KezdoDatumIdo, e.SzeliranyAtlag);
                    _ceMaximumSzellokes.Add(e.KezdoDatumIdo, e.SzellokesMaximum);
                    _ceMaximumSzellokes_10.Add(e.KezdoDatumIdo, e.SzellokesMaximum10);
                    _ceMaximumSzellokes_20.Add(e.KezdoDatumIdo, e.SzellokesMaximum20);
                    _ceMaximumSzellokes_30.Add(e.KezdoDatumIdo, e.SzellokesMaximum30);
                    _ceMaximumSzellokes_40.Add(e.KezdoDatumIdo, e.SzellokesMaximum40);
                    _ceMaximumSzellokes_50.Add(e.KezdoDatumIdo, e.SzellokesMaximum50);
                    _ceMaximumSzellokes_60.Add(e.KezdoDatumIdo, e.SzellokesMaximum60);
                    _ceAtlagSzelsebesseg.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag);
                    _ceAtlagSzelsebesseg_10.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag10);
                    _ceAtlagSzelsebesseg_20.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag20);
                    _ceAtlagSzelsebesseg_30.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag30);
                    _ceAtlagSzelsebesseg_40.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag40);
                    _ceAtlagSzelsebesseg_50.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag50);
                    _ceAtlagSzelsebesseg_60.Add(e.KezdoDatumIdo, e.SzelsebessegAtlag60);
                    _ceAtlagParatartalom.Add(e.KezdoDatumIdo, e.ParatartalomAtlag);
                    _ceAtlagBesugarzas.Add(e.KezdoDatumIdo, e.BesugarzasAtlag);
                    _ceAtlagTalajhomerseklet.Add(e.KezdoDatumIdo, e.TalajhomersekletAtlag);
                    _ceMinimumTalajhomerseklet.Add(e.KezdoDatumIdo, e.TalajhomersekletMinimum);
                    _ceMaximumTalajhomerseklet.Add(e.KezdoDatumIdo, e.TalajhomersekletMaximum);
                    _ceAtlagTalajnedvesseg1.Add(e.KezdoDatumIdo, e.Talajnedvesseg1Atlag);
                    _ceMinimumTalajnedvesseg1.Add(e.KezdoDatumIdo, e.Talajnedvesseg1Minimum);
                    _ceMaximumTalajnedvesseg1.Add(e.KezdoDatumIdo, e.Talajnedvesseg1Maximum);
                    _ceAtlagTalajnedvesseg2.Add(e.KezdoDatumIdo, e.Talajnedvesseg2Atlag);
                    _ceMinimumTalajnedvesseg2.Add(e.KezdoDatumIdo, e.Talajnedvesseg2Minimum);
                    _ceMaximumTalajnedvesseg2.Add(e.KezdoDatumIdo, e.Talajnedvesseg2Maximum);
                    _ceAtlagTalajnedvesseg3.Add(e.KezdoDatumIdo, e.Talajnedvesseg3Atlag);
                    _ceMinimumTalajnedvesseg3.Add(e.KezdoDatumIdo, e.Talajnedvesseg3Minimum);
                    _ceMaximumTalajnedvesseg3.Add(e.KezdoDatumIdo, e.Talajnedvesseg3Maximum);
                    _ceLevelnedvessegSum.Add(e.KezdoDatumIdo, e.LevelnedvessegSum);
                }

                ucChart.EndUpdate();
                // Hides the lChart label when the chart has been filled and shows it otherwise.
                lChart.Visibility = Visibility.Hidden;
            }
            else
                lChart.Visibility = Visibility.Visible;

            // Assigned in both branches, so the grid always shows the query result even when the
            // chart is left empty.
            OCEntities = new ObservableCollection<DBMeteorologiaSzarmaztatottAdatOrai>(entities);
        }

        /// <summary>
        /// Writes the grid contents to CSV through Utils.ExportCSV8; any failure is logged and
        /// shown to the user.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        /// <summary>
        /// Calls ChangeImage on every tab item, not only the newly selected one; each item must be
        /// a MyImageTabItem, since the foreach cast throws InvalidCastException otherwise.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }

        #endregion

        #region AsyncLekerdezes

        /// <summary>
        /// Signature matches _lekerdezes so that method can be run through BeginInvoke and
        /// EndInvoke.
        /// </summary>
        public delegate List<DBMeteorologiaSzarmaztatottAdatOrai> AsyncLekerdezesDelegate(List<DBDevice> listEszkoz, FilterDateTime filter);

        /// <summary>
        /// The delegate is passed as the async state so LekerdezesCallbackMethod can call EndInvoke
        /// on the same instance; the progress bar is shown after the query has been started.
        /// </summary>
        private void LekerdezesAsync(List<DBDevice> listEszkoz, FilterDateTime filter)
        {
            AsyncLekerdezesDelegate del = _lekerdezes;
            del.BeginInvoke(listEszkoz, filter, LekerdezesCallbackMethod, del);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread when _lekerdezes finishes. Send blocks that thread until the
        /// callback has run on the captured context, so the result is consumed there.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    // EndInvoke rethrows any exception thrown in _lekerdezes, so a database
                    // failure reaches the catch below and is shown to the user.
                    List<DBMeteorologiaSzarmaztatottAdatOrai> entities = del.EndInvoke(result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Runs in finally so the progress bar closes whether the update succeeded or
                    // failed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(callback, ar);
        }

        /// <summary>
        /// Runs off the UI thread. It queries each device in list order inside one transaction,
        /// commits after the last device, and rolls back and rethrows on any failure, so EndInvoke
        /// in the callback sees the exception.
        /// </summary>
        private List<DBMeteorologiaSzarmaztatottAdatOrai> _lekerdezes(List<DBDevice> listEszkoz, FilterDateTime fdt)
        {
            try
            {
                DataSources.Instance.DataManager.BeginTransaction(true);

                List<DBMeteorologiaSzarmaztatottAdatOrai> result = new List<DBMeteorologiaSzarmaztatottAdatOrai>();
                MeteorologiaSzarmaztatottAdatRepository r = new MeteorologiaSzarmaztatottAdatRepository(DataSources.Instance.CreateRepositoryInfo());
                int cnt = 0;
                foreach (DBDevice d in listEszkoz)
                {
                    // Rows are fetched per device for the same date filter and appended in device
                    // order, so the grid lists each device's rows as a block.
                    List<DBMeteorologiaSzarmaztatottAdatOrai> tmp = r.MeteorologiaSzarmaztatottAdatOraiLekerdezes(d.Id, fdt);
                    foreach (DBMeteorologiaSzarmaztatottAdatOrai utmp in tmp)
                    {
                        // Stamps every row with its device name, which is what distinguishes the
                        // rows when several devices are queried together.
                        utmp.EszkozNev = d.Nev;
                    }
                    result.AddRange(tmp);
                    ++cnt;
                    // The double cast avoids integer division: with three devices the values are
                    // 33, 66 and 100, whereas int arithmetic would give 0, 0 and 100. An empty
                    // list skips the loop, so no division by zero occurs and an empty result is
                    // committed.
                    Program.SetProgressBarValue((int)((((double)cnt) / listEszkoz.Count) * 100));
                }

                DataSources.Instance.DataManager.Commit();
                return result;
            }
            catch (Exception ex)
            {
                DataSources.Instance.DataManager.Rollback();
                throw ex;
            }
        }

        #endregion
    }
}
