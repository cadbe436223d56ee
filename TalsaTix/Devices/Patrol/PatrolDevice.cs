/*
 * Drives one connected patrol unit for the life of its connection. StartProcess identifies the
 * unit, restores persisted state and may run a pending firmware update. MainProcess is called
 * repeatedly and runs timer-gated routines in a fixed order. EndProcess writes the connection end,
 * counters, display state and notification flags back. Each pass reads at most one log file by
 * index, stores it in per-device tables inside a transaction, and builds a GPS odometer from
 * consecutive status entries. Asynchronous packets from the unit only set fields that the next
 * pass acts on.
 */
using System;
using System.Collections.Generic;

using System.Text;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using TalsaTix.Log;
using TalsaTix.Classes;
using System.IO;

namespace TalsaTix.Devices.Patrol
{
    public class PatrolDevice : Device, IDevice
    {
        #region Változók
        /// <summary>
        /// Number of bytes sent in each flash write. It is also saved in the per-device resume
        /// file, and a resume is honoured only when the saved size equals this value, because the
        /// saved index counts packets of this size.
        /// </summary>
        static int PACKETSIZE = Babilon.Szerver.ConfigSettings.BootLoaderPacketSize;
        /// <summary>
        /// Folder that GetFirmware scans for firmware images, under the program path.
        /// </summary>
        static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
        /// <summary>
        /// Per-device log table names, built in the constructor from the record Id: Id 17 gives
        /// ESZKOZ_NAPLO_17 and ESZKOZ_NAPLO_SPEC_17. Status entries go to the first table. Every
        /// other entry type, and the card, odometer and area records, go to the second.
        /// </summary>
        private string _naploTablaNev = "";
        private string _naploTablaNevSpec = "";
        /// <summary>
        /// Log file index the database is known to hold. Every stored or placeholder file sets it
        /// equal to _olvasasiFileSorszam, and the factory-state and init commands send it to the
        /// unit.
        /// </summary>
        private UInt32 _adatbazisFileSorszam;
        /// <summary>
        /// Next log file index to request from the unit. It starts at the database's last stored
        /// index plus one and only moves forward: by one per stored file, or by a jump when the
        /// unit has written past MaxNaploIndex.
        /// </summary>
        private UInt32 _olvasasiFileSorszam;
        /// <summary>
        /// Settings version the database holds for this device. Every five seconds the unit's
        /// reported ParamsVersion is compared with it to decide whether settings must be read from
        /// the unit or pushed to it.
        /// </summary>
        private UInt16 _beallitasVerzio = 0;
        /// <summary>
        /// Edge-trigger flags keyed by the numbers registered in the constructor. A notification is
        /// registered only when its flag goes from false to true, so a condition detected again and
        /// again produces one notification.
        /// </summary>
        private HibaItemList _hibaItemList;
        /// <summary>
        /// Each _dt...Logic field holds the earliest time its routine may run again. All of them
        /// start at construction time, so every gated routine runs on the first MainProcess pass
        /// and then reschedules itself.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtTeruletFigyelesLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtNaploLyukLekerdezesLogic;
        IDExtendedPacket _idExtendedPacket;
        IDPacketNew _idPacket;
        StatusExtendedPacket _statusExtendedPacket;
        PatrolParameters _settingsPacket;
        ParametersPC _settingsPacketPC;
        public DeviceInformation _deviceInformation;
        DBCsatlakozas _dbCsatlakozas;
        public PatrolAllapotPacket _ap;
        /// <summary>
        /// Newest status entry seen so far. Its timestamp decides which later status entries add to
        /// the odometer, and its data feeds the display state in _refreshAllapotPacket, so ILog
        /// must always hold a PatrolFullStatusPacket.
        /// </summary>
        public BaseLogPacket _utolsoNaploStatus = null;
        /// <summary>
        /// Newest log entry of any type. StartProcess sets it to DateTime.MinValue so the first
        /// entry read replaces it.
        /// </summary>
        public BaseLogPacket _utolsoNaplo = null;
        /// <summary>
        /// Commands loaded from the database. _parancsElvegzoLogic runs them once and clears the
        /// list, and it is reloaded only when IsUjParancs is set.
        /// </summary>
        List<DBParancs> _listCommands;
        /// <summary>
        /// Set by DeviceReceivedPacketListProcess when the unit reports a settings version. A
        /// non-null value means an answer is still owed; _asyncParameterVerzioValaszLogic sends it
        /// and clears the field.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion = null;
        private DateTime _dtStatusLogic;
        private Boolean _isTeruletFigyeles = false;
        /// <summary>
        /// Two opposite corners of the monitored area, as latitude (psz) and longitude (ph). When
        /// all four are zero the check is skipped even if area monitoring is switched on.
        /// </summary>
        private double psz1 = 0;
        private double ph1 = 0;
        private double psz2 = 0;
        private double ph2 = 0;
        /// <summary>
        /// When set, log type 66 raises notification 506 and types 64 and 65 clear its flag, in
        /// _naploFileAdatbazisbaIrasa.
        /// </summary>
        private Boolean _isWatchdogRiasztas = false;
        PatrolNaploRepository _repoPatrolNaplo;
        EszkozUtvonalRepository _repoEszkozUtvonal;
        EszkozUtvonalCsomopontRepository _repoEszkozUtvonalCsomopont;

        #endregion

        #region Boot Loader
        /// <summary>
        /// Writes firmware version verzio to the unit packet by packet and then sends the boot
        /// loader command. Returns true only after every packet was accepted, and false early if
        /// the unit already runs that version, no image is found, the clear fails or a write fails.
        /// Progress is saved after each packet to a text file named by serial number, so a later
        /// call for the same version and packet size continues from the saved packet without
        /// clearing. Exceptions are logged and rethrown.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool retVal = false;

                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).",
                        _idPacket.SzoftverVerzio, verzio);
                    return retVal;
                }
                else
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!",
                        _idPacket.SzoftverVerzio, verzio);
                }

                byte[] firmwareData = GetFirmwareData(verzio);
                if (firmwareData == null)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return retVal;
                }

                #region Hexenc ellenorzese

                // An image whose first bytes spell HEXENC carries a 16-byte header. The header is
                // removed before sending, so flash address zero receives the first byte after it.
                byte[] hexEncIdent = Packets.GetBytesFromString("HEXENC");

                Boolean isHexEnc = true;

                for (int i = 0; i < hexEncIdent.Length; i++)
                {
                    if (firmwareData[i] != hexEncIdent[i])
                    {
                        isHexEnc = false;
                        break;
                    }
                }

                if (isHexEnc)
                {
                    byte[] hexEncData = new byte[firmwareData.Length - 16];

                    Buffer.BlockCopy(firmwareData, 16, hexEncData, 0, hexEncData.Length);
                    firmwareData = hexEncData;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }
                #endregion

                #region BootLoader folytatása
                // The resume file has three lines: firmware version, packet size, and the 1-based
                // number of the next packet to send. A parse error is only logged and leads to a
                // full download, and so does a version or size mismatch.
                bool folytatas = false;
                int fileIndex = 0;
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {
                        string[] bootLoaderFileAdat = File.ReadAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                        byte szoftverVerzio = Byte.Parse(bootLoaderFileAdat[0]);
                        int packetSize = Int32.Parse(bootLoaderFileAdat[1]);
                        fileIndex = Int32.Parse(bootLoaderFileAdat[2]);

                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, String.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", szoftverVerzio, packetSize, fileIndex));
                        if (szoftverVerzio == verzio && packetSize == PACKETSIZE)
                        {
                            folytatas = true;
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, String.Format("BootLoader letöltésének folytatása a {0}. indextől", fileIndex));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "BootLoaderFile értelmezése", "");
                    }
                }
                #endregion

                // A fresh download erases the flash first. A resumed one must skip this step, or
                // the packets already written would be lost. The update stops when CallCommand
                // reports failure or the first response byte is 0.
                if (!folytatas)
                {
                    #region Clear
                    BasePacket reqCom = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray respCom = new BasePacketWithDataArray();

                    if (!CallCommand(reqCom, respCom, Timeout))
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return retVal;
                    }
                    if (respCom.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return retVal;
                    }
                    #endregion
                }           

                #region Program szektorok letöltése
                // One request object and one response object are reused for every packet. Each
                // stream read refills w.Data in place, and w.FlashAddress starts at zero and moves
                // by PACKETSIZE per packet.
                FlashWriteRequestPacket w = new FlashWriteRequestPacket((uint)0, new byte[PACKETSIZE]);
                BasePacketWithData bap = new BasePacketWithData(w);
                bap.Command = (byte)CommandCodes.SD_WRITE;

                FlashWriteResponsePacket ful = new FlashWriteResponsePacket();
                BasePacketWithData bapul = new BasePacketWithData(ful);
                int retryCount = 0;
                using (MemoryStream sr = new MemoryStream(firmwareData))
                {
                    // packetCount is the 1-based number of the packet currently held in w.Data.
                    int count = sr.Read(w.Data, 0, PACKETSIZE);
                    int packetCount = 1;

                    while (count > 0)
                    {
                        // Skips packets already written. With a saved index of 3, two more reads
                        // take packetCount from 1 to 3 and move the address forward by two packet
                        // sizes, so packet 3 is sent next. On later iterations the inner condition
                        // is false, so the skip happens only once.
                        if (folytatas)
                        {
                            while (packetCount < fileIndex && count > 0)
                            {
                                count = sr.Read(w.Data, 0, PACKETSIZE);
                                packetCount++;
                                w.FlashAddress += (UInt32)PACKETSIZE;
                            }
                        }

                        // Stops the loop when a saved resume index points past the end of the
                        // image.
                        if (count <= 0) break;

                        #region Adat küldése
                        // When CallCommand returns false the whole update stops at once. A
                        // negative reply instead keeps the same data and address, so the next loop
                        // iteration sends the packet again.
                        if (!CallCommand(bap, bapul, 10000))
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", bap.PacketID, w.FlashAddress);
                            return retVal;
                        }
                        if (!ful.IsSuccess)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", bap.PacketID, w.FlashAddress, ful.IsSuccess);

                            // retryCount counts consecutive rejections and is reset on every
                            // success. The sixth rejection in a row stops the update.
                            retryCount++;

                            if (retryCount > 5)
                            {
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return retVal;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", bap.PacketID, w.FlashAddress, packetCount);
                            retryCount = 0;
                            w.FlashAddress += (UInt32)PACKETSIZE;
                            count = sr.Read(w.Data, 0, PACKETSIZE);

                            // Progress uses packetCount before its increment. With a packet size
                            // of 256 and a 2560-byte image, the first success gives 1 * 256 / 2560
                            // * 100 = 10%, and the resume file then records 2, the next packet to
                            // send.
                            byte allapot = (byte)(((double)(packetCount++) * (double)PACKETSIZE / ((double)firmwareData.Length)) * 100);
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", allapot);
                            try
                            {
                                // Saving progress is best effort. A failed write is only logged
                                // and the download continues, so a later resume may start from an
                                // older saved index.
                                File.WriteAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), packetCount.ToString() });
                            }
                            catch (Exception ex)
                            {
                                LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }
                            // Each accepted packet publishes its progress straight away rather
                            // than waiting for _deviceInformationRefreshLogic.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = allapot;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        FileInfo fi;
                        Boolean isHexEncFile = false;

                        // Checked after every packet. If the firmware file for this version can no
                        // longer be found, the download stops, the progress display resets, and
                        // the resume file is deleted so the next attempt starts with a clear.
                        if (GetFirmware(verzio, out fi, out isHexEncFile) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                            }
                            return retVal;
                        }
                        #endregion
                    }
                }

                #endregion

                #region Boot loader elindítasa
                // The resume file is removed before the boot command, so a completed download is
                // never resumed.
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray respC = new BasePacketWithDataArray();
                // The boot loader command is written straight to the link with no reply awaited,
                // and success is reported as soon as it has been sent.
                _pd.Send(_pd.PacketInterpreter, new BasePacket((byte)CommandCodes.BOOT_LOADER, DeviceAddress).ToBytes());

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");

                retVal = true;

                return retVal;
                #endregion
            }
            #region Hibakezelés
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // The finally block runs on every exit, including the early returns and the
                // rethrow. It always resets the shown progress and asks for a display refresh.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
            #endregion
        }
        /// <summary>
        /// Both overloads return the start index of the first place where value occurs in data,
        /// comparing byte by byte from each start position, or -1 when no position matches. The
        /// string overload encodes value as ASCII first.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }
        private static int IndexOf(byte[] data, byte[] value)
        {
            for (int index = 0; index < data.Length; index++)
            {
                var currentIndex = 0;
                while (data[index + currentIndex] == value[currentIndex])
                {
                    ++currentIndex;
                    if (currentIndex == value.Length)
                        return index;
                }
            }
            return -1;
        }
        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("");
        }
        /// <summary>
        /// Returns two check bytes: a wrapping byte sum seeded with 0xC2 and a running XOR seeded
        /// with 0xB3. For data {0x01, 0x02} the sum is 0xC2+1+2 = 0xC5 and the XOR is
        /// 0xB3^0x01^0x02 = 0xB0, giving {0xC5, 0xB0}. Empty data gives {0xC2, 0xB3}.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte a, b;
            byte szum1 = 0xC2;
            a = 0xB3;
            foreach (byte i in data)
            {
                szum1 += i;
                a ^= i;
            }
            b = szum1;
            return new byte[] { b, a };
        }
        /// <summary>
        /// Finds a firmware file of version verzio among the plain and HEXENC files listed for this
        /// device type. Returns verzio on a match, and -1 when the folder is missing, both lists
        /// are empty or no name matches. Plain files are searched first, so a plain file wins when
        /// both kinds carry the version, and isHexEnc tells which list matched. A file whose
        /// version cannot be read is logged and skipped.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out Boolean isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists) return -1;

            List<FileInfo> lfi = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            List<FileInfo> lfiHexenc = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            if (lfi.Count == 0 && lfiHexenc.Count == 0) return -1;

            foreach (FileInfo f in lfi)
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

            foreach (FileInfo f in lfiHexenc)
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
        /// Reads the version from the second dot-separated part of the file name. "patrol.12.hex"
        /// gives 12. A name with fewer than three parts, or a non-numeric second part, gives 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] temp = a.Name.Split(new char[] { '.' });
            if (temp.Length < 3) return 0;

            int retVal = 0;

            Int32.TryParse(temp[1], out retVal);

            return retVal;
        }
        /// <summary>
        /// Used as a Comparison, this sorts higher versions first. Versions 3 and 5 give 5 - 3 = 2,
        /// so the version-3 file is placed after the version-5 file.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            int retval = 0;
            retval = GetFileVersion(b) - GetFileVersion(a);//a fordítva van!

            return retval;
        }
        /// <summary>
        /// Loads the whole firmware file into memory. If GetFirmware finds no file, it logs the
        /// version and the unit's hardware string and returns null, which BootLoader treats as a
        /// failed update. GetFirmware's return value is ignored; only the out file is checked.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo f;
            Boolean isHex = false;
            GetFirmware(verzio, out f, out isHex);
            if (f == null || !f.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }
            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", f.FullName);
            byte[] retData;
            retData = File.ReadAllBytes(f.FullName);
            return retData;
        }
        #endregion

        /// <summary>
        /// Takes the identity, address and table names from the database record and registers
        /// notification items 258, 259 and 506. Later code reads these items through the indexer,
        /// so they must be present. MaxErrorCount of 3 is the amount subtracted from a command's
        /// state on each failed attempt.
        /// </summary>
        public PatrolDevice(DBDevice device)
        {
            this.DBDevice = device;
            _naploTablaNev = String.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = String.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            MaxErrorCount = 3;
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtTeruletFigyelesLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtNaploLyukLekerdezesLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _hibaItemList = new HibaItemList();
            HibaItem hi = new HibaItem(258);
            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);
            hi = new HibaItem(259);
            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);
            hi = new HibaItem(506);
            _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();
            IsConnected = true;
        }
        #region StartProcess
        /// <summary>
        /// Runs once per connection, before MainProcess. The order matters, because later steps use
        /// the ID packet, _ap and the repositories created here. A pending boot loader command is
        /// handled before status and settings are read. If the unit is not yet on that version, the
        /// method ends after the update attempt and the connection is dropped whatever the outcome.
        /// </summary>
        public override void StartProcess()
        {
            _repoPatrolNaplo = new PatrolNaploRepository(new RepositoryInfo(_dm));
            _repoEszkozUtvonal = new EszkozUtvonalRepository(new RepositoryInfo(_dm));
            _repoEszkozUtvonalCsomopont = new EszkozUtvonalCsomopontRepository(new RepositoryInfo(_dm));            
            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;

            GyariSzam = _idPacket.GyariSzam;
            // A serial number of zero in the ID reply disconnects the unit before any database
            // work for this connection is done.
            if (_idPacket.GyariSzam == 0)
            {
                Babilon.Szerver.Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(String.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            Babilon.Szerver.Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}",
                NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            // Restores the notification flags that EndProcess saved, but only for the item types
            // registered in the constructor. Any other stored types are ignored.
            foreach (HibaItem item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
            }

            // The display packet wraps _deviceInformation. Later code increases Verzio and
            // republishes _dbpwd rather than building a new packet.
            _deviceInformation = new DeviceInformation(DBDevice);
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);//Statikus alapértelmezett packet inicializálása

            #region fileOsszeHasonlitas
            // The database stores the last log file index it holds, so reading resumes at the next
            // one: a stored 41 sets both counters to 42.
            DBEszkozSeged eszkozSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);

            _adatbazisFileSorszam = (uint)(eszkozSeged.FileSorszam + 1);
            _olvasasiFileSorszam = _adatbazisFileSorszam;
            #endregion

            // The connection record is opened with the link name and server time. EndProcess
            // completes the same record with the disconnect time.
            _dbCsatlakozas = new DBCsatlakozas() { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            #region SzoftverFrissítési parancs
            foreach (DBParancs c in _listCommands)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", c.Kod.ToString("X2"), c.Id));
                // If the unit already runs the commanded version, the command is marked done, the
                // search stops and start-up continues normally. A successful update marks the
                // command done and ends the connection.
                if (c.Kod == (uint)CommandCodes.BOOT_LOADER)
                {
                    if (_idPacket.SzoftverVerzio == c.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(c, (short)DBParancsAllapot.Elvegezve);
                        break;
                    }
                    if (BootLoader(c.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(c, (short)DBParancsAllapot.Elvegezve);
                        IsConnected = false;
                        return;
                    }

                    // After a failed update the command's state is lowered by MaxErrorCount. If
                    // the state loaded with the list is already below the configured limit, the
                    // command is also deleted. With a limit of -5, states 0 and -3 are only
                    // lowered, and at -6 the command is deleted too. The connection is dropped in
                    // every case.
                    System.Threading.Thread.Sleep(1000);
                    if ((short)c.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                    {
                        _repoParancs.ParancsAllapot(c, (short)((short)c.Allapot - MaxErrorCount));
                        _repoParancs.ParancsTorles(c);
                    }
                    else
                        _repoParancs.ParancsAllapot(c, (short)((short)c.Allapot - MaxErrorCount));
                    IsConnected = false;
                    return;
                }
            }
            #endregion

            // The unit's current status seeds the newest status entry with the current time. Log
            // status entries older than that add no distance, unless the saved state below
            // supplies an older timestamp.
            _getStatusExtended(_statusExtendedPacket);
            _utolsoNaploStatus = new BaseLogPacket();
            _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
            _utolsoNaploStatus.ILog = _statusExtendedPacket.PatrolFullStatusPacket;

            _utolsoNaplo = new BaseLogPacket();
            _utolsoNaplo.DTDatumIdo = DateTime.MinValue;


            #region ParancsTablaRekordId értelmezése
            // The ID reply carries a command record Id. Unless it is 0 or UInt32.MaxValue, the
            // matching command is marked done when its code is positive and its state is below
            // Elvegezve.
            if (_idExtendedPacket.ParancsTablaRekordId != 0 && _idExtendedPacket.ParancsTablaRekordId != UInt32.MaxValue)
            {
                DBParancs tempParancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);

                if (tempParancs.Kod > 0 && tempParancs.Allapot < (short)DBParancsAllapot.Elvegezve)
                {
                    _repoParancs.ParancsAllapot(tempParancs, (short)DBParancsAllapot.Elvegezve);
                }
            }
            #endregion

            // Reloaded because the steps above may have changed command states.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            // Display state built from the live status and stamped with server time; the saved
            // values below then overwrite selected fields.
            _ap = new PatrolAllapotPacket(_statusExtendedPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            string allapotAdatbazisbol = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott állapot: {0}", allapotAdatbazisbol));
            // Values the unit does not report are restored from the state EndProcess saved:
            // odometer, last movement time, and the time and GPS fields of the newest status. This
            // lets odometer accumulation continue from the saved position. A parse failure is
            // logged, and the unit's own values are kept.
            if (!String.IsNullOrEmpty(allapotAdatbazisbol))
            {
                try
                {
                    PatrolAllapotPacket apTemp = new PatrolAllapotPacket();

                    apTemp.FromBytes(Packets.GetByteArrayFromHexText(allapotAdatbazisbol));
                    (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora = (apTemp.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora;
                    DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisból kiolvasott kilóméteróra állás: {0}", (apTemp.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora));
                    (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).DTUtolsoMozgas = (apTemp.StatusBasePacket as PatrolDisplayStatusBasePacket).DTUtolsoMozgas;
                    _utolsoNaploStatus.DTDatumIdo = apTemp.DTDatumIdo;
                    _utolsoNaploStatus.UDatumIdo = apTemp.DatumIdo;

                    PatrolFullStatusPacket psp = _utolsoNaploStatus.ILog as PatrolFullStatusPacket;
                    PatrolDisplayStatusBasePacket pdsp = apTemp.StatusBasePacket as PatrolDisplayStatusBasePacket;
                    psp.GPSHosszusagDouble = pdsp.GPSHosszusag;
                    psp.GPSSzelessegDouble = pdsp.GPSSzelesseg;
                    psp.IsGPSValos = pdsp.IsGPSValos;
                    psp.GPSSebessegKMH = pdsp.GPSSebessegKMH;
                }
                catch (Exception ex)
                {
                    LogException(ex, "StartProcess", String.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }
            (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;

            _deviceInformation.AllapotPacket = _ap;
            // Settings and their version are loaded here, so the first _beallitasLogic pass can
            // compare them with the unit's ParamsVersion.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as PatrolParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            // Needs _ap, so it must stay after _ap is created.
            _setSzinkronizalatlanNaplokSzama();
            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            _calcSettingsPCVariables();

            _form.AddDeviceInformation(_dbpwd);//Eszköz adatainak megjelenítése
        }

        #endregion
        #region MainProcess
        /// <summary>
        /// One pass of the device loop. The routines run in this order, and each decides from its
        /// own timer or flag whether to act. Any exception ends the pass and skips the routines
        /// after the one that threw. Communication errors are only logged; other errors also send
        /// an error email. Both kinds pause 100 ms before the next pass.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // Start time of the pass in milliseconds; _ciklusIdoRefreshLogic reports the time
                // elapsed since this point.
                _tickcount = Environment.TickCount;

                #region Logikák
                #region DeviceInformationRefresh, mindig legyen elől!
                _deviceInformationRefreshLogic();
                #endregion
                #region Eszköz frissítés logika
                _eszkozFrisstioLogic();
                #endregion
                #region Parancs elvégző logika
                _parancsElvegzoLogic();
                #endregion
                #region Beállítási logika
                _beallitasLogic();
                #endregion
                #region Beállítási logika PC
                _beallitasPCLogic();
                #endregion
                #region Területfigyelési logika
                _teruletfigyelesLogic();
                #endregion
                #region Aszinkron paraméter verzió válasz elvégzése
                _asyncParameterVerzioValaszLogic();
                #endregion
                #region Óra frissítési logika
                _oraFrissitoLogic();
                #endregion
                #region Napló olvasó logika
                _naploOlvasoLogicWithFileId();
                #endregion
                #region Eszköz ping logika
                _pingLogic();
                #endregion
                #region Ciklusidő kalkulálása
                _ciklusIdoRefreshLogic();
                #endregion
                #endregion
            }
            catch (CommunicationException ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    #region Email + Telegram Betesz
                    Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    #endregion
                }
                catch (Exception ex2)
                {
                    LogException(ex2, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
                System.Threading.Thread.Sleep(100);
            }
        }
        #endregion

        #region EndProcess
        /// <summary>
        /// Closes the connection record and saves the packet and restart counters. If start-up
        /// completed, it also saves the display state and the notification flags, which
        /// StartProcess reads back on the next connection. The saved state is what carries the
        /// odometer and last status across connections.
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

                if (isStartProcessFinished)
                {
                    if (_ap != null)
                    {
                        byte[] apBytes = _ap.ToBytes();
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, apBytes);
                        DeviceLogger.AddLog(LogLevel.Information, String.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(apBytes)));
                    }
                    DBDevice.HibaItemList = _hibaItemList;
                    var dbDeviceXml = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, dbDeviceXml.OuterXml);
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }
        #endregion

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
        /// Handles packets the unit sends on its own, chosen by their first byte. Every packet is
        /// counted, including empty ones and ones of other types, which are otherwise ignored.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;

            if (rp.Packet.Length > 0 && rp.Packet[0] == (byte)PacketTypes.ASYNC_FILE_INDEX_REPORT)
            {
                PacketAsyncWriteIndex pawi = new PacketAsyncWriteIndex();
                BasePacketWithData aPacket = new BasePacketWithData(pawi);
                aPacket.FromBytes(rp.Packet);
                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, String.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}", pawi.WriteIndex, _statusExtendedPacket.StatusPacket.WriteFileIndex));
                // The write index only rises, so an old report can never hide files. A higher
                // value is what lets _naploOlvasoLogicWithFileId start reading new files.
                if (pawi.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
                    _statusExtendedPacket.StatusPacket.WriteFileIndex = pawi.WriteIndex;
            }
            else if (rp.Packet.Length > 0 && rp.Packet[0] == (byte)PacketTypes.ASYNC_SETTINGS_VERSION_REPORT)
            {
                PacketAsyncParamsVersion _packetAsync = new PacketAsyncParamsVersion();
                BasePacketWithData aPacket = new BasePacketWithData(_packetAsync);
                aPacket.FromBytes(rp.Packet);
                // Only stored here. The answer and the version update happen in the next
                // MainProcess pass.
                _packetAsyncParamsVersion = _packetAsync;
                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, String.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", _packetAsync.Verzio));
            }
        }
        #region Logikák
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }
        #region DeviceInformationRefreshLogic
        /// <summary>
        /// Publishes the display information at most every 10 ms, and only when some routine set
        /// _isDeviceInformationChanged. Many changes in one pass therefore become one update.
        /// Verzio is increased on each publish, as elsewhere in this class.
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
        #region ParancsElvegzoLogic
        /// <summary>
        /// Runs every loaded command once, then clears the list, so a command is tried again only
        /// after IsUjParancs triggers a reload. A ping goes out before the commands. If the ping
        /// throws, the method returns with the list intact, and the whole set is tried on a later
        /// pass. Success marks a command done and stores its response if one was set. An exception
        /// lowers its state and may delete it.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }
            #region TimeSync+Ping hozzáadása
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return;
                }
            }
            #endregion


            foreach (DBParancs dbp in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", dbp.Kod.ToString("X2"), dbp.Id));
                    // Boot loader, factory state, reset and init all end the connection. For the
                    // last three the finally block ends it even when the command throws. A failed
                    // boot loader throws before IsConnected is changed.
                    if (dbp.Kod == (uint)CommandCodes.BOOT_LOADER)
                    {
                        if (!BootLoader(dbp.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");
                        IsConnected = false;
                    }
                    else if (dbp.Kod == (uint)CommandCodes.GYARI_ALLAPOT)
                    {
                        try
                        {
                            _gyariAllapot(_adatbazisFileSorszam, dbp);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (dbp.Kod == (uint)CommandCodes.RESET)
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
                    else if (dbp.Kod == (uint)CommandCodes.INIC)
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
                    else if (dbp.Kod == (uint)CommandCodes.DATE_TIME_WRITE)
                    {
                        _sendDateTime(dbp);
                    }
                    else if (dbp.Kod == (uint)CommandCodes.OFF)
                    {
                        _off(dbp);
                    }
                    else if (dbp.Kod == (uint)CommandCodes.SLEEP)
                    {
                        _sleep(dbp);
                    }
                    else if (dbp.Kod == (uint)CommandCodes.KEEP)
                    {
                        _keep(dbp);
                    }
                    else if (dbp.Kod == (uint)CommandCodes.SET_SETTINGS)
                    {
                        // The settings carried by the command become the database settings first.
                        // They are sent to the unit only when its version differs from the new
                        // database version.
                        PatrolParameters p = new PatrolParameters();
                        p.FromBytes(dbp.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, p);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(p, dbp);
                        }
                    }
                    else if (dbp.Kod == (uint)CustomCommandCodes.KILOMETERORA_MODOSITAS)
                    {
                        // The first four command bytes hold the new odometer value. The record
                        // data is the old value followed by the new one, four bytes each in
                        // BitConverter order, stored as hex in the special table: a change from
                        // 1000 to 2500 gives an 8-byte array holding the bytes of 1000 and then
                        // those of 2500. _refreshAllapotPacket then writes the display state to
                        // the database.
                        UInt32 ujErtek = BitConverter.ToUInt32(dbp.Parameterek, 0);
                        UInt32 regiErtek = (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora;
                        byte[] arr = new byte[8];
                        byte[] bytes = BitConverter.GetBytes(regiErtek);
                        Buffer.BlockCopy(bytes, 0, arr, 0, bytes.Length);
                        bytes = BitConverter.GetBytes(ujErtek);
                        Buffer.BlockCopy(bytes, 0, arr, bytes.Length, bytes.Length);
                        DeviceLogger.AddLog(LogLevel.Information, String.Format("Kilóméteróra korrekció {0} értékről {1} értékre", regiErtek, ujErtek));
                        string sqlKilometerora = String.Format(@"insert into {0}(datum_ido, log_tipus, {1}) values ('{2}', {3}, '{4}')",
                            _naploTablaNevSpec, DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev, DateTime.Now, (uint)LogTypeCodes.KILOMETERORA, Packets.GetHexStringFromByteArray(arr));
                        _repoNaplo.InsertNaploRekord(EszkozRekordId, sqlKilometerora);
                        (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora = ujErtek;
                        _refreshAllapotPacket();
                        _deviceInformation.Verzio++;
                        _form.AddDeviceInformation(_dbpwd);
                    }
                    else if (dbp.Kod == (uint)CustomCommandCodes.ROUTER_UTANI_SZOFTVER_FRISSITES)
                    {
                        RouterUtaniEszkozPacket rupp = new RouterUtaniEszkozPacket();
                        rupp.FromBytes(dbp.Parameterek);
                        _routerUtaniSzoftverFrissites(rupp);
                    }
                    else if (dbp.Kod == (uint)CustomCommandCodes.ATKULDES_MASIK_PORTRA)
                    {
                        // The first four command bytes hold the target port. The unit receives the
                        // port and a reset, and the connection ends.
                        Int32 port = BitConverter.ToInt32(dbp.Parameterek, 0);
                        _atkuldesMasikSzerverre(port, dbp);
                    }
                    else
                    {
                        // Codes below DEVICE_COMMANDS are sent to the unit as they are, cast to a
                        // byte. Higher codes are translated by Command.GetCommand into the command
                        // byte for this device type.
                        if (dbp.Kod < (byte)CommandCodes.DEVICE_COMMANDS)
                        {
                            BasePacketWithDataArray response = new BasePacketWithDataArray();
                            response.Adatok = new byte[0];
                            CallCommand(new BasePacketWithDataArray((byte)dbp.Kod, dbp.Parameterek), response, Timeout, dbp);
                        }
                        else
                        {
                            byte rcmd = Command.GetCommand(dbp.Kod, DBDevice.EszkozTipus.Id);
                            BasePacketWithDataArray response = new BasePacketWithDataArray();
                            response.Adatok = new byte[0];
                            CallCommand(new BasePacketWithDataArray(rcmd, dbp.Parameterek), response, Timeout, dbp);
                        }
                    }
                    // Reached only when the branch above did not throw. Return values of the
                    // CallCommand calls are not checked here.
                    _repoParancs.ParancsAllapot(dbp, (short)DBParancsAllapot.Elvegezve);
                    if (!String.IsNullOrEmpty(dbp.Valasz)) _repoParancs.ParancsValasz(dbp);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The comparison uses the state loaded with the list. With a limit of -5,
                        // a command at 0 falls to -3 and is kept, while one at -6 is lowered and
                        // deleted. A failure while updating the state is only logged.
                        if ((short)dbp.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(dbp, (short)((short)dbp.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(dbp);
                        }
                        else
                            _repoParancs.ParancsAllapot(dbp, (short)((short)dbp.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // Clearing here means failed commands wait for the next reload instead of being
            // retried on every pass.
            _listCommands.Clear();
        }
        #endregion
        #region BeallitasLogic
        /// <summary>
        /// Every five seconds, reconciles settings between the database and the unit by version. A
        /// new database version reloads the settings packet. A unit version of 0xFFFE makes the
        /// unit's settings the source; any other mismatch pushes the database settings to the unit.
        /// Updating the local ParamsVersion afterwards stops the same transfer from repeating on
        /// the next tick.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    ushort newValue = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (newValue != _beallitasVerzio)
                    {
                        _beallitasVerzio = newValue;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as PatrolParameters;
                    }
                    IsUjBeallitas = false;
                }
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
        /// Reads the unit's settings into _settingsPacket and stores them. It then re-reads the
        /// version the database now holds and sends it to the unit as a SET_SETTING payload: 0
        /// followed by the two version bytes.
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
        /// Stamps the database version into the settings and sends them. The optional command is
        /// passed on to CallCommand.
        /// </summary>
        private void _setSettingsAll(PatrolParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }
        #endregion
        #region  _asyncParameterVerzioValaszLogic
        /// <summary>
        /// Answers a settings version report received asynchronously and adopts the reported
        /// version as the unit's current one, so the next _beallitasLogic compares against it. The
        /// pending report is cleared only after the answer call returns. Exceptions are logged and
        /// rethrown, which leaves the report pending for the next pass.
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
                LogException(ex, "_asyncParameterVerzioValaszLogic", String.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                throw ex;
            }
        }
        #endregion
        #region EszkozFrissitoLogic
        /// <summary>
        /// When the device record is flagged as changed, re-reads it. The connection ends if the
        /// record was deleted or its serial number changed. Only an unchanged record clears the
        /// flag.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice tempDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (tempDevice == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }
                if (tempDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, tempDevice.GyariSzam));
                    IsConnected = false;
                    return;
                }
                IsDBDeviceRefreshed = false;
            }
        }
        #endregion
        #region NaploOlvasoLogicWithFileID
        /// <summary>
        /// Reads at most one log file per pass, and only while the next index is below the unit's
        /// write index. A good file is stored and then applied. A unit error code, a file marked
        /// damaged with 2, or a packet error becomes a LogException, which stores a placeholder for
        /// that index and moves past it, so reading does not stall there. Other exceptions are
        /// rethrown before the index moves.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                byte[] fileAdat = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();

                try
                {
                    try
                    {
                        try
                        {
                            LogReadResponseWithFileId logReadResponse = _getLogFileWithFileId(_olvasasiFileSorszam);

                            _pd._clearReceivedPacketList((byte)PacketTypes.ASYNC_FILE_INDEX_REPORT);
                            // The write index comes from the read reply itself and replaces any
                            // value set by asynchronous reports.
                            _statusExtendedPacket.StatusPacket.WriteFileIndex = logReadResponse.WriteIndex;


                            if (logReadResponse.Error == 0)
                            {
                                logFile.FromBytes(logReadResponse.FileAdat);
                                fileAdat = logFile.Adat;
                                if (logFile.Serult == 2)
                                    throw new LogException(2, LogError.GetLogErrorString(2));

                                // The file is stored before the counters move.
                                // _naploFileAdatbazisbaIrasa records the current index as the last
                                // stored one, and the counters advance only after its transaction
                                // has committed.
                                _naploFileAdatbazisbaIrasa(logFile);
                                _olvasasiFileSorszam++;
                                _adatbazisFileSorszam = _olvasasiFileSorszam;
                                _naploFileAction(logFile);
                            }
                            else
                            {
                                fileAdat = logReadResponse.FileAdat;
                                // Unit error codes 1 to 7 map to LogError values; any other code
                                // maps to Ismeretlen. The raw reply data is kept in fileAdat for
                                // the placeholder.
                                switch (logReadResponse.Error)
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
                        catch (PacketException)
                        {
                            // Turning a packet error into a LogException sends it through the
                            // placeholder path, so a file that cannot be transferred is skipped
                            // just like a damaged one.
                            throw new LogException(LogError.PacketException, LogError.GetLogErrorString(LogError.PacketException));
                        }
                    }
                    #region Hibakezelés
                    catch (LogException ex)
                    {
                        DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
                        DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));
                        LogFileWithFileId serultNaploFile = new LogFileWithFileId();
                        serultNaploFile.Serult = ex.Serult;
                        serultNaploFile.Adat = fileAdat;

                        // The placeholder carries the index it stands in for and the server's
                        // current time.
                        serultNaploFile.LogFileHeader.FileIndex = _olvasasiFileSorszam;

                        serultNaploFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                        serultNaploFile.LogFileHeader.DTDatumIdo = serultNaploFile.LogFileHeader.DateTime.ToDateTime();

                        #region Sérült beirasa az adatbázisba

                        try
                        {
                            // The placeholder and the new last stored index are written in one
                            // transaction. If that fails, the rollback leaves both counters
                            // unchanged and the connection is dropped.
                            _dm.BeginTransaction(true);
                            _repoPatrolNaplo.PatrolInsertNaploFileWithFileId(EszkozRekordId, serultNaploFile);
                            _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                            _dm.Commit();

                            _olvasasiFileSorszam++;
                            _adatbazisFileSorszam = _olvasasiFileSorszam;

                            #region Ha event a fájlban
                            // A fresh status read decides whether to skip ahead. For Serult 8 or
                            // 13, when the unit has written more than MaxNaploIndex files and the
                            // read index lags behind write index minus MaxNaploIndex, it jumps
                            // there. Write index 1200, MaxNaploIndex 1000 and read index 150 give
                            // a jump to 200.
                            _getStatusExtended(_statusExtendedPacket);
                            if (ex.Serult == 8 || ex.Serult == 13)
                            {
                                if ((_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex) &&
                                    ((_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex) > _olvasasiFileSorszam))
                                    _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                            }
                            #endregion
                        }
                        catch (Exception ex2)
                        {
                            _dm.Rollback();
                            LogException(ex2, "_naploOlvasoLogic", String.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                            IsConnected = false;
                        }
                        #endregion
                        #region Email + Telegram Betesz
                        try
                        {
                            Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception ex2)
                        {
                            LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                        #endregion
                    }
                    catch (DBException ex)
                    {
                        // Database errors are reported by email and rethrown, so MainProcess ends
                        // the pass with the read index unchanged.
                        LogException(ex, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                        #region Email + Telegram Betesz
                        try
                        {
                            Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception ex2)
                        {
                            LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                        #endregion
                        throw ex;
                    }
                    catch (CommunicationException ex)
                    {
                        LogException(ex, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                        #region Email + Telegram Betesz
                        try
                        {
                            Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception ex2)
                        {
                            LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                        #endregion
                        throw ex;
                    }
                    #endregion
                }
                finally
                {
                    // Runs on every attempted read, whether it succeeded or not. It refreshes the
                    // unread count, and when the newest status entry is at least as new as the
                    // display state, it rebuilds and saves that state.
                    _setSzinkronizalatlanNaplokSzama();
                    DeviceLogger.AddLog(LogLevel.Debug, String.Format("Utolsó napló státusz DT: {0}, ÁllapotPacket DT: {1}", _utolsoNaploStatus.DTDatumIdo.ToString("G"), _ap.DTDatumIdoString));
                    if (_utolsoNaploStatus.DTDatumIdo >= _ap.DTDatumIdo)
                    {
                        _refreshAllapotPacket();
                        _isDeviceInformationChanged = true;
                    }
                }
            }
        }
        /// <summary>
        /// Stores one log file and every entry unpacked from it in one transaction. A failure rolls
        /// everything back and rethrows before the caller moves the read index. With isLyuk set,
        /// the file is stored without updating the database's last stored index. Status entries
        /// also drive the odometer, and card and watchdog entries add records or notifications.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile, Boolean isLyuk = false)
        {
            long naploId = 0;

            try
            {
                _dm.BeginTransaction(true);

                _repoPatrolNaplo.PatrolInsertNaploFileWithFileId(EszkozRekordId, logFile);

                if (!isLyuk)
                {
                    _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                }

                // Must run before the loop below, which iterates logFile.BaseLogArray.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile, isLyuk);

                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    #region #1197 GPSSebesség 0 esetén távolság ne növekedjen!
                    if (baseLog.ILog is PatrolFullStatusPacket) //statuszt vizsgáljuk
                    {
                        // Only status entries newer than the newest one seen add distance, so
                        // entries read again are not counted twice. Distance is added only when
                        // both positions are valid and the new speed is above zero, and the meters
                        // are truncated to a whole number. The running odometer is written into
                        // the entry before its SQL is built, so the stored row carries it.
                        if (baseLog.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                        {
                            PatrolFullStatusPacket mezPrevPacket = _utolsoNaploStatus.ILog as PatrolFullStatusPacket;
                            PatrolFullStatusPacket mezPacket = baseLog.ILog as PatrolFullStatusPacket;

                            if (mezPrevPacket.IsGPSValos && mezPacket.IsGPSValos &&
                                (mezPacket.GPSSebessegKMH > 0)
                                )
                            {
                                UInt32 diffInMeter = (uint)Functions.CalculateDistanceInMeter(mezPrevPacket.GPSSzelessegDouble, mezPrevPacket.GPSHosszusagDouble,
                                    mezPacket.GPSSzelessegDouble, mezPacket.GPSHosszusagDouble);

                                (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora += diffInMeter;
                            }

                            mezPacket.Kilometerora = (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).Kilometerora;
                            _utolsoNaploStatus = baseLog;
                        }
                    }
                    #endregion


                    List<System.Data.IDbDataParameter> naploParamList = new List<System.Data.IDbDataParameter>();
                    string naploSql = _createRekordSqlWithFileId(baseLog, logFile, out naploParamList);
                    // An empty SQL string means this entry type gets no row of its own.
                    if (!String.IsNullOrEmpty(naploSql))
                        naploId = _repoNaplo.InsertNaploRekord(EszkozRekordId, naploSql, naploParamList);


                    switch (baseLog.LogTipus)
                    {
                        // While watchdog alarms are on, log type 66 registers notification 506
                        // once, stamped with the entry's time, and logs its message text. Types 64
                        // and 65 only clear the flag, with no notification.
                        case 66:
                            {
                                if (_isWatchdogRiasztas)
                                {
                                    if (!_hibaItemList[506].IsGenerated)
                                    {
                                        #region Email + Telegram Betesz
                                        String hibaUzenet = LogType.GetErtesitesUzenet(506, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                                        #endregion
                                        _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 506, baseLog.DTDatumIdo, "", "");
                                        _hibaItemList[506].IsGenerated = true;
                                        DeviceLogger.AddLog(LogLevel.Information, hibaUzenet);
                                    }
                                }
                                break;
                            }
                        case 64:
                        case 65:
                            {
                                if (_isWatchdogRiasztas)
                                {
                                    if (_hibaItemList[506].IsGenerated)
                                    {
                                        _hibaItemList[506].IsGenerated = false;
                                        DeviceLogger.AddLog(LogLevel.Information, String.Format("Watchdog szabalyos működés"));
                                    }
                                }
                                break;
                            }
                        // A card number that belongs to a guest gives a card record. Otherwise, a
                        // route node with that card gives a route start record if a route starts
                        // at that node, and a node record if not. A card that matches neither adds
                        // nothing beyond the entry row.
                        case (byte)LogTypeCodes.KARTYA_AZONOSITAS:
                            {
                                #region Kártya azonosítás
                                PacketKartyaSzam regkod = baseLog.ILog as PacketKartyaSzam;
                                DBVendeg vendeg = _repoVendeg.VendegLekerdezesKartyaszamAlapjan(regkod.GetKartyaSzam(), regkod.GetKartyaSzabvany());
                                if (vendeg != null)
                                {
                                    _repoNaplo.InsertNaploRekordKartyaAzonositas(_naploTablaNevSpec, baseLog.DTDatumIdo, regkod.GetKartyaSzam(), regkod.GetKartyaSzabvany());
                                }
                                else
                                {
                                    DBEszkozUtvonalCsomopont dbec = _repoEszkozUtvonalCsomopont.EszkozUtvonalCsomopontLekerdezesKartyaSzamAlapjan(regkod.GetKartyaSzam(), regkod.GetKartyaSzabvany());
                                    if (dbec != null)
                                    {
                                        DBEszkozUtvonal dbec2 = _repoEszkozUtvonal.EszkozUtvonalLekerdezesStartUtvonalCsomopontAlapjan(dbec.Id);
                                        if (dbec2 != null)
                                        {
                                            _repoNaplo.InsertNaploRekordUtvonalStart(_naploTablaNevSpec, baseLog.DTDatumIdo, regkod.GetKartyaSzam(), regkod.GetKartyaSzabvany());
                                        }
                                        else
                                        {
                                            _repoNaplo.InsertNaploRekordUtvonalCsomopontAzonositas(_naploTablaNevSpec, baseLog.DTDatumIdo, regkod.GetKartyaSzam(), regkod.GetKartyaSzabvany());

                                        }
                                    }
                                }
                                #endregion
                                break;
                            }
                    }

                }
                _dm.Commit();
            }
            catch (Exception ex)
            {
                _dm.Rollback();
                LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
        }
        /// <summary>
        /// Runs after the file has been committed and updates in-memory state only: the newest
        /// status entry, the newest entry of any type, and the restart count, which grows by one
        /// for each RESET entry. Errors here are logged and not rethrown, so they never cause the
        /// file to be read again.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile, Boolean isLyuk = false)
        {
            try
            {
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    #region FujjTStatuszLogikaBetesz
                    if (baseLog.ILog is PatrolFullStatusPacket) //statuszt vizsgáljuk
                    {
                        if (baseLog.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                            _utolsoNaploStatus = baseLog;
                    }
                    #endregion
                    if (baseLog.DTDatumIdo > _utolsoNaplo.DTDatumIdo)
                    {
                        _utolsoNaplo = baseLog;
                    }

                    switch (baseLog.LogTipus)
                    {
                        case (byte)LogTypeCodes.RESET:
                            {
                                _deviceInformation.DBDevice.UjraindulasokSzama++;
                                _isDeviceInformationChanged = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }
        /// <summary>
        /// Builds a parameterized insert that returns the new id. Status entries go to the main
        /// table with eleven measurement columns. Other entries go to the special table, with
        /// either the card number and standard or the entry data as hex cut to 250 characters.
        /// UGYELET_KOZBEN entries return an empty string, which the caller skips. The log type is
        /// translated for this device type by LogType.GetEszkozLogTipus.
        /// </summary>
        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<System.Data.IDbDataParameter> parameters)
        {
            parameters = new List<System.Data.IDbDataParameter>();
            if (baseLog.LogTipus == (byte)LogTypeCodes.UGYELET_KOZBEN)
            {
                return "";
            }
            else if (baseLog.ILog is PatrolFullStatusPacket)
            {
                #region Create Query
                StringBuilder fixedSql = new StringBuilder();
                fixedSql.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
                StringBuilder valueSql = new StringBuilder();
                valueSql.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
                #endregion
                #region Beépített statusz
                PatrolFullStatusPacket mezPacket = baseLog.ILog as PatrolFullStatusPacket;

                // The columns and the @par_ placeholders must stay in the same order and count,
                // and each placeholder needs a parameter of exactly the same name.
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                fixedSql.Append(String.Format("{0}", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), mezPacket.Allapot));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), mezPacket.Error));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), mezPacket.Riasztas));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev), mezPacket.GSMTereroSzazalek));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev), mezPacket.AkkuSzintSzazalek));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev), mezPacket.TapFeszultseg));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev), mezPacket.GPSSebessegKMH));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev), mezPacket.GPSMuholdakSzama));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev), mezPacket.GPSSzelessegDouble));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev), mezPacket.GPSHosszusagDouble));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.KILOMETERORA.OszlopNev), mezPacket.Kilometerora));

                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev));
                valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KILOMETERORA.OszlopNev));
                #endregion

                // @id is a return-value parameter for the id produced by the returning clause.
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                fixedSql.Append(")");
                valueSql.Append(")");

                return String.Format("{0} {1} returning id", fixedSql.ToString(), valueSql.ToString());
            }
            else
            {
                StringBuilder fixedSql = new StringBuilder();
                fixedSql.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));

                StringBuilder valueSql = new StringBuilder();
                valueSql.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters = new List<System.Data.IDbDataParameter>();
                byte[] data = new byte[0];
                // An entry without a payload stores an empty hex string.
                if (baseLog.ILog != null)
                    data = baseLog.ILog.Adat;

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                if (baseLog.LogTipus == (byte)LogTypeCodes.KARTYA_AZONOSITAS)
                {
                    fixedSql.Append(String.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                    fixedSql.Append(String.Format("{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                    // These parameter names are literal, while the placeholders are built from the
                    // column names. Both must stay equal to @par_ plus the column name for the
                    // values to bind.
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_kartya_szam", (baseLog.ILog as PacketKartyaSzam).GetKartyaSzam()));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_kartya_szabvany", (baseLog.ILog as PacketKartyaSzam).GetKartyaSzabvany()));

                    valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                    valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                }
                else
                {
                    fixedSql.Append(String.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(data), 250)));

                    valueSql.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                }
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));
                fixedSql.Append(")");
                valueSql.Append(")");

                return String.Format("{0} {1} returning id", fixedSql.ToString(), valueSql.ToString());
            }
        }
        #endregion
        #region BeallitasPCLogic
        /// <summary>
        /// Every five seconds, reloads the server-side settings when they are flagged as changed
        /// and recomputes the area and watchdog fields from them.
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
        /// <summary>
        /// Copies the server-side settings into fields. Each coordinate has '.' replaced by ','
        /// before a parse that depends on the current culture: "47.5" becomes "47,5", which reads
        /// as 47.5 under a comma-decimal culture. A value that does not parse leaves 0.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _isTeruletFigyeles = _settingsPacketPC.IsTeruletfigyeles;
            Double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value.Replace('.', ','), out psz1);
            Double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value.Replace('.', ','), out ph1);
            Double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value.Replace('.', ','), out psz2);
            Double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value.Replace('.', ','), out ph2);
            _isWatchdogRiasztas = _settingsPacketPC.IsWatchdogRiasztas;

            DeviceLogger.AddLog(LogLevel.Information, String.Format("PC paraméterek: Területfigyelés: {0}; PSZ1: {1}, PH1: {2}; PSZ2: {3}, PH2: {4}, Gomb riasztás: {5}", _isTeruletFigyeles, psz1, ph1, psz2, ph2, _isWatchdogRiasztas));
        }
        #endregion
        #region TeruletfigyelesLogic
        /// <summary>
        /// Every five seconds, compares the display GPS position with the area. Leaving it
        /// registers notification 258 and a leave record once; coming back registers 259 and a
        /// return record once. The flag of item 258 is the only state kept. With monitoring off or
        /// all corners zero, the flag is cleared with no notification; with invalid GPS nothing
        /// changes.
        /// </summary>
        private void _teruletfigyelesLogic()
        {
            if (_dtTeruletFigyelesLogic < DateTime.Now)
            {


                if (_isTeruletFigyeles && (psz1 != 0 || ph1 != 0 || psz2 != 0 || ph2 != 0))
                {
                    PatrolDisplayStatusBasePacket pdsbp = _ap.StatusBasePacket as PatrolDisplayStatusBasePacket;
                    if (pdsbp.IsGPSValos)
                    {

                        if (_checkTeruletElhagyas(pdsbp.GPSSzelesseg, pdsbp.GPSHosszusag))
                        {
                            if (!_hibaItemList[258].IsGenerated)
                            {
                                String hibaUzenet = String.Format("A(z) {0} eszkoz elhagyta a teruletet! GPS: {1}", DBDevice.Nev, String.Format("{0}, {1}", pdsbp.GPSSzelesseg, pdsbp.GPSHosszusag));

                                _repoNaplo.InsertNaploRekordTeruletelhagyas(_naploTablaNevSpec, _ap.DTDatumIdo);

                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 258, _ap.DTDatumIdo, "", "");
                                _hibaItemList[258].IsGenerated = true;
                                DeviceLogger.AddLog(LogLevel.Information, hibaUzenet);
                            }
                        }
                        else
                        {
                            if (_hibaItemList[258].IsGenerated)
                            {
                                String hibaUzenet = String.Format("A(z) {0} eszkoz visszatert a teruletre! GPS: {1}", DBDevice.Nev, String.Format("{0}, {1}", pdsbp.GPSSzelesseg, pdsbp.GPSHosszusag));
                                _repoNaplo.InsertNaploRekordTeruletreVisszateres(_naploTablaNevSpec, _ap.DTDatumIdo);

                                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 259, _ap.DTDatumIdo, "", "");
                                _hibaItemList[258].IsGenerated = false;
                                DeviceLogger.AddLog(LogLevel.Information, hibaUzenet);
                            }
                        }
                    }
                }
                else
                    _hibaItemList[258].IsGenerated = false;
                _dtTeruletFigyelesLogic = DateTime.Now.AddSeconds(5);
            }
        }
        /// <summary>
        /// The area is the box between the two corners, given in either order. A point is outside
        /// when both corner latitudes, or both corner longitudes, lie on the same side of it. With
        /// corners (47.0, 19.0) and (47.5, 19.5), latitude 47.6 is outside, while a point at
        /// longitude exactly 19.5 counts as inside.
        /// </summary>
        private Boolean _checkTeruletElhagyas(double szelesseg, double hosszusag)
        {
            Boolean elhagyta = (szelesseg < psz1 && szelesseg < psz2)
                || (szelesseg > psz1 && szelesseg > psz2)
                || (hosszusag < ph1 && hosszusag < ph2)
                || (hosszusag > ph1 && hosszusag > ph2);
            if (elhagyta)
            {
                DeviceLogger.AddLog(LogLevel.Information, String.Format("_checkTeruletElhagyas >> Szélesség: {0}, Hosszúság: {1}; PSZ1: {2}, PH1: {3}; PSZ2: {4}, PH2: {5}", szelesseg, hosszusag, psz1, ph1, psz2, ph2));
                return true;
            }
            return false;
        }
        #endregion
        #region OraFrissitoLogic
        /// <summary>
        /// Sends the server's UTC time once an hour, the first time on the first pass.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                _sendDateTime();
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }
        #endregion
        #region PingLogic
        /// <summary>
        /// Pings the unit at the configured interval in minutes. The result is not checked here;
        /// only an exception interrupts the pass.
        /// </summary>
        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                _ping();
                _dtPingLogic = DateTime.Now.AddMinutes(Babilon.Szerver.ConfigSettings.PingLogicTimeout);
            }
        }
        #endregion

        #region _ciklusIdoRefreshLogic
        /// <summary>
        /// Every ten seconds, stores the milliseconds elapsed in this pass as the cycle time. The
        /// cast to ushort keeps only the low 16 bits, so 70000 ms shows as 4464.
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
        #endregion
        #region _setSzinkronizalatlanNaplokSzama
        /// <summary>
        /// The unread count is write index minus read index: 120 and 100 give 20. When the read
        /// index is ahead, 0 is used instead of an unsigned wrap-around.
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
        #endregion
        #region _refreshAllapotPacket
        /// <summary>
        /// Rebuilds the display state from the newest status entry's time and data and saves its
        /// bytes to the device record. Requires ILog to be a PatrolFullStatusPacket, because the
        /// log line dereferences the cast.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Utolsó napló státusz{0}", (_utolsoNaploStatus.ILog as PatrolFullStatusPacket).ToStringAll()));
            _ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as PatrolDisplayStatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.DTDatumIdo, _utolsoNaploStatus.ILog as PatrolFullStatusPacket);
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
        }
        #endregion
        #region _atkuldesMasikSzerverre
        /// <summary>
        /// Sends the new port and then a reset. A reset failure is only logged, so the caller still
        /// marks the command done. The connection always ends.
        /// </summary>
        private void _atkuldesMasikSzerverre(Int32 port, DBParancs parancs)
        {
            _setPortSetting(port);
            try
            {
                _reset(parancs);
            }
            catch (Exception ex)
            {
                LogException(ex, "_atkuldesMasikSzerverre", "");
            }
            finally
            {
                IsConnected = false;
            }
        }
        #endregion

        #region Eszkoz Csomagolok
        /// <summary>
        /// Requests a file by index, sent as four bytes in BitConverter order, and returns the
        /// response object the reply was parsed into. The caller reads Error, WriteIndex and
        /// FileAdat from it.
        /// </summary>
        private LogReadResponseWithFileId _getLogFileWithFileId(UInt32 fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));

            LogReadResponseWithFileId lrr = new LogReadResponseWithFileId();
            BasePacketWithData retPacket = new BasePacketWithData(lrr);

            CallCommand(new BasePacketWithDataArray((byte)CommandCodes.LOG_READ, BitConverter.GetBytes(fileSorszam)), retPacket, Timeout);
            return lrr;
        }
        /// <summary>
        /// Fills the given settings object from the reply to SETTINGS_READ and returns
        /// CallCommand's result.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));
            BasePacket bp = new BasePacket((byte)CommandCodes.SETTINGS_READ);
            BasePacketWithData retVal = new BasePacketWithData(settingsPacket);

            return CallCommand(bp, retVal, Timeout);
        }
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData request = new BasePacketWithData(settings);
            request.Address = DeviceAddress;
            request.Command = (byte)CommandCodes.SETTINGS_WRITE;
            BasePacket response = new BasePacket();
            return CallCommand(request, response, Timeout, parancs);
        }
        /// <summary>
        /// Payload is 2 followed by the port's two bytes in BitConverter order. The port is cast to
        /// UInt16 first, so 70000 is sent as 4464.
        /// </summary>
        public bool _setPortSetting(int port)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz port beállításának küldése. port: {0}", port);
            byte ujValtoztatasBitjei = 2;
            byte[] portBehelyezettBytes = BitConverter.GetBytes((UInt16)port);

            BasePacketWithDataArray request = new BasePacketWithDataArray();
            request.Adatok = new byte[] { ujValtoztatasBitjei, portBehelyezettBytes[0], portBehelyezettBytes[1] };
            request.Command = Command.SET_SETTING;
            BasePacket response = new BasePacket();
            return CallCommand(request, response, Timeout);
        }
        /// <summary>
        /// Uses the same SET_SETTING command as _setPortSetting, with a leading 0 and the two
        /// version bytes.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            byte ujValtoztatasBitjei = 0;
            byte[] verzioinc = BitConverter.GetBytes(verzio);
            byte[] arr = new byte[3];
            arr[0] = ujValtoztatasBitjei;
            arr[1] = verzioinc[0];
            arr[2] = verzioinc[1];
            BasePacketWithDataArray rds = new BasePacketWithDataArray(Command.SET_SETTING, arr);
            CallCommand(rds, new BasePacket(), Timeout);
        }
        /// <summary>
        /// Sends the current UTC time. The optional command is passed on when the time write comes
        /// from the command list.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver ops = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData reqOP = new BasePacketWithData((byte)CommandCodes.DATE_TIME_WRITE, DeviceAddress, ops);
            CallCommand(reqOP, new BasePacket(), Timeout, parancs);
        }
        /// <summary>
        /// The reply is parsed into the given packet; StartProcess then takes IDPacket from it. The
        /// result is ignored by StartProcess.
        /// </summary>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData retVal = new BasePacketWithData(idExtendedPacket);
            return CallCommand(new BasePacketWithDataArray((byte)CommandCodes.ID_READ, new byte[] { 0x45 }), retVal, Timeout);
        }
        /// <summary>
        /// Fills the given status packet in place. Both StartProcess and the damaged-file path read
        /// WriteFileIndex from it afterwards.
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData retVal = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithDataArray((byte)CommandCodes.STATUS_READ, new byte[] { 0x45 }), retVal, Timeout);
        }
        /// <summary>
        /// The reset packet carries the command's record Id.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData request = new BasePacketWithData((byte)CommandCodes.RESET, new ResetPacket(parancs.Id));
            BasePacket response = new BasePacket();
            CallCommand(request, response, Timeout, parancs);
        }
        /// <summary>
        /// Carries the command Id and the database file index, with 15 s added to the normal
        /// timeout.
        /// </summary>
        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId pgaWFileID = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", pgaWFileID.RecordId, pgaWFileID.FileIndex));
            BasePacket response = new BasePacket();
            return CallCommand(new BasePacketWithData((byte)CommandCodes.GYARI_ALLAPOT, pgaWFileID), response, Timeout + 15000, parancs);
        }
        /// <summary>
        /// The settings version is set to 0 first; then INIC is sent with the database file index
        /// and 12 s added to the timeout.
        /// </summary>
        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            _setSettingsVersion(0);
            PacketInicWithFileId inicpacket = new PacketInicWithFileId(fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            BasePacketWithData request = new BasePacketWithData((byte)CommandCodes.INIC, DeviceAddress, inicpacket);
            CallCommand(request, new BasePacket(), Timeout + 12000, parancs);
        }
        /// <summary>
        /// Sends a one-byte payload with a one-byte reply buffer and returns CallCommand's result.
        /// </summary>
        private Boolean _ping()
        {
            BasePacketWithDataArray bpp = new BasePacketWithDataArray((byte)CommandCodes.PING, new byte[] { 0xaf });
            BasePacketWithDataArray retArray = new BasePacketWithDataArray();
            retArray.Adatok = new byte[1];
            return CallCommand(bpp, retArray, Timeout);
        }
        /// <summary>
        /// _off, _sleep and _keep each send a single command packet. The optional command is passed
        /// on to CallCommand.
        /// </summary>
        private void _off(DBParancs parancs = null)
        {
            OffPacket op = new OffPacket();
            BasePacketWithData reqOP = new BasePacketWithData((byte)CommandCodes.OFF, DeviceAddress, op);
            CallCommand(reqOP, new BasePacket(), Timeout, parancs);
        }
        private void _sleep(DBParancs parancs = null)
        {
            PacketSleep op = new PacketSleep();
            BasePacketWithData reqOP = new BasePacketWithData((byte)CommandCodes.SLEEP, DeviceAddress, op);
            CallCommand(reqOP, new BasePacket(), Timeout, parancs);
        }
        private void _keep(DBParancs parancs = null)
        {
            KeepPacket op = new KeepPacket();
            BasePacketWithData reqOP = new BasePacketWithData((byte)CommandCodes.KEEP, DeviceAddress, op);
            CallCommand(reqOP, new BasePacket(), Timeout, parancs);
        }
        #endregion
    }
}
