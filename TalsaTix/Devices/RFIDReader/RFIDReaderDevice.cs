/*
 * Runs one RFID reader for the whole of its connection. StartProcess queries the reader's
 * identity, registers the connection and loads the log-reading position from the database. It can
 * run a pending firmware update, then reads the first status and the settings. MainProcess is then
 * called over and over and runs the same fixed order of steps each time. Some steps wait for their
 * own deadline: pushing display data, executing queued commands, syncing settings, polling status,
 * sending card-group, card and index tables when versions differ, reading one log file, and
 * setting the clock. EndProcess closes the connection record, and BootLoader streams a firmware
 * image block by block, keeping a resume file per serial number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.Communications;
using System.Data;
using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.Log;

namespace TalsaTix.Devices.RFIDReader
{
    /// <summary>
    /// Each instance holds the state of one connected reader. The _dt fields are deadlines compared
    /// with DateTime.Now, so a step whose deadline has passed runs on the next MainProcess call and
    /// then sets its own next deadline.
    /// </summary>
    public class RFIDReaderDevice : Device
    {
        #region Location

        /// <summary>
        /// Number the next log record will get in the database. It starts at the stored last value
        /// plus one, and _naploAction and _insertJeloloNaploFile advance it.
        /// </summary>
        private uint _rekordSorszam;
        /// <summary>
        /// Number the next stored log file will get, kept like _rekordSorszam. It is consumed by
        /// read files, damaged-file placeholders and marker files alike.
        /// </summary>
        private uint _fileSorszam;
        /// <summary>
        /// Settings version held in the database. It is compared with the reader's ParamsVersion to
        /// decide whether settings must be pushed to the reader.
        /// </summary>
        private ushort _beallitasVerzio=0;

        /// <summary>
        /// Position in the reader's circular log buffer of the last file already stored. The next
        /// read is this value plus one, wrapping to 0 at MaxNaploIndex, so a value of -1 makes the
        /// next read index 0.
        /// </summary>
        private int _lastReadIndex;

        /// <summary>
        /// All deadlines are set to the current time in the constructor, so each timed step runs on
        /// the first MainProcess pass.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtKartyaCsoportTablaLogic;
        private DateTime _dtKartyaTablaLogic;
        private DateTime _dtIndexTablaLogic;

        /// <summary>
        /// Filled by _getIDExtended in StartProcess. Its MaxNaploIndex is the size of the reader's
        /// circular log buffer, used for every index wrap in this class.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        private IDPacket _idPacket;
        /// <summary>
        /// Reused by every _getStatus call. The table steps also write their sent versions into it,
        /// and that local value holds until the next status poll refills the packet.
        /// </summary>
        private RFIDReaderStatusPacket _statusPacket;

        /// <summary>
        /// Current settings. They are loaded from the database at start and reloaded when the
        /// database version changes. They are read back from the reader when it reports
        /// ParamsVersion 0xFFFE.
        /// </summary>
        private RFIDReaderParameters _settingsPacket;

        /// <summary>
        /// Snapshot shown on the form through _dbpwd. Its Verzio is incremented before every
        /// AddDeviceInformation call. It is created only when the reader reports a nonzero serial
        /// number.
        /// </summary>
        private DeviceInformation _deviceInformation;

        /// <summary>
        /// Connection record registered in StartProcess and closed with a disconnect time in
        /// EndProcess.
        /// </summary>
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Status view inside the device information. It carries the unsynchronised log count, the
        /// read and write indexes, the status timestamp and the cycle time.
        /// </summary>
        private RFIDReaderAllapotPacket _ap;
        /// <summary>
        /// Pending commands for this device. _parancsElvegzoLogic clears the list after each pass,
        /// so a command runs once unless IsUjParancs reloads the list.
        /// </summary>
        private List<DBParancs> _listCommands;
        private RFIDReaderNaploRepository _repoRFIDReaderNaplo;

        #endregion

        #region BootLoader

        /// <summary>
        /// Sends the firmware image for version verzio in PACKETSIZE blocks and returns true only
        /// after every block is written and the BOOT_LOADER command is sent. It returns false when
        /// the version already matches, the image is missing, the erase fails, a block gets no
        /// reply, more than five failed writes occur in a row, or the firmware file disappears
        /// mid-transfer. A "&lt;serial&gt;.txt" file in BootLoaderFolderPath records progress so an
        /// interrupted transfer resumes without erasing.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                #region Inic

                // result stays false on every early return below.
                bool result = false;

                // A false result here makes _parancsElvegzoLogic throw and treat the command as
                // failed. In StartProcess the command is simply left unmarked.
                if (_idPacket.SoftwareVersion == verzio)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SoftwareVersion, verzio);
                    return result;
                }

                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SoftwareVersion, verzio);

                // Reads the whole firmware file for this hardware and version, or gets null when
                // no matching file exists.
                byte[] data = GetFirmwareData(verzio);

                if (data == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return result;
                }

                bool retry = false;
                int index = 0;

                // The resume file holds three text lines: the firmware version, the packet size
                // and the number of the next block to send.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {
                        string[] lines = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                        // A missing line or a parse error is caught below and leaves retry false,
                        // so the transfer starts over with an erase.
                        byte bltSzVerzio = byte.Parse(lines[0]);
                        int bltPacketSize = int.Parse(lines[1]);
                        index = int.Parse(lines[2]);

                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", bltSzVerzio, bltPacketSize, index));

                        // Resuming is only allowed with the same version and packet size, because
                        // the saved block number is turned into a flash address by multiplying by
                        // PACKETSIZE.
                        if (bltSzVerzio == verzio && bltPacketSize == PACKETSIZE)
                        {
                            retry = true;
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader letöltésének folytatása a {0}. indextől", index));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "BootLoaderFile értelmezése", "");
                    }
                }

                // A fresh transfer erases the flash first, and a reply whose first data byte is 0
                // aborts the update.
                if (!retry)
                {
                    BasePacket basePacket = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray basePacketWithData = new BasePacketWithDataArray();

                    if (!CallCommand(basePacket, basePacketWithData, Timeout))
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return result;
                    }

                    if (basePacketWithData.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return result;
                    }
                } 

                #endregion

                #region Write

                // One request packet is reused for the whole transfer. Its Data buffer is refilled
                // in place, and FlashAddress starts at 0 and grows by PACKETSIZE per block.
                FlashWriteRequestPacket _flashWriteRequestPacket = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);

                BasePacketWithData _pwd = new BasePacketWithData(_flashWriteRequestPacket);
                _pwd.Command = Command.FLASH_IRAS;

                FlashWriteResponsePacket _flashWriteResponsePacket = new FlashWriteResponsePacket();

                BasePacketWithData _pwdr = new BasePacketWithData(_flashWriteResponsePacket);

                int sectorWriteErrorCounter = 0;

                using (MemoryStream flashFile = new MemoryStream(data))
                {
                    // első blokk csomagba töltése
                    int dataLength = flashFile.Read(_flashWriteRequestPacket.Data, 0, PACKETSIZE);
                    // i is the 1-based number of the block now in the buffer. After a successful
                    // write it is incremented and saved, so the resume file always names the next
                    // block to send.
                    int i = 1;

                    while (dataLength > 0)
                    {
                        // On resume, skips blocks until i reaches the saved index, advancing the
                        // address each time. For example, with index 4, blocks 2, 3 and 4 are read
                        // and the address ends at 3*PACKETSIZE, the offset of block 4. After the
                        // first pass i is no longer below index, so this loop does nothing.
                        if (retry)
                        {
                            while (i < index && dataLength > 0)
                            {
                                dataLength = flashFile.Read(_flashWriteRequestPacket.Data, 0, PACKETSIZE);
                                i++;
                                _flashWriteRequestPacket.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        // The skip can run past the end of the image, and then no block is sent.
                        if (!(dataLength > 0))
                        {
                            break;
                        }

                        // Csomag küldése
                        if (!CallCommand(_pwd, _pwdr, 10000))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", _pwd.PacketID, _flashWriteRequestPacket.FlashAddress);
                            return result;
                        }

                        // ha hiba volt akkor annak kezelése
                        if (!_flashWriteResponsePacket.IsSuccess)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", _pwd.PacketID, _flashWriteRequestPacket.FlashAddress, _flashWriteResponsePacket.IsSuccess);

                            sectorWriteErrorCounter++;

                            if (sectorWriteErrorCounter > 5)
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return result;
                            }
                        }
                        else
                        {
                            // ha nem volt hiba akkor a következő csomag előkészítése
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", _pwd.PacketID, _flashWriteRequestPacket.FlashAddress, i);

                            // After a success, the error streak is cleared and the next block is
                            // read into the same buffer.
                            sectorWriteErrorCounter = 0;

                            _flashWriteRequestPacket.FlashAddress += (uint)PACKETSIZE;
                            dataLength = flashFile.Read(_flashWriteRequestPacket.Data, 0, PACKETSIZE);

                            // Percent uses the block number before the increment. For example,
                            // with PACKETSIZE 256, a 10240-byte image and i = 10, it gives 2560 /
                            // 10240 * 100 = 25, and i becomes 11.
                            byte percent = (byte)((double)(i++) * PACKETSIZE / data.Length * 100);

                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", percent);

                            try
                            {
                                // Progress is saved after every acknowledged block. A failed save
                                // is only logged, so a later resume may restart from an older
                                // block.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), i.ToString() });
                            }
                            catch (Exception ex)
                            {
                                this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            // Letöltés állapotának frissítése
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            // Verzio is bumped so the form receives the new progress value.
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        // file letöltésének ellenőrzése
                        FileInfo fi;
                        // On every block, checks that the firmware file for this version is still
                        // in the firmware folder. If it is gone, progress is reset, the resume
                        // file is deleted and the update ends with false.
                        if (GetFirmware(verzio, out fi) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);

                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                            }

                            return result;
                        }
                    }
                }

                // Deleting the resume file on completion makes the next update start with a flash
                // erase.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");

                //eszkoz ujraindul
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes(), null);
                #endregion

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                // After this point the reader restarts into the new firmware, so callers set
                // IsConnected false.
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                // On an exception, progress is reset and the change flag is set so the next
                // display refresh shows it, then the exception is rethrown.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                
                throw ex;
            }
        }
        /// <summary>
        /// Block size for firmware transfer, read from configuration. It is also written to the
        /// resume file and checked on resume.
        /// </summary>
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;
        /// <summary>
        /// Firmware files are looked up here under names of the form
        /// "&lt;HardwareString&gt;.&lt;version&gt;.hex".
        /// </summary>
        private static string FIRMWAREDIRECTORY=Path.Combine(Program.ProgramPath, "Firmware");
        
        /// <summary>
        /// Searches data for the ASCII bytes of value.
        /// </summary>
        private static int IndexOf(byte[] data, string value)
        {
            byte[] value_bytes;
            value_bytes = Encoding.ASCII.GetBytes(value);
            return IndexOf(data, value_bytes);
        }

        /// <summary>
        /// Returns the first offset in data where every byte of value matches in sequence, or -1
        /// when no match is found.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            int i, j;
            for (i = 0; i < data.Length; i++)
            {
                for (j = 0; data[i + j] == value[j]; )
                {
                    j++;
                    if (j == value.Length) return i;
                }
            }
            return -1;
        }
        #endregion

        #region AES
        public byte[] GetAESKey()
        {
            return Encoding.ASCII.GetBytes("");
        }

        /// <summary>
        /// Builds a two-byte check value. The first byte is a fixed seed plus the sum of all bytes
        /// modulo 256, and the second is another seed XORed with every byte. For example, data
        /// {0x01} gives {0xC3, 0xB2}, and empty data returns the two seeds unchanged.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte hbyte, lbyte;

            hbyte = 0xc2; //c2
            lbyte = 0xb3; //b3

            foreach (byte @sbyte in data)
            {
                hbyte = (byte)(hbyte + @sbyte);
                lbyte = (byte)(lbyte ^ @sbyte);
            }

            return new byte[2] { hbyte, lbyte };
        }
        #endregion

        #region Firmware

        /// <summary>
        /// Returns verzio and sets fi to the first "&lt;HardwareString&gt;.*.hex" file whose
        /// version part equals verzio. It returns -1 with fi null when the folder is missing, holds
        /// no file for this hardware, or has no file of that version. BootLoader also uses it
        /// mid-transfer to check that the file still exists.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi)
        {
            fi = null;

            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);

            if (!di.Exists)
                return -1;

            List<FileInfo> lst = new List<FileInfo>(di.GetFiles(string.Format("{0}.*.hex", _idPacket.HardwareString)));

            if (lst.Count == 0)
                return -1;

            foreach (FileInfo _fi in lst)
            {
                try
                {
                    if (GetFileVersion(_fi) == verzio)
                    {
                        fi = _fi;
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
        /// Takes the second dot-separated part of the name. For example, "ABC.12.hex" gives 12, and
        /// a name with fewer than three parts or a non-numeric part gives 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] _data = a.Name.Split('.');

            if (_data.Length < 3)
                return 0;

            int _version = 0;
            int.TryParse(_data[1], out _version);

            return _version;
        }

        /// <summary>
        /// Negative when a has the higher version, so sorting with this comparison puts higher
        /// versions first.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return GetFileVersion(b) - GetFileVersion(a);
        }

        /// <summary>
        /// Returns the raw bytes of the matching firmware file, or null after logging the version
        /// and the hardware string to look for.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            GetFirmware(verzio, out fi);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardwareString);
                return null;
            }

            byte[] firmwareData = File.ReadAllBytes(fi.FullName);

            return firmwareData;
        }

        /// <summary>
        /// Reads a text firmware file. The first and second text lines are hex strings for crc_dec
        /// and crc_enc, and the fourth and fifth hold szektorCount and blockSize. Everything from
        /// the sixth text line onward is loaded as hex records through HexFile and returned as a
        /// byte array. original_size keeps its zero default.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio, out byte[] crc_dec, out byte[] crc_enc, out int original_size, out uint szektorCount, out uint blockSize, IDExtendedPacket azn)
        {
            crc_dec = null;
            crc_enc = null;
            original_size = 0;
            szektorCount = 0;
            blockSize = 0;

            FileInfo fi;
            GetFirmware(verzio, out fi);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                return null;
            }

            string[] lines = File.ReadAllLines(fi.FullName);

            crc_dec = Packets.GetByteArrayFromHexText(lines[0]);
            crc_enc = Packets.GetByteArrayFromHexText(lines[1]);
            szektorCount = uint.Parse(lines[3]);
            blockSize = uint.Parse(lines[4]);

            string[] data = new string[lines.Length - 5];
            Array.Copy(lines, 5, data, 0, data.Length);

            HexFile hf = new HexFile();
            hf.Load(data);

            byte[] firmwareData = hf.ToArray();

            return firmwareData;
        }

        #endregion

        /// <summary>
        /// Copies address, serial number and record id from the database row. MaxErrorCount 3 is
        /// the amount a failed command's state is lowered by in _parancsElvegzoLogic.
        /// </summary>
        public RFIDReaderDevice(DBDevice device)
        {
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;

            MaxErrorCount = 3;

            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtKartyaCsoportTablaLogic = DateTime.Now;
            _dtKartyaTablaLogic = DateTime.Now;
            _dtIndexTablaLogic = DateTime.Now;

            _idExtendedPacket = new IDExtendedPacket();
            // _idPacket refers to the IDPacket inside the extended packet, so one ID query fills
            // both.
            _idPacket = _idExtendedPacket.IDPacket;
            _statusPacket = new RFIDReaderStatusPacket();
            IsConnected = true;
        }

        //indito kommunikacio
        public override void StartProcess()
        {
            // The repository needs _dm, so it is created here rather than in the constructor.
            _repoRFIDReaderNaplo = new RFIDReaderNaploRepository(new RepositoryInfo(_dm));
            // The result of the ID query is not checked; a reply without data leaves the serial
            // number as it was.
            _getIDExtended(_idExtendedPacket);
            // Re-taken after the query so it refers to the extended packet's current IDPacket.
            _idPacket = _idExtendedPacket.IDPacket;

            // A serial number of 0 skips the whole setup below, so _deviceInformation, _ap and the
            // settings stay unset.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                //napló
                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
            }
            else
            {
                Program.LogInformation(string.Format("{0} csatlakozott, gyári szám: {1}, név: {2}", NAME, GyariSzam, DBDevice.Nev));

                // Updates the stored device row from the identity reply.
                _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

                // The display snapshot starts at Verzio 2 and is wrapped in _dbpwd, which every
                // later AddDeviceInformation call sends.
                _deviceInformation = new DeviceInformation(DBDevice);
                _deviceInformation.Verzio = 2;
                _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

                //naploolvasas indulasi ertekek lekerdezese
                DBEszkozSeged eszkozSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
                // An Id of 0 means there is no helper row yet. The row is then created and seeded
                // with the last record number, file number and read index from the reader log
                // tables. The counters are incremented so they hold the next numbers to use.
                if (eszkozSeged.Id == 0)
                {
                    _repoRFIDReaderNaplo.RFIDReaderEszkozSegedLetrehozas(EszkozRekordId);

                    _rekordSorszam = (uint)_repoRFIDReaderNaplo.RFIDReaderUtolsoRekordSorszamLekerdezes(EszkozRekordId);
                    _fileSorszam = (uint)_repoRFIDReaderNaplo.RFIDReaderUtolsoFileSorszamLekerdezes(EszkozRekordId);
                    _lastReadIndex = (int)_repoRFIDReaderNaplo.RFIDReaderUtolsoOlvasasiIndexLekerdezes(EszkozRekordId);

                    _repoNaplo.EszkozUtolsoFileSorszamOlvasasiIndexFrissites(EszkozRekordId, _fileSorszam, _lastReadIndex);
                    _repoNaplo.EszkozUtolsoRekordSorszamFrissites(EszkozRekordId, _rekordSorszam);

                    _fileSorszam++;
                    _rekordSorszam++;
                }
                else
                {
                    // Existing helper row: the stored last numbers plus one become the next
                    // numbers, and the stored read index is the last file already read.
                    _rekordSorszam = (uint)eszkozSeged.RekordSorszam + 1;
                    _fileSorszam = (uint)eszkozSeged.FileSorszam + 1;
                    _lastReadIndex = (int)eszkozSeged.OlvasasiIndex;
                }

                // Connection record with the transport layer name as IP and the server's current
                // time.
                _dbCsatlakozas = new DBCsatlakozas()
                {
                    IP = _pd.LowLevelLayer.Name,
                    DTCsatlakozas = DateTimeServer.Instance.DTNow
                };
                _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
                _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;

                _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
                _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

                // Only BOOT_LOADER commands are acted on here. A successful update marks the
                // command done, drops the connection and returns, because the reader restarts.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                foreach (DBParancs p in _listCommands)
                {

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód: {0}", p.Kod));
                    if (p.Kod == Command.BOOT_LOADER)
                    {
                        if (BootLoader(p.Parameterek[0]))
                        {
                            _repoParancs.ParancsAllapot(p, (short)ParancsAllapot.VegrahajtasSikeres);
                            IsConnected = false;
                            return;
                        }
                    }
                }

                // If the stored read position differs from the reader's ReadIndex, the reader
                // wins. For example, with 40 stored and ReadIndex 45, _lastReadIndex becomes 44,
                // so the next read is 45.
                _getStatus(_statusPacket);

                if (_lastReadIndex != _statusPacket.ReadIndex)
                    _lastReadIndex = _statusPacket.ReadIndex - 1;

                #region read Index

                // _ap must exist before _setSzinkronizalatlanNaplokSzama and
                // _refreshStatusBasePacket, which both write into it.
                _ap = new RFIDReaderAllapotPacket(_statusPacket.StatusBasePacket);

                _deviceInformation.AllapotPacket = _ap;

                #endregion

                _setSzinkronizalatlanNaplokSzama();

                _refreshStatusBasePacket(_statusPacket.StatusBasePacket);

                // The "as" cast leaves _settingsPacket null if the repository returns another
                // parameter type.
                _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDReaderParameters;
                _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                // Reloaded so the first MainProcess pass runs every pending command, including
                // boot-loader commands that did not complete above.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

                _form.AddDeviceInformation(_dbpwd);
                _isDeviceInformationChanged = true;
            }
        }

        //fo kommunikacio
        public override void MainProcess()
        {
            try
            {
                // The loggers are reassigned on every pass before any communication.
                _pd.DeviceLogger = this.DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
                // Start time of this pass. _ciklusIdoRefreshLogic subtracts it at the end of the
                // same pass to get the cycle time.
                _tickcount = Environment.TickCount;

                // The order matters. Commands run before the settings sync. The status is polled
                // before the table steps, which compare against fresh versions. The log read uses
                // the polled WriteIndex. Clock and cycle time come last.
                _deviceInformationRefreshLogic();

                _eszkozFrisstioLogic();

                _parancsElvegzoLogic();

                _beallitasLogic();

                _statusRefreshLogic();

                _kartyaCsoportTablaLogic();

                _kartyaTablaLogic();

                _indexTablaLogic();

                _naploOlvasoLogic();

                _oraFrissitoLogic();

                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException e)
            {
                // A communication failure ends the connection through IsConnected. Other
                // exceptions are only logged and the next pass runs as usual.
                this.LogException(e, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
                IsConnected = false;
            }
            catch (Exception e)
            {
                this.LogException(e, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
            }

        }

        public override void EndProcess()
        {
            // Only set when StartProcess registered a connection.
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

                // The snapshot exists only after StartProcess finished, so the final push is
                // guarded by that flag.
                if (isStartProcessFinished)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        public override void DisposeDevice()
        {
            // Drops references to the packets and display objects held for this connection.
            _statusPacket = null;
            _idPacket = null;
            _deviceInformation = null;
            _ap = null;
            _dbCsatlakozas = null;
            _dbpwd = null;
            _settingsPacket = null;
        }

        /// <summary>
        /// Incoming packets are ignored here; all traffic is request and response through
        /// CallCommand.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(TalsaTix.Communications.ReceivedPacket rp)
        {
        }

        #region Scheduled Functions

        /// <summary>
        /// Writes the sent and received packet counters from the device row to the database.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Pushes the display snapshot at most once a second, and only when some step set
        /// _isDeviceInformationChanged.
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
        /// Runs only when IsDBDeviceRefreshed is set. It reloads the device row and disconnects if
        /// the row is gone or the serial number changed. Otherwise it updates the zone when one is
        /// found.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice d = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (d == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }

                if (d.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, d.GyariSzam));
                    IsConnected = false;
                    return;
                }

                DBZona z = _repoEszkoz.EszkozZonaLekerdezes(EszkozRekordId);

                if (z != null)
                    DBDevice.Zona = z;

                IsDBDeviceRefreshed = false;
            }
        }

        /// <summary>
        /// Reloads the command list when IsUjParancs is set, then executes each command. A success
        /// stores the success state and any reply text. A failure lowers the state by MaxErrorCount
        /// and deletes the command when its state was already below
        /// ConfigSettings.ParancsAllapotHatar. The list is cleared afterwards, so failed commands
        /// return only through a reload.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            foreach (DBParancs p in _listCommands)
            {
                try
                {
                    //napló
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód: {0}", p.Kod));

                    // The update result decides everything: false is turned into an exception so
                    // the failure branch handles it. True means the reader restarts, so the
                    // connection is dropped.
                    if (p.Kod == Command.BOOT_LOADER)
                    {
                        if (!BootLoader(p.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");

                        IsConnected = false;
                    }
                    else if (p.Kod == Command.GYARI_ALLAPOT) //Gyári alapértelmezett beállítások
                    {
                        // After a factory reset, a marker log file is stored and the connection
                        // dropped.
                        _gyariAllapot(p);

                        _insertJeloloNaploFile();

                        IsConnected = false;
                    }
                    else if (p.Kod == Command.RESET) //Reset
                    {
                        _reset(p);
                        IsConnected = false;
                    }
                    else if (p.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        //uin eszközön ujraindulás számláló resetelése
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        // The local copy is zeroed too so the form shows the reset value without
                        // reloading the row.
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (p.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA) //kuldott/fogadott csomagok szamanak nullazasa
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (p.Kod == Command.SET_DATETIME) //ora pontositas
                    {
                        // Passing the command lets CallCommand use it for this request.
                        _sendDateTime(p);
                    }
                    else if (p.Kod == Command.INICIALIZALAS) //inic parancs
                    {
                        // After initialisation, a marker file is stored and log reading restarts
                        // from the reader's new ReadIndex. Setting the clock deadline to MinValue
                        // makes _oraFrissitoLogic send the time later in this same pass.
                        _inic(p);

                        _insertJeloloNaploFile();

                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex -1;

                        _dtOraFrissitoLogic = DateTime.MinValue;
                    }
                    else if (p.Kod == Command.SET_SETTINGS_ALL) //Egyedi beallitasok (Parameters) mentese
                    {
                        // The settings are decoded from the command's parameter bytes and saved to
                        // the database. The new database version is fetched, and the settings are
                        // sent to the reader only when the reader's version differs.
                        RFIDReaderParameters rfidp = new RFIDReaderParameters();

                        rfidp.FromBytes(p.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, rfidp);

                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        if (_statusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(rfidp, p);
                        }
                    }
                    else //egyéb parancsok
                    {
                        // Codes below 0xFF are sent as the command byte itself. Larger codes are
                        // mapped to a byte for this device type by Command.GetCommand. The reply
                        // is not inspected, so only an exception counts as failure.
                        if (p.Kod < 0xFF)
                        {
                            BasePacketWithDataArray bd = new BasePacketWithDataArray();
                            bd.Adatok = new byte[0];

                            CallCommand(new BasePacketWithDataArray((byte)p.Kod, p.Parameterek), bd, Timeout, p);
                        }
                        else
                        {
                            byte c = Command.GetCommand(p.Kod, DBDevice.EszkozTipus.Id);

                            BasePacketWithDataArray bd = new BasePacketWithDataArray();
                            bd.Adatok = new byte[0];

                            CallCommand(new BasePacketWithDataArray(c, p.Parameterek), bd, Timeout, p);
                        }
                    }

                    // Reached only when no exception occurred, so BOOT_LOADER, factory reset and
                    // reset are also marked successful here.
                    _repoParancs.ParancsAllapot(p, (short)ParancsAllapot.VegrahajtasSikeres);

                    if (!string.IsNullOrEmpty(p.Valasz))
                        _repoParancs.ParancsValasz(p);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The comparison uses the state the command had before this failure is
                        // subtracted.
                        if ((short)p.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(p, (short)((short)p.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(p);
                        }
                        else
                            _repoParancs.ParancsAllapot(p, (short)((short)p.Allapot - MaxErrorCount));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

            // Clearing prevents the same commands from running again on the next pass.
            _listCommands.Clear();
        }

        /// <summary>
        /// Runs on every pass with no deadline, so each MainProcess call polls the reader once.
        /// </summary>
        private void _statusRefreshLogic()
        {
            _getStatus(_statusPacket);

            _refreshStatusBasePacket(_statusPacket.StatusBasePacket);

            _setSzinkronizalatlanNaplokSzama();
        }

        /// <summary>
        /// Every 5 seconds, checks for a new database settings version when IsUjBeallitas is set.
        /// When the reader reports ParamsVersion 0xFFFE, its settings are read into the database.
        /// Any other mismatch with the database version pushes the database settings to the reader.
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
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDReaderParameters;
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
        /// Reads at most one log file per pass, at the index after the last one read, and does
        /// nothing once that index equals the reader's WriteIndex. A damaged file or a header index
        /// mismatch raises PacketException. That moves the read position to the reader's ReadIndex
        /// and stores a damaged placeholder file. Any other exception is logged and rethrown to
        /// MainProcess.
        /// </summary>
        private void _naploOlvasoLogic()
        {
            ushort nextReadIndex = _lastReadIndexPlus();

            try
            {
                if (nextReadIndex != _statusPacket.WriteIndex)
                {
                    LogReadResponse lr = _getLogFile(nextReadIndex);

                    if (lr.LogFile.Serult == 1)
                        throw new PacketException("A WriteIndex == 0xFF -el");

                    // The header must carry the index that was requested, or the reply is treated
                    // as damaged.
                    if (lr.LogFile.LogFileHeader.WriteIndex != nextReadIndex)
                        throw new PacketException("A headerben szereplő write index nem egyezik a read index-el");

                    _naploAction(lr.LogFile);

                    // The read position advances only after _naploAction has committed the file.
                    _incLastReadIndex();
                }
            }
            catch (PacketException e)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.SOS, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", nextReadIndex));
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", e.ToString()));
                // After this, the next read starts one past the ReadIndex from the last status
                // poll.
                _lastReadIndex = _statusPacket.ReadIndex;

                LogFile lf = new LogFile();
                lf.Serult = 1;
                // The placeholder takes the next file number so numbering stays continuous.
                lf.Sorszam = _fileSorszam++;
                lf.LogFileHeader.WriteIndex = nextReadIndex;
                lf.LogFileHeader.DateTime = new MicroDateTime(DateTime.Now);
                lf.LogFileHeader.DTDatumIdo = DateTime.Now;

                try
                {
                    _repoRFIDReaderNaplo.RFIDReaderInsertNaploFile(EszkozRekordId, lf);
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! ReadIndex: {0}", _statusPacket.ReadIndex));
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! ReadIndex: {0}", _statusPacket.ReadIndex));

                throw ex;
            }
        }

        /// <summary>
        /// Stores a marker file with Serult 255 and a marker record with LogTipus 0xFF, both at
        /// read index -1. This uses up one file number and one record number. It also writes the
        /// new last file number and read index -1 to the helper row.
        /// </summary>
        private void _insertJeloloNaploFile()
        {
            LogFile lf = new LogFile();
            lf.Serult = 255;
            lf.Sorszam = _fileSorszam++;
            lf.LogFileHeader.DateTime = new MicroDateTime(DateTime.Now);
            lf.LogFileHeader.DTDatumIdo = DateTime.Now;

            _repoRFIDReaderNaplo.RFIDReaderInsertJeloloNaploFile(EszkozRekordId, lf, -1);
            _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, lf.Sorszam);
            _repoNaplo.EszkozUtolsoOlvasasiIndexFrissites(EszkozRekordId, -1);

            BaseLogPacket bl = new BaseLogPacket();
            bl.LogTipus = 0xFF;
            bl.DTDatumIdo = DateTime.Now;
            bl.LogIndex = _rekordSorszam++;

            _repoRFIDReaderNaplo.RFIDReaderInsertJeloloNaploRekord(EszkozRekordId, bl, lf, -1);
        }

        /// <summary>
        /// Advances the read position with wraparound. For example, with MaxNaploIndex 1000, 999
        /// becomes 0.
        /// </summary>
        private void _incLastReadIndex()
        {
            if (_lastReadIndex == _idExtendedPacket.MaxNaploIndex - 1)
                _lastReadIndex = 0;
            else
                _lastReadIndex++;
        }

        /// <summary>
        /// Same wraparound as _incLastReadIndex without changing the field. For example, 999 gives
        /// 0 and 41 gives 42.
        /// </summary>
        private ushort _lastReadIndexPlus()
        {
            if (_lastReadIndex == _idExtendedPacket.MaxNaploIndex - 1)
                return 0;
            else
                return (ushort)(_lastReadIndex + 1);
        }

        /// <summary>
        /// Sends the server's local time once an hour, and immediately when the deadline is set to
        /// MinValue.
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
        /// Cycle time is the milliseconds since this pass began, cast to ushort, so values above
        /// 65535 wrap. It is refreshed every 5 seconds.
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
        /// Every 30 seconds, compares the database card-group version with the reader's. If the
        /// reader is behind, the rows changed since its version are sent and the local status copy
        /// takes the database version on success. A reader ahead of the database is only logged.
        /// </summary>
        private void _kartyaCsoportTablaLogic()
        {
            if (_dtKartyaCsoportTablaLogic < DateTime.Now)
            {
                uint kartyaCsoportVerzio = _pd.TablaVerzio.KartyaCsoportVerzioEszkoz;

                if (kartyaCsoportVerzio > _statusPacket.KartyaCsoportTablaVerzio)
                {
                    // _sendKartyaCsoportok returns false when no rows are found, so the version is
                    // then left unchanged.
                    if (_sendKartyaCsoportok(_statusPacket.KartyaCsoportTablaVerzio))
                        _statusPacket.KartyaCsoportTablaVerzio = kartyaCsoportVerzio;
                    else
                        _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(60);
                }
                else if (_statusPacket.KartyaCsoportTablaVerzio > kartyaCsoportVerzio)
                {
                    string errorMessage = string.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaCsoportVerzio, _statusPacket.KartyaCsoportTablaVerzio);
                    this.LogException(new MyException(errorMessage), "_kartyaCsoportTablaLogic", "");
                }

                _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(30);
            }
        }

        /// <summary>
        /// Every 5 seconds, sends card rows changed since the reader's version when the reader is
        /// behind. ujVerzio is the highest version among acknowledged slices, so even a partial
        /// send advances the local copy. A reader ahead of the database is only logged.
        /// </summary>
        private void _kartyaTablaLogic()
        {
            if (_dtKartyaTablaLogic < DateTime.Now)
            {
                uint kartyaVerzio = _pd.TablaVerzio.KartyaVerzioEszkoz;

                if (kartyaVerzio > _statusPacket.KartyaTablaVerzio)
                {
                    //KartyaTablaVerzio frissitese a kuldes soran: sendKartyak metodus
                    uint ujVerzio = _statusPacket.KartyaTablaVerzio;

                    if (_sendKartyak(_statusPacket.KartyaTablaVerzio, out ujVerzio))
                    {
                        _statusPacket.KartyaTablaVerzio = ujVerzio;
                    }
                    else
                    {
                        _statusPacket.KartyaTablaVerzio = ujVerzio;
                        _dtKartyaTablaLogic = DateTime.Now.AddSeconds(60);
                    }
                }
                else if (_statusPacket.KartyaTablaVerzio > kartyaVerzio)
                {
                    string errorMessage = string.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaVerzio, _statusPacket.KartyaTablaVerzio);
                    this.LogException(new MyException(errorMessage), "_kartyaTablaLogic", "");
                }

                _dtKartyaTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Any difference in index table version, either way, resends the whole index table stamped
        /// with the database version.
        /// </summary>
        private void _indexTablaLogic()
        {
            if (_dtIndexTablaLogic < DateTime.Now)
            {
                uint kartyaIndexVerzio = _pd.TablaVerzio.KartyaIndexVerzioEszkoz;

                if (kartyaIndexVerzio != _statusPacket.KartyaIndexTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information, string.Format("Index tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaIndexVerzio, _statusPacket.KartyaIndexTablaVerzio));

                    if (_sendIndexTabla(kartyaIndexVerzio))
                        _statusPacket.KartyaIndexTablaVerzio = kartyaIndexVerzio;
                    else
                        _dtIndexTablaLogic = DateTime.Now.AddSeconds(60);
                }

                _dtIndexTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// A reader behind the database gets the changes since its version. A reader ahead gets the
        /// full table from version 0. Either way the local version is set to the database one.
        /// </summary>
        private void _bentlevoTablaLogic()
        {
            uint bentlevoVerzio = _pd.TablaVerzio.BentlevoVerzioEszkoz;

            if (bentlevoVerzio > _statusPacket.BentlevoTablaVerzio)
            {
                _sendBentlevok(_statusPacket.BentlevoTablaVerzio);
                _statusPacket.BentlevoTablaVerzio = bentlevoVerzio;
            }
            else if (_statusPacket.BentlevoTablaVerzio > bentlevoVerzio)
            {
                _sendBentlevok(0);
                _statusPacket.BentlevoTablaVerzio = bentlevoVerzio;
            }
        }

        /// <summary>
        /// Stores one log file in a single transaction. It writes the file row and the new last
        /// file number and read index. When the file is undamaged, it writes each record with
        /// consecutive numbers and registers entry, exit and passage events. Counters advance only
        /// after every write has succeeded. On an exception the transaction is rolled back and the
        /// exception is rethrown.
        /// </summary>
        private void _naploAction(LogFile logFile)
        {
            uint defRekordSorszam = _rekordSorszam;
            uint transactionId = 0;
            try
            {
                _dm.BeginTransaction(true);

                logFile.Sorszam = _fileSorszam;
                _repoRFIDReaderNaplo.RFIDReaderInsertNaploFile(EszkozRekordId, logFile);
                _repoNaplo.EszkozUtolsoFileSorszamOlvasasiIndexFrissites(EszkozRekordId, logFile.Sorszam, logFile.LogFileHeader.WriteIndex);

                if (logFile.Serult == 0)
                {
                    foreach (BaseLogPacket b in logFile.BaseLogArray)
                    {
                        // Records are numbered from the current counter. For example, with
                        // _rekordSorszam 100 and three records, they get 100, 101 and 102. The
                        // database then stores 102 as the last number and the counter becomes 103.
                        b.LogIndex = defRekordSorszam++;
                        // Every record is inserted before its type is checked, so types with no
                        // further action are still stored.
                        transactionId = _repoRFIDReaderNaplo.RFIDReaderInsertNaploRekord(EszkozRekordId, b, logFile);

                        // Restart records increase the displayed restart count.
                        if (b.LogTipus == (int)LogType.Ujraindulas)
                        {
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                        }
                        else if (b.LogTipus == (int)LogType.GyariAllapot)
                        {
                            continue;
                        }
                        else if (b.LogTipus == (int)LogType.Idszinkronizalas)
                        {
                            continue;
                        }
                        else if (b.LogTipus == (int)LogType.BelepesHiba)
                        {
                            //tranzakcioEsemény rögzítése
                            DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                            // The record's ILog is read as a status base packet carrying the card
                            // id and entry identifier. An entry event is registered for the card's
                            // guest in this device's zone. When the identifier equals
                            // BelepesiAzonosito.KARTYA, the card id is used in its place.
                            RFIDReaderStatusBasePacket lr = b.ILog as RFIDReaderStatusBasePacket;
                            te.BelepesiAzonosito = lr.BelepesiAzonosito;
                            te.Kartya.Id = lr.KartyaId;
                            te.Kartya.Vendeg.Id = _repoVendeg.VendegIdLekerdezesKartyahoz(te.Kartya);
                            te.Eszkoz.Id = DBDevice.Id;
                            te.Zona.Id = DBDevice.Zona.Id;
                            te.Tipus = (int)TranzakcioEsemenyTipusEnum.Belepes;
                            te.NaploRekordId = b.NaploLogFileRekordId;
                            te.DatumIdo = b.DTDatumIdo;

                            uint azonosito = lr.BelepesiAzonosito;

                            if (azonosito == (uint)BelepesiAzonosito.KARTYA)
                            {
                                azonosito = lr.KartyaId;
                                te.BelepesiAzonosito = lr.KartyaId;
                            }

                            _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);
                            //bentlévő regisztrálása
                            _repoBentlevo.VendegBelepes(lr.KartyaId, azonosito, DBDevice.Zona, b.DTDatumIdo);
                        }
                        else if (b.LogTipus == (int)LogType.KilepesHiba)
                        {
                            //tranzakcioEsemeny rögzítése
                            DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                            // Same as the entry case with event type Kilepes and VendegKilepes.
                            RFIDReaderStatusBasePacket lr = b.ILog as RFIDReaderStatusBasePacket;
                            te.BelepesiAzonosito = lr.BelepesiAzonosito;
                            te.Kartya.Id = lr.KartyaId;
                            te.Kartya.Vendeg.Id = _repoVendeg.VendegIdLekerdezesKartyahoz(te.Kartya);
                            te.Eszkoz.Id = DBDevice.Id;
                            te.Zona.Id = DBDevice.Zona.Id;
                            te.Tipus = (int)TranzakcioEsemenyTipusEnum.Kilepes;
                            te.NaploRekordId = b.NaploLogFileRekordId;
                            te.DatumIdo = b.DTDatumIdo;



                            uint azonosito = lr.BelepesiAzonosito;

                            if (azonosito == (uint)BelepesiAzonosito.KARTYA)
                            {
                                azonosito = lr.KartyaId;
                                te.BelepesiAzonosito = lr.KartyaId;
                            }

                            _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);
                            //bentlévő vendég eltávolítása
                            _repoBentlevo.VendegKilepes(lr.KartyaId, azonosito, DBDevice.Zona, b.DTDatumIdo);
                        }
                        else if (b.LogTipus == (int)LogType.SebessegHiba)
                        {
                            // Same pattern with event type Athaladas and VendegAthaladas.
                            DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                            RFIDReaderStatusBasePacket lr = b.ILog as RFIDReaderStatusBasePacket;
                            te.BelepesiAzonosito = lr.BelepesiAzonosito;
                            te.Kartya.Id = lr.KartyaId;
                            te.Kartya.Vendeg.Id = _repoVendeg.VendegIdLekerdezesKartyahoz(te.Kartya);
                            te.Eszkoz.Id = DBDevice.Id;
                            te.Zona.Id = DBDevice.Zona.Id;
                            te.Tipus = (int)TranzakcioEsemenyTipusEnum.Athaladas;
                            te.NaploRekordId = b.NaploLogFileRekordId;
                            te.DatumIdo = b.DTDatumIdo;

                            uint azonosito = lr.BelepesiAzonosito;

                            if (azonosito == (uint)BelepesiAzonosito.KARTYA)
                            {
                                azonosito = lr.KartyaId;
                                te.BelepesiAzonosito = lr.KartyaId;
                            }

                            _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                            _repoBentlevo.VendegAthaladas(lr.KartyaId, azonosito, DBDevice.Zona, b.DTDatumIdo);
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }

                // Only files with records move the stored last record number.
                if (logFile.BaseLogArray.Length != 0)
                {
                    _repoNaplo.EszkozUtolsoRekordSorszamFrissites(EszkozRekordId, defRekordSorszam - 1);
                }

                _fileSorszam++;
                _rekordSorszam = defRekordSorszam;

                _dm.Commit();
            }
            catch (Exception e)
            {
                _dm.Rollback();
                this.LogException(e, "_naploAction", "Hiba a log értelmezésekor!");
                throw e;
            }
        }

        #endregion

        #region Parameters


        /// <summary>
        /// Reads the reader's settings into _settingsPacket in place and saves them to the
        /// database. It then writes the resulting database version to the reader and to the local
        /// status copy, so both versions agree afterwards.
        /// </summary>
        void _getSettingsAll()
        {
            _getSettings(_settingsPacket);

            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            _setSettingsVersion(_beallitasVerzio);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Stamps the settings with the database version before sending. The local status copy
        /// takes that version whatever the send returns.
        /// </summary>
        void _setSettingsAll(RFIDReaderParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;

            _setSettings(_settingsPacket, parancs);
            _statusPacket.ParamsVersion = _beallitasVerzio;
        }
        #endregion

        #region General Help

        /// <summary>
        /// Counts unread files in the circular buffer. For example, with MaxNaploIndex 1000, next
        /// read 990 and WriteIndex 5, the count is 5 + (1000 - 990) = 15, which covers 990..999 and
        /// 0..4. Equal indexes mean nothing is unread.
        /// </summary>
        void _setSzinkronizalatlanNaplokSzama()
        {
            ushort nextReadIndex = _lastReadIndexPlus();
            if (_statusPacket.WriteIndex > nextReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex - nextReadIndex);
            else if (_statusPacket.WriteIndex < nextReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex + (_idExtendedPacket.MaxNaploIndex - nextReadIndex));
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;

            _ap.ReadIndex = nextReadIndex;
            _ap.WriteIndex = _statusPacket.WriteIndex;
        }

        /// <summary>
        /// Stores the new status in the status packet and in the display snapshot, stamps the
        /// current time and flags the snapshot for the next refresh.
        /// </summary>
        void _refreshStatusBasePacket(RFIDReaderStatusBasePacket sbp)
        {
            _statusPacket.StatusBasePacket = sbp;

            _deviceInformation.AllapotPacket.StatusBasePacket = sbp;
            _ap.DTDatumIdo = DateTime.Now;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            _isDeviceInformationChanged = true;
        }
        #endregion

        #region SendData

        /// <summary>
        /// Sends card-group rows changed since kartyaCsoportVerzio, 17 per packet with command
        /// 0x64. For example, 40 rows go as 17, 17 and 6. A reply whose first byte is 0 is retried
        /// up to three times with 100 ms pauses. It returns false on an empty result or a third
        /// rejection. Exceptions are logged and rethrown.
        /// </summary>
        private bool _sendKartyaCsoportok(uint kartyaCsoportVerzio)
        {
            try
            {
                DataTable t = _repoKartyaCsoport.KartyaCsoportTablaLekerdezes(kartyaCsoportVerzio);


                int darabSzam = t.Rows.Count;
                int tableSize = _repoKartyaCsoport.KartyaCsoportTablaMeretLekerdezes();
                int packetSize = 17;
                int dataIndex = 0;

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya csoport tábla mérete: {0}, leküldendő kártya csoportok száma: {1} ", tableSize, darabSzam);

                if (darabSzam == 0)
                    return false;

                int i;
                int size;

                PacketKartyaCsoportTabla kartyaCsoportTabla = new PacketKartyaCsoportTabla();
                BasePacketWithData request = new BasePacketWithData(0x64, DeviceAddress, kartyaCsoportTabla);
                BasePacketWithDataArray ack = new BasePacketWithDataArray();

                while (darabSzam > 0)
                {
                    kartyaCsoportTabla = new PacketKartyaCsoportTabla();
                    kartyaCsoportTabla.TableSize = (ushort)tableSize;

                    size = darabSzam;

                    if (size > packetSize)
                        size = packetSize;

                    for (i = 0; i < size; i++)
                    {
                        kartyaCsoportTabla.AddKartyaCsoport(t.Rows[dataIndex++]);
                    }

                    request.Data = kartyaCsoportTabla;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya csoportok küldése.");


                    int ki = 0;
                    int kimax = 3;

                    while (ki < kimax)
                    {
                        CallCommand(request, ack, Timeout);

                        if (ack.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt a kártya csoport tábla küldésekor!");
                            ki++;
                            //várakozás
                            System.Threading.Thread.Sleep(100);

                            if (ki == kimax)
                                return false;
                        }
                        else
                        {
                            break;
                        }
                    }

                    darabSzam -= size;
                }

                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "SendKartyaCsoportok", "Hiba a kártya csoportok küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Sends this device's card rows changed since kartyaVerzio, 18 per packet with command
        /// 0x62. For example, 40 rows go as 18, 18 and 4. Each slice gets up to three tries, and
        /// ujVerzio keeps the highest version among acknowledged slices, so it is also meaningful
        /// on false.
        /// </summary>
        private bool _sendKartyak(uint kartyaVerzio, out uint ujVerzio)
        {
            ujVerzio = kartyaVerzio;

            try
            {
                DataTable t = _repoKartya.KartyaTablaLekerdezesEszkozhoz(EszkozRekordId, kartyaVerzio);

                int darabSzam = t.Rows.Count;
                int tableSize = _repoKartya.KartyaTablaMeretLekerdezes();
                int packetSize = 18;
                int dataIndex = 0;
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya tábla mérete: {0}, leküldendő kártyák száma: {1} ", tableSize, darabSzam);

                int i;
                int size;

                PacketKartyaTabla kartyaTabla = new PacketKartyaTabla();
                BasePacketWithData request = new BasePacketWithData(0x62, DeviceAddress, kartyaTabla);
                BasePacketWithDataArray ack = new BasePacketWithDataArray();


                int szelet = 0;

                while (darabSzam > 0)
                {
                    kartyaTabla = new PacketKartyaTabla();
                    kartyaTabla.TableSize = (ushort)tableSize;

                    size = darabSzam;

                    if (size > packetSize)
                        size = packetSize;

                    for (i = 0; i < size; i++)
                    {
                        kartyaTabla.AddCard(t.Rows[dataIndex++]);
                    }

                    request.Data = kartyaTabla;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya tábla küldése. Szelet: {0}", szelet++);


                    int ki = 0;
                    int kimax = 3;

                    while (ki < kimax)
                    {
                        CallCommand(request, ack, Timeout);

                        if (ack.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt a kártya tábla küldésekor!");
                            ki++;
                            //várakozás
                            System.Threading.Thread.Sleep(100);

                            if (ki == kimax)
                                return false;
                        }
                        else
                        {
                            uint r = kartyaTabla.GetMaxVerzio();
                            if (r > ujVerzio)
                                ujVerzio = r;

                            break;
                        }
                    }

                    darabSzam -= size;
                }

                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "SendKartyak", "Hiba a kártyák küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Sends the whole index table, 110 rows per packet with command 0x66. Each packet carries
        /// the version, the total row count and its starting offset. For example, 250 rows go at
        /// offsets 0, 110 and 220 with 110, 110 and 30 rows. A rejected packet is resent up to
        /// twice more before the method returns false.
        /// </summary>
        private bool _sendIndexTabla(uint indexTableVerzio)
        {
            try
            {
                DataTable t = _repoKartya.KartyaIndexTabla();

                int darabSzam = t.Rows.Count;
                int packetSize = 110;
                int dataIndex = 0;
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya index tábla mérete: {0} ", darabSzam);

                int i;
                int size;

                PacketIndexTabla indexTabla = new PacketIndexTabla();
                BasePacketWithData request = new BasePacketWithData(0x66, DeviceAddress, indexTabla);
                BasePacketWithDataArray ack = new BasePacketWithDataArray();

                while (darabSzam > 0)
                {
                    indexTabla = new PacketIndexTabla();

                    indexTabla.Verzio = indexTableVerzio;
                    indexTabla.TableSize = (ushort)t.Rows.Count;
                    indexTabla.Index = (ushort)dataIndex;

                    size = darabSzam;

                    if (size > packetSize)
                        size = packetSize;

                    for (i = 0; i < size; i++)
                    {
                        indexTabla.AddIndex(t.Rows[dataIndex++]);
                    }

                    request.Data = indexTabla;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Index Tábla kuldese.");

                    CallCommand(request, ack, Timeout);

                    int ki = 0;
                    int kimax = 3;

                    while (ki < kimax)
                    {
                        if (ack.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt az Index tábla küldésekor!");
                            ki++;
                            //várakozás
                            System.Threading.Thread.Sleep(100);

                            if (ki == kimax)
                                return false;

                            CallCommand(request, ack, Timeout);
                        }
                        else
                        {
                            break;
                        }
                    }

                    darabSzam -= size;
                }

                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_sendIndexTabla", "Hiba az index tábla küldésekor");
                throw ex;
            }
        }

        /// <summary>
        /// Sends the rows changed since bentlevoVerzio, 14 per packet with command 0x60. A
        /// rejection is only logged, with no retry, and the next slice follows.
        /// </summary>
        private void _sendBentlevok(uint bentlevoVerzio)
        {
            try
            {
                DataTable t = _repoBentlevo.BentlevoTablaLekerdezes(bentlevoVerzio);

                int darabSzam = t.Rows.Count;
                int tableSize = _repoBentlevo.BentlevokTablaMeret();
                int packetSize = 14;
                int dataIndex = 0;

                int i;
                int size;

                PacketBentlevoTabla bentlevoTabla = new PacketBentlevoTabla();
                BasePacketWithData request = new BasePacketWithData(0x60, DeviceAddress, bentlevoTabla);
                BasePacketWithDataArray ack = new BasePacketWithDataArray();


                while (darabSzam > 0)
                {
                    bentlevoTabla = new PacketBentlevoTabla();
                    bentlevoTabla.TableSize = (ushort)tableSize;

                    size = darabSzam;

                    if (size > packetSize)
                        size = packetSize;

                    for (i = 0; i < size; i++)
                    {
                        bentlevoTabla.AddVendeg(t.Rows[dataIndex++]);
                    }

                    request.Data = bentlevoTabla;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Bentlévő adatok küldése.");

                    CallCommand(request, ack, Timeout);

                    if (ack.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt a bentlévő tábla küldésekor!");
                    }

                    darabSzam -= size;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "SendBentlevok", "Hiba a bentlevők küldésekor");
                throw ex;
            }
        }

        #endregion

        #region ComunicationFunctions

        /// <summary>
        /// The read index is sent as two bytes in BitConverter order. The response is returned as
        /// filled in, and the caller checks its header.
        /// </summary>
        private LogReadResponse _getLogFile(ushort readIndex)
        {
            DeviceLogger.AddLog(string.Format("DeviceID:{0}", GyariSzam), LogLevel.Information, string.Format("Naplo logfile lekerdezese. readIndex: {0}", readIndex));
            LogReadResponse logReadResponse = new LogReadResponse();
            BasePacketWithData bpwd = new BasePacketWithData(logReadResponse);
            CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), bpwd, Timeout);

            return logReadResponse;
        }

        /// <summary>
        /// Fills settingsPacket in place from the reader's reply.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}; ", GyariSzam), LogLevel.Debug, string.Format("Eszkoz beallitasok lekerdezese."));
            BasePacket bp = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData bpwd = new BasePacketWithData(settingsPacket);

            return CallCommand(bp, bpwd, Timeout);
        }

        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Eszkoz beallitasok kuldese.");
            BasePacketWithData pwd = new BasePacketWithData(settings);
            pwd.Address = DeviceAddress;
            pwd.Command = Command.SET_SETTINGS_ALL;
            BasePacket bp = new BasePacket();

            return CallCommand(pwd, bp, Timeout, parancs);
        }

        /// <summary>
        /// Payload is a 0 byte followed by the version in BitConverter order. For example, 0x0102
        /// gives {0x00, 0x02, 0x01} on a little-endian machine.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}; ", GyariSzam), LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            byte[] data = new byte[3];
            data[0] = 0;
            byte[] tmp = BitConverter.GetBytes(verzio);
            data[1] = tmp[0];
            data[2] = tmp[1];

            BasePacketWithDataArray pw2s = new BasePacketWithDataArray(Command.SET_SETTING, data);

            CallCommand(pw2s, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Sends the server's local DateTime.Now, not the DateTimeServer time used for connection
        /// records.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver m = new PacketOraPontositoSzerver(DateTime.Now);

            BasePacketWithData request = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, m);

            CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        private bool _getID(IDPacket idPacket)
        {
            DeviceLogger.AddLog(string.Format("DeviceID:{0}", GyariSzam), LogLevel.Information, string.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData pwd = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(Command.ID), pwd, Timeout);
        }

        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(string.Format("DeviceID:{0}", GyariSzam), LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData pwd = new BasePacketWithData(idExtendedPacket);
            // The extended identity uses the same ID command with one payload byte, 0x45.
            return CallCommand(new BasePacketWithDataArray(Command.ID, new byte[] { 0x45 }), pwd, Timeout);
        }

        private bool _getStatus(RFIDReaderStatusPacket statusPacket)
        {
            BasePacketWithData pwd = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacket(Command.STATUS), pwd, Timeout);
        }

        private void _inic(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Inicializálás parancs.");
            PacketInic m = new PacketInic();

            BasePacketWithData request = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, m);

            // Initialisation gets 12 seconds more than the normal timeout.
            CallCommand(request, new BasePacket(), Timeout + 12000, parancs);
        }

        private void _reset(DBParancs parancs)
        {
            // The command's database id travels in the reset packet.
            BasePacketWithData pwd = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket bp = new BasePacket();

            CallCommand(pwd, bp, Timeout, parancs);
        }

        private bool _gyariAllapot(DBParancs parancs)
        {
            PacketGyariAllapot pga = new PacketGyariAllapot(parancs.Id);
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Eszkoz gyári állapotba állítása. RecrodId: {0}", pga.RecordId));
            BasePacket bp = new BasePacket();

            // A factory reset gets 15 seconds more than the normal timeout, and the command's id
            // is carried as the packet's RecordId.
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, pga), bp, Timeout + 15000, parancs);
        }
        #endregion
    }
}
