/*
 * Drives one connected Kullancs3 device from connect to disconnect. StartProcess identifies the
 * device, handles a queued firmware update first, restores the state saved at the last disconnect
 * and loads both settings sets. MainProcess then runs a fixed sequence of timed logic steps on
 * each call, and EndProcess saves counters, the display state and alarm flags for the next
 * connection. Log files are pulled from the device one index per pass, written to per-device
 * tables inside a transaction, and then used to update the in-memory display state (_ap) and to
 * raise or clear alarm notifications. Asynchronous packets only update shared fields (write index,
 * parameter version) that the main pass acts on later, and firmware flashing can resume through a
 * small state file kept per serial number.
 */
using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.Xml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// Fields such as _pd, _dm, _form, _dbpwd and the _repo* repositories come from the Device
    /// base. The state below lives for one connection and is shared by the startup code, the main
    /// pass steps and the receive handler.
    /// </summary>
    public class Kullancs3Device : Device, IDevice
    {
        #region Properties

        //NAÉPLÓ TÁBLA NEVEK
        private string _naploTablaNev; 
        /// <summary>
        /// Per-device table names built in the constructor from the record id: the main table takes
        /// full status entries, the SPEC table every other entry type plus odometer and area
        /// records, and the MERES table the measurement entries 128 and 129.
        /// </summary>
        private string _naploTablaNevSpec;
        /// <summary>
        /// Measurement rows are written here only for the log types that the active Template lists.
        /// </summary>
        private string _naploTablaNevMeres;

        //NAPLOLYUK INDEXELÉSE
        private uint _adatbazisFileSorszam;
        /// <summary>
        /// _olvasasiFileSorszam is the next device log file index to request; _adatbazisFileSorszam
        /// follows it after each stored file and is the index sent with the factory reset and init
        /// commands.
        /// </summary>
        private uint _olvasasiFileSorszam;
        /// <summary>
        /// Settings version last read from the database; compared with the device's ParamsVersion
        /// to decide whether settings must be sent or fetched.
        /// </summary>
        private ushort _beallitasVerzio;

        //ÉRTESÍTÉSEK
        private HibaItemList _hibaItemList;

        // LOGIC IDŐKÖZÖK
        private DateTime _dtDeviceInformationRefreshLogic;
        /// <summary>
        /// Next-due times of the timed logic steps: a step runs when its time is in the past and
        /// then pushes the time forward by its own interval. The constructor sets each one to now,
        /// so the timed steps run on the first pass.
        /// </summary>
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtTeruletFigyelesLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtNaploLyukLekerdezesLogic;

        //EZKÖZTÍPUS ÁLTALÁNOS
        private IDExtendedPacket _idExtendedPacket;
        /// <summary>
        /// Replaced in StartProcess by the ID part of the extended ID reply; its serial number and
        /// software version drive the startup check and the firmware version comparison.
        /// </summary>
        private IDPacketNew _idPacket;
        /// <summary>
        /// Device status buffer. Its WriteFileIndex and ParamsVersion are the shared values that
        /// the log reader, the settings logic and the async packet handler compare and update.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;
        /// <summary>
        /// Device settings as stored in the database; sent whole when versions differ, or filled
        /// from the device when it reports version 0xFFFE.
        /// </summary>
        private Kullancs3Parameters _settingsPacket;
        /// <summary>
        /// Server-side (PC) settings: area watch corners, template id and the per-alarm enable
        /// flags, unpacked into fields by _calcSettingsPCVariables.
        /// </summary>
        private ParametersPC _settingsPacketPC;

        //DEVICEINFORMATION
        public DeviceInformation _deviceInformation;

        /// <summary>
        /// Connection record registered in StartProcess and closed in EndProcess; stays null when
        /// startup stopped before registration.
        /// </summary>
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Display state kept in memory: rebuilt at startup from the live status and the saved
        /// state, refreshed from log entries, and saved back to the database by
        /// _refreshAllapotPacket and EndProcess.
        /// </summary>
        public Kullancs3AllapotPacket _ap;
        /// <summary>
        /// Latest full status entry seen, by timestamp; it is the starting point of each odometer
        /// step and the source for _ap refreshes.
        /// </summary>
        public BaseLogPacket _utolsoNaploStatus;
        /// <summary>
        /// Latest entry of any type; starts at DateTime.MinValue so the first processed entry
        /// replaces it.
        /// </summary>
        public BaseLogPacket _utolsoNaplo;

        // PARANCSOK
        private List<DBParancs> _listCommands;
        /// <summary>
        /// Set by the receive handler when the device announces a new parameter version; read and
        /// cleared on the main pass by _asyncParameterVerzioValaszLogic.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        /// <summary>
        /// Bytes per flash write packet; it is also stored in the resume file, and a resume is
        /// refused when the size has changed since then.
        /// </summary>
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;

        //BOOTLOADER
        private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        // Logic
        private DateTime _dtStatusLogic;

        //###########PC Változok#####

        private bool _isTeruletFigyeles;
        /// <summary>
        /// Area watch rectangle: latitude and longitude of two opposite corners, parsed from PC
        /// settings; when all four are 0 the area check does not run.
        /// </summary>
        private double psz1, ph1, psz2, ph2;

        /// <summary>
        /// Template id from PC settings; selects Template and is shown in _ap.
        /// </summary>
        private ushort _templateId;

        /// <summary>
        /// Template whose ListLogTipus decides which measurement log types get rows in the
        /// measurement table.
        /// </summary>
        private Kullancs3Template Template;

        /// <summary>
        /// Per-alarm enables from PC settings. When one is false the matching log entries are still
        /// stored as rows, but raise no notification and leave IsGenerated as it is.
        /// </summary>
        private bool _isMozgasRiasztas;
        private bool _isTapfeszultsegRiasztas;
        private bool _isHivasRiasztas;
        private bool _isGombRiasztas;
        private bool _isGyujtasRiasztas;
        private bool _isFenyerzekeloRiasztas;
        private bool _isSzabotazsRiasztas;
        private bool _isSebessegHatarRiasztas;
        private bool _isFelborultRiasztas;

        /// <summary>
        /// External antenna flag from PC settings, passed into _ap when it is built or refreshed;
        /// it is still false when StartProcess builds _ap, because the PC settings are read after
        /// that.
        /// </summary>
        private bool _isKulsoAntenna = false;
        /// <summary>
        /// Repository for whole raw log files, created in StartProcess once _dm is available.
        /// </summary>
        private Kullancs3NaploRepository _repoKullancs3Naplo;


        #endregion

        #region Methods

        #region BOOTLOADER

        /// <summary>
        /// Flashes firmware version verzio to the device chunk by chunk and returns true only after
        /// every chunk has been written and BOOT_LOADER sent. It returns false without flashing
        /// when the device already runs that version or no firmware file matches, and false on
        /// write failures. After each written chunk the progress is saved to a file named by the
        /// serial, so a later call for the same version and packet size continues where it stopped.
        /// Exceptions are logged and rethrown; the finally block zeroes the shown progress and
        /// marks device information as changed on every outcome.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool result = false;

                // Equal versions return false; StartProcess then checks the versions itself and
                // marks the command done.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).",
                        _idPacket.SzoftverVerzio,
                        verzio);

                    return result;
                }

                DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!",
                    _idPacket.SzoftverVerzio,
                    verzio);

                // GetFirmwareData returns null when no file in the firmware folder carries this
                // version in its name.
                byte[] firmwareData = GetFirmwareData(verzio);

                if (firmwareData == null)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");

                    return result;
                }

                // A file that begins with the HEXENC marker has a 16-byte header that is not
                // flashed, so it is cut off. The comparison reads as many leading bytes as the
                // marker has, so the file must be at least that long.
                byte[] hexenc = Packets.GetBytesFromString("HEXENC");
                bool isHexEnc = true;

                for (int i = 0; i < hexenc.Length; i++)
                {
                    if (firmwareData[i] != hexenc[i])
                    {
                        isHexEnc = false;
                        break;
                    }
                }

                if (isHexEnc)
                {
                    byte[] tempFirmwareData = new byte[firmwareData.Length - 16];

                    Buffer.BlockCopy(firmwareData, 16, tempFirmwareData, 0, tempFirmwareData.Length);

                    firmwareData = tempFirmwareData;

                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                // indexFolytatas is the 1-based number of the next chunk to write, exactly as
                // saved after the last confirmed write.
                bool isletoltesFolytatasa = false;
                int indexFolytatas = 0;

                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                {
                    try
                    {
                        // The state file has three lines: version, packet size and next chunk
                        // number. A file that fails to parse is only logged, and the download
                        // starts from the beginning.
                        string[] bootLoaderAllapotFileTartalma = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));

                        byte szoftverVerzioLetoltesben = byte.Parse(bootLoaderAllapotFileTartalma[0]);
                        int packetSizeLetoltesben = int.Parse(bootLoaderAllapotFileTartalma[1]);
                        indexFolytatas = int.Parse(bootLoaderAllapotFileTartalma[2]);

                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, $"BootLoader file tartalma: szoftverVerzio: {szoftverVerzioLetoltesben}, packetSize: {packetSizeLetoltesben}, index: {indexFolytatas}");

                        // Resuming is allowed only for the same version and packet size, because
                        // chunk numbers map to flash addresses through PACKETSIZE.
                        if (szoftverVerzioLetoltesben == verzio && packetSizeLetoltesben == PACKETSIZE)
                        {
                            isletoltesFolytatasa = true;
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, $"BootLoader letöltésének folytatása a {indexFolytatas}. indextől");
                        }
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "BootLoaderFile értelmezése", "");
                    }
                }

                // A fresh download clears the flash first; no reply, or a first reply byte of 0,
                // aborts with false. A resumed download skips the clear so the chunks already
                // written stay in place.
                if (!isletoltesFolytatasa)
                {
                    BasePacket packetClear = new BasePacket(Command.FLASH_TORLES);

                    BasePacketWithDataArray dataClear = new BasePacketWithDataArray();

                    if (!CallCommand(packetClear, dataClear, Timeout, null))
                    {
                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Clear parancsra nem érkezett válasz.");

                        return result;
                    }

                    if (dataClear.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");

                        return result;
                    }
                }

                // One request object is reused for every chunk: ms.Read refills flashWrite.Data in
                // place and FlashAddress moves forward by PACKETSIZE per chunk.
                FlashWriteRequestPacket flashWrite = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                BasePacketWithData flashWriteData = new BasePacketWithData(flashWrite)
                {
                    Command = Command.FLASH_IRAS   //Gyári kód jelentése: SPI flash writing
                };

                FlashWriteResponsePacket flashWriteResponse = new FlashWriteResponsePacket();
                BasePacketWithData flashWriteResponseData = new BasePacketWithData(flashWriteResponse);

                int errorCounter = 0;

                using (MemoryStream ms = new MemoryStream(firmwareData))
                {
                    // byteTombIndex numbers chunks from 1 and names the chunk currently held in
                    // flashWrite.Data.
                    int nElementNumber = ms.Read(flashWrite.Data, 0, PACKETSIZE);
                    int byteTombIndex = 1;

                    while (nElementNumber > 0)
                    {
                        if (isletoltesFolytatasa)
                        {
                            // Skips chunks below the resume number. Example with PACKETSIZE 256
                            // and resume number 5: chunks 2 to 5 are read in turn, leaving chunk 5
                            // in the buffer and FlashAddress at 4 × 256 = 1024, the chunk's offset
                            // in the file. Once reached, the condition stays false for the rest of
                            // the download.
                            while (byteTombIndex < indexFolytatas && nElementNumber > 0)
                            {
                                nElementNumber = ms.Read(flashWrite.Data, 0, PACKETSIZE);

                                byteTombIndex++;

                                flashWrite.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        // A resume number beyond the end of the file leaves nothing to write, so
                        // the loop ends here.
                        if (nElementNumber <= 0)
                        {
                            break;
                        }

                        // A missing reply aborts at once and leaves the state file in place, so
                        // the next attempt resumes from the same chunk.
                        if (!CallCommand(flashWriteData, flashWriteResponseData, 10000, null))
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", flashWriteData.PacketID, flashWrite.FlashAddress);

                            return result;
                        }

                        // A rejected write keeps the same chunk in the buffer and the same
                        // address, so the next iteration resends it; the sixth rejection in a row
                        // aborts.
                        if (!flashWriteResponse.IsSuccess)
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", flashWriteData.PacketID, flashWrite.FlashAddress, flashWriteResponse.IsSuccess);

                            errorCounter++;

                            if (errorCounter > 5)
                            {
                                DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");

                                return result;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", flashWriteData.PacketID, flashWrite.FlashAddress, byteTombIndex);

                            errorCounter = 0;

                            // Only a confirmed write moves on: the address advances and the next
                            // chunk is read; a read of 0 bytes at the end of the stream ends the
                            // loop.
                            flashWrite.FlashAddress += (uint)PACKETSIZE;

                            nElementNumber = ms.Read(flashWrite.Data, 0, PACKETSIZE);

                            // The percentage uses the chunk just written, and the post-increment
                            // then moves byteTombIndex to the next one. Example: 10240 bytes at
                            // 256 per chunk, after chunk 1: 256 / 10240 × 100 = 2.5, truncated to
                            // 2.
                            byte letoltesAllapotaSzazalekban = (byte)(((byteTombIndex++ * PACKETSIZE) / (double)firmwareData.Length) * 100);

                            DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, "Letöltése állapota: {0}%", letoltesAllapotaSzazalekban);

                            try
                            {
                                // Saves the next chunk number so an interrupted download resumes
                                // after the last confirmed chunk; a failed save is only logged and
                                // flashing goes on.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"), new string[] { verzio.ToString(), PACKETSIZE.ToString(), byteTombIndex.ToString() });
                            }
                            catch (Exception ex)
                            {
                                this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            // Bumping Verzio and handing _dbpwd to the form publishes the new
                            // progress.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = letoltesAllapotaSzazalekban;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        bool isHexEncFile = false;
                        FileInfo downloaded = null;

                        // After each chunk the firmware file for this version must still be found
                        // in the folder; if it is gone, progress is reset, the state file removed
                        // and the update abandoned with false.
                        if (GetFirmware(verzio, out downloaded, out isHexEncFile) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);

                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                            {
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));
                            }

                            return result;
                        }
                    }
                }

                // Every chunk was written, so the state file is removed and the next update starts
                // fresh.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));

                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "BootLoader parancs kuldese...");

                BasePacketWithDataArray dataBootLoaderDevice = new BasePacketWithDataArray();

                // BOOT_LOADER is sent raw through _pd.Send and no reply is awaited; both callers
                // end the connection after a true result.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes());

                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "A frissites sikeres volt.");

                result = true;

                return result;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");

                throw ex;
            }
            finally
            {
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        /// <summary>
        /// Finds the first position of value's ASCII bytes in data, or -1 when it does not occur.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Checks each start position i byte by byte until value is complete or a byte differs.
        /// Example: data "ABCABD", value "ABD": at i = 0 the third byte C differs, at i = 3 all
        /// three match, so 3 is returned. A match cut off by the end of data counts as no match.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            int res;

            for (int i = 0; i < data.Length; i++)
            {
                res = 0;

                while (i + res < data.Length && data[i + res] == value[res])
                {
                    res++;

                    if (res == value.Length) return i;
                }
            }

            return -1;
        }

        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("");
        }

        /// <summary>
        /// Two check bytes: crc1 is 0xC2 plus the sum of all bytes, wrapping at 256, and crc0 is
        /// 0xB3 XORed with every byte; they are returned as {crc1, crc0}. Example: data {0x01,
        /// 0x02} gives crc1 0xC5 and crc0 0xB0; empty data returns {0xC2, 0xB3}.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte crc0;
            byte crc1 = 0xC2;
            crc0 = 0xB3;

            foreach (byte d in data)
            {
                crc1 += d;
                crc0 ^= d;
            }

            return new byte[2] { crc1, crc0 };
        }

        /// <summary>
        /// Looks in the Firmware folder, among the files listed for this device type, for one whose
        /// name carries version verzio; plain hex files are tried before HEXENC files and the first
        /// match wins. Returns verzio with the file, and isHexEnc set for a HEXENC match, or -1
        /// with fi null when the folder is missing, has no files or no version matches. A file
        /// whose version check throws is logged and skipped.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;

            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);

            if (!di.Exists)
                return -1;

            List<FileInfo> list = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> hexencList = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            if (list.Count == 0 && hexencList.Count == 0)
                return -1;

            foreach (FileInfo file in list)
            {
                try
                {
                    if (GetFileVersion(file) == verzio)
                    {
                        fi = file;

                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo file in hexencList)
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
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            return -1;
        }

        /// <summary>
        /// Takes the version from the second dot-separated part of the file name, which needs at
        /// least three parts. Example: "x.42.hex" gives 42, while "x.hex" and "x.ab.hex" both give
        /// 0, so such files only ever match version 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] split = a.Name.Split('.');

            if (split.Length < 3)
                return 0;

            int result = 0;

            int.TryParse(split[1], out result);

            return result;
        }

        /// <summary>
        /// Comparison that orders files from newest to oldest version: for a at version 5 and b at
        /// version 7 it returns 2, which places b first.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return GetFileVersion(b) - GetFileVersion(a);
        }

        /// <summary>
        /// Returns the firmware bytes for verzio, or null after logging the device hardware string
        /// so the file naming can be checked. The HEXENC flag found by GetFirmware is not passed
        /// on; BootLoader checks the leading bytes itself.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexEnc = false;

            GetFirmware(verzio, out fi, out isHexEnc);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);

                return null;
            }

            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, "Firmware file: {0}", fi.FullName);

            return File.ReadAllBytes(fi.FullName);
        }

        #endregion


        /// <summary>
        /// Sets up the state that needs only the database record; no device traffic happens until
        /// StartProcess. Example: for record id 17 the tables are ESZKOZ_NAPLO_17,
        /// ESZKOZ_NAPLO_SPEC_17 and ESZKOZ_NAPLO_MERES_17.
        /// </summary>
        public Kullancs3Device(DBDevice device)
        {
            DBDevice = device;

            //NAPLÓ tábla nevek
            _naploTablaNev = $"ESZKOZ_NAPLO_{DBDevice.Id}";
            _naploTablaNevSpec = $"ESZKOZ_NAPLO_SPEC_{DBDevice.Id}";
            _naploTablaNevMeres = $"ESZKOZ_NAPLO_MERES_{DBDevice.Id}";

            // eszköz gyári szám, és cím lekérdezése
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;

            // Hibaszám beállítása
            MaxErrorCount = 3;

            // logikák alap időértékeinek beállítása
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            // MaxErrorCount above is the amount a failing command's state is lowered by, in
            // startup and in _parancsElvegzoLogic.
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtTeruletFigyelesLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtNaploLyukLekerdezesLogic = DateTime.Now;

            _dtStatusLogic = DateTime.Now;

            // értesítés típusok példányosítása.

            _hibaItemList = new HibaItemList();

            // One notification slot per type, keyed by its LogType. Only the raising types and the
            // two area types are keys; each clearing entry in the log handling reuses the
            // IsGenerated flag of its raising slot, so one flag tracks whether that alarm is
            // currently raised.
            HibaItem hi = new HibaItem(LogType.HIBA_TERULET_PC); //Területelhagyás   

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.HIBA_TERULET_PC_OK);          //Területreérkezés

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.MOZGAS_RIASZTAS_BE);          //Mozgás érzékelő riasztás

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.TAPFESZULTSEG_BE);          //Tápfeszültség kimaradás riasztás     

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.HIVAS_RIASZTAS_BE);          //Hívás riasztás                   

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.GOMB_BE);          //Gomb riasztás               

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.GYUJTAS_BE);          //Jelzés bemenet riasztás              

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.FENYERZEKELO_BE);          //Fényérzékelő riasztás              

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.SZABOTAZS_BE);          //Szabotázs riasztás                 

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.SEBESSEG_HATAR_BE);          //Sebességhatár riasztás             

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            hi = new HibaItem(LogType.FELBORULT_BE);          //Felborult riasztás                 

            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

            //ESZKÖZ-TÍPUS ÁLTALÁNOS
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();

            IsConnected = true;
        }

        /// <summary>
        /// Runs once per connection before MainProcess. It identifies the device, drops the link if
        /// the serial is 0, updates the database record and handles a queued firmware command
        /// before anything else. It then reads the status, closes a command the device reports as
        /// pending, rebuilds _ap from the live status plus the state saved at the last disconnect,
        /// and loads both settings sets. The order matters: _ap must exist before
        /// _setSzinkronizalatlanNaplokSzama and _calcSettingsPCVariables, which both write into it.
        /// </summary>
        public override void StartProcess()
        {
            _repoKullancs3Naplo = new Kullancs3NaploRepository(new RepositoryInfo(_dm));

            // The reply fills _idExtendedPacket in place; its ID part then becomes _idPacket.
            _getIDExtended(_idExtendedPacket);

            _idPacket = _idExtendedPacket.IDPacket;

            //beállítjuk a devicenak is a gyári számát az ID kibővített válaszból.
            GyariSzam = _idPacket.GyariSzam;

            // A serial of 0 is not accepted: the link is dropped and none of the setup below runs.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation($"Az eszköz gyári száma az ID válaszban: 0!");
                DeviceLogger.AddLog($"{_idPacket.GyariSzam}", LogLevel.Information, $"Az eszköz gyári száma az ID válaszban: 0!");
                _pd.Disconnect();
            }
            else
            {
                Program.LogInformation(
                    $"{NAME} CSATLAKOZOTT, GYÁRI SZÁM: {GyariSzam}, NÉV: {DBDevice.Nev}, " +
                    $"HARDVER: {_idPacket.HardverString}, SZOFTVER: {_idPacket.SzoftverString}, " +
                    $"REKORD_ID: {DBDevice.Id}");

                _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

                // Értesítések Dictionalry elemeinek inicializálása. 
                // adatbázisból kikeresett ertesitéshiba értékek átvinése a _hibaItemList értékeibe
                foreach (HibaItem hi in DBDevice.HibaItemList.DictHibaItem.Values)
                {
                    // Restores the raised-alarm flags that EndProcess saved, so an alarm already
                    // notified is not notified again after a reconnect; types missing from the
                    // local list are ignored.
                    if (_hibaItemList.DictHibaItem.ContainsKey(hi.Tipus))
                        _hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
                }

                // Verzio works as a change counter: each bump followed by AddDeviceInformation
                // makes the form redraw this device.
                _deviceInformation = new DeviceInformation(DBDevice) { Verzio = 2 };

                _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

                //NAPLÓ OLVASÁSHOZ SZÜKSÉGES ADATOK
                DBEszkozSeged es = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
                // The database holds the index of the last stored file, so reading resumes at the
                // next one. Example: a stored 41 sets both counters to 42.
                _adatbazisFileSorszam = (uint)(es.FileSorszam + 1);
                _olvasasiFileSorszam = _adatbazisFileSorszam;

                _dbCsatlakozas = new DBCsatlakozas()
                {
                    IP = _pd.LowLevelLayer.Name,
                    DTCsatlakozas = DateTimeServer.Instance.DTNow
                };

                _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);

                _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;

                _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

                _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

                //ESZKÖZ PARANCSOK BETÖLTÉSE
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                //BOOTLOADER PARANCS KERESÉSE, HA VAN FRISSÍTÉS KÜLDVE
                foreach (DBParancs dbpcurrent in _listCommands)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dbpcurrent.Kod.ToString("X2"), dbpcurrent.Id));

                    // Only the first BOOT_LOADER command is handled here. Success marks it done
                    // (state 2) and ends the connection; a device already on that version marks it
                    // done and startup goes on; any other outcome lowers its state by
                    // MaxErrorCount, also deletes it when the state is under
                    // ConfigSettings.ParancsAllapotHatar, and ends the connection after one
                    // second. Example: state 0 becomes -3.
                    if (dbpcurrent.Kod == Command.BOOT_LOADER)
                    {
                        // The first parameter byte is the target firmware version.
                        if (BootLoader(dbpcurrent.Parameterek[0]))
                        {
                            _repoParancs.ParancsAllapot(dbpcurrent, 2);
                            IsConnected = false;

                            return;
                        }

                        if (_idPacket.SzoftverVerzio == dbpcurrent.Parameterek[0])
                        {
                            _repoParancs.ParancsAllapot(dbpcurrent, 2);
                            break;
                        }

                        if (dbpcurrent.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(dbpcurrent, (short)(dbpcurrent.Allapot - this.MaxErrorCount));
                            _repoParancs.ParancsTorles(dbpcurrent);
                        }
                        else
                            _repoParancs.ParancsAllapot(dbpcurrent, (short)(dbpcurrent.Allapot - this.MaxErrorCount));

                        System.Threading.Thread.Sleep(1000);
                        IsConnected = false;

                        return;
                    }
                }

                //Stauszok lekérdezése
                _getStatusExtended(_statusExtendedPacket);

                // The live device status becomes the starting latest status, timed now; its time
                // and GPS values may be replaced below by the saved state.
                _utolsoNaploStatus = new BaseLogPacket();
                _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
                _utolsoNaploStatus.ILog = _statusExtendedPacket.Kullancs3FullStatusPacket;

                _utolsoNaplo = new BaseLogPacket();
                _utolsoNaplo.DTDatumIdo = DateTime.MinValue;

                //Szerveroldalon lévő folyamatban levő paranccsal val ellenőrzése
                //Folyamatban levő parancs azt jelenti, hogy az utoljára végrehajtott remote parancs valasza nem érkezett meg a serverhez!

                if (_idExtendedPacket.ParancsTablaRekordId != 0 &&
                    _idExtendedPacket.ParancsTablaRekordId != 0xffffffff)
                {
                    // Ids 0 and 0xffffffff are skipped; otherwise the command with that id, if its
                    // code is above 0 and its state under 2, is marked done.
                    DBParancs parancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);

                    if (parancs.Kod > 0 && parancs.Allapot < 2)
                    {
                        _repoParancs.ParancsAllapot(parancs, 2);
                    }
                }

                //ESZKÖZ PARANCSOK BETÖLTÉSE
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                // _ap starts from the live status; the odometer, driver name and last movement
                // time are then taken from the hex state saved by EndProcess or
                // _refreshAllapotPacket.
                _ap = new Kullancs3AllapotPacket(_statusExtendedPacket, _isKulsoAntenna);
                _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
                _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

                string allapotHex = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);

                DeviceLogger.AddLog(LogLevel.Information, $"Adatbázisból kiolvasott állapot: {allapotHex}");

                // An empty saved state keeps the live values; a state that fails to parse is
                // logged and startup continues.
                if (!string.IsNullOrEmpty(allapotHex))
                {
                    try
                    {
                        Kullancs3AllapotPacket allapothexapc = new Kullancs3AllapotPacket();
                        allapothexapc.FromBytes(Packets.GetByteArrayFromHexText(allapotHex));

                        (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora;

                        DeviceLogger.AddLog(LogLevel.Information, $"Adatbázisból kiolvasott kilóméteróra állás: {(allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora}");

                        (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Sofor = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Sofor;

                        DeviceLogger.AddLog(LogLevel.Information, $"Adatbázisból kiolvasott sofőr: {(allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Sofor}");

                        (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).DTUtolsoMozgas = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).DTUtolsoMozgas;

                        // The saved time and GPS values become the latest status, so the first
                        // odometer step measures from the last position that was saved.
                        _utolsoNaploStatus.DTDatumIdo = allapothexapc.DTDatumIdo;
                        _utolsoNaploStatus.UDatumIdo = allapothexapc.DatumIdo;
                        (_utolsoNaploStatus.ILog as Kullancs3FullStatusPacket).GPSHosszusagDouble = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).GPSHosszusag;
                        (_utolsoNaploStatus.ILog as Kullancs3FullStatusPacket).GPSSzelessegDouble = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).GPSSzelesseg;
                        (_utolsoNaploStatus.ILog as Kullancs3FullStatusPacket).IsGPSValos = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).IsGPSValos;
                        (_utolsoNaploStatus.ILog as Kullancs3FullStatusPacket).GPSSebessegKMH = (allapothexapc.StatusBasePacket as Kullancs3DisplayStatusBasePacket).GPSSebessegKMH;
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "StartProcess", $"Eszköz állapot értelmezés >> Hiba a {NAME} Start Processzben");
                    }
                }

                (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;

                _deviceInformation.AllapotPacket = _ap;

                // Settings and their version come from the database; _beallitasLogic later
                // compares this version with the one the device reports.
                _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as Kullancs3Parameters;

                _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                // Needs _ap and the status read above.
                _setSzinkronizalatlanNaplokSzama();

                _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                // Must run after _ap is built, because it writes the template id into it; it also
                // sets Template, which the measurement log handling reads.
                _calcSettingsPCVariables();

                _form.AddDeviceInformation(_dbpwd);
            }
        }

        /// <summary>
        /// One pass of the device loop: each step checks its own timer or flag and returns quickly
        /// when nothing is due. _tickcount is taken first so that _ciklusIdoRefreshLogic, called
        /// last, measures the length of this pass. No exception leaves this method: communication
        /// errors are logged, other errors are logged and e-mailed, and both cases pause 100 ms.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // Device and database logging are pointed at this device's logger on every pass.
                _pd.DeviceLogger = DeviceLogger;

                _dm.DatabaseLogger = DeviceLogger;

                _tickcount = Environment.TickCount;

                _deviceInformationRefreshLogic();

                _eszkozFrisstioLogic();

                _parancsElvegzoLogic();

                _beallitasLogic();

                _beallitasPCLogic();

                _teruletfigyelesLogic();

                _asyncParameterVerzioValaszLogic();

                _oraFrissitoLogic();

                _naploOlvasoLogicWithFileId();

                _pingLogic();

                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                this.LogException(ex, "MainProcess", $"Hiba a {NAME} Main Processzben");

                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                this.LogException(ex, "MainProcess", $"Hiba a {NAME} Main Processzben");

                try
                {
                    Program.SendHibaEmail(
                         $"{NAME} Main Processz hiba! " +
                         $"EszközId: {EszkozRekordId}; " +
                         $"gyári szám:{_idPacket.GyariSzam}, " +
                         $"Név: {DBDevice.Nev}, " +
                         $"Megjegyzés: {DBDevice.Megjegyzes}, " +
                         $"szoftververzió: {_idPacket.SzoftverString}; " +
                         $"Csatorna: {_pd.Csatorna.Nev}; HIBA: {ex.ToString()}");
                }
                catch (Exception ex2)
                {
                    this.LogException(ex2, "MainProcess", $"Exception >> Hiba a {NAME} Main Processzben");
                }

                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Saves what must outlive the connection. The disconnect time, packet counters and restart
        /// count are written whenever they exist; the display state, the alarm flags inside the
        /// device XML and a last form refresh only when StartProcess finished. StartProcess reads
        /// the saved state and flags back on the next connection.
        /// </summary>
        public override void EndProcess()
        {
            // Null when startup stopped before the connection record was registered.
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

                if (isStartProcessFinished)
                {
                    if (_ap != null)
                    {
                        byte[] allapotbytes = _ap.ToBytes();

                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, allapotbytes);

                        this.DeviceLogger.AddLog(LogLevel.Information, $"Adatbázisba írt állapot: {Packets.GetHexStringFromByteArray(allapotbytes)}");
                        this.DeviceLogger.AddLog(LogLevel.Information, $"Adatbázisba írt állapot sofőr: {(_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Sofor}");
                    }

                    // The IsGenerated flags travel inside DBDevice's XML; StartProcess copies them
                    // back, so a raised alarm is not raised again after a reconnect.
                    DBDevice.HibaItemList = _hibaItemList;

                    XmlExtendedDocument xml = DBDevice.SaveToXml();

                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        /// <summary>
        /// Releases the per-connection objects once the connection is over.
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
        /// Handles unsolicited packets from the device: it only records what arrived, and the main
        /// pass acts on it. Every packet is counted; empty packets and other commands are otherwise
        /// ignored.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;

            if (rp.Packet.Length != 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
            {
                PacketAsyncWriteIndex pawi = new PacketAsyncWriteIndex();
                BasePacketWithData pwdWIA = new BasePacketWithData(pawi);

                pwdWIA.FromBytes(rp.Packet);

                DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, $"Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {pawi.WriteIndex}; Státuszban levő file index: {_statusExtendedPacket.StatusPacket.WriteFileIndex}");

                // The write index only moves forward here, so an older notice cannot lower it; a
                // higher value lets _naploOlvasoLogicWithFileId read the new files. Example:
                // status 120 and notice 118 leaves 120; notice 125 sets 125.
                if (pawi.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
                    _statusExtendedPacket.StatusPacket.WriteFileIndex = pawi.WriteIndex;
            }
            else if (rp.Packet.Length != 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
            {
                PacketAsyncParamsVersion papv = new PacketAsyncParamsVersion();
                BasePacketWithData pwdPAPV = new BasePacketWithData(papv);

                pwdPAPV.FromBytes(rp.Packet);

                // Only the latest announcement is kept; the reply to it is sent from the main
                // pass.
                _packetAsyncParamsVersion = papv;

                DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Error, $"Aszinkron Paraméter verzió érkezett: Verzio:{papv.Verzio} !");
            }
        }

        #region LOGIC

        #region _kuldottFogadottCsomagokSzamaFrissitoLogic
        /// <summary>
        /// Writes the in-memory sent and received packet counters to the database; called from
        /// EndProcess.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }
        #endregion

        /// <summary>
        /// At most every 10 ms, publishes device information if any step set
        /// _isDeviceInformationChanged, so many changes in one pass lead to one form update.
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

                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        /// <summary>
        /// Runs every queued command once, in list order. The list is loaded at startup and again
        /// whenever IsUjParancs is set, and it is cleared at the end so the same commands are not
        /// rerun on the next pass. A command that throws no exception is marked state 2 and its
        /// reply, if any, stored; one that throws is lowered by MaxErrorCount.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // A ping checks the link first; if it throws, the method returns before the list is
            // cleared, so the same commands are tried again on the next pass.
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");

                    return;
                }
            }

            foreach (DBParancs dbp in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, $"Parancs végrehajtása... Parancs kód (hex): {dbp.Kod.ToString("X2")}, Parancs Id: {dbp.Id}");

                    if (dbp.Kod == Command.BOOT_LOADER)
                    {
                        // A failed update throws so the catch below lowers the command's state; a
                        // successful one ends the connection.
                        if (!BootLoader(dbp.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");

                        IsConnected = false;
                    }
                    else if (dbp.Kod == Command.GYARI_ALLAPOT)
                    {
                        // Factory reset, reset and init end the connection through finally, even
                        // when the call throws.
                        try
                        {
                            _gyariAllapot(_adatbazisFileSorszam, dbp);
                        }
                        finally
                        {
                            IsConnected = false;
                        }

                    }
                    else if (dbp.Kod == Command.RESET)
                    {
                        try
                        {
                            _reset(dbp);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (dbp.Kod == Command.INICIALIZALAS)
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, dbp);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (dbp.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // Counter resets clear both the database values and the in-memory copies
                        // shown on the form.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (dbp.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    //ora beállítása
                    else if (dbp.Kod == Command.SET_DATETIME)
                    {
                        _sendDateTime(dbp);
                    }
                    //off parancs
                    else if (dbp.Kod == Command.OFF)
                    {
                        _off(dbp);
                    }
                    //sleep parancs
                    else if (dbp.Kod == Command.SLEEP)
                    {
                        _sleep(dbp);
                    }
                    //keep parancs
                    else if (dbp.Kod == Command.KEEP)
                    {
                        _keep(dbp);
                    }
                    //beállítás küldése
                    else if (dbp.Kod == Command.SET_SETTINGS_ALL)
                    {
                        // The command carries a full settings packet: it is stored first so the
                        // database assigns a new version, and sent only if the device reports a
                        // different version.
                        Kullancs3Parameters kullancsPacket = new Kullancs3Parameters();

                        kullancsPacket.FromBytes(dbp.Parameterek);

                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, kullancsPacket);

                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(kullancsPacket, dbp);
                        }
                    }
                    else if (dbp.Kod == Command.KILOMETERORA_KORREKCIO)
                    {
                        // Odometer correction: a spec-table row records the change as 8 bytes, old
                        // value in bytes 0 to 3 and new value in bytes 4 to 7, in machine byte
                        // order. Example: 1000 to 1500 on a little-endian machine gives the bytes
                        // E8 03 00 00 DC 05 00 00.
                        uint km = BitConverter.ToUInt32(dbp.Parameterek, 0);

                        uint kmOld = (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora;

                        byte[] naploBytes = new byte[8];

                        byte[] tomb = BitConverter.GetBytes(kmOld);
                        Buffer.BlockCopy(tomb, 0, naploBytes, 0, tomb.Length);

                        tomb = BitConverter.GetBytes(km);
                        Buffer.BlockCopy(tomb, 0, naploBytes, tomb.Length, tomb.Length);

                        DeviceLogger.AddLog(LogLevel.Information, $"Kilóméteróra korrekció {kmOld} értékről {km} értékre");

                        string sql = $"insert into {_naploTablaNevSpec}(datum_ido, log_tipus, " +
                            $"{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}) " +
                            $"values (@par_datum_ido, {507}, @par_{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}) returning id";

                        List<IDbDataParameter> naploParameters = new List<IDbDataParameter>();
                        naploParameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", DateTime.Now));
                        naploParameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}", Packets.GetHexStringFromByteArray(naploBytes)));
                        naploParameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                        // The row carries the log type written into the SQL text and the server's
                        // current time; _ap then takes the new value.
                        _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, naploParameters);

                        (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora = km;

                        // _refreshAllapotPacket also saves _ap to the database.
                        _refreshAllapotPacket();

                        _deviceInformation.Verzio++;
                        _form.AddDeviceInformation(_dbpwd);
                    }
                    else if (dbp.Kod == Command.ROUTER_UTANI_SZOFTVERFRISSITES)
                    {
                        RouterUtaniEszkozPacket packet = new RouterUtaniEszkozPacket();
                        packet.FromBytes(dbp.Parameterek);

                        _routerUtaniSzoftverFrissites(packet);
                    }
                    else if (dbp.Kod == Command.ATKULDES_MASIK_SZERVERRE)
                    {
                        // The parameters hold the new port as a 4-byte int; the device is then
                        // reset and the connection ended.
                        int port = BitConverter.ToInt32(dbp.Parameterek, 0);

                        _atkuldesMasikSzerverre(port, dbp);
                    }
                    else
                    {
                        BasePacketWithDataArray valasz;

                        // Codes under 0xFF are device command bytes and are sent as given with the
                        // stored parameters.
                        if (dbp.Kod < 0xFF)
                        {
                            valasz = new BasePacketWithDataArray();
                            valasz.Adatok = new byte[0];

                            this.CallCommand(new BasePacketWithDataArray((byte)dbp.Kod, dbp.Parameterek), valasz, this.Timeout, dbp);
                        }
                        else
                        {
                            // Higher codes are server-side ids translated to a device byte for
                            // this device type. Four of them send a fixed 5-byte payload whose
                            // first byte selects the mode (01, 00, 03 or 02), followed by four
                            // 0xFF bytes; the rest send the stored parameters.
                            byte kod = Command.GetCommand(dbp.Kod, this.DBDevice.EszkozTipus.Id);

                            if (dbp.Kod == (uint)CustomCommand.BoostOn)
                            {
                                valasz = new BasePacketWithDataArray();
                                valasz.Adatok = new byte[0];

                                this.CallCommand(new BasePacketWithDataArray(kod, new byte[] { 0x01, 0xFF, 0xFF, 0xFF, 0xFF }), valasz, this.Timeout, dbp);
                            }
                            else if (dbp.Kod == (uint)CustomCommand.BoostOff)
                            {
                                valasz = new BasePacketWithDataArray();
                                valasz.Adatok = new byte[0];

                                this.CallCommand(new BasePacketWithDataArray(kod, new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF }), valasz, this.Timeout, dbp);
                            }
                            else if (dbp.Kod == (uint)CustomCommand.ErtesitesekTiltasa)
                            {
                                valasz = new BasePacketWithDataArray();
                                valasz.Adatok = new byte[0];

                                this.CallCommand(new BasePacketWithDataArray(kod, new byte[] { 0x03, 0xFF, 0xFF, 0xFF, 0xFF }), valasz, this.Timeout, dbp);
                            }
                            else if (dbp.Kod == (uint)CustomCommand.ErtesitesekViszaallitsa)
                            {
                                valasz = new BasePacketWithDataArray();
                                valasz.Adatok = new byte[0];

                                this.CallCommand(new BasePacketWithDataArray(kod, new byte[] { 0x02, 0xFF, 0xFF, 0xFF, 0xFF }), valasz, this.Timeout, dbp);
                            }
                            else
                            {
                                valasz = new BasePacketWithDataArray();
                                valasz.Adatok = new byte[0];

                                this.CallCommand(new BasePacketWithDataArray(kod, dbp.Parameterek), valasz, this.Timeout, dbp);
                            }
                        }
                    }
                    // Reached only when no exception was thrown by the branch above.
                    _repoParancs.ParancsAllapot(dbp, 2);

                    if (!string.IsNullOrEmpty(dbp.Valasz))
                        _repoParancs.ParancsValasz(dbp);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Failure handling: the state is lowered by MaxErrorCount, and a command
                        // already under ConfigSettings.ParancsAllapotHatar is also deleted.
                        // Example: state 0 becomes -3. An error during this update is logged on
                        // its own, so the next command in the list still runs.
                        if (dbp.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(dbp, (short)(dbp.Allapot - this.MaxErrorCount));
                            _repoParancs.ParancsTorles(dbp);
                        }
                        else
                            _repoParancs.ParancsAllapot(dbp, (short)(dbp.Allapot - this.MaxErrorCount));
                    }
                    catch (Exception exx)
                    {
                        this.LogException(exx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // listaCommands kiürítése, végrehajtotti parancsokból
            _listCommands.Clear();
        }

        /// <summary>
        /// Every 5 s: picks up a new database settings version when IsUjBeallitas is set, then
        /// syncs with the device. A device version of 0xFFFE makes the device the source of the
        /// settings; any other mismatch sends the database settings to the device.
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
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as Kullancs3Parameters;
                    }

                    IsUjBeallitas = false;
                }

                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE)
                {
                    _getSettingsAll();
                }
                else
                if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                {
                    _setSettingsAll(_settingsPacket);
                }

                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Reads the device settings into _settingsPacket, stores them, which yields a new database
        /// version, writes that version to the device and mirrors it locally so the next pass sees
        /// equal versions.
        /// </summary>
        private void _getSettingsAll()
        {
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Stamps the current database version into p and sends it. The local copy of the device
        /// version is set straight away, so the send is not repeated on every 5-second check.
        /// </summary>
        private void _setSettingsAll(Kullancs3Parameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs); ;
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// When the device has announced a parameter version, answers with PARAMETER_VALASZ, takes
        /// the announced version as the device's and clears the field so it is answered once.
        /// Errors are logged and rethrown to MainProcess.
        /// </summary>
        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout);
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_asyncParameterVerzioValaszLogic", $"Hiba az aszinkron paraméter verzió válasz logikában!");
                throw ex;
            }
        }

        #region _eszkozFrisstioLogic

        /// <summary>
        /// When the base flags a database change, re-reads the record and ends the connection if
        /// the device was deleted or its serial changed; in those two cases the flag stays set.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice dbEszkoz = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (dbEszkoz == null)
                {
                    LogInformation($"Az eszköz már nem szerepel az adatbázisban! eszközId: {EszkozRekordId}");
                    this.IsConnected = false;

                    return;
                }
                else if (dbEszkoz.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation($"Az eszköz gyári szám megváltozott! eszközId: Id:{EszkozRekordId} Gyári szám: {dbEszkoz.GyariSzam}");
                    this.IsConnected = false;

                    return;
                }

                IsDBDeviceRefreshed = false;
            }
        }

        #endregion

        /// <summary>
        /// Reads at most one log file per pass, while the read index is behind the device write
        /// index. A good file is stored and then applied to in-memory state. A file the device
        /// reports as failed, one flagged with damage code 2, or a malformed reply becomes a
        /// LogException and is stored as a placeholder with its raw bytes and damage code, then
        /// skipped. Database, communication and other errors are rethrown to MainProcess without
        /// advancing, so the file is read again. The finally block updates the unsynced count and
        /// refreshes _ap when the latest status is at least as new.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                byte[] logBytes = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();

                try
                {
                    try
                    {
                        LogReadResponseWithFileId lfwfi = _getLogFileWithFileId(_olvasasiFileSorszam);

                        // Queued ASYNC_WRITE_INDEX packets are cleared, since the reply already
                        // carries the current write index.
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);

                        // Unlike the async handler, this assignment can also lower the stored
                        // write index.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = lfwfi.WriteIndex;

                        if (lfwfi.Error == 0)
                        {
                            logFile.FromBytes(lfwfi.FileAdat);

                            logBytes = logFile.Adat;

                            // Damage code 2 from parsing turns an otherwise good reply into a
                            // damaged file.
                            if (logFile.Serult == 2)

                                throw new LogException(2, LogError.GetLogErrorString(2));

                            // The counters advance only after the database write returned; a throw
                            // from it leaves them as they are, so the same file is requested
                            // again.
                            _naploFileAdatbazisbaIrasa(logFile);
                            _olvasasiFileSorszam++;
                            _adatbazisFileSorszam = _olvasasiFileSorszam;

                            _naploFileAction(logFile);
                        }
                        else
                        {
                            logBytes = lfwfi.FileAdat;

                            // Device error codes 1 to 7 map to the damage codes that LogError
                            // describes; any other code maps to 254.
                            switch (lfwfi.Error)
                            {
                                case 1:
                                    logFile.Serult = 8;
                                    break;
                                case 2:
                                    logFile.Serult = 9;
                                    break;
                                case 3:
                                    logFile.Serult = 10;
                                    break;
                                case 4:
                                    logFile.Serult = 11;
                                    break;
                                case 5:
                                    logFile.Serult = 12;
                                    break;
                                case 6:
                                    logFile.Serult = 15;
                                    break;
                                case 7:
                                    logFile.Serult = 13;
                                    break;
                                default:
                                    logFile.Serult = 254;
                                    break;
                            }

                            throw new LogException(logFile.Serult, LogError.GetLogErrorString(logFile.Serult));
                        }
                    }
                    catch (PacketException)
                    {
                        // A malformed reply is handled as damage code 4.
                        throw new LogException(4, LogError.GetLogErrorString(4));
                    }
                }
                catch (LogException ex)
                {
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Error, $"SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {_olvasasiFileSorszam}");
                    DeviceLogger.AddLog($"{GyariSzam}", LogLevel.Debug, $"_naploOlvasoLogic >> HIBA: {ex.ToString()}");

                    // Placeholder file: raw bytes, damage code, this file index and the server
                    // time, so the gap is recorded and reading moves past it.
                    LogFileWithFileId lfwf = new LogFileWithFileId();

                    lfwf.Serult = ex.Serult;
                    lfwf.Adat = logBytes;
                    lfwf.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    lfwf.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    lfwf.LogFileHeader.DTDatumIdo = lfwf.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        // Placeholder and last-index update share one transaction; the read index
                        // moves only after the commit.
                        _dm.DBPort.BeginTransaction(true);
                        _repoKullancs3Naplo.Kullancs3InsertNaploFileWithFileId(EszkozRekordId, lfwf);
                        _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                        _dm.DBPort.Commit();

                        _olvasasiFileSorszam++;
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        // Fresh status supplies the current write index for the jump below.
                        _getStatusExtended(_statusExtendedPacket);

                        // For damage codes 8, 13 and 10, when the write index exceeds
                        // MaxNaploIndex, reading jumps to write index minus MaxNaploIndex if that
                        // is ahead of the read index. Example: MaxNaploIndex 1000, write index
                        // 5200, read index 3001 jumps to 4200; read index 4300 stays.
                        if (ex.Serult == 8 || ex.Serult == 13 || ex.Serult == 10)
                        {
                            if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex)
                                if (_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex > _olvasasiFileSorszam)
                                    _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                        }
                    }
                    catch (Exception exx)
                    {
                        // A failed placeholder write is rolled back and the connection ended,
                        // leaving the read index unchanged.
                        _dm.DBPort.Rollback();

                        this.LogException(exx, "_naploOlvasoLogic", $"Hiba napló értelmezési logikában! fileSorszám: {_olvasasiFileSorszam}");

                        IsConnected = false;
                    }

                    try
                    {
                        Program.SendHibaEmail(
                        $"{NAME} Sérült logfile! " +
                        $"EszközId: {EszkozRekordId}; " +
                        $"gyári szám:{_idPacket.GyariSzam}, " +
                        $"Név: {DBDevice.Nev}, " +
                        $"Megjegyzés: {DBDevice.Megjegyzes}, " +
                        $"szoftververzió: {_idPacket.SzoftverString}; " +
                        $"Csatorna: {_pd.Csatorna.Nev}; " +
                        $"HIBA: {ex.ToString()}");
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_naploOlvasoLogicWithFileId", $"Exception >> Hiba a {NAME} _naploOlvasoLogicWithFileId eljárásban");
                    }
                }
                catch (DBException ex)
                {
                    this.LogException(ex, "_naploOlvasoLogic", $"Adatbázis hiba a napló olvasó logikában! FileSorszám: {_olvasasiFileSorszam}");

                    try
                    {
                        Program.SendHibaEmail($"{NAME} Adatbázis hiba a napló olvasó logikában! " +
                        $"EszközId: {EszkozRekordId}; " +
                        $"gyári szám:{_idPacket.GyariSzam}, " +
                        $"Név: {DBDevice.Nev}, " +
                        $"Megjegyzés: {DBDevice.Megjegyzes}, " +
                        $"szoftververzió: {_idPacket.SzoftverString}; " +
                        $"Csatorna: {_pd.Csatorna.Nev}; " +
                        $"HIBA: {ex.ToString()}");
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_naploOlvasoLogicWithFileId", $"Exception >> Hiba a {NAME} _naploOlvasoLogicWithFileId eljárásban");
                    }

                    // Rethrown so MainProcess logs it and pauses; the read index is unchanged and
                    // the file is requested again.
                    throw ex;
                }
                catch (CommunicationException ex)
                {
                    this.LogException(ex, "_naploOlvasoLogic", $"Kommunikációs hiba a napló olvasó logikában! FileSorszám: {_olvasasiFileSorszam}");

                    throw ex;
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_naploOlvasoLogic", $"Hiba a napló olvasó logikában! FileSorszám: {_olvasasiFileSorszam}");

                    try
                    {
                        Program.SendHibaEmail(
                        $"{NAME} Hiba a napló olvasó logikában! " +
                        $"EszközId: {EszkozRekordId}; " +
                        $"gyári szám:{_idPacket.GyariSzam}, " +
                        $"Név: {DBDevice.Nev}, " +
                        $"Megjegyzés: {DBDevice.Megjegyzes}, " +
                        $"szoftververzió: {_idPacket.SzoftverString}; " +
                        $"Csatorna: {_pd.Csatorna.Nev}; " +
                        $"HIBA: {ex.ToString()}");
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_naploOlvasoLogicWithFileId", $"Exception >> Hiba a {NAME} _naploOlvasoLogicWithFileId eljárásban");
                    }

                    throw ex;
                }
                finally
                {
                    // Runs on every outcome: keeps the unsynced count current and refreshes _ap
                    // from the latest status when that status is not older than _ap.
                    _setSzinkronizalatlanNaplokSzama();

                    DeviceLogger.AddLog(LogLevel.Debug, $"Utolsó napló státusz DT: {_utolsoNaploStatus.DTDatumIdo.ToString("G")}, ÁllapotPacket DT: {_ap.DTDatumIdoString}");

                    if (_utolsoNaploStatus.DTDatumIdo >= _ap.DTDatumIdo)
                    {
                        _refreshAllapotPacket();

                        _isDeviceInformationChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stores one log file and its entries in one transaction: the raw file, the last-file
        /// index, then one row per entry, updating the odometer and alarm notifications along the
        /// way. Any error rolls back and is rethrown, so none of the file is committed and the
        /// caller does not advance the read index.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
        {
            long insertedId = 0;

            try
            {
                _dm.BeginTransaction(true);

                _repoKullancs3Naplo.Kullancs3InsertNaploFileWithFileId(EszkozRekordId, logFile);

                // Stores the index of this file; StartProcess adds one to it after a restart.
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);

                // Splits the raw file into the entries of BaseLogArray.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);

                foreach (BaseLogPacket blp in logFile.BaseLogArray)
                {
                    if (blp.ILog is Kullancs3FullStatusPacket)
                    {
                        // Only status entries newer than the latest one count, so repeated or
                        // older entries add no distance.
                        if (blp.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                        {
                            // Names as they stand: newfs holds the previous latest status and
                            // oldfs the entry being processed.
                            Kullancs3FullStatusPacket newfs = (Kullancs3FullStatusPacket)_utolsoNaploStatus.ILog;
                            Kullancs3FullStatusPacket oldfs = (Kullancs3FullStatusPacket)blp.ILog;

                            // Distance is added only when both positions are GPS-valid and the
                            // entry being processed shows a speed above 0. Example: 150 m between
                            // the two fixes adds 150 to Kilometerora.
                            if (newfs.IsGPSValos && oldfs.IsGPSValos && oldfs.GPSSebessegKMH > 0)
                            {
                                uint distanceInMeter = (uint)Functions.CalculateDistanceInMeter(newfs.GPSSzelessegDouble, newfs.GPSHosszusagDouble, oldfs.GPSSzelessegDouble, oldfs.GPSHosszusagDouble);
                                (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora = (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora + distanceInMeter;
                            }

                            // The current odometer is written into the entry before its row is
                            // built, so the stored row carries it.
                            oldfs.Kilometerora = (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Kilometerora;

                            _utolsoNaploStatus = blp;
                        }
                    }

                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();

                    string sql = _createRekordSqlWithFileId(blp, logFile, out parameters);

                    // An empty SQL means the entry gets no row, as for type 0x0a or a measurement
                    // type the template does not list.
                    if (!string.IsNullOrEmpty(sql))
                        insertedId = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);

                    // Every alarm case follows one pattern: a raising entry registers a
                    // notification only when that alarm is enabled and not raised yet, then sets
                    // IsGenerated; a clearing entry registers only when it was raised, then resets
                    // it. Repeated raising entries therefore notify once, and the entry's own time
                    // is recorded with the notification.
                    switch (blp.LogTipus)
                    {
                        case LogType.KULLANCS3_MOZGAS_RIASZTAS_BE: // ID 60
                            if (_isMozgasRiasztas)
                            {
                                if (!_hibaItemList[LogType.MOZGAS_RIASZTAS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.MOZGAS_RIASZTAS_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.MOZGAS_RIASZTAS_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.MOZGAS_RIASZTAS_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_MOZGAS_RIASZTAS_KI: // ID 61 - GeneraltBoardLogTipus.MOZGAS_RIASZTAS_TOROLVE
                            if (_isMozgasRiasztas)
                            {
                                if (_hibaItemList[LogType.MOZGAS_RIASZTAS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.MOZGAS_RIASZTAS_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.MOZGAS_RIASZTAS_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.MOZGAS_RIASZTAS_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_TAPFESZULTSEG_VALTOZAS_BE:   // 62 - GeneraltBoardLogTipus.POWER_ON
                            // Power uses one log type for both directions; IsTap in the entry
                            // decides whether it raises or clears the alarm.
                            Kullancs3FullStatusPacket fs = blp.ILog as Kullancs3FullStatusPacket;

                            if (fs.IsTap)
                            {
                                if (_isTapfeszultsegRiasztas)
                                {
                                    if (!_hibaItemList[LogType.TAPFESZULTSEG_BE].IsGenerated)
                                    {
                                        string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.TAPFESZULTSEG_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                        _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.TAPFESZULTSEG_BE, blp.DTDatumIdo, "", "");

                                        _hibaItemList[LogType.TAPFESZULTSEG_BE].IsGenerated = true;
                                        DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                    }
                                }
                            }
                            else
                            {
                                if (_isTapfeszultsegRiasztas)
                                {
                                    if (_hibaItemList[LogType.TAPFESZULTSEG_BE].IsGenerated)
                                    {
                                        string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.TAPFESZULTSEG_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                        _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.TAPFESZULTSEG_KI, blp.DTDatumIdo, "", "");

                                        _hibaItemList[LogType.TAPFESZULTSEG_BE].IsGenerated = false;
                                        DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                    }
                                }
                            }
                            break;

                        case LogType.KULLANCS3_HIVAS_RIASZTAS_BE:    // ID 64 - GeneraltBoardLogTipus.CALL_RIASZTAS
                            if (_isHivasRiasztas)
                            {
                                if (!_hibaItemList[LogType.HIVAS_RIASZTAS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.HIVAS_RIASZTAS_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIVAS_RIASZTAS_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.HIVAS_RIASZTAS_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_HIVAS_RIASZTAS_KI:     // ID 65 - GeneraltBoardLogTipus.CALL_RIASZTAS_TOROLVE
                            if (_isHivasRiasztas)
                            {
                                if (_hibaItemList[LogType.HIVAS_RIASZTAS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.HIVAS_RIASZTAS_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIVAS_RIASZTAS_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.HIVAS_RIASZTAS_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_GOMB_BE:     // ID 66 - GeneraltBoardLogTipus.GOMB_RIASZTAS
                            if (_isGombRiasztas)
                            {
                                if (!_hibaItemList[LogType.GOMB_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.GOMB_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.GOMB_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.GOMB_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_GOMB_KI:       // ID 67 - GeneraltBoardLogTipus.GOMB_RIASZTAS_TOROLVE
                            if (_isGombRiasztas)
                            {
                                if (_hibaItemList[LogType.GOMB_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.GOMB_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.GOMB_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.GOMB_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_GYUJTAS_BE:    // ID 68 - GeneraltBoardLogTipus.GYUJTAS_RIASZTAS
                            if (_isGyujtasRiasztas)
                            {
                                if (!_hibaItemList[LogType.GYUJTAS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.GYUJTAS_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.GYUJTAS_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.GYUJTAS_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_GYUJTAS_KI:     // ID 69 - GeneraltBoardLogTipus.GYUJTAS_RIASZTAS_TOROLVE
                            if (_isGyujtasRiasztas)
                            {
                                if (_hibaItemList[LogType.GYUJTAS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.GYUJTAS_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.GYUJTAS_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.GYUJTAS_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_FENYERZEKELO_BE: // ID 70 - GeneraltBoardLogTipus.FENY_RIASZTAS
                            if (_isFenyerzekeloRiasztas)
                            {
                                if (!_hibaItemList[LogType.FENYERZEKELO_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.FENYERZEKELO_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.FENYERZEKELO_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.FENYERZEKELO_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_FENYERZEKELO_KI: // ID 71 - GeneraltBoardLogTipus.FENY_RIASZTAS_TOROLVE
                            if (_isFenyerzekeloRiasztas)
                            {
                                if (_hibaItemList[LogType.FENYERZEKELO_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.FENYERZEKELO_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.FENYERZEKELO_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.FENYERZEKELO_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_ZONA_BE: //ID 72 - GeneraltBoardLogTipus.SZABOTAZS_RIASZTAS
                            if (_isSzabotazsRiasztas)
                            {
                                if (!_hibaItemList[LogType.SZABOTAZS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.SZABOTAZS_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.SZABOTAZS_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.SZABOTAZS_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_ZONA_KI: //ID 73 - GeneraltBoardLogTipus.SZABOTAZS_RIASZTAS_TOROLVE
                            if (_isSzabotazsRiasztas)
                            {
                                if (_hibaItemList[LogType.SZABOTAZS_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.SZABOTAZS_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.SZABOTAZS_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.SZABOTAZS_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_SEBESSEG_HATAR_BE:  // ID 74 - GeneraltBoardLogTipus.SEBESSEG_HATAR_RIASZTAS
                            if (_isSebessegHatarRiasztas)
                            {
                                if (!_hibaItemList[LogType.SEBESSEG_HATAR_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.SEBESSEG_HATAR_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.SEBESSEG_HATAR_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.SEBESSEG_HATAR_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_SEBESSEG_HATAR_KI:     // ID 75 - GeneraltBoardLogTipus.SEBESSEG_HATAR_RIASZTAS_TOROLVE
                            if (_isSebessegHatarRiasztas)
                            {
                                if (_hibaItemList[LogType.SEBESSEG_HATAR_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.SEBESSEG_HATAR_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.SEBESSEG_HATAR_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.SEBESSEG_HATAR_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_FELBORULT_BE:  // ID 76 - GeneraltBoardLogTipus.FELBORULT_RIASZTAS
                            if (_isFelborultRiasztas)
                            {
                                if (!_hibaItemList[LogType.FELBORULT_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.FELBORULT_BE, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.FELBORULT_BE, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.FELBORULT_BE].IsGenerated = true;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;

                        case LogType.KULLANCS3_FELBORULT_KI: // ID 77 - GeneraltBoardLogTipus.FELBORULT_RIASZTAS_TOROLVE
                            if (_isFelborultRiasztas)
                            {
                                if (_hibaItemList[LogType.FELBORULT_BE].IsGenerated)
                                {
                                    string uzenetRiasztas = LogType.GetErtesitesUzenet(LogType.FELBORULT_KI, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.FELBORULT_KI, blp.DTDatumIdo, "", "");

                                    _hibaItemList[LogType.FELBORULT_BE].IsGenerated = false;
                                    DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                                }
                            }
                            break;
                    }
                }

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
        /// Runs after a file is committed and applies its entries to in-memory state: the latest
        /// entry, the driver name, the restart count and the measurement values in _ap. Errors are
        /// logged and swallowed, so a failure here neither undoes nor repeats the stored file.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile, bool isLyuk = false)
        {
            try
            {
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    if (baseLog.DTDatumIdo > _utolsoNaplo.DTDatumIdo)
                    {
                        _utolsoNaplo = baseLog;
                    }

                    switch (baseLog.LogTipus)
                    {
                        // LOG TIPUS = 20
                        case LogType.STATUS:
                            Kullancs3FullStatusPacket fp = (Kullancs3FullStatusPacket)baseLog.ILog;

                            // A status without IsTap clears the driver name.
                            if (!fp.IsTap)
                            {
                                (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Sofor = "";
                            }
                            break;
                        // LOG TIPUS = 1 
                        case LogType.RESET:
                            // Each reset entry counts as one restart.
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                            break;
                        // LOG TIPUS = 102
                        case LogType.KULLANCS3_KARTYA_ERKEZETT:
                            PacketKartya pk = (PacketKartya)baseLog.ILog;

                            // The card is looked up among the guests; an unknown card leaves the
                            // driver name as it was.
                            DBVendeg vendeg = _repoVendeg.VendegLekerdezesKartyaszamAlapjan(pk.KartyaSzam, pk.KartyaSzabvany);

                            if (vendeg != null)
                            {
                                (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Sofor = vendeg.Nev;
                            }
                            break;
                        // LOG TIPUS = 128
                        case LogType.KULLANCS3_MERES_128:
                            (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).RefreshFromMeasure128Packet(baseLog.ILog as Kullancs3Measure128Packet);
                            break;
                        // LOG TIPUS = 129
                        case LogType.KULLANCS3_MERES_129:
                            (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).RefreshFromMeasure129Packet(baseLog.ILog as Kullancs3Measure129Packet);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        #region _createRekordSqlWithFileId

        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            parameters = new List<IDbDataParameter>();

            //SYS_EVENT_REPORT_LOGTIPUS 
            if (baseLog.LogTipus == 0x0a)
                return "";
            else if (baseLog.LogTipus == LogType.KULLANCS3_MERES_128)
            {
                // Template is set by _calcSettingsPCVariables.
                if (!Template.ListLogTipus.Contains(baseLog.LogTipus))
                    return "";

                StringBuilder sql = new StringBuilder();
                sql.Append($"insert into {_naploTablaNevMeres}(datum_ido, log_tipus, ");

                StringBuilder sqlInsert = new StringBuilder();
                sqlInsert.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                // The stored log type is the device-type-specific value from GetEszkozLogTipus,
                // not the raw entry type.
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                Kullancs3Measure128Packet fp = (Kullancs3Measure128Packet)baseLog.ILog;

                sql.Append($"{DBEszkozNaploAdat.M_MOZGAS_INTENZITAS.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_W1_HOMERSEKLET.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_AT30_HOMERSEKLET.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_SZINTJEL1.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_ANALOG_FENY.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN0.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN1.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_MULTI_IN.OszlopNev}");

                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_MOZGAS_INTENZITAS.OszlopNev}", fp.GSzenzor));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_W1_HOMERSEKLET.OszlopNev}", fp.W1HomersekletKonvertalt));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_AT30_HOMERSEKLET.OszlopNev}", fp.At30Homerseklet));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_SZINTJEL1.OszlopNev}", fp.Szintjel1Konvertalt));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev}", fp.AnalogMultiIn0));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev}", fp.AnalogMultiIn1));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_ANALOG_FENY.OszlopNev}", fp.AnalogFeny));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN0.OszlopNev}", fp.FrekvenciaMultiIn0));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN1.OszlopNev}", fp.FrekvenciaMultiIn1));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_MULTI_IN.OszlopNev}", fp.MultiIn));

                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_MOZGAS_INTENZITAS.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_W1_HOMERSEKLET.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_AT30_HOMERSEKLET.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_SZINTJEL1.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_ANALOG_FENY.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN0.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_FREKVENCIA_MULTI_IN1.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_MULTI_IN.OszlopNev}");

                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                sql.Append(")");
                sqlInsert.Append(")");

                return $"{sql.ToString()} {sqlInsert.ToString()} returning id";
            }
            else if (baseLog.LogTipus == LogType.KULLANCS3_MERES_129) // Mérés log tipus 129
            {
                if (!Template.ListLogTipus.Contains(baseLog.LogTipus))
                    return "";

                StringBuilder sql = new StringBuilder();
                sql.Append($"insert into {_naploTablaNevMeres}(datum_ido, log_tipus, ");

                StringBuilder sqlInsert = new StringBuilder();
                sqlInsert.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                Kullancs3Measure129Packet fp = (Kullancs3Measure129Packet)baseLog.ILog;

                sql.Append($"{DBEszkozNaploAdat.M_W1_HOMERSEKLET.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.M_SZINTJEL1.OszlopNev}");

                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_W1_HOMERSEKLET.OszlopNev}", fp.W1HomersekletKonvertalt));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.M_SZINTJEL1.OszlopNev}", fp.Szintjel1Konvertalt));

                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_W1_HOMERSEKLET.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.M_SZINTJEL1.OszlopNev}");

                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                sql.Append(")");
                sqlInsert.Append(")");

                // For table id 17 this yields: insert into ESZKOZ_NAPLO_MERES_17(datum_ido,
                // log_tipus, W1,SZ) values (@par_datum_ido, @par_log_tipus , @par_W1, @par_SZ)
                // returning id, where W1 and SZ stand for the two column names.
                return $"{sql.ToString()} {sqlInsert.ToString()} returning id";
            }
            // LEGKÖZELEBBI TARTOZKODÁSI HELY LOGGOLÁS
            else if (baseLog.ILog is Kullancs3FullStatusPacket)
            {
                // Status rows carry Kilometerora, which _naploFileAdatbazisbaIrasa wrote into the
                // entry before this call.
                StringBuilder sql = new StringBuilder();
                sql.Append($"insert into {_naploTablaNev}(datum_ido, log_tipus, ");

                StringBuilder sqlInsert = new StringBuilder();
                sqlInsert.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                Kullancs3FullStatusPacket fp = (Kullancs3FullStatusPacket)baseLog.ILog;

                sql.Append($"{DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.HIBA_BYTE.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.GSM_TERERO.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev},");
                sql.Append($"{DBEszkozNaploAdat.KILOMETERORA.OszlopNev}");

                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev}", fp.Allapot));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.HIBA_BYTE.OszlopNev}", fp.Error));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev}", fp.Riasztas));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev}", fp.GSMStatusz));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.GSM_TERERO.OszlopNev}", fp.GSMTereroSzazalek));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev}", fp.AkkuSzintSzazalek));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev}", fp.TapFeszultseg));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev}", fp.GPSSebessegKMH));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev}", fp.GPSMuholdakSzama));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev}", fp.GPSSzelessegDouble));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev}", fp.GPSHosszusagDouble));
                parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KILOMETERORA.OszlopNev}", fp.Kilometerora));

                sqlInsert.Append($", @par_{DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.HIBA_BYTE.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.GSM_TERERO.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev}");
                sqlInsert.Append($", @par_{DBEszkozNaploAdat.KILOMETERORA.OszlopNev}");

                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                sql.Append(")");
                sqlInsert.Append(")");

                return $"{sql.ToString()} {sqlInsert.ToString()} returning id";
            }
            //MINDEN EGYÉB 
            else
            {
                StringBuilder sql = new StringBuilder();
                sql.Append($"insert into {_naploTablaNevSpec}(datum_ido, log_tipus, ");

                StringBuilder sqlInsert = new StringBuilder();
                sqlInsert.Append(" values (@par_datum_ido, @par_log_tipus ");

                byte[] bytes = new byte[0];

                // Entries without a payload store an empty hex string.
                if (baseLog.ILog != null)
                    bytes = baseLog.ILog.Adat;

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                // Card entries use their own two columns instead of hex data.
                if (baseLog.LogTipus == LogType.KULLANCS3_KARTYA_ERKEZETT)
                {
                    sql.Append($"{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev},");
                    sql.Append($"{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}");

                    parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev}", ((PacketKartya)baseLog.ILog).KartyaSzam));
                    parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}", ((PacketKartya)baseLog.ILog).KartyaSzabvany));

                    sqlInsert.Append($", @par_{DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev}");
                    sqlInsert.Append($", @par_{DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev}");
                }
                else
                {
                    sql.Append($"{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}");

                    // The hex text is cut to 250 characters before it is stored.
                    parameters.Add(_dm.DBPort.CreateDataParameter($"@par_{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}", DM.StaticCutString(Packets.GetHexStringFromByteArray(bytes), 250)));

                    sqlInsert.Append($", @par_{DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev}");
                }

                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                sql.Append(")");
                sqlInsert.Append(")");

                return $"{sql.ToString()} {sqlInsert.ToString()} returning id";
            }
        }
        #endregion

        /// <summary>
        /// Every 5 s, reloads the PC settings when IsUjBeallitasPC is set and republishes device
        /// information.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", LogLevel.Debug, string.Format("Van új PC beállítás"));

                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();

                    IsUjBeallitasPC = false;
                    _isDeviceInformationChanged = true;
                }

                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Unpacks PC settings into the fields used by the area watch, log storage and alarm steps,
        /// and writes the template id into _ap, so _ap must already exist. Each coordinate has '.'
        /// replaced by ',' before double.TryParse, which uses the current culture; example: "47.5"
        /// becomes "47,5". A value that does not parse leaves 0.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _isTeruletFigyeles = _settingsPacketPC.IsTeruletfigyeles;

            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value.Replace('.', ','), out psz1);
            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value.Replace('.', ','), out ph1);
            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value.Replace('.', ','), out psz2);
            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value.Replace('.', ','), out ph2);

            ushort.TryParse(_settingsPacketPC[ParameterNamePC.K3_TEMPLATE].Value, out _templateId);

            this.Template = Kullancs3Template.DictKullancs3Template[_templateId];

            (this._ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).Template = _templateId;

            this._isMozgasRiasztas = this._settingsPacketPC.IsMozgasRiasztas;
            this._isTapfeszultsegRiasztas = this._settingsPacketPC.IsTapfeszultsegRiasztas;
            this._isHivasRiasztas = this._settingsPacketPC.IsHivasRiasztas;
            this._isGombRiasztas = this._settingsPacketPC.IsGombRiasztas;
            this._isGyujtasRiasztas = this._settingsPacketPC.IsGyujtasRiasztas;
            this._isFenyerzekeloRiasztas = this._settingsPacketPC.IsFenyerzekeloRiasztas;
            this._isSzabotazsRiasztas = this._settingsPacketPC.IsSzabotazsRiasztas;
            this._isSebessegHatarRiasztas = this._settingsPacketPC.IsSebessegHatarRiasztas;
            this._isFelborultRiasztas = this._settingsPacketPC.IsFelborultRiasztas;

            _isKulsoAntenna = _settingsPacketPC.IsKulsoAntenna;

            DeviceLogger.AddLog(LogLevel.Information, $"PC paraméterek: Területfigyelés: {_isTeruletFigyeles}; PSZ1: {psz1}, PH1: {ph1}; PSZ2: {psz2}, PH2: {ph2}, Template: {_templateId}");
        }

        /// <summary>
        /// Every 5 s, checks the last known position in _ap against the rectangle. Leaving notifies
        /// once and adds a spec-table row; returning does the same once. The check needs area watch
        /// on and at least one corner value non-zero; otherwise the flag is reset without any
        /// notification. Positions not marked GPS-valid change nothing.
        /// </summary>
        private void _teruletfigyelesLogic()
        {
            if (_dtTeruletFigyelesLogic < DateTime.Now)
            {
                // The condition is true unless all four corner values are 0.
                if (_isTeruletFigyeles && (!(psz1 == 0 && ph1 == 0 && psz2 == 0) || !(ph2 == 0)))
                {
                    Kullancs3DisplayStatusBasePacket kullancs3State = _ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket;

                    if (kullancs3State.IsGPSValos)
                    {
                        if (_checkTeruletElhagyas(kullancs3State.GPSSzelesseg, kullancs3State.GPSHosszusag))
                        {
                            if (!_hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated)
                            {
                                string uzenetRiasztas = $"A(z) {DBDevice.Nev} eszkoz elhagyta a teruletet! GPS: {string.Format("{0}, {1}", kullancs3State.GPSSzelesseg, kullancs3State.GPSHosszusag)}";

                                _repoNaplo.InsertNaploRekordTeruletelhagyas(_naploTablaNevSpec, _ap.DTDatumIdo);
                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIBA_TERULET_PC, _ap.DTDatumIdo, "", "");

                                _hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated = true;
                                DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                            }
                        }
                        else
                        {
                            if (_hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated)
                            {
                                string uzenetRiasztas = $"A(z) {DBDevice.Nev} eszkoz visszatert a teruletre! GPS: {string.Format("{0}, {1}", kullancs3State.GPSSzelesseg, kullancs3State.GPSHosszusag)}";

                                _repoNaplo.InsertNaploRekordTeruletreVisszateres(_naploTablaNevSpec, _ap.DTDatumIdo);
                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, LogType.HIBA_TERULET_PC_OK, _ap.DTDatumIdo, "", "");

                                _hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated = false;
                                DeviceLogger.AddLog(LogLevel.Information, uzenetRiasztas);
                            }
                        }
                    }
                }
                else
                    _hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated = false;

                _dtTeruletFigyelesLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Outside means beyond both corners on either axis, so the corners may be given in any
        /// order and points on the edges count as inside. Example with corners (47.0, 19.0) and
        /// (47.5, 19.5): (47.6, 19.2) is outside, while (47.5, 19.2) and (47.2, 19.2) are inside.
        /// </summary>
        private bool _checkTeruletElhagyas(double szelesseg, double hosszusag)
        {
            if ((szelesseg < psz1 && szelesseg < psz2)
                || (szelesseg > psz1 && szelesseg > psz2)
                || (hosszusag < ph1 && hosszusag < ph2)
                || (hosszusag > ph1 && hosszusag > ph2))
            {
                DeviceLogger.AddLog(LogLevel.Information, $"Szélesség: {szelesseg}, Hosszúság: {hosszusag}; PSZ1: {psz1}, PH1: {ph1}; PSZ2: {psz2}, PH2: {ph2}");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the server's UTC time to the device every hour; the first pass sends it at once.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                _sendDateTime(null);
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        /// <summary>
        /// Pings every ConfigSettings.PingLogicTimeout minutes; an exception goes up to
        /// MainProcess.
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
        /// Every 10 s, stores the duration of the current pass in ms; the ushort cast wraps values
        /// above 65535. Example: a pass starting at tick 5000 that reaches here at 5120 shows 120.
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

        /// <summary>
        /// Unsynced files are the write index minus the read index, or 0 when the read index is
        /// ahead. Example: write 50 and read 42 give 8.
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
        /// Copies the latest status time and values into _ap and saves _ap to the database in the
        /// same byte form that StartProcess reads back.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Utolsó napló státusz{(_utolsoNaploStatus.ILog as Kullancs3FullStatusPacket).ToStringAll()}");

            _ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as Kullancs3DisplayStatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.DTDatumIdo, _isKulsoAntenna, _utolsoNaploStatus.ILog as Kullancs3FullStatusPacket);

            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
        }

        /// <summary>
        /// Points the device at another server port, resets it and always ends this connection; a
        /// failed reset is only logged.
        /// </summary>
        private void _atkuldesMasikSzerverre(int port, DBParancs parancs)
        {
            _setPortSetting(port);

            try
            {
                _reset(parancs);
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_atkuldesMasikSzerverre", "");
            }
            finally
            {
                IsConnected = false;
            }
        }
        #endregion

        // ESZKÖZ KOMMUNIKÁCIÓS ALAP ELJÁRÁSOK
        #region Eszköz Commandok - Példány
        /// <summary>
        /// Log minta olvasása az eszközről fileSorszám alapján
        /// [Parancs: 48 Válasz: 49]
        /// </summary>
        /// <param name="fileSorszam"></param>
        /// <returns></returns>
        private LogReadResponseWithFileId _getLogFileWithFileId(UInt32 fileSorszam)
        {
            // The file index goes as 4 bytes in machine byte order; the reply, including Error and
            // WriteIndex, is filled into the returned object.
            DeviceLogger.AddLog(LogLevel.Information, $"Naplo logfile lekérdezése. file sorszám: {fileSorszam}");

            LogReadResponseWithFileId parameters = new LogReadResponseWithFileId();
            BasePacketWithData pwdWIA = new BasePacketWithData(parameters);

            CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), pwdWIA, Timeout);

            return parameters;
        }

        /// <summary>
        /// Eszközről Beállítások olvasása 
        /// [Parancs: 70 Válasz: 71] 
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            // The reply is parsed straight into the given settings object, which is how
            // _getSettingsAll finds _settingsPacket filled.
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz beállítások lekerdezese.");

            BasePacket bp = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData pwdWIA = new BasePacketWithData(settingsPacket);

            return CallCommand(bp, pwdWIA, Timeout);
        }

        /// <summary>
        /// Eszközre Beállítások küldése
        /// [Parancs: 68 Válasz: 69]
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            // The device address is set explicitly; the reply is an empty acknowledgement.
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz beállítások kuldese.");

            BasePacketWithData pwdswi = new BasePacketWithData(settings);
            pwdswi.Address = DeviceAddress;
            pwdswi.Command = Command.SET_SETTINGS_ALL;

            BasePacket wp = new BasePacket();

            return CallCommand(pwdswi, wp, Timeout, parancs);
        }

        /// <summary>
        /// Eszközre port beállítás küldése
        /// [Parancs: 40 Válasz:  41]
        /// </summary>
        public bool _setPortSetting(int port)
        {
            // SET_SETTING payload: selector byte 0x02, then the port as a 16-bit value in machine
            // byte order. Example: port 5000 (0x1388) gives 02 88 13 on a little-endian machine;
            // ports above 65535 lose their high bits in the cast.
            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz port beállításának küldése. port: {port}");

            byte portCim = 0x02;
            byte[] socketPort = BitConverter.GetBytes((ushort)port);

            BasePacketWithDataArray bp = new BasePacketWithDataArray();
            bp.Adatok = new byte[] { portCim, socketPort[0], socketPort[1] };
            bp.Command = Command.SET_SETTING;

            BasePacket wp = new BasePacket();

            return CallCommand(bp, wp, Timeout);
        }

        /// <summary>
        /// Beállítás verzió beállítása 
        /// (Első Byte-nak mindig 0 értéket kell adni mivel ez minta, a többi byte a verziónak ad értéket)
        /// /[Parancs: 40, Válasz: 41]/
        /// </summary>
        /// <param name="verzio"></param>
        private void _setSettingsVersion(ushort verzio)
        {
            // Same SET_SETTING command as the port setting, told apart by selector byte 0.
            // Example: version 258 (0x0102) gives 00 02 01 on a little-endian machine.
            DeviceLogger.AddLog(LogLevel.Information, $"Eszkoz beállítás verzió beállítása. Verzio: {verzio}");

            byte[] verzioTomb = new byte[3];
            verzioTomb[0] = 0;

            byte[] b = BitConverter.GetBytes(verzio);

            verzioTomb[1] = b[0];
            verzioTomb[2] = b[1];

            BasePacketWithDataArray bpwd = new BasePacketWithDataArray(Command.SET_SETTING, verzioTomb);

            this.CallCommand(bpwd, new BasePacket(), this.Timeout);
        }

        /// <summary>
        /// Eszköz óra frissítése
        /// [Parancs 72, Válasz: 73]
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, $"Ora pontosito.");

            // The time sent is UTC.
            PacketOraPontositoSzerver dt = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData bpwd = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, dt);

            this.CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
        }

        /// <summary>
        /// Eszköz azonositásának lekérése parancs válasz:[Parancs 22, Válasz: 23]
        /// </summary>
        /// <returns></returns>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            // Fills idExtendedPacket in place, including the serial, software version,
            // MaxNaploIndex and pending command id that StartProcess reads.
            DeviceLogger.AddLog(LogLevel.Information, $"Eszköz azonositó kibővített változatának lekérdezése.");

            BasePacketWithData bpwd = new BasePacketWithData(idExtendedPacket);

            return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), bpwd, Timeout);
        }

        /// <summary>
        /// Eszköz állapot lekérdezése [|16|], válasz:[|17|]
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            // Fills statusPacket in place, refreshing the WriteFileIndex and ParamsVersion that
            // the log and settings steps compare.
            BasePacketWithData pwdWIA = new BasePacketWithData(statusPacket);

            return CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 0x45 }), pwdWIA, Timeout);
        }

        /// <summary> 
        /// Eszköz reset paranccsal újraindítása - Nyugtával
        /// [Parancs: 20 Válasz: 21]
        /// </summary> 
        private void _reset(DBParancs parancs)
        {
            // The reset packet carries the command's database id.
            BasePacketWithData bpwd = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket bp = new BasePacket();

            this.CallCommand(bpwd, bp, this.Timeout, parancs);
        }

        /// <summary>
        /// Eszköz gyári állapotba helyezése [Parancs: 34, Válasz: 35]
        /// </summary>
        private bool _gyariAllapot(UInt32 fileSorszam, DBParancs parancs)
        {
            // Sends the command id together with the file index the server has reached.
            PacketGyariAllapotWithFileId pgaParam = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);

            DeviceLogger.AddLog(LogLevel.Debug, $"Eszköz gyári állapotba állítása. ParancsRecrodId: {pgaParam.RecordId}, file sorszám: {pgaParam.FileIndex}");

            BasePacket valasz = new BasePacket();

            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, pgaParam), valasz, this.Timeout, parancs);
        }

        /// <summary>
        /// Eszköz inicializálása [Parancs: 24, Válasz: 25]
        /// </summary>
        /// <param name="fileSorszam"></param>
        private void _inic(UInt32 fileSorszam, DBParancs parancs)
        {
            _setSettingsVersion(0);

            // The init packet carries the server's file index and the command id; the settings
            // version is written to the device before it.
            PacketInicWithFileId pip = new PacketInicWithFileId(fileSorszam, parancs.Id);

            DeviceLogger.AddLog(LogLevel.Debug, $"Inicializálás parancs. File sorszám: {fileSorszam}");

            BasePacketWithData bpwd = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, pip);

            this.CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
        }

        /// <summary>
        /// Ping az eszközre. Ha sikeres, az eszköz kapcsolat ellenőrzött.
        /// </summary>
        private bool _ping()
        {
            // Returns CallCommand's result; _parancsElvegzoLogic and _pingLogic react only to
            // exceptions from it.
            BasePacketWithDataArray bpwdSend = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
            BasePacketWithDataArray bpwdReceive = new BasePacketWithDataArray();
            bpwdReceive.Adatok = new byte[1];

            return CallCommand(bpwdSend, bpwdReceive, Timeout);
        }

        /// <summary>
        /// OFF, SLEEP and KEEP share one shape: a fixed packet, the device address, and the
        /// optional command passed on to CallCommand.
        /// </summary>
        private void _off(DBParancs parancs = null)
        {
            OffPacket op = new OffPacket();

            BasePacketWithData bpwd = new BasePacketWithData(Command.OFF, DeviceAddress, op);

            CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
        }

        private void _sleep(DBParancs parancs = null)
        {
            PacketSleep sp = new PacketSleep();

            BasePacketWithData bpwd = new BasePacketWithData(Command.SLEEP, DeviceAddress, sp);

            CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
        }

        private void _keep(DBParancs parancs = null)
        {
            KeepPacket kp = new KeepPacket();

            BasePacketWithData bpwd = new BasePacketWithData(Command.KEEP, DeviceAddress, kp);

            CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
        }
        #endregion

        #endregion
    }
}
