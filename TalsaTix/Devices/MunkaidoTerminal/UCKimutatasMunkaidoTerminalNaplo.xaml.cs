/*
 * Shows the working-time terminal's log for a device chosen in a combo, filtered by date range and
 * by selected log types, with grid layout settings that can be saved. The device combo is filled
 * lazily with same-type devices. A device passed to the constructor is preselected by Id, and
 * refresh always takes the device from the current combo selection. The query runs on a worker
 * thread through a delegate's BeginInvoke, and the callback marshals back through the captured
 * SynchronizationContext to replace OCEntities and close the progress bar. Dispose saves the grid
 * settings before clearing the results.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace TalsaTix.Devices.MunkaidoTerminal
{
    /// <summary>
    /// Interaction logic for UCKimutatasMunkaidoTerminalNaplo.xaml
    /// </summary>
    public partial class UCKimutatasMunkaidoTerminalNaplo : UserControl, IDisposable
    {
        /// <summary>
        /// Aszinkron műveletekhez elkérjük az aktuális context-ot
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// View name used in the progress bar text and in the error messages.
        /// </summary>
        protected string _ucName = "";
        protected TalsaTix.DatabaseManager.Entities.DeviceInformation _deviceInformation;
        protected TalsaTix.DatabaseManager.Entities.DBDevice _device;

        /// <summary>
        /// OCEntities
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof(ObservableCollection<MunkaidoTerminalDBNaploRekord>), typeof(UCKimutatasMunkaidoTerminalNaplo), new PropertyMetadata(new ObservableCollection<MunkaidoTerminalDBNaploRekord>()));

        /// <summary>
        /// OCEntities
        /// </summary>
        public ObservableCollection<MunkaidoTerminalDBNaploRekord> OCEntities
        {
            // Before a result is assigned, this is the metadata default collection shared by every
            // instance of this control, which Init and Dispose clear.
            get { return (ObservableCollection<MunkaidoTerminalDBNaploRekord>)GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT { get { return dts.FilterDateTime; } }

        public UCKimutatasMunkaidoTerminalNaplo()
        {
            InitializeComponent();

            _ucName = "eszköz napló";
            // The control must be created on the UI thread, because the callback sends to this
            // context and Current can be null on other threads.
            _context = SynchronizationContext.Current;  // Aszinkron műveletekhez elkérjük az aktuális context-ot

            this.Loaded += new RoutedEventHandler(UCKimutatas_Loaded);

            // Every log type known for the given device type is offered, sorted by name; each
            // selected EnumEntity contributes its Tipus to the query.
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(63/*TYPE_MUNKAIDO_TERMINAL*/);
            mddcbLogTipus.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
        }

        public UCKimutatasMunkaidoTerminalNaplo(TalsaTix.DatabaseManager.Entities.DeviceInformation di) : this()
        {
            this._deviceInformation = di;
            this._device = di.DBDevice;
            // Runs after this() has built the combos, so the passed device can be preselected in
            // mddcbEszkoz.
            SelectEszkoz();
        }

        public void Init()
        {
            OCEntities.Clear();

            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }

        public void LoadSettings(SettingsKimutatasMunkaidoTerminalNaplo settings)
        {
            // Hands the stored grid layout to the grid; SaveSettings and Dispose later write back
            // through dataGrid.SaveSettings.
            this.dataGrid.Settings = settings.DGS;
        }

        public void SaveSettings()
        {
            if (dataGrid == null) return;
            this.dataGrid.SaveSettings();
        }

        public virtual void Dispose()
        {
            // Settings are saved before the results are cleared, so the grid layout is kept even
            // when the view is discarded.
            SaveSettings();
            OCEntities.Clear();
        }

        /// <summary>
        /// Bejövő eszköz id alapján az itemsource-börol kiválasztja a azonos eszközt
        /// </summary>
        public void SelectEszkoz()
        {
            // Nothing is selected when no device was given.
            if (this._device == null) return;
            // The device list must be loaded before it can be searched; the sender argument is not
            // used, so null is passed.
            this.MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice eszkoz in this.mddcbEszkoz.ItemsSource)
            {
                // Devices are matched by Id. If none matches, the combo selection is left
                // unchanged.
                if (eszkoz.Id == this._device.Id)
                {
                    this.mddcbEszkoz.SelectedItem = eszkoz;
                    break;
                }
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // The list is fetched only once; later calls keep the existing ItemsSource, so devices
            // added afterwards do not appear.
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(MunkaidoTerminalDeviceType.ID);
                mddcbEszkoz.Sort("Nev", System.ComponentModel.ListSortDirection.Ascending);
            }
        }
        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler removes itself, so it runs only on the first Loaded event.
                this.Loaded -= new RoutedEventHandler(UCKimutatas_Loaded);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatas_Loaded", string.Format("Hiba az {0} betöltésekor!", this._ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The combo selection replaces any device given to the constructor, so the user's
                // choice always decides which device is queried.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    // Without a selected device, the user is warned and no query or progress bar
                    // is started.
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!");
                    return;
                }
                List<int> listTipus = new List<int>();
                foreach (EnumEntity tipus in mddcbLogTipus.SelectedItems)
                {
                    // Only the selected type codes are passed on; with nothing selected the list
                    // is empty.
                    listTipus.Add(tipus.Tipus);
                }

                // FDT reads dts at access time, so the filter is refreshed just before it is read
                // for the query.
                this.dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, listTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", string.Format("Hiba a {0} lekérdezésekor", this._ucName));
            }
        }

        private void _updateEntities(List<MunkaidoTerminalDBNaploRekord> entities)
        {
            // A new collection is assigned so the bound grid receives a single property change.
            this.OCEntities = new ObservableCollection<MunkaidoTerminalDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(this.dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc == null) return;
            foreach (TabItem ti in tc.Items)
            {
                this._changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            MyImageTabItem mti = ti as MyImageTabItem;
            // Every tab must be a MyImageTabItem; any other TabItem makes the as-cast null and
            // this call throw.
            mti.ChangeImage();
        }

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate asyncOject =
                new AsyncLekerdezesDelegate(DataSources.Instance.DataManager.EszkozKimutatasMunkaidoTerminalFejlesztoiNaplo);

            // The query runs on a thread-pool thread. The delegate is passed as the state object
            // so the callback can finish it with EndInvoke.
            asyncOject.BeginInvoke(eszkozId, filter, listLogTipus, new AsyncCallback(LekerdezesCallbackMethod), asyncOject);

            Program.ShowProgressBar(string.Format("{0} lekérdezése...", this._ucName), 0, true, "Kérem várjon");
        }

        public delegate List<MunkaidoTerminalDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);

        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback callback = delegate (object x)
            {
                try
                {
                    IAsyncResult dar = (IAsyncResult)x;
                    AsyncLekerdezesDelegate ad = (AsyncLekerdezesDelegate)dar.AsyncState;
                    // EndInvoke returns the records, or rethrows the worker thread's exception,
                    // which the catch reports.
                    List<MunkaidoTerminalDBNaploRekord> entities = ad.EndInvoke(dar);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba az {0} lekérdezésekor!", this._ucName));
                }
                finally
                {
                    // Always closes the progress bar opened in LekerdezesAsync, whether the query
                    // succeeded or failed.
                    Program.CloseProgressBar();
                }
            };

            // Send blocks the worker thread until the grid update has finished on the UI thread.
            _context.Send(callback, ar);
        }
    }
}
