/*
 * Runs one zone controller for the length of a connection session. StartProcess reads the device
 * identity, runs any pending firmware update, loads the stored log sequence numbers, settings and
 * measuring modules, and registers the connection. Each MainProcess call then runs one pass of a
 * fixed sequence of logics, most of them gated by their own DateTime deadline field. The main data
 * path reads log files from the device's ring of write indexes and stores each file and its
 * unpacked records in one database transaction; file numbers that were skipped are recorded as
 * gaps and later fetched from the SD card. Database commands are executed against the device, and
 * a shared state packet (_ap) is rebuilt from status polls and published to the form whenever
 * _isDeviceInformationChanged is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.IO;
using System.Threading;
using TalsaTix.Xml;
using System.Data;
using Babilon.Szerver;


namespace TalsaTix.Devices.ZonaVezerlo
{
    public class ZonaVezerloDevice : Device, IDevice
    {
        public const byte BASE_ADDRESS = 255;

        public const byte MM_MAX_COUNT = 64;

        public const Int32 DISPLAY_WIDTH = 200;
        public const Int32 DISPLAY_HEIGHT = 60;

        /// <summary>
        /// Size of one firmware block in BootLoader, read from configuration; it is also written
        /// into the resume file, and a resume is only honoured when the saved size matches it.
        /// </summary>
        private static int PACKETSIZE = Babilon.Szerver.ConfigSettings.BootLoaderPacketSize;
        /// <summary>
        /// Folder searched by GetFirmware for firmware files; when it does not exist, no firmware
        /// is found and the update fails.
        /// </summary>
        static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        static Color DISPLAY_BACKGROUND_COLOR = Color.Black;

        static Brush DISPLAY_BACKGROUND_BRUSH = Brushes.Black;
        static Font DISPLAY_FONT = new Font(new FontFamily("Courier New"), 10);
        static Brush DISPLAY_FOREGROUND_BRUSH = Brushes.Yellow;


        /// <summary>
        /// Log record table name for this device type, built once and spliced into the INSERT text
        /// by _createRekordSqlWithFileId.
        /// </summary>
        static string naploTablaNev = Parser.GetNaploTablaNev(DBEszkozTipus.ZONA_VEZERLO.Id);

        /// <summary>
        /// Next log record sequence number to assign: one past the stored value at start-up, then
        /// advanced as records are stored or marker records are written.
        /// </summary>
        UInt32 _rekordSorszam;
        /// <summary>
        /// Next file number expected from the device; a received file with a higher index means the
        /// files between them are missing and are registered as a gap.
        /// </summary>
        UInt32 _fileSorszam;

        UInt16 _beallitasVerzio;

        /// <summary>
        /// Last ring index read from the device log. It can be -1, after a resync to a device
        /// ReadIndex of 0, and _lastReadIndexPlus then still yields 0.
        /// </summary>
        Int32 _lastReadIndex;

        HibaItemList _hibaItemList;

        DateTime _dtDeviceInformationRefreshLogic;
        DateTime _dtBootLoaderLogic;
        DateTime _dtBeallitasLogic;
        DateTime _dtOraFrissitoLogic;
        DateTime _dtKuszobKiolvasasLogic;
        DateTime _dtPingLogic;
        DateTime _dtCiklusIdoRefreshLogic;
        DateTime _dtNaploLyukLekerdezesLogic;
        DateTime _dtSendMeroModulLogic;

        IDExtendedPacket _idExtendedPacket;
        IDPacketNew _idPacket;        
        StatusPacket _statusPacket;        
        StatusExtendedPacket _statusExtendedPacket;
        ZonaVezerloParameters _settingsPacket;
        MeroModulPacket _kiolvasottMeroMoudlok = new MeroModulPacket();

        public DeviceInformation _deviceInformation;
        DBCsatlakozas _dbCsatlakozas;
        public ZonaVezerloAllapotPacket _ap;

        public ZonaVezerloFullStatusPacket _zvfsp;
        public ZonaVezerloStatusBasePacket _zvsbp;
        
        List<DBParancs> _listCommands;

        /// <summary>
        /// True while stored log file gaps may exist. It starts true so the gap list is checked
        /// once after every connect.
        /// </summary>
        bool _isNaploFileLyuk;
        public Boolean _isUjNaplo;

        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        DateTime _dtStatusLogic;
        DateTime _dtSzabadHelyekSzamaLogic;

        UInt16 _szabadHelyekSzama;

        private Int64 _meroModulVerzio;

        /// <summary>
        /// Per-module histogram: measuring module serial number to a map of analog value (0..1024)
        /// to the number of status polls that reported that value.
        /// </summary>
        private Dictionary<UInt32, Dictionary<UInt16, Int64>> _dictMeroModulAnalog;
        /// <summary>
        /// Number of extended status polls since the last analog-collection start command (300). It
        /// is copied into the status base packet on each refresh.
        /// </summary>
        private UInt64 _statuszLekerdezesSzama;

        MeroModulRepository _repoMeroModul;
        ZonaVezerloNaploRepository _repoZonaVezerloNaplo;


        /// <summary>
        /// Copies identity from the database record and sets every logic deadline to now, so each
        /// timed logic runs in the first MainProcess pass. MaxErrorCount is the amount a command's
        /// state is lowered by on each failure.
        /// </summary>
        public ZonaVezerloDevice(DBDevice device)
        {
            this.DBDevice = device;

            this._deviceAddress = this.DBDevice.Cim;
            this._gyariSzam = this.DBDevice.GyariSzam;
            this.EszkozRekordId = this.DBDevice.Id;
            this.MaxErrorCount = 3;

            this._dtDeviceInformationRefreshLogic = DateTime.Now;
            this._dtBootLoaderLogic = DateTime.Now;
            this._dtBeallitasLogic = DateTime.Now;
            this._dtOraFrissitoLogic = DateTime.Now;
            this._dtPingLogic = DateTime.Now;
            this._dtCiklusIdoRefreshLogic = DateTime.Now;
            this._dtNaploLyukLekerdezesLogic = DateTime.Now;
            this._dtStatusLogic = DateTime.Now;
            this._dtSzabadHelyekSzamaLogic = DateTime.Now;
            this._dtSendMeroModulLogic = DateTime.Now;
            this._dtKuszobKiolvasasLogic = DateTime.Now;

            this._hibaItemList = new HibaItemList();

            this._idExtendedPacket = new IDExtendedPacket();
            this._idPacket = new IDPacketNew();
            this._statusPacket = new StatusPacket();
            this._statusExtendedPacket = new StatusExtendedPacket();
            this._zvsbp = new ZonaVezerloStatusBasePacket();
            this._zvfsp = new ZonaVezerloFullStatusPacket();

            this.IsConnected = true;

            // Set so the first gap-check pass queries the database for registered gaps.
            this._isNaploFileLyuk = true;
            this._dictMeroModulAnalog = new Dictionary<UInt32, Dictionary<UInt16, Int64>>();
        }




        #region Device Overrides

        /// <summary>
        /// Connection start-up. Order matters: identity first (a serial number of 0 disconnects at
        /// once), then any pending firmware update, which ends the session, then status, settings
        /// and module data. _ap is built here, so the later logics need this method to have reached
        /// the end of the else branch.
        /// </summary>
        public override void StartProcess()
        {
            this._repoZonaVezerloNaplo = new ZonaVezerloNaploRepository(new RepositoryInfo(this._dm));

            this._getIDExtended(this._idExtendedPacket);

            this._idPacket = this._idExtendedPacket.IDPacket;
            this.GyariSzam = this._idPacket.GyariSzam;

            if (this._idPacket.GyariSzam == 0)
            {
                Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));

                this.DeviceLogger.AddLog(String.Format("{0}", this._idPacket.GyariSzam), TalsaTix.Log.LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));

                this._pd.Disconnect();
            }
            else
            {
                Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1},  NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}",
                    this.NAME, this.GyariSzam, this.DBDevice.Nev, this._idPacket.HardverString, this._idPacket.SzoftverString, this.DBDevice.Id));

                // Stores the hardware and software data just read from the ID response into the
                // device record.
                this._repoEszkoz.EszkozAdatainakFrissitese(this.DBDevice, this._idPacket);

                // Copies the generated flag of each stored fault item onto the matching item of
                // the fresh list; stored types that the new list lacks are skipped.
                foreach (HibaItem hi in this.DBDevice.HibaItemList.DictHibaItem.Values)
                {
                    if (this._hibaItemList.DictHibaItem.ContainsKey(hi.Tipus))
                        this._hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
                }

                // The form receives _dbpwd, which wraps this object; its Verzio is raised each
                // time a changed snapshot is pushed.
                this._deviceInformation = new DeviceInformation(this.DBDevice) { Verzio = 2 };
                this._dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, this._deviceInformation);

                DBEszkozSeged repoSeged = this._repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);

                // The auxiliary record holds the last stored record and file numbers, so the
                // values kept here are the next ones. For example, a stored RekordSorszam of 500
                // gives 501.
                this._rekordSorszam = (UInt32)(repoSeged.RekordSorszam + 1);
                this._fileSorszam = (UInt32)repoSeged.FileSorszam + 1;

                // Starts from the stored read index; it is replaced by the device's read index
                // below if the two differ.
                this._lastReadIndex = (Int32)repoSeged.OlvasasiIndex;

                // Opens a connection record with the channel name and server time; EndProcess
                // later closes this same record.
                this._dbCsatlakozas = new DBCsatlakozas() { IP = this._pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
                this._dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTCsatlakozas);
                this._dbCsatlakozas.Eszkoz.Id = this.EszkozRekordId;
                this._repoCsatlakozas.CsatlakozasRegisztacio(this._dbCsatlakozas);

                this._deviceInformation.DBCsatlakozas = this._dbCsatlakozas;




                //LASTON MARADT PARANCSOK ELVÉGZÉSE

                this._listCommands = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);

                // A pending firmware update runs before anything else. The session ends after it
                // whether it succeeded or not, and the reconnect then talks to the new firmware.
                // Success, or a device already on that version (start-up then goes on), marks the
                // command done; a failure lowers its state as in the command logic.
                foreach (DBParancs dp in this._listCommands)
                {
                    this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dp.Kod.ToString("X2"), dp.Id));
                    if (dp.Kod == 0x0C)
                    {
                        // The first parameter byte is the target software version. BootLoader
                        // returns false both on failure and when the device already runs that
                        // version, which the next branch tells apart.
                        if (this.BootLoader(dp.Parameterek[0]))
                        {
                            this._repoParancs.ParancsAllapot(dp, 2);

                            IsConnected = false;
                            return;
                        }
                        else if (this._idPacket.SzoftverVerzio == dp.Parameterek[0])
                        {
                            this._repoParancs.ParancsAllapot(dp, 2);
                            break;
                        }
                        else
                        {
                            // The state limit is checked before the decrement. A command already
                            // below it is lowered once more and deleted; otherwise it is only
                            // lowered by MaxErrorCount, for example from 10 to 7.
                            if ((short)dp.Allapot < ConfigSettings.ParancsAllapotHatar)
                            {
                                this._repoParancs.ParancsAllapot(dp, (short)((short)dp.Allapot - this.MaxErrorCount));
                                this._repoParancs.ParancsTorles(dp);
                            }
                            else
                                this._repoParancs.ParancsAllapot(dp, (short)((short)dp.Allapot - this.MaxErrorCount));
                            // Waits a second before marking the session disconnected after a
                            // failed update.
                            System.Threading.Thread.Sleep(1000);

                            IsConnected = false;
                            return;
                        }
                    }
                }




                // The extended status gives the device's own read and write indexes, which the log
                // reader resyncs to.
                this._getStatusExtended(this._statusExtendedPacket);

                this._statusPacket = this._statusExtendedPacket.StatusPacket;

                // Stored and device read positions disagree, so the device wins. The -1 is needed
                // because reading starts at _lastReadIndexPlus: a device ReadIndex of 15 gives 14
                // here and the next read at 15.
                if (this._lastReadIndex != this._statusPacket.ReadIndex)
                    this._lastReadIndex = this._statusPacket.ReadIndex - 1;

                // The extended ID reports the database id of a command the device last handled. If
                // that command still has a nonzero code and a state below 2, it is marked done (2,
                // the same value written on success).
                DBParancs dbp = this._repoParancs.ParancsLekerdezes(this._idExtendedPacket.ParancsTablaRekordId);
                if (dbp.Kod > 0 && dbp.Allapot < 2)
                {
                    _repoParancs.ParancsAllapot(dbp, 2);
                }


                // Reloaded after the state change above, so the first command pass does not run
                // that command again.
                this._listCommands = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);



                this._ap = new ZonaVezerloAllapotPacket(this._statusExtendedPacket);
                this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
                this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);

                this._zvfsp = this._statusExtendedPacket.ZonaVezerloFullStatusPacket;


                this._deviceInformation.AllapotPacket = this._ap;

                // Needs _ap and the status just read: it computes the number of unread log files
                // from the ring indexes.
                this._setSzinkronizalatlanNaplokSzama();


                this._settingsPacket = this._repoBeallitasok.BeallitasokLekerdezes(this.DBDevice) as ZonaVezerloParameters;

                // This version is compared with the device's ParamsVersion by _beallitasLogic,
                // which pushes settings when they differ.
                this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                
                

                // Starting point for _sendMeroModulLogic: only module table versions above this
                // one cause the module list to be resent.
                this._meroModulVerzio = this._pd.TablaVerzio.MeroModulVerzio;

                this._repoMeroModul = new MeroModulRepository(new RepositoryInfo(this._dm));
                List<DBMeroModul> listMeroModulok = this._repoMeroModul.MeroModulLekerdezesEszkozhoz(EszkozRekordId);
                this._zvsbp = new ZonaVezerloStatusBasePacket(listMeroModulok);
                MeroModulPacket mmp = new MeroModulPacket(listMeroModulok);
                // Module data read back from the device; _refreshAllapotPacket combines it with
                // the full status into the per-module status.
                this._kiolvasottMeroMoudlok = this._getMeroModul(null);


                // Fills _ap from _zvsbp and the module list before the device information is
                // handed to the form.
                this._refreshAllapotPacket();

                this._form.AddDeviceInformation(this._dbpwd);
            }
        }

        /// <summary>
        /// One pass over all device logics in a fixed order. An exception from any logic ends the
        /// pass, so the logics after it are skipped until the next call. Communication errors are
        /// only logged; other errors also trigger an error email. Both paths wait 100 ms.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                this._pd.DeviceLogger = this.DeviceLogger;
                this._dm.DatabaseLogger = this.DeviceLogger;

                // Start of the pass in milliseconds; _ciklusIdoRefreshLogic reports the time
                // elapsed since this value as the cycle time.
                this._tickcount = Environment.TickCount;

                // Publishes any state change from the previous pass before new work starts.
                this._deviceInformationRefreshLogic();
                this._eszkozFrisstioLogic();
                this._beallitasLogic();

                // Commands run before status and log reading, so the status refreshes below
                // reflect the effects of a reset or an initialization.
                this._parancsElvegzoLogic();
                                                
                this._oraFrissitoLogic();
                
                this._statusLogic();
                this._sendMeroModulLogic();

                this._kuszobKiolvasasLogic();

                                
                this._szabadHelyekSzamaLogic();
                

                this._naploOlvasoLogicWithFileId();

                this._naploLyukLekerdezesLogic();

                this._pingLogic();

                this._ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                this.LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", this.NAME));

                // Short pause so a failing channel does not turn the next pass into a busy loop.
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                this.LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", this.NAME));

                try
                {
                    // Building the email reads _idPacket and _pd.Csatorna, so it is wrapped in its
                    // own try; a failure there is only logged.
                    Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        this.NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception exc)
                {
                    this.LogException(exc, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", this.NAME));
                }

                System.Threading.Thread.Sleep(100);
            }
        }

        public override void EndProcess()
        {
            // The connection record exists only if StartProcess got past the serial number check;
            // its disconnect time is written here.
            if (this._dbCsatlakozas != null)
            {
                this._dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                this._dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTLecsatlakozas);
                this._repoCsatlakozas.Lecsatlakozas(this._dbCsatlakozas);
            }

            if (this.DBDevice != null)
            {
                // Counters kept in memory during the session are written back only here and by the
                // state update below.
                this._kuldottFogadottCsomagokSzamaFrissitoLogic();
                this._repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, this.DBDevice.UjraindulasokSzama);

                if (this._ap != null)
                    this._repoEszkoz.EszkozAllapotFrissites(this.EszkozRekordId, this._ap.ToBytes());

                // The fault items and XML are saved only after a completed start-up, since
                // _hibaItemList and _deviceInformation are set up only there.
                if (this.isStartProcessFinished)
                {
                    this.DBDevice.HibaItemList = this._hibaItemList;

                    XmlExtendedDocument document = this.DBDevice.SaveToXml();

                    this._repoEszkoz.EszkozXmlFrissites(EszkozRekordId, document.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }



        public override void DisposeDevice()
        {
            this._statusPacket = null;
            this._idPacket = null;

            this._deviceInformation = null;
            this._ap = null;
            this._dbCsatlakozas = null;
            this._dbpwd = null;
            this._settingsPacket = null;

            this._packetAsyncParamsVersion = null;
        }



        /// <summary>
        /// Every received packet raises the in-memory received counter, which EndProcess writes to
        /// the database.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
        }

        #endregion

        #region Logikák


        /// <summary>
        /// Runs when the device record is flagged as changed. A deleted record or a changed serial
        /// number ends the session, and the flag is then left set; it is cleared only when both
        /// checks pass.
        /// </summary>
        void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice ed = this._repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (ed == null)
                {
                    this.LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    this.IsConnected = false;

                    return;
                }

                if (ed.GyariSzam != this.DBDevice.GyariSzam)
                {
                    this.LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, ed.GyariSzam));
                    this.IsConnected = false;

                    return;
                }

                this.IsDBDeviceRefreshed = false;
            }
        }


        /// <summary>
        /// Stores the in-memory sent and received packet counters.
        /// </summary>
        void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            this._repoEszkoz.KuldottCsomagokFrissites(this.EszkozRekordId, DBDevice.KuldottCsomagok);
            this._repoEszkoz.FogadottCsomagokFrissites(this.EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Checks at most every 10 ms; raising Verzio before each AddDeviceInformation call gives
        /// each pushed snapshot a new number, and nothing is pushed when no logic set the flag.
        /// </summary>
        void _deviceInformationRefreshLogic()
        {
            if (this._dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if (this._isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    this._isDeviceInformationChanged = false;
                }

                this._dtDeviceInformationRefreshLogic = DateTime.Now.AddSeconds(0.01);
            }
        }

        
        /// <summary>
        /// Runs the queued commands once per pass. The list is reloaded only when IsUjParancs is
        /// set and is cleared at the end, so a failed command is retried only after the next
        /// reload. A ping must succeed first; if it fails, the list is kept for the next pass.
        /// </summary>
        void _parancsElvegzoLogic()
        {
            if (this.IsUjParancs)
            {
                this._listCommands = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);
                this.IsUjParancs = false;
            }

            if (this._listCommands.Count > 0)
            {
                try
                {
                    this._ping();
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");

                    return;
                }
            }

            // Each command has its own try, so one failure does not stop the rest; the loop goes
            // on even after a branch sets IsConnected to false.
            foreach (DBParancs dbp in this._listCommands)
            {
                try
                {
                    this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", dbp.Kod.ToString("X2"), dbp.Id));
                    // The codes are matched from the most specific down: fixed small codes, then
                    // 300, 301, 100008, 100009 and 0x44, then any other code below 0xFF as a raw
                    // command byte, and anything else through Command.GetCommand.
                    if (dbp.Kod == 0x0C)
                    {
                        //szoftverfrissítés

                        if (!this.BootLoader(dbp.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");
                    }
                    else if (dbp.Kod == 0x22)
                    {
                        // Factory reset: a marker file and record are stored first; the reset
                        // packet then carries the current file number and the already incremented
                        // record number.
                        this._insertJeloloNaploFile();
                        this._gyariAllapot(this._fileSorszam, this._rekordSorszam, dbp);

                        //szerver restart (eszköz ellenőrzés)
                            
                        this.IsConnected = false;
                    }
                    else if (dbp.Kod == 0x20)
                    {
                        this._reset(dbp);

                        //szerver restart (eszköz ellenőrzés)
                            
                        this.IsConnected = false;
                    }
                    else if (dbp.Kod == 0x24)
                    {
                        // As for the factory reset, the marker takes its record number before the
                        // sequence numbers go to the device. Version 0 below forces the settings
                        // and structure to be pushed again.
                        this._insertJeloloNaploFile();
                        this._inic(this._fileSorszam, this._rekordSorszam, dbp);

                        // With both versions zeroed, _beallitasLogic finds a mismatch and pushes
                        // the settings again, unless the status read below returns the device's
                        // actual versions first.
                        this._statusPacket.ParamsVersion = 0;
                        this._statusPacket.StructureVersion = 0;

                        try
                        {
                            // Resyncs the log reader to the device's read position after
                            // initialization, and drops queued asynchronous write-index packets.
                            this._getStatus(this._statusPacket);
                            this._lastReadIndex = this._statusPacket.ReadIndex - 1;

                            this._pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);

                            _isUjNaplo = false;
                        }
                        catch (Exception ex)
                        {
                            this.LogException(ex, "_parancsElvegzoLogic", String.Format("Nem sikerült lekérdezni a státuszt inicializálás után!"));
                                
                            //szerver restart (eszköz ellenőrzés)
                            this.IsConnected = false;
                        }
                    }
                    else if (dbp.Kod == 1) //errornatató törlés
                    {
                        // Clears the restart counter in the database and in memory, then flags the
                        // change for the form.
                        this._repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        this._deviceInformation.DBDevice.UjraindulasokSzama = 0;

                        this._isDeviceInformationChanged = true;
                    }
                    else if (dbp.Kod == 5) //csomagszámláló törlés
                    {
                        this._repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);

                        this._deviceInformation.DBDevice.KuldottCsomagok = 0;
                        this._deviceInformation.DBDevice.FogadottCsomagok = 0;

                        this._isDeviceInformationChanged = true;
                    }
                    else if (dbp.Kod == 300) //analog kiolvasás Start
                    {
                        // Starts a new analog collection: histograms are rebuilt by
                        // _refreshAllapotPacket on the following status polls, and the poll count
                        // restarts at 0.
                        this._dictMeroModulAnalog.Clear();
                        this._statuszLekerdezesSzama = 0;
                    }
                    else if (dbp.Kod == 301)//analog kiolvasás összesítés
                    {
                        // Writes the histograms as a CSV file. The first row is an empty cell and
                        // then one quoted serial number per module; each further row is an analog
                        // value and then the count per module. For modules 11 and 22, a row
                        // "5";"3";"0" means value 5 was seen three times on module 11 and never on
                        // 22.
                        StringBuilder sb = new StringBuilder();
                        sb.Append("\"\"");
                        foreach (UInt32 gyariSzam in this._dictMeroModulAnalog.Keys)
                        {
                            sb.Append(String.Format(";\"{0}\"", gyariSzam));
                        }
                        sb.Append(Environment.NewLine);
                        // One row builder per analog value; since every module map is created with
                        // keys 0..1024, each row gets one count per module.
                        Dictionary<UInt16, StringBuilder> dictSorok = new Dictionary<UInt16, StringBuilder>();
                        foreach (Dictionary<UInt16, Int64> dict in this._dictMeroModulAnalog.Values)
                        {
                            foreach (KeyValuePair<UInt16, Int64> kvp in dict)
                            {
                                if (!dictSorok.ContainsKey(kvp.Key))
                                {
                                    dictSorok.Add(kvp.Key, new StringBuilder());
                                    dictSorok[kvp.Key].Append(String.Format("\"{0}\"", kvp.Key));
                                }
                                dictSorok[kvp.Key].Append(String.Format(";\"{0}\"", kvp.Value));
                            }
                        }
                        foreach (StringBuilder ssb in dictSorok.Values)
                        {
                            sb.AppendLine(ssb.ToString());
                        }
                        // The file is named after the device and placed in the program folder; an
                        // existing file of the same name is overwritten.
                        File.WriteAllText(Path.Combine(Program.ProgramPath,String.Format("MM_ANALOG_{0}.csv", this.DBDevice.Nev)), sb.ToString());
                    }
                    else if (dbp.Kod == 0x48) //órapontosító szerveridő
                    {
                        this._sendDateTime(dbp);
                    }
                    else if (dbp.Kod == 100008) //MM küszöbérték csere
                    {
                        // The command parameters are parsed as one module's threshold packet and
                        // sent on as they are.
                        MeroModulKuszobErtekPacket mmkep = new MeroModulKuszobErtekPacket();
                        mmkep.FromBytes(dbp.Parameterek);
                        this._sendMeroModulKuszobErtek(mmkep);
                    }
                    else if (dbp.Kod == 100009) //Minden MM küszöbérték csere
                    {
                        // Rebuilds the status base from the current database module list before
                        // sending every module's thresholds, so the per-module layout matches what
                        // was sent.
                        List<DBMeroModul> listMeroModulok = this._repoMeroModul.MeroModulLekerdezesEszkozhoz(EszkozRekordId);
                        this._zvsbp = new ZonaVezerloStatusBasePacket(listMeroModulok);
                        MeroModulPacket mmp = new MeroModulPacket(listMeroModulok);
                        this._sendOsszesMeroModulKuszobErtek(mmp);
                        this._refreshAllapotPacket();
                    }
                    else if (dbp.Kod == 0x44)
                    {
                        // The settings in the command are stored in the database first; the new
                        // stored version then decides whether they are sent.
                        ZonaVezerloParameters zvp = new ZonaVezerloParameters();
                        zvp.FromBytes(dbp.Parameterek);

                        this._repoBeallitasok.BeallitasokSetAll(this.EszkozRekordId, zvp);                        
                        this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        // Sent only when the device's parameter version differs from the new
                        // stored one; the command is passed on so CallCommand can attach it to the
                        // exchange.
                        if (this._statusPacket.ParamsVersion != this._beallitasVerzio)
                        {
                            this._setSettingsAll(zvp, dbp);
                        }
                    }
                    else if (dbp.Kod < 0xFF) //Tetszőleges parancs küldése az eszközög
                    {
                        // Any other code below 0xFF is sent as the command byte itself, with the
                        // stored parameters as data and an empty response expected.
                        this.CallCommand(new BasePacketWithDataArray((Byte)dbp.Kod, dbp.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[] { } }, this.Timeout, dbp);
                    }
                    else //Tetszőleges más parancs küldése az eszközög
                    {
                        // Larger codes are mapped to a device command byte for this device type.
                        Byte command = Command.GetCommand(dbp.Kod, DBDevice.EszkozTipus.Id);
                        this.CallCommand(new BasePacketWithDataArray(command, dbp.Parameterek), new BasePacketWithDataArray() {  Adatok = new byte[]{} }, this.Timeout, dbp);
                    }
                    
                    // Reached only if the branch did not throw: the command is marked done (2),
                    // and a response text set during the exchange is stored with it.
                    this._repoParancs.ParancsAllapot(dbp, 2);
                    if (!String.IsNullOrEmpty(dbp.Valasz))
                        this._repoParancs.ParancsValasz(dbp);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Failure handling as in StartProcess: the state is lowered by
                        // MaxErrorCount, and the command is deleted when its state was already
                        // below the limit before this failure.
                        if ((Int16)dbp.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            this._repoParancs.ParancsAllapot(dbp, (Int16)((Int16)dbp.Allapot - this.MaxErrorCount));
                            this._repoParancs.ParancsTorles(dbp);
                        }
                        else
                            this._repoParancs.ParancsAllapot(dbp, (Int16)((Int16)dbp.Allapot - this.MaxErrorCount));
                    }
                    catch (Exception exc)
                    {
                        this.LogException(exc, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // Failed commands are dropped from memory as well; they come back only through the
            // database on the next reload.
            this._listCommands.Clear();
        }




      
        /// <summary>
        /// Zónavezérlő BOOT LOADER folymata
        /// </summary>
        /// <param name="verzio">BootLoader szoftververzió</param>
        /// <returns></returns>
        private Boolean BootLoader(Byte verzio)
        {
            try
            {
                Boolean ret = false;

                // No update when the device already runs the target version; false is returned and
                // StartProcess then marks the command done.
                if (this._idPacket.SzoftverVerzio == verzio)
                {
                    this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", this._idPacket.SzoftverVerzio, verzio);
                    return ret;
                }

                this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", this._idPacket.SzoftverVerzio, verzio);

                //kiolvassuk a boot loader verzio_x.y.z file-t ha létezik
                Byte[] data = GetFirmwareData(verzio);

                if (data == null)
                {
                    this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");

                    return ret;
                }

                // Files that begin with the bytes of this marker string have a 16-byte header,
                // which is stripped before flashing. The first bytes of the data are compared one
                // by one.
                Byte[] headerHexEncBase64 = Packets.GetBytesFromString("HEXENC");

                Boolean isHexEncHeader = true;
                for (int i = 0; i < headerHexEncBase64.Length; i++)
                {
                    if (data[i] != headerHexEncBase64[i])
                    {
                        isHexEncHeader = false;
                        break;
                    }
                }
                if (isHexEncHeader)
                {
                    Byte[] firmware = new Byte[data.Length - 16];
                    Buffer.BlockCopy(data, 16, firmware, 0, firmware.Length);

                    data = firmware;

                    this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                Boolean isContinueDownload = false;
                Int32 index = 0;

                // A resume file named after the serial number stores the target version, the block
                // size and the number of the next block to write. A parse error is logged and a
                // fresh download is started.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam))))
                {
                    try
                    {
                        String[] fileData = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)));
                        Byte szoftverVerzio = Byte.Parse(fileData[0]);
                        Int32 packetSize = Int32.Parse(fileData[1]);
                        index = Int32.Parse(fileData[2]);

                        this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", szoftverVerzio, packetSize, index));

                        // Only a file written for the same target version and the same block size
                        // is resumed; otherwise the flash is cleared and writing starts at block
                        // 1.
                        if (szoftverVerzio == verzio && packetSize == PACKETSIZE)
                        {
                            isContinueDownload = true;
                            this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("BootLoader letöltésének folytatása a {0}. indextől", index));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "BootLoaderFile értelmezése", "");
                    }
                }

                // A fresh download starts with a flash clear command; no reply, or a first reply
                // byte of 0, fails the update.
                if (!isContinueDownload)
                {
                    BasePacket bpResp = new BasePacket(Command.FLASH_TORLES); //Clear
                    BasePacketWithDataArray resp = new BasePacketWithDataArray();

                    if (!this.CallCommand(bpResp, resp, this.Timeout))
                    {
                        this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Clear parancsra nem érkezett válasz.");

                        return ret;
                    }

                    if (resp.Adatok[0] == 0)
                    {
                        this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");

                        return ret;
                    }
                }


                // One request object is reused for every block: its data buffer is refilled from
                // the stream and its flash address is raised by PACKETSIZE after each accepted
                // block. The first block goes to address 0.
                FlashWriteRequestPacket fwrreq = new FlashWriteRequestPacket(0x00, new Byte[PACKETSIZE]);
                BasePacketWithData bpreq = new BasePacketWithData(fwrreq);
                bpreq.Command = Command.FLASH_IRAS;
                FlashWriteResponsePacket fwrresp = new FlashWriteResponsePacket();
                BasePacketWithData bpresp = new BasePacketWithData(fwrresp);
                Int32 counter = 0;
                using (MemoryStream ms = new MemoryStream(data))
                {
                    // Read and write in PACKTETSIZE-bytes blocks
                    Int32 bytesRead = ms.Read(fwrreq.Data, 0, PACKETSIZE);

                    // k is the 1-based number of the block now held in the buffer.
                    Int32 k = 1;

                    while (bytesRead > 0)
                    {

                        // When resuming, blocks before the saved number are read and skipped and
                        // their addresses are advanced without sending. With a saved index of 3,
                        // blocks 1 and 2 are skipped and block 3 is written at 2 × PACKETSIZE;
                        // after that first pass k ≥ index and the inner loop does nothing.
                        if (isContinueDownload)
                        {
                            while (k < index && bytesRead > 0)
                            {
                                bytesRead = ms.Read(fwrreq.Data, 0, PACKETSIZE);
                                k++;

                                fwrreq.FlashAddress += (UInt32)PACKETSIZE;
                            }
                        }


                        // A saved index past the end of the data leaves nothing to send.
                        if (!(bytesRead > 0))
                            break;

                        // Each block gets a 10 s timeout; no response fails the whole update at
                        // once.
                        if (!this.CallCommand(bpreq, bpresp, 10000))
                        {
                            this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", bpreq.PacketID, fwrreq.FlashAddress);
                            return ret;
                        }

                        // A rejected block is sent again without rereading. The counter counts
                        // rejections in a row and resets on success, so the sixth rejection in a
                        // row ends the update.
                        if (!fwrresp.IsSuccess)
                        {
                            this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", bpreq.PacketID, fwrreq.FlashAddress, fwrresp.IsSuccess);
                            counter++;
                            if (counter > 5)
                            {
                                this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return ret;
                            }
                        }
                        else
                        {
                            this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", bpreq.PacketID, fwrreq.FlashAddress, k);

                            // After an accepted block: the address advances, the next block is
                            // read, and the progress is computed from the block count before k is
                            // incremented. With 512-byte blocks and 2048 bytes of data, block 1
                            // gives 512 / 2048 × 100 = 25%.
                            counter = 0;
                            fwrreq.FlashAddress += (UInt32)PACKETSIZE;
                            bytesRead = ms.Read(fwrreq.Data, 0, PACKETSIZE);

                            Byte javulasSzazalek = (Byte)((double)(k++ * PACKETSIZE) / data.Length * 100);
                            this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "Letöltése állapota: {0}%", javulasSzazalek);
                            try
                            {
                                // The saved index is the already incremented k, the number of the
                                // next block, so a resume starts right after the last accepted
                                // one. Failing to save is only logged.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)), new String[] { verzio.ToString(), PACKETSIZE.ToString(), k.ToString() });
                            }
                            catch (Exception ex)
                            {
                                this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            this._deviceInformation.DBDevice.FirmwareDownloadingProgress = javulasSzazalek;
                            this._deviceInformation.Verzio++;
                            this._form.AddDeviceInformation(_dbpwd);
                        }

                        FileInfo fi;
                        Boolean isHexEnc;
                        // After every block, the firmware file for the target version must still
                        // be found; if not, progress resets, the resume file is deleted and the
                        // update fails.
                        if (this.GetFirmware(verzio, out fi, out isHexEnc) < 0)
                        {
                            this._deviceInformation.Verzio++;
                            this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            this._form.AddDeviceInformation(_dbpwd);

                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)));
                            }

                            return ret;
                        }
                    }
                }

                // A complete download removes the resume file, so the next update starts from a
                // cleared flash.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)));
                    this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "BootLoaderFile törölve");
                }

                this._deviceInformation.Verzio++;
                this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                this._form.AddDeviceInformation(_dbpwd);

                //Boot Loader parancs rögzítése
                this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray bpdaResp = new BasePacketWithDataArray();

                // The boot loader command is only sent, with no response awaited; success is
                // reported once the send returns, and the caller then ends the session.
                this._pd.Send(this._pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, this.DeviceAddress).ToBytes(), (DBDevice)null);

                this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "A frissites sikeres volt.");

                ret = true;

                return ret;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");

                throw ex;
            }
            finally
            {
                // Runs on every exit path, including the early version check, so the form always
                // sees the progress reset.
                _isDeviceInformationChanged = true;
                this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        /// <summary>
        /// Finds the first position where the ASCII bytes of the string occur in the data, or -1.
        /// </summary>
        static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Checks each start position and compares bytes one by one until the whole pattern
        /// matches.
        /// </summary>
        static int IndexOf(byte[] data, byte[] value)
        {
            int i = 0, j;

            for (; i < data.Length; i++)
            {
                j = 0;
                while (data[i + j] == value[j])
                {
                    j++;
                    if (j == value.Length)
                        return i;
                }
            }
            return -1;
        }

        public Byte[] GetAESKey()
        {
            Byte[] aesKey = Encoding.ASCII.GetBytes("");

            return aesKey;
        }

        /// <summary>
        /// Two check bytes from fixed seeds: the first is the byte sum modulo 256 and the second
        /// the XOR of all bytes. For data {0x01, 0x02}, the first is 0xc2 + 3 = 0xc5 and the second
        /// is 0xb3 ^ 0x01 ^ 0x02 = 0xb0.
        /// </summary>
        public Byte[] GetCRCBytes(Byte[] data)
        {
            Byte crc1 = 0xc2;
            Byte crc2 = 0xb3;
            foreach (Byte b in data)
            {
                crc1 += b;
                crc2 ^= b;
            }

            return new Byte[] { crc1, crc2 };
        }


        /// <summary>
        /// Returns the requested version when a matching file is found, or -1. Plain hex files are
        /// searched before encoded ones, and isHexEnc tells which list held the match. A missing
        /// folder or no files for this device type give -1 at once.
        /// </summary>
        int GetFirmware(Byte verzio, out FileInfo fi, out Boolean isHexEnc)
        {
            fi = null;
            isHexEnc = false;

            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists)
                return -1;

            // Both lists are filtered by device type through the base class helpers.
            List<FileInfo> lfi = Device.GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> lfihe = Device.GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            if (lfi.Count == 0 && lfihe.Count == 0)
                return -1;

            // A file whose version cannot be determined is logged and skipped; the search goes on.
            foreach (FileInfo fii in lfi)
            {
                try
                {
                    if (this.GetFileVersion(fii) == verzio)
                    {
                        fi = fii;
                        
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo fii in lfihe)
            {
                try
                {
                    if (this.GetFileVersion(fii) == verzio)
                    {
                        fi = fii;
                        isHexEnc = true;

                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            return -1;
        }

        /// <summary>
        /// The version is the second dot-separated part of the file name, for example 12 for
        /// "zv.12.hex". Names with fewer than three parts, or a second part that is not a number,
        /// give 0.
        /// </summary>
        int GetFileVersion(FileInfo a)
        {
            String[] splitter = a.Name.Split('.');
            if (splitter.Length < 3)
                return 0;

            Int32 result = 0;
            Int32.TryParse(splitter[1], out result);

            return result;
        }

        /// <summary>
        /// A comparison that sorts files by descending version: b's version minus a's.
        /// </summary>
        int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return this.GetFileVersion(b) - this.GetFileVersion(a);
        }

        /// <summary>
        /// Returns the bytes of the matching firmware file, or null after logging the version and
        /// hardware string when none is found.
        /// </summary>
        public Byte[] GetFirmwareData(Byte verzio)
        {
            FileInfo fi;
            Boolean hexenc = false;
            this.GetFirmware(verzio, out fi, out hexenc);

            if (fi == null || !fi.Exists)
            {
                this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", this._idPacket.HardverString);
                return null;
            }

            this.DeviceLogger.AddLog(String.Format("DeviceID: {0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, "Firmware file: {0}", fi.FullName);

            return File.ReadAllBytes(fi.FullName);
            
        }
        #region News

        /// <summary>
        /// Every 5 s. A settings change flag makes it re-read the stored version, and the settings
        /// packet is reloaded only when that version changed. Whenever the device reports a
        /// different parameter version, the settings are pushed.
        /// </summary>
        void _beallitasLogic()
        {
            if (this._dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    UInt16 verzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                    if (verzio != this._beallitasVerzio)
                    {
                        this._beallitasVerzio = verzio;

                        this._settingsPacket = this._repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ZonaVezerloParameters;
                    }

                    
                    IsUjBeallitas = false;
                }

                // After a push, ParamsVersion is set locally to the stored version, but the next
                // status poll overwrites it with the device's own value; if the device did not
                // take the new version, the settings are pushed again 5 s later.
                if (this._statusPacket.ParamsVersion != this._beallitasVerzio)
                {
                    this._setSettingsAll(_settingsPacket);
                }
                this._dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// The reverse direction: reads the device settings, stores them in the database, which
        /// yields a new stored version, and writes that version back to the device so both sides
        /// agree.
        /// </summary>
        void _getSettingsAll()
        {
            this._getSettings(this._settingsPacket);

            this._repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            // Must come after the database write, since the version sent is the one the database
            // returned.
            this._setSettingsVersion(this._beallitasVerzio);

            this._statusPacket.ParamsVersion = this._beallitasVerzio;
        }

        /// <summary>
        /// The stored version is stamped into the packet before sending, so the device reports that
        /// version afterwards.
        /// </summary>
        void _setSettingsAll(ZonaVezerloParameters p, DBParancs parancs=null)
        {
            this._settingsPacket = p;
            this._settingsPacket.Verzio = this._beallitasVerzio;

            this._setSettings(this._settingsPacket, parancs);

            this._statusPacket.ParamsVersion = this._beallitasVerzio;
        }

        /// <summary>
        /// If an asynchronous parameter-version packet was received, it is acknowledged, its
        /// version is adopted and it is cleared; errors are logged and passed on.
        /// </summary>
        void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (this._packetAsyncParamsVersion != null)
                {
                    CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout);
                    this._statusPacket.ParamsVersion = this._packetAsyncParamsVersion.Verzio;
                    this._packetAsyncParamsVersion = null;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_asyncParameterVerzioValaszLogic", String.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                
                throw ex;
            }
        }

        /// <summary>
        /// Every 2 s: an extended status poll feeds the status packet, the full status, the state
        /// packet and the unread log count, and raises the poll counter used by the analog
        /// collection.
        /// </summary>
        void _statusLogic()
        {
            if (_dtStatusLogic < DateTime.Now)
            {
                this._getStatusExtended(this._statusExtendedPacket);

                this._statusPacket = this._statusExtendedPacket.StatusPacket;

                _zvfsp = _statusExtendedPacket.ZonaVezerloFullStatusPacket;
                this._refreshAllapotPacket();
                this._setSzinkronizalatlanNaplokSzama();

                _statuszLekerdezesSzama++;

                _dtStatusLogic = DateTime.Now.AddSeconds(2);
            }
        }
        
        /// <summary>
        /// Every 5 s, compares the module table version held by _pd with the last version handled
        /// here; only a higher one triggers a database query.
        /// </summary>
        void _sendMeroModulLogic()
        {
            if (this._dtSendMeroModulLogic < DateTime.Now)
            {
                Int64 meroModulVerzio = this._pd.TablaVerzio.MeroModulVerzio;
                // Modules changed since the last handled version are fetched, but the full list is
                // resent only if one of them belongs to this device.
                if (meroModulVerzio > _meroModulVerzio)
                {
                    List<DBMeroModul> listmeroModulok = this._repoMeroModul.MeroModulLekerdezes((UInt32)_meroModulVerzio);
                    
                    bool meroModulUpdateSend = false;
                    Int64 newVerzio = _meroModulVerzio;
                    foreach (DBMeroModul mm in listmeroModulok)
                    {
                        if (mm.Eszkoz.Id == EszkozRekordId)
                            meroModulUpdateSend = true;

                        // The handled version moves to the highest version seen, including other
                        // devices' modules, so those changes are not queried again.
                        if (mm.Verzio > newVerzio)
                            newVerzio = mm.Verzio;
                    }
                    if (meroModulUpdateSend)
                    {
                        this._sendMeroModulLogicBase();
                    }
                    this._meroModulVerzio = newVerzio;
                }
                this._dtSendMeroModulLogic = DateTime.Now.AddSeconds(5);
            }
        }
        /// <summary>
        /// Sends this device's whole module list from the database and rebuilds the status base to
        /// match it.
        /// </summary>
        void _sendMeroModulLogicBase()
        {
            List<DBMeroModul> listMeroModulok = this._repoMeroModul.MeroModulLekerdezesEszkozhoz(EszkozRekordId);
            this._zvsbp = new ZonaVezerloStatusBasePacket(listMeroModulok);
            MeroModulPacket mmp = new MeroModulPacket(listMeroModulok);
            this._sendMeroModul(mmp);
            this._refreshAllapotPacket();
        }

        /// <summary>
        /// Every second, sends the free place count kept by the form for this device; when the form
        /// has no entry, the last value (initially 0) is sent again.
        /// </summary>
        void _szabadHelyekSzamaLogic()
        {
            if (this._dtSzabadHelyekSzamaLogic < DateTime.Now)
            {
                if(this._form.DictZonaVezerloSzabadHelyek.ContainsKey(this._eszkozRekordId))
                    this._szabadHelyekSzama = this._form.DictZonaVezerloSzabadHelyek[this._eszkozRekordId];

                this._sendSzabadHelyekSzama(this._szabadHelyekSzama);
                _dtSzabadHelyekSzamaLogic = DateTime.Now.AddSeconds(1);
            }
        }


        /// <summary>
        /// Reads at most one log file per pass, from the ring slot after _lastReadIndex, and only
        /// while it differs from the device's write index. Success stores the file and advances one
        /// slot. A damaged file is stored as a placeholder row, after which the reader resyncs to
        /// the device's read index.
        /// </summary>
        void _naploOlvasoLogicWithFileId()
        {
            UInt16 readIndex = this._lastReadIndexPlus();

            Byte[] rekordData = new Byte[0];
            LogFileWithFileId serultLogFile = null;

            // Equal indexes mean the ring holds no unread file.
            if (readIndex != this._statusPacket.WriteIndex)
            {
                try
                {
                    LogReadResponseWithFileId logFileResponse = this._getLogFileWithFileId(readIndex);
                    rekordData = logFileResponse.LogFile.Adat;

                    // Queued asynchronous write-index packets are dropped, and the write index is
                    // taken from this response instead.
                    this._pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                    this._statusPacket.WriteIndex = logFileResponse.WriteIndex;

                    serultLogFile = logFileResponse.LogFile;

                    // Damage code 1 reported by the device and a slot mismatch (code 3) are both
                    // raised as LogException, so both go through the placeholder path below.
                    if (logFileResponse.LogFile.Serult == 1)
                        throw new LogException(1, LogError.GetLogErrorString(1));

                    if (logFileResponse.LogFile.LogFileHeader.WriteIndex != readIndex)
                        throw new LogException(3, LogError.GetLogErrorString(3));

                    this._naploActionWithFileId(logFileResponse.LogFile);

                    this._isUjNaplo = false;

                    this._incLastReadIndex();
                }
                catch (PacketException pex)
                {
                    this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
                    this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}", pex.ToString()));

                    this._isUjNaplo = false;

                    // A packet that could not be parsed is stored with damage code 4, keeping any
                    // bytes received before the failure.
                    serultLogFile = new LogFileWithFileId() { Serult = 4 };

                    serultLogFile.Adat = rekordData;


                    serultLogFile.LogFileHeader.FileIndex = this._fileSorszam;
                    serultLogFile.LogFileHeader.WriteIndex = readIndex;
                    serultLogFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    serultLogFile.LogFileHeader.DTDatumIdo = serultLogFile.LogFileHeader.DateTime.ToDateTime();
                    try
                    {
                        this._repoZonaVezerloNaplo.ZonaVezerloInsertNaploFileWithFileId(EszkozRekordId, serultLogFile);

                        //státusz lekérdezése a széthúzás elkerülése végett
                        this._getStatus(this._statusPacket);
                        // Resyncs to the device's read index minus one, so the same slot the
                        // device points at is read next; unlike the LogException path, there is no
                        // extra step past it.
                        this._lastReadIndex = this._statusPacket.ReadIndex - 1;

                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            this.NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, pex.ToString()));
                        }
                        catch (Exception exc)
                        {
                            this.LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", this.NAME));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "_naploOlvasoLogic", String.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                        //szerver restart (eszköz ellenőrzés)
                        this.IsConnected = false;
                    }
                }
                catch (LogException lex)
                {
                    this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
                    this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}", lex.ToString()));

                    this._isUjNaplo = false;

                    // The placeholder keeps the exception's damage code, the current expected file
                    // number and the failing slot.
                    serultLogFile = new LogFileWithFileId() { Serult = lex.Serult };

                    serultLogFile.Adat = rekordData;

                    serultLogFile.LogFileHeader.FileIndex = this._fileSorszam;
                    serultLogFile.LogFileHeader.WriteIndex = readIndex;
                    serultLogFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    serultLogFile.LogFileHeader.DTDatumIdo = serultLogFile.LogFileHeader.DateTime.ToDateTime();
                    try
                    {
                        this._repoZonaVezerloNaplo.ZonaVezerloInsertNaploFileWithFileId(EszkozRekordId, serultLogFile);

                        //státusz lekérdezése a széthúzás elkerülése végett
                        this._getStatus(this._statusPacket);
                        this._lastReadIndex = this._statusPacket.ReadIndex - 1;

                        // For codes 1, 2 and 3, the reader moves one slot past the device's read
                        // index, so the bad slot is not requested again. Other codes, such as 5
                        // from unpacking, resync without skipping, so the slot is retried.
                        if (lex.Serult == 1 || lex.Serult == 2 || lex.Serult == 3)
                            this._incLastReadIndex();

                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                                this.NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, lex.ToString()));
                        }
                        catch (Exception exc)
                        {
                            this.LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", this.NAME));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "_naploOlvasoLogic", String.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                        //szerver restart (eszközö ellenőrzés)
                        this.IsConnected = false;
                    }
                }
                catch (DBException dbex)
                {
                    this.LogException(dbex, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                    throw dbex;
                }
                catch (CommunicationException cex)
                {
                    this.LogException(cex, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                    throw cex;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, emailed and passed on to MainProcess, which ends
                    // the pass; the read index is not advanced.
                    this.LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                    this._isUjNaplo = false;

                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            this.NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception exc)
                    {
                        this.LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", this.NAME));
                    }
                    throw ex;
                }
                finally
                {
                    // Recomputes the unread count in every case, including after a resync.
                    this._setSzinkronizalatlanNaplokSzama();
                }
            }
        }
        
        /// <summary>
        /// Stores one log file and its records atomically. The isLyuk flag marks a file fetched for
        /// a gap: it must not move the read index, the last record number or the expected file and
        /// record numbers.
        /// </summary>
        void _naploActionWithFileId(LogFileWithFileId logFile, Boolean isLyuk=false)
        {
            UInt32 sorszam = logFile.LogFileHeader.RecordIndex;
            Int64 utolsoNaploRekordId = 0;

            try
            {
                // Everything up to Commit is one transaction; any error rolls back the file and
                // records and is passed on.
                this._dm.BeginTransaction(true);

                this._repoZonaVezerloNaplo.ZonaVezerloInsertNaploFileWithFileId(EszkozRekordId, logFile);

                // The stored last file number and read index advance only on the normal ring path.
                if (!isLyuk)
                {
                    this._repoNaplo.EszkozUtolsoFileSorszamOlvasasiIndexFrissites(EszkozRekordId, logFile.LogFileHeader.FileIndex, logFile.LogFileHeader.WriteIndex);
                }

                if (logFile.Serult == 0)
                {
                    this._fileAdatKibontasWithFileId(logFile, isLyuk);

                    foreach (BaseLogPacket blp in logFile.BaseLogArray)
                    {
                        // Records are numbered consecutively from the file header's first record
                        // index. After the loop, sorszam is one past the last record.
                        blp.Sorszam = sorszam++;

                        // Each record of type 0x01 raises the in-memory restart counter and flags
                        // the form update.
                        if (blp.LogTipus == 0x01)
                        {
                            this._deviceInformation.DBDevice.UjraindulasokSzama++;
                            this._isDeviceInformationChanged = true;
                        }

                        List<IDbDataParameter> paramList = new List<IDbDataParameter>();
                        String sql = this._createRekordSqlWithFileId(blp, logFile, out paramList);

                        utolsoNaploRekordId = this._repoNaplo.InsertNaploRekord(EszkozRekordId, sql, paramList);
                    }
                }

                //lyukolvasáskor ne increse-eljük a rekord és a file sorszámokat!
                if (!isLyuk)
                {
                    // An empty file leaves the stored last record number unchanged.
                    if (logFile.BaseLogArray.Length != 0)
                    {
                        this._repoNaplo.EszkozUtolsoRekordSorszamFrissites(EszkozRekordId, sorszam - 1);
                    }

                    // A file index above the expected one means files were skipped. With 41
                    // expected and 44 received, a gap from 41 to 44 is registered, unless the
                    // device's DISABLE_SD setting is nonzero, and the next expected file becomes
                    // 45.
                    if (this._fileSorszam < logFile.LogFileHeader.FileIndex)
                    {
                        if (((ParameterNumber)_settingsPacket[ZonaVezerloParameterName.DISABLE_SD]).GetValue() == 0)
                        {
                            this._repoNaplo.NaploFileLyukRegisztracio(EszkozRekordId, this._fileSorszam, logFile.LogFileHeader.FileIndex);
                            this._isNaploFileLyuk = true;
                        }
                    }

                    // These are updated inside the try, after all database steps but before
                    // Commit.
                    this._fileSorszam = logFile.LogFileHeader.FileIndex + 1;
                    this._rekordSorszam = sorszam;
                }

                this._dm.Commit();
            }
            catch (Exception ex)
            {
                this._dm.Rollback();
                this.LogException(ex, "_naploAction", String.Format("Hiba a logfile értelmezésekor!"));

                throw ex;
            }
        }
        

        String _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(String.Format("insert into {0}(eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id ", naploTablaNev));

            StringBuilder sqlValues = new StringBuilder();
            sqlValues.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset,  @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID ");

            parameters = new List<IDbDataParameter>();

            Byte[] data = new Byte[] { };
            if (baseLog.ILog != null)
                data = baseLog.ILog.Adat;

            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_eszkoz_id", this.EszkozRekordId));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_sorszam", baseLog.Sorszam));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(data)));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));

            // The file's database id links the record to its stored file row.
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));

            //analog, digital paraméterek
            if (baseLog.ILog is DataList)
            {
                DataList dl = baseLog.ILog as DataList;

                // Only values flagged as measured become columns, named by GetName with a matching
                // @par_ parameter; the others are left out of the statement.
                foreach (AData data_ in dl.DictDatas)
                {
                    if (data_.IsMeasured)
                    {
                        sql.Append(String.Format(", {0}", data_.GetName()));
                        parameters.Add(this._dm.DBPort.CreateDataParameter(String.Format("@par_{0}", data_.GetName()), data_.Value));
                        sqlValues.Append(String.Format(", @par_{0}", data_.GetName()));
                    }
                }
            }

            // Added last, so the positional indexes of the fixed parameters stay the same.
            parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

            sql.Append(")");
            sqlValues.Append(")");

            return String.Format("{0} {1} returning id", sql.ToString(), sqlValues.ToString());
        }
        
        /// <summary>
        /// Splits a file's record bytes into LogFileCount records read one after another. Each
        /// record gets the file's time and the running second offset. Database and log errors pass
        /// through unchanged; any other error becomes a LogException with damage code 5.
        /// </summary>
        void _fileAdatKibontasWithFileId(LogFileWithFileId logFile, Boolean isLyuk=false)
        {
            try
            {

                BaseLogPacket[] logArray = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader br = new BinaryReader(ms);
                    Int32 elozoSecOffset = 0;

                    for (int i = 0; i < logArray.Length; i++)
                    {
                        // The type byte is peeked and the stream stepped back, so
                        // Packets.ReadFromReader reads the record from its first byte.
                        Byte tipus = br.ReadByte();

                        br.BaseStream.Seek(-1, SeekOrigin.Current);

                        BaseLogPacket blp = new BaseLogPacket(tipus, logFile.LogFileHeader.DTDatumIdo, elozoSecOffset);

                        Packets.ReadFromReader(br, blp);

                        // Only a type 0x0A record adds its own offset to the running offset, which
                        // then applies to the records after it; for example, offset 30 on such a
                        // record makes the next record start from 30.
                        if (tipus < (Byte)0x80)
                        {
                            if (tipus == 0x0A)
                            {
                                elozoSecOffset += blp.SecOffset;
                            }
                        }

                        logArray[i] = blp;
                    }
                }
                logFile.BaseLogArray = logArray;
            }
            catch (DBException dex)
            {
                throw dex;
            }
            catch (LogException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                throw new LogException(5, ex.ToString());
            }
        }

        #region New

        /// <summary>
        /// Advances the ring read position, wrapping from MaxNaploIndex − 1 to 0; with 1000 slots,
        /// 999 becomes 0.
        /// </summary>
        void _incLastReadIndex()
        {
            if (this._lastReadIndex == this._idExtendedPacket.MaxNaploIndex - 1)
                this._lastReadIndex = 0;
            else
                this._lastReadIndex++;
        }

        /// <summary>
        /// The slot after _lastReadIndex without changing it, with the same wrap; -1 gives 0.
        /// </summary>
        UInt16 _lastReadIndexPlus()
        {
            if (this._lastReadIndex == this._idExtendedPacket.MaxNaploIndex - 1)
                return 0;
            else
                return (UInt16)(this._lastReadIndex + 1);
        }

        /// <summary>
        /// Stores a marker before a factory reset or initialization. It is a file row with damage
        /// code 0xFF at the current file number and read index -1, plus one record of type 0xFF;
        /// the stored last file number, the read index -1 and the last record id are written as
        /// well.
        /// </summary>
        void _insertJeloloNaploFile()
        {
            
            LogFileWithFileId jeloloFile = new LogFileWithFileId() { Serult = 0xFF };

            jeloloFile.LogFileHeader.FileIndex = this._fileSorszam;

            jeloloFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
            jeloloFile.LogFileHeader.DTDatumIdo = jeloloFile.LogFileHeader.DateTime.ToDateTime();

            this._repoZonaVezerloNaplo.ZonaVezerloInsertJeloloNaploFile(EszkozRekordId, jeloloFile, -1);
            this._repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, jeloloFile.LogFileHeader.FileIndex);

            this._repoNaplo.EszkozUtolsoOlvasasiIndexFrissites(EszkozRekordId, -1);

            BaseLogPacket blp = new BaseLogPacket();
            blp.LogTipus = 0xFF;
            blp.DTDatumIdo = DateTimeServer.Instance.DTNow;
            // The marker record takes the current record number, and the field is incremented, so
            // the device is later told the number after it.
            blp.Sorszam = this._rekordSorszam++;



            List<IDbDataParameter> param;
            String sql = this._createRekordSqlWithFileId(blp, jeloloFile, out param);

            // Index 6 is @par_read_index in the list built by _createRekordSqlWithFileId; the
            // marker record stores -1 there.
            param[6].Value = -1;
            Int64 utolsoNaploRekordId = this._repoNaplo.InsertNaploRekord(EszkozRekordId, sql, param);


            this._repoNaplo.EszkozUtolsoNaploRekordIdFrissites(EszkozRekordId, utolsoNaploRekordId);
        }
        #endregion

        /// <summary>
        /// Every 5 s while gaps may exist. Each registered gap is requested from the SD card by
        /// file number and stored through the gap path. The flag is cleared only when the query
        /// returns no gaps.
        /// </summary>
        void _naploLyukLekerdezesLogic()
        {
            if (this._dtNaploLyukLekerdezesLogic < DateTime.Now)
            {
                if (this._isNaploFileLyuk)
                {
                    List<DBNaploFileLyuk> list = this._repoNaplo.NaploFileLyukLekerdezes(EszkozRekordId);

                    if (list.Count == 0)
                        this._isNaploFileLyuk = false;
                    else
                    {
                        foreach (DBNaploFileLyuk lyuk in list)
                        {
                            LogFileWithFileId logFile = null;
                            Byte[] rekordData = new Byte[0];
                            try
                            {
                                // A header write index of 0xFFFF, or a file number other than the
                                // one asked for, means the card does not hold that file; only a
                                // debug line is logged and the gap is still deleted below.
                                LogFileWithFileId logFileResponse = this._getLogFileFromSD(lyuk.Sorszam);
                                logFile = logFileResponse;
                                rekordData = logFile.Adat;

                                if (logFileResponse.LogFileHeader.WriteIndex == 0xFFFF || logFileResponse.LogFileHeader.FileIndex != lyuk.Sorszam)
                                {
                                    this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Nincs ilyen sorszámú file az SD kártyán. FileSorszám: {0}", lyuk.Sorszam));
                                }
                                else
                                    this._naploActionWithFileId(logFileResponse, true);
                            }
                            catch (LogException lex)
                            {
                                this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", lyuk.Sorszam));
                                this.DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("_naploLyukLekerdezesLogic >> HIBA: {0}", lex.ToString()));

                                // A damaged file from the card is stored as a placeholder with the
                                // exception's damage code, the gap's file number and write index
                                // 0.
                                logFile = new LogFileWithFileId() { Serult = lex.Serult };

                                logFile.Adat = rekordData;

                                logFile.LogFileHeader.FileIndex = lyuk.Sorszam;
                                logFile.LogFileHeader.WriteIndex = 0;
                                logFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                                logFile.LogFileHeader.DTDatumIdo = logFile.LogFileHeader.DateTime.ToDateTime();
                                try
                                {
                                    this._repoZonaVezerloNaplo.ZonaVezerloInsertNaploFileWithFileId(EszkozRekordId, logFile);
                                    try
                                    {
                                        Program.SendHibaEmail(String.Format("Kullancs2 Sérült logfile! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                                            this.EszkozRekordId, this._idPacket.GyariSzam, this._idPacket.SzoftverString, lex.ToString()));
                                    }
                                    catch (Exception exc)
                                    {
                                        this.LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", this.NAME));
                                    }
                                }
                                catch (DBException dbex)
                                {
                                    this.LogException(dbex, "_naploLyukLekerdezesLogic", String.Format("Hiba a lyuk lekérdező logikában"));

                                    throw dbex;
                                }
                                catch (Exception exc)
                                {
                                    this.LogException(exc, "_naploLyukLekerdezesLogic", String.Format(""));
                                }
                            }
                            catch (CommunicationException cex)
                            {
                                this.LogException(cex, "_naploLyukLekerdezesLogic", String.Format("Hiba a lyuk lekérdező logikában"));

                                throw cex;
                            }
                            catch (DBException dbex)
                            {
                                this.LogException(dbex, "_naploLyukLekerdezesLogic", String.Format("Hiba a lyuk lekérdező logikában"));

                                throw dbex;
                            }
                            catch (Exception ex)
                            {
                                this.LogException(ex, "_naploLyukLekerdezesLogic", String.Format("Hiba a lyuk lekérdező logikában"));
                            }

                            // Reached after success, after a missing file, after a damaged file
                            // and after other errors, so each gap gets a single attempt.
                            // Communication and database errors are passed on before this line, so
                            // those gaps stay for a later pass.
                            this._repoNaplo.NaploFileLyukTorles(lyuk);
                        }
                    }
                }


                this._dtNaploLyukLekerdezesLogic = DateTime.Now.AddSeconds(5);
            }
        }



        /// <summary>
        /// Disabled when the configured interval is 0 or less; otherwise the module list is read
        /// back from the device at that interval in seconds.
        /// </summary>
        void _kuszobKiolvasasLogic()
        {
            if (Babilon.Szerver.ConfigSettings.ZonaVezerloKuszobKiolvasasLogicTimeout > 0)
            {
                if (this._dtKuszobKiolvasasLogic < DateTime.Now)
                {
                    this._kiolvasottMeroMoudlok = this._getMeroModul();

                    this._dtKuszobKiolvasasLogic = DateTime.Now.AddSeconds(ConfigSettings.ZonaVezerloKuszobKiolvasasLogicTimeout);
                }
            }
        }
        
        /// <summary>
        /// Sends the server's UTC time hourly; the first send happens in the first pass, since the
        /// deadline starts at now.
        /// </summary>
        void _oraFrissitoLogic()
        {
            if (this._dtOraFrissitoLogic < DateTime.Now)
            {
                this._sendDateTime();

                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }
        
        /// <summary>
        /// Keep-alive ping at the configured interval in minutes.
        /// </summary>
        void _pingLogic()
        {
            if (this._dtPingLogic < DateTime.Now)
            {
                this._ping();

                _dtPingLogic = DateTime.Now.AddMinutes(ConfigSettings.PingLogicTimeout);
            }
        }
        
        /// <summary>
        /// Every 10 s, stores the milliseconds elapsed since the start of the current pass, kept in
        /// 16 bits, as the cycle time.
        /// </summary>
        void _ciklusIdoRefreshLogic()
        {
            if (this._dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                this._ap.CiklusIdo = (UInt16)(Environment.TickCount - this._tickcount);

                this._isDeviceInformationChanged = true;

                this._dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }


        /// <summary>
        /// Unread files in the ring, counted from the next read slot to the write index. For
        /// example, with 1000 slots, write index 5 and read slot 990, the count is 5 + (1000 − 990)
        /// = 15; equal indexes give 0.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            UInt16 readIndex = this._lastReadIndexPlus();

            if (this._statusPacket.WriteIndex > readIndex)
                this._ap.SzinkronizalatlanNaplokSzama = (UInt16)(this._statusPacket.WriteIndex - readIndex);
            else if (this._statusPacket.WriteIndex < readIndex)
                this._ap.SzinkronizalatlanNaplokSzama = (UInt16)(this._statusPacket.WriteIndex + (this._idExtendedPacket.MaxNaploIndex - readIndex));
            else
                this._ap.SzinkronizalatlanNaplokSzama = 0;

            this._ap.ReadIndex = readIndex;
            this._ap.WriteIndex = this._statusPacket.WriteIndex;
        }

        /// <summary>
        /// Rebuilds the state packet from the latest full status and module list. It counts
        /// occupied places (IsCar) and modules with communication errors, updates the analog
        /// histograms and sets the time stamp.
        /// </summary>
        void _refreshAllapotPacket()
        {
            Byte foglaltHelyek = 0;
            Byte hibasMerok = 0;
            _zvsbp.RefreshFromFullStatusPacket(this._zvfsp, this._kiolvasottMeroMoudlok);
            _zvsbp.StatuszLekerdezesSzama = this._statuszLekerdezesSzama;

            _ap.StatusBasePacket = _zvsbp;

            for (int i = 0; i < _zvsbp.MMCount; i++)
			{
                if (_zvsbp.MMStatus[i].IsCar)
                    foglaltHelyek++;

                if (_zvsbp.MMStatus[i].IsCommunicationError)
                    hibasMerok++;

                // A module seen for the first time gets 1025 zero counters, for values 0 to 1024.
                if(!_dictMeroModulAnalog.ContainsKey(_zvsbp.MMStatus[i].GyariSzam))
                {
                    _dictMeroModulAnalog.Add(_zvsbp.MMStatus[i].GyariSzam, new Dictionary<UInt16, long>());
                    for (UInt16 j = 0; j < 1025; j++)
                    {
                        _dictMeroModulAnalog[_zvsbp.MMStatus[i].GyariSzam].Add(j, 0);
                    }
                }
                // Only values below 1025 from modules without a communication error are counted,
                // so each counted value has a bucket.
                if (_zvsbp.MMStatus[i].Analog < 1025 && !_zvsbp.MMStatus[i].IsCommunicationError)
                {
                    _dictMeroModulAnalog[_zvsbp.MMStatus[i].GyariSzam][_zvsbp.MMStatus[i].Analog]++;
                }
			}
            _ap.FoglaltHelyekSzama = foglaltHelyek;
            // Free places are the module count minus occupied places, stored as a byte.
            _ap.SzabadHelyekSzama = (Byte)(this._zvsbp.MMCount - this._ap.FoglaltHelyekSzama);
            _ap.HibasMeroModulokSzama = hibasMerok;
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);

            _isDeviceInformationChanged = true;
        }
        #endregion



        #endregion

        #region Konkrét parancsok

        /// <summary>
        /// Requests the log file at a ring index; the response object is filled by CallCommand and
        /// returned whatever the call's result.
        /// </summary>
        LogReadResponse _getLogFile(UInt16 readIndex)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Naplo logfile lekérdezése. readIndex: {0}", readIndex));

            LogReadResponse lfr = new LogReadResponse();
            BasePacketWithData bp = new BasePacketWithData(lfr);
            this.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), bp, this.Timeout);

            return lfr;
        }

        LogReadResponseWithFileId _getLogFileWithFileId(UInt16 readIndex)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Naplo logfile lekérdezése. readIndex: {0}", readIndex));

            LogReadResponseWithFileId lfr = new LogReadResponseWithFileId();
            BasePacketWithData bp = new BasePacketWithData(lfr);
            this.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), bp, this.Timeout);

            return lfr;
        }

        /// <summary>
        /// Asks for a file by its file number with raw command byte 0x32 and a 4-byte argument; the
        /// response is parsed straight into a log file.
        /// </summary>
        LogFileWithFileId _getLogFileFromSD(UInt32 fileSorszam)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Naplo logfile lekérdezése SD kártyáról. fileSorszam: {0}", fileSorszam));

            LogFileWithFileId lfr = new LogFileWithFileId();
            BasePacketWithData bp = new BasePacketWithData(lfr);
            this.CallCommand(new BasePacketWithDataArray(0x32, BitConverter.GetBytes(fileSorszam)), bp, this.Timeout);

            return lfr;
        }

        /// <summary>
        /// Fills the given settings packet from the device's full settings response.
        /// </summary>
        Boolean _getSettings(AParameters settingsPacket)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));
            BasePacket btpReq = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData resp = new BasePacketWithData(settingsPacket);

            return this.CallCommand(btpReq, resp, this.Timeout);
        }

        /// <summary>
        /// Sends the full settings packet to this device's address; the optional command is passed
        /// to CallCommand with the exchange.
        /// </summary>
        public Boolean _setSettings(AParameters settings, DBParancs parancs=null)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData req = new BasePacketWithData(settings);
            req.Address = this.DeviceAddress;
            req.Command = Command.SET_SETTINGS_ALL;

            BasePacket resp = new BasePacket();
            return this.CallCommand(req, resp, this.Timeout, parancs);
        }
        /// <summary>
        /// Writes one setting: identifier byte 0x00 followed by the 2-byte version in BitConverter
        /// order. On a little-endian host, version 0x0102 gives {0x00, 0x02, 0x01}.
        /// </summary>
        void _setSettingsVersion(UInt16 verzio)
        {
            Byte[] data = new Byte[3];
            data[0] = 0x00; // PARAM_VERZIO
            Byte[] verz = BitConverter.GetBytes(verzio);
            data[1] = verz[0];
            data[2] = verz[1];

            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            BasePacketWithDataArray reqpd = new BasePacketWithDataArray(Command.SET_SETTING, data);
            this.CallCommand(reqpd, new BasePacket(), this.Timeout);
        }


        /// <summary>
        /// Uses the UTC clock of this machine, not the server time source used for database time
        /// stamps.
        /// </summary>
        void _sendDateTime(DBParancs parancs=null)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver pops = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData bp = new BasePacketWithData(Command.SET_DATETIME, this.DeviceAddress, pops);
            this.CallCommand(bp, new BasePacket(), this.Timeout, parancs);
        }

        /// <summary>
        /// The free place count goes out as two bytes in BitConverter order.
        /// </summary>
        void _sendSzabadHelyekSzama(UInt16 szabadHelyek)
        {
            BasePacketWithDataArray b = new BasePacketWithDataArray(Command.SEND_SZABAD_HELYEK, BitConverter.GetBytes(szabadHelyek));
            this.CallCommand(b, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Sends the whole module list in one packet.
        /// </summary>
        void _sendMeroModul(MeroModulPacket mmp, DBParancs parancs = null)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Mérő modulok küldése.");
            BasePacketWithData bp = new BasePacketWithData(Command.SET_MERO_MODUL, mmp);
            this.CallCommand(bp, new BasePacket(), this.Timeout, parancs);
        }

        /// <summary>
        /// Sends every module's thresholds in one packet with raw command byte 0x5C.
        /// </summary>
        void _sendOsszesMeroModulKuszobErtek(MeroModulPacket mmp, DBParancs parancs = null)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Összes Mérő modulok küldése.");
            BasePacketWithData bp = new BasePacketWithData(0x5C, mmp);
            this.CallCommand(bp, new BasePacket(), this.Timeout, parancs);
        }

        /// <summary>
        /// Sends one module's lower and upper analog thresholds with raw command byte 0x5A.
        /// </summary>
        void _sendMeroModulKuszobErtek(MeroModulKuszobErtekPacket mmkep, DBParancs parancs = null)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Mérő modulok küszöb érték küldése. Gyári szám: {0} alsó: {1} felső: {2}", mmkep.MMGyariSzam, mmkep.MMAnalogKuszobAlso, mmkep.MMAnalogKuszob);
            BasePacketWithData bp = new BasePacketWithData(0x5A, mmkep);
            this.CallCommand(bp, new BasePacket(), this.Timeout, parancs);
        }
        /// <summary>
        /// The returned packet is the one CallCommand fills; it is returned whatever the call's
        /// result.
        /// </summary>
        MeroModulPacket _getMeroModul(DBParancs parancs = null)
        {
            MeroModulPacket mmp = new MeroModulPacket();
            BasePacket bp = new BasePacket(Command.GET_MERO_MODUL);
            this.CallCommand(bp, new BasePacketWithData(mmp), Timeout, parancs);
            return mmp;
        }

        Boolean _getID(IDPacket idPacket)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData bp = new BasePacketWithData(idPacket);

            return this.CallCommand(new BasePacket(Command.ID), bp, this.Timeout);
        }

        /// <summary>
        /// The extended ID request carries a one-byte argument; the response fills both the
        /// extended packet and its embedded ID packet.
        /// </summary>
        Boolean _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData bp = new BasePacketWithData(idExtendedPacket);

            return this.CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new Byte[] { 0x45 }), bp, this.Timeout);
        }

        Boolean _getStatus(StatusPacket statusPacket)
        {
            BasePacketWithData bp = new BasePacketWithData(statusPacket);

            return this.CallCommand(new BasePacket(Command.STATUS), bp, this.Timeout);
        }

        /// <summary>
        /// Same command as _getStatus but with a one-byte argument, which brings back the extended
        /// status with the full status block.
        /// </summary>
        Boolean _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData bp = new BasePacketWithData(statusPacket);

            return this.CallCommand(new BasePacketWithDataArray(Command.STATUS, new Byte[] { 0x45 }), bp, this.Timeout);
        }

        /// <summary>
        /// The reset packet carries the command's database id, which the extended ID response later
        /// reports back in StartProcess.
        /// </summary>
        void _reset(DBParancs parancs)
        {
            BasePacketWithData bp = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            this.CallCommand(bp, new BasePacket(), this.Timeout, parancs);
        }

        /// <summary>
        /// Factory reset carrying only the command id and the record number; the exchange is given
        /// 15 s more than the normal timeout.
        /// </summary>
        Boolean _gyariAllapot(UInt32 rekordSorszam, DBParancs parancs)
        {
            PacketGyariAllapot pacet_gyari_allapot = new PacketGyariAllapot(parancs.Id, rekordSorszam);

            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. RecrodId: {0}", pacet_gyari_allapot.RecordId));

            return this.CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, pacet_gyari_allapot), new BasePacket(), this.Timeout + 15000, parancs);
        }

        /// <summary>
        /// Factory reset that also carries the next file number, so the device continues numbering
        /// from the server's sequence.
        /// </summary>
        Boolean _gyariAllapot(UInt32 fileSorszam, UInt32 rekordSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId pacet_gyari_allapot = new PacketGyariAllapotWithFileId(parancs.Id, rekordSorszam, fileSorszam);

            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, rekord Sorszám: {1}, file sorszám: {2}", pacet_gyari_allapot.RecordId, pacet_gyari_allapot.RecordIndex, pacet_gyari_allapot.FileIndex));

            return this.CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, pacet_gyari_allapot), new BasePacket(), this.Timeout + 15000, parancs);
        }

        /// <summary>
        /// Initialization with only the next record number; 12 s are added to the normal timeout.
        /// </summary>
        void _inic(UInt32 rekordSorszam, DBParancs parancs = null)
        {
            PacketInic pacet_inic = new PacketInic(rekordSorszam);

            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Inicializálás parancs. RekordId: {0}", rekordSorszam));

            BasePacketWithData bp = new BasePacketWithData(Command.INICIALIZALAS, this.DeviceAddress, pacet_inic);

            this.CallCommand(bp, new BasePacket(), this.Timeout + 12000, parancs);
        }
        /// <summary>
        /// Initialization carrying both the next file and record numbers; the 0x24 command uses
        /// this form after storing the marker file.
        /// </summary>
        void _inic(UInt32 fileSorszam, UInt32 rekordSorszam, DBParancs parancs = null)
        {
            PacketInicWithFileId pacet_inic = new PacketInicWithFileId(fileSorszam, rekordSorszam);

            this.DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Inicializálás parancs. Rekord sorszám: {0}, File sorszám: {1}", rekordSorszam, fileSorszam));

            BasePacketWithData bp = new BasePacketWithData(Command.INICIALIZALAS, this.DeviceAddress, pacet_inic);

            this.CallCommand(bp, new BasePacket(), this.Timeout + 12000, parancs);
        }

        /// <summary>
        /// Sends a one-byte ping and expects a one-byte reply; a failed exchange lets
        /// _parancsElvegzoLogic skip its commands for this pass.
        /// </summary>
        Boolean _ping()
        {
            BasePacketWithDataArray req = new BasePacketWithDataArray(Command.PING, new Byte[] { 0xAF });
            BasePacketWithDataArray resp = new BasePacketWithDataArray();
            resp.Adatok = new Byte[1];

            return this.CallCommand(req, resp, this.Timeout);

        }
        #endregion
    }
}
