/*
 * Drives one flow-meter device over a packet link for the life of one connection and copies its
 * logs, status and settings into the database. StartProcess identifies the device, runs any
 * pending firmware command, registers the connection, aligns file and record counters, and loads
 * the saved state and settings. MainProcess then runs a fixed sequence of timed steps on every
 * cycle, and EndProcess closes the connection row and saves counters and the final state. The
 * steps share the cached status packet, the next file and record numbers, and a change flag that
 * republishes DeviceInformation to the form. Log files are read one per cycle, parsed into records
 * and stored inside one transaction, while firmware is written in 128-byte chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalsaTix.DatabaseManager;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;
using TalsaTix.Classes;
using Babilon.Szerver;
using TalsaTix.Log;
using System.IO;
using TalsaTix.Xml;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace TalsaTix.Devices.AtfolyasMero
{
    public class AtfolyasMeroDevice : Device, IDevice
    {
        public const byte BASE_ADDRESS = 0xFF;

        /// <summary>
        /// Sequence number the next stored log record gets. It starts at the database's last stored
        /// record plus one, then is overwritten from each file header's RecordIndex as files are
        /// stored.
        /// </summary>
        private uint _rekordSorszam;
        /// <summary>
        /// Device file index to read next. It starts at the database's last stored file plus one
        /// and moves forward as files are stored, skipped or jumped over.
        /// </summary>
        private uint _fileSorszam;
        /// <summary>
        /// FileIndex the device reported at connection time. _sendFileIndexLogic resends the index
        /// once reading has caught up to this value.
        /// </summary>
        private uint _fileSorszamHatar;
        /// <summary>
        /// Set after that single resend, so it happens at most once per connection.
        /// </summary>
        private bool _isFileIndexSended;
        /// <summary>
        /// Settings version held in the database, compared with the device's ParamsVersion to
        /// decide whether settings are pulled or pushed.
        /// </summary>
        private ushort _beallitasVerzio;
        private HibaItemList _hibaItemList;
        /// <summary>
        /// Next due time of each periodic step. All start at construction time, so each step fires
        /// on its first cycle. The status step is the exception, because _calcSettingsPCVariables
        /// pushes it forward during StartProcess.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtStatusLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        private StatusPacket _statusPacket;
        private AtfolyasMeroParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        public AtfolyasMeroAllapotPacket _ap;
        public AtfolyasMeroDisplayStatusBasePacket _sbp;
        private List<DBParancs> _listCommands;
        /// <summary>
        /// Seconds between status polls. It stays 30 until the PC settings supply a value.
        /// </summary>
        private uint _statuszLekerdezesPeriodusIdo;
        private AtfolyasMeroNaploRepository _repoAtfolyasMeroNaplo;
        private AtfolyasMeroTankolasRepository _repoAtfolyasMeroTankolas;
        /// <summary>
        /// Divisor passed to GetHomerseklet when temperature records are stored. It is 1 until the
        /// PC settings replace it.
        /// </summary>
        private uint _homersekletOszto = 1;

        /// <summary>
        /// Only caches identity from the database row and prepares timers and empty packets; no
        /// traffic goes to the device until StartProcess.
        /// </summary>
        public AtfolyasMeroDevice(DBDevice device)
        {
            base.DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;

            EszkozRekordId = DBDevice.Id;

            MaxErrorCount = 3; //Egy sikertelen kommunikáció esetén is decrementálná az érték. -> tehát a hibák felírásánál 3as értékkel tesz (3 sikeres kommunikációnál nullázza csak)

            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;

            _hibaItemList = new HibaItemList();

            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusPacket = new StatusPacket();
            _sbp = new AtfolyasMeroDisplayStatusBasePacket();

            IsConnected = true;
            _statuszLekerdezesPeriodusIdo = 30; //Ha nem jön be a PC beállítás másodpercek száma, ez lesz a default
        }

        public override void StartProcess()
        {
            _repoAtfolyasMeroNaplo = new AtfolyasMeroNaploRepository(new RepositoryInfo(_dm));
            _repoAtfolyasMeroTankolas = new AtfolyasMeroTankolasRepository(new RepositoryInfo(_dm));

            //Regisztráció
            _getID(_idPacket);

            // The extended packet embeds the basic ID reply. After _getIDExtended fills it,
            // _idPacket is taken back from it.
            _idExtendedPacket.IDPacket = _idPacket;
            GyariSzam = _idPacket.GyariSzam;

            // A zero serial in the reply ends the link before any connection row or counter is
            // written.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(String.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, HARDVER: {2}, NÉV: {3}, REKORD_ID: {4}", NAME, GyariSzam, DBDevice.HardverString, DBDevice.Nev, DBDevice.Id));

            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);
            // Copies the stored IsGenerated flag only for error types that the fresh list also
            // contains. EndProcess writes this fresh list back to the device XML, so types missing
            // from it are not carried over.
            foreach (HibaItem item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
            }
            _deviceInformation = new DeviceInformation(DBDevice);
            _deviceInformation.Verzio = 2;
            // _dbpwd wraps _deviceInformation. Each later publish bumps Verzio and passes this
            // same object to the form again.
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            DBEszkozSeged eszkozSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);

            // Counters continue from the database as the last stored number plus one. Example: a
            // last stored file of 41 gives _fileSorszam 42.
            _rekordSorszam = (uint)(eszkozSeged.RekordSorszam + 1);
            _fileSorszam = (uint)eszkozSeged.FileSorszam + 1;
            // The connection row gets the link name and server time now; EndProcess fills in the
            // disconnect time on the same object.
            _dbCsatlakozas = new DBCsatlakozas()
            {
                IP = _pd.LowLevelLayer.Name,
                DTCsatlakozas = DateTimeServer.Instance.DTNow
            };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            foreach (DBParancs parancs in _listCommands)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
                // Firmware commands run before any other exchange. A successful update ends the
                // connection, a device already on that version has the command marked done, and a
                // failure lowers the command's state as in the command logic and throws out of
                // StartProcess.
                if (parancs.Kod == Command.BOOT_LOADER) //Szoftverfrissítés
                {
                    if (BootLoader(parancs.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(parancs, 2);
                        IsConnected = false;
                        return;
                    }
                    else if (_idPacket.SzoftverVerzio == parancs.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(parancs, 2);
                        break;
                    }
                    // The check uses the state before it is lowered. A command already below
                    // ConfigSettings.ParancsAllapotHatar is also deleted.
                    if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                    {
                        _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                        _repoParancs.ParancsTorles(parancs);
                    }
                    else
                        _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                    throw new Exception("Szoftverfrissítés sikertelen!");
                }
            }
            //Bootloaderben van a device
            if ((_idPacket.Build & 0x80000000) != 0)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Az eszköz Boot Loaderben van, ezért resetet küldünk neki"));
                _reset(new DBParancs());
                IsConnected = false;
                return;
            }

            //Kibővített adatok lekérdezése
            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;

            //Statusz lekerdezese
            _getStatus(_statusPacket);

            // _statusPacket.FileIndex changes with every later poll, but this copy keeps the value
            // seen at start for _sendFileIndexLogic.
            _fileSorszamHatar = _statusPacket.FileIndex;

            //FileIndex küldése
            _sendFileIndex(_fileSorszam);

            // The extended ID carries a command-table row id. That command is marked done (state
            // 2) when it exists (Kod above 0) and its state is still below 2.
            DBParancs parancsTmp = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
            if (parancsTmp.Kod > 0 && parancsTmp.Allapot < 2)
                _repoParancs.ParancsAllapot(parancsTmp, 2);

            // Reloaded because the firmware loop and the mark above may have changed command
            // states.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            // A fresh state packet is the fallback. If the hex state saved in the database parses,
            // it replaces the fresh one; a parse error is only logged.
            _ap = new AtfolyasMeroAllapotPacket();
            _sbp = _ap.StatusBasePacket as AtfolyasMeroDisplayStatusBasePacket;

            String allapot = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            if (!String.IsNullOrEmpty(allapot))
            {
                try
                {
                    AtfolyasMeroAllapotPacket ap = new AtfolyasMeroAllapotPacket();
                    ap.FromBytes(Packets.GetByteArrayFromHexText(allapot));
                    _sbp = ap.StatusBasePacket as AtfolyasMeroDisplayStatusBasePacket;
                    this._ap = ap;
                    // Written back so that _ap and _sbp refer to the same status object.
                    this._ap.StatusBasePacket = this._sbp;
                }
                catch (Exception ex)
                {
                    LogException(ex, "StartProcess", String.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }
            _deviceInformation.AllapotPacket = _ap;
            _refreshAllapot();

            // Settings and their version come from the database; _beallitasLogic compares this
            // version with the device's version.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as AtfolyasMeroParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            // Sets the status period and temperature divisor, and moves the first status poll to
            // one period from now.
            _calcSettingsPCVariables();

            _form.AddDeviceInformation(_dbpwd);
        }

        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // Tick at the start of the cycle; _ciklusIdoRefreshLogic measures the cycle time
                // from it.
                _tickcount = Environment.TickCount;

                // The steps run in this fixed order and share one try, so an exception in any step
                // skips every later step for this cycle.
                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _beallitasLogic();
                _parancsElvegzoLogic();
                _beallitasPCLogic();
                _oraFrissitoLogic();
                _statusLogic();
                _naploOlvasoLogicWithFileId();
                _sendFileIndexLogic();
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                IsConnected = false;
            }
            catch (Exception ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex2)
                {
                    LogException(ex2, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
            }
        }

        /// <summary>
        /// Closes the connection row with server time and saves the packet counters, restart count
        /// and current state bytes. The final publish and the device XML, which includes the error
        /// list, are saved only if start-up finished.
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
                _kuldottFogadottCsomagokSzamaFrissitoLogic();
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);
                if (_ap != null) _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                if (isStartProcessFinished)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    DBDevice.HibaItemList = _hibaItemList;
                    XmlExtendedDocument doc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, doc.OuterXml);
                    DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz XML: {0}", doc.OuterXml));
                }
            }
        }

        public override void DisposeDevice()
        {
            _statusPacket = null;
            _idPacket = null;
            _deviceInformation = null;
            _ap = null;
            _dbCsatlakozas = null;
            _dbpwd = null;
            _settingsPacket = null;
        }

        /// <summary>
        /// Counts every received packet. The total reaches the database through
        /// _kuldottFogadottCsomagokSzamaFrissitoLogic at the end of the connection.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
        }

        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Runs at most once a second. Steps only set _isDeviceInformationChanged, and this method
        /// publishes by bumping Verzio and re-adding _dbpwd, so many changes within a second become
        /// one update.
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
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddSeconds(1);
            }
        }

        #region Parancs logika

        private void _parancsElvegzoLogic()
        {
            // The command list is read from the database again only when IsUjParancs is set.
            if (IsUjParancs)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Van új parancs"));
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // A ping goes first whenever commands are waiting. If it fails, the method returns
            // before the list is cleared, so the same commands are tried on the next cycle.
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return;
                }
            }

            // Each command has its own try, so one failing command does not stop the rest of the
            // pass.
            foreach (DBParancs parancs in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
                    if (parancs.Kod == Command.BOOT_LOADER) //Szoftverfrissítés
                    {
                        try
                        {
                            if (!BootLoader(parancs.Parameterek[0]))
                            {
                                IsConnected = false;
                                throw new Exception("Szoftverfrissítés sikertelen!");
                            }
                            // The connection ends after a firmware command whether the write
                            // succeeds or fails.
                            IsConnected = false;
                        }
                        catch (Exception ex)
                        {
                            IsConnected = false;
                            throw ex;
                        }
                    }
                    else if (parancs.Kod == Command.GYARI_ALLAPOT) //Gyari allapotba all
                    {
                        // A marker is stored first, and it advances _rekordSorszam, so the device
                        // receives the counters that follow the marker.
                        _insertJeloloNaploFile();
                        _gyariAllapot(_fileSorszam, _rekordSorszam, parancs);
                        IsConnected = false;
                    }
                    else if (parancs.Kod == Command.RESET) //frissítés esetén kell   
                    {
                        _reset(parancs);
                        IsConnected = false;
                    }
                    else if (parancs.Kod == Command.INICIALIZALAS)
                    {
                        _insertJeloloNaploFile();
                        _inic(_fileSorszam, _rekordSorszam, parancs);
                        // The cached versions are cleared before status is read again after init.
                        // If that read fails, the connection is ended.
                        _statusPacket.ParamsVersion = 0;
                        _statusPacket.StructureVersion = 0;
                        try
                        {
                            _getStatus(_statusPacket);    
                        }
                        catch (Exception ex)
                        {
                            LogException(ex, "_parancsElvegzoLogic", String.Format("Nem sikerült lekérdezni a státuszt inicializálás után!"));
                            IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // The database counter and the in-memory copy are both zeroed, and the
                        // change is published by the next information refresh.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == Command.SET_DATETIME)
                    {
                        _sendDateTime(parancs);
                    }
                    else if (parancs.Kod == Command.SET_SETTINGS_ALL)
                    {
                        AtfolyasMeroParameters settings = new AtfolyasMeroParameters();

                        // The parameters are stored in the database first, which produces a new
                        // version. They are sent to the device only when the version it last
                        // reported differs.
                        settings.FromBytes(parancs.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, settings);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisban levő paraméter verzió: {0}; Státuszban levő paraméter verzió: {1}", _beallitasVerzio, _statusPacket.ParamsVersion));
                        if (_statusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(settings, parancs);
                        }
                    }
                    else
                    {
                        // Codes below 0xFF are sent as the command byte with the stored
                        // parameters. Larger codes are mapped to a byte through Command.GetCommand
                        // by device type. The reply is read as a data array.
                        if (parancs.Kod < 0xFF)
                        {
                            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, parancs);
                        }
                        else //Custom command 
                        {
                            byte kod = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);
                            CallCommand(new BasePacketWithDataArray(kod, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, parancs);
                        }
                    }

                    // State 2 marks success, and a reply text is stored only when the command
                    // produced one.
                    _repoParancs.ParancsAllapot(parancs, 2);
                    if (!String.IsNullOrEmpty(parancs.Valasz))
                        _repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The state drops by MaxErrorCount. Example: state 0 becomes -3; if 0 was
                        // already below ParancsAllapotHatar, the command is deleted as well.
                        if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else _repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // The list is emptied after one pass, failed commands included. Within this connection
            // they are read again only when IsUjParancs is set.
            _listCommands.Clear();
        }
        #endregion
        #region Beállítás

        /// <summary>
        /// Checked every 5 seconds.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Van új beállítás"));
                    // The stored settings are reloaded only when their version has changed.
                    ushort verzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (verzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = verzio;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as AtfolyasMeroParameters;
                    }
                    IsUjBeallitas = false;
                }

                // A ParamsVersion of 0xFFFE from the device makes the server pull the settings
                // from the device. Any other mismatch with the stored version pushes the stored
                // settings to the device.
                if (_statusPacket.ParamsVersion == 0xFFFE)
                {
                    _getSettingsAll();
                }
                else if (_statusPacket.ParamsVersion != _beallitasVerzio)
                {
                    _setSettingsAll(_settingsPacket);
                }
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Reads the settings into the cached packet and stores them, which yields a new database
        /// version. It then writes that version to the device and to the cached status, so both
        /// sides agree and the next check finds no mismatch.
        /// </summary>
        private void _getSettingsAll()
        {
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Stamps the database version into the packet before sending. The cached status version is
        /// then updated so the push is not repeated every 5 seconds; the next status poll replaces
        /// it with the device's own report. The optional parancs ties the exchange to a command
        /// row.
        /// </summary>
        private void _setSettingsAll(AtfolyasMeroParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }


        /// <summary>
        /// Checked every 5 seconds and reloaded only when IsUjBeallitasPC is set.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Van új PC beállítás"));
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;
                }
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Also restarts the status timer from now, so a changed period applies at once instead of
        /// after the old period ends.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
            _homersekletOszto = _settingsPacketPC.HomersekletOszto;
            _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("PC paraméterek: _statuszLekerdezesPeriodusIdo: {0}; _homersekletOszto: {1}", _statuszLekerdezesPeriodusIdo, _homersekletOszto));
        }
        #endregion

        #region Eszköz frissitő logika

        /// <summary>
        /// When the refresh flag is set, the device row is reloaded. A missing row or a changed
        /// serial ends the connection and leaves the flag set; otherwise the flag is cleared.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice device = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (device == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                }
                else if (device.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, device.GyariSzam));
                    IsConnected = false;
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }


        #endregion

        #region Statusz Logika

        /// <summary>
        /// Polls status every _statuszLekerdezesPeriodusIdo seconds and copies the result into the
        /// state packet.
        /// </summary>
        private void _statusLogic()
        {
            if (_dtStatusLogic < DateTime.Now)
            {
                _getStatus(_statusPacket);
                _refreshAllapot();

                _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
            }
        }

        /// <summary>
        /// Fires once per connection, when reading reaches the FileIndex seen at start. Example:
        /// start FileIndex 100 and _fileSorszam 95; after five files _fileSorszam is 100 and the
        /// current index is sent again.
        /// </summary>
        private void _sendFileIndexLogic()
        {
            if (!_isFileIndexSended)
            {
                if (!(_fileSorszam < _fileSorszamHatar))
                {
                    _sendFileIndex(_fileSorszam);
                    _isFileIndexSended = true;
                }
            }
        }

        /// <summary>
        /// Handles at most one log file per cycle, and only while the device's FileIndex is ahead
        /// of _fileSorszam.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            byte[] adat = new byte[0];
            LogFileWithFileId logFile = null;

            if (_fileSorszam < _statusPacket.FileIndex)
            {
                try
                {
                    // The long casts keep the difference signed. Example: FileIndex 1000 and
                    // MaxNaploIndex 200 move a _fileSorszam of 500 up to 800. With FileIndex 150
                    // the limit is -50, so no jump happens, where uint arithmetic would have
                    // wrapped.
                    if (_fileSorszam < (long)_statusPacket.FileIndex - (long)_idExtendedPacket.MaxNaploIndex)
                    {
                        Program.LogDebug(String.Format("A file sorszám kisebb mint az eszközön levő file index és a maximális fileok számának a különbsége filesorszam: {0}; eszköz fileindex: {1}; max file szám: {2}", this._fileSorszam, _statusPacket.FileIndex, _idExtendedPacket.MaxNaploIndex));
                        _fileSorszam = _statusPacket.FileIndex - _idExtendedPacket.MaxNaploIndex;
                    }

                    logFile = _getLogFile(_fileSorszam); //Lekérdezzük és kicsomagoljuk a napló file-t
                    adat = logFile.Adat;

                    // A file the device flags as damaged is routed to the LogException handler
                    // below.
                    if (logFile.Serult == 0x01) //A file sérült?
                        throw new LogException(0x01, LogError.GetLogErrorString(0x01));

                    _naploActionWithFileId(logFile);
                    // The index advances only after the file has been stored, so a file that fails
                    // with a rethrown error is read again on a later cycle.
                    _fileSorszam++;
                }
                catch (PacketException ex)
                {
                    // A file that throws a PacketException is skipped for good rather than
                    // retried on every cycle.
                    _fileSorszam++;
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! FileSorszám: {0}", _fileSorszam));
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));
                }
                catch (LogException ex) //ha exception a fileFejelécen lévő crc hiba miatt, akkor azt is visszaírjuk a fileba!
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! FileSorszám: {0}", _fileSorszam));
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    // A substitute file row keeps the damage code and whatever bytes arrived, with
                    // WriteIndex 0 and the server time, so the gap is visible in the database.
                    LogFileWithFileId logFileCorrupt = new LogFileWithFileId();
                    logFileCorrupt.Serult = ex.Serult;
                    logFileCorrupt.Adat = adat;
                    logFileCorrupt.LogFileHeader.FileIndex = _fileSorszam;
                    logFileCorrupt.LogFileHeader.WriteIndex = 0;
                    logFileCorrupt.LogFileHeader.DateTime = new MicroDateTime(TalsaTix.Classes.DateTimeServer.Instance.DTNow);
                    logFileCorrupt.LogFileHeader.DTDatumIdo = logFileCorrupt.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        _repoAtfolyasMeroNaplo.AtfolyasMeroInsertNaploFileWithFileId(EszkozRekordId, logFileCorrupt);
                        // Status is read again and the index advances, so the damaged file is not
                        // requested again.
                        _getStatus(_statusPacket);
                        _fileSorszam++;
                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception ex2)
                        {
                            LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_naploOlvasoLogic", String.Format("Csomagértelmezési hiba a napló olvasó logikában! FileSorszám: {0}", _fileSorszam));
                        IsConnected = false;
                    }
                }
                catch (DBException ex)
                {
                    LogException(ex, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _fileSorszam));
                    throw ex;
                }
                catch (CommunicationException ex)
                {
                    LogException(ex, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _fileSorszam));
                    throw ex;
                }
                catch (Exception ex)
                {
                    LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _fileSorszam));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }
                finally
                {
                    // Runs on every path, so the state packet and the published information
                    // reflect the current counters even after an error.
                    _refreshAllapot();
                    this._isDeviceInformationChanged = true;
                }
            }
        }

        /// <summary>
        /// Stores one file, its records and the counters in a single transaction.
        /// </summary>
        private void _naploActionWithFileId(LogFileWithFileId logFile)
        {
            // Record numbers come from the file header, not from _rekordSorszam. Example:
            // RecordIndex 50 with three records gives Sorszam 50, 51 and 52, stores 52 as the last
            // record and leaves _rekordSorszam at 53.
            uint rekordSorszam = logFile.LogFileHeader.RecordIndex;
            long rekordId = 0;
            try
            {
                _dm.BeginTransaction(true); //Tranzakció kezdete
                _repoAtfolyasMeroNaplo.AtfolyasMeroInsertNaploFileWithFileId(EszkozRekordId, logFile); //FILE
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, logFile.LogFileHeader.FileIndex);

                // A damaged file is stored as a file row, but its records are not unpacked.
                if (logFile.Serult == 0) //Ha nem sérült a file
                {
                    _fileAdatKibontasWithFileId(logFile);

                    foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                    {
                        baseLog.Sorszam = rekordSorszam++;

                        if (baseLog.LogTipus == 0x01) //Restart
                        {
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                        }

                        List<IDbDataParameter> parameterek = new List<IDbDataParameter>();
                        String sql = _createRekordSqlWithFileId(baseLog, logFile, out parameterek);
                        // The insert returns the new row id, which the refuel generation for types
                        // 0x40 and 0x41 needs.
                        rekordId = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameterek);
                        switch (baseLog.LogTipus)
                        {
                            case 0x40: //Szivattyu BE
                            case 0x41: //Szivattyu KI
                                //Tankolas tabla gereneralas
                                _repoAtfolyasMeroTankolas.AtfolyasMeroTankolasGeneralas(EszkozRekordId, rekordId);
                                break;
                        }
                    }
                }
                //Eszköz tábla frissítése
                if (logFile.BaseLogArray.Length != 0)
                {
                    _repoNaplo.EszkozUtolsoRekordSorszamFrissites(EszkozRekordId, rekordSorszam - 1);
                }
                this._rekordSorszam = rekordSorszam;
                _dm.Commit(); //Tranzakció vége
            }
            catch (Exception ex)
            {
                // The rollback undoes the file row and counter updates. The rethrow lets the
                // reader decide; a LogException from parsing reaches its damaged-file branch.
                _dm.Rollback();
                LogException(ex, "_naploAction", "Hiba a logfile értelmezésekor!");
                throw ex;
            }
        }

        static int PACKETSIZE = 128;
        /// <summary>
        /// Builds a parameterized insert for one record and returns its SQL; the caller passes SQL
        /// and parameters to InsertNaploRekord.
        /// </summary>
        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("insert into {0}(eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id ", naploTablaNev)); //Oszlop nevek
            StringBuilder sb2 = new StringBuilder();
            sb2.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset,  @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID "); //Értékek
            parameters = new List<IDbDataParameter>();
            byte[] bytestring = new byte[0];
            if (baseLog.ILog != null)
                bytestring = baseLog.ILog.Adat;

            // Parameter order matters: index 6 is @par_read_index, which _insertJeloloNaploFile
            // overwrites with -1.
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_eszkoz_id", EszkozRekordId));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_sorszam", baseLog.Sorszam));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(bytestring)));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.StructureId));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));

            // Only LogRecord payloads add the ADAT1 and ADAT2 columns; other records get the eight
            // base columns.
            if (baseLog.ILog is LogRecord)
            {
                LogRecord rekord = baseLog.ILog as LogRecord;

                //Adat 1
                sb.Append(String.Format(", {0}", "ADAT1"));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", "ADAT1"), rekord.Adat1));
                sb2.Append(String.Format(", @par_{0}", "ADAT1"));

                //Adat 2
                sb.Append(String.Format(", {0}", "ADAT2"));
                // For types 0x3F and 0x41, ADAT2 holds the value computed by GetHomerseklet with
                // _homersekletOszto. Other types store the raw Adat2.
                if (baseLog.LogTipus == 0x3F || baseLog.LogTipus == 0x41)
                {
                    DeviceLogger.AddLog(LogLevel.Debug, String.Format("HOMERSEKLET eredeti: {0}, oszto: {1}, eredmény: {2}", rekord.Adat1, _homersekletOszto, rekord.GetHomerseklet(_homersekletOszto)));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", "ADAT2"), rekord.GetHomerseklet(_homersekletOszto)));
                }
                else
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", "ADAT2"), rekord.Adat2));
                sb2.Append(String.Format(", @par_{0}", "ADAT2"));
            }

            // The return-value parameter receives the id produced by the returning clause, and
            // InsertNaploRekord returns that id.
            parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

            sb.Append(")");
            sb2.Append(")");

            // The result has the form insert into table(columns) values (parameters) returning id.
            return String.Format("{0} {1} returning id", sb.ToString(), sb2.ToString());
        }

        private void _fileAdatKibontasWithFileId(LogFileWithFileId logFile)
        {
            try
            {
                // The array length comes from the header's LogFileCount, so exactly that many
                // records are read from RekordData.
                BaseLogPacket[] logsArray = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];
                using (MemoryStream memStream = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader br = new BinaryReader(memStream);
                    int timeOffset = 0;
                    for (int i = 0; i < logsArray.Length; i++)
                    {
                        // The command byte is read and the stream is stepped back one byte, so
                        // ReadFromReader sees the whole record with its first byte.
                        byte command = br.ReadByte();
                        br.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket baseLog = new BaseLogPacket(command, logFile.LogFileHeader.DTDatumIdo, timeOffset);
                        Packets.ReadFromReader(br, baseLog);
                        // Records with command 0x0A add their SecOffset to the running offset,
                        // which every later record in the file receives through the constructor.
                        if (command == 0x0A)
                        {
                            timeOffset += baseLog.SecOffset;
                        }
                        logsArray[i] = baseLog;
                    }
                }
                logFile.BaseLogArray = logsArray;
            }
            catch (DBException ex)
            {
                throw ex;
            }
            catch (LogException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new LogException(0x05, ex.ToString());
            }
        }

        /// <summary>
        /// Writes a marker file and a marker record with type 0xFF and read index -1. The marker
        /// goes before factory reset and init, so the database shows the point where the
        /// device's counters were restarted. It takes the next _rekordSorszam.
        /// </summary>
        private void _insertJeloloNaploFile()
        {
            LogFileWithFileId logFile = new LogFileWithFileId();
            logFile.Serult = 0xff;
            logFile.LogFileHeader.FileIndex = this._fileSorszam;
            logFile.LogFileHeader.DateTime = new MicroDateTime(TalsaTix.Classes.DateTimeServer.Instance.DTNow);
            logFile.LogFileHeader.DTDatumIdo = logFile.LogFileHeader.DateTime.ToDateTime();

            _repoAtfolyasMeroNaplo.AtfolyasMeroInsertJeloloNaploFile(EszkozRekordId, logFile, -1);
            _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, logFile.LogFileHeader.FileIndex);

            //Eszköz tábla frissítése
            _repoNaplo.EszkozUtolsoOlvasasiIndexFrissites(EszkozRekordId, -1);

            //Rekord beszúrás

            BaseLogPacket baseLog = new BaseLogPacket();
            baseLog.LogTipus = 0xff;
            baseLog.DTDatumIdo = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
            // The marker takes the current record number and the post-increment leaves
            // _rekordSorszam one higher; _gyariAllapot and _inic then send that higher value.
            baseLog.Sorszam = _rekordSorszam++;
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            String sql = _createRekordSqlWithFileId(baseLog, logFile, out parameters);
            // Replaces the file's StructureId with -1 in the read_index column of the marker
            // record.
            parameters[6].Value = -1;
            Int64 lastNaploRekordId = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);
            // Stores the marker's row id as the device's last log record id.
            _repoNaplo.EszkozUtolsoNaploRekordIdFrissites(EszkozRekordId, lastNaploRekordId);
        }

        #endregion

        #region Óra pontosítő logika

        /// <summary>
        /// Sends the clock hourly; the first send happens on the first cycle.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                _sendDateTime();
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1); //óránként frissitjük!!
            }
        }

        #endregion

        #region Ping logika

        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                _ping();
                _dtPingLogic = DateTime.Now.AddMinutes(ConfigSettings.PingLogicTimeout);
            }
        }

        #endregion

        #region Cikluidő refresh logika

        /// <summary>
        /// The cycle time is the milliseconds since this cycle began, truncated to ushort. Example:
        /// 70000 ms is stored as 4464. It is refreshed every 10 seconds.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        #endregion

        /// <summary>
        /// Copies status into the state packet with server time and the database file index.
        /// </summary>
        private void _refreshAllapot()
        {
            _ap.RefreshFromStatus(_statusPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            _ap.AdatbazisFileIndex = _fileSorszam;
            // The uint difference wraps when the server is ahead of the device, and the int cast
            // turns it negative. Example: FileIndex 100 and _fileSorszam 103 give 4294967293, then
            // -3, then 0 after Math.Max.
            _ap.SzinkronizalatlanNaplokSzama = Math.Max((int)(_statusPacket.FileIndex - _fileSorszam), 0);
        }

        private LogFileWithFileId _getLogFile(uint fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Naplo logfile lekérdezése. fileSorszam: {0}", fileSorszam));
            LogFileWithFileId logFile = new LogFileWithFileId();

            BasePacketWithData packet = new BasePacketWithData(logFile);
            // The file index goes out as four bytes in BitConverter order. The reply is unpacked
            // straight into logFile.
            CallCommand(new BasePacketWithDataArray(Command.GET_NAPLO_BACKUP, BitConverter.GetBytes(fileSorszam)), packet, Timeout, null);
            return logFile;
        }

        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));

            BasePacket source = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData destination = new BasePacketWithData(settingsPacket);
            // The reply fills the given settings packet in place, and the return value is whether
            // the call succeeded.
            return CallCommand(source, destination, Timeout, null);
        }

        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");

            BasePacketWithData source = new BasePacketWithData(settings);
            source.Address = DeviceAddress;
            source.Command = Command.SET_SETTINGS_ALL;
            BasePacket destination = new BasePacket();
            return CallCommand(source, destination, Timeout, parancs);
        }

        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            // Payload is a zero byte followed by the version in BitConverter order. Example: 258
            // (0x0102) gives 00 02 01 on a little-endian host.
            byte[] data = new byte[3];
            data[0] = 0;
            byte[] verzioBytes = BitConverter.GetBytes(verzio);
            data[1] = verzioBytes[0];
            data[2] = verzioBytes[1];

            BasePacketWithDataArray packet = new BasePacketWithDataArray(Command.SET_SETTING, data);

            CallCommand(packet, new BasePacket(), Timeout, null);
        }

        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");

            // Sends the server's local clock (DateTime.Now), not DateTimeServer time.
            PacketOraPontositoSzerver packet = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData prank = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, packet);
            CallCommand(prank, new BasePacket(), Timeout, parancs);
        }

        private void _sendFileIndex(uint fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("File index küldése: {0}", fileSorszam));
            // The index goes out as four bytes in BitConverter order.
            BasePacketWithDataArray packet = new BasePacketWithDataArray(Command.SEND_FILE_INDEX, DeviceAddress, BitConverter.GetBytes(fileSorszam));
            CallCommand(packet, new BasePacket(), Timeout, null);
        }

        private bool _getID(IDPacketNew idPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData destination = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(Command.ID_NEW), destination, Timeout, null);
        }

        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData destination = new BasePacketWithData(idExtendedPacket);
            // Same command as _getID but with a one-byte payload, and the reply is parsed into the
            // extended packet.
            return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), destination, Timeout, null);
        }

        ///<summary>Statusz csomagot kér le az eszközről</summary>
        private bool _getStatus(StatusPacket statusPacket)
        {
            BasePacketWithData destination = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacket(Command.STATUS), destination, Timeout, null);
        }

        ///<summary>Reseteli az eszközt</summary>
        private void _reset(DBParancs parancs)
        {
            // The reset packet carries the command row id.
            BasePacketWithData prank = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket kurva = new BasePacket();
            CallCommand(prank, kurva, Timeout, parancs);
        }

        private bool _gyariAllapot(uint fileSorszam, uint rekordSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId gyariAllapot = new PacketGyariAllapotWithFileId(parancs.Id, rekordSorszam, fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, rekord Sorszám: {1}, file sorszám: {2}", gyariAllapot.RecordId, gyariAllapot.RecordIndex, gyariAllapot.FileIndex));
            BasePacket kurva = new BasePacket();
            // Waits 15 seconds longer than the normal timeout for the reply.
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gyariAllapot), kurva, this.Timeout + 15000, parancs);
        }

        private void _inic(uint fileSorszam, uint rekordSorszam, DBParancs parancs = null)
        {
            PacketInicWithFileId packet = new PacketInicWithFileId(fileSorszam, rekordSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. Rekord sorszám: {0}, File sorszám: {1}", rekordSorszam, fileSorszam));
            BasePacketWithData prank = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, packet);
            // Waits 12 seconds longer than the normal timeout for the reply.
            CallCommand(prank, new BasePacket(), Timeout + 12000, parancs);
        }

        private bool _ping()
        {
            // Sends a one-byte payload and expects a one-byte reply.
            BasePacketWithDataArray prank = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
            BasePacketWithDataArray kurva = new BasePacketWithDataArray
            {
                Adatok = new byte[1]
            };
            return CallCommand(prank, kurva, Timeout, null);
        }

        /// <summary>
        /// Writes firmware of the given version and returns true only when every chunk is accepted
        /// and the boot command has been sent. It returns false if the versions already match, no
        /// file is found, sync or clear fails, or a write fails.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool ret = false;

                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                    return ret;
                }
                else
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);

                    byte[] data = GetFirmwareData(verzio);

                    if (data == null)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                        return ret;
                    }

                    //A bootloaderbe átmenet megnézzük, hogy van e hexenc kezdő karakter a firmwrae elején!

                    byte[] hexencArray = Packets.GetBytesFromString("HEXENC");
                    // If the data starts with the bytes of HEXENC, the first 16 bytes are cut off
                    // before writing.
                    bool hexencVan = true;
                    for (int i = 0; i < hexencArray.Length; i++)
                    {
                        if (data[i] != hexencArray[i])
                        {
                            hexencVan = false;
                            break;
                        }
                    }

                    if (hexencVan)
                    {
                        byte[] newData = new byte[data.Length - 16];
                        Buffer.BlockCopy(data, 16, newData, 0, newData.Length);
                        data = newData;
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                    }

                    int szinkronProbak = 0;
                    bool isSync = false;

                    // Tries address sync up to five times and gives up without touching flash if
                    // none succeeds.
                    while (szinkronProbak < 5)
                    {
                        if (_pd._AddrSyncLogic(this.DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                        {
                            isSync = true;
                            break;
                        }
                        else
                            szinkronProbak++;
                    }

                    if (!isSync)
                        return false;

                    //Clear
                    bool BootLoaderAlreadyOn = false;
                    if (!BootLoaderAlreadyOn)
                    {
                        BasePacket clearPacket = new BasePacket(Command.FLASH_TORLES);
                        BasePacketWithDataArray clearValaszPacket = new BasePacketWithDataArray();
                        // No reply, or a first reply byte of 0, stops the update before anything
                        // is written.
                        if (!this.CallCommand(clearPacket, clearValaszPacket, Timeout))
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                            return ret;
                        }
                        else if (clearValaszPacket.Adatok[0] == 0x00)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                            return ret;
                        }
                    }

                    // One request object is reused for every chunk; only its Data and FlashAddress
                    // change, and the address starts at 0.
                    FlashWriteRequestPacket fwriteRequest = new FlashWriteRequestPacket(0x00, new byte[PACKETSIZE]);

                    BasePacketWithData fwrite = new BasePacketWithData(fwriteRequest);
                    fwrite.Command = Command.FLASH_IRAS;

                    FlashWriteResponsePacket fwriteresponse = new FlashWriteResponsePacket();
                    BasePacketWithData fwriteBase = new BasePacketWithData(fwriteresponse);

                    int resend = 0;

                    using (MemoryStream mem = new MemoryStream(data))
                    {
                        int myread = mem.Read(fwriteRequest.Data, 0, PACKETSIZE);

                        int bytetombindex = 1;

                        while (myread > 0)
                        {
                            // Each chunk waits up to 10 seconds, and a missing reply ends the
                            // update.
                            if (!CallCommand(fwrite, fwriteBase, 10000))
                            {
                                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", fwrite.PacketID, fwriteRequest.FlashAddress);
                                return ret;
                            }

                            // A refused chunk is sent again unchanged. The counter resets after
                            // each accepted chunk, so the sixth refusal in a row aborts.
                            if (fwriteresponse.IsSuccess == false)
                            {
                                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", fwrite.PacketID, fwriteRequest.FlashAddress, fwriteresponse.IsSuccess);

                                resend++;
                                if (resend > 5)
                                {
                                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                    return ret;
                                }
                            }
                            else
                            {
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", fwrite.PacketID, fwriteRequest.FlashAddress, bytetombindex);
                                resend = 0;
                                fwriteRequest.FlashAddress += (uint)PACKETSIZE;
                                myread = mem.Read(fwriteRequest.Data, 0, PACKETSIZE);
                                // Progress is the share of bytes sent so far. Example: 1280 bytes
                                // and the first accepted chunk give 128 / 1280 * 100 = 10, and the
                                // index then moves to 2.
                                byte holtartunk = (byte)(((((double)bytetombindex++) * PACKETSIZE) / data.Length) * 100);

                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", holtartunk);

                                //Töltési állapot kiírása file-ba
                                try
                                {
                                    // The progress file holds the version, the chunk size and the
                                    // next chunk index on three lines; a write error is only
                                    // logged.
                                    System.IO.File.WriteAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)), new String[] {
                                    verzio.ToString(), PACKETSIZE.ToString(), bytetombindex.ToString()
                                    });
                                }
                                catch (Exception ex)
                                {
                                    this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                                }

                                _deviceInformation.DBDevice.FirmwareDownloadingProgress = holtartunk;
                                _deviceInformation.Verzio++;
                                _form.AddDeviceInformation(_dbpwd);
                            }

                            FileInfo fi;
                            bool isHexEnc;
                            // The firmware lookup runs again after every chunk. If the file can no
                            // longer be found, progress is reset, the progress file is removed and
                            // the update returns false.
                            int v = GetFirmware(verzio, out fi, out isHexEnc);
                            if (v < 0)
                            {
                                _deviceInformation.Verzio++;
                                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                                _form.AddDeviceInformation(_dbpwd);
                                if (System.IO.File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                                {
                                    System.IO.File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                                }
                                return ret;
                            }
                        }
                    }
                    //File törlése!
                    if (System.IO.File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                    {
                        System.IO.File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                    }

                    _deviceInformation.Verzio++;
                    _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                    _form.AddDeviceInformation(_dbpwd);
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                    BasePacketWithDataArray nullApacket = new BasePacketWithDataArray();
                    // The boot command is sent straight through the link without waiting for a
                    // reply.
                    _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes());
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                    ret = true;
                }
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // Runs on every exit, so the progress shown by the next publish is 0.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        private static int IndexOf(byte[] data, byte[] value)
        {
            for (int start = 0; start < data.Length; start++)
            {
                int matched = 0;
                while (start + matched < data.Length && data[start + matched] == value[matched])
                {
                    matched++;
                    if (matched == value.Length) return start;
                }
            }
            return -1;
        }

        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER");
        }

        #region CRC16 számoló metódus

        /// <summary>
        /// Starts from two fixed seed bytes; the first result byte adds every data byte modulo 256,
        /// and the second XORs them. Example: {0x01, 0x02} gives 0xC2 + 3 = 0xC5 and 0xB3 ^ 0x01 ^
        /// 0x02 = 0xB0.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte crcCompLow;
            byte crcCompHigh;
            crcCompHigh = (byte)0xC2;
            crcCompLow = (byte)0xB3;
            foreach (byte message in data)
            {
                crcCompHigh += message;
                crcCompLow ^= message;
            }
            return new byte[] { crcCompHigh, crcCompLow };
        }

        #endregion

        #region Szoftverfrissítő eljárások
        /// <summary>
        /// Takes the second dot-separated part of the file name as the version. Example: a name
        /// like name.12.hex gives 12; names with fewer than three parts, or a part that does not
        /// parse, give 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            String[] strArray = a.Name.Split('.');
            if (strArray.Length < 3)
                return 0;
            int ver = 0;
            int.TryParse(strArray[1], out ver);
            return ver;
        }
        /// <summary>
        /// Searches plain hex files before hexenc files, and the first file whose name version
        /// matches wins. It returns -1 when the folder is missing, holds no files for this device
        /// type, or has no match.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo firmwareDir = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!firmwareDir.Exists) return -1;

            List<FileInfo> firmwareHex = Device.GetHexFirmwareFiles(firmwareDir, DBDevice.EszkozTipus.Id);
            List<FileInfo> firmwareHexEnc = Device.GetHexencFirmwareFiles(firmwareDir, DBDevice.EszkozTipus.Id);

            if (firmwareHex.Count == 0 && firmwareHexEnc.Count == 0) return -1;

            foreach (FileInfo fir in firmwareHex)
            {
                try
                {
                    if (GetFileVersion(fir) == verzio)
                    {
                        fi = fir;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo fir in firmwareHexEnc)
            {
                try
                {
                    if (GetFileVersion(fir) == verzio)
                    {
                        fi = fir;
                        isHexEnc = true;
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

        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return (GetFileVersion(b) - GetFileVersion(a));
        }

        /// <summary>
        /// Firmware files are looked up in a Firmware folder under the program path.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        /// <summary>
        /// The log table name is fixed once for this device type and used by every insert built
        /// here.
        /// </summary>
        private static string naploTablaNev = Parser.GetNaploTablaNev(DBEszkozTipus.ATFOLYAS_MERO.Id, 0);

        /// <summary>
        /// Returns the whole file contents, or null when no matching file exists; BootLoader treats
        /// null as a failed update.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexEnc = false;
            int active = GetFirmware(verzio, out fi, out isHexEnc);
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }

            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            return File.ReadAllBytes(fi.FullName);
        }

        #endregion
    }
}
