/*
 * Runs one connected process-monitor device. StartProcess asks for its ID and disconnects on
 * serial number 0. Otherwise it registers the connection, loads pending commands, the last saved
 * state (stored as hex text) and the settings, including the notification flags and deadline. Each
 * MainProcess call runs time-gated steps: the device-information push, the database-record check,
 * commands, settings synchronization and ping. Incoming 0xE2 packets replace the status and feed
 * _hibaGeneralas. It tracks, per process Id, when a not-running, CPU or memory over-limit
 * condition began, and registers one notification per episode once it lasts hibaFennallasHatarido
 * seconds. EndProcess records the disconnection, the counters and the state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalsaTix.Communications;
using TalsaTix.Classes;
using Babilon.Szerver;
using TalsaTix.Log;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.ProcesszFigyelo
{
    public class ProcesszFigyeloDevice : Device
    {
        public const byte BASE_ADDRESS = 0xFF;

        /// <summary>
        /// Settings version known from the database; compared with _statusPacket.ParamsVersion to
        /// decide whether settings must be pushed to the device.
        /// </summary>
        private UInt16 _beallitasVerzio;

        #region Logic
        /// <summary>
        /// Next due time of the device-information push; advanced by one second after each check.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        /// <summary>
        /// Next due time of the settings synchronization in _beallitasLogic; advanced by five
        /// seconds after each check.
        /// </summary>
        private DateTime _dtBeallitasLogic;
        private DateTime _dtStrukturaLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        #endregion

        #region Adat
        /// <summary>
        /// Filled by the ID command in StartProcess; its GyariSzam decides whether the session
        /// continues.
        /// </summary>
        private IDPacket _idPacket;
        /// <summary>
        /// Only ParamsVersion is used. It is set here after each settings read or write, and the
        /// value 0xFFFE makes _beallitasLogic read settings from the device instead of writing
        /// them.
        /// </summary>
        private StatusPacket _statusPacket;
        private ProcesszFigyeloParameters _settingsPacket;

        /// <summary>
        /// Shared with the form through _dbpwd; its Verzio is incremented each time it is re-sent
        /// after a change.
        /// </summary>
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Persisted as bytes in EndProcess and restored from hex text in StartProcess; stays null
        /// when StartProcess rejects the device.
        /// </summary>
        public ProcesszFigyeloAllapotPacket _ap;
        /// <summary>
        /// Latest status received; its DictProcesszItem is what _hibaGeneralas evaluates.
        /// </summary>
        public ProcesszFigyeloStatusBasePacket _pfsbp;

        /// <summary>
        /// Commands loaded from the database; emptied after every pass of _parancsElvegzoLogic.
        /// </summary>
        private List<DBParancs> _listCommands;
        # endregion

        private byte[] _ping;
        private DateTime _dtPingLogic;
        /// <summary>
        /// Seconds between ping sends.
        /// </summary>
        private int _intervalPingLogic;

        /// <summary>
        /// Notification switches read from the settings in StartProcess and _setSettingsAll; any
        /// setting value above 0 turns one on.
        /// </summary>
        private bool _isErtesitesProcesszNemFut;
        private bool _isErtesitesProcesszCPUHatar;
        private bool _isErtesitesProcesszMemoriaHatar;

        /// <summary>
        /// For each condition, a pair of maps keyed by process Id: the first holds when the
        /// condition was first seen, the second whether its notification has already been
        /// registered for the current episode.
        /// </summary>
        Dictionary<byte, DateTime> _dictNotRunning;
        Dictionary<byte, bool> _dictNotRunningIsHibaGenerated;

        Dictionary<byte, DateTime> _dictCPUHiba;
        Dictionary<byte, bool> _dictCPUHibaIsHibaGenerated;

        Dictionary<byte, DateTime> _dictMemoriaHiba;
        Dictionary<byte, bool> _dictMemoriaHibaIsHibaGenerated;

        /// <summary>
        /// Ennyi idő múlva tekintjük hibának, hogy valami nem fut!   --  másodperc
        /// </summary>
        private UInt32 hibaFennallasHatarido = 120;
        #region Contructor
        /// <summary>  
        /// Ez a konstruktora a ProcesszFigyeloDevice classnak
        /// </summary>
        /// <param name="device">Az eszköz adatbázis rekordja</param>
        public ProcesszFigyeloDevice(DatabaseManager.Entities.DBDevice device)
        {
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // Subtracted from a failed command's Allapot in _parancsElvegzoLogic.
            MaxErrorCount = 3;

            // Every timer starts at construction time, so each time-gated step is already due on
            // the first MainProcess call after that.
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;

            _dtStrukturaLogic = DateTime.Now;

            _dtOraFrissitoLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;

            _idPacket = new IDPacket();
            _statusPacket = new StatusPacket();
            _pfsbp = new ProcesszFigyeloStatusBasePacket();

            IsConnected = true;

            _ping = new byte[3];
            _ping[0] = 0xF0;
            _ping[1] = 0x99;
            _ping[2] = 0x66;
            _dtPingLogic = DateTime.Now;
            _intervalPingLogic = 60;

            _dictNotRunning = new Dictionary<byte, DateTime>();
            _dictNotRunningIsHibaGenerated = new Dictionary<byte, bool>();

            _dictCPUHiba = new Dictionary<byte, DateTime>();
            _dictCPUHibaIsHibaGenerated = new Dictionary<byte, bool>();

            _dictMemoriaHiba = new Dictionary<byte, DateTime>();
            _dictMemoriaHibaIsHibaGenerated = new Dictionary<byte, bool>();

        }
        #endregion

        public override void StartProcess()
        {
            _getID(_idPacket);

            GyariSzam = _idPacket.GyariSzam;
            // A zero serial ends setup here: the device is disconnected, and _ap,
            // _deviceInformation and the connection record stay null.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));

                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));

                _pd.Disconnect();
            }
            else
            {
                Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, HARDVER: {2}, NÉV: {3}", NAME, GyariSzam, DBDevice.HardverString, DBDevice.Nev));
                _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

                // Verzio starts at 2 and is incremented on every later re-send to the form.
                _deviceInformation = new DeviceInformation(DBDevice)
                {
                    Verzio = 0x02
                };

                // The same wrapper object is handed to the form again on every change, so the form
                // sees updates through the shared _deviceInformation.
                _dbpwd = new DisplayBasePacketWithData(0x02, EszkozRekordId, _deviceInformation);

                // Connection record with the low-level layer's name as IP and server time;
                // registered now and closed with a disconnection time in EndProcess.
                _dbCsatlakozas = new DBCsatlakozas
                {
                    IP = _pd.LowLevelLayer.Name,
                    DTCsatlakozas = DateTimeServer.Instance.DTNow
                };
                _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
                _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
                _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
                _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

                // Loaded once here and reloaded only when IsUjParancs is set.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                _ap = new ProcesszFigyeloAllapotPacket();

                string szoveg = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
                // With no saved state, or if parsing fails, _ap keeps its default contents and
                // _pfsbp keeps the constructor's empty packet.
                if (!String.IsNullOrEmpty(szoveg))
                {
                    try
                    {
                        _ap.FromBytes(Communications.Packets.GetByteArrayFromHexText(szoveg));
                        // The as cast yields null if the restored status part is of another type.
                        _pfsbp = _ap.StatusBasePacket as ProcesszFigyeloStatusBasePacket;
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                    }
                }

                _deviceInformation.AllapotPacket = _ap;
                _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ProcesszFigyeloParameters;

                // Same derivation as in _setSettingsAll, so StartProcess and later settings pushes
                // agree on the deadline and the switches.
                hibaFennallasHatarido = (UInt32)((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.HIBA_FENNALLASS_HATARIDO]).GetValue();
                _isErtesitesProcesszNemFut = ((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.PROCESSZ_ERTESITES_NEM_FUT]).GetValue() > 0 ? true : false;
                _isErtesitesProcesszCPUHatar = ((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.PROCESSZ_CPU_HATAR_ERTESITES]).GetValue() > 0 ? true : false;
                _isErtesitesProcesszMemoriaHatar = ((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.PROCESSZ_MEMORIA_HATAR_ERTESITES]).GetValue() > 0 ? true : false;

                // Database version to compare against the version assumed on the device.
                _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                _form.AddDeviceInformation(_dbpwd);
            }
        }

        public override void MainProcess()
        {
            try
            {
                // Loggers are rebound on every pass before any step can log.
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

                _tickcount = Environment.TickCount;

                // The steps run in this order; an exception in one skips the rest of this pass, is
                // logged, and the next call starts again from the first step.
                _deviceInformationRefreshLogic();

                _eszkozFrisstioLogic();
                _parancsElvegzoLogic();
                _beallitasLogic();
                _pingLogic();
            }
            catch (CommunicationException ecs)
            {
                LogException(ecs, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
            }
            catch (Exception ex)
            {
                LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
            }
        }

        public override void EndProcess()
        {
            // Null when StartProcess stopped at a zero serial, so no disconnection is recorded
            // then.
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            if (DBDevice != null)
            {
                // Counters, restart count and state are written before the final form update.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();

                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                // Stored bytes are what StartProcess parses back through GetByteArrayFromHexText
                // on the next connection.
                if (_ap != null)
                    _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                if (isStartProcessFinished)
                {
                    // One last bump and re-send so the form sees the final state of this session.
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        public override void DisposeDevice()
        {
            // Drops the packet and record references; logic methods dereference these fields, so
            // they cannot run after this.
            _statusPacket = null;
            _idPacket = null;
            _deviceInformation = null;
            _ap = null;
            _dbCsatlakozas = null;
            _dbpwd = null;
            _settingsPacket = null;
        }

        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            // Every received packet is counted, even an empty or unrecognised one.
            DBDevice.FogadottCsomagok++;

            if (rp.Packet.Length > 0)
                if (rp.Packet[0] == 0xE2)
                {
                    var data = new ProcesszFigyeloStatusBasePacket();

                    // The wrapper parses the raw packet and fills data with the status part.
                    var packet = new BasePacketWithData(data);
                    packet.FromBytes(rp.Packet);

                    _pfsbp = data;
                    _ap.StatusBasePacket = data;
                    // Stamped with local time; the DatumIdo setter then rederives DTDatumIdo from
                    // the MicroDateTime form.
                    _ap.DTDatumIdo = DateTime.Now;
                    _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

                    // Coalesced: the next once-per-second refresh pushes the change to the form.
                    _isDeviceInformationChanged = true;

                    // Notifications are evaluated only when a status packet arrives, so a deadline
                    // that passes between packets fires on the next packet.
                    _hibaGeneralas();
                }
        }

        #region Eszköz logika
        private void _eszkozFrisstioLogic()
        {
            // Runs only after the database record is flagged as refreshed. If the record is gone
            // or its serial number changed, IsConnected becomes false and the flag stays set, so
            // the check repeats on later passes.
            if (IsDBDeviceRefreshed)
            {
                DBDevice eszkozDB = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (eszkozDB == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }
                if (eszkozDB.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, eszkozDB.GyariSzam));
                    IsConnected = false;
                    return;
                }
                IsDBDeviceRefreshed = false;
            }
        }

        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        private void _deviceInformationRefreshLogic()
        {
            // At most one push per second; for example, three status packets within one second
            // cause a single Verzio increment.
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

        private void _pingLogic()
        {
            // Sends the fixed three-byte ping through the packet interpreter, then schedules the
            // next send _intervalPingLogic seconds later.
            if (_dtPingLogic < DateTime.Now)
            {
                _pd.Send(_pd.PacketInterpreter, _ping, null);
                _dtPingLogic = DateTime.Now.AddSeconds(_intervalPingLogic);
            }
        }

        private void _hibaGeneralas()
        { 
            // Three independent episode trackers run per process: not running, CPU over limit and
            // memory over limit. When a condition turns false or its switch is off, both of its
            // entries are removed, so the next occurrence starts a new episode.
            foreach(ProcesszItem pi in _pfsbp.DictProcesszItem.Values)
            {
                // Example with a 120 s deadline: first seen stopped at time t, an entry is stored
                // with flag false. Packets before t+120 s do nothing. The first packet after that
                // registers one notification and sets the flag. Later packets register nothing
                // until the process runs again.
                if (_isErtesitesProcesszNemFut && !pi.IsRunning)
                {
                    if (_dictNotRunning.ContainsKey(pi.Id))
                    {
                        if (_dictNotRunning[pi.Id].AddSeconds(hibaFennallasHatarido) < DateTime.Now)
                        {
                            // A missing or false flag means this episode has not been notified
                            // yet.
                            if (!_dictNotRunningIsHibaGenerated.ContainsKey(pi.Id) || !_dictNotRunningIsHibaGenerated[pi.Id])
                            {
                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIBA_NEM_FUT, DateTimeServer.Instance.DTNow, string.Format("{0} : A {1} processz nem fut {2} masodperce!", DBDevice.Nev, pi.Nev, hibaFennallasHatarido), "");
                                if (!_dictNotRunningIsHibaGenerated.ContainsKey(pi.Id))
                                    _dictNotRunningIsHibaGenerated.Add(pi.Id, true);
                                else
                                    _dictNotRunningIsHibaGenerated[pi.Id] = true;
                            }
                        }
                    }
                    else
                    {
                        _dictNotRunning.Add(pi.Id, DateTime.Now);
                        if (!_dictNotRunningIsHibaGenerated.ContainsKey(pi.Id))
                            _dictNotRunningIsHibaGenerated.Add(pi.Id, false);
                        else
                            _dictNotRunningIsHibaGenerated[pi.Id] = false;
                    }
                }
                else
                {
                    if (_dictNotRunning.ContainsKey(pi.Id))
                        _dictNotRunning.Remove(pi.Id);
                    if (_dictNotRunningIsHibaGenerated.ContainsKey(pi.Id))
                        _dictNotRunningIsHibaGenerated.Remove(pi.Id);
                }

                // A CPU limit of 0 disables the check for that process, and usage must be strictly
                // above the limit.
                if (pi.CPUHatar > 0 && pi.CPUHasznalat > pi.CPUHatar && _isErtesitesProcesszCPUHatar)
                {
                    if (_dictCPUHiba.ContainsKey(pi.Id))
                    {
                        if (_dictCPUHiba[pi.Id].AddSeconds(hibaFennallasHatarido) < DateTime.Now)
                        {
                            if (!_dictCPUHibaIsHibaGenerated.ContainsKey(pi.Id) || !_dictCPUHibaIsHibaGenerated[pi.Id])
                            {
                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIBA_CPU_HATAR, DateTimeServer.Instance.DTNow, string.Format("{0} : A {1} processz tullepte a megengedett CPU hasznalatot! CPUHasznalat: {2}%", DBDevice.Nev, pi.Nev, pi.CPUHasznalat), "");
                                if (!_dictCPUHibaIsHibaGenerated.ContainsKey(pi.Id))
                                    _dictCPUHibaIsHibaGenerated.Add(pi.Id, true);
                                else
                                    _dictCPUHibaIsHibaGenerated[pi.Id] = true;
                            }
                        }
                    }
                    else
                    {
                        _dictCPUHiba.Add(pi.Id, DateTime.Now);
                        if (!_dictCPUHibaIsHibaGenerated.ContainsKey(pi.Id))
                            _dictCPUHibaIsHibaGenerated.Add(pi.Id, false);
                        else
                            _dictCPUHibaIsHibaGenerated[pi.Id] = false;
                    }
                }else
                {
                    if (_dictCPUHiba.ContainsKey(pi.Id))
                        _dictCPUHiba.Remove(pi.Id);
                    if (_dictCPUHibaIsHibaGenerated.ContainsKey(pi.Id))
                        _dictCPUHibaIsHibaGenerated.Remove(pi.Id);
                }
                // Same episode logic for memory; a limit of 0 disables it, and the message reports
                // usage in MB.
                if (pi.MemoriaHatar > 0 && pi.MemoriaHasznalat > pi.MemoriaHatar && _isErtesitesProcesszMemoriaHatar)
                {
                    if (_dictMemoriaHiba.ContainsKey(pi.Id))
                    {
                        if (_dictMemoriaHiba[pi.Id].AddSeconds(hibaFennallasHatarido) < DateTime.Now)
                        {
                            if (!_dictMemoriaHibaIsHibaGenerated.ContainsKey(pi.Id) || !_dictMemoriaHibaIsHibaGenerated[pi.Id])
                            {
                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIBA_MEMORIA_HATAR, DateTimeServer.Instance.DTNow, string.Format("{0} : A {1} processz tullepte a megengedett memoria hasznalatot! MemoriaHasznalat: {2} MB", DBDevice.Nev, pi.Nev, pi.MemoriaHasznalat), "");
                                if (!_dictMemoriaHibaIsHibaGenerated.ContainsKey(pi.Id))
                                    _dictMemoriaHibaIsHibaGenerated.Add(pi.Id, true);
                                else
                                    _dictMemoriaHibaIsHibaGenerated[pi.Id] = true;
                            }
                        }
                    }
                    else
                    {
                        _dictMemoriaHiba.Add(pi.Id, DateTime.Now);
                        if (!_dictMemoriaHibaIsHibaGenerated.ContainsKey(pi.Id))
                            _dictMemoriaHibaIsHibaGenerated.Add(pi.Id, false);
                        else
                            _dictMemoriaHibaIsHibaGenerated[pi.Id] = false;
                    }
                }
                else
                {
                    if (_dictMemoriaHiba.ContainsKey(pi.Id))
                        _dictMemoriaHiba.Remove(pi.Id);
                    if (_dictMemoriaHibaIsHibaGenerated.ContainsKey(pi.Id))
                        _dictMemoriaHibaIsHibaGenerated.Remove(pi.Id);
                }
            }
        }
        #endregion

        #region Eszköz parancs logika

        private void _parancsElvegzoLogic()
        {
            // The list is reloaded only when new commands are flagged; otherwise it is the list
            // left from StartProcess or the last reload.
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            foreach (DBParancs parancs in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));

                    // These two codes reset counters in the database and in the shared device
                    // information, without contacting the device.
                    if (parancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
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
                        // Parameters are saved to the database first. The device gets them only if
                        // the new database version differs from the version assumed on the device.
                        var ps = new ProcesszFigyeloParameters();
                        ps.FromBytes(parancs.Parameterek);

                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, ps);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                        if (_statusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(ps, parancs);
                        }
                    }
                    else
                    {
                        // Codes below 0xFF are sent as the command byte directly; larger codes are
                        // mapped to a byte for this device type by Command.GetCommand.
                        if (parancs.Kod < 0xFF)
                            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, parancs);
                        else
                        {
                            byte cmd = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);

                            CallCommand(new BasePacketWithDataArray(cmd, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, parancs);
                        }
                    }

                    // Reached only if dispatch did not throw; a stored reply, if any, is saved
                    // with the command.
                    _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);
                    if (!String.IsNullOrEmpty(parancs.Valasz))
                        _repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // On failure the state is written as Allapot minus MaxErrorCount, for
                        // example 5 becomes 2. If the old state is below
                        // ConfigSettings.ParancsAllapotHatar, the command is also deleted.
                        if (parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception e)
                    {

                        // A failure while updating the command's state is logged separately so the
                        // original exception is still logged below.
                        LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // Each loaded command is attempted once; whether it succeeded or failed, it leaves the
            // list and only returns through a reload from the database.
            _listCommands.Clear();
        }
        #endregion

        #region Eszköz beállítás logika

        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                // The settings object is reloaded only if the database version really changed
                // since the last load.
                if (IsUjBeallitas)
                {
                    var bv = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (bv != _beallitasVerzio)
                    {
                        _beallitasVerzio = bv;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ProcesszFigyeloParameters;
                    }
                    IsUjBeallitas = false;
                }

                // The device's settings are read and stored rather than overwritten; otherwise any
                // version mismatch pushes the local settings.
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

        private void _getSettingsAll()
        {
            // Fills _settingsPacket in place from the device. Storing it yields a new database
            // version, which is written to the device and recorded locally so the next pass sees
            // matching versions.
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(this.EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        private void _setSettingsAll(ProcesszFigyeloParameters p, DBParancs parancs = null)
        {
            // The thresholds and switches are rederived because the pushed settings replace the
            // ones read at StartProcess.
            _settingsPacket = p;

            hibaFennallasHatarido = (UInt32)((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.HIBA_FENNALLASS_HATARIDO]).GetValue();
            _isErtesitesProcesszNemFut = ((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.PROCESSZ_ERTESITES_NEM_FUT]).GetValue() > 0 ? true : false;
            _isErtesitesProcesszCPUHatar = ((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.PROCESSZ_CPU_HATAR_ERTESITES]).GetValue() > 0 ? true : false;
            _isErtesitesProcesszMemoriaHatar = ((ParameterNumber)_settingsPacket[ProcesszFigyeloParameterName.PROCESSZ_MEMORIA_HATAR_ERTESITES]).GetValue() > 0 ? true : false;

            // The outgoing settings are stamped with the database version, and the same version is
            // recorded as the device's, which stops the periodic re-push.
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }
        #endregion

        #region Eszköz commandok

        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese."));

            BasePacket request = new BasePacket(Command.GET_SETTINGS_ALL);
            // The response wrapper parses the reply into settingsPacket, so the caller's object is
            // filled in place.
            var response = new BasePacketWithData(settingsPacket);
            return CallCommand(request, response, Timeout, null);
        }

        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");

            // The wrapper carries the settings as payload; address and command are set explicitly
            // before sending.
            var request = new BasePacketWithData(settings);
            request.Address = this.DeviceAddress;
            request.Command = Command.SET_SETTINGS_ALL;

            BasePacket response = new BasePacket();

            return CallCommand(request, response, Timeout, parancs);
        }

        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            // Payload of three bytes: 0x00, then the version in BitConverter byte order; on a
            // little-endian machine 0x0102 gives 0x00, 0x02, 0x01.
            byte[] data = new byte[3];

            data[0] = 0x00;
            byte[] versionbytes = BitConverter.GetBytes(verzio);
            data[1] = versionbytes[0];
            data[2] = versionbytes[1];

            BasePacketWithDataArray request = new BasePacketWithDataArray(Command.SET_SETTING, data);

            CallCommand(request, new BasePacket(), Timeout, null);
        }

        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");

            // The device clock is set from the server's current UTC time.
            var pots = new PacketOraPontositoSzerver(DateTime.UtcNow);

            var request = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, pots);
            CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        private bool _getID(IDPacket idPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszköz azonositó lekérdezése."));

            // The reply is parsed into idPacket, which StartProcess reads right after.
            var response = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(Command.ID), response, Timeout, null);
        }
        #endregion
    }
}
