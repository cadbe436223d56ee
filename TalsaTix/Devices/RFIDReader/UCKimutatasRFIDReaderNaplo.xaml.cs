/*
 * Shows the log entries of one RFID reader, filtered by device, time range and log types. A
 * refresh click fills the device list if needed, reads the filters, and starts the query on a
 * delegate's worker thread. The callback marshals back through the SynchronizationContext captured
 * in the constructor, replaces the bound collection, and closes the progress bar. Errors in the UI
 * handlers are logged and shown in a message box instead of being propagated.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.RFIDReader4;
using TalsaTix.WPF.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
#endregion

namespace TalsaTix.Devices.RFIDReader
{
    public partial class UCKimutatasRFIDReaderNaplo : UserControl
    {
        #region private változók
        private SynchronizationContext _context;
        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;
        protected string _ucName = "";
        #endregion

        #region Konstruktor
        public UCKimutatasRFIDReaderNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            // Captured on the constructing thread; the query callback runs on another thread and
            // uses this context to touch the controls and the bound collection.
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasPatrolNaplo_Loaded;

            // The log-type filter is filled once here and sorted by Nev; its selection is read
            // again on each refresh.
            mddcbLogTipus.ItemsSource = RFIDReaderLogType.GetEszkozOsszesLogTipusEnum();
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);
        }

        public UCKimutatasRFIDReaderNaplo(DeviceInformation di) : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;

            // Needs _device set first, because SelectEszkoz returns without doing anything when it
            // is null.
            SelectEszkoz();
        }
        #endregion

        /// <summary>
        /// A dependency property, so the grid binding sees the whole collection being replaced
        /// after each query.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty =
          DependencyProperty.Register("OCEntities", typeof(ObservableCollection<RFIDReaderDBNaploRekord>), typeof(UCKimutatasRFIDReaderNaplo), new PropertyMetadata(new ObservableCollection<RFIDReaderDBNaploRekord>())); public ObservableCollection<RFIDReaderDBNaploRekord> OCEntities
        {
            get => (ObservableCollection<RFIDReaderDBNaploRekord>)GetValue(OCEntitiesProperty);
            set => SetValue(OCEntitiesProperty, value);
        }

        private FilterDateTime FDT => dts.FilterDateTime;

        #region public methods
        public void Init()
        {
            OCEntities.Clear();
            mddcbLogTipus.UnselectAll();
            dts.SelectToday();
        }
        public virtual void Dispose()
        {
            OCEntities.Clear();
        }
        public void SelectEszkoz()
        {
            if (_device == null) return;

            // Ensures the device list exists, then selects the matching list item by Id instead of
            // assigning _device itself.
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
        #endregion

        #region private methods

        private void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only unsubscribes itself, so later Loaded events run nothing here.
                Loaded -= UCKimutatasPatrolNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded", $"Hiba az {_ucName} betöltésekor!");
            }
        }

        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Only the first call queries devices of the RFIDReaderDeviceType.ID type; later calls
            // keep the list already loaded.
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(RFIDReaderDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }

        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }

                var logTipusok = new List<int>();
                // Collects the Tipus codes of the selected log types; with nothing selected, the
                // list stays empty.
                foreach (EnumEntity et in mddcbLogTipus.SelectedItems)
                {
                    logTipusok.Add(et.Tipus);
                }
                // Refreshes the picker's filter before FDT is read, so the query uses the range
                // currently shown.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, logTipusok);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick", $"Hiba a {_ucName} lekérdezésekor");
            }
        }

        private void _updateEntities(List<RFIDReaderDBNaploRekord> entities)
        {
            // Assigns a new collection instead of filling the old one, which raises the dependency
            // property's change notification.
            OCEntities = new ObservableCollection<RFIDReaderDBNaploRekord>(entities);
        }

        #region export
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
        #endregion
        #region Tabcontrol
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is TabControl tc))
                return;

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

        #region Async
        public delegate List<RFIDReaderDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter, List<int> listLogTipus);
        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate asyncLekerdezes = DataSources.Instance.DataManager.EszkozKimutatasRFIDReaderFejlesztoiNaplo;
            // The delegate itself is passed as the async state so the callback can call EndInvoke
            // on it; the progress bar is shown after the query has already started.
            asyncLekerdezes.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, asyncLekerdezes);
            Program.ShowProgressBar($"{_ucName} lekérdezése...", 0, true, "Kérem várjon");
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = o =>
            {
                try
                {
                    IAsyncResult res = (IAsyncResult)o;
                    AsyncLekerdezesDelegate asyncLekerdezes = (AsyncLekerdezesDelegate)res.AsyncState;
                    // EndInvoke returns the list or rethrows the exception raised by the query,
                    // which the catch below reports.
                    var entities = asyncLekerdezes.EndInvoke(res);
                    _updateEntities(entities);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", $"Hiba az {_ucName} lekérdezésekor!");
                }
                finally
                {
                    // Runs whether or not the query succeeded, pairing with the ShowProgressBar
                    // call in LekerdezesAsync.
                    Program.CloseProgressBar();
                }
            };
            // Send blocks the worker thread until the UI-side delegate has finished.
            _context.Send(method, ar);
        }
        #endregion
        #endregion
    }
}
