/*
 * Shows the device log of one multi RFID reader in a data grid. The user picks a device and log
 * types, sets a date range, and a refresh runs the query on a thread pool thread. The device combo
 * box is filled lazily from the devices of the reader type, either on demand or when the
 * DeviceInformation constructor preselects a device by Id. The query delegate is started with
 * BeginInvoke. Its completion callback is passed back through the SynchronizationContext captured
 * in the constructor, and the result replaces OCEntities, which the grid binds to. A progress bar
 * is opened on refresh and closed in the callback whether the query succeeds or fails.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Babilon.Display;
using Babilon.Display.Utils;
using TalsaTix.Classes;

#endregion

namespace TalsaTix.Devices.MultiRFIDReader
{
    /// <summary>
    /// Interaction logic for UCKimutatasMultiRFIDReaderNaplo.xaml
    /// </summary>
    public partial class UCKimutatasMultiRFIDReaderNaplo
    {
        #region Fields

        /// <summary>
        /// The data manager's query method must match this signature. The delegate instance is
        /// passed as the async state so the callback can call EndInvoke on the same call.
        /// </summary>
        public delegate List<MultiRFIDReaderDBNaploRekord> AsyncLekerdezesDelegate(uint eszkozId, FilterDateTime filter,
            List<int> listLogTipus);

        /// <summary>
        /// The default value is one collection instance shared by every instance of this control.
        /// Until OCEntities is set, Init and Dispose clear that shared list.
        /// </summary>
        public static readonly DependencyProperty OCEntitiesProperty = DependencyProperty.Register("OCEntities",
            typeof(ObservableCollection<MultiRFIDReaderDBNaploRekord>), typeof(UCKimutatasMultiRFIDReaderNaplo),
            new PropertyMetadata(new ObservableCollection<MultiRFIDReaderDBNaploRekord>()));

        protected string _ucName = "";

        /// <summary>
        /// Captured on the constructing thread, and the query callback sends its work back through
        /// it, so the control must be created on the thread that owns the grid.
        /// </summary>
        private SynchronizationContext _context;

        #endregion

        #region Konstruktor

        public UCKimutatasMultiRFIDReaderNaplo()
        {
            InitializeComponent();
            _ucName = "eszköz napló";
            _context = SynchronizationContext.Current;
            Loaded += UCKimutatasPatrolNaplo_Loaded;
            mddcbLogTipus.ItemsSource = LogType.GetEszkozOsszesLogTipusEnum(9); //multirfidreader
            mddcbLogTipus.Sort("Nev", ListSortDirection.Ascending);

        }

        /// <summary>
        /// Preselects the device from di in the combo box. On refresh the device is read back from
        /// the combo box, so the user can still change it.
        /// </summary>
        public UCKimutatasMultiRFIDReaderNaplo(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _device = di.DBDevice;
            SelectEszkoz();
        }

        #endregion konstruktor 

        #region Properties

        protected DeviceInformation _deviceInformation;
        protected DBDevice _device;

        /// <summary>
        ///     Az adatbázisból lekérdezett, tábla1-nek megfelelő adatsor az
        ///     adatrácshoz kötve
        /// </summary>
        public ObservableCollection<MultiRFIDReaderDBNaploRekord> OCEntities
        {
            get { return (ObservableCollection<MultiRFIDReaderDBNaploRekord>) GetValue(OCEntitiesProperty); }
            set { SetValue(OCEntitiesProperty, value); }
        }

        private FilterDateTime FDT
        {
            get { return dts.FilterDateTime; }
        }
        #endregion Properties

        #region Methods

        public void Init()
        {
            // Resets the view to its starting state: no rows, no log types selected and today's
            // date range.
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
            // Fills the combo box first, because its list is loaded only on demand and would
            // otherwise be empty here.
            MaxDropDownComboBoxEszkoz_DropDownEvent(null);
            foreach (DBDevice eszkoz in mddcbEszkoz.ItemsSource)
            {
                // Matches by Id rather than by reference, so a DBDevice obtained elsewhere still
                // selects the list entry with the same Id. If none matches, the selection is left
                // unchanged.
                if (eszkoz.Id == _device.Id)
                {
                    mddcbEszkoz.SelectedItem = eszkoz;
                    break;
                }
            }
        }

        #endregion methods

        #region Events

        /// <summary>
        /// Only detaches itself, so it runs at most once per instance. The catch reports any
        /// failure.
        /// </summary>
        private void UCKimutatasPatrolNaplo_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Loaded -= UCKimutatasPatrolNaplo_Loaded;
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "UCKimutatasPatrolNaplo_Loaded",
                    String.Format("Hiba az {0} betöltésekor!", _ucName));
            }
        }
        private void MaxDropDownComboBoxEszkoz_DropDownEvent(object sender)
        {
            // Loads the device list only while ItemsSource is null, so later drop-downs and
            // refreshes reuse the first list.
            if (mddcbEszkoz.ItemsSource == null)
            {
                mddcbEszkoz.ItemsSource = DataSources.Instance.GetAzonosTipusuSajatEszkozok(MultiRFIDReaderDeviceType.ID);
                mddcbEszkoz.Sort("Nev", ListSortDirection.Ascending);
            }
        }
        private void refresh_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MaxDropDownComboBoxEszkoz_DropDownEvent(null);
                // The selected device overwrites _device, so a device set by the constructor
                // counts only while it is still selected.
                _device = mddcbEszkoz.SelectedItem as DBDevice;
                if (_device == null)
                {
                    Program.ShowWarningMessageBox("Kérem válasszon eszközt!", "Figyelmeztetés");
                    return;
                }
                // Collects the numeric Tipus of each selected log type. With none selected, the
                // empty list is passed on as is.
                List<int> listLogTipus = new List<int>();
                foreach (EnumEntity le in mddcbLogTipus.SelectedItems)
                {
                    listLogTipus.Add(le.Tipus);
                }
                // Refreshes the picker's filter before FDT reads it, so the query gets the range
                // currently shown.
                dts.RefreshDateTimeFilter();
                LekerdezesAsync(_device.Id, FDT, listLogTipus);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "refresh_OnClick",
                    String.Format("Hiba a {0} lekérdezésekor", _ucName));
            }
        }

        private void _updateEntities(List<MultiRFIDReaderDBNaploRekord> entities)
        {
            // Replacing the whole collection raises one property change for the binding instead of
            // one per row.
            OCEntities = new ObservableCollection<MultiRFIDReaderDBNaploRekord>(entities);
        }

        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;
            // Every tab item must be a MyImageTabItem, because _changeTabItemIcon calls
            // ChangeImage on the as-cast result. All tabs are updated, not only the newly selected
            // one.
            foreach (var item in tc.Items)
            {
                _changeTabItemIcon(item as TabItem);
            }
        }

        private void _changeTabItemIcon(TabItem ti)
        {
            (ti as MyImageTabItem).ChangeImage();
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
        #endregion Events

        #region Lekérdezések

        private void LekerdezesAsync(uint eszkozId, FilterDateTime filter, List<int> listLogTipus)
        {
            AsyncLekerdezesDelegate d = DataSources.Instance.DataManager.EszkozKimutatasMultiRFIDReaderFejlesztoiNaplo;
            // BeginInvoke runs the data manager's method on a thread pool thread and calls
            // LekerdezesCallbackMethod on that thread when it finishes.
            d.BeginInvoke(eszkozId, filter, listLogTipus, LekerdezesCallbackMethod, d);
            // The bar can be opened after the query starts because the callback's work is queued
            // on the captured context and waits until this thread is free.
            Program.ShowProgressBar(String.Format("{0} lekérdezése...", _ucName), 0);
        }

        private void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // Runs on the worker thread. Send blocks it until this delegate has run on the
            // captured context, where OCEntities may be replaced.
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    IAsyncResult ar2 = (IAsyncResult) o;
                    var del = (AsyncLekerdezesDelegate) ar2.AsyncState;
                    // EndInvoke returns the list or rethrows the query's exception, which the
                    // catch logs and shows.
                    var list = del.EndInvoke(ar2);
                    _updateEntities(list);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod",
                        String.Format("Hiba az {0} lekérdezésekor!", _ucName));
                }
                finally
                {
                    // Closing in finally keeps the bar from staying open after a failed query.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }

        #endregion Lekérdezések
    }
}
