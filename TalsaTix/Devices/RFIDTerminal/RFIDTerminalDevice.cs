/*
 * Drives one RFID terminal over a packet link, from connect to disconnect. StartProcess reads the
 * terminal's extended ID and either drops a terminal that reports serial 0 or records the
 * connection. It then runs a queued firmware update, restores the saved state, loads both settings
 * sets and sends the menu data. MainProcess calls a fixed series of logic steps; most are gated by
 * their own timer field and share cached copies of the terminal's settings, table versions and log
 * write index. Log files are pulled by sequence number and stored in one transaction, and
 * EndProcess closes the connection record and saves counters and state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalsaTix.Communications;
using TalsaTix.Log;
using TalsaTix.GlobalConstants;

using System.IO;
using System.Threading;
using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Data;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class RFIDTerminalDevice : Device, IDevice
    {
        /// <summary>
        /// The firmware is written to flash in chunks of this many bytes, and the flash address
        /// advances by the same amount.
        /// </summary>
        static int PACKETSIZE = 192;

        /// <summary>
        /// Firmware images are searched for in a Firmware folder under the program path. When the
        /// folder does not exist, GetFirmware returns -1 and no update is attempted.
        /// </summary>
        static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        /// <summary>
        /// Full status log records are inserted into _naploTablaNev. All other log records and the
        /// unknown-card rows go into _naploTablaNevSpec. Both names are fixed in the constructor
        /// from the device record id.
        /// </summary>
        private string _naploTablaNev;
        private string _naploTablaNevSpec;

        /// <summary>
        /// _olvasasiFileSorszam is the next log file to request from the terminal.
        /// _adatbazisFileSorszam is set equal to it after each stored file, and it is the file
        /// sequence number sent with the factory reset and init commands.
        /// </summary>
        private uint _adatbazisFileSorszam;
        private uint _olvasasiFileSorszam;

        /// <summary>
        /// Caches the database settings version. _beallitasLogic compares it with the ParamsVersion
        /// cached from the terminal to decide whether settings must be pushed down or read up.
        /// </summary>
        private ushort _beallitasVerzio;

        #region Hiba, Pont, Rele váltás Logika
        /// <summary>
        /// StartProcess copies the IsGenerated flag from the device's stored list into this list
        /// for types it already contains. EndProcess assigns the list back to DBDevice before the
        /// device XML is saved, so the flags carry over between connections.
        /// </summary>
        private HibaItemList _hibaItemList;
        #endregion

        #region Timeouts and timers

        /// <summary>
        /// Each timer holds the earliest moment its step may run again. A step runs when its timer
        /// is earlier than DateTime.Now and then moves the timer forward by its own interval.
        /// Because all of them start at construction time, the timed steps are due on the first
        /// MainProcess pass.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtKartyaCsoportTablaLogic;
        private DateTime _dtKartyaTablaLogic;
        private DateTime _dtIndexTablaLogic;
        private DateTime _dtEszkozAllapotFrissitesAdatbazisbaLogic;

        #endregion

        #region Packets

        /// <summary>
        /// The ID and status replies are parsed into these packet objects in place. _idPacket is
        /// replaced in StartProcess by the ID packet inside the extended ID reply, so its serial
        /// number and versions come from the terminal.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        private StatusExtendedPacket _statusExtendedPacket;
        /// <summary>
        /// _settingsPacket holds the terminal parameters kept in the database. _settingsPacketPC
        /// holds the PC-side values that set the status period, the log time source, and the menu
        /// texts and slots sent by _sendDatas.
        /// </summary>
        private RFIDTerminalParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;        
        /// <summary>
        /// The UI copy of this device. Code that wants the display redrawn increments Verzio and
        /// passes _dbpwd to the form, either directly or through the _isDeviceInformationChanged
        /// flag.
        /// </summary>
        public DeviceInformation _deviceInformation;
        
        /// <summary>
        /// Registered in StartProcess after a non-zero serial number and closed in EndProcess. It
        /// stays null when start-up stops at the serial check, and EndProcess tests for that.
        /// </summary>
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Aggregated terminal state shown in the UI and saved to the database as bytes. It is
        /// rebuilt in StartProcess from the saved bytes and then overlaid with the current status
        /// reply.
        /// </summary>
        public RFIDTerminalAllapotPacket _ap;

        /// <summary>
        /// Status polling period in milliseconds, copied from the PC settings by
        /// _calcSettingsPCVariables. It stays 0 until those settings are loaded, and at 0
        /// _statusLogic does nothing.
        /// </summary>
        private uint _statuszLekerdezesPeriodusIdo = 0;

        /// <summary>
        /// Commands queued for this device in the database. The list is loaded in StartProcess and
        /// reloaded by _parancsElvegzoLogic only when IsUjParancs is set.
        /// </summary>
        private List<DBParancs> _listCommands;
        /// <summary>
        /// When set, _asyncParameterVerzioValaszLogic answers it, copies its Verzio into the cached
        /// status and clears it, so each notice is answered once.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        #endregion

        #region Logics

        /// <summary>
        /// Next time the extended status may be polled. The interval comes from
        /// _statuszLekerdezesPeriodusIdo.
        /// </summary>
        private DateTime _dtStatusLogic;

        #endregion

        #region Settings packet PC values

        /// <summary>
        /// Copied into the header of every log file object before the file is parsed.
        /// _calcSettingsPCVariables sets it from NaploIdoForras.
        /// </summary>
        private bool _isNaploIdoSzerver = false;

        #endregion

        /// <summary>
        /// Built in StartProcess on _dm. It inserts the rows for both intact and damaged log files.
        /// </summary>
        RFIDTerminalNaploRepository _repoRFIDTermionalNaplo;

        /// <summary>
        /// Stores the device record and sets up identity fields, timers and empty packet objects.
        /// Nothing is sent to the terminal here; the first exchange happens in StartProcess.
        /// </summary>
        public RFIDTerminalDevice(DBDevice device)
        {
            DBDevice = device;

            // The log tables are per device. For example, device 7 uses ESZKOZ_NAPLO_7 and
            // ESZKOZ_NAPLO_SPEC_7.
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);

            // Address and serial number come from the database record. StartProcess later
            // overwrites GyariSzam with the serial number the terminal reports.
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            
            EszkozRekordId = DBDevice.Id;
            // Each failed command lowers its state by this amount.
            MaxErrorCount = 3; 

            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtKartyaCsoportTablaLogic = DateTime.Now;
            _dtKartyaTablaLogic = DateTime.Now;
            _dtIndexTablaLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _dtEszkozAllapotFrissitesAdatbazisbaLogic = DateTime.Now;

            // The packet objects exist before StartProcess so that its ID and status replies can
            // be parsed straight into them.
            _hibaItemList = new HibaItemList();
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();

            IsConnected = true;
        }

        /// <summary>
        /// Writes the firmware image of the given version to the terminal and returns true only
        /// after every chunk was accepted and the final bootloader command was sent. It returns
        /// false without writing when the terminal already runs that version, when the image is
        /// missing, or when sync, flash clear or a write fails. Exceptions are logged and rethrown.
        /// StartProcess and _parancsElvegzoLogic react differently to a false result.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            bool result = false;
            try
            {
                // The version checked is the one from the last ID reply. When it already matches,
                // false is returned, and the next check in StartProcess then marks the command
                // done.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information,
                        " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                    return result;
                }

                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information,
                    " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);

                // The bytes returned still include a HEXENC header if there is one. The header is
                // detected and removed just below.
                byte[] firmware = GetFirmwareData(verzio);
                if (firmware == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                        "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return result;
                }

                byte[] hexEncFejlec = Packets.GetBytesFromString("HEXENC");
                bool isHexEnc = true;
                // The prefix check reads the first six bytes of the image, so the image must be at
                // least that long.
                for (int x = 0; x < hexEncFejlec.Length; x++)
                {
                    if (firmware[x] != hexEncFejlec[x])
                    {
                        isHexEnc = false;
                        break;
                    }
                }

                if (isHexEnc)
                {
                    // A HEXENC image carries a 16-byte header that must not be written to flash.
                    // The header is recognised by its first six bytes and removed before anything
                    // is sent.
                    byte[] levagott = new byte[firmware.Length - 16];
                    // For example, a 10016-byte HEXENC file becomes a 10000-byte image, which is
                    // written as 52 chunks of 192 bytes and one chunk of 16.
                    Buffer.BlockCopy(firmware, 16, levagott, 0, levagott.Length);
                    firmware = levagott;
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                        "A firmware elejerol a hexenc levagva!");
                }

                int szinkronProbak = 0;
                bool isSzinkronizalt = false;
                // Address sync is tried up to 5 times. The update does not start unless one
                // attempt succeeds.
                while (szinkronProbak < 5)
                {
                    // Each attempt passes the device address, the device type id and the serial
                    // number from the database. Every false result counts as one attempt, and
                    // attempts follow each other with no delay.
                    if (!_pd._AddrSyncLogic(DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                        szinkronProbak++;
                    else
                    {
                        isSzinkronizalt = true;
                        break;
                    }
                }
                if (!isSzinkronizalt) return false;

                BasePacket clearTxPacket = new BasePacket((byte)PacketType.PT_FLASH_CLEAR);
                BasePacketWithDataArray clearRxPacket = new BasePacketWithDataArray();
                // The flash must be cleared before the first write. If there is no reply, or the
                // first reply byte is 0, nothing is written.
                if (!CallCommand(clearTxPacket, clearRxPacket, Timeout))
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                        "Clear parancsra nem érkezett válasz.");
                    return result;
                }
                if (clearRxPacket.Adatok[0] == 0)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                        "Clear parancs végrehajtása sikertelen volt.");
                    return result;
                }

                // One request and one response object are reused for the whole image. Each read
                // overwrites Data in place, and a final short chunk leaves the earlier bytes of
                // the previous chunk in the buffer tail.
                FlashWriteRequestPacket flashWriteRequest = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                BasePacketWithData txPacket = new BasePacketWithData(flashWriteRequest);
                txPacket.Command = (byte)PacketType.PT_FLASH_WRITE;
                FlashWriteResponsePacket flashWriteResponse = new FlashWriteResponsePacket();
                BasePacketWithData rxPacket = new BasePacketWithData(flashWriteResponse);
                int hibaSzamlalo = 0;

                // The progress file is named after the serial number from the ID reply and kept in
                // the bootloader folder. It is deleted when the update completes or when the image
                // file disappears.
                string bootLoaderFile = Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam));

                using (MemoryStream ms = new MemoryStream(firmware))
                {
                    // olvasott is the byte count of the current chunk. The first chunk is read
                    // before the loop, and the loop ends when the read that follows a successful
                    // write returns 0 at the end of the image.
                    int olvasott = ms.Read(flashWriteRequest.Data, 0, PACKETSIZE);
                    int csomagSorszam = 1;
                    while (olvasott > 0)
                    {
                        // A chunk write passes 10000 as its timeout instead of Timeout. A missing
                        // reply ends the update at once, while a reply that reports failure
                        // resends the same chunk.
                        if (!CallCommand(txPacket, rxPacket, 10000))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", txPacket.PacketID, flashWriteRequest.FlashAddress);
                            return result;
                        }

                        if (!flashWriteResponse.IsSuccess)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", txPacket.PacketID, flashWriteRequest.FlashAddress, flashWriteResponse.IsSuccess);
                            hibaSzamlalo++;
                            // More than 5 failed writes in a row abort the update. The counter is
                            // reset after every successful write, so the errors must be
                            // consecutive.
                            if (hibaSzamlalo > 5)
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error,
                                    "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return result;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug,
                                "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", txPacket.PacketID, flashWriteRequest.FlashAddress, csomagSorszam);
                            hibaSzamlalo = 0;
                            // The flash address and the next chunk advance only on a success.
                            // After a failed write, the same data is sent again to the same
                            // address.
                            flashWriteRequest.FlashAddress += (uint)PACKETSIZE;
                            olvasott = ms.Read(flashWriteRequest.Data, 0, PACKETSIZE);
                            // The progress percentage uses the packet number before it is
                            // incremented. For example, with a 19200-byte image, packet 50 gives
                            // 50 * 192 / 19200 * 100 = 50%. The double arithmetic keeps the small
                            // ratio from truncating to zero before the multiply.
                            byte allapot = (byte)((double)csomagSorszam++ * PACKETSIZE / firmware.Length * 100);
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug,
                                "Letöltése állapota: {0}%", allapot);
                            try
                            {
                                // The progress file holds the version, the packet size and the
                                // next packet number, one per line, and is rewritten after each
                                // good packet. A failure to write it is only logged, so the flash
                                // write itself goes on.
                                File.WriteAllLines(bootLoaderFile, new string[] { verzio.ToString(), PACKETSIZE.ToString(), csomagSorszam.ToString() });
                            }
                            catch (Exception e)
                            {
                                this.LogException(e, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }
                            // Progress is pushed to the UI after every good chunk through _form
                            // directly. It does not wait for the 10 ms refresh flag.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = allapot;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        FileInfo fi;
                        bool isHexEncFile = false;
                        // The firmware file is looked up again after every packet. If it
                        // disappears or is renamed mid-update, progress is reset, the progress
                        // file is deleted and the update fails.
                        if (GetFirmware(verzio, out fi, out isHexEncFile) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(bootLoaderFile))
                                File.Delete(bootLoaderFile);
                            return result;
                        }
                    }
                }

                // Reached only after the last chunk was accepted and the image file was still
                // found.
                if (File.Exists(bootLoaderFile))
                {
                    File.Delete(bootLoaderFile);
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                // Progress is reset to 0 and the UI is updated before the bootloader command is
                // sent.
                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                // The bootloader command is sent straight through the port without waiting for a
                // reply. Once the new image is running, the terminal is not expected to answer in
                // the old way.
                _pd.Send(_pd.PacketInterpreter, new BasePacket((byte)PacketType.PT_BootLoader, DeviceAddress).ToBytes(), (DBDevice)null);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");

                result = true;
                return result;
            }
            catch (Exception e)
            {
                this.LogException(e, "BootLoader", "Hiba a boot loader futtatasakor!");
                // After the exception is logged, the same exception object is rethrown. The
                // finally block below still runs before it leaves the method.
                throw e;
            }
            finally
            {
                // This runs on every exit path, including early returns and exceptions. It clears
                // the progress bar value and flags the UI to refresh.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        /// <summary>
        /// Returns the first position in data where the bytes of value occur in sequence, or -1
        /// when there is none. Each start position is compared byte by byte until a mismatch, and a
        /// match that would run past the end of data fails. For example, data {1,2,3,2,3} and value
        /// {2,3} give 1.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int j = 0;
                while (i + j < data.Length && data[i + j] == value[j])
                {
                    j++;
                    if (j == value.Length) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Looks for the image of a version among the hex and HEXENC files for this device type. It
        /// returns that version on a match and -1 otherwise, and fi and isHexEnc are set only on a
        /// match. Callers test for a negative result, because a match returns the version itself,
        /// which can be 0.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;

            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists) return -1;

            // The Device helpers select the files belonging to this device type. Only those files
            // are compared here.
            List<FileInfo> hexFiles = Device.GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> hexencFiles = Device.GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            // Plain hex files are searched first, and a HEXENC file is used only when no plain
            // file has the requested version. A return of -1 means no directory, no files or no
            // match.
            if (hexFiles.Count == 0 && hexencFiles.Count == 0) return -1;

            foreach (FileInfo file in hexFiles)
            {
                try
                {
                    // The byte version is compared with the int read from the file name.
                    // GetFileVersion gives 0 for a name it cannot read, so a request for version 0
                    // matches the first such file.
                    if (GetFileVersion(file) == verzio)
                    {
                        fi = file;
                        return verzio;
                    }
                }
                catch (Exception e)
                {
                    // A file whose version cannot be read is logged and skipped, and the search
                    // goes on with the next file.
                    this.LogException(e, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo file in hexencFiles)
            {
                try
                {
                    if (GetFileVersion(file) == verzio)
                    {
                        fi = file;
                        isHexEnc = true;
                        return verzio;
                    }
                }
                catch (Exception e)
                {
                    this.LogException(e, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            return -1;
        }

        /// <summary>
        /// The version comes only from the file name, and no file content is read.
        /// </summary>
        private int GetFileVersion(FileInfo fi)
        {
            string[] parts = fi.Name.Split('.');
            // The version comes from the second dot-separated part of the file name. For example,
            // "x.12.hex" gives 12. Names with fewer than three parts, or with a non-numeric part,
            // give 0.
            if (parts.Length < 3) return 0;

            int verzio = 0;
            // For example, "a.b.12.hex" gives 0, because only the second part, "b", is parsed.
            int.TryParse(parts[1], out verzio);
            return verzio;
        }

        /// <summary>
        /// Returns all bytes of the image file matching the version, HEXENC header included, or
        /// null when no file matches. The whole file is read into memory in one call.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexEnc = false;
            // The return value is ignored; the out FileInfo decides the result. The HEXENC flag is
            // not used here, because BootLoader detects the header from the image bytes.
            GetFirmware(verzio, out fi, out isHexEnc);
            // A null result tells BootLoader to abort. The hardware string is logged so the
            // operator can check which file name the terminal type expects.
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                    "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                    "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }

            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            byte[] data = File.ReadAllBytes(fi.FullName);
            return data;
        }

        /// <summary>
        /// Runs once per connection, before MainProcess. It reads the extended ID, and a serial
        /// number of 0 disconnects. Otherwise it updates the device record, registers the
        /// connection, handles a queued firmware update and confirms the last command the terminal
        /// reports. It then restores the state, loads both settings sets, sends the menu data and
        /// publishes the device to the UI.
        /// </summary>
        public override void StartProcess()
        {
            _repoRFIDTermionalNaplo = new RFIDTerminalNaploRepository(new RepositoryInfo(_dm));

            // The extended ID reply also supplies ParancsTablaRekordId and MaxNaploIndex, both
            // used further down and, for MaxNaploIndex, later by the log reader.
            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;
            // From here on, GyariSzam is the serial number the terminal reported. Log entries use
            // it, and the bootloader progress file is named from the same ID reply.
            GyariSzam = _idPacket.GyariSzam;
            // A serial number of 0 in the ID reply is treated as an unusable connection. The port
            // is dropped before any database record is written.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }
            else
            {
                Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));
                // The device record in the database is updated from the ID reply before the
                // connection or any command is written.
                _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);
                
                // Only error types already present in the local list are copied, each taking its
                // IsGenerated flag from the stored list.
                foreach (HibaItem hI in DBDevice.HibaItemList.DictHibaItem.Values)
                {
                    if (_hibaItemList.DictHibaItem.ContainsKey(hI.Tipus))                        
                        _hibaItemList[hI.Tipus].IsGenerated = hI.IsGenerated;
                }

                // Verzio starts at 2 and is incremented whenever the UI should redraw this
                // device's information.
                _deviceInformation = new DeviceInformation(DBDevice) { Verzio = 2 };
                // _dbpwd wraps _deviceInformation for the form. Every later UI refresh passes this
                // same object after Verzio is incremented.
                _dbpwd = new DisplayBasePacketWithData((byte)PacketType.DEVICE_INFORMATION_PACKET, EszkozRekordId, _deviceInformation);

                DBEszkozSeged eszkozSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
                // Reading starts at the file after the last one stored in the database. For
                // example, if the stored sequence number is 41, file 42 is read next.
                _adatbazisFileSorszam = (uint)(eszkozSeged.FileSorszam + 1);
                _olvasasiFileSorszam = _adatbazisFileSorszam;

                // The connection record stores the name of the link layer as its IP and the server
                // time as the connection time.
                _dbCsatlakozas = new DBCsatlakozas()
                {
                    IP = _pd.LowLevelLayer.Name,
                    DTCsatlakozas = DateTimeServer.Instance.DTNow
                };
                _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
                _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
                _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
                _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

                // Only the first bootloader command in the list has an effect, because each of its
                // branches either returns or breaks out of the loop.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                foreach (DBParancs dbP in _listCommands)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                                             string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dbP.Kod.ToString("X2"), dbP.Id));
                    // A queued firmware update is handled before anything else at start-up.
                    // Whether it succeeds or fails, the connection is dropped so the terminal
                    // reconnects with its new or old image. A terminal already on that version has
                    // the command marked done and starts up.
                    if (dbP.Kod == (uint)TalsaTix.Communications.PacketType.PT_BootLoader)
                    {
                        // Parameterek[0] is the target firmware version byte.
                        if (BootLoader(dbP.Parameterek[0]))
                        {
                            _repoParancs.ParancsAllapot(dbP, (short)DBParancsAllapot.Elvegezve);
                            IsConnected = false;
                            return;
                        }
                        else if (_idPacket.SzoftverVerzio == dbP.Parameterek[0])
                        {
                            _repoParancs.ParancsAllapot(dbP, (short)DBParancsAllapot.Elvegezve);
                            break;
                        }
                        else
                        {
                            // The failure accounting matches the catch block in
                            // _parancsElvegzoLogic. The state is lowered by MaxErrorCount, and
                            // below ConfigSettings.ParancsAllapotHatar the command is also
                            // deleted. A one-second pause comes before the disconnect.
                            if ((short)dbP.Allapot < ConfigSettings.ParancsAllapotHatar)
                            {
                                _repoParancs.ParancsAllapot(dbP, (short)((short)dbP.Allapot - MaxErrorCount));
                                _repoParancs.ParancsTorles(dbP);
                            }
                            else
                                _repoParancs.ParancsAllapot(dbP, (short)((short)dbP.Allapot - MaxErrorCount));
                            Thread.Sleep(1000);
                            IsConnected = false;
                            return;
                        }                        
                    }
                }

                // The status is read here so that _ap and the settings, table and log steps start
                // from the terminal's current versions and write index.
                _getStatusExtended(_statusExtendedPacket);              

                // ParancsTablaRekordId reports the last command the terminal carried out. 0 and
                // UInt32.MaxValue mean none, and a command still pending (state below 2) is marked
                // done here.
                if(_idExtendedPacket.ParancsTablaRekordId > 0 && _idExtendedPacket.ParancsTablaRekordId != UInt32.MaxValue)
                {
                    DBParancs parancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
                    if (parancs.Kod > 0 && parancs.Allapot < (short)DBParancsAllapot.Elvegezve)
                    {
                        _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);
                    }
                }

                // The command list is read again because the bootloader scan and the step above
                // may have changed command states.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                _ap = new RFIDTerminalAllapotPacket();
                string eszkozAllapotHexString = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
                // The saved state is restored first so that counters survive a reconnect. Fresh
                // status values are then laid over it. A corrupt saved state is only logged.
                if (!string.IsNullOrEmpty(eszkozAllapotHexString))
                {
                    try
                    {
                        _ap.FromBytes(Packets.GetByteArrayFromHexText(eszkozAllapotHexString));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                    }
                }
                _ap.RefreshFromStatusPacket(_statusExtendedPacket);
                _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
                _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
                (_ap.StatusBasePacket as RFIDTerminalDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
                _deviceInformation.AllapotPacket = _ap;

                // The terminal settings and their database version are loaded here, before the
                // first _beallitasLogic pass compares them with the terminal.
                _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDTerminalParameters;
                _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                // Needs _ap, _olvasasiFileSorszam and the status reply, all of which are set
                // above.
                _setSzinkronizalatlanNaplokSzama();

                _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                // Sets the status polling period, so _statusLogic starts polling from the first
                // MainProcess pass.
                _calcSettingsPCVariables();

                // Needs _settingsPacketPC, loaded just above, for the menu texts and slot values.
                _sendMozgasJogcim();

                _form.AddDeviceInformation(_dbpwd);
            }
        }

        /// <summary>
        /// Called repeatedly while the device is connected. Each call runs the steps once in a
        /// fixed order, and most of them do work only when their timer is due. A
        /// CommunicationException sets IsConnected to false. Any other exception is logged, an
        /// error e-mail is attempted, and the connection stays up for the next pass.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // While this device is processed, the port and the database manager write to this
                // device's logger.
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

                // _tickcount marks the start of the pass. _ciklusIdoRefreshLogic subtracts it to
                // show how long the pass has taken up to that step.
                _tickcount = Environment.TickCount;

                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                // This step has no timer of its own. It does work only when commands were loaded,
                // either in StartProcess or after IsUjParancs.
                _parancsElvegzoLogic();
                _beallitasLogic();
                _beallitasPCLogic();
                _statusLogic();
                _kartyaCsoportTablaLogic();
                _kartyaTablaLogic();
                _indexTablaLogic();
                // The log reader runs after _statusLogic, so it may compare against a write index
                // refreshed in the same pass.
                _naploOlvasoLogicWithFileId();

                _oraFrissitoLogic();
                _ciklusIdoRefreshLogic();                
                _eszkozAllapotFrissitesAdatbazisbaLogic();
            }
            catch (CommunicationException ce)
            {
                this.LogException(ce, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                Thread.Sleep(100);
                // The connection is dropped only for communication errors. The short sleep comes
                // before the flag is cleared.
                IsConnected = false;
            }
            catch (Exception e)
            {
                this.LogException(e, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    //E-mail küldése
                    Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, e.ToString()));
                }
                catch (Exception excep)
                {
                    this.LogException(excep, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));                    
                }
                
                // After a non-communication error the connection stays up. The pause keeps a
                // repeating error from running the next pass at once.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Called when the connection ends. It closes the connection record and saves the packet
        /// counters and the restart count. Only when start-up finished does it also save the state
        /// bytes, the device XML with the current error list, and push a final UI update.
        /// </summary>
        public override void EndProcess()
        {
            // _dbCsatlakozas is null when StartProcess stopped before registering, for example on
            // serial 0. No disconnect is recorded in that case.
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
                // The state and XML are saved only if start-up completed, so a half-initialised
                // device does not overwrite the stored state.
                if (isStartProcessFinished)
                {
                    if (_ap != null) _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
                    DBDevice.HibaItemList = _hibaItemList;
                    TalsaTix.Xml.XmlExtendedDocument xmlDoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xmlDoc.OuterXml);
                    if (_deviceInformation != null)
                    {
                        _deviceInformation.Verzio++;
                        _form.AddDeviceInformation(_dbpwd);
                    }
                }
            }
        }

        /// <summary>
        /// Only references are cleared; nothing is sent or saved here. EndProcess reads _ap,
        /// _dbCsatlakozas and _deviceInformation, so it has to run first for the state to be saved.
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
        /// Only counts received packets. The count reaches the database through
        /// _kuldottFogadottCsomagokSzamaFrissitoLogic in EndProcess.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
        }

        /// <summary>
        /// Writes the sent and received packet counters held on DBDevice to the device record.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);                                
        }

        /// <summary>
        /// Other steps only set _isDeviceInformationChanged. This is the one place in the loop
        /// where the flag becomes a UI update, so several changes in one pass cause a single
        /// redraw.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            // Changes are sent to the UI at most every 10 ms, and only when something was flagged.
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if(_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }                
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        /// <summary>
        /// Runs the loaded commands one after another. A command that completes is marked done and
        /// its reply text, if any, is stored. A command that throws has its state lowered or is
        /// deleted, and the remaining commands still run. Bootloader, factory reset, reset and init
        /// drop the connection once they are done.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            // Without IsUjParancs the list is not re-queried, so after the first pass it stays
            // empty until new commands are flagged.
            if(IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // A ping is sent before running any commands. If the ping fails, the whole batch is
            // skipped for this cycle.
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception e)
                {
                    this.LogException(e, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return;
                }
            }

            foreach (DBParancs dbP in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                        string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", dbP.Kod.ToString("X2"), dbP.Id));
                    if (dbP.Kod == (uint)TalsaTix.Communications.PacketType.PT_BootLoader)
                    {
                        // A failed update throws so the normal failure accounting below applies. A
                        // successful one drops the connection.
                        if (!BootLoader(dbP.Parameterek[0])) throw new Exception("Szoftverfrissítés sikertelen!"); 
                        IsConnected = false;
                    }
                    else if (dbP.Kod == (uint)RFIDTerminalPacketType.RFIDTERMINAL_PT_GYARI)
                    {
                        try
                        {
                            // The factory reset is sent with the file sequence number that was
                            // last stored in the database.
                            _gyariAllapot(_adatbazisFileSorszam, dbP);
                        }
                        finally
                        {
                            // Factory reset, reset and init all change the terminal's state, so
                            // the connection is always dropped afterwards, even when the call
                            // throws.
                            IsConnected = false;
                        } 
                    }
                    else if (dbP.Kod == (uint)RFIDTerminalPacketType.RFIDTERMINAL_PT_RESET)
                    {
                        try
                        {
                            _reset(dbP);
                        }
                        finally
                        {
                            IsConnected = false;
                        } 
                    }
                    else if (dbP.Kod == (uint)RFIDTerminalPacketType.RFIDTERMINAL_PT_INIC)
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, dbP);
                        }
                        finally
                        {
                            IsConnected = false;
                        } 
                    }
                    else if (dbP.Kod == (uint)BabilonPacketType.BABILON_PT1_NULLAZAS)
                    {
                        // The restart counter is zeroed in the database and in the UI copy, and
                        // the UI is then flagged for a redraw.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (dbP.Kod == (uint)BabilonPacketType.BABILON_PT1_KULDOTT_FOGADOTT)
                    {
                        // Both packet counters are zeroed in the database and in the UI copy, as
                        // with the restart counter above.
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (dbP.Kod == (uint)PacketType.PT_ORA)
                    {
                        _sendDateTime(dbP);
                    }
                    else if (dbP.Kod == (uint)PacketType.PT_PARAMETEREI_SETALL)
                    {
                        // The parameters are parsed from the command payload and stored first.
                        // Storing them gives a new database version, which is read back on the
                        // next line.
                        RFIDTerminalParameters  rp = new RFIDTerminalParameters();
                        rp.FromBytes(dbP.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, rp);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                        // The new settings are sent to the terminal only when its reported version
                        // differs from the version just stored.
                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(rp, dbP);
                        }                        
                    }
                    else if (dbP.Kod == (uint)RFIDTerminalScreens.JOGCIMVALTOZAS)
                    {
                        // The PC settings are re-read, and both menu pages are sent again by
                        // _sendMozgasJogcim.
                        _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                        _sendMozgasJogcim();
                    }
                    else if (dbP.Kod == (uint)PacketType.PT_ONLINE_REGIT)
                    {
                        // Command.GetCommand maps the database command code to the command byte
                        // for this device type.
                        byte kod = Command.GetCommand(dbP.Kod, DBDevice.EszkozTipus.Id);
                        BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();
                        rxPacket.Adatok = new byte[0];
                        // RELE_IDO must parse as a uint. A non-numeric value throws and is handled
                        // by the per-command failure path.
                        uint releIdo = uint.Parse(_settingsPacket[RFIDTerminalParameterName.RELE_IDO].Value);
                        byte[] releIdoBuff = BitConverter.GetBytes(releIdo);
                        // The payload is 5 bytes: 0x05 followed by the 4 bytes of the relay time
                        // in BitConverter order.
                        byte[] parameterek = new byte[5];
                        parameterek[0] = 0x05;
                        // For example, a relay time of 3000 on a little-endian host gives the
                        // payload 05 B8 0B 00 00.
                        for (int i = 0; i < releIdoBuff.Length; i++)
                        {
                            parameterek[i + 1] = releIdoBuff[i];
                        }
                        CallCommand(new BasePacketWithDataArray(kod, parameterek), rxPacket, Timeout, dbP);
                    }
                    else
                    {
                        // Codes below 255 are sent as the command byte as they stand. Larger codes
                        // are translated per device type through Command.GetCommand.
                        if (dbP.Kod < 255)
                        {
                            BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();
                            rxPacket.Adatok = new byte[0];
                            CallCommand(new BasePacketWithDataArray((byte)dbP.Kod, dbP.Parameterek), rxPacket, Timeout, dbP);
                        }
                        else
                        {
                            byte kod = Command.GetCommand(dbP.Kod, DBDevice.EszkozTipus.Id);
                            if (dbP.Kod == (uint)PacketType.PT_ONLINE_LEIRAS)
                            {
                                BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();
                                rxPacket.Adatok = new byte[0];
                                // PT_ONLINE_LEIRAS always sends 0x05 followed by four zero bytes,
                                // ignoring the command parameters.
                                BasePacketWithDataArray txPacket = new BasePacketWithDataArray(kod, new byte[] { 0x05,
                                                                                                              0x00, 
                                                                                                              0x00, 
                                                                                                              0x00,
                                                                                                              0x00 });
                                CallCommand(txPacket, rxPacket, Timeout, dbP);
                            }
                            else
                            {
                                BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();
                                rxPacket.Adatok = new byte[0];
                                CallCommand(new BasePacketWithDataArray(kod, dbP.Parameterek), rxPacket, Timeout, dbP);
                            }
                        }
                    }
                   
                    // State 2 marks a command done. A reply text is stored only when the call
                    // filled one in.
                    _repoParancs.ParancsAllapot(dbP, (short)DBParancsAllapot.Elvegezve);
                    // A command that completes with no reply text only has its state changed.
                    if(!string.IsNullOrEmpty(dbP.Valasz))
                        _repoParancs.ParancsValasz(dbP);
                }
                catch (Exception e)
                {
                    try
                    {
                        // A failed command has its state lowered by MaxErrorCount (3) on every
                        // failure, so a state of 0 becomes -3 and then -6. Once it falls below
                        // ConfigSettings.ParancsAllapotHatar, the command is also deleted, so it
                        // is not retried forever.
                        if ((short)dbP.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(dbP, (short)((short)dbP.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(dbP);
                        }
                        else
                            _repoParancs.ParancsAllapot(dbP, (short)((short)dbP.Allapot - MaxErrorCount));
                    }
                    catch (Exception excp)
                    {
                        // If even the state update fails, that is logged separately, and the
                        // original error is still logged below.
                        this.LogException(excp, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    this.LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // The list is emptied after every pass, whether the commands succeeded or failed. It
            // is filled again only when IsUjParancs is set.
            _listCommands.Clear();
        }

        /// <summary>
        /// Loads the full dictionary from a repository built on _dm for this call, then sends the
        /// two menu pages through _sendDatas.
        /// </summary>
        private void _sendMozgasJogcim()
        {
            MozgasJogcimRepository repoMozgasJogcim = new MozgasJogcimRepository(new RepositoryInfo(_dm));
            ObservableDictionary<short, DBMozgasJogcim> odMozgasJogcim = repoMozgasJogcim.MozgasJogcimOsszesLekerdezes();
            _sendDatas(odMozgasJogcim);
        }

        /// <summary>
        /// Every 5 seconds, compares the terminal's settings version with the database version.
        /// When IsUjBeallitas is set, it first re-reads the database version and reloads the
        /// settings only if that version changed. The terminal version used is the one cached from
        /// the last status reply or set locally after a send.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    ushort verzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (verzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = verzio;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDTerminalParameters;
                    }

                    IsUjBeallitas = false;
                }

                // A settings version of 0xFFFE from the terminal means the terminal's own settings
                // are to be taken. They are read, stored and given the new database version. Any
                // other mismatch pushes the database settings down to the terminal instead.
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE)
                {
                    _getSettingsAll();
                }
                else if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                {
                    _setSettingsAll(_settingsPacket);
                }

                // This check runs at most every 5 seconds.
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Adopts the terminal's own settings. It reads them into _settingsPacket, stores them in
        /// the database, which produces a new version, and then writes that version back to the
        /// terminal.
        /// </summary>
        private void _getSettingsAll()
        {
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            // The new version is written to the terminal and cached locally, so the next check
            // sees the versions as equal.
            _setSettingsVersion(_beallitasVerzio);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Sends p as the terminal settings, stamped with the current database version, and passes
        /// the optional command through to the send. p becomes the cached _settingsPacket before
        /// the send is made.
        /// </summary>
        private void _setSettingsAll(RFIDTerminalParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);            
            // The local copy of the terminal's version is updated without waiting for a new status
            // reply, so the settings are not sent again on the next pass.
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Answers the notice held in _packetAsyncParamsVersion. It sends the answer packet, copies
        /// the announced version into the cached status, and clears the field so the notice is
        /// answered once. Errors are logged and rethrown.
        /// </summary>
        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    CallCommand(new BasePacket((byte)PacketType.PT_PARAMETEREI_ASYNCROST_VALASZ), new BasePacket(), Timeout);
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception e)
            {
                this.LogException(e, "_asyncParameterVerzioValaszLogic", string.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                throw e;
            }
        }

        /// <summary>
        /// Runs only when IsDBDeviceRefreshed is set. It reloads the device record and drops the
        /// connection when the record is gone or its serial number changed. Otherwise it takes only
        /// the zone from the database, and a null zone keeps the current one.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice device = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if(device == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }
                // A device record whose serial number has changed belongs to another terminal, so
                // this connection is closed rather than going on under the wrong identity.
                if(device.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, device.GyariSzam));
                    IsConnected = false;
                    return;
                }

                DBZona zona = _repoEszkoz.EszkozZonaLekerdezes(EszkozRekordId);
                if (zona != null)
                    DBDevice.Zona = zona;


                // The flag is cleared only on the path that keeps the connection. The two
                // disconnect paths return before reaching it.
                IsDBDeviceRefreshed = false;
            }
        }

        /// <summary>
        /// Polls the extended status at the period from the PC settings. It then recomputes the
        /// unsynced log count and refreshes the UI state from the full status part of the reply.
        /// </summary>
        private void _statusLogic()
        {            
            // A period of 0 switches status polling off, which also leaves the read target
            // WriteFileIndex unchanged between log reads.
            if (_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
            {                
                _getStatusExtended(_statusExtendedPacket);
                _setSzinkronizalatlanNaplokSzama();                
                _refreshAllapotPacket();

                _dtStatusLogic = DateTime.Now.AddMilliseconds(_statuszLekerdezesPeriodusIdo);
            }
        }

        /// <summary>
        /// Reads the next log file and stores it. An intact file goes through
        /// _naploFileAdatbazisbaIrasa and then _naploFileAction. A file the terminal reports as
        /// faulty, or whose reply is malformed, is stored as a damaged record and skipped. Database
        /// and communication errors are rethrown to MainProcess, and other errors are e-mailed and
        /// rethrown.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            // A log file is read only while the read index is behind the terminal's write index.
            // Each call reads at most one file.
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                byte[] fileData = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();
                // The time-source setting is set on the header before the file bytes are parsed.
                logFile.LogFileHeader.IsSzerverDatumIdo = _isNaploIdoSzerver;

                try
                {
                    try
                    {
                      
                        // The request carries the current read index. The reply holds an error
                        // code, the file bytes and the terminal's current write index.
                        LogReadResponseWithFileId logReadResponse = _getLogFileWithFileId(_olvasasiFileSorszam);
                        // Any log packets still queued from this read are cleared so they are not
                        // taken as the answer to the next request.
                        _pd._clearReceivedPacketList((byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_LOG_FILE_PACKET_WFI);

                        // The write index in the reply is newer than the last status poll, so it
                        // replaces the cached value.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = logReadResponse.WriteIndex;

                        if(logReadResponse.Error == 0)
                        {                            
                            logFile.FromBytes(logReadResponse.FileAdat);
                            fileData = logFile.Adat;
                            // A file whose damage flag is 2 is stored as damaged rather than
                            // parsed.
                            if (logFile.Serult == 2)
                                throw new LogException(2, LogError.GetLogErrorString(2));

                            _naploFileAdatbazisbaIrasa(logFile);
                            // The read index moves on only after the database transaction has
                            // committed. If the insert fails, the same file is read again later.
                            _olvasasiFileSorszam++;
                                                    
                            // The two indexes are kept equal after each stored file. The factory
                            // reset and init commands send _adatbazisFileSorszam.
                            _adatbazisFileSorszam = _olvasasiFileSorszam;

                            // Post-commit actions run only for intact files, never for damaged
                            // ones.
                            _naploFileAction(logFile);
                        }
                        else
                        {
                            // Terminal error codes are mapped to damage codes for the database,
                            // and unknown codes become 254.
                            fileData = logReadResponse.FileAdat;

                            switch (logReadResponse.Error)
                            {
                                case 1: logFile.Serult = 8; break; //nincs kartya a fileban
                                case 2: logFile.Serult = 9; break; //hasonnev gyariszam
                                case 3: logFile.Serult = 10; break; //nincs az adatbazisban kartya --> 535
                                case 4: logFile.Serult = 11; break; //cimlekerdezes
                                case 5: logFile.Serult = 12; break; //rfidterminal nem letezik
                                case 6: logFile.Serult = 15; break; //dtostart > szerver, vagy vendeg elejenek, vagy vege
                                case 7: logFile.Serult = 13; break; //nincs az adatbazisban kartya --> 535
                                default: logFile.Serult = 254; break;
                            }

                            throw new LogException(logFile.Serult, LogError.GetLogErrorString(logFile.Serult));
                        }
                    }
                    catch (PacketException e)
                    {
                        // A malformed reply is recorded as damage code 4.
                        throw new LogException(LogError.PacketException, LogError.GetLogErrorString(LogError.PacketException));
                    }
                }
                catch (LogException le)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));

                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug,
                        string.Format("_naploOlvasoLogic >> HIBA: {0}", le.ToString()));
                    
                    // A new file object is built for the damaged record. It takes the server time
                    // as its timestamp and the raw bytes received, which stay empty when the reply
                    // could not be parsed. For example, a file the terminal reports with error 3
                    // is stored with damage code 10.
                    LogFileWithFileId logFileWfi = new LogFileWithFileId();
                    logFileWfi.Serult = le.Serult;
                    logFileWfi.Adat = fileData;
                    logFileWfi.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    logFileWfi.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    logFileWfi.LogFileHeader.DTDatumIdo = logFileWfi.LogFileHeader.DateTime.ToDateTime();

                    //serult fájl adatbazisba irasa
                    try
                    {
                        // The damaged file is stored and the read index still moves on, so one bad
                        // file does not block the files after it.
                        _dm.DBPort.BeginTransaction(true);
                        _repoRFIDTermionalNaplo.RFIDTerminalInsertNaploFileWithFileId(EszkozRekordId, logFileWfi);
                        _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                        _dm.DBPort.Commit();
                        _olvasasiFileSorszam++;
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        // A fresh status read gives the current write index for the jump check
                        // below.
                        _getStatusExtended(_statusExtendedPacket);

                        // Log errors 8, 13 and 10 may mean the terminal has overwritten old files.
                        // If the write index is past MaxNaploIndex, any file older than
                        // WriteFileIndex - MaxNaploIndex can no longer be read, so reading jumps
                        // forward to that point. For example, with write index 1500, maximum 1000
                        // and read index 300, reading resumes at 500.
                        if (le.Serult == 8 || le.Serult == 13 || le.Serult == 10)
                        {
                            if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex)
                            {
                                if ((_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex) > _olvasasiFileSorszam)
                                    _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                            }
                        }                        
                    }
                    catch (Exception e)
                    {
                        // The rollback uses _dm.DBPort, the same port the transaction was started
                        // on.
                        _dm.DBPort.Rollback();
                        this.LogException(e, "_naploOlvasoLogic",
                            string.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                        // If even the damaged file cannot be stored, the connection is dropped and
                        // the same file is tried again after reconnecting.
                        IsConnected = false;
                    }

                    // An error e-mail is attempted for every damaged file, whether or not it could
                    // be stored. A failure to send the mail is only logged.
                    try
                    {
                        //E-mail küldése
                        Program.SendHibaEmail(string.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, le.ToString()));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                }
                catch (DBException dbe)
                {
                    this.LogException(dbe, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        //E-mail küldése
                        Program.SendHibaEmail(string.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, dbe.ToString()));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    // DBException is rethrown as the same object, so MainProcess's general handler
                    // logs it and keeps the connection.
                    throw dbe;
                }
                catch (CommunicationException ce)
                {
                    this.LogException(ce, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    // Communication errors are rethrown without an e-mail, so MainProcess drops
                    // the connection.
                    throw ce;
                }
                catch (Exception e)
                {
                    this.LogException(e, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        //E-mail küldése
                        Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, e.ToString()));
                    }
                    catch (Exception excep)
                    {
                        this.LogException(excep, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw e;
                }
                finally
                {
                    // The unsynced count and the UI flag are refreshed whatever the outcome.
                    _setSzinkronizalatlanNaplokSzama();
                    _isDeviceInformationChanged = true;
                }
            }
        }

        /// <summary>
        /// Writes one intact file, its records and the events they produce. For each card entry,
        /// exit or passage record, the card number and standard are looked up to get KartyaId and
        /// VendegId. A match creates a transaction event with the record's MozgasJogcim and calls
        /// the matching _repoBentlevo method. A miss adds an unknown-card row instead.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
        {
            // Holds the id returned by the last insert. The events below take their record id from
            // baseLog.NaploLogFileRekordId.
            long naploLogFileId = 0;
            
            try
            {
                // The file row, the sequence number, the log records and the guest events are
                // written in a single transaction. A failure rolls all of it back and rethrows, so
                // the read index does not advance.
                _dm.BeginTransaction(true);

                _repoRFIDTermionalNaplo.RFIDTerminalInsertNaploFileWithFileId(EszkozRekordId, logFile);
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);

                // The file data is unpacked into BaseLogArray only after the file row is inserted
                // and inside the transaction, so an unpacking failure also rolls back the file
                // row.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    string sql = _createRekordSqlWithFileId(baseLog, logFile, out parameters);
                    // An empty SQL string (boot records) means no log row is written. The last row
                    // id is still kept in naploLogFileRekordId.
                    if(!string.IsNullOrEmpty(sql))
                        naploLogFileId = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);

                    switch (baseLog.LogTipus)
                    {                            
                        case (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_KARTYA_BEJELENTKEZES_WMI:
                            PacketKartyaSzam kartyaSzam110 = baseLog.ILog as PacketKartyaSzam;
                            // The card number is read in the MIFARE form together with its
                            // standard, the same pair that is stored in the log row.
                            DBKartyaIdVendegId kartyaIdVendegId_WFI = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(kartyaSzam110.GetKartyaSzam(DBKartya.MIFARE.Tipus), kartyaSzam110.GetKartyaSzabvany());

                            // A card with no matching guest is stored as an unknown-card record
                            // (type 535), and no entry event is created.
                            if (kartyaIdVendegId_WFI == null)
                            {
                                _ismeretlenKartyaEsemenyRegisztracio(kartyaSzam110, baseLog.DTDatumIdo);
                            }
                            else
                            {
                                DBTranzakcioEsemeny tranzakcioEsemeny = new DBTranzakcioEsemeny();
                                tranzakcioEsemeny.BelepesiAzonosito = (uint)kartyaIdVendegId_WFI.KartyaId;
                                tranzakcioEsemeny.Kartya.Id = kartyaIdVendegId_WFI.KartyaId;
                                tranzakcioEsemeny.Kartya.Vendeg.Id = kartyaIdVendegId_WFI.VendegId;
                                tranzakcioEsemeny.Eszkoz.Id = DBDevice.Id;
                                // The event takes the device's current zone, which
                                // _eszkozFrisstioLogic may have replaced since connecting.
                                tranzakcioEsemeny.Zona.Id = DBDevice.Zona.Id;
                                tranzakcioEsemeny.Tipus = (byte)Enums.TranzakcioEsemenyTipus.VENDEG_BELEPES;
                                tranzakcioEsemeny.NaploRekordId = baseLog.NaploLogFileRekordId;
                                tranzakcioEsemeny.DatumIdo = baseLog.DTDatumIdo;
                                tranzakcioEsemeny.MozgasJogcimId = kartyaSzam110.MozgasJogcim;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracioMozgasJogcimmel(tranzakcioEsemeny);
                                // The card id is passed both as the card id and as the entry
                                // identifier.
                                _repoBentlevo.VendegBelepes(kartyaIdVendegId_WFI.KartyaId, 
                                                            (uint)kartyaIdVendegId_WFI.KartyaId, DBDevice.Zona, baseLog.DTDatumIdo);
                            }

                            break;

                        // Handled like the entry case, but with the VENDEG_KILEPES event type and
                        // _repoBentlevo.VendegKilepes.
                        case (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_KARTYA_KIJELENTKEZES_WMI:
                            PacketKartyaSzam kartyaSzam120 = baseLog.ILog as PacketKartyaSzam;
                            DBKartyaIdVendegId kartyaIdVendegId_WMI = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(kartyaSzam120.GetKartyaSzam(DBKartya.MIFARE.Tipus), kartyaSzam120.GetKartyaSzabvany());

                            if (kartyaIdVendegId_WMI == null)
                            {
                                _ismeretlenKartyaEsemenyRegisztracio(kartyaSzam120, baseLog.DTDatumIdo);
                            }
                            else
                            {
                                DBTranzakcioEsemeny tranzakcioEsemeny = new DBTranzakcioEsemeny();
                                tranzakcioEsemeny.BelepesiAzonosito = (uint)kartyaIdVendegId_WMI.KartyaId;
                                tranzakcioEsemeny.Kartya.Id = kartyaIdVendegId_WMI.KartyaId;
                                tranzakcioEsemeny.Kartya.Vendeg.Id = kartyaIdVendegId_WMI.VendegId;
                                tranzakcioEsemeny.Eszkoz.Id = DBDevice.Id;
                                tranzakcioEsemeny.Zona.Id = DBDevice.Zona.Id;
                                tranzakcioEsemeny.Tipus = (byte)Enums.TranzakcioEsemenyTipus.VENDEG_KILEPES;
                                tranzakcioEsemeny.NaploRekordId = baseLog.NaploLogFileRekordId;
                                tranzakcioEsemeny.DatumIdo = baseLog.DTDatumIdo;
                                tranzakcioEsemeny.MozgasJogcimId = kartyaSzam120.MozgasJogcim;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracioMozgasJogcimmel(tranzakcioEsemeny);
                                _repoBentlevo.VendegKilepes(kartyaIdVendegId_WMI.KartyaId,
                                                            (uint)kartyaIdVendegId_WMI.KartyaId, DBDevice.Zona, baseLog.DTDatumIdo);
                            }

                            break;

                        // Handled like the entry case, but with the VENDEG_ATHALADAS event type
                        // and _repoBentlevo.VendegAthaladas.
                        case (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_KARTYA_ATHALADAS_WMI:
                            PacketKartyaSzam kartyaSzam125 = baseLog.ILog as PacketKartyaSzam;
                            DBKartyaIdVendegId kartyaIdVendegId125 = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(kartyaSzam125.GetKartyaSzam(DBKartya.MIFARE.Tipus), kartyaSzam125.GetKartyaSzabvany());

                            if (kartyaIdVendegId125 == null)
                            {
                                _ismeretlenKartyaEsemenyRegisztracio(kartyaSzam125, baseLog.DTDatumIdo);
                            }
                            else
                            {
                                DBTranzakcioEsemeny tranzakcioEsemeny = new DBTranzakcioEsemeny();
                                tranzakcioEsemeny.BelepesiAzonosito = (uint)kartyaIdVendegId125.KartyaId;
                                tranzakcioEsemeny.Kartya.Id = kartyaIdVendegId125.KartyaId;
                                tranzakcioEsemeny.Kartya.Vendeg.Id = kartyaIdVendegId125.VendegId;
                                tranzakcioEsemeny.Eszkoz.Id = DBDevice.Id;
                                tranzakcioEsemeny.Zona.Id = DBDevice.Zona.Id;
                                tranzakcioEsemeny.Tipus = (byte)Enums.TranzakcioEsemenyTipus.VENDEG_ATHALADAS;
                                tranzakcioEsemeny.NaploRekordId = baseLog.NaploLogFileRekordId;
                                tranzakcioEsemeny.DatumIdo = baseLog.DTDatumIdo;
                                tranzakcioEsemeny.MozgasJogcimId = kartyaSzam125.MozgasJogcim;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracioMozgasJogcimmel(tranzakcioEsemeny);
                                _repoBentlevo.VendegAthaladas(kartyaIdVendegId125.KartyaId, 
                                                              (uint)kartyaIdVendegId125.KartyaId, DBDevice.Zona, baseLog.DTDatumIdo);
                            }

                            break;
                    }
                }

                // The commit comes after every record is handled, so an exception in any insert or
                // lookup undoes the whole file.
                _dm.Commit();
            }
            catch (Exception e)
            {
                _dm.Rollback();
                this.LogException(e, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw e;
            }
        }

        /// <summary>
        /// Inserts an unknown-card row into the table named by _naploTablaNevSpec. The row holds
        /// the record time, the card number in MIFARE form, the card standard and MozgasJogcim, all
        /// passed as parameters. It runs inside the caller's transaction.
        /// </summary>
        private void _ismeretlenKartyaEsemenyRegisztracio(PacketKartyaSzam pk, DateTime dt)
        {
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            
            StringBuilder fields = new StringBuilder();
            fields.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));
            StringBuilder values = new StringBuilder();            
            values.Append(string.Format(" values (@par_datum_ido, @par_log_tipus "));

            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", "datum_ido"), dt));
            // 535 is the log type used for unknown cards.
            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", "log_tipus"), 535));

            fields.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
            fields.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
            fields.Append(string.Format("{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));

            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), pk.GetKartyaSzam(DBKartya.MIFARE.Tipus)));
            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), pk.GetKartyaSzabvany()));
            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev), pk.MozgasJogcim));

            values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
            values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
            values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));

            // The "returning id" clause fills this return-value parameter with the new row id.
            parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
            
            fields.Append(")");
            values.Append(")");

            // The statement has the form "insert into <table>(datum_ido, log_tipus,
            // <card>,<standard>,<jogcim>) values (@par_datum_ido, @par_log_tipus , @par_<card>,
            // ...) returning id".
            string sqlcommand = string.Format("{0} {1} returning id", fields.ToString(), values.ToString());

            _repoNaplo.InsertNaploRekord(EszkozRekordId, sqlcommand, parameters);
        }

        /// <summary>
        /// Runs per-record actions after the file is committed. The restart record is the only type
        /// handled.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile)
        {
            try
            {
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    switch (baseLog.LogTipus)
                    {
                        // Reboot records only increase the restart counter, after the commit. An
                        // error here is logged and does not undo the stored file.
                        case (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_REBOOT:
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                this.LogException(e, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        /// <summary>
        /// Builds a parameterised insert for one record and returns it with its parameters through
        /// the out list. An empty string means nothing is inserted for this record. Only the table
        /// and column names are written into the text; all values are parameters.
        /// </summary>
        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            parameters = new List<IDbDataParameter>();
            // Boot records are never written to the log tables.
            if (baseLog.LogTipus == (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_BOOT)
                return "";

            // Full status records go to the ESZKOZ_NAPLO_<id> table. All other records go to
            // ESZKOZ_NAPLO_SPEC_<id>.
            if (baseLog.ILog is RFIDTerminalFullStatusPacket)
            {
                StringBuilder fields = new StringBuilder();
                fields.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
                StringBuilder values = new StringBuilder();
                values.Append(string.Format(" values (@par_datum_ido, @par_log_tipus "));

                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", "datum_ido"), baseLog.DTDatumIdo));
                // log_tipus holds the code from LogType.GetEszkozLogTipus for this device type,
                // not the raw record type byte.
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", "log_tipus"), LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                RFIDTerminalFullStatusPacket terminalFSP = baseLog.ILog as RFIDTerminalFullStatusPacket;
                fields.Append(string.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                fields.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));                
                fields.Append(string.Format("{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), terminalFSP.Allapot));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), terminalFSP.Error));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), terminalFSP.Riasztas));


                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));            
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                fields.Append(")");
                values.Append(")");

                string sqlcommand = string.Format("{0} {1} returning id", fields.ToString(), values.ToString());

                return sqlcommand;
            }
                       
            StringBuilder fieldsExt = new StringBuilder();
            fieldsExt.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));
            StringBuilder valuesExt = new StringBuilder();
            valuesExt.Append(string.Format(" values (@par_datum_ido, @par_log_tipus "));

            byte[] data = new byte[0];
            // A record with no ILog gets an empty byte array, which gives an empty hex string in
            // the non-card branch.
            if (baseLog.ILog != null) data = baseLog.ILog.Adat;
            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", "datum_ido"), baseLog.DTDatumIdo));
            parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", "log_tipus"), LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

            // Card records fill the same three columns as the unknown-card insert. All other
            // records fill the single hex column.
            if (baseLog.ILog is PacketKartyaSzam)
            {
                fieldsExt.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                fieldsExt.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                fieldsExt.Append(string.Format("{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), (baseLog.ILog as PacketKartyaSzam).GetKartyaSzam(DBKartya.MIFARE.Tipus)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), (baseLog.ILog as PacketKartyaSzam).GetKartyaSzabvany()));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev), (baseLog.ILog as PacketKartyaSzam).MozgasJogcim));

                valuesExt.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                valuesExt.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                valuesExt.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));
            }
            else
            {
                fieldsExt.Append(string.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                // Records without a card number are stored as a hex string cut to 250 characters.
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev),
                                                 DM.StaticCutString(Packets.GetHexStringFromByteArray(data), 250)));

                valuesExt.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
            }
            
            parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                        
            fieldsExt.Append(")");
            valuesExt.Append(")");

            string sqlCommand = string.Format("{0} {1} returning id", fieldsExt.ToString(), valuesExt.ToString());

            return sqlCommand;
        }

        /// <summary>
        /// Every 5 seconds, reloads the PC settings when IsUjBeallitasPC is set, recomputes the
        /// values derived from them and flags a UI redraw.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                                string.Format("Van új PC beállítás"));

                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();                    
                    IsUjBeallitasPC = false;

                    _isDeviceInformationChanged = true;
                }

                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Copies the status polling period and the log time source out of _settingsPacketPC and
        /// logs both. A period of 0 stops status polling.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
            // Any value of NaploIdoForras above 0 makes log timestamps come from the server.
            _isNaploIdoSzerver = (_settingsPacketPC.NaploIdoForras > 0) ? true : false;
            DeviceLogger.AddLog(LogLevel.Information,
                string.Format("PC paraméterek: StatuszLogikaPeriódusIdő: {0}; NaploIdoSzerver: {1}",
                _statuszLekerdezesPeriodusIdo, _isNaploIdoSzerver));
        }
                               

        /// <summary>
        /// The first clock update is sent on the first MainProcess pass, because the timer starts
        /// at construction time.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {              
                _sendDateTime();
                // The clock is sent once an hour, using the server's local time.
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        /// <summary>
        /// Pings the terminal whenever its timer is due. The timer then moves forward by
        /// ConfigSettings.PingLogicTimeout minutes.
        /// </summary>
        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                _ping();
                _dtPingLogic = DateTime.Now.AddMinutes(ConfigSettings.PingLogicTimeout);
            }
        }

        /// <summary>
        /// Every 10 seconds, stores how long the current pass has run up to this step. For example,
        /// a _tickcount of 1000 and a TickCount of 1250 give 250.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // The cycle time is the tick difference cast to ushort, so a value above 65535 ms
                // wraps around.
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        /// <summary>
        /// Takes the database version from _pd.TablaVerzio and the terminal's version from the
        /// cached status. The check runs every 30 seconds.
        /// </summary>
        private void _kartyaCsoportTablaLogic()
        {
            if (_dtKartyaCsoportTablaLogic < DateTime.Now)
            {
                uint dbVerzio = _pd.TablaVerzio.KartyaCsoportVerzioEszkoz;
                // Card groups are sent only when the database is ahead. The group rows newer than
                // the terminal's version are sent, and the cached version jumps to the database
                // version only after every slice has been accepted.
                if (dbVerzio > _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information,
                        string.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", dbVerzio, _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio));

                    // The terminal's current version is passed in, so only the group rows the
                    // repository returns for that version are sent.
                    if(_sendKartyaCsoportok(_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio))
                        _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio = dbVerzio;
                    else
                        _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(60);
                }
                else if (_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio > dbVerzio)
                {
                    // A terminal that is ahead of the database is only logged, and nothing is
                    // sent.
                    string exceptMsg = string.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", dbVerzio, _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio);
                    this.LogException(new MyException(exceptMsg), "_kartyaCsoportTablaLogic", "");
                }

                _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(30);
            }
        }

        /// <summary>
        /// Uses the same pattern as the card group logic, with the versions from KartyaVerzioEszkoz
        /// and KartyaTablaVerzio, and checks every 5 seconds.
        /// </summary>
        private void _kartyaTablaLogic()
        {
            if (_dtKartyaTablaLogic < DateTime.Now)
            {
                uint dbVerzio = _pd.TablaVerzio.KartyaVerzioEszkoz;
                if (dbVerzio > _statusExtendedPacket.StatusPacket.KartyaTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information,
                        string.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", dbVerzio, _statusExtendedPacket.StatusPacket.KartyaTablaVerzio));

                    uint ujVerzio = _statusExtendedPacket.StatusPacket.KartyaTablaVerzio;
                    // ujVerzio is the highest card version in the slices the terminal accepted. It
                    // is cached even after a failure, so the next attempt resends only the slices
                    // that were not accepted.
                    if (_sendKartyak(_statusExtendedPacket.StatusPacket.KartyaTablaVerzio, out ujVerzio))
                    {
                        _statusExtendedPacket.StatusPacket.KartyaTablaVerzio = ujVerzio;
                    }
                    else
                    {
                        // For example, if the terminal is at 100 and slices with highest versions
                        // 105 and 110 are accepted before the third is rejected, 110 is cached.
                        _statusExtendedPacket.StatusPacket.KartyaTablaVerzio = ujVerzio;
                        _dtKartyaTablaLogic = DateTime.Now.AddSeconds(60);
                    }
                }
                else if (_statusExtendedPacket.StatusPacket.KartyaTablaVerzio > dbVerzio)
                {
                    string exceptMsg = string.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", dbVerzio, _statusExtendedPacket.StatusPacket.KartyaTablaVerzio);
                    this.LogException(new MyException(exceptMsg), "_kartyaTablaLogic", "");
                }

                _dtKartyaTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Every 5 seconds, sends the whole index table stamped with the database version whenever
        /// the two versions differ.
        /// </summary>
        private void _indexTablaLogic()
        {
            if (_dtIndexTablaLogic < DateTime.Now)
            {
                uint dbVerzio = _pd.TablaVerzio.KartyaIndexVerzioEszkoz;
                // The index table is compared with "not equal", so it is resent in full even when
                // the terminal reports a higher version.
                if (dbVerzio != _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information,
                        string.Format("Index tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", dbVerzio, _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio));

                    if(_sendIndexTabla(dbVerzio))
                        _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio = dbVerzio;
                    else
                        _dtIndexTablaLogic = DateTime.Now.AddSeconds(60);
                }

                _dtIndexTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Copies the read and write indexes into _ap so the UI and the saved state show how far
        /// log syncing has come.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            _ap.ReadIndex = _olvasasiFileSorszam;
            _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            // The unsynced count is the write index minus the read index. For example, write 120
            // and read 100 give 20. A read index ahead of the write index gives 0 instead of an
            // unsigned underflow.
            if (_ap.WriteIndex >= _ap.ReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Stamps _ap with the server time and refreshes its display status from the full status
        /// part of the last status reply. The whole status is also logged at debug level.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            DeviceLogger.AddLog(LogLevel.Debug, 
                string.Format("Utolsó státusz{0}", _statusExtendedPacket.RFIDTerminalFullStatusPacket.ToStringAll()));
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as RFIDTerminalDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.RFIDTerminalFullStatusPacket);
        }

        /// <summary>
        /// Saves _ap as bytes to the device record. StartProcess restores the state from the value
        /// stored here.
        /// </summary>
        private void _eszkozAllapotFrissitesAdatbazisbaLogic()
        {
            if (_dtEszkozAllapotFrissitesAdatbazisbaLogic < DateTime.Now)
            {
                _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
                // The state is saved to the database every 10 minutes, and once more in
                // EndProcess.
                _dtEszkozAllapotFrissitesAdatbazisbaLogic = DateTime.Now.AddMinutes(10);
            }
        }
        
        /// <summary>
        /// Builds two menu pages from the PC settings, each with a heading text and eight slots.
        /// Each slot setting is a dictionary key whose entry supplies the Nev and Id. Page 0 and
        /// then page 1 are sent as separate data packets.
        /// </summary>
        private void _sendDatas(ObservableDictionary<short, DBMozgasJogcim> odMozgasJogcim)
        {
            MenuTextPacket menuText = new MenuTextPacket();
            menuText.H1 = _settingsPacketPC[ParameterNamePC.TEXT_1_H1].Value;
            // Slots 1 to 8 fill menu page 0 and slots 9 to 16 fill page 1. Each page has four B
            // entries and four J entries.
            DBMozgasJogcim dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_1], odMozgasJogcim);
            // The entry's Id is cast to ushort for the packet. An empty slot sends an empty name
            // with Id 0.
            menuText.B1 = dbMozgasJogcim.Nev; menuText.IB1 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_2], odMozgasJogcim);
            menuText.B2 = dbMozgasJogcim.Nev; menuText.IB2 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_3], odMozgasJogcim);
            menuText.B3 = dbMozgasJogcim.Nev; menuText.IB3 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_4], odMozgasJogcim);
            menuText.B4 = dbMozgasJogcim.Nev; menuText.IB4 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_5], odMozgasJogcim);
            menuText.J1 = dbMozgasJogcim.Nev; menuText.IJ1 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_6], odMozgasJogcim);
            menuText.J2 = dbMozgasJogcim.Nev; menuText.IJ2 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_7], odMozgasJogcim);
            menuText.J3 = dbMozgasJogcim.Nev; menuText.IJ3 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_8], odMozgasJogcim);
            menuText.J4 = dbMozgasJogcim.Nev; menuText.IJ4 = (ushort)dbMozgasJogcim.Id;
            DataPacket dp = new DataPacket(0, menuText.ToBytes());
            _sendData(dp);

            menuText = new MenuTextPacket();
            menuText.H1 = _settingsPacketPC[ParameterNamePC.TEXT_2_H1].Value;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_9], odMozgasJogcim);
            menuText.B1 = dbMozgasJogcim.Nev; menuText.IB1 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_10], odMozgasJogcim);
            menuText.B2 = dbMozgasJogcim.Nev; menuText.IB2 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_11], odMozgasJogcim);
            menuText.B3 = dbMozgasJogcim.Nev; menuText.IB3 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_12], odMozgasJogcim);
            menuText.B4 = dbMozgasJogcim.Nev; menuText.IB4 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_13], odMozgasJogcim);
            menuText.J1 = dbMozgasJogcim.Nev; menuText.IJ1 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_14], odMozgasJogcim);
            menuText.J2 = dbMozgasJogcim.Nev; menuText.IJ2 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_15], odMozgasJogcim);
            menuText.J3 = dbMozgasJogcim.Nev; menuText.IJ3 = (ushort)dbMozgasJogcim.Id;
            dbMozgasJogcim = _getMozgasJogcim(_settingsPacketPC[ParameterNamePC.JOGCIM_16], odMozgasJogcim);
            menuText.J4 = dbMozgasJogcim.Nev; menuText.IJ4 = (ushort)dbMozgasJogcim.Id;
            dp = new DataPacket(1, menuText.ToBytes());
            _sendData(dp);
        }

        /// <summary>
        /// Turns a slot setting into an entry by parsing its value as a short and using it as the
        /// dictionary key. For example, "7" returns entry 7 if it exists, while "x" or a missing
        /// key returns a new empty entry with Id 0.
        /// </summary>
        private DBMozgasJogcim _getMozgasJogcim(AParameter ap, ObservableDictionary<short, DBMozgasJogcim> odMozgasJogcim)
        {
            short value = 0;
            bool result = short.TryParse(ap.Value, out value);
            // An unparseable or unknown slot becomes an empty entry with Id 0.
            if (!result) return new DBMozgasJogcim() { Id = 0, Nev = "" };

            if (odMozgasJogcim.ContainsKey(value))
            {
                DBMozgasJogcim mj = odMozgasJogcim[value];
                // The NINCS_JOGCIM entry in the dictionary is itself changed to Id 0 with an empty
                // name.
                if(mj.Id == DBMozgasJogcim.NINCS_JOGCIM.Id)
                {
                    mj.Id = 0;
                    mj.Nev = "";
                    return mj;
                }
                return mj;
            }
            else
                return new DBMozgasJogcim() { Id = 0, Nev = "" };
        }


        /// <summary>
        /// Sends one data packet addressed to this device with the DATA_WF command. The reply is
        /// parsed into a bare BasePacket.
        /// </summary>
        private void _sendData(DataPacket dp)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Data packet, NUM: {0}", dp.Num));
            BasePacketWithData txPacket = new BasePacketWithData((byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_DATA_WF, DeviceAddress, dp);
            CallCommand(txPacket, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Naplófile olvasása
        /// </summary>
        /// <param name="fileSorszam">Fájl sorszám</param>
        /// <returns>LogReadResponse: 
        /// Error:0 FileAdat: Sikeresen végrehajtott olvasás
        /// </returns>
        private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Information,
                    string.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
            LogReadResponseWithFileId lrr = new LogReadResponseWithFileId();
            BasePacketWithData exPacket = new BasePacketWithData(lrr);
            // The file sequence number is sent as the 4 bytes of a uint. The reply is parsed into
            // lrr.
            CallCommand(new BasePacketWithDataArray((byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_LOG_FILE_W_FI, BitConverter.GetBytes(fileSorszam)),
                        exPacket, Timeout);
            return lrr;
        }

        /// <summary>
        /// Paraméterek lekérdezése a vezérlőtől
        /// </summary>
        /// <returns></returns>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug,
                string.Format("Eszköz beállítások lekerdezese."));
            BasePacket txPacket = new BasePacket((byte)PacketType.PT_PARAMETEREI_GETALL);
            // The reply is parsed into the caller's settings object. _getSettingsAll passes
            // _settingsPacket here.
            BasePacketWithData rxPacket = new BasePacketWithData(settingsPacket);

            return CallCommand(txPacket, rxPacket, Timeout);
        }

        /// <summary>
        /// Paraméterek beállítása a paramétervezérlőben
        /// </summary>
        /// <returns></returns>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug,
                string.Format("Eszköz beállítások kuldese."));

            BasePacketWithData txPacket = new BasePacketWithData(settings);
            // The settings object is the payload, and the address and command are set on the
            // wrapper around it.
            txPacket.Address = DeviceAddress;
            txPacket.Command = (byte)PacketType.PT_PARAMETEREI_SETALL;
            BasePacket rxPacket = new BasePacket();

            return CallCommand(txPacket, rxPacket, Timeout, parancs);                       
        }

        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information,
                string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            // The payload is a 0 byte followed by the version in BitConverter order. On a
            // little-endian host, 0x1234 is sent as 00 34 12.
            byte[] buff = new byte[3];
            buff[0] = 0;
            byte[] verzioBuff = BitConverter.GetBytes(verzio);
            buff[1] = verzioBuff[0];
            buff[2] = verzioBuff[1];
            BasePacketWithDataArray txPacket = new BasePacketWithDataArray((byte)PacketType.PT_PARAMETEREI_SETVERSION, buff);
            CallCommand(txPacket, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Ora pontosítás
        /// </summary>
        /// <param name="parancs"></param>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug,
                string.Format("Ora pontosito."));
            // The terminal clock is set from the server's local time.
            PacketOraPontositoSzerver oraPontosito = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData txPacket = new BasePacketWithData((byte)PacketType.PT_ORA, DeviceAddress, oraPontosito);
            CallCommand(txPacket, new BasePacket(), Timeout, parancs); 
        }

        /// <summary>
        /// Requests the extended ID with RFIDTERMINAL_PT_ID_SR as the single payload byte. The
        /// reply is parsed into idExtendedPacket.
        /// </summary>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information,
                string.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData txPacket = new BasePacketWithData(idExtendedPacket);
            return CallCommand(new BasePacketWithDataArray((byte)PacketType.PT_ID_EX, new byte[] { (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_ID_SR }), txPacket, Timeout); 
        }

        /// <summary>
        /// Uses the same single payload byte as the ID request. The reply is parsed into
        /// statusPacket, which refreshes the cached versions and write index.
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData txPacket = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithDataArray((byte)PacketType.PT_STATUS_EX, new byte[] { (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_ID_SR }), txPacket, Timeout); 
        }

        /// <summary>
        /// Sends a reset that carries the command's record id.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData txPacket = new BasePacketWithData((byte)PacketType.PT_RESET, new ResetPacket(parancs.Id));
            BasePacket rxPacket = new BasePacket();
            CallCommand(txPacket, rxPacket, Timeout, parancs); 
        }

        /// <summary>
        /// Sends the factory reset with the command id and the file sequence number, in that order.
        /// The caller drops the connection afterwards.
        /// </summary>
        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId pacGyariAllapotWFI = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug,
                string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", pacGyariAllapotWFI.RecordId, pacGyariAllapotWFI.FileIndex));
            
            BasePacket rxPacket = new BasePacket();
            return CallCommand(new BasePacketWithData((byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_GYARI, pacGyariAllapotWFI), rxPacket, Timeout, parancs); 
        }

        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            // The terminal's settings version is set to 0 before init.
            _setSettingsVersion(0);

            // The init packet takes the file sequence number first and the command id second, the
            // reverse of the factory reset packet.
            PacketInicWithFileId pacInicWFI = new PacketInicWithFileId(fileSorszam, parancs.Id);
            DeviceLogger.AddLog(LogLevel.Debug,
                string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            BasePacketWithData txPacket = new BasePacketWithData((byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_INIC, DeviceAddress, pacInicWFI);
            CallCommand(txPacket, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Sends the card group rows returned for the given version in slices. It returns true when
        /// every slice was accepted and false after three rejections of one slice. An empty result
        /// sends nothing and returns true. Exceptions are logged and rethrown.
        /// </summary>
        private bool _sendKartyaCsoportok(uint kartyaCsoportVerzio)
        {
            try
            {
                DataTable dt = _repoKartyaCsoport.KartyaCsoportTablaLekerdezes(kartyaCsoportVerzio);
                int length = dt.Rows.Count;

                // TableSize is the total table size from the repository and is sent in every
                // slice. length counts only the rows to send.
                int TableSize = _repoKartyaCsoport.KartyaCsoportTablaMeretLekerdezes();

                // Up to 17 groups go in each packet. For example, 40 groups are sent as 17, 17 and
                // 6.
                int packetSize = 17;
                int i, j;
                int index = 0;

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                                    "Kártya csoport tábla mérete: {0}, leküldendő kártya csoportok száma: {1} ",
                                    TableSize, length);

                // txPacket is created once, and each slice gets a new PacketKartyaCsoportTabla
                // through its Data property.
                PacketKartyaCsoportTabla packetKT = new PacketKartyaCsoportTabla();
                BasePacketWithData txPacket = new BasePacketWithData((byte)PacketType.PT_KARTYA_CSOPORT_TABLA, DeviceAddress, packetKT);
                BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();

                while (length > 0)
                {
                    packetKT = new PacketKartyaCsoportTabla();
                    packetKT.TableSize = (ushort)TableSize;
                    j = length;
                    if (j > packetSize) j = packetSize;

                    for (i = 0; i < j; i++)
                    {
                        // index runs on across slices, so each slice takes the rows right after
                        // the previous one.
                        packetKT.AddKartyaCsoport(dt.Rows[index++]);
                    }

                    txPacket.Data = packetKT;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                        "Kártya csoportok küldése.");

                    int iii = 0;
                    int maxErrors = 3;
                    while (iii < maxErrors)
                    {
                        // Each slice is tried up to 3 times, 100 ms apart. A first reply byte of 0
                        // means the slice was rejected, and three rejections abort the whole send.
                        CallCommand(txPacket, rxPacket, Timeout);
                        if (rxPacket.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                                                "Az eszköz hibával válaszolt a kártya csoport tábla küldésekor!");
                            iii++;
                            Thread.Sleep(100);
                            if (iii == maxErrors)
                                return false;
                        }
                        else
                        {
                            break;
                        }
                    }

                    length -= j;
                }

                return true;
            }
            catch (Exception e)
            {
                this.LogException(e, "SendKartyaCsoportok", "Hiba a kártya csoportok küldésekor");
                throw e;
            }
        }

        /// <summary>
        /// Works like _sendKartyaCsoportok, but the rows are selected for this device and version,
        /// 13 go in each slice, and ujVerzio tracks the highest card version accepted so far.
        /// </summary>
        private bool _sendKartyak(uint kartyaVerzio, out uint ujVerzio)
        {
            ujVerzio = kartyaVerzio;
            try
            {
                DataTable dt = _repoKartya.KartyaTablaLekerdezesEszkozhoz(EszkozRekordId, kartyaVerzio);
                int length = dt.Rows.Count;

                int TableSize = _repoKartya.KartyaTablaMeretLekerdezes();

                // Up to 13 cards go in each packet. For example, 40 cards are sent as 13, 13, 13
                // and 1.
                int packetSize = 13;
                int i, j;
                int index = 0;

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                                    "Kártya tábla mérete: {0}, leküldendő kártyák száma: {1} ",
                                    TableSize, length);

                PacketKartyaTabla packetKT = new PacketKartyaTabla();
                BasePacketWithData txPacket = new BasePacketWithData((byte)PacketType.PT_KARTYA_TABLA, DeviceAddress, packetKT);
                BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();

                int slice = 0;

                while (length > 0)
                {
                    packetKT = new PacketKartyaTabla();
                    packetKT.TableSize = (ushort)TableSize;
                    j = length;
                    if (j > packetSize) j = packetSize;

                    for (i = 0; i < j; i++)
                    {
                        packetKT.AddCard(dt.Rows[index++]);
                    }

                    txPacket.Data = packetKT;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya tábla küldése. Szelet: {0}", slice++);

                    int ii = 0;
                    int maxErrors = 3;
                    while (ii < maxErrors)
                    {
                        CallCommand(txPacket, rxPacket, Timeout);
                        if (rxPacket.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                                        "Az eszköz hibával válaszolt a kártya tábla küldésekor!");
                            ii++;
                            Thread.Sleep(100);
                            if (ii == maxErrors)
                                return false;
                        }
                        else
                        {
                            // GetMaxVerzio gives the highest card version in the accepted slice.
                            // ujVerzio only ever moves up.
                            uint localMax = packetKT.GetMaxVerzio();
                            if (localMax > ujVerzio)
                                ujVerzio = localMax;
                            break;
                        }
                    }

                    length -= j;
                }
                return true;
            }
            catch (Exception e)
            {
                this.LogException(e, "SendKartyak", "Hiba a kártyák küldésekor");
                throw e;
            }
        }

        /// <summary>
        /// Sends the full index table, whatever the version passed in. Each slice carries that
        /// version, the total row count and its starting offset. For example, 250 rows go at
        /// offsets 0, 110 and 220, with 110, 110 and 30 entries.
        /// </summary>
        private bool _sendIndexTabla(uint indexTableVerzio)
        {
            try
            {
                DataTable dt = _repoKartya.KartyaIndexTabla2();
                int length = dt.Rows.Count;

                // Up to 110 entries go in each packet. Index is the row offset of the slice's
                // first entry, and TableSize is the full row count.
                int packetSize = 110;
                int i, j;
                int index = 0;

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                                    "Kártya index tábla mérete: {0} ", length);

                PacketIndexTabla packetIT = new PacketIndexTabla();
                BasePacketWithData txPacket = new BasePacketWithData((byte)PacketType.PT_INDEX_TABLA, DeviceAddress, packetIT);
                BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();

                while (length > 0)
                {
                    packetIT = new PacketIndexTabla();
                    packetIT.Verzio = indexTableVerzio;
                    packetIT.TableSize = (ushort) dt.Rows.Count;
                    packetIT.Index = (ushort) index;
                    j = length;
                    if (j > packetSize) j = packetSize;

                    for (i = 0; i < j; i++)
                    {
                        packetIT.AddIndex(dt.Rows[index++]);
                    }

                    txPacket.Data = packetIT;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Index Tábla kuldese.");

                    CallCommand(txPacket, rxPacket, Timeout);
                    int ii = 0;
                    int maxErrors = 3;
                    while (ii < maxErrors)
                    {
                        if (rxPacket.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                                        "Az eszköz hibával válaszolt az Index tábla küldésekor!");
                            ii++;
                            Thread.Sleep(100);
                            if (ii == maxErrors)
                                return false;
                        }
                        else
                        {
                            break;
                        }

                    }

                    length -= j;
                }

                return true;
            }
            catch (Exception e)
            {
                this.LogException(e, "_sendIndexTabla", "Hiba az index tábla küldésekor");
                throw e;
            }
        }

        /// <summary>
        /// Pingelés 175-el, ami azonos a hardconded hardveridvel,
        /// byte-nyi válasz érkezik vissza
        /// </summary>
        private bool _ping()
        {
            BasePacketWithDataArray txPacket = new BasePacketWithDataArray((byte)PacketType.PT_PING, new byte[] { (byte)RFIDTerminalPacketType.RFIDTERMINAL_PT_ID_HARDCODED });
            BasePacketWithDataArray rxPacket = new BasePacketWithDataArray();
            // The reply buffer holds the single byte the ping returns.
            rxPacket.Adatok = new byte[1];
            return CallCommand(txPacket, rxPacket, Timeout);
        }

    }
}
