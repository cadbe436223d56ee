/*
 * Keeps the display's shared state in one EntityBase with change notification, so WPF bindings
 * follow changes to the server, user, status and counters. After login, InitDataAsync queries the
 * tables on a worker thread and posts the results back to the UI thread, where the observable
 * caches are refilled in place. The device views follow AddDevice, RefreshDevice, RemoveDevice and
 * RefreshFelhasznaloEszkozok, which pass each change to the registered IDeviceInfoControl tabs.
 * Setting ProgramStatus records the previous page on a stack and toggles which page of MainWindow
 * is visible. The show methods keep at most one instance of each extra window and forget it on
 * Closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using Babilon.Display.Windows;
using DisplayPacketServerInfo = TalsaTix.DatabaseManager.Entities.DisplayPacketServerInfo;

namespace Babilon.Display
{
    /// <summary>
    /// The display's state, one instance (Instance, made by MainWindow before InitializeComponent):
    /// the devices and the user's own devices and groups, the logged-in user, the server found, the
    /// database the server named and the DataManager on it, the caches the server's table versions
    /// keep fresh (through DisplayProjectDevice), and the program status that picks the page shown.
    /// </summary>
    public class DataSources : EntityBase
    {
        /// <summary>
        /// The constructor does not assign this field; code that reads it relies on the instance
        /// having been stored here first.
        /// </summary>
        public static DataSources Instance;

        private DBFelhasznalo _felhasznalo;
        /// <summary>
        /// Starts at Login, so the first change of status pushes Login onto ProgramStatusStack.
        /// </summary>
        private ProgramStatus _programStatus = ProgramStatus.Login;
        private bool _isServerConnection;
        private bool _isNewHiba;
        private string _serverName = "";
        private int _allDeviceCount;
        private int _onlineDeviceCount;
        private int _offlineDeviceCount;
        private int _errorDeviceCount;
        /// <summary>
        /// Each holds the one open board window, or null when it is closed; the Closed handlers set
        /// by the show methods reset them.
        /// </summary>
        private Window _windowTablo;
        private WindowTabloParkolo _windowTabloParkolo;

        public DataSources()
            : base()
        {
            // Every collection is created once here. This class only clears or refills them and
            // never replaces them, so bindings made to these properties keep working.
            Eszkozok = new ObservableDictionary<uint, DBDevice>();
            SajatEszkozok = new ObservableDictionary<uint, DBDevice>();
            EszkozTipusok = new ObservableDictionary<int, DBEszkozTipus>();
            KartyaTipusok = new ObservableDictionary<int, DBKartyaTipus>();
            KartyaCsoportok = new ObservableDictionary<int, DBKartyaCsoport>();
            Ertesitesek = new ObservableDictionary<int, DBErtesites>();
            ODServer = new ObservableDictionary<string, DisplayPacketServerInfo>();
            ListAllDeviceInformation = new Dictionary<uint, DeviceInformation>();
            ListAllVirtualDeviceInformation = new Dictionary<uint, DeviceInformation>();
            ListIDeviceInfoControl = new List<IDeviceInfoControl>();
            ListIDeviceInfoControlSajat = new Dictionary<int, IDeviceInfoControl>();
            DictParancsList = new Dictionary<uint, ObservableDictionary<uint, DBParancs>>();
            DictEszkozTipusSzoftverVerzio = new Dictionary<int, ObservableCollection<uint>>();
            ProgramStatusStack = new Stack<ProgramStatus>();
            TablaVerzio = new DBTablaVerzio();
            ProgramFunkcio = new DBProgramFunkcio();
            Bentlevok = new ObservableCollection<DBBentlevo>();

            // The 001 DB*Provider classes reach the database and the program's windows through
            // these.
            DBProviderBase.GET_DATA_MANAGER = GetDataManager;
            // The hook above receives the GetDataManager method, not a connection, so each
            // provider call through it opens a new one. The remaining hooks send progress and
            // error reporting to Program.
            DBProviderBase.SHOW_PROGRESS_BAR = Program.ShowProgressBar;
            DBProviderBase.CLOSE_PROGRESS_BAR = Program.CloseProgressBar;
            DBProviderBase.SET_PROGRESS_BAR_VALUE = Program.SetProgressBarValue;
            DBProviderBase.LOG_EXCEPTION = Program.LogException;
            DBProviderBase.LOG_EXCEPTION_AND_MESSAGEBOX = Program.LogExceptionAndMessageBox;
        }

        #region Server, database

        /// <summary>
        /// _showProgramStatus and InitDataAsync read MainWindow, and ShowTablo makes it the board's
        /// owner.
        /// </summary>
        public MainWindow MainWindow { get; set; }
        public UCDigitClock UCDigitClock { get; set; }
        public DisplayProjectDevice DisplayProjectDevice { get; set; }
        public RFIDReaderWatcher RFIDReaderWatcher { get; set; }
        public WindowSzerverValaszto WindowSzerverValaszto { get; set; }
        public WindowEszkozTelepites WindowEszkozTelepites { get; set; }

        /// <summary>
        /// The servers that answered over UDP, by computer name.
        /// </summary>
        public ObservableDictionary<string, DisplayPacketServerInfo> ODServer { get; private set; }

        public string ServerName
        {
            get { return _serverName; }
            // These setters raise PropertyChanged only on a real change, so assigning the same
            // value again refreshes no binding.
            set { if (_serverName != value) { _serverName = value; OnPropertyChanged("ServerName"); } }
        }

        public bool IsServerConnection
        {
            get { return _isServerConnection; }
            set { if (_isServerConnection != value) { _isServerConnection = value; OnPropertyChanged("IsServerConnection"); } }
        }

        // The database the server sends (DisplayPacketDatabaseInfoFull).
        public string DBDatasource { get; set; }
        public string DBDatabase { get; set; }
        public string DBPort { get; set; }
        public string DBUsername { get; set; }
        public string DBPassword { get; set; }

        /// <summary>
        /// The display's connection, made by ConnectToDatabase.
        /// </summary>
        public DM DataManager { get; private set; }

        /// <summary>
        /// A new connection to the database the server named; throws when it cannot connect.
        /// </summary>
        public DM GetDataManager()
        {
            // A null DBPort is passed on as an empty string. Example: with DBDatasource "srv" and
            // DBDatabase "db" and a failed login, the message ends in "(srv:db)".
            DM dm = new DM(Program.Logger, DBDatasource, DBDatabase, DBPort ?? "");
            if (!dm.ConnectDatabase(DBUsername, DBPassword))
                throw new Exception(String.Format("Nem sikerült csatlakozni az adatbázishoz! ({0}:{1})", DBDatasource, DBDatabase));
            return dm;
        }

        public RepositoryInfo CreateRepositoryInfo()
        {
            // Wraps the shared DataManager, unlike GetDataManager, which opens a new connection.
            // DataManager is null until ConnectToDatabase has run.
            return new RepositoryInfo(DataManager);
        }

        /// <summary>
        /// Called on the UI thread once the server sent the database info: connects, and ends the
        /// start window so that the login follows.
        /// </summary>
        public void ConnectToDatabase()
        {
            // If this throws, DataManager keeps its old value, the start window is not advanced,
            // and the exception goes to the caller.
            DataManager = GetDataManager();
            // AdatokLekerdezese is set first and End second; InitDataAsync drives the start window
            // the same way.
            Program.SetWindowInitStatus(WindowInitStatus.AdatokLekerdezese);
            Program.SetWindowInitStatus(WindowInitStatus.End);
        }

        #endregion

        #region User, status

        public DBFelhasznalo Felhasznalo
        {
            get { return _felhasznalo; }
            // Also sets the static DM.Felhasznalo, so the data layer sees the same user. The event
            // is raised even when the same user is set again.
            set { _felhasznalo = value; DM.Felhasznalo = value; OnPropertyChanged("Felhasznalo"); }
        }

        public DBProgramFunkcio ProgramFunkcio { get; private set; }

        public DBDisztributor Disztributor { get; set; }

        /// <summary>
        /// True when the user may use the function: 0 is no restriction, otherwise the right of
        /// the user's group.
        /// </summary>
        public bool CheckControl(int functionId)
        {
            // Example: CheckControl(0) is true even with nobody logged in. For id 5 it is true
            // only when the group's FunctionList has key 5 with Jog set.
            if (functionId == 0) return true;
            // A missing user, group or function list means no right at all.
            if (Felhasznalo == null || Felhasznalo.FelhasznaloCsoport == null || Felhasznalo.FelhasznaloCsoport.FunctionList == null) return false;
            DBFelhasznaloCsoportProgramFunkcio fcspf;
            return Felhasznalo.FelhasznaloCsoport.FunctionList.TryGetValue(functionId, out fcspf) && fcspf.Jog;
        }

        /// <summary>
        /// The statuses left, newest on top; MainControlClose goes back through them.
        /// </summary>
        public Stack<ProgramStatus> ProgramStatusStack { get; private set; }

        /// <summary>
        /// The page shown in the main window. A change puts the previous status on the stack.
        /// </summary>
        public ProgramStatus ProgramStatus
        {
            get { return _programStatus; }
            set
            {
                // Setting the same status again pushes nothing but still raises the event and
                // reapplies the visibility. Example: going from Kezdo to Eszkozok pushes Kezdo.
                if (_programStatus != value) ProgramStatusStack.Push(_programStatus);
                _programStatus = value;
                OnPropertyChanged("ProgramStatus");
                // Runs after the field has been updated, so the page toggles read the new status.
                _showProgramStatus();
            }
        }

        private void _showProgramStatus()
        {
            // Before MainWindow has built its pages this does nothing. The status is still stored,
            // and it is shown on the next assignment.
            if (MainWindow == null || MainWindow._ucFormDevices == null) return;
            // Exactly one page is visible for the six statuses tested here. For any other status,
            // such as Login, all six are collapsed.
            MainWindow.wpStartPage.Visibility = _programStatus == ProgramStatus.Kezdo ? Visibility.Visible : Visibility.Collapsed;
            MainWindow._ucFormDevices.Visibility = _programStatus == ProgramStatus.Eszkozok ? Visibility.Visible : Visibility.Collapsed;
            MainWindow._ucFormRegisztracio.Visibility = _programStatus == ProgramStatus.Regisztracio ? Visibility.Visible : Visibility.Collapsed;
            MainWindow._ucFormKimutatas.Visibility = _programStatus == ProgramStatus.Kimutatas ? Visibility.Visible : Visibility.Collapsed;
            MainWindow._ucFormErtesites.Visibility = _programStatus == ProgramStatus.Ertesites ? Visibility.Visible : Visibility.Collapsed;
            MainWindow._ucFormArchivum.Visibility = _programStatus == ProgramStatus.Archivum ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Devices

        /// <summary>
        /// Eszkozok holds every device. SajatEszkozok holds the logged-in user's subset, and
        /// RefreshFelhasznaloEszkozok fills it with the same DBDevice objects.
        /// </summary>
        public ObservableDictionary<uint, DBDevice> Eszkozok { get; private set; }
        public ObservableDictionary<uint, DBDevice> SajatEszkozok { get; private set; }
        public ObservableDictionary<int, DBEszkozTipus> EszkozTipusok { get; private set; }
        /// <summary>
        /// Entries are built around copies of the DBDevice, which is why RefreshDevice updates the
        /// device and the copy separately.
        /// </summary>
        public Dictionary<uint, DeviceInformation> ListAllDeviceInformation { get; private set; }
        public Dictionary<uint, DeviceInformation> ListAllVirtualDeviceInformation { get; private set; }
        /// <summary>
        /// The controls in these two collections receive each removal; the controls in the list
        /// also receive the additions made by RefreshFelhasznaloEszkozok.
        /// </summary>
        public List<IDeviceInfoControl> ListIDeviceInfoControl { get; private set; }
        public Dictionary<int, IDeviceInfoControl> ListIDeviceInfoControlSajat { get; private set; }
        public Dictionary<int, ObservableCollection<uint>> DictEszkozTipusSzoftverVerzio { get; private set; }
        public object ListFirmwareVersion { get; set; }
        public object ListSerialPortNames { get; set; }

        public int AllDeviceCount
        {
            get { return _allDeviceCount; }
            set { if (_allDeviceCount != value) { _allDeviceCount = value; OnPropertyChanged("AllDeviceCount"); } }
        }

        public int OnlineDeviceCount
        {
            get { return _onlineDeviceCount; }
            set { if (_onlineDeviceCount != value) { _onlineDeviceCount = value; OnPropertyChanged("OnlineDeviceCount"); } }
        }

        public int OfflineDeviceCount
        {
            get { return _offlineDeviceCount; }
            set { if (_offlineDeviceCount != value) { _offlineDeviceCount = value; OnPropertyChanged("OfflineDeviceCount"); } }
        }

        public int ErrorDeviceCount
        {
            get { return _errorDeviceCount; }
            set { if (_errorDeviceCount != value) { _errorDeviceCount = value; OnPropertyChanged("ErrorDeviceCount"); } }
        }

        public void AddDevice(DBDevice d)
        {
            // A device whose Id is already present is left as it is; RefreshDevice updates it
            // instead.
            if (!Eszkozok.ContainsKey(d.Id)) Eszkozok.Add(d.Id, d);
        }

        public void RefreshDevice(DBDevice d)
        {
            // Refreshes the existing objects in place, so bindings to them see the new values. An
            // unknown Id is ignored.
            if (Eszkozok.ContainsKey(d.Id)) Eszkozok[d.Id].Refresh(d);
            if (ListAllDeviceInformation.ContainsKey(d.Id)) ListAllDeviceInformation[d.Id].DBDevice.Refresh(d);
        }

        public void RemoveDevice(DBDevice d)
        {
            if (Eszkozok.ContainsKey(d.Id)) Eszkozok.Remove(d.Id);
            if (SajatEszkozok.ContainsKey(d.Id)) SajatEszkozok.Remove(d.Id);
            // Dictionary.Remove just returns false for a missing key. Both the general tabs and
            // the own-group tabs drop the device.
            ListAllDeviceInformation.Remove(d.Id);
            foreach (IDeviceInfoControl c in ListIDeviceInfoControl) c.RemoveDeviceInfoItem(d.Id);
            foreach (IDeviceInfoControl c in ListIDeviceInfoControlSajat.Values) c.RemoveDeviceInfoItem(d.Id);
        }

        /// <summary>
        /// After the devices of a user changed (elotte: before, utana: after): when it is the
        /// logged-in user, the devices left are dropped from the views and the new ones added.
        /// </summary>
        public void RefreshFelhasznaloEszkozok(DBFelhasznalo elotte, DBFelhasznalo utana)
        {
            // Only a change to the logged-in user matters, and the user is matched by Id, not by
            // reference.
            if (Felhasznalo == null || utana == null || utana.Id != Felhasznalo.Id) return;

            // The keys that are in elotte but not in utana are dropped. Example: elotte {1,2} and
            // utana {2,3} drops 1 here and adds 3 in the next loop.
            foreach (uint id in elotte.ODEszkozok.Keys.Where(k => !utana.ODEszkozok.ContainsKey(k)).ToList())
            {
                if (SajatEszkozok.ContainsKey(id)) SajatEszkozok.Remove(id);
                ListAllDeviceInformation.Remove(id);
                foreach (IDeviceInfoControl c in ListIDeviceInfoControl) c.RemoveDeviceInfoItem(id);
                foreach (IDeviceInfoControl c in ListIDeviceInfoControlSajat.Values) c.RemoveDeviceInfoItem(id);
            }
            foreach (uint id in utana.ODEszkozok.Keys.Where(k => !elotte.ODEszkozok.ContainsKey(k)).ToList())
            {
                // A device not in Eszkozok is skipped, since there is no DBDevice to show for it.
                if (!Eszkozok.ContainsKey(id)) continue;
                if (!SajatEszkozok.ContainsKey(id)) SajatEszkozok.Add(id, Eszkozok[id]);
                // An existing DeviceInformation is reused rather than replaced.
                if (!ListAllDeviceInformation.ContainsKey(id)) ListAllDeviceInformation.Add(id, new DeviceInformation(Eszkozok[id].Copy()));
                // Each registered control decides for itself whether to show the device.
                foreach (IDeviceInfoControl c in ListIDeviceInfoControl) c.RefreshDeviceInfoItem(ListAllDeviceInformation[id]);
            }
        }

        public ObservableCollection<DBDevice> GetAzonosTipusuEszkozok(int eszkozTipus)
        {
            // Returns a new collection on each call, so later changes to Eszkozok do not appear in
            // it. Devices without a type never match.
            return new ObservableCollection<DBDevice>(Eszkozok.Values.Where(d => d.EszkozTipus != null && d.EszkozTipus.Id == eszkozTipus));
        }

        public ObservableCollection<DBDevice> GetAzonosTipusuSajatEszkozok(int eszkozTipus)
        {
            return new ObservableCollection<DBDevice>(SajatEszkozok.Values.Where(d => d.EszkozTipus != null && d.EszkozTipus.Id == eszkozTipus));
        }

        /// <summary>
        /// The devices on the virtual channel.
        /// </summary>
        public ObservableCollection<DBDevice> GetVirtualisEszkozok()
        {
            // Only the user's own devices are checked, matched by channel Id against
            // DBCsatorna.VIRTUALIS.
            return new ObservableCollection<DBDevice>(SajatEszkozok.Values.Where(d => d.Csatorna != null && d.Csatorna.Id == DBCsatorna.VIRTUALIS.Id));
        }

        /// <summary>
        /// The two _sajat overloads differ by delegate type: one tests the type Id, the other a
        /// DeviceInformation.
        /// </summary>
        private ObservableCollection<DBDevice> _sajat(Func<int, bool> tipus)
        {
            return new ObservableCollection<DBDevice>(SajatEszkozok.Values.Where(d => d.EszkozTipus != null && tipus(d.EszkozTipus.Id)));
        }

        private ObservableCollection<DBDevice> _sajat(Func<DeviceInformation, bool> di)
        {
            // A device with no entry in ListAllDeviceInformation is tested through a temporary
            // DeviceInformation around it, which is not stored.
            return new ObservableCollection<DBDevice>(SajatEszkozok.Values.Where(d => di(ListAllDeviceInformation.ContainsKey(d.Id) ? ListAllDeviceInformation[d.Id] : new DeviceInformation(d))));
        }

        public ObservableCollection<DBDevice> GetIAkkuSajatEszkozok() { return _sajat(DeviceInformation.IsIAkku); }
        public ObservableCollection<DBDevice> GetIElektromosAkkuSajatEszkozok() { return _sajat(DeviceInformation.IsIElektromosAkku); }
        public ObservableCollection<DBDevice> GetITapSajatEszkozok() { return _sajat(DeviceInformation.IsITap); }
        public ObservableCollection<DBDevice> GetIMeteorologiaSajatEszkozok() { return _sajat(DeviceInformation.IsIMeteorologia); }
        public ObservableCollection<DBDevice> GetIMozgasSajatEszkozok() { return _sajat(DeviceInformation.IsIMozgas); }
        public ObservableCollection<DBDevice> GetIGSMSajatEszkozok() { return _sajat(DeviceInformation.IsIGSM); }
        public ObservableCollection<DBDevice> GetIBeleptetoSajatEszkozok() { return _sajat(DeviceInformation.IsIBelepteto); }
        public ObservableCollection<DBDevice> GetIJarmuSajatEszkozok() { return _sajat(DeviceInformation.IsIJarmu); }
        /// <summary>
        /// The cast selects the _sajat overload that takes a DeviceInformation test.
        /// </summary>
        public ObservableCollection<DBDevice> GetIHomersekletSajatEszkozok() { return _sajat((Func<DeviceInformation, bool>)DeviceInformation.IsIHomerseklet); }
        public ObservableCollection<DBDevice> GetISzintjel1SajatEszkozok() { return _sajat((Func<DeviceInformation, bool>)DeviceInformation.IsISzintjel1); }
        public ObservableCollection<DBDevice> GetIKartyaErkezettSajatEszkozok() { return _sajat((Func<DeviceInformation, bool>)DeviceInformation.IsIKartyaErkezett); }
        public ObservableCollection<DBDevice> GetIIsmeretlenKartyaErkezettSajatEszkozok() { return _sajat((Func<DeviceInformation, bool>)DeviceInformation.IsIIsmeretlenKartyaErkezett); }
        public ObservableCollection<DBDevice> GetIUtvonalCsomopontSajatEszkozok() { return _sajat((Func<DeviceInformation, bool>)DeviceInformation.IsIUtvonalCsomopont); }

        #endregion

        #region Caches

        public DBTablaVerzio TablaVerzio { get; private set; }
        public ObservableDictionary<int, DBKartyaTipus> KartyaTipusok { get; private set; }
        public ObservableDictionary<int, DBKartyaCsoport> KartyaCsoportok { get; private set; }

        /// <summary>
        /// The user's notifications, by FelhasznaloErtesitesId, newest first.
        /// </summary>
        public ObservableDictionary<int, DBErtesites> Ertesitesek { get; private set; }

        public bool IsNewHiba
        {
            get { return _isNewHiba; }
            set { if (_isNewHiba != value) { _isNewHiba = value; OnPropertyChanged("IsNewHiba"); } }
        }

        /// <summary>
        /// A notification not read yet makes IsNewHiba true.
        /// </summary>
        public void CheckIsNewHiba()
        {
            // Any is false on an empty dictionary, so having no notifications clears IsNewHiba.
            IsNewHiba = Ertesitesek.Values.Any(e => !e.IsOlvasva);
        }

        /// <summary>
        /// The commands not done yet, by device; the last one the user gave is DBParancsAct.
        /// </summary>
        public Dictionary<uint, ObservableDictionary<uint, DBParancs>> DictParancsList { get; private set; }
        public DBParancs DBParancsAct { get; set; }

        public void ParancsFrissites(List<DBParancs> listParancs)
        {
            foreach (DBParancs parancs in listParancs)
            {
                // The user's current command is refreshed in place even when it has no device or
                // is deleted, because this check comes before the skip.
                if (DBParancsAct != null && DBParancsAct.Id == parancs.Id) DBParancsAct.Refresh(parancs);
                // Commands without a device are kept in no list.
                if (parancs.Eszkoz == null) continue;

                // A device's dictionary is created on first use, even when that first command is a
                // deleted one.
                if (!DictParancsList.ContainsKey(parancs.Eszkoz.Id)) DictParancsList.Add(parancs.Eszkoz.Id, new ObservableDictionary<uint, DBParancs>());
                ObservableDictionary<uint, DBParancs> parancsok = DictParancsList[parancs.Eszkoz.Id];
                // A deleted command leaves the list. Any other command updates its entry or is
                // added, so the same command delivered twice is not duplicated.
                if (parancs.IsDeleted)
                {
                    if (parancsok.ContainsKey(parancs.Id)) parancsok.Remove(parancs.Id);
                }
                else if (parancsok.ContainsKey(parancs.Id)) parancsok[parancs.Id].Refresh(parancs);
                else parancsok.Add(parancs.Id, parancs);
            }
        }

        // The providers report a changed card, guest or property; the card board shows who is in.
        public void RefresKartya(DBKartya kartya) { RefreshTablo(); }
        public void RefreshVendeg(DBVendeg vendeg) { RefreshTablo(); }
        public void RefreshTulajdonsag(DBTulajdonsag tulajdonsag) { }

        #endregion

        #region Loading after login

        /// <summary>
        /// Loads the caches for the logged-in user on a worker thread, on its own connection, then
        /// on the UI thread fills them, drives the start window to its last states and calls
        /// MainWindow._loginBase.
        /// </summary>
        public void InitDataAsync()
        {
            // Both values are captured on the UI thread before queuing, so MainWindow must already
            // be set. A later change of Felhasznalo does not affect this load.
            SynchronizationContext context = MainWindow.Context;
            DBFelhasznalo felhasznalo = Felhasznalo;
            ThreadPool.QueueUserWorkItem(delegate (object state)
            {
                try
                {
                    // Every query runs before anything is posted. If one fails, the UI caches stay
                    // unchanged and _loginBase is not called.
                    RepositoryInfo ri = new RepositoryInfo(GetDataManager());
                    DBTablaVerzio tablaVerzio = new TablaVerzioRepository(ri).TablaVerziokLekerdezes();
                    ObservableDictionary<uint, DBDevice> eszkozok = new EszkozRepository(ri).EszkozOsszesLekerdezes();
                    ObservableDictionary<int, DBEszkozTipus> eszkozTipusok = new EszkozTipusRepository(ri).EszkozTipusOsszesLekerdezes();
                    ObservableDictionary<int, DBKartyaCsoport> kartyaCsoportok = new KartyaCsoportRepository(ri).KartyaCsoportOsszesLekerdezes();
                    ObservableDictionary<int, DBErtesites> ertesitesek = new ErtesitesRepository(ri).ErtesitesLekerdezes(felhasznalo.Id);
                    List<DBParancs> parancsok = new ParancsRepository(ri).ParancsLekerdezes();
                    DBDisztributor disztributor = new DisztributorRepository(ri).DisztributorLekerdezes();

                    context.Post(delegate (object o)
                    {
                        try
                        {
                            TablaVerzio.Refresh(tablaVerzio);
                            _fill(Eszkozok, eszkozok);
                            _fill(EszkozTipusok, eszkozTipusok);
                            _fill(KartyaTipusok, DBKartyaTipus.GetOsszesKartyaTipus());
                            _fill(KartyaCsoportok, kartyaCsoportok);
                            _fill(Ertesitesek, ertesitesek);
                            // Cleared first so that commands from an earlier login do not remain;
                            // ParancsFrissites then rebuilds the per-device lists.
                            DictParancsList.Clear();
                            ParancsFrissites(parancsok);
                            Disztributor = disztributor;

                            // The user's virtual-channel devices get a DeviceInformation around a
                            // copy, and entries already present from earlier are kept.
                            foreach (DBDevice d in Eszkozok.Values.Where(d => felhasznalo.ODEszkozok.ContainsKey(d.Id) && d.Csatorna != null && d.Csatorna.Id == DBCsatorna.VIRTUALIS.Id))
                            {
                                if (!ListAllVirtualDeviceInformation.ContainsKey(d.Id)) ListAllVirtualDeviceInformation.Add(d.Id, new DeviceInformation(d.Copy()));
                            }

                            Program.SetWindowInitStatus(WindowInitStatus.AdatokLekerdezese);
                            Program.SetWindowInitStatus(WindowInitStatus.End);
                            // Called last, once the caches are filled and the start window has
                            // finished.
                            MainWindow._loginBase();
                        }
                        catch (Exception ex)
                        {
                            // If filling fails, the error is shown to the user. The start window
                            // keeps whatever status it had reached, and _loginBase may not run.
                            Program.LogExceptionAndMessageBox(ex, "InitDataAsync", "Hiba az adatok betöltésekor!");
                        }
                    }, null);
                }
                catch (Exception ex)
                {
                    // A query failure is only logged, with no message box, and nothing is posted
                    // to the UI thread.
                    Program.LogException(ex, "InitDataAsync", "Hiba az adatok lekérdezésekor!");
                }
            });
        }

        /// <summary>
        /// Refills the target in place, so the object the bindings hold stays the same. An empty
        /// source leaves the target empty.
        /// </summary>
        private static void _fill<TKey, TValue>(ObservableDictionary<TKey, TValue> cel, ObservableDictionary<TKey, TValue> forras)
        {
            cel.Clear();
            foreach (TKey key in forras.Keys) cel.Add(key, forras[key]);
        }

        #endregion

        #region Windows

        public void ShowWindowEszkozTelepites()
        {
            if (WindowEszkozTelepites == null)
            {
                WindowEszkozTelepites = new WindowEszkozTelepites();
                // Closing the window clears the reference and stops device installation, so the
                // next call makes a new window and starts installation again.
                WindowEszkozTelepites.Closed += delegate (object sender, EventArgs e) { WindowEszkozTelepites = null; DisplayProjectDevice?.StopEszkozTelepites(); };
                // Installation starts only when a new window is made; a repeated call just brings
                // the open window forward.
                DisplayProjectDevice?.StartEszkozTelepites();
            }
            WindowEszkozTelepites.Show();
            WindowEszkozTelepites.Activate();
        }

        public void ShowTabloParkolo()
        {
            if (_windowTabloParkolo == null)
            {
                _windowTabloParkolo = new WindowTabloParkolo(DBFelhasznaloBeallitasok.SettingsWindowTabloParkolo);
                _windowTabloParkolo.Closed += delegate (object sender, EventArgs e) { _windowTabloParkolo = null; };
            }
            _windowTabloParkolo.Show();
            _windowTabloParkolo.Activate();
        }

        /// <summary>
        /// The people in (bentlevők) on the card board.
        /// </summary>
        public ObservableCollection<DBBentlevo> Bentlevok { get; private set; }

        /// <summary>
        /// The card board: one UCTabloItemFull for each person in.
        /// </summary>
        public void ShowTablo()
        {
            // Built once: an ItemsControl over Bentlevok in a WrapPanel, with a UCTabloItemFull
            // for each item. Later calls reuse it until it is closed.
            if (_windowTablo == null)
            {
                FrameworkElementFactory panel = new FrameworkElementFactory(typeof(WrapPanel));
                FrameworkElementFactory item = new FrameworkElementFactory(typeof(UCTabloItemFull));
                _windowTablo = new MyMemoryWindow(DBFelhasznaloBeallitasok.SettingsWindowTablo.SettingsWindow)
                {
                    Title = "Kártya tabló",
                    Owner = MainWindow,
                    Content = new ItemsControl()
                    {
                        ItemsSource = Bentlevok,
                        ItemsPanel = new ItemsPanelTemplate(panel),
                        ItemTemplate = new DataTemplate() { VisualTree = item },
                    },
                };
                _windowTablo.Closed += delegate (object sender, EventArgs e) { _windowTablo = null; };
            }
            // The list is reloaded on every show, including when the window was already open.
            RefreshTablo();
            _windowTablo.Show();
            _windowTablo.Activate();
        }

        public void RefreshTablo()
        {
            // Does nothing while the board is closed or before the database connection exists, so
            // card and guest changes cost no query then.
            if (_windowTablo == null || DataManager == null) return;
            Bentlevok.Clear();
            // The list is cleared before the query, so if the query throws the board stays empty.
            // Only entries with IsBent are added.
            foreach (DBBentlevo b in new BentlevoRepository(CreateRepositoryInfo()).BentlevoLekerdezes(0).Where(b => b.IsBent))
                Bentlevok.Add(b);
        }

        /// <summary>
        /// Closes every window of the display except the main and the start window (at logout).
        /// </summary>
        public void CloseAllOpenedWindow()
        {
            // Every other window is closed, including the board and installation windows, whose
            // Closed handlers then reset their references.
            foreach (Window w in Application.Current.Windows.Cast<Window>().ToList())
            {
                if (w != MainWindow && w != Program.WindowInit) w.Close();
            }
        }

        #endregion
    }
}
