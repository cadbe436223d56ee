/*
 * Drives one connected totem-column device over the packet link. StartProcess identifies the
 * device, registers the connection, runs any pending firmware-update command first, and then loads
 * status, saved state and settings. MainProcess is then called repeatedly and runs a fixed chain
 * of steps, each throttled by its own next-due timestamp field. EndProcess writes counters, state
 * and the connection end time back to the repositories. Firmware is looked up by version in the
 * Firmware folder and written to flash packet by packet. Progress is kept in a per-serial text
 * file so an interrupted download can resume.
 */
using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace TalsaTix.Devices.TotemOszlop
{
    public class TotemOszlopDevice : Device, IDevice
    {
        /// <summary>
        /// Last settings version read from the repository. _beallitasLogic and command 0x44 compare
        /// it with the ParamsVersion the device reports in its status, and push the settings when
        /// the two differ.
        /// </summary>
        private UInt16 _beallitasVerzio;
        private HibaItemList _hibaItemList;
        /// <summary>
        /// Next due time of each throttled step in MainProcess. A step runs once its time has
        /// passed and then moves the time forward by its own interval, which is 1, 5 or 10 seconds.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private IDPacket _idPacket;
        private StatusRequestPacket _statusRequestPacket;
        private StatusResponsePacket _statusPacket;
        private TotemOszlopParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
        /// <summary>
        /// Data shown on the form through _dbpwd. Incrementing Verzio and calling
        /// _form.AddDeviceInformation is how changes to it are published.
        /// </summary>
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// State packet persisted as bytes in EndProcess and restored from hex text in
        /// StartProcess. Its StatusBasePacket must stay the same object as _zvsbp so that status
        /// refreshes land in it.
        /// </summary>
        public TotemOszlopAllapotPacket _ap;
        public TotemOszlopDisplayStatusBasePacket _zvsbp;
        /// <summary>
        /// Pending commands. They are re-queried only when IsUjParancs is set, and the list is
        /// cleared after each execution pass.
        /// </summary>
        private List<DBParancs> _listCommands;
        private DateTime _dtStatusLogic;
        /// <summary>
        /// Bytes sent per flash-write packet. It is also written to the resume file, and a saved
        /// download resumes only when the stored size equals this value.
        /// </summary>
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;
        private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        /// <summary>
        /// Writes firmware version verzio to the device and returns true after the final
        /// BOOT_LOADER command has been sent. It returns false when the device already runs that
        /// version, the file cannot be found, byte sync fails five times, erase fails, a write gets
        /// no answer, more than five consecutive writes are rejected, or the firmware file
        /// disappears mid-download. DeviceAddress is swapped for the duration and restored in
        /// finally, even when an exception is rethrown.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            byte oldAddress = DeviceAddress;
            DeviceAddress = 255;
            try
            {
                bool returnValue = false;

                if (_idPacket.SoftwareVersion == verzio)
                {
                    // An equal version counts as nothing to do and returns false, so callers log
                    // it the same way as a failed update.
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), global::TalsaTix.Log.LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SoftwareVersion, verzio);
                    return returnValue;
                }

                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), global::TalsaTix.Log.LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SoftwareVersion, verzio);

                byte[] data = GetFirmwareData(verzio);
                if (data == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return returnValue;
                }

                // Data that still starts with the HEXENC marker has its first 16 bytes dropped
                // before flashing. This holds regardless of whether GetFirmwareData already
                // stripped a header.
                byte[] hexencStart = Packets.GetBytesFromString("HEXENC");
                bool hexEnc = true;
                for (int i = 0; i < hexencStart.Length; i++)
                {
                    if (data[i] != hexencStart[i])
                    {
                        hexEnc = false;
                        break;
                    }
                }
                if (hexEnc)
                {
                    byte[] fw = new byte[data.Length - 16];
                    Buffer.BlockCopy(data, 16, fw, 0, fw.Length);
                    data = fw;
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                // Up to five sync attempts. The first success continues the update, and if all
                // five fail the method returns false without erasing flash.
                int tries = 0;
                bool ok = false;
                while (tries < 5)
                {
                    if (_pd.ByteSyncLogic())
                    {
                        ok = true;
                        break;
                    }
                    tries++;
                }

                if (!ok)
                {                    
                    return false;
                }

                bool clearFg = false;
                var numberOfCommands = 0;

                // The resume file holds three lines: firmware version, packet size and the 1-based
                // index of the next packet to send. If version and size match the current request,
                // the flash erase is skipped and writing continues from that index. Any parse
                // error leaves clearFg false, so a full erase and restart follow.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {

                        string[] bootLoaderParameters = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                        byte bootLoaderVersion      = byte.Parse(bootLoaderParameters[0]);
                        int bootLoaderPacketSize    = int.Parse(bootLoaderParameters[1]);
                        numberOfCommands            = int.Parse(bootLoaderParameters[2]);

                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, $"BootLoader file tartalma: szoftverVerzio: {bootLoaderVersion}, packetSize: {bootLoaderPacketSize}, index: {numberOfCommands}");

                        if (bootLoaderVersion == verzio && bootLoaderPacketSize == PACKETSIZE)
                        {
                            clearFg = true;
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, $"BootLoader letöltésének folytatása a {numberOfCommands}. indextől");
                        }   
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, $"BootLoaderFile értelmezése", "");
                    }
                }

                if (!clearFg)
                {
                    // The erase is done only for a fresh download. A missing answer, or a first
                    // answer byte of 0, aborts the update.
                    BasePacket clear = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray clearAnswer = new BasePacketWithDataArray();
                    if (!CallCommand(clear, clearAnswer, Timeout, null))
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return returnValue;
                    }
                    else
                    {
                        if (clearAnswer.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                            return returnValue;
                        }
                    }
                }

                // One request and one response object are reused for every packet. FlashAddress
                // and the Data buffer are changed in place between sends.
                FlashWriteRequestPacket fwrp = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                BasePacketWithData fwr = new BasePacketWithData(fwrp);
                fwr.Command = Command.FLASH_IRAS;
                FlashWriteResponsePacket fwrap = new FlashWriteResponsePacket();
                BasePacketWithData fwra = new BasePacketWithData(fwrap);

                int numberOfErrors = 0;

                using (MemoryStream ms = new MemoryStream(data))
                {
                    // The first packet is read before the loop, so packetPosition starts at 1 and
                    // always names the packet currently in fwrp.Data.
                    int read = ms.Read(fwrp.Data, 0, PACKETSIZE);

                    int packetPosition = 1;
                    while (read > 0)
                    {

                        // Skips packets that were already written. With PACKETSIZE 256 and a saved
                        // index of 3, two more reads happen, packetPosition becomes 3 and
                        // FlashAddress 512, so packet 3 is sent next. After the first pass
                        // packetPosition is no longer below numberOfCommands, so this loop does
                        // nothing.
                        if (clearFg)
                        {
                            while (packetPosition < numberOfCommands && read > 0)
                            {
                                read = ms.Read(fwrp.Data, 0, PACKETSIZE);
                                packetPosition++;
                                fwrp.FlashAddress += (uint)PACKETSIZE;
                            }
                        }
                        
                        if(read <= 0)
                        {
                            break;
                        }

                        // A missing answer aborts at once. A negative answer instead leaves
                        // address and buffer unchanged, so the same packet is resent on the next
                        // loop pass.
                        if (!CallCommand(fwr, fwra, 10000, null))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", fwr.PacketID, fwrp.FlashAddress);
                            return returnValue;
                        }
                        else
                        {
                            if (!fwrap.IsSuccess)
                            {
                                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", fwr.PacketID, fwrp.FlashAddress, fwrap.IsSuccess);
                                numberOfErrors++;
                                // The counter resets on every success, so only six rejections in a
                                // row abort.
                                if (numberOfErrors > 5)
                                {
                                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                    return returnValue;
                                }
                            }
                            else
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", fwr.PacketID, fwrp.FlashAddress, packetPosition);
                                numberOfErrors = 0;
                                // On success the address moves on and the next chunk is read. If
                                // the final chunk is shorter than PACKETSIZE, the tail of the
                                // buffer keeps bytes from the previous chunk.
                                fwrp.FlashAddress += (uint)PACKETSIZE;
                                read = ms.Read(fwrp.Data, 0, PACKETSIZE);
                                // Progress uses the index before it is incremented. With
                                // PACKETSIZE 256 and 1024 bytes of data, writing packet 1 reports
                                // 25 percent. The saved index then becomes 2, the next packet to
                                // send.
                                byte percent = (byte)((((packetPosition++) * (PACKETSIZE)) / ((double)data.Length)) * 100);

                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, $"Letöltése állapota: {percent}%");

                                try
                                {
                                    // Saves the resume point after every successful packet. A
                                    // failure to write the file is only logged and does not stop
                                    // the download.
                                    File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), packetPosition.ToString() });
                                }
                                catch (Exception ex)
                                {
                                    LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                                }

                                _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                                _deviceInformation.Verzio++;
                                _form.AddDeviceInformation(_dbpwd);
                            }
                        }

                        FileInfo fileInfo;
                        bool isHexEnc = false;
                        // Re-checks on every packet that the firmware file for this version can
                        // still be found. If it is gone, progress is reset, the resume file is
                        // removed and the update fails.
                        if (GetFirmware(verzio, out fileInfo, out isHexEnc) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                            }
                            return returnValue;
                        }
                    }
                }

                // After a complete write the resume file is removed, so the next update of this
                // device starts with a full erase.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray startAnswer = new BasePacketWithDataArray();
                // The BOOT_LOADER command is sent straight through _pd.Send rather than
                // CallCommand, so no answer is read here, and success is reported as soon as it is
                // sent.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes(), null);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, "A frissites sikeres volt.");

                returnValue = true;
                return returnValue;
            }
            catch (Exception ex)
            {
                // Marks the display data as changed and clears progress before rethrowing, so the
                // form is refreshed by _deviceInformationRefreshLogic on a later pass.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                DeviceAddress = oldAddress;
            }
        }

        /// <summary>
        /// Searches for the ASCII bytes of value inside data.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Plain forward search that returns the first start index where all of value matches, or
        /// -1. For data "ABCD" and value "CD" it returns 2. A match that would run past the end of
        /// data stops at data.Length and counts as no match.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            for (var i = 0; i < data.Length; i++)
            {
                var j = 0;
                while (i + j < data.Length && data[i + j] == value[j])
                {
                    if (++j == value.Length)
                        return i;
                }
            }
            return -1;
        }

        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("");
        }
        /// <summary>
        /// Two check bytes over data: a running byte sum and a running XOR, each starting from a
        /// fixed seed and wrapping modulo 256 inside unchecked. For the single byte 0x01 the result
        /// is 195 and 178.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte Gsum;
            byte BXOR;

            Gsum = (byte)194;
            BXOR = (byte)179;

            for (int i = 0; i < data.Length; i++)
            {
                unchecked
                {
                    Gsum = (byte)(Gsum + data[i]);
                    BXOR = (byte)(BXOR ^ data[i]);
                }
            }
            return new byte[2] { Gsum, BXOR };
        }

        /// <summary>
        /// Returns verzio and sets fi when a matching file is found, otherwise returns -1 with fi
        /// null. Plain hex files for this device type are searched before hexenc files, so a plain
        /// file wins when both carry the same version. isHexEnc is true only for a hexenc match. A
        /// file whose version cannot be read is logged and skipped.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;

            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists)
                return -1;

            List<FileInfo> hexFileList = Device.GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> hexencFileList = Device.GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            if (hexFileList.Count == 0 && hexencFileList.Count == 0)
                return -1;

            foreach (FileInfo tempFi in hexFileList)
            {
                try
                {
                    if (GetFileVersion(tempFi) == verzio)
                    {
                        fi = tempFi;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo tempFi in hexencFileList)
            {
                try
                {
                    if (GetFileVersion(tempFi) == verzio)
                    {
                        fi = tempFi;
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
        /// Reads the version from the second dot-separated part of the file name, so "fw.12.hex"
        /// gives 12. Names with fewer than three parts, or a non-numeric part, give 0, so a request
        /// for version 0 matches such files.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] nameItems = a.Name.Split('.');
            if (nameItems.Length < 3)
                return 0;
            int result = 0;
            int.TryParse(nameItems[1], out result);
            return result;
        }

        /// <summary>
        /// Comparison for sorting by descending version: the result is positive when b has the
        /// higher version, so b sorts first.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return GetFileVersion(b) - GetFileVersion(a);
        }

        /// <summary>
        /// Returns the bytes of the firmware file for verzio, or null after logging the device
        /// hardware string when no file is found. For hexenc files the first 16 bytes are removed
        /// before returning.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexEnc = false;
            GetFirmware(verzio, out fi, out isHexEnc);
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardwareString);
                return null;
            }

            byte[] data = File.ReadAllBytes(fi.FullName);
            if (isHexEnc)
            {
                byte[] fw = new byte[data.Length - 16];
                Buffer.BlockCopy(data, 16, fw, 0, fw.Length);
                return fw;
            }
            return data;
        }

        /// <summary>
        /// Copies address, serial and record id from the database record. All next-due times are
        /// set to now, so every throttled step runs on the first MainProcess pass. MaxErrorCount is
        /// the amount subtracted from a failed command's state.
        /// </summary>
        public TotemOszlopDevice(DBDevice device)
        {
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            MaxErrorCount = 3;
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _hibaItemList = new HibaItemList();
            _idPacket = new IDPacket();
            _statusPacket = new StatusResponsePacket();
            _zvsbp = new TotemOszlopDisplayStatusBasePacket();
            _statusRequestPacket = new StatusRequestPacket();
            IsConnected = true;
        }

        public override void StartProcess()
        {
            // The ID answer is parsed into _idPacket. A serial of 0 is treated as an invalid
            // answer and disconnects before anything is registered.
            _getID(_idPacket);
            GyariSzam = _idPacket.GyariSzam;

            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(string.Format(@"Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), global::TalsaTix.Log.LogLevel.Information, string.Format(@"Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            Program.LogInformation(string.Format(@"{0} CSATLAKOZOTT, GYÁRI SZÁM: {1},  NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardwareString, _idPacket.SoftwareString, DBDevice.Id));
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            // Copies the IsGenerated flag from the stored fault list, but only for fault types
            // that already exist in _hibaItemList.
            foreach (HibaItem hi in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(hi.Tipus))
                    _hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
            }

            _deviceInformation = new DeviceInformation(DBDevice);
            // Display data starts at Verzio 2, and every later change increments it.
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            _dbCsatlakozas = new DBCsatlakozas();
            _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
            _dbCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            // Registers the connection start with the link name as IP. EndProcess later completes
            // the same record with the disconnect time.
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            // Firmware updates (code 0x0C) run before the first status request. A successful
            // update marks the command done (state 2), ends the connection and skips the rest of
            // startup. A failed one is only logged and the scan continues.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            foreach (DBParancs p in _listCommands)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", p.Kod.ToString("X2"), p.Id));
                if (p.Kod == 0x0C)
                {
                    if (BootLoader(p.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(p, 2);
                        IsConnected = false;
                        return;
                    }
                    else
                    {

                        DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Error, "Szoftverfrissítés sikertelen!");
                    }
                }
            }

            _statusRequestPacket.GyariSzam = _idPacket.GyariSzam;
            _getStatus(_statusRequestPacket, _statusPacket);

            // Commands are queried again so that _parancsElvegzoLogic sees everything still
            // pending, including a 0x0C command that failed above.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            _ap = new TotemOszlopAllapotPacket();
            _ap.StatusBasePacket = _zvsbp;

            // Restores the last saved state from its hex text. On a parse error the fresh packet
            // created above is kept, and its StatusBasePacket is again linked to _zvsbp.
            string allapotBytes = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            if (!string.IsNullOrEmpty(allapotBytes))
            {
                try
                {
                    TotemOszlopAllapotPacket temp = new TotemOszlopAllapotPacket();
                    temp.FromBytes(global::TalsaTix.Communications.Packets.GetByteArrayFromHexText(allapotBytes));
                    _zvsbp = temp.StatusBasePacket as TotemOszlopDisplayStatusBasePacket;
                    _ap = temp;
                    _ap.StatusBasePacket = _zvsbp;
                }
                catch (Exception ex)
                {
                    LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }

            _deviceInformation.AllapotPacket = _ap;

            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TotemOszlopParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);

            _form.AddDeviceInformation(_dbpwd);
        }

        /// <summary>
        /// Runs one pass of all steps in a fixed order. _tickcount is taken first so that
        /// _ciklusIdoRefreshLogic, run last, measures the pass so far. A CommunicationException
        /// ends the connection. Any other exception is logged and reported by email, and the
        /// connection stays up.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

                _tickcount = Environment.TickCount;

                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _beallitasLogic();
                _beallitasPCLogic();
                _parancsElvegzoLogic();
                _statusLogic();
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                IsConnected = false;
            }
            catch (global::System.Exception ex)
            {
                LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SoftwareString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex2)
                {
                    LogException(ex2, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
            }
        }

        /// <summary>
        /// Records the disconnect time, stores packet counters, restart count and state bytes. The
        /// fault list and XML are saved only when startup finished, because _deviceInformation is
        /// set up only during StartProcess.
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

                if (isStartProcessFinished)
                {
                    DBDevice.HibaItemList = _hibaItemList;
                    global::TalsaTix.Xml.XmlExtendedDocument xmlDoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xmlDoc.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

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

        /// <summary>
        /// Counts every packet received from the device. The total is written to the repository in
        /// EndProcess.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
        }

        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Runs only after the record was flagged as changed. The connection ends if the record was
        /// deleted or its serial changed. In those cases the flag stays set, and it is cleared only
        /// when the record still matches.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice dbDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (dbDevice == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                }
                else if (dbDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, dbDevice.GyariSzam));
                    IsConnected = false;
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }

        /// <summary>
        /// At most once per second, publishes display data that other steps marked as changed by
        /// incrementing Verzio and resending it to the form.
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
        /// Executes every pending command once per pass, in list order. A ping is sent first when
        /// there is work. If the ping throws, the pass returns before clearing the list, so the
        /// same commands are tried again on the next call.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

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

            foreach (DBParancs parancs in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));

                    // 0x0C updates firmware, 0x22 and 0x20 end the connection after sending, 0x01
                    // and 0x05 only reset database counters, 0x48 sends the clock, and 0x44 stores
                    // and pushes settings. 0x24 does nothing but is still marked done.
                    if (parancs.Kod == 0x0C)
                    {
                        if (!BootLoader(parancs.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");

                    }
                    else if (parancs.Kod == 0x22)
                    {
                        _gyariAllapot(parancs);
                        IsConnected = false;
                    }
                    else if (parancs.Kod == 0x24)
                    {

                    }
                    else if (parancs.Kod == 0x20)
                    {
                        _reset(parancs);
                        IsConnected = false;
                    }
                    else if (parancs.Kod == 0x01)
                    {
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
                    else if (parancs.Kod == 0x44)
                    {
                        TotemOszlopParameters tempParameters = new TotemOszlopParameters();
                        tempParameters.FromBytes(parancs.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, tempParameters);

                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                        // The new parameters are sent only when the version last reported by the
                        // device differs from the repository version just re-read.
                        if (_statusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(tempParameters, parancs);
                        }
                    }
                    else
                    {
                        // Codes below 255 are sent as the command byte itself. Larger codes are
                        // mapped to a byte for this device type by Command.GetCommand.
                        if (parancs.Kod < 255)
                        {
                            BasePacketWithDataArray tempPacket = new BasePacketWithDataArray();
                            tempPacket.Adatok = new byte[0];
                            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), tempPacket, Timeout, parancs);
                        }
                        else
                        {
                            byte commandByte = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);
                            BasePacketWithDataArray tempPacket = new BasePacketWithDataArray();
                            tempPacket.Adatok = new byte[0];
                            CallCommand(new BasePacketWithDataArray(commandByte, parancs.Parameterek), tempPacket, Timeout, parancs);
                        }
                    }

                    // State 2 marks the command as done. A reply text, when the command produced
                    // one, is stored separately.
                    _repoParancs.ParancsAllapot(parancs, 2);

                    if (!string.IsNullOrEmpty(parancs.Valasz))
                        _repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // On failure the state is lowered by MaxErrorCount, so state 1 becomes -2.
                        // If the state before lowering was below
                        // ConfigSettings.ParancsAllapotHatar, the command is also deleted.
                        if ((Int16)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (Int16)((Int16)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (Int16)((Int16)parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex2)
                    {
                        LogException(ex2, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // The list is emptied after one attempt each. Failed commands are seen again only
            // after a re-query triggered by IsUjParancs.
            _listCommands.Clear();
        }

        /// <summary>
        /// Every 5 seconds, reloads settings when the repository version changed, then pushes them
        /// while the device reports a different ParamsVersion.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    UInt16 beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (beallitasVerzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = beallitasVerzio;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TotemOszlopParameters;
                    }
                    IsUjBeallitas = false;
                }
                if (_statusPacket.ParamsVersion != _beallitasVerzio)
                {
                    _setSettingsAll(_settingsPacket);
                }

                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Reads all settings from the device, stores them, takes the version the repository
        /// assigns, and writes that version back to the device. The local copy of ParamsVersion is
        /// set too, so _beallitasLogic sees no difference.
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
        /// Stamps the current version into the packet and sends it. ParamsVersion is set locally
        /// whatever the send returns, so a resend waits until the next status response reports a
        /// different version.
        /// </summary>
        private void _setSettingsAll(TotemOszlopParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Every 5 seconds, reloads PC-side settings when they are flagged as new. _statusLogic
        /// reads the out-of-service flag from them.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), global::TalsaTix.Log.LogLevel.Debug, string.Format("Van új PC beállítás"));
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    IsUjBeallitasPC = false;
                }

                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Once per second, fills the status request with the free-place count for this record (the
        /// previous count stays when the form has none) and with the out-of-service flag, then
        /// polls status and refreshes the state packet.
        /// </summary>
        private void _statusLogic()
        {
            if (_dtStatusLogic < DateTime.Now)
            {
                if (_form.DictZonaVezerloSzabadHelyek.ContainsKey(_eszkozRekordId))
                    _statusRequestPacket.SzabadHelyekSzama = _form.DictZonaVezerloSzabadHelyek[_eszkozRekordId];

                _statusRequestPacket.IsUzemenKivul = _settingsPacketPC.IsUzemenKivul;
                _getStatus(_statusRequestPacket, _statusPacket);

                _refreshAllapotPacket();

                _dtStatusLogic = DateTime.Now.AddSeconds(1);
            }
        }

        /// <summary>
        /// Every 10 seconds, stores the elapsed milliseconds of the current pass as the cycle time.
        /// The value is cast to UInt16, so 70000 ms is stored as 4464.
        /// </summary>
        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                _ap.CiklusIdo = (UInt16)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        /// <summary>
        /// Merges the last request and response into the display packet and stamps the state with
        /// the server time. The change is published by _deviceInformationRefreshLogic.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            _zvsbp.RefreshFromStatusRequest(_statusRequestPacket);
            _zvsbp.RefreshFromStatusResponse(_statusPacket);

            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

            _isDeviceInformationChanged = true;
        }

        /// <summary>
        /// The answer body is parsed into settingsPacket itself, so the caller's object holds the
        /// device settings after a successful call.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese."));
            BasePacket request = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData answer = new BasePacketWithData(settingsPacket);
            return CallCommand(request, answer, Timeout, null);
        }

        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Debug, string.Format("Eszköz beállítások kuldese."));
            BasePacketWithData packet = new BasePacketWithData(settings);
            // The address is set explicitly on the packet because its command is assigned after
            // construction.
            packet.Address = DeviceAddress;
            packet.Command = Command.SET_SETTINGS_ALL;
            BasePacket answer = new BasePacket();
            return CallCommand(packet, answer, Timeout, parancs);
        }

        /// <summary>
        /// Payload is 0x00 followed by the two bytes of verzio in BitConverter order. On a
        /// little-endian host, version 0x1234 is sent as 00 34 12.
        /// </summary>
        private void _setSettingsVersion(UInt16 verzio)
        {
            DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            byte[] tempData = new byte[3];
            tempData[0] = 0x00;
            byte[] tempVerzio = BitConverter.GetBytes(verzio);
            tempData[1] = tempVerzio[0];
            tempData[2] = tempVerzio[1];
            BasePacketWithDataArray setSettingsVersion = new BasePacketWithDataArray(Command.SET_SETTING, tempData);
            CallCommand(setSettingsVersion, new BasePacket(), Timeout, null);
        }

        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Debug, "Ora pontosito.");
            // The clock is sent as UTC.
            PacketOraPontositoSzerver packet = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData oraPontosito = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, packet);
            CallCommand(oraPontosito, new BasePacket(), Timeout, parancs);
        }

        private bool _getID(IDPacket idPacket)
        {
            DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Information, string.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData getID = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(Command.ID), getID, Timeout, null);
        }

        private bool _getStatus(StatusRequestPacket request, StatusResponsePacket statusPacket)
        {
            BasePacketWithData getStatus = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithData(Command.STATUS, request), getStatus, Timeout, null);
        }

        /// <summary>
        /// The reset carries the command's record id, and the command is passed on so CallCommand
        /// can relate the answer to it.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData cmdReset = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
        

            BasePacket answer = new BasePacket();  
            CallCommand(cmdReset, answer, Timeout, parancs);
        }

        private bool _gyariAllapot(DBParancs parancs)
        {
            PacketGyariAllapot packet = new PacketGyariAllapot(parancs.Id);
            DeviceLogger.AddLog(global::TalsaTix.Log.LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. RecrodId: {0}", packet.RecordId));

            BasePacket answer = new BasePacket();
            // Factory reset waits 15000 ms longer than the normal timeout.
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, packet), answer, (Timeout + 15000), parancs);
        }

        /// <summary>
        /// One-byte ping. The answer buffer is sized for one byte, and the result is whether
        /// CallCommand succeeded.
        /// </summary>
        private bool _ping()
        {
            BasePacketWithDataArray cmdPing = new BasePacketWithDataArray(Command.PING, new byte[1] { 0xAF });
            BasePacketWithDataArray answer = new BasePacketWithDataArray();
            answer.Adatok = new byte[1];
            return CallCommand(cmdPing, answer, Timeout, null);
        }
    }
}
