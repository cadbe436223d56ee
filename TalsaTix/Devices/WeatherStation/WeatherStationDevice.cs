/*
 * Drives one weather station session over its packet link and mirrors the station into the
 * database and the display. Log files are fetched by index while _olvasasiFileSorszam is below the
 * device's WriteFileIndex, and are stored in three per-device tables. The newest stored file time,
 * kept in _dtUtolsoNaploFile, then bounds the 10-minute, hourly, daily and monthly derived-data
 * jobs. Settings flow in both directions by comparing the device's ParamsVersion with the version
 * stored in the database. Display changes are batched through _isDeviceInformationChanged and
 * pushed with a raised _deviceInformation.Verzio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Data;
using Babilon.Szerver;
using TalsaTix.Config;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using TalsaTix.Log;
using TalsaTix.Xml;

namespace TalsaTix.Devices.WeatherStation
{
    /// <summary>
    /// Server-side handler for one connected weather station. StartProcess identifies the station
    /// and prepares its state. MainProcess is then called repeatedly and runs every timed job once
    /// per pass. EndProcess saves the final state when the connection ends.
    /// </summary>
    public class WeatherStationDevice : global::TalsaTix.Devices.Device, IDevice
    {
        /// <summary>
        /// The table names are built from the device record id in the constructor.
        /// _createRekordSqlWithFileId sends measurement records (type 0x82) to the
        /// _naploTablaNevMeres table, status records to _naploTablaNev, and every other stored type
        /// to _naploTablaNevSpec.
        /// </summary>
        private String _naploTablaNev;
        private String _naploTablaNevSpec;
        private String _naploTablaNevMeres;
        /// <summary>
        /// Index of the next log file after the last one stored. StartProcess seeds it from the
        /// database, and it is passed to the factory-state and init commands. It follows
        /// _olvasasiFileSorszam after each stored file or placeholder, but not after the read index
        /// jumps forward past lost files.
        /// </summary>
        private UInt32 _adatbazisFileSorszam;
        /// <summary>
        /// Index of the next log file to request. Reading goes on while it is below the cached
        /// WriteFileIndex.
        /// </summary>
        private UInt32 _olvasasiFileSorszam;
        /// <summary>
        /// Settings version held in the database. _beallitasLogic sends the stored settings
        /// whenever the device reports a different ParamsVersion.
        /// </summary>
        private UInt16 _beallitasVerzio;
        /// <summary>
        /// Starts empty. StartProcess copies IsGenerated from the database list for the types this
        /// list contains, and EndProcess puts the list back onto DBDevice before the XML is saved.
        /// </summary>
        private HibaItemList _hibaItemList;
        /// <summary>
        /// Each _dt...Logic field holds the next time its job may run. A job runs when the field is
        /// earlier than DateTime.Now, and the job then moves the field forward. The derived-data
        /// timers are not set by the constructor, so they start at DateTime.MinValue and run on the
        /// first pass.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtSzarmaztatottAdatGeneralasLogic;
        private DateTime _dtSzarmaztatottAdatKeszitesOraiLogic;
        private DateTime _dtSzarmaztatottAdatKeszitesNapiLogic;
        private DateTime _dtSzarmaztatottAdatKeszitesHaviLogic;
        private DateTime _dtSzarmaztatottAdatKeszites10PercLogic;
        /// <summary>
        /// Time of the newest stored log file. It is only raised, never lowered, after StartProcess
        /// seeds it. The derived-data jobs use it as their upper bound, and DateTime.MinValue makes
        /// those jobs back off.
        /// </summary>
        private DateTime _dtUtolsoNaploFile;

        /// <summary>
        /// Filled by the extended ID reply in StartProcess. Its MaxNaploIndex and
        /// ParancsTablaRekordId are used later in the session.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        /// <summary>
        /// Cached device status. Its StatusPacket.WriteFileIndex and ParamsVersion are read by the
        /// log reader and the settings logic. Between status polls they are also updated locally,
        /// from async notices, read replies and settings sends.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;
        /// <summary>
        /// Cached settings packet. _setSettingsAll sends it, and _getSettingsAll fills it from the
        /// device.
        /// </summary>
        private WeatherStationParameters _settingsPacket;
        private ParametersPC _settingsPacketPC;

        /// <summary>
        /// Display object pushed with _form.AddDeviceInformation(_dbpwd). Each push in this class
        /// first raises Verzio by one.
        /// </summary>
        public DeviceInformation _deviceInformation;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// Status packet shown on the display and saved to the device record. Its timestamp decides
        /// whether a newer logged status may replace it.
        /// </summary>
        public WeatherStationAllapotPacket _ap;
        /// <summary>
        /// Commands fetched for this device. _parancsElvegzoLogic runs each of them once and then
        /// clears the list.
        /// </summary>
        private List<DBParancs> _listCommands;
        /// <summary>
        /// Set when the device sends ASYNC_PARAMETER_VERZIO. The next pass acknowledges it and sets
        /// it back to null.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        private DateTime _dtStatusLogic;

        /// <summary>
        /// Newest status record known for the device. StartProcess seeds it from the live status
        /// with the current time. It is replaced only by a logged record whose ILog is a
        /// WeatherStationFullStatusPacket and whose timestamp is later.
        /// </summary>
        private BaseLogPacket _utolsoNaploStatus;

        /// <summary>
        /// Periods in seconds, taken from the PC settings. A value of 0 turns the matching job off.
        /// </summary>
        private UInt32 _datumIdoPontositasPeriodusIdo;
        private UInt32 _pingLogicPeriodusIdo;
        private UInt32 _statuszLekerdezesPeriodusIdo;
        private Double _gpsSzelesseg;
        private Double _gpsHosszusag;

        /// <summary>
        /// Last values written to the ESZKOZ_HIBA and ESZKOZ_SZENZOR_HIBA PC settings. A new value
        /// is written only when it differs from the cached one.
        /// </summary>
        private Int64 _eszkozHibaPC;
        private Int64 _eszkozSzenzorHibaPC;

        /// <summary>
        /// Names of the PC settings that hold the device error byte and the sensor error bitmask.
        /// </summary>
        public const string ESZKOZ_HIBA = "ESZKOZ_HIBA";
        public const string ESZKOZ_SZENZOR_HIBA = "ESZKOZ_SZENZOR_HIBA";

        /// <summary>
        /// Read once from configuration when the type is initialised. It is also written into the
        /// resume file, so a changed size makes a pending resume start over.
        /// </summary>
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;
        private static String FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

        private WeatherStationNaploRepository _repoWeatherStationNaplo;
        /// <summary>
        /// Static, so one lock is shared by every WeatherStationDevice instance.
        /// </summary>
        private static object lockSzarmaztatottAdatRegisztracio = new object();

        /// <summary>
        /// Downloads firmware of the given version to the device packet by packet. It returns true
        /// only when every packet was written and the boot command was sent. The download is
        /// flashed even when the versions already match; that case is only logged.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                // Every early return passes this false value back. It becomes true only after the
                // boot command has been sent.
                bool retVal = false;

                if (_idPacket.SzoftverVerzio == verzio) 
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                else 
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);

                // Null when no firmware file of this version exists for the device type. The
                // download then stops before any command is sent.
                byte[] arrayToWrite = GetFirmwareData(verzio);
                if (arrayToWrite == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return retVal;
                }

                // The first bytes of the image are compared with the ASCII bytes of the marker,
                // one position at a time. A mismatch at any position ends the check.
                byte[] hexEncUnlockBytes = Packets.GetBytesFromString("HEXENC");
                bool hexEncUnlock = true;
                for (int i = 0; i < hexEncUnlockBytes.Length; i++)
                {
                    if (arrayToWrite[i] != hexEncUnlockBytes[i])
                    {
                        hexEncUnlock = false;
                        break;
                    }
                }

                if (hexEncUnlock)
                {
                    // When the firmware begins with the HEXENC marker, its first 16 bytes are a
                    // header and are removed before flashing. The marker check assumes the array
                    // is at least as long as the marker.
                    byte[] tmp = new byte[arrayToWrite.Length - 16];
                    Buffer.BlockCopy(arrayToWrite, 16, tmp, 0, tmp.Length);
                    arrayToWrite = tmp;

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                #region boot loader file kezelése

                // isUceBoot is true only when a resume file exists, parses, and names the same
                // version and packet size. Otherwise startIndex is ignored, even if it was parsed.
                bool isUceBoot = false;
                int startIndex = 0;
                // A per-serial resume file lets an interrupted download continue from the packet
                // where it stopped.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {
                        // The resume file has three lines: version, packet size, and the index of
                        // the next packet to send. A parse error or a missing line is logged, and
                        // the download starts fresh.
                        string[] bootLoaderData = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                        byte tmpVerzio = byte.Parse(bootLoaderData[0]);
                        int tmpPacketSize = int.Parse(bootLoaderData[1]);
                        startIndex = int.Parse(bootLoaderData[2]);
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, String.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", tmpVerzio, tmpPacketSize, startIndex));
                        if (tmpVerzio == verzio && tmpPacketSize == PACKETSIZE)
                        {
                            isUceBoot = true;
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, String.Format("BootLoader letöltésének folytatása a {0}. indextől", startIndex));
                        }
                    }
                    catch (Exception ex)
                    { this.LogException(ex, "BootLoaderFile értelmezése", ""); }
                }

                #endregion

                // The clear command is sent only for a fresh download. A resumed download must
                // keep the sectors that were already written.
                if (!isUceBoot)
                {
                    BasePacket command = new BasePacket(Command.FLASH_TORLES);

                    BasePacketWithDataArray responseArray = new BasePacketWithDataArray();
                    // A missing reply to the clear command ends the download before anything is
                    // written.
                    if (CallCommand(command, responseArray, Timeout) == false)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return retVal;
                    }

                    // A first reply byte of 0 is treated as a failed clear.
                    if (responseArray.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return retVal;
                    }
                }

                // One request packet is reused for the whole download. Its Data buffer is refilled
                // from the image, and its FlashAddress starts at 0 and moves forward by PACKETSIZE
                // after each written packet.
                FlashWriteRequestPacket flashWriteRequestPacket = new FlashWriteRequestPacket(0x00, new byte[PACKETSIZE]);
                BasePacketWithData flashWriteRequest = new BasePacketWithData(flashWriteRequestPacket);
                flashWriteRequest.Command = Command.FLASH_IRAS;

                FlashWriteResponsePacket flashWriteResponsePacket = new FlashWriteResponsePacket();
                BasePacketWithData flashWriteResponse = new BasePacketWithData(flashWriteResponsePacket);

                // Counts the consecutive failed writes of the current packet.
                int erroCounter = 0;

                using (MemoryStream ms = new MemoryStream(arrayToWrite))
                {
                    // index is the 1-based number of the packet now in the buffer, matching the
                    // index stored in the resume file.
                    int nBytes = ms.Read(flashWriteRequestPacket.Data, 0, WeatherStationDevice.PACKETSIZE);
                    int index = 1;
                    while (nBytes > 0)
                    {
                        // Example of a resume with startIndex 4. Packet 1 is already in the
                        // buffer; the inner loop reads packets 2, 3 and 4 and moves the address
                        // three times, so packet 4 is sent to address 3*PACKETSIZE. After that,
                        // index is no longer below startIndex, so the skip does nothing on later
                        // turns.
                        if (isUceBoot)
                        {
                            // On resume, packets before startIndex are read and discarded while
                            // the flash address moves forward in step. This way the first packet
                            // actually sent goes to the right address.
                            while (index < startIndex && nBytes > 0)
                            {
                                nBytes = ms.Read(flashWriteRequestPacket.Data, 0, WeatherStationDevice.PACKETSIZE);
                                index += 1;
                                flashWriteRequestPacket.FlashAddress += (uint)WeatherStationDevice.PACKETSIZE;
                            }
                        }

                        // If the image ends while packets are being skipped, nothing more is
                        // written. The code goes on to delete the resume file and send the boot
                        // command.
                        if (nBytes <= 0)
                            break;

                        // Each write uses a timeout of 10000 instead of Timeout. A missing reply
                        // ends the whole download, while a negative reply is retried below.
                        if (CallCommand(flashWriteRequest, flashWriteResponse, 10000) == false)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", flashWriteRequest.PacketID, flashWriteRequestPacket.FlashAddress);
                            return retVal;
                        }

                        if (flashWriteResponsePacket.IsSuccess == false)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", flashWriteRequest.PacketID, flashWriteRequestPacket.FlashAddress, flashWriteResponsePacket.IsSuccess);

                            erroCounter += 1;
                            // Up to 5 consecutive write failures are tolerated. The address and
                            // buffer are not advanced on failure, so the same packet is retried. A
                            // success resets the counter.
                            if (erroCounter > 5)
                            {
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return retVal;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", flashWriteRequest.PacketID, flashWriteRequestPacket.FlashAddress, index);
                            erroCounter = 0;

                            // The address moves by the full PACKETSIZE, even when the last read
                            // returned fewer bytes.
                            flashWriteRequestPacket.FlashAddress += (uint)WeatherStationDevice.PACKETSIZE;
                            nBytes = ms.Read(flashWriteRequestPacket.Data, 0, WeatherStationDevice.PACKETSIZE);
                            // index is used before it is incremented, so the figure is the share
                            // that is already written. Example: PACKETSIZE 256, 10240-byte image,
                            // index 5 gives 5*256/10240*100 = 12.5, which is stored as 12.
                            byte percent = (byte)((index++ * (double)WeatherStationDevice.PACKETSIZE) / arrayToWrite.Length * 100);
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", percent);

                            #region boot loader file mentése

                            try
                            {
                                // The resume file holds version, packet size and the next packet
                                // index. A later run resumes only when the version and packet size
                                // both match (see the check above).
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)), new string[] {
                            verzio.ToString(),  
                            PACKETSIZE.ToString(), 
                            index.ToString()});
                            }
                            catch (Exception ex)
                            { this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!"); }

                            #endregion

                            // The percentage goes to the display right away, with Verzio raised so
                            // that the change is picked up.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            _deviceInformation.Verzio += 1;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        bool isHexEnc = false;
                        FileInfo f;
                        // The firmware file is looked up again after every packet. If it
                        // disappears, the download stops and the resume file is deleted, so the
                        // next attempt starts over from the beginning.
                        if (GetFirmware(verzio, out f, out isHexEnc) < 0)
                        {
                            _deviceInformation.Verzio += 1;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                                File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                            return retVal;
                        }
                    }
                }

                // After a complete download the resume file is removed, so the next update starts
                // with a clear command.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                // Progress is reset and shown before the boot command is sent.
                _deviceInformation.Verzio += 1;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray tmpResponseBootArray = new BasePacketWithDataArray();
                // The boot command is sent without waiting for a reply, and success is reported
                // right after it is sent.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes());
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");

                retVal = true;
                return retVal;
            }
            catch (Exception ex)
            {
                // The error is logged here under the method name before it is passed on.
                this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                // The exception is passed on to the caller. The finally block still resets the
                // progress shown on the display.
                throw ex;
            }
            finally
            { _isDeviceInformationChanged = true;
            // The finally block runs on success, on every early return and on exceptions, so
            // progress always ends at 0. The flag makes the next _deviceInformationRefreshLogic
            // push that state.
            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0; }
        }

        /// <summary>
        /// Encodes the text as ASCII and searches for those bytes.
        /// </summary>
        private static int IndexOf(byte[] data, string value) { return IndexOf(data, Encoding.ASCII.GetBytes(value)); }

        /// <summary>
        /// Returns the start of the first occurrence of value in data, or -1. Each start position
        /// is tried with a byte-by-byte compare.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {   
            for (int i = 0; i < data.Length; i++)
            {
                int count = 0;
                // count is bounded by data.Length, so a match cut off at the end of data is not
                // reported.
                while (i + count < data.Length && data[i + count] == value[count])
                {
                    if (++count == value.Length) return i;
                }
            }
            return -1;
        }

        public byte[] GetAESKey()
        { return Encoding.ASCII.GetBytes(""); }

        /// <summary>
        /// Two-byte checksum: a byte sum starting at 0xC2 (wraps modulo 256) and an XOR starting at
        /// 0xB3. The sum byte comes first.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte CRC1;
            byte CRC2 = 0xC2;
            CRC1 = 0xB3;

            //kiszámoljuk a 2 bájtos CRC-t
            for (int i = 0; i < data.Length; i++)
            {
                // Example with data {0x01, 0x02}: the sum gives 0xC2+1+2 = 0xC5, the XOR gives
                // 0xB3^0x01^0x02 = 0xB0, and the result is {0xC5, 0xB0}. Byte addition wraps, so
                // 0xC2+0x40 gives 0x02.
                CRC2 += data[i];
                CRC1 ^= data[i];
            }

            return new byte[] { CRC2, CRC1 };
        }



        /// <summary>
        /// Returns verzio and the matching file, or -1. Plain .hex files are searched before
        /// encoded ones, so a plain file wins when both exist for the same version.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            // The out values are reset first, so every -1 return leaves fi null and isHexEnc
            // false.
            fi = null;
            isHexEnc = false;

            DirectoryInfo firmwareDirectoryInfo = new DirectoryInfo(WeatherStationDevice.FIRMWAREDIRECTORY);
            if (!firmwareDirectoryInfo.Exists)
            { return -1; }

            // Both lists come from the Device helpers, filtered by this device's type id.
            List<FileInfo> hexFilesInfo = Device.GetHexFirmwareFiles(firmwareDirectoryInfo, DBDevice.EszkozTipus.Id);
            List<FileInfo> hexEncFilesInfo = Device.GetHexencFirmwareFiles(firmwareDirectoryInfo, DBDevice.EszkozTipus.Id);
            if (hexFilesInfo.Count == 0 && hexEncFilesInfo.Count == 0)
            { return -1; }

            foreach (var item in hexFilesInfo)
            {
                try
                {
                    // The first file whose name yields the requested version wins. An unreadable
                    // name yields 0, so a request for version 0 can match such a file.
                    if (GetFileVersion(item) == verzio)
                    {
                        fi = item;
                        // verzio is a byte, so a match never returns a negative value, and callers
                        // can test for a result below 0.
                        return verzio;
                    }
                }
                catch (Exception ex)
                { this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!"); }
            }

            foreach (var item in hexEncFilesInfo)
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
                { this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!"); }
            }
            return -1;
        }

        private int GetFileVersion(FileInfo a)
        {
            // The version is taken from the second dot-separated part of the file name. Example:
            // "x.12.hex" gives 12. A name with fewer than three parts, or a part that is not a
            // number, gives 0.
            var fileNameArray = a.Name.Split('.');
            if (fileNameArray.Length < 3)
            { return 0; }
            int fileVersion = 0;
            // TryParse leaves fileVersion at 0 when the part is not a number.
            int.TryParse(fileNameArray[1], out fileVersion);
            return fileVersion;
        }

        /// <summary>
        /// Comparer for sorting by version, highest version first.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        { return GetFileVersion(b) - GetFileVersion(a); }

        /// <summary>
        /// Returns the raw bytes of the firmware file for verzio, or null when no such file exists.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHexEnc = false;

            // The return value is not used. Success is judged only by fi.
            GetFirmware(verzio, out fi, out isHexEnc);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }

            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            // The whole file is read into memory at once.
            return File.ReadAllBytes(fi.FullName);
        }

        #region constructor

        /// <summary>
        /// Each device writes to its own log tables, named from its record id (plain, spec and
        /// measurement tables).
        /// </summary>
        public WeatherStationDevice(DBDevice device)
        {
            this.DBDevice = device;
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            _naploTablaNevMeres = string.Format("ESZKOZ_NAPLO_MERES_{0}", DBDevice.Id);
            // Address and serial come from the database record. StartProcess later sets GyariSzam
            // from the device's ID reply.
            _deviceAddress = this.DBDevice.Cim;
            _gyariSzam = this.DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // Amount subtracted from a command's state each time it fails.
            MaxErrorCount = 3;
            // These timers start at the current time, so their jobs become due on the first pass
            // after it.
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            _hibaItemList = new HibaItemList();
            // Empty packets keep the fields non-null until StartProcess fills them from the
            // device.
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();
            IsConnected = true;
        }

        #endregion

        #region Process

        /// <summary>
        /// ERDG Process-ek indítása előtti elvégzendő utasítások.
        /// PL: Initialitáció
        /// </summary>
        public override void StartProcess()
        {
            // The log repository is built on _dm when the process starts.
            _repoWeatherStationNaplo = new WeatherStationNaploRepository(new TalsaTix.DatabaseManager.RepositoryInfo(_dm));


            //ID ellenorzés
            _getIDExtended(_idExtendedPacket);

            // From here on, the plain ID part of the extended reply supplies the serial, software
            // and hardware strings.
            _idPacket = _idExtendedPacket.IDPacket;
            GyariSzam = _idPacket.GyariSzam;
            // Serial number 0 means the station could not be identified. The connection is closed
            // before anything is registered.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));

            // The database record is updated from the ID reply before anything else is registered.
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            // Only types already present in the fresh _hibaItemList take over their stored
            // IsGenerated value. Stored types missing from it are dropped.
            foreach (HibaItem item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
            }

            _deviceInformation = new DeviceInformation(DBDevice);
            // Verzio starts at 2, and each later push raises it by one.
            _deviceInformation.Verzio = 2;

            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            // The last stored log file gives both the newest file time and the starting read
            // index.
            DBNaploFile3 dbNaploFile = _repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)EszkozRekordId);
            _dtUtolsoNaploFile = dbNaploFile.FileDatumIdo;

            // Reading resumes one file after the last file stored in the database.
            _adatbazisFileSorszam = (UInt32)(dbNaploFile.Sorszam + 1);
            _olvasasiFileSorszam = _adatbazisFileSorszam;

            // A connection record with the peer name and the server time is stored for this
            // session. EndProcess completes it with the disconnect time.
            _dbCsatlakozas = new DBCsatlakozas();
            _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
            _dbCsatlakozas.DTCsatlakozas = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            // Commands are fetched here so that a queued firmware update (code 0x0C) runs before
            // any status or settings exchange.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            // Szoftverfrissítés parancs végrehajtása
            foreach (DBParancs dbP in _listCommands)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dbP.Kod.ToString("X2"), dbP.Id));
                // A queued firmware update runs before any other exchange. The connection is
                // closed whether it succeeds or fails; the command is marked done on success,
                // and on failure its state is lowered as in the command logic.
                if (dbP.Kod == 0x0C)
                {
                    // Parameterek[0] is the firmware version to flash. An exception from
                    // BootLoader is not caught here, so StartProcess ends with it.
                    if (BootLoader(dbP.Parameterek[0]) == true)
                    {
                        _repoParancs.ParancsAllapot(dbP, 2);
                        IsConnected = false;
                        _pd.Disconnect();
                        return;
                    }
                    else
                    {
                        if ((short)dbP.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(dbP, (short)((short)dbP.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(dbP);
                        }
                        else
                            _repoParancs.ParancsAllapot(dbP, (short)((short)dbP.Allapot - MaxErrorCount));
                        Thread.Sleep(1000);
                        IsConnected = false;
                        _pd.Disconnect();
                        return;
                    }
                }
            }

            // Live status is read only after the command scan, so a station with a queued 0x0C
            // command never reaches this point in the same session.
            _getStatusExtended(_statusExtendedPacket);

            _utolsoNaploStatus = new BaseLogPacket();
            _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
            _utolsoNaploStatus.ILog = _statusExtendedPacket.WeatherStationFullStatusPacket;

            // Üres vagy invalid Rekord Id esetén nem tudjuk, hogy a supervisorban mit jelentett a startParancs, így 2-re kell állítani a parancs állapotát
            if (_idExtendedPacket.ParancsTablaRekordId != 0 && _idExtendedPacket.ParancsTablaRekordId != UInt32.MaxValue)
            {
                // The device reports the command record id it last started from, and that record
                // is looked up in the database.
                DBParancs dbP = _repoParancs.ParancsLekerdezes((uint)_idExtendedPacket.ParancsTablaRekordId);
                // That command is set to 2 only when it has a code and its state is still below 2.
                if (dbP.Kod > 0 && dbP.Allapot < 2)
                {
                    _repoParancs.ParancsAllapot(dbP, 2);
                }
            }

            // The list is fetched again so that it reflects the state change above before
            // MainProcess starts running commands.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            // The displayed status is seeded from the live status reply. The last logged status
            // replaces it further down.
            _ap = new WeatherStationAllapotPacket(_statusExtendedPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as WeatherStationDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
            _deviceInformation.AllapotPacket = _ap;

            // The stored settings and their version are loaded. _beallitasLogic later compares
            // that version with the device's.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as WeatherStationParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _calcSettingsVariables();

            // The PC settings set the polling periods and GPS values before the first MainProcess
            // pass.
            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            _calcSettingsPCVariables();

            //Eszközök esetében a DatumIdo a származtatott adat generálások kezdeti értékének meghatározásához lesz használva
            if (DBDevice.DatumIdo < new DateTime(2017, 1, 1))
            {
                // When the device start date is before a fixed cutoff and no 10-minute record
                // exists yet (DateTime.MinValue), 10-minute records are registered starting from
                // that cutoff.
                DateTime dt = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdat10PercElsoDatumLekerdezes(EszkozRekordId);
                LogInformation(String.Format("MeteorologiaSzarmaztatottAdat10PercElsoKezdoDatumLekerdezes: {0}", dt.ToString()));
                if (dt == DateTime.MinValue)
                    this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatRegisztracio10PercHonapra(EszkozRekordId, new DateTime(2017, 1, 1));
            }

            // A missing or unparsable value leaves the cached fault flags at 0.
            long.TryParse(_repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice, ESZKOZ_HIBA), out _eszkozHibaPC); 
            long.TryParse(_repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice, ESZKOZ_SZENZOR_HIBA), out _eszkozSzenzorHibaPC); 

            // The display status is then overwritten from _utolsoNaploStatus and saved to the
            // device record.
            _refreshAllapotPacket();

            _form.AddDeviceInformation(_dbpwd);
        }

        /// <summary>
        /// CommunicationDevice osztályból végrehajtott Process lekérdezése
        /// </summary>
        public override void MainProcess()
        {
            // Runs on every pass. Each job below checks its own timer, so most calls do nothing on
            // a given pass.
            try
            {
                // The device logger is handed to the link and database objects on every pass.
                _pd.DeviceLogger = this.DeviceLogger;
                _dm.DatabaseLogger = this.DeviceLogger;

                // Start tick of this pass. _ciklusIdoRefreshLogic measures the pass length from
                // it.
                _tickcount = System.Environment.TickCount;

                // An exception in any job skips the jobs after it for this pass. They run again on
                // the next call.
                _deviceInformationRefreshLogic();

                _eszkozFrisstioLogic();

                // Commands run before the settings check. A 0x44 command leaves the cached
                // ParamsVersion equal to the stored version, so _beallitasLogic sends nothing more
                // for it.
                _parancsElvegzoLogic();

                _beallitasLogic();

                _beallitasPCLogic();

                _statusLogic();

                // The async parameter version is acknowledged before the log reader and the clock
                // sync exchange more packets.
                _asyncParameterVerzioValaszLogic();

                _oraFrissitoLogic();

                // The log reader runs before the derived-data jobs, so a file stored on this pass
                // already moves their upper bound.
                _naploOlvasoLogicWithFileId();

                _szarmaztatottAdatGeneralasLogic();
                _szarmaztatottAdatKeszitesOraiLogic();
                _szarmaztatottAdatKeszitesNapiLogic();
                _szarmaztatottAdatKeszitesHaviLogic();
                _szarmaztatottAdatKeszites10PercLogic();

                _pingLogic();

                // This job runs last, so the measured cycle time covers every job of the pass.
                _ciklusIdoRefreshLogic();
            }
            catch (CommunicationException ex)
            {
                // Link errors are only logged, followed by a 100 ms pause, and no mail is sent.
                this.LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));

                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                // Any other error is logged and also mailed. A failure while mailing is logged and
                // swallowed.
                this.LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));

                try
                {
                    Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                    NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception innerEx)
                {
                    this.LogException(innerEx, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// ERDG Process-ek befejezésekor elvégzendő utasítások.
        /// PL: Állapot frissítése adatbázisban
        /// </summary>
        public override void EndProcess()
        {
            // Null when StartProcess stopped before registering the connection, for example when
            // the reported serial was 0.
            if (_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            if (DBDevice != null)
            {
                // The sent and received packet counters are written back before the state.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();

                //A Ujraindulasok számát lementem
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                // State and XML are saved only if StartProcess completed, because otherwise _ap
                // and the fault list may not be set.
                if (isStartProcessFinished)
                {
                    if (_ap != null)
                    {
                        //Utolsó állapotinformációt lementem
                        byte[] dData = _ap.ToBytes();
                        // The last display state is stored as bytes on the device record and
                        // logged in hex.
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, dData);
                        LogInformation(String.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(dData)));
                    }

                    //Eszköz xml elmentése
                    DBDevice.HibaItemList = _hibaItemList;
                    // The error list kept during the session goes onto DBDevice, so it is part of
                    // the saved XML.
                    XmlExtendedDocument xml = DBDevice.SaveToXml();

                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);
                }

                // Null when StartProcess ended before the display object was built.
                if (_deviceInformation != null)
                {
                    _deviceInformation.Verzio += 1;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }

        #region Dispose device

        public override void DisposeDevice()
        {
            // Drops the references to the session's packets, display objects and connection
            // record.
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

        #endregion

        #region Packet kezelő 

        /// <summary>
        /// Each packet handed in is counted. Only the two async packet types below are decoded; any
        /// other packet is only counted.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok += 1;
            // 0xE4 is an unsolicited notice that the device logged a new file. The cached write
            // index only ever moves forward.
            if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
            {
                // Aszinkron üzenet eszköztől
                PacketAsyncWriteIndex paWriteIndex = new PacketAsyncWriteIndex();
                BasePacketWithData bp = new BasePacketWithData(paWriteIndex);
                // The notice is decoded into paWriteIndex through the wrapper.
                bp.FromBytes(rp.Packet);
                LogDebug(String.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}", paWriteIndex.WriteIndex, _statusExtendedPacket.StatusPacket.WriteFileIndex));
                // A smaller or equal index is ignored, so a late notice cannot move the cached
                // write index back.
                if (paWriteIndex.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
                    _statusExtendedPacket.StatusPacket.WriteFileIndex = paWriteIndex.WriteIndex;
            }
            else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
            {
                // Aszinkron Beállítás verzió eszköztől
                PacketAsyncParamsVersion paIndex = new PacketAsyncParamsVersion();
                BasePacketWithData bp = new BasePacketWithData(paIndex);
                bp.FromBytes(rp.Packet);
                // A newer notice replaces one that has not been handled yet, so only the last
                // version is acknowledged.
                _packetAsyncParamsVersion = paIndex;
                _logError(String.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", paIndex.Verzio));
            }
        }

        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            // Both counters are written from DBDevice in two separate repository calls.
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        #endregion

        private void _deviceInformationRefreshLogic()
        {
            // The display is updated at most every 10 ms, and only when something changed.
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio += 1;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        private void _eszkozFrisstioLogic()
        {
            // When the database record is removed, or its serial number no longer matches, the
            // session is closed.
            if (IsDBDeviceRefreshed)
            {
                // The record is re-read only while IsDBDeviceRefreshed is set. A record with the
                // same serial clears the flag, so the check stops until the flag is set again.
                DBDevice _dbDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (_dbDevice == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    this.IsConnected = false;
                    _pd.Disconnect();
                    return;
                }
                else if (_dbDevice.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, _dbDevice.GyariSzam));
                    this.IsConnected = false;
                    _pd.Disconnect();
                    return;
                }
                else
                { IsDBDeviceRefreshed = false; }
            }
        }

        private void _parancsElvegzoLogic()
        {
            if (IsUjParancs)
            {
                // When IsUjParancs is set, the list is re-read from the database and the flag is
                // cleared.
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // Commands are sent only after a successful ping. On failure the method returns before
            // the list is cleared, so the same commands are retried on the next pass.
            if (_listCommands.Count > 0)
            {
                try { _ping(); }
                catch (Exception ex) { this.LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!"); return; }
            }

            foreach (DBParancs dbParancs in _listCommands)
            {
                try
                {
                    LogDebug(String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", dbParancs.Kod.ToString("X2"), dbParancs.Id));
                    // After a successful firmware update the link is closed. The loop still goes
                    // on with any remaining commands, and this command is still marked done below.
                    if (dbParancs.Kod == 0x0C)
                    {
                        if (!BootLoader(dbParancs.Parameterek[0])) throw new Exception("Szoftverfrissítés sikertelen!");
                        IsConnected = false;
                        _pd.Disconnect();
                    }
                    else if (dbParancs.Kod == 0x22)
                    {
                        // For the factory-state command, IsConnected is cleared whether or not it
                        // succeeds. The index of the next file to store is sent with it.
                        try
                        { _gyariAllapot(_adatbazisFileSorszam, dbParancs); }
                        finally
                        { IsConnected = false; }
                    }
                    else if (dbParancs.Kod == 0x20)
                    {
                        // A reset closes the link in every case, because the device restarts or
                        // the call failed.
                        try
                        { _reset(dbParancs); }
                        finally
                        { IsConnected = false; _pd.Disconnect(); }
                    }
                    else if (dbParancs.Kod == 0x24)
                    {
                        // Init also closes the link in every case and sends the index of the next
                        // file to store.
                        try
                        { _inic(_adatbazisFileSorszam, dbParancs); }
                        finally
                        { IsConnected = false; _pd.Disconnect(); }
                    }
                    else if (dbParancs.Kod == 0x01)
                    {
                        // Code 0x01 only resets the restart counter in the database and on the
                        // display. Nothing is sent to the device.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (dbParancs.Kod == 0x05)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (dbParancs.Kod == 0x48)
                    {
                        // Code 0x48 sends the server UTC time with the command attached.
                        _sendDateTime(dbParancs);

                        // After the clock is set, the derived-data timers are reset so they run
                        // again on the next pass.
                        _dtSzarmaztatottAdatGeneralasLogic = DateTime.MinValue;
                        _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.MinValue;
                        _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.MinValue;
                        _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.MinValue;
                    }
                    else if (dbParancs.Kod == 0x28)
                    {
                        _sleep(dbParancs);
                    }
                    else if (dbParancs.Kod == 100056)
                    {
                        // Code 100056 sends a keep packet with the raw command byte 0x2A.
                        _atcsatolas(dbParancs);
                    }
                    else if (dbParancs.Kod == 0x44)
                    {
                        // Code 0x44 carries a full settings packet in its parameters. It is stored
                        // as a new settings version before the comparison below.
                        WeatherStationParameters ps = new WeatherStationParameters();
                        ps.FromBytes(dbParancs.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, ps);
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        // The settings are resent only when the device's parameter version differs
                        // from the stored version.
                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            // HiParams szinkron hiba javítása
                            _setSettingsAll(ps, dbParancs);
                        }
                    }
                    else if (dbParancs.Kod == 304)
                    {
                        // Code 304 takes the port from the first four parameter bytes, in host
                        // byte order.
                        int port = BitConverter.ToInt32(dbParancs.Parameterek, 0);
                        _atkuldesMasikSzerverre(port, dbParancs);
                    }
                    else if (dbParancs.Kod < 0xFF)
                    {
                        // Codes below 0xFF are sent as the command byte itself, with the stored
                        // parameters as data.
                        BasePacketWithDataArray response;
                        CallCommand(new BasePacketWithDataArray((byte)dbParancs.Kod, dbParancs.Parameterek), response = new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, dbParancs);
                    }
                    else
                    {
                        // Larger codes are mapped to a command byte per device type.
                        byte cmd = Command.GetCommand(dbParancs.Kod, DBDevice.EszkozTipus.Id);
                        BasePacketWithDataArray response;
                        CallCommand(new BasePacketWithDataArray(cmd, dbParancs.Parameterek), response = new BasePacketWithDataArray() { Adatok = new byte[0] }, Timeout, dbParancs);
                    }

                    // Reached only when the branch did not throw. The command is then set to state
                    // 2.
                    _repoParancs.ParancsAllapot(dbParancs, 2);

                    // Any reply text on the command object is stored as well.
                    if (!String.IsNullOrEmpty(dbParancs.Valasz))
                        _repoParancs.ParancsValasz(dbParancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // On failure, the state is reduced by MaxErrorCount (3). Once it falls
                        // below the configured limit, the command is deleted.
                        if ((Int16)dbParancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            // Example, assuming a limit of 0: a command at state 2 that fails is
                            // set to -1 and kept. When it fails again, -1 is below the limit, so
                            // it is set to -4 and deleted.
                            _repoParancs.ParancsAllapot(dbParancs, (Int16)((Int16)dbParancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(dbParancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(dbParancs, (Int16)((Int16)dbParancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception innerEx)
                    { this.LogException(innerEx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés"); }

                    // The original error is logged after the state update, whether or not that
                    // update worked.
                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // Every fetched command runs once. New ones arrive only when IsUjParancs is set again.
            _listCommands.Clear();
        }

        private void _beallitasLogic()
        {
            // Runs at most every 5 seconds.
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    LogDebug(String.Format("Van új beállítás"));
                    UInt16 tmpVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId); ;
                    // The settings are reloaded only when the stored version changed. The flag is
                    // cleared either way.
                    if (tmpVerzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = tmpVerzio;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as WeatherStationParameters;
                        _calcSettingsVariables();
                    }
                    IsUjBeallitas = false;
                }

                // 0xFFFE makes the server read the device's settings and store them instead of
                // sending its own.
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE)
                {
                    // Lekérdezés
                    _getSettingsAll();
                }
                else if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                {
                    // Eszköz verzió nem egyenlő a szerver verzióval tehát elküldjük a szerveren levő paramétereket
                    LogInformation(String.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
                    // _setSettingsAll stamps the stored version into the packet before sending it.
                    _setSettingsAll(_settingsPacket);
                }
                _dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _calcSettingsVariables()
        {
            // Only logs the current settings as XML.
            LogInformation(String.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
        }

        /// <summary>
        /// Reads the settings, stores them as a new version, and writes that version back to the
        /// device and to the cached status.
        /// </summary>
        private void _getSettingsAll()
        {
            // The reply is decoded into _settingsPacket. The returned bool is not checked.
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            LogInformation(String.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));

            // The new version assigned by the database is sent back to the device with
            // SET_SETTING.
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);

            // Updating the cached version stops _beallitasLogic from reading the settings again on
            // its next turn.
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        private void _setSettingsAll(WeatherStationParameters p, DBParancs parancs = null)
        {
            // The cached packet is replaced, so later sends use these settings.
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);
            // The cached ParamsVersion is set right away. The next status poll replaces it with
            // what the device reports.
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    // The device is answered with PARAMETER_VALASZ before its reported version is
                    // taken.
                    CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout);
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    // If the call throws, the field stays set, and the reply is tried again on the
                    // next pass.
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_asyncParameterVerzioValaszLogic", String.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                // Rethrown so that MainProcess logs it and ends the pass.
                throw ex;
            }
        }

        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    LogDebug(String.Format("Van új PC beállítás"));
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;
                    // The flag is set because RefreshFromParametersPC changes the shown status.
                    _isDeviceInformationChanged = true;
                }
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _calcSettingsPCVariables()
        {
            LogInformation(String.Format("PC paraméterek: {0}", _settingsPacketPC.SaveToXmlDocument().OuterXml));
            // Dots are changed to commas before parsing. A failed parse leaves the coordinate at
            // 0.
            Double.TryParse(_settingsPacketPC[ParameterNamePC.GPS_SZELESSEG].Value.Replace('.', ','), out _gpsSzelesseg);
            Double.TryParse(_settingsPacketPC[ParameterNamePC.GPS_HOSSZUSAG].Value.Replace('.', ','), out _gpsHosszusag);
            // The three periods copied here are read by the status, clock and ping jobs.
            _datumIdoPontositasPeriodusIdo = _settingsPacketPC.DatumIdoPontositasPeriodusIdo;
            _pingLogicPeriodusIdo = _settingsPacketPC.PingLogicPeriodusIdo;
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;

            (_deviceInformation.AllapotPacket.StatusBasePacket as WeatherStationDisplayStatusBasePacket).RefreshFromParametersPC(_settingsPacketPC);
        }

        private void _statusLogic()
        {
            // A period of 0 turns status polling off. The same applies to the clock sync and ping
            // periods below.
            if (_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
            {
                _getStatusExtended(_statusExtendedPacket);
                // The live status replaces the display status, stamped with the server time. It is
                // not written to the device record here.
                _refreshAllapotPacketFromStatusz();
                _dtStatusLogic = DateTime.Now.AddSeconds((double)_statuszLekerdezesPeriodusIdo);
            }
        }

        private void _oraFrissitoLogic()
        {
            if (_datumIdoPontositasPeriodusIdo > 0)
            {
                if (_dtOraFrissitoLogic < DateTime.Now)
                {
                    // Sends the server UTC time. The next send is due one period later.
                    _sendDateTime();
                    _dtOraFrissitoLogic = DateTime.Now.AddSeconds((double)this._datumIdoPontositasPeriodusIdo);
                }
            }
        }

        private void _szarmaztatottAdatGeneralasLogic()
        {
            if (_dtSzarmaztatottAdatGeneralasLogic < DateTime.Now)
            {
                try
                {
                    // DateTime.MinValue means no monthly record exists yet for this device.
                    DateTime haviUtolsoKezdoDatum = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatHaviUtolsoKezdoDatumLekerdezes(EszkozRekordId);
                    LogInformation(String.Format("_szarmaztatottAdatGeneralasLogic HaviUtolsoKezdoDatumIdo: {0}", haviUtolsoKezdoDatum.ToString()));
                    LogInformation(String.Format("_szarmaztatottAdatGeneralasLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));

                    #region Regisztráció
                    // No monthly records are registered yet, so registration starts at the
                    // device's start date. Retry after 60 s if the last log file falls in another
                    // month; otherwise retry in 1 hour.
                    if (haviUtolsoKezdoDatum == DateTime.MinValue)
                    {
                        _szarmaztatottAdatRegisztracio(DBDevice.DatumIdo);

                        if (_dtUtolsoNaploFile != DateTime.MinValue && _dtUtolsoNaploFile.Month != DBDevice.DatumIdo.Month)
                            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(60);
                        else
                            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddHours(1);
                    }
                    else
                    {
                        // Register the next month only when the last log file is newer and in a
                        // different month. Otherwise wait until 00:30 tomorrow.
                        if (_dtUtolsoNaploFile > haviUtolsoKezdoDatum && _dtUtolsoNaploFile.Month != haviUtolsoKezdoDatum.Month)
                        { 
                            // Example: the last monthly start is in month 3 and the last log file
                            // is in month 5 of the same year. Month 4 is registered now and month
                            // 5 sixty seconds later. The months then match, and the next check
                            // waits until 00:30 tomorrow.
                            _szarmaztatottAdatRegisztracio(haviUtolsoKezdoDatum.AddMonths(1));
                            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(60);
                        }
                        else
                            _dtSzarmaztatottAdatGeneralasLogic = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day).AddDays(1).AddMinutes(30);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_szarmaztatottAdatGeneralasLogic", "");
                    // Any error delays the next try by 60 minutes.
                    _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddMinutes(60);
                }
            }
        }

        private void _szarmaztatottAdatRegisztracio(DateTime kezdoDatumIdo)
        {
            // The lock is static, so registrations from all devices run one at a time.
            lock (lockSzarmaztatottAdatRegisztracio)
            {
                try
                {
                    LogInformation(String.Format("_szarmaztatottAdatRegisztracio DatumIdo: {0}", kezdoDatumIdo.ToString()));
                    // Errors are logged and not passed on, so the caller schedules its next run as
                    // if the call had succeeded.
                    this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatRegisztracio(EszkozRekordId, kezdoDatumIdo);
                    LogInformation("_szarmaztatottAdatRegisztracio sikeres");
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_szarmaztatottAdatRegisztracio", "");
                }
            }
        }

        private void _szarmaztatottAdatKeszitesOraiLogic()
        {
            if (_dtSzarmaztatottAdatKeszitesOraiLogic < DateTime.Now)
            {
                try
                {
                    // While no log file is known, the hourly job waits an hour.
                    if (_dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        LogInformation(String.Format("_szarmaztatottAdatKeszitesOraiLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
                        // Looks for a pending hourly record older than the last log time by one
                        // hour, so an hour still being logged is not summarised.
                        DBMeteorologiaSzarmaztatottAdatOrai szarmaztatottAdat = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatOraiFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddHours(-1));

                        if (szarmaztatottAdat != null)
                        {
                            LogInformation(String.Format("_szarmaztatottAdatKeszitesOraiLogic entity: {0}", szarmaztatottAdat.ToStringAll()));

                            // The measurement rows of the pending hour are read from the
                            // measurement table.
                            List<WeatherStationDBNaploMeresRekord> listMeres = _repoWeatherStationNaplo.WeatherStationMeresLekerdezes(EszkozRekordId, szarmaztatottAdat.KezdoDatumIdo, szarmaztatottAdat.VegDatumIdo);

                            // The hourly values are computed from the rows, even when there are
                            // none.
                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatOraiLetrehozas(szarmaztatottAdat, listMeres.ToList<IMeteorologiaMeres>());

                            // State 3 marks a period that had no measurements; state 2 marks one
                            // summarised from data.
                            if (listMeres.Count == 0)
                                szarmaztatottAdat.Allapot = 3;
                            else
                                szarmaztatottAdat.Allapot = 2;

                            this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatOraiGeneralva(szarmaztatottAdat);
                            LogInformation(String.Format("_szarmaztatottAdatKeszitesOraiLogic sikeres: {0}", szarmaztatottAdat.ToStringAll()));
                            // After a stored record, the next one is tried in 5 seconds, so a
                            // backlog clears one hour at a time.
                            _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddSeconds(5);
                        }
                        else
                        {
                            // Example: when the last log file and the current time are both in
                            // hour 14, at 14:37 the next try is at 15:02 (plus the current
                            // seconds). Otherwise it is tried again in a minute.
                            if (_dtUtolsoNaploFile.Hour == DateTime.Now.Hour)
                                _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1).AddMinutes(-System.DateTime.Now.Minute).AddMinutes(2);
                            else
                                _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddMinutes(1);
                        }
                    }
                    else
                        _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1);
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_szarmaztatottAdatKeszitesOraiLogic", "");
                    // Any error delays the next hourly try by one hour.
                    _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1);
                }
            }
        }

        private void _szarmaztatottAdatKeszitesNapiLogic()
        {
            if (_dtSzarmaztatottAdatKeszitesNapiLogic < DateTime.Now)
            {
                try
                {
                    if (_dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        LogInformation(String.Format("_szarmaztatottAdatKeszitesNapiLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
                        // A pending day is looked for only up to one day before the last log file.
                        DBMeteorologiaSzarmaztatottAdatNapi szarmaztatottAdat = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatNapiFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddDays(-1));

                        if (szarmaztatottAdat != null)
                        {
                            LogInformation(String.Format("_szarmaztatottAdatKeszitesNapiLogic entity: {0}", szarmaztatottAdat.ToStringAll()));

                            // The window ends one minute before VegDatumIdo, so the hourly record
                            // starting at the end time is left out.
                            List<DBMeteorologiaSzarmaztatottAdatOrai> listSzarmaztatottAdat = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatOraiLekerdezes(
                                EszkozRekordId,
                                new FilterDateTime(szarmaztatottAdat.KezdoDatumIdo, szarmaztatottAdat.VegDatumIdo.AddMinutes(-1))
                                );
                            // The daily values are computed before the count check, but saved only
                            // when the check passes.
                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatNapiLetrehozas(szarmaztatottAdat, listSzarmaztatottAdat.ToList<ADBMeteorologiaSzarmaztatottAdat>());

                            // A day is completed only when all 24 hourly records exist. Otherwise
                            // it is checked again in an hour.
                            if (listSzarmaztatottAdat.Count < 24)
                            {
                                LogInformation(String.Format("_szarmaztatottAdatKeszitesNapiLogic Nincs legenerálva az összes órai származtatott adat az adott napra! count: {0}", listSzarmaztatottAdat.Count));
                                _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(1);
                            }
                            else
                            {
                                szarmaztatottAdat.Allapot = 2;

                                this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatNapiGeneralva(szarmaztatottAdat);
                                LogInformation(String.Format("_szarmaztatottAdatKeszitesNapiLogic sikeres: {0}", szarmaztatottAdat.ToStringAll()));
                                // After a stored day, the next one is tried in 20 seconds.
                                _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddSeconds(20);
                            }
                        }
                        else
                            _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12);
                    }
                    else
                        _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12);
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_szarmaztatottAdatKeszitesNapiLogic", "");
                    // Any error delays the next daily try by 12 hours.
                    _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12);
                }
            }
        }

        private void _szarmaztatottAdatKeszitesHaviLogic()
        {
            if (_dtSzarmaztatottAdatKeszitesHaviLogic < DateTime.Now)
            {
                try
                {
                    if (_dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        LogInformation(String.Format("_szarmaztatottAdatKeszitesHaviLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
                        // A pending month is looked for only up to one month before the last log
                        // file.
                        DBMeteorologiaSzarmaztatottAdatHavi szarmaztatottAdat = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatHaviFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddMonths(-1));

                        if (szarmaztatottAdat != null)
                        {
                            LogInformation(String.Format("_szarmaztatottAdatKeszitesHaviLogic entity: {0}", szarmaztatottAdat.ToStringAll()));

                            // Daily records are read with the same one-minute trim of the window.
                            List<DBMeteorologiaSzarmaztatottAdatNapi> listSzarmaztatottAdat = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatNapiLekerdezes(
                                EszkozRekordId,
                                new FilterDateTime(szarmaztatottAdat.KezdoDatumIdo, szarmaztatottAdat.VegDatumIdo.AddMinutes(-1))
                                );
                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatHaviLetrehozas(szarmaztatottAdat, listSzarmaztatottAdat.ToList<ADBMeteorologiaSzarmaztatottAdat>());

                            // The first month counts only from the device's start day. Example: a
                            // 30-day month with a start day of 10 needs 21 daily records.
                            int countTeljesNaplotartomany = DateTime.DaysInMonth(szarmaztatottAdat.KezdoDatumIdo.Year, szarmaztatottAdat.KezdoDatumIdo.Month);

                            if (DBDevice.DatumIdo.Year == szarmaztatottAdat.KezdoDatumIdo.Year && DBDevice.DatumIdo.Month == szarmaztatottAdat.KezdoDatumIdo.Month)
                            {
                                countTeljesNaplotartomany = countTeljesNaplotartomany - DBDevice.DatumIdo.Day + 1;
                            }

                            // Fewer daily records than needed postpone the month by 12 hours.
                            if (listSzarmaztatottAdat.Count < countTeljesNaplotartomany)
                            {
                                LogInformation(String.Format("_szarmaztatottAdatKeszitesHaviLogic Nincs legenerálva az összes napi származtatott adat az adott hónapra! count: {0}", listSzarmaztatottAdat.Count));
                                _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                            }
                            else
                            {
                                szarmaztatottAdat.Allapot = 2;
                                this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatHaviGeneralva(szarmaztatottAdat);
                                LogInformation(String.Format("_szarmaztatottAdatKeszitesHaviLogic sikeres: {0}", szarmaztatottAdat.ToStringAll()));
                                // After a stored month, the next one is tried in 20 seconds.
                                _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddSeconds(20);
                            }
                        }
                        else
                            _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                    }
                    else
                        _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_szarmaztatottAdatKeszitesHaviLogic", "");
                    _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12);
                }
            }
        }

        private void _szarmaztatottAdatKeszites10PercLogic()
        {
            if (_dtSzarmaztatottAdatKeszites10PercLogic < DateTime.Now)
            {
                try
                {
                    if (_dtUtolsoNaploFile != DateTime.MinValue)
                    {
                        LogInformation(String.Format("_szarmaztatottAdatKeszites10PercLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
                        // A pending 10-minute record is looked for up to 10 minutes before the
                        // last log file.
                        DBMeteorologiaSzarmaztatottAdat10Perc szarmaztatottAdat = this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdat10PercFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddMinutes(-10));

                        if (szarmaztatottAdat != null)
                        {
                            LogInformation(String.Format("_szarmaztatottAdatKeszites10PercLogic entity: {0}", szarmaztatottAdat.ToStringAll()));

                            List<WeatherStationDBNaploMeresRekord> listMeres = _repoWeatherStationNaplo.WeatherStationMeresLekerdezes(EszkozRekordId, szarmaztatottAdat.KezdoDatumIdo, szarmaztatottAdat.VegDatumIdo);

                            ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdat10PercLetrehozas(szarmaztatottAdat, listMeres.ToList<IMeteorologiaMeres>());

                            if (listMeres.Count == 0)
                                szarmaztatottAdat.Allapot = 3;
                            else
                                szarmaztatottAdat.Allapot = 2;

                            // The fault flags are computed before saving, so they are stored with
                            // the 10-minute record.
                            _calculateSzenzorHiba(szarmaztatottAdat, listMeres);

                            // The record is saved together with the HibaPC value set just above.
                            this._repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdat10PercGeneralva(szarmaztatottAdat);
                            LogInformation(String.Format("_szarmaztatottAdatKeszites10PercLogic sikeres: {0}", szarmaztatottAdat.ToStringAll()));

                            // The sensor bitmask PC setting is written only when it changed, and
                            // outside any transaction.
                            if (_eszkozSzenzorHibaPC != szarmaztatottAdat.HibaPC)
                            {
                                this._repoBeallitasokPC.BeallitasPCSet(EszkozRekordId, ESZKOZ_SZENZOR_HIBA, szarmaztatottAdat.HibaPC.ToString(), "");
                                _eszkozSzenzorHibaPC = szarmaztatottAdat.HibaPC;
                            }

                            _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddSeconds(5); //Ha sikerült elkészíteni egy rekordot akkor azonnal tovább indítjuk
                        }
                        else
                            _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(5);
                    }
                    else
                        _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(10);
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "_szarmaztatottAdatKeszites10PercLogic", "");
                    // Any error delays the next 10-minute try by 10 minutes.
                    _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(10);
                }
            }
        }

        /// <summary>
        /// Builds a bitmask of sensor faults for one 10-minute record from its ranges and NaN
        /// counts.
        /// </summary>
        private void _calculateSzenzorHiba(DBMeteorologiaSzarmaztatottAdat10Perc e, List<WeatherStationDBNaploMeresRekord> listMeres)
        {
            // Bit values: 1 AIR_TC, 2 RAIN_MM, 4 WINDDIR, 8 and 16 WS_ms, 32 RH, 64 SLRW, 128
            // T107_C, 256/512/1024 VW_1 to VW_3, 2048 LWMWet. Example: AIR_TC and RH both failing
            // give 1|32 = 33.
            Int64 hibaPc = 0;

            // Counts of NaN samples per channel.
            int countAirTC = 0;
            int countRain_mm = 0;
            int countWindDir = 0;
            int countWS_ms = 0;
            int countRH = 0;
            int countSlrW = 0;
            int countT107_C = 0;
            int countVW_1 = 0;
            int countVW_2 = 0;
            int countVW_3 = 0;
            int countLWMWet = 0;
            // Sum of LWmW over all samples. A single NaN makes the whole sum NaN, so the sumLWmW
            // >= 0 test fails for it.
            Single sumLWmW = 0;

            int panelkCount = 0;

            foreach (WeatherStationDBNaploMeresRekord r in listMeres)
            {
                if (Single.IsNaN(r.AirTC))
                    countAirTC += 1;
                if (Single.IsNaN(r.Rain_mm))
                    countRain_mm += 1;
                if (Single.IsNaN(r.WindDir))
                    countWindDir += 1;
                if (Single.IsNaN(r.WS_ms))
                    countWS_ms += 1;
                if (Single.IsNaN(r.RH))
                    countRH += 1;
                if (Single.IsNaN(r.SlrW))
                    countSlrW += 1;
                if (Single.IsNaN(r.T107_C))
                    countT107_C += 1;
                if (Single.IsNaN(r.VW_1))
                    countVW_1 += 1;
                if (Single.IsNaN(r.VW_2))
                    countVW_2 += 1;
                if (Single.IsNaN(r.VW_3))
                    countVW_3 += 1;
                if (Single.IsNaN(r.LWMWet))
                    countLWMWet += 1;
                sumLWmW += r.LWmW;
            }

            // Integer half of the sample count. Example: 7 samples gives 3. For air, soil
            // temperature and moisture, the NaN count must not exceed it. For the other sensors,
            // exceeding it counts as no fault.
            panelkCount = listMeres.Count / 2;

            #region AIR_TC

            // No fault when min ≥ -30, max ≤ 100, NaNs are within the limit and the spread is at
            // most 20; otherwise bit 1 is set.
            if ((e.HomersekletMinimum >= -30 && e.HomersekletMaximum <= 100 && countAirTC <= panelkCount) && Math.Abs(e.HomersekletMinimum - e.HomersekletMaximum) <= 20)
            {
                //nincs hiba
            }
            else
                hibaPc |= 1;

            #endregion

            #region RAIN_MM

            // RAIN_MM, WINDDIR, WS_ms, RH, SLRW and LWMWet are tested only on their summary
            // values. With more NaN samples than panelkCount, they never set a bit.
            if ((e.CsapadekSum >= 0 && e.HomersekletMaximum <= 100) || countRain_mm > panelkCount)
            {
                //nincs hiba
            }
            else
                hibaPc |= 2;

            #endregion

            #region WINDDIR

            // The wind direction average must lie in 0..360.
            if ((e.SzeliranyAtlag >= 0 && e.SzeliranyAtlag <= 360) || countWindDir > panelkCount)
            {
                //nincs hiba
            }
            else
                hibaPc |= 4;

            #endregion

            #region WS_ms

            // The wind speed average must lie in 0..50.
            if ((e.SzelsebessegAtlag >= 0 && e.SzelsebessegAtlag <= 50) || countWS_ms > panelkCount)
            {
                //nincs hiba
            }
            else
            {
                // A wind speed fault sets both bits 8 and 16.
                hibaPc |= 8;
                hibaPc |= 16;
            }

            #endregion

            #region RH

            // The humidity average must lie in 0..100.
            if ((e.ParatartalomAtlag >= 0 && e.ParatartalomAtlag <= 100) || countRH > panelkCount)
            {
                //nincs hiba
            }
            else
                hibaPc |= 32;

            #endregion

            #region SLRW 

            // The irradiance average must lie in 0..2000.
            if ((e.BesugarzasAtlag >= 0 && e.BesugarzasAtlag <= 2000) || countSlrW > panelkCount)
            {
                //nincs hiba
            }
            else
                hibaPc |= 64;

            #endregion

            #region T107_C

            // T107_C uses the same ranges, NaN limit and spread as AIR_TC, with bit 128.
            if ((e.TalajhomersekletMinimum >= -30 && e.TalajhomersekletMaximum <= 100 && countT107_C <= panelkCount) && Math.Abs(e.TalajhomersekletMinimum - e.TalajhomersekletMaximum) <= 20)
            {
                //nincs hiba
            }
            else
                hibaPc |= 128;

            #endregion

            #region VW_1

            // Soil moisture must lie in 0..1 with a spread of at most 0.5.
            if ((e.Talajnedvesseg1Minimum >= 0 && e.Talajnedvesseg1Maximum <= 1 && countVW_1 <= panelkCount) && Math.Abs(e.Talajnedvesseg1Minimum - e.Talajnedvesseg1Maximum) <= 0.5)
            {
                //nincs hiba
            }
            else
                hibaPc |= 256;

            #endregion

            #region VW_2

            // VW_2 follows the VW_1 rule and sets bit 512; VW_3 below does the same with bit 1024.
            if ((e.Talajnedvesseg2Minimum >= 0 && e.Talajnedvesseg2Maximum <= 1 && countVW_2 <= panelkCount) && Math.Abs(e.Talajnedvesseg2Minimum - e.Talajnedvesseg2Maximum) <= 0.5)
            {
                //nincs hiba
            }
            else
                hibaPc |= 512;

            #endregion

            #region VW_3 

            if ((e.Talajnedvesseg3Minimum >= 0 && e.Talajnedvesseg3Maximum <= 1 && countVW_3 <= panelkCount) && Math.Abs(e.Talajnedvesseg3Minimum - e.Talajnedvesseg3Maximum) <= 0.5)
            {
                //nincs hiba
            }
            else
                hibaPc |= 1024;

            #endregion

            #region LWMWet

            // LWMWet passes when both the summed value on the record and the sum of the LWmW
            // samples are non-negative.
            if ((e.LevelnedvessegSum >= 0 && sumLWmW >= 0) || countLWMWet > panelkCount)
            {
                //nincs hiba
            }
            else
                hibaPc |= 2048;

            #endregion

            // The mask is only stored on the record. The caller compares it with the cached
            // setting.
            e.HibaPC = hibaPc;
        }

        private void _pingLogic()
        {
            if (_pingLogicPeriodusIdo > 0)
            {
                if (_dtPingLogic < DateTime.Now)
                {
                    try
                    {
                        _ping();
                    }
                    catch (Exception ex)
                    {
                        this.LogException(ex, "_pingLogic", "");
                        // A failed ping closes the link.
                        this.IsConnected = false;
                        _pd.Disconnect();
                    }
                    // The next ping is scheduled even after a failure.
                    _dtPingLogic = DateTime.Now.AddSeconds((double)_pingLogicPeriodusIdo);
                }
            }
        }

        //
        // Ez lesz a fileId-val kibővített napló olvasó logika
        //
        private void _naploOlvasoLogicWithFileId()
        {
            // A file is read only while the read index is behind the device's write index.
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex) //Ha olvasott fileId kevesebb mint az állapotból lekérdezett
            {
                // Declared outside the inner try so that a damaged file's bytes can be stored with
                // its placeholder row.
                Byte[] arrayData = new byte[0];
                LogFileWithFileId lf = new LogFileWithFileId();

                try
                {
                    #region GET LOGFILE DATA

                    try
                    {
                        // Requests the file at the current read index.
                        LogReadResponseWithFileId pv = _getLogFileWithFileId(_olvasasiFileSorszam);

                        // Drop any queued async 0xE4 write-index notices. The reply to the read
                        // already carries the current write index (see the next line).
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);

                        // The device's write index from the read reply replaces the cached one, so
                        // the loop condition above uses fresh data.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = pv.WriteIndex;

                        // Error 0 means the reply carries a file.
                        if (pv.Error == (byte)0)
                        {
                            lf.FromBytes(pv.FileAdat);
                            arrayData = lf.Adat;

                            // Damage code 2 raised here goes to the placeholder path, with the
                            // file bytes already in arrayData.
                            if (lf.Serult == 2)
                                throw new LogException(2, LogError.GetLogErrorString(2));

                            // Errors from the database write are not LogException. The read index
                            // is then left unchanged, and the same file is requested again.
                            _naploFileAdatbazisbaIrasa(lf);

                            if (lf.LogFileHeader.DTDatumIdo > _dtUtolsoNaploFile)
                                _dtUtolsoNaploFile = lf.LogFileHeader.DTDatumIdo;

                            // The read index moves forward only after the file and its records
                            // have been committed. If the write fails, the same file is requested
                            // again on the next pass.
                            _olvasasiFileSorszam += 1;
                            // Both indexes move together after a good file.
                            _adatbazisFileSorszam = _olvasasiFileSorszam;

                            // Restarts are counted only after the file has been stored.
                            _naploFileAction(lf);
                        }
                        else
                        {
                            // On a device error, the raw reply data is kept for the placeholder.
                            arrayData = pv.FileAdat;

                            // Device read error codes are mapped to the Serult codes stored with
                            // the placeholder row. Unknown codes become 254.
                            switch (pv.Error)
                            {
                                case 1: lf.Serult = 8; break; //EL_NOT_FOUND
                                case 2: lf.Serult = 9; break; //EL_READ_SIZE_ERROR
                                case 3: lf.Serult = 10; break; //EL_FAT_CLUSTER_ERROR
                                case 4: lf.Serult = 11; break; //EL_EMPTY_FILE_LENGTH
                                case 5: lf.Serult = 12; break; //EL_FILE_LENGTH_ERROR
                                case 6: lf.Serult = 15; break;  //EL_FILE_IO_ERROR
                                case 7: lf.Serult = 13; break; //EL_WRONG_REQ_INDEX
                                default: lf.Serult = 254; break;
                            }
                            // Example: device error 6 is stored as code 15.
                            throw new LogException(lf.Serult, LogError.GetLogErrorString(lf.Serult));

                        }
                    }
                    catch (PacketException)
                    {
                        // A malformed or failed packet is recorded as damage code 4, so it goes
                        // through the same skip-and-store path.
                        throw new LogException(4, LogError.GetLogErrorString(4));
                    }

                    #endregion
                }
                catch (LogException ex)
                {
                    this.LogException(ex, "_naploOlvasoLogicWithFileId", String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
                    //sérülés típusa
                    LogFileWithFileId lfSzerult = new LogFileWithFileId();
                    // The placeholder header uses the read index and the current server time
                    // rather than any time from the file.
                    lfSzerult.Serult = ex.Serult;
                    lfSzerult.Adat = arrayData;
                    lfSzerult.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    lfSzerult.LogFileHeader.DateTime = new MicroDateTime(TalsaTix.Classes.DateTimeServer.Instance.DTNow);
                    lfSzerult.LogFileHeader.DTDatumIdo = lfSzerult.LogFileHeader.DateTime.ToDateTime();

                    // The damaged file is skipped by moving the read index past it, so the same
                    // broken file is not requested again on every pass. A placeholder row with the
                    // error code is stored in its place.
                    _olvasasiFileSorszam += 1;

                    try
                    {
                        // The placeholder row is written in its own transaction.
                        _dm.DBPort.BeginTransaction(true);
                        DBNaploFile3 dbNf = new DBNaploFile3(
                     (Int32)EszkozRekordId,
                     lfSzerult.LogFileHeader.FileIndex,
                     lfSzerult.LogFileHeader.ReadFileIndex,
                     (Int16)lfSzerult.LogFileHeader.LogFileCount,
                     (Int32)lfSzerult.LogFileHeader.LogFileLength,
                     (Int16)lfSzerult.LogFileHeader.SzoftverVerzio,
                     (Int16)lfSzerult.CRC[0],
                     (Int16)lfSzerult.CRC[1],
                     lfSzerult.LogFileHeader.DTDatumIdo,
                     lfSzerult.Serult,
                     _statusExtendedPacket.StatusPacket.WriteFileIndex,
                     lfSzerult.Adat);
                        _repoNaplo.NaploFileRegisztracio(dbNf);

                        _dm.DBPort.Commit();

                        // The stored index follows the skip once the placeholder is committed.
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        // A fresh status gives the device's current write index for the check
                        // below.
                        _getStatusExtended(_statusExtendedPacket);

                        //Ha napló sérülés volt le kell kérni az is készüléktől a szférképen lévő legnagyobb fileIndexet
                        if (ex.Serult == 8 || ex.Serult == 13 || ex.Serult == 10)
                        {
                            // Csak akkor rohangálunk át, ha a tárba eldobhatóan sok rekord lett naplózva.
                            if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex && (_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex) > _olvasasiFileSorszam)
                                _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                            // Example: WriteFileIndex 5000, MaxNaploIndex 4096, and read index 101
                            // after the skip give 5000-4096 = 904 > 101, so reading continues at
                            // 904. With WriteFileIndex 4000 the index stays at 101.
                            // _adatbazisFileSorszam is not moved by this jump.
                            LogInformation(String.Format("OlvasásiFileSorszám átállítása {0}-re", _olvasasiFileSorszam));
                        }
                    }
                    catch (Exception innerEx)
                    {
                        // If the placeholder cannot be stored, the read index has already moved
                        // forward. The session is dropped, and the next connection resumes from
                        // the last stored file (StartProcess reads it from the database).
                        _dm.DBPort.Rollback();
                        // The error is logged with the read index, which is already past the
                        // damaged file.
                        this.LogException(innerEx, "_naploOlvasoLogic", String.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                        this.IsConnected = false;
                        _pd.Disconnect();
                    }

                    try
                    {
                        // A mail is sent for each damaged file, whether or not its placeholder was
                        // stored.
                        Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                                NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception innerEx)
                    {
                        this.LogException(innerEx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                }
                catch (TalsaTix.DatabaseManager.DBException ex)
                {
                    // Database errors are mailed and rethrown. The read index has not moved, so
                    // the same file is tried again.
                    this.LogException(ex, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                                NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception innerEx)
                    {
                        this.LogException(innerEx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }
                catch (TalsaTix.Communications.CommunicationException ex)
                {
                    // Link errors are logged and rethrown without a mail.
                    this.LogException(ex, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    throw ex;
                }
                catch (Exception ex)
                {
                    // Any other error is also mailed and rethrown to MainProcess.
                    this.LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        Program.SendHibaEmail(String.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                                NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception innerEx)
                    {
                        this.LogException(innerEx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }
                finally
                {
                    // Runs for every outcome, including rethrown errors, so the display counts
                    // stay current.
                    _setSzinkronizalatlanNaplokSzama();
                    // The status packet is rebuilt only when the newest logged status is at least
                    // as recent as the one currently shown.
                    if (_utolsoNaploStatus.DTDatumIdo >= _ap.DTDatumIdo)
                    {
                        // Any newer status found in the stored file is shown and saved here.
                        _refreshAllapotPacket();
                    }
                    // Marks the display for the next refresh pass.
                    _isDeviceInformationChanged = true;
                }
            }
        }

        /// <summary>
        /// Stores the file row and all its records in one transaction, so a failure leaves none of
        /// them behind.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId lf)
        {
            Int64 id = 0;
            try
            {
                // The file row is built from the header before the records are unpacked.
                DBNaploFile3 dbNf = new DBNaploFile3(
                    (Int32)EszkozRekordId,
                    lf.LogFileHeader.FileIndex,
                    lf.LogFileHeader.ReadFileIndex,
                    (Int16)lf.LogFileHeader.LogFileCount,
                    (Int32)lf.LogFileHeader.LogFileLength,
                    (Int16)lf.LogFileHeader.SzoftverVerzio,
                    (Int16)lf.CRC[0],
                    (Int16)lf.CRC[1],
                    lf.LogFileHeader.DTDatumIdo,
                    lf.Serult,
                    _statusExtendedPacket.StatusPacket.WriteFileIndex,
                    lf.Adat);

                //Dekódolom a file adatott (logokat leválogatom)
                LogFileWithFileId.FileAdatKibontasWithFileId(lf);

                // The transaction begins after unpacking, so unpacking errors happen before any
                // insert.
                _dm.BeginTransaction(true);
                _repoNaplo.NaploFileRegisztracio(dbNf);

                // Records are inserted in array order, and the newest status record is tracked
                // along the way.
                foreach (BaseLogPacket b in lf.BaseLogArray)
                {
                    if (b.ILog is WeatherStationFullStatusPacket)
                    {
                        // Keeps the newest status record; its error byte becomes the device fault
                        // flag.
                        if (b.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
                        {
                            _utolsoNaploStatus = b;
                        }
                    }
                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    String sql = _createRekordSqlWithFileId(b, lf, out parameters);
                    // An empty SQL string (power-on records) means nothing is inserted.
                    if (!String.IsNullOrEmpty(sql))
                        id = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);
                }
                // The fault setting is written only when it changes, inside the same transaction.
                Byte eh = ((_utolsoNaploStatus.ILog as WeatherStationFullStatusPacket)).Error;
                // Error byte of the newest known status. It may still be the value from
                // StartProcess when this file has no status record.
                if (eh != _eszkozHibaPC)
                {
                    this._repoBeallitasokPC.BeallitasPCSet(EszkozRekordId, ESZKOZ_HIBA, eh.ToString(), "");
                    _eszkozHibaPC = eh;
                }
                _dm.Commit();
            }
            catch (Exception ex)
            {
                // Rollback removes the file row and any records already inserted. The error goes
                // on to the log reader.
                _dm.Rollback();
                this.LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
        }

        /// <summary>
        /// A restart record (0x01) increments the restart counter.
        /// </summary>
        private void _naploFileAction(LogFileWithFileId logFile, bool isLyuk = false)
        {
            try
            {
                foreach (BaseLogPacket d in logFile.BaseLogArray)
                {
                    switch (d.LogTipus)
                    {
                        // Only type 0x01 triggers an action. Other types pass through unchanged.
                        case 0x01:
                            {
                                _deviceInformation.DBDevice.UjraindulasokSzama += 1;
                                _isDeviceInformationChanged = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, because the file is already stored.
                this.LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        //
        // Ez lesz a fileId-val kibővített rekord sql kezelő logika.
        //

        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            // Starts empty, so the power-on case returns no parameters.
            parameters = new List<IDbDataParameter>();

            //Ha POWERON rekord
            if (baseLog.LogTipus == 0x0A)
                //Log típus (0x0A)-os bejegyzés (power on) nem kerülhet be az adatbázisba!
                return "";
            //Ha mérési rekord
            else if (baseLog.LogTipus == 0x82)
            {
                // The insert is built in three parallel parts: column names, value placeholders
                // named @par_ plus the column name, and parameters with the same names. A column
                // added to one part must be added to the other two.
                StringBuilder sql = new StringBuilder();
                sql.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevMeres));


                StringBuilder values = new StringBuilder();

                values.Append(" values (@par_datum_ido, @par_log_tipus ");
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                // The device log type is mapped to the stored log type per device type.
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                // Null when ILog is not a WeatherStationMeasure130Packet.
                WeatherStationMeasure130Packet ps = baseLog.ILog as WeatherStationMeasure130Packet;

                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_DATA_1.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_DATA_2.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_DATA_3.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_DATA_4.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_DATA_5.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_PTEMP_C.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_AIRTC.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RH.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_SLRW.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_SLRKJ.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_T107_C.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_LWMW.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_LWMDRY.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_LWMCON.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_LWMWET.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_VW_1.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_PA_US_1.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_VW_2.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_PA_US_2.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_VW_3.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_PA_US_3.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_WS_MS.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_WINDDIR.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RAIN_MM.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_1.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_2.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_3.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_4.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_5.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_6.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_7.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_8.OszlopNev));
                sql.Append(String.Format("{0},", DBEszkozNaploAdat.M_CR1000_RTIME_9.OszlopNev));
                // The last column has no trailing comma, because the closing parenthesis is added
                // at the end.
                sql.Append(String.Format("{0}", DBEszkozNaploAdat.M_CR1000_DATA_35.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_1.OszlopNev), ps.Data1));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_2.OszlopNev), ps.Data2));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_3.OszlopNev), ps.Data3));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_4.OszlopNev), ps.Data4));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_5.OszlopNev), ps.Data5));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev), ps.BattV));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_PTEMP_C.OszlopNev), ps.PTemp_C));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_AIRTC.OszlopNev), ps.AirTC));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RH.OszlopNev), ps.RH));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_SLRW.OszlopNev), ps.SlrW));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_SLRKJ.OszlopNev), ps.Slrkj));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_T107_C.OszlopNev), ps.T107_C));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_LWMW.OszlopNev), ps.LWmW));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_LWMDRY.OszlopNev), ps.LWMDry));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_LWMCON.OszlopNev), ps.LWMCon));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_LWMWET.OszlopNev), ps.LWMWet));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_VW_1.OszlopNev), ps.VW_1));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_PA_US_1.OszlopNev), ps.PA_uS_1));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_VW_2.OszlopNev), ps.VW_2));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_PA_US_2.OszlopNev), ps.PA_uS_2));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_VW_3.OszlopNev), ps.VW_3));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_PA_US_3.OszlopNev), ps.PA_uS_3));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_WS_MS.OszlopNev), ps.WS_ms));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_WINDDIR.OszlopNev), ps.WindDir));

                // Example: EsoKalibracio 100 scales 2.0 to 2.0*(50/100) = 1.0, and 25 makes it
                // 4.0. A setting of 0 or a NaN reading leaves the value as read. The result is
                // rounded to 6 decimals.
                Single rain = ps.Rain_mm;
                if (!Single.IsNaN(rain))
                {
                    UInt32 eso = _settingsPacketPC.EsoKalibracio;
                    if (eso != 0)
                    {
                        //ha nem 0 akkor számolunk
                        rain = rain * (50f / (Single)eso);
                        rain = (Single)Math.Round((Double)rain, 6);
                    }
                }
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RAIN_MM.OszlopNev), rain));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_1.OszlopNev), ps.RTime_1));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_2.OszlopNev), ps.RTime_2));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_3.OszlopNev), ps.RTime_3));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_4.OszlopNev), ps.RTime_4));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_5.OszlopNev), ps.RTime_5));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_6.OszlopNev), ps.RTime_6));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_7.OszlopNev), ps.RTime_7));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_8.OszlopNev), ps.RTime_8));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_9.OszlopNev), ps.RTime_9));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_35.OszlopNev), ps.Data35));

                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_1.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_2.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_3.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_4.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_5.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_PTEMP_C.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_AIRTC.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RH.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_SLRW.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_SLRKJ.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_T107_C.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_LWMW.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_LWMDRY.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_LWMCON.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_LWMWET.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_VW_1.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_PA_US_1.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_VW_2.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_PA_US_2.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_VW_3.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_PA_US_3.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_WS_MS.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_WINDDIR.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RAIN_MM.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_1.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_2.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_3.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_4.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_5.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_6.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_7.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_8.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_RTIME_9.OszlopNev));
                values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.M_CR1000_DATA_35.OszlopNev));

                // The @id return parameter receives the new row id from the "returning id" clause.
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                sql.Append(")");
                values.Append(")");
                // The result has the shape insert into <table>(datum_ido, log_tipus, col1, ...,
                // colN) values (@par_datum_ido, @par_log_tipus , @par_col1, ...) returning id.
                return String.Format("{0} {1} returning id", sql.ToString(), values.ToString());
            }
            else
            {
                // Status records go to the plain table with six status columns.
                if (baseLog.ILog is WeatherStationFullStatusPacket)
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));


                    StringBuilder values = new StringBuilder();

                    values.Append(" values (@par_datum_ido, @par_log_tipus ");
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                    WeatherStationFullStatusPacket ps = baseLog.ILog as WeatherStationFullStatusPacket;

                    sql.Append(String.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                    sql.Append(String.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                    sql.Append(String.Format("{0},", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                    sql.Append(String.Format("{0},", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev));
                    sql.Append(String.Format("{0},", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                    sql.Append(String.Format("{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));

                    // These six values come straight from the status packet, in the same order as
                    // the columns.
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), ps.Allapot));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), ps.Error));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), ps.Riasztas));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev), ps.GSMStatusz));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev), ps.GSMTereroSzazalek));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev), ps.AkkuFeszultseg));

                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev));
                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));

                    parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                    sql.Append(")");
                    values.Append(")");
                    return String.Format("{0} {1} returning id", sql.ToString(), values.ToString());
                }
                else
                {
                    // Any other record type goes to the spec table as a hex string of its raw
                    // data.
                    StringBuilder sql = new StringBuilder();
                    sql.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));

                    StringBuilder values = new StringBuilder();

                    values.Append(" values (@par_datum_ido, @par_log_tipus ");
                    // A record with no ILog stores the hex of an empty array.
                    Byte[] arrayData = new Byte[0];
                    if (baseLog.ILog != null)
                        arrayData = baseLog.ILog.Adat;

                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                    parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                    sql.Append(String.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));

                    // The hex text of the raw data is cut to 250 characters to fit the column.
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(arrayData), 250)));

                    values.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));

                    parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, System.Data.ParameterDirection.ReturnValue));

                    sql.Append(")");
                    values.Append(")");
                    return String.Format("{0} {1} returning id", sql.ToString(), values.ToString());
                }
            }
        }
        private void _ciklusIdoRefreshLogic()
        {
            // Every 10 seconds, the time since the pass started is shown. Example: a TickCount of
            // 1000500 at the start of the pass and 1000730 now gives 230.
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // Time in ms since the current pass started, cast to UInt16.
                _ap.CiklusIdo = (UInt16)(Environment.TickCount - _tickcount);
                _isDeviceInformationChanged = true;
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        private void _setSzinkronizalatlanNaplokSzama()
        {
            // Example: write index 120 and read index 100 give 20 files not yet read.
            this._ap.ReadIndex = this._olvasasiFileSorszam;
            this._ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            // When the read index is ahead of the write index, the unsynchronised count shows 0
            // instead of a negative value.
            if (_ap.WriteIndex >= _ap.ReadIndex)
                this._ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
            else
                this._ap.SzinkronizalatlanNaplokSzama = 0;
        }

        private void _refreshAllapotPacket()
        {
            // The cast relies on ILog being a status packet. Later replacements are only records
            // whose ILog is a WeatherStationFullStatusPacket.
            LogDebug(String.Format("Utolsó napló státusz{0}", (((_utolsoNaploStatus.ILog as WeatherStationFullStatusPacket)).ToStringAll())));
            this._ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
            this._ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as WeatherStationDisplayStatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.ILog as WeatherStationFullStatusPacket);
            // Unlike the live-status refresh, this one also saves the state to the device record.
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, this._ap.ToBytes());
            _setSzinkronizalatlanNaplokSzama();
        }

        private void _refreshAllapotPacketFromStatusz()
        {
            // The server time is used because the live status carries no log timestamp.
            this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            this._ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as WeatherStationDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.WeatherStationFullStatusPacket);
            _isDeviceInformationChanged = true;
        }

        private void _atkuldesMasikSzerverre(int port, DBParancs parancs)
        {
            // The port is set first and outside the try, so a failure there reaches the command
            // loop. A failed reset is only logged, and the link is closed once the reset has been
            // tried.
            _setPortSetting(port);
            try
            {
                _reset(parancs);
            }
            catch (Exception ex) { this.LogException(ex, "_atkuldesMasikSzerverre", ""); }
            finally { this.IsConnected = false; _pd.Disconnect(); }
        }

        #endregion

        #region FileId-val kibővített parancsok

        // Log file lekérdezése file id-val
        // Paraméterek: file sorszám
        // Visszatérési érték: log file
        // Kivétel: CommunicationException
        private LogReadResponseWithFileId _getLogFileWithFileId(UInt32 fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));

            LogReadResponseWithFileId pv = new LogReadResponseWithFileId();
            BasePacketWithData valasz = new BasePacketWithData(pv);

            // The index is sent as the four bytes from BitConverter.GetBytes, in host byte order.
            // The reply is decoded into pv, which is returned whatever the call result.
            CallCommand(new BasePacketWithDataArray(Command.NAPLO, System.BitConverter.GetBytes(fileSorszam)), valasz, Timeout);

            return pv;
        }

        #endregion

        /// <summary>
        /// Beállítások leérdezése
        /// Hiba esetén kivételt dob! Adat hiba esetén DataException kivételt, egyébként CommunicationException kivételt dob!
        /// </summary>
        /// <returns></returns>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));

            BasePacket packetLekerdezes = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData responseLekerdezes = new BasePacketWithData(settingsPacket);
            // The reply is decoded straight into the given settings packet.
            return CallCommand(packetLekerdezes, responseLekerdezes, Timeout);
        }

        /// <summary>
        /// Beállítások beállítása
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");

            //A beállítás csomag összeállítása
            BasePacketWithData commandSetParams = new BasePacketWithData(settings);
            // The packet is addressed to this device and sent with SET_SETTINGS_ALL. The command,
            // when given, goes with it.
            commandSetParams.Address = this.DeviceAddress;
            commandSetParams.Command = Command.SET_SETTINGS_ALL;
            BasePacket valasz = new BasePacket();
            return CallCommand(commandSetParams, valasz, Timeout, parancs);
        }

        /// <summary>
        /// Port beállítása
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool _setPortSetting(int port)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz port beállításának küldése. port: {0}", port);

            byte cim = 0x02;
            // The port is sent as its low two bytes, low byte first on a little-endian host.
            // Values above 65535 are truncated.
            byte[] dataPort = BitConverter.GetBytes((UInt16)port);

            //A beállítás csomag összeállítása
            BasePacketWithDataArray PortDataSetting = new BasePacketWithDataArray();
            // Example: port 5020 is 0x139C, so the data is {0x02, 0x9C, 0x13} on a little-endian
            // host.
            PortDataSetting.Adatok = new byte[] { cim, dataPort[0], dataPort[1] };
            PortDataSetting.Command = Command.SET_SETTING;

            BasePacket valasz = new BasePacket();
            return CallCommand(PortDataSetting, valasz, Timeout);
        }

        /// <summary>
        /// Beállítások verziajának beállítása
        /// </summary>
        /// <param name="verzio"></param>
        private void _setSettingsVersion(UInt16 verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));

            // The first byte 0 goes before the version, which is sent low byte first with the same
            // 0x40 command as the port setting.
            byte[] arrayAdatok = new byte[3];
            arrayAdatok[0] = 0;
            // Example: version 258 (0x0102) gives {0, 0x02, 0x01} on a little-endian host.
            byte[] arrayVersion = BitConverter.GetBytes(verzio);
            arrayAdatok[1] = arrayVersion[0];
            arrayAdatok[2] = arrayVersion[1];

            BasePacketWithDataArray responseVersionArray = new BasePacketWithDataArray(Command.SET_SETTING, arrayAdatok);
            CallCommand(responseVersionArray, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Ora pontositasara szerver oldali ido elkuldese.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Ora pontosito."));
            // The clock is always set to UTC.
            PacketOraPontositoSzerver packet = new PacketOraPontositoSzerver(DateTime.UtcNow);
            // The time packet is addressed to this device, and the command, when given, goes with
            // the call.
            BasePacketWithData commandSetParams = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, packet);
            CallCommand(commandSetParams, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Probal lekerdezni az eszkozt. Ha sikerult felulirni a status ot.
        /// </summary>
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData valasz = new BasePacketWithData(idExtendedPacket);
            // ID_NEW is sent with the single data byte 0x45, as is the status request below. The
            // reply is decoded into the given packet.
            return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), valasz, Timeout);
        }

        /// <summary>
        /// Státusz lekérdezése
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData valasz = new BasePacketWithData(statusPacket);
            // The reply is decoded into the given status packet.
            return CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 0x45 }), valasz, Timeout);
        }

        /// <summary>
        /// Reset parancs
        /// </summary>
        private void _reset(DBParancs parancs)
        {
            // The reset packet carries the command record id.
            BasePacketWithData requestCommand = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket valasz = new BasePacket();
            CallCommand(requestCommand, valasz, Timeout, parancs);
        }

        //
        // Gyári állapot parancs fileIdvel
        // Paraméterek: FileSorszám, parancs
        // Visszatérési érték: ellenörzött és eszköz bejegyzése megtörtént
        //
        private bool _gyariAllapot(UInt32 fileSorszam, DBParancs parancs)
        {
            // The packet carries the command id and the next file index.
            PacketGyariAllapotWithFileId packet = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", packet.RecordId, packet.FileIndex));
            BasePacket deviceResult = new BasePacket();
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, packet), deviceResult, Timeout, parancs);
        }

        //
        // Inic parancs fileIdvel
        // Paraméterek: FileSorszám, parancs
        //
        private void _inic(UInt32 fileSorszam, DBParancs parancs)
        {
            // The parameter version is set to 0 before the init command is sent.
            _setSettingsVersion(0);
            // The init packet carries the next file index and the command id.
            PacketInicWithFileId packet = new PacketInicWithFileId(fileSorszam, parancs.Id);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));

            BasePacketWithData commandSetParams = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, packet);
            CallCommand(commandSetParams, new BasePacket(), Timeout, parancs);
        }

        private bool _ping()
        {
            // Sends PING with the single byte 0xaf and expects a one-byte reply buffer.
            BasePacketWithDataArray pingRequestPacket = new BasePacketWithDataArray(Command.PING, new byte[] { 0xaf });
            BasePacketWithDataArray pingResponsePacket = new BasePacketWithDataArray { Adatok = new byte[1] };
            return CallCommand(pingRequestPacket, pingResponsePacket, Timeout);
        }

        /// <summary>
        /// Alvás parancs
        /// </summary>
        private void _sleep(DBParancs parancs = null)
        {
            PacketSleep ps = new PacketSleep();
            // The sleep packet is addressed to this device, and the command, when given, goes with
            // the call.
            BasePacketWithData commandSetParams = new BasePacketWithData(Command.SLEEP, DeviceAddress, ps);
            CallCommand(commandSetParams, new BasePacket(), Timeout, parancs);
        }

        private void _atcsatolas(DBParancs parancs = null)
        {
            KeepPacket kp = new KeepPacket();
            // Uses the raw command byte 0x2A instead of a named Command constant.
            BasePacketWithData commandSetParams = new BasePacketWithData(0x2A, DeviceAddress, kp);
            CallCommand(commandSetParams, new BasePacket(), Timeout, parancs);
        }
    }
}
