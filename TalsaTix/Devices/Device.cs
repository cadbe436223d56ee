/*
 * Abstract base for one device on a communication channel: it keeps per-device state behind locks,
 * runs the device's life cycle and can reflash a device's firmware. Init must run first, because
 * it takes the ProjectDevice link, the DM and the form from the low-level device. StartProcessBase
 * then builds the device logger and every repository, calls the subclass StartProcess and records
 * the installation state; incoming packets pass through DeviceReceivedPacketListProcessBase, and
 * EndProcessBase ends with DisposeDeviceBase. _routerUtaniSzoftverFrissites borrows a free address
 * and a matching interpreter on the ProjectDevice, then lets _bootLoader write the firmware in
 * chunks with a resume file, and restores the address and interpreter afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using System.Windows;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using Babilon.Szerver;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Log;
using TalsaTix.Classes;

namespace TalsaTix.Devices
{
    #region Device
    /// <summary>
    /// Subclasses supply the abstract StartProcess, MainProcess, EndProcess, DisposeDevice and
    /// packet handler; the public *Base methods wrap them with logging, state changes and error
    /// mail.
    /// </summary>
    public abstract class Device : IDevice
    {
        #region Protected fields

        /// <summary>
        /// Not assigned in this class; _bootLoader passes it to the form's AddDeviceInformation
        /// after every written firmware chunk, so a subclass is expected to fill it.
        /// </summary>
        protected DisplayBasePacketWithData _dbpwd;
        /// <summary>
        /// Each flag below has its own lock object, so setting one flag never waits on another
        /// flag's lock.
        /// </summary>
        private object _lockDeviceAddress;
        protected byte _deviceAddress;
        private object _lockEszkozRekordId;
        protected UInt32 _eszkozRekordId;
        private object _lockIsUjBeallitas;
        protected bool _isUjBeallitas;
        private object _lockIsUjBeallitasPC;
        protected bool _isUjBeallitasPC;
        private object _lockIsUjDinamikusBeallitas;
        protected bool _isUjDinamikusBeallitas;
        private object _lockIsUjParancs;
        protected bool _isUjParancs;
        private object _lockIsDBDeviceRefreshed;
        protected bool _isDBDeviceRefreshed;
        private object _lockIsUjStruktura;
        protected bool _isUjStruktura;
        private object _lockIsConnected;
        protected bool _isConnected;
        private object _lockDBDevice;
        /// <summary>
        /// Read and written only through the DBDevice property, whose setter also refreshes _name.
        /// </summary>
        private DBDevice _dbDevice;
        /// <summary>
        /// Unlike the fields above it has no lock; GyariSzam reads and writes it directly.
        /// </summary>
        protected UInt32 _gyariSzam;

        /// <summary>
        /// Becomes true only once StartProcessBase has reached the Online state; a failed start
        /// leaves it false.
        /// </summary>
        protected bool isStartProcessFinished;

        protected FormSzerver _form;

        /// <summary>
        /// Null until StartProcessBase creates it, and every Log* helper dereferences it.
        /// </summary>
        protected ILogger DeviceLogger;
        /// <summary>
        /// A ProjectDevice referenciája.
        /// </summary>
        protected ProjectDevice _pd;
        /// <summary>
        /// A DM referenciája.
        /// </summary>
        protected DM _dm;
        /// <summary>
        /// Az eszköz nevét (típusnév) tárolja.
        /// </summary>
        protected string _name;
        /// <summary>
        /// 
        ///  Timeout értéke.
        /// </summary>
        protected int Timeout;
        /// <summary>
        /// Maximális hibaszám mielőtt a kommunkáció hibát jelezne.
        /// </summary>
        protected int MaxErrorCount;
        /// <summary>
        /// Jelzi, hogy az eszközhöz tartozó információ megváltozott-e (Beállítás, status, esemény).
        /// </summary>
        protected bool _isDeviceInformationChanged;
        /// <summary>
        /// Az utólsó getDevice információnak a másodpercben kifejezett időpontját tartalmazza.
        /// </summary>
        protected int _tickcount;

        //Repomek
        /// <summary>
        /// Eszközök repoja.
        /// </summary>
        protected EszkozRepository _repoEszkoz;
        /// <summary>
        /// Eszköz típusok repoja.
        /// </summary>
        protected EszkozTipusRepository _repoEszkozTipus;
        /// <summary>
        /// Beállítások repoja.
        /// </summary>
        protected BeallitasokRepository _repoBeallitasok;
        /// <summary>
        /// PC Beállítások repoja.
        /// </summary>
        protected BeallitasokPCRepository _repoBeallitasokPC;
        /// <summary>
        /// Dinamikus beállítások repoja.
        /// </summary>
        protected BeallitasokDinamikusRepository _repoBeallitasokDinamikus;
        /// <summary>
        /// Parancs repoja.
        /// </summary>
        protected ParancsRepository _repoParancs;
        /// <summary>
        /// Csatlakozás repoja.
        /// </summary>
        protected CsatlakozasRepository _repoCsatlakozas;
        /// <summary>
        /// Teleíthernaplók repoja.
        /// </summary>
        protected NaploRepository _repoNaplo;
        /// <summary>
        /// Beállításváltozások repoja.
        /// </summary>
        protected BeallitasValtozasRepository _repoBeallitasValtozas;
        /// <summary>
        /// Kártyacsoportok repoja.
        /// </summary>
        protected KartyaCsoportRepository _repoKartyaCsoport;
        /// <summary>
        /// Kártyák repoja.
        /// </summary>
        protected KartyaRepository _repoKartya;
        /// <summary>
        /// Vendégek repoja.
        /// </summary>
        protected VendegRepository _repoVendeg;
        /// <summary>
        /// Bentlévők repoja.
        /// </summary>
        protected BentlevoRepository _repoBentlevo;
        /// <summary>
        /// Tranzakcil események repoja.
        /// </summary>
        protected TranzakcioEsemenyRepository _repoTranzakcioEsemeny;
        /// <summary>
        /// MeteorologiaSzarmaztatott adatok repoja.
        /// </summary>
        protected MeteorologiaSzarmaztatottAdatRepository _repoMeteorologiaSzarmaztatottAdat;
        /// <summary>
        /// Értesítések repoja.
        /// </summary>
        protected ErtesitesRepository _repoErtesites;

        #endregion Protected fields

        #region Abstract methods

        /// <summary>
        /// Start Process.
        /// </summary>
        public abstract void StartProcess();
        /// <summary>
        /// Main Process.
        /// </summary>
        public abstract void MainProcess();
        /// <summary>
        /// END Process.
        /// </summary>
        public abstract void EndProcess();

        /// <summary>
        /// Device Dispose.
        /// </summary>
        public abstract void DisposeDevice();
        /// <summary>
        /// Csatorna tevékenység számára a DeviceReceivePacket
        /// </summary>
        /// <param name="rp"></param>
        public abstract void DeviceReceivedPacketListProcess(ReceivedPacket rp);
        #endregion Abstract methods

        #region Constructor

        /// <summary>
        /// Protected, so only subclasses create devices; DM and repositories are not available yet,
        /// so this only prepares the locks and an empty name until DBDevice is assigned.
        /// </summary>
        protected Device()
        {
            _lockDeviceAddress = new object();
            _lockEszkozRekordId = new object();
            _lockIsUjBeallitas = new object();
            _lockIsUjBeallitasPC = new object();
            _lockIsUjDinamikusBeallitas = new object();
            _lockIsUjParancs = new object();
            _lockIsDBDeviceRefreshed = new object();
            _lockIsUjStruktura = new object();
            _lockIsConnected = new object();
            _lockDBDevice = new object();

            _name = "";
        }
        #endregion Constructor

        #region FirmwareUpgrade

        /// <summary>
        /// Static, so the firmware list can be read without a device; di.GetFiles throws when the
        /// directory is missing, which is why GetFirmwareFile checks Exists before calling it.
        /// </summary>
        public static List<System.IO.FileInfo> GetHexFirmwareFiles(System.IO.DirectoryInfo di, int eszkozTipus)
        {
            // The pattern "*{type}.*.hex" matches names such as "AB12.7.hex" for type 12; names
            // of other types that it also matches ("AB112.7.hex"), as the server's firmware list reads
            // them, and .hexenc files are removed.
            // GetFileVersion reads the version from the part after the first dot.
            var list = new List<System.IO.FileInfo>(di.GetFiles(String.Format("*{0}.*.hex", eszkozTipus)));
            // The extension test is needed because GetFiles with a pattern whose extension has
            // exactly three characters also returns files whose extension only starts with those
            // characters.
            list.RemoveAll(f => !String.Equals(f.Extension, ".hex", StringComparison.OrdinalIgnoreCase) || FormSzerver._getFileVersion2(f).EszkozTipus != eszkozTipus);
            return list;
        }

        /// <summary>
        /// The longer ".hexenc" extension needs no extra extension check, so only the device type
        /// read by _getFileVersion2 filters the list.
        /// </summary>
        public static List<System.IO.FileInfo> GetHexencFirmwareFiles(System.IO.DirectoryInfo di, int eszkozTipus)
        {
            var list = new List<System.IO.FileInfo>(di.GetFiles(String.Format("*{0}.*.hexenc", eszkozTipus)));
            list.RemoveAll(f => FormSzerver._getFileVersion2(f).EszkozTipus != eszkozTipus);
            return list;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Eszköz címe.
        /// </summary>
        public byte DeviceAddress
        {
            get
            {
                lock (_lockDeviceAddress)
                {
                    return _deviceAddress;
                }
            }
            set
            {
                lock (_lockDeviceAddress)
                {
                    _deviceAddress = value;
                }
            }
        }
        /// <summary>
        /// Eszköz db rekordszáma.
        /// </summary>
        public UInt32 EszkozRekordId
        {
            get
            {
                // The record id shares the address lock, so record id and address accesses
                // serialize on the same object.
                lock (_lockDeviceAddress)
                {
                    return _eszkozRekordId;
                }
            }
            // Only subclasses can change the record id, which tags every log entry of this device.
            protected set
            {
                lock (_lockDeviceAddress)
                {
                    _eszkozRekordId = value;
                }
            }
        }
        /// <summary>
        /// Van-e új beállítás
        /// </summary>
        public bool IsUjBeallitas
        {
            get
            {
                lock (_lockIsUjBeallitas)
                {
                    return _isUjBeallitas;
                }
            }
            set
            {
                lock (_lockIsUjBeallitas)
                {
                    _isUjBeallitas = value;
                }
            }
        }
        /// <summary>
        /// Van-e új PC beállítás
        /// </summary>
        public bool IsUjBeallitasPC
        {
            get
            {
                lock (_lockIsUjBeallitasPC)
                {
                    return _isUjBeallitasPC;
                }
            }
            set
            {
                lock (_lockIsUjBeallitasPC)
                {
                    _isUjBeallitasPC = value;
                }
            }
        }
        /// <summary>
        /// Van-e új dinamikus beállítás
        /// </summary>
        public bool IsUjDinamikusBeallitas
        {
            get
            {
                lock (_lockIsUjDinamikusBeallitas)
                {
                    return _isUjDinamikusBeallitas;
                }
            }
            set
            {
                lock (_lockIsUjDinamikusBeallitas)
                {
                    _isUjDinamikusBeallitas = value;
                }
            }
        }
        /// <summary>
        /// Van-e új parancs.
        /// </summary>
        public bool IsUjParancs
        {
            get
            {
                lock (_lockIsUjParancs)
                {
                    return _isUjParancs;
                }
            }
            set
            {
                lock (_lockIsUjParancs)
                {
                    _isUjParancs = value;
                }
            }
        }
        /// <summary>
        /// Frissült-e a DBDevice.
        /// </summary>
        public bool IsDBDeviceRefreshed
        {
            get
            {
                lock (_lockIsDBDeviceRefreshed)
                {
                    return _isDBDeviceRefreshed;
                }
            }
            set
            {
                lock (_lockIsDBDeviceRefreshed)
                {
                    _isDBDeviceRefreshed = value;
                }
            }
        }
        /// <summary>
        /// Van-e új struktúra információ.
        /// </summary>
        public bool IsUjStruktura
        {
            get
            {
                lock (_lockIsUjStruktura)
                {
                    return _isUjStruktura;
                }
            }
            set
            {
                lock (_lockIsUjStruktura)
                {
                    _isUjStruktura = value;
                }
            }
        }
        /// <summary>
        /// Eszköz csatlakozva van!
        /// </summary>
        public bool IsConnected
        {
            get
            {
                lock (_lockIsConnected)
                {
                    return _isConnected;
                }
            }
            set
            {
                lock (_lockIsConnected)
                {
                    _isConnected = value;
                }
            }
        }
        /// <summary>
        /// Az eszköz DBDevice objektuma.
        /// </summary>
        public DBDevice DBDevice
        {
            get
            {
                lock (_lockDBDevice)
                {
                    return _dbDevice;
                }
            }
            // Assigning null throws a NullReferenceException inside the lock, because the device
            // type name is copied right away.
            protected set
            {
                lock (_lockDBDevice)
                {
                    _dbDevice = value;
                    // Keeps NAME and the log and mail texts in step with the current device type.
                    _name = _dbDevice.EszkozTipus.Nev;
                }
            }
        }
        /// <summary>
        /// Gyári szám.
        /// </summary>
        public UInt32 GyariSzam
        {
            // Used for log prefixes and for the bootloader resume file name, so it must be set
            // before a firmware upgrade starts.
            get
            {
                return _gyariSzam;
            }
            set
            {
                _gyariSzam = value;
            }
        }
        /// <summary>
        /// Empty string until DBDevice has been assigned.
        /// </summary>
        protected string NAME
        {
            get
            {
                return _name;
            }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// Csatorna tevékenység számára a DeviceReceivePacket
        /// </summary>
        /// <param name="rp"></param>
        public void DeviceReceivedPacketListProcessBase(ReceivedPacket rp)
        {
            // The packet bytes are logged as a space-separated dump together with the interpreter
            // name before the subclass handler runs.
            try
            {
                LogCommunication(String.Format("Bejovo: {0}; Ertelmezo: {1}", Packets.ByteDumpWithoutAppendLine(rp.Packet, " "), rp.Interpreter.Name));
                DeviceReceivedPacketListProcess(rp);
            }
            catch (Exception k)
            {
                // The exception is only logged, so a failing subclass handler never propagates to
                // the caller that delivers the packets.
                LogException(k, "DeviceReceivedPacketListProcessBase", String.Format("Exception >> Hiba a {0} DeviceReceivedPacketListProcessBase Processzben", _name));
            }
        }

        /// <summary>
        /// Writes two entries: an Error entry with the short message and a Debug entry with the
        /// function name and the full exception text, both prefixed with serial number and record
        /// id.
        /// </summary>
        public void LogException(Exception ex, string function, string message = "")
        {
            DeviceLogger.AddLog(String.Format("GyáriSzám: {0}, Eszköz RekordId: {1}", GyariSzam, EszkozRekordId), LogLevel.Error, message);
            DeviceLogger.AddLog(String.Format("GyáriSzám: {0}, Eszköz RekordId: {1}", GyariSzam, EszkozRekordId), LogLevel.Debug, String.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }
        public void LogInformation(string message)
        {
            DeviceLogger.AddLog(String.Format("GyáriSzám: {0}, Eszköz RekordId: {1}", GyariSzam, EszkozRekordId), LogLevel.Information, message);
        }
        /// <summary>
        /// Communication entries carry only the serial number as source, unlike the other helpers.
        /// </summary>
        public void LogCommunication(string message)
        {
            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Communication, message);
        }

        public void LogDebug(string message)
        {
            DeviceLogger.AddLog(String.Format("GyáriSzám: {0}, Eszköz RekordId: {1}", GyariSzam, EszkozRekordId), LogLevel.Debug, message);
        }
        /// <summary>
        /// Duplikált loggolás javítása érdekében _logError-t nem a logErrornak hivunk.
        /// </summary>
        protected void _logError(string message)
        {
            DeviceLogger.AddLog(String.Format("GyáriSzám: {0}, Eszköz RekordId: {1}", GyariSzam, EszkozRekordId), LogLevel.Error, message);
        }

        /// <summary>
        /// Device initialization.
        /// </summary>
        /// <param name="device"></param>
        public void Init(ILowLevelDevice device)
        {
            // The cast uses as, so a low-level device that is not a ProjectDevice gives null and
            // the next line throws NullReferenceException.
            ProjectDevice pd = device as ProjectDevice;
            _pd = pd;
            _dm = _pd._dm;
            _form = _pd._form;
            // Timeout is copied once here; MaxErrorCount is not set in this class.
            Timeout = _pd.Timeout;
        }
        /// <summary>
        /// Returns what ProjectDevice.CallCommand returns; _bootLoader treats false as no answer
        /// received.
        /// </summary>
        protected bool CallCommand(IBasePacket outputPacket, IBasePacket resultPacket, int timeout, DBParancs parancs = null)
        {
            // IsConnected is set true by StartProcessBase only after the subclass StartProcess has
            // returned.
            if (!IsConnected) throw new CommunicationException("Az eszköz már nincs csatlakozva!");

            // The ProjectDevice holds one current address and error limit, so this device's values
            // are copied into it before every call.
            _pd.DeviceAddress = DeviceAddress;
            _pd.MaxErrorCount = MaxErrorCount;

            return _pd.CallCommand(outputPacket, resultPacket, timeout, DBDevice, parancs);
        }

        /// <summary>
        /// Eszköz indítási processzének kezelése.
        /// </summary>
        public void StartProcessBase()
        {
            try
            {
                // The installation state is pushed to the form after every change so the displayed
                // state follows each step.
                DBDevice.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.InicializalasFolyamatban);
                _form.AddEszkozTelepites(DBDevice.EszkozTelepites);

                // The logger is tagged with record id, hardware string and serial number and
                // writes through the form's shared multi-file logger thread.
                DeviceLogger = new DeviceMultiLogger(EszkozRekordId, DBDevice.HardverString, DBDevice.GyariSzam, _form.MultiFileLoggerThread);
                DeviceLogger.LevelHighLimit = _pd.Server.ServerLogger.LevelHighLimit;
                // Handing the same logger to the ProjectDevice and the DM makes their entries
                // appear under this device.
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // device specfikus repokat létrehozom ezen a ponton, mert az eszköz objektumok konstruktorában még null a DM.
                _repoEszkoz = new EszkozRepository(new RepositoryInfo(_dm));
                _repoEszkozTipus = new EszkozTipusRepository(new RepositoryInfo(_dm));
                _repoBeallitasok = new BeallitasokRepository(new RepositoryInfo(_dm));
                _repoBeallitasokPC = new BeallitasokPCRepository(new RepositoryInfo(_dm));
                _repoBeallitasokDinamikus = new BeallitasokDinamikusRepository(new RepositoryInfo(_dm));
                _repoParancs = new ParancsRepository(new RepositoryInfo(_dm));
                _repoCsatlakozas = new CsatlakozasRepository(new RepositoryInfo(_dm));
                _repoNaplo = new NaploRepository(new RepositoryInfo(_dm));
                _repoBeallitasValtozas = new BeallitasValtozasRepository(new RepositoryInfo(_dm));
                _repoKartyaCsoport = new KartyaCsoportRepository(new RepositoryInfo(_dm));
                _repoKartya = new KartyaRepository(new RepositoryInfo(_dm));
                _repoVendeg = new VendegRepository(new RepositoryInfo(_dm));
                _repoBentlevo = new BentlevoRepository(new RepositoryInfo(_dm));
                _repoTranzakcioEsemeny = new TranzakcioEsemenyRepository(new RepositoryInfo(_dm));
                _repoMeteorologiaSzarmaztatottAdat = new MeteorologiaSzarmaztatottAdatRepository(new RepositoryInfo(_dm));
                _repoErtesites = new ErtesitesRepository(new RepositoryInfo(_dm));
                // Runs only after all repositories exist, so the subclass may use any of them.
                StartProcess();
                DBDevice.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.Online);
                _form.AddEszkozTelepites(DBDevice.EszkozTelepites);
                // The connected flag is raised last, only after the Online state has been
                // recorded.
                this.IsConnected = true;

                isStartProcessFinished = true;
            }
            catch (CommunicationException ce)
            {
                // Communication failures are logged and mark the start as failed, but send no
                // error mail, unlike other exceptions below.
                LogException(ce, "StartProcess", String.Format("CommunicationException >> Hiba a {0} Start Processzben", NAME));
                IsConnected = false;
                DBDevice.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.InicializalasSikertelen);
                _form.AddEszkozTelepites(DBDevice.EszkozTelepites);
            }
            catch (Exception ex)
            {
                LogException(ex, "StartProcess", String.Format("Exception >> Hiba a {0} Start Processzben", _name));
                IsConnected = false;
                DBDevice.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.InicializalasSikertelen);
                _form.AddEszkozTelepites(DBDevice.EszkozTelepites);
                // A failing mail is only logged, so StartProcessBase never throws from its catch
                // blocks.
                try
                {
                    Program.SendHibaEmail(String.Format("{0} Start Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        _name, EszkozRekordId, _dbDevice.GyariSzam, _dbDevice.Nev, _dbDevice.Megjegyzes, _dbDevice.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex3)
                {
                    LogException(ex3, "StartProcess", String.Format("Exception >> Hiba a {0} Start Processzben", _name));
                }
            }
        }

        /// <summary>
        /// Base class EndProcess metódusa, ami az összes device objektum EndProcess metódusát hívja és meghívja a Dispose metódusát utána 
        /// *External logging process or thread-ben!*
        /// </summary>
        public void EndProcessBase()
        {
            // The outer try exists only for its finally, so the device is disposed even when
            // EndProcess or the error mail throws.
            try
            {
                try //external logging process or thread-ben!
                {
                    // The loggers are pointed at this device again so that entries written while
                    // ending are tagged with it.
                    _pd.DeviceLogger = DeviceLogger;
                    _dm.DatabaseLogger = DeviceLogger;
                    // Offline is recorded before EndProcess runs, so the form shows it even if
                    // EndProcess fails.
                    DBDevice.EszkozTelepites.AllapotValtozas(EszkozTelepitesAllapot.Offline);
                    _form.AddEszkozTelepites(DBDevice.EszkozTelepites);

                    EndProcess();
                }
                catch (Exception ex1)
                {
                    LogException(ex1, "EndProcess", String.Format("Hiba a {0} END Processzben", NAME));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} END Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, DBDevice.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, DBDevice.SzoftverString, _pd.Csatorna.Nev, ex1.ToString()));
                    }
                    catch (Exception ex3)
                    {
                        LogException(ex3, "EndProcess", String.Format("Exception >> Hiba a {0} END Processzben", NAME));
                    }
                }
            }
            finally
            {
                // Runs after any outcome of the block above, including exceptions.
                DisposeDeviceBase();
            }
        }
        /// <summary>
        /// A csatornához tartozó összes Device objektum Dispose-olása...
        /// </summary>
        public void DisposeDeviceBase()
        {

            // Any exception from the subclass DisposeDevice is logged and mailed here and never
            // rethrown to the caller.
            try
            {
                DisposeDevice();
            }
            catch (Exception ex1)
            {
                LogException(ex1, "DisposeDeviceBase", String.Format("Hiba a {0} DisposeDevice eljárásban", NAME));
                try
                {
                    Program.SendHibaEmail(String.Format("{0} DisposeDeviceBase hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, DBDevice.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, DBDevice.SzoftverString, _pd.Csatorna.Nev, ex1.ToString()));
                }
                catch (Exception ex3)
                {
                    LogException(ex3, "EndProcess", String.Format("Exception >> Hiba a {0} END Processzben", NAME));
                }
            }
        }

        /// <summary>
        /// The ProjectDevice's current address and interpreter are saved and a free address is
        /// taken from its queue; the finally block gives all three back even when a step throws.
        /// </summary>
        protected void _routerUtaniSzoftverFrissites(RouterUtaniEszkozPacket p)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("_routerUtaniSzoftverFrissites, EszkozTipus: {0}, GyáriSzám: {1}, SzoftverVerzio: {2}", p.EszkozTipus, p.GyariSzam, p.SzoftverVerzio));

            var deviceAddress = _pd.DeviceAddress;
            var ujCim = _pd._kioszthatoCimek.Dequeue();
            var interpreter = _pd.PacketInterpreter;
            try
            {
                

                //7. Közös paket küldése, hogy ne válaszoljonak vissza az eszközök.
                BasePacket ackDPacket = new BasePacket();
                // Sent with the address and interpreter still in use at entry; the finally block
                // sends the same command with an all-zero payload to undo it.
                CallCommand(new BasePacketWithDataArray(((byte)CommandTypeENUM.KozosSendCommand), new byte[] { 0, 0, 12, 18 }), ackDPacket, Timeout);
                

                //8. f) Az Eszközazonosító packet lekérdezése HEX file-on!
                IDPacketHybrid idPacket = new IDPacketHybrid();

                //4.
                FirmwareSettings fs = new FirmwareSettings();
                FileInfo fiOut;
                // The cast keeps only the low 8 bits of the version, e.g. 300 becomes 44.
                int eredmeny = GetFirmwareFile(p.EszkozTipus, (Byte)p.SzoftverVerzio, out fiOut);
                // A missing file throws, and the finally block still restores address and
                // interpreter.
                if (eredmeny < 0)
                    throw new Exception(String.Format("Nem található firmwae file! eszkozTipus: {0}, szoftverVerzió: {1}", p.EszkozTipus, p.SzoftverVerzio));            

                fs.SetFirmwareSettingsFromFile(fiOut, Program.FirmwareFolderPath);

                DeviceLogger.AddLog(LogLevel.Information, String.Format("FirmwareSettings: {0}", fs.ToStrinAll()));

                //5. Ciklus az 1., 2 és 3-as lépésekben
                #region 5
                /*1. Értelmezőt átbillenteni!*/
                switch (fs.PacketInterpreter)
                {
                    // Picks the first interpreter of the wanted class; when the list holds none,
                    // the current interpreter stays selected.
                    case 0: //SLDAXE
                        {
                            foreach (IInterpreter item in _pd.Interpreters)
                            {
                                if (item is SLDAXEPacketInterpreter)
                                {
                                    _pd.PacketInterpreter = item;
                                    // This break leaves only the foreach; the break after the loop
                                    // leaves the switch.
                                    break;
                                }
                            }

                            break;
                        }
                    case 1: //SL2DAXE
                        {
                            foreach (IInterpreter item in _pd.Interpreters)
                            {
                                if (item is SL2DAXEPacketInterpreter)
                                {
                                    _pd.PacketInterpreter = item;
                                    break;
                                }
                            }
                            break;
                        }
                    // Any interpreter code other than 0 or 1 aborts the upgrade.
                    default: throw new Exception(String.Format("Ismeretlen értelmező tipus: {0}", fs.PacketInterpreter));
                }

                // SetEszkozCim is sent to address 255 while its payload carries the new address,
                // device type and serial number.
                _pd.DeviceAddress = 255;
                DeviceAddress = 255;

                /*2. Eszközc cím beállítása*/
                BasePacket ackPacket = new BasePacket();
                DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz cím: {0}", _pd.DeviceAddress));
                CallCommand(new BasePacketWithData((Byte)CommandTypeENUM.SetEszkozCim, new PacketDeviceAddressEszkozTipus(ujCim, p.EszkozTipus, p.GyariSzam)), ackPacket, Timeout);

                // From here on every command goes to the borrowed address.
                _pd.DeviceAddress = ujCim;
                DeviceAddress = ujCim;
                // Value 1 selects byte synchronization, 2 address synchronization; any other value
                // skips synchronization.
                if (fs.IsByteSync == 1)
                {
                    DeviceLogger.AddLog(LogLevel.Information, "Byte szinkronizálási logika!");
                    Int32 i = 0;
                    bool isFinished = false;
                    // The counter grows only on a failed attempt and a success breaks out, so at
                    // most five attempts are made before the throw.
                    while (i < 5)
                    {
                        if (!_pd.ByteSyncLogic()) //Ha nem sikerült
                        {
                            i++; //Újra próbálkozik.
                        }
                        else
                        {
                            isFinished = true;
                            DeviceLogger.AddLog(LogLevel.Information, String.Format("Byte szinkronizálás sikeres!"));
                            break; //Kiléptet az első sikeres kísérlet utáni cilku
                        }
                    }
                    if (!isFinished)
                    {
                        throw new Exception("Nem sikerült a byte szinkronizálási logika");
                    }
                }
                else if (fs.IsByteSync == 2)
                {
                    DeviceLogger.AddLog(LogLevel.Information, "Cím szinkronizálási logika!");
                    Int32 i = 0;
                    bool isFinished = false;
                    while (i < 5)
                    {
                        if (!_pd._AddrSyncLogic(ujCim, p.EszkozTipus, p.GyariSzam)) //Ha nem sikerült
                        {
                            i++; //Újra próbálkozik.
                        }
                        else
                        {
                            isFinished = true;
                            DeviceLogger.AddLog(LogLevel.Information, String.Format("Cím szinkronizálás sikeres!"));
                            break; //Kiléptet az első sikeres kísérlet utáni cilku
                        }
                    }
                    if (!isFinished)
                    {
                        throw new Exception("Nem sikerült a cím szinkronizálási logika");
                    }
                }

                // Fills idPacket, whose hardware, project strings and software version drive
                // _bootLoader.
                _pd._getIDHybrid(idPacket, fs.FirmwareFile);


                DeviceLogger.AddLog(LogLevel.Information, string.Format("IDPacket: {0}", idPacket.ToString()));

                /*3. Bdl*/
                string message = "";
                // A false result is only logged, so this method returns normally even when no
                // firmware was written; exceptions from _bootLoader still propagate after the
                // finally block.
                var result = _bootLoader(fs, idPacket, out message);
                DeviceLogger.AddLog(LogLevel.Information, String.Format("_bootLoader result: {0}, message: {1}", result, message));
                #endregion 5
            }
            finally
            {
                //Visszatesszük a lefoglalt címtartományt.
                _pd._kioszthatoCimek.Enqueue(ujCim);

                //10. Eszköz cím, értelmező visszarakása! (Visszahelyezzük az általános device address-t és Interpreter-t!)
                _pd.DeviceAddress = deviceAddress;
                _pd.PacketInterpreter = interpreter;
                DeviceAddress = deviceAddress;



                //1. Közös paket küldése, hogy visszatérjen a válaszkészség az összes eszköznél.
                try
                {
                    BasePacket ack2Packet = new BasePacket();
                    // Wrapped in its own try so a failure here cannot replace an exception already
                    // leaving the try block.
                    CallCommand(new BasePacketWithDataArray((Byte)CommandTypeENUM.KozosSendCommand, new byte[] { 0, 0, 0, 0 }), ack2Packet, Timeout);
                }
                catch (Exception ex4)
                {
                    LogException(ex4, "","router utáni szoftverfrissítés kikapcsolása sikertelen");
                }
                
            }
        }

        /// <summary>
        /// Returns the requested version and sets fi when a file matches, otherwise -1 with fi
        /// null; plain .hex files are tried before .hexenc ones and the first match in GetFiles
        /// order wins.
        /// </summary>
        private int GetFirmwareFile(int eszkozTipus, Byte verzio, out FileInfo fi)
        {
            fi = null;
            var di = new DirectoryInfo(Program.FirmwareFolderPath);
            if (!di.Exists) return -1;

            var files = GetHexFirmwareFiles(di, eszkozTipus);
            var filesEncripted = GetHexencFirmwareFiles(di, eszkozTipus);
            // Example: requesting version 7 with only "AB12.7.hex" present gives GetFileVersion 7,
            // so that file is returned and the result is 7.
            if (files.Count == 0 && filesEncripted.Count == 0) return -1;
            foreach (var item in files)
            {
                try
                {
                    // A requested version 0 matches any name whose version part is missing or not
                    // a number, because GetFileVersion returns 0 for those.
                    if (GetFileVersion(item) == verzio)
                    {
                        fi = item;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (var item in filesEncripted)
            {
                try
                {
                    if (GetFileVersion(item) == verzio)
                    {
                        fi = item;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }
            return -1;
        }
        /// <summary>
        /// Example: "AB12.7.hex" splits into three tokens and yields 7; "AB12.hex" has only two
        /// tokens and yields 0, and a non-numeric middle token also yields 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            var tokens = a.Name.Split(Convert.ToChar("."));
            if (tokens.Length < 3) return 0;

            var filenameVersion = 0;
            Int32.TryParse(tokens[1], out filenameVersion);
            return filenameVersion;
        }
        /// <summary>
        /// Returns true only after every chunk has been written and the end command sent; each
        /// refusal returns false with a reason in message, exceptions are logged and rethrown, and
        /// the finally block always clears the download flags on DBDevice.
        /// </summary>
        private bool _bootLoader(FirmwareSettings fs, IDPacketHybrid idp, out string message)
        {
            message = "";
            try
            {
                DeviceLogger.AddLog(LogLevel.Information, String.Format("_bootLoader - START"));
                // Starting at 0 makes the first lookup always run; a result below 1 means nothing
                // was found and the next string is tried.
                int ver = 0;
                // When FirmwareSettings carries no file, the latest version matching the hardware
                // string is searched first, then the one matching the project string, among the
                // plain .hex files that GetFirmwareFile also searches first.
                string kiterjesztes = fs.FirmwareFile == null ? ".hex" : fs.FirmwareFile.Extension;
                if (fs.FirmwareFile == null)
                {
                    if (ver < 1) ver = BootLoaderHelper.GetLatestFirmwareVersion(idp.HardwareString, fs.FirmwareFolderPath, kiterjesztes);
                    if (ver < 1) ver = BootLoaderHelper.GetLatestFirmwareVersion(idp.ProjectString, fs.FirmwareFolderPath, kiterjesztes);
                    if (ver < 1)
                    {
                        message = "Nem található firmware a megadott eszközhöz!";
                        return false;
                    }
                }
                else
                {
                    // Here the extension is passed without its leading dot, while kiterjesztes
                    // keeps the dot.
                    if (ver < 1) ver = BootLoaderHelper.GetSelectedFirmwareVersion(idp.HardwareString, fs.FirmwareFolderPath, fs.FirmwareFile.Extension.TrimStart('.'), fs.FirmwareFile);
                    if (ver < 1) ver = BootLoaderHelper.GetSelectedFirmwareVersion(idp.ProjectString, fs.FirmwareFolderPath, fs.FirmwareFile.Extension.TrimStart('.'), fs.FirmwareFile);
                    if (ver < 1)
                    {
                        message = "A kiválasztott firmware nem alkalmazható!";
                        return false;
                    }
                }
                

                // A forced upgrade skips the version check and, further down, both reading and
                // writing the resume file.
                if (fs.ForceUpgrade != 0)
                {
                    DeviceLogger.AddLog(LogLevel.Information, "ROUTER utáni frissítés: Kényszerített frissítés!");
                }
                else
                {
                    // Example: device version 5 and file version 5 give the equal message, device
                    // version 6 the newer message; both return false without touching the flash.
                    if (idp.SoftwareVersion >= ver)
                    {
                        if (idp.SoftwareVersion == ver) message = "Az eszközön levő szoftver verzió és a file-ban található verzió megegyezik!";
                        else message = "Az eszközön frissebb szoftver található!";

                        return false;
                    }
                }

                DeviceLogger.AddLog(LogLevel.Information, String.Format("Szoftverfrissítés... új verzió: {0}", ver));

                byte[] binaryData = null;
                // binaryData is still null here, so the hardware string lookup always runs first
                // and the project string is only the fallback.
                if (binaryData == null) binaryData = BootLoaderHelper.GetFirmwareData((byte)ver, idp.HardwareString, fs.FirmwareFolderPath, kiterjesztes);
                if (binaryData == null) binaryData = BootLoaderHelper.GetFirmwareData((byte)ver, idp.ProjectString, fs.FirmwareFolderPath, kiterjesztes);
                if (binaryData == null)
                {

                    message = "A firmware adatok betöltése a fájlból sikertelen!";
                    return false;
                }

                // The resume file holds three lines: firmware version, packet size and the 1-based
                // number of the next chunk to write.
                var loaderFilePath = System.IO.Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}-{1}.txt", idp.HardwareString, GyariSzam));
                bool isReStart = false;
                int misfileCounter = 0;
                // Resuming needs a non-forced run, an existing file, and a saved version and
                // packet size equal to the current ones; any parse error, a missing line included,
                // starts from the beginning.
                if ((fs.ForceUpgrade == 0) && File.Exists(loaderFilePath))
                {
                    try
                    {
                        var lines = File.ReadAllLines(loaderFilePath);
                        byte lineVer    = Byte.Parse(lines[0]);
                        int lineSize    = Int32.Parse(lines[1]);
                        misfileCounter = Int32.Parse(lines[2]);
                        DeviceLogger.AddLog(LogLevel.Information, String.Format("BootLoader file tartalma: software: {0}, packetSize: {1}, index: {2}", lineVer, lineSize, misfileCounter));
                        if ((lineVer == ver) && (lineSize == fs.BootLoaderPacketSize))
                        {
                            isReStart = true;
                            DeviceLogger.AddLog(LogLevel.Information, String.Format(String.Format("BootLoader letöltésének folytatása a {0}. indextől", misfileCounter)));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "BootLoader", "Bootloader értelmezése");
                        isReStart = false;
                    }
                }
                
                // A fresh start sends Clear with an 8000 ms timeout and needs a nonzero first
                // reply byte; a resumed run skips Clear so that sectors already written are kept.
                if (!isReStart)
                {
                    BasePacket clearPacket = new BasePacket((byte)CommandTypeENUM.Clear);
                    BasePacketWithDataArray clearResPacket = new BasePacketWithDataArray();

                    if (!CallCommand(clearPacket, clearResPacket, 8000))
                    {
                        message = "Clear parancsra nem érkezett válasz.";
                        DeviceLogger.AddLog(LogLevel.Error, message);
                        return false;
                    }
                    else
                    {
                        if (clearResPacket.Adatok[0] == 0)
                        {
                            message = "Clear parancs végrehajtása sikertelen volt.";
                            DeviceLogger.AddLog(LogLevel.Error, message);
                            return false;
                        }
                    }
                }

                // The same request object is reused for every chunk: the loop refills fwReq.Data
                // and advances FlashAddress by the packet size between calls, starting at address
                // 0.
                FlashWriteRequestPacket fwReq = new FlashWriteRequestPacket(0, new byte[fs.BootLoaderPacketSize]); //egy sector
                BasePacketWithData tosend = new BasePacketWithData((byte)CommandTypeENUM.FlashWrite, fwReq);

                FlashWriteResponsePacket fwRes = new FlashWriteResponsePacket();
                BasePacketWithData res = new BasePacketWithData(fwRes);

                int retryCounter = 0;


                using (MemoryStream ms = new MemoryStream(binaryData))
                {
                    // On the last chunk Read may return fewer bytes than the packet size, and only
                    // those n bytes of Data are overwritten.
                    int n = ms.Read(fwReq.Data, 0, fs.BootLoaderPacketSize);
                    // counter is the 1-based number of the chunk now held in Data.
                    int counter = 1;
                    while (n > 0)
                    {
                        if (isReStart)
                        {
                            // Example: with packet size 256 and a saved number 4, chunks 2 to 4
                            // are read, the address reaches 768 and counter 4, so writing restarts
                            // at the fourth chunk; afterwards counter is never below the saved
                            // number again, so this catch-up runs only once.
                            while (counter < misfileCounter && n > 0)
                            {
                                n = ms.Read(fwReq.Data, 0, fs.BootLoaderPacketSize);
                                counter++;
                                fwReq.FlashAddress += (UInt32)fs.BootLoaderPacketSize;
                            }
                        }

                        // When the saved number lies past the end of the data, nothing is written
                        // and the method goes on to delete the resume file and send the end
                        // command.
                        if (n <=0) //Ha a debug file véget ér a rövidebb folytatás miatt
                        {
                            break;
                        }
                        // A missing answer aborts at once without retry, and the resume file stays
                        // for a later run.
                        if (!CallCommand(tosend, res, 8000))
                        {
                            message = String.Format("Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", tosend.PacketID, fwReq.FlashAddress);
                            DeviceLogger.AddLog(LogLevel.Error, message);
                            return false;
                        }
                        else
                        {
                            // On a negative answer Data and address are unchanged, so the same
                            // chunk is sent again; the sixth consecutive negative answer aborts.
                            if (!fwRes.IsSuccess)
                            {
                                string s = String.Format("Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", tosend.PacketID, fwReq.FlashAddress, fwRes.IsSuccess);
                                DeviceLogger.AddLog(LogLevel.Error, s);
                                retryCounter += 1;
                                if (retryCounter > 5)
                                {
                                    message = "Szektor irasa sikertelen volt, a parancs válasza miatt";
                                    DeviceLogger.AddLog(LogLevel.Error, message);
                                    return false;
                                }
                            }
                            else
                            {
                                DeviceLogger.AddLog(LogLevel.Debug, String.Format("Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", tosend.PacketID, fwReq.FlashAddress, counter));
                                // Only consecutive failures count, because every success resets
                                // the counter.
                                retryCounter = 0;
                                fwReq.FlashAddress += (UInt32)fs.BootLoaderPacketSize;

                                n = ms.Read(fwReq.Data, 0, fs.BootLoaderPacketSize);

                                // Example: chunk 3 of 256 bytes in 1024 bytes of data gives 768 /
                                // 1024 * 100 = 75; the cast truncates, and counter moves to the
                                // next chunk number only after this product.
                                Byte progress = (Byte)(((double)(counter++ * fs.BootLoaderPacketSize) / binaryData.Length) * 100);
                                DeviceLogger.AddLog(LogLevel.Information, String.Format("Letöltés állapota: {0}%", progress));

                                DBDevice.FirmwareDownloadingProgress = progress;
                                DBDevice.IsFirmwareDownloading = true;
                                _form.AddDeviceInformation(_dbpwd);

                                if (fs.ForceUpgrade == 0)
                                {
                                    //content: version, packetsize, counter
                                    try
                                    {
                                        // The saved counter already names the next chunk, which is
                                        // the number the catch-up loop reads on resume; a write
                                        // error is only logged and the download goes on.
                                        File.WriteAllLines(loaderFilePath, new[] { ver.ToString(), fs.BootLoaderPacketSize.ToString() , counter.ToString() });
                                    }
                                    catch (Exception ex)
                                    {
                                        LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                                    }
                                }
                            }

                        }
                        // Checked after every chunk, retries included, so deleting the firmware
                        // file from the folder stops a running download.
                        FileInfo fiOut;
                        int eredmeny = BootLoaderHelper.GetFirmware((byte)ver, idp.HardwareString, fs.FirmwareFolderPath, kiterjesztes, out fiOut);
                        if (eredmeny < 0)
                        {
                            eredmeny = BootLoaderHelper.GetFirmware((byte)ver, idp.ProjectString, fs.FirmwareFolderPath, kiterjesztes, out fiOut);
                        }

                        if (eredmeny < 0)
                        {
                            message = String.Format("Letöltés a a hex fájl törlése miatt megszakítva!");
                            DeviceLogger.AddLog(LogLevel.Information, message);
                            // The resume file is removed as well, so a later run starts again with
                            // Clear.
                            if (File.Exists(loaderFilePath)) File.Delete(loaderFilePath);
                            return false;
                        }


                    }
                }

                DeviceLogger.AddLog(LogLevel.Debug, "BootLoader file törlése");
                // Removing the resume file after success makes the next upgrade start with Clear.
                if (File.Exists(loaderFilePath)) File.Delete(loaderFilePath);




                DeviceLogger.AddLog(LogLevel.Information, "Lezáró parancs kuldese...");
                // Sent through _pd.Send rather than CallCommand, so no result packet is filled and
                // the IsConnected check is not made.
                _pd.Send(_pd.PacketInterpreter, new BasePacket((byte)CommandTypeENUM.EndOfFlashWrite, DeviceAddress).ToBytes()); //boot end...

                message = "Szoftverfrissítés sikeres";
                DeviceLogger.AddLog(LogLevel.Information, message);
                return true;

            }
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // Runs on every exit, early false returns included, so the form never keeps
                // showing a finished or aborted download as running.
                DBDevice.IsFirmwareDownloading = false;
                DBDevice.FirmwareDownloadingProgress = 0;
            }
        }
        #endregion Methods
    }
    #endregion Device
}
