/*
 * A WPF control that lists the log records of one device within a chosen date range and set of log
 * types. The device list holds only devices of the same type as the one the control was opened
 * with, and it is filled lazily on first use. The query button gathers the filters and runs the
 * repository query on a thread-pool thread through a delegate's BeginInvoke while a progress bar
 * shows. The callback marshals back through the SynchronizationContext captured in the constructor
 * and replaces OCEntities, which feeds the grid. Grid settings are loaded from outside and saved
 * on Dispose.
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

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Interaction logic for UCKimutatasRFIDReader4Naplo.xaml
    /// </summary>
    public partial class UCKimutatasRFIDReader4Naplo : UserControl, IDisposable
    {
        #region ctor
        public UCKimutatasRFIDReader4Naplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            // Captured here so the query callback can return to this thread, so the control must
            // be created on the UI thread.
            _context = System.Threading.SynchronizationContext.Current;
            this.Loaded += UCKimutatas_Loaded;

            // Fejlesztői log tipusok beállítása
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum((int)EszkozTipus.RFIDReader4);
            mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// Sets the device the control was opened for, then preselects it in the device list;
        /// _device must be set before SelectEszkoz because the list is built from its type.
        /// </summary>
        public UCKimutatasRFIDReader4Naplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }
        #endregion

        #region Properties
        private SynchronizationContext _context;
        protected string _ucName = "";
        protected DeviceInformation _deviceInformation = null;

        protected DBDevice _device;

        /// <summary>
        /// The default collection in the metadata is a single instance shared by every control of
        /// this type until a query assigns a new one through _updateEntities.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDReader4DBNaploRekord>), typeof(UCKimutatasRFIDReader4Naplo),
            new PropertyMetadata(new ObservableCollection<RFIDReader4DBNaploRekord>()));
        public ObservableCollection<RFIDReader4DBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReader4DBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        /// <summary>
        /// The date range of the dts selector; it is read only after RefreshDateTimeFilter so that
        /// it holds the current input.
        /// </summary>
        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inicializálás
        /// </summary>
        public void Init()
        {
            // Empties the grid's data, clears the log-type choice and resets the date selector to
            // today.
            OCEntities.Clear();
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        /// <summary>
        /// Kimutatás beállítások betöltése
        /// </summary>
        /// <param name="settings"></param>
        public void LoadSettings(SettingsKimutatasRFIDReader4Naplo settings)
        {
            dataGrid.Settings = settings.DGS;
        }

        /// <summary>
        /// Kimutatás beállítások mentése
        /// </summary>
        public void SaveSettings()
        {
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
        }

        /// <summary>
        /// Magunk után takarítunk...
        /// </summary>
        public virtual void Dispose()
        {
            // Settings are saved before clearing so the grid's layout is kept after the control
            // goes away.
            SaveSettings();
            OCEntities.Clear();
        }

        public void SelectEszkoz()
        {
            // Without a device there is no type to build the list from, so nothing is preselected.
            if (_device == null) return;
            // Makes sure ItemsSource is filled before it is enumerated below.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice d in mddcbEszkoz.ItemsSource)
            {
                // Matched by Id rather than by reference, so the list's own object with the same
                // Id becomes the selection.
                if (d.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = d;
                    break;
                }
            }
        }
        #endregion

        #region Events

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Loads the list only once, and later calls leave it as is. The first call needs
            // _device, since its device type chooses which devices are listed.
            if (mddcbEszkoz.ItemsSource == null)
            {
                // Csak az azonos tipusú eszközöket listázza ki
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(_device.EszkozTipus.Id);
                mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Nyomtatvány betöltve
        /// </summary>
        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler only unsubscribes itself, so later Loaded events do nothing here.
            try
            {
                // Hogy csak 1 alkalommal hívódjon meg
                this.Loaded -= UCKimutatas_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatas_Loaded", String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }

        /// <summary>
        /// Lekérdezés gomb
        /// </summary>
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The chosen device replaces _device, so the query and later list loads use the
                // user's choice. With nothing selected, a warning is shown and no query starts.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                // Collects the Tipus of each selected log type; for example, selected items with
                // Tipus 3 and 7 give [3, 7], and no selection gives an empty list.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity item in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(item.Tipus);
                }

                // Updates the selector's FilterDateTime from its input before FDT reads it.
                dts.RefreshDateTimeFilter();
                // Returns at once; the results arrive later in LekerdezesCallbackMethod.
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Táblázat frissítése
        /// </summary>
        /// <param name="entities"></param>
        private void _updateEntities(List<RFIDReader4DBNaploRekord> entities)
        {
            // A new collection is assigned rather than refilling the old one, so the binding is
            // notified once through the dependency property.
            OCEntities = new ObservableCollection<RFIDReader4DBNaploRekord>(entities);
        }

        /// <summary>
        /// Excel gomb
        /// </summary>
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

        /// <summary>
        /// Tabcontrol aktiválása esemény
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var oTabControl = sender as TabControl;
            if (oTabControl == null) return;

            // Every tab is refreshed, not only the selected one, so the icons of deselected tabs
            // change as well.
            foreach (MyImageTabItem item in oTabControl.Items)
            {
                _changeTabItemIcon(item);
            }
        }

        /// <summary>
        /// Fül ikonjának frissítése
        /// </summary>
        /// <param name="ti"></param>
        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
        }
        #endregion

        #region Service
        /// <summary>
        /// Signature matching the repository method, so it can be started with BeginInvoke and
        /// finished with EndInvoke.
        /// </summary>
        public delegate List<RFIDReader4DBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        /// <summary>
        /// Napló lekérdezése
        /// </summary>
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            // A new repository is created for each query from the DataSources settings.
            RFIDReader4NaploRepository rr = new RFIDReader4NaploRepository(DataSources.Instance.CreateRepositoryInfo());
            AsyncLekerdezesDelegate requestDelegate = rr.EszkozKimutatasRFIDReader4FejlesztoiNaplo;
            // The delegate is passed as the async state so the callback can call EndInvoke on the
            // same instance.
            requestDelegate.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, requestDelegate);
            // Shown after the query starts; it stays until the callback's finally block closes it.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the captured UI context, where changing OCEntities and showing message boxes
            // is allowed.
            SendOrPostCallback callBackMethod = delegate(object result)
            {
                try
                {
                    IAsyncResult iAR = (IAsyncResult)result;
                    AsyncLekerdezesDelegate UpdateRequest = (AsyncLekerdezesDelegate)iAR.AsyncState;
                    // EndInvoke returns the list or rethrows any exception raised by the query,
                    // which the catch below reports.
                    List<RFIDReader4DBNaploRekord> entities = UpdateRequest.EndInvoke((IAsyncResult)result);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Closes the progress bar whether the query succeeded or failed.
                    Program.CloseProgressBar();
                }
            };
            // Send blocks this pool thread until the UI thread has run the delegate.
            _context.Send(callBackMethod, ar);
        }
        #endregion
    }
}
