/*
 * Runs one connected meteorological device on the server. The constructor copies the address,
 * serial number and record id from the database row. StartProcess logs the connection, builds the
 * DeviceInformation and connection record, loads pending commands and PC settings, and publishes
 * the information to the form. MainProcess runs repeatedly; each pass republishes changed
 * information, rereads the device row when that is flagged, and then executes and clears the
 * command list. EndProcess stamps the disconnect time and republishes once more, and DisposeDevice
 * releases the references. When a pass fails, the error is logged; communication errors also mark
 * the device disconnected, while other errors send a notification email.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using TalsaTix;
using System.Threading;
using TalsaTix.Log;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.CALNETIAMeteorologia
{
    public class CALNETIAMeteorologiaDevice : Device
    {
        #region vars
        /// <summary>
        /// Created in the constructor; not otherwise read in this class.
        /// </summary>
        private HibaItemList _hibaItemList = null;

        /// <summary>
        /// A logika végrehajtásának ideje
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic = DateTime.MinValue;
        /// <summary>
        /// Next time _beallitasPCLogic may run; starting at MinValue makes the first check pass at
        /// once.
        /// </summary>
        private DateTime _dtBeallitasPCLogic = DateTime.MinValue;
        /// <summary>
        /// Loaded in StartProcess and reloaded by _beallitasPCLogic when IsUjBeallitasPC is set.
        /// </summary>
        private ParametersPC _settingsPacketPC = null;

        /// <summary>
        /// Created in StartProcess and wrapped by _dbpwd; its Verzio is raised by one every time it
        /// is republished to the form.
        /// </summary>
        public DeviceInformation _deviceInformation = null;
        private DBCsatlakozas _dbCsatlakozas = null;
        /// <summary>
        /// Pending commands for this device: loaded in StartProcess and again whenever IsUjParancs
        /// is set, then emptied at the end of every execution pass.
        /// </summary>
        private List<DBParancs> _listCommands = null;
        #endregion vars

        /// <summary>
        /// Construtor
        /// </summary>
        public CALNETIAMeteorologiaDevice(DBDevice device)
        {
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // Besides its base meaning, this is the amount subtracted from a command's state when
            // that command fails in _parancsElvegzoLogic.
            MaxErrorCount = 3;

            _hibaItemList = new HibaItemList();

            // The device counts as connected from construction on; the error and refresh paths
            // below set this to false to end the session.
            IsConnected = true;
        }

        #region Methods

        public override void StartProcess()
        {
            Babilon.Szerver.Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, REKORD_ID: {3}", NAME, GyariSzam, DBDevice.Nev, DBDevice.Id));

            _deviceInformation = new DeviceInformation(DBDevice);

            // The first published version is 2; later republications raise it to 3, 4 and so on.
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            // The connection record takes its IP from the low-level layer's name and its time from
            // the server clock, and is linked to the device information so it is published with
            // it.
            _dbCsatlakozas = new DBCsatlakozas { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = this.EszkozRekordId;

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            // Initial command list; _parancsElvegzoLogic refetches only when IsUjParancs is set.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            _calcSettingsPCVariables();

            _form.AddDeviceInformation(_dbpwd);
        }
        public override void MainProcess()
        {
            try
            {
                // The loggers are assigned again on every pass.
                this._pd.DeviceLogger = DeviceLogger;
                this._dm.DatabaseLogger = DeviceLogger;

                _tickcount = Environment.TickCount;

                //device information
                _deviceInformationRefreshLogic();

                //frissíti az eszköz adatait
                _eszkozFrisstioLogic();

                // Runs after the two refresh steps, so a pass that sets IsConnected to false on a
                // device row change still executes the commands already loaded.
                _parancsElvegzoLogic();
            }
            catch (CommunicationException ce)
            {
                // A communication failure ends the session: after a 100 ms pause, IsConnected is
                // set to false.
                this.LogException(ce, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));

                Thread.Sleep(100);

                IsConnected = false;
            }
            catch (Exception ex)
            {
                // Other errors leave IsConnected unchanged. A failure while sending the email is
                // caught and logged so that it does not escape MainProcess.
                this.LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));

                try
                {
                    Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, DBDevice.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, DBDevice.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex1)
                {
                    this.LogException(ex1, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }

                Thread.Sleep(100);
            }
        }
        public override void EndProcess()
        {
            // _dbCsatlakozas is null if StartProcess never ran or DisposeDevice already ran.
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
            }
            if (DBDevice != null)
            {
                // _deviceInformation and _dbpwd are only set in StartProcess, so the final
                // republication depends on it having finished.
                if(isStartProcessFinished)
                {
                    _deviceInformation.Verzio += 1;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        public override void DisposeDevice()
        {
            _deviceInformation = null;
            _dbCsatlakozas = null;
            _dbpwd = null;
        }

        /// <summary>
        /// Only counts the received packet on the in-memory device row;
        /// _kuldottFogadottCsomagokSzamaFrissitoLogic writes the counters to the database.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            this.DBDevice.FogadottCsomagok++;
        }
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Throttled with DateTime.Now to at most one check every 10 ms. When a command or a
        /// settings reload has set _isDeviceInformationChanged, the version is raised and the
        /// information is republished, then the flag is cleared.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio += 1;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }

                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // Each command runs in its own try block, so one failing command does not stop the
            // ones after it.
            foreach (var c in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", c.Kod.ToString("X2"), c.Id));
                    
                    switch (c.Kod)
                    {
                        // No action is taken, but the command is still marked with state 2 after
                        // the switch.
                        case Command.BOOT_LOADER:
                            break;

                        // GYARI_ALLAPOT, RESET and INICIALIZALAS only set IsConnected to false
                        // here; the finally block makes that step run in every case.
                        case Command.GYARI_ALLAPOT:
                            try
                            {
                            }
                            finally
                            {
                                IsConnected = false;
                            }
                            break;

                        case Command.RESET:
                            try
                            {
                            }
                            finally
                            {
                                IsConnected = false;
                            }
                            break;

                        case Command.INICIALIZALAS:
                            try
                            {
                            }
                            finally
                            {
                                IsConnected = false;
                            }
                            break;

                        // Zeroes the restart counter in both the database and the in-memory row,
                        // and flags the information for republication.
                        case Command.UJRAINDULASOK_SZAMANAK_NULLAZASA:
                            _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                            _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                            _isDeviceInformationChanged = true;
                            break;

                        case Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA:
                            _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                            _deviceInformation.DBDevice.KuldottCsomagok = 0;
                            _deviceInformation.DBDevice.FogadottCsomagok = 0;
                            _isDeviceInformationChanged = true;
                            break;

                        default:
                            // These two codes are skipped without sending anything, but they still
                            // get state 2 like any other handled command.
                            if (c.Kod == Command.SET_DATETIME || 
                                    c.Kod == Command.SET_SETTINGS_ALL)
                                break;
                            byte command;
                            // Codes below 255 fit in a byte and are sent as the command byte with
                            // the stored parameters; for example, code 0x20 goes out as command
                            // byte 0x20. Each reply packet starts with empty Adatok.
                            if (c.Kod < 255)
                            {
                                //eszkoz parancsa
                                BasePacketWithDataArray rp = new BasePacketWithDataArray();
                                rp.Adatok = new byte[0];

                                CallCommand(new BasePacketWithDataArray((byte)c.Kod, c.Parameterek), rp, Timeout, c);
                            }
                            else
                            {
                                //vezérlő parancsa
                                command = Command.GetCommand(c.Kod, DBDevice.EszkozTipus.Id);
                                // Codes 100010 and 100012 use the mapped command byte with the
                                // fixed five-byte payloads shown here instead of c.Parameterek.
                                // Every other large code is sent with its stored parameters.
                                if (c.Kod == 100010)
                                {
                                    BasePacketWithDataArray rp = new BasePacketWithDataArray();
                                    rp.Adatok = new byte[0];

                                    CallCommand(new BasePacketWithDataArray(command, new byte[] { 5, 255, 255, 255, 255 }), rp, Timeout, c);
                                } 
                                else if (c.Kod == 100012)
                                {
                                    BasePacketWithDataArray rp = new BasePacketWithDataArray();
                                    rp.Adatok = new byte[0];

                                    CallCommand(new BasePacketWithDataArray(command, new byte[] { 5, 0, 0, 0, 0 }), rp, Timeout, c);
                                }
                                else
                                {
                                    BasePacketWithDataArray rp = new BasePacketWithDataArray();
                                    rp.Adatok = new byte[0];

                                    CallCommand(new BasePacketWithDataArray(command, c.Parameterek), rp, Timeout, c);
                                }
                            }
                            break;
                    }

                    // State 2 is written after any branch that did not throw. The reply is stored
                    // only when it is non-empty.
                    _repoParancs.ParancsAllapot(c, 2);
                    if (!String.IsNullOrEmpty(c.Valasz))
                        _repoParancs.ParancsValasz(c);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // On failure the state is lowered by MaxErrorCount (3); for example, 1
                        // becomes -2. The comparison uses c.Allapot as it was before this write.
                        // Below ParancsAllapotHatar the command is also deleted; otherwise it is
                        // kept.
                        if (c.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(c, (short)(c.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(c);
                        }
                        else
                            _repoParancs.ParancsAllapot(c, (short)(c.Allapot - MaxErrorCount));
                    }
                    catch (Exception intEx)
                    {
                        // A failure while updating the state is logged on its own, and the
                        // original error is still logged after it.
                        this.LogException(intEx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // Because the list is cleared, each fetched command runs only once; later passes have
            // nothing to run until IsUjParancs triggers a refetch.
            _listCommands.Clear();
        }

        /// <summary>
        /// Checks at most once every 5 seconds. A pending PC settings change is reloaded and
        /// recalculated, and the device information is flagged for republication.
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
                    _isDeviceInformationChanged = true;
                }

                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }
        private void _calcSettingsPCVariables()
        {
        }

        private void _eszkozFrisstioLogic()
        {
            // Runs only when IsDBDeviceRefreshed is set. The two disconnecting returns below leave
            // the flag set.
            if (IsDBDeviceRefreshed)
            {
                DBDevice tempDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                // A device row that has been deleted ends the session.
                if (tempDevice == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }

                // A changed serial number also ends the session, because this object was built for
                // the old one.
                if (tempDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, tempDevice.GyariSzam));
                    IsConnected = false;
                    return;
                }

                // The zone is replaced only when the query returns one, so a null result keeps the
                // current zone.
                DBZona tempZona = _repoEszkoz.EszkozZonaLekerdezes(EszkozRekordId);
                if (tempZona != null)
                    this.DBDevice.Zona = tempZona;

                IsDBDeviceRefreshed = false;
            }
        }

        private void _refreshAllapotPacket()
        {
        }

        #endregion Methods
    }
}
