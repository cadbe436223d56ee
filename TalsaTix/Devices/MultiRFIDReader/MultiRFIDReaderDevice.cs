/*
 * Drives one multi RFID reader over a packet channel and mirrors its data into the database.
 * StartProcess must run first: it reads the extended ID, loads the stored file, record and
 * read-index counters, registers the connection, runs any pending firmware update and caches the
 * status, settings and PC settings. MainProcess is then called repeatedly and runs a fixed chain
 * of timer-gated steps. These sync settings, card tables and the clock, execute queued commands
 * and pull at most one log file per pass from the device's ring buffer. The cached status packet,
 * read index and sequence counters are shared by these steps, and EndProcess records the
 * disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Linq;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using Babilon.Szerver;
using System.Diagnostics;
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalsaTix.Devices;
using TalsaTix.Devices.MultiRFIDReader.Enums;
using System.Data;


namespace TalsaTix.Devices.MultiRFIDReader
{
    public class MultiRFIDReaderDevice : Device, IDevice
    {

        //Bootloader paraméterek
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;

        /// <summary>
        /// Folder searched by GetFirmware for firmware files of this device type.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        public const byte BASE_ADDRESS = 0xFF;

        /// <summary>
        /// Next record sequence number to hand out. It is loaded from the database as the last
        /// stored value plus one and advanced by _naploAction and _insertJeloloNaploFile.
        /// </summary>
        private uint _rekordSorszam;
        /// <summary>
        /// Next log file sequence number, set to the last stored file index plus one. It is sent
        /// with the initialisation and factory-reset commands.
        /// </summary>
        private uint _fileSorszam;
        /// <summary>
        /// Settings version as last read from the database; it is compared with the device's
        /// ParamsVersion to decide whether settings must be pushed.
        /// </summary>
        private ushort _beallitasVerzio;
        /// <summary>
        /// Ring index of the last log file fully stored. It may be -1 after a resync when the
        /// device reports read index 0; _lastReadIndexPlus then still yields 0.
        /// </summary>
        private int _lastReadIndex;

        //Logikák timerei
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;  //BootLoader vizsgálat 
        private DateTime _dtStatusLogic;      //Státusz frissítés timere
        private DateTime _dtBeallitasLogic;   //Eszköz beallitasainak timere
        private DateTime _dtBeallitasPCLogic;   //PC beallitasainak timere
        private DateTime _dtOraFrissitoLogic; //Ora frissités timere
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtKartyaCsoportTablaLogic;
        private DateTime _dtKartyaTablaLogic;
        private DateTime _dtIndexTablaLogic;
        /// <summary>
        /// Reply of the extended ID query. It also carries the ring size MaxNaploIndex and the
        /// command record id checked in StartProcess.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        private IDPacket _idPacket;
        /// <summary>
        /// Local copy of the device status. Several steps overwrite its table and settings versions
        /// after a successful push, so the next pass need not query the device again.
        /// </summary>
        private StatusPacket _statusPacket;
        private MultiRFIDReaderParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
        private DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// State summary shown in the UI; EndProcess also persists it as bytes.
        /// </summary>
        private MultiRFIDReaderAllapotPacket _ap;

        /// <summary>
        /// Pending commands for this device, filled from the database and cleared after each
        /// execution pass.
        /// </summary>
        private List<DBParancs> _listCommands;

        private uint _statuszLekerdezesPeriodusIdo; //PC beállítás, milisecundum-ban


        private MultiRFIDReaderNaploRepository _repoMultiRFIDReaderNaplo;


        /// <summary>
        /// Copies the identity from the database record and prepares empty ID and status packets;
        /// no traffic is sent here. MaxErrorCount of 3 is the amount subtracted from a command's
        /// state on each failed attempt.
        /// </summary>
        public MultiRFIDReaderDevice(DBDevice device)
        {
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            MaxErrorCount = 3;

            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtKartyaCsoportTablaLogic = DateTime.Now;
            _dtKartyaTablaLogic = DateTime.Now;
            _dtIndexTablaLogic = DateTime.Now;

            _idExtendedPacket = new IDExtendedPacket();
            // _idPacket is the IDPacket inside _idExtendedPacket, so it must be taken again after
            // the extended ID reply is parsed, as StartProcess does.
            _idPacket = _idExtendedPacket.IDPacket;
            _statusPacket = new StatusPacket();

            // The device is marked connected before StartProcess; later steps clear this flag to
            // end the session.
            IsConnected = true;
        }

        /// <summary>
        /// Flashes firmware version verzio onto the device and returns true once the final
        /// BOOT_LOADER packet has been sent. It returns false without writing when the device
        /// already runs that version, the file is missing or the erase fails. It also returns false
        /// when a write gets no reply, more than five consecutive writes are rejected or the
        /// firmware file can no longer be found during the transfer. Progress is saved per chunk so
        /// an interrupted transfer resumes. Exceptions reset the UI progress and are rethrown.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool result = false;

                if (_idPacket.SoftwareVersion == verzio)
                {
                    DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SoftwareVersion, verzio);
                    return result;
                }

                DeviceLogger.AddLog(String.Format("{0}", this.GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SoftwareVersion, verzio);

                byte[] dataBytes = GetFirmwareData(verzio);
                if (dataBytes == null)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return result;
                }

                // A file that starts with the bytes of the marker HEXENC has a 16-byte header,
                // which is cut off so that only the payload after it is flashed.
                byte[] HexencBytes = Packets.GetBytesFromString("HEXENC");
                bool HexencMatch = true;
                for (int i = 0; i < HexencBytes.Length; i++)
                {
                    if (dataBytes[i] != HexencBytes[i])
                    {
                        HexencMatch = false;
                        break;
                    }
                }

                if (HexencMatch)
                {
                    byte[] datasum = new byte[dataBytes.Length - 16];
                    Buffer.BlockCopy(dataBytes, 16, datasum, 0, datasum.Length);
                    dataBytes = datasum;
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                // The resume file, named by serial number, holds three lines: firmware version,
                // chunk size and the 1-based number of the next chunk to write. A transfer resumes
                // only when both the version and the chunk size match the current ones; otherwise
                // the flash is erased and writing starts from address 0.
                bool isFolytatasBootLoader = false;
                int index = 0;
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {
                        string[] lines = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));

                        // Each of the three lines must parse, otherwise the catch below discards
                        // the resume attempt.
                        byte tmp_szoftverVerzio = byte.Parse(lines[0]);
                        int tmp_packetSize = int.Parse(lines[1]);
                        index = int.Parse(lines[2]);

                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", tmp_szoftverVerzio, tmp_packetSize, index));

                        if (tmp_szoftverVerzio == verzio && tmp_packetSize == PACKETSIZE)
                        {
                            isFolytatasBootLoader = true;
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, String.Format("BootLoader letöltésének folytatása a {0}. indextől", index));
                        }

                    }
                    catch (Exception ex)
                    {
                        // A malformed resume file is only logged, and the transfer starts over.
                        LogException(ex, "BootLoaderFile értelmezése", "");
                    }
                }

                // Erasing happens only on a fresh transfer, because a resumed one must keep the
                // chunks already written.
                if (!isFolytatasBootLoader)
                {
                    //Kódszelet törlés
                    BasePacket SectorClearPacket = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray valasz = new BasePacketWithDataArray();
                    if (!CallCommand(SectorClearPacket, valasz, Timeout))
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return result;
                    }

                    // A zero first reply byte means the device refused the erase.
                    if (valasz.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return result;
                    }
                }

                //KodSzelet írás
                FlashWriteRequestPacket FlashWriteReqPacket = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                BasePacketWithData FlashWritePacket = new BasePacketWithData(FlashWriteReqPacket);
                FlashWritePacket.Command = Command.FLASH_IRAS;
                FlashWriteResponsePacket FlashWriteResPacket = new FlashWriteResponsePacket();
                BasePacketWithData valasz1 = new BasePacketWithData(FlashWriteResPacket);
                int errorCount = 0;

                using (MemoryStream ms = new MemoryStream(dataBytes))
                {
                    // i counts chunks from 1 and names the chunk currently in the buffer.
                    int length = ms.Read(FlashWriteReqPacket.Data, 0, PACKETSIZE);
                    int i = 1;
                    while (length > 0)
                    {
                        // On resume, the chunks before the saved index are read and discarded
                        // while the address advances. For example, saved index 3 skips chunks 1
                        // and 2 and starts writing at address 2*PACKETSIZE. After the first pass i
                        // is at least index, so this loop does nothing again.
                        if (isFolytatasBootLoader)
                        {
                            while (i < index && length > 0)
                            {
                                length = ms.Read(FlashWriteReqPacket.Data, 0, PACKETSIZE);
                                ++i;
                                FlashWriteReqPacket.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        // Stops when the data is exhausted, including the case where the saved
                        // index lies past the end of the file.
                        if (length <= 0)
                        {
                            break;
                        }

                        // Each chunk waits up to 10 seconds for the write reply, longer than the
                        // usual Timeout.
                        if (!CallCommand(FlashWritePacket, valasz1, 10000))
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error,
                                "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", FlashWritePacket.PacketID,
                                FlashWriteReqPacket.FlashAddress);
                            return result;
                        }

                        // A rejected chunk is not advanced: the same buffer and address are sent
                        // again on the next loop pass, and only six rejections in a row abort the
                        // update.
                        if (!FlashWriteResPacket.IsSuccess)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error,
                                "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", FlashWritePacket.PacketID,
                                FlashWriteReqPacket.FlashAddress, FlashWriteResPacket.IsSuccess);

                            errorCount++;
                            if (errorCount > 5)
                            {
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return result;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), TalsaTix.Log.LogLevel.Debug,
                               "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", FlashWritePacket.PacketID,
                               FlashWriteReqPacket.FlashAddress, i);

                            // A success resets the rejection count, so the limit applies to
                            // consecutive failures only.
                            errorCount = 0;

                            FlashWriteReqPacket.FlashAddress += (uint)PACKETSIZE;

                            length = ms.Read(FlashWriteReqPacket.Data, 0, PACKETSIZE);
                            // Progress uses the chunk number before it is incremented; for
                            // example, with PACKETSIZE 256 and 1024 data bytes, chunk 1 gives 25%.
                            // The incremented i, the number of the next chunk, is what the resume
                            // file records.
                            byte percent = (byte)((((double)i++ * PACKETSIZE) / dataBytes.Length) * 100);
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "Letöltése állapota: {0}%", percent);
                            try
                            {
                                // Saving after every chunk means a dropped connection loses at
                                // most the chunk in flight. A write error here is logged but does
                                // not stop flashing.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)), 
                                    new string[] { verzio.ToString(), PACKETSIZE.ToString(), i.ToString() });
                            }
                            catch (Exception ex)
                            {
                                LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            // Bumping Verzio and handing _dbpwd to the form is how progress
                            // reaches the UI.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        // The firmware file is looked up again after each chunk. If it is no
                        // longer found, progress is cleared, the resume file is deleted and the
                        // update ends with false.
                        FileInfo fi;
                        if (GetFirmware(verzio, out fi) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                            }
                            return result;
                        }
                    }
                }

                // A completed transfer deletes the resume file so the next update erases and
                // starts fresh.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);


                //BootLoader parancs küldése
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray valasz2 = new BasePacketWithDataArray();

                // The final BOOT_LOADER packet is sent without waiting for a reply; the callers
                // disconnect afterwards.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, this.DeviceAddress).ToBytes(), null);

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "A frissites sikeres volt.");
                result = true;

                return result;
            }
            catch (Exception e)
            {
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                LogException(e, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw e;
            }
        }

        /// <summary>
        /// Finds the first position of the ASCII bytes of value in data, using the byte overload.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Naive scan that returns the first start index where all bytes of value match, or -1. An
        /// empty value never matches and returns -1. A match that would run past the end of data
        /// stops at the bounds check. For example, data {1,2,3,2,3} with value {2,3} returns 1.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            int val;
            for (int i = 0; i < data.Length; i++)
            {
                val = 0;
                while (i + val < data.Length && val < value.Length && data[i + val] == value[val])
                {
                    val++;
                    if (val == value.Length) return i;
                }
            }
            return -1;
        }

        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("");
        }

        /// <summary>
        /// Two-byte checksum: the first byte is the wrapping byte sum of the data added to its
        /// seed, and the second is the XOR of the data with its seed. For example, data {0x01}
        /// gives {0xC3, 0xB2}, and empty data returns the two seeds unchanged.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte CheckSum1 = 0xC2;  // 194  CheckSum PoinT1 Right
            byte CheckSum2 = 0xB3;  // 179  CheckSum PoinT2 Left

            foreach (var item in data)
            {
                CheckSum1 += item;
                CheckSum2 ^= item;
            }

            return new byte[] { CheckSum1, CheckSum2 };
        }

        /// <summary>
        /// Returns verzio and sets fi to the first file of this device type whose name carries that
        /// version. It returns -1 with fi null when the folder is missing, holds no such files or
        /// none matches. An error while reading one file's version is logged and the search
        /// continues.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi)
        {
            fi = null;
            DirectoryInfo dirInfo = new DirectoryInfo(FIRMWAREDIRECTORY);

            if (!dirInfo.Exists)
                return -1;

            List<FileInfo> fileInfos = GetHexencFirmwareFiles(dirInfo, DBDevice.EszkozTipus.Id);

            if (fileInfos.Count == 0)
                return -1;

            foreach (var item in fileInfos)
            {
                try
                {
                    if (GetFileVersion(item) == verzio)
                    {
                        fi = item;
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
        /// Takes the version from the second dot-separated part of the file name; for example, a
        /// name like X.12.hex yields 12. Names with fewer than three parts, or with a non-numeric
        /// second part, yield 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] parts = a.Name.Split('.');

            if (parts.Length < 3)
                return 0;

            int result = 0;
            int.TryParse(parts[1], out result);
            return result;
        }

        /// <summary>
        /// Comparison that orders files by descending version: a positive result puts b first when
        /// b is newer.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return GetFileVersion(b) - GetFileVersion(a);
        }

        /// <summary>
        /// Returns the raw bytes of the matching firmware file. When no file is found it logs the
        /// version and the device's hardware string and returns null.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fileInfo;
            GetFirmware(verzio, out fileInfo);

            if (fileInfo == null || !fileInfo.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardwareString);
                return null;
            }

            byte[] data = File.ReadAllBytes(fileInfo.FullName);
            return data;
        }

        public byte[] GetFirmwareData(byte verzio, out byte[] crc_dec, out byte[] crc_enc, out int original_size,
            out uint szektorCount, out uint blockSize, IDExtendedPacket azn)
        {
            crc_dec = null;
            crc_enc = null;
            original_size = 0;
            szektorCount = 0;
            blockSize = 0;

            FileInfo fileInfo;
            GetFirmware(verzio, out fileInfo);

            if (fileInfo == null || !fileInfo.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                return null;
            }

            string[] lines = File.ReadAllLines(fileInfo.FullName);
            crc_dec = Packets.GetByteArrayFromHexText(lines[0]);
            crc_enc = Packets.GetByteArrayFromHexText(lines[1]);

            szektorCount = uint.Parse(lines[3]);
            blockSize = uint.Parse(lines[4]);

            string[] lines1 = new string[lines.Length - 5];
            Array.Copy(lines, 5, lines1, 0, lines1.Length);

            HexFile hexFile = new HexFile();
            hexFile.Load(lines1);

            byte[] data = hexFile.ToArray();
            return data;
        }

        /// <summary>
        /// Runs once per connection, before MainProcess. A serial number of 0 in the ID reply ends
        /// the session at once. Order matters here: pending firmware updates run before any status
        /// read, and a successful one ends the session. Status must be read before the read index
        /// and the unsynced count are derived from it.
        /// </summary>
        public override void StartProcess()
        {
            // Repository for this reader type's log tables; it must exist before any log file or
            // marker file is stored.
            _repoMultiRFIDReaderNaplo = new MultiRFIDReaderNaploRepository(new RepositoryInfo(_dm));

            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;

            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(String.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                IsConnected = false;
                return;
            }

            Program.LogInformation(String.Format("{0} csatlakozott, gyári szám: {1}, név: {2}", NAME, GyariSzam, DBDevice.Nev));

            // Stores the identity read from the device on its database record.
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            //Eszköz frissitése input és gui part. 
            _deviceInformation = new DeviceInformation(DBDevice) { Verzio = 2 };
            // _dbpwd wraps the device information for the form; every UI refresh in this class
            // passes this same object after bumping Verzio.
            _dbpwd = new DisplayBasePacketWithData(0x02, EszkozRekordId, _deviceInformation);

            DBEszkozSeged dbes = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
            // The counters continue after the last stored record and file; for example, a stored
            // file sequence of 41 gives 42 for the next file. The stored read index is restored as
            // is.
            _rekordSorszam = (uint)(dbes.RekordSorszam + 1);
            _fileSorszam = (uint)(dbes.FileSorszam + 1);
            _lastReadIndex = (int)dbes.OlvasasiIndex;

            // Connection record stamped with the server clock and the channel name; EndProcess
            // closes it.
            _dbCsatlakozas = new DBCsatlakozas() { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = TalsaTix.Classes.DateTimeServer.Instance.DTNow };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;

            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            foreach (var item in _listCommands)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód: {0}", item.Kod));

                // Only firmware updates run here; the other queued commands wait for MainProcess.
                // The firmware version is the first parameter byte of the command.
                if (item.Kod == Command.BOOT_LOADER)
                {
                    if (BootLoader(item.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(item, (short)ParancsAllapot.SIKERES);

                        //Eszkoz soketje lezaratasra kerul ezert csukni kell ezt is
                        IsConnected = false;
                        return;
                    }
                }
            }

            _getStatus(_statusPacket);

            // If the stored read index disagrees with the device, the device wins. Setting it to
            // ReadIndex-1 makes the next read fetch ReadIndex; for example, 40 gives a stored 39
            // and a next read at 40.
            if (_lastReadIndex != _statusPacket.ReadIndex)
                _lastReadIndex = _statusPacket.ReadIndex - 1;

            // The extended ID reports a command record id. When it names a real command (Kod > 0)
            // that is still below SIKERES, that command is marked successful. Reset and factory
            // commands, whose packets carry the command id, are examples.
            var com = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
            if (com.Kod > 0 && com.Allapot < (short)ParancsAllapot.SIKERES)
            {
                _repoParancs.ParancsAllapot(com, (short)ParancsAllapot.SIKERES);
            }

            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            // Wraps the status sub-packet in the UI state packet; _setSzinkronizalatlanNaplokSzama
            // and _refreshStatusBasePacket need _ap to exist.
            _ap = new MultiRFIDReaderAllapotPacket(_statusPacket.StatusBasePacket);
            _deviceInformation.AllapotPacket = _ap;

            _setSzinkronizalatlanNaplokSzama();
            _refreshStatusBasePacket(_statusPacket.StatusBasePacket);

            // The settings and their version come from the database; _beallitasLogic later
            // compares that version with the device's.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as MultiRFIDReaderParameters;

            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            // Derives the status polling period from the PC settings.
            _calcSettingsPCVariables();

            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            _form.AddDeviceInformation(_dbpwd);
            _isDeviceInformationChanged = true;
        }

        /// <summary>
        /// One pass of the device loop, which the host calls repeatedly. The steps run in a fixed
        /// order, each gated by its own timer or flag. A CommunicationException ends the session.
        /// Any other error is logged and emailed, and the session continues on the next pass.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // Start-of-pass tick count; _ciklusIdoRefreshLogic, last in the chain, reports the
                // time elapsed since this point.
                _tickcount = Environment.TickCount;

                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _parancsElvegzoLogic(); 
                _beallitasLogic();
                _beallitasPCLogic();
                _statusRefreshLogic();
                _kartyaCsoportTablaLogic();
                _kartyaTablaLogic();
                _indexTablaLogic();
                _naploOlvasoLogic();
                _oraFrissitoLogic();
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                IsConnected = false;
            }
            catch (Exception ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    Program.SendHibaEmail(String.Format("{0} Main Processz hiba!" +
                                                    " EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                        , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SoftwareString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception exc)
                {
                    LogException(exc, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
                // After a general error the pass pauses 100 ms here plus 100 ms in finally; every
                // pass pauses at least 100 ms.
                Thread.Sleep(100);
            }
            finally
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Closes the connection record with the server clock and persists the packet and restart
        /// counters and the last state bytes. It removes the device from the UI only when
        /// isStartProcessFinished is set.
        /// </summary>
        public override void EndProcess()
        {

            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            if (DBDevice != null)
            {
                _kuldottFogadottCsomagokSzamaFrissitoLogic();
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);
                if(_ap != null) _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                //Végleges eszköz lekapcsolása a felületről
                if (isStartProcessFinished)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        /// <summary>
        /// Drops the references to packets and UI objects; nothing is sent to the device.
        /// </summary>
        public override void DisposeDevice()
        {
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
            
        }

        /// <summary>
        /// Persists the sent and received packet counts kept on the device record.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Coalesces UI updates: any number of _isDeviceInformationChanged sets within one second
        /// produce a single hand-off to the form.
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

                _dtDeviceInformationRefreshLogic = DateTime.Now.AddSeconds(1);
            }
        }

        /// <summary>
        /// Reloads the record when it has been flagged as changed. A deleted record or a changed
        /// serial number ends the session. Otherwise only the zone is refreshed, and only when a
        /// zone is returned.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                var dbd = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (dbd == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }
                if (dbd.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, dbd.GyariSzam));
                    IsConnected = false;
                    return;
                }
                var dbz = _repoEszkoz.EszkozZonaLekerdezes(EszkozRekordId);
                if (dbz != null)
                    DBDevice.Zona = dbz;
                IsDBDeviceRefreshed = false;
            }
        }

        /// <summary>
        /// Executes every queued command once and then clears the list, so commands run again only
        /// after IsUjParancs triggers a reload from the database. A failure in one command does not
        /// stop the others.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            foreach (var item in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód: {0}", item.Kod));

                    // A failed update throws so that the failure accounting below applies; a
                    // successful one ends the session.
                    if (item.Kod == Command.BOOT_LOADER)
                    {
                        if (!BootLoader(item.Parameterek[0]))
                        {
                            throw new Exception("Szoftverfrissítés sikertelen!");
                        }

                        IsConnected = false;
                    }

                    //Eszköz gyári állapotba helyezése
                    else if (item.Kod == Command.GYARI_ALLAPOT)
                    {
                        // A marker log file is stored before the factory reset, and the session
                        // ends whether or not the command call succeeds.
                        _insertJeloloNaploFile();
                        try
                        {
                            _gyariAllapot(_fileSorszam, _rekordSorszam, item);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }

                    //Eszköz Reset
                    else if (item.Kod == Command.RESET)
                    {
                        // The session ends after a reset attempt, whatever its outcome.
                        try
                        {
                            _reset(item);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }

                    else if (item.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // Zeroes the restart counter both in the database and in the copy shown in
                        // the UI.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (item.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (item.Kod == Command.SET_DATETIME)
                    {
                        _sendDateTime(item);
                    }
                    else if (item.Kod == Command.INICIALIZALAS)
                    {
                        // Initialisation sends the current file and record counters, then stores a
                        // marker file. It reads status again so log reading restarts just before
                        // the device's read index. It also sets the clock timer to MinValue so
                        // that the next pass sends the time.
                        _inic(_fileSorszam, _rekordSorszam, item);
                        _insertJeloloNaploFile();
                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;
                        _dtOraFrissitoLogic = DateTime.MinValue;
                    }

                    else if (item.Kod == Command.SET_SETTINGS_ALL)
                    {
                        // The settings arrive as raw bytes in the command. They are saved first,
                        // the database version is read again, and the device is written only when
                        // its reported version differs.
                        MultiRFIDReaderParameters newDp = new MultiRFIDReaderParameters();
                        newDp.FromBytes(item.Parameterek);

                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, newDp);

                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        if (_statusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(newDp, item);
                        }
                    }
                    else
                    {
                        // Codes below 0xFF are used directly as the command byte; larger codes are
                        // mapped to a byte for this device type by Command.GetCommand.
                        if (item.Kod < 0xFF)
                        {
                            BasePacketWithDataArray valasz = new BasePacketWithDataArray() { Adatok = new byte[0] };
                            CallCommand(new BasePacketWithDataArray((byte)item.Kod, item.Parameterek), valasz, Timeout, item);
                        }
                        else
                        {
                            byte command = Command.GetCommand(item.Kod, DBDevice.EszkozTipus.Id);
                            BasePacketWithDataArray valasz = new BasePacketWithDataArray() { Adatok = new byte[0] };
                            CallCommand(new BasePacketWithDataArray(command, item.Parameterek), valasz, Timeout, item);
                        }
                    }

                    // Reaching this line marks success; a response text, when present, is saved
                    // too.
                    _repoParancs.ParancsAllapot(item, (short)ParancsAllapot.SIKERES);
                    if (!String.IsNullOrEmpty(item.Valasz))
                        _repoParancs.ParancsValasz(item);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // On failure the state drops by MaxErrorCount (3); for example, state 0
                        // becomes -3. If item.Allapot is below ParancsAllapotHatar, the command is
                        // also deleted. Errors while updating the state are logged and do not stop
                        // the loop.
                        if ((short)item.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(item, (short)((short)item.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(item);
                        }
                        else
                            _repoParancs.ParancsAllapot(item, (short)((short)item.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            _listCommands.Clear();
        }

        /// <summary>
        /// Polls status every _statuszLekerdezesPeriodusIdo milliseconds (for example, 2000 gives
        /// one poll every two seconds), then refreshes the UI state and the unsynced log count.
        /// </summary>
        private void _statusRefreshLogic()
        {
            //Ha null akkor nem futtatja a logikát.
            if (_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
            {
                _getStatus(_statusPacket);
                _refreshStatusBasePacket(_statusPacket.StatusBasePacket);
                _setSzinkronizalatlanNaplokSzama();

                _dtStatusLogic = DateTime.Now.AddMilliseconds(_statuszLekerdezesPeriodusIdo);
            }
        }

        /// <summary>
        /// Runs every 5 seconds. A database change flag first reloads the settings when the stored
        /// version has moved. Then a device version of 0xFFFE pulls the settings from the device
        /// into the database; any other mismatch pushes the database settings to the device.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                //Van-e új beállítás az adatbázisban 
                if (IsUjBeallitas)
                {
                    ushort dbb = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (dbb != _beallitasVerzio)
                    {
                        _beallitasVerzio = dbb;

                        //MultiRFIDReaderParameters recordcsere
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as MultiRFIDReaderParameters;
                    }
                    IsUjBeallitas = false;
                }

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

        /// <summary>
        /// Runs every 5 seconds and reloads the PC-side settings only when flagged.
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
                }

                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Copies the status polling period; a value of 0 disables _statusRefreshLogic.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;

            DeviceLogger.AddLog(LogLevel.Information, String.Format("PC paraméterek: StatuszLogikaPeriódusIdő: {0};",
                _statuszLekerdezesPeriodusIdo));
        }

        /// <summary>
        /// Reads at most one log file per pass from the device's ring buffer. It reads the slot
        /// after _lastReadIndex, unless that slot equals the device's write index, which means
        /// nothing is unread. A good file is stored and the index advances. A damaged or mismatched
        /// file is stored as a placeholder with a damage code, and reading resyncs to the device's
        /// read index. Database and communication errors propagate to MainProcess.
        /// </summary>
        private void _naploOlvasoLogic()
        {
            ushort readIndex = _lastReadIndexPlus();
            // Starts empty so that a placeholder stores no bytes when the read fails before any
            // data arrives.
            byte[] dataBytes = new byte[0];

            LogFileWithFileId lfwf = null;

            if (readIndex != _statusPacket.WriteIndex)
            {
                try
                {
                    LogReadResponseWithFileId response = _getLogFile(readIndex);
                    dataBytes = response.LogFile.Adat;
                    lfwf = response.LogFile;

                    // Damage code 1 in the reply becomes a CRC LogException. A header whose write
                    // index differs from the requested slot becomes another. Both take the
                    // placeholder path below.
                    if (response.LogFile.Serult == 1)
                        throw new LogException(LogError.CRCError, LogError.GetLogErrorString(LogError.CRCError));

                    if (response.LogFile.LogFileHeader.WriteIndex != readIndex)
                        throw new LogException(LogError.WriteIndexNotEqualReadIndex, LogError.GetLogErrorString(LogError.WriteIndexNotEqualReadIndex));
                    
                    // The index advances only after _naploAction returns. If it throws, the same
                    // slot is read again on a later pass.
                    _naploAction(response.LogFile);

                    _incLastReadIndex();
                }

                catch (PacketException ex)
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error,
                        String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));

                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug,
                        String.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    LogFileWithFileId lfwfBroke = new LogFileWithFileId() { Serult = 4 };
                    lfwfBroke.Adat = dataBytes;
                    lfwfBroke.LogFileHeader.FileIndex = _fileSorszam;
                    lfwfBroke.LogFileHeader.WriteIndex = readIndex;
                    lfwfBroke.LogFileHeader.DateTime = new MicroDateTime(TalsaTix.Classes.DateTimeServer.Instance.DTNow);
                    lfwfBroke.LogFileHeader.DTDatumIdo = lfwfBroke.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        _repoMultiRFIDReaderNaplo.MultiRFIDReaderInsertNaploFile(EszkozRekordId, lfwfBroke);
                        // After storing, reading restarts just before the device's read index; for
                        // example, a device read index of 40 gives _lastReadIndex 39.
                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;
                        
                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Sérült logfile!" +
                            " EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                                , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SoftwareString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception exc)
                        {
                            LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_naploOlvasoLogic", String.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                        // If even the placeholder cannot be stored, the session ends.
                        IsConnected = false;
                    }
                }

                catch (LogException ex)
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error,
                        String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));

                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug,
                        String.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    // Same placeholder path, using the exception's own damage code.
                    LogFileWithFileId lfwfBroke = new LogFileWithFileId() { Serult = ex.Serult };
                    lfwfBroke.Adat = dataBytes;
                    lfwfBroke.LogFileHeader.FileIndex = _fileSorszam;
                    lfwfBroke.LogFileHeader.WriteIndex = readIndex;
                    lfwfBroke.LogFileHeader.DateTime = new MicroDateTime(TalsaTix.Classes.DateTimeServer.Instance.DTNow);
                    lfwfBroke.LogFileHeader.DTDatumIdo = lfwfBroke.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        _repoMultiRFIDReaderNaplo.MultiRFIDReaderInsertNaploFile(EszkozRekordId, lfwfBroke);
                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;

                        // For codes 1 to 3 one more step is taken, which skips the slot at the
                        // device's read index. Read index 40 sets 39, then 40, so the next read is
                        // 41.
                        if (ex.Serult == 1 || ex.Serult == 2 || ex.Serult == 3)
                            _incLastReadIndex();

                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Sérült logfile!" +
                            " EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                                , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SoftwareString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception exc)
                        {
                            LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                        IsConnected = false;
                    }
                }

                catch (DBException ex)
                {
                    LogException(ex, "_naploOlvasoLogicWithFileId", String.Format("Adatbázis hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    throw ex;
                }

                catch (CommunicationException ex)
                {
                    LogException(ex, "_naploOlvasoLogicWithFileId", String.Format("Kommunikációs hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    throw ex;
                }

                catch (Exception ex)
                {
                    LogException(ex, "_naploOlvasoLogicWithFileId", String.Format("Hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Sérült logfile!" +
                        " EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}"
                            , NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SoftwareString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception exc)
                    {
                        LogException(exc, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Stores a marker log file (damage code 0xFF) under the current file counter, updates the
        /// stored last file sequence and sets the stored read index to -1. It also uses up one
        /// record sequence number.
        /// </summary>
        private void _insertJeloloNaploFile()
        {
            LogFileWithFileId lfwf = new LogFileWithFileId() { Serult = 0xFF };
            lfwf.LogFileHeader.FileIndex = _fileSorszam;
            lfwf.LogFileHeader.DateTime = new MicroDateTime(DateTime.Now);
            lfwf.LogFileHeader.DTDatumIdo = DateTime.Now;

            _repoMultiRFIDReaderNaplo.MultiRFIDReaderInsertJeloloNaploFile(EszkozRekordId, lfwf, -1);
            _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, lfwf.LogFileHeader.FileIndex);
            _repoNaplo.EszkozUtolsoOlvasasiIndexFrissites(EszkozRekordId, -1);


            BaseLogPacket blp = new BaseLogPacket();
            blp.LogTipus = (int)LogTipus.JELOLONAPLOFILE;
            blp.DTDatumIdo = DateTime.Now;
            blp.LogIndex = _rekordSorszam++;
        }

        /// <summary>
        /// Advances the ring index, wrapping to 0 after MaxNaploIndex-1; for example, with 1000
        /// slots, 999 becomes 0.
        /// </summary>
        private void _incLastReadIndex()
        {
            if (_lastReadIndex == _idExtendedPacket.MaxNaploIndex - 1)
                _lastReadIndex = 0x00;
            else
                ++_lastReadIndex;
        }

        /// <summary>
        /// Gives the index of the next slot without changing state. It uses the same wrap rule, and
        /// -1 gives 0.
        /// </summary>
        private ushort _lastReadIndexPlus()
        {
            if (_lastReadIndex == _idExtendedPacket.MaxNaploIndex - 1)
                return 0x00;
            else
                return (ushort)(_lastReadIndex + 1);
        }

        /// <summary>
        /// Sends the PC clock once an hour; INICIALIZALAS forces an earlier send by resetting the
        /// timer.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                _sendDateTime();
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        /// <summary>
        /// Every 5 seconds, stores the milliseconds elapsed since this pass began, truncated to
        /// ushort, as the cycle time shown in the UI.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Every 30 seconds, compares the database card group version with the one the device last
        /// reported. When the database is newer, only groups changed since the device's version are
        /// sent. On success the cached version is advanced without reading status again. A device
        /// version ahead of the database is only logged.
        /// </summary>
        private void _kartyaCsoportTablaLogic()
        {
            if (_dtKartyaCsoportTablaLogic < DateTime.Now)
            {
                uint verzio = _pd.TablaVerzio.KartyaCsoportVerzioEszkoz;
                if (verzio > _statusPacket.KartyaCsoportTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, String.Format("Kártya csoport tábla verzió eltér! " +
                        "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.KartyaCsoportTablaVerzio));

                    if(_sendKartyaCsoportok(_statusPacket.KartyaCsoportTablaVerzio))
                        _statusPacket.KartyaCsoportTablaVerzio = verzio;
                    else
                        _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(60);
                }
                else if (_statusPacket.KartyaCsoportTablaVerzio > verzio)
                {
                    string ex = String.Format("Kártya csoport tábla verzió eltér! " +
                        "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.KartyaCsoportTablaVerzio);
                    LogException(new MyException(ex), "_kartyaCsoportTablaLogic", "");
                }

                _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(30);
            }
        }

        /// <summary>
        /// Every 5 seconds, the same scheme for the card table. Here a partial send still advances
        /// the cached version to the highest version the device accepted, so the next attempt
        /// resumes after it.
        /// </summary>
        private void _kartyaTablaLogic()
        {
            if (_dtKartyaTablaLogic < DateTime.Now)
            {
                uint verzio = _pd.TablaVerzio.KartyaVerzioEszkoz;
                if (verzio > _statusPacket.KartyaTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, String.Format("Kártya tábla verzió eltér! " +
                        "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.KartyaTablaVerzio));
                    // Starts at the device's version, so a failure before any slice is accepted
                    // leaves the version unchanged.
                    uint outUjVerzio = _statusPacket.KartyaTablaVerzio;
                    if (_sendKartyak(_statusPacket.KartyaTablaVerzio, out outUjVerzio))
                    {
                        _statusPacket.KartyaTablaVerzio = outUjVerzio;
                    }
                    else
                    {
                        _statusPacket.KartyaTablaVerzio = outUjVerzio;
                        _dtKartyaTablaLogic = DateTime.Now.AddSeconds(60);
                    }
                }
                else if (_statusPacket.KartyaTablaVerzio > verzio)
                {
                    string ex = String.Format("Kártya tábla verzió eltér! " +
                        "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.KartyaTablaVerzio);
                    LogException(new MyException(ex), "_kartyaTablaLogic", "");
                }

                _dtKartyaTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Every 5 seconds; any version difference, newer or older, resends the whole index table
        /// tagged with the database version.
        /// </summary>
        private void _indexTablaLogic()
        {
            if (_dtIndexTablaLogic < DateTime.Now)
            {
                uint verzio = _pd.TablaVerzio.KartyaIndexVerzioEszkoz;
                if (verzio != _statusPacket.KartyaIndexTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, String.Format("Index tábla verzió eltér! " +
                        "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.KartyaIndexTablaVerzio));

                    if (_sendIndexTabla(verzio))
                        _statusPacket.KartyaIndexTablaVerzio = verzio;
                    else
                        _dtIndexTablaLogic = DateTime.Now.AddSeconds(60);
                }
                _dtIndexTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Sends present-guest rows. A newer database version sends the changes since the device's
        /// version, and an older one resends everything from version 0. The cached version is
        /// updated afterwards regardless of the device's replies.
        /// </summary>
        private void _bentlevoTablaLogic()
        {
            uint verzio = _pd.TablaVerzio.BentlevoVerzioEszkoz;
            if (verzio > _statusPacket.BentlevoTablaVerzio)
            {
                DeviceLogger.AddLog(LogLevel.Information, String.Format("Bentlevo tábla verzió eltér! " +
                    "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.BentlevoTablaVerzio));
                _sendBentlevok(_statusPacket.BentlevoTablaVerzio);
                _statusPacket.BentlevoTablaVerzio = verzio;
            }
            else if (_statusPacket.BentlevoTablaVerzio > verzio)
            {
                DeviceLogger.AddLog(LogLevel.Information, String.Format("Bentlevo tábla verzió eltér! " +
                    "Adatbázis verzió: {0}, eszköz verzió: {1}", verzio, _statusPacket.BentlevoTablaVerzio));
                _sendBentlevok(0);
                _statusPacket.BentlevoTablaVerzio = verzio;
            }
        }

        /// <summary>
        /// Stores one log file and its records in a single transaction. Records are stored and
        /// acted on only for undamaged files (Serult 0); each gets the next sequence number,
        /// starting at the header's RecordIndex. On any error the transaction is rolled back and
        /// the exception rethrown, so the caller keeps the read index.
        /// </summary>
        private void _naploAction(LogFileWithFileId logFile)
        {
            uint rekordSorszam = logFile.LogFileHeader.RecordIndex;
            uint recordid = 0;
            try
            {
                _dm.BeginTransaction(true);
                _repoMultiRFIDReaderNaplo.MultiRFIDReaderInsertNaploFile(EszkozRekordId, logFile);
                // Saves the file index and ring slot of this file as the last ones read, inside
                // the same transaction.
                _repoNaplo.EszkozUtolsoFileSorszamOlvasasiIndexFrissites(EszkozRekordId, logFile.LogFileHeader.FileIndex, logFile.LogFileHeader.WriteIndex);
                if (logFile.Serult == 0)
                {
                    foreach (var log in logFile.BaseLogArray)
                    {
                        // For example, RecordIndex 100 with three records numbers them 100, 101
                        // and 102, leaving 103 as the next.
                        log.LogIndex = rekordSorszam++;

                        recordid = _repoMultiRFIDReaderNaplo.MultiRFIDReaderInsertNaploRekord(EszkozRekordId, log, logFile);
                        switch (log.LogTipus)
                        {
                            //STARTUP
                            case (int)LogTipus.STARTUP:
                                _deviceInformation.DBDevice.UjraindulasokSzama++;
                                _isDeviceInformationChanged = true;
                                break;

                            //INIC
                            case (int)LogTipus.INIC:
                                break;

                            //ERROR
                            case (int)LogTipus.ERROREVENT:
                                break;

                            //MULTI_OLVASAS_UGYFELRE_VAR
                            case (int)LogTipus.MULTI_OLVASAS_UGYFELRE_VAR:
                                DBTranzakcioEsemeny dbtem_9 = new DBTranzakcioEsemeny();
                                MultiRFIDReaderStatusBasePacket sbp_9 = ((MultiRFIDReaderStatusBasePacket)log.ILog);
                                dbtem_9.BelepesiAzonosito = sbp_9.BelepesiAzonosito;
                                dbtem_9.Kartya.Id = sbp_9.KartyaId;
                                dbtem_9.Kartya.Vendeg.Id = _repoVendeg.VendegIdLekerdezesKartyahoz(dbtem_9.Kartya);
                                dbtem_9.Eszkoz.Id = DBDevice.Id;
                                dbtem_9.Zona.Id = DBDevice.Zona.Id;
                                dbtem_9.Tipus = (byte)TranzakcioEsemenyTipusEnum.Belepes;
                                dbtem_9.NaploRekordId = log.NaploLogFileRekordId;
                                dbtem_9.DatumIdo = log.DTDatumIdo;

                                uint tmp_id9 = sbp_9.BelepesiAzonosito;
                                if (tmp_id9 == (int)MultiRFIDReaderTag.MUTIRFID_UNKNOWNTAG)
                                {
                                    tmp_id9 = sbp_9.KartyaId;
                                    dbtem_9.BelepesiAzonosito = sbp_9.KartyaId;
                                }

                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(dbtem_9);
                                _repoBentlevo.VendegBelepes(sbp_9.KartyaId, tmp_id9, DBDevice.Zona, log.DTDatumIdo);
                                break;

                            //MULTI_OLVASAS_UGYFELRE_VAR_VEGE
                            case (int)LogTipus.MULTI_OLVASAS_UGYFELRE_VAR_VEGE:
                                DBTranzakcioEsemeny dbtem_12 = new DBTranzakcioEsemeny();
                                MultiRFIDReaderStatusBasePacket sbp_12 = ((MultiRFIDReaderStatusBasePacket)log.ILog);
                                dbtem_12.BelepesiAzonosito = sbp_12.BelepesiAzonosito;
                                dbtem_12.Kartya.Id = sbp_12.KartyaId;
                                dbtem_12.Kartya.Vendeg.Id = _repoVendeg.VendegIdLekerdezesKartyahoz(dbtem_12.Kartya);
                                dbtem_12.Eszkoz.Id = DBDevice.Id;
                                dbtem_12.Zona.Id = DBDevice.Zona.Id;
                                dbtem_12.Tipus = (byte)TranzakcioEsemenyTipusEnum.Kilepes;
                                dbtem_12.NaploRekordId = log.NaploLogFileRekordId;
                                dbtem_12.DatumIdo = log.DTDatumIdo;

                                uint tmp_id12 = sbp_12.BelepesiAzonosito;
                                if (tmp_id12 == (int)MultiRFIDReaderTag.MUTIRFID_UNKNOWNTAG)
                                {
                                    tmp_id12 = sbp_12.KartyaId;
                                    dbtem_12.BelepesiAzonosito = sbp_12.KartyaId;
                                }

                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(dbtem_12);
                                _repoBentlevo.VendegKilepes(sbp_12.KartyaId, tmp_id12, DBDevice.Zona, log.DTDatumIdo);
                                break;

                            //MUTI_OLVASAS_ATHALADAS 
                            case (int)LogTipus.MUTI_OLVASAS_ATHALADAS:
                                DBTranzakcioEsemeny dbtem_19 = new DBTranzakcioEsemeny();
                                MultiRFIDReaderStatusBasePacket sbp_19 = ((MultiRFIDReaderStatusBasePacket)log.ILog);
                                dbtem_19.BelepesiAzonosito = sbp_19.BelepesiAzonosito;
                                dbtem_19.Kartya.Id = sbp_19.KartyaId;
                                dbtem_19.Kartya.Vendeg.Id = _repoVendeg.VendegIdLekerdezesKartyahoz(dbtem_19.Kartya);
                                dbtem_19.Eszkoz.Id = DBDevice.Id;
                                dbtem_19.Zona.Id = DBDevice.Zona.Id;
                                dbtem_19.Tipus = (byte)TranzakcioEsemenyTipusEnum.Athaladas;
                                dbtem_19.NaploRekordId = log.NaploLogFileRekordId;
                                dbtem_19.DatumIdo = log.DTDatumIdo;

                                uint tmp_id19 = sbp_19.BelepesiAzonosito;
                                if (tmp_id19 == (int)MultiRFIDReaderTag.MUTIRFID_UNKNOWNTAG)
                                {
                                    tmp_id19 = sbp_19.KartyaId;
                                    dbtem_19.BelepesiAzonosito = sbp_19.KartyaId;
                                }

                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(dbtem_19);
                                _repoBentlevo.VendegAthaladas(sbp_19.KartyaId, tmp_id19, DBDevice.Zona, log.DTDatumIdo);
                                break;
                                
                        }
                    }
                }

                // The last stored record number is the one before the next free number; for
                // example, 102 after records 100 to 102.
                if (logFile.BaseLogArray.Length != 0)
                {
                    _repoNaplo.EszkozUtolsoRekordSorszamFrissites(EszkozRekordId, rekordSorszam - 1);
                }
                // The in-memory counters continue after this file; for example, file index 41
                // makes the next file 42.
                _fileSorszam = logFile.LogFileHeader.FileIndex + 1;
                _rekordSorszam = rekordSorszam;
                _dm.Commit();
            }
            catch (Exception ex)
            {
                _dm.Rollback();
                LogException(ex, "_naploAction", "Hiba a log értelmezésekor!");
                throw ex;
            }

        }

        /// <summary>
        /// Pulls the device's settings into the cache, stores them in the database, reads back the
        /// resulting database version and writes it to the device, so both sides end with the same
        /// version.
        /// </summary>
        private void _getSettingsAll()
        {
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Stamps the database version onto the settings and sends them, then records that version
        /// as the device's in the cached status.
        /// </summary>
        private void _setSettingsAll(MultiRFIDReaderParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);

            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Counts the unread log files in the ring, from the next read slot up to the write index.
        /// For example, with 1000 slots, write 50 and next read 40 give 10. Write 5 and next read
        /// 990 give 5 + (1000 - 990) = 15, and equal indexes give 0.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            ushort readindex = _lastReadIndexPlus();
            if (_statusPacket.WriteIndex > readindex)
                _ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex - readindex);
            else if (_statusPacket.WriteIndex < readindex)
            {
                _ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex + (_idExtendedPacket.MaxNaploIndex - readindex));
            }
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;

            _ap.ReadIndex = readindex;
            _ap.WriteIndex = _statusPacket.WriteIndex;
        }

        /// <summary>
        /// Shares the new status sub-packet between the cached status and the UI packet, stamps the
        /// refresh time and flags the UI.
        /// </summary>
        private void _refreshStatusBasePacket(MultiRFIDReaderStatusBasePacket sbp)
        {
            _statusPacket.StatusBasePacket = sbp;
            _deviceInformation.AllapotPacket.StatusBasePacket = sbp;

            _ap.DTDatumIdo = DateTime.Now;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            _isDeviceInformationChanged = true;
        }

        /// <summary>
        /// Sends the card group rows changed since kartyaCsoportVerzio in slices of at most 17,
        /// trying each slice up to 3 times with 100 ms between rejections. Returns false when there
        /// is nothing to send, or when a slice is rejected three times, which leaves the later
        /// slices unsent. Other errors are logged and rethrown. For example, 40 rows go out as 17,
        /// 17 and 6.
        /// </summary>
        private bool _sendKartyaCsoportok(uint kartyaCsoportVerzio)
        {
            try
            {
                DataTable dt = _repoKartyaCsoport.KartyaCsoportTablaLekerdezes(kartyaCsoportVerzio);

                int dtCount = dt.Rows.Count;
                int maxTableSize = _repoKartyaCsoport.KartyaCsoportTablaMeretLekerdezes(); //Eszköz tábla max mérete, gondos kell legyen vele.
                int celMaxTableSize = 17;
                int count = 0;
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug,
                    "Kártya csoport tábla mérete: {0}, leküldendő kártya csoportok száma: {1} ", maxTableSize, dtCount);
                if (dtCount == 0)
                    return false;

                PacketKartyaCsoportTabla packet = new PacketKartyaCsoportTabla();
                BasePacketWithData bpData = new BasePacketWithData(0x64, DeviceAddress, packet);
                BasePacketWithDataArray valasz = new BasePacketWithDataArray();

                while (dtCount > 0)
                {
                    packet = new PacketKartyaCsoportTabla();
                    // Each slice carries the device table size from the database, not the slice
                    // length.
                    packet.TableSize = (ushort)maxTableSize;

                    int tmpCount = dtCount;
                    if (tmpCount > celMaxTableSize)
                    {
                        tmpCount = celMaxTableSize;
                    }

                    for (int i = 0; i < tmpCount; i++)
                        packet.AddKartyaCsoport(dt.Rows[count++]);

                    bpData.Data = packet;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "Kártya csoportok küldése.");

                    int errorcount = 0;
                    int maxretry = 3;
                    while (errorcount < maxretry)
                    {
                        CallCommand(bpData, valasz, Timeout);
                        // A zero first reply byte means the device rejected the slice.
                        if (valasz.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error,
                                "Az eszköz hibával válaszolt a kártya csoport tábla küldésekor!");
                            ++errorcount;
                            Thread.Sleep(100);
                            if (errorcount == maxretry)
                                return false;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    dtCount -= tmpCount;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                LogException(ex, "SendKartyaCsoportok", "Hiba a kártya csoportok küldésekor");
                throw ex;
            }

        }

        /// <summary>
        /// Sends this device's card rows changed since kartyaVerzio, in slices of at most 13, with
        /// the same three-try rule. ujVerzio ends at the highest version in any accepted slice, so
        /// after a failure it shows how far the device got. With no rows it returns true and
        /// ujVerzio equals kartyaVerzio. For example, 30 rows go out as 13, 13 and 4.
        /// </summary>
        private bool _sendKartyak(uint kartyaVerzio, out uint ujVerzio)
        {
            ujVerzio = kartyaVerzio;
            try
            {
                DataTable dt = _repoKartya.KartyaTablaLekerdezesEszkozhoz(EszkozRekordId, kartyaVerzio);

                int dtCount = dt.Rows.Count;
                int maxTableSize = _repoKartya.KartyaTablaMeretLekerdezes(); //Eszköz tábla max mérete, gondos kell legyen vele.
                int celMaxTableSize = 13; 
                int count = 0; 

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, 
                    "Kártya tábla mérete: {0}, leküldendő kártyák száma: {1} ", maxTableSize, dtCount);

                PacketKartyaTabla packet = new PacketKartyaTabla();
                BasePacketWithData bpData = new BasePacketWithData(0x62, DeviceAddress, packet);
                BasePacketWithDataArray valasz = new BasePacketWithDataArray();
                int szeletCount = 0;

                while (dtCount > 0)
                {
                    packet = new PacketKartyaTabla();
                    packet.TableSize = (ushort)maxTableSize;

                    int tmpCount = dtCount;
                    if (tmpCount > celMaxTableSize)
                    {
                        tmpCount = celMaxTableSize;
                    }

                    for (int i = 0; i < tmpCount; i++)
                        packet.AddCard(dt.Rows[count++]);

                    bpData.Data = packet;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug,
                    "Kártya tábla küldése. Szelet: {0}", szeletCount++);

                    int errorcount = 0;
                    int maxretry = 3;
                    while (errorcount < maxretry)
                    {
                        CallCommand(bpData, valasz, Timeout);
                        if (valasz.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, 
                                "Az eszköz hibával válaszolt a kártya tábla küldésekor!");
                            ++errorcount;
                            Thread.Sleep(100);
                            if (errorcount == maxretry)
                                return false;
                            continue;
                        }
                        else
                        {
                            // Only accepted slices raise ujVerzio.
                            uint tmpVerzio = packet.GetMaxVerzio();
                            if (tmpVerzio > ujVerzio)
                                ujVerzio = tmpVerzio;
                            break;
                        }
                    }
                    dtCount -= tmpCount;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                LogException(ex, "SendKartyak", "Hiba a kártyák küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Sends the whole card index table every time, in slices of at most 110 rows. Each slice
        /// carries the version, the total row count and its starting row; for example, 250 rows
        /// give slices at 0, 110 and 220 holding 110, 110 and 30 rows. The same three-try rule
        /// applies, and an empty table returns true without sending.
        /// </summary>
        private bool _sendIndexTabla(uint indexTableVerzio)
        {
            try
            {
                DataTable dt1 = _repoKartya.KartyaIndexTabla2();
                int dtCount = dt1.Rows.Count;
                int maxTableSize = 110; //Eszköz tábla max mérete, gondos kell legyen vele.
                int count = 0;

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, 
                    "Kártya index tábla mérete: {0} ", dtCount);

                PacketIndexTabla packet = new PacketIndexTabla();
                BasePacketWithData bpData = new BasePacketWithData(0x66, DeviceAddress, packet);
                BasePacketWithDataArray valasz = new BasePacketWithDataArray();

                while (dtCount > 0)
                {
                    packet = new PacketIndexTabla();

                    packet.Verzio = indexTableVerzio;
                    packet.TableSize = (ushort)dt1.Rows.Count;
                    packet.Index = (ushort)count;

                    int tmpCount = dtCount;
                    if (tmpCount > maxTableSize)
                    {
                        tmpCount = maxTableSize;
                    }

                    for (int i = 0; i < tmpCount; i++)
                        packet.AddIndex(dt1.Rows[count++]);

                    bpData.Data = packet;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "Index Tábla kuldese.");

                    int errorcount = 0;
                    int maxretry = 3;
                    while (errorcount < maxretry)
                    {
                        CallCommand(bpData, valasz, Timeout);
                        if (valasz.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, 
                                "Az eszköz hibával válaszolt az Index tábla küldésekor!");
                            ++errorcount;
                            Thread.Sleep(100);
                            if (errorcount == maxretry)
                                return false;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    dtCount -= tmpCount;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                LogException(ex, "_sendIndexTabla", "Hiba az index tábla küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Sends the present-guest rows changed since bentlevoVerzio, in slices of at most 14 with
        /// a single attempt each. A rejected slice is logged, and the next slice is still sent.
        /// </summary>
        private void _sendBentlevok(uint bentlevoVerzio)
        {
            try
            {
                DataTable dt = _repoBentlevo.BentlevoTablaLekerdezes(bentlevoVerzio);
                int dtCount = dt.Rows.Count;
                int maxTableSize = _repoBentlevo.BentlevokTablaMeret();
                int celMaxTableSize = 14;
                int count = 0;

                PacketBentlevoTabla packet = new PacketBentlevoTabla();
                BasePacketWithData bpData = new BasePacketWithData(0x60, DeviceAddress, packet);
                BasePacketWithDataArray valasz = new BasePacketWithDataArray();

                while (dtCount > 0)
                {
                    packet = new PacketBentlevoTabla();
                    packet.TableSize = (ushort)maxTableSize;

                    int tmpCount = dtCount;
                    if (tmpCount > celMaxTableSize)
                    {
                        tmpCount = celMaxTableSize;
                    }

                    for (int i = 0; i < tmpCount; i++)
                        packet.AddVendeg(dt.Rows[count++]);

                    bpData.Data = packet;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Bentlévő adatok küldése.");
                    CallCommand(bpData, valasz, Timeout);

                    if (valasz.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt a bentlévő tábla küldésekor!");
                    }

                    dtCount -= tmpCount;
                }
            }
            catch (System.Exception ex)
            {
                LogException(ex, "SendBentlevok", "Hiba a bentlevők küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Requests the log file at ring slot readIndex, sent as two bytes in BitConverter order,
        /// and parses the reply into the returned object. The header's server-time flag is set from
        /// NaploIdoForras (greater than 0) before the reply is parsed.
        /// </summary>
        private LogReadResponseWithFileId _getLogFile(ushort readIndex)
        {
            DeviceLogger.AddLog(String.Format("DeviceID:{0}", GyariSzam), LogLevel.Information,
                String.Format("Naplo logfile lekerdezese. readIndex: {0}", readIndex));
            LogReadResponseWithFileId response = new LogReadResponseWithFileId();

            response.LogFile.LogFileHeader.IsSzerverDatumIdo = _settingsPacketPC.NaploIdoForras > 0 ? 
                           true : false;

            BasePacketWithData Packet = new BasePacketWithData(response);
            CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), Packet, Timeout);
            return response;
        }

        /// <summary>
        /// Requests all settings; the reply is parsed into settingsPacket, and CallCommand's result
        /// is returned.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(String.Format("DeviceID: {0}; ", GyariSzam), LogLevel.Debug,
                String.Format("Eszkoz beallitasok lekerdezese."));
            BasePacket bp = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData bpData = new BasePacketWithData(settingsPacket);
            return CallCommand(bp, bpData, Timeout);
        }

        /// <summary>
        /// Sends the whole settings block to the device address and expects an empty reply;
        /// parancs, when given, is passed on to CallCommand.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                String.Format("Eszkoz beallitasok kuldese."));

            BasePacketWithData desair = new BasePacketWithData(settings);
            desair.Address = DeviceAddress;
            desair.Command = Command.SET_SETTINGS_ALL;
            BasePacket gyari = new BasePacket();

            return CallCommand(desair, gyari, Timeout, parancs);
        }

        /// <summary>
        /// Writes only the version value, as three bytes: a leading 0 followed by the ushort in
        /// BitConverter order. For example, 0x0102 becomes 00 02 01 on a little-endian machine.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(String.Format("DeviceID: {0}; ", GyariSzam), LogLevel.Information,
                String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            byte[] adatok = new byte[3];
            adatok[0] = 0;
            byte[] verzioBytes = BitConverter.GetBytes(verzio);

            adatok[1] = verzioBytes[0];
            adatok[2] = verzioBytes[1];

            var sv = new BasePacketWithDataArray(Command.SET_SETTING, adatok);

            CallCommand(sv, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Sends the PC's local time; parancs, when given, ties the call to a queued command.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver oop = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData bpd = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, oop);
            CallCommand(bpd, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Plain ID query whose reply fills idPacket.
        /// </summary>
        private bool _getID(IDPacket idPacket)
        {
            DeviceLogger.AddLog(String.Format("DeviceID:{0}", GyariSzam), LogLevel.Information,
                    String.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData bpWithData = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(Command.ID), bpWithData, Timeout);
        }

        /// <summary>
        /// ID query with a one-byte argument, whose reply is parsed as the extended packet,
        /// including the ring size and the command record id.
        /// </summary>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(String.Format("DeviceID:{0}", GyariSzam), LogLevel.Information,
                    String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData bpWithData = new BasePacketWithData(idExtendedPacket);
            return CallCommand(new BasePacketWithDataArray(Command.ID, new byte[] { 0x45 }), bpWithData, Timeout);
        }

        /// <summary>
        /// Status query. The reply overwrites the fields of statusPacket in place, which the cached
        /// status relies on.
        /// </summary>
        private bool _getStatus(StatusPacket statusPacket)
        {
            BasePacketWithData bpData = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacket(Command.STATUS), bpData, Timeout);
        }

        /// <summary>
        /// Sends the file and record counters the device should continue from, allowing 12 seconds
        /// more than the usual timeout.
        /// </summary>
        private void _inic(uint fileSorszam, uint rekordSorszam, DBParancs parancs = null)
        {
            PacketInicWithFileId inic = new PacketInicWithFileId(fileSorszam, rekordSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. Rekord sorszám: {0}, File sorszám: {1}", rekordSorszam, fileSorszam));
            BasePacketWithData bpData = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, inic);
            CallCommand(bpData, new BasePacket(), Timeout + 12000, parancs);
        }

        /// <summary>
        /// The reset packet carries the command's record id.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData bpData = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket powerVoverPacket = new BasePacket();

            CallCommand(bpData, powerVoverPacket, Timeout, parancs);
        }

        /// <summary>
        /// Factory reset carrying the command id and both counters, allowing 15 seconds more than
        /// the usual timeout.
        /// </summary>
        private bool _gyariAllapot(uint fileSorszam, uint rekordSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId ggyariP = new PacketGyariAllapotWithFileId(parancs.Id, rekordSorszam, fileSorszam);

            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. " +
                "ParancsRecrodId: {0}, rekord Sorszám: {1}, file sorszám: {2}", ggyariP.RecordId, ggyariP.RecordIndex, ggyariP.FileIndex));
            BasePacket gyari = new BasePacket();

            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, ggyariP), gyari, Timeout + 15000, parancs);
        }

    }

}
