/*
 * Drives one base weather station over a packet link. A start-up handshake reads its identity and
 * status, runs any pending firmware update and loads its settings. A repeating main cycle then
 * polls status, reads the device's numbered log files into the database, runs queued server
 * commands, keeps device and server-side (PC) settings in step and builds derived time-based data.
 * Ten node slots, keyed by index, track attached nodes whose log files arrive inside the base
 * station's own files and are handed to the node device classes. The read and write log indexes,
 * the cached status, the display state packet and the alarm flags are shared by all cycle steps.
 * StartProcess must run first because it creates the state the cycle relies on, and EndProcess
 * writes that state back when the link closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TalsaTix.Communications;
using System.IO.Ports;
using System.IO;
using System.Windows.Threading;
using TalsaTix.Classes;
using TalsaTix.Devices;
using TalsaTix.Xml;
using Babilon.Szerver.Providers;
using TalsaTix.DatabaseManager;
using Babilon.Szerver;
using TalsaTix.Log;
using TalsaTix.Devices.TalsaTixWeatherStationNagyNode;
using TalsaTix.Devices.TalsaTixWeatherStationKisNode;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    /// <summary>
    /// Per-device driver. Timer fields decide which logic steps of a cycle are due, and flags such
    /// as IsUjParancs, IsUjBeallitas and IsDBDeviceRefreshed, set from outside, trigger reloads
    /// from the database.
    /// </summary>
    public class TalsaTixWeatherStationBazisDevice : Device, IDevice
    {
        /// <summary>
        /// Key names of the PC settings that store the last recorded device error and sensor error
        /// values. The same keys are used for this device and for each node.
        /// </summary>
        public const string ESZKOZ_HIBA = "ESZKOZ_HIBA";
        public const string ESZKOZ_SZENZOR_HIBA = "ESZKOZ_SZENZOR_HIBA";

        private string _naploTablaNev;
        private string _naploTablaNevSpec;
        private string _naploTablaNevMeres;
        /// <summary>
        /// Firmware chunk size in bytes for each flash write. It is also stored in the resume file,
        /// and a resumed upload continues only when the size still matches.
        /// </summary>
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;
        private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");
        /// <summary>
        /// Next log file number expected in the database. It starts at the last stored number plus
        /// one and is set equal to _olvasasiFileSorszam after each stored file. It is the file
        /// number passed with the factory reset and init commands.
        /// </summary>
        private uint _adatbazisFileSorszam;
        /// <summary>
        /// Next log file number to request from the device. The reader runs while this is below the
        /// status WriteFileIndex, and derived data is built only once it has caught up.
        /// </summary>
        private uint _olvasasiFileSorszam;
        /// <summary>
        /// Settings version last read from the database. _beallitasLogic compares it with the
        /// ParamsVersion the device reports to decide whether settings must be sent.
        /// </summary>
        private ushort _beallitasVerzio;
        /// <summary>
        /// Alarm flags per alarm type. IsGenerated marks a raised alarm so that repeated log
        /// entries or area checks do not register the same notification twice. Stored flags are
        /// loaded at start and saved back through the device XML at end.
        /// </summary>
        private HibaItemList _hibaItemList;

        #region Logikai változók

        /// <summary>
        /// Each DateTime below is the earliest moment its logic step may run again. A step runs
        /// once the value is in the past and then moves it forward by its period.
        /// _dtTeruletFigyelesLogic is never set in the constructor, so it starts at MinValue and is
        /// due on the first pass.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        /// <summary>
        /// Newest log file time seen for this device. It starts from the last stored file and is
        /// handed to the derived-data builders.
        /// </summary>
        private DateTime _dtUtolsoNaploFile;
        private DateTime _dtTeruletFigyelesLogic;


        #endregion

        #region Packetek

        /// <summary>
        /// Filled by the extended ID query at start. _idPacket is then replaced by the ID packet
        /// carried inside the extended reply.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        /// <summary>
        /// Latest device status. Its StatusPacket.WriteFileIndex marks the write end of the log.
        /// Status polls, log replies and async notices update it, and settings logic rewrites its
        /// ParamsVersion after pushes.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;
        /// <summary>
        /// Device settings, versioned in the database. _settingsPacketPC holds the server-side
        /// settings: polling periods, GPS position, area watch corners, alarm switches and node
        /// ids.
        /// </summary>
        private TalsaTixWeatherStationBazisParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;

        /// <summary>
        /// Display info handed to the monitor form. Verzio is incremented each time before
        /// AddDeviceInformation is called.
        /// </summary>
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Combined state packet shown on the monitor. Its bytes are written to the database on
        /// refresh and at EndProcess, and reloaded from the stored hex string at start.
        /// </summary>
        public TalsaTixWeatherStationBazisAllapotPacket _ap;
        /// <summary>
        /// Pending commands for this device. The list is loaded at start and whenever IsUjParancs
        /// is set, and it is emptied after each processing pass.
        /// </summary>
        private List<DBParancs> _listCommands;

        #endregion

        #region Aszinkron packetek

        /// <summary>
        /// Set by the receive handler when an async parameter version notice arrives.
        /// _asyncParameterVerzioValaszLogic consumes it in the next cycle and resets it to null.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        #endregion

        #region Üzemidő számlálók

        /// <summary>
        /// Next run times of the status poll and the derived-data builders. The builders receive
        /// their timers by ref and advance them themselves. The derived-data timers are never set
        /// in the constructor, so they start at MinValue.
        /// </summary>
        private DateTime _dtStatusLogic;
        private DateTime _dtSzarmaztatottAdatGeneralasLogic;
        private DateTime _dtSzarmaztatottAdatKeszitesOraiLogic;
        private DateTime _dtSzarmaztatottAdatKeszitesNapiLogic;
        private DateTime _dtSzarmaztatottAdatKeszitesHaviLogic;
        private DateTime _dtSzarmaztatottAdatKeszites10PercLogic;

        #endregion

        /// <summary>
        /// Newest full status found in stored log entries, or the live status at start-up. The
        /// state packet is refreshed from it.
        /// </summary>
        private BaseLogPacket _utolsoNaploStatus;
        /// <summary>
        /// Periods in seconds for clock sync, ping and status polling, copied from PC settings. A
        /// value of 0 turns the step off.
        /// </summary>
        private uint _datumIdoPontositasPeriodusIdo;
        private uint _pingLogicPeriodusIdo;
        private uint _statuszLekerdezesPeriodusIdo;

        private double _gpsSzelesseg;
        private double _gpsHosszusag;
        /// <summary>
        /// Area watch switch and the two corners psz1/ph1 and psz2/ph2 of the watched rectangle,
        /// parsed from PC settings.
        /// </summary>
        private bool _isTeruletFigyeles;
        private double psz1;
        private double ph1;
        private double psz2;
        private double ph2;

        /// <summary>
        /// Alarm switches from PC settings. Each one gates a pair of raise and clear log types in
        /// _ertesitesRegisztracio.
        /// </summary>
        private bool _isFenyerzekeloRiasztas;
        private bool _isAllomasDolesRiasztas;
        private bool _isSzenzorHibaRiasztas;
        private bool _isFagyasRiasztas;

        /// <summary>
        /// Node helpers keyed by slot index 0 to 9, matching NODE1 to NODE10 in PC settings. An
        /// empty slot holds a helper whose DBDevice is null, and every loop over the slots skips
        /// such helpers.
        /// </summary>
        private Dictionary<byte, NodeSzarmaztatottAdatHelper> _dictNodesByIndex;
        /// <summary>
        /// Last error and sensor error values written to PC settings. New values are compared with
        /// these so that a setting is written only when it changes.
        /// </summary>
        private long _eszkozHibaPC;
        private long _eszkozSzenzorHibaPC;

        #region Repository

        /// <summary>
        /// Repositories created in StartProcess. One stores full status entries, the other stores
        /// measurement and spec entries.
        /// </summary>
        private TalsaTixWeatherStationBazisNaploRepository _repoTalsaTixWeatherStationBazisNaplo;
        private TalsaTixWeatherStationCommonNaploRepository _repoTallaToWeatherStationCommonNaplo;

        #endregion


        #region Bootloader

        /// <summary>
        /// Uploads firmware of the given version chunk by chunk, then sends the boot loader
        /// command. Returns false when the file is missing, the erase fails or gets no reply, a
        /// write gets no reply, six writes in a row are rejected, or the firmware file disappears
        /// mid-upload. Other exceptions are logged and rethrown. Progress is saved after each chunk
        /// in a text file named after the serial number, so a later call for the same version can
        /// resume.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool ret = false;
                // The version comparison only changes the log message. The upload goes ahead even
                // when the device already runs this version.
                if (this._idPacket.SzoftverVerzio != verzio)
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", this._idPacket.SzoftverVerzio, verzio);
                else
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", this._idPacket.SzoftverVerzio, verzio);
                // Raw bytes of the firmware file for this version, or null when no matching file
                // is found in the firmware folder.
                byte[] firmwareData = GetFirmwareData(verzio);
                if (firmwareData == null)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return ret;
                }
                byte[] hexEnc = Packets.GetBytesFromString("HEXENC");
                bool isHexenc = true;

                //Ellenőrizzük le hogy van –e benne HEXENC karakterlánc a fájl legelején a bájt eltolás 16 bájtra fix. 
                for (int i = 0; i < hexEnc.Length; i++)
                {
                    if (firmwareData[i] != hexEnc[i])
                    {
                        isHexenc = false;
                        break;
                    }
                }
                //Ez az eltolás mert a hexenc ellenörző bájtokat kihagyva letöltjük csak a fájt.
                if (isHexenc)
                {
                    // Drops the 16-byte header, so a 1040-byte file becomes a 1024-byte image.
                    byte[] temp = new byte[firmwareData.Length - 16];
                    Buffer.BlockCopy(firmwareData, 16, temp, 0, temp.Length);
                    firmwareData = temp;
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                // isContinue and index describe a resume. When set, flash is not erased and the
                // chunks before index are skipped.
                bool isContinue = false;
                int index = 0;

                // The resume file holds three lines: version, chunk size and the 1-based number of
                // the next chunk to send. It is used only when both version and size match this
                // call. A parse error is logged and the upload starts from the beginning.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam))))
                {
                    #region feltöltési file van

                    try
                    {
                        string[] fileLines = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)));
                        byte fileVerzio = byte.Parse(fileLines[0]);
                        int filePacketszize = int.Parse(fileLines[1]);
                        index = int.Parse(fileLines[2]);

                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, String.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", fileVerzio, filePacketszize, index));

                        if (fileVerzio == verzio && filePacketszize == PACKETSIZE)
                        {
                            isContinue = true;
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, String.Format("BootLoader letöltésének folytatása a {0}. indextől", index));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "BootLoaderFile értelmezése", "");
                    }

                    #endregion
                }

                // A fresh upload erases flash first. A resumed upload skips the erase so that
                // chunks already written are kept.
                if (!isContinue)
                {
                    #region CLEAR

                    BasePacket clearPacket = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray responsePacketClear = new BasePacketWithDataArray();

                    bool valaszErkezett = CallCommand(clearPacket, responsePacketClear, Timeout, null);
                    if (!valaszErkezett)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return ret;
                    }
                    // The first reply byte is the erase result, and 0 counts as failure.
                    var torlesEredmeny = responsePacketClear.Adatok[0];
                    if (torlesEredmeny == 0)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return ret;
                    }

                    #endregion
                }

                #region Írás

                // One request object is reused for every chunk. stream.Read refills Data in place,
                // and FlashAddress grows by PACKETSIZE after each accepted chunk, starting from 0.
                var request = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                var requestPacketWithData = new BasePacketWithData(request);
                requestPacketWithData.Command = Command.FLASH_IRAS;
                var response = new FlashWriteResponsePacket();
                var responsePacketWithData = new BasePacketWithData(response);
                int hiba = 0;

                using (MemoryStream stream = new MemoryStream(firmwareData))
                {
                    int size = stream.Read(request.Data, 0, PACKETSIZE);
                    // i is the 1-based number of the chunk currently held in Data.
                    int i = 1;//iterációk száma

                    while (size > 0)
                    {
                        #region Ugrás

                        if (isContinue)
                        {
                            // Skips chunks already written. With a saved index of 4 it reads
                            // chunks 2, 3 and 4 and moves FlashAddress by 3 × PACKETSIZE, so chunk
                            // 4 goes to the same address as in the first run. After the first pass
                            // i is no longer below index, so this does nothing.
                            while (i < index && size > 0)//startsector beállítása
                            {
                                size = stream.Read(request.Data, 0, PACKETSIZE);
                                i++;
                                request.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        #endregion

                        // The saved index lies past the end of the image, so nothing is left to
                        // send.
                        if (size <= 0)
                            break;

                        // Each chunk has a fixed 10-second reply timeout instead of the Timeout
                        // used by the other commands.
                        var valaszErkezett = CallCommand(requestPacketWithData, responsePacketWithData, 10000, null);
                        if (!valaszErkezett)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", requestPacketWithData.PacketID, request.FlashAddress);
                            return ret;
                        }

                        #region Log

                        // A rejected chunk is not advanced, so the next loop pass resends the same
                        // data to the same address. The counter resets on each accepted chunk, and
                        // the upload stops after six rejections in a row.
                        if (response.IsSuccess == false)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", requestPacketWithData.PacketID, request.FlashAddress, response.IsSuccess);

                            hiba++;

                            if (hiba > 5)
                            {
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return ret;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", requestPacketWithData.PacketID, request.FlashAddress, i);
                            hiba = 0;
                            // Only an accepted chunk moves the address and reads the next data.
                            request.FlashAddress += (uint)PACKETSIZE;
                            size = stream.Read(request.Data, 0, PACKETSIZE);

                            // The percentage uses the chunk number before it is incremented. With
                            // PACKETSIZE 256 and a 1024-byte image, chunk 1 gives 25 and chunk 4
                            // gives 100.
                            byte percent = (byte)((i++ * PACKETSIZE / (double)(firmwareData.Length)) * 100);
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", percent);
                            try
                            {
                                // Saves i after the increment, which is the number of the next
                                // chunk to send and the value the resume logic expects on its
                                // third line. A failed save is only logged.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), i.ToString() });
                            }
                            catch (Exception ex)
                            {
                                LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            this._deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            // Verzio is bumped on every progress change before the info goes to
                            // the form.
                            this._deviceInformation.Verzio++;
                            this._form.AddDeviceInformation(this._dbpwd);
                        }

                        #endregion

                        bool _isHexEnc = false;

                        // Before the next chunk, checks that a firmware file for this version can
                        // still be found. If not, progress is reset, the resume file is deleted
                        // and the upload stops with false.
                        if (GetFirmware(verzio, out _, out _isHexEnc) < 0)
                        {
                            this._deviceInformation.Verzio++;
                            this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            this._form.AddDeviceInformation(this._dbpwd);
                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam))))
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)));
                            return ret;
                        }
                    }
                }

                // A completed upload deletes the resume file, so the next update for this serial
                // starts with an erase.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", this._idPacket.GyariSzam)));
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                this._deviceInformation.Verzio++;
                this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                this._form.AddDeviceInformation(this._dbpwd);

                #endregion


                #region BootLoader kuldese

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray responsePacketBootLoader = new BasePacketWithDataArray();
                // The boot loader command is sent without waiting for a reply, and success is
                // reported once it has been sent.
                this._pd.Send(this._pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, this.DeviceAddress).ToBytes());

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                ret = true;
                return ret;

                #endregion
            }
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // Runs on every exit path, so the monitor progress goes back to 0 and the info is
                // flagged as changed even after an exception.
                this._isDeviceInformationChanged = true;
                this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, ASCIIEncoding.ASCII.GetBytes(value));
        }

        private static int IndexOf(byte[] data, byte[] value)
        {
            int j;
            for (var i = 0; i < data.Length; i++)
            {
                j = 0;
                while (j < value.Length && i + j < data.Length && data[i + j] == value[j])
                {
                    j++;
                    if (j == value.Length)
                        return i;
                }
            }
            return -1;
        }

        public byte[] GetAESKey()
        {
            return ASCIIEncoding.ASCII.GetBytes("");
        }

        /// <summary>
        /// Two-byte checksum. The first byte is the wrapping byte sum of the data and the second is
        /// the XOR of all data bytes, starting from 0xC2 and 0xB3. For data {0x01, 0x02} the sum is
        /// 0xC2 + 3 = 0xC5 and the XOR is 0xB3 ^ 0x01 ^ 0x02 = 0xB0. Empty data returns the two
        /// starting values.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            var tempCRCHigh = (byte)0xC2;   //1100 0010 
            var tempCRCLow = (byte)0xB3;   //1011 0011 

            foreach (var d in data)
            {
                tempCRCHigh += d;
                tempCRCLow ^= d;
            }

            return new byte[] { tempCRCHigh, tempCRCLow };
        }

        /// <summary>
        /// Finds the firmware file for a version among the files for this device type. Plain hex
        /// files are searched before hex-encoded ones, so a plain file is chosen when both exist.
        /// Returns the version with fi set, or -1 when the folder is missing, holds no files for
        /// the type, or has no matching file. A file that throws while its version is read is
        /// logged and skipped.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists)
                return -1;
            // Both lists are filtered by the device type id of this database row.
            var hexFiles = Device.GetHexFirmwareFiles(di, this.DBDevice.EszkozTipus.Id);
            var hexEncFiles = Device.GetHexencFirmwareFiles(di, this.DBDevice.EszkozTipus.Id);
            if (hexFiles.Count == 0 && hexEncFiles.Count == 0)
                return -1;

            foreach (var f in hexFiles)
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
                    LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }
            foreach (var f in hexEncFiles)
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
                    LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }
            return -1;
        }

        /// <summary>
        /// Takes the version from the second dot-separated part of the file name, so a name such as
        /// "fw.12.hex" gives 12. Fewer than three parts, or a second part that is not a number,
        /// gives 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            var Split = a.Name.Split(new char[] { '.' });
            if (Split.Length < 3)
                return 0;
            int Verzio = 0;
            Int32.TryParse(Split[1], out Verzio);
            return Verzio;
        }

        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return this.GetFileVersion(b) - this.GetFileVersion(a);
        }

        /// <summary>
        /// Returns the whole content of the matching firmware file, or null after logging the
        /// version and the device's hardware string. The hex-encoded flag is discarded here, and
        /// BootLoader checks for the header itself.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool _isHexEnc = false;
            GetFirmware(verzio, out fi, out _isHexEnc);
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", this._idPacket.HardverString);
                return null;
            }

            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            byte[] data = File.ReadAllBytes(fi.FullName);

            return data;
        }

        #endregion


        /// <summary>
        /// Copies address, serial number and record id from the database row and builds the
        /// per-device log table names. Timers set to the current time fall due on the first pass.
        /// MaxErrorCount 3 also sets how far a failed command's state is lowered.
        /// </summary>
        public TalsaTixWeatherStationBazisDevice(DBDevice device)
        {
            this.DBDevice = device;

            this._naploTablaNev = String.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            this._naploTablaNevSpec = String.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            this._naploTablaNevMeres = String.Format("ESZKOZ_NAPLO_MERES_{0}", DBDevice.Id);

            this._deviceAddress = DBDevice.Cim;
            this._gyariSzam = DBDevice.GyariSzam;
            this.EszkozRekordId = DBDevice.Id;
            this.MaxErrorCount = 3;

            this._dtDeviceInformationRefreshLogic = DateTime.Now;
            this._dtBootLoaderLogic = DateTime.Now;
            this._dtBeallitasLogic = DateTime.Now;
            this._dtBeallitasPCLogic = DateTime.Now;
            this._dtOraFrissitoLogic = DateTime.Now;
            this._dtPingLogic = DateTime.Now;
            this._dtCiklusIdoRefreshLogic = DateTime.Now;
            this._dtStatusLogic = DateTime.Now;

            this._hibaItemList = new HibaItemList();
            // Fills the alarm list through the shared node helper. StartProcess then copies the
            // stored IsGenerated flags into it.
            NodeSzarmaztatottAdatHelper.InitHibaItemList(this._hibaItemList);

            this._idExtendedPacket = new IDExtendedPacket();
            this._idPacket = new IDPacketNew();
            this._statusExtendedPacket = new StatusExtendedPacket();
            // Starts out connected. Many steps later clear IsConnected to end the session.
            this.IsConnected = true;
            this._dictNodesByIndex = new Dictionary<byte, NodeSzarmaztatottAdatHelper>();
        }

        #region Override metódusok


        /// <summary>
        /// Connection handshake, run in a fixed order: identity query, database refresh, alarm
        /// flags, monitor info, log position, connection record, pending firmware update, status,
        /// settings and node setup. A serial number of 0 or a pending firmware command ends it
        /// early with a disconnect.
        /// </summary>
        public override void StartProcess()
        {
            #region Repositoryk

            this._repoTalsaTixWeatherStationBazisNaplo = new TalsaTixWeatherStationBazisNaploRepository(new RepositoryInfo(this._dm));
            this._repoTallaToWeatherStationCommonNaplo = new TalsaTixWeatherStationCommonNaploRepository(new RepositoryInfo(this._dm));

            #endregion

            #region Eszköz azonosítója és vezérlőszoftver verziója

            // The extended ID reply carries the serial number, the record id of the last command
            // the device executed and MaxNaploIndex, all used further down.
            this._getIDExtended(this._idExtendedPacket);
            this._idPacket = this._idExtendedPacket.IDPacket;
            this.GyariSzam = this._idPacket.GyariSzam;

            // A serial number of 0 is rejected, and the link is dropped before any database row is
            // touched.
            if (this._idPacket.GyariSzam == 0)
            {
                Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                this._pd.Disconnect();
                return;
            }

            #endregion

            Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, this._idPacket.HardverString, this._idPacket.SzoftverString, this.DBDevice.Id));

            #region Adatbázisban slot definícióknak megfelelő adatok frissítése

            // Updates the database row from the ID reply before the row's alarm flags and other
            // data are used.
            this._repoEszkoz.EszkozAdatainakFrissitese(this.DBDevice, this._idPacket);

            #endregion

            #region Slot beállítások betöltése

            // Copies stored IsGenerated flags only for alarm types already in the local list.
            // Other types from the database are ignored.
            foreach (HibaItem hibaItem in this.DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (this._hibaItemList.DictHibaItem.ContainsKey(hibaItem.Tipus))
                    this._hibaItemList[hibaItem.Tipus].IsGenerated = hibaItem.IsGenerated;
            }

            #endregion

            #region Monitor értékek inicializálása Párbeszéd packet felépítése

            this._deviceInformation = new DeviceInformation(DBDevice);
            this._deviceInformation.Verzio = 2;
            this._dbpwd = new DisplayBasePacketWithData(2, this.EszkozRekordId, this._deviceInformation);

            #endregion

            // Resumes log reading right after the last stored file. If the last stored number is
            // 41, both indexes start at 42.
            DBNaploFile3 nf = this._repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)this.EszkozRekordId);
            this._dtUtolsoNaploFile = nf.FileDatumIdo;
            this._adatbazisFileSorszam = (uint)(nf.Sorszam + 1);
            this._olvasasiFileSorszam = this._adatbazisFileSorszam;

            // The connection record notes the link name and server time, and it is registered
            // before the firmware check, so an update session is recorded too.
            this._dbCsatlakozas = new DBCsatlakozas() { IP = this._pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
            this._dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTCsatlakozas);
            this._dbCsatlakozas.Eszkoz.Id = this.EszkozRekordId;
            this._repoCsatlakozas.CsatlakozasRegisztacio(this._dbCsatlakozas);
            this._deviceInformation.DBCsatlakozas = this._dbCsatlakozas;


            #region Firmware frissítés

            //Lekérdezzük milyen parancsok vannak a várakozási sorban.
            this._listCommands = this._repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            // Only the first firmware command (code 12) found is attempted. Either outcome drops
            // the link and returns, so no status or settings work follows in this session.
            foreach (DBParancs parancs in this._listCommands)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));

                if (parancs.Kod == 12)
                {
                    if (BootLoader(parancs.Parameterek[0]))
                    {
                        this._repoParancs.ParancsAllapot(parancs, 2);
                        // The command is marked done on success. On failure its state is lowered
                        // as in the command logic, until it falls below the limit and is deleted.
                        this.IsConnected = false;
                        this._pd.Disconnect();
                    }
                    else
                    {
                        // The check uses the state before lowering. A command already below
                        // ParancsAllapotHatar is lowered once more and deleted, otherwise it stays
                        // in the database for another try. The one-second pause comes before the
                        // disconnect.
                        if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            this._repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - this.MaxErrorCount));
                            this._repoParancs.ParancsTorles(parancs);
                        }
                        else
                            this._repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - this.MaxErrorCount));
                        Thread.Sleep(1000);
                        this.IsConnected = false;
                        this._pd.Disconnect();
                    }
                    return;
                }
            }
            #endregion

            this._getStatusExtended(this._statusExtendedPacket);
            // The live full status becomes the first last-log status, so _refreshAllapotPacket
            // always has a FullStatusPacket to work with.
            this._utolsoNaploStatus = new BaseLogPacket();
            this._utolsoNaploStatus.DTDatumIdo = DateTime.Now;
            this._utolsoNaploStatus.ILog = this._statusExtendedPacket.FullStatusPacket;

            //Ellenőrizzük le hogy az előző bekapcsolást volt e valamilyen parancs, azt lezártuk e naplóban
            if (this._idExtendedPacket.ParancsTablaRekordId != 0 && this._idExtendedPacket.ParancsTablaRekordId != UInt32.MaxValue)
            {
                // A command record id of 0 or UInt32.MaxValue means none. If the named command is
                // still below state 2 it is marked done now, because the device reported it in its
                // ID reply.
                DBParancs p = this._repoParancs.ParancsLekerdezes(this._idExtendedPacket.ParancsTablaRekordId);
                if (p.Kod > 0 && p.Allapot < 2)
                {
                    this._repoParancs.ParancsAllapot(p, 2);
                }
            }

            //Lekérdezzük milyen parancsok vannak a várakozási sorban.
            this._listCommands = this._repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            #region Állapot beállítása

            // The state packet starts from the live status and is stamped with server time.
            this._ap = new TalsaTixWeatherStationBazisAllapotPacket(this._statusExtendedPacket.StatusPacket, this._statusExtendedPacket.FullStatusPacket);
            this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);

            string eszkozAllapotHexString = this._repoEszkoz.EszkozAllapotLekerdezes(this.EszkozRekordId);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott állapot: {0}", eszkozAllapotHexString));
            // A stored state from the last session restores the last log time and the status
            // fields. A parse error is logged and the live status stays.
            if (!String.IsNullOrEmpty(eszkozAllapotHexString))
            {
                try
                {
                    var bazisStatusPacket = new TalsaTixWeatherStationBazisAllapotPacket();
                    bazisStatusPacket.FromBytes(Packets.GetByteArrayFromHexText(eszkozAllapotHexString));
                    this._utolsoNaploStatus.DTDatumIdo = bazisStatusPacket.DTDatumIdo;
                    this._utolsoNaploStatus.UDatumIdo = bazisStatusPacket.DatumIdo;
                    this._ap.StatusBasePacket.Refresh(bazisStatusPacket.StatusBasePacket);
                }
                catch (Exception ex)
                {
                    LogException(ex, "StartProcess", String.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }

            ((this._ap.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket)).MaxFileSzam = this._idExtendedPacket.MaxNaploIndex;

            this._deviceInformation.AllapotPacket = this._ap;

            #endregion

            // Loads device settings and their version from the database. _beallitasLogic later
            // compares the device against this version.
            this._settingsPacket = this._repoBeallitasok.BeallitasokLekerdezes(this.DBDevice) as TalsaTixWeatherStationBazisParameters;
            this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
            this._calcSettingsVariables();

            // PC settings must load after the state packet exists, because
            // _calcSettingsPCVariables writes into it and fills the ten node slots.
            this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
            this._calcSettingsPCVariables();

            // Cached error values. A missing or non-numeric setting leaves 0.
            Int64.TryParse(this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice, TalsaTixWeatherStationBazisDevice.ESZKOZ_HIBA), out this._eszkozHibaPC);
            Int64.TryParse(this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice, TalsaTixWeatherStationBazisDevice.ESZKOZ_SZENZOR_HIBA), out this._eszkozSzenzorHibaPC);

            // After a device reset the node table is sent again, built from the node slots that
            // were just loaded.
            if (this._statusExtendedPacket.FullStatusPacket.IsReset)
            {
                LogInformation("Státuszban reset jelzés észlelve!");
                this._sendNodePacket();
            }

            // Refreshing from the last status also writes the state to the database before the
            // form gets the info.
            this._refreshAllapotPacket();
            this._form.AddDeviceInformation(this._dbpwd);
        }

        /// <summary>
        /// Runs every logic step once, in order, and each step checks its own timer or flag.
        /// Communication errors are logged and the pass ends after a 100 ms pause. Other errors are
        /// also reported by email. No exception leaves this method.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // Passes this device's logger on to the link object and the database object before
                // any step uses them.
                this._pd.DeviceLogger = this.DeviceLogger;

                this._dm.DatabaseLogger = this.DeviceLogger;

                // Start tick of this pass. _ciklusIdoRefreshLogic reports the milliseconds elapsed
                // since then as the cycle time.
                this._tickcount = Environment.TickCount;

                //Minden körben vizsgáljuk a DeviceInformation Packetképző
                this._deviceInformationRefreshLogic();

                //Eszköz adatainak ellenőrzése az adatbázisban
                this._eszkozFrisstioLogic();

                //Ha jottek uj parancsok, akkor letöltjük a listaba azokat
                //Lekerdezzuk az eszkoz parancsokat és elvegezzuk oket
                this._parancsElvegzoLogic();

                //Ha eltelt a generáláshoz szükséges idő, vagy jöttek egyéb jelzések, akkor kiolvassuk az eszköz paramétereit
                //és lekérdezzük az eszköz paramétereit
                this._beallitasLogic();

                //Ha eltelt a generáláshoz szükséges idő, vagy jöttek egyéb jelzések, akkor kiolvassuk az eszköz paramétereit
                //és lekérdezzük az eszköz paramétereit
                this._beallitasPCLogic();

                //Státuszok olvasása
                this._statusLogic();

                this._asyncParameterVerzioValaszLogic();

                //Ora frissitese
                this._oraFrissitoLogic();

                // Reads at most one log file per pass, so a long backlog is worked off over many
                // passes.
                this._naploOlvasoLogicWithFileId();

                // Derived data is built only once the read index has reached the write index, that
                // is, when every file the device reported as written has been read.
                if (this._olvasasiFileSorszam >= this._statusExtendedPacket.StatusPacket.WriteFileIndex)
                {
                    #region Számított adat generálás

                    this._szarmaztatottAdatGeneralasLogic();
                    this._szarmaztatottAdatKeszitesOraiLogic();
                    this._szarmaztatottAdatKeszitesNapiLogic();
                    this._szarmaztatottAdatKeszitesHaviLogic();
                    this._szarmaztatottAdatKeszites10PercLogic();

                    #endregion
                }

                this._teruletfigyelesLogic();

                //Ha eltelt a ping időszak és a napló olvasó logikában nem kaptunk volna csomagot
                this._pingLogic();

                //Ciklus idő mérés
                this._ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ce)
            {
                // Communication errors skip the email that other errors send.
                LogException(ce, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                Thread.Sleep(100);
            }
            catch (Exception eMain)
            {
                LogException(eMain, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, eMain.ToString()));
                }
                catch (Exception ex)
                {
                    LogException(ex, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Closes the connection record and saves the packet counters and restart count. Only if
        /// start-up finished does it also write the state packet, the alarm flags through the
        /// device XML, and each node's state. The monitor is updated last, for the base and each
        /// node.
        /// </summary>
        public override void EndProcess()
        {
            #region Csatlakozás lezárása

            if (this._dbCsatlakozas != null)
            {
                this._dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                this._dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTLecsatlakozas);
                this._repoCsatlakozas.Lecsatlakozas(this._dbCsatlakozas);

                // Each filled node's display connection record gets the same disconnect time. No
                // separate database call is made for nodes.
                foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
                {
                    if (szah.DBDevice != null)
                    {
                        szah.DeviceInformation.DBCsatlakozas.DTLecsatlakozas = this._dbCsatlakozas.DTLecsatlakozas;
                        szah.DeviceInformation.DBCsatlakozas.UDTLecsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTLecsatlakozas);
                    }
                }
            }

            #endregion

            if (this.DBDevice != null)
            {
                //Csomagszámláló frissítése
                _kuldottFogadottCsomagokSzamaFrissitoLogic();
                // Counters and restart count are saved even when start-up did not finish.
                this._repoEszkoz.UpdateUjraindulasokSzama(this.EszkozRekordId, this.DBDevice.UjraindulasokSzama);

                if (this.isStartProcessFinished)
                {
                    #region Állapot visszamentése

                    if (this._ap != null)
                    {
                        var apbytes = this._ap.ToBytes();

                        this._repoEszkoz.EszkozAllapotFrissites(this.EszkozRekordId, apbytes);
                        LogInformation(String.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(apbytes)));
                    }

                    #endregion


                    #region Megjegyzés visszamentése

                    // Alarm flags are saved through the device XML so that the next StartProcess
                    // can load them again.
                    DBDevice.HibaItemList = this._hibaItemList;
                    XmlExtendedDocument xml = this.DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(this.EszkozRekordId, xml.OuterXml);

                    #endregion


                    #region Node állapot

                    foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
                    {
                        if (szah.DBDevice != null)
                        {
                            var apbytes = szah.DeviceInformation.AllapotPacket.ToBytes();
                            this._repoEszkoz.EszkozAllapotFrissites(szah.DBDevice.Id, apbytes);
                            LogInformation(String.Format("Adatbázisba írt állapot: EszközId:{0}, {1}", szah.DBDevice.Id, Packets.GetHexStringFromByteArray(apbytes)));

                            #region Monitor node eszköz állapotának frissítése

                            // Node display info is bumped here and again below, so the form
                            // receives each node twice on a finished session.
                            szah.DeviceInformation.Verzio++;
                            this._form.AddDeviceInformation(szah.DBPWD);

                            #endregion
                        }
                    }

                    #endregion
                }


                #region Monitor eszköz állapotának frissítése

                if (this._deviceInformation != null)
                {
                    this._deviceInformation.Verzio++;

                    this._form.AddDeviceInformation(this._dbpwd);
                }

                #endregion

                #region Monitor Node eszköz állapotának frissítése

                foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
                {
                    if (szah.DBDevice != null)
                    {
                        szah.DeviceInformation.Verzio++;
                        this._form.AddDeviceInformation(szah.DBPWD);
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Drops references held by this device. EndProcess checks _ap, _deviceInformation and
        /// _dbCsatlakozas for null, so its state writes are skipped if this runs first.
        /// </summary>
        public override void DisposeDevice()
        {
            this._statusExtendedPacket = null;
            this._idExtendedPacket = null;
            this._idPacket = null;
            this._deviceInformation = null;
            this._ap = null;
            this._dbCsatlakozas = null;
            this._dbpwd = null;
            this._settingsPacket = null;
            this._packetAsyncParamsVersion = null;
        }

        /// <summary>
        /// Handles packets that arrive without a request. Every packet adds to FogadottCsomagok,
        /// and only two async kinds are acted on.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            this.DBDevice.FogadottCsomagok++;

            if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
            {
                //228	E4	1110 0100	0xE4	Asyn Új napló bejegyzés értesítés
                PacketAsyncWriteIndex packet = new PacketAsyncWriteIndex();
                BasePacketWithData pwd = new BasePacketWithData(packet);
                pwd.FromBytes(rp.Packet);
                LogDebug(String.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}",
                    packet.WriteIndex, this._statusExtendedPacket.StatusPacket.WriteFileIndex));
                // The write index is only raised here, so a stale notice cannot move it back.
                if (packet.WriteIndex > this._statusExtendedPacket.StatusPacket.WriteFileIndex) this._statusExtendedPacket.StatusPacket.WriteFileIndex = packet.WriteIndex;
            }
            else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
            {
                //224	E0	1110 0000	0xE0	Asyn Paraméter verzió érkezett válasz
                PacketAsyncParamsVersion packet = new PacketAsyncParamsVersion();
                BasePacketWithData pwd = new BasePacketWithData(packet);
                pwd.FromBytes(rp.Packet);
                // Stored for the next pass. The reply is sent from the main cycle rather than from
                // this handler.
                this._packetAsyncParamsVersion = packet;
                this._logError(String.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", packet.Verzio));
            }
        }

        #endregion

        #region Logikák

        /// <summary>
        /// Writes the in-memory packet counters to the database.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            this._repoEszkoz.KuldottCsomagokFrissites(this.EszkozRekordId, DBDevice.KuldottCsomagok);
            this._repoEszkoz.FogadottCsomagokFrissites(this.EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// At most every 10 ms, sends changed display info for the base and each filled node to the
        /// form and clears the changed flags. Other steps only set those flags.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            if (this._dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if (this._isDeviceInformationChanged)
                {
                    this._deviceInformation.Verzio++;
                    this._form.AddDeviceInformation(this._dbpwd);
                    this._isDeviceInformationChanged = false;
                }

                #region Node

                foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
                {
                    if (szah.DBDevice != null)
                    {
                        if (szah.IsDeviceInformationChanged)
                        {
                            szah.DeviceInformation.Verzio++;
                            this._form.AddDeviceInformation(szah.DBPWD);
                            szah.IsDeviceInformationChanged = false;
                        }
                    }
                }

                #endregion


                this._dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }



        /// <summary>
        /// When the database row is flagged as changed, reloads it. A deleted row or a changed
        /// serial number drops the link and returns before the flag is cleared.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (this.IsDBDeviceRefreshed)
            {
                //Frissítjük a _dbDevice-t
                DBDevice d = this._repoEszkoz.EszkozLekerdezes(this.EszkozRekordId);
                if (d == null)
                {
                    this.LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", this.EszkozRekordId));
                    this.IsConnected = false;
                    this._pd.Disconnect();
                    return;
                }

                if (d.GyariSzam != this.DBDevice.GyariSzam)
                {
                    this.LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", this.EszkozRekordId, d.GyariSzam));
                    this.IsConnected = false;
                    this._pd.Disconnect();
                    return;
                }

                this.IsDBDeviceRefreshed = false;
            }
        }

        /// <summary>
        /// Runs every pending command once per pass. A ping first checks the link; if it throws,
        /// the method returns before the list is cleared, so the same commands are tried on the
        /// next pass. A command ends in state 2 on success, with its reply text saved if any, or is
        /// lowered by MaxErrorCount on an exception. The list is emptied after the loop whatever
        /// the outcome.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (this.IsUjParancs == true)
            {
                //Lekerdezzuk milyen parancsok vannak a várakozási sorban.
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
                    LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return;
                }
            }

            // Commands run in list order, and a command that drops the link does not stop the
            // loop.
            foreach (DBParancs parancs in this._listCommands)
            {
                try
                {
                    LogDebug(String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));


                    switch (parancs.Kod)
                    {
                        // Firmware update inside the cycle. A false result throws, so the catch
                        // lowers the command's state. On success the link is dropped and the
                        // command is still marked done below.
                        case 12:
                            {
                                if (!this.BootLoader(parancs.Parameterek[0]))
                                    throw new Exception("Szoftverfrissítés sikertelen!");
                                this.IsConnected = false;
                                this._pd.Disconnect();
                            }
                            break;
                        // Factory reset with the database file number. Only IsConnected is
                        // cleared; _pd.Disconnect is not called in this case.
                        case 0x22://Gyári állapot
                            {
                                try
                                {
                                    this._gyariAllapot(this._adatbazisFileSorszam, parancs);
                                }
                                finally
                                {
                                    this.IsConnected = false;
                                }
                                break;
                            }
                        // Reset and init always end the session through finally, even when the
                        // call throws.
                        case 0x20://Újraindítás
                            {
                                try
                                {
                                    this._reset(parancs);
                                }
                                finally
                                {
                                    this.IsConnected = false;
                                    this._pd.Disconnect();
                                }
                                break;
                            }
                        case 0x24://Init
                            {
                                try
                                {
                                    this._inic(_adatbazisFileSorszam, parancs);
                                }
                                finally
                                {
                                    this.IsConnected = false;
                                    this._pd.Disconnect();
                                }
                                break;
                            }
                        // Resets the restart counter in the database and on the monitor.
                        case 0x01://Újraindulások számának nullázása
                            {
                                this._repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(this.EszkozRekordId);
                                this._deviceInformation.DBDevice.UjraindulasokSzama = 0;
                                this._isDeviceInformationChanged = true;
                                break;
                            }
                        case 0x05://Kuldott/fogadott csomagok számlalójának nullázása
                            {
                                this._repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(this.EszkozRekordId);
                                this._deviceInformation.DBDevice.KuldottCsomagok = 0;
                                this._deviceInformation.DBDevice.FogadottCsomagok = 0;
                                this._isDeviceInformationChanged = true;
                                break;
                            }
                        // After the clock is set, the general, hourly, daily and monthly
                        // derived-data timers are reset so they run on the next eligible pass. The
                        // 10-minute timer is left as it is.
                        case 0x48://Pontos idő küldése
                            {
                                this._sendDateTime(parancs);

                                //Következő időszámított adatok készítése legyen azonnal.
                                this._dtSzarmaztatottAdatGeneralasLogic = DateTime.MinValue;
                                this._dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.MinValue;
                                this._dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.MinValue;
                                this._dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.MinValue;
                                break;
                            }
                        case 0x28://Sleep do
                            {
                                this._sleep(parancs);
                                break;
                            }
                        case 100062://Install allomas
                            {
                                this._install(parancs);
                                break;
                            }
                        // The settings from the command are stored first, which gives a new
                        // database version. They are sent only if the version the device reports
                        // differs from it.
                        case 0x44://Paraméterek beállítása
                            {
                                TalsaTixWeatherStationBazisParameters setting = new TalsaTixWeatherStationBazisParameters();
                                setting.FromBytes(parancs.Parameterek);
                                this._repoBeallitasok.BeallitasokSetAll(EszkozRekordId, setting);
                                this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
                                if (this._statusExtendedPacket.StatusPacket.ParamsVersion != this._beallitasVerzio)
                                {
                                    this._setSettingsAll(setting, parancs);
                                }
                                break;
                            }
                        case 0x130://Port beállítása, átküldés másik szerverre
                            {
                                // The first four parameter bytes hold the port number, read in
                                // machine byte order.
                                Int32 port = BitConverter.ToInt32(parancs.Parameterek, 0);
                                this._atkuldesMasikSzerverre(port, parancs);
                                break;
                            }
                        case 100060://Inicializálása Node a bázis slottal szinkornban
                            {
                                // Searches the slots for the node whose record id is in the first
                                // four parameter bytes. If no slot holds it, nothing is sent but
                                // the command is still marked done.
                                UInt32 eszkozId = BitConverter.ToUInt32(parancs.Parameterek, 0);
                                short nodeIndex = -1;
                                foreach (KeyValuePair<byte, NodeSzarmaztatottAdatHelper> de in this._dictNodesByIndex)
                                {
                                    if (de.Value.DBDevice != null && de.Value.DBDevice.Id == eszkozId)
                                    {
                                        nodeIndex = (short)de.Key;
                                        break;
                                    }
                                }
                                if (nodeIndex >= 0)
                                {
                                    //Lekérdezzük az adatbázisból az utolsó rekord sorszámot
                                    uint fileSorszam = this._repoNaplo.NaploFileMaxSorszamLekerdezes(eszkozId);
                                    this._inicNode(fileSorszam, parancs, (byte)nodeIndex);
                                }
                                break;
                            }
                        case 100058://Node paraméterek küldése
                            {
                                this._sendNodePacket(parancs);
                                break;
                            }
                        default:
                            {
                                // Codes below 0xff are sent as raw command bytes with the stored
                                // parameters. Larger codes are server-side ids that
                                // Command.GetCommand maps to this device type's command byte. Two
                                // of these send fixed payloads instead of the stored parameters.
                                if (parancs.Kod < 0xff)
                                {
                                    this.CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, this.Timeout, parancs);
                                }
                                else
                                {
                                    byte com = Command.GetCommand(parancs.Kod, this.DBDevice.EszkozTipus.Id);
                                    if (parancs.Kod == 100064)//GPS inicializálása
                                    {
                                        this.CallCommand(new BasePacketWithDataArray(com, new byte[] { 0, 255, 255, 255, 255 }), new BasePacketWithDataArray() { Adatok = new byte[0] }, this.Timeout, parancs);
                                    }
                                    else if (parancs.Kod == 100066)//Heartbeat beállítás küldése
                                    {
                                        this.CallCommand(new BasePacketWithDataArray(com, new byte[5]), new BasePacketWithDataArray() { Adatok = new byte[0] }, this.Timeout, parancs);
                                    }
                                    else
                                    {
                                        this.CallCommand(new BasePacketWithDataArray(com, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[0] }, this.Timeout, parancs);
                                    }
                                }
                                break;
                            }
                    }
                    // Reached only when no exception was thrown, and state 2 marks the command
                    // done.
                    this._repoParancs.ParancsAllapot(parancs, 2);
                    if (!String.IsNullOrEmpty(parancs.Valasz))
                        this._repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The check uses the state before lowering. A command already below
                        // ParancsAllapotHatar is lowered and then deleted, otherwise it is only
                        // lowered and stays for another try. A failure while updating the state is
                        // logged separately.
                        if ((parancs.Allapot < ConfigSettings.ParancsAllapotHatar))
                        {
                            this._repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - this.MaxErrorCount));
                            this._repoParancs.ParancsTorles(parancs);
                        }
                        else
                            this._repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - this.MaxErrorCount));
                    }
                    catch (Exception e)
                    {
                        LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // Emptied even when commands failed. Those still in the database return only when
            // IsUjParancs triggers the next reload.
            this._listCommands.Clear();
        }

        /// <summary>
        /// Reloads PC settings, which rebuilds the node slots, then sends one entry for each filled
        /// slot. An entry holds device type, serial number, last stored log file number, settings
        /// version and the node's SZENZOR_AKTIV and SZENZOR_AKTIV_2 values. A missing or
        /// non-numeric value is sent as 0.
        /// </summary>
        private void _sendNodePacket(DBParancs parancs = null)
        {
            this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
            this._calcSettingsPCVariables();

            NodeParamPacket npp = new NodeParamPacket();
            foreach (var pair in this._dictNodesByIndex)
            {
                if (pair.Value.DBDevice != null)
                {
                    uint sorszam = (uint)this._repoNaplo.NaploFileMaxSorszamLekerdezes(pair.Value.DBDevice.Id);
                    UInt16 szenzorAktiv = 0;
                    UInt16.TryParse(pair.Value.Parameters["SZENZOR_AKTIV"].Value, out szenzorAktiv);
                    var verzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(pair.Value.DBDevice.Id);
                    NodeParamItem np = new NodeParamItem((UInt16)pair.Value.DBDevice.EszkozTipus.Id, pair.Value.DBDevice.GyariSzam, sorszam, verzio, szenzorAktiv);

                    UInt16 szenzorAktiv2 = 0;
                    UInt16.TryParse(pair.Value.Parameters["SZENZOR_AKTIV_2"].Value, out szenzorAktiv2);
                    npp.Add(np, szenzorAktiv2, pair.Key);
                }
            }

            // Command 76 carries the node table. parancs is null when called from start-up.
            this.CallCommand(new BasePacketWithData(76, npp), new BasePacketWithDataArray { Adatok = new byte[0] }, this.Timeout, parancs);
        }



        /// <summary>
        /// Every 5 seconds, reloads database settings when flagged and their version changed, then
        /// checks the device against them. A reported version of 0xfffe makes the device the
        /// source, so its settings are read and stored. Any other mismatch makes the database the
        /// source, so its settings are sent.
        /// </summary>
        private void _beallitasLogic()
        {
            if (this._dtBeallitasLogic < DateTime.Now)
            {
                if (this.IsUjBeallitas)
                {
                    LogDebug(String.Format("Van új beállítás"));
                    UInt16 beallitasVerzioTmp = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
                    // The settings are reloaded only if the version actually changed. The flag is
                    // cleared either way.
                    if (beallitasVerzioTmp != this._beallitasVerzio)
                    {
                        this._beallitasVerzio = beallitasVerzioTmp;
                        this._settingsPacket = this._repoBeallitasok.BeallitasokLekerdezes(this.DBDevice) as TalsaTixWeatherStationBazisParameters;
                        this._calcSettingsVariables();
                    }
                    this.IsUjBeallitas = false;
                }

                if (this._statusExtendedPacket.StatusPacket.ParamsVersion == 0xfffe)
                {
                    this._getSettingsAll();
                }
                else
                {
                    if (this._statusExtendedPacket.StatusPacket.ParamsVersion != this._beallitasVerzio)
                    {
                        this.LogInformation(String.Format("Paraméterek: {0}; ", this._settingsPacket.SaveToXmlDocument().OuterXml));
                        this._setSettingsAll(this._settingsPacket);
                    }
                }

                this._dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Only logs the settings as XML. Device settings produce no derived fields here.
        /// </summary>
        private void _calcSettingsVariables()
        {
            this.LogInformation(String.Format("Paraméterek: {0}; ", this._settingsPacket.SaveToXmlDocument().OuterXml));
        }

        /// <summary>
        /// The order matters. The device settings are read and stored, the version the store
        /// produced is fetched and sent to the device, and that version is recorded as the device's
        /// own so the next check sees no mismatch.
        /// </summary>
        private void _getSettingsAll()
        {
            this._getSettings(this._settingsPacket as AParameters);
            this._repoBeallitasok.BeallitasokSetAll(this.EszkozRekordId, this._settingsPacket);
            this.LogInformation(String.Format("Paraméterek: {0}; ", this._settingsPacket.SaveToXmlDocument().OuterXml));
            this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
            this._setSettingsVersion(this._beallitasVerzio);

            this._statusExtendedPacket.StatusPacket.ParamsVersion = this._beallitasVerzio;
        }

        /// <summary>
        /// Stamps the packet with the database version before sending. Recording that version as
        /// the device's stops the 5-second check from sending again, even when the send fails.
        /// </summary>
        private void _setSettingsAll(TalsaTixWeatherStationBazisParameters p, DBParancs parancs = null)
        {
            this._settingsPacket = p;
            this._settingsPacket.Verzio = this._beallitasVerzio; //Mivel hivatalos verziójú paraméterekkel kommunikálunk
            this._setSettings(this._settingsPacket, parancs);
            this._statusExtendedPacket.StatusPacket.ParamsVersion = this._beallitasVerzio;
        }

        /// <summary>
        /// Answers a stored async parameter version notice with PARAMETER_VALASZ, takes the
        /// reported version as the device's current one and clears the notice. Errors are logged
        /// and rethrown to MainProcess, and the notice then stays set and is answered again on the
        /// next pass.
        /// </summary>
        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (this._packetAsyncParamsVersion != null)
                {
                    this.CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), this.Timeout, null);
                    this._statusExtendedPacket.StatusPacket.ParamsVersion = this._packetAsyncParamsVersion.Verzio;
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
        /// Every 5 seconds, reloads PC settings when flagged. Errors are only logged; the flag and
        /// the timer then stay unchanged, so the reload is tried again on the next pass.
        /// </summary>
        private void _beallitasPCLogic()
        {
            try
            {
                if (this._dtBeallitasPCLogic < DateTime.Now)
                {
                    if (this.IsUjBeallitasPC)
                    {
                        LogDebug(String.Format("Van új PC beállítás"));

                        this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
                        this._calcSettingsPCVariables();

                        this.IsUjBeallitasPC = false;
                        this._isDeviceInformationChanged = true;
                    }

                    this._dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_beallitasPCLogic", "");
            }
        }

        /// <summary>
        /// Copies PC settings into fields, rebuilds the ten node slots and writes the values into
        /// the state packet, so _deviceInformation must already exist.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            this.LogInformation(String.Format("PC paraméterek: {0}", this._settingsPacketPC.SaveToXmlDocument().OuterXml));

            this._datumIdoPontositasPeriodusIdo = this._settingsPacketPC.DatumIdoPontositasPeriodusIdo;
            this._pingLogicPeriodusIdo = this._settingsPacketPC.PingLogicPeriodusIdo;
            this._statuszLekerdezesPeriodusIdo = this._settingsPacketPC.StatuszLekerdezesPeriodusIdo;

            // Decimal values are parsed after replacing '.' with ','. Without a format provider
            // TryParse uses the current culture, and a failed parse leaves 0.
            double.TryParse(this._settingsPacketPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace('.', ','), out this._gpsSzelesseg);
            double.TryParse(this._settingsPacketPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace('.', ','), out this._gpsHosszusag);

            // Area watch corners. If all four are 0, _teruletfigyelesLogic skips the check even
            // when the switch is on.
            this._isTeruletFigyeles = this._settingsPacketPC.IsTeruletfigyeles;
            double.TryParse(this._settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value.Replace('.', ','), out this.psz1);
            double.TryParse(this._settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value.Replace('.', ','), out this.ph1);
            double.TryParse(this._settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value.Replace('.', ','), out this.psz2);
            double.TryParse(this._settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value.Replace('.', ','), out this.ph2);

            this._isFenyerzekeloRiasztas = this._settingsPacketPC.IsFenyerzekeloRiasztas;
            this._isAllomasDolesRiasztas = this._settingsPacketPC.IsAllomasDolesRiasztas;
            this._isSzenzorHibaRiasztas = this._settingsPacketPC.IsSzenzorHibaRiasztas;
            this._isFagyasRiasztas = this._settingsPacketPC.IsFagyasRiasztas;

            // Slot indexes 0 to 9 follow NODE1 to NODE10. uint.Parse throws on an empty or
            // non-numeric id, which stops the refresh at that slot.
            byte i = 0;
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE1].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE2].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE3].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE4].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE5].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE6].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE7].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE8].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE9].Value), i++);
            this._checkNode(uint.Parse(this._settingsPacketPC[ParameterNamePC.NODE10].Value), i++);

            //Az állapot packet-ben letároljuk
            ((this._deviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket)).RefreshFromParametersPC(this._settingsPacketPC);
        }

        /// <summary>
        /// Keeps one slot matched to its configured node id. Id 0 empties the slot. A new slot
        /// loads the node row, its stored state, its last log file time and both settings. A slot
        /// whose node changed reloads everything except the last log file time, and an unchanged
        /// slot only refreshes both settings.
        /// </summary>
        private void _checkNode(uint id, byte index)
        {
            if (id == 0)
                this._dictNodesByIndex[index] = new NodeSzarmaztatottAdatHelper(0, null, null, null, null, 0, 0, 0);
            else
            {
                if (!this._dictNodesByIndex.ContainsKey(index))
                {
                    this._nodeLekerdezes(id, index);
                    this._nodeAllapotLekerdezes(this._dictNodesByIndex[index]);
                    this._nodeUtolsoNaploFileLekerdezes(this._dictNodesByIndex[index]);
                    this._nodeParameterFrissites(this._dictNodesByIndex[index]);
                    this._nodeParameterPCFrissites(this._dictNodesByIndex[index]);
                }
                else
                {
                    if (this._dictNodesByIndex[index].DBDevice == null || this._dictNodesByIndex[index].DBDevice.Id != id)
                    {
                        this._nodeLekerdezes(id, index);
                        this._nodeAllapotLekerdezes(this._dictNodesByIndex[index]);
                        this._nodeParameterFrissites(this._dictNodesByIndex[index]);
                        this._nodeParameterPCFrissites(this._dictNodesByIndex[index]);
                    }
                    else
                    {
                        this._nodeParameterFrissites(this._dictNodesByIndex[index]);
                        this._nodeParameterPCFrissites(this._dictNodesByIndex[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new helper for the node with its cached error values read from PC settings. A
        /// missing database row leaves an empty helper, the same as id 0.
        /// </summary>
        private void _nodeLekerdezes(uint id, byte index)
        {
            DBDevice d = this._repoEszkoz.EszkozLekerdezes(id);
            if (d != null)
            {
                Int64 eszkozHibaPC = 0;
                Int64.TryParse(this._repoBeallitasokPC.BeallitasokPCLekerdezes(d, TalsaTixWeatherStationBazisDevice.ESZKOZ_HIBA), out eszkozHibaPC);
                Int64 eszkozSzenzorHiba = 0;
                Int64.TryParse(this._repoBeallitasokPC.BeallitasokPCLekerdezes(d, TalsaTixWeatherStationBazisDevice.ESZKOZ_SZENZOR_HIBA), out eszkozSzenzorHiba);
                this._dictNodesByIndex[index] = new NodeSzarmaztatottAdatHelper(this.EszkozRekordId, d, this._dbCsatlakozas, null, null, 0, eszkozHibaPC, eszkozSzenzorHiba);
            }
            else
                this._dictNodesByIndex[index] = new NodeSzarmaztatottAdatHelper(0, null, null, null, null, 0, 0, 0);
        }

        /// <summary>
        /// Loads the node's display state from its stored hex state and marks it with this base's
        /// record id. Nothing happens for an empty slot or an empty stored state, and a parse error
        /// is only logged.
        /// </summary>
        private void _nodeAllapotLekerdezes(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice d = szah.DBDevice;
            if (d == null) return;
            string eszkozAllapotHexString = this._repoEszkoz.EszkozAllapotLekerdezes(d.Id);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott állapot: EszközId: {0}, {1}", d.Id, eszkozAllapotHexString));
            if (!String.IsNullOrEmpty(eszkozAllapotHexString))
            {
                try
                {
                    var bazisStatusPacket = new TalsaTixWeatherStationBazisAllapotPacket();
                    bazisStatusPacket.FromBytes(Packets.GetByteArrayFromHexText(eszkozAllapotHexString));
                    szah.DeviceInformation.AllapotPacket.Refresh(bazisStatusPacket);
                    (szah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).BazisId = this.EszkozRekordId;
                }
                catch (Exception ex)
                {
                    LogException(ex, "_nodeAllapotLekerdezes", String.Format("Eszköz állapot értelmezés"));
                }
            }
        }

        /// <summary>
        /// Gives the node helper its last stored log file time, which its derived-data builders
        /// use.
        /// </summary>
        private void _nodeUtolsoNaploFileLekerdezes(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice d = szah.DBDevice;
            if (d == null) return;
            DBNaploFile3 nf = this._repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)d.Id);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott utolsó napló file DátumIdő: EszközId: {0}, {1}", d.Id, nf.FileDatumIdoString));
            szah.DTUtolsoNaploFile = nf.FileDatumIdo;
        }

        /// <summary>
        /// Loads the node's device settings, which _sendNodePacket later reads for the sensor
        /// values.
        /// </summary>
        private void _nodeParameterFrissites(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice d = szah.DBDevice;
            if (d == null) return;
            AParameters p = this._repoBeallitasok.BeallitasokLekerdezes(d);
            szah.Parameters = p;
        }

        /// <summary>
        /// Loads the node's PC settings and writes them into the node's display state.
        /// </summary>
        private void _nodeParameterPCFrissites(NodeSzarmaztatottAdatHelper szah)
        {
            if (szah == null) return;
            DBDevice d = szah.DBDevice;
            if (d == null) return;
            ParametersPC pPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(d);
            szah.ParametersPC = pPC;

            ((szah.DeviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket)).RefreshFromParametersPC(pPC);
        }

        /// <summary>
        /// Finds a node's database row by device type and serial number, as given in embedded node
        /// files. Returns null when no row matches.
        /// </summary>
        private DBDevice _getNode(ushort eszkozTipus, uint gyariSzam)
        {
            return DBEszkozProvider.Instance.GetByEszkozTipusGyariSzam(eszkozTipus, gyariSzam);
        }



        /// <summary>
        /// When polling is on, refreshes the live status and the state packet every
        /// _statuszLekerdezesPeriodusIdo seconds. On an error the timer is not moved, so the poll
        /// runs again on the next pass.
        /// </summary>
        private void _statusLogic()
        {
            try
            {
                if (this._statuszLekerdezesPeriodusIdo > 0 && this._dtStatusLogic < DateTime.Now)
                {
                    this._getStatusExtended(this._statusExtendedPacket);
                    this._refreshAllapotPacketFromStatusz();

                    this._dtStatusLogic = DateTime.Now.AddSeconds(this._statuszLekerdezesPeriodusIdo);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_oraFrissitoLogic", "");
            }
        }

        /// <summary>
        /// When enabled, sends server time every _datumIdoPontositasPeriodusIdo seconds. A failure
        /// leaves the timer unchanged, so it is tried again on the next pass.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            try
            {
                if (this._datumIdoPontositasPeriodusIdo > 0 && this._dtOraFrissitoLogic < DateTime.Now)
                {
                    this._sendDateTime();

                    this._dtOraFrissitoLogic = DateTime.Now.AddSeconds(this._datumIdoPontositasPeriodusIdo);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_oraFrissitoLogic", "");
            }
        }

        /// <summary>
        /// Each derived-data builder runs for the base and for every filled node slot, with its own
        /// timer passed by ref and its own last log file time.
        /// </summary>
        private void _szarmaztatottAdatGeneralasLogic()
        {
            MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatGeneralasLogic(ref this._dtSzarmaztatottAdatGeneralasLogic, this.DBDevice, this._dm, this._dtUtolsoNaploFile);
            foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatGeneralasLogic(ref szah.DTSzarmaztatottAdatGeneralasLogic, szah.DBDevice, this._dm, szah.DTUtolsoNaploFile);
            }
        }

        private void _szarmaztatottAdatKeszitesOraiLogic()
        {
            MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesOraiLogic(ref this._dtSzarmaztatottAdatKeszitesOraiLogic, this.DBDevice, this._dm, this._dtUtolsoNaploFile);
            foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesOraiLogic(ref szah.DTSzarmaztatottAdatKeszitesOraiLogic, szah.DBDevice, this._dm, szah.DTUtolsoNaploFile);
            }
        }

        private void _szarmaztatottAdatKeszitesNapiLogic()
        {
            MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesNapiLogic(ref this._dtSzarmaztatottAdatKeszitesNapiLogic, this.DBDevice, this._dm, this._dtUtolsoNaploFile);
            foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesNapiLogic(ref szah.DTSzarmaztatottAdatKeszitesNapiLogic, szah.DBDevice, this._dm, szah.DTUtolsoNaploFile);
            }
        }

        private void _szarmaztatottAdatKeszitesHaviLogic()
        {
            MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesHaviLogic(ref this._dtSzarmaztatottAdatKeszitesHaviLogic, this.DBDevice, this._dm, this._dtUtolsoNaploFile);
            foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                    MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszitesHaviLogic(ref szah.DTSzarmaztatottAdatKeszitesHaviLogic, szah.DBDevice, this._dm, szah.DTUtolsoNaploFile);
            }
        }

        /// <summary>
        /// Same pattern for 10-minute data, which also returns the error value it worked out. That
        /// value is written to the sensor error PC setting only when it differs from the cached
        /// one. With a cached 0 and a new 4, "4" is written and 4 cached; a second 4 writes
        /// nothing.
        /// </summary>
        private void _szarmaztatottAdatKeszites10PercLogic()
        {
            DBMeteorologiaSzarmaztatottAdat10Perc tenMin = MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszites10PercLogic(ref this._dtSzarmaztatottAdatKeszites10PercLogic, this.DBDevice, this._dm, this._dtUtolsoNaploFile);
            if (tenMin != null)
            {
                if (this._eszkozSzenzorHibaPC != tenMin.HibaPC)
                {
                    this._repoBeallitasokPC.BeallitasPCSet(this.EszkozRekordId, ESZKOZ_SZENZOR_HIBA, tenMin.HibaPC.ToString(), "", true);
                    this._eszkozSzenzorHibaPC = tenMin.HibaPC;
                }
            }

            foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null)
                {
                    tenMin = MeteorologiaSzarmaztatottAdatKeszito.SzarmaztatottAdatKeszites10PercLogic(ref szah.DTSzarmaztatottAdatKeszites10PercLogic, szah.DBDevice, this._dm, szah.DTUtolsoNaploFile);
                    if (tenMin != null)
                    {
                        if (szah.EszkozSzenzorHibaPC != tenMin.HibaPC)
                        {
                            this._repoBeallitasokPC.BeallitasPCSet(szah.DBDevice.Id, ESZKOZ_SZENZOR_HIBA, tenMin.HibaPC.ToString(), "", true);
                            szah.EszkozSzenzorHibaPC = tenMin.HibaPC;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When enabled, pings every _pingLogicPeriodusIdo seconds. A communication failure drops
        /// the link, and other errors are only logged. The timer moves forward either way.
        /// </summary>
        private void _pingLogic()
        {
            if (this._pingLogicPeriodusIdo > 0 && this._dtPingLogic < DateTime.Now)
            {
                try
                {
                    this._ping();
                }
                catch (CommunicationException ce)
                {
                    ce.ToString();
                    this.IsConnected = false;
                    this._pd.Disconnect();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_pingLogic", "");
                }
                this._dtPingLogic = DateTime.Now.AddSeconds(this._pingLogicPeriodusIdo);
            }
        }

        #region Logikák - Napló olvasó

        /// <summary>
        /// Reads the next log file when the read index is behind the write index, stores it with
        /// all its entries and advances the index. A damaged or unreadable file is stored as a
        /// placeholder and the index moves past it. Database, communication and other unexpected
        /// errors are rethrown without advancing the index, so the same file is read again on a
        /// later pass.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            if (this._olvasasiFileSorszam < this._statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                byte[] buf = new byte[0];
                LogFileWithFileId lf = new LogFileWithFileId();

                try
                {
                    try
                    {
                        //Visszaolvassuk a file id alapján nap Mindenképpen el kell menteni ami kijött mert ez habar hiányos is lehet, de kezd valahonnav, mert akkor ha a hiányosat nem mentjuk el akkor a köztes file-al nem tudna továbblépni
                        TalsaTixWeatherStationCommon.LogReadResponseWithFileId response = this._getLogFileWithFileId(this._olvasasiFileSorszam);
                        // Queued 0xe4 write index notices are dropped here, and the write index
                        // from this reply is taken instead.
                        this._pd._clearReceivedPacketList(0xe4);

                        // The reply's write index replaces the cached one outright, whereas the
                        // async handler only raises it.
                        this._statusExtendedPacket.StatusPacket.WriteFileIndex = response.WriteIndex;
                        if (response.Error == 0)
                        {
                            lf.FromBytes(response.FileAdat);
                            buf = lf.Adat;

                            if (lf.Serult == 2)//Ha az olvasott log rekord sérült akkor ugrunk ki!
                                throw new LogException(2, LogError.GetLogErrorString(2));

                            // A reply for a different file number is treated as error 3, so the
                            // wrong file is not stored under this number.
                            if (lf.LogFileHeader.FileIndex != this._olvasasiFileSorszam)
                                throw new LogException(3, LogError.GetLogErrorString(3));

                            // Stores the file and its entries in one transaction. If that throws,
                            // the index below is not advanced.
                            this._naploFileAdatbazisbaIrasa(lf);

                            // Keeps the newest log file time for the derived-data builders.
                            if (lf.LogFileHeader.DTDatumIdo > this._dtUtolsoNaploFile)
                                this._dtUtolsoNaploFile = lf.LogFileHeader.DTDatumIdo;

                            this._olvasasiFileSorszam++;
                            this._adatbazisFileSorszam = this._olvasasiFileSorszam;

                            // Follow-up actions run after the commit. Their errors are logged
                            // inside and do not affect reading.
                            this._naploFileAction(lf);
                        }
                        else
                        {
                            buf = response.FileAdat;
                            // Device error codes map to stored damage codes: 1→8, 2→9, 3→10, 4→11,
                            // 5→12, 6→15, 7→13, and any other code to 0xfe. A reply with Error 3
                            // is thus stored with Serult 10.
                            switch (response.Error)
                            {
                                case 1: lf.Serult = 8; break;
                                case 2: lf.Serult = 9; break;
                                case 3: lf.Serult = 10; break;
                                case 4: lf.Serult = 11; break;
                                case 5: lf.Serult = 12; break;
                                case 6: lf.Serult = 15; break;
                                case 7: lf.Serult = 13; break;
                                default: lf.Serult = 0xfe; break;
                            }
                            throw new LogException(lf.Serult, LogError.GetLogErrorString(lf.Serult));
                        }
                    }
                    catch (PacketException)
                    {
                        // A malformed reply packet becomes damage code 4 and goes through the same
                        // placeholder path as any other damaged file.
                        throw new LogException(4, LogError.GetLogErrorString(4));
                    }
                }
                catch (LogException ex)
                {
                    this.LogException(ex, "_naploOlvasoLogicWithFileId", String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", this._olvasasiFileSorszam));

                    // Placeholder record. It keeps whatever bytes came back, the requested file
                    // number and the server's current time as its date.
                    lf = new LogFileWithFileId() { Serult = ex.Serult };
                    lf.Adat = buf;
                    lf.LogFileHeader.FileIndex = this._olvasasiFileSorszam;
                    lf.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    lf.LogFileHeader.DTDatumIdo = lf.LogFileHeader.DateTime.ToDateTime();

                    // The read index moves forward before the store, so it stays forward even if
                    // the store below fails and the link is dropped.
                    this._olvasasiFileSorszam++;
                    try
                    {
                        this._dm.DBPort.BeginTransaction(true);
                        DBNaploFile3 nf = new DBNaploFile3((int)this.EszkozRekordId, lf.LogFileHeader.FileIndex, lf.LogFileHeader.ReadFileIndex, (short)lf.LogFileHeader.LogFileCount, (int)lf.LogFileHeader.LogFileLength, (short)lf.LogFileHeader.SzoftverVerzio, lf.CRC[0], lf.CRC[1], lf.LogFileHeader.DTDatumIdo, lf.Serult, this._statusExtendedPacket.StatusPacket.WriteFileIndex, lf.Adat);
                        this._repoNaplo.NaploFileRegisztracio(nf);
                        this._dm.DBPort.Commit();
                        this._adatbazisFileSorszam = this._olvasasiFileSorszam;

                        this._getStatusExtended(this._statusExtendedPacket);
                        // For damage codes 8, 13 and 10 the reader may jump to WriteFileIndex −
                        // MaxNaploIndex. With write index 1500, MaxNaploIndex 1000 and read index
                        // 300, reading resumes at 500. There is no jump when the write index is
                        // not above MaxNaploIndex or the target is not ahead of the read index.
                        if (ex.Serult == 8 || ex.Serult == 13 || ex.Serult == 10)
                        {
                            if (this._statusExtendedPacket.StatusPacket.WriteFileIndex > this._idExtendedPacket.MaxNaploIndex && (this._statusExtendedPacket.StatusPacket.WriteFileIndex - this._idExtendedPacket.MaxNaploIndex) > this._olvasasiFileSorszam)
                                this._olvasasiFileSorszam = this._statusExtendedPacket.StatusPacket.WriteFileIndex - this._idExtendedPacket.MaxNaploIndex;
                            this.LogInformation(String.Format("OlvasásiFileSorszám átállítása {0}-re", this._olvasasiFileSorszam));
                        }

                    }
                    catch (Exception e)
                    {
                        // A failed placeholder store is rolled back and the link is dropped.
                        this._dm.DBPort.Rollback();
                        this.LogException(e, "_naploOlvasoLogic", String.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", this._olvasasiFileSorszam));
                        this.IsConnected = false;
                        this._pd.Disconnect();
                    }
                    try
                    {
                        // Each damaged file sends an error email, and a failed email is only
                        // logged.
                        Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception eEmail)
                    {
                        this.LogException(eEmail, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                }
                catch (DBException dbExp)
                {
                    this.LogException(dbExp, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", this._olvasasiFileSorszam));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, dbExp.ToString()));
                    }
                    catch (Exception eEmail)
                    {
                        this.LogException(eEmail, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    // Database errors are rethrown after the email. The read index was not
                    // advanced, so the same file is read again later.
                    throw dbExp;
                }
                catch (CommunicationException ce)
                {
                    this.LogException(ce, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", this._olvasasiFileSorszam));
                    // Communication errors are rethrown without an email, and MainProcess logs
                    // them again.
                    throw ce;
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", this._olvasasiFileSorszam));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, this.EszkozRekordId, this._idPacket.GyariSzam, this.DBDevice.Nev, this.DBDevice.Megjegyzes, this._idPacket.SzoftverString, this._pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception eEmail)
                    {
                        this.LogException(eEmail, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }

                    // Any other error, including a failed store of a good file, is emailed and
                    // rethrown with the read index unchanged.
                    throw ex;
                }
                finally
                {
                    // Runs on every outcome, including rethrows, and marks the display info as
                    // changed for the next refresh.
                    this._setSzinkronizalatlanNaplokSzama();

                    //Az állapot információkat a status felüírhatja. Mindenképpen utána is visszaírjuk
                    if (this._utolsoNaploStatus.DTDatumIdo >= this._ap.DTDatumIdo)
                    {
                        this._refreshAllapotPacket();
                    }
                    this._isDeviceInformationChanged = true;
                }
            }
        }

        /// <summary>
        /// Stores one log file in a single transaction: the file record, each entry's record, the
        /// notifications and any embedded node files. Any error rolls back the whole file and is
        /// rethrown, so the caller keeps its read index.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId lf)
        {
            long naploRekordId = 0;
            try
            {
                DBNaploFile3 nf = new DBNaploFile3((int)this.EszkozRekordId, lf.LogFileHeader.FileIndex, lf.LogFileHeader.ReadFileIndex, (short)lf.LogFileHeader.LogFileCount, (int)lf.LogFileHeader.LogFileLength, (short)lf.LogFileHeader.SzoftverVerzio, lf.CRC[0], lf.CRC[1], lf.LogFileHeader.DTDatumIdo, lf.Serult, this._statusExtendedPacket.StatusPacket.WriteFileIndex, lf.Adat);

                // Entries must be unpacked before the loop below reads BaseLogArray.
                lf.FileAdatKibontasWithFileId();
                this._dm.BeginTransaction(true);
                this._repoNaplo.NaploFileRegisztracio(nf);
                foreach (BaseLogPacket item in lf.BaseLogArray)
                {
                    if (item.ILog is FullStatusPacket)
                    {
                        // Keeps the newest full status by entry time, so an older status in a
                        // later file does not replace it.
                        if (item.DTDatumIdo > this._utolsoNaploStatus.DTDatumIdo)
                        {
                            this._utolsoNaploStatus = item;
                        }
                    }

                    #region Node

                    // Embedded node files are written through the node device class that matches
                    // ProjectId, and other project ids are skipped. Errors here are only logged,
                    // so a bad node file does not roll back the base file.
                    if (item.LogTipus == 0xfa)//Fileban file csomag érkezett
                    {
                        try
                        {
                            LogDebug("Fileban File");
                            NodeFilePacket nfp = item.ILog as NodeFilePacket;
                            DBDevice d = this._getNode(nfp.ProjectId, nfp.FactoryId);
                            if (d != null)
                            {
                                LogDebug(String.Format("Fileban File eszközId: {0}; tipus: {1}; GyáriSzám: {2}", d.Id, d.EszkozTipus.Nev, d.GyariSzam));
                                // A node not yet in any slot triggers a PC settings reload before
                                // the lookup gives up.
                                NodeSzarmaztatottAdatHelper szah = this._tryGetNodeSzarmaztatottAdatHelperById(d.Id);
                                if (szah != null)
                                {
                                    if (nfp.ProjectId == (int)EszkozTipus.TalsaTixWeatherStationNagyNode)
                                    {
                                        TalsaTixWeatherStationNagyNodeDevice.NaploFileAdatbazisbaIrasa(this._dm, nfp.Buffer, szah);
                                    }
                                    else if (nfp.ProjectId == (int)EszkozTipus.TalsaTixWeatherStationKisNode)
                                    {
                                        TalsaTixWeatherStationKisNodeDevice.NaploFileAdatbazisbaIrasa(this._dm, nfp.Buffer, szah);
                                    }
                                }
                                else
                                    LogDebug(String.Format("Nem található az eszköz: {0}; tipus: {1}; GyáriSzám: {2}", d.Id, d.EszkozTipus.Nev, d.GyariSzam));
                            }
                            else
                                LogDebug(String.Format("Nem található az eszköz: tipus: {0}; GyáriSzám: {1}", nfp.ProjectId, nfp.FactoryId));
                        }
                        catch (Exception ex)
                        {
                            LogException(ex, "NODE _naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                        }
                    }

                    #endregion

                    // Every entry is stored, and the notification logic runs for it, even after a
                    // node file was handled.
                    naploRekordId = this._naploRegisztracio(lf.LogFileHeader.SzoftverVerzio, item);
                    this._ertesitesRegisztracio(item);
                }
                this._dm.Commit();
            }
            catch (Exception ex)
            {
                this._dm.Rollback();
                LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
        }



        /// <summary>
        /// Stores one log entry in the table for its kind: measurement, full status or spec.
        /// Returns the new record id, or 0 for other kinds. Log type 6 additionally records a
        /// settings change event.
        /// </summary>
        private uint _naploRegisztracio(byte szoftverVerzio, BaseLogPacket blp)
        {
            uint naploRekordId = 0;
            if (blp.ILog is IMeasurePacket)
            {
                AMeasurePacket mp = blp.ILog as AMeasurePacket;
                if (mp != null)
                    this.LogDebug(String.Format("LogTipus: {0} - {1}", blp.LogTipus, mp.ToJson()));
                DBNaploMeresRekord nmr = new DBNaploMeresRekord(blp.DTDatumIdo, LogType.GetEszkozLogTipus(this.DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as IMeasurePacket);
                // Entries from software versions below 10 have WS_ms multiplied by 1.6 before
                // storing, so 5.0 becomes 8.0. NaN is left as it is.
                if (szoftverVerzio < 10 && float.IsNaN(nmr.WS_ms) == false)
                    nmr.WS_ms *= 1.6F;
                this._repoTallaToWeatherStationCommonNaplo.MeresRegisztracio(this.EszkozRekordId, nmr);
                naploRekordId = nmr.Id;
            }
            else if (blp.ILog is FullStatusPacket)
            {
                TalsaTixWeatherStationBazisDBNaploRekord nr = new TalsaTixWeatherStationBazisDBNaploRekord(blp.DTDatumIdo, LogType.GetEszkozLogTipus(this.DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as FullStatusPacket);
                this._repoTalsaTixWeatherStationBazisNaplo.NaploRegisztracio(this.EszkozRekordId, nr);
                naploRekordId = nr.Id;
            }
            else if (blp.ILog is ISpecPacket)
            {
                DBNaploRekordSpec nrs = new DBNaploRekordSpec(blp.DTDatumIdo, LogType.GetEszkozLogTipus(this.DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as ISpecPacket);
                this._repoTallaToWeatherStationCommonNaplo.NaploSpecRegisztracio(this.EszkozRekordId, nrs);
                naploRekordId = nrs.Id;
            }

            // The first two message bytes are read as a UInt16 settings version in machine byte
            // order and stored with the message text as a settings change event.
            if (blp.LogTipus == 6)//Ez a csomag érkezts paramétervaltas eseten
            {
                DebugPacket dp = blp.ILog as DebugPacket;
                UInt16 u = BitConverter.ToUInt16(dp.Uzenet, 0);

                var dbpvv = new DBBeallitasValtozas()
                {
                    EszkozId = this.EszkozRekordId,
                    EsemenyDatumIdo = blp.DTDatumIdo,
                    BeallitasVerzio = u,
                    AdatString = dp.UzenetString
                };
                (new BeallitasValtozasRepository(new RepositoryInfo(this._dm)))
                .BeallitasValtozasRegisztracio(dbpvv);
            }

            return naploRekordId;
        }

        /// <summary>
        /// Log types come in raise and clear pairs, each gated by its PC alarm switch. 0x46/0x47
        /// use alarm 778 and clear with notification 779; 0x48/0x49 use 783 and clear with 784;
        /// 0x44/0x45 use 765 and clear with 766. A raise registers only when the flag is off and a
        /// clear only when it is on, so two 0x46 entries in a row give one notification. With a
        /// switch off, its flag is left as it is.
        /// </summary>
        private void _ertesitesRegisztracio(BaseLogPacket blp)
        {
            switch (blp.LogTipus)
            {
                case 0x46:
                    if (this._isSzenzorHibaRiasztas)
                    {
                        if (this._hibaItemList[778].IsGenerated == false)
                        {
                            // The message text only goes to the device log. The notification
                            // itself is registered with empty text fields and the entry's time.
                            String uzenet = LogType.GetErtesitesUzenet(778, this.DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 778, blp.DTDatumIdo, "", "");

                            this._hibaItemList[778].IsGenerated = true;
                            this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                        }
                    }
                    break;
                case 0x47:
                    if (this._isSzenzorHibaRiasztas)
                    {
                        if (this._hibaItemList[778].IsGenerated)
                        {
                            String uzenet = LogType.GetErtesitesUzenet(779, this.DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 779, blp.DTDatumIdo, "", "");
                            this._hibaItemList[778].IsGenerated = false;
                            this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                        }
                    }
                    break;
                case 0x48:
                    if (this._isFagyasRiasztas)
                    {
                        if (this._hibaItemList[783].IsGenerated == false)
                        {
                            String uzenet = LogType.GetErtesitesUzenet(783, this.DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 783, blp.DTDatumIdo, "", "");

                            this._hibaItemList[783].IsGenerated = true;
                            this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                        }
                    }
                    break;
                case 0x49:
                    if (this._isFagyasRiasztas)
                    {
                        if (this._hibaItemList[783].IsGenerated)
                        {
                            String uzenet = LogType.GetErtesitesUzenet(784, this.DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 784, blp.DTDatumIdo, "", "");
                            this._hibaItemList[783].IsGenerated = false;
                            this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                        }
                    }
                    break;
                case 0x44:
                    if (this._isAllomasDolesRiasztas)
                    {
                        if (this._hibaItemList[765].IsGenerated == false)
                        {
                            String uzenet = LogType.GetErtesitesUzenet(765, this.DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 765, blp.DTDatumIdo, "", "");

                            this._hibaItemList[765].IsGenerated = true;
                            this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                        }
                    }
                    break;
                case 0x45:
                    if (this._isAllomasDolesRiasztas)
                    {
                        if (this._hibaItemList[765].IsGenerated)
                        {
                            String uzenet = LogType.GetErtesitesUzenet(766, this.DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                            this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 766, blp.DTDatumIdo, "", "");
                            this._hibaItemList[765].IsGenerated = false;
                            this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// If no slot holds the node, reloads PC settings, which rebuilds the slots, and searches
        /// once more. The result can still be null.
        /// </summary>
        private NodeSzarmaztatottAdatHelper _tryGetNodeSzarmaztatottAdatHelperById(uint p)
        {
            NodeSzarmaztatottAdatHelper ret = this._getNodeSzarmaztatottAdatHelperById(p);
            if (ret == null)
            {
                this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
                this._calcSettingsPCVariables();
            }

            return this._getNodeSzarmaztatottAdatHelperById(p);
        }

        /// <summary>
        /// Returns the first filled slot whose database id matches, or null.
        /// </summary>
        private NodeSzarmaztatottAdatHelper _getNodeSzarmaztatottAdatHelperById(uint p)
        {
            NodeSzarmaztatottAdatHelper ret = null;
            foreach (NodeSzarmaztatottAdatHelper szah in this._dictNodesByIndex.Values)
            {
                if (szah.DBDevice != null && szah.DBDevice.Id == p)
                {
                    ret = szah;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Applies a stored file's effects: it counts restarts, updates the displayed measurements,
        /// syncs GPS into PC settings and caches the device error. Errors are only logged, because
        /// the file is already committed.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile)
        {
            try
            {
                foreach (BaseLogPacket blp in logFile.BaseLogArray)
                {
                    switch (blp.LogTipus)
                    {
                        // Log type 1 counts as one restart.
                        case 1: this._deviceInformation.DBDevice.UjraindulasokSzama++; this._isDeviceInformationChanged = true; break;
                        default: break;
                    }

                    if (blp.ILog is IMeasurePacket)
                    {
                        (this._ap.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromIMeasurePacket(blp.ILog as IMeasurePacket);
                    }
                }

                // Uses the newest full status seen so far, which need not come from this file.
                FullStatusPacket fsp = this._utolsoNaploStatus.ILog as FullStatusPacket;
                // GPS is synced only when the fix is valid, there is no movement alarm and both
                // values are nonzero. A stored value is replaced when it differs by more than
                // 0.001: stored 47.5000 against reported 47.5008 keeps the old value, while
                // 47.5020 replaces it.
                if (fsp.IsGPSValid && !fsp.IsMozgasRiasztas && (fsp.GPSHosszusagDouble != 0 && fsp.GPSSzelessegDouble != 0))
                {
                    //Ha a beállításban levő pont a GPS 0.001 fokon belül nem egyezik meg a jelenlegi, akkor update!
                    if (Math.Abs(this._settingsPacketPC.GPSSzelesseg - fsp.GPSSzelessegDouble) > 0.001)
                    {
                        this._settingsPacketPC[ParameterNamePC.GPS_SZELESSEG].Value = fsp.GPSSzelessegDouble.ToString();
                        this._repoBeallitasokPC.BeallitasPCSet(this.EszkozRekordId, this._settingsPacketPC[ParameterNamePC.GPS_SZELESSEG]);
                    }
                    if (Math.Abs(this._settingsPacketPC.GPSHosszusag - fsp.GPSHosszusagDouble) > 0.001)
                    {
                        this._settingsPacketPC[ParameterNamePC.GPS_HOSSZUSAG].Value = fsp.GPSHosszusagDouble.ToString();
                        this._repoBeallitasokPC.BeallitasPCSet(this.EszkozRekordId, this._settingsPacketPC[ParameterNamePC.GPS_HOSSZUSAG]);
                    }

                    ((this._deviceInformation.AllapotPacket.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket)).RefreshFromParametersPC(this._settingsPacketPC);
                }

                //A hiba rögzítése PC paraméteren
                int error = fsp.Error;
                // The device error is written to PC settings only when it differs from the cached
                // value.
                if (error != this._eszkozHibaPC)
                {
                    this._repoBeallitasokPC.BeallitasPCSet(this.EszkozRekordId, TalsaTixWeatherStationBazisDevice.ESZKOZ_HIBA, error.ToString(), "", true);
                    this._eszkozHibaPC = error;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        #endregion

        /// <summary>
        /// Every 5 seconds, checks the state packet's GPS position against the watched rectangle.
        /// Leaving raises alarm 258 once, with a spec log row. Returning clears it with
        /// notification 259 and a spec log row. With the watch off or all corners at 0, the flag is
        /// reset without a notification; an invalid GPS position changes nothing.
        /// </summary>
        private void _teruletfigyelesLogic()
        {
            if (this._dtTeruletFigyelesLogic < DateTime.Now)
            {
                if (this._isTeruletFigyeles && (this.psz1 != 0 || this.ph1 != 0 || this.psz2 != 0 || this.ph2 != 0))
                {
                    TalsaTixWeatherStationBazisDisplayStatusBasePacket sbp = (this._ap.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket);
                    if (sbp.IsGPSValos)
                    {
                        if (this._checkTeruletElhagyas(sbp.GPSSzelesseg, sbp.GPSHosszusag))
                        {
                            //Elhagyta
                            if (this._hibaItemList[258].IsGenerated == false)
                            {
                                String uzenet = String.Format("A(z) {0} eszkoz elhagyta a teruletet! GPS: {1}", this.DBDevice.Nev, String.Format("{0}, {1}", sbp.GPSSzelesseg, sbp.GPSHosszusag));
                                this._repoNaplo.InsertNaploRekordTeruletelhagyas(this._naploTablaNevSpec, this._ap.DTDatumIdo);
                                this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 258, this._ap.DTDatumIdo, "", "");

                                this._hibaItemList[258].IsGenerated = true;
                                this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                            }
                        }
                        else
                        {
                            //Visszatert
                            if (this._hibaItemList[258].IsGenerated)
                            {
                                String uzenet = String.Format("A(z) {0} eszkoz visszatert a teruletre! GPS: {1}", this.DBDevice.Nev, String.Format("{0}, {1}", sbp.GPSSzelesseg, sbp.GPSHosszusag));
                                this._repoNaplo.InsertNaploRekordTeruletreVisszateres(this._naploTablaNevSpec, this._ap.DTDatumIdo);
                                this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, 259, this._ap.DTDatumIdo, "", "");

                                this._hibaItemList[258].IsGenerated = false;
                                this.DeviceLogger.AddLog(LogLevel.Information, uzenet);
                            }
                        }
                    }
                }
                else
                    this._hibaItemList[258].IsGenerated = false;
                this._dtTeruletFigyelesLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// A point is outside when it is below both or above both corner values on either axis, so
        /// the corners may be given in any order. With corners (47, 19) and (48, 20), the point
        /// (47.5, 20.3) is above both second values and so outside. A point exactly on an edge
        /// counts as inside.
        /// </summary>
        private bool _checkTeruletElhagyas(double szelesseg, double hosszusag)
        {
            if ((szelesseg < this.psz1 && szelesseg < this.psz2) || (szelesseg > this.psz1 && szelesseg > this.psz2) || (hosszusag < this.ph1 && hosszusag < this.ph2) || (hosszusag > this.ph1 && hosszusag > this.ph2))
            {
                this.DeviceLogger.AddLog(LogLevel.Information, String.Format("Szélesség: {0}, Hosszúság: {1}; PSZ1: {2}, PH1: {3}; PSZ2: {4}, PH2: {5}", szelesseg, hosszusag, this.psz1, this.ph1, this.psz2, this.ph2));
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Every 10 seconds, stores the milliseconds since this pass began as the cycle time. The
        /// UInt16 cast keeps only the low 16 bits, so 70000 ms shows as 4464.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (this._dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                this._ap.CiklusIdo = (UInt16)(Environment.TickCount - this._tickcount);
                this._isDeviceInformationChanged = true;
                this._dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        /// <summary>
        /// The unsynced count is write index minus read index, floored at 0. Write 120 and read 100
        /// give 20, and a read index past the write index gives 0.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            this._ap.ReadIndex = this._olvasasiFileSorszam;
            this._ap.WriteIndex = this._statusExtendedPacket.StatusPacket.WriteFileIndex;

            if (this._ap.WriteIndex >= this._ap.ReadIndex)
                this._ap.SzinkronizalatlanNaplokSzama = this._ap.WriteIndex - this._ap.ReadIndex;
            else
                this._ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Sets the state packet's time and status from the newest logged full status and saves the
        /// state to the database. _utolsoNaploStatus must hold a FullStatusPacket.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            this.LogDebug(String.Format("Utolsó napló státusz{0}", (this._utolsoNaploStatus.ILog as FullStatusPacket).ToStringAll()));
            this._ap.DTDatumIdo = this._utolsoNaploStatus.DTDatumIdo;
            this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
            (this._ap.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromFullStatusPacket(this._utolsoNaploStatus.ILog as FullStatusPacket);
            this._repoEszkoz.EszkozAllapotFrissites(this.EszkozRekordId, this._ap.ToBytes());
            this._setSzinkronizalatlanNaplokSzama();
        }

        /// <summary>
        /// Updates the state packet from the live status with the current server time. Unlike
        /// _refreshAllapotPacket, it saves nothing to the database.
        /// </summary>
        private void _refreshAllapotPacketFromStatusz()
        {
            this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
            (this._ap.StatusBasePacket as TalsaTixWeatherStationBazisDisplayStatusBasePacket).RefreshFromFullStatusPacket(this._statusExtendedPacket.FullStatusPacket);
            this._isDeviceInformationChanged = true;
        }

        /// <summary>
        /// Sends the new port, then a reset. The link is dropped whatever the reset does, and a
        /// reset error is only logged. An exception from the port send itself reaches the command
        /// loop without a disconnect.
        /// </summary>
        private void _atkuldesMasikSzerverre(int port, DBParancs parancs)
        {
            this._setPortSetting(port);
            try
            {
                this._reset(parancs);
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_atkuldesMasikSzerverre", "");
            }
            finally
            {
                this.IsConnected = false;
                this._pd.Disconnect();
            }
        }

        /// <summary>
        /// Az adott nodeIndex-ű node -nak a legutolsó fileSorszám beállításaival szinkrinozálja a beállításait és az idejét
        /// </summary>
        private void _inicNode(uint fileSorszam, DBParancs parancs, byte nodeIndex)
        {
            // Command 84 carries the file number, the command record id and the slot index, with a
            // 15-second timeout.
            PacketNodeInicWithFileId pinif = new PacketNodeInicWithFileId(fileSorszam, parancs.Id, nodeIndex);
            this.DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. File sorszám: {0} NodeIndex: {1}", fileSorszam, nodeIndex));
            var request = new BasePacketWithData(84, this.DeviceAddress, pinif);
            CallCommand(request, new BasePacket(), 15000, parancs);
        }

        /// <summary>
        /// Requests one log file by number, sent as four bytes in machine byte order. The reply
        /// object is passed to CallCommand and then returned.
        /// </summary>
        private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
        {
            this.DeviceLogger.AddLog(LogLevel.Information, String.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
            TalsaTixWeatherStationCommon.LogReadResponseWithFileId lrr = new LogReadResponseWithFileId();

            var pwd = new BasePacketWithData(lrr);
            CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), pwd, Timeout, null);
            return lrr;
        }

        /// <summary>
        /// Fills the given settings object from the device's reply and returns whether a reply
        /// arrived.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            this.DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));

            var sendPacket = new BasePacket(Command.GET_SETTINGS_ALL);
            var receivePacket = new BasePacketWithData(settingsPacket);
            return this.CallCommand(sendPacket, receivePacket, Timeout, null);
        }

        /// <summary>
        /// Sends the full settings packet to this device's address. The command record, when given,
        /// is passed on to CallCommand.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            this.DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz beállítások kuldese."));

            var sendPacket = new BasePacketWithData(settings);
            sendPacket.Address = this.DeviceAddress;
            sendPacket.Command = Command.SET_SETTINGS_ALL;
            var receivePacket = new BasePacket();
            return this.CallCommand(sendPacket, receivePacket, Timeout, parancs);
        }

        /// <summary>
        /// Sends command 64 with the fixed first byte 0x18 followed by the port in two bytes, so
        /// the port is cut to 16 bits. Port 5000 gives the bytes 0x88 and 0x13 on a little-endian
        /// machine.
        /// </summary>
        public bool _setPortSetting(int port)
        {
            this.DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz port beállításának küldése. port: {0}", port));
            byte azonosito = 0x18;
            byte[] p = BitConverter.GetBytes((UInt16)port);
            var sendPacket = new BasePacketWithDataArray() { Adatok = new byte[] { azonosito, p[0], p[1] }, Command = 64 };
            var receivePacket = new BasePacket();
            return this.CallCommand(sendPacket, receivePacket, Timeout, null);
        }

        /// <summary>
        /// The payload is 0x00 followed by the version in two bytes. Version 258 gives {0x00, 0x02,
        /// 0x01} on a little-endian machine.
        /// </summary>
        private void _setSettingsVersion(UInt16 verzio)
        {
            this.DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            byte[] buffer = new byte[3];
            buffer[0] = 0x00;
            byte[] ver = BitConverter.GetBytes(verzio);
            buffer[1] = ver[0];
            buffer[2] = ver[1];
            var request = new BasePacketWithDataArray(Command.SET_SETTING, buffer);
            CallCommand(request, new BasePacket(), Timeout, null);
        }

        /// <summary>
        /// Sends the server's UTC time. MaxErrorCount is 0 only for this call and is restored in
        /// finally, even when the call throws.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            this.DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver p = new PacketOraPontositoSzerver(DateTime.UtcNow);

            BasePacketWithData request = new BasePacketWithData(Command.SET_DATETIME, this.DeviceAddress, p);
            //Ha nem válaszolt ne pingeljen vissza
            int errorCount = this.MaxErrorCount;
            try
            {
                this.MaxErrorCount = 0;
                CallCommand(request, new BasePacket(), Timeout, parancs);
            }
            finally
            {
                this.MaxErrorCount = errorCount;
            }
        }

        /// <summary>
        /// Byte 0x45 is sent as payload with both ID_NEW and STATUS. The reply fills the packet
        /// that was passed in.
        /// </summary>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            this.DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));

            var sendPacket = new BasePacketWithData(idExtendedPacket);
            return this.CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), sendPacket, Timeout, null);
        }

        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            var receivePacket = new BasePacketWithData(statusPacket);
            return this.CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 0x45 }), receivePacket, Timeout, null);
        }

        /// <summary>
        /// The reset request carries the command record id.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData request = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket response = new BasePacket();
            this.CallCommand(request, response, Timeout, parancs);
        }

        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            // The factory reset carries the command record id and the database file number.
            var p = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            this.DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecordId: {0}, file sorszám: {1}", p.RecordId, p.FileIndex));
            var receivePacket = new BasePacket();
            return this.CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, p), receivePacket, Timeout, parancs);
        }

        /// <summary>
        /// Sets the device's settings version to 0 first. Once a status reply shows 0, it differs
        /// from any nonzero database version and _beallitasLogic sends the settings again.
        /// </summary>
        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            this._setSettingsVersion(0);
            PacketInicWithFileId pinif = new PacketInicWithFileId(fileSorszam, parancs.Id);
            this.DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            var request = new BasePacketWithData(Command.INICIALIZALAS, this.DeviceAddress, pinif);
            CallCommand(request, new BasePacket(), 15000, parancs);
        }

        /// <summary>
        /// Sends the single byte 175 and expects a one-byte reply. Callers use a thrown exception
        /// as the sign of a dead link.
        /// </summary>
        private bool _ping()
        {
            var sendPacket = new BasePacketWithDataArray(Command.PING, new byte[] { 175 });
            var receivePacket = new BasePacketWithDataArray() { Adatok = new byte[1] };
            return this.CallCommand(sendPacket, receivePacket, Timeout, null);
        }

        /// <summary>
        /// Sends the sleep command with a default sleep packet to this device's address.
        /// </summary>
        private void _sleep(DBParancs parancs = null)
        {
            var p = new PacketSleep();
            var request = new BasePacketWithData(Command.SLEEP, this.DeviceAddress, p);
            CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Command 42 with a default install packet.
        /// </summary>
        private void _install(DBParancs parancs = null)
        {
            var p = new InstallPacket();
            var request = new BasePacketWithData(42, this.DeviceAddress, p);
            CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        #endregion
    }
}
