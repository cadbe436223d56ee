/*
 * Drives one SMS-sending device over the packet link. StartProcess identifies the device, records
 * the connection, applies pending firmware commands and loads stored state and settings; after
 * that, MainProcess is called repeatedly and runs a fixed sequence of logics, each gated by its
 * own next-due DateTime. Those logics poll status, keep the parameter version of the database and
 * device in step, execute queued commands, send queued notification SMS messages, read incoming
 * ones and enforce an hourly send limit. They share the status packet, the state packet _ap and
 * the display packet pushed to the form. EndProcess writes counters, state bytes and the XML back
 * to the database.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;

using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.SMSKuldo
{
    /// <summary>
    /// Each method works on one connected device identified by DeviceAddress; the _dt fields below
    /// hold the next time a logic may run, and a logic only acts once the clock has passed that
    /// value.
    /// </summary>
    public class SMSKuldoDevice : Device, IDevice
    {
        public const byte BASE_ADDRESS = 0xff;
        /// <summary>
        /// Number of firmware bytes carried by each flash-write packet; the flash address advances
        /// by this much after every accepted packet, and progress is computed from it.
        /// </summary>
        private static int PACKETSIZE = 128;
        /// <summary>
        /// Firmware images are looked up in this folder under the program path; GetFirmware returns
        /// -1 when it does not exist.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
        private static string naploTablaNev = Parser.GetNaploTablaNev(DBEszkozTipus.ATFOLYAS_MERO.Id, 0); 
        /// <summary>
        /// Settings version last read from the database; _beallitasLogic compares it with the
        /// version the device reports in its status packet to decide whether to push or pull
        /// settings.
        /// </summary>
        private ushort _beallitasVerzio;
        private HibaItemList _hibaItemList;
        /// <summary>
        /// Next time the form display may be refreshed; advanced by one second after each check.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtStatusLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtSMSKuldoLogic;
        /// <summary>
        /// Next time the hourly SMS count is checked; advanced by one minute.
        /// </summary>
        private DateTime _dtSMSKuldoLogicEllenorzes;
        private DateTime _dtSMSFogadoLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;        
        private DateTime _dtCiklusIdoRefreshLogic;

        #region packets        
        /// <summary>
        /// Holds the ID packet plus the ParancsTablaRekordId that StartProcess uses to look up the
        /// pending initialisation command.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        /// <summary>
        /// Filled by _getID in StartProcess; its serial number and software version drive
        /// identification and the firmware-update decision.
        /// </summary>
        private IDPacketNew _idPacket;
        /// <summary>
        /// Overwritten by every _getStatus call; its ParamsVersion, GSM flags and SMS status are
        /// read by the settings and SMS logics.
        /// </summary>
        private StatusPacket _statusPacket;        

        //Beállítás packets
        private SMSKuldoParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
        #endregion

        //Display Packets
        public DeviceInformation _deviceInformation;

        //state packets
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Device state packet; its StatusBasePacket is cast to SMSKuldoDisplayStatusBasePacket
        /// wherever the send-enable flag or the SMS counters are read or changed, and its bytes are
        /// saved on EndProcess and reloaded on StartProcess.
        /// </summary>
        public SMSKuldoAllapotPacket _ap;

        //Command packet        
        private List<DBParancs> _listCommands;

        //Functional members
        private long _ertesitesVerzio;
        /// <summary>
        /// Timestamps of SMS messages confirmed as sent through _sendSMS; entries older than one
        /// hour are pruned once a minute by _smsKuldoLogicEllenorzes.
        /// </summary>
        private List<DateTime> _listElkuldottSMS;

        //Üzenetküldés esetén
        private uint _fileSorszam;
        private uint _rekordSorszam;

        //Repositoryk
        KuldottSMSFelhasznalonakRepository _repoKuldottSMSFelhasznalonak;

        /// <summary>
        /// Writes firmware of the given version to the device and sends the boot-loader command. It
        /// returns false without writing when the device already runs that version, when no
        /// firmware file is found, when address sync fails five times or when flash clearing fails,
        /// and it returns true only after every packet has been accepted. Progress is saved after
        /// each accepted packet to a per-serial text file in the boot-loader folder, and that file
        /// is deleted when the transfer ends or is aborted because the firmware file has
        /// disappeared.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool result = false;
                //Ellenorizni kell a kuldendo verziozo es az aktualis verziozot
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog($"{GyariSzam}",
                                        TalsaTix.Log.LogLevel.Information,
                                        " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).",
                                        _idPacket.SzoftverVerzio, verzio);
                    return result;
                }

                DeviceLogger.AddLog($"{GyariSzam}",
                                    TalsaTix.Log.LogLevel.Information,
                                    " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!",
                                    _idPacket.SzoftverVerzio, verzio);

                // GetFirmwareData returns null when no file of this version exists for the device
                // type, which ends the update with false.
                var data = GetFirmwareData(verzio);
                if (data == null)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return result;
                }

                //Hexenc file-nál le kell szedni az első 16 bájtot. Ellenorizni kell ezt        
                byte[] hexenc = TalsaTix.Communications.Packets.GetBytesFromString("HEXENC");

                bool ishexenc = true;
                // Compares the first six bytes of the image with the ASCII bytes of the marker; a
                // match means the file carries a 16-byte header that must be removed before
                // flashing.
                for (int i = 0; i < hexenc.Length; i++)
                {
                    if (data[i] != hexenc[i])
                    {
                        ishexenc = false;
                        break;
                    }
                }

                if (ishexenc)
                {
                    // For a 1040-byte hexenc image this leaves a 1024-byte array holding bytes 16
                    // to 1039.
                    byte[] tempdata = new byte[data.Length - 16];
                    System.Buffer.BlockCopy(data, 16, tempdata, 0, tempdata.Length);
                    data = tempdata;
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                                        TalsaTix.Log.LogLevel.Debug,
                                        "A firmware elejerol a hexenc levagva!");
                }
                
                int count = 0;
                bool hasaddr = false;

                // Tries address synchronisation up to five times; the first success ends the loop,
                // and five failures return false before anything is erased.
                while (count < 5)
                {
                    if (!_pd._AddrSyncLogic(DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                    {
                        count++;
                        continue;
                    }                        
                    hasaddr = true;
                    break;
                }

                if (!hasaddr) return false;

                bool SEND_CLEAR_PACKET = false;
                // The condition is always true here because the flag is set to false on the line
                // above, so the flash is always cleared before writing starts.
                if (!SEND_CLEAR_PACKET)
                {
                    BasePacket clearCommand = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray clearResponse = new BasePacketWithDataArray();
                    if (!CallCommand(clearCommand, clearResponse, Timeout))
                    {
                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                                            TalsaTix.Log.LogLevel.Error,
                                            "Clear parancsra nem érkezett válasz.");
                        return result;
                    }

                    // A zero in the first response byte is treated as a failed clear, and the
                    // update stops before any sector is written.
                    if (clearResponse.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                                            TalsaTix.Log.LogLevel.Error,
                                            "Clear parancs végrehajtása sikertelen volt.");
                        return result;
                    }
                }
                    
                // One request packet and one response packet are reused for the whole transfer;
                // only Data and FlashAddress change between calls.
                FlashWriteRequestPacket flashWriteRequestPacket = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                BasePacketWithData flashWriteRequestBasePacket = new BasePacketWithData(flashWriteRequestPacket);
                flashWriteRequestBasePacket.Command = Command.FLASH_IRAS;

                FlashWriteResponsePacket flashWriteResponsePacket = new FlashWriteResponsePacket();
                BasePacketWithData flashWriteResponseBasePacket = new BasePacketWithData(flashWriteResponsePacket);

                int sectorerrorcount = 0;

                // Reads the image in PACKETSIZE chunks straight into the request packet's Data
                // buffer, so the next chunk is only read after the current one has been accepted.
                using (MemoryStream ms = new MemoryStream(data as byte[]))
                {
                    // The last chunk can be shorter than PACKETSIZE; the bytes after it keep
                    // whatever the previous chunk left in the buffer.
                    int readcount = ms.Read(flashWriteRequestPacket.Data, 0, PACKETSIZE);
                    int i = 1;
                    while (readcount > 0)
                    {
                        if (readcount <= 0)
                            break;

                        // A call that gets no answer within 10000 ms ends the whole update at
                        // once, while a negative answer leaves address and data unchanged, so the
                        // same sector is sent again on the next pass.
                        if (!CallCommand(flashWriteRequestBasePacket, flashWriteResponseBasePacket, 10000))
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                                                TalsaTix.Log.LogLevel.Error,
                                                "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}",
                                                flashWriteRequestBasePacket.PacketID,
                                                flashWriteRequestPacket.FlashAddress);
                            return result;
                        }
                        else if (!flashWriteResponsePacket.IsSuccess)
                        {
                            DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                                                TalsaTix.Log.LogLevel.Error,
                                                "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}",
                                                flashWriteRequestBasePacket.PacketID,
                                                flashWriteRequestPacket.FlashAddress,
                                                flashWriteResponsePacket.IsSuccess);
                            sectorerrorcount++;
                            // Six consecutive rejected sectors end the update; any accepted sector
                            // resets the counter to zero.
                            if (sectorerrorcount > 5)
                            {
                                DeviceLogger.AddLog($"{GyariSzam}",
                                                    TalsaTix.Log.LogLevel.Error,
                                                    "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return result;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog($"{GyariSzam}",
                                                TalsaTix.Log.LogLevel.Debug,
                                                "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}",
                                                flashWriteRequestBasePacket.PacketID,
                                                flashWriteRequestPacket.FlashAddress, i);
                            sectorerrorcount = 0;
                            // Only an accepted sector moves the address forward, so after packets
                            // 0, 1 and 2 the next write goes to address 384.
                            flashWriteRequestPacket.FlashAddress += (uint)PACKETSIZE;

                            readcount = ms.Read(flashWriteRequestPacket.Data, 0, PACKETSIZE);

                            // Uses the count of accepted packets before incrementing it; for a
                            // 1024-byte image the first accepted packet gives 1*128/1024*100 =
                            // 12.5, stored as 12, and later values pass 100 on a final short chunk
                            // only if the image length is not a multiple of 128.
                            byte percent = (byte)((double)i++ * PACKETSIZE / data.Length * 100);
                            DeviceLogger.AddLog($"{GyariSzam}",
                                                TalsaTix.Log.LogLevel.Debug,
                                                "Letöltése állapota: {0}%",
                                                percent);

                            //Szektor sikeres, elmentjük a file-ba a statust                            
                            try
                            {
                                // The file holds three lines: the firmware version, the packet
                                // size and the already incremented packet counter.
                                File.WriteAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"),
                                new string[] { verzio.ToString(), PACKETSIZE.ToString(), i.ToString() });
                            }
                            catch (Exception ex) { LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!"); }                            
                            //---
                                                
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            // Bumping Verzio makes the form treat the display packet as changed
                            // when AddDeviceInformation is called.
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        //File info ellenorzes
                        bool isHexFWFile = false;
                        FileInfo fInfo;                        
                        // Checked after every packet: if the firmware file can no longer be found,
                        // progress is reset, the status file is removed and the update returns
                        // false.
                        if (GetFirmware(verzio, out fInfo, out isHexFWFile) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);

                            if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                            {
                                File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));
                            }
                            return result;
                        }
                    }
                }                                

                //Letöltés eredményesen befejeződött, töröljük a file-t
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt")))
                {
                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, $"{_idPacket.GyariSzam}.txt"));
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                //Ujraindul                
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, "BootLoader parancs kuldese...");                
                // The boot-loader command is sent without waiting for an answer, since the device
                // is expected to restart into the new firmware.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes());
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, "A frissites sikeres volt.");
                result = true;
                return result;        
            }
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                // The exception is logged here and rethrown, so callers still see the failure; the
                // finally block below runs in every case.
                throw ex;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the progress bar always ends at
                // zero and the display is refreshed on the next _deviceInformationRefreshLogic
                // pass.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;                
            }
        }

        /// <summary>
        /// Converts the text with ASCII and searches for those bytes in the data.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, System.Text.Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Returns the index of the first position where all of value appears in data, or -1. For
        /// data {1,2,3,2,3} and value {2,3}, the match starts at index 1; a match that would run
        /// past the end of data is cut off by the bounds check and does not count.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            int result;
            for (int i = 0; i < data.Length; i++)
            {
                result = 0;
                while (i + result < data.Length && data[i + result] == value[result])
                {
                    result++;
                    if (result == value.Length) return i;
                }
            }

            return -1;
        }

        public byte[] GetAESKey()
        {
            string key = "";
            return System.Text.Encoding.ASCII.GetBytes(key);
        }

        public byte[] GetCRCBytes(byte[] data)
        {
            // The two-byte check starts from the fixed seeds 0xC2 and 0xB3. osszeg is a sum that wraps
            // modulo 256 and kizaroVagy is an XOR of all bytes, so for data {0x01, 0x02} the result is
            // {0xC5, 0xB0}.
            byte osszeg = 0xC2; //Összeg
            byte kizaroVagy = 0xB3; //Bitenkénti kizáró vagy
            foreach (byte b in data)
            {
                osszeg += b;
                kizaroVagy ^= b;
            }
            return new byte[] { osszeg, kizaroVagy };
        }

        /// <summary>
        /// Searches the firmware folder for a file of the requested version for this device type.
        /// Plain hex files are checked before hexenc files, so when both exist the plain one is
        /// chosen with isHexEnc false. It returns the version on success and -1 otherwise, with fi
        /// left null. A file whose version cannot be read is logged and skipped.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo dInfo = new DirectoryInfo(FIRMWAREDIRECTORY);
            //Ellenorizni kell, hogy a directory letezik-e!!
            if (!dInfo.Exists) return -1;

            List<FileInfo> fis = Device.GetHexFirmwareFiles(dInfo, DBDevice.EszkozTipus.Id);
            List<FileInfo> fishexenc = Device.GetHexencFirmwareFiles(dInfo, DBDevice.EszkozTipus.Id);
            if (fis.Count == 0 && fishexenc.Count == 0) return -1;
            //Verzioellenorzes            
            foreach (FileInfo item in fis)
            {
                try
                {
                    // Matching uses the version taken from the file name, not any version stored
                    // inside the file.
                    if (GetFileVersion(item) == verzio)
                    {
                        fi = item;
                        return verzio;
                    }
                }
                catch (Exception ex) { LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!"); }
            }

            foreach (FileInfo item in fishexenc)
            {
                try
                {
                    if (GetFileVersion(item) == verzio)
                    {
                        fi = item;
                        isHexEnc = true;
                        return verzio;
                    }
                }
                catch (Exception ex) { LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!"); }
            }
            return -1;
        }

        //Az az igazi verzio, nem az ami a file-ban szerepel!!!
        private int GetFileVersion(FileInfo fileInfo)
        {
            string[] fileNameParts = fileInfo.Name.Split('.');
            if (fileNameParts.Length < 3) return 0;

            int version = 0;
            int.TryParse(fileNameParts[1], out version);
            return version;
        }

        /// <summary>
        /// Comparison for sorting that puts higher file-name versions first: with versions 3 and 5
        /// it returns 5 - 3 = 2, so the version 5 file comes first.
        /// </summary>
        private int FirmwareComparison(FileInfo first, FileInfo second)
        {
            return GetFileVersion(second) - GetFileVersion(first);
        }
                
        /// <summary>
        /// A függvény az eszköz által a verzio szamban meghatározott firmware datait adja vissza a fileból, ha nem sikerult kivalasztani, akkor null-al ter vissza
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexEnc = false;
            // The return value is not used; the outcome is judged only from whether fi was set and
            // still exists.
            GetFirmware(verzio, out fi, out isHexEnc);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }

            DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            // Reads the whole file into memory; the hexenc header is removed later in BootLoader,
            // not here.
            return File.ReadAllBytes(fi.FullName);
        }

        /// <summary>
        /// Konstruktor, ahol felépülnek a Device alap paraméterei és a display packetek amik belépéskor elküldésre kerülnek a formnak
        /// Ezeket a DBDevice-ból vesszük
        /// </summary>
        /// <param name="device"></param>
        public SMSKuldoDevice(DBDevice device)
        {
            // Only copies identity values and resets timers here; packets that need the connection
            // are built later in StartProcess.
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;

            // MaxErrorCount is what the failure branch of _parancsElvegzoLogic subtracts from a
            // command's state, so with 0 the state is written back unchanged.
            MaxErrorCount = 0;

            // Every timer starts at construction time, so on the first MainProcess pass each
            // time-gated logic is already due and runs at once.
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtSMSKuldoLogic = DateTime.Now;
            _dtSMSKuldoLogicEllenorzes = DateTime.Now;
            _dtSMSFogadoLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;

            _hibaItemList = new HibaItemList();

            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusPacket = new StatusPacket();

            IsConnected = true;

            // Starts empty, so the hourly send limit counts only SMS messages sent during this
            // connection.
            _listElkuldottSMS = new List<DateTime>();

            _fileSorszam = 0;
            _rekordSorszam = 0;
        }

        /// <summary>
        /// A DBDeviceban letárolasra kerültek az adatok az eszközrol. Ezek alapján class felépitése.
        /// Annak érdekében, hogy itt is biztosan meglegyenek a paraméterek, ugyankkor jelenlegi az eszkoz megegyezik az adatbázisba elmenttel, lekérem itt is és XMLt létrehozom itt is.
        /// </summary>
        public override void StartProcess()
        {
            // The repository is created here and not in the constructor because it needs the
            // database manager, which is only used from StartProcess onward.
            _repoKuldottSMSFelhasznalonak = new KuldottSMSFelhasznalonakRepository(new RepositoryInfo(_dm));

            //ID beolvasás
            _getID(_idPacket);
            _idExtendedPacket.IDPacket = _idPacket;
            
            // The serial number reported by the device replaces the one taken from the database
            // record in the constructor.
            GyariSzam = _idPacket.GyariSzam;
                        
            //Logolás
            if (_idPacket.GyariSzam == 0)
            {
                Babilon.Szerver.Program.LogInformation($"Az eszköz gyári száma az ID válaszban: 0!");                
                DeviceLogger.AddLog($"{_idPacket.GyariSzam}", TalsaTix.Log.LogLevel.Information, $"Az eszköz gyári száma az ID válaszban: 0!");
                // A device reporting serial number 0 is disconnected before any database row is
                // written for it.
                _pd.Disconnect();
                return;
            }
            Babilon.Szerver.Program.LogInformation($"{NAME} CSATLAKOZOTT, GYÁRI SZÁM: {GyariSzam}, HARDVER: {DBDevice.HardverString}, NÉV: {DBDevice.Nev}, REKORD_ID: {DBDevice.Id}");
            //Eszköz tabla frissitese defaultokkal
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            //XMLból hibák létrehozása
            foreach (var item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                // Only fault types already present in the new list take over the stored
                // IsGenerated flag; types found only in the stored XML are ignored.
                if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
            }
            //Display packet
            _deviceInformation = new DeviceInformation(DBDevice);
            // The display packet starts at version 2; each later change raises this number so the
            // form can tell updates apart.
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData((byte)2, EszkozRekordId, _deviceInformation);
            //Állapot packet
            _dbCsatlakozas = new DBCsatlakozas();
            _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
            _dbCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);            
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;
            // The command list is loaded before the status poll so that firmware updates can run
            // first.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            //Szoftverfrissites
            foreach (var item in _listCommands)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                                    TalsaTix.Log.LogLevel.Debug,
                                    $"Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {item.Kod.ToString("X2")}, Parancs Id: {item.Id}");

                // Code 12 is a firmware update whose first parameter byte is the target version.
                // Success marks the command done with state 2 and ends the start sequence because
                // the device restarts. A false result caused by the device already running that
                // version also marks the command done. Any other failure throws, which stops
                // StartProcess.
                if (item.Kod == 12)
                {
                    if (BootLoader(item.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(item, 2);
                        IsConnected = false;
                        return;
                    }
                    else if (_idPacket.SzoftverVerzio == item.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(item, 2);
                        break;
                    }
                    else
                    {
                        throw new Exception("Szoftverfrissítés sikertelen!");
                    }
                }
            }

            // The first status read fills ParamsVersion, GSM flags and the other fields used by
            // the logics in MainProcess.
            _getStatus(_statusPacket);

            //Függőben levő parancs ellenőrzése, ha inic prancsnál elhasalt, akkor van rá mód, hogy ne kuldjuk ki ujra
            DBParancs inicParancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
            //Ha pedig esetleg elhasalt akkor teljesitettnek fogja jelöli
            if (inicParancs.Kod > 0 && inicParancs.Allapot < 2)
            {
                _repoParancs.ParancsAllapot(inicParancs, 2);
            }
            // Reloaded because the firmware step and the state change above may have altered the
            // command list.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            
            _ap = new SMSKuldoAllapotPacket();
            //---
            string allapotHex = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            // The last saved state comes back from the database as hex text; when it is missing or
            // cannot be parsed, a fresh packet is kept and the error is only logged.
            if (!String.IsNullOrEmpty(allapotHex))
            {
                try
                {
                    SMSKuldoAllapotPacket apTemp = new SMSKuldoAllapotPacket();
                    apTemp.FromBytes(Packets.GetByteArrayFromHexText(allapotHex));
                    _ap = apTemp;
                }
                catch (Exception ex)
                {
                    LogException(ex, "StartProcess", $"Eszköz állapot értelmezés >> Hiba a {NAME} Start Processzben");
                }
            }            
            _deviceInformation.AllapotPacket = _ap;
            // Overlays the current status onto the restored state and stamps it with server time.
            _refreshAllapot();
            //---
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as SMSKuldoParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, $"Adatbázisban levő paraméter verzió: {_beallitasVerzio}; státuszban levő paraméter verzió: {_statusPacket.ParamsVersion}");
            //---
            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            _calcSettingsPCVariables();
            //---
            _form.AddDeviceInformation(_dbpwd);
        }

        /// <summary>
        /// One pass of the device loop. Each logic checks its own timer, so a pass usually does
        /// little; the order keeps command handling ahead of the SMS logics and measures the cycle
        /// time last. A CommunicationException marks the device disconnected, while any other
        /// exception is logged and reported by email, leaving the connection open for the next
        /// pass.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // The tick count at the start of the pass is what _ciklusIdoRefreshLogic subtracts
                // to get the cycle time.
                _tickcount = Environment.TickCount;//Infó megjelenítése
                _deviceInformationRefreshLogic(); ;
                _eszkozFrisstioLogic();
                _beallitasLogic();
                _parancsElvegzoLogic();
                _beallitasPCLogic();
                _statusLogic();
                _smsKuldoLogic();
                _smsFogadoLogic();
                _smsKuldoLogicEllenorzes();
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException cex)
            {
                LogException(cex, "MainProcess", $"Hiba a {NAME} Main Processzben");                
                IsConnected = false;
            }
            catch (Exception ex)
            {
                LogException(ex, "MainProcess", $"Hiba a {NAME} Main Processzben");

                try
                {
                    // Sending the email is wrapped in its own try so that a failed email cannot
                    // turn a logged error into an unhandled one.
                    Babilon.Szerver.Program.SendHibaEmail($"{NAME} Main Processz hiba! EszközId: {EszkozRekordId}; gyári szám:{_idPacket.GyariSzam}, Név: {DBDevice.Nev}, Megjegyzés: {DBDevice.Megjegyzes}, szoftververzió: {_idPacket.SzoftverString}; Csatorna: {_pd.Csatorna.Nev}; HIBA: {ex.ToString()}");
                }
                catch (Exception exe)
                {
                    LogException(exe, "MainProcess", $"Exception >> Hiba a {NAME} Main Processzben");
                }
            }
        }

        /// <summary>
        /// Persists the session when the device goes away. The connection record gets its end time
        /// first; then the packet counters, restart count and state bytes are written. The XML and
        /// the final display update are written only when StartProcess has finished.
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

                if (_ap != null)
                    _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                //A végén fénykor rakok elmentek egy xml fájlt.
                if (isStartProcessFinished)
                {
                    // The in-memory fault list replaces the one loaded from XML, so IsGenerated
                    // flags changed during the session are saved.
                    DBDevice.HibaItemList = _hibaItemList;
                    Xml.XmlExtendedDocument xml = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);
                    DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug,
                                $"Eszköz XML: {xml.OuterXml}");

                    //Display packet
                    if (_deviceInformation != null)
                    {
                        _deviceInformation.Verzio++;
                        _form.AddDeviceInformation(_dbpwd);
                    }

                }
            }
        }

        /// <summary>
        /// Drops the references to packets and display data; EndProcess needs several of them, so
        /// it has to run before this.
        /// </summary>
        public override void DisposeDevice()
        {
            _statusPacket = null;
            _idPacket = null;

            //Display packets
            _deviceInformation = null;

            //state packets
            _ap = null;
            _dbCsatlakozas = null;            

            _dbpwd = null;

            _settingsPacket = null;
        }

        /// <summary>
        /// Ez hívódik meg, amikor eszköztől érkezett packet.
        /// Itt számoljuk a fogadott csomagokat.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(TalsaTix.Communications.ReceivedPacket rp)
        {
            // The count is only kept in memory here and is written to the database in EndProcess
            // through _kuldottFogadottCsomagokSzamaFrissitoLogic.
            DBDevice.FogadottCsomagok++;
        }

        /// <summary>
        /// Kuldott es fogadott csomagokat szammolo logika
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            // Writes the counters accumulated in DBDevice as they stand.
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

                        
        /// <summary>
        /// Eszköz formon infó frissítése logika     
        /// Amikor valamiért valtozik az eszkoz, akkor a deviceInformation.Verzio++
        /// Kell egy 1 masodperces késleltetés, mert mindig valtozik itt-ott.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            // Logics only set _isDeviceInformationChanged; this method pushes at most one display
            // update per second however many changes happened in between.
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

        /// <summary>
        /// Eszközhöz küldött parancsok elvégzése logikája    
        /// Lekérdezi és addig csinálja csak a dolgát, amíg hiba nem jön...
        /// Ha minden sikeresen lement, akkor maga állítja át a parancsok állapotát
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            // The command list is reloaded from the database only when the new-command flag is
            // set; otherwise the list left from StartProcess or the previous reload is used.
            if (IsUjParancs)
            {
                DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, $"Van új parancs");

                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // A ping is sent before any command is run; if it fails the method returns before the
            // list is cleared, so the same commands are tried on the next pass.
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return; //Ha pedig elhasal a csomag sikertelen
                }
            }

            foreach (DBParancs item in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}",
                        TalsaTix.Log.LogLevel.Debug, $"Parancs végrehajtása... Parancs kód (hex): {item.Kod.ToString("X2")}, Parancs Id: {item.Id}");

                    // A firmware command always ends the connection, whether it succeeds or fails;
                    // on failure the exception reaches the outer catch, which updates the command
                    // state.
                    if (item.Kod == 12)
                    {
                        try
                        {
                            if (!BootLoader(item.Parameterek[0]))
                            {
                                IsConnected = false;
                                throw new Exception("Szoftverfrissítés sikertelen!");
                            }
                            //Sikeres
                            IsConnected = false;
                        }
                        catch (Exception ex)
                        {
                            IsConnected = false;
                            throw ex;
                        }
                    }
                    else if (item.Kod == 34)
                    {
                        ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).IsSMSKuldesEngedelyezve = true;
                        this._gyariAllapot(_fileSorszam, _rekordSorszam, item);
                        IsConnected = false;
                    }
                    else if (item.Kod == 32)
                    {
                        ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).IsSMSKuldesEngedelyezve = true;
                        this._reset(item);
                        IsConnected = false;
                    }
                    else if (item.Kod == 36)
                    {
                        ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).IsSMSKuldesEngedelyezve = true;
                    }
                    else if (item.Kod == 1)
                    {
                        //Ujraindulasok szamanak nullazasa
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    //Kuldott, fogadott csomagok szamanak nullazasa
                    else if (item.Kod == 5)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    //Beállítások prancs | 68                    
                    else if (item.Kod == 68)
                    {   
                        SMSKuldoParameters ps = new SMSKuldoParameters();                     
                        ps.FromBytes(item.Parameterek);
                        //Beallitas eltaroljuk
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, ps);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);                        
                        DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, $"Adatbázisban levő paraméter verzió: {_beallitasVerzio}; Státuszban levő paraméter verzió: {_statusPacket.ParamsVersion}");
                        //Kulon kell meghívni, mivel a _beallitasLogic nem fut le + nem is triggerelünk az ujBeallitas parancsra + _setSettings kuldi a beallitas verziot magatol
                        if (_statusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(ps, item);
                        }
                    }
                    else if (item.Kod == 100005)
                    {
                        SendSMSEszkozPacket sendSMSPacket = new SendSMSEszkozPacket();
                        sendSMSPacket.FromBytes(item.Parameterek);
                        DBDevice eszkoz = _repoEszkoz.EszkozLekerdezes(sendSMSPacket.EszkozId);
                        if (eszkoz != null)
                        {
                            _sendSMSEszkoz(eszkoz, sendSMSPacket, item);
                        }
                    }
                    else
                    {
                        // Codes below 0xFF are sent unchanged as the command byte; larger codes
                        // are mapped to a device command through Command.GetCommand using the
                        // device type.
                        if (item.Kod < 0xFF)
                        {
                            //Mert kulomben hiba, hogy tok uresnek jelzi
                            BasePacketWithDataArray response = new BasePacketWithDataArray()
                            {
                                Adatok = new byte[] { }
                            };
                            CallCommand(new BasePacketWithDataArray((byte)item.Kod, item.Parameterek), response, Timeout, item);
                        }
                        else
                        {
                            byte compCommand = Command.GetCommand(item.Kod, DBDevice.EszkozTipus.Id);
                            //Mert kulomben hiba, hogy tok uresnek jelzi
                            BasePacketWithDataArray response = new BasePacketWithDataArray()
                            {
                                Adatok = new byte[] { }
                            };
                            CallCommand(new BasePacketWithDataArray(compCommand, item.Parameterek), response, Timeout, item);

                        }
                    }

                    // Reached only when no exception was thrown: state 2 marks the command done,
                    // and any reply text the call put into item.Valasz is stored.
                    _repoParancs.ParancsAllapot(item, 2);
                    if (!String.IsNullOrEmpty(item.Valasz)) _repoParancs.ParancsValasz(item);
                }
                catch (Exception ex)
                {
                    //Ha nem sikerult, sikertelen jelzessel rakja el egy negativ erteket
                    //Torli a parancsot
                    try
                    {
                        // A command whose state is below the configured threshold is deleted after
                        // its state is written; otherwise only the state is written.
                        if ((short)item.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(item, (short)((short)item.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(item);
                        }
                        else
                            _repoParancs.ParancsAllapot(item, (short)((short)item.Allapot - MaxErrorCount));
                    }
                    catch (Exception exPT)
                    {
                        LogException(exPT, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // The list is emptied after every pass, so a command that failed is not tried again
            // until the list is reloaded from the database.
            _listCommands.Clear();
        }

        /// <summary>
        /// Beállítás logika
        /// </summary>
        private void _beallitasLogic()
        {
            // Runs at most every 5 seconds and keeps the device parameters in step with the
            // database in one direction per pass.
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, $"Van új beállítás");

                    // The settings are reloaded only when the database version really changed, so
                    // a flag set without a version change costs one version query.
                    ushort temp = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (temp != _beallitasVerzio)
                    {
                        _beallitasVerzio = temp;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as SMSKuldoParameters;
                    }
                    IsUjBeallitas = false;
                }

                if (_statusPacket.ParamsVersion == 65534)//DefaultValue
                {
                    // When the device reports this value, its settings are read from the device
                    // and stored, not overwritten from the database.
                    _getSettingsAll();
                }
                else if (_statusPacket.ParamsVersion != _beallitasVerzio)
                {
                    //Itt nincs rá szükség, hogy status packet verziója módosuljon, maga a set_settings ezt elvégzi
                    _setSettingsAll(_settingsPacket);
                }
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Alapból is behivjuk a getbeallitast, ha nem ugyanaz, akkor ez fut le, amikor kiizzuk hogy lekerdezzuk a beallitast
        /// </summary>
        private void _getSettingsAll()
        {
            //Eszköz beállítások lekérdezése
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, (SMSKuldoParameters)_settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            //Settings value lekérdezése a beállítás alapján
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Replaces the current settings with p, stamps the database version on it and sends it.
        /// The local status version is set even when the send fails; the next status poll brings
        /// back the device's real version and the settings are sent again if it still differs.
        /// </summary>
        private void _setSettingsAll(SMSKuldoParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Beallitas PC logika
        /// </summary>
        private void _beallitasPCLogic()
        {
            // Reloads the PC-side settings at most every 5 seconds and only when they were flagged
            // as changed.
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog($"DeviceID: {GyariSzam}", TalsaTix.Log.LogLevel.Debug, $"Van új PC beállítás");                    
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;
                }
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Ez a függvény minden beállítás-módosításkor lefut.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
        }

        /// <summary>
        /// Eszköz frissítő logika
        /// Ha a kapcsoló alapján valóban törölni akarjuk az eszközt
        /// </summary>        
        private void _eszkozFrisstioLogic()
        {
            // Runs only after the device record was flagged as refreshed. A deleted record or a
            // changed serial number disconnects the device, and the flag stays set in those cases;
            // otherwise the flag is cleared.
            if (IsDBDeviceRefreshed)
            {
                DBDevice eszkoz = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (eszkoz == null)
                {                    
                    LogInformation($"Az eszköz már nem szerepel az adatbázisban! eszközId: {EszkozRekordId}");
                    IsConnected = false;
                }
                else if (eszkoz.GyariSzam != DBDevice.GyariSzam)
                {                    
                    LogInformation($"Az eszköz gyári szám megváltozott! eszközId: Id:{EszkozRekordId} Gyári szám: {eszkoz.GyariSzam}");
                    IsConnected = false;
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }
        

        /// <summary>
        /// Status lekérdezés logika        
        /// </summary>
        private void _statusLogic()
        {
            // Polls status every 5 seconds and copies it into _ap, then marks the display as
            // changed so the next display refresh pushes it.
            if (_dtStatusLogic < DateTime.Now)
            {
                _getStatus(_statusPacket);
                _refreshAllapot();
                _isDeviceInformationChanged = true;
                _dtStatusLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _smsKuldoLogic()
        {
            // Nothing is sent while sending is disabled, whether by the hourly limit or from the
            // loaded state.
            if (((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).IsSMSKuldesEngedelyezve)
            {
                if (_dtSMSKuldoLogic < DateTime.Now)
                {
                    //Ha fejlécből látom hogy sms szolgáltatás címzett megváltozott, akkor le kell kérnem
                    if (_ertesitesVerzio < _pd.TablaVerzio.FelhasznaloErtesitesVerzio)
                    {
                        //Ha be van kapcsolva és van MŰködési engedély
                        if ((_statusPacket.GSMPowerOn > 0) && (_statusPacket.GSMConnectionActive > 0))
                        {
                            List<DBErtesites> temp = _repoErtesites.ErtesitesNincsSMSKuldveLekerdezes();
                            //Ha nincs rekord még ellenoriztuk a fejlécet, de nincs mit küldeni igy lekéri a legnagyobb verziojut.
                            if (temp.Count == 0)
                                _ertesitesVerzio = _pd.TablaVerzio.FelhasznaloErtesitesVerzio;
                            else
                            {

                                // The local version advances to the highest version among
                                // successful sends. With local version 5 and items 6, 7 and 8
                                // where 8 fails, it ends at 7, so the next pass queries again.
                                foreach (var item in temp)
                                {
                                    if (_sendSMS(item))
                                    {
                                        if (item.FelhasznaloErtesitesVerzio > _ertesitesVerzio)
                                            _ertesitesVerzio = item.FelhasznaloErtesitesVerzio;
                                    }

                                }
                            }
                        }
                        else //Ha nincs bekapcsolva a gsm vagy elfogyott a hitel
                        {
                            _dtSMSKuldoLogic = DateTime.Now.AddSeconds(10);
                            return;
                        }
                    }
                    _dtSMSKuldoLogic = DateTime.Now.AddSeconds(1);
                }
            }
        }

        /// <summary>
        /// Az elmúlt egy órában elküldött SMS-ek számát ellenőrzi, ha túl sok, letiltja a küldést.
        /// </summary>
        private void _smsKuldoLogicEllenorzes()
        {
            if (_dtSMSKuldoLogicEllenorzes < DateTime.Now)
            {
                // Expired timestamps are collected first and removed afterwards because the list
                // cannot be changed while it is being enumerated.
                List<DateTime> torlendo = new List<DateTime>();
                int aktualisOsszKuldottSMSDarab = 0;
                foreach (var item in _listElkuldottSMS)
                {
                    if (item < DateTime.Now.AddHours(-1))
                    {
                        torlendo.Add(item);
                    }
                    else
                    {
                        aktualisOsszKuldottSMSDarab++;
                    }
                }
                foreach (var item in torlendo)
                {
                    _listElkuldottSMS.Remove(item);
                }

                // More than 1000 sends within the last hour disables sending; only commands 32, 34
                // and 36 in _parancsElvegzoLogic set the flag back to true.
                if (aktualisOsszKuldottSMSDarab > 1000)
                    ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).IsSMSKuldesEngedelyezve = false;

                _dtSMSKuldoLogicEllenorzes = DateTime.Now.AddMinutes(1);
            }
        }

        private void _smsFogadoLogic()
        {
            if (_dtSMSFogadoLogic < DateTime.Now)
            {
                // Reads one received SMS every 5 seconds; a nonzero first byte in the phone number
                // array is taken as a message being present.
                ReadSMSPacket temp = _readSMS();
                if (temp.TelefonszamArray[0] != 0)
                {
                    this._repoKuldottSMSFelhasznalonak.FogadottSMSRegisztracio(EszkozRekordId, temp.Telefonszam, temp.Uzenet);
                    ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).FogadottSMSDarab++;
                    // The message is cleared on the device only after it was stored in the
                    // database and counted.
                    _clearSMS();
                }
                _dtSMSFogadoLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                _sendDateTime();
                // Sends the server clock to the device once an hour.
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);                
            }
        }

        /// <summary>
        /// Csak akkor probalja pingelgetni az eszkozt, amikor a beallitas - es a parancslogikak nem futnak
        /// </summary>
        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                _ping();
                // The ping interval is read in minutes from the configuration.
                _dtPingLogic = DateTime.Now.AddMinutes(Babilon.Szerver.ConfigSettings.PingLogicTimeout);
            }
        }
                
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // Milliseconds from the start of the current pass up to this point; the cast to
                // ushort keeps only the low 16 bits, so 70000 ms shows as 4464.
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        //---

        private void _refreshAllapot()
        {            
            // Status values are copied first, then the timestamp is set from server time both as
            // DateTime and as MicroDateTime.
            _ap.RefreshFromStatus(_statusPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);            
        }

        /// <summary>
        /// Sends one notification with command 80 and then blocks, polling status every 100 ms for
        /// up to 30 seconds until SMSStatusz is 2. A first response byte of 0 returns false without
        /// changing the notification. An accepted send is marked in progress, then either sent or
        /// set back to needing a send on timeout or disconnect. Because it blocks, the rest of
        /// MainProcess waits meanwhile.
        /// </summary>
        private bool _sendSMS(DBErtesites ertesites)
        {
            try
            {
                BasePacketWithData bpwd = new BasePacketWithData((byte)80, new SendSMSPacket(ertesites));
                BasePacketWithDataArray bpwda = new BasePacketWithDataArray();
                StatusPacket sp = new StatusPacket();

                // The return value is not checked; acceptance is judged only from the first
                // response byte.
                this.CallCommand(bpwd, bpwda, Timeout);
                //Darab novelese
                if (bpwda.Adatok[0] > 0)
                {
                    ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).OsszKuldottSMSDarab++;
                    _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.Folyamatban);

                    this.DeviceLogger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, $"SMS folyamatban. felhasználó: {ertesites.Felhasznalo.Nev}, telefonszám: {ertesites.Felhasznalo.Telefonszam}, üzenet: {ertesites.SMSUzenet}");

                    DateTime endTime = DateTime.Now.AddSeconds(30);
                    while (endTime > DateTime.Now)
                    {
                        if (!IsConnected)
                        {
                            _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.KuldeniKell);
                            return false;
                        }
                        _getStatus(sp);
                        if (sp.SMSStatusz == 2)
                        {
                            // Marking the notification as sent and registering the SMS for the
                            // user are committed together in one transaction.
                            _dm.DBPort.BeginTransaction(true);
                            _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.Elkuldve);
                            this._repoKuldottSMSFelhasznalonak.KuldottSMSFelhasznalonakRegisztracio(this.EszkozRekordId, ertesites.Felhasznalo, ertesites.SMSUzenet);
                            this.DeviceLogger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, $"SMS elküldve. felhasználó: {ertesites.Felhasznalo.Nev}, telefonszám: {ertesites.Felhasznalo.Telefonszam}, üzenet: {ertesites.SMSUzenet}");
                            _dm.DBPort.Commit();

                            ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).SikeresKuldottSMSDarab++;

                            // Only SMS messages confirmed here count toward the hourly limit; a
                            // timestamp equal to one already in the list is not added again.
                            DateTime dt = DateTime.Now;
                            if (!_listElkuldottSMS.Contains(dt))
                                _listElkuldottSMS.Add(dt);
                            return true;
                        }
                        System.Threading.Thread.Sleep(100);
                    }

                    _repoErtesites.ErtesitesSMSAllapot(ertesites, DBErtesitesSMSAllapot.KuldeniKell);
                    this.DeviceLogger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, $"SMS nem lett elküldve. felhasználó: {ertesites.Felhasznalo.Nev}, telefonszám: {ertesites.Felhasznalo.Telefonszam}, üzenet: {ertesites.SMSUzenet}");
                    return false;
                }
                return false;
            }
            catch (Exception e)
            {
                // The exception is rethrown after rollback and logging, so it ends the current
                // pass in _parancsElvegzoLogic or MainProcess.
                this._dm.DBPort.Rollback();
                this.LogException(e, "_sendSMS", "");
                throw e;
            }
        }

        /// <summary>
        /// Sends a command-supplied SMS with command 80 and waits for it the same way _sendSMS
        /// does, but it changes no notification state and adds no timestamp, so these sends do not
        /// count toward the hourly limit. The target number is copied onto the device object before
        /// it is logged and registered.
        /// </summary>
        private bool _sendSMSEszkoz(DBDevice eszkoz, SendSMSEszkozPacket p, DBParancs parancs)
        {
            try
            {
                SendSMSPacket ssp = new SendSMSPacket();
                ssp.Telefonszam = p.Telefonszam;
                ssp.Uzenet = p.Uzenet;
                eszkoz.Telefonszam = ssp.Telefonszam;
                BasePacketWithData bpwd = new BasePacketWithData((byte)80, ssp);
                BasePacketWithDataArray bpwda = new BasePacketWithDataArray();
                StatusPacket sp = new StatusPacket();
                this.CallCommand(bpwd, bpwda, Timeout, parancs);

                //Darab novelese
                if (bpwda.Adatok[0] > 0)
                {
                    this.DeviceLogger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, $"SMS folyamatban. telefonszám: {ssp.Telefonszam}, üzenet: {ssp.Uzenet}");
                    ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).OsszKuldottSMSDarab++;

                    DateTime endTime = DateTime.Now.AddSeconds(30);
                    while (endTime > DateTime.Now)
                    {
                        if (!IsConnected)
                        {                            
                            return false;
                        }
                        _getStatus(sp);
                        if (sp.SMSStatusz == 2)
                        {
                            this._repoKuldottSMSFelhasznalonak.KuldottSMSEszkozRegisztracio(this.EszkozRekordId, eszkoz, ssp.Uzenet);
                            this.DeviceLogger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, $"SMS elküldve. eszköz: {eszkoz.Nev}, telefonszám: {eszkoz.Telefonszam}, üzenet: {ssp.Uzenet}");
                            ((SMSKuldoDisplayStatusBasePacket)_ap.StatusBasePacket).SikeresKuldottSMSDarab++;
                            return true;
                        }
                        System.Threading.Thread.Sleep(100);
                    }

                    this.DeviceLogger.AddLog("SMSSender", TalsaTix.Log.LogLevel.Information, $"SMS nem lett elküldve. eszköz: {eszkoz.Nev}, telefonszám: {eszkoz.Telefonszam}, üzenet: {ssp.Uzenet}");
                    return false;
                }
                return false;
            }
            catch (Exception e)
            {
                this.LogException(e, "_sendSMSEszkoz", "");
                throw e;
            }
        }

        /// <summary>
        /// Command 84 reads one received SMS; the response is parsed into rsp, which is returned as
        /// filled.
        /// </summary>
        private ReadSMSPacket _readSMS()
        {
            BasePacket bp = new BasePacket((byte)84);
            ReadSMSPacket rsp = new ReadSMSPacket();
            BasePacketWithData response = new BasePacketWithData(rsp);

            CallCommand(bp, response, Timeout);
            return rsp;
        }

        /// <summary>
        /// Command 82 is sent with an empty response packet; its result is not checked.
        /// </summary>
        private void _clearSMS()
        {
            BasePacket bp = new BasePacket((byte)82);
            BasePacket response = new BasePacket();

            CallCommand(bp, response, Timeout);
        }

        /// <summary>
        /// Getsetting packet
        /// </summary>
        /// <param name="settingsPacket"></param>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, $"Eszköz beállítások lekerdezese.");

            BasePacket request = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData response = new BasePacketWithData(settingsPacket);

            return CallCommand(request, response, Timeout);
        }

        /// <summary>
        /// Beallitasok Setsetting, amikor mukodik
        /// </summary>
        /// <param name="settings"></param>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {            
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData request = new BasePacketWithData(settings);
            request.Address = DeviceAddress;
            request.Command = Command.SET_SETTINGS_ALL;
            BasePacket response = new BasePacket();
            return CallCommand(request, response, Timeout, parancs);
        }

        /// <summary>
        /// Sends the settings version as three bytes: 0, then the low and high bytes from
        /// BitConverter, which on a little-endian host turns version 300 into {0, 0x2C, 0x01}.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, $"Eszkoz beállítás verzió beállítása. Verzio: {verzio}");
            byte[] data = new byte[3];
            data[0] = 0; //!!!!FONTOS Itt az alsó bájt legyen a 0 Használatban lesz később a 2. bájt is
            byte[] verzioBajtok = BitConverter.GetBytes(verzio);
            data[1] = verzioBajtok[0];
            data[2] = verzioBajtok[1];

            BasePacketWithDataArray request = new BasePacketWithDataArray(Command.SET_SETTING, data);
            CallCommand(request, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Ora pontosito packet kuldese
        /// </summary>
        /// <param name="parancs"></param>
        private void _sendDateTime(DBParancs parancs=null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, "Ora pontosito.");
            // Carries the server's local time as it is at the moment of sending.
            PacketOraPontositoSzerver _respPacket = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacket request = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, _respPacket);
            CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// ID packet
        /// </summary>
        /// <param name="idPacket"></param>
        private bool _getID(IDPacketNew idPacket)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, $"Eszköz azonositó lekérdezése.");
            BasePacket request = new BasePacket(Command.ID_NEW);
            BasePacketWithData response = new BasePacketWithData(idPacket);

            return CallCommand(request, response, Timeout);
        }

        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, $"Eszköz azonositó kibővített változatának lekérdezése.");
            // Same command as _getID, with one data byte added that asks for the extended answer
            // parsed into IDExtendedPacket.
            BasePacketWithDataArray request_ = new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 69 });
            BasePacketWithData response = new BasePacketWithData(idExtendedPacket);

            return CallCommand(request_, response, Timeout);
        }

        /// <summary>
        /// Status packet
        /// </summary>
        /// <param name="statusPacket"></param>
        private bool _getStatus(StatusPacket statusPacket)
        {
            // The status answer is parsed into the passed packet, so _sendSMS can poll with its
            // own packet without overwriting _statusPacket.
            BasePacketWithData request = new BasePacketWithData(statusPacket);

            return CallCommand(new BasePacket(Command.STATUS), request, Timeout);

        }

        private void _reset(DBParancs parancs)
        {
            // The command record id travels in the reset packet so the device can refer to the
            // command.
            BasePacketWithData request = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket response = new BasePacket();

            CallCommand(request, response, Timeout, parancs);
        }

        private bool _gyariAllapot(uint fileSorszam, uint rekordSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId packet = new PacketGyariAllapotWithFileId(parancs.Id, rekordSorszam, fileSorszam);
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, $"Eszköz gyári állapotba állítása. ParancsRecrodId: {packet.RecordId}, rekord Sorszám: {packet.RecordIndex}, file sorszám: {packet.FileIndex}");
            BasePacket response = new BasePacket();
            // Factory reset gets 15000 ms more than the normal timeout because the device answers
            // only after it has finished.
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, packet), response, Timeout + 15000, parancs);
        }

        private void _inic(uint fileSorszam, uint rekordSorszam, DBParancs parancs = null)
        {
            PacketInicWithFileId packet = new PacketInicWithFileId(fileSorszam, rekordSorszam);
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, $"Inicializálás parancs. Rekord sorszám: {rekordSorszam}, File sorszám: {fileSorszam}");
            BasePacketWithData request = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, packet);

            // Initialisation gets 12000 ms more than the normal timeout.
            CallCommand(request, new BasePacket(), Timeout + 12000, parancs);            
        }

        /// <summary>
        /// Ping olyan paranccsal kell, amire válaszol az eszköz
        /// </summary>
        private bool _ping()
        {
            // Sends one fixed data byte and reserves a one-byte answer; the result reports only
            // whether the device replied.
            BasePacketWithDataArray request = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
            BasePacketWithDataArray response = new BasePacketWithDataArray();
            response.Adatok = new byte[1];

            return CallCommand(request, response, Timeout);
        }
    }
}
