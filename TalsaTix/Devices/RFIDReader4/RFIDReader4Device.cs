/*
 * Runs one RFID reader connection through the inherited packet link and the repositories.
 * StartProcess identifies the device by serial number and registers the connection. It runs any
 * pending firmware update, then loads the saved state, the settings and the pending commands into
 * fields. MainProcess is then called again and again; each call runs a fixed sequence of steps,
 * most of them gated by their own DateTime deadline. Those steps run commands, keep settings and
 * the card, card group and index tables in step by version, and copy device log files into the
 * database one file per cycle. The cached _statusExtendedPacket is the shared reference: polling
 * refreshes it, and successful sends update its version fields so they are not sent again.
 */
using System;
using System.Collections.Generic;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Data;
using TalsaTix.Communications;
using Babilon.Szerver;
using System.IO;
using TalsaTix.Log;
using System.Threading;
using TalsaTix.Xml;
using TalsaTix.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text;

namespace TalsaTix.Devices.RFIDReader4
{
    /// <summary>
    /// Works through members it inherits from Device, such as the packet link _pd, CallCommand,
    /// Timeout, the display form _form, the display wrapper _dbpwd and the repositories named
    /// _repo*.
    /// </summary>
    public class RFIDReader4Device : Device, IDevice
    {
        /// <summary>
        /// Number of firmware bytes sent per flash write. It is also the step added to the flash
        /// address after each accepted chunk, and it is one of the values in the update state file.
        /// </summary>
        private static int PACKETSIZE = 192;

        /// <summary>
        /// Folder searched for firmware images. GetFirmware returns -1 when it does not exist, so
        /// no update is attempted.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");

        /// <summary>
        /// Main log table of this device, named after the record id; for example id 7 gives
        /// ESZKOZ_NAPLO_7. Only full status entries are inserted here.
        /// </summary>
        private string _naploTablaNev;

        /// <summary>
        /// Special log table of this device, for example ESZKOZ_NAPLO_SPEC_7 for id 7. Card
        /// entries, unknown-card rows and every other entry type go here.
        /// </summary>
        private string _naploTablaNevSpec;

        /// <summary>
        /// File number handed to the factory reset and initialisation commands. It is set to the
        /// read index after each stored or placeholder file; the skip-ahead after some damage codes
        /// changes only the read index.
        /// </summary>
        private uint _adatbazisFileSorszam;

        /// <summary>
        /// Number of the next log file to request from the device. It moves forward only after that
        /// file, or a placeholder for it, is committed.
        /// </summary>
        private uint _olvasasiFileSorszam;

        /// <summary>
        /// Settings version last read from the database. It is compared with the ParamsVersion the
        /// device reports to decide whether settings must be sent.
        /// </summary>
        private ushort _beallitasVerzio;

        /// <summary>
        /// Error items of this connection. StartProcess copies the IsGenerated flags from the
        /// stored record into it, and EndProcess saves it back into the record's XML.
        /// </summary>
        private HibaItemList _hibaItemList;

        /// <summary>
        /// Each _dt...Logic field below is the earliest time its step may run again. A step runs
        /// when DateTime.Now passes the field, then moves the field forward by its own period.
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

        /// <summary>
        /// The constructor does not set this field, so it starts at DateTime.MinValue and the state
        /// is saved on the first cycle.
        /// </summary>
        private DateTime _dtEszkozAllapotFrissitesAdatbazisbaLogic;

        /// <summary>
        /// Extended ID reply. StartProcess puts _idPacket inside it before asking for it, and
        /// afterwards takes _idPacket back out of it.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;

        /// <summary>
        /// Basic ID reply, holding the serial number, the software version and the hardware and
        /// software strings used in logs and error reports.
        /// </summary>
        private IDPacketNew _idPacket;

        /// <summary>
        /// Last status read from the device. Its write index and table and settings versions drive
        /// the log reader and the sync steps, and those steps overwrite its version fields after a
        /// successful send.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;

        /// <summary>
        /// Settings kept for this device. They come from the database or, when the device reports
        /// version 0xFFFE, from the device itself.
        /// </summary>
        private RFIDReader4Parameters _settingsPacket;

        /// <summary>
        /// PC-side settings. _calcSettingsPCVariables copies the status poll period and the log
        /// time source out of them.
        /// </summary>
        private ParametersPC _settingsPacketPC;

        /// <summary>
        /// Data shown for this connection. Its Verzio is raised before each push to the form, and
        /// it carries the connection record and the state packet.
        /// </summary>
        public DeviceInformation _deviceInformation;

        /// <summary>
        /// Connection record. StartProcess fills it with the link name and server time, and
        /// EndProcess adds the disconnect time.
        /// </summary>
        private DBCsatlakozas _dbCsatlakozas;

        /// <summary>
        /// Live state of the device: status bits, read and write indexes, the unsynced count and
        /// the cycle time. It is restored from the database at start and saved every 10 minutes and
        /// on disconnect.
        /// </summary>
        public RFIDReader4AllapotPacket _ap;

        /// <summary>
        /// Status poll period in milliseconds, taken from the PC settings. 0 turns polling off.
        /// </summary>
        private uint _statuszLekerdezesPeriodusIdo;

        /// <summary>
        /// Commands waiting to be run. _parancsElvegzoLogic empties it after every pass and reloads
        /// it only when IsUjParancs is set.
        /// </summary>
        private List<DBParancs> _listCommands;

        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        private DateTime _dtStatusLogic;

        /// <summary>
        /// True when log entries use the server's time. It is copied into each log file header
        /// before parsing.
        /// </summary>
        private bool _isNaploIdoSzerver;

        /// <summary>
        /// Repository for this reader type's log files. StartProcess creates it, and it writes both
        /// normal and placeholder log file rows.
        /// </summary>
        private RFIDReader4NaploRepository _repoRFIDReader4Naplo;

        /// <summary>
        /// Updates the device firmware to the given version and returns true only after the whole
        /// image is written and the final boot loader command is sent. Any failure along the way
        /// returns false. Exceptions are logged and thrown again, and the finally block clears the
        /// progress either way.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool result = false;

                #region szoftververzió ellenőrzés
                // The update is skipped when the device already runs the requested version. The
                // method then returns false.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                    return result;
                }
                else
                {
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);
                }
                #endregion

                #region Firmware betöltése
                // Null means no file for this version was found or it is missing on disk.
                // GetFirmwareData has already logged why.
                byte[] firmware = GetFirmwareData(verzio);
                if (firmware == null)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return result;
                }
                #endregion

                #region HEX levágása, ha van
                // An image starting with the "HEXENC" marker has a 16-byte header, which is cut
                // off before sending. Other images are sent whole.
                byte[] hexenc = Packets.GetBytesFromString("HEXENC");

                // Compares the first bytes of the image with the marker; a single mismatch makes
                // it a plain image.
                bool isHexEnc = true;
                for (int i = 0; i < hexenc.Length; i++)
                {
                    if (firmware[i] != hexenc[i])
                    {
                        isHexEnc = false;
                        break;
                    }
                }

                if (isHexEnc)
                {
                    // Example: a 1000-byte marked image becomes 984 bytes, starting at its
                    // seventeenth byte.
                    byte[] firmwareTmp = new byte[firmware.Length - 16];
                    Buffer.BlockCopy(firmware, 16, firmwareTmp, 0, firmwareTmp.Length);
                    firmware = firmwareTmp;
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }
                #endregion

                #region Szinkronizálás
                int startCounter = 0;
                bool syncLogic = false;
                // Address synchronisation is tried up to 5 times before the update gives up.
                while (startCounter < 5)
                {
                    // Sync uses the link address, the device type id and the serial number, and is
                    // retried at once without a delay.
                    if (!_pd._AddrSyncLogic(DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                    {
                        startCounter++;
                        continue;
                    }
                    else
                    {
                        syncLogic = true;
                        break;
                    }
                }
                // After five failed syncs the update stops before anything on the device is
                // erased.
                if (!syncLogic) return false;
                #endregion

                bool isClearended = false;

                #region Clear parancs küldése

                if (!isClearended)
                {
                    // Flash erase request, sent before any write, with no data of its own.
                    BasePacket clearPacket = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray responseClear = new BasePacketWithDataArray();

                    // CallCommand returning false means no usable answer; the update stops and
                    // flash is left as the device leaves it.
                    if (!CallCommand(clearPacket, responseClear, Timeout, null))
                    {
                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return result;
                    }

                    // A first response byte of 0 means the device refused the clear, and no flash
                    // write is started.
                    if (responseClear.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return result;
                    }
                }
                #endregion

                #region Firmware.bin küldése

                // The flash address starts at 0 and advances by PACKETSIZE only after an accepted
                // chunk. A rejected chunk is resent unchanged, and more than 5 rejections in a row
                // abort the update.
                FlashWriteRequestPacket requestWrite = new FlashWriteRequestPacket((uint)0, new byte[PACKETSIZE]);
                // The request is wrapped once and reused. Later changes to requestWrite.Data and
                // FlashAddress change what the next send carries.
                BasePacketWithData writeDataPacket = new BasePacketWithData(requestWrite);
                writeDataPacket.Command = Command.FLASH_IRAS;

                // CallCommand fills this packet through its wrapper, so IsSuccess is read from it
                // after each send.
                FlashWriteResponsePacket responseWrite = new FlashWriteResponsePacket();
                BasePacketWithData writeResponseData = new BasePacketWithData(responseWrite);
                int retryCount = 0;
                // The image is read from memory in PACKETSIZE pieces straight into the request's
                // data buffer.
                using (MemoryStream ms = new MemoryStream(firmware))
                {
                    // A read of 0 bytes ends the loop, so an empty image sends no chunks.
                    int readByteCount = ms.Read(requestWrite.Data, 0, PACKETSIZE);
                    // Counts accepted chunks starting from 1. It feeds the progress figure and the
                    // state file.
                    int writedFlashCount = 1;

                    while (readByteCount > 0)
                    {
                        #region Olvasott byteok küldése
                        // A missing response to a chunk aborts at once with no retry, and each
                        // chunk waits up to 10000 ms.
                        if (!CallCommand(writeDataPacket, writeResponseData, 10000, null))
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", writeDataPacket.PacketID, requestWrite.FlashAddress);
                            return result;
                        }
                        if (!responseWrite.IsSuccess)
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", writeDataPacket.PacketID, requestWrite.FlashAddress, responseWrite.IsSuccess);
                            // Rejections are counted only while consecutive; an accepted chunk
                            // sets the count back to 0.
                            retryCount++;
                            if (retryCount > 5)
                            {
                                DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return result;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", writeDataPacket.PacketID, requestWrite.FlashAddress, writedFlashCount);
                            retryCount = 0;
                            requestWrite.FlashAddress += (uint)PACKETSIZE;
                            readByteCount = ms.Read(requestWrite.Data, 0, PACKETSIZE);
                            // The percentage uses the chunk count before it is incremented.
                            // Example: the third accepted 192-byte chunk of a 1920-byte image
                            // gives 3*192/1920*100 = 30.
                            var progress = (byte)(((double)(writedFlashCount++ * PACKETSIZE)) / firmware.Length * 100);
                            DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, "Letöltése állapota: {0}%", progress);

                            #region BootLoader file készítés
                            try
                            {
                                // The state file holds the version, the chunk size and the count
                                // of written chunks, one per line, named after the serial number.
                                // It is deleted when the update ends or is aborted.
                                File.WriteAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"), new string[] { verzio.ToString(), PACKETSIZE.ToString(), writedFlashCount.ToString() });
                            }
                            catch (Exception ex)
                            {
                                LogException(ex, nameof(BootLoader), "Hiba a boot loader állapotának file-ba mentésekor!");
                            }
                            #endregion

                            #region DeviceInformation frissítése
                            // Progress goes to the display right away, with Verzio raised so the
                            // push counts as a new version.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = progress;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                            #endregion
                        }
                        #endregion

                        #region firmware létezésének ellenőrzése

                        FileInfo firmwareFile;
                        bool isFirmwareHexEnc = false;
                        // The firmware file is looked up again after every chunk. If it is no
                        // longer found, the update stops, progress is reset and the state file is
                        // removed.
                        if (GetFirmware(verzio, out firmwareFile, out isFirmwareHexEnc) < 0)
                        {
                            #region DeviceInformation frissítése
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            #endregion

                            #region BootLoader file törlése
                            if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                            {
                                File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));
                            }
                            #endregion

                            return result;
                        }

                        #endregion
                    }
                }

                #region BootLoader file törlése
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                {
                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "BootLoaderFile törölve");

                }
                #endregion
                #endregion

                #region DeviceInformation frissítése
                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);
                #endregion

                // Success is reported once every chunk is accepted, the state file is removed and
                // progress is reset.
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "BootLoader parancs kuldese...");

                // The final command is sent without waiting for a response, and the device is not
                // contacted afterwards.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes());

                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "A frissites sikeres volt.");
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                // The error is logged here and thrown on. The finally block still clears the
                // progress.
                LogException(ex, nameof(BootLoader), "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // Progress is always reset and the change flagged, so the display never keeps a
                // stale percentage after success, failure or an exception.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        private static int IndexOf(byte[] data, byte[] value)
        {
            int matchLength;
            for (int i = 0; i < data.Length; i++)
            {
                matchLength = 0;
                while (data[i + matchLength] == value[matchLength])
                {
                    matchLength++;
                    if (matchLength == value.Length)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Megkeresi a paraméterben meghatározott verziójú firmware fájlt.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            // Looks for a file of the given version for this device type. Plain images are checked
            // first, so a plain file wins over a marked file with the same version. Returns the
            // version on success and -1 otherwise, with fi null and isHexEnc false when nothing
            // matches.
            fi = null;
            isHexEnc = false;
            // Both out values are set before any early return, so callers can test fi for null.
            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);

            if (!di.Exists) return -1;

            // Candidate files for this device type id, taken from the firmware folder.
            List<FileInfo> hexFireware = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            List<FileInfo> hexEncFireware = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            // With no candidates of either kind the search fails without reading any name.
            if (hexFireware.Count == 0 && hexEncFireware.Count == 0) return -1;

            // A name that cannot be parsed is logged and skipped, and the search goes on with the
            // next file.
            foreach (FileInfo f in hexFireware)
            {
                try
                {
                    if (GetFileVersion(f) == verzio)
                    {
                        fi = f;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, nameof(GetFirmware), "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo f in hexEncFireware)
            {
                try
                {
                    if (GetFileVersion(f) == verzio)
                    {
                        fi = f;
                        isHexEnc = true;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, nameof(GetFirmware), "Hiba a file verziójának meghatározásakor!");
                }
            }

            // No candidate had the wanted version.
            return -1;
        }

        /// <summary>
        /// Visszaadja a file-ban meghatározott verziószámot.
        /// </summary>
        private int GetFileVersion(FileInfo file)
        {
            // The version is the second dot-separated part of the file name. For example
            // "a.37.hex" gives 37. Fewer than three parts, or a part that is not a number, gives
            // 0.
            string[] separators = { "." };
            string[] parts = file.Name.Split(separators, StringSplitOptions.None);

            if (parts.Length < 3) return 0;

            int d = 0;
            int.TryParse(parts[1], out d);
            return d;
        }

        /// <summary>
        /// Loads the whole image for the given version into memory. GetFirmware's return value is
        /// not used; fi being null, or a file gone from disk, decides the outcome and gives null.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo firmwareFile;
            bool isHexEnc = false;
            GetFirmware(verzio, out firmwareFile, out isHexEnc);
            // Returns null when no matching file exists. The hardware string is logged to help
            // match the file name.
            if (firmwareFile == null || !firmwareFile.Exists)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }
            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Firmware file: {0}", firmwareFile.FullName);
            // The full file is read at once and handed back unchanged; BootLoader strips any
            // marker header afterwards.
            byte[] firmware = File.ReadAllBytes(firmwareFile.FullName);
            return firmware;
        }

        /// <summary>
        /// Copies identity fields from the database record and sets each deadline to now, so those
        /// steps run on the first cycle. No device traffic happens here; that starts in
        /// StartProcess.
        /// </summary>
        public RFIDReader4Device(DBDevice device)
        {
            DBDevice = device;
            _naploTablaNev = $"ESZKOZ_NAPLO_{DBDevice.Id}";
            _naploTablaNevSpec = $"ESZKOZ_NAPLO_SPEC_{DBDevice.Id}";
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // A failed command's state is reduced by this amount.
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
            _hibaItemList = new HibaItemList();
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();
            IsConnected = true;
        }

        /// <summary>
        /// Start-up order matters. The ID comes first because the serial number decides whether to
        /// go on. The connection is registered next, then a pending firmware update runs before
        /// anything else. Only then come the extended ID, status, commands, saved state and
        /// settings, and a firmware path that returns ends start-up early.
        /// </summary>
        public override void StartProcess()
        {
            // The log repository shares the database manager _dm with the other repositories.
            _repoRFIDReader4Naplo = new RFIDReader4NaploRepository(new RepositoryInfo(_dm));
            // Fills _idPacket in place; its serial number is checked next.
            _getID(_idPacket);
            _idExtendedPacket.IDPacket = _idPacket;
            // The serial number from the device replaces the one from the constructor for the rest
            // of the session.
            GyariSzam = _idPacket.GyariSzam;

            // A serial number of 0 in the ID response means the device cannot be identified. The
            // link is dropped before any database record or connection entry is made.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation($"Az eszköz gyári száma az ID válaszban: 0!");
                DeviceLogger.AddLog($"{_idPacket.GyariSzam}", LogLevel.Information, $"Az eszköz gyári száma az ID válaszban: 0!");
                _pd.Disconnect();
                return;
            }
            Program.LogInformation($"{NAME} CSATLAKOZOTT, GYÁRI SZÁM: {GyariSzam}, NÉV: {DBDevice.Nev}, HARDVER: {_idPacket.HardverString}, SZOFTVER: {_idPacket.SzoftverString}, REKORD_ID: {DBDevice.Id}");
            // Stores the ID reply's details in the device record.
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            // Only error types already in this connection's list take the stored flag; other
            // stored types are ignored.
            foreach (var item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
            }

            // The display object is rebuilt for each connection from the refreshed record.
            _deviceInformation = new DeviceInformation(DBDevice);
            // Display versions start at 2 and are raised by one before each later push.
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData((byte)2, EszkozRekordId, _deviceInformation);

            DBEszkozSeged segedTabla = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
            // Reading resumes at the file after the last one stored in the database, for example
            // stored 41 gives next file 42.
            _adatbazisFileSorszam = (uint)segedTabla.FileSorszam + 1;
            _olvasasiFileSorszam = _adatbazisFileSorszam;

            // Connection record: the link layer's name goes in the IP field and the connect time
            // is server time in both forms.
            _dbCsatlakozas = new DBCsatlakozas();
            _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
            _dbCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            // Registering the connection must come before the firmware check, because the update
            // path returns early.
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            #region Boot Loader firmware küldése

            // Commands are read here only to find a firmware update; the list is read again after
            // the extended ID.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            // A pending firmware update is run before any other start-up step. The command is
            // marked done on success or when the device already runs that version. Otherwise its
            // state is reduced as in the command logic, and the connection is dropped.
            foreach (var cmd in _listCommands)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {cmd.Kod.ToString("X2")}, Parancs Id: {cmd.Id}");
                if (cmd.Kod == Command.BOOT_LOADER)
                {
                    // The first parameter byte is the target firmware version.
                    if (BootLoader(cmd.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(cmd, (short)DBParancsAllapot.Elvegezve);
                        IsConnected = false;
                        return;
                    }

                    // BootLoader returns false when the device already runs this version, so this
                    // check marks the command done in that case instead of reducing its state.
                    if (_idPacket.SzoftverVerzio == cmd.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(cmd, (short)DBParancsAllapot.Elvegezve);
                        break;
                    }

                    // The same reduction as in _parancsElvegzoLogic; for example a state of 0
                    // becomes -3.
                    if ((short)cmd.Allapot < ConfigSettings.ParancsAllapotHatar)
                    {
                        _repoParancs.ParancsAllapot(cmd, (short)((short)cmd.Allapot - MaxErrorCount));
                        _repoParancs.ParancsTorles(cmd);
                    }
                    else
                        _repoParancs.ParancsAllapot(cmd, (short)((short)cmd.Allapot - MaxErrorCount));

                    // Waits one second, then gives up the connection without running the rest of
                    // start-up.
                    Thread.Sleep(1000);
                    IsConnected = false;
                    return;
                }
            }
            #endregion

            // Reads the extended ID, which also carries the command record id and the maximum log
            // index used below.
            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;

            // Reads the status that later steps use as the device's current versions and write
            // index.
            _getStatusExtended(_statusExtendedPacket);

            #region Parancs állapot frissítése
            // Values 0 and uint.MaxValue mean no command is stored in the device. Otherwise the
            // command it reports is marked done (state 2) if it is still below that state.
            if (_idExtendedPacket.ParancsTablaRekordId != 0 && _idExtendedPacket.ParancsTablaRekordId != uint.MaxValue)
            {
                // Looks up the command record id the device reported.
                DBParancs p = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
                if (p.Kod > 0 && p.Allapot < (short)DBParancsAllapot.Elvegezve)
                {
                    _repoParancs.ParancsAllapot(p, (short)DBParancsAllapot.Elvegezve);
                }
            }
            #endregion

            #region Eszköz parancs lekérdezése
            // Read again so the list reflects any state changes made above.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            #endregion

            // A fresh state packet is used when no stored state exists.
            _ap = new RFIDReader4AllapotPacket();
            // Stored state is a hex string of the packet's bytes, as written by EndProcess and the
            // periodic save.
            string s = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            // Saved state is optional. A missing or unreadable hex string leaves a fresh state
            // packet, which the live status below then fills in.
            if (!string.IsNullOrEmpty(s))
            {
                try
                {
                    _ap.FromBytes(Packets.GetByteArrayFromHexText(s));
                }
                catch (Exception ex)
                {
                    LogException(ex, nameof(StartProcess), $"Eszköz állapot értelmezés >> Hiba a {NAME} Start Processzben");
                }
            }

            // Live status values replace the restored ones, and the time stamp is set to server
            // time.
            _ap.RefreshFromStatusPacket(_statusExtendedPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            ((_ap.StatusBasePacket) as RFIDReader4DisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
            _deviceInformation.AllapotPacket = _ap;

            #region Eszköz beállítás lekérdezése
            // The as cast gives null when the repository returns a different settings type.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDReader4Parameters;
            #endregion

            #region Eszköz beállítás verzió lekérdezése
            // The database settings version is kept apart from the settings so the two can be
            // compared cheaply each cycle.
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            #endregion

            // Must follow loading _ap and the status, because it reads both.
            _setSzinkronizalatlanNaplokSzama();

            #region PC beállítás lekérdezése
            // PC settings feed the poll period and the log time source.
            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            _calcSettingsPCVariables();
            #endregion

            // First push of this connection's data to the display.
            _form.AddDeviceInformation(_dbpwd);
        }

        /// <summary>
        /// One cycle of the connection. CommunicationException drops the connection. Any other
        /// exception is logged and reported through SendHibaEmail, the cycle waits 100 ms and the
        /// connection stays up, so the next cycle tries again from the top.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // The link and the database manager are pointed at this device's logger on every
                // cycle.
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

                // Start of the cycle, read by _ciklusIdoRefreshLogic to measure the cycle time.
                _tickcount = Environment.TickCount;

                // The display push is done first, so changes flagged in the last cycle appear
                // before new work starts.
                _deviceInformationRefreshLogic();

                _eszkozFrisstioLogic();

                _parancsElvegzoLogic();

                _beallitasLogic();

                _beallitasPCLogic();

                _statusLogic();

                _kartyaCsoportTablaLogic();

                _kartyaTablaLogic();

                _indexTablaLogic();

                // Log reading comes after the status and table steps, so it uses the write index
                // just polled.
                _naploOlvasoLogicWithFileId();

                _oraFrissitoLogic();

                _ciklusIdoRefreshLogic();

                _eszkozAllapotFrissitesAdatbazisbaLogic();
            }
            catch (CommunicationException cex)
            {
                LogException(cex, nameof(MainProcess), $"Hiba a {NAME} Main Processzben");
                Thread.Sleep(100);
                // Marking the connection down lets it be opened again later; this cycle ends here.
                IsConnected = false;
            }
            catch (Exception ex)
            {
                // Any other error, including database errors rethrown by the log reader, ends up
                // here.
                LogException(ex, nameof(MainProcess), $"Hiba a {NAME} Main Processzben");
                try
                {
                    Program.SendHibaEmail($"{NAME} Main Processz hiba! EszközId: {EszkozRekordId}; gyári szám:{_idPacket.GyariSzam}, Név: {DBDevice.Nev}, Megjegyzés: {DBDevice.Megjegyzes}, szoftververzió: {_idPacket.SzoftverString}; Csatorna: {_pd.Csatorna.Nev}; HIBA: {ex.ToString()}");
                }
                catch (Exception exex)
                {
                    LogException(exex, nameof(MainProcess), $"Exception >> Hiba a {NAME} Main Processzben");
                }
                // The short sleep keeps a repeating error from spinning the loop.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Closes the connection record with the server time and saves the packet counters and
        /// restart count. State and error items are saved only when start-up finished.
        /// </summary>
        public override void EndProcess()
        {
            // The record is null when start-up stopped before registering the connection, for
            // example on a serial number of 0.
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            if (DBDevice != null)
            {
                // Packet counters are written even when start-up did not finish.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();

                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                // State and error items are saved only if start-up completed, so a half-started
                // connection does not overwrite stored state.
                if (isStartProcessFinished)
                {
                    if (_ap != null)
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                    DBDevice.HibaItemList = _hibaItemList;
                    XmlExtendedDocument xDoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xDoc.OuterXml);

                    if (_deviceInformation != null)
                    {
                        _deviceInformation.Verzio += 1;
                        _form.AddDeviceInformation(_dbpwd);
                    }
                }
            }
        }

        /// <summary>
        /// Drops references to the packets and display data; it sends nothing to the device.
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
        /// Counts every packet received for this device; EndProcess writes the total to the
        /// database.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
        }

        /// <summary>
        /// Writes both counters kept on the record to the database.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Ez a logika minden 10 ms-ben ellenőrzi, hogy érvénybe lépett e változás. Ha igen akkor elküldi az új állapotot.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            // Pushes device information at most every 10 ms, and only when something changed.
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                // The flag is set by many steps; one push covers all changes since the last push.
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        /// <summary>
        /// A parancsokat elvégzi.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            // IsUjParancs is set outside this class. Only then is the command list read again from
            // the database.
            if (IsUjParancs)
            {
                // Replaces the list, so commands still pending in the database are picked up
                // again.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // Commands are only run after a successful ping. On failure the method returns before
            // the list is cleared, so the commands are tried again next cycle.
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception exping)
                {
                    LogException(exping, nameof(_parancsElvegzoLogic), $"Pingelés sikertelen!");
                    return;
                }
            }
            // Each command is handled in its own try, so one failure does not stop the rest of the
            // list.
            foreach (DBParancs cmd in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Parancs végrehajtása... Parancs kód (hex): {cmd.Kod.ToString("X2")}, Parancs Id: {cmd.Id}");
                    #region 12: Boot Loader
                    if (cmd.Kod == Command.BOOT_LOADER)
                    {
                        // A failed firmware update throws so the command's state is reduced. A
                        // successful one drops the connection so the device is found again.
                        if (!BootLoader(cmd.Parameterek[0])) throw new Exception($"Szoftverfrissítés sikertelen!");
                        IsConnected = false;
                    }
                    #endregion

                    #region 34: Gyari allapot
                    else if (cmd.Kod == Command.GYARI_ALLAPOT)
                    {
                        try
                        {
                            // The factory reset packet carries the next log file number and the
                            // command id.
                            _gyariAllapot(_adatbazisFileSorszam, cmd);
                        }
                        finally
                        {
                            // Factory reset, reset and initialisation always drop the connection,
                            // even when the call throws.
                            IsConnected = false;
                        }
                    }
                    #endregion

                    #region 32: Reset
                    else if (cmd.Kod == Command.RESET)
                    {
                        try
                        {
                            _reset(cmd);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    #endregion

                    #region 36: Inicializalas
                    else if (cmd.Kod == Command.INICIALIZALAS)
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, cmd);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    #endregion

                    #region 1: Ujraindulasok szamanak nullazasa
                    else if (cmd.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // Clears the restart counter both in the database and on the displayed
                        // record.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    #endregion

                    #region 5: Kuldott FogadottCsomagok nullazasa
                    else if (cmd.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
                    {
                        // Clears both packet counters in the database and on the displayed record.
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    #endregion

                    #region 72: Dátum és idő beállítása
                    else if (cmd.Kod == Command.SET_DATETIME)
                    {
                        // Sends the server's current time, tied to this command.
                        _sendDateTime(cmd);
                    }
                    #endregion

                    #region 68: Parameter set
                    else if (cmd.Kod == Command.SET_SETTINGS_ALL)
                    {
                        // The command's parameter bytes are parsed as a full settings block.
                        RFIDReader4Parameters p = new RFIDReader4Parameters();
                        p.FromBytes(cmd.Parameterek);
                        // Stores the settings first, then reads the database version back, so the
                        // version compared below is the new one.
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, p);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                        // The settings are sent by command only if the device's version still
                        // differs, for example when the asynchronous version message never
                        // arrived.
                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            // ez csak akkor fusson le, ha az aszinkron parancs nem tudott végrehajtódni
                            _setSettingsAll(p, cmd);
                        }
                    }
                    #endregion

                    #region 100010: Onallo relevezerles start
                    else if (cmd.Kod == Command.RELE_BE)
                    {
                        // Translates the extended code into the command byte for this device type.
                        byte command = Command.GetCommand(cmd.Kod, DBDevice.EszkozTipus.Id);
                        BasePacketWithDataArray response = new BasePacketWithDataArray() { Adatok = new byte[0] };
                        // The parameter block is one byte 5 followed by the relay time as 4 bytes
                        // in BitConverter order. Example: 3000 on a little-endian host gives 05 B8
                        // 0B 00 00.
                        uint timeout = uint.Parse(_settingsPacket[RFIDReader4ParameterName.ReleIdo].Value);

                        var releTimeBytes = BitConverter.GetBytes(timeout);
                        byte[] parameters = new byte[5];
                        parameters[0] = 5; // relék illesztési fázisa
                        for (int i = 0; i < releTimeBytes.Length; i++)
                        {
                            parameters[i + 1] = releTimeBytes[i];
                        }
                        CallCommand(new BasePacketWithDataArray(command, parameters), response, Timeout, cmd);
                    }
                    #endregion

                    #region Általános parancsok
                    else
                    {
                        #region Basic Parancsok
                        // Codes below 255 are sent as the command byte directly. Larger codes are
                        // translated for this device type.
                        if (cmd.Kod < 255)
                        {
                            // The stored parameters are sent unchanged, and the response is read
                            // into an empty data array.
                            CallCommand(new BasePacketWithDataArray((byte)cmd.Kod, cmd.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, cmd);
                        }
                        #endregion
                        #region Bővett parancsok
                        else
                        {
                            // Extended codes are mapped to a device command byte through the
                            // device type.
                            byte command = Command.GetCommand(cmd.Kod, DBDevice.EszkozTipus.Id);
                            if (cmd.Kod == Command.RELE_KI)
                            {
                                // This extended command always gets the fixed block 5, 0, 0, 0, 0,
                                // whatever the stored parameters are.
                                CallCommand(new BasePacketWithDataArray(command, new byte[] { 5, 0, 0, 0, 0 }), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, cmd);
                            }
                            else
                            {
                                CallCommand(new BasePacketWithDataArray(command, cmd.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, cmd);
                            }
                        }
                        #endregion
                    }
                    #endregion

                    // State 2 marks the command as done, and a response text is stored only when
                    // one was set.
                    _repoParancs.ParancsAllapot(cmd, (short)DBParancsAllapot.Elvegezve);

                    // A response text is stored only when the command call produced one.
                    if (!string.IsNullOrEmpty(cmd.Valasz)) _repoParancs.ParancsValasz(cmd);
                }
                catch (Exception ex)
                {
                    // Any failure of a single command, including a failed firmware update, lands
                    // here.
                    try
                    {
                        // On failure the command's state is reduced by MaxErrorCount (3). If the
                        // state was already below the configured limit, the command is also
                        // deleted, so it is not retried forever.
                        if ((short)cmd.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(cmd, (short)((short)cmd.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(cmd);
                        }
                        else
                            _repoParancs.ParancsAllapot(cmd, (short)((short)cmd.Allapot - MaxErrorCount));
                    }
                    catch (Exception exconn)
                    {
                        LogException(exconn, nameof(_parancsElvegzoLogic), "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    // The original error is logged after the state update, whether or not that
                    // update worked.
                    LogException(ex, nameof(_parancsElvegzoLogic), "Hiba a prancs elvégző logikában!");
                }
            }
            // The list is emptied after each pass whatever the result. Commands are reloaded from
            // the database only when IsUjParancs is set.
            _listCommands.Clear();
        }

        /// <summary>
        /// Every 5 seconds: reloads the database settings when flagged, then either reads the
        /// settings from the device or sends the database settings, depending on the version the
        /// device reports.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                // IsUjBeallitas is set outside this class when the settings may have changed.
                if (IsUjBeallitas)
                {
                    // Settings are read again only when the database version really changed.
                    ushort verzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (verzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = verzio;
                        // The as cast gives null when the stored settings are of another type.
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDReader4Parameters;
                    }
                    IsUjBeallitas = false;
                }

                #region PAR Beállítások lekérdezése, beállítása
                // When the device reports version 0xFFFE, its settings are read and stored in the
                // database rather than overwritten from it.
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE)
                {
                    // Device settings are stored in the database, and the new version is written
                    // back to the device.
                    _getSettingsAll();
                }
                else if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                {
                    // ez csak akkor fusson le, ha az aszinkron parancs nem tudott végrehajtódni
                    _setSettingsAll(_settingsPacket);
                }
                #endregion

                // Settings are checked at most every 5 seconds.
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Overwrites the cached settings with the device's values, then saves them as the database
        /// settings.
        /// </summary>
        private void _getSettingsAll()
        {
            // Fills _settingsPacket in place with the device's reply.
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            // The new database version is written to the device and to the cached status, so the
            // next check sees them as equal and does not send the settings again.
            _setSettingsVersion(_beallitasVerzio);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Sends the given settings to the device, optionally tied to a command. It replaces the
        /// cached settings and stamps them with the database version.
        /// </summary>
        private void _setSettingsAll(RFIDReader4Parameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            // The packet carries the current database version, so after it is applied the device
            // reports the version the database has.
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            // The cached device version is set right after the send, so no resend is tried until a
            // later status poll reads the device's version again.
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout, null);
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, nameof(_asyncParameterVerzioValaszLogic), $"Hiba az aszinkron paraméter verzió válasz logikában!");
                throw ex;
            }
        }

        /// <summary>
        /// Every 5 seconds: reloads the PC settings when IsUjBeallitasPC is set, then flags the
        /// display.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Van új PC beállítás");
                    // The values derived from the settings are recalculated after each reload.
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;
                    _isDeviceInformationChanged = true;
                }
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Copies the poll period and works out the log time source from the PC settings.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
            // A NaploIdoForras above 0 means log times are taken from the server rather than the
            // device.
            _isNaploIdoSzerver = _settingsPacketPC.NaploIdoForras <= 0 ? false : true;

            DeviceLogger.AddLog(LogLevel.Information, $"PC paraméterek: StatuszLogikaPeriódusIdő: {_statuszLekerdezesPeriodusIdo}; NaploIdoSzerver: {_isNaploIdoSzerver}");
        }

        /// <summary>
        /// Runs each cycle but does work only when IsDBDeviceRefreshed is set. It rereads the
        /// record and ends the connection if the record is gone or its serial number changed;
        /// otherwise it takes on the current zone.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                // The fresh record is used for checks and for the zone; DBDevice itself is not
                // replaced.
                DBDevice device = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (device == null)
                {
                    LogInformation($"Az eszköz már nem szerepel az adatbázisban! eszközId: {EszkozRekordId}");
                    IsConnected = false;
                    return;
                }
                // A changed serial number on the same record means another device. The connection
                // is dropped so it can be identified again.
                if (device.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation($"Az eszköz gyári szám megváltozott! eszközId: Id:{EszkozRekordId} Gyári szám: {device.GyariSzam}");
                    IsConnected = false;
                    return;
                }

                // A null zone leaves the current zone in place.
                DBZona z = _repoEszkoz.EszkozZonaLekerdezes(EszkozRekordId);
                if (z != null) DBDevice.Zona = z;

                // The flag is cleared only on the path that keeps the connection.
                IsDBDeviceRefreshed = false;
            }
        }

        private void _statusLogic()
        {
            // A period of 0 turns status polling off, and the status from start-up is then kept.
            if (_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
            {
                // Refreshes the cached status, then the unsynced count and the state packet that
                // depend on it.
                _getStatusExtended(_statusExtendedPacket);
                // Must follow the status read, because it uses the new write index.
                _setSzinkronizalatlanNaplokSzama();
                _refreshAllapotPacket();
                // Next poll after the configured period, for example 2000 gives two seconds.
                _dtStatusLogic = DateTime.Now.AddMilliseconds(_statuszLekerdezesPeriodusIdo);
            }
        }

        private void _naploOlvasoLogicWithFileId()
        {
            // At most one log file is read per MainProcess cycle, and only while the read index is
            // behind the write index the device reported.
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                // Stays empty unless the device returned data, so a placeholder for a failed
                // request holds no bytes.
                byte[] fileAdat = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();
                // Set before parsing, so the header carries the time source for this file.
                logFile.LogFileHeader.IsSzerverDatumIdo = _isNaploIdoSzerver;
                try
                {
                    try
                    {
                        // Requests the file by its number. Packet-level failures are turned into a
                        // damaged-file record below.
                        LogReadResponseWithFileId response = _getLogFileWithFileId(_olvasasiFileSorszam);
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                        // The write index in the read response replaces the one from the last
                        // status, so the loop bound stays current between status polls.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = response.WriteIndex;
                        // Error 0 means the device returned the file. Any other code is mapped
                        // below.
                        if (response.Error == 0)
                        {
                            // Parses the header and data of the received file.
                            logFile.FromBytes(response.FileAdat);
                            fileAdat = logFile.Adat;
                            // A file the parser marks with code 2 is handled as damaged instead of
                            // being stored normally.
                            if (logFile.Serult == 2)
                            {
                                throw new LogException(2, LogError.GetLogErrorString(2));
                            }
                            else
                            {
                                // The read index moves forward only after the file and its entries
                                // are committed. If the database write throws, the same file is
                                // read again later.
                                _naploFileAdatbazisbaIrasa(logFile);
                                _olvasasiFileSorszam++;
                                _adatbazisFileSorszam = _olvasasiFileSorszam;
                                // The restart counter is updated only after a successful commit,
                                // so a rolled-back file never counts restarts.
                                _naploFileAction(logFile);
                            }
                        }
                        else
                        {
                            // The raw bytes the device sent with the error are kept for the
                            // placeholder row.
                            fileAdat = response.FileAdat;
                            // Device read error codes are mapped to stored damage codes, and
                            // anything unlisted becomes 254. The mapped code travels in the
                            // exception to the placeholder row.
                            switch (response.Error)
                            {
                                case 1:
                                    logFile.Serult = LogError.TulNagyIndex;
                                    break;
                                case 2:
                                    logFile.Serult = LogError.ElsodlegesMemoriaOlvasasiHiba;
                                    break;
                                case 3:
                                    logFile.Serult = LogError.ElsodlegesMemoriaFileIndexEltero;
                                    break;
                                case 4:
                                    logFile.Serult = LogError.BackupMemoriaOlvasasiHiba;
                                    break;
                                case 5:
                                    logFile.Serult = LogError.BackupMemoriaOlvasottFileIndexEltero;
                                    break;
                                case 6:
                                    logFile.Serult = LogError.ElsodlegesMemoriaKikapcsolva;
                                    break;
                                case 7:
                                    logFile.Serult = LogError.BackupMemoriaKikapcsolva;
                                    break;
                                default:
                                    logFile.Serult = LogError.Ismeretlen;
                                    break;
                            }
                            throw new LogException(logFile.Serult, LogError.GetLogErrorString(logFile.Serult));
                        }
                    }
                    catch (PacketException pex)
                    {
                        // Any packet-level failure while reading is recorded the same way as a
                        // damaged file, with code 4.
                        throw new LogException(LogError.PacketException, LogError.GetLogErrorString(LogError.PacketException));
                    }
                }
                catch (LogException sluex)
                {
                    // Placeholder path: records the failure, stores an empty-result row for the
                    // file number and moves on.
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Error, $"SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {_olvasasiFileSorszam}");
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, $"_naploOlvasoLogic >> HIBA: {sluex.ToString()}");
                    // The placeholder carries the damage code from the exception.
                    LogFileWithFileId sluLogFile = new LogFileWithFileId()
                    {
                        Serult = sluex.Serult
                    };
                    sluLogFile.Adat = fileAdat;
                    // The placeholder takes the file number that failed, so that number is counted
                    // as read.
                    sluLogFile.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    // The placeholder gets server time, since no usable device time exists.
                    sluLogFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    sluLogFile.LogFileHeader.DTDatumIdo = sluLogFile.LogFileHeader.DateTime.ToDateTime();
                    try
                    {
                        // The placeholder row and the last file number are written in one
                        // transaction. If that fails, it is rolled back, the read index does not
                        // move and the connection is dropped.
                        _dm.DBPort.BeginTransaction(true);
                        _repoRFIDReader4Naplo.RFIDReader4InsertNaploFileWithFileId(EszkozRekordId, sluLogFile);
                        _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                        _dm.DBPort.Commit();
                        // A damaged file is still stored as a placeholder row and counted as read,
                        // so the same file index is not requested again on every cycle.
                        _olvasasiFileSorszam++;
                        _adatbazisFileSorszam = _olvasasiFileSorszam;
                        // The status is fetched again so the skip check below compares against the
                        // device's current write index.
                        _getStatusExtended(_statusExtendedPacket);
                        if (sluex.Serult == 8 || sluex.Serult == 13 || sluex.Serult == 10)
                        {
                            // Only after damage codes 8, 10 and 13: once the device's write index
                            // is more than MaxNaploIndex files ahead, the older files can no
                            // longer be read, so reading jumps to the oldest one still held.
                            // Example: WriteFileIndex 1200, MaxNaploIndex 1000, read index 150
                            // gives a new read index of 200.
                            if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex && (_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex) > _olvasasiFileSorszam)
                                _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                        }
                    }
                    catch (Exception exlog)
                    {
                        // Rolls back the placeholder row and the file number together.
                        _dm.DBPort.Rollback();
                        LogException(exlog, "_naploOlvasoLogic", $"Hiba napló értelmezési logikában! fileSorszám: {_olvasasiFileSorszam}");
                        // Dropping the connection makes the same file be tried again once it is
                        // opened again.
                        IsConnected = false;
                    }

                    // A report goes to SendHibaEmail for every damaged file, whether or not the
                    // placeholder was stored.
                    try
                    {
                        Program.SendHibaEmail($"{NAME} Sérült logfile! EszközId: {EszkozRekordId}; gyári szám:{_idPacket.GyariSzam}, Név: {DBDevice.Nev}, Megjegyzés: {DBDevice.Megjegyzes}, szoftververzió: {_idPacket.SzoftverString}; Csatorna: {_pd.Csatorna.Nev}; HIBA: {sluex.ToString()}");
                    }
                    catch (Exception exex)
                    {
                        LogException(exex, nameof(_naploOlvasoLogicWithFileId), $"Exception >> Hiba a {NAME} _naploOlvasoLogicWithFileId eljárásban");
                    }
                }
                catch (DBException dbex)
                {
                    // Database errors are logged and reported, then thrown on to MainProcess's
                    // general handler.
                    LogException(dbex, "_naploOlvasoLogic", $"Adatbázis hiba a napló olvasó logikában! FileSorszám: {_olvasasiFileSorszam}");
                    try
                    {
                        Program.SendHibaEmail($"{NAME} Adatbázis hiba a napló olvasó logikában! EszközId: {EszkozRekordId}; gyári szám:{_idPacket.GyariSzam}, Név: {DBDevice.Nev}, Megjegyzés: {DBDevice.Megjegyzes}, szoftververzió: {_idPacket.SzoftverString}; Csatorna: {_pd.Csatorna.Nev}; HIBA: {dbex.ToString()}");
                    }
                    catch (Exception exex)
                    {
                        LogException(exex, nameof(_naploOlvasoLogicWithFileId), $"Exception >> Hiba a {NAME} _naploOlvasoLogicWithFileId eljárásban");
                    }
                    throw dbex;
                }
                catch (CommunicationException cex)
                {
                    // Thrown on, so MainProcess's CommunicationException handler drops the
                    // connection.
                    LogException(cex, "_naploOlvasoLogic", $"Kommunikációs hiba a napló olvasó logikában! FileSorszám: {_olvasasiFileSorszam}");
                    throw cex;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, reported and thrown on; the read index is left
                    // where it was.
                    LogException(ex, "_naploOlvasoLogic", $"Hiba a napló olvasó logikában! FileSorszám: {_olvasasiFileSorszam}");
                    try
                    {
                        Program.SendHibaEmail($"{NAME} Hiba a napló olvasó logikában! EszközId: {EszkozRekordId}; gyári szám:{_idPacket.GyariSzam}, Név: {DBDevice.Nev}, Megjegyzés: {DBDevice.Megjegyzes}, szoftververzió: {_idPacket.SzoftverString}; Csatorna: {_pd.Csatorna.Nev}; HIBA: {ex.ToString()}");
                    }
                    catch (Exception exex)
                    {
                        LogException(exex, nameof(_naploOlvasoLogicWithFileId), $"Exception >> Hiba a {NAME} _naploOlvasoLogicWithFileId eljárásban");
                    }
                    throw ex;
                }
                finally
                {
                    // This runs whatever the outcome, so the display always shows the current
                    // unsynced count.
                    _setSzinkronizalatlanNaplokSzama();
                    _isDeviceInformationChanged = true;
                }
            }
        }

        /// <summary>
        /// Stores one parsed log file and its entries. The order inside the transaction is file
        /// row, last file number, then per entry an optional log row and, for card events, a
        /// transaction event and a present-guest update.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
        {
            // Every row of one file is written in one database transaction: the file record, the
            // last stored file number, then each entry with its guest events. Any exception rolls
            // back the whole file and is rethrown, so the caller does not advance the read index.
            long id = 0;
            try
            {
                // Starts a transaction through the database manager; the same transaction is
                // committed or rolled back below.
                _dm.BeginTransaction(true);

                // File row first, so the file is recorded even when it holds no entries.
                _repoRFIDReader4Naplo.RFIDReader4InsertNaploFileWithFileId(EszkozRekordId, logFile);
                // The last stored file number is the current read index, written in the same
                // transaction as the file.
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                // Splits the file data into entries and fills BaseLogArray.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    // Parameters for this entry's insert are filled by _createRekordSqlWithFileId.
                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    // Picks the table and columns from the entry's packet type.
                    string sqlLog = _createRekordSqlWithFileId(baseLog, logFile, out parameters);

                    // An empty SQL string means the entry gets no row of its own. Its card event
                    // below is still handled.
                    if (!string.IsNullOrEmpty(sqlLog))
                        id = _repoNaplo.InsertNaploRekord(EszkozRekordId, sqlLog, parameters);

                    // Only the three card log types below lead to guest events; other types end
                    // after their log row.
                    switch (baseLog.LogTipus)
                    {
                        #region Belépés
                        // Entry, exit and passage entries differ only in the transaction event
                        // type (1, 4 and 3) and in the present-guest call. The card id is also
                        // used as the entry identifier.
                        case 110:
                            {
                                PacketKartyaSzam p = baseLog.ILog as PacketKartyaSzam;

                                // Finds the card and guest by card number and card standard; the
                                // number is read in MIFARE form.
                                DBKartyaIdVendegId k = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(p.GetKartyaSzam(DBKartya.MIFARE.Tipus), p.GetKartyaSzabvany());
                                // A card number not in the database gets a row in the special
                                // table with log type 535 and no guest transaction. The rest of
                                // the file carries on.
                                if (k == null)
                                {
                                    // The unknown card is stored in the special table, and
                                    // processing goes on with the next entry.
                                    _ismeretlenKartyaEsemenyRegisztracio(p, baseLog.DTDatumIdo);
                                    continue;
                                }

                                // Transaction event filled from the card, this device, the
                                // device's zone and the entry's time.
                                DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                                te.BelepesiAzonosito = (uint)k.KartyaId;
                                te.Kartya.Id = k.KartyaId;
                                te.Kartya.Vendeg.Id = k.VendegId;
                                te.Eszkoz.Id = DBDevice.Id;
                                te.Zona.Id = DBDevice.Zona.Id;
                                te.Tipus = (int)TranzakcioEsemenyTipusEnum.Belepes;
                                te.NaploRekordId = baseLog.NaploLogFileRekordId;
                                te.DatumIdo = baseLog.DTDatumIdo;
                                // The event is written in the same transaction as the log file.
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                                // Records the guest as entering this device's zone at the entry's
                                // time.
                                _repoBentlevo.VendegBelepes(k.KartyaId, (uint)k.KartyaId, DBDevice.Zona, baseLog.DTDatumIdo);
                            }
                            continue;
                        #endregion

                        #region Kilépés
                        case 120:
                            {

                                PacketKartyaSzam p = baseLog.ILog as PacketKartyaSzam;

                                DBKartyaIdVendegId k = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(p.GetKartyaSzam(DBKartya.MIFARE.Tipus), p.GetKartyaSzabvany());
                                if (k == null)
                                {
                                    _ismeretlenKartyaEsemenyRegisztracio(p, baseLog.DTDatumIdo);
                                    continue;
                                }

                                DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                                te.BelepesiAzonosito = (uint)k.KartyaId;
                                te.Kartya.Id = k.KartyaId;
                                te.Kartya.Vendeg.Id = k.VendegId;
                                te.Eszkoz.Id = DBDevice.Id;
                                te.Zona.Id = DBDevice.Zona.Id;
                                te.Tipus = (int)TranzakcioEsemenyTipusEnum.Kilepes;
                                te.NaploRekordId = baseLog.NaploLogFileRekordId;
                                te.DatumIdo = baseLog.DTDatumIdo;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                                // Records the guest as leaving this device's zone at the entry's
                                // time.
                                _repoBentlevo.VendegKilepes(k.KartyaId, (uint)k.KartyaId, DBDevice.Zona, baseLog.DTDatumIdo);
                            }
                            continue;
                        #endregion

                        #region Kapu áthaladás
                        case 125:
                            {
                                PacketKartyaSzam p = baseLog.ILog as PacketKartyaSzam;

                                DBKartyaIdVendegId k = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(p.GetKartyaSzam(DBKartya.MIFARE.Tipus), p.GetKartyaSzabvany());
                                if (k == null)
                                {
                                    _ismeretlenKartyaEsemenyRegisztracio(p, baseLog.DTDatumIdo);
                                    continue;
                                }

                                DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                                te.BelepesiAzonosito = (uint)k.KartyaId;
                                te.Kartya.Id = k.KartyaId;
                                te.Kartya.Vendeg.Id = k.VendegId;
                                te.Eszkoz.Id = DBDevice.Id;
                                te.Zona.Id = DBDevice.Zona.Id;
                                te.Tipus = (int)TranzakcioEsemenyTipusEnum.Athaladas;
                                te.NaploRekordId = baseLog.NaploLogFileRekordId;
                                te.DatumIdo = baseLog.DTDatumIdo;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                                // Records the guest as passing through this device's zone at the
                                // entry's time.
                                _repoBentlevo.VendegAthaladas(k.KartyaId, (uint)k.KartyaId, DBDevice.Zona, baseLog.DTDatumIdo);
                            }
                            continue;
                            #endregion
                    }
                }

                // Commit comes only after every entry, so a file is stored whole or not at all.
                _dm.Commit();
            }
            catch (Exception ex)
            {
                // Rollback undoes every row of the file, including the last file number.
                _dm.Rollback();
                LogException(ex, nameof(_naploFileAdatbazisbaIrasa), "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
        }

        /// <summary>
        /// Ismeretlen esemény regisztrácio
        /// </summary>
        /// <param name="pk">PacketKartya</param>
        /// <param name="dt">datetime of log file.</param>
        private void _ismeretlenKartyaEsemenyRegisztracio(PacketKartyaSzam pk, DateTime dt)
        {
            // Builds a parameterised insert into the special table. Example for device id 7:
            // insert into ESZKOZ_NAPLO_SPEC_7(datum_ido, log_tipus, card-number column,
            // card-standard column) values (...) returning id.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            StringBuilder sbSQL = new StringBuilder();
            // Uses the same column layout as card entries in the special table, but with fixed log
            // type 535 to mark an unknown card.
            sbSQL.Append($"insert into {_naploTablaNevSpec}(datum_ido, log_tipus, ");

            StringBuilder sbValues = new StringBuilder();
            sbValues.Append(" values (@par_datum_ido, @par_log_tipus ");

            // The time is the log entry's own time, passed in by the caller.
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", dt));
            parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", 535));

            // Column names come from DBEszkozNaploAdat, so the statement follows those
            // definitions.
            sbSQL.Append($"{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev},");
            sbSQL.Append($"{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}");
            parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev}", pk.GetKartyaSzam(DBKartya.MIFARE.Tipus)));
            parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}", pk.GetKartyaSzabvany()));

            sbValues.Append($", @par_{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev}");
            sbValues.Append($", @par_{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}");
            #region ID visszatéré paraméter
            // Return-value parameter that receives the id from the statement's returning clause.
            parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
            #endregion

            sbSQL.Append($")");
            sbValues.Append($")");
            string sql = $"{sbSQL.ToString()} {sbValues.ToString()} returning id";
            // Runs in the caller's transaction, so a rollback of the file also removes this row.
            _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);
        }

        /// <summary>
        /// Runs after the file is committed and acts on entries that need more than a stored row.
        /// Errors are only logged, because the read index has already moved on.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile)
        {
            try
            {
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    switch (baseLog.LogTipus)
                    {
                        // Log type 1 counts as a device restart and raises the displayed restart
                        // count.
                        case 1:
                            {
                                _deviceInformation.DBDevice.UjraindulasokSzama++;
                                _isDeviceInformationChanged = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        /// <summary>
        /// Builds a parameterised insert that returns the new id. Full status packets go to the
        /// device's main log table, and every other entry goes to its special table.
        /// </summary>
        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            // The out list is always set, even for entries that get no row.
            parameters = new List<IDbDataParameter>();
            // Log type 10 never gets its own row.
            if (baseLog.LogTipus == 10)
                return "";

            #region Parameterek létrehozása

            // Full status packets store status bits, the error byte and alarm bits in the main
            // table.
            if (baseLog.ILog is RFIDReader4FullStatusPacket)
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.Append($"insert into {_naploTablaNev}(datum_ido, log_tipus, ");

                StringBuilder sbValues = new StringBuilder();
                sbValues.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                // Converts the device's log type into the stored log type for this device type.
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                RFIDReader4FullStatusPacket p = baseLog.ILog as RFIDReader4FullStatusPacket;

                sbSQL.Append($"{DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev},");
                sbSQL.Append($"{DBEszkozNaploAdat.HIBA_BYTE.OszlopNev},");
                sbSQL.Append($"{DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev}");
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev}", p.Allapot));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.HIBA_BYTE.OszlopNev}", p.Error));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev}", p.Riasztas));

                sbValues.Append($", @par_{DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev}");
                sbValues.Append($", @par_{DBEszkozNaploAdat.HIBA_BYTE.OszlopNev}");
                sbValues.Append($", @par_{DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev}");

                #region ID visszatéré paraméter
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                #endregion

                sbSQL.Append($")");
                sbValues.Append($")");

                // Example: the main table with the three status columns and a returning id clause.
                return $"{sbSQL.ToString()} {sbValues.ToString()} returning id";
            }
            else
            {
                StringBuilder sbSQL = new StringBuilder();
                sbSQL.Append($"insert into {_naploTablaNevSpec}(datum_ido, log_tipus, ");

                StringBuilder sbValues = new StringBuilder();
                sbValues.Append(" values (@par_datum_ido, @par_log_tipus ");

                // Raw entry data, used only for the hex column below.
                byte[] a = new byte[0];
                // A null ILog gives an empty data array, so an empty hex string is stored and no
                // exception is raised.
                if (baseLog.ILog != null) a = baseLog.ILog.Adat;

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                // Card packets store the card number in MIFARE form and the card standard, the
                // same columns the unknown-card row uses.
                if (baseLog.ILog is PacketKartyaSzam)
                {
                    sbSQL.Append($"{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev},");
                    sbSQL.Append($"{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}");
                    parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev}", (baseLog.ILog as PacketKartyaSzam).GetKartyaSzam(DBKartya.MIFARE.Tipus)));
                    parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}", (baseLog.ILog as PacketKartyaSzam).GetKartyaSzabvany()));

                    sbValues.Append($", @par_{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev}");
                    sbValues.Append($", @par_{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}");
                }
                else
                {
                    // Any other entry stores its raw bytes as hex text in one column.
                    sbSQL.Append($"{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}");
                    // Entries that are neither status nor card packets are stored as a hex string
                    // cut to 250 characters to fit the column.
                    parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}", DatabaseManager.DM.StaticCutString(Packets.GetHexStringFromByteArray(a), 250)));

                    sbValues.Append($", @par_{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}");
                }

                #region ID visszatéré paraméter
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                #endregion

                sbSQL.Append($")");
                sbValues.Append($")");

                // Same shape as the status insert, aimed at the special table.
                return $"{sbSQL.ToString()} {sbValues.ToString()} returning id";
            }
            #endregion
        }

        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                // Not tied to a command, so no command state is updated.
                _sendDateTime();
                // The device clock is set once per hour, and on the first cycle after connecting.
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                _ping();
                _dtPingLogic = DateTime.Now.AddMinutes(ConfigSettings.PingLogicTimeout);
            }
        }

        /// <summary>
        /// Every 10 seconds: records how long the current cycle has run so far and flags the
        /// display.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // The time since this cycle started, cast to ushort, so values over 65535 ms wrap.
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);

            }
        }

        /// <summary>
        /// Every 30 seconds: sends card groups changed since the device's version when the database
        /// version is newer. A newer device version is logged as an error.
        /// </summary>
        private void _kartyaCsoportTablaLogic()
        {
            if (_dtKartyaCsoportTablaLogic < DateTime.Now)
            {
                // Database side version as held by the link's table version object.
                uint kartyaCsoportVerzioDB = _pd.TablaVerzio.KartyaCsoportVerzioEszkoz;
                // Card groups are sent only when the database version is newer. A newer device
                // version is only logged.
                if (kartyaCsoportVerzioDB > _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, $"Kártya csoport tábla verzió eltér! Adatbázis verzió: {kartyaCsoportVerzioDB}, eszköz verzió: {_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio}");
                    // Only groups changed since the device's version are sent; on success the
                    // cached device version becomes the database version.
                    if (_sendKartyaCsoportok(_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio))
                        _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio = kartyaCsoportVerzioDB;
                    else
                        _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(60);
                }
                else if (_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio > kartyaCsoportVerzioDB)
                {
                    string msg = $"Kártya csoport tábla verzió eltér! Adatbázis verzió: {kartyaCsoportVerzioDB}, eszköz verzió: {_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio}";
                    // A device version ahead of the database is reported as an exception but
                    // changes nothing.
                    LogException(new MyException(msg), nameof(_kartyaCsoportTablaLogic), "");
                }
                _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(30);
            }
        }

        /// <summary>
        /// Every 5 seconds: sends cards changed since the device's card table version when the
        /// database is newer.
        /// </summary>
        private void _kartyaTablaLogic()
        {
            if (_dtKartyaTablaLogic < DateTime.Now)
            {
                // Database card table version as held by the link's table version object.
                uint kartyaVerzioDB = _pd.TablaVerzio.KartyaVerzioEszkoz;
                if (kartyaVerzioDB > _statusExtendedPacket.StatusPacket.KartyaTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, $"Kártya tábla verzió eltér! Adatbázis verzió: {kartyaVerzioDB}, eszköz verzió: {_statusExtendedPacket.StatusPacket.KartyaTablaVerzio}");
                    // Starts at the device's version so an early failure leaves the cached version
                    // where it was.
                    uint ujVerzio = _statusExtendedPacket.StatusPacket.KartyaTablaVerzio;
                    // ujVerzio holds the highest version among acknowledged slices, so after a
                    // partial failure the next attempt starts from that point.
                    if (_sendKartyak(_statusExtendedPacket.StatusPacket.KartyaTablaVerzio, out ujVerzio))
                    {
                        // On full success the cached version becomes the highest version actually
                        // sent, not the database version.
                        _statusExtendedPacket.StatusPacket.KartyaTablaVerzio = ujVerzio;
                    }
                    else
                    {
                        _statusExtendedPacket.StatusPacket.KartyaTablaVerzio = ujVerzio;
                        _dtKartyaTablaLogic = DateTime.Now.AddSeconds(60);
                    }
                }
                else if (_statusExtendedPacket.StatusPacket.KartyaTablaVerzio > kartyaVerzioDB)
                {
                    // A device version ahead of the database is only logged as an error.
                    string msg = $"Kártya tábla verzió eltér! Adatbázis verzió: {kartyaVerzioDB}, eszköz verzió: {_statusExtendedPacket.StatusPacket.KartyaTablaVerzio}";
                    LogException(new MyException(msg), nameof(_kartyaTablaLogic), "");
                }
                _dtKartyaTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Every 5 seconds: compares the index table version of the database with the device's
        /// version and resends the whole table on any difference.
        /// </summary>
        private void _indexTablaLogic()
        {
            if (_dtIndexTablaLogic < DateTime.Now)
            {
                uint indexTableVerzioDB = _pd.TablaVerzio.KartyaIndexVerzioEszkoz;
                // Any difference, in either direction, makes the whole index table be sent again.
                if (indexTableVerzioDB != _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, $"Index tábla verzió eltér! Adatbázis verzió: {indexTableVerzioDB}, eszköz verzió: {_statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio}");
                    // The database version travels in every slice. On success it becomes the
                    // cached device version.
                    if (_sendIndexTabla(indexTableVerzioDB))
                        _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio = indexTableVerzioDB;
                    else
                        _dtIndexTablaLogic = DateTime.Now.AddSeconds(60);
                }
                _dtIndexTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _setSzinkronizalatlanNaplokSzama()
        {
            // The read index is the next file to request; the write index is the device's last
            // reported value.
            _ap.ReadIndex = _olvasasiFileSorszam;
            _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            // Both indexes are unsigned, so a read index ahead of the write index would wrap
            // around. In that case the unsynced count is held at 0. Example: write 10, read 12
            // gives 0 and not 4294967294.
            if (_ap.WriteIndex >= _ap.ReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Logs the last full status, stamps the state packet with server time and copies the
        /// status into its display part.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Utolsó státusz: {_statusExtendedPacket.RFIDReader4FullStatusPacket.ToStringAll()}");

            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as RFIDReader4DisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.RFIDReader4FullStatusPacket);
        }

        /// <summary>
        /// Every 10 minutes: writes the state packet's bytes to the database.
        /// </summary>
        private void _eszkozAllapotFrissitesAdatbazisbaLogic()
        {
            if (_dtEszkozAllapotFrissitesAdatbazisbaLogic < DateTime.Now)
            {
                _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
                // The state is written to the database every 10 minutes. It is also saved on
                // disconnect.
                _dtEszkozAllapotFrissitesAdatbazisbaLogic = DateTime.Now.AddMinutes(10);
            }
        }

        /// <summary>
        /// Asks the device for one log file by number and returns the parsed reply, including its
        /// error code, data and the device's write index.
        /// </summary>
        private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Information, $"Naplo logfile lekérdezése. file sorszám: {fileSorszam}");
            LogReadResponseWithFileId p = new LogReadResponseWithFileId();
            // The reply is filled through this wrapper, so p holds the device's answer after the
            // call.
            BasePacketWithData wp = new BasePacketWithData(p);
            // The file number is sent as its 4 BitConverter bytes.
            CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), wp, Timeout, null);

            return p;
        }

        /// <summary>
        /// Fills the given settings packet in place with the device's settings and returns whether
        /// the call got an answer.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz beállítások lekerdezese.");
            BasePacket request = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData response = new BasePacketWithData(settingsPacket);
            return CallCommand(request, response, Timeout, null);
        }

        /// <summary>
        /// Sends the whole settings block to the device at its link address. When a command is
        /// passed, the call is tied to it.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz beállítások kuldese.");
            BasePacketWithData request = new BasePacketWithData(settings);
            request.Address = DeviceAddress;
            request.Command = Command.SET_SETTINGS_ALL;
            BasePacket response = new BasePacket();
            return CallCommand(request, response, Timeout, parancs);
        }

        /// <summary>
        /// Writes only the settings version on the device, without sending the settings.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, $"Eszkoz beállítás verzió beállítása. Verzio: {verzio}");
            // The first byte is 0, followed by the version in BitConverter byte order.
            byte[] data = new byte[3];
            data[0] = 0;
            // Example: version 0x0102 on a little-endian host gives the bytes 00 02 01.
            var verzioBytes = BitConverter.GetBytes(verzio);
            data[1] = verzioBytes[0];
            data[2] = verzioBytes[1];
            BasePacketWithDataArray paramVerzio = new BasePacketWithDataArray(Command.SET_SETTING, data);
            CallCommand(paramVerzio, new BasePacket(), Timeout, null);
        }

        /// <summary>
        /// Sets the device clock from the server's local time; the optional command links the call
        /// to it.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
            // Sends the server's local time.
            PacketOraPontositoSzerver packet = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData packetData = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, packet);

            CallCommand(packetData, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Fills the given ID packet in place and returns whether an answer came.
        /// </summary>
        private bool _getID(IDPacketNew idPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, $"Eszköz azonositó lekérdezése.");
            BasePacketWithData p = new BasePacketWithData(idPacket);

            return CallCommand(new BasePacket(Command.ID_NEW), p, Timeout, null);
        }

        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, $"Eszköz azonositó kibővített változatának lekérdezése.");
            BasePacketWithData p = new BasePacketWithData(idExtendedPacket);

            // The extended ID uses the same command as the plain ID, with a one-byte parameter of
            // 69.
            return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 69 }), p, Timeout, null);
        }

        /// <summary>
        /// Refreshes the given status packet in place; it uses the same one-byte parameter as the
        /// extended ID.
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData p = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 69 }), p, Timeout, null);
        }

        /// <summary>
        /// Sends a reset packet carrying the command record id.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData p = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket response = new BasePacket();
            CallCommand(p, response, Timeout, parancs);
        }

        /// <summary>
        /// Sends a factory reset packet that carries the command id and the file number to continue
        /// from.
        /// </summary>
        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId gaPacket = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);

            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz gyári állapotba állítása. ParancsRecrodId: {gaPacket.RecordId}, file sorszám: {gaPacket.FileIndex}");
            BasePacket response = new BasePacket();
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gaPacket), response, Timeout, parancs);
        }

        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            // The settings version is set to 0 before initialising, so the settings are sent again
            // afterwards.
            _setSettingsVersion(0x0000);

            // Unlike the factory reset packet, this one takes the file number first and the
            // command id second.
            PacketInicWithFileId initPacket = new PacketInicWithFileId(fileSorszam, parancs.Id);

            DeviceLogger.AddLog(LogLevel.Debug, $"Inicializálás parancs. File sorszám: {fileSorszam}");
            BasePacketWithData packetData = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, initPacket);
            BasePacket response = new BasePacket();

            CallCommand(packetData, response, Timeout, parancs);
        }

        /// <summary>
        /// Elküldi az eszköznek a megadott verzió óta változott kártya csoportokat, szeletekben.
        /// </summary>
        /// <param name="kartyaCsoportVerzio">Az eszközön lévő kártya csoport tábla verziója.</param>
        private bool _sendKartyaCsoportok(uint kartyaCsoportVerzio)
        {
            try
            {
                // Only groups changed since the given version are read, so an empty result sends
                // nothing and returns true.
                DataTable dt = _repoKartyaCsoport.KartyaCsoportTablaLekerdezes(kartyaCsoportVerzio);
                int rowsCount = dt.Rows.Count;
                // Total size of the group table, sent in every slice.
                int tableSize = _repoKartyaCsoport.KartyaCsoportTablaMeretLekerdezes();
                // Card groups are sent 17 per packet. Example: 40 rows go as 17, 17 and 6.
                int packetSize = 17;
                int rowsReaded = 0;
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Kártya csoport tábla mérete: {0}, leküldendő kártya csoportok száma: {1} ", tableSize, rowsCount);
                int i;
                int j;

                PacketKartyaCsoportTabla kartyaCsoportTabla = new PacketKartyaCsoportTabla();
                // One request wrapper is reused; each slice replaces its Data.
                BasePacketWithData packetData = new BasePacketWithData((byte)100, DeviceAddress, kartyaCsoportTabla);
                BasePacketWithDataArray responseData = new BasePacketWithDataArray();

                // Each pass takes up to 17 rows; rowsReaded keeps the position in the table
                // between passes.
                while (rowsCount > 0)
                {
                    kartyaCsoportTabla = new PacketKartyaCsoportTabla();
                    kartyaCsoportTabla.TableSize = (ushort)tableSize;

                    j = rowsCount;
                    if (j > packetSize) j = packetSize;
                    i = 0;
                    while (i < j)
                    {
                        kartyaCsoportTabla.AddKartyaCsoport(dt.Rows[rowsReaded++]);
                        i++;
                    }

                    packetData.Data = kartyaCsoportTabla;

                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Kártya csoportok küldése.");

                    int retry = 0;
                    int endRetry = 3;
                    while (retry < endRetry)
                    {
                        CallCommand(packetData, responseData, Timeout, null);
                        // A first response byte of 0 means the slice was refused. It is resent up
                        // to 3 times in total with 100 ms between tries, then the method returns
                        // false.
                        if (responseData.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Az eszköz hibával válaszolt a kártya csoport tábla küldésekor!");
                            retry++;
                            Thread.Sleep(100);
                            if (retry == endRetry) return false;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // A slice is counted as sent only after it is accepted or the retries run out.
                    rowsCount -= j;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and thrown on to MainProcess.
                LogException(ex, "SendKartyaCsoportok", "Hiba a kártya csoportok küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Elküldi az eszköznek a megadott verzió óta változott kártyákat, szeletekben.
        /// </summary>
        /// <param name="kartyaVerzio">Az eszközön lévő kártya tábla verziója.</param>
        /// <param name="ujVerzio">Az elküldött kártyák legnagyobb verziója.</param>
        private bool _sendKartyak(uint kartyaVerzio, out uint ujVerzio)
        {
            ujVerzio = kartyaVerzio;
            try
            {
                // Only cards for this device changed since the given version are read, so an empty
                // result returns true and leaves ujVerzio unchanged.
                DataTable dt = _repoKartya.KartyaTablaLekerdezesEszkozhoz(EszkozRekordId, kartyaVerzio);
                int rowsCount = dt.Rows.Count;
                int tableSize = _repoKartya.KartyaTablaMeretLekerdezes();
                // Cards are sent 13 per packet. Example: 30 rows go as 13, 13 and 4.
                int packetSize = 13;
                int rowsReaded = 0;
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Kártya tábla mérete: {0}, leküldendő kártyák száma: {1} ", tableSize, rowsCount);
                int i;
                int j;

                PacketKartyaTabla kartyaTabla = new PacketKartyaTabla();
                // One request wrapper with its command byte is reused for all slices.
                BasePacketWithData packetData = new BasePacketWithData((byte)98, DeviceAddress, kartyaTabla);
                BasePacketWithDataArray responseData = new BasePacketWithDataArray();
                // Slice counter, used only in the log.
                int szelet = 0;

                while (rowsCount > 0)
                {
                    kartyaTabla = new PacketKartyaTabla();
                    kartyaTabla.TableSize = (ushort)tableSize;

                    j = rowsCount;
                    if (j > packetSize) j = packetSize;
                    i = 0;
                    while (i < j)
                    {
                        kartyaTabla.AddCard(dt.Rows[rowsReaded++]);
                        i++;
                    }

                    packetData.Data = kartyaTabla;

                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Kártya tábla küldése. Szelet: {0}", szelet++);

                    int retry = 0;
                    int endRetry = 3;
                    while (retry < endRetry)
                    {
                        CallCommand(packetData, responseData, Timeout, null);
                        if (responseData.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Az eszköz hibával válaszolt a kártya tábla küldésekor!");
                            retry++;
                            Thread.Sleep(100);
                            if (retry == endRetry) return false;
                        }
                        else
                        {
                            // Example: slices holding versions up to 40 and 55 are accepted and
                            // the third is refused; ujVerzio ends at 55 and the method returns
                            // false.
                            uint maxVerzio = kartyaTabla.GetMaxVerzio();
                            if (maxVerzio > ujVerzio) ujVerzio = maxVerzio;
                            break;
                        }
                    }
                    rowsCount -= j;
                }
                // Every slice was accepted; ujVerzio holds the highest version sent.
                return true;
            }
            catch (Exception ex)
            {
                LogException(ex, "SendKartyak", "Hiba a kártyák küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Elküldi az eszköznek a kártya index táblát, szeletekben.
        /// </summary>
        /// <param name="indexTableVerzio">A parameter adja meg az index tábla verzió számát.</param>
        private bool _sendIndexTabla(uint indexTableVerzio)
        {
            try
            {
                // The whole index table is read each time, not only changed rows.
                DataTable dt = _repoKartya.KartyaIndexTabla2();
                int rowsCount = dt.Rows.Count;
                // Index rows are sent 110 per packet. Each packet carries the total row count and
                // its starting row, so the device can place it.
                int packetSize = 55 * 2;
                // Example: 250 rows go as slices of 110, 110 and 30, with starting rows 0, 110 and
                // 220.
                int rowsReaded = 0;
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Kártya index tábla mérete: {0} ", rowsCount);
                int i = 0;
                int j;

                PacketIndexTabla indexTable = new PacketIndexTabla();
                BasePacketWithData packetData = new BasePacketWithData((byte)102, DeviceAddress, indexTable);
                BasePacketWithDataArray responseData = new BasePacketWithDataArray();

                while (rowsCount > 0)
                {
                    indexTable = new PacketIndexTabla();
                    // Every slice carries the same version, the total row count and its own
                    // starting row.
                    indexTable.Verzio = indexTableVerzio;
                    indexTable.TableSize = (ushort)dt.Rows.Count;
                    indexTable.Index = (ushort)rowsReaded;

                    j = rowsCount;
                    if (j > packetSize) j = packetSize;
                    i = 0;
                    while (i < j)
                    {
                        indexTable.AddIndex(dt.Rows[rowsReaded++]);
                        i++;
                    }

                    packetData.Data = indexTable;

                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Index Tábla kuldese.");
                    CallCommand(packetData, responseData, Timeout, null);

                    int retry = 0;
                    int endRetry = 3;
                    while (retry < endRetry)
                    {
                        if (responseData.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Az eszköz hibával válaszolt az Index tábla küldésekor!");
                            retry++;
                            Thread.Sleep(100);
                            if (retry == endRetry) return false;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    rowsCount -= j;
                }
                // An empty table sends nothing and counts as success.
                return true;
            }
            catch (Exception ex)
            {
                LogException(ex, "_sendIndexTabla", "Hiba az index tábla küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Sends a ping with a one-byte payload and expects one byte back. Returns whether
        /// CallCommand got that answer.
        /// </summary>
        private bool _ping()
        {
            BasePacketWithDataArray response = new BasePacketWithDataArray(Command.PING, new byte[] { 175 });
            BasePacketWithDataArray expectedResponse = new BasePacketWithDataArray();
            expectedResponse.Adatok = new byte[1];
            return CallCommand(response, expectedResponse, Timeout, null);
        }
    }
}
