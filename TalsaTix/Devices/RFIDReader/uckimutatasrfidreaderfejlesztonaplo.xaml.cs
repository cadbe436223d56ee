/*
 * Shows an RFID reader's log records for one chosen device, a date filter and an optional set of
 * log types. The refresh handler gathers these inputs and starts the database query on a worker
 * thread through a delegate's BeginInvoke. The callback hands the result back to the thread that
 * created the control through the captured SynchronizationContext; there the records replace
 * OCEntities and the progress bar is closed. The device list is loaded on first need and is shared
 * by the refresh handler and SelectEszkoz.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Utils;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDReaderFejlesztoNaplo.xaml
    /// </summary>
    public partial class UCKimutatasRFIDReaderFejlesztoNaplo : UserControl
    {
        #region Fields

        /// <summary>
        /// Captured in the constructor from the creating thread. The query callback calls Send on
        /// it to reach the control from the right thread, so the control must be created on a
        /// thread that has a context.
        /// </summary>
        private SynchronizationContext _context;

        protected string _ucName = "";

        protected DeviceInformation _deviceInformation;

        protected DBDevice _device;

        /// <summary>
        /// Matches the data manager's query method, so that method can be started with BeginInvoke
        /// and finished with EndInvoke.
        /// </summary>
        public delegate List<RFIDReaderDBNaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// The metadata default is one collection instance shared by every control of this type
        /// until a query result assigns the control its own collection.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDReaderDBNaploRekord>), typeof(UCKimutatasRFIDReaderFejlesztoNaplo), new PropertyMetadata(new ObservableCollection<RFIDReaderDBNaploRekord>()));
        #endregion

        #region Constructor

        /// <summary>
        /// The Loaded handler unsubscribes itself, so it runs only on the first load.
        /// </summary>
        public UCKimutatasRFIDReaderFejlesztoNaplo()
        {
            InitializeComponent();
            this._ucName = "eszköz napló";
            this._context = SynchronizationContext.Current;
            Loaded += UCKimutatasPatrolNaplo_Loaded;

            this.mddcbLogTipus.ItemsSource = RFIDReaderLogType.GetEszkozOsszesLogTipusEnum();
            this.mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// Chains to the default constructor first, so the combo boxes exist before SelectEszkoz
        /// fills and searches them.
        /// </summary>
        public UCKimutatasRFIDReaderFejlesztoNaplo(DeviceInformation di)
            : this()
        {
            this._deviceInformation = di;
            this._device = di.DBDevice;
            SelectEszkoz();
        }
        #endregion

        #region Proeprties

        public ObservableCollection<RFIDReaderDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReaderDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the view: empties the records, deselects every log type and sets the date filter
        /// to today.
        /// </summary>
        public void Init()
        {
            OCEntities.Clear();
            this.mddcbLogTipus.UnselectAll();
            this.dts.SelectToday();
        }

        public virtual void Dispose()
        {
            this.OCEntities.Clear();
        }

        /// <summary>
        /// Loads the device list if needed, then selects the entry whose Id equals _device.Id; if
        /// nothing matches, the current selection stays.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null)
                return;

            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice dbDevice in this.mddcbEszkoz.ItemsSource)
            {
                if (dbDevice.Id == _device.Id)
                {
                    this.mddcbEszkoz.SelectedItem = dbDevice;
                    break;
                }
            }
        }
        #endregion

        #region EventHandlers

        private void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
            finally
            {
                // Removing the handler in finally makes it run once, even if the body throws.
                Loaded -= UCKimutatasPatrolNaplo_Loaded;
            }
        }

        /// <summary>
        /// Fills the list only while ItemsSource is null, so later drop-downs and refreshes reuse
        /// the devices from the first query.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            switch (this.mddcbEszkoz.ItemsSource == null)
            {
                case true:
                    {
                        this.mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(RFIDReaderDeviceType.ID);
                        this.mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
                        break;
                    }
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The combo box selection replaces any device passed to the constructor.
                _device = this.mddcbEszkoz.SelectedItem as DBDevice;
                if (this._device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!");
                    return;
                }

                // An empty list is passed when no log type is selected.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity entity in this.mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(entity.Tipus);
                }

                // Refreshing first makes FDT reflect the picker's current values before FDT is
                // passed to the query.
                this.dts.RefreshDateTimeFilter();
                // Only starting the query can throw here; errors inside the query come back
                // through EndInvoke in the callback.
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }

        }

        private void _updateEntities(List<RFIDReaderDBNaploRekord> entities)
        {
            // A new collection is assigned rather than the old one being filled, so the change
            // goes through the dependency property to any binding.
            this.OCEntities = new ObservableCollection<RFIDReaderDBNaploRekord>(entities);
        }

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

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null)
                return;

            // The foreach casts each item, so any tab that is not a MyImageTabItem throws
            // InvalidCastException.
            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Private helpers

        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate del =
                 new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasRFIDReaderFejlesztoiNaplo);

            // The delegate itself is passed as the async state, so the callback can call EndInvoke
            // on the same instance.
            del.BeginInvoke(eszkozId, filter, listLogTipus,
                new AsyncCallback(LekerdezesCallbackMethod), del);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName));
        }

        /// <summary>
        /// Runs on the worker thread. Send blocks that thread until the lambda has finished on the
        /// context's thread. There EndInvoke rethrows any query exception for the catch, and
        /// finally closes the progress bar opened in LekerdezesAsync whether or not the query
        /// succeeded.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback cb = o =>
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate del = (AsyncLekerdezesDelegate)result.AsyncState;
                    List<RFIDReaderDBNaploRekord> entities = del.EndInvoke(result);

                    this._updateEntities(entities);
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
            _context.Send(cb, ar);
        }
        #endregion
    }
}
