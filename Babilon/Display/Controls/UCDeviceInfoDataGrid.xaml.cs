/*
 * Backs a WPF data grid of device information keyed by database device Id, and opens command,
 * settings, log and export actions for the selected rows. Owners of the control add, remove and
 * clear rows through the IDeviceInfoControl methods. These change the observable dictionary that
 * the grid binds to, with this control as its DataContext. Button handlers check the selection and
 * require all selected devices to share one device type for group actions, then open a window for
 * one device or for the group. Group settings are read on a worker thread through an asynchronous
 * delegate, whose callback returns to the constructing thread by the SynchronizationContext
 * captured in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF.Windows;
using TalsaTix.WPF.Controls;
using Babilon.Display.Utils;
using Microsoft.Win32;
using Babilon.Display.Windows;
using System.Threading;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCDeviceInfoDataGrid.xaml
    /// </summary>
    public partial class UCDeviceInfoDataGrid : UserControl, IDeviceInfoControl, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Captured in the constructor; the async settings callback Sends to it so that EndInvoke,
        /// error reporting and closing the progress bar run on the thread that built the control.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Rows shown by the grid, keyed by DBDevice.Id so each device appears at most once.
        /// </summary>
        private ObservableDictionary<UInt32, DeviceInformation> _odDeviceInformation;

        /// <summary>
        /// Group settings filled by _eszkozCsoportBeallitasokLekerdezes on a worker thread and
        /// handed to WindowGlobalSettings; it holds the result of the last group queried.
        /// </summary>
        private AParameters _eszkozBeallitasok;
        /// <summary>
        /// PC-side counterpart of _eszkozBeallitasok, filled in the same worker call right after
        /// it.
        /// </summary>
        private ParametersPC _eszkozBeallitasokPC;

        #endregion Members

        public UCDeviceInfoDataGrid()
        {
            InitializeComponent();
            // Whatever context is installed on the constructing thread is kept here, so the
            // control must be created on the UI thread for the callback to reach it.
            _context = SynchronizationContext.Current;
            // Assigning through the property raises PropertyChanged, so the bindings set up by
            // InitializeComponent pick up the new dictionary.
            this.ODDeviceInformation = new ObservableDictionary<UInt32, DeviceInformation>();
            this.DataContext = this;//Bindingok miatt kell
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; with no handler attached nothing happens.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Properties

        /// <summary>
        /// The setter ignores assigning the same instance, so PropertyChanged fires only when the
        /// dictionary is really replaced.
        /// </summary>
        public ObservableDictionary<UInt32, DeviceInformation> ODDeviceInformation
        {
            get { return _odDeviceInformation; }
            set
            {
                if (_odDeviceInformation != value)
                {
                    _odDeviceInformation = value;
                    OnPropertyChanged("ODDeviceInformation");
                }
            }
        }

        /// <summary>
        /// Reads through ODDeviceInformation on each access, so it follows a replaced dictionary.
        /// </summary>
        public Dictionary<UInt32, DeviceInformation> DictDeviceInformation
        {
            get { return ODDeviceInformation.Dict; }
        }

        #endregion Properties

        #region Interface metodusok

        /// <summary>
        /// Removing an id that is not present does nothing because of the ContainsKey check.
        /// </summary>
        public void RemoveDeviceInfoItem(UInt32 id)
        {
            if (ODDeviceInformation.ContainsKey(id))
            {
                ODDeviceInformation.Remove(id);
            }
        }

        /// <summary>
        /// Adds the device only when its DBDevice.Id is not yet present; an existing entry is kept,
        /// not replaced by di, so a second call with the same Id changes nothing.
        /// </summary>
        public void RefreshDeviceInfoItem(DeviceInformation di)
        {
            if (!ODDeviceInformation.ContainsKey(di.DBDevice.Id))
            {
                ODDeviceInformation.Add(di.DBDevice.Id, di);
            }
        }

        public void ClearAllDeviceInfoItem()
        {
            ODDeviceInformation.Clear();
        }

        #endregion Interface metodusok

        #region Private metodusok

        #region Events

        /// <summary>
        /// Opens WindowDeviceCommand modally. With one row selected it opens for that device; with
        /// several rows it opens for the whole list, but only when every selected device has the
        /// same EszkozTipus.Id. Example: for types 3, 3, 5 the check stops at the third device with
        /// a warning and no window opens.
        /// </summary>
        private void bParancs_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var selDi = this.dataGrid.SelectedItem as DeviceInformation;
                if (selDi == null)
                {
                    Program.ShowWarningMessageBox("Nincs kijelölt eszköz!", "Figyelmeztetés");
                    return;
                }
                if (this.dataGrid.SelectedItems.Count > 1)
                {
                    List<DeviceInformation> listDI = new List<DeviceInformation>();
                    foreach (DeviceInformation d in this.dataGrid.SelectedItems)
                    {
                        listDI.Add(d);
                    }
                    if (listDI.Count == 0) return;
                    // The first device's type is the reference that every other selected device
                    // must match.
                    int type = listDI[0].DBDevice.EszkozTipus.Id;
                    foreach (DeviceInformation d in listDI)
                    {
                        if (d.DBDevice.EszkozTipus.Id != type)
                        {
                            Program.ShowWarningMessageBox("Az eszközcsoportban vannak különböző tipusú eszközök, ezért nem lehet a csoportban levő eszközöknek egyszerre parancsot kiadni!", "Figyelmeztetés");
                            return;
                        }
                    }
                    var window = new WindowDeviceCommand(listDI, "")
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    window.ShowDialog();
                }
                else
                {
                    var window = new WindowDeviceCommand(selDi)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the window is logged and shown instead of
                // leaving the click handler.
                Program.LogExceptionAndMessageBox(ex, "bParancs_OnClick", "Hiba az eszköz funkciók ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Applies the same selection and single-type checks as bParancs_OnClick, then shows a
        /// settings window modally. ParserDisplay.GetWindowEszkozBeallitas is asked first for a
        /// window for the selection, and a new window is built only when it returns null.
        /// </summary>
        private void bBeallitas_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceInformation selDi = this.dataGrid.SelectedItem as DeviceInformation;
                if (selDi == null)
                {
                    Program.ShowWarningMessageBox("Nincs kijelölt eszköz!", "Figyelmeztetés");
                    return;
                }

                if (this.dataGrid.SelectedItems.Count > 1)
                {
                    List<DeviceInformation> listDI = new List<DeviceInformation>();
                    foreach (DeviceInformation d in this.dataGrid.SelectedItems)
                    {
                        listDI.Add(d);
                    }
                    if (listDI.Count == 0) return;
                    int type = listDI[0].DBDevice.EszkozTipus.Id;
                    foreach (DeviceInformation d in listDI)
                    {
                        if (d.DBDevice.EszkozTipus.Id != type)
                        {
                            Program.ShowWarningMessageBox("A kiválasztott eszközök között vannak különböző tipusú eszközök, ezért nem lehet a beállításaikat egyszerre módosítani!", "Figyelmeztetés");
                            return;
                        }
                    }
                    Window oldBeallitasWindow = ParserDisplay.GetWindowEszkozBeallitas(listDI);
                    // For a group, a null result starts the worker query and then constructs
                    // WindowGlobalSettings with the current values of the two settings fields.
                    if (oldBeallitasWindow == null)
                    {
                        _eszkozCsoportBeallitasokAsync(listDI);
                        oldBeallitasWindow = new WindowGlobalSettings(_eszkozBeallitasok, _eszkozBeallitasokPC, "", listDI);
                    }
                    // Both branches set the same owner, screen-centred position and hidden taskbar
                    // entry before ShowDialog blocks until the window closes.
                    oldBeallitasWindow.Owner = Application.Current.MainWindow;
                    oldBeallitasWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    oldBeallitasWindow.ShowInTaskbar = false;
                    oldBeallitasWindow.ShowDialog();
                }
                else
                {
                    Window oldBeallitasWindow = ParserDisplay.GetWindowEszkozBeallitas(selDi);
                    if (oldBeallitasWindow == null)
                    {
                        // For a single device the settings are read in place on the UI thread and
                        // passed to WindowDeviceSettings.
                        IParameters iDeviceProperties = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo()).BeallitasokLekerdezes(selDi.DBDevice);
                        oldBeallitasWindow = new WindowDeviceSettings(selDi, iDeviceProperties, null);
                    }
                    oldBeallitasWindow.Owner = Application.Current.MainWindow;
                    oldBeallitasWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    oldBeallitasWindow.ShowInTaskbar = false;
                    oldBeallitasWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bBeallitas_OnClick", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the log view (EszkozKimutatasTipus.Naplo) for the row in SelectedItem. It uses
        /// Show rather than ShowDialog, so several log windows may stay open, and any other
        /// selected rows are ignored.
        /// </summary>
        private void bNaplo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeviceInformation selDi = this.dataGrid.SelectedItem as DeviceInformation;
                if (selDi == null)
                {
                    MessageBoxWindow.Show("Nincs kijelölt eszköz!", Program.ProgramName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var window = new WindowEszkozKimutatas(selDi, EszkozKimutatasTipus.Naplo) { Owner = Application.Current.MainWindow, ShowInTaskbar = false };
                window.Show();
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "bNaplo_Click", "Hiba a kimutatások ablak megnyitásakor!");
            }
        }

        private void export_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes the whole grid to Utils.Utils.ExportCVS; any error is logged and shown by
                // the catch.
                Utils.Utils.ExportCVS(dataGrid);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "export_OnClick", "Az adatok exportálása során hiba merült fel!");
            }
        }

        #endregion Events

        #region Private methods

        /// <summary>
        /// Matches the signature of _eszkozCsoportBeallitasokLekerdezes so the query can run
        /// through BeginInvoke and EndInvoke.
        /// </summary>
        public delegate void AsyncEszkozCsoportBeallitasokDelegate(List<DeviceInformation> listDI);

        /// <summary>
        /// Starts the query on a thread-pool thread and passes the delegate itself as AsyncState so
        /// the callback can call EndInvoke on it. A progress bar is then shown, and the callback
        /// closes it.
        /// </summary>
        private void _eszkozCsoportBeallitasokAsync(List<DeviceInformation> listDI)
        {
            AsyncEszkozCsoportBeallitasokDelegate del = _eszkozCsoportBeallitasokLekerdezes;
            del.BeginInvoke(listDI, _eszkozCsoportBeallitasokCallbackMethod, del);
            Program.ShowProgressBar("Eszköz beállítások lekérdezése...", 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Runs on the worker thread when the query ends. Send runs the work on the captured
        /// context and makes the worker wait until it is done.
        /// </summary>
        private void _eszkozCsoportBeallitasokCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback method = delegate(object o)
            {
                try
                {
                    var ar_ = (IAsyncResult)o;
                    var d = (AsyncEszkozCsoportBeallitasokDelegate)ar_.AsyncState;
                    // EndInvoke rethrows any exception raised by the query, which the catch below
                    // then logs and shows.
                    d.EndInvoke(ar_);
                }
                catch (Exception ex)
                {
                    Program.LogExceptionAndMessageBox(ex, "_eszkozCsoportBeallitasokCallbackMethod", "Hiba az eszköz beállítások lekérdezésekor! ");
                }
                finally
                {
                    // The progress bar closes whether the query succeeded or failed.
                    Program.CloseProgressBar();
                }
            };
            _context.Send(method, ar);
        }

        /// <summary>
        /// Collects the DBDevice of each item and reads device and PC settings for the whole group
        /// into the two fields; it touches no UI, so it can run off the UI thread.
        /// </summary>
        private void _eszkozCsoportBeallitasokLekerdezes(List<DeviceInformation> listDI)
        {
            List<DBDevice> listDevice = new List<DBDevice>();
            foreach (DeviceInformation di in listDI)
            {
                listDevice.Add(di.DBDevice);
            }
            _eszkozBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo()).EszkozCsoportBeallitasokLekerdezes(listDevice);
            _eszkozBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo()).EszkozCsoportBeallitasokPCLekerdezes(listDevice);
        }

        #endregion Private methods

        #endregion Private metodusok
    }
}
