/*
 * Shows a developer log for a chosen RFID reader device as a grid that can be exported to CSV. The
 * user picks a device and log types and clicks refresh. The date filter and selections then go to
 * a database query that runs on a background delegate while a progress bar is shown. When the
 * query finishes, its callback is sent back to the captured UI context, and the result list
 * replaces the bound OCEntities collection. The device list is filled lazily by the drop-down
 * handler, which selection and refresh both call first so they never search an empty list.
 */
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Interaction logic for UCKimutatasMultiRFIDReaderFejlesztoNaplo.xaml
    /// </summary>
    public partial class UCKimutatasMultiRFIDReaderFejlesztoNaplo : UserControl
    {
        #region KIMUTATASOS

        /// <summary>
        /// The default collection given in the metadata is a single object shared by every instance
        /// of this control until OCEntities is replaced, so Init and Dispose clear that shared
        /// object on a control that has not yet loaded results.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<MultiRFIDReaderDBNaploRekord>), typeof(UCKimutatasMultiRFIDReaderFejlesztoNaplo), new PropertyMetadata(new ObservableCollection<MultiRFIDReaderDBNaploRekord>()));
        public ObservableCollection<MultiRFIDReaderDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<MultiRFIDReaderDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }
        /// <summary>
        /// Reads the filter held by the date selector; refresh_OnClick calls RefreshDateTimeFilter
        /// before reading it so the query gets the current selection.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        #endregion

        private SynchronizationContext _context;

        protected string _ucName = "";
               
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        
        /// <summary>
        /// Konstruktor
        /// </summary>
        public UCKimutatasMultiRFIDReaderFejlesztoNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";
            // Captured here so the query callback can return to this thread; the constructor must
            // therefore run on the UI thread, or Send in the callback fails.
            _context = SynchronizationContext.Current;

            this.Loaded += UCKimutatasPatrolNaplo_Loaded;

            // The log type list is filled once at construction and sorted by its Nev property.
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(9);
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
        }

       

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="di"></param>
        public UCKimutatasMultiRFIDReaderFejlesztoNaplo(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            // Preselects the given device in the device drop-down.
            SelectEszkoz();
        }

        /// <summary>
        /// Tab control elemek inicializálása
        /// </summary>
        public void Init()
        {
            // Clears the grid, the log type selection and the dates, so a reused tab starts empty
            // with today's date.
            this.OCEntities.Clear();
            mddcbLogTipus.UnselectAll();            
            dts.SelectToday();
        }

        /// <summary>
        /// Adatok törlése a memóriából
        /// </summary>
        public virtual void Dispose()
        {
            this.OCEntities.Clear();
        }

        /// <summary>
        /// Eszköz listához hozzáadott item kiválasztása
        /// </summary>
        public void SelectEszkoz()
        {
            if (this._device == null)
                return;

            // Fills the device list first, because ItemsSource is null until the drop-down has
            // been opened.
            this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice item in mddcbEszkoz.ItemsSource)
            {
                // Matches by Id rather than by reference, since the list holds its own device
                // objects. If no Id matches, the selection stays unchanged.
                if (item.Id == this._device.Id)
                {
                    mddcbEszkoz.SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Oldal betöltődésekor történő inicializáció
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unsubscribes itself, so this handler does its work at most once per control.
                this.Loaded -= UCKimutatasPatrolNaplo_Loaded; 
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }
       
        /// <summary>
        /// Eszköz lenyíló upnúak feltöltése
        /// </summary>
        /// <param name="sender"></param>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Only the first call queries the devices, so later calls keep the existing list and
            // its current selection.
            if (mddcbEszkoz.ItemsSource == null)           
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(MultiRFIDReaderDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Refresh gomb click ezemény
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The device is taken from the drop-down at each refresh, so it overrides any
                // device passed to the constructor.
                this._device = mddcbEszkoz.SelectedItem as DBDevice;
                if (this._device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                List<int> logtipusok = new List<int>();
                // An empty selection gives an empty list, which is passed on as it is.
                foreach (var item in mddcbLogTipus.SelectedItems)
                {
                    logtipusok.Add(((EnumEntity)(item)).Tipus);
                }

                dts.RefreshDateTimeFilter();
               
                // Returns at once: the results arrive later through LekerdezesCallbackMethod.
                this.LekerdezesAsync(this._device.Id, this.FDT, logtipusok);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }

        /// <summary>
        /// Mindegyik navlekérdezés végén meg kell hívni ezt
        /// </summary>
        /// <param name="entities"></param>
        private void _updateEntities(List<MultiRFIDReaderDBNaploRekord> entities)
        {
            // Assigns a new collection instead of changing the current one, so the grid rebinds
            // through the dependency property and the shared default is never filled.
            OCEntities = new ObservableCollection<MultiRFIDReaderDBNaploRekord>(entities);
        }

        /// <summary>
        /// Esport gomb eseménye
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
        /// Fül váltás
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null)
                return;
                        
            // Updates the icon of every tab, not only the newly selected one, so the previous tab
            // also switches back.
            foreach (var item in tc.Items)
            {
                _changeTabItemIcon(item as MyImageTabItem);
            }
        }

        /// <summary>
        /// Ikon váltás
        /// </summary>
        /// <param name="ti"></param>
        private void _changeTabItemIcon(TabItem ti)
        {
            var mti = ti as MyImageTabItem;
            mti.ChangeImage();
        }

        /// <summary>
        /// Azok a lekérdezések, amelyek a hálózatról futnak, áthelyezésre kerültek szálba (pl újra küldés logok, nav lekérdezések,...)
        /// Azért kell, mert lehetséges hogy a hálózatról történő válasz 90 másodpercen belülre nem érkezik vissza, ez lefagyasztotta a felületet
        /// </summary>
        /// <param name="eszkozId"></param>
        /// <param name="filter"></param>
        /// <param name="listLogTipus"></param>
        public delegate List<MultiRFIDReaderDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate UD = new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo);
            // The delegate is passed as the async state so the callback can get it back and call
            // EndInvoke on the same instance.
            UD.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), UD);

            // The progress bar is opened after the query starts and is closed only in the
            // callback's finally block, so it also closes when the query throws.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate (object o)
            {
                try
                {
                    // This runs on the UI thread; o is the IAsyncResult that was passed to Send.
                    IAsyncResult iasync = (IAsyncResult)o;
                    AsyncLekerdezesDelegate UD = (AsyncLekerdezesDelegate)iasync.AsyncState;
                    // EndInvoke returns the query result or rethrows the exception raised on the
                    // worker thread, which the catch below then reports.
                    List<MultiRFIDReaderDBNaploRekord> logok = UD.EndInvoke(iasync);

                    _updateEntities(logok);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    Program.CloseProgressBar();
                }
            };

            // Send is synchronous, so the worker thread waits until the UI thread has updated the
            // grid and closed the progress bar.
            _context.Send(callback, ar);
        }
    }
}
