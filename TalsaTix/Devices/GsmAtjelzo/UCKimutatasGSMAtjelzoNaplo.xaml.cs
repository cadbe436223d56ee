/*
 * Shows the log of a GSM alarm device as a data grid and a chart of supply voltage and GSM signal
 * strength. Pressing refresh makes sure the device list is loaded, then gathers the selected
 * device, log types and date range and starts the query on a thread-pool thread through a
 * delegate's BeginInvoke. The callback marshals back to the UI thread through the
 * SynchronizationContext captured in the constructor. There it ends the call, fills the chart and
 * collection, and closes the progress bar that the query start opened. Settings for grid and chart
 * are loaded from an object and saved back on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.GsmAtjelzo
{
    public partial class UCKimutatasGSMAtjelzoNaplo : UserControl, IDisposable
    {
        #region AsyncDelegate
        /// <summary>
        /// Matches the data manager's query method so that it can be run with BeginInvoke and
        /// finished with EndInvoke.
        /// </summary>
        public delegate List<ANaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);
        #endregion AsyncDelegate

        #region Context
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for the
        /// callback to reach that thread.
        /// </summary>
        readonly System.Threading.SynchronizationContext _context;
        protected String _ucName = "";
        #endregion Context

        #region Device
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        #endregion Device

        #region DependencyProperties
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities", typeof(ObservableCollection<ANaploRekord>), typeof(UCKimutatasGSMAtjelzoNaplo), new PropertyMetadata(new ObservableCollection<ANaploRekord>()));
        #endregion DependencyProperties

        #region Properties
        public ObservableCollection<ANaploRekord> OCEntities
        {
            get { return (ObservableCollection<ANaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        #endregion Properties

        #region ChartElements
        private ChartElement _ceAkku;
        private ChartElement _ceGSMTerero;        
        #endregion ChartElements

        #region FilterDateTime
        private FilterDateTime FDT { get { return dts.FilterDateTime; } }        
        #endregion FilterDateTime

        #region Ctors
        /// <summary>
        /// The log-type list is filled at construction. Both chart series are added here and reused
        /// after each ResetChart.
        /// </summary>
        public UCKimutatasGSMAtjelzoNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";
            
            _context = System.Threading.SynchronizationContext.Current;
            
            Loaded += UCKimutatasGSMAtjelzoNaplo_Loaded;           

            // dropdowncombobox-ok feltöltése
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(12);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

            #region DiagramElements

            _ceAkku = new ChartElement(ChartViewType.Vonal, "Tápfeszültség [mV]", Brushes.Black);
            ucChart.AddChartElement(_ceAkku);

            _ceGSMTerero = new ChartElement(ChartViewType.Vonal, "GSM Térerő [%]", Brushes.Blue);
            // Signal strength is plotted on a fixed 0 to 100 axis.
            _ceGSMTerero.ChartView.MinYValue = 0;
            _ceGSMTerero.ChartView.MaxYValue = 100;
            ucChart.AddChartElement(_ceGSMTerero);                      
            #endregion DiagramElements
        }

        /// <summary>
        /// Stores the given device and preselects it in the device list.
        /// </summary>
        public UCKimutatasGSMAtjelzoNaplo(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();            
        }
        #endregion Ctors

        #region Methods
        /// <summary>
        /// user control inicializálása
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            ucChart.ResetChart();

            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// beállítások betöltése
        /// </summary>
        /// <param name="settings">beállítások</param>
        public void LoadSettings(SettingsKimutatasGSMAtjelzoNaplo settings)
        {
            // A null settings object leaves the current grid and chart settings unchanged.
            if (settings == null) return;

            dataGrid.Settings = settings.DGS;

            ucChart.Settings = settings.CS;
        }

        /// <summary>
        /// beállítások mentése
        /// </summary>
        public void SaveSettings()
        {
            if (dataGrid == null) return;

            dataGrid.SaveSettings();

            ucChart.SaveSettings();
        }

        /// <summary>
        /// user control felszabadítása
        /// </summary>
        public virtual void Dispose()
        {
            // Settings are saved while the grid and chart still hold their state, before the
            // collection is cleared and the chart disposed.
            SaveSettings();
            OCEntities.Clear();
            ucChart.Dispose();
        }
        /// <summary>
        /// eszköz kiválasztása
        /// </summary>
        public void SelectEszkoz()
        {
            // Without a stored device nothing is selected. The match is by Id over the loaded
            // list, and if no device matches, the current selection stays.
            if (_device == null) return;

            // dropdowncombobox-ok feltöltése            
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            // a megadott eszköz kiválasztása            
            foreach (DBDevice device in mddcbEszkoz.ItemsSource)
            {
                if (device.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = device;
                    break;
                }
            }            
        }      
        #endregion Methods

        #region Events
        #region DropDownEvent

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(Object sender)
        {
            // Loads the device list only once. Later calls keep the existing list and its
            // selection.
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(GSMAtjelzoDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }
        #endregion DropDownEvent

        #region Load
        void UCKimutatasGSMAtjelzoNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {                          
                // Unsubscribes on the first Loaded, so the handler runs once even if the control
                // is loaded again.
                Loaded -= UCKimutatasGSMAtjelzoNaplo_Loaded;                
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasGSMAtjelzoNaplo_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }
        #endregion Load

        #region LekerdezesEvent
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // eszköz lekérdezése
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);                
                // The combobox selection overrides any device given to the constructor.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!");
                    return;
                }

                // logtípus lekérdezése
                List<int> liLogTipus = new List<int>();
                // Collects the numeric type of every selected log type. With nothing selected an
                // empty list is passed.
                foreach (EnumEntity item in mddcbLogTipus.SelectedItems)
                {
                    liLogTipus.Add(item.Tipus);
                }

                // dátum intervallum lekérdezése
                dts.RefreshDateTimeFilter();

                // lekérdezés elindítása                
                LekerdezesAsync(_device.Id, FDT, liLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// All records go to the grid, but only DBNaploRekordGSMAtjelzo records add points to the
        /// chart. Chart updates are batched between BeginUpdate and EndUpdate.
        /// </summary>
        private void _updateEntities(List<ANaploRekord> entities)
        {
            ucChart.ResetChart();
            ucChart.BeginUpdate();

            foreach (ANaploRekord rekord in entities)
            {

                if (rekord is DBNaploRekordGSMAtjelzo)
                {
                    DBNaploRekordGSMAtjelzo gsmRekord = rekord as DBNaploRekordGSMAtjelzo;

                    _ceAkku.Add(rekord.DatumIdo, gsmRekord.Tapfeszultseg);
                    _ceGSMTerero.Add(rekord.DatumIdo, (int)gsmRekord.GSMTerero);
                }
            }
            ucChart.EndUpdate();
            OCEntities = new ObservableCollection<ANaploRekord>(entities);
        }        

        #endregion LekerdezesEvent       
        #region Export
        private void export_OnClick(Object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }
        #endregion Export
       
        #region TabSelectionChanged
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl == null) return;

            // The typed foreach throws InvalidCastException if a tab is not a MyImageTabItem.
            // Every tab's image is refreshed, not only the selected one.
            foreach (MyImageTabItem myImageTabItem in tabControl.Items)
            {
                _changeTabItemIcon(myImageTabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion TabSelectionChanged
        #endregion Events

        #region Async
        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate asyncLekerdezesDelegate = Babilon.Display.DataSources.Instance.DataManager.EszkozKimutatasGsmAtjelzoFejlesztoiNaplo;
            // The query runs on a thread-pool thread. The delegate itself is passed as the async
            // state so that the callback can call EndInvoke on it.
            asyncLekerdezesDelegate.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, asyncLekerdezesDelegate);

            // Shown after starting the query, yet the callback cannot close the bar first, because
            // Send waits until this UI-thread handler has returned.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 100, false, "Kérem várjon");
        }

        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // EndInvoke rethrows any exception from the query, which is logged here. The finally
            // block closes the progress bar on success or failure.
            System.Threading.SendOrPostCallback cb = o =>
                                                         {
                                                             try
                                                             {
                                                                 // lekérdezett adatok beillesztése                                
                                                                 IAsyncResult x = (IAsyncResult)o;
                                                                 AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)x.AsyncState;
                                                                 List<ANaploRekord> entities = del.EndInvoke(x);

                                                                 _updateEntities(entities);
                                                             }
                                                             catch (Exception ex)
                                                             {
                                                                 Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                                                             }
                                                             finally
                                                             {
                                                                 Program.CloseProgressBar();
                                                             }
                                                         };

            // Send is synchronous, so the worker thread waits until the UI thread has applied the
            // results.
            _context.Send(cb, ar);
        }
        #endregion Async
    }
}
