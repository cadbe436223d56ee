/*
 * Runs the server's main window, which lives mostly in the tray. At startup it loads settings and
 * device state from the database. The Load handler then starts a display socket, an SMS modem
 * server, e-mail and UDP senders, a web server process, a one-second timer and a background
 * thread. That thread polls per-table version numbers. When one rises, it loads the changed rows
 * and passes them with SynchronizationContext.Send to the UI thread, which pushes them to the
 * devices of every channel server. The timer forwards device information and queued packets to
 * display clients, tracks serial ports and raises offline notices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalsaTix.Log;
using System.IO;
using TalsaTix.Communications;
using System.Threading;
using System.Globalization;
using System.IO.Ports;
using System.Net;
using System.Diagnostics;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.Collections;
using Babilon.Szerver.Providers;
using TalsaTix.Devices;


namespace Babilon.Szerver
{
    /// <summary>
    /// The form is both the UI and the coordinator. Its fields are written from the UI thread, from
    /// the database-watcher thread and from FileSystemWatcher callbacks. Work started by server
    /// threads is marshalled back through _context before it touches channel servers or devices.
    /// </summary>
    public class FormSzerver : Form
    {

        #region Mezők

        /// <summary>
        /// _dm is opened in _connectToDatabase and used on the UI thread during _init and by
        /// _repoErtesites in the timer's offline checks. The watcher thread opens its own _dmThread
        /// and does not share this one.
        /// </summary>
        private DM _dm;
        private DM _dmThread;
        /// <summary>
        /// Holds the table versions already applied. _tablaVerzioFrissites compares it with the
        /// database row and raises each field only after the matching load, so a load that throws
        /// leaves its field low and the next poll loads it again.
        /// </summary>
        private DBTablaVerzio _tablaVerzio;
        /// <summary>
        /// Created in _init, started in FormBabilon_Load and stopped on close. The notification and
        /// program-setting callbacks check it for null before use.
        /// </summary>
        private EmailSender _emailSender;

        /// <summary>
        /// Each Dict* property below pairs a dictionary with its own lock object. The lock covers
        /// only reading or replacing the reference. Adds, removals and lookups on the returned
        /// dictionary run without it, from the UI thread and from the watcher thread.
        /// </summary>
        private object _lockDictDeviceInformation;
        /// <summary>
        /// Device information packets keyed by device Id. They are filled at startup from the
        /// database and later by _eszkozFrissites and AddDeviceInformation. The timer sends every
        /// entry to each display client once a second.
        /// </summary>
        private Dictionary<uint, DisplayBasePacketWithData> _dictDeviceInformation;
        private object _lockDictDeviceSettingsPC;
        /// <summary>
        /// Per-device PC parameters keyed by device Id, filled by _eszkozBeallitasPCFrissites.
        /// _deviceConnectionRefreshLogic only watches devices that have an entry here.
        /// </summary>
        private Dictionary<uint, ParametersPC> _dictDeviceSettingsPC;
        private object _lockDictIsHibaGenerated;
        /// <summary>
        /// Per-device flag set once an offline notice has been registered, so the same outage is
        /// not reported again. Every place that adds device information also adds a false entry
        /// here.
        /// </summary>
        private Dictionary<uint, bool> _dictIsHibaGenerated;
        private object _lockDictIsConnected;
        /// <summary>
        /// Gets a true entry the first time a watched device is seen online since start. An offline
        /// notice needs this true entry. Backing field of DictIsConnected.
        /// </summary>
        private Dictionary<uint, bool> _dictIsIsConnected;
        private object _lockDictZonaVezerloSzabadHelyek;
        /// <summary>
        /// Free-place counts keyed by device Id, written through AddZonaVezerloSzabadHelyekSzama.
        /// </summary>
        private Dictionary<uint, ushort> _dictZonaVezerloSzabadHelyek;
        private object _lockDictEszkozTelepites;
        /// <summary>
        /// EszkozTelepites records keyed by device Id for non-virtual devices. They are seeded as
        /// Offline at startup and by _eszkozFrissites, and replaced through AddEszkozTelepites.
        /// </summary>
        private Dictionary<uint, EszkozTelepites> _dictEszkozTelepites;
        private object _lockDictCsatornaTelepites;
        /// <summary>
        /// CsatornaTelepites records keyed by channel Id. An entry is added when a socket or serial
        /// channel server starts and removed when _csatornaFrissites stops it. The server event
        /// handlers move its state between port-open and port-closed values.
        /// </summary>
        private Dictionary<int, CsatornaTelepites> _dictCsatornaTelepites;

        /// <summary>
        /// Outgoing packets for display clients. Any thread may enqueue. _deviceCustomDataLogic
        /// drains the queue on the timer only while the display server exists, so packets wait here
        /// until a client can be reached.
        /// </summary>
        private SynchronizedQueue<DisplayBasePacketWithData> _queueCustomData;

        /// <summary>
        /// _Thread runs ThreadProcess. _IsActive, read and written through IsActive under
        /// _IsActiveLock, is its run flag.
        /// </summary>
        private System.Threading.Thread _Thread;
        private object _IsActiveLock;
        private bool _IsActive;

        /// <summary>
        /// Works on the UI thread's _dm and is used by the timer to register connection notices.
        /// </summary>
        private ErtesitesRepository _repoErtesites;
        /// <summary>
        /// The _repoThread* repositories are built in ThreadProcess on _dmThread. Besides the
        /// watcher thread itself, _repoThreadErtesites and _repoThreadBeallitasokPC are also called
        /// inside callbacks run through Send, while the watcher thread is blocked waiting for them.
        /// </summary>
        private CsatornaRepository _repoThreadCsatorna;
        private ErtesitesRepository _repoThreadErtesites;
        private EszkozRepository _repoThreadEszkoz;
        private ProgramBeallitasokRepository _repoThreadProgramBeallitasok;
        private BeallitasokRepository _repoThreadBeallitasok;
        private BeallitasokPCRepository _repoThreadBeallitasokPC;
        private BeallitasokDinamikusRepository _repoThreadBeallitasokDinamikus;
        private ParancsRepository _repoThreadParancs;
        private StrukturaRepository _repoThreadStruktura;
        private TablaVerzioRepository _repoThreadTablaVerzio;

        /// <summary>
        /// Tray icon whose menu reopens the window or quits the program.
        /// </summary>
        private NotifyIcon _NotifyIcon;
        private Icon _IconNormal;
        /// <summary>
        /// While false, a user close in FormBabilon_Closing becomes minimise-to-tray. Only the two
        /// Exit handlers set it before calling Close.
        /// </summary>
        private bool _EnableClosing;
        // Fejlesztői gépen nem rejtjük el az ablakot
        private string _developerFilePath = "C:\\temp\\babilon_fejleszto.txt";

        /// <summary>
        /// Created in _init, started in FormBabilon_Load and stopped when the form closes.
        /// </summary>
        private UDPSender _udpSender;
        /// <summary>
        /// Socket server that display clients connect to. Set in StartDisplaySocket and set back to
        /// null when it reports stopped, which also halts the timer's forwarding to displays.
        /// </summary>
        private ILowLevelServer _serverDisplay;
        /// <summary>
        /// Captured on the constructing UI thread. Every Send and Post in this class runs its
        /// callback there, so _dictServer, _dictCsatorna and device calls all stay on that one
        /// thread.
        /// </summary>
        private SynchronizationContext _context;
        /// <summary>
        /// Channel servers keyed by DBCsatorna Id. StartSocket, StartSerial and StartVirtual add
        /// entries; only _csatornaFrissites removes them. Read and changed only from code running
        /// on the UI thread.
        /// </summary>
        private Dictionary<int, ILowLevelServer> _dictServer;
        /// <summary>
        /// The DBCsatorna each running server was started with. A newer record is compared with it
        /// through IsEquals to choose between restarting the server and refreshing its devices.
        /// </summary>
        private Dictionary<int, DBCsatorna> _dictCsatorna;
        /// <summary>
        /// Exposed by reference through DeviceDictionary.
        /// </summary>
        private Dictionary<string, ILowLevelDevice> _deviceDictionary;
        /// <summary>
        /// Non-null while the communication dialog is open, so _CommunicationTSMI_Click cannot open
        /// a second one.
        /// </summary>
        private CommunicationForm _communicationForm;

        /// <summary>
        /// Two watchers on the firmware folder, one for *.hex and one for *.hexenc, sharing one set
        /// of handlers. The timer rebuilds both after an Error event.
        /// </summary>
        private FileSystemWatcher _fswFirmware;
        private FileSystemWatcher _fswFirmwareHexenc;
        /// <summary>
        /// Version list built by _readHexVersions and replaced as a whole on each scan.
        /// </summary>
        private List<uint> _listFirmwareVersions;
        /// <summary>
        /// Device-type and software-version pairs read from firmware file names. _readHexVersions2
        /// assigns a new list on each non-empty scan, and the display-connect handler sends the
        /// current one to each new client.
        /// </summary>
        private List<DisplayPacketEszkozTipusSzoftverVerzio> _listEszkozTipusSzoftverVerzio;
        /// <summary>
        /// Last seen serial port names, in the order SerialPort.GetPortNames returned them.
        /// Compared position by position every five seconds.
        /// </summary>
        private List<string> _listSerialPortNames;

        /// <summary>
        /// Device log writer. It is created in the constructor before _init because
        /// _initLoggersLogLevel already adds and removes its levels.
        /// </summary>
        public MultiFileLoggerThread MultiFileLoggerThread;
        /// <summary>
        /// Cleared by the watchers' Error handler, which runs on a watcher thread. The timer sees
        /// false and rebuilds both watchers.
        /// </summary>
        private bool _isFileSystemWatcherRunning;
        /// <summary>
        /// File part of the program logger. Its IsEnabled and level list follow the program-log
        /// menu items.
        /// </summary>
        private FileLoggerThread _flt;
        /// <summary>
        /// Started by StartWebServer and killed by StopWebServer. It stays null when no web server
        /// path or site name is configured.
        /// </summary>
        private Process _webServerProcess;

        #endregion

        #region Konstruktor és inicializálás

        /// <summary>
        /// Builds all shared containers and loggers before _init. _init loads devices into
        /// DictDeviceInformation, DictIsHibaGenerated and DictEszkozTelepites and sets
        /// MultiFileLoggerThread levels. If _init fails, the process exits from inside the
        /// constructor.
        /// </summary>
        public FormSzerver()
        {
            // InitializeComponent must come first: _initLogger binds tbLog and
            // _initLoggersLogLevel sets menu checks, both reached through _init at the end.
            InitializeComponent();
            // Out of the taskbar before the handle exists: set first in FormBabilon_Load, it recreates
            // the handle, and under Mono the window's first map then waits forever.
            if (!File.Exists(_developerFilePath))
                ShowInTaskbar = false;

            // Fixes hu-HU formatting for the UI thread. The watcher thread gets the same culture
            // in Start.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("hu-HU");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("hu-HU");
            // DefaultThreadCurrentCulture and DefaultThreadCurrentUICulture are static CultureInfo
            // properties, so SetValue ignores the target argument. Where the runtime lacks them,
            // GetProperty returns null and the NullReferenceException from SetValue lands in the
            // empty catch.
            try
            {
                // Az alapértelmezett szál kultúra beállítása, ha a keretrendszer támogatja
                Thread.CurrentThread.CurrentCulture.GetType().GetProperty("DefaultThreadCurrentCulture")
                    .SetValue(Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentCulture, null);
                Thread.CurrentThread.CurrentCulture.GetType().GetProperty("DefaultThreadCurrentUICulture")
                    .SetValue(Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture, null);
            }
            catch (Exception)
            {
            }

            // Read after InitializeComponent has created controls on this thread. The watcher
            // thread and server events later use it to get back to the UI thread.
            _context = SynchronizationContext.Current;

            // Load runs once and starts everything. Closing turns user closes into
            // minimise-to-tray. Closed performs the shutdown.
            Load += FormBabilon_Load;
            FormClosing += FormBabilon_Closing;
            FormClosed += FormBabilon_Closed;

            this.Text = string.Format("{0} - V{1}", Program.ProgramExeName, Program.ProgramVersion);

            _deviceDictionary = new Dictionary<string, ILowLevelDevice>();

            _lockDictDeviceInformation = new object();
            DictDeviceInformation = new Dictionary<uint, DisplayBasePacketWithData>();
            _lockDictDeviceSettingsPC = new object();
            DictDeviceSettingsPC = new Dictionary<uint, ParametersPC>();
            _lockDictIsHibaGenerated = new object();
            DictIsHibaGenerated = new Dictionary<uint, bool>();
            _lockDictIsConnected = new object();
            DictIsConnected = new Dictionary<uint, bool>();
            _lockDictZonaVezerloSzabadHelyek = new object();
            DictZonaVezerloSzabadHelyek = new Dictionary<uint, ushort>();
            _lockDictEszkozTelepites = new object();
            DictEszkozTelepites = new Dictionary<uint, EszkozTelepites>();
            _lockDictCsatornaTelepites = new object();
            DictCsatornaTelepites = new Dictionary<int, CsatornaTelepites>();

            // The constructor arguments are passed as they stand. AddCustomData separately refuses
            // new items once 1000 are queued.
            _queueCustomData = new SynchronizedQueue<DisplayBasePacketWithData>(false, 1000, false);
            _dictIsHibaGenerated = new Dictionary<uint, bool>();
            _listFirmwareVersions = new List<uint>();
            _listSerialPortNames = new List<string>();

            // Resolves Program.LogFolderPath and Program.DeviceLogFolderPath before any logger
            // opens a file there.
            _createLogFolderPaths();

            // The device log file sits in DeviceLogFolderPath, set just above, with a size
            // argument of 5 × 1024 × 1024 bytes.
            MultiFileLoggerThread = new MultiFileLoggerThread(Path.Combine(Program.DeviceLogFolderPath, "LogDevice.txt"), 5 * 1024 * 1024, 10);
            MultiFileLoggerThread.LevelHighLimit = ConfigSettings.ServerLogLevel;

            _IsActiveLock = new object();
            _dictServer = new Dictionary<int, ILowLevelServer>();
            _tablaVerzio = new DBTablaVerzio();
            _dictCsatorna = new Dictionary<int, DBCsatorna>();
            _listEszkozTipusSzoftverVerzio = new List<DisplayPacketEszkozTipusSzoftverVerzio>();

            // Runs the splash sequence, the database connection and the initial loads. Starting
            // servers, the timer and the watcher thread waits for the Load event.
            _init();
        }

        /// <summary>
        /// Returns the same dictionary instance, so callers see its contents and can change them.
        /// </summary>
        public Dictionary<string, ILowLevelDevice> DeviceDictionary
        {
            get
            {
                return _deviceDictionary;
            }
        }

        /// <summary>
        /// Uses the configured log folder when it exists or can be created, otherwise keeps the
        /// folder already in Program.LogFolderPath. An 'Eszkoz' subfolder of the chosen folder
        /// becomes Program.DeviceLogFolderPath. A configured folder that is missing and whose
        /// creation throws is ignored without a log entry.
        /// </summary>
        private void _createLogFolderPaths()
        {
            string logFolderPath = Program.LogFolderPath;
            if (!string.IsNullOrEmpty(ConfigSettings.LogFolderPath))
            {
                if (Directory.Exists(ConfigSettings.LogFolderPath))
                {
                    logFolderPath = ConfigSettings.LogFolderPath;
                }
                else
                {
                    try
                    {
                        Directory.CreateDirectory(ConfigSettings.LogFolderPath);
                        logFolderPath = ConfigSettings.LogFolderPath;
                    }
                    catch
                    {
                    }
                }
            }
            // Written back even when unchanged, so every later path reads the chosen folder from
            // one place.
            Program.LogFolderPath = logFolderPath;

            // Eszköz naplók mappája
            string deviceLogFolderPath = Path.Combine(Program.LogFolderPath, "Eszkoz");
            // If creating the subfolder throws, DeviceLogFolderPath keeps the value it had before
            // this call.
            if (!Directory.Exists(deviceLogFolderPath))
            {
                try
                {
                    Directory.CreateDirectory(deviceLogFolderPath);
                    Program.DeviceLogFolderPath = deviceLogFolderPath;
                }
                catch
                {
                }
            }
            else
                Program.DeviceLogFolderPath = deviceLogFolderPath;
        }

        /// <summary>
        /// Shows FormInit as a progress splash and runs the initialisation steps in dependency
        /// order. On any exception it logs, waits two seconds and terminates the process. On
        /// success the finally closes the splash.
        /// </summary>
        private void _init()
        {
            FormInit formInit = new FormInit();
            formInit.LProductVersion.Text = string.Format("Verzió: {0}", Program.ProgramVersion);
            try
            {
                try
                {
                    // The settings menu is visible only when ConfigSettings.Type, lower-cased,
                    // equals one fixed value.
                    if (ConfigSettings.Type.ToLower() == "quarinor")
                        tsmiBeallitasok.Visible = true;
                    else
                        tsmiBeallitasok.Visible = false;

                    formInit.StartPosition = FormStartPosition.CenterScreen;
                    // Show plus Refresh paint the splash immediately, because the main message
                    // loop is not yet running during construction.
                    formInit.Show();
                    formInit.Refresh();
                    formInit.Invalidate();

                    // Order matters. The logger comes first so later steps can log. Settings load
                    // before the menu-driven log levels. The timer is only created here and
                    // started in Load. The connection opens before any repository is built on _dm.
                    _initLogger();
                    ProgramSettings.LoadSettings();
                    _initLoggersLogLevel();
                    _initNotifyIcon();
                    _initTimer();
                    _connectToDatabase();
                    // Needs _dm from the previous step. The timer uses it for connection notices.
                    _repoErtesites = new ErtesitesRepository(new RepositoryInfo(_dm));

                    // Csatlakozás kész, lekérdezés folyamatban
                    formInit.TLPCsatlakozas.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
                    formInit.TLPLekerdezes.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
                    formInit.PB1.Image = new Bitmap(Properties.Resources.done);
                    formInit.PB2.Image = new Bitmap(Properties.Resources.inprogress);
                    formInit.Refresh();
                    formInit.Invalidate();

                    // The database update runs before any device data is read. Watchers are built
                    // but not enabled. The firmware scan already queues a version packet, which
                    // waits in _queueCustomData until a display server exists.
                    _updateDatabase();
                    _initDeviceInformation();
                    _initFirmwareFolderWatcher();
                    _readHexVersions2();
                    // Initial port list, so the first timer comparison only reports ports that
                    // change after startup.
                    _listSerialPortNames = new List<string>(SerialPort.GetPortNames());
                    // Both senders are only created here. FormBabilon_Load starts them.
                    _emailSender = new EmailSender();
                    _udpSender = new UDPSender();

                    // Lekérdezés kész
                    formInit.TLPLekerdezes.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
                    formInit.PB2.Image = new Bitmap(Properties.Resources.done);
                    formInit.Refresh();
                    formInit.Invalidate();
                }
                catch (Exception ex)
                {
                    // On failure the form closes and the application exits. Environment.Exit(0)
                    // then ends the process with code 0, even though startup did not complete.
                    Program.LogException(ex, "_init", "Hiba az inicializáláskor!");
                    Thread.Sleep(2000);
                    Close();
                    System.Windows.Forms.Application.Exit();
                    Environment.Exit(0);
                }
            }
            finally
            {
                formInit.Close();
            }
        }

        /// <summary>
        /// Builds Program.Logger as a MultiLogger over a Log.txt file logger in the log folder and
        /// over the form's text box.
        /// </summary>
        private void _initLogger()
        {
            MultiLogger multiLogger = new MultiLogger();

            _flt = new FileLoggerThread(Path.Combine(Program.LogFolderPath, "Log.txt"), 1024 * 1024, 10);
            multiLogger.Add(_flt);

            TextBoxLogger textBoxLogger = new TextBoxLogger(tbLog, 1000);
            multiLogger.Add(textBoxLogger);

            multiLogger.LevelHighLimit = ConfigSettings.LogLevel;
            // The text box gets its own list holding only Error and Information, separate from
            // _flt's list, which the program-log menu items adjust later.
            textBoxLogger.LevelHighLimit = new SynchronizedList<LogLevel>() { LogLevel.Error, LogLevel.Information };

            Program.Logger = multiLogger;
            Program.Logger.AddLog(LogLevel.Information, "-----------------------------------------");
            Program.Logger.AddLog(LogLevel.Information, " APPLICATION START");
            Program.Logger.AddLog(LogLevel.Information, "-----------------------------------------");
            Program.Logger.AddLog(LogLevel.Debug, "Logger letrehozva");
        }

        /// <summary>
        /// Copies the saved log settings into the menu checks and then calls each CheckedChanged
        /// handler directly. Assigning a Checked value equal to the current one raises no event, so
        /// without these calls the loggers would keep their startup levels. When the value does
        /// change, the event also fires and the handler runs twice; the handlers' Contains checks
        /// make that harmless.
        /// </summary>
        private void _initLoggersLogLevel()
        {
            // Program naplózás
            tsmiPLEnable.Checked = ProgramSettings.ProgramLogSettings.IsEnabled;
            tsmiProgramLog_CheckedChanged(tsmiPLEnable, null);
            tsmiPLInformation.Checked = ProgramSettings.ProgramLogSettings.IsInformation;
            tsmiPLInformation_CheckedChanged(tsmiPLInformation, null);
            tsmiPLCommunication.Checked = ProgramSettings.ProgramLogSettings.IsCommunication;
            tsmiPLCommunication_CheckedChanged(tsmiPLCommunication, null);
            tsmiPLSQL.Checked = ProgramSettings.ProgramLogSettings.IsSQL;
            tsmiPLSQL_CheckedChanged(tsmiPLSQL, null);
            tsmiPLWarning.Checked = ProgramSettings.ProgramLogSettings.IsWarning;
            tsmiPLWarning_CheckedChanged(tsmiPLWarning, null);
            tsmiPLError.Checked = ProgramSettings.ProgramLogSettings.IsError;
            tsmiPLError_CheckedChanged(tsmiPLError, null);
            tsmiPLDebug.Checked = ProgramSettings.ProgramLogSettings.IsDebug;
            tsmiPLDebug_CheckedChanged(tsmiPLDebug, null);

            // Eszköz naplózás
            tsmiDLEnable.Checked = ProgramSettings.DeviceLogSettings.IsEnabled;
            tsmiDeviceLog_CheckedChanged(tsmiDLEnable, null);
            tsmi_DLInformation.Checked = ProgramSettings.DeviceLogSettings.IsInformation;
            tsmi_DLInformation_CheckedChanged(tsmi_DLInformation, null);
            tsmi_DLCommunication.Checked = ProgramSettings.DeviceLogSettings.IsCommunication;
            tsmi_DLCommunication_CheckedChanged(tsmi_DLCommunication, null);
            tsmi_DLSQL.Checked = ProgramSettings.DeviceLogSettings.IsSQL;
            tsmi_DLSQL_CheckedChanged(tsmi_DLSQL, null);
            tsmi_DLWarning.Checked = ProgramSettings.DeviceLogSettings.IsWarning;
            tsmi_DLWarning_CheckedChanged(tsmi_DLWarning, null);
            tsmi_DLError.Checked = ProgramSettings.DeviceLogSettings.IsError;
            tsmi_DLError_CheckedChanged(tsmi_DLError, null);
            tsmi_DLDebug.Checked = ProgramSettings.DeviceLogSettings.IsDebug;
            tsmi_DLDebug_CheckedChanged(tsmi_DLDebug, null);
        }

        /// <summary>
        /// Reuses the form icon for the tray and sets _EnableClosing to false, so user closes
        /// minimise. A left click and the first menu item both restore the window.
        /// </summary>
        private void _initNotifyIcon()
        {
            Program.Logger.AddLog(LogLevel.Debug, "Notify ikon inicializalo fuggveny - start");
            _EnableClosing = false;
            _IconNormal = Icon;
            _NotifyIcon = new NotifyIcon();
            _NotifyIcon.Text = Program.ProgramName;
            _NotifyIcon.Icon = _IconNormal;
            _NotifyIcon.Visible = true;
            _NotifyIcon.ContextMenu = new ContextMenu();
            _NotifyIcon.ContextMenu.MenuItems.Add("Megnyit", new EventHandler(NotifyIconMenu_Megnyit_Click));
            _NotifyIcon.ContextMenu.MenuItems.Add("Megnyit alaphelyzetben", new EventHandler(NotifyIconMenu_MegnyitAlaphelyzetben_Click));
            _NotifyIcon.ContextMenu.MenuItems.Add("-");
            _NotifyIcon.ContextMenu.MenuItems.Add("Kilépés", new EventHandler(NotifyIconMenu_Kilepes_Click));
            _NotifyIcon.MouseClick += NotifyIcon_Click;
            Program.Logger.AddLog(LogLevel.Debug, "Notify ikon inicializalo fuggveny - end");
        }

        /// <summary>
        /// Only the left button restores the window; other buttons are left to the context menu.
        /// </summary>
        private void NotifyIcon_Click(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            // Undoes minimise-to-tray: shows the form, activates it, restores the normal state and
            // puts the window back in the taskbar.
            base.Show();
            Activate();
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = true;
        }

        private void NotifyIconMenu_Megnyit_Click(object sender, EventArgs e)
        {
            base.Show();
            Activate();
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Same as Megnyit, but also places the window at 0,0 with a 640×480 size, whatever
        /// geometry was restored from settings.
        /// </summary>
        private void NotifyIconMenu_MegnyitAlaphelyzetben_Click(object sender, EventArgs e)
        {
            base.Show();
            Activate();
            WindowState = FormWindowState.Normal;
            this.Left = 0;
            this.Top = 0;
            this.Width = 640;
            this.Height = 480;
            ShowInTaskbar = true;
        }

        /// <summary>
        /// Sets _EnableClosing so FormBabilon_Closing lets the close through and FormBabilon_Closed
        /// performs the shutdown.
        /// </summary>
        private void NotifyIconMenu_Kilepes_Click(object sender, EventArgs e)
        {
            _EnableClosing = true;
            Close();
        }

        /// <summary>
        /// Opens _dm with the configured source, database and port. A false result from
        /// ConnectDatabase becomes a MyException, which makes _init end the process.
        /// </summary>
        private void _connectToDatabase()
        {
            _dm = new DM(Program.Logger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DBPort);
            if (_dm.ConnectDatabase("BABILON", "<DB_PASSWORD>"))
            {
                Program.Logger.AddLog("", LogLevel.Information, "Adatbázis kapcsolat létrejött.");
            }
            else
            {
                throw new MyException(string.Format("Nem sikerült csatlakozni az adatbázishoz! Adatbázishely: {0}, Adatbázis: {1}, Adatbázis Port: {2}",
                    _dm.DataSource, _dm.Database, _dm.Port));
            }
        }

        /// <summary>
        /// Tries UpdateDatabase first on _dm, then with up to three SYSDBA logins on fresh DM
        /// instances, stopping at the first success. The first two admin attempts swallow their
        /// exceptions and fall through. An exception from the third, or all three logins returning
        /// false, reaches the outer catch. That catch logs and rethrows, so _init stops the
        /// program.
        /// </summary>
        private void _updateDatabase()
        {
            try
            {
                // Frissítés a program felhasználójával
                try
                {
                    _dm.UpdateDatabase();
                    return;
                }
                catch (Exception ex)
                {
                    // A failure with the program user is logged but not fatal; the admin attempts
                    // follow.
                    Program.LogException(ex, "_updateDatabase", "");
                }

                // Frissítés adminisztrátori felhasználóval
                try
                {
                    DM dmAdmin1 = new DM(Program.Logger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DBPort);
                    if (dmAdmin1.ConnectDatabase("SYSDBA", "<SYSDBA_PASSWORD_1>"))
                    {
                        dmAdmin1.UpdateDatabase();
                        return;
                    }
                }
                catch
                {
                }

                try
                {
                    DM dmAdmin2 = new DM(Program.Logger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DBPort);
                    if (dmAdmin2.ConnectDatabase("SYSDBA", "<SYSDBA_PASSWORD_2>"))
                    {
                        dmAdmin2.UpdateDatabase();
                        return;
                    }
                }
                catch
                {
                }

                // The last attempt has no catch of its own, so its exceptions go straight to the
                // outer handler.
                DM dmAdmin3 = new DM(Program.Logger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DBPort);
                if (dmAdmin3.ConnectDatabase("SYSDBA", "<SYSDBA_PASSWORD_3>"))
                {
                    dmAdmin3.UpdateDatabase();
                    return;
                }

                // Reached only when every admin connection returned false.
                throw new DBException("Nem sikerült csatlakozni az adatbázishoz! Adatbázis frissítés sikertelen!");
            }
            catch (Exception ex)
            {
                Program.Logger.AddLog(LogLevel.Error, string.Format("HIBA: {0}", ex.ToString()));
                throw ex;
            }
        }

        /// <summary>
        /// Seeds per-device state from the database: one DeviceInformation packet per device with
        /// Verzio 1, and a false offline-notice flag. Each device with a connection record also
        /// gets that record and, when not virtual, an Offline EszkozTelepites. Each device with a
        /// stored status also gets its last status packet.
        /// </summary>
        private void _initDeviceInformation()
        {
            ObservableDictionary<uint, DBDevice> eszkozok = new EszkozRepository(new RepositoryInfo(_dm)).EszkozOsszesLekerdezes();
            foreach (DBDevice device in eszkozok.Values)
            {
                if (!DictDeviceInformation.ContainsKey(device.Id))
                {
                    DeviceInformation di = new DeviceInformation(device);
                    di.Verzio = 1;
                    // The packet's command byte differs for virtual and real device types.
                    if (Parser.CheckIsVirtualDevice(device.EszkozTipus.Id))
                        DictDeviceInformation.Add(device.Id, new DisplayBasePacketWithData((byte)DisplayCommand.VirtualDeviceInformation, device.Id, di));
                    else
                        DictDeviceInformation.Add(device.Id, new DisplayBasePacketWithData((byte)DisplayCommand.DeviceInformation, device.Id, di));
                }

                if (!DictIsHibaGenerated.ContainsKey(device.Id))
                    DictIsHibaGenerated.Add(device.Id, false);
            }

            CsatlakozasRepository repoCsatlakozas = new CsatlakozasRepository(new RepositoryInfo(_dm));
            List<DBCsatlakozas> csatlakozasok = repoCsatlakozas.CsatlakozasLekerdezesSegedTablabol();
            foreach (DBCsatlakozas csatlakozas in csatlakozasok)
            {
                // A nyitva maradt csatlakozásokat lezárjuk
                if (csatlakozas.IsOnline)
                {
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("Eszköz csatlakozás lezárása. Id: {0}", csatlakozas.Id));
                    // The record is closed 10 seconds after its connect time. For example,
                    // connected at 08:00:00 becomes disconnected at 08:00:10, and
                    // UtolsoCsatlakozasJavitasa writes that back.
                    csatlakozas.DTLecsatlakozas = csatlakozas.DTCsatlakozas.AddSeconds(10);
                    csatlakozas.UDTLecsatlakozas = new MicroDateTime(csatlakozas.DTLecsatlakozas);
                    repoCsatlakozas.UtolsoCsatlakozasJavitasa(csatlakozas);
                }

                // Attaches the record so _deviceConnectionRefreshLogic can read IsOnline and the
                // disconnect time. Records for devices not in the dictionary are ignored.
                if (DictDeviceInformation.ContainsKey(csatlakozas.Eszkoz.Id))
                    ((DeviceInformation)DictDeviceInformation[csatlakozas.Eszkoz.Id].Data).DBCsatlakozas = csatlakozas;

                if (DictDeviceInformation.ContainsKey(csatlakozas.Eszkoz.Id))
                {
                    DeviceInformation di = (DeviceInformation)DictDeviceInformation[csatlakozas.Eszkoz.Id].Data;
                    if (!Parser.CheckIsVirtualDevice(di.DBDevice.EszkozTipus.Id))
                    {
                        // The Offline state is stamped with the record's disconnect time, which
                        // for reopened records is the 10-second value set above.
                        DictEszkozTelepites.Add(di.DBDevice.Id, new EszkozTelepites(di.DBDevice) { Allapot = EszkozTelepitesAllapot.Offline, DTAllapot = di.DBCsatlakozas.DTLecsatlakozas });
                    }
                }
            }

            // Az eszközök utolsó állapota
            Dictionary<uint, AAllapotPacket> utolsoAllapotok = new NaploRepository(new RepositoryInfo(_dm)).UtolsoAllapotLekerdezes();
            // Only devices already in DictDeviceInformation get a status packet; other Ids are
            // skipped.
            foreach (uint eszkozId in utolsoAllapotok.Keys)
            {
                if (DictDeviceInformation.ContainsKey(eszkozId))
                {
                    ((DeviceInformation)DictDeviceInformation[eszkozId].Data).AllapotPacket = utolsoAllapotok[eszkozId];
                    Program.LogDebug(string.Format("Eszköz állapot kiolvasva adatbázisból. EszközId: {0}", eszkozId));
                }
            }
        }

        #endregion

        #region Firmware mappa figyelés

        /// <summary>
        /// Creates the watchers but does not enable them; FormBabilon_Load and
        /// _fileSystemWatcherLogic set EnableRaisingEvents. Any create, delete, change or rename of
        /// a matching file triggers a full rescan through _readHexVersions2.
        /// </summary>
        private void _initFirmwareFolderWatcher()
        {
            _fswFirmware = new FileSystemWatcher(Program.FirmwareFolderPath);
            // LastAccess is in the filter, so merely reading a firmware file can raise Changed and
            // cause a rescan.
            _fswFirmware.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            _fswFirmware.Filter = "*.hex";
            _fswFirmware.Created += _fswFirmware_Created;
            _fswFirmware.Deleted += _fswFirmware_Deleted;
            _fswFirmware.Changed += _fswFirmware_Changed;
            _fswFirmware.Renamed += _fswFirmware_Renamed;
            _fswFirmware.Error += _fswFirmware_Error;

            _fswFirmwareHexenc = new FileSystemWatcher(Program.FirmwareFolderPath);
            _fswFirmwareHexenc.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            _fswFirmwareHexenc.Filter = "*.hexenc";
            _fswFirmwareHexenc.Created += _fswFirmware_Created;
            _fswFirmwareHexenc.Deleted += _fswFirmware_Deleted;
            _fswFirmwareHexenc.Changed += _fswFirmware_Changed;
            _fswFirmwareHexenc.Renamed += _fswFirmware_Renamed;
            _fswFirmwareHexenc.Error += _fswFirmware_Error;
        }

        /// <summary>
        /// Clears the running flag from the watcher's thread. The next timer tick rebuilds both
        /// watchers.
        /// </summary>
        private void _fswFirmware_Error(object sender, System.IO.ErrorEventArgs e)
        {
            Program.Logger.AddLog(LogLevel.Debug, string.Format("_fswFirmware_Error: {0}", e.GetException().ToString()));
            _isFileSystemWatcherRunning = false;
        }

        /// <summary>
        /// These handlers run on thread-pool threads, not the UI thread. The rescan reads files,
        /// replaces a list and enqueues into the synchronized queue.
        /// </summary>
        private void _fswFirmware_Changed(object sender, FileSystemEventArgs e)
        {
            Program.Logger.AddLog(LogLevel.Debug, "_fswFirmware_Changed");
            _readHexVersions2();
        }

        private void _fswFirmware_Renamed(object sender, RenamedEventArgs e)
        {
            Program.Logger.AddLog(LogLevel.Debug, "_fswFirmware_Renamed");
            _readHexVersions2();
        }

        private void _fswFirmware_Deleted(object sender, FileSystemEventArgs e)
        {
            Program.Logger.AddLog(LogLevel.Debug, "_fswFirmware_Deleted");
            _readHexVersions2();
        }

        private void _fswFirmware_Created(object sender, FileSystemEventArgs e)
        {
            Program.Logger.AddLog(LogLevel.Debug, "_fswFirmware_Created");
            _readHexVersions2();
        }

        /// <summary>
        /// Turns events off and detaches every handler, so old instances cannot call back after
        /// _initFirmwareFolderWatcher replaces the fields.
        /// </summary>
        private void _disposeFileSystemWatchers()
        {
            if (_fswFirmware != null)
            {
                _fswFirmware.EnableRaisingEvents = false;
                _fswFirmware.Changed -= _fswFirmware_Changed;
                _fswFirmware.Renamed -= _fswFirmware_Renamed;
                _fswFirmware.Deleted -= _fswFirmware_Deleted;
                _fswFirmware.Created -= _fswFirmware_Created;
                _fswFirmware.Error -= _fswFirmware_Error;
            }

            if (_fswFirmwareHexenc != null)
            {
                _fswFirmwareHexenc.EnableRaisingEvents = false;
                _fswFirmwareHexenc.Changed -= _fswFirmware_Changed;
                _fswFirmwareHexenc.Renamed -= _fswFirmware_Renamed;
                _fswFirmwareHexenc.Deleted -= _fswFirmware_Deleted;
                _fswFirmwareHexenc.Created -= _fswFirmware_Created;
                _fswFirmwareHexenc.Error -= _fswFirmware_Error;
            }
        }

        /// <summary>
        /// Collects distinct non-zero versions from *.hex and *.hexenc names through
        /// _getFileVersion, stores them in _listFirmwareVersions and queues a ListFirmwareVersion
        /// packet. A file that throws is logged and skipped. A folder with neither kind returns
        /// without touching the list.
        /// </summary>
        private void _readHexVersions()
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(Program.FirmwareFolderPath);
                List<FileInfo> hexFiles = new List<FileInfo>(dirInfo.GetFiles("*.hex"));
                List<FileInfo> hexencFiles = new List<FileInfo>(dirInfo.GetFiles("*.hexenc"));
                List<uint> versions = new List<uint>();

                if (hexFiles.Count == 0 && hexencFiles.Count == 0)
                    return;

                foreach (FileInfo fi in hexFiles)
                {
                    try
                    {
                        uint version = _getFileVersion(fi);
                        if (version != 0)
                        {
                            if (!versions.Contains(version))
                                versions.Add(version);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_readHexVersions", "Hiba a hex file verziójának beolvasásakor");
                    }
                }

                foreach (FileInfo fi in hexencFiles)
                {
                    try
                    {
                        uint version = _getFileVersion(fi);
                        if (version != 0)
                        {
                            if (!versions.Contains(version))
                                versions.Add(version);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_readHexVersions", "Hiba a hex file verziójának beolvasásakor");
                    }
                }

                _listFirmwareVersions = versions;

                DisplayBasePacketWithData dbp = new DisplayBasePacketWithData(DisplayCommand.ListFirmwareVersion, new DisplayPacketListFirmwareVersion(_listFirmwareVersions));
                AddCustomData(dbp, false);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_readHexVersions", "Hiba a hex file-ok verzióinak beolvasásakor");
            }
        }

        /// <summary>
        /// Each file goes through _getFileVersion2; only pairs with a non-zero type and version are
        /// kept, and duplicates are removed by the packet type's own equality. An empty folder
        /// returns early, leaving the previous list and sending nothing. Otherwise the list is
        /// replaced and a ListEszkozTipusSzoftverVerzio packet is queued for the displays.
        /// </summary>
        private void _readHexVersions2()
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(Program.FirmwareFolderPath);
                // The pattern *.hex* matches both .hex and .hexenc names.
                List<FileInfo> files = new List<FileInfo>(dirInfo.GetFiles("*.hex*"));
                List<DisplayPacketEszkozTipusSzoftverVerzio> versions = new List<DisplayPacketEszkozTipusSzoftverVerzio>();

                if (files.Count == 0)
                    return;

                foreach (FileInfo fi in files)
                {
                    try
                    {
                        Program.Logger.AddLog(LogLevel.Debug, string.Format("File: {0}", fi.FullName));
                        DisplayPacketEszkozTipusSzoftverVerzio version = _getFileVersion2(fi);
                        // A zero in either field marks a name _getFileVersion2 could not parse.
                        if (version.SzoftverVerzio > 0 && version.EszkozTipus != 0)
                        {
                            if (!versions.Contains(version))
                            {
                                versions.Add(version);
                                Program.Logger.AddLog(LogLevel.Debug, string.Format("Új szoftver verzió: {0}", version.ToString()));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_readHexVersions2", "Hiba a hex file verziójának beolvasásakor");
                    }
                }

                _listEszkozTipusSzoftverVerzio = versions;

                DisplayBasePacketWithData dbp = new DisplayBasePacketWithData(DisplayCommand.ListEszkozTipusSzoftverVerzio, new DisplayPacketListEszkozTipusSzoftverVerzio(_listEszkozTipusSzoftverVerzio));
                // isDeviceInformation is false, so the packet is queued as it is, subject to the
                // 1000-item limit.
                AddCustomData(dbp, false);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_readHexVersions2", "Hiba a hex file-ok verzióinak beolvasásakor");
            }
        }

        /// <summary>
        /// Returns the second dot-separated part as a number, or 0. For example, 'fw.12.hex' gives
        /// 12. 'fw.hex' has only two parts and gives 0. 'fw.x1.hex' fails TryParse and gives 0.
        /// </summary>
        private uint _getFileVersion(FileInfo fi)
        {
            // fájlnév formátum: <név>.<verzió>.<kiterjesztés>
            string[] parts = fi.Name.Split('.');
            if (parts.Length < 3)
                return 0;

            uint version = 0;
            uint.TryParse(parts[1], out version);
            return version;
        }

        /// <summary>
        /// Parses the type from the first part, stripping a two-character prefix when the whole
        /// part is not numeric, and the version from the second part. '12.34.hex' gives type 12,
        /// version 34. For 'AB12.34.hexenc', 'AB12' fails, '12' parses, giving 12 and 34.
        /// 'AB.34.hex' has a first part too short to strip, so both are 0. 'x.hex' has under three
        /// parts, so both are 0.
        /// </summary>
        internal static DisplayPacketEszkozTipusSzoftverVerzio _getFileVersion2(FileInfo fi)
        {
            // fájlnév formátum: <eszköztípus>.<verzió>.<kiterjesztés>, az eszköztípus előtt két karakteres előtag is állhat
            string[] parts = fi.Name.Split('.');
            DisplayPacketEszkozTipusSzoftverVerzio result = new DisplayPacketEszkozTipusSzoftverVerzio();
            if (parts.Length < 3)
                return result;

            uint eszkozTipus = 0;
            uint szoftverVerzio = 0;
            // When neither branch parses a type, the version is not read either. The result stays
            // 0/0 and callers drop it.
            if (uint.TryParse(parts[0], out eszkozTipus))
            {
                uint.TryParse(parts[1], out szoftverVerzio);
            }
            else if (parts[0].Length > 2 && uint.TryParse(parts[0].Substring(2), out eszkozTipus))
            {
                uint.TryParse(parts[1], out szoftverVerzio);
            }

            result.EszkozTipus = eszkozTipus;
            result.SzoftverVerzio = szoftverVerzio;
            return result;
        }

        #endregion

        #region Form események

        /// <summary>
        /// Runs once. It detaches itself, restores the saved geometry, enables the firmware
        /// watchers and starts the remaining parts in order: display socket, SMS server, timer,
        /// e-mail sender, watcher thread, UDP sender and web server. Any exception ends the
        /// process.
        /// </summary>
        private void FormBabilon_Load(object sender, EventArgs e)
        {
            try
            {
                Load -= FormBabilon_Load;

                this.Location = new Point(ProgramSettings.WindowSettings.Left, ProgramSettings.WindowSettings.Top);
                this.Width = ProgramSettings.WindowSettings.Width;
                this.Height = ProgramSettings.WindowSettings.Height;
                // MaximumSize is capped at the working area of the screen holding the restored
                // rectangle, so a maximised window fits that screen.
                Screen screen = Screen.FromRectangle(new Rectangle(this.Left, this.Top, this.Width, this.Height));
                if (screen != null)
                {
                    this.MaximumSize = new Size(screen.WorkingArea.Width, screen.WorkingArea.Height);
                }
                WindowState = ProgramSettings.WindowSettings.State;

                _fswFirmware.EnableRaisingEvents = true;
                _fswFirmwareHexenc.EnableRaisingEvents = true;
                _isFileSystemWatcherRunning = true;

                // The display socket is created before the timer starts, so the first tick already
                // has a server to forward queued packets to.
                StartDisplaySocket();
                StartSerialSMSSender();
                _timer.Start();
                _emailSender.Start();
                Start();
                _udpSender.Start();
                StartWebServer(ConfigSettings.WebServerPath, ConfigSettings.WebServerPort, ConfigSettings.WebSitePath, ConfigSettings.WebSiteName);

                // Without the developer marker file, the window goes straight to the tray after
                // startup.
                if (!File.Exists(_developerFilePath))
                {
                    WindowState = FormWindowState.Minimized;
                    ShowInTaskbar = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "FormBabilon_load", "Hiba a program indulásakor!");
                System.Windows.Forms.Application.Exit();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// A user close (close box or the Bezárás menu) becomes minimise-to-tray unless
        /// _EnableClosing was set. System shutdown and other close reasons pass through. Exceptions
        /// here are swallowed.
        /// </summary>
        private void FormBabilon_Closing(object sender, FormClosingEventArgs e)
        {
            try
            {
                Program.Logger.AddLog(LogLevel.Debug, string.Format("Fő ablak bezárása függvény. Bezárása oka: {0} ; sender: {1}",
                    e.CloseReason, sender == null ? "NULL" : sender.ToString()));
                if (!_EnableClosing && e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    WindowState = FormWindowState.Minimized;
                    ShowInTaskbar = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shuts down under a FormClose splash in this order: clear the watcher thread flag, kill
        /// the web server, remove the tray icon, stop the UDP sender. Then it stops every channel
        /// server before joining any, so they wind down together, followed by the display and SMS
        /// servers with joins, the e-mail sender and the watchers. Last, it saves the window
        /// geometry and stops the device log. All exceptions are swallowed.
        /// </summary>
        private void FormBabilon_Closed(object sender, FormClosedEventArgs e)
        {
            try
            {
                Program.Logger.AddLog(LogLevel.Information, string.Format("{0} bezárása - START", Program.ProgramName));
                this.Hide();

                FormClose formClose = new FormClose();
                formClose.StartPosition = FormStartPosition.CenterScreen;
                formClose.LProductVersion.Text = string.Format("Verzió: {0}", Program.ProgramVersion);
                formClose.Show(this);
                formClose.Refresh();

                // Stop only clears IsActive and does not join. The watcher thread may still be
                // finishing a loop pass while shutdown continues.
                Stop();
                StopWebServer();

                if (_NotifyIcon != null)
                    _NotifyIcon.Dispose();

                if (_udpSender != null)
                    _udpSender.Stop();

                if (_dictServer != null)
                {
                    foreach (ILowLevelServer server in _dictServer.Values)
                        server.Stop();
                    foreach (ILowLevelServer server in _dictServer.Values)
                        server.Thread.Join();
                }

                if (_serverDisplay != null)
                {
                    _serverDisplay.Stop();
                    _serverDisplay.Thread.Join();
                }

                if (_serverSMSSender != null)
                {
                    _serverSMSSender.Stop();
                    _serverSMSSender.Thread.Join();
                }

                if (_emailSender != null)
                    _emailSender.Stop();

                _disposeFileSystemWatchers();

                // Ablak pozíció mentése
                ProgramSettings.WindowSettings.Left = this.Left;
                ProgramSettings.WindowSettings.Top = this.Top;
                ProgramSettings.WindowSettings.Width = this.Width;
                ProgramSettings.WindowSettings.Height = this.Height;
                ProgramSettings.WindowSettings.State = WindowState;
                Screen screen = Screen.FromRectangle(new Rectangle(this.Left, this.Top, this.Width, this.Height));
                if (screen != null)
                {
                    // Screen.DeviceName may carry a trailing NUL and is cut there. When no NUL is
                    // found, the saved DeviceName is left unchanged.
                    int index = screen.DeviceName.IndexOf('\0');
                    if (index > -1)
                        ProgramSettings.WindowSettings.DeviceName = screen.DeviceName.Remove(index);
                }
                else
                    ProgramSettings.WindowSettings.DeviceName = "";
                // Saved after the geometry fields, so the next FormBabilon_Load restores this
                // position, size and state.
                ProgramSettings.SaveSettings();

                formClose.Close();

                Program.Logger.AddLog(LogLevel.Information, "APPLICATION CLOSED");
                Program.Logger.AddLog(LogLevel.Debug, string.Format("{0} bezárása - END", Program.ProgramName));
                Program.Logger.AddLog(LogLevel.Debug, "--------------------------------");

                if (MultiFileLoggerThread != null)
                    MultiFileLoggerThread.Stop();

                Thread.Sleep(100);
            }
            catch
            {
            }
        }

        private void TSMIAbout_Click(object sender, EventArgs e)
        {
            new TalsaTix.Config.frmAbout().ShowDialog();
        }

        /// <summary>
        /// Exit sets _EnableClosing. Bezárás below calls Close without it, so FormBabilon_Closing
        /// turns that into minimise-to-tray.
        /// </summary>
        private void TSMIExit_Click(object sender, EventArgs e)
        {
            _EnableClosing = true;
            Close();
        }

        private void TSMIClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The null check plus the modal ShowDialog allow only one dialog; the field is cleared
        /// when it closes.
        /// </summary>
        private void _CommunicationTSMI_Click(object sender, EventArgs e)
        {
            if (_communicationForm == null)
            {
                _communicationForm = new CommunicationForm(this) { StartPosition = FormStartPosition.CenterParent };
                _communicationForm.ShowDialog(this);
                _communicationForm = null;
            }
        }

        #endregion

        #region Naplózás beállítások

        /// <summary>
        /// Mirrors the enable check to _flt and to the saved settings. _initLoggersLogLevel also
        /// calls it directly with null EventArgs, which these handlers do not read.
        /// </summary>
        private void tsmiProgramLog_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    _flt.IsEnabled = true;
                    ProgramSettings.ProgramLogSettings.IsEnabled = true;
                }
                else
                {
                    _flt.IsEnabled = false;
                    ProgramSettings.ProgramLogSettings.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiProgramLog_CheckedChanged", "Hiba a program loggolás be/ki kapcsolásakor");
            }
        }

        /// <summary>
        /// Same as the program-log switch, for MultiFileLoggerThread and DeviceLogSettings.
        /// </summary>
        private void tsmiDeviceLog_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    MultiFileLoggerThread.IsEnabled = true;
                    ProgramSettings.DeviceLogSettings.IsEnabled = true;
                }
                else
                {
                    MultiFileLoggerThread.IsEnabled = false;
                    ProgramSettings.DeviceLogSettings.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiDeviceLog_CheckedChanged", "Hiba az eszköz loggolás be/ki kapcsolásakor");
            }
        }

        /// <summary>
        /// Level handlers treat LevelHighLimit as a set: a checked item adds its level once, an
        /// unchecked one removes it. The matching flag is saved with ProgramSettings on close. For
        /// example, unchecking Information when the list holds Information and Error leaves only
        /// Error.
        /// </summary>
        private void tsmiPLInformation_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!_flt.LevelHighLimit.Contains(LogLevel.Information))
                        _flt.LevelHighLimit.Add(LogLevel.Information);
                    ProgramSettings.ProgramLogSettings.IsInformation = true;
                }
                else
                {
                    if (_flt.LevelHighLimit.Contains(LogLevel.Information))
                        _flt.LevelHighLimit.Remove(LogLevel.Information);
                    ProgramSettings.ProgramLogSettings.IsInformation = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiPLInformation_CheckedChanged", "");
            }
        }

        /// <summary>
        /// Same add-once/remove pattern for LogLevel.Communication.
        /// </summary>
        private void tsmiPLCommunication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!_flt.LevelHighLimit.Contains(LogLevel.Communication))
                        _flt.LevelHighLimit.Add(LogLevel.Communication);
                    ProgramSettings.ProgramLogSettings.IsCommunication = true;
                }
                else
                {
                    if (_flt.LevelHighLimit.Contains(LogLevel.Communication))
                        _flt.LevelHighLimit.Remove(LogLevel.Communication);
                    ProgramSettings.ProgramLogSettings.IsCommunication = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiPLCommunication_CheckedChanged", "");
            }
        }

        /// <summary>
        /// Same pattern for LogLevel.Sql.
        /// </summary>
        private void tsmiPLSQL_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!_flt.LevelHighLimit.Contains(LogLevel.Sql))
                        _flt.LevelHighLimit.Add(LogLevel.Sql);
                    ProgramSettings.ProgramLogSettings.IsSQL = true;
                }
                else
                {
                    if (_flt.LevelHighLimit.Contains(LogLevel.Sql))
                        _flt.LevelHighLimit.Remove(LogLevel.Sql);
                    ProgramSettings.ProgramLogSettings.IsSQL = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiPLSQL_CheckedChanged", "");
            }
        }

        /// <summary>
        /// Same pattern for LogLevel.Warning.
        /// </summary>
        private void tsmiPLWarning_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!_flt.LevelHighLimit.Contains(LogLevel.Warning))
                        _flt.LevelHighLimit.Add(LogLevel.Warning);
                    ProgramSettings.ProgramLogSettings.IsWarning = true;
                }
                else
                {
                    if (_flt.LevelHighLimit.Contains(LogLevel.Warning))
                        _flt.LevelHighLimit.Remove(LogLevel.Warning);
                    ProgramSettings.ProgramLogSettings.IsWarning = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiPLWarning_CheckedChanged", "");
            }
        }

        /// <summary>
        /// Same pattern for LogLevel.Error.
        /// </summary>
        private void tsmiPLError_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!_flt.LevelHighLimit.Contains(LogLevel.Error))
                        _flt.LevelHighLimit.Add(LogLevel.Error);
                    ProgramSettings.ProgramLogSettings.IsError = true;
                }
                else
                {
                    if (_flt.LevelHighLimit.Contains(LogLevel.Error))
                        _flt.LevelHighLimit.Remove(LogLevel.Error);
                    ProgramSettings.ProgramLogSettings.IsError = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiPLError_CheckedChanged", "");
            }
        }

        /// <summary>
        /// Same pattern for LogLevel.Debug.
        /// </summary>
        private void tsmiPLDebug_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!_flt.LevelHighLimit.Contains(LogLevel.Debug))
                        _flt.LevelHighLimit.Add(LogLevel.Debug);
                    ProgramSettings.ProgramLogSettings.IsDebug = true;
                }
                else
                {
                    if (_flt.LevelHighLimit.Contains(LogLevel.Debug))
                        _flt.LevelHighLimit.Remove(LogLevel.Debug);
                    ProgramSettings.ProgramLogSettings.IsDebug = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmiPLError_CheckedChanged", "");
            }
        }

        /// <summary>
        /// Device-log level handlers use the same pattern on MultiFileLoggerThread.LevelHighLimit
        /// and DeviceLogSettings. The designer leaves these six unchecked; after
        /// _initLoggersLogLevel they match the saved settings.
        /// </summary>
        private void tsmi_DLInformation_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Information))
                        MultiFileLoggerThread.LevelHighLimit.Add(LogLevel.Information);
                    ProgramSettings.DeviceLogSettings.IsInformation = true;
                }
                else
                {
                    if (MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Information))
                        MultiFileLoggerThread.LevelHighLimit.Remove(LogLevel.Information);
                    ProgramSettings.DeviceLogSettings.IsInformation = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmi_DLInformation_CheckedChanged", "");
            }
        }

        private void tsmi_DLCommunication_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Communication))
                        MultiFileLoggerThread.LevelHighLimit.Add(LogLevel.Communication);
                    ProgramSettings.DeviceLogSettings.IsCommunication = true;
                }
                else
                {
                    if (MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Communication))
                        MultiFileLoggerThread.LevelHighLimit.Remove(LogLevel.Communication);
                    ProgramSettings.DeviceLogSettings.IsCommunication = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmi_DLCommunication_CheckedChanged", "");
            }
        }

        private void tsmi_DLSQL_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Sql))
                        MultiFileLoggerThread.LevelHighLimit.Add(LogLevel.Sql);
                    ProgramSettings.DeviceLogSettings.IsSQL = true;
                }
                else
                {
                    if (MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Sql))
                        MultiFileLoggerThread.LevelHighLimit.Remove(LogLevel.Sql);
                    ProgramSettings.DeviceLogSettings.IsSQL = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmi_DLSQL_CheckedChanged", "");
            }
        }

        private void tsmi_DLWarning_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Warning))
                        MultiFileLoggerThread.LevelHighLimit.Add(LogLevel.Warning);
                    ProgramSettings.DeviceLogSettings.IsWarning = true;
                }
                else
                {
                    if (MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Warning))
                        MultiFileLoggerThread.LevelHighLimit.Remove(LogLevel.Warning);
                    ProgramSettings.DeviceLogSettings.IsWarning = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmi_DLWarning_CheckedChanged", "");
            }
        }

        private void tsmi_DLError_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Error))
                        MultiFileLoggerThread.LevelHighLimit.Add(LogLevel.Error);
                    ProgramSettings.DeviceLogSettings.IsError = true;
                }
                else
                {
                    if (MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Error))
                        MultiFileLoggerThread.LevelHighLimit.Remove(LogLevel.Error);
                    ProgramSettings.DeviceLogSettings.IsError = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmi_DLError_CheckedChanged", "");
            }
        }

        private void tsmi_DLDebug_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
                if (tsmi.Checked)
                {
                    if (!MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Debug))
                        MultiFileLoggerThread.LevelHighLimit.Add(LogLevel.Debug);
                    ProgramSettings.DeviceLogSettings.IsDebug = true;
                }
                else
                {
                    if (MultiFileLoggerThread.LevelHighLimit.Contains(LogLevel.Debug))
                        MultiFileLoggerThread.LevelHighLimit.Remove(LogLevel.Debug);
                    ProgramSettings.DeviceLogSettings.IsDebug = false;
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "tsmi_DLDebug_CheckedChanged", "");
            }
        }

        #endregion

        #region Web szerver

        /// <summary>
        /// Launches the configured executable without a window or shell, passing only the site
        /// name. It returns without starting anything when the path or the site name is empty.
        /// Failures are only logged, so the rest of startup continues.
        /// </summary>
        public void StartWebServer(string webServerPath, string webServerPort, string webSitePath, string webSiteName)
        {
            try
            {
                if (string.IsNullOrEmpty(webServerPath) || string.IsNullOrEmpty(webSiteName))
                    return;

                Program.Logger.AddLog(LogLevel.Information, string.Format("WebSzerver indítása! weboldal: {0}", webSiteName));

                _webServerProcess = new Process();
                _webServerProcess.StartInfo.FileName = webServerPath;
                // A weboldal neve egyetlen, idézőjelek közé zárt argumentumként kerül átadásra
                _webServerProcess.StartInfo.Arguments = string.Format("\"/site:{0}\"", webSiteName.Replace("\"", ""));
                _webServerProcess.StartInfo.CreateNoWindow = true;
                _webServerProcess.StartInfo.UseShellExecute = false;
                _webServerProcess.Start();

                Program.Logger.AddLog(LogLevel.Information, "WebSzerver elindult!");
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "LaunchWebServer", "Hiba a web szerver indításakor!");
            }
        }

        /// <summary>
        /// Kill ends the process if one was started. If it has already exited, the resulting
        /// exception is only logged.
        /// </summary>
        public void StopWebServer()
        {
            try
            {
                if (_webServerProcess != null)
                {
                    _webServerProcess.Kill();
                    Program.Logger.AddLog(LogLevel.Information, "WebSzerver leállt!");
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "StopWebServer", "Hiba a web szerver leállításakor!");
            }
        }

        #endregion

        #region Timer

        /// <summary>
        /// The SMS modem server and, while a modem is attached, its device. _deviceSMSSender is
        /// null whenever no device is connected, and the SMS callback then sends nothing.
        /// </summary>
        private ILowLevelServer _serverSMSSender;
        private SMSSenderProjectDevice _deviceSMSSender;

        /// <summary>
        /// A WinForms timer, so ticks run on the UI thread and do not overlap.
        /// </summary>
        private System.Windows.Forms.Timer _timer;

        /// <summary>
        /// Time gates: a step runs once its gate is in the past and then moves the gate forward.
        /// Starting at construction time lets each step run on its first chance.
        /// _dtTablaVerzioRefreshLogic belongs to the watcher thread; the others belong to timer
        /// steps.
        /// </summary>
        private DateTime _dtTablaVerzioRefreshLogic = DateTime.Now;
        private DateTime _dtProgramBeallitasLogic = DateTime.Now;
        private DateTime _dtHibalistaNincsEmailKuldveLogic = DateTime.Now;
        private DateTime _dtHibalistaNincsSMSKuldveLogic = DateTime.Now;
        private DateTime _dtDeviceInformationRefreshLogic = DateTime.Now;
        private DateTime _dtSerialPortNamesRefreshLogic = DateTime.Now;
        private DateTime _dtDeviceFirmwareVersionRefreshLogic = DateTime.Now;
        private DateTime _dtDeviceConnectionRefreshLogic = DateTime.Now;
        private DateTime _dtParancslistaRefreshLogic = DateTime.Now;
        private DateTime _dtCsatornaRefreshLogic = DateTime.Now;


        /// <summary>
        /// One-second interval. Created during _init but started in FormBabilon_Load after the
        /// display socket.
        /// </summary>
        private void _initTimer()
        {
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = 1 * 1000;
            _timer.Tick += new EventHandler(_Timer_Tick);
        }

        /// <summary>
        /// Runs the steps in this order on every tick. Gated steps skip most ticks, and every step
        /// catches its own exceptions, so one failing step does not stop the others.
        /// </summary>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _deviceInformationRefreshLogic();

                _deviceCustomDataLogic();

                _serialPortNamesRefreshLogic();

                _deviceConnectionRefreshLogic();

                _fileSystemWatcherLogic();
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_Timer_Tick", "Hiba a Timerben");
            }
        }

        #region _Timer_Tick logic


        #region Weboldal segéd logika

        /// <summary>
        /// Once a second, sends every DeviceInformation packet to every connected display client.
        /// With 50 devices and 3 clients, a run makes 150 AddDeviceInformation calls. Both
        /// collections are copied with ToList first, so changes during the loop do not break
        /// enumeration. An exception postpones the next run by 5 seconds.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            try
            {
                if (_dtDeviceInformationRefreshLogic < DateTime.Now)
                {
                    // Lekérdezi az összes eszközt a southbound layeren
                    if (_serverDisplay != null)
                    {
                        // Eszköz lista - southbound layeren kommunikáló eszközök
                        var eszkozLista = _serverDisplay.DeviceCollection.ToList();

                        // Eszköz információk frissítése
                        // Az eszköz információ az eszköz adatain kívül az eszköz utolsó csatlakozását, 
                        // a display kommunikációs verziójának nevét és a 
                        // display kommunikációs verzió osztály hivatkozását tartalmazza
                        var eiList = DictDeviceInformation.Values.ToList();
                        foreach (var ei in eiList)
                        {
                            DeviceInformation tmpDI = ei.Data as DeviceInformation;

                            // A frissített információt elküldi a southbound layeren kommunikáló eszközöknek
                            foreach (DisplayProjectDevice device in eszkozLista)
                            {
                                device.AddDeviceInformation(ei);
                            }
                        }
                    }

                    // A következő frissítés késleltetése
                    _dtDeviceInformationRefreshLogic = DateTime.Now.AddSeconds(1);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_deviceInformationRefreshLogic", "Hiba a _deviceInformationRefreshLogic Logikában");

                // A hiba miatti késleltetés
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Every 5 seconds, compares the current names with the last list. A different count, or
        /// any position holding another name, replaces the list and queues a SerialPortNames
        /// packet. Order counts: [COM1, COM3] followed by [COM3, COM1] is reported as a change.
        /// Equal lists send nothing.
        /// </summary>
        private void _serialPortNamesRefreshLogic()
        {
            try
            {
                if (_dtSerialPortNamesRefreshLogic < DateTime.Now)
                {
                    var lsp = SerialPort.GetPortNames();

                    if (lsp.Length!=_listSerialPortNames.Count)
                    {
                        _listSerialPortNames = new List<string>(lsp);

                        var dbp1 = new DisplayBasePacketWithData(DisplayCommand.SerialPortNames, new DisplayPacketListSerialPorts(_listSerialPortNames));
                        AddCustomData(dbp1);

                    }
                    else
                    {
                        for(int i=0;i<lsp.Length;i++)
                        {
                            if (lsp[i] != _listSerialPortNames[i])
                            {
                                _listSerialPortNames = new List<string>(lsp);

                                var dbp1 = new DisplayBasePacketWithData(DisplayCommand.SerialPortNames, new DisplayPacketListSerialPorts(_listSerialPortNames));
                                AddCustomData(dbp1);
                                break;
                            }
                        }

                    }

                    // A következő frissítés késleltetése
                    _dtSerialPortNamesRefreshLogic = DateTime.Now.AddSeconds(5);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_deviceInformationRefreshLogic", "Hiba a _deviceInformationRefreshLogic Logikában");
            }
        }

        #endregion

        #region SouthBound logika

        /// <summary>
        /// Count is read once, so packets added while the loop runs wait for the next tick. Each
        /// dequeued packet goes to every client in the snapshot. With no display server the queue
        /// is left untouched and keeps filling.
        /// </summary>
        private void _deviceCustomDataLogic()
        {
            try
            {
                if (_serverDisplay != null)
                {
                    // A sor hossza
                    int customDataCount = _queueCustomData.Count;

                    if (customDataCount == 0)
                        return;

                    // Eszköz lista - southbound layeren kommunikáló eszközök
                    var eszkozLista = _serverDisplay.DeviceCollection.ToList();

                    // Csak az aktuális sor hosszúságáig olvassuk
                    for (int i = 0; i < customDataCount; i++)
                    {
                        // A queue-ból lekérdezzük az adatot
                        var dbp = _queueCustomData.Dequeue();

                        // A frissített információt elküldi a southbound layeren kommunikáló eszközöknek a queuban levő csomagokkal
                        foreach (DisplayProjectDevice device in eszkozLista)
                        {
                            device.AddCustomData(dbp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_deviceCustomDataLogic", "Hiba a _deviceCustomDataLogic Logikában");
            }
        }

        #endregion

        #region Firmware segéd logika

        /// <summary>
        /// Rebuilds the watchers after an Error event: detach the old ones, create new ones on the
        /// same folder and enable them. If creation throws, the flag stays false and the next tick
        /// tries again.
        /// </summary>
        private void _fileSystemWatcherLogic()
        {
            try
            {
                if (_isFileSystemWatcherRunning == false)
                {
                    Program.Logger.AddLog(LogLevel.Debug, "_fileSystemWatcherLogic >> A file system figyelők nem futnak");

                    _disposeFileSystemWatchers();

                    _initFirmwareFolderWatcher();

                    _fswFirmware.EnableRaisingEvents = true;
                    _fswFirmwareHexenc.EnableRaisingEvents = true;

                    _isFileSystemWatcherRunning = true;

                    Program.Logger.AddLog(LogLevel.Debug, "_fileSystemWatcherLogic >> A file system figyelők újraindítva");
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_fileSystemWatcherLogic", "Hiba a _fileSystemWatcherLogic Logikában");
            }
        }

        #endregion

        #region Eszköz csatlakozási logika

        /// <summary>
        /// Every 10 seconds, checks devices that have PC settings with IsRiasztasHaOffline set. An
        /// offline device raises HIBA_NINCS_CSATLAKOZVA once, if it was seen online since start,
        /// its record has a real connect time, and its disconnect time plus
        /// RiasztasHaOfflineHatarido seconds has passed. Back online, it gets CSATLAKOZVA_VAN if an
        /// offline notice had been raised, and the flag resets.
        /// </summary>
        private void _deviceConnectionRefreshLogic()
        {
            try
            {
                if (_dtDeviceConnectionRefreshLogic < DateTime.Now)
                {
                    var eiList = DictDeviceInformation.Values.ToList();
                    foreach (var ei in eiList)
                    {
                        DeviceInformation tmpDI = ei.Data as DeviceInformation;
                        if (DictDeviceSettingsPC.ContainsKey(tmpDI.DBDevice.Id))
                        {
                            var di = DictDeviceSettingsPC[tmpDI.DBDevice.Id];

                            // Example: with a deadline of 300 and a disconnect at 10:00:00, a
                            // check at 10:04:55 does nothing. The first check after 10:05:00
                            // registers the notice, about 10 seconds late at most because of the
                            // gate.
                            uint riasztasHaOfflineHatarido = di.RiasztasHaOfflineHatarido;
                            // Ha felügyelve van az eszköz, csak akkor generálunk hibát
                            if (di.IsRiasztasHaOffline)
                            {
                                // Has nincs csatlakozva akkor generálunk hibát
                                if (tmpDI.DBCsatlakozas.IsOnline == false)
                                {
                                    // biztosítjuk, hogy ne már csatlakozott eszköz eselen generáljunk hibát
                                    bool isDeviceConnected = false;
                                    // A missing entry counts as not connected, so a device offline
                                    // since program start never raises a notice.
                                    if(DictIsConnected.ContainsKey(tmpDI.DBDevice.Id))
                                        isDeviceConnected = DictIsConnected[tmpDI.DBDevice.Id];

                                    

                                    // Ha nem volt generálva a hiba, hogy ne generál ugyanarra folyamatos hibát, 
                                    if (!DictIsHibaGenerated[tmpDI.DBDevice.Id] && (isDeviceConnected==true) &&
                                            // és ne is régiből hozott adatbázis rekord legyen a vizsgáltalt
                                            !tmpDI.DBCsatlakozas.UDTCsatlakozas.IsEqual(MicroDateTime.MinValue) && 
                                            // és a felügyeleti ideje letelt
                                            tmpDI.DBCsatlakozas.DTLecsatlakozas.AddSeconds(riasztasHaOfflineHatarido) < DateTime.Now)
                                    {
                                        try
                                        {
                                            _repoErtesites.ErtesitesRegisztracio(tmpDI.DBDevice.Id, LogType.HIBA_NINCS_CSATLAKOZVA, DateTimeServer.Instance.DTNow,
                                                string.Format("A(z) '{0}' eszkoz nincs csatlakozva {1} masodperce! Utolso lecsatlakozas ideje: {2}",
                                                tmpDI.DBDevice.Nev, riasztasHaOfflineHatarido, tmpDI.DBCsatlakozas.DTLecsatlakozas.ToString("yyyy.MM.dd HH:mm:ss")), "");
                                            // The flag is set only after registration succeeds, so
                                            // a registration that throws is tried again at the
                                            // next check.
                                            DictIsHibaGenerated[tmpDI.DBDevice.Id] = true;
                                        }
                                        catch (Exception ex)
                                        {
                                            Program.LogException(ex, "_dtDeviceConnectionRefreshLogic", "Hiba a _dtDeviceConnectionRefreshLogic logikában");
                                        }
                                    }
                                }
                                // Ha újra online lett, generálunk visszaállási hibát is
                                else
                                {
                                    // The entry is added on first sight only; nothing in this
                                    // class sets it back to false.
                                    if (!DictIsConnected.ContainsKey(tmpDI.DBDevice.Id))
                                        DictIsConnected.Add(tmpDI.DBDevice.Id, true);

                                    if (DictIsHibaGenerated[tmpDI.DBDevice.Id])
                                    {
                                        _repoErtesites.ErtesitesRegisztracio(tmpDI.DBDevice.Id, LogType.CSATLAKOZVA_VAN, DateTimeServer.Instance.DTNow,
                                            string.Format("A(z) '{0}' eszkoz becsatlakozott {1} -kor!",
                                            tmpDI.DBDevice.Nev, tmpDI.DBCsatlakozas.DTCsatlakozas.ToString("yyyy.MM.dd HH:mm:ss")), "");
                                    }
                                    // Reset on every online check, so a later outage can raise a
                                    // new notice.
                                    DictIsHibaGenerated[tmpDI.DBDevice.Id] = false;
                                }
                            }
                        }
                    }

                    _dtDeviceConnectionRefreshLogic = DateTime.Now.AddSeconds(10);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_dtDeviceConnectionRefreshLogic", "Hiba a _dtDeviceConnectionRefreshLogic logikában");
            }
        }

        #endregion

        #endregion

        #endregion

        #region Thread

        /// <summary>
        /// Body of the database-watcher thread. It opens its own connection, exiting the process on
        /// failure, then builds its repositories, copies a few versions straight from the database,
        /// applies program settings and fills DBEszkozProvider. While IsActive, it applies version
        /// changes about every 5 seconds and queues a copy of _tablaVerzio for display clients.
        /// Loop errors are logged and followed by a 1-second pause; an error before the loop ends
        /// the thread.
        /// </summary>
        private void ThreadProcess()
        {
            try
            {
                Program.Logger.AddLog("", LogLevel.Information, "Adatbázis figyelő elindítva.");

                _dmThread = new DM(Program.Logger, ConfigSettings.DBDatasource, ConfigSettings.DBDatabase, ConfigSettings.DBPort);
                if (_dmThread.ConnectDatabase("BABILON", "<DB_PASSWORD>"))
                {
                    Program.Logger.AddLog("DatabaseWatcher", LogLevel.Information, string.Format("ADATBAZIS KAPCSOLAT LETREJOTT."));
                }
                else
                {
                    Program.Logger.AddLog("DatabaseWatcher", LogLevel.Error, string.Format("NEM SIKERULT CSATLAKOZNI AZ ADATBAZISHOZ! "));

                    // Clears the run flag and exits the whole process, since every later step
                    // needs this connection.
                    IsActive = false;
                    Thread.Sleep(200);
                    System.Windows.Forms.Application.Exit();
                    Environment.Exit(0);
                }

                var repo = new RepositoryInfo(_dmThread);
                _repoThreadCsatorna = new CsatornaRepository(repo);
                _repoThreadErtesites = new ErtesitesRepository(repo);
                _repoThreadEszkoz = new EszkozRepository(repo);
                _repoThreadProgramBeallitasok = new ProgramBeallitasokRepository(repo);
                _repoThreadBeallitasok = new BeallitasokRepository(repo);
                _repoThreadBeallitasokPC = new BeallitasokPCRepository(repo);
                _repoThreadBeallitasokDinamikus = new BeallitasokDinamikusRepository(repo);
                _repoThreadParancs = new ParancsRepository(repo);
                _repoThreadStruktura = new StrukturaRepository(repo);
                _repoThreadTablaVerzio = new TablaVerzioRepository(repo);


                // Only ParancsVerzio, UtvonalCsomopontVerzio and UtvonalVerzio start at the
                // database values, so existing commands are not treated as new. Every other field
                // starts from new DBTablaVerzio(). Any database value above it makes the first
                // poll load that table, which is also where channel servers are first started.
                DBTablaVerzio tablaVerzioAdatbazis = _repoThreadTablaVerzio.TablaVerziokLekerdezes();
                _tablaVerzio.ParancsVerzio = tablaVerzioAdatbazis.ParancsVerzio;
                _tablaVerzio.UtvonalCsomopontVerzio = tablaVerzioAdatbazis.UtvonalCsomopontVerzio;
                _tablaVerzio.UtvonalVerzio = tablaVerzioAdatbazis.UtvonalVerzio;

                // Program beállítása az adatbázisból
                _programBeallitasFrissitesCore();
                // Set after the call, so the first poll does not load program settings a second
                // time.
                _tablaVerzio.ProgramBeallitasVerzio = tablaVerzioAdatbazis.ProgramBeallitasVerzio;
                

                // Version 0 is passed, so the provider gets whatever that query returns from the
                // lowest version before the loop starts.
                List<DBDevice> deviceList = _repoThreadEszkoz.EszkozLekerdezesVerzio(0);
                DBEszkozProvider.Instance.Add(deviceList);

                #region Fő ciklus

                while (IsActive)
                {
                    try
                    {
                        // _tablaVerzioFrissites sleeps one second itself, so successive polls
                        // start roughly 6 seconds apart plus query and processing time.
                        if (_dtTablaVerzioRefreshLogic < DateTime.Now)
                        {
                            _tablaVerzioFrissites();
                            _dtTablaVerzioRefreshLogic = DateTime.Now.AddSeconds(5);

                            // Enqueued directly rather than through AddCustomData, so the
                            // 1000-item limit does not apply here. The displays get the Copy()
                            // result, not the live object later polls change.
                            _queueCustomData.Enqueue(new DisplayBasePacketWithData(DisplayCommand.TablaVerzio, _tablaVerzio.Copy() as IPacket));
                        }
                    }
                    catch (DBException ex)
                    {
                        Program.LogException(ex, "ThreadProcess - DBException", "Hiba az adatbázis figyelő futásakor");
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "ThreadProcess - Exception", "Hiba az adatbázis figyelő futásakor");
                        Thread.Sleep(1000);
                    }
                    // The 100 ms sleep keeps the loop from spinning between gate checks. Stop
                    // takes effect at the next IsActive check.
                    Thread.Sleep(100);
                }

                #endregion
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "ThreadProcess", "Hiba az adatbázis figyelő futásakor - adatbázis figyelő leállt");
            }
            Program.Logger.AddLog("DatabaseWatcher", LogLevel.Debug, "AdatbazisFigyelo leallt.");
        }

        #region Thread adatbazis műveletek

        /// <summary>
        /// Reads the database versions, waits a second and returns if nothing differs. Otherwise
        /// each lower field triggers its load in a fixed order. Channels, devices and commands
        /// adopt the highest version among loaded rows; the others take the database value. A
        /// helper that throws aborts the rest, leaving later fields unchanged so the next poll
        /// retries them.
        /// </summary>
        private void _tablaVerzioFrissites()
        {
            try
            {
                DBTablaVerzio tv = _repoThreadTablaVerzio.TablaVerziokLekerdezes();
                // Pauses the watcher thread one second after each read.
                Thread.Sleep(1000);

                // Nincs változás
                if (_tablaVerzio.Equals(tv))
                    return;

                // Channels are applied first, so servers started in this pass already receive the
                // device and setting updates of the same pass.
                if (_tablaVerzio.CsatornaVerzio < tv.CsatornaVerzio)
                {
                    // Example: with CsatornaVerzio 7, a database value of 10 and loaded rows at 8
                    // and 10, the field becomes 10. If the query returns no rows it stays 7, and
                    // the next poll loads again.
                    _tablaVerzio.CsatornaVerzio = _csatornaFrissites(_tablaVerzio.CsatornaVerzio);
                }

                if (_tablaVerzio.EszkozVerzio < tv.EszkozVerzio)
                {
                    _tablaVerzio.EszkozVerzio = _eszkozFrissites(_tablaVerzio.EszkozVerzio);
                }

                if (_tablaVerzio.BeallitasVerzio < tv.BeallitasVerzio)
                {
                    _eszkozBeallitasFrissites(_tablaVerzio.BeallitasVerzio);
                    _tablaVerzio.BeallitasVerzio = tv.BeallitasVerzio;
                }

                if (_tablaVerzio.BeallitasPCVerzio < tv.BeallitasPCVerzio)
                {
                    _eszkozBeallitasPCFrissites(_tablaVerzio.BeallitasPCVerzio);
                    _tablaVerzio.BeallitasPCVerzio = tv.BeallitasPCVerzio;
                }

                if (_tablaVerzio.BeallitasDinamikusVerzio < tv.BeallitasDinamikusVerzio)
                {
                    _eszkozBeallitasDinamikusFrissites(_tablaVerzio.BeallitasDinamikusVerzio);
                    _tablaVerzio.BeallitasDinamikusVerzio = tv.BeallitasDinamikusVerzio;
                }

                if (_tablaVerzio.ParancsVerzio < tv.ParancsVerzio)
                {
                    _tablaVerzio.ParancsVerzio = _deviceParancslistaFrissites(_tablaVerzio.ParancsVerzio);
                }

                if (_tablaVerzio.ProgramBeallitasVerzio < tv.ProgramBeallitasVerzio)
                {
                    _programBeallitasFrissitesCore();
                    _tablaVerzio.ProgramBeallitasVerzio = tv.ProgramBeallitasVerzio;
                }

                if (_tablaVerzio.StrukturaVerzio < tv.StrukturaVerzio)
                {
                    _strukturaFrissites(_tablaVerzio.StrukturaVerzio);
                    _tablaVerzio.StrukturaVerzio = tv.StrukturaVerzio;
                }

                if (_tablaVerzio.FelhasznaloErtesitesVerzio < tv.FelhasznaloErtesitesVerzio)
                {
                    _hibalistaNincsEmailKuldveFrissites();
                    _hibalistaNincsSMSKuldveFrissites();
                    _tablaVerzio.FelhasznaloErtesitesVerzio = tv.FelhasznaloErtesitesVerzio;
                }

                // This version has no load step here; it is only advanced.
                if (_tablaVerzio.UtvonalCsomopontVerzio < tv.UtvonalCsomopontVerzio)
                {
                    _tablaVerzio.UtvonalCsomopontVerzio = tv.UtvonalCsomopontVerzio;
                }

                // Runs on the UI thread through Send, so the watcher thread waits until every
                // device has handled TablaVerzioFrissites. The callback closes over tv, which is
                // also the state passed in.
                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        DBTablaVerzio tmpTablaVerzio = o as DBTablaVerzio;
                        foreach (ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                device.TablaVerzioFrissites(tmpTablaVerzio);
                            }
                        }

                        // These fields are copied without a load step in this class, after the
                        // devices have been given tv.
                        _tablaVerzio.KartyaCsoportVerzio = tv.KartyaCsoportVerzio;
                        _tablaVerzio.KartyaCsoportVerzioEszkoz = tv.KartyaCsoportVerzioEszkoz;
                        _tablaVerzio.KartyaVerzio = tv.KartyaVerzio;
                        _tablaVerzio.KartyaVerzioEszkoz = tv.KartyaVerzioEszkoz;
                        _tablaVerzio.KartyaIndexVerzioEszkoz = tv.KartyaIndexVerzioEszkoz;
                        _tablaVerzio.BentlevoVerzio = tv.BentlevoVerzio;
                        _tablaVerzio.BentlevoVerzioEszkoz = tv.BentlevoVerzioEszkoz;
                        _tablaVerzio.TulajdonsagVerzio = tv.TulajdonsagVerzio;
                        _tablaVerzio.VendegCsoportVerzio = tv.VendegCsoportVerzio;
                        _tablaVerzio.VendegVerzio = tv.VendegVerzio;
                        _tablaVerzio.FelhasznaloCsoportVerzio = tv.FelhasznaloCsoportVerzio;
                        _tablaVerzio.FelhasznaloVerzio = tv.FelhasznaloVerzio;
                        _tablaVerzio.ZonaVerzio = tv.ZonaVerzio;
                        _tablaVerzio.HibalistaVerzio = tv.HibalistaVerzio;
                        _tablaVerzio.MeroModulVerzio = tv.MeroModulVerzio;
                        _tablaVerzio.TeruletVerzio = tv.TeruletVerzio;
                        _tablaVerzio.ErtesitesVerzio = tv.ErtesitesVerzio;
                        _tablaVerzio.JarmuVerzio = tv.JarmuVerzio;
                        _tablaVerzio.CegVerzio = tv.CegVerzio;
                        _tablaVerzio.UtvonalVerzio = tv.UtvonalVerzio;
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_tablaVerzioFrissites", "Hiba a tábla verzió frissítő logikában");
                    }
                });
                // Send blocks until the callback finishes, so the fields it sets are in place
                // before the next loop pass enqueues a copy.
                _context.Send(sopc, tv);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_tablaVerzioFrissites", "Hiba a _tablaVerzioFrissites Logikában");
            }
        }

        /// <summary>
        /// Gets the device Ids whose settings rows are newer than verzio and hands the list to
        /// every channel device on the UI thread. An empty list throws, so the caller does not
        /// advance BeallitasVerzio and the same version is queried again on the next poll.
        /// </summary>
        private void _eszkozBeallitasFrissites(uint verzio)
        {
            try
            {
                // új verziójú rekordokhoz tartozó eszközØid
                List<uint> ujVerzioIds = _repoThreadBeallitasok.BeallitasokEszkozIdLekerdezes(verzio);
                if (ujVerzioIds.Count == 0)
                    throw new Exception(string.Format("Nincs beállítás rekord az új verzióhoz! verzió: {0}", verzio));

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<uint> tmpVerzioIds = o as List<uint>;
                        foreach (ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                // az eszközök beállítását frissítjük, hátta felismerik, hogy kell-e
                                // a beállítás paraméterben
                                device.BeallitasFrissites(tmpVerzioIds);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozBeallitasFrissites", "Hiba a beaállítás frissítő logikában");
                    }
                });
                _context.Send(sopc, ujVerzioIds);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozBeallitasFrissites", "Hiba a _eszkozBeallitasFrissites Logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Loads ParametersPC for each listed Id that already has device information, skipping the
        /// rest, and stores them in DictDeviceSettingsPC on the UI thread. Then it passes the Id
        /// list to every channel device. Both Send calls block, so the settings are in place before
        /// devices are told. An empty Id list throws, as in the other settings loads.
        /// </summary>
        private void _eszkozBeallitasPCFrissites(uint verzio)
        {
            try
            {
                // új verziójú rekordokhoz tartozó eszközØid
                List<uint> ujVerzioIds = _repoThreadBeallitasokPC.BeallitasokPCEszkozIdLekerdezes(verzio);
                if (ujVerzioIds.Count == 0)
                    throw new Exception(string.Format("Nincs PC-s beállítás rekord az új verzióhoz! verzió: {0}", verzio));

                // Meglévő eszközöknek beállítjuk az új verziójú beállításokat
                Dictionary<uint, ParametersPC> dictDeviceParametersPC = new Dictionary<uint, ParametersPC>();
                foreach (uint deviceId in ujVerzioIds)
                {
                    if (DictDeviceInformation.ContainsKey(deviceId))
                    {
                        // Parameters are read on the watcher thread before the Send, so the UI
                        // thread only swaps dictionary entries.
                        ParametersPC pc = _repoThreadBeallitasokPC.BeallitasokPCLekerdezes((DictDeviceInformation[deviceId].Data as DeviceInformation).DBDevice);
                        dictDeviceParametersPC.Add(deviceId, pc);
                    }
                }

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        Dictionary<uint, ParametersPC> tmp = o as Dictionary<uint, ParametersPC>;
                        foreach (var k in tmp.Keys)
                        {
                            if (DictDeviceSettingsPC.ContainsKey(k))
                                DictDeviceSettingsPC[k] = tmp[k];
                            else
                                DictDeviceSettingsPC.Add(k, tmp[k]);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozBeallitasPCFrissites", "Hiba a pc beaállítás frissítő logikában");
                    }
                });
                _context.Send(sopc, dictDeviceParametersPC);

                SendOrPostCallback sopc2 = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<uint> tmpVerzioIds = o as List<uint>;
                        foreach (ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                // az eszközök beállítását frissítjük, hátta felismerik, hogy kell-e
                                // a beállítás paraméterben
                                device.BeallitasPCFrissites(tmpVerzioIds);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozBeallitasPCFrissites", "Hiba a pc beaállítás frissítő logikában");
                    }
                });
                _context.Send(sopc2, ujVerzioIds);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozBeallitasPCFrissites", "Hiba a _eszkozBeallitasPCFrissites Logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as the plain settings load, with the Ids of changed dynamic settings and
        /// BeallitasDinamikusFrissites.
        /// </summary>
        private void _eszkozBeallitasDinamikusFrissites(uint verzio)
        {
            try
            {
                // változott rekordokhoz tartozó eszközØid
                List<uint> ujVerzioIds = _repoThreadBeallitasokDinamikus.ValtozottBeallitasEszkozIdLekerdezes(verzio);
                if(ujVerzioIds.Count==0)
                    throw new Exception(string.Format("Nincs dinamikus beállítás rekord az új verzióhoz! verzió: {0}", verzio));

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<uint> tmpVerzioIds = o as List<uint>;
                        foreach(ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                device.BeallitasDinamikusFrissites(tmpVerzioIds);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Program.LogException(ex, "_eszkozBeallitasDinamikusFrissites", "Hiba a dinamikus beaállítás frissítő logikában");
                    }
                });
                _context.Send(sopc, ujVerzioIds);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozBeallitasDinamikusFrissites", "Hiba a _eszkozBeallitasDinamikusFrissites Logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Queries notifications with no e-mail sent. On the UI thread, each one whose user has an
        /// e-mail address goes to the e-mail sender and is marked Folyamatban; ones without an
        /// address are left as they are. A failure on one notification is logged and the rest
        /// continue.
        /// </summary>
        private void _hibalistaNincsEmailKuldveFrissites()
        {
            try
            {
                if (_emailSender != null)
                {
                    List<DBErtesites> tmpErtesitesList = _repoThreadErtesites.ErtesitesNincsEmailKuldveLekerdezes();
                    SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                    {
                        try
                        {
                            List<DBErtesites> tmpErtesitesList2 = o as List<DBErtesites>;
                            foreach (DBErtesites ertesites in tmpErtesitesList2)
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(ertesites.Felhasznalo.Email))
                                    {
                                        _emailSender.AddHiba(ertesites);
                                        // The state is written after AddHiba, so if AddHiba throws
                                        // the notification stays unmarked.
                                        _repoThreadErtesites.ErtesitesEmailAllapot(ertesites, DBErtesitesEmailAllapot.Folyamatban);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Program.LogException(ex, "_hibalistaNincsEmailKuldveFrissites", ex.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Program.LogException(ex, "_hibalistaNincsEmailKuldveFrissites", "Hiba a _hibalistaNincsEmailKuldveFrissites logikában");

                        }
                    });
                    _context.Send(sopc, tmpErtesitesList);
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_hibalistaNincsEmailKuldveLogic", ex.ToString());
            }
        }

        /// <summary>
        /// Notifications without a sent SMS go to the SMS sender modem, as the e-mails above go to
        /// the e-mail sender, when the modem is connected and the user has a phone number.
        /// </summary>
        private void _hibalistaNincsSMSKuldveFrissites()
        {
            // Uses the same query-then-Send pattern. If no modem device is attached, the whole
            // batch is skipped and stays unmarked.
            try
            {
                List<DBErtesites> tmpErtesitesList = _repoThreadErtesites.ErtesitesNincsSMSKuldveLekerdezes();
                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        if (_deviceSMSSender == null)
                            return;
                        foreach (DBErtesites ertesites in o as List<DBErtesites>)
                        {
                            if (!string.IsNullOrEmpty(ertesites.Felhasznalo.Telefonszam))
                            {
                                // Unlike the e-mail path, the state is marked Folyamatban before
                                // SendSMS is called.
                                _repoThreadErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.Folyamatban);
                                _deviceSMSSender.SendSMS(this, ertesites);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_hibalistaNincsSMSKuldveFrissites", "Hiba a _hibalistaNincsSMSKuldveFrissites logikában");
                    }
                });
                _context.Send(sopc, tmpErtesitesList);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_hibalistaNincsSMSKuldveFrissites", ex.ToString());
            }
        }

        /// <summary>
        /// Returns the highest Verzio among command rows above verzio, or verzio itself when there
        /// are none. If any device has pending commands, it passes those device Ids to every
        /// channel device on the UI thread. Example: verzio 20 with rows at 21 and 23 returns 23.
        /// </summary>
        private uint _deviceParancslistaFrissites(uint verzio)
        {
            uint ujVerzio = verzio;
            try
            {
                List<DBParancs> lp = _repoThreadParancs.ParancsLekerdezesVerzio(verzio);

                foreach (DBParancs uj in lp)
                {
                    if (uj.Verzio > ujVerzio)
                        ujVerzio = (uint)uj.Verzio;
                }

                // The pending-command query takes no version, so its Id list does not depend on
                // which command rows were new.
                List<uint> tmpEszkozIds = _repoThreadParancs.FuggoParancsEszkozIdLekerdezes();
                if (tmpEszkozIds.Count == 0)
                {
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("Nincs függő parancs! új verzió : {0}", ujVerzio));
                    return ujVerzio;
                }

                Program.Logger.AddLog(LogLevel.Debug, string.Format("Függő parancsok száma: {0}, újverzió: {1}", tmpEszkozIds.Count, ujVerzio));

                SendOrPostCallback sopc3 = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<uint> tmpEszkozId2s = o as List<uint>;
                        foreach (ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                device.ParancsFrissites(tmpEszkozId2s);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_deviceParancslistaFrissites", "Hiba a parancs lista frissítő logikában");
                    }
                });
                _context.Send(sopc3, tmpEszkozIds);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_deviceParancslistaFrissites", "Hiba a _deviceParancslistaFrissites Logikában");
                throw ex;
            }
            return ujVerzio;
        }

        /// <summary>
        /// Loads program settings and, on the UI thread, hands them to the e-mail sender if it
        /// exists. Called once before the watcher loop and again whenever ProgramBeallitasVerzio
        /// rises.
        /// </summary>
        private void _programBeallitasFrissitesCore()
        {
            try
            {
                DBProgramBeallitas pb = _repoThreadProgramBeallitasok.ProgramBeallitasokLekerdezes();

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        DBProgramBeallitas tmp = o as DBProgramBeallitas;
                        if (_emailSender != null)
                        {
                            _emailSender.DBProgramBeallitas = tmp;
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_programBeallitasFrissites", "Hiba a program beállítás frissítő logikában");

                    }
                });
                _context.Send(sopc, pb);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_programBeallitasFrissitesCore", "Hiba a program beállítás logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Loads structure rows newer than verzio and passes them to every channel device. An empty
        /// result throws, so StrukturaVerzio is not advanced.
        /// </summary>
        private void _strukturaFrissites(uint verzio)
        {
            try
            {
                // új verziójú rekordokhoz tartozó műveleteØid, a műveletekhez tartozó 
                // eszközlistával együtt
                List<DBStruktura> ujStrukturak = _repoThreadStruktura.StrukturaLekerdezesVerzio(verzio);
                if (ujStrukturak.Count == 0)
                    throw new Exception(string.Format("Nincs struktúra rekord az új verzióhoz! verzio: {0}", verzio));

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<DBStruktura> tmpUjStrukturak = o as List<DBStruktura>;
                        foreach (ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                // a műveleteket frissítjük, hátta felismerik, hogy kell-e
                                // a művelet paraméterben
                                device.StrukturaFrissites(tmpUjStrukturak);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozStrukturaFrissites", "Hiba a struktúra frissítő logikában");
                    }
                });
                _context.Send(sopc, ujStrukturak);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozStrukturaFrissites", "Hiba a _eszkozStrukturaFrissites Logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Loads channel rows newer than verzio and applies each one on the UI thread. A known,
        /// undeleted channel failing IsEquals is stopped, joined, removed and started again; an
        /// equal one only refreshes its devices. A deleted one is stopped and removed; an unknown
        /// undeleted one is started. If the batch holds the BARMELY channel, its devices are
        /// fetched and pushed to every channel device.
        /// </summary>
        private uint _csatornaFrissites(uint verzio)
        {
            uint ujCsatornaVerzio = verzio;

            try
            {
                // új verziójú rekordok csatornák
                // && törölt vagy lezárt csatornákat nem tölti fel!
                List<DBCsatorna> ujCsatornaList = _repoThreadCsatorna.CsatornaLekerdezes(verzio);
                foreach (DBCsatorna csat in ujCsatornaList)
                {
                    if (csat.Verzio > ujCsatornaVerzio)
                        ujCsatornaVerzio = (uint)csat.Verzio;
                }

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<DBCsatorna> tmplist = o as List<DBCsatorna>;
                        foreach (DBCsatorna csat in tmplist)
                        {
                            if (_dictCsatorna.ContainsKey(csat.Id))
                            {
                                if (!csat.IsDeleted)
                                {
                                    if (!_dictCsatorna[csat.Id].IsEquals(csat))
                                    {
                                        // Thread.Join runs on the UI thread, so the window does
                                        // not respond until that server thread ends. Removing the
                                        // entries before _startServer keeps the Add calls in
                                        // StartSocket and StartSerial from meeting an existing
                                        // key.
                                        _dictServer[csat.Id].Stop();
                                        _dictServer[csat.Id].Thread.Join();
                                        _dictServer.Remove(csat.Id);
                                        _dictCsatorna.Remove(csat.Id);
                                        DictCsatornaTelepites.Remove(csat.Id);
                                        _startServer(csat);
                                    }
                                    else
                                    {
                                        // Only this channel's server refreshes its devices; other
                                        // servers are not touched.
                                        List<ILowLevelDevice> deviceList = (from d in _dictServer[csat.Id].DeviceCollection select d).ToList();
                                        foreach (ProjectDevice device in deviceList)
                                        {
                                            device.CsatornaEszkozokFrissites();
                                        }
                                    }
                                }
                                else
                                {
                                    _dictServer[csat.Id].Stop();
                                    _dictServer[csat.Id].Thread.Join();
                                    _dictServer.Remove(csat.Id);
                                    _dictCsatorna.Remove(csat.Id);
                                    DictCsatornaTelepites.Remove(csat.Id);
                                }
                            }
                            else
                            {
                                if (!csat.IsDeleted)
                                    _startServer(csat);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_csatornaFrissites", "Hiba a csatorna frissítő logikában");
                    }
                });
                _context.Send(sopc, ujCsatornaList);

                foreach (DBCsatorna csat in ujCsatornaList)
                {
                    if (csat.Id == DBCsatorna.BARMELY.Id)
                    {
                        // Runs on the watcher thread after the first Send has returned, so channel
                        // changes are already applied.
                        Dictionary<uint, DBDevice> tmpOsszesEszkozMinuszCsatornak = _repoThreadCsatorna.EszkozLekerdezesCsatornahoz(DBCsatorna.BARMELY);
                        SendOrPostCallback sopc2 = new SendOrPostCallback(delegate(object o)
                        {
                            try
                            {
                                Dictionary<uint, DBDevice> tmpOsszesEszkozMinuszCsatornak2 = o as Dictionary<uint, DBDevice>;
                                foreach (ILowLevelServer server in _dictServer.Values)
                                {
                                    List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                                    foreach (ProjectDevice device in deviceList)
                                    {
                                        device.BarmelyCsatornaEszkozokFrissites(tmpOsszesEszkozMinuszCsatornak2);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Program.LogException(ex, "_csatornaFrissites", "Hiba a csatorna frissítő logikában");
                            }
                        });
                        _context.Send(sopc2, tmpOsszesEszkozMinuszCsatornak);
                        // Only the first BARMELY row is used; the loop stops there.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_csatornaFrissites", "Hiba a _csatornaFrissites Logikában");
                throw ex;
            }
            return ujCsatornaVerzio;
        }

        /// <summary>
        /// Loads devices newer than verzio and adds them to DBEszkozProvider. On the UI thread, it
        /// registers device information for new, undeleted, non-system devices, seeds Offline
        /// installation records for non-virtual ones and passes the whole list to every channel
        /// device. The highest Verzio seen is computed inside the Send callback, so it is ready
        /// when Send returns. With no rows it returns verzio unchanged.
        /// </summary>
        private uint _eszkozFrissites(uint verzio)
        {
            uint ujEszkozVerzio = verzio;
            try
            {
                // új verziójú eszközök

                
                List<DBDevice> ujEszkozList = _repoThreadEszkoz.EszkozLekerdezesVerzio(verzio);

                DBEszkozProvider.Instance.Add(ujEszkozList);

                if (ujEszkozList.Count == 0)
                    return ujEszkozVerzio;

                

                SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        List<DBDevice> tmp = o as List<DBDevice>;
                        foreach (DBDevice device in tmp)
                        {

                            if (!device.IsSystem)
                            {
                                Program.Logger.AddLog(LogLevel.Debug, string.Format("Eszköz Id: {0}, IsDeleted: {1}", device.Id, device.IsDeleted));
                                // Ha a deviceId még nem szerepel a kommunikációs informáicók között és nem a törölt eszközhöz tartozó végrehajtás után van,
                                // akkor hozzáadjuk az eszköz információkhoz
                                if (!DictDeviceInformation.ContainsKey(device.Id) && !device.IsDeleted)
                                {
                                    Program.Logger.AddLog(LogLevel.Debug, string.Format("Új eszközt regisztráltak. Eszköz Id: {0}", device.Id));
                                    Program.Logger.AddLog(LogLevel.Debug, string.Format("Eszköz információs lista mérete: {0}", DictDeviceInformation.Count));
                                    // Stores a Copy() of the device record rather than the list
                                    // item passed to channel devices.
                                    var tmpDI = new DeviceInformation(device.Copy() as DBDevice);
                                    // For this device type, the status packet's Template is parsed
                                    // from the K3_TEMPLATE PC parameter. It is read through a
                                    // watcher-thread repository while that thread waits in Send.
                                    if (device.EszkozTipus.Id == DBEszkozTipus.KULLANCS3.Id)
                                    {
                                        var pc = _repoThreadBeallitasokPC.BeallitasokPCLekerdezes(tmpDI.DBDevice);
                                        (tmpDI.AllapotPacket.StatusBasePacket as TalsaTix.Devices.Kullancs3.Kullancs3DisplayStatusBasePacket).Template = ushort.Parse(pc[ParameterNamePC.K3_TEMPLATE.ToString()].Value);
                                    }
                                    tmpDI.Verzio = 1;
                                    DictDeviceInformation.Add(device.Id, new DisplayBasePacketWithData((byte)DisplayCommand.DeviceInformation, device.Id, tmpDI));
                                    if (!DictIsHibaGenerated.ContainsKey(device.Id))
                                        DictIsHibaGenerated.Add(device.Id, false);
                                    Program.Logger.AddLog(LogLevel.Debug, string.Format("Eszköz információs lista mérete: {0}", DictDeviceInformation.Count));
                                }

                                if (!Parser.CheckIsVirtualDevice(device.EszkozTipus.Id))
                                {
                                    if (!DictEszkozTelepites.ContainsKey(device.Id))
                                    {
                                        DictEszkozTelepites.Add(device.Id, new EszkozTelepites(device) { Allapot = EszkozTelepitesAllapot.Offline, DTAllapot = device.DatumIdo });
                                    }
                                }
                            }

                            // System devices are skipped above but still count toward the returned
                            // version.
                            if (device.Verzio > ujEszkozVerzio)
                                ujEszkozVerzio = (uint)device.Verzio;
                        }

                        // az új eszközöket ráadjuk a megfelelő csatornára
                        foreach (ILowLevelServer server in _dictServer.Values)
                        {
                            List<ILowLevelDevice> deviceList = server.DeviceCollection.ToList();

                            foreach (ProjectDevice device in deviceList)
                            {
                                // Every channel device receives the full list, system and deleted
                                // devices included.
                                device.EszkozFrissites(tmp);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozFrissites", "Hiba az eszköz frissítő logikában");
                    }
                });
                _context.Send(sopc, ujEszkozList);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozFrissites", "Hiba a _eszkozFrissites Logikában");
                throw ex;
            }
            return ujEszkozVerzio;
        }
        #endregion

        #region Server

        /// <summary>
        /// The channel whose Id equals DBCsatorna.VIRTUALIS.Id always gets a virtual server,
        /// whatever its Tipus. Serial and both TCP types start only when the channel is neither
        /// system nor deleted. Any other type starts nothing.
        /// </summary>
        private void _startServer(DBCsatorna csatorna)
        {
            if (csatorna.Id == DBCsatorna.VIRTUALIS.Id)
            {
                StartVirtual(csatorna);
            }
            else
            {
                switch (csatorna.Tipus)
                {
                    case CsatornaTipus.SorosPort:
                        if (!csatorna.IsSystem && !csatorna.IsDeleted)
                            StartSerial(csatorna);
                        break;
                    case CsatornaTipus.TCP_IP:
                    case CsatornaTipus.FIX_TCP_IP:
                        if (!csatorna.IsSystem && !csatorna.IsDeleted)
                            StartSocket(csatorna);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a socket server on the channel's IP and port, wires its events and records
        /// channel, server and installation state under the channel Id, then starts it. The three
        /// Add calls come before Start and throw for an Id already present, so a channel runs at
        /// most once until removed.
        /// </summary>
        private void StartSocket(DBCsatorna csatorna)
        {
            Program.Logger.AddLog(LogLevel.Debug, "StartSocket fuggveny - start");
            CsatornaTelepites csatornaTelepites;
            csatornaTelepites = new CsatornaTelepites(csatorna, CsatornaTelepitesAllapot.TCPPortFigyelve);
            csatorna.CsatornaTelepites = csatornaTelepites;
            ILowLevelServer server;
            DeviceImplementation deviceImplementation = new DeviceImplementation(this, csatorna);
            server = new SocketLowLevelServer(deviceImplementation, IPAddress.Parse(csatorna.IPCim), csatorna.IPPort,
                csatorna.GetLogfileName(), Program.LogFolderPath, 10 * 1024 * 1024, 50);
            server.Tag = csatorna;
            server.ServerLogger.LevelHighLimit = ConfigSettings.ServerLogLevel;
            server.ThreadException += _server_ThreadException;
            server.DeviceConnected += _server_DeviceConnected;
            server.DeviceDisconnected += _server_DeviceDisconnected;
            server.ServerStopped += _server_ServerStopped;
            Program.Logger.AddLog(LogLevel.Information, string.Format("TCP/IP szerver létrehozva; IP: {0}, Port: {1}", csatorna.IPCim, csatorna.IPPort));
            _dictCsatorna.Add(csatorna.Id, csatorna);
            _dictServer.Add(csatorna.Id, server);
            DictCsatornaTelepites.Add(csatorna.Id, csatornaTelepites);
            server.Start();
            Program.Logger.AddLog(LogLevel.Information, string.Format("TCP/IP szerver elindítva"));
            Program.Logger.AddLog(LogLevel.Debug, "StartSocket fuggveny - end");
        }

        /// <summary>
        /// Serial counterpart of StartSocket. Installation state starts as SorosPortNincsMegnyitva
        /// and moves to SorosPortMegnyitva when a device connects.
        /// </summary>
        private void StartSerial(DBCsatorna csatorna)
        {
            Program.Logger.AddLog(LogLevel.Debug, "StartSerial fuggveny - start");
            CsatornaTelepites csatornaTelepites;
            csatornaTelepites = new CsatornaTelepites(csatorna, CsatornaTelepitesAllapot.SorosPortNincsMegnyitva);
            csatorna.CsatornaTelepites = csatornaTelepites;
            ILowLevelServer server;
            DeviceImplementation deviceImplementation = new DeviceImplementation(this, csatorna);
            server = new SerialLowLevelServer(deviceImplementation, new SerialPort(csatorna.SorosPortNev, csatorna.SorosPortSebesseg),
                csatorna.GetLogfileName(), Program.LogFolderPath, 10 * 1024 * 1024, 50);
            server.Tag = csatorna;
            server.ServerLogger.LevelHighLimit = ConfigSettings.ServerLogLevel;
            server.ThreadException += _server_ThreadException;
            server.DeviceConnected += _server_DeviceConnected;
            server.DeviceDisconnected += _server_DeviceDisconnected;
            server.ServerStopped += _server_ServerStopped;
            Program.Logger.AddLog(LogLevel.Information, string.Format("Soros porti szerver létrehozva; Port: {0}, Sebesség: {1}", csatorna.SorosPortNev, csatorna.SorosPortSebesseg));
            _dictCsatorna.Add(csatorna.Id, csatorna);
            _dictServer.Add(csatorna.Id, server);
            DictCsatornaTelepites.Add(csatorna.Id, csatornaTelepites);
            server.Start();
            Program.Logger.AddLog(LogLevel.Information, string.Format("Soros porti szerver elindítva"));
            Program.Logger.AddLog(LogLevel.Debug, "StartSerial fuggveny - end");
        }

        /// <summary>
        /// Virtual server logging under 'virtualis'. Unlike the other two, it adds no
        /// CsatornaTelepites entry, so installation-state updates pass it by.
        /// </summary>
        private void StartVirtual(DBCsatorna csatorna)
        {
            Program.Logger.AddLog(LogLevel.Debug, "StartVirtual fuggveny - start");
            ILowLevelServer server;
            VirtualDeviceImplementation deviceImplementation = new VirtualDeviceImplementation(this, csatorna);
            server = new VirtualLowLevelServer(deviceImplementation, "virtualis", Program.LogFolderPath, 10 * 1024 * 1024, 50);
            server.Tag = csatorna;
            server.ServerLogger.LevelHighLimit = ConfigSettings.ServerLogLevel;
            server.ThreadException += _server_ThreadException;
            server.DeviceConnected += _server_DeviceConnected;
            server.DeviceDisconnected+= _server_DeviceDisconnected;
            server.ServerStopped += _server_ServerStopped;
            Program.Logger.AddLog(LogLevel.Information, string.Format("Virtuális szerver létrehozva"));
            _dictCsatorna.Add(csatorna.Id, csatorna);
            _dictServer.Add(csatorna.Id, server);
            server.Start();
            Program.Logger.AddLog(LogLevel.Information, string.Format("Virtuális szerver elindítva"));
            Program.Logger.AddLog(LogLevel.Debug, "StartSerial fuggveny - end");
        }

        /// <summary>
        /// Opens the configured serial port for the SMS modem. Its events have their own handlers,
        /// which only maintain _deviceSMSSender and log.
        /// </summary>
        private void StartSerialSMSSender()
        {
            Program.Logger.AddLog(LogLevel.Debug, "StartSerialSMSSender fuggveny - start");
            _serverSMSSender = new SerialLowLevelServer(new SMSSenderDeviceImplementation(new SMSSenderInterpreterImplementation()),
                new SerialPort(ConfigSettings.SerialPort, ConfigSettings.Baudrate), "ServerSMSSender", Program.LogFolderPath, 10 * 1024 * 1024, 50);
            _serverSMSSender.ServerLogger.LevelHighLimit = ConfigSettings.ServerLogLevel;
            _serverSMSSender.ThreadException += _serverSMSSender_ThreadException;
            _serverSMSSender.DeviceConnected += _serverSMSSender_DeviceConnected;
            _serverSMSSender.DeviceDisconnected += _serverSMSSender_DeviceDisconnected;
            _serverSMSSender.ServerStopped += _serverSMSSender_ServerStopped;
            Program.Logger.AddLog(LogLevel.Information, string.Format("Serial Server letrehozva; Port: {0}, Baudrate: {1}",
                ConfigSettings.SerialPort, ConfigSettings.Baudrate));
            _serverSMSSender.Start();
            Program.Logger.AddLog(LogLevel.Information, string.Format("Serial Server elinditva"));
            Program.Logger.AddLog(LogLevel.Debug, "StartSerialSMSSender fuggveny - end");
        }


        /// <summary>
        /// Listens on the configured address and DisplayTcpPort for display clients, with its own
        /// log level.
        /// </summary>
        private void StartDisplaySocket()
        {
            Program.Logger.AddLog(LogLevel.Debug, "StartDisplaySocket fuggveny - start");
            _serverDisplay = new SocketLowLevelServer(new DisplayDeviceImplementation(new DisplayInterpreterImplementation(), this), IPAddress.Parse(ConfigSettings.ServerIPAddress),
                ConfigSettings.DisplayTcpPort, "ServerDisplay", Program.LogFolderPath, 10 * 1024 * 1024, 50);
            _serverDisplay.ServerLogger.LevelHighLimit = ConfigSettings.DisplayServerLogLevel;
            _serverDisplay.ThreadException += _serverDisplay_ThreadException;
            _serverDisplay.DeviceConnected += _serverDisplay_DeviceConnected;
            _serverDisplay.DeviceDisconnected += _serverDisplay_DeviceDisconnected;
            _serverDisplay.ServerStopped += _serverDisplay_ServerStopped;

            Program.Logger.AddLog(LogLevel.Information, string.Format("TCP/IP szerver létrehozva; IP: {0}, Port: {1}", ConfigSettings.ServerIPAddress, _serverDisplay.PortName));

            _serverDisplay.Start();
            Program.Logger.AddLog(LogLevel.Information, string.Format("TCP/IP szerver a display szoftvereknek elindítva"));

            Program.Logger.AddLog(LogLevel.Debug, "StartDisplaySocket fuggveny - end");
        }


        /// <summary>
        /// Server events arrive on server threads. Each handler Posts to the UI context, which
        /// queues the work and returns at once. This one detaches the handlers and clears both SMS
        /// fields, which ends SMS sending; StartSerialSMSSender is called only from
        /// FormBabilon_Load.
        /// </summary>
        void _serverSMSSender_ServerStopped(object sender)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    ILowLevelServer svr = (ILowLevelServer)o;

                    svr.DeviceConnected -= _serverSMSSender_DeviceConnected;
                    svr.DeviceDisconnected -= _serverSMSSender_DeviceDisconnected;
                    svr.ThreadException -= _serverSMSSender_ThreadException;
                    svr.ServerStopped -= _serverSMSSender_ServerStopped;

                    _deviceSMSSender = null;
                    _serverSMSSender = null;
                }
                catch (Exception ex)
                {
                    Program.Logger.AddLog(LogLevel.Error, string.Format("_serverSMSSender_ServerStopped >> HIBA: {0}", ex.Message));
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("_serverSMSSender_ServerStopped >> HIBA: {0}; HELYE: {1}", ex.Message, ex.StackTrace));
                }
            });
            _context.Post(sopc, sender);
        }

        /// <summary>
        /// Clears _deviceSMSSender, so SMS batches are skipped until a device connects again.
        /// </summary>
        void _serverSMSSender_DeviceDisconnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;
                    string layerName = eLLDEventArg.Device.LowLevelLayer.Name;

                    _deviceSMSSender = null;

                    Program.Logger.AddLog(LogLevel.Information, "SOROS PORTI ESZKÖZ LECSATLAKOZOTT; NAME: " + layerName);
                }
                catch (Exception ex)
                {
                    Program.Logger.AddLog(LogLevel.Error, string.Format("_serverSMSSender_DeviceDisconnected >> HIBA: {0}", ex.Message));
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("_serverSMSSender_DeviceDisconnected >> HIBA: {0}; HELYE: {1}", ex.Message, ex.StackTrace));
                }
            });
            _context.Post(sopc, e);
        }

        /// <summary>
        /// Stores the connected device when it is an SMSSenderProjectDevice; any other type leaves
        /// the field null.
        /// </summary>
        void _serverSMSSender_DeviceConnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;
                    string layerName = eLLDEventArg.Device.LowLevelLayer.Name;
                    _deviceSMSSender = eLLDEventArg.Device as SMSSenderProjectDevice;

                    Program.Logger.AddLog(LogLevel.Information, "SOROS PORTI ESZKÖZ CSATLAKOZOTT; NAME: " + layerName);
                }
                catch (Exception ex)
                {
                    Program.Logger.AddLog(LogLevel.Error, string.Format("_serverSMSSender_DeviceConnected >> HIBA: {0}", ex.Message));
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("_serverSMSSender_DeviceConnected >> HIBA: {0}", ex.ToString()));
                }
            });
            _context.Post(sopc, e);
        }

        /// <summary>
        /// The callback reads e from the closure rather than from the posted state; both are the
        /// same object.
        /// </summary>
        void _serverSMSSender_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    Program.Logger.AddLog(LogLevel.Error, string.Format("HIBA AZ SMS KÜLDŐ SZERVER MUKODESE SORAN: {0}", e.Exception.Message));
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("HIBA: {0}; HELYE: {1}", e.Exception.Message, e.Exception.StackTrace));
                }
                catch (Exception ex)
                {
                    Program.Logger.AddLog(LogLevel.Error, string.Format("_serverSMSSender_ThreadException >> HIBA: {0}", ex.Message));
                    Program.Logger.AddLog(LogLevel.Debug, string.Format("_serverSMSSender_ThreadException >> HIBA: {0}; HELYE: {1}", ex.Message, ex.StackTrace));
                }
            });
            _context.Post(sopc, e);
        }

        void _server_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        Program.LogException(e.Exception, "_server_ThreadException", string.Format("HIBA A SZERVER MUKODESE SORAN: {0}", e.Exception.Message));
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_server_ThreadException", "Hiba az szerver exception eseményben");
                    }
                });
            _context.Post(sopc, e);
        }

        /// <summary>
        /// Post carries one state object, so the event args and the sending server travel in an
        /// object array and are unpacked in the callback. A serial channel's installation state
        /// goes back to SorosPortNincsMegnyitva.
        /// </summary>
        void _server_DeviceDisconnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        object[] obj = (object[])o;
                        LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)obj[0];
                        ILowLevelServer llSender = (ILowLevelServer)obj[1];

                        ProjectDevice device = (ProjectDevice)eLLDEventArg.Device;


                        string layerName = device.LowLevelLayer.Name;

                        if (llSender is SerialLowLevelServer)
                        {
                            Program.Logger.AddLog(LogLevel.Information, "Soros port bezárva: " + layerName);
                            if (DictCsatornaTelepites.ContainsKey((eLLDEventArg.Device as ProjectDevice).Csatorna.Id))
                                DictCsatornaTelepites[(eLLDEventArg.Device as ProjectDevice).Csatorna.Id].AllapotValtozas(CsatornaTelepitesAllapot.SorosPortNincsMegnyitva);
                        }
                        else if (llSender is SocketLowLevelServer)
                            Program.Logger.AddLog(LogLevel.Information, string.Format("ESZKOZ LECSATLAKOZOTT; GYÁRI SZÁM: {0}, IP: {1}", device.GyariSzam, layerName));
                        else if (llSender is VirtualLowLevelServer)
                            Program.Logger.AddLog(LogLevel.Information, string.Format("VIRTUÁLIS ESZKOZ LECSATLAKOZOTT"));

                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_server_DeviceDisconnected", "Hiba az eszköz lecsatlakozott eseményben");
                    }
                });
            _context.Post(sopc, new object[]{ e, sender});
        }

        /// <summary>
        /// Here the server kind comes from the device's Server property instead of the sender.
        /// Serial channels move to SorosPortMegnyitva.
        /// </summary>
        void _server_DeviceConnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
                {
                    try
                    {
                        LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;

                        string layerName = eLLDEventArg.Device.LowLevelLayer.Name;

                        if (eLLDEventArg.Device.Server is SerialLowLevelServer)
                        {
                            Program.Logger.AddLog(LogLevel.Information, "Soros port megnyitva: " + layerName);
                            if (DictCsatornaTelepites.ContainsKey((eLLDEventArg.Device as ProjectDevice).Csatorna.Id))
                                DictCsatornaTelepites[(eLLDEventArg.Device as ProjectDevice).Csatorna.Id].AllapotValtozas(CsatornaTelepitesAllapot.SorosPortMegnyitva);
                        }
                        else if (eLLDEventArg.Device.Server is SocketLowLevelServer)
                            Program.Logger.AddLog(LogLevel.Information, "ESZKOZ CSATLAKOZOTT; IP: " + layerName);
                        else if (eLLDEventArg.Device.Server is VirtualLowLevelServer)
                            Program.Logger.AddLog(LogLevel.Information, "VIRTUÁLIS ESZKOZ CSATLAKOZOTT");
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_server_DeviceConnected", "Hiba az eszköz csatlakozott eseményben");
                    }
                });
            _context.Post(sopc, e);
        }

        /// <summary>
        /// Detaches all four handlers and sets the channel's installation state by server kind:
        /// serial to SorosPortNincsMegnyitva, socket to TCPPortNincsFigyelve. The server stays in
        /// _dictServer, since only _csatornaFrissites removes entries.
        /// </summary>
        void _server_ServerStopped(object sender)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {

                try
                {
                    ILowLevelServer server = (ILowLevelServer)o;

                    server.DeviceConnected -= _server_DeviceConnected;
                    server.DeviceDisconnected -= _server_DeviceDisconnected;
                    server.ThreadException -= _server_ThreadException;
                    server.ServerStopped -= _server_ServerStopped;

                    if (server is SerialLowLevelServer)
                    {
                        Program.Logger.AddLog(LogLevel.Error, string.Format("Soros porti szerver leállt. Szerver: {0}", server.Name));
                        if (DictCsatornaTelepites.ContainsKey((server.Tag as DBCsatorna).Id))
                            DictCsatornaTelepites[(server.Tag as DBCsatorna).Id].AllapotValtozas(CsatornaTelepitesAllapot.SorosPortNincsMegnyitva);
                    }
                    else if (server is SocketLowLevelServer)
                    {
                        Program.Logger.AddLog(LogLevel.Error, string.Format("TCP Szerver leállt. Szerver: {0}", server.Name));
                        if (DictCsatornaTelepites.ContainsKey((server.Tag as DBCsatorna).Id))
                            DictCsatornaTelepites[(server.Tag as DBCsatorna).Id].AllapotValtozas(CsatornaTelepitesAllapot.TCPPortNincsFigyelve);
                    }
                    else if (server is VirtualLowLevelServer)
                        Program.Logger.AddLog(LogLevel.Error, string.Format("VIRTUÁLIS Szerver leállt"));
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_server_ServerStopped", "Hiba az szerver leállás eseményben");
                }
            });
            _context.Post(sopc, sender);
        }

        /// <summary>
        /// Clears _serverDisplay, which halts the timer's forwarding to displays. Nothing in this
        /// class starts the display server again.
        /// </summary>
        void _serverDisplay_ServerStopped(object sender)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    ILowLevelServer server = (ILowLevelServer)o;

                    server.DeviceConnected -= _serverDisplay_DeviceConnected;
                    server.DeviceDisconnected -= _serverDisplay_DeviceDisconnected;
                    server.ThreadException -= _serverDisplay_ThreadException;
                    server.ServerStopped -= _serverDisplay_ServerStopped;

                    _serverDisplay = null;

                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplay_ServerStopped", "Hiba a display szerver leállás eseményben");
                }
            });
            _context.Post(sopc, sender);
        }

        void _serverDisplay_DeviceDisconnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;
                    string layerName = eLLDEventArg.Device.LowLevelLayer.Name;
                    Program.Logger.AddLog(LogLevel.Information, "Display lecsatlakozott; IP: " + layerName);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplay_DeviceDisconnected", "Hiba a display lecsatlakozott eseményben");
                }
            });
            _context.Post(sopc, e);
        }

        /// <summary>
        /// Each new display client causes the serial port list and the firmware version list to be
        /// queued. The queue goes to every connected client, so the others receive them again too.
        /// </summary>
        void _serverDisplay_DeviceConnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;
                    string layerName = eLLDEventArg.Device.LowLevelLayer.Name;
                    Program.Logger.AddLog(LogLevel.Information, "Display csatlakozott; IP: " + layerName);

                    DisplayBasePacketWithData dbp1 = new DisplayBasePacketWithData(DisplayCommand.SerialPortNames, new DisplayPacketListSerialPorts(_listSerialPortNames));
                    AddCustomData(dbp1, false);

                    DisplayBasePacketWithData dbp2 = new DisplayBasePacketWithData(DisplayCommand.ListEszkozTipusSzoftverVerzio, new DisplayPacketListEszkozTipusSzoftverVerzio(_listEszkozTipusSzoftverVerzio));
                    AddCustomData(dbp2, false);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplay_DeviceConnected", "Hiba a display csatlakozott eseményben");
                }
            });
            _context.Post(sopc, e);
        }

        void _serverDisplay_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    Program.LogException(e.Exception, "_serverDisplay_ThreadException", string.Format("HIBA A DISPLAY SZERVER MUKODESE SORAN: {0}", e.Exception.Message));
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplay_ThreadException", "Hiba a display szerver exception eseményben");
                }
            });
            _context.Post(sopc, e);
        }

        /// <summary>
        /// The *DB handlers follow the display handlers' pattern with their own log texts;
        /// ServerStopped only detaches them.
        /// </summary>
        void _serverDisplayDB_ServerStopped(object sender)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    ILowLevelServer server = (ILowLevelServer)o;

                    server.DeviceConnected -= _serverDisplayDB_DeviceConnected;
                    server.DeviceDisconnected -= _serverDisplayDB_DeviceDisconnected;
                    server.ThreadException -= _serverDisplayDB_ThreadException;
                    server.ServerStopped -= _serverDisplayDB_ServerStopped;
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplayDB_ServerStopped", "Hiba a display db szerver leállás eseményben");
                }
            });
            _context.Post(sopc, sender);
        }

        void _serverDisplayDB_DeviceDisconnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;
                    string layerName = eLLDEventArg.Device.LowLevelLayer.Name;
                    Program.Logger.AddLog(LogLevel.Information, "Display db lecsatlakozott; IP: " + layerName);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplayDB_DeviceDisconnected", "Hiba a display db lecsatlakozott eseményben");
                }
            });
            _context.Post(sopc, e);
        }

        void _serverDisplayDB_DeviceConnected(object sender, LowLevelDeviceEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    LowLevelDeviceEventArgs eLLDEventArg = (LowLevelDeviceEventArgs)o;
                    string layerName = eLLDEventArg.Device.LowLevelLayer.Name;
                    Program.Logger.AddLog(LogLevel.Information, "Display db csatlakozott; IP: " + layerName);
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplayDB_DeviceConnected", "Hiba a display db csatlakozott eseményben");
                }
            });
            _context.Post(sopc, e);
        }

        void _serverDisplayDB_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SendOrPostCallback sopc = new SendOrPostCallback(delegate(object o)
            {
                try
                {
                    Program.LogException(e.Exception, "_serverDisplayDB_ThreadException", string.Format("HIBA A DISPLAY DB SZERVER MUKODESE SORAN: {0}", e.Exception.Message));
                }
                catch (Exception ex)
                {
                    Program.LogException(ex, "_serverDisplayDB_ThreadException", "Hiba a display db szerver exception eseményben");
                }
            });
            _context.Post(sopc, e);
        }

        #endregion
        #endregion

       

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Target of the TextBoxLogger created in _initLogger.
        /// </summary>
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.MenuStrip _MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _CloseTSMI;
        private System.Windows.Forms.ToolStripMenuItem _ExitTSMI;
        private System.Windows.Forms.ToolStripMenuItem _AboutTSMI;
        /// <summary>
        /// Starts hidden in the designer; its click opens CommunicationForm.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem kommunikációToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsmiBeallitasok;
        private System.Windows.Forms.ToolStripMenuItem tsmiProgramLog;
        private System.Windows.Forms.ToolStripMenuItem tsmiDeviceLog;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLEnable;
        private System.Windows.Forms.ToolStripMenuItem tsmiDLEnable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLInformation;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLCommunication;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLSQL;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLWarning;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLError;
        private System.Windows.Forms.ToolStripMenuItem tsmiPLDebug;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tsmi_DLInformation;
        private System.Windows.Forms.ToolStripMenuItem tsmi_DLCommunication;
        private System.Windows.Forms.ToolStripMenuItem tsmi_DLSQL;
        private System.Windows.Forms.ToolStripMenuItem tsmi_DLWarning;
        private System.Windows.Forms.ToolStripMenuItem tsmi_DLError;
        private System.Windows.Forms.ToolStripMenuItem tsmi_DLDebug;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only. Servers, watchers and loggers are stopped in
            // FormBabilon_Closed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a read-only log text box below a menu with File, the program-log and
        /// device-log toggles, a hidden communication item and Névjegy. Program-log items start
        /// checked and device-log level items unchecked; _initLoggersLogLevel then sets both from
        /// the saved settings.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSzerver));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbLog = new System.Windows.Forms.TextBox();
            this._MenuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._CloseTSMI = new System.Windows.Forms.ToolStripMenuItem();
            this._ExitTSMI = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiBeallitasok = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiProgramLog = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPLEnable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiPLInformation = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPLCommunication = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPLSQL = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPLWarning = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPLError = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPLDebug = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDeviceLog = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDLEnable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmi_DLInformation = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_DLCommunication = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_DLSQL = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_DLWarning = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_DLError = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmi_DLDebug = new System.Windows.Forms.ToolStripMenuItem();
            this.kommunikációToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._AboutTSMI = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1.SuspendLayout();
            this._MenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbLog);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 24);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(514, 324);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Üzenetek";
            // 
            // tbLog
            // 
            this.tbLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbLog.Location = new System.Drawing.Point(3, 16);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLog.Size = new System.Drawing.Size(508, 305);
            this.tbLog.TabIndex = 0;
            // 
            // _MenuStrip
            // 
            this._MenuStrip.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this._MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.tsmiBeallitasok,
            this.kommunikációToolStripMenuItem,
            this._AboutTSMI});
            this._MenuStrip.Location = new System.Drawing.Point(0, 0);
            this._MenuStrip.Name = "_MenuStrip";
            this._MenuStrip.Size = new System.Drawing.Size(514, 24);
            this._MenuStrip.TabIndex = 1;
            this._MenuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._CloseTSMI,
            this._ExitTSMI});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // _CloseTSMI
            // 
            this._CloseTSMI.Name = "_CloseTSMI";
            this._CloseTSMI.Size = new System.Drawing.Size(113, 22);
            this._CloseTSMI.Text = "Bezárás";
            this._CloseTSMI.Click += new System.EventHandler(this.TSMIClose_Click);
            // 
            // _ExitTSMI
            // 
            this._ExitTSMI.Name = "_ExitTSMI";
            this._ExitTSMI.Size = new System.Drawing.Size(113, 22);
            this._ExitTSMI.Text = "Kilépés";
            this._ExitTSMI.Click += new System.EventHandler(this.TSMIExit_Click);
            // 
            // tsmiBeallitasok
            // 
            this.tsmiBeallitasok.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiProgramLog,
            this.tsmiDeviceLog});
            this.tsmiBeallitasok.Name = "tsmiBeallitasok";
            this.tsmiBeallitasok.Size = new System.Drawing.Size(75, 20);
            this.tsmiBeallitasok.Text = "Beállítások";
            // 
            // tsmiProgramLog
            // 
            this.tsmiProgramLog.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiPLEnable,
            this.toolStripSeparator1,
            this.tsmiPLInformation,
            this.tsmiPLCommunication,
            this.tsmiPLSQL,
            this.tsmiPLWarning,
            this.tsmiPLError,
            this.tsmiPLDebug});
            this.tsmiProgramLog.Name = "tsmiProgramLog";
            this.tsmiProgramLog.Size = new System.Drawing.Size(169, 22);
            this.tsmiProgramLog.Text = "Program naplózás";
            // 
            // tsmiPLEnable
            // 
            this.tsmiPLEnable.Checked = true;
            this.tsmiPLEnable.CheckOnClick = true;
            this.tsmiPLEnable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLEnable.Name = "tsmiPLEnable";
            this.tsmiPLEnable.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLEnable.Text = "Engedélyezés";
            this.tsmiPLEnable.CheckedChanged += new System.EventHandler(this.tsmiProgramLog_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(152, 6);
            // 
            // tsmiPLInformation
            // 
            this.tsmiPLInformation.Checked = true;
            this.tsmiPLInformation.CheckOnClick = true;
            this.tsmiPLInformation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLInformation.Name = "tsmiPLInformation";
            this.tsmiPLInformation.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLInformation.Text = "Információ";
            this.tsmiPLInformation.CheckedChanged += new System.EventHandler(this.tsmiPLInformation_CheckedChanged);
            // 
            // tsmiPLCommunication
            // 
            this.tsmiPLCommunication.Checked = true;
            this.tsmiPLCommunication.CheckOnClick = true;
            this.tsmiPLCommunication.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLCommunication.Name = "tsmiPLCommunication";
            this.tsmiPLCommunication.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLCommunication.Text = "Kommunikáció";
            this.tsmiPLCommunication.CheckedChanged += new System.EventHandler(this.tsmiPLCommunication_CheckedChanged);
            // 
            // tsmiPLSQL
            // 
            this.tsmiPLSQL.Checked = true;
            this.tsmiPLSQL.CheckOnClick = true;
            this.tsmiPLSQL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLSQL.Name = "tsmiPLSQL";
            this.tsmiPLSQL.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLSQL.Text = "SQL";
            this.tsmiPLSQL.CheckedChanged += new System.EventHandler(this.tsmiPLSQL_CheckedChanged);
            // 
            // tsmiPLWarning
            // 
            this.tsmiPLWarning.Checked = true;
            this.tsmiPLWarning.CheckOnClick = true;
            this.tsmiPLWarning.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLWarning.Name = "tsmiPLWarning";
            this.tsmiPLWarning.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLWarning.Text = "Figyelmeztetés";
            this.tsmiPLWarning.CheckedChanged += new System.EventHandler(this.tsmiPLWarning_CheckedChanged);
            // 
            // tsmiPLError
            // 
            this.tsmiPLError.Checked = true;
            this.tsmiPLError.CheckOnClick = true;
            this.tsmiPLError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLError.Name = "tsmiPLError";
            this.tsmiPLError.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLError.Text = "Hiba";
            this.tsmiPLError.CheckedChanged += new System.EventHandler(this.tsmiPLError_CheckedChanged);
            // 
            // tsmiPLDebug
            // 
            this.tsmiPLDebug.Checked = true;
            this.tsmiPLDebug.CheckOnClick = true;
            this.tsmiPLDebug.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiPLDebug.Name = "tsmiPLDebug";
            this.tsmiPLDebug.Size = new System.Drawing.Size(155, 22);
            this.tsmiPLDebug.Text = "Debug";
            this.tsmiPLDebug.CheckedChanged += new System.EventHandler(this.tsmiPLDebug_CheckedChanged);
            // 
            // tsmiDeviceLog
            // 
            this.tsmiDeviceLog.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDLEnable,
            this.toolStripSeparator2,
            this.tsmi_DLInformation,
            this.tsmi_DLCommunication,
            this.tsmi_DLSQL,
            this.tsmi_DLWarning,
            this.tsmi_DLError,
            this.tsmi_DLDebug});
            this.tsmiDeviceLog.Name = "tsmiDeviceLog";
            this.tsmiDeviceLog.Size = new System.Drawing.Size(169, 22);
            this.tsmiDeviceLog.Text = "Eszköz naplózás";
            // 
            // tsmiDLEnable
            // 
            this.tsmiDLEnable.Checked = true;
            this.tsmiDLEnable.CheckOnClick = true;
            this.tsmiDLEnable.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiDLEnable.Name = "tsmiDLEnable";
            this.tsmiDLEnable.Size = new System.Drawing.Size(155, 22);
            this.tsmiDLEnable.Text = "Engedélyezés";
            this.tsmiDLEnable.CheckedChanged += new System.EventHandler(this.tsmiDeviceLog_CheckedChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(152, 6);
            // 
            // tsmi_DLInformation
            // 
            this.tsmi_DLInformation.CheckOnClick = true;
            this.tsmi_DLInformation.Name = "tsmi_DLInformation";
            this.tsmi_DLInformation.Size = new System.Drawing.Size(155, 22);
            this.tsmi_DLInformation.Text = "Információ";
            this.tsmi_DLInformation.CheckedChanged += new System.EventHandler(this.tsmi_DLInformation_CheckedChanged);
            // 
            // tsmi_DLCommunication
            // 
            this.tsmi_DLCommunication.CheckOnClick = true;
            this.tsmi_DLCommunication.Name = "tsmi_DLCommunication";
            this.tsmi_DLCommunication.Size = new System.Drawing.Size(155, 22);
            this.tsmi_DLCommunication.Text = "Kommunikáció";
            this.tsmi_DLCommunication.CheckedChanged += new System.EventHandler(this.tsmi_DLCommunication_CheckedChanged);
            // 
            // tsmi_DLSQL
            // 
            this.tsmi_DLSQL.CheckOnClick = true;
            this.tsmi_DLSQL.Name = "tsmi_DLSQL";
            this.tsmi_DLSQL.Size = new System.Drawing.Size(155, 22);
            this.tsmi_DLSQL.Text = "SQL";
            this.tsmi_DLSQL.CheckedChanged += new System.EventHandler(this.tsmi_DLSQL_CheckedChanged);
            // 
            // tsmi_DLWarning
            // 
            this.tsmi_DLWarning.CheckOnClick = true;
            this.tsmi_DLWarning.Name = "tsmi_DLWarning";
            this.tsmi_DLWarning.Size = new System.Drawing.Size(155, 22);
            this.tsmi_DLWarning.Text = "Figyelmeztetés";
            this.tsmi_DLWarning.CheckedChanged += new System.EventHandler(this.tsmi_DLWarning_CheckedChanged);
            // 
            // tsmi_DLError
            // 
            this.tsmi_DLError.CheckOnClick = true;
            this.tsmi_DLError.Name = "tsmi_DLError";
            this.tsmi_DLError.Size = new System.Drawing.Size(155, 22);
            this.tsmi_DLError.Text = "Hiba";
            this.tsmi_DLError.CheckedChanged += new System.EventHandler(this.tsmi_DLError_CheckedChanged);
            // 
            // tsmi_DLDebug
            // 
            this.tsmi_DLDebug.CheckOnClick = true;
            this.tsmi_DLDebug.Name = "tsmi_DLDebug";
            this.tsmi_DLDebug.Size = new System.Drawing.Size(155, 22);
            this.tsmi_DLDebug.Text = "Debug";
            this.tsmi_DLDebug.CheckedChanged += new System.EventHandler(this.tsmi_DLDebug_CheckedChanged);
            // 
            // kommunikációToolStripMenuItem
            // 
            this.kommunikációToolStripMenuItem.Name = "kommunikációToolStripMenuItem";
            this.kommunikációToolStripMenuItem.Size = new System.Drawing.Size(100, 20);
            this.kommunikációToolStripMenuItem.Text = "Kommunikáció";
            this.kommunikációToolStripMenuItem.Visible = false;
            this.kommunikációToolStripMenuItem.Click += new System.EventHandler(this._CommunicationTSMI_Click);
            // 
            // _AboutTSMI
            // 
            this._AboutTSMI.Name = "_AboutTSMI";
            this._AboutTSMI.Size = new System.Drawing.Size(62, 20);
            this._AboutTSMI.Text = "Névjegy";
            this._AboutTSMI.Click += new System.EventHandler(this.TSMIAbout_Click);
            // 
            // FormSzerver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 348);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._MenuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this._MenuStrip;
            this.Name = "FormSzerver";
            this.Text = "Form1";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this._MenuStrip.ResumeLayout(false);
            this._MenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Device dictionary

        public Dictionary<uint, DisplayBasePacketWithData> DictDeviceInformation
        {
            get
            {
                lock (_lockDictDeviceInformation)
                {
                    return _dictDeviceInformation;
                }
            }
            set
            {
                lock (_lockDictDeviceInformation)
                {
                    _dictDeviceInformation = value;
                }
            }
        }

        public Dictionary<uint, ParametersPC> DictDeviceSettingsPC
        {
            get
            {
                lock (_lockDictDeviceSettingsPC)
                {
                    return _dictDeviceSettingsPC;
                }
            }
            set
            {
                lock (_lockDictDeviceSettingsPC)
                {
                    _dictDeviceSettingsPC = value;
                }
            }
        }

        public Dictionary<uint, bool> DictIsHibaGenerated
        {
            get
            {
                lock (_lockDictIsHibaGenerated)
                {
                    return _dictIsHibaGenerated;
                }
            }
            set
            {
                lock (_lockDictIsHibaGenerated)
                {
                    _dictIsHibaGenerated = value;
                }
            }
        }

        public Dictionary<uint, bool> DictIsConnected
        {
            get
            {
                lock (_lockDictIsConnected)
                {
                    return _dictIsIsConnected;
                }
            }
            set
            {
                lock (_lockDictIsConnected)
                {
                    _dictIsIsConnected = value;
                }
            }
        }

        public Dictionary<uint, ushort> DictZonaVezerloSzabadHelyek
        {
            get
            {
                lock (_lockDictZonaVezerloSzabadHelyek)
                {
                    return _dictZonaVezerloSzabadHelyek;
                }
            }
            set
            {
                lock (_lockDictZonaVezerloSzabadHelyek)
                {
                    _dictZonaVezerloSzabadHelyek = value;
                }
            }
        }

        public Dictionary<uint, EszkozTelepites> DictEszkozTelepites
        {
            get
            {
                lock (_lockDictEszkozTelepites)
                {
                    return _dictEszkozTelepites;
                }
            }
            set
            {
                lock (_lockDictEszkozTelepites)
                {
                    _dictEszkozTelepites = value;
                }
            }
        }

        public Dictionary<int, CsatornaTelepites> DictCsatornaTelepites
        {
            get
            {
                lock (_lockDictCsatornaTelepites)
                {
                    return _dictCsatornaTelepites;
                }
            }
            set
            {
                lock (_lockDictCsatornaTelepites)
                {
                    _dictCsatornaTelepites = value;
                }
            }
        }

        /// <summary>
        /// Run flag for ThreadProcess. Start sets it true; Stop, or a failed watcher connection,
        /// sets it false. The lock makes the watcher thread see the latest value.
        /// </summary>
        public bool IsActive
        {
            get
            {
                lock (_IsActiveLock)
                {
                    return _IsActive;
                }
            }
            set
            {
                lock (_IsActiveLock)
                {
                    _IsActive = value;
                }
            }
        }



        /// <summary>
        /// Elindítja a _Thread nevű szálat
        /// </summary>
        public void Start()
        {
            // Creates a new thread on each call. As a background thread it does not keep the
            // process alive, and it gets hu-HU culture. IsActive is set before Start, so the loop
            // condition holds on its first check.
            _Thread = new System.Threading.Thread(ThreadProcess);
            _Thread.CurrentCulture = CultureInfo.GetCultureInfo("hu-HU");
            _Thread.IsBackground = true;
            _Thread.Name = "DatabaseWatcherThread";
            IsActive = true;

            _Thread.Start();
        }
        /// <summary>
        /// Leállítja a _Thread nevű szálat.
        /// </summary>
        public void Stop()
        {
            // Only clears the flag and does not wait; the thread ends after its current pass.
            IsActive = false;
        }

        #region Write databases

        /// <summary>
        /// Eszköz telepítési információ felvétele
        /// </summary>
        /// <param name="et">eszköz telepítési információ</param>
        public void AddEszkozTelepites(EszkozTelepites et)
        {
            // Inserts or replaces the record under the device Id. Exceptions are logged, not
            // thrown.
            try
            {
                if (DictEszkozTelepites.ContainsKey(et.Eszkoz.Id))
                    DictEszkozTelepites[et.Eszkoz.Id] = et;
                else
                    DictEszkozTelepites.Add(et.Eszkoz.Id, et);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "AddEszkozTelepites", "Hiba az eszkoz telepitesi információ hozzáadásakor!");
            }
        }

        /// <summary>
        /// Eszköz információ felvétele
        /// </summary>
        /// <param name="dbpwd">eszköz információ</param>
        public void AddDeviceInformation(DisplayBasePacketWithData dbpwd)
        {
            // Stores a new packet around a Copy() of the DeviceInformation, replacing any entry
            // for the same device Id, and adds a false offline flag for a first-seen device. Data
            // that is not a DeviceInformation makes the as-cast null; the Copy call then throws,
            // and that is logged.
            try
            {
                var di = new DisplayBasePacketWithData(dbpwd.Command, dbpwd.DeviceId, (dbpwd.Data as DeviceInformation).Copy() as IPacket);
                if (DictDeviceInformation.ContainsKey(di.DeviceId))
                    DictDeviceInformation[di.DeviceId] = di;
                else
                    DictDeviceInformation.Add(di.DeviceId, di);
                if (!DictIsHibaGenerated.ContainsKey(di.DeviceId))
                    DictIsHibaGenerated.Add(di.DeviceId, false);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "AddDeviceInformation", "Hiba az adat hozzáadásakor!");
            }
        }

        /// <summary>
        /// Egyedi adat felvétele a display szoftvereknek küldendő sorba
        /// </summary>
        /// <param name="dbpwd">a küldendő csomag</param>
        /// <param name="isDeviceInformation">eszköz információ a dbpwd-ben</param>
        public void AddCustomData(DisplayBasePacketWithData dbpwd, bool isDeviceInformation=false)
        {
            // With isDeviceInformation, the data is copied first, as in AddDeviceInformation. When
            // 1000 or more packets are waiting, the new one is dropped without a log entry; with
            // 999 waiting it is still enqueued.
            try
            {
                var di = dbpwd;
                if (isDeviceInformation)
                {
                    di = new DisplayBasePacketWithData(dbpwd.Command, dbpwd.DeviceId, (dbpwd.Data as DeviceInformation).Copy() as IPacket);
                }


                if(_queueCustomData.Count<1000)
                    _queueCustomData.Enqueue(di);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "AddCustomData", "Hiba az adat hozzáadásakor a queue-hoz!");
            }
        }

        /// <summary>
        /// Zóna vezérlő szabad helyek felvétele
        /// </summary>
        /// <param name="eszkozId">eszkoz Id</param>
        /// <param name="szabadHelyekSzama">a szabad helyek száma</param>
        public void AddZonaVezerloSzabadHelyekSzama(uint eszkozId, ushort szabadHelyekSzama)
        {
            // Inserts or replaces the latest free-place count for the device.
            try
            {
                if (!DictZonaVezerloSzabadHelyek.ContainsKey(eszkozId))
                    DictZonaVezerloSzabadHelyek.Add(eszkozId, szabadHelyekSzama);
                else
                    DictZonaVezerloSzabadHelyek[eszkozId] = szabadHelyekSzama;
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "AddZonaVezerloSzabadHelyekSzama", "Hiba a zóna vezérlő szabad helyek számának hozzáadásakor!");
            }
        }
        #endregion

        #endregion

    }
}
