/*
 * A WPF user control for picking an RFID terminal device, a set of log types and a date range,
 * then loading that device's log records into a data grid without blocking the UI thread. The
 * constructor fills the log-type list and captures the UI thread's SynchronizationContext. The
 * DeviceInformation constructor also preselects a device. On refresh, the query runs through a
 * delegate's BeginInvoke while a progress bar is shown. The callback marshals back through the
 * captured context, calls EndInvoke, replaces OCEntities with a new collection and closes the
 * progress bar. Dispose saves the grid settings before clearing the records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using System.Threading;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.WPF.Controls;
using TalsaTix.Classes;
using Button = TalsaTix.WPF.Controls.MyButton;
using Label = TalsaTix.WPF.Controls.MyLabel;
using TabItem = System.Windows.Controls.TabItem;

namespace TalsaTix.Devices.RFIDTerminal
{
    public partial class UCKimutatasRFIDTerminalNaplo : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for the
        /// query callback to reach the controls.
        /// </summary>
        private SynchronizationContext _context;
        protected DeviceInformation _deviceInformation = null;
        protected DBDevice _device = null;
        protected string _ucName = "";

        /// <summary>
        /// Has the same shape as the DataManager query method, so that method can be run with
        /// BeginInvoke and its result collected with EndInvoke.
        /// </summary>
        public delegate List<RFIDTerminalDBNaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId,
            FilterDateTime filter,List<int> listLogTipus);

        public UCKimutatasRFIDTerminalNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;
            // The handler only unsubscribes itself, so it runs once per control.
            this.Loaded += UCKimutatas_Loaded;
            //Eszköz napló
            this.mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(30);
            this.mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        #region ctor
        /// <summary>
        /// Chains to the parameterless constructor first, so the combo boxes exist before
        /// SelectEszkoz uses them.
        /// </summary>
        public UCKimutatasRFIDTerminalNaplo(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        #endregion ctor

        #region Properties
        /// <summary>
        /// Bound to the grid. Each query replaces the whole collection rather than filling it, so
        /// this property raises one change notification per result.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register(
            "OCEntities", typeof (ObservableCollection<RFIDTerminalDBNaploRekord>), typeof (UCKimutatasRFIDTerminalNaplo),
            new PropertyMetadata(new ObservableCollection<RFIDTerminalDBNaploRekord>()));
        public ObservableCollection<RFIDTerminalDBNaploRekord> OCEntities
        {
            get
            {
                return (ObservableCollection<RFIDTerminalDBNaploRekord>)GetValue(OCEntitiesProperty);
            }
            set
            {
                SetValue(OCEntitiesProperty, value);
            }
        }

        /// <summary>
        /// Holds stale values unless dts.RefreshDateTimeFilter has run, which is why refresh calls
        /// that before reading it.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Resets the view to no records, no log types selected and today's date range.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            this.mddcbLogTipus.UnselectAll();
            this.dts.SelectToday();
        }

        #region Settings

        public void LoadSettings(SettingsKimutatasRFIDTerminalNaplo settings)
        {
            this.dataGrid.Settings = settings.DGS;
        }

        public void SaveSettings()
        {
            if (this.dataGrid == null) return;

            this.dataGrid.SaveSettings();
        }

        #endregion Settings

        #region IDisposable

        /// <summary>
        /// Grid settings are saved before the records are cleared.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();

            this.OCEntities.Clear();
        }

        #endregion IDisposable

        #endregion Methods

        #region Event Processor

        #region UserControl

        /// <summary>
        /// Loads the device list if needed, then matches by Id rather than by reference. If no item
        /// has that Id, the selection is left unchanged.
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
                    this.mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }

        /// <summary>
        /// The list is fetched and sorted only while ItemsSource is null, so later calls reuse it.
        /// Because the sender is ignored, callers pass null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            if (mddcbEszkoz.ItemsSource == null)
            {
                this.mddcbEszkoz.ItemsSource =
                    DataSources.Instance.GetAzonosTipusuSajatEszkozok(RFIDTerminalDeviceType.ID);
                this.mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
            }
        }

        #endregion UserControl

        #region Workbench

        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Loaded -= new RoutedEventHandler(UCKimutatas_Loaded);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatas_Loaded", string.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }
        #endregion Workbench

        #region Top Toolbar

        #region Refresh

        /// <summary>
        /// Validates the device, collects the chosen log types and starts the background query. If
        /// two log types are selected, their Tipus values form a two-item list. With none selected,
        /// an empty list is passed.
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = this.mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity s in this.mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(s.Tipus);
                }
                // Must run before FDT is read so the query uses the dates currently shown.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Only called inside the context's Send, so the bound property is set on the UI thread.
        /// </summary>
        private void _updateEntities(List<RFIDTerminalDBNaploRekord> entities)
        {
            OCEntities = new ObservableCollection<RFIDTerminalDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        #endregion Refresh

        #endregion Top Toolbar

        #region TabControl

        /// <summary>
        /// Refreshes the icon of every tab, not just the selected one. The foreach cast throws
        /// InvalidCastException if any tab is not a MyImageTabItem.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.TabControl tc = sender as System.Windows.Controls.TabControl;
            if (tc == null) return;

            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            TabItem tabItem = ti as MyImageTabItem;
            ((MyImageTabItem)tabItem).ChangeImage();
        }

        #endregion TabControl

        #endregion Event Processor

        #region Private methods

        #region DB

        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate dbAsyncDelegate = DataSources.Instance.DataManager.EszkozKimutatasRFIDTerminalFejlesztoiNaplo;
            // The delegate itself is passed as the async state so the callback can call EndInvoke
            // on the same instance.
            dbAsyncDelegate.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, dbAsyncDelegate);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on a thread-pool thread. Send blocks it until the UI thread has run the lambda.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            _context.Send((o) =>
                {
                    try
                    {
                        IAsyncResult r = (IAsyncResult) o;
                        AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate) r.AsyncState;
                        // EndInvoke rethrows any exception from the query, so database errors land
                        // in the catch below.
                        List<RFIDTerminalDBNaploRekord> entities = del.EndInvoke(r);
                        _updateEntities(entities);
                    }
                    catch (Exception ex)
                    {
                        Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                                                          string.Format("Hiba az {0} lekérdezésekor!", _ucName));
                    }
                    finally //Exception kivül-belül
                    {
                        // Runs on both success and failure, so the progress bar opened in
                        // LekerdezesAsync is always closed.
                        Program.CloseProgressBar();
                    }
                }, ar);
        }

        #endregion DB

        #endregion Private methods
    }
}
