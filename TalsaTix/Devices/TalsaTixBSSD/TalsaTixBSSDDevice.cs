/*
 * Drives one connected field device over a request/reply packet protocol and mirrors its state,
 * logs, settings and commands into the database and a display form. The constructor copies the
 * database record, and StartProcess then identifies the device, registers the connection, runs any
 * pending firmware download, restores the saved state packet and loads the settings. MainProcess
 * is called repeatedly and runs a fixed sequence of timer-gated steps. These steps share the
 * status packet, the settings versions, the command list and the log file counters. Asynchronous
 * packets from the device adjust the same status fields between queries, and EndProcess closes the
 * connection record and saves counters, state and the error list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

using System.IO;
using Newtonsoft.Json;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	/// <summary>
	/// One instance is built from one DBDevice row. Every step talks to the device through
	/// CallCommand and the _pd channel, and pushes display updates through _form with the _dbpwd
	/// wrapper.
	/// </summary>
	public class TalsaTixBSSDDevice : Device, IDevice
	{
        #region Fields
        private string _naploTablaNev;
        /// <summary>
        /// Next log file number the database expects. StartProcess sets it to the last stored
        /// Sorszam plus one, and the log reader sets it equal to _olvasasiFileSorszam after each
        /// stored or damaged file is committed.
        /// </summary>
        private uint _adatbazisFileSorszam;
        /// <summary>
        /// Next file number to request from the device. Reading runs only while this is below the
        /// WriteFileIndex held in _statusExtendedPacket. It grows by one per stored or damaged
        /// file, and after some error codes it can jump forward to the oldest index the device
        /// still holds.
        /// </summary>
        private uint _olvasasiFileSorszam;
        /// <summary>
        /// Settings version last read from the database. _beallitasLogic compares it with the
        /// ParamsVersion the device reports in its status to decide whether to download settings
        /// from the device or upload them to it.
        /// </summary>
        private ushort _beallitasVerzio;
        /// <summary>
        /// Dynamic settings version from the database, compared with the DyndataVer field of the
        /// device status in the same way _beallitasVerzio is compared with ParamsVersion.
        /// </summary>
        private ushort _beallitasDinamikusVerzio;
        /// <summary>
        /// Error items whose IsGenerated flags are restored from the device record in StartProcess.
        /// EndProcess assigns the list back to DBDevice before saving it as XML.
        /// </summary>
        private HibaItemList _hibaItemList;
        /// <summary>
        /// Due times of the periodic steps. Each step runs when its time is in the past and then
        /// sets its next time. The constructor sets the used ones to the construction time, so they
        /// all fire on the first MainProcess pass.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        /// <summary>
        /// Not set in the constructor, so it keeps DateTime.MinValue and the dynamic settings step
        /// also fires on the first pass.
        /// </summary>
        private DateTime _dtBeallitasDinamikusLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        /// <summary>
        /// Newest log file header time seen so far. It starts from the last file stored in the
        /// database and only moves forward.
        /// </summary>
        private DateTime _dtUtolsoNaploFile;
        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        /// <summary>
        /// Shared reply buffer for status queries. Asynchronous messages and the settings steps
        /// also write its WriteFileIndex, ParamsVersion and DyndataVer fields locally, so between
        /// queries it holds the server's latest view of the device.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;
        private TalsaTixBSSDParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
        private TEE_Data_CS150 _dynSettingsPacket;
        /// <summary>
        /// Display record handed to the form through _dbpwd. Its Verzio is incremented before every
        /// push.
        /// </summary>
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// State packet shown on the form. EndProcess saves its bytes to the database, and
        /// StartProcess reads them back as hex text to restore the StatusBasePacket part.
        /// </summary>
        public TalsaTixBSSDAllapotPacket _ap;
        /// <summary>
        /// Commands waiting for this device. _parancsElvegzoLogic clears the list after each pass,
        /// except when the ping before the commands fails.
        /// </summary>
        private List<DBParancs> _listCommands;
        /// <summary>
        /// Last asynchronous parameter version message, stored by DeviceReceivedPacketListProcess.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;
        private DateTime _dtStatusLogic;
        /// <summary>
        /// Baseline for alert edge detection. It starts as the status read at connect, stamped with
        /// the connect time, and each newer full status log entry replaces it.
        /// </summary>
        private BaseLogPacket _utolsoNaploStatus;
        private TalsaTixBSSDNaploRepository _repoTalsaTixBSSDNaplo;

        /// <summary>
        /// Periods in seconds for clock setting, ping and status query. Zero disables the matching
        /// step. _calcSettingsPCVariables overwrites these defaults during StartProcess.
        /// </summary>
        private uint _datumIdoPontositasPeriodusIdo = 600;
        private uint _pingLogicPeriodusIdo = 60;
        private uint _statuszLekerdezesPeriodusIdo = 120;
        #endregion

        #region Boot Loader
        /// <summary>
        /// Bytes sent per flash write request. It is also stored in the resume file, and a resume
        /// is allowed only when the stored size equals this value.
        /// </summary>
        private static int PACKETSIZE = Babilon.Szerver.ConfigSettings.BootLoaderPacketSize;
        private static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
        /// <summary>
        /// Downloads firmware of the given version into the device flash chunk by chunk, then sends
        /// the BOOT_LOADER command. A text file in BootLoaderFolderPath, named after the device
        /// serial number, stores version, chunk size and next chunk number after every acknowledged
        /// chunk, so an interrupted download can continue where it stopped. Returns false on any
        /// refused or unanswered step. Exceptions are logged and rethrown.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool retval = false;

                // An equal version only changes the log text; the download runs in both cases.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                }
                else
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);
                }

                // Null when no firmware file matches the version or the file cannot be found.
                byte[] firmware = GetFirmwareData(verzio);

                if (firmware == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return retval;
                }

                //firmware elorol a hexenc eltavolitasa - 16 byte
                byte[] hexenc = Packets.GetBytesFromString("HEXENC");

                // The 16-byte header is removed only when every byte of the 6-byte marker matches
                // the start of the file. For example, a 1040-byte file that starts with the marker
                // is cut to 1024 bytes, while any other file is sent unchanged.
                bool fHexEnc = true;

                // check if the first 6 bytes is "HEXENC"
                for (int i = 0; i < hexenc.Length; i++)
                {
                    if (firmware[i] != hexenc[i])
                    {
                        fHexEnc = false;
                        break;
                    }
                }

                if (fHexEnc)
                {
                    //eltavolitja a 16 elso byteot
                    byte[] f = new byte[firmware.Length - 16];

                    Buffer.BlockCopy(firmware, 16, f, 0, f.Length);

                    firmware = f;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                // Set only when a resume file matches the current version and chunk size. In that
                // case the flash is not cleared and writing restarts at the stored chunk.
                bool isBootLoaderFile = false;

                int index = 0;


                // The resume file has three lines: version, chunk size and the 1-based number of
                // the next chunk to write.
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    # region LogFile Loader

                    try
                    {
                        // If the file cannot be read or parsed, the error is only logged and the
                        // download starts from the beginning.
                        string[] boot_info = File.ReadAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                        byte _szoftverVerzio = byte.Parse(boot_info[0]);
                        int _packetSize = int.Parse(boot_info[1]);
                        index = int.Parse(boot_info[2]);

                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, string.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", _szoftverVerzio, _packetSize, index));

                        // A file left by another version or another chunk size is ignored. The
                        // first acknowledged chunk of the fresh download then overwrites it.
                        if (_szoftverVerzio == verzio && _packetSize == PACKETSIZE)
                        {
                            isBootLoaderFile = true;
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, string.Format("BootLoader letöltésének folytatása a {0}. indextől", index));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "BootLoaderFile értelmezése");
                    }
                    #endregion
                }

                // A fresh download first erases the flash. No reply, or a first reply data byte of
                // zero, aborts before any chunk is written.
                if (!isBootLoaderFile)
                {
                    #region Clear
                    //ClearCommand
                    BasePacket bpClear = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray bpwdArrayClear = new BasePacketWithDataArray();

                    if (!CallCommand(bpClear, bpwdArrayClear, Timeout))
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return retval;
                    }

                    if (bpwdArrayClear.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return retval;
                    }
                    #endregion
                }

                //FlashWriteCommand
                FlashWriteRequestPacket fpFlashWrite = new FlashWriteRequestPacket(0x00, new byte[PACKETSIZE]);
                BasePacketWithData bpwdFlashWrite = new BasePacketWithData(fpFlashWrite);
                bpwdFlashWrite.Command = Command.FLASH_IRAS;

                FlashWriteResponsePacket fwrp = new FlashWriteResponsePacket();
                BasePacketWithData bpFwrp = new BasePacketWithData(fwrp);

                // Counts consecutive rejected chunks and is reset on each accepted one.
                int hibaSzamlalo = 0;

                using (MemoryStream ms = new MemoryStream(firmware))
                {
                    // The first chunk is read before the loop. ms_index is the 1-based number of
                    // the chunk currently in the buffer.
                    int bytes_read = ms.Read(fpFlashWrite.Data, 0, PACKETSIZE);

                    int ms_index = 1;

                    while (bytes_read > 0)
                    {
                        if (isBootLoaderFile)
                        {
                            // On resume, chunks are read and skipped until ms_index reaches the
                            // stored number, with the address advanced for each. For example, a
                            // stored 5 skips chunks 1 to 4 and writes chunk 5 at address 4 ×
                            // PACKETSIZE. After the first pass ms_index is already past the stored
                            // value, so this loop does nothing on later iterations.
                            while (ms_index < index && bytes_read > 0)
                            {
                                bytes_read = ms.Read(fpFlashWrite.Data, 0, PACKETSIZE);
                                ms_index++;
                                fpFlashWrite.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        // Reached when the skip loop ran past the end of the firmware.
                        if (!(bytes_read > 0)) //ha már null volt notvalid lesz!!!
                        {
                            break;
                        }

                        // No reply within 10 seconds aborts the download. The resume file keeps
                        // the last acknowledged position.
                        if (!CallCommand(bpwdFlashWrite, bpFwrp, 10000))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}"
                        , bpwdFlashWrite.PacketID
                        , fpFlashWrite.FlashAddress);
                            return retval;
                        }

                        // A rejected chunk is not read again. The same buffer and address are sent
                        // on the next iteration, and the sixth rejection in a row aborts.
                        if (!(fwrp.IsSuccess))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}"
                            , bpwdFlashWrite.PacketID
                            , fpFlashWrite.FlashAddress
                            , fwrp.IsSuccess);
                            hibaSzamlalo++;

                            if (hibaSzamlalo > 5)
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return retval;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}"
                                , bpwdFlashWrite.PacketID
                                , fpFlashWrite.FlashAddress
                                , ms_index);
                            hibaSzamlalo = 0;
                            // On success the address moves on and the next chunk is read. A
                            // zero-byte read ends the loop.
                            fpFlashWrite.FlashAddress += (uint)PACKETSIZE;
                            bytes_read = ms.Read(fpFlashWrite.Data, 0, PACKETSIZE);

                            //Hol tartunk %-ban:
                            byte percent = (byte)(((double)(ms_index++) * PACKETSIZE / firmware.Length) * 100);

                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, "Letöltése állapota: {0}%", percent);

                            try
                            {
                                // mentem a file-ba a bootloader állapotát
                                File.WriteAllLines(
                                    Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)),
                                    new string[] { verzio.ToString(), PACKETSIZE.ToString(), ms_index.ToString() });
                            }
                            catch (Exception ex)
                            {
                                this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            // The percentage goes to the form through the device record, and
                            // Verzio is raised with it.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;

                            _deviceInformation.Verzio++;

                            _form.AddDeviceInformation(_dbpwd);
                        }

                        System.IO.FileInfo fi;
                        bool isHexf;

                        // After every iteration the firmware file is looked up again. If it is no
                        // longer found, progress is reset, the resume file is deleted and the
                        // download aborts.
                        if (GetFirmware(verzio, out fi, out isHexf) < 0)
                        {
                            _deviceInformation.Verzio++;

                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;

                            _form.AddDeviceInformation(_dbpwd);

                            // ha nem található a firmware file, akkor törlöm a boot loader file-t

                            if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                            }

                            return retval;
                        }
                    }
                }

                // The full image is written, so the resume file is no longer needed.
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "BootLoaderFile törölve");
                }


                _deviceInformation.Verzio++;

                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;

                _form.AddDeviceInformation(_dbpwd);

                //BootLoaderCommand
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "BootLoader parancs kuldese...");

                BasePacketWithDataArray bpwdArrayBootLoader = new BasePacketWithDataArray();

                // Unlike the earlier steps, this command goes through _pd.Send rather than
                // CallCommand, and its outcome is not checked. True is returned once it has been
                // sent.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes(), null);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "A frissites sikeres volt.");

                retval = true;

                return retval;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // On every exit, including exceptions, progress is cleared and the change flag is
                // set, so the next refresh pass shows zero progress.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        # region TCP
        /// <summary>
        /// Converts the text to ASCII bytes and searches for it with the byte overload.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Naive search that returns the first position where all of value matches, or -1. For
        /// example, data {1,2,3} and value {2,3} gives 1.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int count = 0;

                while (i + count < data.Length && data[i + count] == value[count])
                {
                    count++;

                    if (count == value.Length)
                        return (i);
                }
            }

            return (-1);
        }

        public byte[] GetAESKey()
        {
            return (Encoding.ASCII.GetBytes(""));
        }

        /// <summary>
        /// Returns two check bytes. The first is a byte sum seeded with 0xC2 that wraps modulo 256,
        /// and the second is an XOR of all bytes seeded with 0xB3. For data {0x10} the result is
        /// {0xD2, 0xA3}. Empty data returns the two seeds.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte crc, crcCpl;
            crc = 0xC2;
            crcCpl = 0xB3;

            foreach (byte b in data)
            {
                crc += b;
                crcCpl ^= b;
            }

            return new byte[] { crc, crcCpl };
        }
        #endregion

        /// <summary>
        /// Looks for a firmware file of the given version in the Firmware folder under the program
        /// path. It returns the version and sets fi on a match, or returns -1 when the folder is
        /// missing, holds no candidate files or has no match.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);

            if (!di.Exists)
                return (-1);

            // Both lists are filtered by the device type id of this record.
            List<FileInfo> hexFiles = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> hexencFiles = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            if (hexFiles.Count == 0 && hexencFiles.Count == 0)
                return (-1);

            // Plain files are checked first and the first file whose name yields the version wins.
            // A match among the encoded files also sets isHexEnc. A file whose version cannot be
            // read is logged and skipped.
            foreach (FileInfo hf in hexFiles)
            {
                try
                {
                    if (GetFileVersion(hf) == verzio)
                    {
                        fi = hf;

                        return (verzio);
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo hecf in hexencFiles)
            {
                try
                {
                    if (GetFileVersion(hecf) == verzio)
                    {
                        fi = hecf;
                        isHexEnc = true;

                        return (verzio);
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            return (-1);
        }

        /// <summary>
        /// Reads the version from the second dot-separated part of the file name. For example,
        /// a.12.b gives 12. A name with fewer than three parts, or a non-numeric second part, gives
        /// 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] faName = a.Name.Split('.');

            if (faName.Length < 3)
                return (0);

            int retVal = 0;

            int.TryParse(faName[1], out retVal);

            return (retVal);
        }

        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return (GetFileVersion(b) - GetFileVersion(a));
        }

        /// <summary>
        /// Reads the bytes of the matching firmware file, or returns null after logging the version
        /// and the device hardware string when none is found.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexf = false;

            // The return value is not used; only fi decides success. The encoded flag is not used
            // either, because BootLoader detects the header from the file contents.
            GetFirmware(verzio, out fi, out isHexf);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return (null);
            }

            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "Firmware file: {0}", fi.FullName);

            byte[] firmware = File.ReadAllBytes(fi.FullName);

            return (firmware);
        }
        #endregion

		#region Networking
        /// <summary>
        /// Copies address, serial number and record id from the database row. Device communication
        /// waits for StartProcess.
        /// </summary>
        public TalsaTixBSSDDevice(DBDevice device) : base()
		{
            DBDevice = device;
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);

            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;

            EszkozRekordId = DBDevice.Id;
		    // Besides its role in CallCommand, this value is subtracted from a command's state
		    // each time the command fails.
		    MaxErrorCount = 3;

            // Setting the due times to now makes every used periodic step run on the first
            // MainProcess pass.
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

            IsConnected = true;
        }
        
        /// <summary>
        /// Sets up the connection session. The extended ID query comes first, because the serial
        /// number, software version and maximum log index it returns are used by every later step.
        /// When the serial is zero the device is disconnected and nothing else is initialised.
        /// </summary>
        public override void StartProcess()
        {   
            //Csatlakozáskor itt kérdezem le tehát a GyariSzám a kezdő érték!
            _repoTalsaTixBSSDNaplo = new TalsaTixBSSDNaploRepository(new RepositoryInfo(_dm));

            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;

            GyariSzam = _idPacket.GyariSzam;

            // On this path _deviceInformation, _dbCsatlakozas and _ap stay null, and EndProcess
            // checks for that.
            if (_idPacket.GyariSzam == 0)
            {
                Babilon.Szerver.Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
            }
            else
            {
                Babilon.Szerver.Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));

                _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

                // Only error types already present in the new list take over their IsGenerated
                // flag from the stored record.
                foreach (HibaItem HI in DBDevice.HibaItemList.DictHibaItem.Values)
                {
                    if (_hibaItemList.DictHibaItem.ContainsKey(HI.Tipus))
                        _hibaItemList[HI.Tipus].IsGenerated = HI.IsGenerated;
                }

                // _dbpwd wraps this object and is what every later push hands to the form.
                _deviceInformation = new DeviceInformation(DBDevice)
                {
                    Verzio = 2
                };

                _dbpwd = new DisplayBasePacketWithData((byte)0x02, EszkozRekordId, _deviceInformation);

                #region Utolsó Napló file

                // Reading continues right after the last stored file. For example, a last stored
                // Sorszam of 41 makes both counters 42.
                DBNaploFile3 utolsoNaplo = _repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)EszkozRekordId);
                _dtUtolsoNaploFile = utolsoNaplo.FileDatumIdo;

                _adatbazisFileSorszam = (uint)(utolsoNaplo.Sorszam + 1);
                _olvasasiFileSorszam = _adatbazisFileSorszam;

                #endregion
                #region Csatlakozás

                // Records the channel name and server time of this connection. EndProcess fills in
                // the disconnect time on the same object.
                _dbCsatlakozas = new DBCsatlakozas()
                {
                    IP = _pd.LowLevelLayer.Name,
                    DTCsatlakozas = DateTimeServer.Instance.DTNow
                };
                _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
                _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
                _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

                _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

                #endregion

                #region Parancsok

                // Only firmware update commands (code 0x0C) run here, before any status or
                // settings traffic. The other commands stay for _parancsElvegzoLogic.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                foreach (DBParancs parancs in _listCommands)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}",
                            parancs.Kod.ToString("X2"), parancs.Id));

                    if (parancs.Kod == 0x0C)
                    {
                        // The first parameter byte is the firmware version to download.
                        if (BootLoader(parancs.Parameterek[0]))
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);

                            //Csak akkor ha erre vonatkozott a parancs.
                            IsConnected = false;
                            // A successful download ends the session right away, because the
                            // device is switching to the new firmware.
                            _pd.Disconnect();
                            return;
                        }
                        else
                        {
                            // Same failure accounting as in _parancsElvegzoLogic. The state is
                            // lowered by MaxErrorCount, and the command is also deleted when its
                            // state is already below the configured limit.
                            if ((short)parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                            {
                                _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                                _repoParancs.ParancsTorles(parancs);
                            }
                            else
                                _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            // After a failed download the session waits one second and disconnects
                            // without reading status or settings.
                            System.Threading.Thread.Sleep(1000);
                            //Frissítés sikertelen volt.

                            //Csak akkor ha erre vonatkozott a parancs.
                            IsConnected = false;
                            _pd.Disconnect();
                            return;
                        }
                    }
                }
                #endregion
                #region Status

                // The status read here is also the first alert baseline, stamped with the current
                // time.
                _getStatusExtended(_statusExtendedPacket);

                _utolsoNaploStatus = new BaseLogPacket();
                _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
                _utolsoNaploStatus.ILog = _statusExtendedPacket.FullStatusPacket;

                // The ID reply can carry the id of a command the device has executed. Zero and
                // uint.MaxValue mean none. That command is marked done if its code is positive and
                // it is not done yet.
                if (_idExtendedPacket.ParancsTablaRekordId != 0 && _idExtendedPacket.ParancsTablaRekordId != uint.MaxValue)
                {
                    DBParancs parancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
                    if (parancs.Kod > 0 && parancs.Allapot < (short)DBParancsAllapot.Elvegezve)
                    {
                        _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);
                    }
                }

                // Reloaded so the command just marked done is not run again.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                #endregion

                // _ap is built from the live status, then its StatusBasePacket is refreshed from
                // the hex state saved by the previous EndProcess.
                _ap = new TalsaTixBSSDAllapotPacket(_statusExtendedPacket);
                _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
                _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

                String stText = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
                
                DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Adatbázisból kiolvasott állapot: {0}", stText));
                
                // With no saved state the live values are kept. A parse error is logged and the
                // live values are kept as well.
                if (!string.IsNullOrEmpty(stText))
                {
                    try
                    {
                        TalsaTixBSSDAllapotPacket tmpAP = new TalsaTixBSSDAllapotPacket();
                        tmpAP.FromBytes(Packets.GetByteArrayFromHexText(stText));

                        _ap.StatusBasePacket.Refresh(tmpAP.StatusBasePacket);
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                    }
                }
                ((_ap.StatusBasePacket as TalsaTixBSSDDisplayStatusBasePacket)).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
                
                _deviceInformation.AllapotPacket = _ap;

                #region Beállítások
                //Beállítások
                _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TalsaTixBSSDParameters;
                _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                _calcSettingsVariables();
                
                _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                _calcSettingsPCVariables();

                _dynSettingsPacket = _createDynSettingsPacketFromDb();
                _beallitasDinamikusVerzio = _repoBeallitasokDinamikus.BeallitasokDinamikusVerzioLekerdezes(EszkozRekordId);

                LogDebug(string.Format("Dinamikus beállítás packet: {0}", _dynSettingsPacket.ToJson()));
                LogDebug(string.Format("Dinamikus beállítás verzió: {0}", _beallitasDinamikusVerzio));
                
                #endregion

                // Fills the display part of _ap from the full status and marks the display as
                // changed before the first push.
                _refreshAllapotPacketFromStatusz();

                _form.AddDeviceInformation(_dbpwd);
            }
        }
        
		/// <summary>
		/// One pass of the device loop. Each step checks its own timer or flag, so most passes send
		/// nothing.
		/// </summary>
		public override void MainProcess()
		{
			try
			{
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

			    // Start tick of this pass, used by _ciklusIdoRefreshLogic to measure how long the
			    // pass took.
			    _tickcount = Environment.TickCount;

			    // Order matters. Commands run before the settings steps, the status query before
			    // the log reader that uses its WriteFileIndex, and the cycle time step last so it
			    // measures everything before it.
			    _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _parancsElvegzoLogic();
			    _beallitasLogic();
                _beallitasDinamikusLogic();
                _beallitasPCLogic();
			    _statusLogic();
                _oraFrissitoLogic();
                _naploOlvasoLogicWithFileId();
                _pingLogic();
                _ciklusIdoRefreshLogic();
			}
            catch (CommunicationException commEx)
            {
                this.LogException(commEx, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                System.Threading.Thread.Sleep(100);
            }
			catch (Exception ex)
			{
                this.LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));

                try
                {
                    // A failure to send the mail is logged and does not stop the loop.
                    Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                        , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex2)
                {
                    this.LogException(ex2, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
                System.Threading.Thread.Sleep(100);
            }
		}

		/// <summary>
		/// Runs when the session ends, also after a StartProcess that stopped early.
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
                // Saves the sent and received packet counters and the restart counter of the
                // device record.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();

                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                // State and error list are saved only after a completed StartProcess, so a partial
                // start does not overwrite what is stored.
                if (isStartProcessFinished)
                {
                    if (_ap != null)
                    {
                        // These bytes are stored as the state text that the next StartProcess
                        // parses back with GetByteArrayFromHexText.
                        byte[] apBytes = _ap.ToBytes();
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, apBytes);
                        
                        LogInformation(string.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(apBytes)));
                    }

                    DBDevice.HibaItemList = _hibaItemList;
                    TalsaTix.Xml.XmlExtendedDocument doc = DBDevice.SaveToXml();

                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, doc.OuterXml);
                }

                if (_deviceInformation != null)
                {
                    // A last push shows the disconnected state on the form.
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        /// <summary>
        /// Drops references to the session objects.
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
            _packetAsyncParamsVersion = null;
        }

        /// <summary>
        /// Handles packets the device sends without a request. Each one raises the received packet
        /// counter.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;

            if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX) // Index írás Aszinkron üzenet
            {
                PacketAsyncWriteIndex packetAsyncWriteIndex = new PacketAsyncWriteIndex();
                BasePacketWithData bpwd = new BasePacketWithData(packetAsyncWriteIndex);
                bpwd.FromBytes(rp.Packet);

                LogDebug(string.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}", packetAsyncWriteIndex.WriteIndex, _statusExtendedPacket.StatusPacket.WriteFileIndex));

                // The write index is only ever raised. A notification below the known index is
                // ignored, and a higher one makes the log reader fetch the new files on its next
                // pass.
                if (packetAsyncWriteIndex.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
                    _statusExtendedPacket.StatusPacket.WriteFileIndex = packetAsyncWriteIndex.WriteIndex;
            }
            else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO) // Paraméter verzió Aszinkron üzenet
            {
                PacketAsyncParamsVersion packetAsyncParmasVersion = new PacketAsyncParamsVersion();
                BasePacketWithData bpwd = new BasePacketWithData(packetAsyncParmasVersion);
                bpwd.FromBytes(rp.Packet);

                // Only stored here; the reply to the device is not sent from this handler.
                _packetAsyncParamsVersion = packetAsyncParmasVersion;
                
                _logError(string.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", packetAsyncParmasVersion.Verzio));
                
            }
        }
        #endregion
        #region Road to ECA OS 0.0.5.80+
        #region Küldött fogadott csomagok frissítés
        /// <summary>
        /// Writes both packet counters of the device record to the database.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }
        #endregion
        #region Device Information Refresh Logic
        /// <summary>
        /// Pushes the display record at most once per 10 ms, and only when some step has set
        /// _isDeviceInformationChanged, which coalesces many small changes into one push.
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
        #endregion
        #region Eszköz Frissítő logika

        /// <summary>
        /// Runs when the database record was flagged as changed. A deleted record or a changed
        /// serial number ends the session. In those cases the flag stays set, and in the other case
        /// it is cleared.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice eszkoz = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (eszkoz == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    _pd.Disconnect();
                }
                else if (eszkoz.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, eszkoz.GyariSzam));
                    IsConnected = false;
                    _pd.Disconnect();
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }

        #endregion
        #region Parancs elvégző logika

        /// <summary>
        /// Runs all pending commands once. The list is refetched only when the new-command flag is
        /// set, and it is cleared at the end, so a command is tried again only if the repository
        /// returns it on a later fetch.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }
            
            // A ping must succeed before any command is sent. If it fails the pass returns early
            // and the list is kept for the next pass.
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
            foreach (DBParancs parancs in _listCommands)
            {
                try
                {
                    LogDebug(string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}"
                        , parancs.Kod.ToString("X2"), parancs.Id));

                    // Code 0x0C downloads firmware and then disconnects. A failed download throws,
                    // so it goes through the same failure accounting as other commands.
                    if (parancs.Kod == 0x0C)
                    {
                        if (!BootLoader(parancs.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");

                        IsConnected = false;
                        _pd.Disconnect();
                    }
                    else if (parancs.Kod == 0x22)
                    {
                        // For code 0x22 only IsConnected is cleared. For 0x20 and 0x24 the channel
                        // is also disconnected, even when the command throws.
                        try
                        {
                            _gyariAllapot(_adatbazisFileSorszam, parancs);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == 0x20)
                    {
                        try
                        {
                            _reset(parancs);
                        }
                        finally
                        {
                            IsConnected = false;
                            _pd.Disconnect();
                        }
                    }
                    else if (parancs.Kod == 0x24)
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, parancs);
                        }
                        finally
                        {
                            IsConnected = false;
                            _pd.Disconnect();
                        }
                    }
                    else if (parancs.Kod == 0x01)
                    {
                        // Codes 0x01 and 0x05 only reset counters in the database and on the
                        // display; no packet goes to the device.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == 0x05)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == 0x48)
                    {
                        _sendDateTime(parancs);
                    }
                    else
                    {
                        // Codes below 0xFF are sent directly as the command byte, with the stored
                        // parameters as payload. Higher codes are mapped to a command byte for
                        // this device type.
                        if (parancs.Kod < 0xFF)
                        {
                            BasePacketWithDataArray bpwdArrayRet = new BasePacketWithDataArray();
                            bpwdArrayRet.Adatok = new byte[0];

                            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), bpwdArrayRet, Timeout, parancs);
                        }
                        else
                        {
                            byte commandByte = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);

                            BasePacketWithDataArray bpwdArrayRet = new BasePacketWithDataArray();
                            bpwdArrayRet.Adatok = new byte[0];

                            CallCommand(new BasePacketWithDataArray(commandByte, parancs.Parameterek), bpwdArrayRet, Timeout, parancs);
                        }
                    }

                    // A command counts as done when no exception was thrown, because the
                    // CallCommand results above are not checked. A non-empty reply is stored as
                    // well.
                    _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);

                    if (!string.IsNullOrEmpty(parancs.Valasz)) _repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The limit check uses the state read before this update. For example,
                        // with MaxErrorCount 3 a state of 5 becomes 2, and the command is also
                        // deleted if 5 is below ParancsAllapotHatar.
                        if (((short)parancs.Allapot) < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // Commands that failed stay in the database with their lowered state, but not in this
            // list.
            _listCommands.Clear();
        }
        #endregion
        #region Beállítás logika

        /// <summary>
        /// Every 5 seconds this reloads the database settings when their version changed, then
        /// syncs with the device. A device version of 65534 downloads the device settings into the
        /// database, and any other difference uploads the database settings. Because an upload
        /// writes the new version into the local status copy, it is repeated only after a later
        /// status reply reports a different version.
        /// </summary>
        private void _beallitasLogic()
        {
            // Megvizsgálom, hogy volt e olyan esemény, hogy az új beállítás képzéséhez hozzá kell nyúlni.
            // Erre azért van szükség, mert a távoli változás esetén is be kell lépnie az új beállításnak a beállítási blokkba!
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    LogDebug(string.Format("Van új beállítás"));
                    ushort bVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    
                    if (bVerzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = bVerzio; 
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TalsaTixBSSDParameters; 
                        _calcSettingsVariables();
                    }

                    IsUjBeallitas = false;
                }

                // a paraméter verzió 65534 --> az eszköz a paraméterek letöltését kéri
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 65534)
                {
                    _getSettingsAll();
                }
                else if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                {
                    LogInformation(string.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
                    _setSettingsAll(_settingsPacket);
                }

                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Only logs the current settings as XML.
        /// </summary>
        private void _calcSettingsVariables()
        {
            LogInformation(string.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
        }
        #endregion
        #region BEALLITAS
        /// <summary>
        /// Reads the settings from the device, stores them, then reads the stored version back and
        /// sends it to the device. The version is copied into the local status so the next pass
        /// sees no difference.
        /// </summary>
        private void _getSettingsAll()
        {
            //Eszköz paraméterek lekérdezése
            _getSettings(_settingsPacket);

            //Adatbázisba mentés
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);

            LogInformation(string.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));

            //a beálíltások verzióját beállítjuk a Statusparancsba!
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }
        /// <summary>
        /// Paraméterek küldése
        /// </summary>
        private void _setSettingsAll(TalsaTixBSSDParameters p, DBParancs parancs = null)
        {
            // Stamps the current database version into the packet before sending. The local status
            // version is updated whether or not the device accepted it.
            _settingsPacket = p;

            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);

            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        #endregion
        #region Beállítás verzió aszinkron válaszá + Dyn beállítás verzió

        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    CallCommand(new BasePacket(Command.PARAMETER_VALASZ),
                    new BasePacket(), Timeout);

                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_asyncParameterVerzioValaszLogic", string.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));

                throw ex;
            }
        }
        #endregion
        #region Cascading Parameters Logic
        /// <summary>
        /// Every 5 seconds this reloads the PC-side settings when flagged, which changes the
        /// periods of the status, clock and ping steps. Errors are only logged.
        /// </summary>
        private void _beallitasPCLogic()
        {
            try
            {
                if (_dtBeallitasPCLogic < DateTime.Now)
                {
                    if (IsUjBeallitasPC)
                    {
                        LogDebug(string.Format("Van új PC beállítás"));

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
        /// All three periods are in seconds, because the steps add them with AddSeconds. Zero
        /// switches the matching step off.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _datumIdoPontositasPeriodusIdo = _settingsPacketPC.DatumIdoPontositasPeriodusIdo;
            _pingLogicPeriodusIdo = _settingsPacketPC.PingLogicPeriodusIdo;
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
        }
        #endregion
        #region Dinamikus beállítások
        /// <summary>
        /// Same sync pattern as _beallitasLogic, applied to the dynamic settings and the DyndataVer
        /// field of the status.
        /// </summary>
        private void _beallitasDinamikusLogic()
        {
            // Megvizsgálom, hogy volt e olyan esemény, hogy az új beállítás képzéséhez hozzá kell nyúlni.
            // Erre azért van szükség, mert a távoli változás esetén is be kell lépnie az új beállításnak a beállítási blokkba!
            if (_dtBeallitasDinamikusLogic < DateTime.Now)
            {
                if (IsUjDinamikusBeallitas)
                {
                    LogDebug(string.Format("Van új dinamikus beállítás"));
                    ushort bDinVerzio = _repoBeallitasokDinamikus.BeallitasokDinamikusVerzioLekerdezes(EszkozRekordId);

                    if (bDinVerzio != _beallitasDinamikusVerzio)
                    {
                        _beallitasDinamikusVerzio = bDinVerzio;
                        _dynSettingsPacket = _createDynSettingsPacketFromDb();
                    }

                    IsUjDinamikusBeallitas = false;
                }

                // a paraméter verzió 65534 --> az eszköz a paraméterek letöltését kéri
                if (_statusExtendedPacket.StatusPacket.DyndataVer == 65534)
                {
                    _getDynSettingsAll();
                }
                else if (_statusExtendedPacket.StatusPacket.DyndataVer != _beallitasDinamikusVerzio)
                {
                    LogInformation(string.Format("Dinamikus Paraméterek: {0}; ", _dynSettingsPacket.ToJson()));
                    _setDynSettingsAll(_dynSettingsPacket);
                }

                _dtBeallitasDinamikusLogic = DateTime.Now.AddSeconds(5);
            }
        }
        /// <summary>
        /// Builds the dynamic settings packet from the record whose name is DATA in any letter
        /// case. Its value is JSON of the visual model. A missing record or bad JSON leaves a
        /// default packet, and a bad record is also logged.
        /// </summary>
        private TEE_Data_CS150 _createDynSettingsPacketFromDb()
        {
            TEE_Data_CS150 dynSettingsPacket = new TEE_Data_CS150();

            List<DBBeallitasDinamikus> dbBeallitasDinamikusLista = 
                _repoBeallitasokDinamikus.Lekerdezes(DBDevice.Id);

            DBBeallitasDinamikus dbBeallitasDinamikus = dbBeallitasDinamikusLista.Find(a => a.Nev.ToUpper() == "DATA");

            if (dbBeallitasDinamikus != null)
            {
                try
                {
                    LogDebug(string.Format("Dinamikus beállítás felépítése rekordból: {0}", dbBeallitasDinamikus.ToStringAll()));
                    TEE_Data_CS150_Visual visual = JsonConvert.DeserializeObject<TEE_Data_CS150_Visual>(dbBeallitasDinamikus.Ertek);
                    LogDebug(string.Format("Dinamikus beállítás modell: {0}", visual.ToJson()));

                    dynSettingsPacket.Update(visual);
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "dinamikus beállítások deszerializálása");
                }
            }

            return dynSettingsPacket;
        }
        /// <summary>
        /// Inverse of _createDynSettingsPacketFromDb. It stores the current packet as JSON of the
        /// visual model in a record named DATA for this device.
        /// </summary>
        private DBBeallitasDinamikus _createDbBeallitasDinamikusFromPacket()
        {
            DBBeallitasDinamikus dbBeallitasDinamikus = new DBBeallitasDinamikus();
            dbBeallitasDinamikus.EszkozId = (int)DBDevice.Id;
            dbBeallitasDinamikus.Nev = "DATA";

            TEE_Data_CS150_Visual visual = new TEE_Data_CS150_Visual();
            visual.Update(_dynSettingsPacket);

            dbBeallitasDinamikus.Ertek = visual.ToJson();

            LogInformation(string.Format("DBBeallitasDinamikus: {0}; ", dbBeallitasDinamikus.ToStringAll()));

            return dbBeallitasDinamikus;
        }
        // dyn beállítások 
        private void _getDynSettingsAll()
        {
            //dyn beállítás paraméterek lekérdezése
            _getDynSettings(_dynSettingsPacket);

            //Adatbázisba mentés
            DBBeallitasDinamikus dbBeallitasDinamikus = _createDbBeallitasDinamikusFromPacket();
            // After saving, the stored version is read back and sent to the device, like in
            // _getSettingsAll.
            _repoBeallitasokDinamikus.AddOrUpdate(dbBeallitasDinamikus);

            LogInformation(string.Format("Dinamikus Paraméterek: {0}; ", _dynSettingsPacket.ToJson()));

            //a beálíltások verzióját beállítjuk a Statusparancsba!
            _beallitasDinamikusVerzio = _repoBeallitasokDinamikus.BeallitasokDinamikusVerzioLekerdezes(EszkozRekordId);
            _setDynSettingsVersion(_beallitasDinamikusVerzio);
            _statusExtendedPacket.StatusPacket.DyndataVer = _beallitasDinamikusVerzio;
        }
        /// <summary>
        /// Dinamikus paraméterek beállítása
        /// </summary>
        private void _setDynSettingsAll(TEE_Data_CS150 p, DBParancs parancs = null)
        {
            // Stamps the database version into the packet, sends it, and updates the local
            // DyndataVer whether or not the device accepted it.
            _dynSettingsPacket = p;

            _dynSettingsPacket.Version = _beallitasDinamikusVerzio;
            _setDynSettings(_dynSettingsPacket, parancs);

            _statusExtendedPacket.StatusPacket.DyndataVer = _beallitasDinamikusVerzio;
        }
        #endregion
        
        #region Status Logic

        /// <summary>
        /// Queries the full status at the period from the PC settings and refreshes the display
        /// from it. A period of 0 disables the query, and failures are only logged.
        /// </summary>
        private void _statusLogic()
        {
            try
            {// akkor kérdezek le ha nem 0 a status lekérdezés ideje
                if (_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
                {
                    _getStatusExtended(_statusExtendedPacket);
                    _refreshAllapotPacketFromStatusz();

                    _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_oraFrissitoLogic", "");
            }
        }
        
        #endregion
        #region Ora frissito logika

        /// <summary>
        /// Sends the server time at the configured period (600 seconds by default). The due time
        /// moves on only after a send that does not throw.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            try
            {
                // nem kérdezem le a 0 időt
                if (_datumIdoPontositasPeriodusIdo > 0 && _dtOraFrissitoLogic < DateTime.Now)
                {
                    _sendDateTime();

                    _dtOraFrissitoLogic = DateTime.Now.AddSeconds(_datumIdoPontositasPeriodusIdo);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_oraFrissitoLogic", "");
            }
        }

        #endregion
        #region Ping Logic

        /// <summary>
        /// Pings at the configured period. A communication error ends the session, and other errors
        /// are only logged. The next due time is set in every case.
        /// </summary>
        private void _pingLogic()
        {
            // 0 értéknél nem pingelünk
            if (_pingLogicPeriodusIdo > 0 && _dtPingLogic < DateTime.Now)
            {
                try
                {
                    _ping();
                }
                catch (CommunicationException cex)
                {
                    cex.ToString();
                    IsConnected = false;
                    _pd.Disconnect();
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_pingLogic", "");
                }

                _dtPingLogic = DateTime.Now.AddSeconds(_pingLogicPeriodusIdo);
            }
        }

        #endregion

        #region Napló olvasó logika

        /// <summary>
        /// Reads at most one log file per pass, while the read counter is behind the device write
        /// index. A good file is stored with all its entries, and the counter moves on. A
        /// device-reported or detected error stores a placeholder file marked with a damage code
        /// and skips that number. Database and communication errors leave the counter unchanged and
        /// are rethrown, so the same file is requested again on a later pass.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                byte[] adat = new byte[0];
                LogFileWithFileId LFWFI = new LogFileWithFileId();

                try
                {
                    try
                    {

                        LogReadResponseWithFileId logReadResponseWithFileId = _getLogFileWithFileId(_olvasasiFileSorszam);

                        #region Aszinkron index váltás
                        // The reply carries the current write index, so queued asynchronous write
                        // index packets are dropped and the index is taken from the reply.
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = logReadResponseWithFileId.WriteIndex;
                        #endregion
                        #region Fájl értelmezés

                        if (logReadResponseWithFileId.Error == 0)
                        {
                            LFWFI.FromBytes(logReadResponseWithFileId.FileAdat);
                            adat = LFWFI.Adat;

                            // Log File Serülés miatt

                            if (LFWFI.Serult == 2)
                                throw new LogException(2, LogError.GetLogErrorString(2));

                            if (!(LFWFI.LogFileHeader.FileIndex == _olvasasiFileSorszam))
                                throw new LogException(3, LogError.GetLogErrorString(3));
                        #endregion
                        #region Adatbázisba
                        // Storing comes before the counters move, so a failed write repeats the
                        // same file next time.
                        _naploFileAdatbazisbaIrasa(LFWFI);

                        if (LFWFI.LogFileHeader.DTDatumIdo > _dtUtolsoNaploFile)
                            _dtUtolsoNaploFile = LFWFI.LogFileHeader.DTDatumIdo;

                        _olvasasiFileSorszam += (uint)1;
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        #endregion
                        #region Napló nyomonkövetés
                        _naploFileAction(LFWFI);
                        #endregion
                    }
                        #region hibaágak
                        else
                        {
                            adat = logReadResponseWithFileId.FileAdat;
                            // Maps the device error code to a damage code for the placeholder
                            // record: 1→8, 2→9, 3→10, 4→11, 5→12, 6→15, 7→13, anything else 254.
                            switch (logReadResponseWithFileId.Error)
                            {
                                case 1:
                                    LFWFI.Serult = 8; //Nincs több napló a memóriában (elért a felolvasás az aktuális id-jéig)
                                    break;
                                case 2:
                                    LFWFI.Serult = 9; // Nem létezik a kért id-jú napló
                                    break;
                                case 3:
                                    LFWFI.Serult = 10; //-a nem várt id-jú file jön
                                    break;
                                case 4:
                                    LFWFI.Serult = 11; //- az eszköz felé kezdeményezett logfile lekérés alatt az eszköz szoftververziója megváltozott
                                    break;
                                case 5:
                                    LFWFI.Serult = 12; //- Nem létező file-ra fájl lekérdezés
                                    break;
                                case 6:
                                    LFWFI.Serult = 15; // Hibás paraméter
                                    break;
                                case 7:
                                    LFWFI.Serult = 13; //Nincs több napló a memóriába (elért a felolvasás az aktuális id-jéig
                                    break;
                                default:
                                    LFWFI.Serult = 254; //Egyéb?
                                    break;
                            }

                            throw new LogException(LFWFI.Serult, LogError.GetLogErrorString(LFWFI.Serult));
                        }
                        #endregion
                    }
                    catch (PacketException)
                    {
                        // An oversized packet is recorded as damage code 4.
                        throw new LogException(4, LogError.GetLogErrorString(4));//-az eszköz által küldött packet túl nagy (routernek küldve soha nem fordul elő)
                    }
                }
                catch (LogException loge)
                {
                    #region Hiba esetén a file beírása serülten!
                    this.LogException(loge, "_naploOlvasoLogicWithFileId", string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));

                    // The placeholder keeps whatever raw data arrived and is stamped with the
                    // current server time instead of a device time.
                    LogFileWithFileId LFserult = new LogFileWithFileId() { Serult = loge.Serult };
                    LFserult.Adat = adat;

                    LFserult.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    LFserult.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    LFserult.LogFileHeader.DTDatumIdo = LFserult.LogFileHeader.DateTime.ToDateTime();

                    // The counter moves on before the database write. If that write fails, the
                    // session is disconnected and the next StartProcess takes the counter from the
                    // last stored file.
                    _olvasasiFileSorszam += 1;

                    try
                    {
                        _dm.DBPort.BeginTransaction(true);

                        DBNaploFile3 nf = new DBNaploFile3(
                                        (int)EszkozRekordId,
                                        (long)LFserult.LogFileHeader.FileIndex,
                                        LFserult.LogFileHeader.ReadFileIndex,
                                        (short)LFserult.LogFileHeader.LogFileCount,
                                        (int)LFserult.LogFileHeader.LogFileLength,
                                        (short)LFserult.LogFileHeader.SzoftverVerzio,
                                        (short)LFserult.CRC[0],
                                        (short)LFserult.CRC[1],
                                        LFserult.LogFileHeader.DTDatumIdo,
                                        LFserult.Serult,
                                        _statusExtendedPacket.StatusPacket.WriteFileIndex,
                                        LFserult.Adat);

                        _repoNaplo.NaploFileRegisztracio(nf);
                        _dm.DBPort.Commit();
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        #region Statusz lekérdezése

                        // A fresh status gives the current write index for the jump below.
                        _getStatusExtended(_statusExtendedPacket);

                        #endregion

                        #region Ha hibás a file
                        //Ha hibás a file akkor az olvasási sorszámot a még elérhető legrégebbi indexre állítom
                        if (loge.Serult == (byte)8 || 
                            loge.Serult == (byte)13 ||
                            loge.Serult == (byte)10)
                        {
                            // For codes 8, 13 and 10, reading jumps to the oldest index the device
                            // can still hold, if that is ahead. For example, WriteFileIndex 1500,
                            // MaxNaploIndex 1000 and read counter 300 move the counter to 500, and
                            // the skipped numbers get no records.
                            if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex &&
                                (_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex) > _olvasasiFileSorszam)
                                _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;

                            LogInformation(string.Format("OlvasásiFileSorszám átállítása {0}-re", _olvasasiFileSorszam));
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        _dm.DBPort.Rollback();
                        this.LogException(ex, "_naploOlvasoLogic", string.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));

                        // exception-el leállítom a főciklust
                        IsConnected = false;
                        _pd.Disconnect();
                    }
                    #endregion

                    #region Email
                    try
                    {
                        // Every damaged file also triggers a mail. A mail failure is only logged.
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                            , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, loge.ToString()));
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    #endregion
                }
                catch (DBException dbe)
                {
                    this.LogException(dbe, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    #region Email
                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                            , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, dbe.ToString()));
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    #endregion

                    throw dbe;
                }
                catch (CommunicationException coe)
                {
                    // Communication errors are rethrown without a mail; MainProcess logs them
                    // again.
                    this.LogException(coe, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    throw coe;
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));

                    #region Email

                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                            , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception ex2)
                    {
                        this.LogException(ex2, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    #endregion

                    throw ex;
                }
                finally
                {
                    // Runs on every outcome so the display always shows the current backlog.
                    _setSzinkronizalatlanNaplokSzama();
                }
            }
        }

        /// <summary>
        /// Stores one log file and all its entries in a single transaction. On any error the
        /// transaction is rolled back and the exception rethrown, so nothing of the file stays
        /// half-written and the reader retries it.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId lf)
        {
            try
            {
                DBNaploFile3 nf = new DBNaploFile3(
                                        (int)EszkozRekordId,
                                        (long)lf.LogFileHeader.FileIndex,
                                        lf.LogFileHeader.ReadFileIndex,
                                        (short)lf.LogFileHeader.LogFileCount,
                                        (int)lf.LogFileHeader.LogFileLength,
                                        (short)lf.LogFileHeader.SzoftverVerzio,
                                        (short)lf.CRC[0],
                                        (short)lf.CRC[1],
                                        lf.LogFileHeader.DTDatumIdo,
                                        lf.Serult,
                                        _statusExtendedPacket.StatusPacket.WriteFileIndex,
                                        lf.Adat);

                // Unpacks the raw file data into BaseLogArray, which the loop below walks.
                LogFileWithFileId.FileAdatKibontasWithFileId(lf);

                _dm.BeginTransaction(true);

                _repoNaplo.NaploFileRegisztracio(nf);
                
                foreach (BaseLogPacket blp in lf.BaseLogArray)
                {
                    _naploRegisztracio(lf.LogFileHeader.SzoftverVerzio, blp);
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
        /// Stores one log entry and returns the id of the record created for it, or 0 for entry
        /// types not stored here. Full status entries also drive alerts, and type 6 entries also
        /// create a settings change record.
        /// </summary>
        private uint _naploRegisztracio(byte szoftverVerzio, BaseLogPacket blp)
        {
            uint retVal = 0;

            // Alerts are raised only for entries newer than the baseline, so files read out of
            // time order do not raise them again.
            if (blp.ILog is TalsaTixBSSDFullStatusPacket)
            {
                TalsaTixBSSDDBNaploRekord rekord = new TalsaTixBSSDDBNaploRekord(blp);
                _repoTalsaTixBSSDNaplo.NaploRegisztracio(EszkozRekordId, rekord);

                retVal = rekord.Id;
                //Az alertek generálása
                if (blp.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                {
                    TalsaTixBSSDFullStatusPacket oldal = (_utolsoNaploStatus.ILog as TalsaTixBSSDFullStatusPacket);
#pragma warning disable CS0618 // Type or member is obsolete
                    TalsaTixBSSDFullStatusPacket ujal = (blp.ILog as TalsaTixBSSDFullStatusPacket);
#pragma warning restore CS0618 // Type or member is obsolete
                    #region alerts
                    // Each alert fires on a rising edge: the bit must be 0 in the baseline and 1
                    // in this entry, and its PC setting must be on. Shift binds tighter than &, so
                    // x >> 1 & 0x01 tests bit 1. For example, an old AlertInput of 0x0001 and a
                    // new 0x0003 register only notification 792, if IsInputAlert2 is on.
                    if (ujal.AlertDoor > oldal.AlertDoor && _settingsPacketPC.IsDoorAlert) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 827, blp.DTDatumIdo, "", "");

                    if (ujal.AlertPing > oldal.AlertPing && _settingsPacketPC.IsPingAlert) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 828, blp.DTDatumIdo, "", "");

                    if (ujal.AlertChargeError > oldal.AlertChargeError && _settingsPacketPC.IsChargeErrorAlert) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 829, blp.DTDatumIdo, "", "");

                    if (ujal.AlertPowerError > oldal.AlertPowerError && _settingsPacketPC.IsPowerErrorAlert) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 830, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertShtHum & 0x01) > (oldal.AlertShtHum & 0x01) && _settingsPacketPC.IsShtHumAlert1) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 823, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertShtHum >> 1 & 0x01) > (oldal.AlertShtHum >> 1 & 0x01) && _settingsPacketPC.IsShtHumAlert2) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 824, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertShtTemp & 0x01) > (oldal.AlertShtTemp & 0x01) && _settingsPacketPC.IsShtTempAlert1) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 825, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertShtTemp >> 1 & 0x01) > (oldal.AlertShtTemp >> 1 & 0x01) && _settingsPacketPC.IsShtTempAlert2) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 826, blp.DTDatumIdo, "", "");


                    // The 16 input bits map in order to notification ids 791 to 806.
                    if ((ujal.AlertInput & 0x0001) > (oldal.AlertInput & 0x0001) && _settingsPacketPC.IsInputAlert1) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 791, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 1 & 0x0001) > (oldal.AlertInput >> 1 & 0x0001) && _settingsPacketPC.IsInputAlert2) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 792, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 2 & 0x0001) > (oldal.AlertInput >> 2 & 0x0001) && _settingsPacketPC.IsInputAlert3) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 793, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 3 & 0x0001) > (oldal.AlertInput >> 3 & 0x0001) && _settingsPacketPC.IsInputAlert4) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 794, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 4 & 0x0001) > (oldal.AlertInput >> 4 & 0x0001) && _settingsPacketPC.IsInputAlert5) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 795, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 5 & 0x0001) > (oldal.AlertInput >> 5 & 0x0001) && _settingsPacketPC.IsInputAlert6) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 796, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 6 & 0x0001) > (oldal.AlertInput >> 6 & 0x0001) && _settingsPacketPC.IsInputAlert7) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 797, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 7 & 0x0001) > (oldal.AlertInput >> 7 & 0x0001) && _settingsPacketPC.IsInputAlert8) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 798, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 8 & 0x0001) > (oldal.AlertInput >> 8 & 0x0001) && _settingsPacketPC.IsInputAlert9) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 799, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 9 & 0x0001) > (oldal.AlertInput >> 9 & 0x0001) && _settingsPacketPC.IsInputAlert10) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 800, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 10 & 0x0001) > (oldal.AlertInput >> 10 & 0x0001) && _settingsPacketPC.IsInputAlert11) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 801, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 11 & 0x0001) > (oldal.AlertInput >> 11 & 0x0001) && _settingsPacketPC.IsInputAlert12) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 802, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 12 & 0x0001) > (oldal.AlertInput >> 12 & 0x0001) && _settingsPacketPC.IsInputAlert13) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 803, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 13 & 0x0001) > (oldal.AlertInput >> 13 & 0x0001) && _settingsPacketPC.IsInputAlert14) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 804, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 14 & 0x0001) > (oldal.AlertInput >> 14 & 0x0001) && _settingsPacketPC.IsInputAlert15) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 805, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertInput >> 15 & 0x0001) > (oldal.AlertInput >> 15 & 0x0001) && _settingsPacketPC.IsInputAlert16) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 806, blp.DTDatumIdo, "", "");


                    // The 16 DsTemp bits map in order to notification ids 807 to 822.
                    if ((ujal.AlertDsTemp & 0x0001) > (oldal.AlertDsTemp & 0x0001) && _settingsPacketPC.IsDsTempAlert1) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 807, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 1 & 0x0001) > (oldal.AlertDsTemp >> 1 & 0x0001) && _settingsPacketPC.IsDsTempAlert2) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 808, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 2 & 0x0001) > (oldal.AlertDsTemp >> 2 & 0x0001) && _settingsPacketPC.IsDsTempAlert3) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 809, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 3 & 0x0001) > (oldal.AlertDsTemp >> 3 & 0x0001) && _settingsPacketPC.IsDsTempAlert4) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 810, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 4 & 0x0001) > (oldal.AlertDsTemp >> 4 & 0x0001) && _settingsPacketPC.IsDsTempAlert5) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 811, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 5 & 0x0001) > (oldal.AlertDsTemp >> 5 & 0x0001) && _settingsPacketPC.IsDsTempAlert6) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 812, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 6 & 0x0001) > (oldal.AlertDsTemp >> 6 & 0x0001) && _settingsPacketPC.IsDsTempAlert7) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 813, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 7 & 0x0001) > (oldal.AlertDsTemp >> 7 & 0x0001) && _settingsPacketPC.IsDsTempAlert8) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 814, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 8 & 0x0001) > (oldal.AlertDsTemp >> 8 & 0x0001) && _settingsPacketPC.IsDsTempAlert9) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 815, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 9 & 0x0001) > (oldal.AlertDsTemp >> 9 & 0x0001) && _settingsPacketPC.IsDsTempAlert10) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 816, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 10 & 0x0001) > (oldal.AlertDsTemp >> 10 & 0x0001) && _settingsPacketPC.IsDsTempAlert11) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 817, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 11 & 0x0001) > (oldal.AlertDsTemp >> 11 & 0x0001) && _settingsPacketPC.IsDsTempAlert12) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 818, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 12 & 0x0001) > (oldal.AlertDsTemp >> 12 & 0x0001) && _settingsPacketPC.IsDsTempAlert13) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 819, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 13 & 0x0001) > (oldal.AlertDsTemp >> 13 & 0x0001) && _settingsPacketPC.IsDsTempAlert14) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 820, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 14 & 0x0001) > (oldal.AlertDsTemp >> 14 & 0x0001) && _settingsPacketPC.IsDsTempAlert15) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 821, blp.DTDatumIdo, "", "");

                    if ((ujal.AlertDsTemp >> 15 & 0x0001) > (oldal.AlertDsTemp >> 15 & 0x0001) && _settingsPacketPC.IsDsTempAlert16) _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 822, blp.DTDatumIdo, "", "");
                    #endregion

                    // The entry becomes the new baseline only when it was newer, even if no alert
                    // fired.
                    _utolsoNaploStatus = blp;
                }
            }
            else if (blp.ILog is ISpecPacket)
            {
                // Special entries are stored with the log type mapped for this device type.
                DBNaploRekordSpec rekord = new DBNaploRekordSpec(blp.DTDatumIdo, LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, blp.LogTipus), blp.ILog as ISpecPacket);
                _repoTalsaTixBSSDNaplo.NaploSpecRegisztracio(EszkozRekordId, rekord);
                
                retVal = rekord.Id;
            }

            #region BeallitasValtozas tábla!!!

            if (blp.LogTipus == 6)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                        DebugPacket dp = (blp.ILog as DebugPacket);
#pragma warning restore CS0618 // Type or member is obsolete
                        // The first two message bytes, in machine byte order, give the settings
                        // version recorded for this change.
                        ushort Verzio = System.BitConverter.ToUInt16(dp.Uzenet, 0);

                BeallitasValtozasRepository bvr = new BeallitasValtozasRepository(new RepositoryInfo(_dm));

                DBBeallitasValtozas dv = new DBBeallitasValtozas();
                dv.EszkozId = EszkozRekordId;
                dv.EsemenyDatumIdo = blp.DTDatumIdo;
                dv.BeallitasVerzio = Verzio;
                dv.AdatString = dp.UzenetString;

                bvr.BeallitasValtozasRegisztracio(dv);
            }
            
            #endregion
            return (retVal);
        }

        /// <summary>
        /// Raises the restart counter on the display once for each entry of type 1 in the file.
        /// Errors are only logged.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile)
        {
            try
            {
                foreach (BaseLogPacket blp in logFile.BaseLogArray)
                {
                    switch (blp.LogTipus)
                    {
                        case 1:
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                            break;
                    }
                }

#pragma warning disable CS0618 // Type or member is obsolete
                        //Legutolsó biztos statusza
                        TalsaTixBSSDFullStatusPacket full = (_utolsoNaploStatus.ILog as TalsaTixBSSDFullStatusPacket);
#pragma warning restore CS0618 // Type or member is obsolete

            }
            catch (Exception ex)
            {
                this.LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        #endregion

        /// <summary>
        /// Every 10 seconds stores the milliseconds elapsed since the start of the current
        /// MainProcess pass. The cast to ushort wraps values above 65535.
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
        #region Logging

        /// <summary>
        /// Backlog shown on the display is the write index minus the read index, floored at 0. For
        /// example, write 120 and read 100 gives 20.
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
        /// Stamps the state packet with server time, copies the full status into its display part,
        /// and flags the display for the next push.
        /// </summary>
        private void _refreshAllapotPacketFromStatusz()
        {
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;            
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
           
            (_ap.StatusBasePacket as TalsaTixBSSDDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.FullStatusPacket);
            
            _isDeviceInformationChanged = true;
        }
        #endregion

        #region Commands
        #region Eszköz parancsok

        #region New Commands

        /// <summary>
        /// Requests one log file by number, sent as four bytes in machine byte order. The reply
        /// fills the returned object; the CallCommand result is not checked here.
        /// </summary>
        private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information,
                string.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));

            LogReadResponseWithFileId lr = new LogReadResponseWithFileId();
            BasePacketWithData bpd = new BasePacketWithData(lr);

            CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), bpd, Timeout);

            return (lr);
        }

        /// <summary>
        /// Fills the given packet in place from the device reply.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese."));

            BasePacket bpd = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData bpwdRet = new BasePacketWithData(settingsPacket);

            return (CallCommand(bpd, bpwdRet, Timeout));
        }

        /// <summary>
        /// Eszköz beállítások beküldése:::
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz beállítások kuldese.");

            BasePacketWithData bpd = new BasePacketWithData(settings);
            bpd.Address = DeviceAddress;
            bpd.Command = Command.SET_SETTINGS_ALL;

            BasePacket bpdRet = new BasePacket();

            return (CallCommand(bpd, bpdRet, Timeout, parancs));
        }

        /// <summary>
        /// Payload is sub-code 0x0E followed by the port as two bytes. The port is cut to 16 bits,
        /// so 70000 is sent as 4464.
        /// </summary>
        public bool _setPortSetting(int port)
        {

            DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz port beállításának küldése. port: {0}", port);

            byte bCommand = 0x0E;
            byte[] ba = System.BitConverter.GetBytes((ushort)port);

            BasePacketWithDataArray bpwd = new BasePacketWithDataArray();
            bpwd.Adatok = new byte[] { bCommand, ba[0], ba[1] };
            bpwd.Command = Command.SET_SETTING;

            BasePacket bpRet = new BasePacket();

            return (CallCommand(bpwd, bpRet, Timeout));
        }

        /// <summary>
        /// Payload is sub-code 0x00 followed by the 16-bit version in machine byte order.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            byte[] data = new byte[3];
            data[0] = 0x00;
            byte[] verzioByte = System.BitConverter.GetBytes(verzio);
            data[1] = verzioByte[0];
            data[2] = verzioByte[1];

            BasePacketWithDataArray settingSet = new BasePacketWithDataArray(
                Command.SET_SETTING,
                data);

            CallCommand(settingSet, new BasePacket(), Timeout);
        }

        // dynamikus parancsok
        private bool _getDynSettings(TEE_Data_CS150 dynSettings)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz dinamikus beállítások lekerdezese."));

            // Dynamic settings use fixed command bytes: 0x66 to read, 0x64 to write and 0x60 to
            // set the version.
            BasePacket bpd = new BasePacket((byte)0x66);
            BasePacketWithData bpwdRet = new BasePacketWithData(dynSettings);

            return (CallCommand(bpd, bpwdRet, Timeout));
        }

        public bool _setDynSettings(TEE_Data_CS150 dynSettings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz dinamikus beállítások kuldese.");

            BasePacketWithData bpd = new BasePacketWithData(dynSettings);
            bpd.Address = DeviceAddress;
            bpd.Command = 0x64;

            BasePacket bpdRet = new BasePacket();

            return CallCommand(bpd, bpdRet, Timeout, parancs);
        }

        private void _setDynSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszkoz dinamikus beállítás verzió beállítása. Verzio: {0}", verzio));

            byte[] data = new byte[3];
            data[0] = 0x00;
            byte[] verzioByte = System.BitConverter.GetBytes(verzio);
            data[1] = verzioByte[0];
            data[2] = verzioByte[1];

            BasePacketWithDataArray settingSet = new BasePacketWithDataArray(
                (byte)0x60,
                data);

            CallCommand(settingSet, new BasePacket(), Timeout);
        }

        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Ora pontosito."));

            PacketOraPontositoSzerver opsp = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData bpwd = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, opsp);

            // MaxErrorCount is zero only while the time is sent, and the finally block restores it
            // even if CallCommand throws.
            int errorCountTemp = MaxErrorCount;

            try
            {
                MaxErrorCount = 0;

                CallCommand(bpwd, new BasePacket(), Timeout, parancs);
            }
            finally
            {
                MaxErrorCount = errorCountTemp;
            }
        }

        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése."));

            BasePacketWithData id = new BasePacketWithData(idExtendedPacket);

            return (CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), id, Timeout));
        }

        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData bp = new BasePacketWithData(statusPacket);

            return (CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 0x45 }), bp, Timeout));
        }

        private void _reset(DBParancs parancs)
        {
            // The command record id goes to the device inside the reset packet.
            BasePacketWithData bpd = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket bp = new BasePacket();
            CallCommand(bpd, bp, Timeout, parancs);
        }

        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            // Sends the command record id and the next expected log file number with the command.
            PacketGyariAllapotWithFileId piw = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);

            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecordId: {0}, file sorszám: {1}", piw.RecordId, piw.FileIndex));

            BasePacketWithData bpd = new BasePacketWithData(Command.GYARI_ALLAPOT, piw);

            BasePacket bp = new BasePacket();

            return (CallCommand(bpd, bp, Timeout,parancs));
        }

        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            // The settings version is set to zero before the command is sent. The command itself
            // gets a 15-second timeout.
            _setSettingsVersion(0x0000);

            PacketInicWithFileId piw = new PacketInicWithFileId(fileSorszam, parancs.Id);

            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));

            BasePacketWithData bpd = new BasePacketWithData(Command.INICIALIZALAS,DeviceAddress, piw);

            CallCommand(bpd, new BasePacket(), 15000, parancs);
        }

        private bool _ping()
        {
            // Sends one fixed byte and expects a one-byte reply; the result tells whether the
            // device answered.
            BasePacketWithDataArray bp = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
            BasePacketWithDataArray bpArray = new BasePacketWithDataArray();
            bpArray.Adatok = new byte[1];

            return (CallCommand(bp, bpArray, Timeout));
        }

        #endregion
        #endregion
        #endregion
    }
}
