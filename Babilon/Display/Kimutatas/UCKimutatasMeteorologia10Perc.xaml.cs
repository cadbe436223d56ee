/*
 * A WPF user control that loads ten-minute derived weather records for one or more devices in a
 * date range and shows them in a data grid and, for a single device, in a line chart. A refresh
 * click collects the chosen devices (all of them when none is selected) and runs the query on a
 * thread-pool thread through a delegate's BeginInvoke. The background query fetches records device
 * by device and reports progress. The completion callback goes back to the UI thread through the
 * captured SynchronizationContext, where the chart is refilled and the grid's collection is
 * replaced. The DeviceInformation constructor preselects that device and sets the filter to the
 * current month without running a query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Utils;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Kimutatas
{
    public partial class UCKimutatasMeteorologia10Perc : UserControl, IDisposable
    {
        /// <summary>
        /// Its signature matches _lekerdezes, so that method can be started with BeginInvoke and
        /// finished with EndInvoke on the same delegate instance.
        /// </summary>
        public delegate List<DBMeteorologiaSzarmaztatottAdat10Perc> AsyncLekerdezesDelegate(List<DBDevice> listEszkoz, FilterDateTime filter);

        public ObservableCollection<DBMeteorologiaSzarmaztatottAdat10Perc> OCEntities
        {
            get { return (ObservableCollection<DBMeteorologiaSzarmaztatottAdat10Perc>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// The default collection is created once, when the property is registered. Every instance
        /// reads it until that instance's own OCEntities is assigned, which happens on the first
        /// completed query in _updateEntities.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<DBMeteorologiaSzarmaztatottAdat10Perc>), typeof(UCKimutatasMeteorologia10Perc), new PropertyMetadata(new ObservableCollection<DBMeteorologiaSzarmaztatottAdat10Perc>()));

        /// <summary>
        /// This is the context of the thread that built the control. LekerdezesCallbackMethod uses
        /// it to run the grid and chart update on that thread.
        /// </summary>
        private readonly SynchronizationContext _context;
        /// <summary>
        /// This is inserted into the progress bar text and the error messages, so every message
        /// names this view.
        /// </summary>
        protected string _ucName = "";

        #region Members
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        ChartElement _ceKozepHomerseklet;
        ChartElement _ceMinimumHomerseklet;
        ChartElement _ceMaximumHomerseklet;
        ChartElement _ceCsapadekOsszeg;
        ChartElement _ceAtlagSzelirany;
        ChartElement _ceMaximumSzellokes;
        ChartElement _ceAtlagSzelsebesseg;
        ChartElement _ceAtlagParatartalom;
        ChartElement _ceAtlagBesugarzas;
        ChartElement _ceAtlagTalajhomerseklet;
        ChartElement _ceMinimumTalajhomerseklet;
        ChartElement _ceMaximumTalajhomerseklet;
        ChartElement _ceAtlagTalajnedvesseg1;
        ChartElement _ceMinimumTalajnedvesseg1;
        ChartElement _ceMaximumTalajnedvesseg1;
        ChartElement _ceAtlagTalajnedvesseg2;
        ChartElement _ceMinimumTalajnedvesseg2;
        ChartElement _ceMaximumTalajnedvesseg2;
        ChartElement _ceAtlagTalajnedvesseg3;
        ChartElement _ceMinimumTalajnedvesseg3;
        ChartElement _ceMaximumTalajnedvesseg3;
        ChartElement _ceLevelnedvessegSum;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the 22 line series in a fixed order and registers each with ucChart. The fields
        /// keep references to them so _updateEntities can append points to each series by name.
        /// </summary>
        public UCKimutatasMeteorologia10Perc()
        {
            InitializeComponent();

            _ucName = "10 perces származtatott adatok";
            // This must be read here, on the UI thread. The query callback runs on a pool thread,
            // where SynchronizationContext.Current is a different context.
            _context = SynchronizationContext.Current;
            // The Loaded handler does nothing except unsubscribe itself.
            this.Loaded += UCKimutatasMeteorologiaNapi_Loaded;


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
        /// Chaining to this() ensures the chart series and controls exist before the device is
        /// selected. _device must be set before SelectEszkoz, because SelectEszkoz returns at once
        /// when it is null.
        /// </summary>
        public UCKimutatasMeteorologia10Perc(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;

            SelectEszkoz();
            // Init only clears the view and sets the date filter to this month; data appears only
            // after a refresh click.
            Init();
        }
        #endregion

        /// <summary>
        /// Reads the date selector's filter fresh on every access, so callers see whatever dts
        /// currently holds.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public void Init()
        {
            // Clears whatever collection OCEntities currently refers to, then empties the chart,
            // before resetting the date range.
            OCEntities.Clear();
            ucChart.ResetChart();
            dts.SelectThisMonth();
        }

        /// <summary>
        /// Hands the stored grid and chart settings objects to the controls; the settings argument
        /// must not be null.
        /// </summary>
        public void LoadSettings(SettingsKimutatasMeteorologiaSzarmaztatottAdat10Perc settings)
        {
            dataGrid.Settings = settings.DGS;
            ucChart.Settings = settings.CS;
        }

        public void SaveSettings()
        {
            // When dataGrid is null neither control saves, including the chart.
            if (dataGrid == null)
                return;
            dataGrid.SaveSettings();
            ucChart.SaveSettings();
        }

        #region Function
        /// <summary>
        /// Settings are saved before the chart is disposed, so the chart can still write its state.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }


        /// <summary>
        /// Fills the device list if needed, then selects the entry whose Id equals _device.Id.
        /// Matching is by Id, not by reference, and the first match wins. If no entry matches, the
        /// selection is left as it was.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null)
                return;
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

        #region Event
        /// <summary>
        /// The device list is loaded lazily: only the first call, while ItemsSource is null,
        /// fetches the devices and sorts them by Nev in ascending order. Later calls change
        /// nothing. The sender is not used, which is why the other methods pass null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetIMeteorologiaSajatEszkozok();
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }
        private void UCKimutatasMeteorologiaNapi_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribing means any later Loaded event, for example after the control is
                // re-parented, does not run this handler again.
                this.Loaded -= UCKimutatasMeteorologiaNapi_Loaded;
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "UCKimutatasMeteorologia10Perc_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName), null);
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Makes sure the device list is loaded, so the Items enumeration below is not
                // empty on the first refresh.
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                List<DBDevice> list = new List<DBDevice>(); //Refresh
                // With no selection, every device in the list is queried. For example, with 5
                // devices and none selected, all 5 go into the query.
                if (mddcbEszkoz.SelectedItems.Count == 0)
                {
                    foreach (DBDevice d in mddcbEszkoz.Items)
                    {
                        list.Add(d);
                    }
                }
                else
                {
                    foreach (DBDevice d in mddcbEszkoz.SelectedItems)
                    {
                        list.Add(d);
                    }
                }

                // The filter must be refreshed before FDT is read, so the query uses the
                // selector's current values.
                dts.RefreshDateTimeFilter();
                // This call returns immediately; the results come back later through
                // LekerdezesCallbackMethod on the UI thread.
                LekerdezesAsync(list, FDT);

            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName), null);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The chart is always cleared, but it is refilled only when exactly
        /// one device is selected; otherwise the series stay empty and the lChart notice is shown
        /// instead. The selection is read when the results arrive, not when the query started.
        /// </summary>
        private void _updateEntities(List<DBMeteorologiaSzarmaztatottAdat10Perc> entities)
        {
            //Grafikon feltöltése
            ucChart.ResetChart();
            if (mddcbEszkoz.SelectedItems.Count == 1)
            {
                // BeginUpdate and EndUpdate bracket the loop so the chart takes all points in one
                // batch instead of redrawing after each Add.
                ucChart.BeginUpdate();
                // Each record adds one point, at its start time, to each of the 22 series, so all
                // series share the same x values.
                foreach (DBMeteorologiaSzarmaztatottAdat10Perc me in entities)
                {
                    _ceKozepHomerseklet.Add(me.KezdoDatumIdo, me.HomersekletAtlag);
                    _ceMinimumHomerseklet.Add(me.KezdoDatumIdo, me.HomersekletMinimum);
                    _ceMaximumHomerseklet.Add(me.KezdoDatumIdo, me.HomersekletMaximum);
                    _ceCsapadekOsszeg.Add(me.KezdoDatumIdo, me.CsapadekSum);
                    _ceAtlagSzelirany.Add(me.KezdoDatumIdo, me.SzeliranyAtlag);
                    _ceMaximumSzellokes.Add(me.KezdoDatumIdo, me.SzellokesMaximum);
                    _ceAtlagSzelsebesseg.Add(me.KezdoDatumIdo, me.SzelsebessegAtlag);
                    _ceAtlagParatartalom.Add(me.KezdoDatumIdo, me.ParatartalomAtlag);
                    _ceAtlagBesugarzas.Add(me.KezdoDatumIdo, me.BesugarzasAtlag);
                    _ceAtlagTalajhomerseklet.Add(me.KezdoDatumIdo, me.TalajhomersekletAtlag);
                    _ceMinimumTalajhomerseklet.Add(me.KezdoDatumIdo, me.TalajhomersekletMinimum);
                    _ceMaximumTalajhomerseklet.Add(me.KezdoDatumIdo, me.TalajhomersekletMaximum);
                    _ceAtlagTalajnedvesseg1.Add(me.KezdoDatumIdo, me.Talajnedvesseg1Atlag);
                    _ceMinimumTalajnedvesseg1.Add(me.KezdoDatumIdo, me.Talajnedvesseg1Minimum);
                    _ceMaximumTalajnedvesseg1.Add(me.KezdoDatumIdo, me.Talajnedvesseg1Maximum);
                    _ceAtlagTalajnedvesseg2.Add(me.KezdoDatumIdo, me.Talajnedvesseg2Atlag);
                    _ceMinimumTalajnedvesseg2.Add(me.KezdoDatumIdo, me.Talajnedvesseg2Minimum);
                    _ceMaximumTalajnedvesseg2.Add(me.KezdoDatumIdo, me.Talajnedvesseg2Maximum);
                    _ceAtlagTalajnedvesseg3.Add(me.KezdoDatumIdo, me.Talajnedvesseg3Atlag);
                    _ceMinimumTalajnedvesseg3.Add(me.KezdoDatumIdo, me.Talajnedvesseg3Minimum);
                    _ceMaximumTalajnedvesseg3.Add(me.KezdoDatumIdo, me.Talajnedvesseg3Maximum);
                    _ceLevelnedvessegSum.Add(me.KezdoDatumIdo, me.LevelnedvessegSum);
               }
                ucChart.EndUpdate();
                lChart.Visibility = System.Windows.Visibility.Hidden;
            }
            else
                lChart.Visibility = System.Windows.Visibility.Visible;

            // Assigning a new collection replaces the bound value in a single step. It also
            // detaches this instance from the shared default collection.
            OCEntities = new ObservableCollection<DBMeteorologiaSzarmaztatottAdat10Perc>(entities);
        }

        /// <summary>
        /// Writes the grid's current contents to a CSV file through the shared utility; any failure
        /// is logged and shown to the user.
        /// </summary>
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception exc)
            {
                Program.LogExceptionAndMessageBox(exc, "Export", "Hiba az exportáláskor!", null);
            }
        }

        /// <summary>
        /// Every tab's image is refreshed on any selection change, not only the newly selected tab.
        /// Each item in the tab control must be a MyImageTabItem, or the foreach cast throws.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Async dataloader
        /// <summary>
        /// The delegate is passed as the async state so the callback can call EndInvoke on the same
        /// instance. The progress bar is opened after the work has started, beginning at 0.
        /// </summary>
        void LekerdezesAsync(List<DBDevice> listEszkoz, FilterDateTime filter)
        {
            var dec = new AsyncLekerdezesDelegate(_lekerdezes);
            dec.BeginInvoke(listEszkoz, filter, LekerdezesCallbackMethod, dec);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }
        /// <summary>
        /// Runs on the pool thread when the query ends. Send blocks that thread until the UI thread
        /// has finished the update. EndInvoke rethrows any exception from _lekerdezes, which is
        /// caught and logged inside the delegate.
        /// </summary>
        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            var method = (SendOrPostCallback)delegate (object o)
            {
                try
                {
                    var aResult = (IAsyncResult)o;
                    AsyncLekerdezesDelegate dec = (AsyncLekerdezesDelegate)aResult.AsyncState;
                    List<DBMeteorologiaSzarmaztatottAdat10Perc> areturn = dec.EndInvoke(aResult);
                    _updateEntities(areturn);
                }
                catch (Exception exc)
                {
                    Program.LogExceptionAndMessageBox(exc, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", _ucName), null);
                }
                finally
                {
                    // The finally block closes the progress bar whether the update succeeded or
                    // failed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Runs off the UI thread and uses one repository for every device. Results are
        /// concatenated in device-list order.
        /// </summary>
        List<DBMeteorologiaSzarmaztatottAdat10Perc> _lekerdezes(List<DBDevice> listEszkoz, FilterDateTime fdt)
        {
            try
            {
                List<DBMeteorologiaSzarmaztatottAdat10Perc> lEntities = new List<DBMeteorologiaSzarmaztatottAdat10Perc>();

                // count drives the progress value. For 3 devices it goes 33, 66, 100, because
                // (int)(1.0/3*100) is 33 and (int)(2.0/3*100) is 66. An empty list skips the loop,
                // so there is no division and the result is an empty list.
                int count = 0;
                MeteorologiaSzarmaztatottAdatRepository rep = new MeteorologiaSzarmaztatottAdatRepository(DataSources.Instance.CreateRepositoryInfo());
                foreach (DBDevice d in listEszkoz)
                {
                    List<DBMeteorologiaSzarmaztatottAdat10Perc> tmp;
                    tmp = rep.MeteorologiaSzarmaztatottAdat10PercLekerdezes(d.Id, fdt);
                    foreach (DBMeteorologiaSzarmaztatottAdat10Perc me in tmp)
                    {
                        // Each record is stamped with its device's name so records from several
                        // devices can be told apart in the grid.
                        me.EszkozNev = d.Nev;
                    }
                    lEntities.AddRange(tmp);
                    count++;
                    Program.SetProgressBarValue((int)(count * 1.0 / listEszkoz.Count * 100));
                }
                return lEntities;
            }
            catch (Exception ex)
            {
                // Any failure passes on to EndInvoke in LekerdezesCallbackMethod, where it is
                // logged and the progress bar is closed.
                throw ex;
            }
        }
        #endregion
    }
}
