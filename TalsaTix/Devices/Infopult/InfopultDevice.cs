/*
 * Drives one connected Infopult device for the server. StartProcess reads the device's identity,
 * records the connection, runs any pending firmware update, and loads the saved state and
 * settings. After that, MainProcess is called again and again and runs a fixed sequence of timed
 * logics for commands, settings, the clock, status and log reading. EndProcess saves the counters
 * and state when the connection ends. The logics share cached packets (_statusExtendedPacket, _ap,
 * _settingsPacket) and two log-file counters, so StartProcess must finish before MainProcess
 * touches them. Many paths end the session by setting IsConnected to false.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using TalsaTix.Communications;
using TalsaTix.Log;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using Babilon.Szerver;
using System.Text;
using System.Security.Cryptography;

namespace TalsaTix.Devices.Infopult
{
    /// <summary>
    /// Uses the transport (_pd), the database (_dm), the repositories, CallCommand and the display
    /// form, none of which are declared in this class, so they come from Device.
    /// </summary>
    public class InfopultDevice : Device, IDevice
    {
        /// <summary>
        /// Per-device log tables named from the record id. Both full status layouts go to the first
        /// table and all other record types go to the SPEC table (see _createRekordSqlWithFileId).
        /// </summary>
        private string _naploTablaNev;
        private string _naploTablaNevSpec;
        /// <summary>
        /// _adatbazisFileSorszam is the next log file index on the database side and is passed to
        /// GYARI and INIC. _olvasasiFileSorszam is the next index to request from the device.
        /// StartProcess sets both to the last stored index plus one. The log reader advances them
        /// together, except when it skips ahead over damaged files, which moves only the read
        /// index.
        /// </summary>
        private UInt32 _adatbazisFileSorszam = 0;
        private UInt32 _olvasasiFileSorszam = 0;
        /// <summary>
        /// Settings version held in the database. _beallitasLogic compares it with ParamsVersion in
        /// the device status to decide whether settings must be sent.
        /// </summary>
        private UInt16 _beallitasVerzio = 0;

        private HibaItemList _hibaItemList;

        /// <summary>
        /// Next-run times of the timed logics. Each logic runs once its time is in the past and
        /// then pushes its time forward by its own interval.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtStatusLogic;

        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        /// <summary>
        /// Status buffer shared across logics. _getStatusExtended fills it in place, and several
        /// logics read or overwrite its StatusPacket.ParamsVersion and WriteFileIndex between
        /// polls.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;
        private InfopultParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// State packet shown on the display and saved to the device record. It carries the read
        /// and write indexes, the unsynchronised log count and the cycle time.
        /// </summary>
        public InfopultAllapotPacket _ap;
        /// <summary>
        /// Status polling period in seconds, taken from the PC settings. A value of 0 turns
        /// _statusLogic off.
        /// </summary>
        private uint _statuszLekerdezesPeriodusIdo;
        /// <summary>
        /// Pending command records for this device. They are loaded at start and whenever
        /// IsUjParancs is set, and the list is emptied after each pass of _parancsElvegzoLogic.
        /// </summary>
        private List<DBParancs> _listCommands;
        /// <summary>
        /// This class only clears it. Whenever it is non-null, _asyncParameterVerzioValaszLogic
        /// answers the device and takes its Verzio as the device's parameter version.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;
        private InfopultNaploRepository _repoInfopultNaplo;

        /// <summary>
        /// Software version threshold. Below 5 the display is refreshed from
        /// InfopultFullStatusPacket, and at 5 or above from InfopultFullStatusPacket2. _sendDatas
        /// checks the same value as a literal.
        /// </summary>
        const byte SZOFTVER_VERZIO_HATAR_1 = 5;

        #region INFOPULT DEVICE

        /// <summary>
        /// Flashes firmware version verzio in PACKETSIZE chunks and then sends BOOT. It returns
        /// false without any device traffic when the device already runs verzio or no file is
        /// found, and also returns false when sync, CLEAR or writing fails. It returns true only
        /// after every chunk was confirmed and BOOT was sent. Exceptions are logged and rethrown.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                bool ret = false;
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                    return ret;
                }
                else
                {
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);
                }
                byte[] por = GetFirmwareData(verzio);
                if (por == null)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return ret;
                }
                // A file that starts with the ASCII text HEXENC carries a 16-byte header, which is
                // cut off before flashing. The bytes are compared one by one, and only a full
                // match counts. For example, a 16400-byte file with the header flashes 16384
                // bytes.
                byte[] hexHeader = TalsaTix.Communications.Packets.GetBytesFromString("HEXENC");

                bool isHexEnc = true;
                for (int i = 0; i < hexHeader.Length; i++)
                {
                    if (por[i] != hexHeader[i])
                    {
                        isHexEnc = false;
                        break;
                    }
                }
                if (isHexEnc)
                {
                    byte[] newBytes = new byte[por.Length - 16];
                    Buffer.BlockCopy(por, 16, newBytes, 0, newBytes.Length);
                    por = newBytes;
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }
                // Address synchronisation is tried up to five times back to back with no pause
                // between attempts. If all five fail, nothing is written and false is returned.
                int errCount = 0;
                bool started = false;
                while (errCount < 5)
                {
                    if (_pd._AddrSyncLogic(DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                    {
                        started = true;
                        break;
                    }
                    errCount++;
                }
                if (!started)
                    return ret;

                bool isClear = false;
                if (!isClear)
                {
                    // CLEAR is sent before any chunk is written. A missing answer, or a first
                    // answer byte of 0x00, ends the update.
                    BasePacket bp1 = new BasePacket(ParancsUzenet.FirstPackage.CLEAR);
                    BasePacketWithDataArray bpwd1 = new BasePacketWithDataArray();
                    if (!CallCommand(bp1, bpwd1, Timeout))
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return ret;
                    };
                    if (bpwd1.Adatok[0] == 0x00)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return ret;
                    }

                }
                // One request packet and one response packet are reused for every chunk. The loop
                // refills fwrpte.Data in place from the stream and moves FlashAddress forward, so
                // these objects must not be replaced inside the loop.
                FlashWriteRequestPacket fwrpte = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
                BasePacketWithData fwrpt = new BasePacketWithData(fwrpte);
                fwrpt.Command = ParancsUzenet.FirstPackage.FLASHWRITE;

                FlashWriteResponsePacket fwrp = new FlashWriteResponsePacket();
                BasePacketWithData fwrpd = new BasePacketWithData(fwrp);

                // Counts consecutive chunks the device rejected, and resets to 0 on each success;
                // the sixth rejection in a row ends the update. A rejected chunk is resent with
                // the same address and data, because neither moves forward on failure.
                int isSuccesfullyCountSDCard = 0;

                using (MemoryStream stream = new MemoryStream(por))
                {
                    int _currentBytes = stream.Read(fwrpte.Data, 0, PACKETSIZE);
                    int _counter = 1;
                    while (_currentBytes > 0)
                    {
                        if (_currentBytes <= 0)
                            break;
                        // A transport failure, meaning no answer within 10 seconds, ends the
                        // update at once. A rejected write, by contrast, is retried.
                        if (!CallCommand(fwrpt, fwrpd, 10000))
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", fwrpt.PacketID, fwrpte.FlashAddress);
                            return ret;
                        }

                        if (!fwrp.IsSuccess)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", fwrpt.PacketID, fwrpte.FlashAddress, fwrp.IsSuccess);
                            isSuccesfullyCountSDCard++;
                            if (isSuccesfullyCountSDCard > 5)
                            {
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return ret;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", fwrpt.PacketID, fwrpte.FlashAddress, _counter);
                            isSuccesfullyCountSDCard = 0;
                            // Only a confirmed chunk moves the write on. The address steps by
                            // PACKETSIZE (0, 192, 384, ...) and the next bytes are read into the
                            // same buffer.
                            fwrpte.FlashAddress += (uint)PACKETSIZE;
                            _currentBytes = stream.Read(fwrpte.Data, 0, PACKETSIZE);

                            // Progress uses the counter value before the post-increment. For a
                            // 19200-byte image, the first success gives 1 * 192 / 19200 * 100 =
                            // 1%, and _counter is already 2 when it is written to the progress
                            // file.
                            byte percent = (byte)(((_counter++ * (double)PACKETSIZE) / por.Length) * 100);
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "Letöltése állapota: {0}%", percent);
                            try
                            {
                                // The per-serial progress file holds three lines: version, chunk
                                // size and chunk counter. A failure to write it is only logged and
                                // does not stop the update.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), _counter.ToString() });
                            }
                            catch (Exception ex)
                            {
                                LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            // Progress goes to the display after every confirmed chunk, and Verzio
                            // is raised each time new data is handed over.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);

                        }

                        // Checked after every chunk: if the firmware file for verzio can no longer
                        // be found, the displayed progress is reset, the progress file is deleted
                        // and the update is abandoned.
                        FileInfo fi = null;
                        bool isHexEnc2 = false;
                        if (GetFirmware(verzio, out fi, out isHexEnc2) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                            }
                            return ret;
                        }
                    }
                }
                // Reached only after the stream is exhausted. The progress file is removed before
                // BOOT is sent.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);


                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                // BOOT is sent without waiting for an answer. A result of true therefore means the
                // image was written and the command was sent, not that the device restarted.
                BasePacket bp = new BasePacket(ParancsUzenet.EljarasParancs.BOOT, DeviceAddress);
                _pd.Send(_pd.PacketInterpreter, bp.ToBytes(), null);

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                ret = true;
                return ret;
            }
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // Runs on every exit, including exceptions. It marks device information as changed
                // so _deviceInformationRefreshLogic republishes it, and it clears the displayed
                // progress.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        /// <summary>
        /// Searches for the ASCII bytes of value, with the same result rules as the byte overload.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Simple search that returns the first position where all of value matches, or -1. For
        /// example, data "ABCD" with value "CD" gives 2. An empty value never completes a match and
        /// gives -1, as does a value longer than data.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int j = 0;
                while (i + j < data.Length && j < value.Length && data[i + j] == value[j])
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
            return Encoding.ASCII.GetBytes("");
        }

        /// <summary>
        /// "sum" is an additive byte sum seeded with 0xC2 (mod 256), and "xor" is an XOR seeded
        /// with 0xB3. For example, {0x01} gives {0xC3, 0xB2}, and empty data gives
        /// {0xC2, 0xB3}.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte xor;
            byte sum = 0xC2;
            xor = 0xB3;
            foreach (byte b in data)
            {
                sum += b;
                xor ^= b;
            }
            return new byte[] { sum, xor };
        }

        /// <summary>
        /// Looks in FIRMWAREDIRECTORY for a file of this device type whose name carries version
        /// verzio. Plain hex files are checked before HEXENC files, so a plain file wins when both
        /// exist, and isHexEnc tells which list matched. Returns verzio, or -1 when the folder, the
        /// files or a match are missing. An exception for one file is logged and the search goes
        /// on.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists)
                return -1;
            List<FileInfo> list = Device.GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> listHexEnc = Device.GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            if (list.Count == 0 && listHexEnc.Count == 0)
                return -1;


            foreach (FileInfo item in list)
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
                    LogException(ex, "GetFirmware", string.Format("Hiba a file verziójának meghatározásakor!"));
                }
            }
            foreach (FileInfo item in listHexEnc)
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
                catch (Exception ex)
                {
                    LogException(ex, "GetFirmware", string.Format("Hiba a file verziójának meghatározásakor!"));
                }
            }
            return -1;
        }

        /// <summary>
        /// Takes the second dot-separated part of the file name as the version, so "infopult.7.hex"
        /// gives 7. Names with fewer than three parts, or with a non-numeric second part, give 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] sp = a.Name.Split('.');
            if (sp.Length < 3)
                return 0;
            int rInt = 0;
            int.TryParse(sp[1], out rInt);
            return rInt;
        }

        /// <summary>
        /// Comparison for sorting newest first: versions a=3 and b=7 give 4, which puts a after b.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return GetFileVersion(b) - GetFileVersion(a);
        }

        /// <summary>
        /// Returns the raw bytes of the matching file, or null after logging the device's hardware
        /// string. The HEXENC flag from GetFirmware is not passed on; BootLoader recognises the
        /// header from the content instead.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            bool isHexEnc = false;
            FileInfo fi;
            GetFirmware(verzio, out fi, out isHexEnc);
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }
            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            return File.ReadAllBytes(fi.FullName);
        }

        /// <summary>
        /// Copies identity fields from the database record and sets every next-run time to now, so
        /// each timed logic fires on the first MainProcess pass. No device traffic happens here,
        /// and the ID packets stay empty until StartProcess fills them.
        /// </summary>
        public InfopultDevice(DBDevice device)
        {
            #region Munkaváltozók
            DBDevice = device;
            // For record id 42 the tables are ESZKOZ_NAPLO_42 and ESZKOZ_NAPLO_SPEC_42.
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // Used as the amount by which a failed command's state is lowered, both in
            // _parancsElvegzoLogic and in the BOOT handling of StartProcess.
            MaxErrorCount = 3;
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

            IsConnected = true;
            #endregion
        }
        /// <summary>
        /// Order matters here. The ID answer comes first because its serial and software version
        /// drive everything else. BOOT commands are handled before status and settings are read. A
        /// serial of 0 disconnects before any connection record is written. The method ends by
        /// loading state, settings and PC settings and publishing them to the display.
        /// </summary>
        public override void StartProcess()
        {
            _repoInfopultNaplo = new InfopultNaploRepository(new RepositoryInfo(_dm));
            //Eszköz paramétereinek lekérdezése, mivel most még nem ismerjük az eszköz típusát
            _getIDExtended(_idExtendedPacket);
            // The serial from the device answer replaces the one copied from the database record
            // in the constructor.
            _idPacket = _idExtendedPacket.IDPacket;
            GyariSzam = _idPacket.GyariSzam;

            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(String.Format("{0}", _idPacket.GyariSzam), TalsaTix.Log.LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            // The status packet receives the software version and the threshold of 5, matching the
            // split between the two full status layouts used in _refreshAllapotPacket.
            _statusExtendedPacket = new StatusExtendedPacket(_idPacket.SzoftverVerzio, SZOFTVER_VERZIO_HATAR_1);

            Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));

            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            // Only error types already present in the fresh list take over their IsGenerated flag
            // from the stored device; other stored entries are dropped. EndProcess later saves
            // this list back into the device record.
            foreach (HibaItem item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
            }

            // The display wrapper holds _deviceInformation. Later changes are made to that object
            // and pushed with _form.AddDeviceInformation(_dbpwd).
            _deviceInformation = new DeviceInformation(DBDevice);
            _deviceInformation.Verzio = 2;
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            DBEszkozSeged fileParameter = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);

            // Log reading resumes after the last file index saved for this device. A stored 57
            // makes the next request 58, because the saved index is the one last stored.
            _adatbazisFileSorszam = (uint)(fileParameter.FileSorszam + 1);

            _olvasasiFileSorszam = _adatbazisFileSorszam;

            // Connection record holding the channel name and server time. EndProcess fills in the
            // disconnect time on the same object.
            _dbCsatlakozas = new DBCsatlakozas();
            _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
            _dbCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;


            //Szinkronizálatlan parancsok keresése
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            // A pending BOOT command is handled before any status or settings work. Whether it
            // succeeds or fails, the connection is ended so the device reconnects fresh; a device
            // already on that version has the command marked done.
            foreach (DBParancs parancs in _listCommands)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
                if (parancs.Kod == (uint)ParancsUzenet.EljarasParancs.BOOT)
                {
                    if (BootLoader(parancs.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(parancs, (short)ParancsAllapot.RogziotAllapot);
                        IsConnected = false;
                        return;
                    }
                    else if (_idPacket.SzoftverVerzio == parancs.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(parancs, (short)ParancsAllapot.RogziotAllapot);
                        break;
                    }
                    else 
                    {
                        // On failure the command's state is lowered, so it is tried again after
                        // reconnecting until it falls below the limit and is deleted.
                        if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs); //Parancs törlése
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                        Thread.Sleep(1000);
                        IsConnected = false;
                        return;
                    }
                }
            }

            _getStatusExtended(_statusExtendedPacket);

            //Ha sikeresen végrehajtódott egy reset parancs, meg kellett születnie a paraméter tábla sorának, amit rengben frissíteni is kell
            if (_idExtendedPacket.ParancsTablaRekordId != 0 && _idExtendedPacket.ParancsTablaRekordId != UInt32.MaxValue)
            {
                // Zero and UInt32.MaxValue are both treated as "no record". Any other id from the
                // ID answer is looked up as a command record, and its state is raised to recorded
                // if it has a code and is still below that state.
                DBParancs p = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
                if (p.Kod > 0 && p.Allapot < (short)ParancsAllapot.RogziotAllapot)
                {
                    _repoParancs.ParancsAllapot(p, (short)ParancsAllapot.RogziotAllapot);
                }
            }
            // Reloaded because the BOOT loop above may have changed command states.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            #region AP csinálgatás, ami már csak display-nek kell
            // The state packet is first restored from the hex text saved at the last disconnect,
            // then overlaid with the fresh status. A parse failure is only logged and keeps the
            // empty packet.
            _ap = new InfopultAllapotPacket();
            String eszkozAllapotHexText = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            if (!String.IsNullOrEmpty(eszkozAllapotHexText))
            {
                try
                {
                    _ap.FromBytes(Packets.GetByteArrayFromHexText(eszkozAllapotHexText));
                }
                catch (Exception ex)
                {
                    LogException(ex, "StartProcess", String.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }

            _ap.RefreshFromStatusPacket(_statusExtendedPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as InfopultDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
            _deviceInformation.AllapotPacket = _ap;
            #endregion
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as InfopultParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            // Reads _ap and the status packet, so this call must stay after both are set.
            _setSzinkronizalatlanNaplokSzama();

            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            // Sets the status polling period. Until this runs, _statuszLekerdezesPeriodusIdo is 0.
            _calcSettingsPCVariables();

            _form.AddDeviceInformation(_dbpwd); // Csatlakozási információk megjelenítése
        }

        /// <summary>
        /// One cycle of the device loop. The logics run in this order on each call, and each checks
        /// its own timer or flag, so most calls do little. A CommunicationException ends the
        /// session. Any other exception is logged and reported by e-mail, and the session goes on.
        /// Both cases pause 100 ms.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                _pd.DeviceLogger = this.DeviceLogger;
                _dm.DatabaseLogger = this.DeviceLogger;

                // Start time of the cycle. _ciklusIdoRefreshLogic, the last logic, measures the
                // cycle length from it.
                _tickcount = Environment.TickCount;

                _deviceInformationRefreshLogic();

                _eszkozFrisstioLogic();

                _beallitasLogic();

                // A command that sets IsConnected to false does not stop this method, so the rest
                // of the cycle still runs.
                _parancsElvegzoLogic();

                _beallitasPCLogic();

                _asyncParameterVerzioValaszLogic();

                _oraFrissitoLogic();

                _statusLogic();

                // Log reading runs after the status logic, so it can use a WriteFileIndex that was
                // just polled.
                _naploOlvasoLogicWithFileId();

                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                Thread.Sleep(100);
                IsConnected = false;
            }
            catch (Exception ex)
            {
                LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                    NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception ex2)
                {
                    LogException(ex2, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Closes the connection record and stores the packet and restart counters. Only when
        /// StartProcess finished does it also store the state packet and the device XML with the
        /// error list.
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
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                    DBDevice.HibaItemList = _hibaItemList;
                    TalsaTix.Xml.XmlExtendedDocument rXmlDoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, rXmlDoc.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        /// <summary>
        /// Drops the references to per-session packets and display objects. No logic that reads
        /// them may run after this call.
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
        /// Counts every packet received for this device. EndProcess writes the total to the
        /// database.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
        }

        #endregion

        #region Logikák

        /// <summary>
        /// Writes the in-memory sent and received packet counts to the device record.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Merges display updates. Any number of changes flagged through
        /// _isDeviceInformationChanged become one AddDeviceInformation call, at most once every 10
        /// ms.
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
        /// Executes the pending command records in list order. Each code goes to its own handler: a
        /// device call, a database reset of counters, or a settings update. A command is marked
        /// recorded only when its handler returns without an exception.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }
            // A ping is sent before a non-empty batch. If it throws, the method returns with the
            // list kept, so the same commands are tried on the next cycle.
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

            foreach (DBParancs parancs in _listCommands) // Parancs ciklus
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
                    // A failed BOOT is turned into an exception, so the catch below lowers the
                    // command's state like any other failure.
                    if (parancs.Kod == (uint)ParancsUzenet.EljarasParancs.BOOT)
                    {
                        if (!BootLoader(parancs.Parameterek[0]))
                        {
                            throw new Exception("Szoftverfrissítés sikertelen!");
                        }
                        IsConnected = false;
                    }
                    else if (parancs.Kod == (uint)ParancsUzenet.BDNSZConfig.GYARI)
                    {
                        // GYARI, RESET and INIC end the session through finally, whether or not
                        // the device call succeeded.
                        try
                        {
                            _gyariAllapot(_adatbazisFileSorszam, parancs);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == (uint)ParancsUzenet.EljarasParancs.RESET)
                    {
                        try
                        {
                            _reset(parancs);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == (uint)ParancsUzenet.BDNSZConfig.INIC)
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, parancs);
                        }
                        finally
                        {
                            IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == (uint)ParancsUzenet.FirstDirectParancs.START)
                    {
                        // START and STOP here only zero counters in the database and on the
                        // display; nothing is sent to the device.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == (uint)ParancsUzenet.FirstDirectParancs.STOP)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }

                    else if (parancs.Kod == (uint)ParancsUzenet.BDNSZConfig.SETIDO)
                    {
                        _sendDateTime(parancs);
                    }
                    else if (parancs.Kod == (uint)ParancsUzenet.SetGet.SETALLSETTINGS)
                    {
                        // The parameters carried by the command are stored first. The stored
                        // version is then read back, and the settings are sent only if the device
                        // reports a different version.
                        InfopultParameters infopultSettings = new InfopultParameters();
                        infopultSettings.FromBytes(parancs.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, infopultSettings);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(infopultSettings, parancs);
                        }
                    }
                    else if (parancs.Kod == ParancsUzenet.BDNSZConfig.EPA)
                    {
                        // The PC settings are reloaded before sending, so the data packets carry
                        // the latest database values.
                        _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                        _sendDatas();
                    }
                    else
                    {
                        #region Ezek az outlinesek ide nem valók
                        // Codes below 255 are sent directly as the one-byte command. Larger codes
                        // are mapped to a command byte for this device type by Command.GetCommand.
                        if (parancs.Kod < 255)
                        {
                            BasePacketWithDataArray bpwda = new BasePacketWithDataArray();
                            bpwda.Adatok = new byte[0];
                            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), bpwda, Timeout, parancs);
                        }
                        else
                        {
                            byte kod = Command.GetCommand(parancs.Kod, this.DBDevice.EszkozTipus.Id);
                            // File-write start and stop ignore the stored parameters and send a
                            // fixed five-byte payload whose first byte is 1 for start and 0 for
                            // stop.
                            if (parancs.Kod == ParancsUzenet.FirstDirectParancs.STARTFILEWRITE)
                            {
                                BasePacketWithDataArray bpwda = new BasePacketWithDataArray();
                                bpwda.Adatok = new byte[0];
                                CallCommand(new BasePacketWithDataArray(kod, new byte[]{ 1, 0xFF, 0xFF, 0xFF, 0xFF}), bpwda, Timeout, parancs);
                            }
                            else if (parancs.Kod == ParancsUzenet.FirstDirectParancs.STOPFILEWRITE)
                            {
                                BasePacketWithDataArray bpwda = new BasePacketWithDataArray();
                                bpwda.Adatok = new byte[0];
                                CallCommand(new BasePacketWithDataArray(kod, new byte[] { 0, 0xFF, 0xFF, 0xFF, 0xFF }), bpwda, Timeout, parancs);
                            }

                            else
                            {
                                BasePacketWithDataArray bpwda = new BasePacketWithDataArray();
                                bpwda.Adatok = new byte[0];
                                CallCommand(new BasePacketWithDataArray(kod, parancs.Parameterek), bpwda, Timeout, parancs);
                            }
                        }
                        #endregion
                    }
                    // Reached only when no exception was thrown. The command is marked recorded,
                    // and a non-empty answer text is saved.
                    _repoParancs.ParancsAllapot(parancs, (short)ParancsAllapot.RogziotAllapot);
                    if (!String.IsNullOrEmpty(parancs.Valasz))
                        _repoParancs.ParancsValasz(parancs); //Válasz mentése
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Each failure lowers the state by MaxErrorCount, which is 3. If the state
                        // before this failure is already below ConfigSettings.ParancsAllapotHatar,
                        // the record is also deleted. The loop then goes on to the next command.
                        if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs); //Parancs törlése
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception ex1)
                    {
                        LogException(ex1, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");

                    continue;
                }
            }
            // The list is emptied even when commands failed. Those commands come back only when
            // IsUjParancs is set or on the next StartProcess.
            _listCommands.Clear();
        }

        /// <summary>
        /// Every 5 seconds, reconciles settings between the database and the device. A new-settings
        /// flag reloads the packet only when the stored version actually changed.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                #region Ha új a beállítás
                if (IsUjBeallitas)
                {
                    UInt16 ver = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (ver != _beallitasVerzio)
                    {
                        _beallitasVerzio = ver;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as InfopultParameters;
                    }
                    IsUjBeallitas = false;
                }
                #endregion

                // When the device reports ParamsVersion 65534, the device's own settings are read
                // and stored. For any other mismatch, the database settings are sent to it.
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 65534)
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
        /// Reads the device's settings into _settingsPacket and stores them. It then reads back the
        /// stored version and writes it to the device with SHORTSETPARAM. The cached status version
        /// is set to match, so the next pass finds no difference.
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
        /// Stamps the current database version on the packet before sending it. The cached
        /// ParamsVersion is then set to that version, so _beallitasLogic stops sending until a
        /// later status poll reports a different one.
        /// </summary>
        private void _setSettingsAll(InfopultParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// When a version announcement is present, it answers with ASYNC_ANSWER, takes the
        /// announced version as the device's current one and clears the field. Errors are logged
        /// and rethrown to MainProcess.
        /// </summary>
        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    CallCommand(new BasePacket(ParancsUzenet.Config.ASYNC_ANSWER), new BasePacket(), Timeout);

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

        /// <summary>
        /// When the device record is flagged as changed, it is reloaded. A deleted record or a
        /// changed serial ends the session and leaves the flag set; otherwise the flag is cleared.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice tmpDBDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (tmpDBDevice == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                }
                else if (tmpDBDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, tmpDBDevice.GyariSzam));
                    IsConnected = false;
                }
                else
                {
                    IsDBDeviceRefreshed = false;
                }
            }
        }

        /// <summary>
        /// A period of 0 turns polling off. Otherwise, each poll refreshes the status, the
        /// unsynchronised count and the saved state packet.
        /// </summary>
        private void _statusLogic()
        {
            if (_statuszLekerdezesPeriodusIdo > 0)
            {
                if (_dtStatusLogic < DateTime.Now)
                {
                    _getStatusExtended(_statusExtendedPacket);
                    _setSzinkronizalatlanNaplokSzama();
                    _refreshAllapotPacket();
                    _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
                }
            }
        }

        /// <summary>
        /// Reads at most one log file per call: the one at _olvasasiFileSorszam, while that index
        /// is below the device's WriteFileIndex. A good file is stored with its records, and both
        /// counters advance. A damaged file is stored as a placeholder row, skipped and reported by
        /// e-mail. Database and communication errors are rethrown without advancing, so the same
        /// index is requested again.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                #region Ide lesz rendezve
                byte[] fileBytes = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();
                try
                {
                    try
                    {
                        try
                        {
                            LogReadResponseWithFileId lg1 = _getLogFileWithFileId(_olvasasiFileSorszam);
                            // Queued ASYNC_WRITE_INDEX packets are dropped here because the answer
                            // just received already carries the write index.
                            _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                            //Placeholder logban 0 bájtos adatokat tölt -> figyelni kell rá
                            _statusExtendedPacket.StatusPacket.WriteFileIndex = lg1.WriteIndex;
                            if (lg1.Error == 0)
                            {
                                logFile.FromBytes(lg1.FileAdat);
                                fileBytes = logFile.Adat;

                                // A file the device marked with damage code 2 goes to the
                                // placeholder path below instead of being stored normally.
                                if (logFile.Serult == 2)
                                    throw new LogException((byte)2, LogError.GetLogErrorString(2));

                                // The file is stored before the counters move. If the database
                                // write fails, the index stays the same and the file is requested
                                // again.
                                _naploFileAdatbazisbaIrasa(logFile);

                                _olvasasiFileSorszam++;
                                _adatbazisFileSorszam = _olvasasiFileSorszam;

                                // Runs only after the commit, so restarts are counted only for
                                // files that were stored.
                                _naploFileAction(logFile);
                            }
                            else
                            {
                                fileBytes = lg1.FileAdat; //0 byte -> nincs placeholder
                                // Device error codes 1 to 7 map to damage codes 8 to 15 (6 gives
                                // 15 and 7 gives 13), and anything else gives 254. For example,
                                // error 3 gives 10.
                                switch (lg1.Error)
                                {
                                    case 1://Nincs annyi byte, mint a fileSeged header-e
                                        logFile.Serult = 8;
                                        break;
                                    case 2://SD kártya hiba, error - Nem létezik a logfile, vagy az SDkártyát még nem, vagy épp most töltötték rá
                                        logFile.Serult = 9;
                                        break;
                                    case 3://Nincs annyi byte, mint a logFile elején meghatározott
                                        logFile.Serult = 10;
                                        break;
                                    case 4://Nincs annyi byte, mint a placeholder header-e
                                        logFile.Serult = 11;
                                        break;
                                    case 5://Nincs annyi byte, mint a placeholder adata
                                        logFile.Serult = 12;
                                        break;
                                    case 6://NaploTipus nem létezik
                                        logFile.Serult = 15;
                                        break;
                                    case 7://Dátumidő nem jó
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
                            // An answer that could not be parsed is treated as damage code 4.
                            throw new LogException((byte)4, LogError.GetLogErrorString(4));
                        }
                    }
                    catch (LogException ex)
                    {
                        DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
                        DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                        // Placeholder row: the damage code, whatever bytes were received, this
                        // index, and the current server time in place of the file's own time.
                        LogFileWithFileId logFileWithFileId = new LogFileWithFileId();
                        logFileWithFileId.Serult = ex.Serult;
                        logFileWithFileId.Adat = fileBytes;
                        logFileWithFileId.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                        logFileWithFileId.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow); //Aktuális idővel feltöltünk
                        logFileWithFileId.LogFileHeader.DTDatumIdo = logFileWithFileId.LogFileHeader.DateTime.ToDateTime();

                        #region adatbázisba írás
                        try
                        {
                            // The placeholder row and the saved last index commit together. The
                            // index then advances, so the damaged file is not requested again.
                            _dm.DBPort.BeginTransaction(true);
                            _repoInfopultNaplo.InfopultInsertNaploFileWithFileId(EszkozRekordId, logFileWithFileId);
                            _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam); //Adatbázisba mentés
                            _dm.DBPort.Commit();

                            _olvasasiFileSorszam++;
                            _adatbazisFileSorszam = _olvasasiFileSorszam;

                            // A fresh status poll supplies the WriteFileIndex used for the skip
                            // below.
                            _getStatusExtended(_statusExtendedPacket);
                            //sérült fileindexek
                            if (ex.Serult == 8 || ex.Serult == 13)
                            {
                                // For damage codes 8 and 13, when the device is more than
                                // MaxNaploIndex files ahead, reading jumps to WriteFileIndex minus
                                // MaxNaploIndex. For example, write 1500, max 1000 and read 200
                                // move reading to 500. The first test keeps the unsigned
                                // subtraction from wrapping.
                                if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex
                                    && _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex > _olvasasiFileSorszam)
                                    _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                            }

                        }
                        catch (Exception ex1)
                        {
                            // If the placeholder cannot be stored, the transaction is rolled back
                            // and the session ended, leaving the index where it was.
                            _dm.DBPort.Rollback();
                            LogException(ex1, "_naploOlvasoLogic", String.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                            IsConnected = false;
                        }
                        #endregion

                        #region Email küldés a hibáról
                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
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
                        LogException(ex, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception ex2)
                        {
                            LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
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
                        try
                        {
                            Program.SendHibaEmail(String.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                        }
                        catch (Exception ex2)
                        {
                            LogException(ex2, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }
                        throw ex;
                    }
                }
                finally
                {
                    // Runs on every exit path, so the unsynchronised count and the display follow
                    // the counters.
                    _setSzinkronizalatlanNaplokSzama();

                    _isDeviceInformationChanged = true;
                }
                #endregion
            }
        }


        /// <summary>
        /// Stores one log file atomically: the raw file row, the device's last file index and one
        /// row per decoded record either all commit or all roll back, and the exception is
        /// rethrown. The index saved is the file's own, before the caller increments it.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
        {
            long rid = 0;
            try
            {
                _dm.BeginTransaction(true);
                _repoInfopultNaplo.InfopultInsertNaploFileWithFileId(EszkozRekordId, logFile);
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam); //Adatbázisba mentés

                // Decoding fills logFile.BaseLogArray, which _naploFileAction reads later. Records
                // for which _createRekordSqlWithFileId returns an empty string get no row.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    List<IDbDataParameter> naploRekordParameters = new List<IDbDataParameter>();
                    string naploSql = _createRekordSqlWithFileId(baseLog, logFile, out naploRekordParameters);
                    if (!String.IsNullOrEmpty(naploSql))
                        rid = _repoNaplo.InsertNaploRekord(EszkozRekordId, naploSql, naploRekordParameters);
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
        /// Counts RESETSTART records into the restart counter shown on the display. Errors are only
        /// logged, since the file is already stored.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile, bool isLyuk = false)
        {
            try
            {
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    switch (baseLog.LogTipus)
                    {
                        case (byte)Log.LogIndetifier.FirstLogMessage.RESETSTART:
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            parameters = new List<IDbDataParameter>();
            if (baseLog.LogTipus == 0x0A)
                return "";
            else
            {
                if (baseLog.ILog is InfopultFullStatusPacket)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
                    StringBuilder values = new StringBuilder();
                    values.Append(" values (@par_datum_ido, @par_log_tipus ");
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
                    InfopultFullStatusPacket afsp = baseLog.ILog as InfopultFullStatusPacket;
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT.OszlopNev));
                    sb.Append(string.Format("{0}", DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT.OszlopNev));

                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), afsp.Allapot));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), afsp.Error));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), afsp.Riasztas));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev), afsp.MMLiter1Analog));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev), afsp.MMLiter2Analog));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT.OszlopNev), afsp.MMLiter1Konvertalt));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT.OszlopNev), afsp.MMLiter2Konvertalt));

                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT.OszlopNev));
                    // The statement ends with "returning id", and this ReturnValue parameter
                    // receives the new row's id.
                    parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                    sb.Append(")");
                    values.Append(")");

                    return string.Format("{0} {1} returning id", sb.ToString(), values.ToString());
                }
                else if (baseLog.ILog is InfopultFullStatusPacket2)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
                    StringBuilder values = new StringBuilder();
                    values.Append(" values (@par_datum_ido, @par_log_tipus ");
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
                    InfopultFullStatusPacket2 afsp = baseLog.ILog as InfopultFullStatusPacket2;
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_MULTI_IN2.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_ANALOG_3_KONVERTALT.OszlopNev));
                    sb.Append(string.Format("{0},", DBEszkozNaploAdat.M_FORDULATSZAM_1_ANALOG.OszlopNev));
                    sb.Append(string.Format("{0}", DBEszkozNaploAdat.M_FORDULATSZAM_1_KONVERTALT.OszlopNev));

                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), afsp.Allapot));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), afsp.Error));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), afsp.Riasztas));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev), afsp.MMLiter1Analog));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev), afsp.MMLiter2Analog));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT.OszlopNev), afsp.MMLiter1Konvertalt));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT.OszlopNev), afsp.MMLiter2Konvertalt));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN2.OszlopNev), afsp.MMLiter3Analog));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_ANALOG_3_KONVERTALT.OszlopNev), afsp.MMLiter3Konvertalt));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_FORDULATSZAM_1_ANALOG.OszlopNev), afsp.MMFordulatAnalog));
                    parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.M_FORDULATSZAM_1_KONVERTALT.OszlopNev), afsp.MMFordulatKonvertalt));

                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN0.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN1.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_MULTI_IN2.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_ANALOG_3_KONVERTALT.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_FORDULATSZAM_1_ANALOG.OszlopNev));
                    values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.M_FORDULATSZAM_1_KONVERTALT.OszlopNev));

                    parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                    sb.Append(")");
                    values.Append(")");

                    return string.Format("{0} {1} returning id", sb.ToString(), values.ToString());
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));
                    StringBuilder values = new StringBuilder();
                    values.Append(" values (@par_datum_ido, @par_log_tipus ");
                    // A record with no payload object stores an empty hex string.
                    byte[] b = new byte[0];
                    if (baseLog.ILog != null)
                        b = baseLog.ILog.Adat;

                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
                    if (baseLog.LogTipus == (byte)Log.LogIndetifier.KartyaFizikai.RFID ||
                     baseLog.LogTipus == (byte)Log.LogIndetifier.KartyaFizikai.RFIDV)
                    {
                        sb.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        sb.Append(string.Format("{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), ((PacketKartya)(Object)baseLog.ILog).KartyaSzam));
                        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), ((PacketKartya)(Object)baseLog.ILog).KartyaSzabvany));
                        values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                        values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                    }
                    else
                    {
                        sb.Append(string.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                        // Only the first 250 characters of the hex text are kept.
                        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(b), 250)));
                        values.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                    }
                    parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                    sb.Append(")");
                    values.Append(")");

                    return string.Format("{0} {1} returning id", sb.ToString(), values.ToString());
                }
            }
        }

        /// <summary>
        /// Every 5 seconds, a new-PC-settings flag reloads them, recomputes the status period and
        /// flags the display for refresh.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Van új PC beállítás"));
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;
                    _isDeviceInformationChanged = true; //pcsettingek megjelenítéséhez
                }
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Only the status polling period is taken from the PC settings here; the other values are
        /// read where they are used, as in _sendDatas.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;

            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, "PC paraméterek: StatuszLogikaPeriódusIdő: {0};", _statuszLekerdezesPeriodusIdo);
        }

        /// <summary>
        /// Sets the device clock once an hour. The first run happens in the first cycle, because
        /// the constructor set the time to now.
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
        /// Pings the device at an interval of ConfigSettings.PingLogicTimeout minutes.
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
        /// Every 10 seconds, puts the time in milliseconds since this MainProcess call began into
        /// the state packet. The value is cast to ushort, so 70000 ms shows as 4464.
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
        /// Csak paraméterek beállítása(AP)
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            // For example, write index 120 and read index 100 give 20 files still to read. When
            // the read index is ahead, the count is set to 0 instead of being subtracted.
            _ap.ReadIndex = _olvasasiFileSorszam;
            _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            if (_ap.WriteIndex >= _ap.ReadIndex)
                _ap.SzinkronizalatlanNaplokSzama =
                _ap.WriteIndex - _ap.ReadIndex;
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Rekord küldés az adatbázisba és AP-k paramétereinek beállítása
        /// </summary>
        private void _refreshAllapotPacket()
        {
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            // Picks the full status layout by the same threshold that was given to the status
            // packet in StartProcess.
            if (_idExtendedPacket.IDPacket.SzoftverVerzio < SZOFTVER_VERZIO_HATAR_1)
                (_ap.StatusBasePacket as InfopultDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.InfopultFullStatusPacket);
            else
                (_ap.StatusBasePacket as InfopultDisplayStatusBasePacket).RefreshFromFullStatusPacket2(_statusExtendedPacket.InfopultFullStatusPacket2);

            // Saved on every poll, so StartProcess on the next connection restores the last polled
            // state.
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
        }

        /// <summary>
        /// Sends the PC settings as numbered data packets. Packets 0 and 1 are LiterConvPacket
        /// tables from LITER_KONVERZIO_1 and _2, and 2 and 3 are the multiplier tables built from
        /// them. Packets 4 and 5 are the two MenuTextPacket texts, 6 is the LiterPacket and 7 the
        /// FekPacket. Packets 8 and 9 cover LITER_KONVERZIO_3 for software 5 and up. Each packet is
        /// sent on its own, so a failure part way leaves the earlier ones applied.
        /// </summary>
        private void _sendDatas()
        {
            #region Parancs sorozat

            DeviceLogger.AddLog(LogLevel.Debug, "LITER 1 KONVERZIO: {0}", _settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_1].Value);
            LiterConvPacket lcp1 = new LiterConvPacket(_settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_1].Value);
            DataPacket dp11 = new DataPacket(0, lcp1.ToBytes());
            _sendData(dp11);

            DeviceLogger.AddLog(LogLevel.Debug, "LITER 2 KONVERZIO: {0}", _settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_2].Value);
            LiterConvPacket lcp2 = new LiterConvPacket(_settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_2].Value);
            DataPacket dp21 = new DataPacket(1, lcp2.ToBytes());
            _sendData(dp21);

            LiterConvPacket lcp1m = new LiterConvPacket();
            lcp1m.CreateMul(lcp1.List);
            DataPacket dp31 = new DataPacket(2, lcp1m.ToBytes());
            _sendData(dp31);

            LiterConvPacket lcp2m = new LiterConvPacket();
            lcp2m.CreateMul(lcp2.List);
            DataPacket dp41 = new DataPacket(3, lcp2m.ToBytes());
            _sendData(dp41);

            MenuTextPacket mtp1 = new MenuTextPacket();
            mtp1.H1 = _settingsPacketPC[ParameterNamePC.TEXT_1_H1].Value;
            mtp1.J1 = _settingsPacketPC[ParameterNamePC.TEXT_1_J1].Value;
            mtp1.J2 = _settingsPacketPC[ParameterNamePC.TEXT_1_J2].Value;
            mtp1.J3 = _settingsPacketPC[ParameterNamePC.TEXT_1_J3].Value;
            mtp1.J4 = _settingsPacketPC[ParameterNamePC.TEXT_1_J4].Value;
            mtp1.B1 = _settingsPacketPC[ParameterNamePC.TEXT_1_B1].Value;
            mtp1.B2 = _settingsPacketPC[ParameterNamePC.TEXT_1_B2].Value;
            mtp1.B3 = _settingsPacketPC[ParameterNamePC.TEXT_1_B3].Value;
            mtp1.B4 = _settingsPacketPC[ParameterNamePC.TEXT_1_B4].Value;
            DataPacket dp51 = new DataPacket(4, mtp1.ToBytes());
            _sendData(dp51);

            MenuTextPacket mtp2 = new MenuTextPacket();
            mtp2.H1 = _settingsPacketPC[ParameterNamePC.TEXT_2_H1].Value;
            mtp2.J1 = _settingsPacketPC[ParameterNamePC.TEXT_2_J1].Value;
            mtp2.J2 = _settingsPacketPC[ParameterNamePC.TEXT_2_J2].Value;
            mtp2.J3 = _settingsPacketPC[ParameterNamePC.TEXT_2_J3].Value;
            mtp2.J4 = _settingsPacketPC[ParameterNamePC.TEXT_2_J4].Value;
            mtp2.B1 = _settingsPacketPC[ParameterNamePC.TEXT_2_B1].Value;
            mtp2.B2 = _settingsPacketPC[ParameterNamePC.TEXT_2_B2].Value;
            mtp2.B3 = _settingsPacketPC[ParameterNamePC.TEXT_2_B3].Value;
            mtp2.B4 = _settingsPacketPC[ParameterNamePC.TEXT_2_B4].Value;
            DataPacket dp61 = new DataPacket(5, mtp2.ToBytes());
            _sendData(dp61);

            LiterPacket lp1 = new LiterPacket();
            lp1.MozdonyId = _settingsPacketPC[ParameterNamePC.MOZDONY_ID].Value;
            // Numeric settings are parsed with int.Parse and cast. A non-numeric value throws, and
            // a value above 255 wraps, so 300 becomes 44.
            lp1.MMLiter1 = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_LITER_1].Value);
            lp1.MMLiter2 = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_LITER_2].Value);
            lp1.MMLiter3 = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_LITER_3].Value);
            lp1.MMFordulat = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_FORDULATSZAM].Value);
            lp1.MMFordulatMul = (ushort)int.Parse(_settingsPacketPC[ParameterNamePC.FORDULATSZAM_SZORZO].Value);
            DataPacket dp71 = new DataPacket(6, lp1.ToBytes());
            _sendData(dp71);

            FekPacket fp1 = new FekPacket();
            fp1.MMFekRPM = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_FEK_RPM].Value);
            fp1.MMFekInput = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_FEK_INPUT].Value);
            fp1.MMFekInputPol = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_FEK_INPUT_POL].Value);
            fp1.MMFekRPMLimit = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_FEK_RPM_LIMIT].Value);
            DataPacket dp81 = new DataPacket(7, fp1.ToBytes());
            _sendData(dp81);

            // Same threshold value as SZOFTVER_VERZIO_HATAR_1, written as a literal.
            if (_idPacket.SzoftverVerzio >= 5)
            {
                DeviceLogger.AddLog(LogLevel.Debug, "LITER 3 KONVERZIO: {0}", _settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_3].Value);
                LiterConvPacket lcp3 = new LiterConvPacket(_settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_3].Value);
                DataPacket dp32 = new DataPacket(8, lcp3.ToBytes());
                _sendData(dp32);

                LiterConvPacket lcp3m = new LiterConvPacket();
                lcp3m.CreateMul(lcp3.List);
                DataPacket dp42 = new DataPacket(9, lcp3m.ToBytes());
                _sendData(dp42);
            }

            #endregion
        }

        /// <summary>
        /// Wraps one data packet in SETDATA addressed to this device and waits up to Timeout; the
        /// content of the answer is not inspected.
        /// </summary>
        private void _sendData(DataPacket dp)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Data packet, NUM: {0}", dp.Num));
            BasePacketWithData bpwda = new BasePacketWithData(ParancsUzenet.Config.SETDATA, DeviceAddress, dp);
            CallCommand(bpwda, new BasePacket(), Timeout);
        }

        #endregion

        #region Csomagküldő eljárások

        /// <summary>
        /// Requests log file fileSorszam, sending the index as four bytes from BitConverter in
        /// machine byte order. The parsed answer carries the file bytes, an error code and the
        /// device's write index.
        /// </summary>
        private LogReadResponseWithFileId _getLogFileWithFileId(UInt32 fileSorszam)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
            LogReadResponseWithFileId nr = new LogReadResponseWithFileId();
            BasePacketWithData bpwd = new BasePacketWithData(nr);
            CallCommand(new BasePacketWithDataArray(ParancsUzenet.NaploKeres.FILENAPLOOLVASAS, BitConverter.GetBytes(fileSorszam)), bpwd, Timeout);
            return nr;
        }


        /// <summary>
        /// Visszad egy naploolvasasi válasz packetet. Adatbázisas verzió. A fileadat-ban érkező
        /// adat tartalmazza a placeholdert.
        /// </summary>
        /// <param name="fileSorszam"></param>
        /// <returns></returns>
        private LogReadResponseWithFileId _getLogFileFromSD(UInt32 fileSorszam)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Naplo logfile lekérdezése SD kártyáról. fileSorszam: {0}", fileSorszam));
            LogReadResponseWithFileId nr = new LogReadResponseWithFileId();
            BasePacketWithData bpwd = new BasePacketWithData(nr);
            // Same request shape as _getLogFileWithFileId, but with the GETLOGFILE command.
            CallCommand(new BasePacketWithDataArray(ParancsUzenet.NaploKeres.GETLOGFILE, BitConverter.GetBytes(fileSorszam)), bpwd, Timeout);
            return nr;
        }

        /// <summary>
        /// The answer is parsed into the packet passed in, so the caller's _settingsPacket is
        /// filled in place.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));
            BasePacket bp = new BasePacket(ParancsUzenet.SetGet.SHORTGETPARAMS);
            BasePacketWithData bpwd = new BasePacketWithData(settingsPacket);
            return CallCommand(bp, bpwd, Timeout);
        }

        /// <summary>
        /// Sends the settings as SETALLSETTINGS to this device address. A given command record is
        /// passed on to CallCommand with the packets.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData bpwd = new BasePacketWithData(settings);
            bpwd.Address = DeviceAddress;
            bpwd.Command = ParancsUzenet.SetGet.SETALLSETTINGS;
            BasePacket bp = new BasePacket();
            return CallCommand(bpwd, bp, Timeout, parancs);

        }

        /// <summary>
        /// The payload is three bytes: 0x00, then the version in BitConverter order. On a
        /// little-endian machine, 0x0102 gives {0x00, 0x02, 0x01}.
        /// </summary>
        private void _setSettingsVersion(UInt16 verzio)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            byte[] data = new byte[3];
            data[0] = 0x00;
            byte[] temp = BitConverter.GetBytes(verzio);
            data[1] = temp[0];
            data[2] = temp[1];
            BasePacketWithDataArray bpwda = new BasePacketWithDataArray(ParancsUzenet.SetGet.SHORTSETPARAM, data);

            CallCommand(bpwda, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Sets the device clock from the local DateTime.Now of this machine.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver opp = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData bpwda = new BasePacketWithData(ParancsUzenet.BDNSZConfig.SETIDO, DeviceAddress, opp);
            CallCommand(bpwda, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// The extended ID answer is parsed into the given packet, and StartProcess then takes the
        /// plain ID part from it.
        /// </summary>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData bpwd = new BasePacketWithData(idExtendedPacket);
            return CallCommand(new BasePacketWithDataArray(ParancsUzenet.ANY.ID, new byte[] { 69 }), bpwd, Timeout);
        }

        /// <summary>
        /// Parses the status answer into the shared packet in place, so every holder of
        /// _statusExtendedPacket sees the new values.
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData bpwd = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithDataArray(ParancsUzenet.ANY.STATUS, new byte[] { 69 }), bpwd, Timeout);
        }

        /// <summary>
        /// The command's record id goes into the reset packet. On reconnect, StartProcess looks up
        /// ParancsTablaRekordId from the ID answer as a command record.
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            BasePacketWithData bpwda = new BasePacketWithData(ParancsUzenet.EljarasParancs.RESET, new ResetPacket(parancs.Id));
            BasePacket bp = new BasePacket();
            CallCommand(bpwda, bp, Timeout, parancs);
        }

        /// <summary>
        /// Passes the command id and the database's next file index to the device.
        /// </summary>
        private bool _gyariAllapot(UInt32 fileSorszam, DBParancs parancs)
        {
            PacketGyariAllapotWithFileId t = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", t.RecordId, t.FileIndex));
            BasePacket bp = new BasePacket();
            return CallCommand(new BasePacketWithData(ParancsUzenet.BDNSZConfig.GYARI, t), bp, Timeout, parancs);
        }

        private void _inic(UInt32 fileSorszam, DBParancs parancs)
        {
            PacketInicWithFileId t = new PacketInicWithFileId(fileSorszam, parancs.Id);
            DeviceLogger.AddLog(TalsaTix.Log.LogLevel.Debug, String.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            BasePacketWithData bpwd = new BasePacketWithData(ParancsUzenet.BDNSZConfig.INIC, DeviceAddress, t);
            CallCommand(bpwd, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Sends one data byte and expects a one-byte answer. _parancsElvegzoLogic ignores the bool
        /// result and reacts only to an exception.
        /// </summary>
        private bool _ping()
        {
            BasePacketWithDataArray temp = new BasePacketWithDataArray(ParancsUzenet.ANY.PING, new byte[] { 175 });
            BasePacketWithDataArray p = new BasePacketWithDataArray();
            p.Adatok = new byte[1];
            return CallCommand(temp, p, Timeout);
        }
        #endregion

        /// <summary>
        /// Flash chunk size in bytes for BootLoader; the address step and the progress formula both
        /// depend on it.
        /// </summary>
        private static int PACKETSIZE = 192;

        /// <summary>
        /// Firmware folder under the program path. GetFirmware returns -1 when it does not exist.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");
    }
}
