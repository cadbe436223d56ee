/*
 * Implements a WPF log view for one device of this type. The user picks a device, log types and a
 * date range, and the refresh button starts a background query through a delegate's BeginInvoke.
 * The callback marshals back with the synchronization context captured in the constructor and
 * hands the records to _updateEntities. That method fills the grid's bound collection and plots
 * status values on a two-series chart. The device list loads lazily on first need, and a device
 * passed to the second constructor is preselected by Id.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

#endregion

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// Interaction logic for UCKimutatasRTKSentinelRemoteCanNaplo.xaml
    /// </summary>
    public partial class UCKimutatasRTKSentinelRemoteCanNaplo : UserControl, IDisposable
    {
        #region Members

        protected string _ucName = "";
        /// <summary>
        /// Captured in the constructor, so the control must be built on the UI thread for the query
        /// callback to reach it.
        /// </summary>
        private readonly SynchronizationContext _context;
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        private ChartElement _ceGSMTerero;
        private ChartElement _ceTapfeszultseg;

        private RTKSentinelRemoteCanDBNaploRekord _lastRekord;
        private string _script;
        #endregion

        /// <summary>
        /// Matches the data manager's query method so that BeginInvoke and EndInvoke can run it off
        /// the UI thread.
        /// </summary>
        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        
        #region Constructors and Destructor
        public UCKimutatasRTKSentinelRemoteCanNaplo()
        {
            // Required to initialize variables
            InitializeComponent();

            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;

            Loaded += UCKimutatasRTKSentinelRemoteCanNaplo_Loaded;
            
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(26);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

            _ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", System.Windows.Media.Brushes.Blue);
            // Fixes the GSM series to 0–100, matching its percent unit; the supply-voltage series
            // below gets no bounds.
            _ceGSMTerero.ChartView.MinYValue = 0;
            _ceGSMTerero.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceGSMTerero);

            _ceTapfeszultseg = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", System.Windows.Media.Brushes.Red);
            ucChart.AddChartElement(_ceTapfeszultseg);
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the combo boxes and chart exist before
        /// SelectEszkoz uses them.
        /// </summary>
        public UCKimutatasRTKSentinelRemoteCanNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;

            SelectEszkoz();
        }

        #endregion Constructors and Destructor

        #region Delegates and Events

        #endregion Delegates and Events

        #region Methods

        #region Interface properties

        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// WPF shares this default collection across every instance until one assigns its own;
        /// _updateEntities gives each query result a fresh collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasRTKSentinelRemoteCanNaplo), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));

        #endregion
        /// <summary>
        /// Returns the filter as last computed by dts; refresh_OnClick calls RefreshDateTimeFilter
        /// before reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }

        }
        /// <summary>
        /// Resets the view: empties grid and chart, clears the log-type selection, and sets the
        /// date range to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();

            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }



        public void LoadSettings(SettingsKimutatasRTKSentinelRemoteCanNaplo settings)
        {
            dataGrid.Settings = settings.DGS;
        }

        public void SaveSettings()
        {
            if (dataGrid == null)
                return;
            dataGrid.SaveSettings();
        }

        /// <summary>
        /// Saves grid settings before the data and chart are released.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();

            OCEntities.Clear();
            ucChart.Dispose();
        }
        /// <summary>
        /// Does nothing without a device. It loads the list if needed, then matches by Id rather
        /// than by reference, since the list holds separate instances. If no Id matches, the
        /// selection stays unchanged.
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
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }
        /// <summary>
        /// Loads and sorts the same-type device list only once; after ItemsSource is set, later
        /// calls return without reloading.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(RTKSentinelRemoteCanDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }
        #endregion

        #region EventHandlers
        private void UCKimutatasRTKSentinelRemoteCanNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes itself, so the handler runs only on the first Loaded event.
                Loaded -= UCKimutatasRTKSentinelRemoteCanNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasRTKSentinelRemoteCanNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                // The grid query always uses the current combo selection, which replaces any
                // device passed to the constructor.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }


                List<int> selectedLogTipusList = new List<int>();
                // Collects the Tipus code of each selected log type; with nothing selected the
                // query gets an empty list.
                foreach (EnumEntity e1 in mddcbLogTipus.SelectedItems)
                {
                    selectedLogTipusList.Add(e1.Tipus);
                }

                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, selectedLogTipusList);
                
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Runs on the UI thread from the query callback. Only STATUS records are plotted, each
        /// adding one point to both series at its timestamp. For example, three records with one
        /// STATUS among them give one point per series, and all three go to the grid.
        /// </summary>
        private void _updateEntities(List<ANaploRekord> entities)
        {
            ucChart.ResetChart();
            // BeginUpdate and EndUpdate bracket the additions so the chart refreshes once, not
            // once per point.
            ucChart.BeginUpdate();

            foreach (ANaploRekord r in entities)
            {
                if (r.LogTipus == LogType.STATUS)
                {
                    RTKSentinelRemoteCanDBNaploRekord trEsLogRid = r as RTKSentinelRemoteCanDBNaploRekord;

                    _ceGSMTerero.Add(r.DatumIdo, trEsLogRid.GSMTerero);
                    _ceTapfeszultseg.Add(r. DatumIdo, trEsLogRid.Tapfeszultseg);
                }              
            }
            ucChart.EndUpdate();

            OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }
        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;

            // On any selection change, every tab item gets ChangeImage called, not only the newly
            // selected one.
            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }
        private void _changeTabItemIcon(TabItem ti)
        {
            MyImageTabItem ti2 = ti as MyImageTabItem;
            ti2.ChangeImage();
        }
        
        #endregion

        #region LekerdezesAsync
        /// <summary>
        /// BeginInvoke runs the query on a thread-pool thread. The delegate itself is passed as
        /// state so the callback can call EndInvoke on it. The progress bar opens after the call
        /// starts and is closed only in the callback.
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate d = DataSources.Instance.DataManager.EszkozKimutatasRTKSentinelRemoteCanFejlesztoiNaplo;
            d.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, d);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread. Send blocks it until the delegate has run on the captured
        /// UI context, where EndInvoke rethrows any query exception into the catch. The finally
        /// block closes the progress bar whether the query succeeded or failed.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback call = delegate(object o)
            {
                try
                {
                    IAsyncResult iar = (IAsyncResult)o;
                    AsyncLekerdezesDelegate xd = (AsyncLekerdezesDelegate)iar.AsyncState;
                    List<ANaploRekord> entities = xd.EndInvoke(iar);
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
            _context.Send(call, ar);
        }
        #endregion
    }
}
