/*
 * Shows log records for a device chosen in a combo box of devices of the same type, filtered by
 * date range and by selected log types. The device list is loaded lazily, from the type of the
 * device the control was built with, and the constructor preselects that device. Refresh takes the
 * combo box selection as the current device, gathers the type codes, rebuilds the date filter and
 * starts the repository query on a thread-pool thread. The callback returns to the captured
 * SynchronizationContext, replaces the grid collection and closes the progress bar. LoadSettings
 * applies grid layout settings and Dispose saves them.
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
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

#endregion

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public partial class UCKimutatasRFIDReader4PinNaplo : UserControl, IDisposable
    {
        /// <summary>
        /// Captured in the constructor, so the control must be created on the UI thread for query
        /// results to come back there.
        /// </summary>
        private SynchronizationContext _context;

        protected string _ucName = "";
        protected DeviceInformation _deviceInformation;
        /// <summary>
        /// Starts as the device from DeviceInformation; each refresh overwrites it with the combo
        /// box selection, which can be null when nothing is selected.
        /// </summary>
        protected DBDevice _device;

        public UCKimutatasRFIDReader4PinNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;

            Loaded += UCKimutatas_Loaded;

            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(88);
            mddcbLogTipus.Sort(@"Nev", ListSortDirection.Ascending);
        }

        /// <summary>
        /// SelectEszkoz runs after the device is stored, because filling and searching the combo
        /// box needs its type and Id.
        /// </summary>
        public UCKimutatasRFIDReader4PinNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;

            SelectEszkoz();
        }

        /// <summary>
        /// The metadata default is one collection object shared by every instance of this control
        /// until OCEntities is assigned; _updateEntities always assigns a new one.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
            DependencyProperty.Register("OCEntities", typeof (ObservableCollection<RFIDReader4PinDBNaploRekord>), typeof (UCKimutatasRFIDReader4PinNaplo),
                                        new PropertyMetadata(new ObservableCollection<RFIDReader4PinDBNaploRekord>()));

        public ObservableCollection<RFIDReader4PinDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<RFIDReader4PinDBNaploRekord>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }

        public void Init()
        {
            OCEntities.Clear();

            mddcbLogTipus.UnselectAll();

            dts.SelectToday();
        }

        /// <summary>
        /// Only the data grid settings are taken from the settings object.
        /// </summary>
        public void LoadSettings(SettingsKimutatasRFIDReader4Naplo settings)
        {
            dataGrid.Settings = settings.DGS;
        }

        public void SaveSettings()
        {
            if (dataGrid == null) return;
            dataGrid.SaveSettings();
        }

        #region IDisposable Members

        /// <summary>
        /// Saves the grid layout before clearing the records, so column settings survive the
        /// control being disposed.
        /// </summary>
        public virtual void Dispose()
        {
            SaveSettings();

            OCEntities.Clear();
        }

        #endregion

        /// <summary>
        /// Does nothing without a device. Otherwise it makes sure the combo box is filled, then
        /// selects the first item whose Id matches; if none matches, the selection is left as it
        /// was.
        /// </summary>
        public void SelectEszkoz()
        {
            if (_device == null) return;

            MaxDropDownComboBoxEszkoz_DropDownEvent(null);

            foreach (DBDevice dBDevice in mddcbEszkoz.ItemsSource)
            {
                if (dBDevice.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = dBDevice;
                    break;
                }
            }
        }

        #region Control Events

        /// <summary>
        /// Fills the combo box only while ItemsSource is null, so the list is loaded once and later
        /// calls do nothing. That first call needs _device to be set, because its type Id chooses
        /// which devices are listed. The sender is not used, and callers pass null.
        /// </summary>
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            //Azononos tipusú eszközök beallitása
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(_device.EszkozTipus.Id);
                mddcbEszkoz.Sort(@"Nev", ListSortDirection.Ascending);
            }
        }

        private void UCKimutatas_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatas_Loaded;
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, @"UCKimutatas_Loaded", String.Format(@"Hiba az {0} betöltésekor!", _ucName));
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                //Azononos tipusú eszközök beallitása
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);

                // The combo box selection, not the constructor argument, decides which device is
                // queried, and it replaces _device.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                // With nothing selected the user is warned and no query starts.
                if (_device == null)
                {
                    Program.ShowWarningMessageBox(@"Kérem válasszon eszközt!", "Figyelmeztetés", null);
                    return;
                }

                List<int> logTipusok = new List<int>();

                // An empty selection gives an empty list, which is passed to the repository
                // unchanged.
                foreach (Classes.EnumEntity et in mddcbLogTipus.SelectedItems)
                {
                    logTipusok.Add(et.Tipus);
                }

                // Rebuilt before FDT is read, so the query sees the current picker values.
                dts.RefreshDateTimeFilter();

                LekerdezesAsync(_device.Id, FDT, logTipusok);
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, "refresh_OnClick", String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        /// <summary>
        /// Assigning a new collection raises a single property change instead of one notification
        /// per added record.
        /// </summary>
        private void _updateEntities(List<RFIDReader4PinDBNaploRekord> entities)
        {
            OCEntities = new ObservableCollection<RFIDReader4PinDBNaploRekord>(entities);
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Utils.Utils.ExportCSV8(dataGrid);
            }
            catch (Exception err)
            {
                Program.LogExceptionAndMessageBox(err, "Export", "Hiba az exportáláskor!");
            }
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;

            foreach (MyImageTabItem ti in tc.Items)
            {
                _changeTabItemIcon(ti);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            var mpti = ti as MyImageTabItem;
            mpti.ChangeImage();
        }

        #endregion

        #region Lekérdezés

        public delegate List<RFIDReader4PinDBNaploRekord> AsyncLekerdezesDelegate(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus);

        private void LekerdezesAsync(UInt32 eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            // A new repository is created for each query.
            var _erp = new RFIDReader4PinNaploRepository(DataSources.Instance.CreateRepositoryInfo());

            var asyncResult = new AsyncLekerdezesDelegate(_erp.EszkozKimutatasRFIDReader4PinFejlesztoiNaplo);
            // The delegate is passed as its own async state so the callback can cast it back and
            // call EndInvoke.
            asyncResult.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, asyncResult);
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0, true, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when the query ends; Send blocks that thread until the
        /// delegate has run on the captured context.
        /// </summary>
        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback sendorpostcallback = delegate(object o)
            {
                try
                {
                    var asyncResult = (IAsyncResult) o;
                    var caller = (AsyncLekerdezesDelegate) asyncResult.AsyncState;

                    // EndInvoke returns the list or rethrows any exception from the query, which
                    // the catch below logs and shows.
                    List<RFIDReader4PinDBNaploRekord> entities = caller.EndInvoke(asyncResult);
                    _updateEntities(entities);
                }
                catch (Exception err)
                {
                    Program.LogExceptionAndMessageBox(err, @"LekerdezesCallbackMethod", String.Format(@"Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // In finally so the progress bar closes on success and on failure alike.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(sendorpostcallback, ar);
        }

        #endregion
    }
}
