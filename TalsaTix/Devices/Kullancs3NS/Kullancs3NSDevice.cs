/*
 * Runs one server-side session with a connected device. StartProcess reads the device's extended
 * ID and registers the connection, runs any pending firmware update, then loads status, stored
 * state and settings. MainProcess then runs a fixed sequence of timer- or flag-driven steps on
 * each pass: display refresh, record check, settings sync, queued commands, clock sync, log file
 * reading and ping. Log files are fetched one sequence number at a time, stored in a database
 * transaction, and used to keep an odometer from GPS positions. Much of the shared state (_ap,
 * _statusExtendedPacket, _deviceInformation, the sequence counters) is created in StartProcess, so
 * it must finish before MainProcess or EndProcess can do their full work.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Database;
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

namespace TalsaTix.Devices.Kullancs3NS
{
    /// <summary>
    /// Implements the session hooks called from outside (StartProcess, MainProcess, EndProcess,
    /// DisposeDevice, DeviceReceivedPacketListProcess). The transport (_pd), the database manager
    /// (_dm), the repositories (_repo…) and the display form (_form) are not declared in this class
    /// and come from the base class. Every device exchange goes through CallCommand, with a reply
    /// packet that the call fills in place.
    /// </summary>
    public class Kullancs3NSDevice : Device, IDevice
    {
        /// <summary>
        /// Read once, when the type is first used, and shared by every instance. It sets the size
        /// of each flash write chunk and is saved in the resume file. If the setting changes
        /// between runs, older resume files no longer match and a fresh erase follows.
        /// </summary>
        private static int PACKETSIZE = Babilon.Szerver.ConfigSettings.BootLoaderPacketSize;
        /// <summary>
        /// The firmware folder under the program path. GetFirmware returns -1 at once when this
        /// folder does not exist, so no update can start.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
        #region Variables

        //File kezelés változók
        string _naploTablaNev;
        /// <summary>
        /// Both table names are built in the constructor from the record id, for example
        /// ESZKOZ_NAPLO_SPEC_17 for record 17. Status entries go to the plain table. Every other
        /// entry type, and the odometer correction records, go to the _SPEC_ table.
        /// </summary>
        string _naploTablaNevSpec;

        //Állapot frissítés
        uint _adatbazisFileSorszam;
        /// <summary>
        /// Both hold the next log file sequence number to fetch, and both start at the stored last
        /// sequence + 1. The read counter can jump ahead when files are missing on the device. The
        /// database counter is set to match it after each file or damaged-file record is committed.
        /// </summary>
        uint _olvasasiFileSorszam;

        //Kommunikációs változók
        ushort _beallitasVerzio;
        /// <summary>
        /// Only IsGenerated flags are copied in from the stored device, and only for types this new
        /// list already contains. EndProcess writes the list back into DBDevice for saving as XML.
        /// </summary>
        HibaItemList _hibaItemList;

        /// <summary>
        /// Each _dt…Logic field is a due time: its step runs once DateTime.Now passes it, and then
        /// moves it forward. All of them are set to the construction time, so the first MainProcess
        /// pass runs every timed step.
        /// </summary>
        DateTime _dtDeviceInformationRefreshLogic;

        DateTime _dtBootLoaderLogic;
        DateTime _dtBeallitasLogic;
        DateTime _dtOraFrissitoLogic;
        DateTime _dtPingLogic;
        DateTime _dtCiklusIdoRefreshLogic;
        DateTime _dtNaploLyukLekerdezesLogic;


        /// <summary>
        /// Filled by _getIDExtended in StartProcess. Its IDPacket then replaces _idPacket, and
        /// MaxNaploIndex and ParancsTablaRekordId are read from it later.
        /// </summary>
        IDExtendedPacket _idExtendedPacket;
        IDPacketNew _idPacket;
        /// <summary>
        /// Used as a local cache of the device's status. WriteFileIndex and ParamsVersion are
        /// updated by status replies, log read replies, asynchronous notices and by this class
        /// after it sends settings.
        /// </summary>
        StatusExtendedPacket _statusExtendedPacket;
        /// <summary>
        /// The settings last loaded from the database or read from the device. The cast to
        /// Kullancs3NSParameters gives null if the repository returns another type.
        /// </summary>
        Kullancs3NSParameters _settingsPacket;

        /// <summary>
        /// Created in StartProcess. Each time the display should redraw, Verzio is incremented and
        /// AddDeviceInformation is called with _dbpwd, which wraps this object.
        /// </summary>
        public DeviceInformation _deviceInformation;
        /// <summary>
        /// Connection record registered in StartProcess and closed with a disconnect time in
        /// EndProcess. It stays null when StartProcess stops early, and EndProcess checks for that.
        /// </summary>
        DBCsatlakozas _dbCsatlakozas;

        /// <summary>
        /// Current state shown on the display and saved as bytes with EszkozAllapotFrissites. It
        /// holds the odometer, the driver name, the read and write indexes, and the cycle time.
        /// </summary>
        public Kullancs3NSAllapotPacket _ap;
        /// <summary>
        /// The newest status entry seen so far, by timestamp. It is the start point for each
        /// odometer distance and the source used by _refreshAllapotPacket.
        /// </summary>
        public BaseLogPacket _utolsoNaploStatus;
        /// <summary>
        /// The newest entry of any type. It starts at DateTime.MinValue, so the first processed
        /// entry always replaces it.
        /// </summary>
        public BaseLogPacket _utolsoNaplo;


        DateTime _dtStatusLogic;


        /// <summary>
        /// Commands waiting to run. StartProcess fills it, _parancsElvegzoLogic reloads it only
        /// when IsUjParancs is set, and it is cleared after every pass.
        /// </summary>
        List<DBParancs> _listCommands;
        /// <summary>
        /// Set by the receive handler when an asynchronous parameter version notice arrives. It is
        /// cleared by _asyncParameterVerzioValaszLogic once the acknowledgement has gone out.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        /// <summary>
        /// Created at the start of StartProcess, because it is needed whenever a log file or a
        /// damaged-file record is written.
        /// </summary>
        Kullancs3NStNaploRepository _repoKullancs3NSNaplo;
        #endregion

        /// <summary>
        /// Létrehozza az eszközt.
        /// </summary>
        /// <param name="device"></param>
        public Kullancs3NSDevice(DBDevice device)
        {
            // DBDevice is assigned first because the table names, address, serial number and
            // record id below are all taken from it.
            DBDevice = device;
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);

            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // When a command fails, its state is lowered by this amount.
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

            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();

            // Starts connected; later code sets this to false to end the session.
            IsConnected = true;
        }

        /// <summary>
        /// Bootloader.
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        /// 
        private bool BootLoader(byte verzio)
        {
            try
            {
                // ret stays false on every early return and is set to true only after the final
                // boot command is sent. A false result therefore covers both "already on that
                // version" and any failure.
                bool ret = false;

                // Nothing is flashed when the device already reports the requested version; the
                // method returns false, just as it does on failure.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                    return ret;
                }
                else
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);
                }

                // Returns null when no matching file is found; the search order is in GetFirmware.
                byte[] data = GetFirmwareData(verzio);

                if (data == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return ret;
                }

                // The header check reads data by index up to hexenc.Length, so the image has to be
                // at least that long.
                byte[] hexenc = Packets.GetBytesFromString("HEXENC");
                bool isHexEnc = true;

                for (int i = 0; i < hexenc.Length; i++)
                {
                    if (data[i] != hexenc[i])
                    {
                        isHexEnc = false;
                        break;
                    }
                }

                //döntés halljuk e a HEXENC headert a fileban, ha igen akkor a poszton bejáratott tesztelőnek kell a HEXENC header
                //ezért a szerver oldalról levágjuk azt a firmware csomagból.
                if (isHexEnc)
                {
                    // A HEXENC file has 16 bytes cut from its start, more than the 6-byte marker,
                    // before any chunking, so flash addresses count from the first byte after that
                    // header.
                    byte[] temp = new byte[data.Length - 16];

                    Buffer.BlockCopy(data, 16, temp, 0, temp.Length);

                    data = temp;
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                bool isFromFile = false;
                int startIndex = 0;
                // A resume file named after the serial number marks an earlier download that was
                // interrupted.
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {
                        string[] lines = File.ReadAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                        // Resume file layout, one value per line: version, packet size, next chunk
                        // index. A missing line or a bad number throws into the catch below,
                        // isFromFile stays false, and the flash is erased.
                        byte szoftverVerzio = Byte.Parse(lines[0]);
                        int packetSize = Int32.Parse(lines[1]);
                        startIndex = Int32.Parse(lines[2]);

                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", szoftverVerzio, packetSize, startIndex));

                        // Resume only when the saved version and chunk size match the current
                        // ones; if not, the flash is erased and the write starts again from
                        // address 0.
                        if (szoftverVerzio == verzio && packetSize == PACKETSIZE)
                        {
                            isFromFile = true;

                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader letöltésének folytatása a {0}. indextől", startIndex));
                        }
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "BootLoaderFile értelmezése", "");
                    }
                }

                //EraseFlash
                if (!isFromFile)
                {
                    // Flash erase command. If no reply comes within Timeout, the update is
                    // abandoned before anything is written.
                    BasePacket clearPacket = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray clearResponsePacket = new BasePacketWithDataArray();
                    if (!CallCommand(clearPacket, clearResponsePacket, Timeout))
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return ret;
                    }
                    else
                    {
                        // A first reply byte of 0 means the erase failed, and nothing is written.
                        if (clearResponsePacket.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                            return ret;
                        }
                    }
                }

                // One request packet is reused for every chunk. Its PACKETSIZE Data buffer is the
                // read target of the stream, and FlashAddress starts at 0.
                FlashWriteRequestPacket flashWriteRequestPacket = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                // Wraps the write request with the flash write command. The response wrapper is
                // filled by CallCommand on each pass, so IsSuccess always holds the latest reply.
                BasePacketWithData flashWritePacket = new BasePacketWithData(flashWriteRequestPacket);
                flashWritePacket.Command = Command.FLASH_IRAS;

                FlashWriteResponsePacket flashWriteResponsePacket = new FlashWriteResponsePacket();
                BasePacketWithData flashWriteResponse = new BasePacketWithData(flashWriteResponsePacket);

                int errorCount = 0;

                // The resume loop below fast-forwards only when isFromFile is set; otherwise the
                // first chunk is sent from flash address 0.
                using (MemoryStream msData = new MemoryStream(data))
                {
                    // cntn is the 1-based number of the chunk now in the buffer. It is also what
                    // the resume file stores after each confirmed write.
                    int msData_Read = msData.Read(flashWriteRequestPacket.Data, 0, PACKETSIZE);
                    int cntn = 1;

                    while (msData_Read > 0)
                    {
                        if (isFromFile)
                        {
                            // Resume skips chunks already written: with startIndex 5 it reads and
                            // discards chunks 2..5, advancing FlashAddress by PACKETSIZE each
                            // time, so writing restarts at address 4*PACKETSIZE with chunk 5's
                            // data. The skip runs only once because cntn catches up with
                            // startIndex.
                            while (cntn < startIndex && msData_Read > 0)
                            {
                                msData_Read = msData.Read(flashWriteRequestPacket.Data, 0, PACKETSIZE);
                                cntn++;
                                flashWriteRequestPacket.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        // Reached when the resume index lies past the end of the image; nothing is
                        // left to write.
                        if (msData_Read <= 0)
                            break;

                        // Each chunk write waits up to 10000 ms. No reply at all ends the update
                        // at once. Only a negative reply is retried.
                        if (!CallCommand(flashWritePacket, flashWriteResponse, 10000))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", flashWritePacket.PacketID, flashWriteRequestPacket.FlashAddress);
                            return ret;
                        }
                        else
                        {
                            // A negative reply does not advance the address or reread the stream,
                            // so the same chunk is retried on the next pass; more than 5 failures
                            // in a row abort the update.
                            if (!Convert.ToBoolean(flashWriteResponsePacket.IsSuccess))
                            {
                                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", flashWritePacket.PacketID, flashWriteRequestPacket.FlashAddress, flashWriteResponsePacket.IsSuccess);

                                errorCount++;
                                if(errorCount >5)
                                {
                                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                    return ret;
                                }

                            }
                            else
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", flashWritePacket.PacketID, flashWriteRequestPacket.FlashAddress, cntn);

                                // Address, stream and cntn advance only after a confirmed write,
                                // which keeps FlashAddress, chunk data and the saved resume index
                                // in step.
                                errorCount = 0;
                                flashWriteRequestPacket.FlashAddress += (uint)PACKETSIZE;
                                msData_Read = msData.Read(flashWriteRequestPacket.Data, 0, PACKETSIZE);

                                // Progress uses cntn before its increment: with PACKETSIZE 256 and
                                // a 10240-byte image, chunk 4 gives 4*256/10240*100 = 10%. The
                                // byte cast truncates.
                                byte procent = (byte)(((double)(cntn++ * PACKETSIZE) / data.Length) * 100);
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", procent);

                                #region BootLoader File

                                try
                                {
                                    // The progress file holds version, packet size and the next
                                    // chunk index (cntn after increment). It is only reused when
                                    // both version and PACKETSIZE still match, since a different
                                    // chunk size would shift every flash address.
                                    File.WriteAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), cntn.ToString() });
                                }
                                catch (Exception e)
                                {
                                    this.LogException(e, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                                }

                                #endregion

                                #region Eszköz Információ

                                // Progress is pushed to the display after each chunk. Verzio is
                                // incremented so the form treats it as a new state.
                                _deviceInformation.DBDevice.FirmwareDownloadingProgress = procent;
                                _deviceInformation.Verzio++;
                                _form.AddDeviceInformation(_dbpwd);

                                #endregion
                            }

                            // After every chunk the firmware file is looked up again; if it has
                            // disappeared the update stops and the resume file is removed, so a
                            // later run starts with a fresh erase.
                            bool b = false;
                            FileInfo f;
                            // GetFirmware returns -1 when no file with this version is found any
                            // more.
                            if (GetFirmware(verzio, out f, out b) < 0)
                            {
                                #region Eszköz Információ

                                _deviceInformation.Verzio++;
                                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                                _form.AddDeviceInformation(_dbpwd);

                                #endregion

                                #region BootLoader File

                                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                                {
                                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                                }

                                #endregion

                                return ret;
                            }
                        }
                    }
                }

                #region BootLoader File

                // Deleted only after every chunk has been written, so an interrupted download
                // leaves the file behind and the next attempt continues without erasing flash.
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                #endregion

                #region Eszköz Információ

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                #endregion

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");

                BasePacketWithDataArray bpd = new BasePacketWithDataArray();

                // Command 12 is sent without waiting for a reply; the update counts as successful
                // once it has been sent.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes(), null);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                ret = true;
                return ret;
            }
            catch (Exception e)
            {
                this.LogException(e, "BootLoader", "Hiba a boot loader futtatasakor!");
                // Rethrown after logging; the finally block still resets the progress shown for
                // the device.
                throw e;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the next
                // _deviceInformationRefreshLogic pass pushes the reset progress to the display.
                _isDeviceInformationChanged = true;

                #region Eszközinformáció

                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;

                #endregion
            }

        }

        private static int IndexOf(byte[] data, string value)
        {
            // The string is ASCII-encoded and searched as bytes by the overload below.
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }
        /// <summary>
        /// Naive search that returns the first start index where value fully matches, or -1. The
        /// value must not be empty, since value[0] is read.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            int i;
            for (int start = 0; start < data.Length; start++)
            {
                // The inner loop stops at the end of data or on the first mismatch. A match is
                // reported only when i reaches value.Length - 1. Example: searching {2,3} in
                // {1,2,3} matches at start 1 with i = 0 and i = 1, and returns 1.
                for (i = 0; start + i < data.Length && data[start + i] == value[i]; i++)
                    if (i == value.Length - 1) return start;
            }
            return -1;
        }

        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("");
        }


        /// <summary>
        /// Two-byte checksum over all data bytes, seeded with fixed start values: the high byte is
        /// the byte sum mod 256, the low byte is the running XOR. An empty array returns the seeds
        /// unchanged.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte crcLobyte, crcHibyte;

            crcHibyte = 0xc2;
            crcLobyte = 0xb3;

            foreach (byte bt in data)
            {
                // Byte arithmetic wraps mod 256. Example: data {0x01, 0x02} gives high 0xc2+1+2 =
                // 0xc5 and low 0xb3^0x01^0x02 = 0xb0, so the result is {0xc5, 0xb0}.
                crcHibyte += bt;
                crcLobyte ^= bt;
            }
            return new byte[] { crcHibyte, crcLobyte };
        }

        /// <summary>
        /// Lekérdezi az eszközhöz rendelt firmware file-t.
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;

            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists)
                return -1;

            // Both lists are filtered by the device type id. The helpers that build them belong to
            // the wider program.
            List<FileInfo> lfFirmwares = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> lfFirmwaresHexEnc = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            if (lfFirmwares.Count == 0 && lfFirmwaresHexEnc.Count == 0)
                return -1;

            foreach (FileInfo fileInfo in lfFirmwares)
            {
                try
                {
                    // An exception while reading a file's version is logged, and that file is
                    // skipped; the search goes on with the next one.
                    if (GetFileVersion(fileInfo) == verzio)
                    {
                        fi = fileInfo;
                        return verzio;
                    }
                }
                catch (Exception e)
                {
                    this.LogException(e, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo fileInfo in lfFirmwaresHexEnc)
            {
                try
                {
                    if (GetFileVersion(fileInfo) == verzio)
                    {
                        fi = fileInfo;
                        isHexEnc = true;
                        return verzio;
                    }
                }
                catch (Exception e)
                {
                    this.LogException(e, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            // Reached when the folder has candidate files but none of them carries the requested
            // version.
            return -1;
        }

        /// <summary>
        /// The version is the second dot-separated part of the file name; names with fewer than
        /// three parts or a non-numeric part give 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] splitted = a.Name.Split('.');

            if (splitted.Length < 3)
                return 0;

            int version = 0;
            // Example: "fw.12.hex" splits into three parts, and part 1 gives 12. With "fw.x.hex",
            // TryParse fails and version stays 0.
            int.TryParse(splitted[1], out version);

            return version;
        }

        /// <summary>
        /// Comparison that sorts files by version in descending order.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            // Example: with versions a = 3 and b = 7, the result is 4. A positive value puts a
            // after b, so 7 sorts before 3.
            return (GetFileVersion(b) - GetFileVersion(a));
        }

        /// <summary>
        /// Lekérdezi a firmware file tartalmát.
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool b = false;
            // The return value is ignored. Success is judged only by whether fi was set and the
            // file still exists.
            GetFirmware(verzio, out fi, out b);
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }
            else
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            }

            // The whole image is loaded into memory; BootLoader then trims the header and splits
            // it into chunks.
            return File.ReadAllBytes(fi.FullName);
        }

        #region Device Base

        /// <summary>
        /// Devicehoz szükséges kezdeti adatok lekérdezése.
        /// </summary>
        public override void StartProcess()
        {
            _repoKullancs3NSNaplo = new Kullancs3NStNaploRepository(new RepositoryInfo(_dm));

            // The boolean result is not checked; the ID packet is used whatever it holds, and the
            // zero-serial check below catches an empty reply.
            _getIDExtended(_idExtendedPacket);

            _idPacket = _idExtendedPacket.IDPacket;
            GyariSzam = _idPacket.GyariSzam;

            // A serial number of 0 means the ID reply cannot be used, so the link is dropped
            // before anything is written to the database.
            if (_idPacket.GyariSzam == 0)
            {
                Babilon.Szerver.Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            Babilon.Szerver.Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));


            // The stored device record is updated from the ID reply before the error flags and
            // display objects are built.
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            foreach (HibaItem hi in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                // Only types already present in the new list take the stored IsGenerated flag;
                // stored types missing from it are ignored.
                if (_hibaItemList.DictHibaItem.ContainsKey(hi.Tipus))
                    _hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
            }

            _deviceInformation = new TalsaTix.DatabaseManager.Entities.DeviceInformation(DBDevice);
            // The display object starts at version 2, and every later change increments it.
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData((byte)2, EszkozRekordId, _deviceInformation);

            DBEszkozSeged repositoryResponse = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);

            // Reading resumes at the file after the last sequence number stored in the database.
            _adatbazisFileSorszam = (uint)(repositoryResponse.FileSorszam + 1);
            _olvasasiFileSorszam = _adatbazisFileSorszam;

            //csatlakozas
            _dbCsatlakozas = new DBCsatlakozas();
            // The transport layer's name is recorded as the connection's IP.
            _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
            _dbCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;

            // Registers the connection in the database; EndProcess closes this same record with a
            // disconnect time.
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            #region Parancsok beolvasása és elvégzése

            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            // A pending firmware update runs before everything else and ends the session either
            // way, because the device reboots into the new firmware.
            foreach (DBParancs k in _listCommands)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", k.Kod.ToString("X2"), k.Id));

                if (k.Kod == Command.BOOT_LOADER)
                {
                    // Parameterek[0] holds the target software version. A device already on that
                    // version has the command marked as done (state 2) without flashing.
                    if (_idPacket.SzoftverVerzio == k.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(k, 2);
                        continue;
                    }

                    if (!BootLoader(k.Parameterek[0]))
                    {
                        // On a failed update the state is lowered by MaxErrorCount. If the state
                        // was already below ParancsAllapotHatar, the command is also deleted;
                        // otherwise it stays queued for a later session.
                        if ((short)k.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(k, (short)((short)k.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(k);
                        }
                        else
                            _repoParancs.ParancsAllapot(k, (short)((short)k.Allapot - MaxErrorCount));

                        // The session is closed after a short pause; the device is expected to
                        // reconnect later.
                        System.Threading.Thread.Sleep(1000);
                        IsConnected = false;
                        return;
                    }
                    else
                    {
                        _repoParancs.ParancsAllapot(k, 2);
                        IsConnected = false;
                        return;
                    }
                }
            }

            #endregion

            // Fills the cached WriteFileIndex and ParamsVersion that the log reader and the
            // settings logic compare against.
            _getStatusExtended(_statusExtendedPacket);

            _utolsoNaploStatus = new BaseLogPacket();
            _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
            // The last-status entry starts from the device's current full status, timestamped now.
            // The stored state read below may then replace its time and GPS fields.
            _utolsoNaploStatus.ILog = _statusExtendedPacket.Kullancs3NSFullStatusPacket;

            _utolsoNaplo = new BaseLogPacket();
            // MinValue makes the first processed entry of any type count as newer.
            _utolsoNaplo.DTDatumIdo = DateTime.MinValue;


            // The command record id reported by the device marks a command it already carried out,
            // so it is set to state 2 here.
            DBParancs dbpk = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);

            if (dbpk.Kod > 0 && dbpk.Allapot < 2)
            {
                _repoParancs.ParancsAllapot(dbpk, 2);
            }

            // Reloaded because states changed above; MainProcess runs whatever this query returns
            // on its first pass.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            //allapot
            _ap = new Kullancs3NSAllapotPacket(_statusExtendedPacket); ;
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

            // The stored state provides the odometer and the last GPS fix, so distance keeps
            // adding up across reconnects.
            string str = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);

            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    Kullancs3NSAllapotPacket a = new Kullancs3NSAllapotPacket();
                    // The stored state is a hex string; it is turned back into bytes and parsed. A
                    // parse error is logged, and the live status values are kept.
                    a.FromBytes(Packets.GetByteArrayFromHexText(str));


                    ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Kilometerora = ((Kullancs3NSDisplayStatusBasePacket)a.StatusBasePacket).Kilometerora;
                    DeviceLogger.AddLog(LogLevel.Information, string.Format("Adatbázisból kiolvasott kilóméteróra állás: {0}", ((Kullancs3NSDisplayStatusBasePacket)a.StatusBasePacket).Kilometerora));

                    _utolsoNaploStatus.DTDatumIdo = a.DTDatumIdo;
                    _utolsoNaploStatus.UDatumIdo = a.DatumIdo;
                    ((Kullancs3NSFullStatusPacket)_utolsoNaploStatus.ILog).GPSHosszusagDouble = ((Kullancs3NSDisplayStatusBasePacket)a.StatusBasePacket).GPSHosszusag;
                    ((Kullancs3NSFullStatusPacket)_utolsoNaploStatus.ILog).GPSSzelessegDouble = ((Kullancs3NSDisplayStatusBasePacket)a.StatusBasePacket).GPSSzelesseg;
                    ((Kullancs3NSFullStatusPacket)_utolsoNaploStatus.ILog).IsGPSValos = ((Kullancs3NSDisplayStatusBasePacket)a.StatusBasePacket).IsGPSValos;
                    ((Kullancs3NSFullStatusPacket)_utolsoNaploStatus.ILog).GPSSebessegKMH = ((Kullancs3NSDisplayStatusBasePacket)a.StatusBasePacket).GPSSebessegKMH;
                }
                catch (Exception e)
                {
                    this.LogException(e, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }
            _deviceInformation.AllapotPacket = _ap;



            // The cast gives null if the repository returns another settings type.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as Kullancs3NSParameters;

            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            // Sets the read index, write index and unsynced count in _ap from the counters set
            // above.
            _setSzinkronizalatlanNaplokSzama();

            // The first display push happens only after everything above has succeeded.
            _form.AddDeviceInformation(_dbpwd);
        }

        /// <summary>
        /// Eszköz fő feldolgozási logikája.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // The loggers are attached again on every pass, before any step runs.
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

                // Start tick of this pass. _ciklusIdoRefreshLogic subtracts it to get the cycle
                // time.
                _tickcount = Environment.TickCount;

                // Order inside a pass: display refresh and record check, then settings, then
                // queued commands, then the acknowledgement of a parameter version notice, clock
                // sync, one log file, ping, and cycle time. An exception skips the remaining steps
                // for that pass.
                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();

                _beallitasLogic();
                _parancsElvegzoLogic();
                _asyncParameterVerzioValaszLogic();
                _oraFrissitoLogic();
                _naploOlvasoLogicWithFileId();
                _pingLogic();
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException e)
            {
                this.LogException(e, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception e)
            {
                this.LogException(e, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));

                try
                {
                    Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, e.ToString()));
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }

                System.Threading.Thread.Sleep(100);
            }
        }

        public override void EndProcess()
        {
            // Null when StartProcess stopped before registering the connection, for example on a
            // zero serial number.
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);

                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            if (DBDevice != null)
            {
                // The packet counters, the restart count and the display state are saved, so they
                // carry over into the next session.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();

                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);
                // _ap is null when StartProcess returned before building it, and then no state is
                // saved.
                if (_ap != null)
                    _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                // The error-item XML is saved only after StartProcess has finished, because
                // _deviceInformation is set up there.
                if (isStartProcessFinished)
                {
                    DBDevice.HibaItemList = _hibaItemList;
                    XmlExtendedDocument doc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, doc.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        public override void DisposeDevice()
        {
            // Paraméterek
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
        /// Eszköz csomagjainak aszinkron fogadáskori feldolgozási logikája.
        /// </summary>
        /// <param name="rp"></param>
        public override void DeviceReceivedPacketListProcess(TalsaTix.Communications.ReceivedPacket rp)
        {
            // Every received packet counts here, whether or not it is one of the two kinds handled
            // below.
            DBDevice.FogadottCsomagok++;

            // Ha új napló érkezett, feljegyzése
            if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
            {
                PacketAsyncWriteIndex pac = new PacketAsyncWriteIndex();
                BasePacketWithData bpd = new BasePacketWithData(pac);
                bpd.FromBytes(rp.Packet);

                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, string.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}", pac.WriteIndex, _statusExtendedPacket.StatusPacket.WriteFileIndex));
                // The cached write index only moves forward, so an older notice that arrives late
                // cannot lower it.
                if (pac.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
                    _statusExtendedPacket.StatusPacket.WriteFileIndex = pac.WriteIndex;
            }
            // Ha paraméter verzió aszinkron válasz
            else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
            {
                PacketAsyncParamsVersion pac = new PacketAsyncParamsVersion();
                BasePacketWithData bpd = new BasePacketWithData(pac);
                bpd.FromBytes(rp.Packet);
                // Only stored here; the acknowledgement and the version update happen in the next
                // MainProcess pass.
                _packetAsyncParamsVersion = pac;
                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, string.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", pac.Verzio));
            }
        }

        #endregion

        #region Devicehoz tartozó logikák

        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            // Writes the in-memory sent and received packet counters to the device record.
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        void _deviceInformationRefreshLogic()
        {
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                // Redraws only when a step set the changed flag since the last redraw; the flag is
                // then cleared.
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }


                // The display refresh is throttled to at most one update every 10 ms.
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        /// <summary>
        /// Runs the queued commands. On failure the state is lowered by MaxErrorCount, and a
        /// command already below ParancsAllapotHatar is deleted. The list is emptied once the pass
        /// ends.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                // The command list is reloaded only when new commands were flagged; otherwise the
                // list from the last reload is used, and it is empty after each pass.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // A ping first checks that the link is alive; if it fails, the whole batch stays
            // queued.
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

            // Each command has its own try block. A failure lowers that command's state and is
            // logged, and the loop goes on with the next command.
            foreach (DBParancs k in _listCommands)
            {

                try
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Information, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", k.Kod.ToString("X2"), k.Id));

                    if (k.Kod == Command.BOOT_LOADER)
                    {
                        // A false result becomes an exception, so the catch below lowers the
                        // command's state. On success the session ends, because the device
                        // restarts.
                        if (!BootLoader(k.Parameterek[0]))
                        {
                            throw new Exception("Szoftverfrissítés sikertelen!");
                        }
                        IsConnected = false;
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.RESTORE_FACTORY_STATE)
                    {
                        // The factory reset is sent with the database sequence number, and the
                        // session ends afterwards.
                        _gyariAllapot(_adatbazisFileSorszam, k);
                        IsConnected = false;
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.RESET_NEXT_BOOT)
                    {
                        _reset(k);
                        IsConnected = false;
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.INIC)
                    {
                        // After INIC the device counts files from the database sequence number
                        // again. ParamsVersion 0 forces the settings to be resent, and notices 228
                        // queued before the init are dropped.
                        _inic(_adatbazisFileSorszam, k);
                        _olvasasiFileSorszam = _adatbazisFileSorszam;

                        _statusExtendedPacket.StatusPacket.ParamsVersion = 0;

                        try
                        {
                            _getStatusExtended(_statusExtendedPacket);
                            _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                        }
                        catch (Exception e)
                        {
                            this.LogException(e, "_parancsElvegzoLogic", string.Format("Nem sikerült lekérdezni a státuszt inicializálás után!"));
                            IsConnected = false;
                        }
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.SEND_UDS_LOCAL)
                    {
                        // Handled on the server only: the restart counter is cleared in the
                        // database and on the display, and nothing is sent to the device.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.RESET_KFB_LOCAL)
                    {
                        // Server-side only: both packet counters are reset in the database and on
                        // the display.
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.TIME)
                    {
                        _sendDateTime(k);
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.OFF)
                    {
                        _off(k);
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.SLEEP)
                    {
                        _sleep(k);
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.KEEP)
                    {
                        _keep(k);
                    }
                    else if (k.Kod == (uint)BaseCommand.ENUM.SET_PARAMETERS)
                    {
                        // The parameters carried by the command are saved as the new database
                        // settings, and the version is read back. They go to the device only when
                        // its cached ParamsVersion differs. Passing k lets the command be tied to
                        // the exchange.
                        Kullancs3NSParameters a = new Kullancs3NSParameters();
                        a.FromBytes(k.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, a);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(a, k);
                        }
                    }
                    else if (k.Kod == Command.KILOMETERORA_KORREKCIO)
                    {
                        // Odometer correction: the new value comes from the first 4 parameter
                        // bytes. An 8-byte record keeps the old value in bytes 0–3 and the new one
                        // in bytes 4–7, both in BitConverter byte order. Example: old 1000, new
                        // 900.
                        uint kilometerora = BitConverter.ToUInt32(k.Parameterek, 0);
                        uint regi = ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Kilometerora;

                        byte[] byteArray = new byte[8];
                        byte[] temp = System.BitConverter.GetBytes(regi);
                        Buffer.BlockCopy(temp, 0, byteArray, 0, temp.Length);
                        //rögzítjük, hogy mikor és milyen értékre lett visszakorrigálva
                        temp = System.BitConverter.GetBytes(kilometerora);
                        Buffer.BlockCopy(temp, 0, byteArray, 4, temp.Length);

                        DeviceLogger.AddLog(LogLevel.Information, string.Format("Kilóméteróra korrekció {0} értékről {1} értékre", regi, kilometerora));
                        string sql = string.Format("insert into {0}(datum_ido, log_tipus, {1}) values (@par_datum_ido, @par_log_tipus, @par_{1}) returning id",
                        _naploTablaNevSpec, DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", DateTime.Now));
                        parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", 507));
                        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), Packets.GetHexStringFromByteArray(byteArray)));
                        parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                        // The correction record goes to the _SPEC_ table as a hex string, with a
                        // fixed log type.
                        _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);

                        ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Kilometerora = kilometerora;

                        // Saves the updated display state, so the corrected odometer is also the
                        // start value after a reconnect.
                        _refreshAllapotPacket();
                        _deviceInformation.Verzio++;

                        _form.AddDeviceInformation(_dbpwd);
                    }
                    else
                    {
                        // Codes under 255 go out as raw device commands; higher codes are mapped
                        // to a device command by device type.
                        if (k.Kod < 255)
                        {
                            // The command code and the stored parameters are sent unchanged. The
                            // reply buffer starts empty.
                            BasePacketWithDataArray a = new BasePacketWithDataArray((byte)k.Kod, k.Parameterek);
                            BasePacketWithDataArray b = new BasePacketWithDataArray();
                            b.Adatok = new byte[0];

                            CallCommand(a, b, Timeout, k);
                        }
                        else
                        {
                            byte eredetiKod = Command.GetCommand(k.Kod, DBDevice.EszkozTipus.Id);

                            BasePacketWithDataArray a = new BasePacketWithDataArray(eredetiKod, k.Parameterek);
                            BasePacketWithDataArray b = new BasePacketWithDataArray();
                            b.Adatok = new byte[0];

                            CallCommand(a, b, Timeout, k);
                        }
                    }

                    // Reached only when no exception was thrown; the command is then marked done
                    // with state 2.
                    _repoParancs.ParancsAllapot(k, 2);

                    if (!string.IsNullOrEmpty(k.Valasz))
                        _repoParancs.ParancsValasz(k);
                }
                catch (Exception e)
                {
                    try
                    {
                        // Same lowering rule as in StartProcess. A command already below the limit
                        // is also deleted; otherwise it waits for a later reload. A failure of
                        // this bookkeeping is logged on its own.
                        if ((short)k.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(k, (short)((short)k.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(k);
                        }
                        else
                            _repoParancs.ParancsAllapot(k, (short)((short)k.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    this.LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }

            }
            // All commands are removed after the pass, whether they succeeded or not. Failed ones
            // come back only when IsUjParancs triggers a reload.
            _listCommands.Clear();
        }

        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    // Runs at most every 5 seconds. The settings are read again from the database
                    // only when the flag is set and the stored version has changed.
                    ushort newVersion = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                    if (newVersion != _beallitasVerzio)
                    {
                        _beallitasVerzio = newVersion;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as Kullancs3NSParameters;
                    }

                    IsUjBeallitas = false;
                }

                // ParamsVersion 0xFFFE makes the device the source: its settings are read and
                // stored. Any other mismatch pushes the database settings to the device.
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE)
                {
                    _getSettingsAll();
                }
                else if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                {
                    _setSettingsAll(_settingsPacket);
                }

                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Beállítások lekérése, mentése, visszaverzió küldése
        /// </summary>
        private void _getSettingsAll()
        {
            //paraméterek lekérdezése device-ból
            //paraméterek mentése adatbázisba
            //verzió visszaküldés deviceba
            _getSettings(_settingsPacket);
            // Order: read the device's settings into _settingsPacket, save them, read the version
            // the database now has, send that version to the device, and cache it. The next check
            // then finds the versions equal.
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;

        }
        /// <summary>
        /// Beallítások küldése.
        /// </summary>
        /// <param name="p"> Küldendő paraméterek.</param>
        ///
        private void _setSettingsAll(Kullancs3NSParameters p, DBParancs parancs = null)
        {
            // Version mismatch checks compare against the cached ParamsVersion, so the cache is
            // updated once the settings are sent.
            _settingsPacket = p;
            // The database version is stamped into the packet, so the device receives the settings
            // together with their version.
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Aszinkron Paraméter verzió válasz logika
        /// </summary>
        private void _asyncParameterVerzioValaszLogic()
        {
            if (_packetAsyncParamsVersion != null)
            {
                try
                {
                    // Acknowledges an asynchronous parameter version notice; the notice is cleared
                    // only after the acknowledgement went out without an exception.
                    CallCommand(new BasePacket((byte)BaseCommand.ENUM.ASZYNC_PARAMS_VERSION), new BasePacket(), Timeout);
                    // The device's announced version becomes the cached ParamsVersion. The next
                    // _beallitasLogic run compares it with the database version and resends
                    // settings if they differ.
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;

                }
                catch (Exception e)
                {
                    this.LogException(e, "_asyncParameterVerzioValaszLogic", string.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                    // Rethrown so that MainProcess logs it and skips the rest of the pass. The
                    // notice stays set and is acknowledged again next pass.
                    throw e;
                }
            }
        }

        /// <summary> 
        /// Eszközzel kapcsolatos elemek frissítésének logikája.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            // The session closes when the database record is gone or its serial number has
            // changed.
            if (IsDBDeviceRefreshed)
            {
                DBDevice deviceData = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (deviceData == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }

                if (deviceData.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, deviceData.GyariSzam));
                    IsConnected = false;
                    return;
                }

                // The flag is cleared only when the record still matches; otherwise the session
                // ends and the flag stays set.
                IsDBDeviceRefreshed = false;
            }
        }

        /// <summary>
        /// Napló olvasó logika.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {

            // At most one file is fetched per MainProcess pass, and only while the read counter is
            // behind the device's write index.
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                // Keeps whatever raw bytes arrived, so a damaged-file record can store them.
                byte[] serultFile = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();

                try
                {
                    try
                    {

                        // The request carries the read counter. PacketException from the exchange
                        // is turned into damage code 4 below.
                        LogReadResponseWithFileId lr = _getLogFileWithFileId(_olvasasiFileSorszam);
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                        // The read reply brings the current write index, which supersedes any
                        // queued 228 notices.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = lr.WriteIndex;

                        if (lr.Error == 0)
                        {
                            logFile.FromBytes(lr.FileAdat);
                            serultFile = logFile.Adat;

                            // A file that the device itself marks with damage code 2 is not stored
                            // as normal data; it goes down the damaged-file path instead.
                            if (logFile.Serult == 2)
                                throw new LogException(2, LogError.GetLogErrorString(2));

                            _naploFileAdatbazisbaIrasa(logFile);

                            // The sequence number advances only after the database transaction has
                            // been committed.
                            _olvasasiFileSorszam++;
                            _adatbazisFileSorszam = _olvasasiFileSorszam;

                            // Runs after the commit. Errors in these actions are logged inside it
                            // and do not undo the stored file.
                            _naploFileAction(logFile);
                        }
                        else
                        {
                            serultFile = lr.FileAdat;
                            // Device read error codes are mapped to the damage codes stored in the
                            // record. Any code not listed becomes 254.
                            switch (lr.Error)
                            {
                                // Nem létező file.
                                case 1:
                                    logFile.Serult = 8;
                                    break;
                                // Hibás pppgprsmodul
                                case 2:
                                    logFile.Serult = 9;
                                    break;
                                // Csomag pufferhossza 0 bájt.
                                case 3:
                                    logFile.Serult = 10;
                                    break;
                                // A pufferbe nem lehet átmásolni a filet.
                                case 4:
                                    logFile.Serult = 11;
                                    break;
                                // Flashből olvasási hiba.
                                case 5:
                                    logFile.Serult = 12;
                                    break;
                                // Az előállított előtagos tömb méretének ellenőrzése hiba.
                                case 6:
                                    logFile.Serult = 15;
                                    break;
                                // Fájl korrupt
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
                        throw new LogException(4, LogError.GetLogErrorString(4));
                    }
                }
                catch (LogException le)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", le.ToString()));

                    // Stored in place of the unreadable file with the current server time. The
                    // sequence counter still advances, so reading does not stall on one bad file.
                    LogFileWithFileId baseLog = new LogFileWithFileId();

                    baseLog.Serult = le.Serult;
                    baseLog.Adat = serultFile;
                    baseLog.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    baseLog.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    baseLog.LogFileHeader.DTDatumIdo = baseLog.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        _dm.DBPort.BeginTransaction(true);
                        _repoKullancs3NSNaplo.Kullancs3NSInsertNaploFileWithFileId(EszkozRekordId, baseLog);
                        _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                        _dm.DBPort.Commit();

                        _olvasasiFileSorszam++;
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        // A fresh status is read so that the jump below uses the device's current
                        // write index.
                        _getStatusExtended(_statusExtendedPacket);
                        // If a file is missing or corrupt and the device ring holds only
                        // MaxNaploIndex files, reading jumps to the oldest file still kept.
                        // Example: write 1200, max 1000, read 150 jumps to 200.
                        if (le.Serult == 8 || le.Serult == 13)
                        {
                            //file hiányzik
                            if ((_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex) && ((_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex) > _olvasasiFileSorszam))
                                _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                        }
                    }
                    catch (Exception e)
                    {
                        // If saving the placeholder fails, the counter is not advanced and the
                        // session ends; the same file is tried again in a later session.
                        _dm.DBPort.Rollback();
                        this.LogException(e, "_naploOlvasoLogic", string.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                        IsConnected = false;
                    }

                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, le.ToString()));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                }
                catch (TalsaTix.DatabaseManager.DBException e)
                {
                    this.LogException(e, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    throw e;
                }
                catch (CommunicationException e)
                {
                    this.LogException(e, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    throw e;
                }
                catch (Exception e)
                {
                    // Other errors are logged and reported by email, then rethrown. The read
                    // counter stays on the same file.
                    this.LogException(e, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));

                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, e.ToString()));
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }

                    throw e;
                }
                finally
                {
                    // Runs on every path so the display's unsynced count and state stay current
                    // even after an error.
                    _setSzinkronizalatlanNaplokSzama();

                    // The display state is rebuilt and saved only when a newer status entry was
                    // processed than the one _ap already shows.
                    if (_utolsoNaploStatus.DTDatumIdo > _ap.DTDatumIdo)
                    {
                        _refreshAllapotPacket();
                        _isDeviceInformationChanged = true;

                    }
                }
            }
        }

        /// <summary>
        /// Inserts the file record, the sequence number and every entry in one transaction, so a
        /// partly stored file is rolled back.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
        {
            long logSorszam = 0;
            try
            {
                // The transaction covers the file record, the stored last sequence number and
                // every entry row. The caller advances its counters only after this returns.
                _dm.BeginTransaction(true);
                _repoKullancs3NSNaplo.Kullancs3NSInsertNaploFileWithFileId(EszkozRekordId, logFile);
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                // Splits the file data into BaseLogArray; this must happen before the loop below.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);
                foreach (var item in logFile.BaseLogArray)
                {
                    //KM állás és a megállított állapot kiszámítása beszúrás előtt
                    if (item.ILog is Kullancs3NSFullStatusPacket)
                    {
                        // Odometer: the GPS distance between the last and this newer status is
                        // added only when both fixes are valid and speed is above 0. Older entries
                        // leave it unchanged.
                        if (item.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                        {
                            Kullancs3NSFullStatusPacket fsp = _utolsoNaploStatus.ILog as Kullancs3NSFullStatusPacket;
                            Kullancs3NSFullStatusPacket fsp2 = item.ILog as Kullancs3NSFullStatusPacket;

                            if (fsp.IsGPSValos && fsp2.IsGPSValos && fsp2.GPSSebessegKMH > 0)
                            {
                                // The distance is cast to uint, so fractions are dropped. Example:
                                // odometer 5000, a computed 120.7 gives 120, and the odometer
                                // becomes 5120.
                                uint tavolsag = (uint)Functions.CalculateDistanceInMeter(fsp.GPSSzelessegDouble, fsp.GPSHosszusagDouble, fsp2.GPSSzelessegDouble, fsp2.GPSHosszusagDouble);
                                ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Kilometerora += tavolsag;
                            }

                            // Each newer status row carries the running odometer value, and that
                            // entry becomes the start point for the next distance.
                            fsp2.Kilometerora = ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Kilometerora;
                            _utolsoNaploStatus = item;
                        }
                    }

                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    string sql = _createRekordSqlWithFileId(item, logFile, out parameters);
                    // The returned id overwrites logSorszam for each entry; after the loop it
                    // holds the id of the last row inserted.
                    logSorszam = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);
                }

                _dm.Commit();
            }
            catch (Exception e)
            {
                // Any failure rolls back the whole file and rethrows, so the caller handles it and
                // does not advance the sequence.
                _dm.Rollback();
                this.LogException(e, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw e;
            }
        }
        /// <summary>
        /// Acts on entries: driver login and logout, and the count of unexpected restarts. Errors
        /// are logged and swallowed, because the data is already stored.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile, bool isLyuk = false)
        {
            try
            {
                foreach (var item in logFile.BaseLogArray)
                {
                    // _utolsoNaplo keeps the newest entry by timestamp, not the last one
                    // processed.
                    if (item.DTDatumIdo > _utolsoNaplo.DTDatumIdo)
                    {
                        _utolsoNaplo = item;
                    }

                    switch (item.LogTipus)
                    {
                        case (byte)Kullancs3NSLogType.Enum.HARDWARE_START:
                            Kullancs3NSFullStatusPacket fspnew = item.ILog as Kullancs3NSFullStatusPacket;

                            // A hardware start entry without power clears the driver name on the
                            // display.
                            if (!fspnew.IsTap)
                            {
                                ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Sofor = "";
                            }
                            break;

                        case (byte)Kullancs3NSLogType.Enum.UNEXPECTED_RESET:
                            // Each unexpected reset entry adds one to the restart count shown for
                            // the device. EndProcess saves the count.
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                            break;
                        case (byte)Kullancs3NSLogType.Enum.TAXI_AZONOSITO_BELEPES:
                            PacketKartya pk = item.ILog as PacketKartya;
                            // The card number and standard are looked up among stored guests; an
                            // unknown card leaves the current driver name.
                            DBVendeg dbv = _repoVendeg.VendegLekerdezesKartyaszamAlapjan(pk.KartyaSzam, pk.KartyaSzabvany);

                            if (dbv != null)
                            {
                                ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).Sofor = dbv.Nev;
                            }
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
        /// Status entries go to the main log table with one column per field; all others go to the
        /// special table with the payload hex-encoded and cut to 250 characters.
        /// </summary>
        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            if (baseLog.ILog is Kullancs3NSFullStatusPacket)
            {
                StringBuilder coloumns = new StringBuilder();
                // The column list and the values list are built in the same order. Each value
                // placeholder is @par_ plus the column name, so parameters bind by name.
                coloumns.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));

                StringBuilder values = new StringBuilder();
                values.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters = new List<IDbDataParameter>();
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                // The device's own log type is translated into the stored log type for this device
                // type.
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                Kullancs3NSFullStatusPacket fsp = baseLog.ILog as Kullancs3NSFullStatusPacket;

                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.TAP.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_BEKAPCSOLVA.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_KAPCSOLAT_AKTIV.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GPRS_KAPCSOLAT_AKTIV.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.IN11.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.IN10.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.IN02.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                coloumns.Append(string.Format("{0}", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));

                // Booleans are stored as single characters through GetCharFromBool; numbers and
                // GPS doubles are passed through as they are.
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), fsp.Error));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.TAP.OszlopNev), DataRowValue.GetCharFromBool(fsp.IsTap)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_BEKAPCSOLVA.OszlopNev), DataRowValue.GetCharFromBool(fsp.IsGSMTap)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_KAPCSOLAT_AKTIV.OszlopNev), DataRowValue.GetCharFromBool(fsp.IsGSMKapcsolat)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GPRS_KAPCSOLAT_AKTIV.OszlopNev), DataRowValue.GetCharFromBool(fsp.IsGPRSKapcsolat)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GPS_VALOS.OszlopNev), DataRowValue.GetCharFromBool(fsp.IsGPSValos)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.IN11.OszlopNev), DataRowValue.GetCharFromBool(fsp.In11)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.IN10.OszlopNev), DataRowValue.GetCharFromBool(fsp.In10)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.IN02.OszlopNev), DataRowValue.GetCharFromBool(fsp.In02)));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev), fsp.GSMTereroSzazalek));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev), fsp.AkkuSzintSzazalek));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev), fsp.TapFeszultseg));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev), fsp.GPSSebessegKMH));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev), fsp.GPSMuholdakSzama));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev), fsp.GPSSzelessegDouble));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev), fsp.GPSHosszusagDouble));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KILOMETERORA.OszlopNev), fsp.Kilometerora));

                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.TAP.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_BEKAPCSOLVA.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_KAPCSOLAT_AKTIV.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GPRS_KAPCSOLAT_AKTIV.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GPS_VALOS.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.IN11.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.IN10.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.IN02.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));

                // Declared as a return value, so the repository can get the id from the returning
                // clause.
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                coloumns.Append(")");
                values.Append(")");

                return string.Format("{0} {1} returning id", coloumns.ToString(), values.ToString());
            }
            else
            {
                StringBuilder coloumns = new StringBuilder();
                coloumns.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));

                StringBuilder values = new StringBuilder();
                values.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters = new List<IDbDataParameter>();

                byte[] adat = new byte[0];
                // An entry with no payload stores the hex form of an empty array.
                if (baseLog.ILog != null)
                    adat = baseLog.ILog.Adat;

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                if (baseLog.LogTipus == (byte)Kullancs3NSLogType.Enum.TAXI_AZONOSITO_BELEPES)
                {
                    coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                    coloumns.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));

                    // These parameter names are fixed strings, so they bind only if the card
                    // column names produce the same @par_ names in the values list.
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_kartya_szam", ((PacketKartya)baseLog.ILog).KartyaSzam));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_kartya_szabvany", ((PacketKartya)baseLog.ILog).KartyaSzabvany));

                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                }

                coloumns.Append(string.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));

                // The hex text is cut to 250 characters so it fits the column; any longer payload
                // is stored only in part.
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(adat), 250)));

                values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                coloumns.Append(")");
                values.Append(")");

                return string.Format("{0} {1} returning id", coloumns.ToString(), values.ToString());
            }
        }

        /// <summary>
        /// Óra frissítő logika.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                // Sends the server's current UTC time once per hour; the first send happens on the
                // first pass.
                _sendDateTime();
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        /// <summary>
        /// Ping logika.
        /// </summary>
        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                // The interval, in minutes, comes from configuration. A failed ping throws into
                // MainProcess's handlers.
                _ping();
                _dtPingLogic = DateTime.Now.AddMinutes(Babilon.Szerver.ConfigSettings.PingLogicTimeout);
            }
        }

        /// <summary>
        /// Ciklusidő frissítő logika.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // The cycle time is stored as ushort, so passes longer than 65535 ms wrap.
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                // The cycle time on the display is refreshed at most every 10 seconds.
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        /// <summary>
        /// Beállítja a szinkronizálatlan naplók számát.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            _ap.ReadIndex = _olvasasiFileSorszam;
            _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            // Unsynced count = WriteIndex - ReadIndex; for example 120 - 100 = 20.
            _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
        }

        private void _refreshAllapotPacket()
        {
            // Copies the time and the display fields from the newest status entry into _ap, then
            // saves the state so it survives a reconnect.
            _ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            ((Kullancs3NSDisplayStatusBasePacket)_ap.StatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.ILog as Kullancs3NSFullStatusPacket);
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
        }
        #endregion

        #region Parancsok

        /// <summary>
        /// Lekérdezi a napló csomagot egy adott fájl pozícióval.
        /// </summary>
        /// <param name="fileSorszam"></param>
        /// <returns></returns>
        LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
        {

            DeviceLogger.AddLog(LogLevel.Information, string.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));

            LogReadResponseWithFileId lrbp = new LogReadResponseWithFileId();
            BasePacketWithData bpd = new BasePacketWithData(lrbp);
            // The sequence number is sent as 4 bytes in BitConverter order. The reply is parsed
            // straight into lrbp, and the call's boolean result is not checked.
            CallCommand(new BasePacketWithDataArray((byte)BaseCommand.ENUM.READ_LOG, BitConverter.GetBytes(fileSorszam)), bpd, Timeout);
            return lrbp;
        }

        /// <summary>
        /// Beállítások lekérdezése
        /// </summary>
        /// <returns>Paraméterezés.</returns>
        bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese.")); ;
            BasePacket bp = new BasePacket((byte)BaseCommand.ENUM.GET_PARAMETERS);
            BasePacketWithData bpd = new BasePacketWithData(settingsPacket);
            // The reply is parsed straight into the packet passed in, so the caller's settings
            // object is overwritten with the device's values.
            return CallCommand(bp, bpd, Timeout);
        }

        /// <summary>
        /// Beallítások küldése.
        /// </summary>
        /// <param name="settings"> Küldendő paraméterek.</param>
        /// <returns></returns>
        /// 
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData bpd = new BasePacketWithData(settings);
            bpd.Address = DeviceAddress;
            bpd.Command = (byte)BaseCommand.ENUM.SET_PARAMETERS;
            BasePacket b = new BasePacket();
            // The device address is set on the data packet so the settings are sent to this
            // device.
            return CallCommand(bpd, b, Timeout, parancs);
        }

        /// <summary>
        /// Beállítja az eszköz beállítás verzióját.
        /// </summary>
        /// <param name="verzio"></param>
        /// <returns></returns>
        bool _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            // A 3-byte argument: a leading 0, then the version in BitConverter order. On a
            // little-endian machine, version 0x0102 gives {0x00, 0x02, 0x01}.
            byte[] parameterek = new byte[3];
            parameterek[0] = 0x00;
            byte[] ver = System.BitConverter.GetBytes(verzio);
            parameterek[1] = ver[0];
            parameterek[2] = ver[1];

            BasePacketWithDataArray bpd = new BasePacketWithDataArray((byte)BaseCommand.ENUM.SET_PARAMETERS_VERSION, parameterek);

            return CallCommand(bpd, new BasePacket(), Timeout);
        }

        void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
            // UTC is sent both by the hourly sync and by a TIME command from the queue.
            PacketOraPontositoSzerver a = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData bpd = new BasePacketWithData((byte)BaseCommand.ENUM.TIME, DeviceAddress, a);
            CallCommand(bpd, new BasePacket(), Timeout, parancs);
        }
        /// <summary>
        /// ID kibővített lekérdezése.
        /// </summary>
        /// <returns></returns>
        bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData bpd = new BasePacketWithData(idExtendedPacket);
            // ID 22 and status 16 are sent with a one-byte argument of 69, selecting the extended
            // reply.
            return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 69 }), bpd, Timeout);
        }

        /// <summary>
        /// Status lekérdezése.
        /// </summary>
        /// <returns></returns>
        bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData bpd = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 69 }), bpd, Timeout);
        }

        void _reset(DBParancs parancs)
        {
            // The reset packet carries the command id.
            BasePacketWithData bpd = new BasePacketWithData((byte)BaseCommand.ENUM.RESET_NEXT_BOOT, new ResetPacket(parancs.Id));
            BasePacket bpr = new BasePacket();
            CallCommand(bpd, bpr, Timeout, parancs);
        }

        bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            // Carries both the command id and the file sequence number, so the device knows where
            // to continue counting after the reset.
            PacketGyariAllapotWithFileId a = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", a.RecordId, a.FileIndex));
            BasePacket b = new BasePacket();
            // The factory reset gets 15 s on top of the normal timeout, and INIC gets 12 s.
            return CallCommand(new BasePacketWithData((byte)BaseCommand.ENUM.RESTORE_FACTORY_STATE, a), b, Timeout + 15000, parancs);
        }

        void _inic(uint fileSorszam, DBParancs parancs = null)
        {
            // The device is given the database sequence number; the caller then resets its read
            // counter to the same value.
            PacketInicWithFileId a = new PacketInicWithFileId(fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            BasePacketWithData bpd = new BasePacketWithData((byte)BaseCommand.ENUM.INIC, DeviceAddress, a);
            CallCommand(bpd, new BasePacket(), Timeout + 12000, parancs);

        }

        bool _ping()
        {
            // A single fixed argument byte is sent, and a 1-byte reply buffer is prepared.
            BasePacketWithDataArray bpda = new BasePacketWithDataArray((byte)BaseCommand.ENUM.PING, new byte[] { 175 });
            BasePacketWithDataArray bpdaresp = new BasePacketWithDataArray();
            bpdaresp.Adatok = new byte[1];
            return CallCommand(bpda, bpdaresp, Timeout);
        }

        void _off(DBParancs parancs = null)
        {
            // Power-off, sleep and keep are each sent with a default-built packet and tied to the
            // queued command when one is given.
            OffPacket a = new OffPacket();
            BasePacketWithData bpd = new BasePacketWithData((byte)BaseCommand.ENUM.OFF, DeviceAddress, a);
            CallCommand(bpd, new BasePacket(), Timeout, parancs);
        }

        void _sleep(DBParancs parancs = null)
        {
            PacketSleep a = new PacketSleep();
            BasePacketWithData bpd = new BasePacketWithData((byte)BaseCommand.ENUM.SLEEP, DeviceAddress, a);
            CallCommand(bpd, new BasePacket(), Timeout, parancs);
        }

        void _keep(DBParancs parancs = null)
        {
            KeepPacket a = new KeepPacket();
            BasePacketWithData bpd = new BasePacketWithData((byte)BaseCommand.ENUM.KEEP, DeviceAddress, a);
            CallCommand(bpd, new BasePacket(), Timeout, parancs);
        }

        #endregion
    }
}
