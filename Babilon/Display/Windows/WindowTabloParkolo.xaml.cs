/*
 * Shows a live tab for each PARKOLOHELY_FIGYELO device. Each tab holds a control that draws the
 * device's area image and the DBMeroModul entries the device reports. Loading fetches all modules
 * through DBMeroModulProvider and starts a 100 ms WinForms timer. Each tick runs _refresh, which
 * scans the virtual device list, builds a tab for any new device through _addParkolohelyFigyelo,
 * and then refreshes or adds modules from that device's latest status packet. ODParkolohelyFigyelo
 * maps a device Id to that device's module dictionary, and the tab's control is bound to data from
 * that same dictionary. Closing the window stops the timer.
 */
namespace Babilon.Display.Windows {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using TalsaTix.DatabaseManager;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Classes;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using TalsaTix.WPF.Controls;
    using TalsaTix.Devices.ParkolohelyFigyelo;

    using FirebirdSql.Data.FirebirdClient;

    public partial class WindowTabloParkolo : MyMemoryWindow, INotifyPropertyChanged {

        #region ---FIELDS---
        /// <summary>
        /// A WinForms timer raises Tick on the thread that created it, here the UI thread. That
        /// lets _refresh touch the tab control and bound collections without marshaling.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        private ObservableDictionary<UInt32, DBMeroModul> _odMeroModul;
        private Dictionary<UInt32, MyTabItem> _listMenuItem;
        /// <summary>
        /// Keyed first by device Id, then by module Id. An outer key exists for every device that
        /// already has a tab.
        /// </summary>
        private ObservableDictionary<UInt32, ObservableDictionary<UInt32, DBMeroModul>> _odParkolohelyFigyelo;
        private System.Threading.SynchronizationContext _Context;
        /// <summary>
        /// Each lock object guards one field only, so the two accessor pairs below never block each
        /// other.
        /// </summary>
        private Object _isRunningLock;
        private bool _isRunning;
        private Object _ujBentlevoLock;
        private UInt32 _ujBentlevoVerzio;
        #endregion

        #region ---PROPERTIES---
        public ObservableDictionary<UInt32, DBMeroModul> ODMeroModul {
            get { return this._odMeroModul; }
            set {
                // A notification is raised only when a different instance is assigned. Adding to
                // or changing the current dictionary does not raise it here.
                if (this._odMeroModul != value) {
                    this._odMeroModul = value;
                    OnPropertyChanged("ODMeroModul");
                }
            }
        }

        public ObservableDictionary<UInt32, ObservableDictionary<UInt32, DBMeroModul>> ODParkolohelyFigyelo {
            get { return this._odParkolohelyFigyelo; }
            set {
                if (this._odParkolohelyFigyelo != value) {
                    this._odParkolohelyFigyelo = value;
                    OnPropertyChanged("ODParkolohelyFigyelo");
                }
            }
        }
        public bool IsRunning {
            // Reads and writes go through the field's own lock, so other threads can share the
            // value.
            get { lock (this._isRunningLock) return this._isRunning; }
            set { lock (this._isRunningLock) this._isRunning = value; }
        }
        public UInt32 UjBentlevoVerzio {
            get { lock (this._ujBentlevoLock) return this._ujBentlevoVerzio; }
            set { lock (this._ujBentlevoLock) this._ujBentlevoVerzio = value; }
        }
        #endregion

        #region ---CONSTRUCTOR---

        public WindowTabloParkolo(SettingsWindow settings) : base(settings) {
            InitializeComponent();
            this._Context = System.Threading.SynchronizationContext.Current;
            this._isRunningLock = new Object();
            this._ujBentlevoLock = new Object();
            this.Loaded += WindowTabloParkolo_Loaded;
            this.Closed += WindowTablo_Closed;
            this.ODMeroModul = new ObservableDictionary<uint, DBMeroModul>();
            this.ODParkolohelyFigyelo = new ObservableDictionary<uint, ObservableDictionary<uint, DBMeroModul>>();
            this._listMenuItem = new Dictionary<uint, MyTabItem>();
            // The timer is created here but started only in the Loaded handler, after the modules
            // have been fetched.
            this._initTimer();
        }

        private void _initTimer() {
            this._timer = new System.Windows.Forms.Timer { Interval = 100 };
            this._timer.Tick += this._timer_Tick;
        }
        /// <summary>
        /// An exception in a pass is logged and swallowed, so the next tick tries again. Devices
        /// after the failing one wait for that next pass.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e) {
            try {
                this._refresh();
            }
            catch (Exception ex) {
                Program.LogException(ex, "_timer_Tick", "Hiba a timerben");
            }
        }

        #endregion---CONSTRUCTOR---

        #region ---EVENTS---
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region ---PRIVATE METHODS---

        protected void Init(SettingsWindow settings) {
            base.LoadSettings(settings);
        }
        #endregion

        #region ---EVENT HANDLERS---
        private void WindowTabloParkolo_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Detached first, so a second Loaded event cannot fetch again or start the timer
                // twice.
                this.Loaded -= new RoutedEventHandler(WindowTabloParkolo_Loaded);
                // Fills the provider's ODMeroModul, which _refresh searches for modules a device
                // does not list yet. If this throws, the timer never starts and the window closes
                // after the message.
                DBMeroModulProvider.Instance.GetOsszesMeroModul();
                this._timer.Start();
            } catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "WindowTabloParkolo_Loaded", "Hiba a parkoló tabló megnyitásakor");
                Close();
            }
        }
        private void WindowTablo_Closed(object sender, EventArgs e) {
            this.Closed -= WindowTablo_Closed;
            // Stopping the timer ends the refresh passes once the window is gone.
            this._timer.Stop();
        }
        #endregion

        /// <summary>
        /// Builds the tab for one device. The empty module dictionary is registered first, so the
        /// ContainsKey check in _refresh sees this device on later ticks and the dictionary gets
        /// filled then.
        /// </summary>
        private void _addParkolohelyFigyelo(DBDevice item) {
            var od = new ObservableDictionary<uint, DBMeroModul>();
            this.ODParkolohelyFigyelo.Add(item.Id, od);
            var teruletRepo = new TeruletRepository(DataSources.Instance.CreateRepositoryInfo());
            var mapBitmap = ImageProcessing.ConvertByteArrayToBitmap(
                teruletRepo.TeruletKepLekerdezesParkolohelyFigyelohoz(item.Id, ParkolohelyFigyeloParameterName.TERULET_ID.ToString()));

            var menuItem = new MyTabItem();
            this._listMenuItem.Add(item.Id, menuItem);
            menuItem.Header = item.Nev;

            // The control's DataContext comes from the same dictionary object that _refresh fills,
            // so modules added later belong to the data this tab shows.
            var uc = new UCTabloParkolohelyFigyelo { DataContext = od.OC };
            uc.SetBackground(mapBitmap);
            
            menuItem.Content = uc;
            this.tc.Items.Add(menuItem);

            // A lone tab has its header hidden and is selected, so the window shows just that
            // content. For example, the first device gives Count 1, and its tab is hidden and
            // selected; a second device gives Count 2, and both become visible. Every tab is
            // visited again because the first one was hidden earlier.
            foreach (var tabItem in this._listMenuItem.Values) {
                if (this._listMenuItem.Count <= 1) {   
                    tabItem.Visibility = System.Windows.Visibility.Hidden;
                    tabItem.IsSelected = true;
                } else
                    tabItem.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// One pass over all virtual devices handles only those whose type Id equals
        /// PARKOLOHELY_FIGYELO's. The tab is built before the status is read, so a device gets a
        /// tab even before it reports anything.
        /// </summary>
        private void _refresh() {
            foreach (var di in DataSources.Instance.ListAllVirtualDeviceInformation.Values) {
                if (di.DBDevice.EszkozTipus.Id == DBEszkozTipus.PARKOLOHELY_FIGYELO.Id) {
                    if (!this._odParkolohelyFigyelo.ContainsKey(di.DBDevice.Id)) {
                        this._addParkolohelyFigyelo(di.DBDevice);
                    }
                    // A monitor that has not reported a ParkolohelyFigyeloStatusBasePacket yet is
                    // skipped on this pass.
                    var statusPacket = di.AllapotPacket == null ? null : di.AllapotPacket.StatusBasePacket as ParkolohelyFigyeloStatusBasePacket;
                    if (statusPacket == null) continue;
                    // A module this device already lists is refreshed. Otherwise it is looked up
                    // in the provider's dictionary and, if found, added under its own Id and
                    // refreshed. Modules the provider does not know are skipped now and tried
                    // again on the next tick.
                    foreach (var mmSP in statusPacket.MM) {  
                        if (this._odParkolohelyFigyelo[di.DBDevice.Id].ContainsKey(mmSP.Id)) 
                            this._odParkolohelyFigyelo[di.DBDevice.Id][mmSP.Id].RefreshStatus(mmSP);
                        else {
                            var odMeroModul = DBMeroModulProvider.Instance.ODMeroModul;
                            if (odMeroModul.ContainsKey(mmSP.Id)) {
                                this._odParkolohelyFigyelo[di.DBDevice.Id].Add(odMeroModul[mmSP.Id].Id, odMeroModul[mmSP.Id]);
                                this._odParkolohelyFigyelo[di.DBDevice.Id][odMeroModul[mmSP.Id].Id].RefreshStatus(mmSP);
                            }
                        }
                    }
                }
            }
        }

        #region Menu Event Handlers
        private void MenuItemClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }
        private void MenuItemMinimized_Click(object sender, RoutedEventArgs e) {
            WindowState = System.Windows.WindowState.Minimized;
        }
        private void MenuItemMaximized_Click(object sender, RoutedEventArgs e) {
            // Maximizes on the screen under the mouse cursor. On the primary screen the limits
            // come from SystemParameters' maximized sizes. On any other screen, both the maximum
            // and the current size are set to that screen's working area so the window fits it.
            // With no screen, the primary values are used.
            Screen currentScreen = Screen.FromPoint(System.Windows.Forms.Cursor.Position);
            if (currentScreen != null) {
                if (currentScreen.Primary) {
                    this.window.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
                    this.window.MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
                } else {
                    this.window.MaxHeight = currentScreen.WorkingArea.Height;
                    this.window.MaxWidth = currentScreen.WorkingArea.Width;
                    this.window.Height = currentScreen.WorkingArea.Height;
                    this.window.Width = currentScreen.WorkingArea.Width;
                }
            } else {
                this.window.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
                this.window.MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
            }
            WindowState = System.Windows.WindowState.Maximized;
        }
        private void MenuItemNormal_Click(object sender, RoutedEventArgs e) {
            WindowState = System.Windows.WindowState.Normal;
        }

        private void MenuItemSettings_Click(object sender, RoutedEventArgs e) {
            try {

            } catch (Exception ex) {
                Program.LogExceptionAndMessageBox(ex, "MenuItemSettings_Click", "Hiba a tabló beállítások ablakban!");
            }
        }

        private void MenuItem_Checked(object sender, RoutedEventArgs e) {
            // The checked state of the sending item shows or hides the title bar. A sender that is
            // not a MenuItem is ignored.
            var menuItem = sender as System.Windows.Controls.MenuItem;
            if (menuItem == null) return;
            if (menuItem.IsChecked) this._changeWindowStyle(true);
                else this._changeWindowStyle(false);
        }

        #endregion

        #region ---PRIVATE METHODS---
        /// <summary>
        /// Looks up the template part named _TitleBar and expects it to be a Border. Nothing
        /// happens when the template has no such part or has not been applied yet.
        /// </summary>
        private void _changeWindowStyle(bool isVisible) {
            if (isVisible) {
                DependencyObject bTitle = this.GetTemplateChild("_TitleBar");
                if (bTitle != null) ((System.Windows.Controls.Border)bTitle).Visibility = System.Windows.Visibility.Visible;
            } else {
                DependencyObject bTitle = this.GetTemplateChild("_TitleBar");
                if (bTitle != null) ((System.Windows.Controls.Border)bTitle).Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

    }
}
