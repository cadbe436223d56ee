/*
 * Runs the main window of a display client. It sets up culture, logging and shared data, connects
 * to a server, and shows the connection and device state in the UI. The server address comes
 * either from the configuration or from a server found by UDP discovery. Server, listener and
 * async-query callbacks arrive on other threads and are marshalled onto the UI thread through the
 * captured SynchronizationContext before they touch DataSources.Instance, the shared state that
 * most methods read or write. A one-second timer retries the server while _server is null, and a
 * second timer, running only between _loginBase and _logout, updates how long ago each device last
 * reported. Login starts from Window_Loaded; _loginBase builds the per-user device lists, group
 * menu items and virtual device buttons, and _logout removes them and saves the settings, so a
 * logout has to come before the next login.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Drawing;
using System.Reflection;
using System.IO;

using TalsaTix;
using TalsaTix.Log;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

using Newtonsoft.Json;

using Babilon;
using Babilon.Display;
using Babilon.Display.Regisztracio;
using System.Windows.Forms;

using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Drawing.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using Orientation = System.Windows.Controls.Orientation;
using TextBox = System.Windows.Controls.TextBox;
using Elvelor.Display;
using Elvelor.Display.Regisztracio;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MyWindow
    {
        /// <summary>
        /// Tray icon and its icon image; both stay null unless _initNotifyIcon runs, which is why
        /// Window_Closed checks _notifyIcon for null before disposing it.
        /// </summary>
        private NotifyIcon _notifyIcon;
        private Icon _iconNormal;
        private bool _enableClosing = false;

        /// <summary>
        /// Captured from the UI thread in _init; every server, UDP listener and async-query
        /// callback in this window is sent or posted through it, so the code inside those callbacks
        /// may touch WPF controls and DataSources.Instance.
        /// </summary>
        public static SynchronizationContext Context; //A szálkezeléshez

        /// <summary>
        /// Maps a personal device group Id to the menu item created for it in AddDeviceBorder, so
        /// RemoveDeviceBorder can find that item again; the map is created in _init, before any
        /// group can be added.
        /// </summary>
        Dictionary<int, MenuItem> _dictSajatMenuItem;
        /// <summary>
        /// Runs from _loginBase to _logout, refreshing each device's time since its last status
        /// packet once a second.
        /// </summary>
        System.Windows.Forms.Timer _timerEszkozAllapotFrissito;
        /// <summary>
        /// Started in _init and never stopped in the shown code; each tick may rebuild the server
        /// connection when _server is null.
        /// </summary>
        System.Windows.Forms.Timer _timerServerConnection;

        //A szerver objektuma
        ILowLevelServer _server;
        /// <summary>
        /// Non-null only while server discovery is running; _initServer creates it only when it is
        /// null, so repeated timer retries never start a second listener.
        /// </summary>
        UDPListener _udpListener;

        /// <summary>
        /// Earliest time the connection timer may retry. _init sets it 2 seconds ahead, each retry
        /// window pushes it 5 seconds further.
        /// </summary>
        DateTime _dtServerConnection;

        /// <summary>
        /// Results of the most recent group settings query, written by
        /// _eszkozCsoportBeallitasokLekerdezes on a pool thread and read when WindowGlobalSettings
        /// is constructed.
        /// </summary>
        TalsaTix.Devices.AParameters _eszkozBeallitasok = null;
        TalsaTix.Devices.ParametersPC _eszkozBeallitasokPC = null;

        /// <summary>
        /// Signature used for BeginInvoke/EndInvoke of _eszkozCsoportBeallitasokLekerdezes, so the
        /// settings query runs off the UI thread.
        /// </summary>
        public delegate void AsyncEszkozCsoportBeallitasokDelegate(List<DeviceInformation> listDI);

        #region Init

        /// <summary>
        /// Prepares culture, buffer size and event handlers, then hands the rest of the start-up to
        /// _init, which does not return until its init dialog closes.
        /// </summary>
        public MainWindow()
        {
            // When App.CreatedNew is false the window object is built with nothing set up: no
            // components, no Loaded or Closed handlers, no logger and no server.
            if (!App.CreatedNew) return;

            // Stored so other code can compare the current thread id against the UI thread.
            Program.MainThreadId = Thread.CurrentThread.ManagedThreadId;

            // Forces Hungarian culture for formatting and resources on the UI thread, independent
            // of the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("hu-HU");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("hu-HU");
            try
            {
                // Sets the static CultureInfo.DefaultThreadCurrentCulture and
                // DefaultThreadCurrentUICulture through reflection, so threads created later also
                // start in hu-HU. The target argument is ignored for a static property. On a
                // runtime without these properties GetProperty returns null, the call throws, and
                // the empty catch keeps only the UI thread's culture.
                Thread.CurrentThread.CurrentCulture.GetType().GetProperty("DefaultThreadCurrentCulture").SetValue(
                    Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentCulture, null);
                Thread.CurrentThread.CurrentCulture.GetType().GetProperty("DefaultThreadCurrentUICulture").SetValue(
                    Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture, null);
            }
            catch
            {
            }
            
            // 1048576 bytes is 1 MiB; it is set before _init, so the server built later in
            // _startServer already sees this value.
            LowLevelLayer.BUFFER_SIZE = 1048576;
            // Subscribed before _init, whose modal init dialog keeps the constructor running;
            // Loaded, and with it the login dialog, comes only after the window is shown.
            Loaded += Window_Loaded;
            Closed += Window_Closed;
            _init();
        }

        /// <summary>
        /// Scales the root grid to keep a 1280x720 layout proportion once the window is taller than
        /// 720. Example: an ActualHeight of 1080 gives a grid 1080 high and 1280 × (1080 / 720) =
        /// 1920 wide.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window window = sender as Window;
            // At 720 or less the grid keeps whatever size it had before, so shrinking back below
            // 720 does not undo an earlier scale.
            if (window.ActualHeight > 720)
            {
                gBase.Height = window.ActualHeight;
                gBase.Width = 1280 * (window.ActualHeight / 720);
            }
        }

        /// <summary>
        /// Writes the JSON form of a default-constructed visual data object to the console; nothing
        /// in the shown code calls it.
        /// </summary>
        private void _tszt()
        {
            TalsaTix.Devices.TalsaTixBSSD.TEE_Data_CS150_Visual tci = new TalsaTix.Devices.TalsaTixBSSD.TEE_Data_CS150_Visual();
            string json = JsonConvert.SerializeObject(tci);
            Console.WriteLine(json);
        }

        /// <summary>
        /// Test loop meant for its own thread: it logs in once to a local HTTP endpoint, then polls
        /// it every 10 seconds without end and logs each round's duration.
        /// </summary>
        private void tesztThread()
        {            
            int ticks = 0;
            string tid = "";

            // The body of the login response is kept whole as the session id (tid) that every
            // later data request sends.
            WebClient wc = new WebClient();
            wc.QueryString.Add("type", "login");
            wc.QueryString.Add("username", "fejleszto");            
            wc.QueryString.Add("password", "<PASSWORD>");

            // A failure here is outside the try, so the thread ends with the exception before the
            // loop starts.
            using (Stream stream = wc.OpenRead("http://localhost:8080/test2/"))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    string line = sr.ReadToEnd();
                    tid = line;
                }
            }

            // Never exits; request errors are logged and the loop continues, so each round still
            // logs its time and sleeps 10 seconds.
            while (true)
            {
                try
                {
                    // Environment.TickCount is in milliseconds, so the logged TIME is the
                    // request's duration in ms, taken after the try whether or not it succeeded.
                    ticks = Environment.TickCount;

                    //Upload data to the server
                    wc = new WebClient();
                    wc.QueryString.Add("type", "data");
                    wc.QueryString.Add("tid", tid);

                    using (Stream stream = wc.OpenRead("http://localhost:8080/test2/"))
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            string line = sr.ReadToEnd();
                        }
                    }
                }
                catch (Exception exc)
                {
                    Program.LogException(exc, "teszt", "");
                }

                Program.Logger.AddLog(LogLevel.Information, String.Format("{0}, TIME: {1}", Thread.CurrentThread.Name, Environment.TickCount - ticks));
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Converts three PNG marker images into Base64 text files in the current directory, one
        /// file per image; the three blocks differ only in the source and target names.
        /// </summary>
        private void _createImage()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Image image = new Bitmap(@"c:\temp\marker_32x32_online.png");
                System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;
                image.Save(memoryStream, format);

                // PNG bytes from the re-encode; Convert.ToBase64String turns each 3 bytes into 4
                // characters, so for example 300 bytes become 400 characters.
                byte[] imageBytes = memoryStream.ToArray();

                string base64String = Convert.ToBase64String(imageBytes);

                File.WriteAllText("kep_online.txt", base64String);
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                Image image = new Bitmap(@"c:\temp\marker_32x32_offline.png");
                System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;
                image.Save(memoryStream, format);

                byte[] imageBytes = memoryStream.ToArray();

                string base64String = Convert.ToBase64String(imageBytes);

                File.WriteAllText("kep_offline.txt", base64String);
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                Image image = new Bitmap(@"c:\temp\marker_32x32_error.png");
                System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;
                image.Save(memoryStream, format);

                byte[] imageBytes = memoryStream.ToArray();

                string base64String = Convert.ToBase64String(imageBytes);

                File.WriteAllText("kep_error.txt", base64String);
            }
        }

        /// <summary>
        /// Decides the folder that _initLogger and _startServer write logs into: the configured
        /// folder if it exists or can be created, otherwise the value already in
        /// Program.LogFolderPath.
        /// </summary>
        private void _createLogFolderPaths()
        {
            string logPath = Program.LogFolderPath;

            // An empty or null configured path keeps the default without touching the file system.
            if (!String.IsNullOrEmpty(ConfigSettings.LogFolderPath))
            {
                if (Directory.Exists(ConfigSettings.LogFolderPath))
                {
                    logPath = ConfigSettings.LogFolderPath;
                }
                else
                {
                    // If the directory cannot be created the exception is swallowed and logPath
                    // keeps the default.
                    try
                    {
                        Directory.CreateDirectory(ConfigSettings.LogFolderPath);
                        logPath = ConfigSettings.LogFolderPath;
                    }
                    catch { }
                }
            }

            // Written back even when unchanged, so every later reader of Program.LogFolderPath
            // sees the final choice.
            Program.LogFolderPath = logPath;
        }

        /// <summary>
        /// Builds the whole application state in a fixed order, and any exception logs, shows a
        /// message and shuts the program down.
        /// </summary>
        private void _init()
        {
            try
            {
                // The log folder has to be settled before _initLogger, which builds its file path
                // from Program.LogFolderPath.
                _createLogFolderPaths();

                _initLogger();

                // DataSources.Instance must exist before the ObjectDataProviders below and before
                // InitializeComponent, whose controls read from it.
                DataSources.Instance = new DataSources();

                // Both contexts are taken on the UI thread here; the database layer and this
                // window's callbacks marshal through them later.
                DBProviderBase.Context = SynchronizationContext.Current;
                Context = SynchronizationContext.Current;

                //Resource fájlok másolása a solution user mappájába 
                TalsaTix.Classes.ResourceFileManager.ResourceFileManager rfm = new TalsaTix.Classes.ResourceFileManager.ResourceFileManager(null);
                rfm.CopyResources("Babilon.Display");

                // Points the XAML data providers at the shared singletons, so the bindings built
                // by InitializeComponent resolve to live objects.
                ObjectDataProvider datasource = (ObjectDataProvider)FindResource("DataSource");
                datasource.ObjectInstance = DataSources.Instance;

                ObjectDataProvider datetimeserver = (ObjectDataProvider)FindResource("DateTimeServer");
                datetimeserver.ObjectInstance = TalsaTix.Classes.DateTimeServer.Instance;

                DataSources.Instance.RFIDReaderWatcher = new RFIDReaderWatcher(Program.Logger);
                
                // Named controls such as _ucFormRegisztracio, miDevices and ucDigitClock exist
                // only after this call, so everything below depends on it.
                InitializeComponent();

                //Treeview betöltés
                _ucFormRegisztracio.CreateTreeView(miRegisztracio);
                // Each form fills its tree view from the matching menu, so these calls need the
                // menus created by InitializeComponent.
                _ucFormKimutatas.CreateTreeView(miKimutatas);
                _ucFormArchivum.CreateTreeView(miArchivum);

                _initFejlesztoMenuLogLevel();

                Title = Program.ProgramName;

                DataSources.Instance.MainWindow = this;
                // Created before any personal group can be added through AddDeviceBorder.
                _dictSajatMenuItem = new Dictionary<int, MenuItem>();

                // The first connection retry can happen about 2 seconds after start, although
                // _initServer below already makes one attempt straight away.
                _dtServerConnection = DateTime.Now.AddSeconds(2);

                DataSources.Instance.UCDigitClock = ucDigitClock; 

                // Program settings are loaded before Window_Loaded reads
                // ProgramSettings.WindowSettings; the device-state timer is only built here and
                // starts at login.
                _initSettings();
                _initTimerEszkozAllapotFrissito();
                _initTimerServerConnection();
                _timerServerConnection.Start();
                ucDigitClock.Start();

                // The six device views are registered so that _logout can clear each of them with
                // ClearAllDeviceInfoItem.
                DataSources.Instance.ListIDeviceInfoControl.Add(_ucFormDevices.ucDeviceInfoAll);
                DataSources.Instance.ListIDeviceInfoControl.Add(_ucFormDevices.ucDeviceInfoOnline);
                DataSources.Instance.ListIDeviceInfoControl.Add(_ucFormDevices.ucDeviceInfoOffline);
                DataSources.Instance.ListIDeviceInfoControl.Add(_ucFormDevices.ucDeviceInfoError);
                DataSources.Instance.ListIDeviceInfoControl.Add(_ucFormDevices.ucDeviceInfoDataGrid);
                DataSources.Instance.ListIDeviceInfoControl.Add(_ucFormDevices.ucDeviceInfoMap);

                // First connection attempt: either to the configured address or by starting UDP
                // discovery.
                _initServer();

                // The init window is modal; ShowDialog runs a nested message loop, so timers and
                // posted server callbacks, including SetWindowInitStatus from
                // _server_DeviceConnected, keep running while it is open, and _init returns only
                // after it closes.
                Program.WindowInit = new Windows.WindowInit { ProgramName = Program.ProgramName, ProgramVersion = Program.ProgramVersion };
                Program.WindowInit.ShowDialog();
            }
            catch (Exception exp)
            {
                // Any start-up failure ends the program here rather than leaving a half-built
                // window.
                Program.LogExceptionAndMessageBoxAndShutdown(exp, "_init", "Hiba a program inicializálásakor!");
            }
        }

        /// <summary>
        /// Starts UDP server discovery; each server it reports goes to
        /// _udpListener_ServerFoundEvent.
        /// </summary>
        private void _initUDPListener()
        {
            _udpListener = new UDPListener();
            _udpListener.ServerFoundEvent += new UDPListener.ServerFoundEventHandler(_udpListener_ServerFoundEvent);
            _udpListener.Start();
        }

        /// <summary>
        /// Runs on the listener's thread; the work is marshalled with Send, so the listener waits
        /// until the UI thread has recorded the server and, if needed, opened the selector window.
        /// </summary>
        void _udpListener_ServerFoundEvent(object sender, DisplayPacketServerInfo dpsi)
        {
            SendOrPostCallback _callback = delegate(object o)
            {
                try
                {
                    DisplayPacketServerInfo dpInfo = o as DisplayPacketServerInfo;

                    // Servers are keyed by ComputerName, so a server that announces itself again
                    // is neither added nor logged a second time.
                    if (!DataSources.Instance.ODServer.ContainsKey(dpInfo.ComputerName))
                    {
                        DataSources.Instance.ODServer.Add(dpInfo.ComputerName, dpInfo);

                        Program.Logger.AddLog(LogLevel.Debug, String.Format("Szerver információ érkezett: szerver gép neve: {0}; IP: {1} ", dpInfo.ComputerName, dpInfo.ServerIP));
                    }
                    
                    // Only one selector window is opened; later announcements just add entries to
                    // ODServer, which that window can show.
                    if (DataSources.Instance.WindowSzerverValaszto == null)
                    {
                        DataSources.Instance.WindowSzerverValaszto = new Windows.WindowSzerverValaszto();
                        DataSources.Instance.WindowSzerverValaszto.Closed += new EventHandler(WindowSzerverValaszto_Closed);

                        DataSources.Instance.WindowSzerverValaszto.Show();
                    }
                }
                catch (Exception e)
                {
                    Program.LogException(e, "_udpListener_ServerFoundEvent", "Hiba az UDPListener eseményében!");
                }
            };

            // Send rather than Post: the callback has finished before the listener goes on to its
            // next packet.
            Context.Send(_callback, dpsi);
        }

        /// <summary>
        /// Acts on the user's choice in the selector window: with a chosen server it ends discovery
        /// and connects, with nothing chosen it ends the process.
        /// </summary>
        private void WindowSzerverValaszto_Closed(object sender, EventArgs e)
        {
            Babilon.Display.Windows.WindowSzerverValaszto windowSzerverValaszto = sender as Babilon.Display.Windows.WindowSzerverValaszto;

            // Discovery stops before the connection starts, and _udpListener becomes null so a
            // later _initServer could start a new listener if needed.
            if (windowSzerverValaszto.SelectedItem != null)
            {
                Program.Logger.AddLog(LogLevel.Debug, String.Format("Szerver kiválasztva: szerver gép neve: {0}; IP: {1} ", windowSzerverValaszto.SelectedItem.ComputerName, windowSzerverValaszto.SelectedItem.ServerIP));

                _udpListener.ServerFoundEvent -= _udpListener_ServerFoundEvent;
                _udpListener.Stop();
                _udpListener = null;

                // The computer name, not an IP, is stored as the server address, so later
                // _initServer calls resolve it again through GetIPFromHostName.
                ConfigSettings.SetServerIPAddress(windowSzerverValaszto.SelectedItem.ComputerName, true);

                // If the name does not resolve, no server starts here; _server stays null and the
                // connection timer retries through _initServer with the saved name.
                string ipAddressStr = Program.GetIPFromHostName(windowSzerverValaszto.SelectedItem.ComputerName);
                if (!String.IsNullOrEmpty(ipAddressStr))
                    _startServer(ipAddressStr);

                DataSources.Instance.WindowSzerverValaszto.Closed -= WindowSzerverValaszto_Closed;
                DataSources.Instance.WindowSzerverValaszto = null;
            }
            else
            {
                // Closing the selector without a choice ends the process at once; Environment.Exit
                // follows Shutdown, so no further code in this handler or the dispatcher runs.
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// A WinForms timer raises Tick on the UI thread through the message loop, so the handler
        /// may touch shared UI data without marshalling.
        /// </summary>
        private void _initTimerEszkozAllapotFrissito()
        {
            _timerEszkozAllapotFrissito = new System.Windows.Forms.Timer();
            _timerEszkozAllapotFrissito.Interval = 1000; //1 sec
            _timerEszkozAllapotFrissito.Tick += new EventHandler(_timerEszkozAllapotFrissito_Tick);
        }

        /// <summary>
        /// For each known device, stores how much time has passed on the server clock since the
        /// device's last status packet; a failing device is logged and the rest are still updated.
        /// </summary>
        private void _timerEszkozAllapotFrissito_Tick(object sender, EventArgs e)
        {
            // The value of each pair is the DeviceInformation; the key is the device id.
            foreach (var kvp in DataSources.Instance.ListAllDeviceInformation)
            {
                try
                {
                    // A device whose AllapotPacket is null makes this line throw. The catch logs it
                    // and the update goes on with the next device.
                    kvp.Value.DBCsatlakozas.TSUtolsoNaplotolElteltIdo = TalsaTix.Classes.DateTimeServer.Instance.DTNow - kvp.Value.AllapotPacket.DTDatumIdo;
                }
                catch (Exception exp)
                {
                    Program.LogException(exp, "_timerEszkozAllapotFrissito_Tick", "Hiba a Timerben!");
                }
            }
        }

        /// <summary>
        /// Tick arrives on the UI thread, the same thread that the server callbacks post their
        /// updates to.
        /// </summary>
        private void _initTimerServerConnection()
        {
            _timerServerConnection = new System.Windows.Forms.Timer();
            _timerServerConnection.Interval = 1000; //1 sec
            _timerServerConnection.Tick += new EventHandler(_timerServerConnection_Tick);
        }

        /// <summary>
        /// Retries the server connection at most once per 5-second window: the tick comes every
        /// second, but only acts once DateTime.Now has passed _dtServerConnection.
        /// </summary>
        private void _timerServerConnection_Tick(object sender, EventArgs e)
        {
            try
            {
                // Example: with _dtServerConnection at 10:00:05, ticks at 10:00:01–10:00:05 do
                // nothing and the tick at 10:00:06 acts and moves it to 10:00:11.
                if (_dtServerConnection < DateTime.Now)
                {
                    // _server is null before the first successful start and after
                    // _server_ThreadException or _server_ServerStopped has run, so those events
                    // lead to a reconnect here.
                    if (_server == null)
                    {
                        //Megpróbálja ujból létrehozni a szervert szolgáltatást
                        _initServer();
                    }

                    // Moved forward even when _server exists, so the check keeps its 5-second
                    // rhythm.
                    _dtServerConnection = DateTime.Now.AddSeconds(5);
                }                    
            }
            catch (Exception exp)
            {
                Program.LogException(exp, "_timerServerConnection_Tick", "Hiba a Server Conncetion Timerben!");
            }
        }

        /// <summary>
        /// Builds the rotating file logger from the configuration and a separate developer logger
        /// for error reports, and shares the main logger with the settings class.
        /// </summary>
        private void _initLogger()
        {
            MultiLogger logger = new MultiLogger();
            // LogFileSize is given in megabytes and converted to bytes: 5 becomes 5 × 1024 × 1024
            // = 5242880.
            logger.Add(new FileLoggerThread(Path.Combine(Program.LogFolderPath, @"Log.txt"), ConfigSettings.LogFileSize * 1024 * 1024, ConfigSettings.LogFileCount));
            logger.LevelHighLimit = ConfigSettings.LogLevel;

            // Program.Logger must be set before the lines below, and before anything else in _init
            // that logs.
            Program.Logger = logger;

            Program.Logger.AddLog(LogLevel.Information, "-----------------------------------------");
            Program.Logger.AddLog(LogLevel.Information, " APPLICATION START");
            Program.Logger.AddLog(LogLevel.Information, "-----------------------------------------");

            Program.Logger.AddLog(LogLevel.Debug, "Logger letrehozva");

            //Setting Logger
            DBFelhasznaloBeallitasok.Logger = Program.Logger;

            // 0x300000 is 3 × 1024 × 1024 bytes, passed in the same position where _initLogger
            // passes the byte size of the main log, with a file count of 1; the file is
            // Program.HibajelentesFilePath, which miHibajelentesKuldese_Click checks before
            // sending an error report.
            Program.DeveloperLogger = new FileLoggerThread(Program.HibajelentesFilePath, 0x300000, 1);
            // The developer log accepts this fixed set of levels whatever the configured ones are.
            Program.DeveloperLogger.LevelHighLimit = new TalsaTix.Collections.SynchronizedList<LogLevel>() 
            {
                TalsaTix.Log.LogLevel.Information,
                TalsaTix.Log.LogLevel.Communication, 
                TalsaTix.Log.LogLevel.Sql,
                TalsaTix.Log.LogLevel.Warning, 
                TalsaTix.Log.LogLevel.SOS,
                TalsaTix.Log.LogLevel.Error,
                TalsaTix.Log.LogLevel.ErrorForDeveloper, 
                TalsaTix.Log.LogLevel.Debug
            };
        }

        /// <summary>
        /// Ticks the developer log-level menu items for the levels present in the configuration;
        /// levels without a menu item, such as SOS, are skipped, and items whose level is absent
        /// keep their XAML state.
        /// </summary>
        private void _initFejlesztoMenuLogLevel()
        {
            foreach (LogLevel ll in ConfigSettings.LogLevel)
            {
                switch (ll)
                {
                    case LogLevel.Information:
                        miFejlesztoLogInformation.IsChecked = true;
                        break;
                    case LogLevel.Communication:
                        miFejlesztoLogCommunication.IsChecked = true;
                        break;
                    case LogLevel.Sql:
                        miFejlesztoLogSql.IsChecked = true;
                        break;
                    case LogLevel.Warning:
                        miFejlesztoLogWarning.IsChecked = true;
                        break;
                    case LogLevel.Error:
                        miFejlesztoLogError.IsChecked = true;
                        break;
                    case LogLevel.Debug:
                        miFejlesztoLogDebug.IsChecked = true;
                        break;
                }
            }
        }

        private void _initSettings()
        {
            ProgramSettings.LoadSettings();
        }

        /// <summary>
        /// Puts the program icon in the tray with an open and an exit entry; a left click on the
        /// icon also brings the window back.
        /// </summary>
        private void _initNotifyIcon()
        {
            _enableClosing = true;

            _iconNormal = Properties.Resources.ProgramIcon;
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Text = Program.ProgramName;
            _notifyIcon.Icon = _iconNormal;
            _notifyIcon.Visible = true;

            // "-" in a WinForms context menu makes a separator between the two entries.
            _notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu();
            _notifyIcon.ContextMenu.MenuItems.Add("Megnyit", new EventHandler(NotifyIconMenu_Megnyit_Click));
            _notifyIcon.ContextMenu.MenuItems.Add("-");
            _notifyIcon.ContextMenu.MenuItems.Add("Kilépés", new EventHandler(NotifyIconMenu_Kilepes_Click));
            // MouseClick fires for every button, so NotifyIcon_Click itself ignores all but the
            // left one.
            _notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(NotifyIcon_Click);
        }

        /// <summary>
        /// Chooses how to reach the server: a configured IP is used directly, a configured name is
        /// resolved first, and an empty setting starts UDP discovery. Errors are logged, never
        /// thrown, because the connection timer calls this again and again.
        /// </summary>
        private void _initServer()
        {
            try
            {
                // The address setting may hold an IP or a host name, as
                // WindowSzerverValaszto_Closed saves the computer name here.
                if (!String.IsNullOrEmpty(ConfigSettings.ServerIPAddress))
                {
                    Program.Logger.AddLog(LogLevel.Debug, String.Format("_initServer >> A config file-ban meg van adva szerver ip: {0}", ConfigSettings.ServerIPAddress));

                    IPAddress ip;
                    // Only a string that parses as an IPAddress skips name resolution.
                    if (IPAddress.TryParse(ConfigSettings.ServerIPAddress, out ip))
                        _startServer(ConfigSettings.ServerIPAddress);
                    else
                    {
                        try
                        {
                            // A name that resolves starts the server with the resolved IP; the
                            // setting keeps the name so it is resolved again next time.
                            string ipAddressStr = Program.GetIPFromHostName(ConfigSettings.ServerIPAddress);

                            if (!String.IsNullOrEmpty(ipAddressStr))
                            {
                                _startServer(ipAddressStr);
                            }
                            else
                            {
                                // An unresolvable name is cleared and saved, then the method calls
                                // itself so that the empty-setting branch below starts UDP
                                // discovery.
                                ConfigSettings.SetServerIPAddress("", true);
                                _initServer();
                            }
                        }
                        catch (Exception exp)
                        {
                            Program.LogException(exp, "_initServer", String.Format("Hiba az IP cím értelmezésekor! IP cím: {0}", ConfigSettings.ServerIPAddress));
                            ConfigSettings.SetServerIPAddress("", true);
                            _initServer();
                        }
                    }
                }
                else
                {
                    //Config.xml-ben nem adott meg ip cimet
                    Program.Logger.AddLog(LogLevel.Debug, String.Format("_initServer >> A config file-ban nincs megadva szerver név"));

                    // Discovery starts only once; with a listener already running, a retry from
                    // the timer only writes the debug line.
                    if (_udpListener == null)
                        _initUDPListener();
                }
            }
            catch (Exception exp)
            {
                Program.LogException(exp, "_initServer", "Hiba az _initServer eljárásban!");
            }
        }

        /// <summary>
        /// Builds the socket client with the display device and interpreter, hooks up its four
        /// events and starts it. IPAddress.Parse throws on a string that is not an IP, so callers
        /// pass either a parsed IP or a resolved one.
        /// </summary>
        private void _startServer(string ip)
        {
            //Server készítése
            _server = new SocketClientLowLevelServer(new DisplayDeviceImplementation(new DisplayInterpreterImplementation(), Context), IPAddress.Parse(ip), ConfigSettings.TcpPort, "Server", Program.LogFolderPath, 5242880, 10);
            // The server's logger gets its own level list from ServerLogLevel, which
            // miFejlesztoLog_Click edits alongside LogLevel.
            _server.ServerLogger.LevelHighLimit = ConfigSettings.ServerLogLevel;

            //Esemény lista feltöltése a serverhez
            _server.ThreadException += new ThreadExceptionEventHandler(_server_ThreadException);
            // All four handlers run on the server's threads and post their work to Context;
            // _server_ServerStopped removes them again.
            _server.DeviceConnected += new LowLevelDeviceEventHandler(_server_DeviceConnected);
            _server.DeviceDisconnected += new LowLevelDeviceEventHandler(_server_DeviceDisconnected);
            _server.ServerStopped += new LowLevelServerStoppedEventHandler(_server_ServerStopped);

            Program.Logger.AddLog(LogLevel.Information, String.Format("Kliens létrehozva; IPAddress: {0}, TcpPort: {1}", ip, _server.PortName));
            // _server is assigned before Start, so events raised during Start find the field set.
            _server.Start();
        }

        /// <summary>
        /// Records a server thread failure on the UI thread and drops the server reference, which
        /// lets the connection timer build a new one.
        /// </summary>
        private void _server_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SendOrPostCallback _callback = delegate(object o)
            {
                try
                {
                    Program.Logger.AddLog(LogLevel.Error, String.Format("HIBA A SZERVER MUKODESE SORAN: {0}", e.Exception.Message));
                    Program.Logger.AddLog(LogLevel.Debug, String.Format("HIBA: {0}; HELYE: {1}", e.Exception.Message, e.Exception.StackTrace));

                    // Setting _server to null is the only step the reconnect depends on; the timer
                    // sees it within the next 5-second window.
                    _server = null;
                }
                catch (Exception exp)
                {
                    Program.Logger.AddLog(LogLevel.Error, String.Format("Server_ThreadException >> HIBA: {0}", exp.Message));
                    Program.Logger.AddLog(LogLevel.Debug, String.Format("Server_ThreadException >> HIBA: {0}; HELYE: {1}", exp.Message, exp.StackTrace));
                }
            };

            // Post returns at once, so the server thread is not held while the UI logs the error.
            Context.Post(_callback, e);
        }

        /// <summary>
        /// Runs on the server's thread; the posted callback clears the connected display device on
        /// the UI thread.
        /// </summary>
        private void _server_DeviceDisconnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback _callback = delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs args = (LowLevelDeviceEventArgs)o;
                    string name = args.Device.LowLevelLayer.Name;

                    // IsServerConnection and ServerName are left as they are here; only
                    // _server_ServerStopped resets them.
                    DataSources.Instance.DisplayProjectDevice = null;

                    Program.Logger.AddLog(LogLevel.Information, "DISPLAY LESZAKADT A SZERVERRŐL; NAME: " + name);
                }
                catch (Exception exp)
                {
                    Program.LogException(exp, "Server_DeviceDisconnected", "Hiba a display lecsatlakozás eseményben");
                }
            };

            // The event args travel as the callback's state and are cast back inside.
            Context.Post(_callback, e);
        }

        /// <summary>
        /// Runs on the server's thread; the posted callback records the connected display, marks
        /// the connection, advances the init window and registers the logged-in user with the
        /// display.
        /// </summary>
        private void _server_DeviceConnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback _callback = delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs args = (LowLevelDeviceEventArgs)o;
                    string name = args.Device.LowLevelLayer.Name;

                    // Becomes null if the device is not a DisplayProjectDevice, and the
                    // AddFelhasznalo call below then throws into the catch.
                    DataSources.Instance.DisplayProjectDevice = args.Device as DisplayProjectDevice;

                    Program.Logger.AddLog(LogLevel.Information, "DISPLAY CSATLAKOZOTT; NAME: " + name);

                    // Set after the device, so code that reads IsServerConnection as true also
                    // finds DisplayProjectDevice set.
                    DataSources.Instance.IsServerConnection = true;

                    // Moves the init dialog opened in _init to its software-check step; that
                    // dialog is still open during the first connection.
                    Program.SetWindowInitStatus(Windows.WindowInitStatus.SzoftverEllenorzes);

                    // Felhasznalo is null until the first login, so a connection made before login
                    // sends no user; _loginBase sends it later.
                    if (DataSources.Instance.Felhasznalo != null)
                        DataSources.Instance.DisplayProjectDevice.AddFelhasznalo(DataSources.Instance.Felhasznalo);

                    DataSources.Instance.ServerName = args.Device.Server.Name;
                }
                catch (Exception exp)
                {
                    Program.LogException(exp, "_server_DeviceConnected", "Hiba a display csatlakozás eseményben");
                }
            };

            // Post keeps the server thread free; the callback runs once the UI thread is idle.
            Context.Post(_callback, e);
        }

        /// <summary>
        /// Runs on the server's thread when it stops; the posted callback unhooks the server's
        /// events and resets all connection state so the timer can build a new server.
        /// </summary>
        private void _server_ServerStopped(object sender)
        {
            SendOrPostCallback _callback = delegate(object o)
            {
                try
                {
                    ILowLevelServer server = (ILowLevelServer)o;

                    // A new delegate for the same instance method is equal to the one added in
                    // _startServer, so each -= removes the original subscription.
                    server.DeviceConnected -= new LowLevelDeviceEventHandler(_server_DeviceConnected);
                    server.DeviceDisconnected -= new LowLevelDeviceEventHandler(_server_DeviceDisconnected);
                    server.ThreadException -= new ThreadExceptionEventHandler(_server_ThreadException);
                    server.ServerStopped -= new LowLevelServerStoppedEventHandler(_server_ServerStopped);

                    // Resetting the connection flag and the device together leaves the UI with no
                    // half-connected state.
                    DataSources.Instance.IsServerConnection = false;
                    DataSources.Instance.DisplayProjectDevice = null;

                    // Clears whatever _server holds, even if the stopped server passed in sender
                    // is a different object.
                    _server = null;

                    DataSources.Instance.ServerName = "";
                }
                catch (Exception exp)
                {
                    Program.LogException(exp, "_server_ServerStopped", "Hiba a szerver leállás eseményben");
                }
            };

            // The server object is passed as state so the callback unhooks that exact instance.
            Context.Post(_callback, sender);
        }

        #endregion

        #region EszkozBorderek

        /// <summary>
        /// Shows a personal device group in four places: a border in the devices form, a menu
        /// entry, a per-group device info control and the two lookup maps, then loads every known
        /// device into the new control.
        /// </summary>
        public void AddDeviceBorder(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                // The menu header is bound to the group's Nev, so renaming the group object
                // renames the menu entry without more code.
                Binding bindingMenuItem = new Binding("Nev");
                bindingMenuItem.Source = eszkozCsoport;

                _ucFormDevices.AddDeviceBorder(eszkozCsoport);

                MenuItem miItem = new MenuItem();
                miItem.SetBinding(MenuItem.HeaderProperty, bindingMenuItem);
                miItem.Click += new RoutedEventHandler(miDevicesSajat_Click);
                // Tag carries the group Id, which is what lets the shared miDevicesSajat_Click
                // handler tell the entries apart.
                miItem.Tag = eszkozCsoport.Id;
                miDevices.Items.Add(miItem);

                // Group Ids must be unique: Add throws on a repeated Id, and the catch only logs,
                // leaving the border and the menu item already added.
                _dictSajatMenuItem.Add(eszkozCsoport.Id, miItem);

                // Keyed by the same Id as the menu map, so RemoveDeviceBorder and
                // RefreshDeviceBorder reach both with eszkozCsoport.Id.
                Babilon.Display.Controls.UCDeviceInfoSajat ucDeviceInfoItem = _ucFormDevices.AddUCDeviceInfoItemSajat(eszkozCsoport);
                DataSources.Instance.ListIDeviceInfoControlSajat.Add(eszkozCsoport.Id, ucDeviceInfoItem);

                // The new control starts empty, so every device already known is pushed through it
                // once; the control decides which devices belong to it.
                foreach (DeviceInformation di in DataSources.Instance.ListAllDeviceInformation.Values)
                {
                    ucDeviceInfoItem.RefreshDeviceInfoItem(di);
                }
            }
            catch (Exception e)
            {
                Program.LogException(e, "MainWindow", String.Format("AddDeviceBorder >> HIBA:{0}", e.ToString()));
            }
        }

        /// <summary>
        /// Undoes AddDeviceBorder in reverse: the border, the info control, the menu item and both
        /// map entries, all found by the group's Id.
        /// </summary>
        public void RemoveDeviceBorder(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                _ucFormDevices.RemoveDeviceBorder(eszkozCsoport);

                _ucFormDevices.RemoveUCDeviceInfoItemSajat(eszkozCsoport);

                // Unsubscribing with a new delegate works because delegate equality compares
                // target and method; an Id that was never added throws KeyNotFoundException, which
                // is only logged.
                _dictSajatMenuItem[eszkozCsoport.Id].Click -= new RoutedEventHandler(miDevicesSajat_Click);

                // The menu item is removed from the menu before its map entry, since the map is
                // the only way to find it.
                miDevices.Items.Remove(_dictSajatMenuItem[eszkozCsoport.Id]);

                _dictSajatMenuItem.Remove(eszkozCsoport.Id);

                DataSources.Instance.ListIDeviceInfoControlSajat.Remove(eszkozCsoport.Id);
            }
            catch (Exception e)
            {
                Program.LogException(e, "MainWindow", String.Format("RemoveDeviceBorder >> HIBA:{0}", e.ToString()));
            }
        }

        /// <summary>
        /// Pushes changed group data into its info control and re-runs every device through it, so
        /// membership changes show up at once.
        /// </summary>
        public void RefreshDeviceBorder(DBSajatEszkozCsoport eszkozCsoport)
        {
            try
            {
                // The group copy held by the control is refreshed from the given object rather
                // than replaced, so existing bindings on it keep working.
                if (DataSources.Instance.ListIDeviceInfoControlSajat[eszkozCsoport.Id] is Babilon.Display.Controls.UCDeviceInfoSajat)
                    ((Babilon.Display.Controls.UCDeviceInfoSajat)DataSources.Instance.ListIDeviceInfoControlSajat[eszkozCsoport.Id]).EszkozCsoport.Refresh(eszkozCsoport);

                // Every device is passed again because a changed group can gain or lose members.
                foreach (DeviceInformation di in DataSources.Instance.ListAllDeviceInformation.Values)
                {
                    DataSources.Instance.ListIDeviceInfoControlSajat[eszkozCsoport.Id].RefreshDeviceInfoItem(di);
                }
            }
            catch (Exception e)
            {
                Program.LogException(e, "MainWindow", String.Format("RefreshDeviceBorder >> HIBA:{0}", e.ToString()));
            }
        }

        /// <summary>
        /// Removes every personal group of the current user; _logout calls it before the user
        /// object is replaced, while ListEszkozCsoport still holds that user's groups.
        /// </summary>
        private void RemoveDeviceBorder()
        {
            try
            {
                // A failure inside one group is logged by the overload and the loop continues; an
                // exception from the enumeration itself ends the loop and lands in this catch.
                foreach (DBSajatEszkozCsoport eszkozCsoport in DataSources.Instance.Felhasznalo.ListEszkozCsoport.Values)
                {
                    RemoveDeviceBorder(eszkozCsoport);
                }
            }
            catch(Exception e)
            {
                Program.LogException(e, "MainWindow", String.Format("RemoveDeviceBorder >> HIBA:{0}", e.ToString()));
            }
        }

        #endregion

        #region VirutalisEszkozok

        /// <summary>
        /// Creates a button for each virtual device returned by DataSources;
        /// AddVirtualisEszkozControls decides which of them actually get one.
        /// </summary>
        public void _initVirtualDevices()
        {
            foreach (DBDevice dbDev in DataSources.Instance.GetVirtualisEszkozok())
            {
                Program.LogDebug(String.Format("_initVirtualDevices >> AddVirtualisEszkozControls {0} - {1}", dbDev.Id, dbDev.Nev));
                AddVirtualisEszkozControls(dbDev);
            }
        }

        /// <summary>
        /// Removes all virtual device buttons; _loginBase calls it before _initVirtualDevices, so
        /// logging in twice does not duplicate buttons.
        /// </summary>
        public void _removeVirtualDevices()
        {
            wpVirtualisEszkozok.Children.Clear();
        }

        /// <summary>
        /// Adds a toggle button for one virtual device, bound to that device's live status so the
        /// label and tooltip follow its out-of-service flag.
        /// </summary>
        public void AddVirtualisEszkozControls(DBDevice item)
        {
            // Only devices of type Id 7 that also have an entry in ListAllVirtualDeviceInformation
            // get a button; any other device is skipped silently.
            if (item.EszkozTipus.Id == 7)
            {
                if (DataSources.Instance.ListAllVirtualDeviceInformation.ContainsKey(item.Id))
                {
                    Program.LogDebug(String.Format("AddVirtualisEszkozControls {0} - {1}", item.Id, item.Nev));

                    Button button = new Button { Width = 140 };
                    button.HorizontalAlignment = HorizontalAlignment.Center;
                    // The DataContext is the DeviceInformation, not the DBDevice; tb_Click relies
                    // on this when it casts DataContext.
                    button.DataContext = DataSources.Instance.ListAllVirtualDeviceInformation[item.Id];
                    button.ToolTip = String.Format("A {0} Zónavezérlőinek és Totem oszlopának üzemen kívül helyezése", item.Nev);
                    button.Click += tb_Click;

                    // The path runs through AllapotPacket and StatusBasePacket, so the binding
                    // updates whenever a new status packet replaces them on the DeviceInformation.
                    Binding bindingContent = new Binding("AllapotPacket.StatusBasePacket.IsUzemenKivul");
                    bindingContent.Converter = new TalsaTix.Devices.ParkolohelyFigyelo.ConverterUzemenKivulContent();
                    button.SetBinding(Button.ContentProperty, bindingContent);

                    Binding bindingTooltip = new Binding("AllapotPacket.StatusBasePacket.IsUzemenKivul");
                    // The tooltip converter gets the DBDevice as well, presumably to name the
                    // device; this binding replaces the fixed ToolTip string set above.
                    bindingTooltip.Converter = new TalsaTix.Devices.ParkolohelyFigyelo.ConverterUzemenKivulToolTip { Device = item };
                    button.SetBinding(Button.ToolTipProperty, bindingTooltip);

                    wpVirtualisEszkozok.Children.Add(button);
                }
            }
        }

        /// <summary>
        /// Flips the out-of-service state of a virtual device after the user confirms, by writing
        /// the opposite of its current flag to the device parameters.
        /// </summary>
        private void tb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                DeviceInformation di = button.DataContext as DeviceInformation;

                // Both casts throw InvalidCastException for a status packet of another kind; the
                // catch shows the error and nothing is written.
                TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloAllapotPacket packet = (TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloAllapotPacket)di.AllapotPacket;
                TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloStatusBasePacket statusPacket = (TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloStatusBasePacket)packet.StatusBasePacket;

                // The value sent is the opposite of the current flag: a device now out of service
                // (true) gets 0, one in service gets 1.
                byte val = statusPacket.IsUzemenKivul ? (byte)(0) : (byte)(1);

                string msg = "";
                if (val == 0) msg = "Biztosan üzembe szeretné helyezni az eszközöket?";
                else msg = "Biztosan üzemen kívül szeretné helyezni az eszközöket?";

                // Nothing is written unless the user answers Yes; the buttons change only once a
                // new status packet arrives through the binding.
                if (Program.ShowQuestionMessageBox(msg) == MessageBoxResult.Yes)
                {
                    _parkolohelyFigyeloUzemenKivulParameterAllitas(di.DBDevice.Id, val);
                }               
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "bUzembe_Click", "Hiba a rendszer üzembe helyezésekor!");
            }
        }

        /// <summary>
        /// Always writes 1 to the out-of-service parameter; expects a button whose DataContext is a
        /// DBDevice, unlike tb_Click.
        /// </summary>
        private void bUzemenKivul_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                // A DataContext that is not a DBDevice leaves dbDev null, and the Id access throws
                // into the catch.
                DBDevice dbDev = button.DataContext as DBDevice;

                _parkolohelyFigyeloUzemenKivulParameterAllitas(dbDev.Id, (byte)1);
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "bUzemenKivul_click", "Hiba a rendszer üzemen kívül helyezésekor!");
            }
        }

        /// <summary>
        /// Always writes 0 to the out-of-service parameter, the counterpart of bUzemenKivul_Click.
        /// </summary>
        private void bUzembe_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;
                DBDevice dbDev = button.DataContext as DBDevice;

                _parkolohelyFigyeloUzemenKivulParameterAllitas(dbDev.Id, (byte)0);
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "bUzembe_Click", "Hiba a rendszer üzembe helyezésekor!");
            }
        }

        /// <summary>
        /// Writes the out-of-service parameter of one device through a new repository; val arrives
        /// boxed as object, so the byte 0 or 1 from the callers is passed on unchanged.
        /// </summary>
        private void _parkolohelyFigyeloUzemenKivulParameterAllitas(uint id, object val)
        {
            BeallitasokRepository repBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            // The parameter name is the enum member's name as text, so renaming UZEMEN_KIVUL would
            // change the key stored.
            repBeallitasok.BeallitasSet(id, TalsaTix.Devices.ParkolohelyFigyelo.ParkolohelyFigyeloParameterName.UZEMEN_KIVUL.ToString(), val, "15", true);
        }

        #endregion

        #region Login / Logout

        /// <summary>
        /// Brings the window back from the tray on a left click; other buttons are left to the
        /// context menu.
        /// </summary>
        private void NotifyIcon_Click(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            Show();
            Activate();
            // A minimized window is restored to Normal, while a maximized one stays maximized.
            if (WindowState != WindowState.Maximized)
                WindowState = WindowState.Normal;
        }

        private void NotifyIconMenu_Megnyit_Click(object sender, EventArgs e)
        {
            Show();
            Activate();
            if (WindowState != WindowState.Maximized)
                WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Sets the flag before Close, so the close proceeds as an exit and Window_Closed then ends
        /// the process.
        /// </summary>
        private void NotifyIconMenu_Kilepes_Click(object sender, EventArgs e)
        {
            _enableClosing = true;
            Close();
        }

        /// <summary>
        /// Shows the login dialog. On success it sets the user, refreshes program settings, starts
        /// loading data in the background and returns true. On cancel it closes the window, which
        /// ends the program through Window_Closed, and returns false.
        /// </summary>
        private bool _login()
        {
            try
            {
                Windows.WindowLogin wndLogin = new Windows.WindowLogin();
                wndLogin.Owner = this;
                // ShowDialog blocks until the dialog closes; its nullable result is cast directly
                // to bool.
                if ((bool)wndLogin.ShowDialog())
                {
                    // User is static on WindowLogin, so it is read from the class rather than from
                    // the dialog instance.
                    DataSources.Instance.Felhasznalo = Windows.WindowLogin.User;

                    DBProgramBeallitasProvider.Instance.Refresh();
                    // InitDataAsync returns before loading finishes, so _login returns true while
                    // data is still loading.
                    DataSources.Instance.InitDataAsync();

                    return true;
                }
                else
                {
                    // Cancelling login leaves nothing to show; closing the main window ends the
                    // process via Window_Closed.
                    _enableClosing = true;
                    Close();
                }                
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBoxAndShutdown(exp, "doLogin", "Hiba a felhasználó bejelentkezésekor!");
            }

            return false;
        }

        /// <summary>
        /// Builds the logged-in user's working state: settings, forms, virtual devices, device
        /// lists, group borders, UI layout and the device-state timer. Every id in the user's
        /// ODEszkozok must also be a key of DataSources.Instance.Eszkozok, because the first device
        /// block indexes Eszkozok without checking.
        /// </summary>
        public void _loginBase()
        {
            DataSources.Instance.IsNewHiba = false;

            // The user's stored settings are loaded before anything below reads
            // DBFelhasznaloBeallitasok.SettingsUI.
            DBFelhasznaloBeallitasok.LoadSettings(DataSources.Instance.Felhasznalo.Beallitasok);

            // The three forms are initialised both before and after the virtual device buttons are
            // rebuilt, in a different order the second time.
            _ucFormKimutatas.Init();
            _ucFormRegisztracio.Init();
            _ucFormArchivum.Init();

            // Clearing first keeps the buttons from piling up across logins.
            _removeVirtualDevices();
            _initVirtualDevices();

            _ucFormRegisztracio.Init();
            _ucFormKimutatas.Init();
            _ucFormArchivum.Init();

            DataSources.Instance.ProgramStatus = ProgramStatus.Kezdo;
            DataSources.Instance.CheckIsNewHiba();

            // Adds a DeviceInformation for each of the user's devices that is not yet tracked, and
            // marks it as one of the user's own devices.
            foreach (uint eszkozId in DataSources.Instance.Felhasznalo.ODEszkozok.Keys)
            {
                // Each DeviceInformation wraps a Copy of the database device, so later edits to
                // the tracked entry do not change the Eszkozok cache.
                if (!DataSources.Instance.ListAllDeviceInformation.ContainsKey(eszkozId))
                {
                    DeviceInformation di = new DeviceInformation(DataSources.Instance.Eszkozok[eszkozId].Copy());
                    DataSources.Instance.ListAllDeviceInformation.Add(eszkozId, di);
                }

                // This block checks Eszkozok before indexing, so an unknown id adds nothing to
                // SajatEszkozok.
                if (!DataSources.Instance.SajatEszkozok.ContainsKey(eszkozId))
                {
                    if (DataSources.Instance.Eszkozok.ContainsKey(eszkozId))
                        DataSources.Instance.SajatEszkozok.Add(eszkozId, DataSources.Instance.Eszkozok[eszkozId]);
                }
            }

            // Borders get copies of the groups, while RemoveDeviceBorder later passes the user's
            // own group objects; both paths find entries by group Id.
            foreach (DBSajatEszkozCsoport eszkozCsoport in DataSources.Instance.Felhasznalo.ListEszkozCsoport.Values)
            {
                AddDeviceBorder(eszkozCsoport.Copy());
            }

            // Logs the login as an event in the database, with the user's full description text.
            DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.Bejelentkezes, "Bejelentkezés", 0, DataSources.Instance.Felhasznalo.ToStringAll(), "", 0);
            new EsemenyRepository(DataSources.Instance.CreateRepositoryInfo()).EsemenyRegisztracio(esemeny);

            // If the display is already connected, the display device learns the new user now; if
            // it connects later, _server_DeviceConnected does it.
            if (DataSources.Instance.DisplayProjectDevice != null)
                DataSources.Instance.DisplayProjectDevice.AddFelhasznalo(DataSources.Instance.Felhasznalo);

            Program.Logger.AddLog(this.GetType().Name, LogLevel.Information, "Felhasznalo belepett a rendszerbe. FelhasznaloID: {0}; FelhasznaloNev: {1}", Windows.WindowLogin.ID, Windows.WindowLogin.UserName);

            //Beállitások betöltése
            if (DBFelhasznaloBeallitasok.SettingsUI.IsGyorsMenuOpened) _showGyorsMenu();
            else _hideGyorsMenu();

            // The layout restored here comes from the settings that _logout saved for this user
            // last time.
            if (DBFelhasznaloBeallitasok.SettingsUI.IsEszkozCsoportokMenuOpened) _ucFormDevices.ShowEszkozCsoportokMenu();
            else _ucFormDevices.HideEszkozCsoportokMenu();

            // Sort field and sort direction come back as list indexes, the same values that
            // _logout writes.
            _ucFormDevices.cbSort.SelectedIndex = DBFelhasznaloBeallitasok.SettingsUI.EszkozRendezesIndex;
            _ucFormDevices.cbDirection.SelectedIndex = DBFelhasznaloBeallitasok.SettingsUI.EszkozSorrendIndex;

            // Simulates a click on the "all devices" border so the devices form opens on the full
            // list.
            _ucFormDevices.border_PreviewMouseLeftButtonDown(_ucFormDevices.bOsszes, null);

            _ucFormDevices.ucDeviceInfoMap.ShowOrHideMenu(DBFelhasznaloBeallitasok.SettingsUI.IsTerkepEszkozListaOpened);

            // Kezdo is assigned first and the user's saved status right after, so the saved status
            // is the last one set.
            DataSources.Instance.ProgramStatus = ProgramStatus.Kezdo;

            DataSources.Instance.ProgramStatus = DBFelhasznaloBeallitasok.SettingsUI.ProgramStatus;


            // The device-state timer runs only while a user is logged in; _logout stops it.
            _timerEszkozAllapotFrissito.Start();

            // Example: exe name Babilon, major version 2 and user Admin give the title "Babilon -
            // V2 - Admin".
            this.Title = String.Format("{0} - V{1} - {2}", Program.ProgramExeName, Program.ProgramMajorVersion, DataSources.Instance.Felhasznalo.Nev);            
        }

        /// <summary>
        /// Clears everything _loginBase built, saves the user's settings and logs the logout, then
        /// installs an empty user. The order matters: the UI settings are captured before the
        /// controls are cleared, and RemoveDeviceBorder runs while Felhasznalo still holds the
        /// leaving user's groups.
        /// </summary>
        private void _logout()
        {
            try 
            {   
                // Each provider is reset, so the next user starts from empty caches rather than
                // the previous user's data.
                DBProviderBase.INIT();
                DBJarmuProvider.Instance.Init();
                DBCsatoloProvider.Instance.Init();
                DBCegProvider.Instance.Init();                
                DBVendegCsoportProvider.Instance.Init();                
                DBVendegProvider.Instance.Init();
                DBFelhasznaloCsoportProvider.Instance.Init();
                DBFelhasznaloProvider.Instance.Init();
                DBKartyaProvider.Instance.Init();
                DBMeroModulProvider.Instance.Init();
                DBEszkozUtvonalProvider.Instance.Init();
				DBEszkozUtvonalCsomopontProvider.Instance.Init();
                DBCsatornaProvider.Instance.Init();
                DBTeruletProvider.Instance.Init();
                DBZonaProvider.Instance.Init();
                DBTulajdonsagProvider.Instance.Init();
                DBBizonylatProvider.Instance.Init();
                DBMozgasJogcimProvider.Instance.Init();                                
                DBMunkaidoSablonProvider.Instance.Init();

                this.Title = Program.ProgramName;

                // Captured before ProgramStatus is reset below; otherwise Kezdo would be saved
                // instead of the screen the user was on.
                DBFelhasznaloBeallitasok.SettingsUI.ProgramStatus = DataSources.Instance.ProgramStatus;
                DBFelhasznaloBeallitasok.SettingsUI.EszkozRendezesIndex = _ucFormDevices.cbSort.SelectedIndex;
                DBFelhasznaloBeallitasok.SettingsUI.EszkozSorrendIndex = _ucFormDevices.cbDirection.SelectedIndex;

                // Clearing the stack after setting Kezdo leaves no way back to screens from the
                // previous session.
                DataSources.Instance.ProgramStatus = ProgramStatus.Kezdo;
                DataSources.Instance.ProgramStatusStack.Clear();

                // Stopped before ListAllDeviceInformation is cleared, so no tick runs on a
                // half-emptied list.
                _timerEszkozAllapotFrissito.Stop();

                _removeVirtualDevices();

                // The device lists and counters are emptied here; _loginBase refills them for the
                // next user.
                DataSources.Instance.ListAllDeviceInformation.Clear();       
         
                DataSources.Instance.DictParancsList.Clear();
                DataSources.Instance.SajatEszkozok.Clear();
                DataSources.Instance.Ertesitesek.Clear();

                // Clears each device view registered in _init, so no device from the previous
                // session stays on screen.
                foreach(IDeviceInfoControl ic in DataSources.Instance.ListIDeviceInfoControl)
                {
                    ic.ClearAllDeviceInfoItem();
                }

                _ucFormKimutatas.SaveSettings();   
             
                // The device counters shown in the UI are zeroed along with the lists they count.
                DataSources.Instance.AllDeviceCount = 0;
                DataSources.Instance.OnlineDeviceCount = 0;
                DataSources.Instance.OfflineDeviceCount = 0;
                DataSources.Instance.ErrorDeviceCount = 0;

                // Child windows opened through DataSources are closed first, then any remaining
                // windows owned by the main window.
                DataSources.Instance.CloseAllOpenedWindow();  

                foreach (Window w in this.OwnedWindows)
                {
                    w.Close();
                }

                // Needs the leaving user's groups, so it runs before Felhasznalo is replaced at
                // the end of this method.
                RemoveDeviceBorder();

                // Static logout on the login window, matching the static User read in _login.
                Windows.WindowLogin.DoLogOut();

                // Settings are saved and the logout event logged only for a real user; a null user
                // or the built-in RENDSZER user is skipped.
                if (DataSources.Instance.Felhasznalo != null && DataSources.Instance.Felhasznalo.Id != DBFelhasznalo.RENDSZER.Id)
                {
                    // SaveSettings also stores the SettingsUI values captured above into
                    // Beallitasok, which the repository then writes to the database.
                    DataSources.Instance.Felhasznalo.Beallitasok = DBFelhasznaloBeallitasok.SaveSettings();
                    DataSources.Instance.Felhasznalo.Saving = true;

                    new FelhasznaloRepository(DataSources.Instance.CreateRepositoryInfo()).FelhasznaloBeallitasokFrissites(DataSources.Instance.Felhasznalo);

                    DBEsemeny esemeny = new DBEsemeny(EsemenyTipus.Kijelentkezes, "Kijelentkezés", 0, DataSources.Instance.Felhasznalo.ToStringAll(), "", 0);
                    new EsemenyRepository(DataSources.Instance.CreateRepositoryInfo()).EsemenyRegisztracio(esemeny);

                    Program.Logger.AddLog(this.GetType().Name, LogLevel.Information, "Felhasználó kilépett a rendszerből. FelhasznaloID: {0}; FelhasznaloNev: {1}", DataSources.Instance.Felhasznalo.Id, DataSources.Instance.Felhasznalo.Nev);
                }

                // An empty user object, not null, so code reading Felhasznalo after logout still
                // gets an object.
                DataSources.Instance.Felhasznalo = new DBFelhasznalo();

                // Tells a connected display that the session now belongs to the empty user.
                if (DataSources.Instance.DisplayProjectDevice != null)
                    DataSources.Instance.DisplayProjectDevice.AddFelhasznalo(DataSources.Instance.Felhasznalo);
            }
            catch (Exception exp)
            {
                Program.LogException(exp, "doLogOut_OnClick", "Hiba a felhasználó kijelentkezésekor!");
            }
        }

        /// <summary>
        /// Logs the user out and shows the login dialog straight away; cancelling that dialog
        /// closes the program.
        /// </summary>
        private void doLogOut_OnClick(object sender, RoutedEventArgs e)
        {
            _logout();
            _login();
        }
   
        #endregion

        #region Windows

        /// <summary>
        /// Restores the saved window position, size and state, removes leftover update files, then
        /// starts login; an exception outside the file clean-up shuts the program down.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs routedEventArgs)
        {
            try
            {
                // ProgramStatus is Login while the login dialog is open; _loginBase later sets the
                // user's saved status.
                DataSources.Instance.ProgramStatus = ProgramStatus.Login;

                // Position and size come from the settings that Window_Closed saved last time.
                this.Left = ProgramSettings.WindowSettings.Left;
                this.Top = ProgramSettings.WindowSettings.Top;

                this.Width = ProgramSettings.WindowSettings.Width;
                this.Height = ProgramSettings.WindowSettings.Height;

                // The maximum size is capped at the working area of the screen that holds the
                // restored rectangle, so a maximized window does not cover the taskbar.
                Screen screen = Screen.FromRectangle(new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height));

                if (screen != null)
                {
                    this.MaxHeight = screen.WorkingArea.Height;
                    this.MaxWidth = screen.WorkingArea.Width;
                }

                // State is applied after the size, so a maximized window still has a sensible
                // normal size to restore to.
                this.WindowState = ProgramSettings.WindowSettings.State;

                // Clean-up errors are only logged, so a locked or undeletable update file never
                // blocks login.
                try
                {
                    //Updater proba olyan változatát törli ami még a telepítés részeként lett telepítve, de nem tudott futni
                    if (File.Exists(System.IO.Path.Combine(Program.ProgramPath, String.Format("{0}.exe", Program.UpdaterProgramName))))
                    {
                        File.Delete(System.IO.Path.Combine(Program.ProgramPath, String.Format("{0}.exe", Program.UpdaterProgramName)));
                    }

                    // Both update text files are deleted on every start once the program is
                    // running.
                    if (File.Exists(Program.UpdateStateTxtPath))
                    {
                        File.Delete(Program.UpdateStateTxtPath);
                    }

                    if (File.Exists(Program.UpdateTxtPath))
                    {
                        File.Delete(Program.UpdateTxtPath);
                    }
                }
                catch(Exception e) 
                {
                    Program.LogException(e, "Window_Loaded", "Hiba a főablak betöltésekor!");
                }
                
                //Login ablak meghívása
                _login();
            }
            catch (Exception exp)
            {
                // This catch covers the settings and login steps; a failure there ends the
                // program.
                Program.LogExceptionAndMessageBoxAndShutdown(exp, "Window_Loaded", "Hiba a főablak betöltésekor!");
                
            }
        }

        /// <summary>
        /// Shuts down in order: init window, logout, tray icon, server, child windows, RFID
        /// watcher, window settings, loggers. The finally always ends the process with exit code 0,
        /// even when a step throws.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // The empty catch skips all remaining steps after the first failure, so a late
                // step such as saving settings may not run, but the process still exits.
                try
                {
                    if (Program.WindowInit != null)
                        Program.WindowInit.Close();                    

                    // The logout here saves the user's settings and records the logout event
                    // before the process ends.
                    _logout();

                    if (_notifyIcon != null)
                        _notifyIcon.Dispose();

                    // _server can already be null after a thread error or a stop; then there is
                    // nothing to stop.
                    if (_server != null)
                    {
                        _server.Stop();  
                    }

                    DataSources.Instance.CloseAllOpenedWindow();

                    DataSources.Instance.RFIDReaderWatcher.Stop();
                   
                    // Sizes are cast to int, so fractional DIPs are truncated when saved.
                    ProgramSettings.WindowSettings.Left = (int)Left;
                    ProgramSettings.WindowSettings.Top = (int)Top;
                    ProgramSettings.WindowSettings.Width = (int)this.Width;
                    ProgramSettings.WindowSettings.Height = (int)this.Height;
                    ProgramSettings.WindowSettings.State = this.WindowState;

                    // Finds the screen holding the window and saves its device name, with trailing
                    // NUL characters removed.
                    Screen screen = Screen.FromRectangle(new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height));

                    if (screen != null)
                    {                        
                        // Everything from the first '\0' on is cut off; for example
                        // "\\.\DISPLAY1\0\0" is saved as "\\.\DISPLAY1".
                        int index = screen.DeviceName.IndexOf('\0');
                        if (index > -1)
                            ProgramSettings.WindowSettings.DeviceName = screen.DeviceName.Remove(index);
                        else
                            ProgramSettings.WindowSettings.DeviceName = screen.DeviceName;
                    }
                    else
                        ProgramSettings.WindowSettings.DeviceName = "";

                    // Written before the loggers stop, so a failure writing the settings could
                    // still be logged.
                    ProgramSettings.SaveSettings();

                    Program.Logger.AddLog(LogLevel.Information, "APPLICATION CLOSED");

                    (Program.DeveloperLogger as FileLoggerThread).Stop();

                    // File loggers are stopped last, after "APPLICATION CLOSED" has been queued,
                    // so that line is still written.
                    MultiLogger ml = Program.Logger as MultiLogger;
                    foreach (ILogger item in ml)
                    {
                        if (item is FileLoggerThread)
                        {
                            (item as FileLoggerThread).Stop();
                        }
                    }
                }
                catch { }
            }
            finally
            {
                // Ends the process whatever happened above, including any foreground threads that
                // would otherwise keep it alive.
                Environment.Exit(0);
            }
        }

        #endregion

        #region Handers
        #region Menu CommandBinding
        /// <summary>
        /// The logout command reuses the menu click handler; its null arguments are never read.
        /// </summary>
        private void LogoutCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            doLogOut_OnClick(null, null);
        }

        private void CloseCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unlike CloseCommandBinding_Executed, this sets the closing flag first.
        /// </summary>
        private void ExitCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            _enableClosing = true;
            Close();
        }

        private void RegistrationCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command parameter must be an integer string naming a tab index; for example "2"
            // selects the third registration tab.
            int index = int.Parse(e.Parameter.ToString());

            _ucFormRegisztracio.tc.SelectedIndex = index;

            DataSources.Instance.ProgramStatus = ProgramStatus.Regisztracio;
        }

        private void FunctionsCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {

        }

        private void SettingsCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {

        }

        private void KimutatasCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {            
            // The parameter is an integer cast directly to KimutatasTipus, so it must match one of
            // that enum's numeric values.
            int index = int.Parse(e.Parameter.ToString());

            // The report type is selected before the status switch, so the form is ready when it
            // becomes visible.
            _ucFormKimutatas.SelectKimutatasTipus((Babilon.Display.Kimutatas.KimutatasTipus)index);            

            DataSources.Instance.ProgramStatus = ProgramStatus.Kimutatas;
        }
        #endregion

        /// <summary>
        /// Switches to the devices screen and lets the devices form handle the click itself.
        /// </summary>
        private void miDevices_Click(object sender, RoutedEventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Eszkozok;
            _ucFormDevices.MIDevices_Click(sender, e);
        }

        /// <summary>
        /// Shared by every personal group menu item; the form tells the groups apart by the
        /// sender's Tag, which AddDeviceBorder set to the group Id.
        /// </summary>
        private void miDevicesSajat_Click(object sender, RoutedEventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Eszkozok;
            _ucFormDevices.MIDevicesSajat_Click(sender, e);
        }

        private void miEszkozTelepites_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSources.Instance.ShowWindowEszkozTelepites();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miEszkozTelepites_Click", "Hiba az eszköz telepítési ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the command window for all devices on the selected devices tab, but only when
        /// every device there has the same device type; an empty or unsuitable tab does nothing.
        /// </summary>
        private void miEszkozCsoportFunkciok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TabItem ti = _ucFormDevices.tcDevices.SelectedItem as TabItem;
                if (ti == null) return;

                IDeviceInfoControl ic = ti.Content as IDeviceInfoControl;

                if (ic == null) return;

                // A copy of the tab's devices, so later changes to the tab do not alter the list
                // passed to the window.
                List<DeviceInformation> listDI = new List<DeviceInformation>(ic.ODDeviceInformation.Values);

                if (listDI.Count == 0) return;

                // The first device's type is the reference; for example types 3, 3, 5 stop at the
                // third device with a warning.
                int tipus = listDI[0].DBDevice.EszkozTipus.Id;

                foreach (DeviceInformation di in listDI)
                {
                    if (di.DBDevice.EszkozTipus.Id != tipus)
                    {
                        Program.ShowWarningMessageBox("Az eszközcsoportban vannak különböző tipusú eszközök, ezért nem lehet a csoportban levő eszközöknek egyszerre parancsot kiadni!", "Figyelmeztetés");
                        return;
                    }
                }

                // The tab header text becomes the window's title for the group.
                Babilon.Display.Windows.WindowDeviceCommand windowDeviceCommand = new Windows.WindowDeviceCommand(listDI, ti.Header.ToString());
                windowDeviceCommand.Owner = this;
                windowDeviceCommand.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                windowDeviceCommand.ShowDialog();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miEszkozCsoportFunkciok_Click", "Hiba az eszköz funkciók ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the settings window for all devices on the selected tab, which must share one
        /// device type; a type-specific window is preferred, with a generic one as fallback.
        /// </summary>
        private void miEszkozCsoportSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TabItem ti = _ucFormDevices.tcDevices.SelectedItem as TabItem;
                if (ti == null) return;

                IDeviceInfoControl ic = ti.Content as IDeviceInfoControl;

                if (ic == null) return;

                List<DeviceInformation> listDI = new List<DeviceInformation>(ic.ODDeviceInformation.Values);

                if (listDI.Count == 0) return;

                int tipus = listDI[0].DBDevice.EszkozTipus.Id;

                foreach (DeviceInformation di in listDI)
                {
                    if (di.DBDevice.EszkozTipus.Id != tipus)
                    {
                        Program.ShowWarningMessageBox("Az eszközcsoportban vannak különböző tipusú eszközök, ezért nem lehet a csoportban levő eszközök beállításait egyszerre módosítani!", "Figyelmeztetés");
                        return;
                    }
                }

                // ParserDisplay picks a type-specific settings window, or returns null when none
                // exists for this device set.
                Window window = ParserDisplay.GetWindowEszkozBeallitas(listDI);

                if (window == null)
                {
                    // Starts the settings query on a pool thread and shows a progress bar; the
                    // query stores its results in _eszkozBeallitasok and _eszkozBeallitasokPC.
                    _eszkozCsoportBeallitasokAsync(listDI);

                    // The generic window receives whatever the two settings fields hold at the
                    // moment its constructor runs.
                    window = new Windows.WindowGlobalSettings(_eszkozBeallitasok, _eszkozBeallitasokPC, ti.Header.ToString(), listDI);
                }

                // Both windows are owned by the application main window and opened modally.
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.ShowInTaskbar = false;
                window.ShowDialog();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miEszkozCsoportSettings_Click", "Hiba az eszköz beállítások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Opens the program settings dialog; the cached program settings are reloaded only when
        /// the user accepts.
        /// </summary>
        private void miProgramSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Windows.WindowProgramBeallitas windowProgramBeallitas = new Windows.WindowProgramBeallitas();
                windowProgramBeallitas.Owner = this;
                windowProgramBeallitas.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                windowProgramBeallitas.ShowInTaskbar = false;

                // ShowDialog returns a nullable bool, so comparing with true also treats a null
                // result as not accepted.
                if (windowProgramBeallitas.ShowDialog() == true)
                    DBProgramBeallitasProvider.Instance.Refresh();  
              
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miProgramSettings_Click", "Hiba a program beállítások ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Lets the logged-in user edit their own profile on a copy; only an accepted dialog
        /// changes the live user object, the user's device lists and the provider cache.
        /// </summary>
        private void miProfil_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Regisztracio.WindowEditFelhasznalo windowFelhasznalo = new Regisztracio.WindowEditFelhasznalo(true);

                // OriginalEntity is the live user and Entity a copy, so cancelling the dialog
                // leaves the live user untouched.
                windowFelhasznalo.OriginalEntity = DataSources.Instance.Felhasznalo;
                windowFelhasznalo.Entity = DataSources.Instance.Felhasznalo.Copy();

                windowFelhasznalo.Owner = Application.Current.MainWindow;
                windowFelhasznalo.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                windowFelhasznalo.ShowInTaskbar = false;

                //Ne adhasson a felhasználónak feljogositást
                windowFelhasznalo.gFelhasznaloCsoport.Visibility = Visibility.Collapsed;

                if (windowFelhasznalo.ShowDialog() == true)
                {                    
                    // The device lists are adjusted from the difference between old and new before
                    // Refresh overwrites the old values.
                    DataSources.Instance.RefreshFelhasznaloEszkozok(windowFelhasznalo.OriginalEntity, windowFelhasznalo.Entity);

                    DataSources.Instance.Felhasznalo.Refresh(windowFelhasznalo.Entity);

                    DBFelhasznaloProvider.Instance.RefreshEntity(windowFelhasznalo.Entity);
                }
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miProfil_Click", "Hiba a profil ablak megnyitásakor!");
            }
        }

        private void miKalendar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Regisztracio.WindowEditKalendar windowKalendar = new Regisztracio.WindowEditKalendar(true);

                windowKalendar.Owner = Application.Current.MainWindow;
                windowKalendar.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                windowKalendar.ShowInTaskbar = false;

                windowKalendar.ShowDialog();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miProfil_Click", "Hiba a profil ablak megnyitásakor!");
            }
        }

        private void bHibalista_Click(object sender, RoutedEventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Ertesites;
        }

        /// <summary>
        /// Edits the distributor on a copy; when accepted, the edited object replaces the stored
        /// one instead of being copied into it.
        /// </summary>
        private void miDistributor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Babilon.Display.Windows.WindowDistributor windowDistributor = new Babilon.Display.Windows.WindowDistributor();

                windowDistributor.OriginalEntity = DataSources.Instance.Disztributor;
                windowDistributor.Entity = DataSources.Instance.Disztributor.Copy();

                windowDistributor.Owner = this;

                // Unlike miProfil_Click, the reference itself is swapped, so anything still
                // holding the old distributor object keeps the old values.
                if (windowDistributor.ShowDialog() == true)
                {
                    DataSources.Instance.Disztributor = windowDistributor.Entity;
                }
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miAbout_Click", "Hiba a forgalmazó ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// The developer window is modeless and has no owner, so it stays open independently of the
        /// main window.
        /// </summary>
        private void miFejleszto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Windows.WindowFejlesztoCommand windowFejlesztoCommand = new Windows.WindowFejlesztoCommand();
                windowFejlesztoCommand.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                windowFejlesztoCommand.Show();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miFejleszto_Click", "Hiba a fejlesztői ablak megnyitásakor!");
            }
        }

        /// <summary>
        /// Toggles one log level in both the program's and the server's level lists, chosen by the
        /// menu item's name. The handler reads IsChecked as it was before this click and flips it
        /// itself at the end.
        /// </summary>
        private void miFejlesztoLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MyMenuItem mmi = sender as MyMenuItem;
                // A ticked item means the level is on now, so this click switches it off in both
                // lists.
                if (mmi.IsChecked)
                {
                    switch (mmi.Name)
                    {
                        // Each case checks Contains before Remove or Add, so a level is never
                        // added twice, and removing a level that is absent does nothing.
                        case "miFejlesztoLogInformation":
                            if (ConfigSettings.LogLevel.Contains(LogLevel.Information))
                                ConfigSettings.LogLevel.Remove(LogLevel.Information);

                            if (ConfigSettings.ServerLogLevel.Contains(LogLevel.Information))
                                ConfigSettings.ServerLogLevel.Remove(LogLevel.Information);

                            break;
                        case "miFejlesztoLogCommunication":
                            if (ConfigSettings.LogLevel.Contains(LogLevel.Communication))
                                ConfigSettings.LogLevel.Remove(LogLevel.Communication);

                            if (ConfigSettings.ServerLogLevel.Contains(LogLevel.Communication))
                                ConfigSettings.ServerLogLevel.Remove(LogLevel.Communication);
                            break;
                        case "miFejlesztoLogSql":
                            if (ConfigSettings.LogLevel.Contains(LogLevel.Sql))
                                ConfigSettings.LogLevel.Remove(LogLevel.Sql);

                            if (ConfigSettings.ServerLogLevel.Contains(LogLevel.Sql))
                                ConfigSettings.ServerLogLevel.Remove(LogLevel.Sql);
                            break;
                        case "miFejlesztoLogWarning":
                            if (ConfigSettings.LogLevel.Contains(LogLevel.Warning))
                                ConfigSettings.LogLevel.Remove(LogLevel.Warning);

                            if (ConfigSettings.ServerLogLevel.Contains(LogLevel.Warning))
                                ConfigSettings.ServerLogLevel.Remove(LogLevel.Warning);
                            break;
                        case "miFejlesztoLogError":
                            if (ConfigSettings.LogLevel.Contains(LogLevel.Error))
                                ConfigSettings.LogLevel.Remove(LogLevel.Error);

                            if (ConfigSettings.ServerLogLevel.Contains(LogLevel.Error))
                                ConfigSettings.ServerLogLevel.Remove(LogLevel.Error);

                            break;
                        case "miFejlesztoLogDebug":
                            if (ConfigSettings.LogLevel.Contains(LogLevel.Debug))
                                ConfigSettings.LogLevel.Remove(LogLevel.Debug);

                            if (ConfigSettings.ServerLogLevel.Contains(LogLevel.Debug))
                                ConfigSettings.ServerLogLevel.Remove(LogLevel.Debug);
                            break;
                    }
                }
                else
                {
                    // An unticked item means the level is off, so this click adds it to both
                    // lists.
                    switch (mmi.Name)
                    {
                        case "miFejlesztoLogInformation":
                            if (!ConfigSettings.LogLevel.Contains(LogLevel.Information))
                                ConfigSettings.LogLevel.Add(LogLevel.Information);

                            if (!ConfigSettings.ServerLogLevel.Contains(LogLevel.Information))
                                ConfigSettings.ServerLogLevel.Add(LogLevel.Information);

                            break;
                        case "miFejlesztoLogCommunication":
                            if (!ConfigSettings.LogLevel.Contains(LogLevel.Communication))
                                ConfigSettings.LogLevel.Add(LogLevel.Communication);

                            if (!ConfigSettings.ServerLogLevel.Contains(LogLevel.Communication))
                                ConfigSettings.ServerLogLevel.Add(LogLevel.Communication);

                            break;
                        case "miFejlesztoLogSql":
                            if (!ConfigSettings.LogLevel.Contains(LogLevel.Sql))
                                ConfigSettings.LogLevel.Add(LogLevel.Sql);

                            if (!ConfigSettings.ServerLogLevel.Contains(LogLevel.Sql))
                                ConfigSettings.ServerLogLevel.Add(LogLevel.Sql);

                            break;
                        case "miFejlesztoLogWarning":
                            if (!ConfigSettings.LogLevel.Contains(LogLevel.Warning))
                                ConfigSettings.LogLevel.Add(LogLevel.Warning);

                            if (!ConfigSettings.ServerLogLevel.Contains(LogLevel.Warning))
                                ConfigSettings.ServerLogLevel.Add(LogLevel.Warning);

                            break;
                        case "miFejlesztoLogError":
                            if (!ConfigSettings.LogLevel.Contains(LogLevel.Error))
                                ConfigSettings.LogLevel.Add(LogLevel.Error);

                            if (!ConfigSettings.ServerLogLevel.Contains(LogLevel.Error))
                                ConfigSettings.ServerLogLevel.Add(LogLevel.Error);

                            break;
                        case "miFejlesztoLogDebug":
                            if (!ConfigSettings.LogLevel.Contains(LogLevel.Debug))
                                ConfigSettings.LogLevel.Add(LogLevel.Debug);

                            if (!ConfigSettings.ServerLogLevel.Contains(LogLevel.Debug))
                                ConfigSettings.ServerLogLevel.Add(LogLevel.Debug);
                            break;
                    }
                }

                // The tick is flipped only after the lists have changed; an exception above leaves
                // the tick as it was.
                mmi.IsChecked = !mmi.IsChecked;
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miFejlesztoLog_Click", "Hiba a Log szint módosításakor!");
            }
        }

        /// <summary>
        /// Rewrites the third column of a semicolon-separated file in code page 1250 from a hex
        /// byte string to a decimal Int64 and writes the result to a second file; the header line
        /// passes through unchanged apart from dropped empty cells.
        /// </summary>
        private void miFejlesztoTeszt_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string fileName1 = @"c:\temp\szemelyek.csv";
                string fileName2 = @"c:\temp\szemelyek_mod.csv";

                // Code page 1250 is used for both reading and writing, so accented characters come
                // through unchanged.
                string[] arrText = File.ReadAllLines(fileName1, Encoding.GetEncoding(1250));
                List<string> listTextOut = new List<string>();

                int index = 0;
                foreach (string s in arrText)
                {
                    // A plain split on ';', so a semicolon inside a quoted cell also splits the
                    // cell.
                    string[] arrLine = s.Split(new char[] { ';' });

                    // index 0 is the header line, which is copied without conversion.
                    if (index > 0)
                    {
                        string stringhex = arrLine[2];
                        byte[] byteHex = Packets.GetByteArrayFromHexText(stringhex);

                        // Drops leading zero bytes only; zeros after the first non-zero byte are
                        // kept.
                        var notzero = new List<byte>();
                        bool bStart = false;
                        for (int i = 0; i < byteHex.Length; i++)
                        {
                            if (byteHex[i] != 0) bStart = true;

                            if (bStart) notzero.Add(byteHex[i]);
                        }

                        var bytes = notzero.ToArray();

                        // The remaining bytes are copied to the start of an 8-byte buffer and the
                        // rest filled with zeros; more than 8 bytes make BlockCopy throw, and the
                        // catch reports it.
                        byte[] new_bytes = new byte[8];

                        if (bytes.Length > 0) Buffer.BlockCopy(bytes, 0, new_bytes, 0, bytes.Length);

                        // BitConverter reads in the machine's byte order. On a little-endian
                        // machine, hex 0000000102 gives bytes 01 02, read as 0x0201 = 513.
                        long val = BitConverter.ToInt64(new_bytes, 0);

                        arrLine[2] = val.ToString();
                    }

                    // Empty cells are dropped and every kept cell gets a trailing ';'; for example
                    // "a;;b" becomes "a;b;".
                    string sout = "";
                    foreach (string item in arrLine)
                    {
                        if (!String.IsNullOrEmpty(item))
                        {
                            sout += item;
                            sout += ";";
                        }
                    }

                    listTextOut.Add(sout);
                    index++;
                }

                File.WriteAllLines(fileName2, listTextOut.ToArray(), Encoding.GetEncoding(1250));
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miFejlesztoTeszt_Click", "Hiba a teszt menü megnyitásakor!");
            }
        }

        private void miFejlesztoTeszt2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miFejlesztoTeszt_Click", "Hiba a teszt menü megnyitásakor!");
            }
        }

       
        /// <summary>
        /// Asks for a window width (default 30), reads a CSV of value counts per device, finds for
        /// each device the window of consecutive keys around its peak with the largest sum, and
        /// saves a summary CSV.
        /// </summary>
        private void _createZonaVezerloStatistics()
        {
            Window window = new Window();            
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            TextBox tb = new TextBox();
            tb.Width = 60;
            tb.Height = 24;
            tb.Margin = new Thickness(3);
            // The initial text doubles as the default: any text that does not parse as an int
            // falls back to 30.
            tb.Text = "30";

            Button b = new Button();
            b.Content = "OK";
            b.Height = 24;
            b.Width = 24;
            b.Margin = new Thickness(3);
            // OK sets DialogResult, which closes the modal window; closing it any other way still
            // continues with the text as typed.
            b.Click += ((s, ev) => window.DialogResult = true);

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(tb);
            sp.Children.Add(b);

            window.Content = sp;

            tb.Focus();

            // Blocks until the small input window closes; the value is read only afterwards.
            window.ShowDialog();

            int diff = 30;
            int val = 0;
            if (Int32.TryParse(tb.Text, out val))
                diff = val;

            OpenFileDialog theDialog = new OpenFileDialog();
            theDialog.Filter = "CSV File (.csv)|*.csv";
            theDialog.DefaultExt = ".csv";

            System.Windows.Forms.DialogResult result = theDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // The first line is the header: after the first cell, each cell is a device
                    // number, with quotes removed.
                    string[] arrTextIn = File.ReadAllLines(theDialog.FileName);

                    List<int> listEszkozSorszam = new List<int>();
                    Dictionary<int, Dictionary<int, long>> dictInterval = new Dictionary<int, Dictionary<int, long>>();

                    bool first = true;
                    // Each device number gets its own key→value map; a repeated device number
                    // makes Add throw, which the catch reports.
                    foreach (string item1 in arrTextIn[0].Split(new char[]{';'}))
                    {
                        if (first) 
                        {
                            first = false;
                        }
                        else
                        {
                            string stemp = item1.Replace("\"", "");

                            listEszkozSorszam.Add(int.Parse(stemp));
                            dictInterval.Add(int.Parse(stemp), new Dictionary<int, long>());
                        }                        
                    }
                    


                    // Each data line starts with the key in its first cell, followed by one value
                    // per device in header order.
                    for(int index = 1; index < arrTextIn.Length; index++)
                    {
                        string item = arrTextIn[index];
                        
                        string[] arrS = item.Split(new char[]{';'});
                        // j holds the key of the current line, set by the first cell; cell ii
                        // belongs to the device at header position ii − 1.
                        for (int j = 0, ii = 0; ii < arrS.Length; ii++)
                        {
                            string tempS = arrS[ii].Replace("\"", "");
                            
                            if (ii == 0) 
                                j = int.Parse(tempS);
                            else
                            {
                                // A key that appears on two lines makes Add throw, and so does a
                                // line with more cells than the header has devices.
                                dictInterval[listEszkozSorszam[ii-1]].Add(j, long.Parse(tempS));
                            }
                        }
                    }


                    long max = 0;

                    StringBuilder sb = new StringBuilder();

                    sb.AppendLine("Gyári szám; Összes mért érték;Alsó küszöb;Felső küszöb;Detektált tartományban az értékek összege;Százalék az összeshez viszonyítva");

                    // For each device: total of all values, key of the largest value, then the
                    // best window sum around it.
                    foreach(var item in dictInterval)
                    {
                        int jmax = 0;
                        max = 0;

                        long siman = 0;

                        long maxsum = 0;
                        int minindex = 0;
                        int maxindex = 0;

                        // Strict > keeps the first key with the largest value when several are
                        // equal, in the map's enumeration order.
                        foreach(var item2 in item.Value)
                        {                            
                            if (item2.Value > max)
                            {
                                jmax = item2.Key;
                                max = item2.Value;
                            }

                            siman += item2.Value;
                        }

                        // Tries diff window starts from jmax − diff to jmax − 1. With diff 30 and
                        // jmax 100 the starts are 70 to 99, so the sums cover keys 70–99 up to
                        // 99–128.
                        for (int j = 0; j < diff; j++)
                        {
                            int start = 0;
                            // Starts that would be 0 or below are clamped to 0; with jmax 10 and
                            // diff 30 every start is 0, so the same window is summed 30 times.
                            if (jmax - (diff - j) > 0) start = jmax - (diff - j);

                            long actsum = 0;

                            // Keys absent from the data count as 0.
                            for (int k = 0; k < diff; k++)
                            {
                                if (item.Value.ContainsKey(start + k))
                                {
                                    actsum += item.Value[start + k]; 
                                }
                            }

                            // Strict > keeps the earliest start among windows with the same sum.
                            if (actsum > maxsum)
                            {
                                maxsum = actsum;
                                minindex = start;
                                maxindex = start + diff;
                            }

                        }

                        // The upper bound printed is start + diff, one past the last key summed;
                        // the percentage is the best window's share of all values, for example 600
                        // of 800 gives 75%.
                        sb.AppendLine(String.Format("{0};{1};{2};{3};{4};{5}%", item.Key, siman, minindex, maxindex, maxsum, ((double)maxsum / (double)siman) * 100));
                    }



                    // The summary goes to the shared CSV export helper, which handles saving it to
                    // a file.
                    Utils.Utils.exportCSV_SaveFile(sb.ToString());
                }
                catch (Exception exp)
                {
                    Program.LogExceptionAndMessageBox(exp, "miFejlesztoTeszt_Click", "Hiba a csv file megnyitásakor! ");
                }
            }
 
        }

        private void miFejlesztoTesztReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miFejlesztoTesztReport_Click", "Hiba a riport teszt menü megnyitásakor!");
            }
                    
        }

        /// <summary>
        /// Sets the window size from the menu item's Tag, written as "width,height", for example
        /// "1280,720".
        /// </summary>
        private void miFejlesztoSetWindowSize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WindowState = WindowState.Normal;
                // The window is made Normal first, because Width and Height do not show while it
                // is maximized.
                string tag = ((MenuItem)sender).Tag.ToString();

                string[] sizes = tag.Split(new char[]{','});

                // double.Parse uses the current culture (hu-HU here); since the Tag is split on
                // commas, each part must be a whole number without a decimal part.
                this.Width = double.Parse(sizes[0]);
                this.Height = double.Parse(sizes[1]);
            }
            catch(Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miFejlesztoSetWindowSize_Click", "Hiba az ablak méret beállításakor!");               
            }
        }

        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TalsaTix.WPF.Windows.WindowAbout windowAbout = new TalsaTix.WPF.Windows.WindowAbout(this);
                windowAbout.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                windowAbout.ShowDialog();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miAbout_Click", "Hiba a névjegy ablak megnyitásakor!");               
            }
        }

        /// <summary>
        /// Sends the developer log as an error report only if that file exists; the mail subject
        /// carries the current user's description.
        /// </summary>
        private void miHibajelentesKuldese_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file checked is the one the developer logger from _initLogger writes, so a
                // missing file means no report has been logged yet.
                if (File.Exists(Program.HibajelentesFilePath))
                {
                    if (Program.SendHibaEmail(String.Format("Babilon hibajelentés! Felhasználó: {0}", DataSources.Instance.Felhasznalo.ToStringAll())))
                    {
                        Program.ShowInformationMessageBox("Hibajelentés elküldve a fejlesztőnek!");
                    }
                    else Program.ShowErrorMessageBox("Hibajelentés küldése sikertelen!");
                }
                else Program.ShowInformationMessageBox("Nincsenek hibák!");
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miHibajelentesKuldese_Click", "Hiba a hibajelentés küldésekor!");
            }
        }

        /// <summary>
        /// Imports people and cards from a semicolon CSV in code page 1250. It checks the header
        /// and every data row, stops at the first invalid row with a message, warns about repeated
        /// names or cards, and shows the rows in the import window.
        /// </summary>
        private void miImportVendegKartya_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog theDialog = new OpenFileDialog();
                theDialog.Filter = "CSV File (.csv)|*.csv";
                theDialog.DefaultExt = ".csv";

                System.Windows.Forms.DialogResult result = theDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        //Getting data from csv file
                        string[] arrText = File.ReadAllLines(theDialog.FileName, Encoding.GetEncoding(1250));

                        // One header line plus at least one data line is required.
                        if (arrText.Length < 2)
                        {
                            Program.ShowWarningMessageBox("Nincs importálandó adat!", "Figyelmeztetés");
                            return;
                        }

                        // All double quotes are removed before splitting, so quoting cannot
                        // protect a semicolon inside a cell.
                        string sHeader = arrText[0];
                        sHeader = sHeader.Replace("\"", "");

                        // Header cells from index 4 on are free property names; each must be at
                        // most 100 characters long and unique, and a violation stops the import.
                        List<string> listTulajdonsag = new List<string>();
                        string[] arrHeader = sHeader.Split(new char[]{';'});

                        //4. indextől kezdődően vannak csak a tulajdonságok
                        for(int i = 4; i < arrHeader.Length; i++)
                        {
                            string s = arrHeader[i];

                            // Longer names are rejected before they reach the property list or the
                            // grid columns.
                            if (s.Length > 100)
                            {
                                Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A ({0}) tulajdonság név túl hosszú!\nLegfeljebb 100 karakter engedélyezett!", s));
                                return;
                            }

                            if (listTulajdonsag.Contains(s))
                            {
                                Program.ShowWarningMessageBox(String.Format("A {0} tulajdonság többször szerepel a fejlécben!", s), "Figyelmeztetés");
                                return;
                            }

                            listTulajdonsag.Add(s);
                        }

                        List<DBImportVendegKartya> listImport = new List<DBImportVendegKartya>();

                        Dictionary<string, int> szemelyDict = new Dictionary<string, int>();
                        Dictionary<string, int> kartyaDict = new Dictionary<string, int>();

                        // row counts valid data rows from 1; it rises only when a row has been
                        // accepted, so messages give the data row number, not the file line.
                        int row = 1;
                        for (int index = 1; index < arrText.Length; index++)
                        {
                            string s = arrText[index];
                            s = s.Replace("\"", "");

                            string[] arrLine = s.Split(new char[] { ';' });

                            // Cells 0–3 are name, group, card number and card standard, all
                            // required; anything from cell 4 on is a property value.
                            if (arrLine.Length >= 4)
                            {
                                DBImportVendegKartya importVendegKartya = new DBImportVendegKartya();

                                if (String.IsNullOrEmpty(arrLine[0]))
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellája ({2}) üres!", row, 1, arrLine[0]));
                                    return;
                                }
                                else importVendegKartya.VendegNev = arrLine[0];

                                if (String.IsNullOrEmpty(arrLine[1]))
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellája ({2}) üres!", row, 2, arrLine[1]));
                                    return;
                                }
                                else importVendegKartya.VendegCsoportNev = arrLine[1];

                                long lSzam = 0;
                                // The card number must parse as a 64-bit signed integer, or the
                                // import stops.
                                if (!Int64.TryParse(arrLine[2], out lSzam))
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellája ({2}) nem felel meg egy 8 byte-os előjeles számnak!", row, 3, arrLine[2]));
                                    return;
                                }

                                // Allowed range is 1 to 72057594037927935 inclusive, so 0 and
                                // negative numbers are rejected.
                                if (lSzam < 1 || lSzam > 72057594037927935)
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellája ({2}) 1 és 72057594037927935 közötti számnak kell lennie!", row, 3, arrLine[2]));
                                    return;
                                }
                                else importVendegKartya.Szam = lSzam;

                                int iSzabvany = 0;
                                if (!Int32.TryParse(arrLine[3], out iSzabvany))
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellája ({2}) nem felel meg egy 4 byte-os előjeles számnak!", row, 4, arrLine[3]));
                                    return;
                                }

                                // Only the four card types defined on DBKartya are accepted; the
                                // message lists their numeric codes.
                                if (iSzabvany != DBKartya.KHZ125.Tipus && iSzabvany != DBKartya.MIFARE.Tipus && iSzabvany != DBKartya.TIRIS.Tipus && iSzabvany != DBKartya.PIN.Tipus)
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellája ({2}) nem egy megfelelő kártya szabvány!\nMegfelelő kártyaszabványok: \nKHZ125: {3}\nMifare: {4}\nTiris: {5}\nPIN: {6}", row, 4, iSzabvany, DBKartya.KHZ125.Tipus, DBKartya.MIFARE.Tipus, DBKartya.TIRIS.Tipus, DBKartya.PIN.Tipus));
                                    return;
                                }
                                else importVendegKartya.Szabvany = iSzabvany;

                                // Sorszam receives the current row number, then row moves on to
                                // the next valid row.
                                importVendegKartya.Sorszam = row++;

                                // Each value is at most 248 characters long. Values are kept by
                                // position; a row with more cells than the header has property
                                // names keeps the extra values without a column to show them.
                                for (int i = 4; i < arrLine.Length; i++)
                                {
                                    string sParameterErtek = arrLine[i];

                                    if (sParameterErtek.Length > 248)
                                    {
                                        Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellájában található érték ({2}) túl hosszú!\nLegfeljebb 248 karakter engedélyezett!", importVendegKartya.Sorszam, i + 1, sParameterErtek));
                                        return;
                                    }

                                    importVendegKartya.ListTulajdonsag.Add(sParameterErtek);
                                }

                                listImport.Add(importVendegKartya);

                                // The counts only drive the duplicate warnings below; repeated
                                // names or cards are still imported.
                                if (szemelyDict.ContainsKey(importVendegKartya.VendegNev)) szemelyDict[importVendegKartya.VendegNev]++;
                                else szemelyDict.Add(importVendegKartya.VendegNev, 1);

                                // A card counts as repeated only when both number and standard
                                // match, for example "12345;2" seen twice.
                                string sKey = String.Format("{0};{1}", importVendegKartya.Szam, importVendegKartya.Szabvany);

                                if (kartyaDict.ContainsKey(sKey)) kartyaDict[sKey]++;
                                else kartyaDict.Add(sKey, 1);
                            }
                            else
                            {
                                Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor nem áll legalább 4 cellából! Cellák száma: {1}", row, arrLine.Length));
                                return;
                            }
                        }

                        StringBuilder sb = new StringBuilder();

                        // Collects one warning line for every name or card seen more than once;
                        // the warning does not stop the import.
                        foreach (var item in szemelyDict)
                        {
                            if (item.Value > 1)
                                sb.AppendLine(String.Format("A(z) '{0}' személynév '{1}' alkalommal is szerepel!", item.Key, item.Value));                            
                        }

                        foreach (var item in kartyaDict)
                        {
                            if (item.Value > 1)
                            {
                                string[] arrTemp = item.Key.Split(new char[] { ';' });
                                sb.AppendLine(String.Format("A(z) '{0}' kártyaszám '{1}' szabvánnyal '{2}' alkalmommal is szerepel!", arrTemp[0], arrTemp[1], item.Value));                                
                            }
                        }

                        // The warning box is shown only when at least one duplicate was found.
                        string sMessage = sb.ToString();
                        if (!String.IsNullOrEmpty(sMessage))
                        {
                            Program.ShowWarningMessageBox(sMessage, "Figyelmeztetés");
                        }

                        Windows.WindowImportVendegKartya windowTemplate = new Windows.WindowImportVendegKartya();
                        windowTemplate.Owner = Application.Current.MainWindow;
                        windowTemplate.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                        // Starts from the fixed import columns and adds one column per property
                        // name, bound by position to ListTulajdonsag.
                        Dictionary<string, ColumnHeaderItem> dictColumnHeader = DictColumnHeaderItem.DBImportVendegKartyaListColumnHeaderItem();

                        int iIndex = 0;
                        foreach (string s in listTulajdonsag)
                        {
                            // iIndex rises for every property name, so the binding index matches
                            // the value position even if a column is skipped below.
                            ColumnHeaderItem cha = new ColumnHeaderItem(s, "", String.Format("ListTulajdonsag[{0}]", iIndex++));

                            // A property name equal to the Nev of an existing column is not added,
                            // so that property gets no column of its own.
                            if (!dictColumnHeader.ContainsKey(cha.Nev))
                            dictColumnHeader.Add(cha.Nev, cha);
                        }

                        windowTemplate.ucImportVendegKartya.ucGV.ListColumnHeaderItem = dictColumnHeader;
                        windowTemplate.ucImportVendegKartya.ucGV.OCEntities = new ObservableCollection<TalsaTix.Interfaces.ICSV>(listImport);
                        windowTemplate.ListTulajdonsag = listTulajdonsag;

                        windowTemplate.ShowDialog();

                        Program.Logger.AddLog(LogLevel.Debug, "CSV megnyitás sikeres");
                    }
                    catch (Exception exp)
                    {
                        Program.LogExceptionAndMessageBox(exp, "miImportVendegKartya_Click", "Hiba a csv file megnyitásakor! ");
                    }
                }
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miImportVendegKartya_Click", "Hiba a személy és kártya adatok importáló ablakban!");
            }
        }

        /// <summary>
        /// Imports people and cards from a fixed-layout CSV with two header lines and at least 23
        /// cells per row. Rows with an empty card cell or a non-numeric first cell are skipped with
        /// a message, while too-short rows or too-long values stop the import.
        /// </summary>
        private void miImportVendegKartyaSTP_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog theDialog = new OpenFileDialog();
                theDialog.Filter = "CSV File (.csv)|*.csv";
                theDialog.DefaultExt = ".csv";

                System.Windows.Forms.DialogResult result = theDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        //Getting data from csv file
                        string[] arrText = File.ReadAllLines(theDialog.FileName, Encoding.GetEncoding(1250));

                        // Two header lines plus at least one data line are required.
                        if (arrText.Length < 3)
                        {
                            Program.ShowWarningMessageBox("Nincs importálandó adat!", "Figyelmeztetés");
                            return;
                        }

                        // Fixed property names, in the same order as the cell indexes in indexTomb
                        // below, which they label in the grid.
                        List<string> listTulajdonsag = new List<string>() 
                        {  
                            "Törzsszám", 
                            "Munkaviszony kezdete",
                            "Munkaviszony vége",
                            "Foglalkoztató",
                            "Beosztás",
                            "Telefonszám",
                            "Igazolványszám",
                            "Születési hely",
                            "Születési idő",
                            "Kártya kód",
                            "Kártya csoport"
                        };
                        
                        List<DBImportVendegKartya> listImport = new List<DBImportVendegKartya>();

                        Dictionary<string, int> szemelyDict = new Dictionary<string, int>();
                        Dictionary<string, int> kartyaDict = new Dictionary<string, int>();

                        int row = 1;
                        // Data starts on the third line, index 2.
                        for (int index = 2; index < arrText.Length; index++)
                        {
                            string s = arrText[index];
                            s = s.Replace("\"", "");

                            string[] arrLine = s.Split(new char[] { ';' });
                            // row is raised before checks, so the first data line is reported as
                            // row 2 and skipped rows still count.
                            row++;

                            // Layout used: cell 1 name, cell 7 group, cell 19 card number in hex,
                            // cell 0 serial number; the cells listed in indexTomb become
                            // properties.
                            if (arrLine.Length >= 23)
                            {
                                DBImportVendegKartya importVendegKartya = new DBImportVendegKartya();
                                
                                importVendegKartya.VendegNev = arrLine[1];
                                importVendegKartya.VendegCsoportNev = arrLine[7];                              

                                //Long hexából

                                long tempszam = 0;
                                // The card cell is read as hexadecimal; for example "FF" gives
                                // 255. Text that is not hex makes Convert throw, and the outer
                                // catch ends the whole import.
                                if (!String.IsNullOrEmpty(arrLine[19]))
                                    tempszam = Convert.ToInt64(arrLine[19], 16);
                                else
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellájában található érték ({2}) nem megfelelő kártyaszám!", row, 20, arrLine[19]));
                                    // An empty card cell skips only this row; the import goes on
                                    // with the next one.
                                    continue;
                                }

                                importVendegKartya.Szam = tempszam;                               

                                // Cell indexes of the property values, one for each name in
                                // listTulajdonsag and in the same order.
                                List<int> indexTomb = new List<int>()
                                {
                                    0,
                                    2,
                                    3,
                                    5,
                                    9,
                                    11,
                                    13,
                                    14,
                                    15,
                                    18,
                                    20
                                };


                                // A value longer than 248 characters stops the whole import,
                                // unlike the skip-row cases.
                                foreach(int i in indexTomb)
                                {
                                    string sParameterErtek = arrLine[i];

                                    if (sParameterErtek.Length > 248)
                                    {
                                        Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellájában található érték ({2}) túl hosszú!\nLegfeljebb 248 karakter engedélyezett!", row, i, sParameterErtek));
                                        return;
                                    }

                                    importVendegKartya.ListTulajdonsag.Add(sParameterErtek);
                                }

                                // Every row in this format is imported as a MIFARE card.
                                importVendegKartya.Szabvany = DBKartya.MIFARE.Tipus;

                                int parseOut = int.MinValue;

                                // The serial number comes from cell 0, which is also stored as the
                                // first property value.
                                if (Int32.TryParse(arrLine[0], out parseOut))
                                {
                                    importVendegKartya.Sorszam = parseOut;
                                }
                                else
                                {
                                    Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor {1}. cellájában található érték ({2}) nem konvertálható számmá!", row, 1, arrLine[0]));
                                    // Skips the row after the message; the properties already
                                    // collected for it are dropped with it.
                                    continue;                                  
                                }

                                listImport.Add(importVendegKartya);

                                if (szemelyDict.ContainsKey(importVendegKartya.VendegNev)) szemelyDict[importVendegKartya.VendegNev]++;
                                else szemelyDict.Add(importVendegKartya.VendegNev, 1);

                                string sKey = String.Format("{0};{1}", importVendegKartya.Szam, importVendegKartya.Szabvany);

                                if (kartyaDict.ContainsKey(sKey)) kartyaDict[sKey]++;
                                else kartyaDict.Add(sKey, 1);
                            }
                            else
                            {
                                // A row with fewer than 23 cells stops the whole import.
                                Program.LogExceptionAndMessageBox(null, "Személy és Kártya adatok importálása", String.Format("A {0}. sor nem áll legalább 23 cellából! Cellák száma: {1}", row, arrLine.Length));
                                return;
                            }
                        }

                        StringBuilder sb = new StringBuilder();

                        foreach (var item in szemelyDict)
                        {
                            if (item.Value > 1)
                                sb.AppendLine(String.Format("A(z) '{0}' személynév '{1}' alkalommal is szerepel!", item.Key, item.Value));
                        }

                        foreach (var item in kartyaDict)
                        {
                            if (item.Value > 1)
                            {
                                string[] arrTemp = item.Key.Split(new char[] { ';' });
                                sb.AppendLine(String.Format("A(z) '{0}' kártyaszám '{1}' szabvánnyal '{2}' alkalmommal is szerepel!", arrTemp[0], arrTemp[1], item.Value));
                            }
                        }

                        string sMessage = sb.ToString();
                        if (!String.IsNullOrEmpty(sMessage))
                        {
                            Program.ShowWarningMessageBox(sMessage, "Figyelmeztetés");
                        }

                        // The preview window gets the fixed columns plus one column per fixed
                        // property name, as in miImportVendegKartya_Click.
                        Windows.WindowImportVendegKartyaSTP windowTemplate = new Windows.WindowImportVendegKartyaSTP();
                        windowTemplate.Owner = Application.Current.MainWindow;
                        windowTemplate.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        
                        Dictionary<string, ColumnHeaderItem> dictColumnHeader = DictColumnHeaderItem.DBImportVendegKartyaListColumnHeaderItem();

                        int iIndex = 0;
                        foreach (string s in listTulajdonsag)
                        {
                            ColumnHeaderItem cha = new ColumnHeaderItem(s, "", String.Format("ListTulajdonsag[{0}]", iIndex++));

                            if (!dictColumnHeader.ContainsKey(cha.Nev))
                                dictColumnHeader.Add(cha.Nev, cha);
                        }

                        windowTemplate.ucImportVendegKartya.ucGV.ListColumnHeaderItem = dictColumnHeader;
                        windowTemplate.ucImportVendegKartya.ucGV.OCEntities = new ObservableCollection<TalsaTix.Interfaces.ICSV>(listImport);
                        windowTemplate.ListTulajdonsag = listTulajdonsag;

                        windowTemplate.ShowDialog();

                        Program.Logger.AddLog(LogLevel.Debug, "CSV megnyitás sikeres");
                    }
                    catch (Exception exp)
                    {
                        Program.LogExceptionAndMessageBox(exp, "miImportVendegKartya_Click", "Hiba a csv file megnyitásakor! ");
                    }
                }
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miImportVendegKartya_Click", "Hiba a személy és kártya adatok importáló ablakban!");
            }
        }

        /// <summary>
        /// Opens the person and card export window modally, owned by the main window.
        /// </summary>
        private void miExportVendegKartya_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Elvelor.Display.Windows.WindowExportVendegKartya windowTemplate = new Elvelor.Display.Windows.WindowExportVendegKartya();
                windowTemplate.Owner = Application.Current.MainWindow;
                windowTemplate.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                windowTemplate.ShowDialog();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miExportVendegKartya_Click", "Hiba a személy és kártya adatok exportálásakor!");
            }
        }

        /// <summary>
        /// Opens the Tablo window with its saved settings.
        /// </summary>
        private void miTabloOpen_Click(object sender, RoutedEventArgs e)
        { 
            try
            {
                DataSources.Instance.ShowTablo();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTablo_Click", "Hiba a Tabló ablak megnyitásakor! ");
            }
        }

        /// <summary>
        /// Resets the Tablo window's saved position settings before opening it, so it opens in its
        /// default place.
        /// </summary>
        private void miTabloNormal_Click(object sender, RoutedEventArgs e)
        { 
            try
            {
                // Init resets the stored settings that ShowTablo then reads.
                DBFelhasznaloBeallitasok.SettingsWindowTablo.SettingsWindow.Init();
                DataSources.Instance.ShowTablo();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTabloNormal_Click", "Hiba a Tabló ablak megnyitásakor! ");
            }
        }

        /// <summary>
        /// Opens the Tablo window maximized on a screen other than the primary, if one exists.
        /// </summary>
        private void miTabloSecondScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With a single screen the user is warned and nothing else changes.
                if (Screen.AllScreens.Count() < 2)
                {                    
                    Program.ShowWarningMessageBox("Nincs másodlagos monitor csatlakoztatva a számítógéphez!", "Figyelmeztetés");
                    return;
                }

                // ss starts as the primary screen's name and becomes the name of the last
                // non-primary screen in AllScreens; with screens 1, 2 and 3 and screen 1 primary,
                // screen 3 is chosen.
                string s = Screen.PrimaryScreen.DeviceName;
                string ss = s;

                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.DeviceName != s)
                    {
                        ss = screen.DeviceName;
                    }
                }

                // The choice is written into the stored Tablo settings, so it also applies to
                // later plain openings.
                DBFelhasznaloBeallitasok.SettingsWindowTablo.SettingsWindow.DeviceName = ss;
                DBFelhasznaloBeallitasok.SettingsWindowTablo.SettingsWindow.State = WindowState.Maximized;
                DataSources.Instance.ShowTablo();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTabloSecondScreen_Click", "Hiba a Tabló ablak második monitoron történő megnyitásakor! ");
            }
        }

        /// <summary>
        /// Opens the parking Tablo editor modally with its stored settings.
        /// </summary>
        private void miTabloParkoloEdit_Click(object sender, RoutedEventArgs e)
        { 
            try
            {
                Babilon.Display.Windows.WindowEditTabloParkolo windowEditTabloParkolo = new Babilon.Display.Windows.WindowEditTabloParkolo(DBFelhasznaloBeallitasok.SettingsWindowEditTabloParkolo);
                windowEditTabloParkolo.ShowDialog();

            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTabloParkoloEdit_Click", "Hiba a Parkoló tabló szerkesztő ablak megnyitásakor! ");
            }
        }

        /// <summary>
        /// Opens the parking Tablo window with its saved settings.
        /// </summary>
        private void miTabloParkoloOpen_Click(object sender, RoutedEventArgs e)
        { 
            try
            {                
                DataSources.Instance.ShowTabloParkolo();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTabloParkoloOpen_Click", "Hiba a Parkoló tabló ablak megnyitásakor! ");
            }
        }

        /// <summary>
        /// Resets the parking Tablo's stored settings before opening it, like miTabloNormal_Click.
        /// </summary>
        private void miTabloParkoloNormal_Click(object sender, RoutedEventArgs e)
        { 
            try
            {
                DBFelhasznaloBeallitasok.SettingsWindowTabloParkolo.Init();
                DataSources.Instance.ShowTabloParkolo();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTabloParkoloNormal_Click", "Hiba a Parkoló tabló ablak megnyitásakor! ");
            }
        }

        /// <summary>
        /// Same screen choice as miTabloSecondScreen_Click, applied to the parking Tablo's
        /// settings.
        /// </summary>
        private void miTabloParkoloSecondScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Screen.AllScreens.Count() < 2)
                {                    
                    Program.ShowWarningMessageBox("Nincs másodlagos monitor csatlakoztatva a számítógéphez!", "Figyelmeztetés");
                    return;
                }

                string s = Screen.PrimaryScreen.DeviceName;
                string ss = s;

                // The last non-primary screen in AllScreens wins.
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.DeviceName != s)
                    {
                        ss = screen.DeviceName;
                    }
                }

                DBFelhasznaloBeallitasok.SettingsWindowTabloParkolo.DeviceName = ss;
                DBFelhasznaloBeallitasok.SettingsWindowTabloParkolo.State = WindowState.Maximized;
                DataSources.Instance.ShowTabloParkolo();
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "miTabloParkoloSecondScreen_Click", "Hiba a Parkoló tabló ablak második monitoron történő megnyitásakor! ");
            }
        }

        /// <summary>
        /// Closes the current screen by returning to the status on top of ProgramStatusStack; one
        /// more entry is then removed if the stack is not empty.
        /// </summary>
        private void MainControlClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pop on an empty stack throws InvalidOperationException, which the catch only
                // logs, leaving the status as it was.
                DataSources.Instance.ProgramStatus = DataSources.Instance.ProgramStatusStack.Pop();

                // The extra Pop drops one more entry, if any, after the status has been set.
                if (DataSources.Instance.ProgramStatusStack.Count > 0)
                    DataSources.Instance.ProgramStatusStack.Pop();

            }
            catch (Exception exp)
            {
                Program.LogException(exp, "MainControlClose_Click", "Hiba a control bezárásakor!");
            }
        }        
        #endregion
        
        #region Virtualis Eszkozok

        /// <summary>
        /// Goes back to the start screen.
        /// </summary>
        private void bHome_Click(object sender, RoutedEventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Kezdo;
        }

        /// <summary>
        /// Scrolls the virtual device strip by 160 DIPs per click, 20 more than the 140 width of
        /// each button.
        /// </summary>
        private void bScrollLeft_Click(object sender, RoutedEventArgs e)
        {
            svVirtaulisEszkozok.ScrollToHorizontalOffset(svVirtaulisEszkozok.HorizontalOffset - 160);
        }

        private void bScrollRight_Click(object sender, RoutedEventArgs e)
        {
            svVirtaulisEszkozok.ScrollToHorizontalOffset(svVirtaulisEszkozok.HorizontalOffset + 160);
        }

        #endregion

        #region Kezdőlap

        /// <summary>
        /// Toggles the quick menu header; the current visibility of gHeader decides which way.
        /// </summary>
        private void bCollapseHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gHeader.Visibility == Visibility.Visible)
                {
                    _hideGyorsMenu();
                }
                else
                {
                    _showGyorsMenu();
                }
            }
            catch (Exception exp)
            {
                Program.LogException(exp, "bCollapseHeader_Click", "Hiba a fejléc sor megjelenítő gomb eseményében");
            }
        }

        /// <summary>
        /// Shows the header, swaps the button template and tooltip, and records the open state in
        /// the user's UI settings.
        /// </summary>
        private void _showGyorsMenu()
        {
            gHeader.Visibility = Visibility.Visible;
            bShowHideHeader.ToolTip = "Gyors menü elrejtése";
            bShowHideHeader.Template = (ControlTemplate)FindResource("HideMenuTemplate");

            // The stored flag is what _loginBase reads to restore the header at the next login;
            // _logout saves it with the user's settings.
            DBFelhasznaloBeallitasok.SettingsUI.IsGyorsMenuOpened = true;
        }

        /// <summary>
        /// Hides the header, swaps the button template and tooltip, and records the closed state,
        /// the counterpart of _showGyorsMenu.
        /// </summary>
        private void _hideGyorsMenu()
        {
            gHeader.Visibility = Visibility.Collapsed;
            bShowHideHeader.ToolTip = "Gyors menü megjelenítése";
            bShowHideHeader.Template = (ControlTemplate)FindResource("ShowMenuTemplate");

            DBFelhasznaloBeallitasok.SettingsUI.IsGyorsMenuOpened = false;
        }

        #endregion

        #region Device

        /// <summary>
        /// Starts the group settings query on a pool thread and opens a progress bar; the callback
        /// later closes the bar and reports any error.
        /// </summary>
        private void _eszkozCsoportBeallitasokAsync(List<DeviceInformation> listDI)
        {
            try
            {
                // The delegate is passed as the async state, so the callback can call EndInvoke on
                // the same instance.
                AsyncEszkozCsoportBeallitasokDelegate asyncEszkozCsoportBeallitasokDelegate = new AsyncEszkozCsoportBeallitasokDelegate(_eszkozCsoportBeallitasokLekerdezes);
                // BeginInvoke on a delegate is asynchronous delegate invocation of the .NET
                // Framework; the query runs on a thread-pool thread and the callback runs on that
                // thread too.
                asyncEszkozCsoportBeallitasokDelegate.BeginInvoke(listDI, new AsyncCallback(_eszkozCsoportBeallitasokCallbackMethod), asyncEszkozCsoportBeallitasokDelegate);

                // The progress bar opens after the query has been started, so a very fast query
                // may finish before the bar is shown.
                Program.ShowProgressBar("Eszköz beállítások lekérdezése...", 100, false, "Kérem várjon");
            }
            catch (Exception exp)
            {
                Program.LogExceptionAndMessageBox(exp, "_initDataAsync", "Hiba az eszköz beállítások lekérdezésekor!");
            }
        }

        /// <summary>
        /// Runs on the pool thread when the query ends and uses Send to finish on the UI thread:
        /// EndInvoke there rethrows any exception from the query, and the progress bar is closed in
        /// every case.
        /// </summary>
        private void _eszkozCsoportBeallitasokCallbackMethod(IAsyncResult ar)
        {
            SendOrPostCallback _callback = delegate(object o)
            {
                try
                {
                    IAsyncResult ar0 = (IAsyncResult)o;
                    AsyncEszkozCsoportBeallitasokDelegate ad = (AsyncEszkozCsoportBeallitasokDelegate)ar0.AsyncState;
                    // EndInvoke is where a failure in _eszkozCsoportBeallitasokLekerdezes shows
                    // up, so this catch reports query errors.
                    ad.EndInvoke(ar0);
                }
                catch (Exception exp)
                {
                    Program.LogExceptionAndMessageBox(exp, "_eszkozCsoportBeallitasokCallbackMethod", "Hiba az eszköz beállítások lekérdezésekor! ");
                }
                finally
                {
                    // In finally, so the progress bar closes whether the query succeeded or
                    // failed.
                    Program.CloseProgressBar();
                }
            };

            // Send makes the pool thread wait until the UI thread has handled the result.
            Context.Send(_callback, ar);
        }

        /// <summary>
        /// Runs on a pool thread: collects the database devices of the given list and asks the two
        /// repositories for their combined settings, storing both results in the window's fields.
        /// </summary>
        private void _eszkozCsoportBeallitasokLekerdezes(List<DeviceInformation> listDI)
        {
            List<DBDevice> listDev = new List<DBDevice>();

            foreach (DeviceInformation di in listDI)
            {
                listDev.Add(di.DBDevice);
            }

            // The two queries run one after the other; an exception from the first means the
            // second does not run, and EndInvoke rethrows it in the callback.
            _eszkozBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo()).EszkozCsoportBeallitasokLekerdezes(listDev);
            _eszkozBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo()).EszkozCsoportBeallitasokPCLekerdezes(listDev);
        }

        #endregion

        #region SPIEvents

        /// <summary>
        /// Shows the devices screen with the "all devices" border selected, as after login.
        /// </summary>
        private void spiEszkozok_Click(object sender, EventArgs e)
        {
            // The border is selected before the status switch, so the full list is ready when the
            // screen appears.
            _ucFormDevices.border_PreviewMouseLeftButtonDown(_ucFormDevices.bOsszes, null);
            DataSources.Instance.ProgramStatus = ProgramStatus.Eszkozok;
        }

        /// <summary>
        /// Each of these quick-menu handlers only switches ProgramStatus; the screen for that
        /// status is shown elsewhere.
        /// </summary>
        private void spiRegisztracio_Click(object sender, EventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Regisztracio;
        }

        private void spiKimutatas_Click(object sender, EventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Kimutatas;
        }

        private void spiArchivum_Click(object sender, EventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Archivum;
        }

        private void spiHibalista_Click(object sender, EventArgs e)
        {
            DataSources.Instance.ProgramStatus = ProgramStatus.Ertesites;
        }

        #endregion
    }
}
