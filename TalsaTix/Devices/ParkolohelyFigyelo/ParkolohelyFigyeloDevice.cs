/*
 * Runs one parking-space monitor as a Device. StartProcess registers the connection, loads pending
 * commands and settings, and builds the state packet. MainProcess is then called repeatedly and
 * runs a fixed sequence of steps, most of them timed, and EndProcess saves the counters, state and
 * XML. Occupancy does not come from the monitor's own traffic: _statusLogic merges the
 * measuring-module statuses that the zone controllers named in the settings have published to
 * _form. _refreshAllapotPacket turns that merged list into occupied and free counts, and
 * _deviceInformationRefreshLogic republishes the device information whenever
 * _isDeviceInformationChanged is set.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Database;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.ZonaVezerlo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using TalsaTix.Devices;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using TalsaTix.Log;
using TalsaTix.Xml;
using Babilon.Szerver;

namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    public class ParkolohelyFigyeloDevice : Device
    {
        /// <summary>
        /// Log table name, resolved once for the whole class from the PARKOLOHELY_FIGYELO device
        /// type id.
        /// </summary>
        static string naploTablaNev = Parser.GetNaploTablaNev(DBEszkozTipus.PARKOLOHELY_FIGYELO.Id);

        #region Members

        /// <summary>
        /// StartProcess sets these two to one past the record and file numbers of a new
        /// DBEszkozSeged; _lastReadIndex takes its read index unchanged.
        /// </summary>
        uint _rekordSorszam;
        uint _fileSorszam;
        ushort _beallitasVerzio;
        int _lastReadIndex;
        HibaItemList _hibaItemList;

        /// <summary>
        /// Each of these fields that a step below reads holds that step's next-due time. The step
        /// runs once DateTime.Now is later than the field and then pushes it forward: 1 s for
        /// device information and status, 5 s for settings, 10 s for cycle time. The constructor
        /// sets them to the construction time, so each step first runs on the first pass after
        /// that.
        /// </summary>
        DateTime _dtDeviceInformationRefreshLogic;
        DateTime _dtBootLoaderLogic;
        DateTime _dtBeallitasLogic;
        DateTime _dtOraFrissitoLogic;
        DateTime _dtPingLogic;
        DateTime _dtCiklusIdoRefreshLogic;
        DateTime _dtNaploLyukLekerdezesLogic;
        /// <summary>
        /// In-memory settings; its zone controller ids and totem column id decide which devices
        /// _statusLogic reads and _refreshUzemenKivul writes, so it must be loaded before either
        /// runs, as StartProcess does.
        /// </summary>
        ParkolohelyFigyeloParameters _settingsPacket;


        /// <summary>
        /// Published to _form through _dbpwd; raising Verzio is how a change is announced.
        /// </summary>
        public DeviceInformation _deviceInformation;
        DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// _ap carries the occupied and free counts, the timestamp and the cycle time; StartProcess
        /// attaches _sbp to it as its StatusBasePacket.
        /// </summary>
        public ParkolohelyFigyeloAllapotPacket _ap;
        public ParkolohelyFigyeloStatusBasePacket _sbp;
        
        /// <summary>
        /// Pending commands for this device, reloaded only when IsUjParancs is set and emptied
        /// after every pass of _parancsElvegzoLogic, so each loaded command is attempted once per
        /// load.
        /// </summary>
        List<DBParancs> _listCommands;
        DateTime _dtStatusLogic;
        /// <summary>
        /// Module statuses merged from all configured zone controllers, keyed by module Id and
        /// rebuilt on every status pass.
        /// </summary>
        Dictionary<uint, MeroModulStatusPacket> _listMM;

        #endregion

        #region Constructors & Finalizer...

        public ParkolohelyFigyeloDevice(DBDevice device)
        {
            DBDevice = device;

            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
                        
            EszkozRekordId = DBDevice.Id;

            // Also the amount by which a failed command's Allapot is lowered in
            // _parancsElvegzoLogic.
            MaxErrorCount = 3;
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtNaploLyukLekerdezesLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _hibaItemList = new HibaItemList();
            
            // Placeholders until StartProcess replaces them with fresh packets that are linked
            // together.
            _ap = new ParkolohelyFigyeloAllapotPacket();
            _sbp = new ParkolohelyFigyeloStatusBasePacket();
            IsConnected = true;

            _listMM = new Dictionary<uint, MeroModulStatusPacket>();
        }

        #endregion

        #region Abstract methods

        public override void StartProcess()
        {
            GyariSzam = DBDevice.GyariSzam;
            Program.LogInformation(String.Format("{0} CSATLAKOZOTT, AZONOSÍTÓ: {1},  NÉV: {2}, REKORD_ID: {3}", NAME, GyariSzam, DBDevice.Nev, DBDevice.Id));

            // Copies only the IsGenerated flag, and only for error types the local list already
            // contains; types found only in DBDevice are ignored.
            foreach (var hi in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(hi.Tipus))
                    _hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
            }

            _deviceInformation = new DeviceInformation(DBDevice) { Verzio = 2 };
            
            _dbpwd = new DisplayBasePacketWithData((byte)DisplayDBCommand.DEVICE_INFORMATION, EszkozRekordId, _deviceInformation);

            var eszkozSeged = new DBEszkozSeged();
            // The counters continue one past the stored values, e.g. a stored RekordSorszam of 41
            // gives 42.
            _rekordSorszam = (uint)(eszkozSeged.RekordSorszam + 1);
            _fileSorszam = (uint)(eszkozSeged.FileSorszam + 1);
            _lastReadIndex = (int)eszkozSeged.OlvasasiIndex;

            // Registers this session with the channel's low-level layer name as IP; EndProcess
            // completes the same record with the disconnect time.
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

            // Fresh packets replace the constructor's; _sbp is attached to _ap and _ap to
            // _deviceInformation, so later changes to either show in the published information.
            _ap = new ParkolohelyFigyeloAllapotPacket();
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            _sbp = new ParkolohelyFigyeloStatusBasePacket();
            _ap.StatusBasePacket = _sbp;
            _deviceInformation.AllapotPacket = _ap;

            // _refreshUzemenKivul and _statusLogic dereference this, so the repository must return
            // a ParkolohelyFigyeloParameters; the as cast gives null for any other type.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ParkolohelyFigyeloParameters;

            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            // Pushes the stored out-of-service flag to the linked devices and then computes the
            // counts; _sbp.MM is still empty here, so both counts start at 0.
            _refreshUzemenKivul();
            _refreshAllapotPacket();           

            _form.AddDeviceInformation(_dbpwd);
        }

        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // Start of this pass; _ciklusIdoRefreshLogic, which runs last, measures the
                // elapsed time from here.
                _tickcount = Environment.TickCount;

                // Order matters: command handling may replace _settingsPacket before _statusLogic
                // reads it, and the cycle time is taken after all other steps.
                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _beallitasLogic();
                _parancsElvegzoLogic();

                _statusLogic();

                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                // Communication errors are only logged. Any other error is also sent by e-mail,
                // and a failure to send is caught and logged so it does not escape MainProcess.
                this.LogException(ex, "MainProcess", $"Hiba a {NAME} Main Processzben");                
            }
            catch (Exception ex)
            {
                this.LogException(ex, "MainProcess", $"Hiba a {NAME} Main Processzben");
                try
                {
                    Program.SendHibaEmail($"{NAME} Main Processz hiba! EszközId: {EszkozRekordId}; gyári szám:{DBDevice.GyariSzam}, Név: {DBDevice.Nev}, Megjegyzés: {DBDevice.Megjegyzes}, szoftververzió: {DBDevice.SzoftverString}; Csatorna: {_pd.Csatorna.Nev}; HIBA: {ex.ToString()}");
                }
                catch (Exception sex)
                {
                    this.LogException(sex, "MainProcess", $"Exception >> Hiba a {NAME} Main Processzben");
                }

            }
        }

        public override void EndProcess()
        {
            // Null when StartProcess did not get as far as registering the connection.
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }
            if (DBDevice != null)
            {                
                // Persists the packet counters, the restart count and the last state bytes.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);
                if (_ap != null)
                    _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
                // The error list and device information are only in place after StartProcess
                // completed, so they are saved and republished only then.
                if (isStartProcessFinished)
                {
                    DBDevice.HibaItemList = _hibaItemList;
                    var xdoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xdoc.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }                
            }
           
        }

        /// <summary>
        /// Releases the packets and the connection record. EndProcess checks _dbCsatlakozas and _ap
        /// for null, so if it runs after this it skips saving them.
        /// </summary>
        public override void DisposeDevice()
        {
            _deviceInformation = null;
            _ap = null;
           _dbCsatlakozas = null;
           _dbpwd = null;
            _settingsPacket = null;
        }

        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            // Only counts packets; EndProcess writes the count to the database.
            DBDevice.FogadottCsomagok++;
        }
        #endregion

        #region Private methods
                
        void _eszkozFrisstioLogic()
        {
            // When the device is gone or its serial number changed, IsDBDeviceRefreshed stays set
            // and IsConnected becomes false; otherwise the flag is cleared after one reload.
            if (IsDBDeviceRefreshed)
            {
                DBDevice newDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (newDevice == null)
                {
                    LogInformation($"Az eszköz már nem szerepel az adatbázisban! eszközId: {EszkozRekordId}");
                    IsConnected = false;
                }
                else if (newDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation($"Az eszköz gyári szám megváltozott! eszközId: Id:{EszkozRekordId} Gyári szám: {newDevice.GyariSzam}");
                    IsConnected = false;
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }

        void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        void _deviceInformationRefreshLogic()
        {
            // At most once a second, a change is announced by raising Verzio and re-adding _dbpwd,
            // which wraps _deviceInformation; several changes inside one second give a single
            // update.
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

        void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Van új parancs");
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // Commands other than SETTINGS_SET have no handling here but are still marked done.
            foreach (var parancs in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Parancs végrehajtása... Parancs kód (hex): {parancs.Kod.ToString("X2")}, Parancs Id: {parancs.Id}");

                    if (parancs.Kod == (byte)ParkolohelyFigyeloProxyCommand.SETTINGS_SET)
                    {
                        // The parameters come from the command bytes and are stored first, so that
                        // the version the repository then reports can be stamped onto the
                        // in-memory copy before out-of-service is propagated.
                        var p = new ParkolohelyFigyeloParameters();                       
                        p.FromBytes(parancs.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, p);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                       _setSettingsAll(p, parancs);
                        _refreshUzemenKivul();
                    }

                    // Reached only if the handling above succeeded; the reply is stored only when
                    // it is not empty.
                    _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);
                    if (!String.IsNullOrEmpty(parancs.Valasz))
                        _repoParancs.ParancsValasz(parancs);
                    
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The check uses Allapot before it is lowered. Example: Allapot 0 is
                        // written as -3, and if 0 is below ParancsAllapotHatar the command is also
                        // deleted; otherwise it stays with the lowered state.
                        if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (Int16)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (Int16)((short)parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception sex)
                    {
                        this.LogException(sex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // Cleared whether or not any command failed; failed commands are seen again only after
            // the next reload.
            _listCommands.Clear();
        }

        void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Van új beállítás");

                    // The flag alone does not reload anything: settings are re-read only when the
                    // stored version differs from _beallitasVerzio, and the flag is cleared either
                    // way.
                    var newVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                    if (newVerzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = newVerzio;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ParkolohelyFigyeloParameters;

                        _refreshUzemenKivul();
                    }

                    IsUjBeallitas = false;
                }
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Reads the settings from the device into _settingsPacket, saves them, and then writes the
        /// version the repository assigns back to the device, so the device and the database carry
        /// the same version number.
        /// </summary>
        void _getSettingsAll()
        {
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
        }

        /// <summary>
        /// Replaces the in-memory settings with p and stamps the current _beallitasVerzio on them,
        /// so callers must refresh _beallitasVerzio first.
        /// </summary>
        void _setSettingsAll(ParkolohelyFigyeloParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
        }               

        /// <summary>
        /// Writes 1 or 0 to every zone controller id in the settings, both as a device parameter
        /// and as a PC parameter. The totem column is written only when its id is above 0. Unlike
        /// in _statusLogic, zone ids are not filtered here.
        /// </summary>
        void _refreshUzemenKivul()
        {
            byte uzemenKivul = _settingsPacket.IsUzemenKivul ? (byte)1 : (byte)0;

            foreach (var id in _settingsPacket.GetAllZonaVezerloId())
            {
                _repoBeallitasok.BeallitasSet(id, ZonaVezerloParameterName.UZEMEN_KIVUL.ToString(), uzemenKivul, ((int)DeviceParameterType.PARKOLOHELY_FIGYELO).ToString(), true);
                _repoBeallitasokPC.BeallitasPCSet(id, ParameterNamePC.PF_UZEMEN_KIVUL.ToString(), uzemenKivul, ((int)PCParameterType.DEFAULT).ToString(), true);
            }

            var totemOszlopId = _settingsPacket.GetTotemOszlopId();
            if (totemOszlopId > 0)
            {
                _repoBeallitasokPC.BeallitasPCSet(totemOszlopId, ParameterNamePC.UZEMEN_KIVUL.ToString(), uzemenKivul, ((int)PCParameterType.TOTEM_OSZLOP).ToString(), true);
                _repoBeallitasokPC.BeallitasPCSet(totemOszlopId, ParameterNamePC.PF_UZEMEN_KIVUL.ToString(), uzemenKivul, ((int)PCParameterType.DEFAULT).ToString(), true);
            }
        }

        void _statusLogic()
        {
            if (_dtStatusLogic < DateTime.Now)
            {                
                // Rebuilt from scratch on each pass, so modules that are no longer reported drop
                // out.
                _listMM.Clear();
                foreach (var id in _settingsPacket.GetAllZonaVezerloId())
                {
                    if (id > 0)
                    {
                        // A zone controller with no published information contributes no modules
                        // but still receives the free count below. The casts below expect a zone
                        // controller entry.
                        if (_form.DictDeviceInformation.ContainsKey(id))
                        {
                            var item = _form.DictDeviceInformation[id];
                            var di = item.Data as DeviceInformation;
                            var ap = di.AllapotPacket as ZonaVezerloAllapotPacket;
                            var sbp = ap.StatusBasePacket as ZonaVezerloStatusBasePacket;
                            foreach (var mm in sbp.MMStatus)
                            {
                                if (mm.Id > 0)
                                {
                                    // A module reported under two zone controllers is kept once,
                                    // with the later one winning, so it is not counted twice.
                                    if (_listMM.ContainsKey(mm.Id))
                                        _listMM[mm.Id] = mm;
                                    else
                                        _listMM.Add(mm.Id, mm);
                                }
                            }
                        }
                        // This is the free count from the previous pass (or from StartProcess),
                        // because _refreshAllapotPacket runs only after the loop.
                        _form.AddZonaVezerloSzabadHelyekSzama(id, _ap.SzabadHelyekSzama);
                    }
                }

                var totemOszlopId = _settingsPacket.GetTotemOszlopId();
                if(totemOszlopId > 0)
                    _form.AddZonaVezerloSzabadHelyekSzama(totemOszlopId, _ap.SzabadHelyekSzama);

                _sbp.MM = new ObservableCollection<MeroModulStatusPacket>(_listMM.Values);
                _sbp.IsUzemenKivul = _settingsPacket.IsUzemenKivul;

                _refreshAllapotPacket();
                _dtStatusLogic = DateTime.Now.AddSeconds(1);
            }
        }

        void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // Milliseconds since the start of this pass; the ushort cast keeps only the low 16
                // bits, e.g. 70000 ms reads as 4464.
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);                
                _isDeviceInformationChanged = true;

                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        void _refreshAllapotPacket()
        {
            ushort foglaltHelyekSzama = 0;
            // Example: 10 modules, 3 of which report IsCar, give 3 occupied and 7 free.
            for (var i = 0; i < _sbp.MM.Count; i++)
            {
                if (_sbp.MM[i].IsCar)
                    foglaltHelyekSzama++;
            }

            _ap.FoglaltHelyekSzama = foglaltHelyekSzama;
            _ap.SzabadHelyekSzama = (ushort)(_sbp.MM.Count - _ap.FoglaltHelyekSzama);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            // The flag makes _deviceInformationRefreshLogic publish the new counts on its next
            // run.
            _isDeviceInformationChanged = true;
        }
        #endregion


        #region Devica calls
        /// <summary>
        /// Sends GET_PARAMETER and passes settingsPacket to CallCommand wrapped as the reply
        /// container; returns CallCommand's result.
        /// </summary>
        bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz beállítások lekerdezese.");
            var bp = new BasePacket((byte)Commands.General.GET_PARAMETER);
            var ppwd = new BasePacketWithData(settingsPacket);
            return CallCommand(bp, ppwd, Timeout);
        }


        /// <summary>
        /// Sends the settings as a SET_PARAMETER packet addressed to this device and expects a
        /// plain BasePacket reply.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz beállítások kuldese.");

            BasePacketWithData ppwd = new BasePacketWithData(settings);
            ppwd.Address = DeviceAddress;
            ppwd.Command = (byte)Commands.General.SET_PARAMETER;

            var bpreply = new BasePacket();

            return CallCommand(ppwd, bpreply, Timeout, parancs);
        }

        void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, $"Eszkoz beállítás verzió beállítása. Verzio: {verzio}");
            // Payload is the subcommand byte followed by the version's two bytes in BitConverter
            // order; on a little-endian host version 258 is sent as 0x02, 0x01.
            var data = new byte[3];
            data[0] = (byte)BeallitasCommand.VERZIO_SET;
            var b = BitConverter.GetBytes(verzio);
            data[1] = b[0];
            data[2] = b[1];
            var bparray = new BasePacketWithDataArray((byte)RSUCommand.BEALLITAS_COMMAND, data);

            CallCommand(bparray, new BasePacket(), Timeout);
        }
        #endregion
    }
}
