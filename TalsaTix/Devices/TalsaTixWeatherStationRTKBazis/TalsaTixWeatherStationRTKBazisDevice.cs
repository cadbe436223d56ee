/*
 * Runs a weather-station base device that reads its log files from the database, not from live
 * packets. It decodes those files into measurement, status and special records. It also forwards
 * embedded node files to the small- and large-node writers and raises or clears alarm
 * notifications. StartProcess must run first: it restores saved state, registers the connection
 * and loads settings, including up to ten configured node slots. MainProcess is then called again
 * and again; each pass runs a fixed chain of timer-gated steps that share the state packet _ap,
 * the latest status record and the node dictionary. EndProcess writes the base device's and each
 * node's state back to the database.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    using Babilon.Szerver.Providers;
    using TalsaTix.Classes;
    using TalsaTix.Communications;
    using static TalsaTix.Communications.Packets;
    using TalsaTix.DatabaseManager;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Devices.TalsaTixWeatherStationCommon;
    using TalsaTix.Devices.TalsaTixWeatherStationKisNode;
    using TalsaTix.Devices.TalsaTixWeatherStationNagyNode;
    using TalsaTix.Log;
    using TalsaTix.Xml;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Most timed steps keep a "next due" DateTime field and run only once DateTime.Now has passed
    /// it, so calling MainProcess often does not multiply database work.
    /// </summary>
    public class TalsaTixWeatherStationRTKBazisDevice : Device
    {
        #region IDPacket
        /// <summary>
        /// Per-device log table names, built in the constructor from the device's database Id, for
        /// example ESZKOZ_NAPLO_17 for Id 17.
        /// </summary>
        private string _naploTablaNev = null;
        private string _naploTablaNevSpec = null;
        private string _naploTablaNevMeres = null;
        /// <summary>
        /// Set in StartProcess to the last stored log file's Sorszam plus one; _olvasasiFileSorszam
        /// starts equal and later follows the FileIndex of each decoded file.
        /// </summary>
        private uint _adatbazisFileSorszam = 0;
        /// <summary>
        /// Read index published as _ap.ReadIndex; _setSzinkronizalatlanNaplokSzama compares it with
        /// the write index to count pending logs.
        /// </summary>
        private uint _olvasasiFileSorszam = 0;

        /// <summary>
        /// Settings version last loaded; _beallitasLogic reloads the parameters only when the
        /// database reports a different value.
        /// </summary>
        private ushort _beallitasVerzio = 0;
        #endregion IDPacket

        #region Események
        /// <summary>
        /// Keys used to read and write a node's stored error counters among its PC settings,
        /// through _repoBeallitasokPC.
        /// </summary>
        public const string ESZKOZ_HIBA = "ESZKOZ_HIBA";
        public const string ESZKOZ_SZENZOR_HIBA = "ESZKOZ_SZENZOR_HIBA";
        /// <summary>
        /// Notification state by type; its IsGenerated flags make each alarm fire only once until
        /// the matching clear event arrives.
        /// </summary>
        private HibaItemList _hibaItemList = null;
        #endregion Események

        #region Logikák
        /// <summary>
        /// Next due time of the 10 ms display refresh; the other _dt fields below work the same way
        /// for their own steps.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        /// <summary>
        /// Time of the last stored log file, first taken from the base device's own last file in
        /// StartProcess.
        /// </summary>
        private DateTime _dtUtolsoNaploFile;
        #endregion Logikák

        #region Packetek
        private IDExtendedPacket _idExtendedPacket = null;
        private IDPacketNew _idPacket = null;
        private StatusExtendedPacket _statusExtendedPacket = null;

        private TalsaTixWeatherStationRTKBazisParameters _settingsPacket = null;
        private ParametersPC _settingsPacketPC = null;
        /// <summary>
        /// Display data for this device; its Verzio is raised each time the form must pick up a
        /// change.
        /// </summary>
        public DeviceInformation _deviceInformation = null;
        private DBCsatlakozas _dbCsatlakozas = null;
        /// <summary>
        /// State packet shown on the display and saved as bytes in EndProcess; the log, status and
        /// cycle-time steps all update it.
        /// </summary>
        public TalsaTixWeatherStationBazisAllapotPacket _ap = null;

        #endregion Packetek

        #region Parancsok
        /// <summary>
        /// Commands fetched for this device on the last command check.
        /// </summary>
        private List<DBParancs> _listCommands;
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;
        /// <summary>
        /// Last SEND DATA command acted on, kept so the same command Id does not reload the PC
        /// settings twice.
        /// </summary>
        DBParancs _lastSendDataParancs = null;
        #endregion Parancsok

        #region Első start logikák
        private DateTime _dtStatusLogic;
        private DateTime _dtNaploOlvasoLogic;
        /// <summary>
        /// Newest FullStatusPacket record seen so far; _refreshAllapotPacket copies its time and
        /// content into _ap.
        /// </summary>
        private BaseLogPacket _utolsoNaploStatus;
        #endregion Első start logikák

        #region PC Setting
        private uint _datumIdoPontositasPeriodusIdo;
        private uint _pingLogicPeriodusIdo;
        private uint _statuszLekerdezesPeriodusIdo;
        /// <summary>
        /// Filled by Double.TryParse in _calcSettingsPCVariables, so each is 0 when the stored text
        /// does not parse.
        /// </summary>
        private Double _gpsSzelesseg;
        private Double _gpsHosszusag;
        /// <summary>
        /// Gate the light-sensor and station-tilt alarms in _ertesitesRegisztracio; when false,
        /// those events raise nothing.
        /// </summary>
        private Boolean _isFenyerzekeloRiasztas;
        private Boolean _isAllomasDolesRiasztas;
        #endregion PC Setting

        /// <summary>
        /// Node slots keyed 0 to 9, one for each NODE1 to NODE10 PC setting; an empty slot holds a
        /// helper whose DBDevice is null, and every loop skips such slots.
        /// </summary>
        Dictionary<Byte, NodeSzarmaztatottAdatHelper> _dictNodesByIndex;

        private TalsaTixWeatherStationRTKBazisNaploRepository _repoTallaToWeatherStationRTKBazisNaplo;
        private TalsaTixWeatherStationCommonNaploRepository _repoTallaToWeatherStationCommonNaplo;

        #region constructor

        /// <summary>
        /// Only copies identity data and creates empty packets here; repositories and database
        /// state are loaded later in StartProcess.
        /// </summary>
        public TalsaTixWeatherStationRTKBazisDevice(DBDevice device)
        {
            DBDevice = device;
            _naploTablaNev = String.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = String.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            _naploTablaNevMeres = String.Format("ESZKOZ_NAPLO_MERES_{0}", DBDevice.Id);

            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // The device base class uses this as its error threshold.
            MaxErrorCount = 3;
            //kezdeti értékek
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;

            _dtStatusLogic = DateTime.Now;

            _hibaItemList = new HibaItemList();
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();

            _statusExtendedPacket = new StatusExtendedPacket();

            // Starts connected; _eszkozFrisstioLogic clears this when the database record
            // disappears or changes serial number.
            IsConnected = true;

            _dictNodesByIndex = new Dictionary<Byte, NodeSzarmaztatottAdatHelper>();
        }

        #endregion constructor

        #region public

        /// <summary>
        /// The order matters: the repositories are needed by the later loads, and _dbCsatlakozas
        /// must be registered before _calcSettingsPCVariables, because _nodeLekerdezes hands it to
        /// each node helper.
        /// </summary>
        public override void StartProcess()
        {
            _repoTallaToWeatherStationRTKBazisNaplo = new TalsaTixWeatherStationRTKBazisNaploRepository(new RepositoryInfo(_dm));
            _repoTallaToWeatherStationCommonNaplo = new TalsaTixWeatherStationCommonNaploRepository(new RepositoryInfo(_dm));
            //eseményrekordok betöltése
            foreach (HibaItem hi in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                // Copies only the IsGenerated flags for types already in the local list; unknown
                // types from the stored device are ignored.
                if (_hibaItemList.DictHibaItem.ContainsKey(hi.Tipus)) _hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
            }
            //Inicializálás
            _deviceInformation = new DeviceInformation(DBDevice);
            // Display version starts at 2 and is raised on each change to tell the form that new
            // data is present.
            _deviceInformation.Verzio = 2;//Kommunikátorból indul a verzióazonosítás
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);
            //Adatbázisból visszatöltés
            DBNaploFile3 nf = _repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)EszkozRekordId);
            _dtUtolsoNaploFile = nf.FileDatumIdo;
            _adatbazisFileSorszam = (uint)(nf.Sorszam + 1);
            _olvasasiFileSorszam = _adatbazisFileSorszam;
            //Csatlakozás regisztráció
            _dbCsatlakozas = new DBCsatlakozas()
            {
                IP = _pd.LowLevelLayer.Name,
                DTCsatlakozas = DateTimeServer.Instance.DTNow
            };
            // The connection keeps both a DateTime and a MicroDateTime of the same moment;
            // disconnect in EndProcess does the same.
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;
            //Legutolsó napló státusz
            _utolsoNaploStatus = new BaseLogPacket();
            _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
            _utolsoNaploStatus.ILog = _statusExtendedPacket.FullStatusPacket;

            _ap = new TalsaTixWeatherStationBazisAllapotPacket(_statusExtendedPacket.StatusPacket, _statusExtendedPacket.FullStatusPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

            // The saved state is a hex string written by EndProcess; when it decodes, only its
            // timestamp is kept, so a log status must be newer than it to replace the display.
            String allapotBytes = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott állapot: {0}", allapotBytes));
            if (!String.IsNullOrEmpty(allapotBytes))
            {
                try
                {
                    var apb = new TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisAllapotPacket();
                    apb.FromBytes(Packets.GetByteArrayFromHexText(allapotBytes));
                    _utolsoNaploStatus.DTDatumIdo = apb.DTDatumIdo;
                    _utolsoNaploStatus.UDatumIdo = apb.DatumIdo;
                }
                catch (Exception ex)
                {
                    // A state that cannot be decoded is logged and skipped; start-up goes on with
                    // the seeded status time.
                    this.LogException(ex, "StartProcess", String.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }
            (_ap.StatusBasePacket as TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
            _deviceInformation.AllapotPacket = _ap;
            //Paraméterek lekérdezése
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TalsaTixWeatherStationRTKBazisParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _calcSettingsVariables();
            //Adatbázisból PCSettering betöltés
            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            _calcSettingsPCVariables();
            _refreshAllapotPacket();

            // The form receives the display packet only after every load above, so its first view
            // already shows restored state.
            _form.AddDeviceInformation(_dbpwd);
        }


        /// <summary>
        /// One pass of the device loop. _tickcount is taken first so that _ciklusIdoRefreshLogic,
        /// which runs last, measures the whole pass. The log reader runs before the derived-data
        /// steps, so node records written from this pass's files are there when they build.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                _tickcount = Environment.TickCount;
                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _parancsElvegzoLogic();
                _beallitasLogic();
                _beallitasPCLogic();
                _naploOlvasoLogicWithFileId();

                _szarmaztatottAdatGeneralasLogic();
                _szarmaztatottAdatKeszitesOraiLogic();
                _szarmaztatottAdatKeszitesNapiLogic();
                _szarmaztatottAdatKeszitesHaviLogic();
                _szarmaztatottAdatKeszites10PercLogic();
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ce)
            {
                this.LogException(ce, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                this.LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex2)
                {
                    this.LogException(ex2, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
                Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Records the disconnect and restart count whenever those objects exist, but saves the
        /// state packets and error list only when StartProcess has finished, so half-loaded state
        /// is never written over the stored one.
        /// </summary>
        public override void EndProcess()
        {
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }
            if (DBDevice != null)
            {
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                if (isStartProcessFinished)
                {
                    if (_ap != null)
                    {
                        var apbytes = _ap.ToBytes();
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, apbytes);
                        LogInformation(String.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(apbytes)));
                    }
                    // The error list is stored inside the device XML, which is how StartProcess
                    // gets the IsGenerated flags back on the next start.
                    DBDevice.HibaItemList = _hibaItemList;
                    XmlExtendedDocument xmldoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xmldoc.OuterXml);
                    // Each configured node's state packet is saved under the node's own device Id,
                    // so _nodeAllapotLekerdezes can restore it on the next start.
                    foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
                    {
                        if (szah.DBDevice != null)
                        {
                            var apbytes = szah.DeviceInformation.AllapotPacket.ToBytes();
                            _repoEszkoz.EszkozAllapotFrissites(szah.DBDevice.Id, apbytes);
                            LogInformation(String.Format("Adatbázisba írt állapot: EszközId:{0}, {1}", szah.DBDevice.Id, Packets.GetHexStringFromByteArray(apbytes)));
                            szah.DeviceInformation.Verzio++;
                            _form.AddDeviceInformation(szah.DBPWD);
                        }
                    }
                }
                // Raising the version and re-adding the display packet pushes the final state to
                // the form.
                _deviceInformation.Verzio++;
                _form.AddDeviceInformation(_dbpwd);
                foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
                {
                    if (szah.DBDevice != null)
                    {
                        szah.DeviceInformation.Verzio++;
                        _form.AddDeviceInformation(szah.DBPWD);
                    }
                }
            }
        }


        /// <summary>
        /// Drops the references held to packets and display data; the node dictionary is kept as it
        /// is.
        /// </summary>
        public override void DisposeDevice()
        {
            _statusExtendedPacket = null;
            _idExtendedPacket = null;
            _idPacket = null;
            _deviceInformation = null;
            _ap = null;
            _dbCsatlakozas = null;
            _dbpwd = null;
            _settingsPacket = null;
            _packetAsyncParamsVersion = null;
        }


        /// <summary>
        /// Received packets are not handled here; data reaches this class through the log files
        /// read from the database.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
        }
        #endregion public

        #region private

        /// <summary>
        /// Writes the device's sent and received packet counters to the database.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }


        /// <summary>
        /// Runs at most every 10 ms and publishes only the displays flagged as changed: this device
        /// through _isDeviceInformationChanged and each node through its own flag, clearing each
        /// after publishing.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }
                foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
                {
                    if (szah.DBDevice != null)
                    {
                        if (szah.IsDeviceInformationChanged)
                        {
                            szah.DeviceInformation.Verzio++;
                            _form.AddDeviceInformation(szah.DBPWD);
                            szah.IsDeviceInformationChanged = false;
                        }
                    }
                }
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }


        /// <summary>
        /// The refresh flag is cleared only when the device still exists with the same serial
        /// number; in the other two cases it stays set and IsConnected goes false.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice newDBDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (newDBDevice == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                }
                else if (newDBDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, newDBDevice.GyariSzam));
                    IsConnected = false;
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }

        /// <summary>
        /// Runs only when the new-command flag is set. The 200 ms wait comes before the query, and
        /// the flag is cleared right after the query, so a failure later in the loop does not
        /// repeat it.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                try
                {
                    Thread.Sleep(200);
                    _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                    IsUjParancs = false;
                    foreach (DBParancs parancs in _listCommands)
                    {
                        // Only the first command with code 100058 in the list is examined, because
                        // of the break below; its settings reload happens only when its Id differs
                        // from the one last handled.
                        if (parancs.Kod == 100058) //SEND DATA Parancs
                        {
                            if (_lastSendDataParancs == null || _lastSendDataParancs.Id != parancs.Id)
                            {
                                LogDebug(String.Format("Van új SEND DATA Parancs"));
                                _lastSendDataParancs = parancs;
                                _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                                _calcSettingsPCVariables();
                                // Ha van újabb parancs a könnyebb kezelés érdekében a válogatás kimarad.
                            }
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
        }

        /// <summary>
        /// Checked at most every 5 seconds; a new-settings signal with an unchanged version number
        /// clears the flag without reloading.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    LogDebug(String.Format("Van új beállítás"));
                    ushort verzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (verzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = verzio;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TalsaTixWeatherStationRTKBazisParameters;
                        _calcSettingsVariables();
                    }
                    IsUjBeallitas = false;
                }
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Writes the loaded parameters to the log as XML.
        /// </summary>
        private void _calcSettingsVariables()
        {
            LogInformation(String.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
        }

        /// <summary>
        /// Like _beallitasLogic but for PC settings: reloads whenever flagged, with no version
        /// check, and marks the display changed because the node slots may have changed.
        /// </summary>
        private void _beallitasPCLogic()
        {
            try
            {
                if (_dtBeallitasPCLogic < DateTime.Now)
                {
                    if (IsUjBeallitasPC)
                    {
                        LogDebug(String.Format("Van új PC beállítás"));
                        _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                        _calcSettingsPCVariables();
                        IsUjBeallitasPC = false;
                        _isDeviceInformationChanged = true;
                    }
                    _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_beallitasPCLogic", "");
            }
        }

        /// <summary>
        /// Copies the PC settings into fields and rebuilds the ten node slots. Node ids go through
        /// UInt32.Parse, so a non-numeric value throws and leaves the later slots as they were.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            LogInformation(String.Format("PC paraméterek: {0}", _settingsPacketPC.SaveToXmlDocument().OuterXml));
            _datumIdoPontositasPeriodusIdo = _settingsPacketPC.DatumIdoPontositasPeriodusIdo;
            _pingLogicPeriodusIdo = _settingsPacketPC.PingLogicPeriodusIdo;
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
            // Dots are turned into commas before parsing with the current culture; a failed parse
            // leaves the coordinate at 0.
            Double.TryParse(_settingsPacketPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace('.', ','), out _gpsSzelesseg);
            Double.TryParse(_settingsPacketPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace('.', ','), out _gpsHosszusag);
            _isFenyerzekeloRiasztas = _settingsPacketPC.IsFenyerzekeloRiasztas;
            _isAllomasDolesRiasztas = _settingsPacketPC.IsAllomasDolesRiasztas;
            // The post-increment gives NODE1 slot 0 up to NODE10 slot 9.
            Byte index = 0;
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE1].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE2].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE3].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE4].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE5].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE6].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE7].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE8].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE9].Value), index++);
            _checkNode(UInt32.Parse(_settingsPacketPC[ParameterNamePC.NODE10].Value), index++);
        }

        /// <summary>
        /// Keeps one slot in step with a configured id. Id 0 clears the slot. An unseen slot loads
        /// everything, including the node's last log file time. A slot whose device was null or had
        /// another Id reloads the device, state and parameters. A slot with the same Id only
        /// refreshes its parameters. For example, changing NODE3 from 120 to 135 takes the second
        /// path for slot 2.
        /// </summary>
        private void _checkNode(UInt32 id, Byte index)
        {
            if (id == 0)
                _dictNodesByIndex[index] = new NodeSzarmaztatottAdatHelper(0, null, null, null, null, 0, 0, 0);
            else
            {
                if (!_dictNodesByIndex.ContainsKey(index))
                {
                    _nodeLekerdezes(id, index);
                    _nodeAllapotLekerdezes(_dictNodesByIndex[index]);
                    _nodeUtolsoNaploFileLekerdezes(_dictNodesByIndex[index]);
                    _nodeParameterFrissites(_dictNodesByIndex[index]);
                    _nodeParameterPCFrissites(_dictNodesByIndex[index]);
                }
                else
                {
                    if (_dictNodesByIndex[index].DBDevice == null || _dictNodesByIndex[index].DBDevice.Id != id)
                    {
                        _nodeLekerdezes(id, index);
                        _nodeAllapotLekerdezes(_dictNodesByIndex[index]);
                        _nodeParameterFrissites(_dictNodesByIndex[index]);
                        _nodeParameterPCFrissites(_dictNodesByIndex[index]);
                    }
                    else
                    {
                        _nodeParameterFrissites(_dictNodesByIndex[index]);
                        _nodeParameterPCFrissites(_dictNodesByIndex[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a helper for a found node with its stored error counters; Int64.TryParse leaves a
        /// counter at 0 when the setting is missing or not a number. An Id not in the database
        /// gives an empty slot.
        /// </summary>
        private void _nodeLekerdezes(UInt32 id, Byte index)
        {
            DBDevice nodeDevice = _repoEszkoz.EszkozLekerdezes(id);
            if (nodeDevice != null)
            {
                Int64 eszkozHibaPC = 0;
                Int64.TryParse(_repoBeallitasokPC.BeallitasokPCLekerdezes(nodeDevice, ESZKOZ_HIBA), out eszkozHibaPC);
                Int64 eszkozSzenzorHibaPC = 0;
                Int64.TryParse(_repoBeallitasokPC.BeallitasokPCLekerdezes(nodeDevice, ESZKOZ_SZENZOR_HIBA), out eszkozSzenzorHibaPC);
                _dictNodesByIndex[index] = new NodeSzarmaztatottAdatHelper(EszkozRekordId, nodeDevice, _dbCsatlakozas, null, null, 0, eszkozHibaPC, eszkozSzenzorHibaPC);
            }
            else
                _dictNodesByIndex[index] = new NodeSzarmaztatottAdatHelper(0, null, null, null, null, 0, 0, 0);
        }

        /// <summary>
        /// Restores a node's saved state bytes into its display state and stamps this base device's
        /// Id as BazisId; a bad saved value is only logged.
        /// </summary>
        private void _nodeAllapotLekerdezes(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice nodeDevice = szah.DBDevice;
            if (nodeDevice == null) return;
            String allapotBytes = _repoEszkoz.EszkozAllapotLekerdezes(nodeDevice.Id);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott állapot: EszközId: {0}, {1}", nodeDevice.Id, allapotBytes));
            if (!String.IsNullOrEmpty(allapotBytes))
            {
                try
                {
                    var apb = new TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisAllapotPacket();
                    apb.FromBytes(Packets.GetByteArrayFromHexText(allapotBytes));
                    szah.DeviceInformation.AllapotPacket.Refresh(apb);
                    (szah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId = EszkozRekordId;
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_nodeAllapotLekerdezes", String.Format("Eszköz állapot értelmezés"));
                }
            }
        }

        /// <summary>
        /// The node's last stored log file time goes into the helper, where the derived-data steps
        /// read it.
        /// </summary>
        private void _nodeUtolsoNaploFileLekerdezes(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice nodeDevice = szah.DBDevice;
            if (nodeDevice == null) return;
            DBNaploFile3 nf = _repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)nodeDevice.Id);
            _dtUtolsoNaploFile = nf.FileDatumIdo;
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott utolsó napló file DátumIdő: EszközId: {0}, {1}", nodeDevice.Id, nf.FileDatumIdoString));
            szah.DTUtolsoNaploFile = nf.FileDatumIdo;
        }

        /// <summary>
        /// Loads the node's parameters into its helper; empty slots and null helpers are skipped.
        /// </summary>
        private void _nodeParameterFrissites(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice nodeDevice = szah.DBDevice;
            if (nodeDevice == null) return;
            AParameters para = _repoBeallitasok.BeallitasokLekerdezes(nodeDevice);
            szah.Parameters = para;
        }

        /// <summary>
        /// Also pushes the new PC settings into the node's display status.
        /// </summary>
        private void _nodeParameterPCFrissites(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice nodeDevice = szah.DBDevice;
            if (nodeDevice == null) return;
            ParametersPC para = _repoBeallitasokPC.BeallitasokPCLekerdezes(nodeDevice);
            szah.ParametersPC = para;
            (szah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromParametersPC(para);
        }


        /// <summary>
        /// Looks up a node device by its type number and factory serial, as carried in an embedded
        /// node file.
        /// </summary>
        private DBDevice _getNode(UInt16 eszkozTipus, UInt32 gyariSzam)
        {
            return DBEszkozProvider.Instance.GetByEszkozTipusGyariSzam(eszkozTipus, gyariSzam);
        }

        /// <summary>
        /// Each derived-data step passes the node's own timer by ref, so the shared builder decides
        /// and moves each node's next run on its own.
        /// </summary>
        private void _szarmaztatottAdatGeneralasLogic()
        {
            foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    TalsaTixWeatherStationCommon.MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatGeneralasLogic(ref szah.DTSzarmaztatottAdatGeneralasLogic, szah.DBDevice, _dm, szah.DTUtolsoNaploFile);
            }
        }

        private void _szarmaztatottAdatKeszitesOraiLogic()
        {
            foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    TalsaTixWeatherStationCommon.MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesOraiLogic(ref szah.DTSzarmaztatottAdatKeszitesOraiLogic, szah.DBDevice, _dm, szah.DTUtolsoNaploFile);
            }
        }

        private void _szarmaztatottAdatKeszitesNapiLogic()
        {
            foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    TalsaTixWeatherStationCommon.MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesNapiLogic(ref szah.DTSzarmaztatottAdatKeszitesNapiLogic, szah.DBDevice, _dm, szah.DTUtolsoNaploFile);
            }
        }

        private void _szarmaztatottAdatKeszitesHaviLogic()
        {
            foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    TalsaTixWeatherStationCommon.MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesHaviLogic(ref szah.DTSzarmaztatottAdatKeszitesHaviLogic, szah.DBDevice, _dm, szah.DTUtolsoNaploFile);
            }
        }

        /// <summary>
        /// Only a non-null ten-minute record is checked; the sensor error counter is written to the
        /// node's PC settings only when it differs from the cached one, and then the cache is
        /// updated.
        /// </summary>
        private void _szarmaztatottAdatKeszites10PercLogic()
        {
            foreach (NodeSzarmaztatottAdatHelper szah in _dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                {
                    DBMeteorologiaSzarmaztatottAdat10Perc dbmsza = TalsaTixWeatherStationCommon.MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszites10PercLogic(ref szah.DTSzarmaztatottAdatKeszites10PercLogic, szah.DBDevice, _dm, szah.DTUtolsoNaploFile);
                    if (dbmsza != null)
                    {
                        if (szah.EszkozSzenzorHibaPC != dbmsza.HibaPC)
                        {
                            _repoBeallitasokPC.BeallitasPCSet(szah.DBDevice.Id, TalsaTixWeatherStationRTKBazisDevice.ESZKOZ_SZENZOR_HIBA, dbmsza.HibaPC.ToString(), "", true);
                            szah.EszkozSzenzorHibaPC = dbmsza.HibaPC;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every 30 seconds it fetches a batch of unprocessed log files (argument 10) and processes
        /// them in order. An exception from a file stops the batch and is logged here.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            try
            {
                if (_dtNaploOlvasoLogic < DateTime.Now)
                {
                    List<DBNaploFile3> naploFileList = _repoTallaToWeatherStationRTKBazisNaplo.EszkozNaploFileNincsFeldolgozvaLekerdezes(EszkozRekordId, 10);
                    foreach (DBNaploFile3 nf in naploFileList)
                    {
                        // Each file's write index is stored before processing, so after the loop
                        // the last file's index becomes the write index.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = nf.IrasiIndex;
                        _naploFileFeldolgozas(nf);
                    }
                    if (naploFileList.Count > 0)
                    {
                        _setSzinkronizalatlanNaplokSzama();
                        // Within a batch, a status as new as the displayed one also refreshes _ap.
                        if (_utolsoNaploStatus.DTDatumIdo >= _ap.DTDatumIdo)
                        {
                            //Status meghívása
                            _refreshAllapotPacket();
                        }
                        _isDeviceInformationChanged = true;
                    }
                    _dtNaploOlvasoLogic = DateTime.Now.AddSeconds(30);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_naploOlvasoLogicWithFileId", "");
            }
            finally
            {
                _setSzinkronizalatlanNaplokSzama();
                if (_utolsoNaploStatus.DTDatumIdo > _ap.DTDatumIdo)
                {
                    //Status meghívása
                    _refreshAllapotPacket();
                }
                _isDeviceInformationChanged = true;
            }
        }

        /// <summary>
        /// Processes one file inside a database transaction. Every file that gets through is marked
        /// processed, damaged or not. Any exception rolls back, so the processed mark is not
        /// committed, and is thrown again to the caller.
        /// </summary>
        private void _naploFileFeldolgozas(DBNaploFile3 nf)
        {
            try
            {
                _dm.BeginTransaction(true);
                // Only files with Serult 0 are decoded; others go straight to being marked
                // processed.
                if (nf.Serult==0)
                {
                    LogFileWithFileId lfwfi = new LogFileWithFileId();
                    lfwfi.FromBytes(nf.Adat);
                    try
                    {
                        // The read counter moves to the file's own index plus one, for example
                        // FileIndex 57 gives 58.
                        _olvasasiFileSorszam = lfwfi.LogFileHeader.FileIndex + 1;
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = nf.IrasiIndex;
                        lfwfi.FileAdatKibontasWithFileId();
                    }
                    catch (PacketException ex)
                    {
                        this.LogException(ex, "_naploFileFeldolgozas", "");
                        // A file that cannot be unpacked gets Serult 4, so its records are skipped
                        // but it is still marked processed below.
                        nf.Serult = 4;
                    }
                    if (nf.Serult == 0)
                    {
                        foreach (BaseLogPacket blp in lfwfi.BaseLogArray)
                        {
                            if (blp.ILog is FullStatusPacket)
                            {
                                // Keeps the newest full status across all files, compared by
                                // record time.
                                if (blp.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                                {
                                    _utolsoNaploStatus = blp;
                                }
                            }
                            // Log type 0xFA carries a node's file. The node is found by type and
                            // serial, then matched to a configured slot by database Id. Project 71
                            // goes to the small-node writer and 72 to the large-node writer.
                            // Unknown nodes are only logged.
                            if (blp.LogTipus == 0xFA)
                            {
                                try
                                {
                                    LogDebug(String.Format("Fileban File"));
                                    NodeFilePacket nfp = blp.ILog as NodeFilePacket;
                                    DBDevice nodeDevice = _getNode(nfp.ProjectId, nfp.FactoryId);
                                    if (nodeDevice != null)
                                    {
                                        LogDebug(String.Format("Fileban File eszközId: {0}; tipus: {1}; GyáriSzám: {2}", nodeDevice.Id, nodeDevice.EszkozTipus.Nev, nodeDevice.GyariSzam));
                                        NodeSzarmaztatottAdatHelper szah = _getNodeSzarmaztatottAdatHelperById(nodeDevice.Id);
                                        if (szah != null)
                                        {
                                            switch (nfp.ProjectId)
                                            {
                                                case 71:
                                                    TalsaTixWeatherStationKisNodeDevice.NaploFileAdatbazisbaIrasa(_dm, nfp.Buffer, szah);
                                                    break;
                                                case 72:
                                                    TalsaTixWeatherStationNagyNodeDevice.NaploFileAdatbazisbaIrasa(_dm, nfp.Buffer, szah);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else
                                            LogDebug(String.Format("Nem található az eszköz: {0}; tipus: {1}; GyáriSzám: {2}", nodeDevice.Id, nodeDevice.EszkozTipus.Nev, nodeDevice.GyariSzam));
                                    }
                                    else
                                        LogDebug(String.Format("Nem található az eszköz: tipus: {0}; GyáriSzám: {1}", nfp.ProjectId, nfp.FactoryId));
                                }
                                catch (Exception ex)
                                {
                                    this.LogException(ex, "NODE _naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                                }
                            }
                            // Every record, node file records included, also goes through normal
                            // log storage and alarm checks.
                            _naploRegisztracio(blp);
                            _ertesitesRegisztracio(blp);
                        }
                    }
                }
                nf.Feldolgozva = 1;
                nf.FeldolgozasDatumIdo = DateTimeServer.Instance.DTNow;
                _repoTallaToWeatherStationRTKBazisNaplo.EszkozNaploFileFeldolgozva(EszkozRekordId, nf);
                _dm.Commit();
            }
            catch (Exception ex)
            {
                _dm.Rollback();
                this.LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
        }

        /// <summary>
        /// Stores one record by the first interface it matches, tried in the order measurement,
        /// full status, special. It returns the new record Id, or 0 when none matches.
        /// </summary>
        private UInt32 _naploRegisztracio(BaseLogPacket blp)
        {
            UInt32 naploId = 0;
            if (blp.ILog is TalsaTixWeatherStationCommon.IMeasurePacket)
            {
                TalsaTixWeatherStationCommon.DBNaploMeresRekord lr = new TalsaTixWeatherStationCommon.DBNaploMeresRekord(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as TalsaTixWeatherStationCommon.IMeasurePacket);
                _repoTallaToWeatherStationCommonNaplo.MeresRegisztracio(EszkozRekordId, lr);
                naploId = lr.Id;
            }
            else if (blp.ILog is FullStatusPacket)
            {
                TalsaTixWeatherStationCommon.DBNaploRekordNode lr = new TalsaTixWeatherStationCommon.DBNaploRekordNode(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as TalsaTixWeatherStationCommon.IFullStatusPacket);
                _repoTallaToWeatherStationCommonNaplo.NaploRegisztracio(EszkozRekordId, lr);
                naploId = lr.Id;
            }
            else if (blp.ILog is TalsaTixWeatherStationCommon.ISpecPacket)
            {
                TalsaTixWeatherStationCommon.DBNaploRekordSpec lr = new TalsaTixWeatherStationCommon.DBNaploRekordSpec(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as TalsaTixWeatherStationCommon.ISpecPacket);
                _repoTallaToWeatherStationCommonNaplo.NaploSpecRegisztracio(EszkozRekordId, lr);
                naploId = lr.Id;
            }
            // Log type 6 also records a settings change. The version is the first two bytes of the
            // message in machine byte order, and version 65534 marks a packet whose data holds a
            // full parameter set, which is decoded and stored as this device's parameters.
            if (blp.LogTipus == 6) //Beállítás write
            {
                TalsaTixWeatherStationCommon.DebugPacket dp = blp.ILog as TalsaTixWeatherStationCommon.DebugPacket;
                UInt16 beallitasVerzio = System.BitConverter.ToUInt16(dp.Uzenet, 0);
                DBBeallitasValtozas dbbv = new DBBeallitasValtozas();
                dbbv.EszkozId = DBDevice.Id;
                dbbv.EsemenyDatumIdo = blp.DTDatumIdo;
                dbbv.BeallitasVerzio = beallitasVerzio;
                dbbv.AdatString = dp.UzenetString;
                BeallitasValtozasRepository repbv = new BeallitasValtozasRepository(new RepositoryInfo(_dm));
                repbv.BeallitasValtozasRegisztracio(dbbv);
                if (beallitasVerzio == 65534)//Paraméterek
                {
                    TalsaTixWeatherStationRTKBazisParameters fsap = new TalsaTixWeatherStationRTKBazisParameters();
                    fsap.FromBytes(dp.Adat);
                    _repoBeallitasok.BeallitasokSetAll(DBDevice.Id, fsap);
                    _dm.LogInformation(String.Format("Paraméterek: {0}; ", fsap.SaveToXmlDocument().OuterXml));
                }
            }
            return naploId;
        }

        /// <summary>
        /// Turns event records into notifications in pairs: 66 raises 516 and 67 clears it with
        /// 517, and 68 raises 765 and 69 clears it with 766. The IsGenerated flag lets each alarm
        /// fire only once until cleared, and a clear without a raised alarm does nothing. Both
        /// pairs are skipped when their PC setting switch is off.
        /// </summary>
        private void _ertesitesRegisztracio(BaseLogPacket blp)
        {
            switch (blp.LogTipus)
            {
                case 66:
                    if (_isFenyerzekeloRiasztas)
                    {
                        if (!_hibaItemList[516].IsGenerated)
                        {
                            string szoveg = LogType.GetErtesitesUzenet(516, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            // The notification time is the record's time, while the logged text
                            // uses the current server time.
                            _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 516, blp.DTDatumIdo, "", "");
                            _hibaItemList[516].IsGenerated = true;
                            DeviceLogger.AddLog(LogLevel.Information, szoveg);
                        }
                    }
                    break;
                case 67:
                    if (_isFenyerzekeloRiasztas)
                    {
                        if (_hibaItemList[516].IsGenerated)
                        {
                            string szoveg = LogType.GetErtesitesUzenet(517, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 517, blp.DTDatumIdo, "", "");
                            _hibaItemList[516].IsGenerated = false;
                            DeviceLogger.AddLog(LogLevel.Information, szoveg);
                        }
                    }
                    break;
                case 68:
                    if (_isAllomasDolesRiasztas)
                    {
                        if (!_hibaItemList[765].IsGenerated)
                        {
                            string szoveg = LogType.GetErtesitesUzenet(765, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 765, blp.DTDatumIdo, "", "");
                            _hibaItemList[765].IsGenerated = true;
                            DeviceLogger.AddLog(LogLevel.Information, szoveg);
                        }
                    }
                    break;
                case 69:
                    if (_isAllomasDolesRiasztas)
                    {
                        if (_hibaItemList[765].IsGenerated)
                        {
                            string szoveg = LogType.GetErtesitesUzenet(766, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 766, blp.DTDatumIdo, "", "");
                            _hibaItemList[765].IsGenerated = false;
                            DeviceLogger.AddLog(LogLevel.Information, szoveg);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Linear search of the slots by node database Id; it returns null when no slot holds that
        /// device.
        /// </summary>
        private NodeSzarmaztatottAdatHelper _getNodeSzarmaztatottAdatHelperById(uint p)
        {
            NodeSzarmaztatottAdatHelper szah = null;
            foreach (NodeSzarmaztatottAdatHelper s in _dictNodesByIndex.Values)
            {
                if (s.DBDevice != null && s.DBDevice.Id == p)
                {
                    szah = s;
                    break;
                }
            }
            return szah;
        }

        /// <summary>
        /// Every 10 seconds it stores the time elapsed since the current pass began; the UInt16
        /// cast keeps values only up to 65535 ms correct, for example 120 ms.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                _ap.CiklusIdo = (UInt16)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        /// <summary>
        /// Pending logs are write index minus read index, for example 15 - 12 = 3; when the read
        /// index is ahead, as with write 10 and read 12, the count is 0 and never wraps.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            _ap.ReadIndex = _olvasasiFileSorszam;
            _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            if (_ap.WriteIndex >= _ap.ReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Shows the newest status from the logs. The display time is the log record's time, so
        /// comparing it with later statuses decides whether a refresh is needed.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            LogDebug(String.Format("Utolsó napló státusz{0}", (_utolsoNaploStatus.ILog as FullStatusPacket).ToStringAll()));
            _ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.ILog as FullStatusPacket);
            _setSzinkronizalatlanNaplokSzama();
        }


        /// <summary>
        /// Unlike _refreshAllapotPacket, this stamps the state with the current server time and
        /// takes content from the live extended status packet.
        /// </summary>
        private void _refreshAllapotPacketFromStatusz()
        {
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as TalsaTixWeatherStationCommon.TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.FullStatusPacket);
            _isDeviceInformationChanged = true;
        }

        #endregion private
    }
}
