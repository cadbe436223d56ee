/*
 * Drives one RFID reader device over its packet channel and mirrors the device's data into the
 * database. StartProcess identifies the device, registers the connection, runs a queued firmware
 * update if one is waiting, and loads the stored state, settings and log position. MainProcess is
 * then called repeatedly and runs a fixed sequence of timed steps, each gated by its own DateTime
 * field that the step moves forward after it runs. The steps compare the versions and write index
 * held in _statusExtendedPacket with database values, resend settings and the card group, card and
 * index tables when they differ, execute queued commands and read at most one log file per cycle.
 * After a successful send a step writes the new version into _statusExtendedPacket itself, so the
 * same data is not sent again before the next status read replaces those values; EndProcess then
 * records the disconnect and saves counters, state and error flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Devices;
using TalsaTix.Log;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Xml;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    /// <summary>
    /// One instance serves one device record for one connection. The repositories, channel and form
    /// fields used below are inherited from Device, and every step reaches the device through
    /// CallCommand.
    /// </summary>
    public class RFIDReader4PinDevice : Device, IDevice
    {
        #region fields

        //eszköz tábla nevek
        private string _naploTablaNev;
        /// <summary>
        /// Both names are built from the device record id in the constructor. Full-status log
        /// entries are inserted into _naploTablaNev, and every other entry, including rows for
        /// unknown cards, goes into _naploTablaNevSpec.
        /// </summary>
        private string _naploTablaNevSpec;
        
        //file sorszámok
        private uint _adatbazisFileSorszam;
        /// <summary>
        /// _olvasasiFileSorszam is the number of the next log file to request from the device.
        /// _adatbazisFileSorszam is set equal to it after each stored file and is the file number
        /// sent with the factory-state and initialisation commands.
        /// </summary>
        private uint _olvasasiFileSorszam;
        /// <summary>
        /// The settings version last read from the database. _beallitasLogic compares it with the
        /// ParamsVersion reported by the device to decide whether settings must be sent.
        /// </summary>
        private ushort _beallitasVerzio;

        /// <summary>
        /// Created empty in the constructor. StartProcess copies the IsGenerated flag from the
        /// database list only for types this list already contains, and EndProcess writes the list
        /// back into DBDevice before saving its XML.
        /// </summary>
        private HibaItemList _hibaItemList;

        #region Thread logika variables

        /// <summary>
        /// Each of these fields holds the earliest time its step may run again. A step runs when
        /// the time is already past and then sets the next time, so the period is measured from the
        /// end of the previous run.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtKartyaCsoportTablaLogic;
        private DateTime _dtKartyaTablaLogic;
        private DateTime _dtIndexTablaLogic;

        /// <summary>
        /// This field is not set in the constructor, so it starts at DateTime.MinValue and the
        /// state is written to the database in the first MainProcess cycle.
        /// </summary>
        private DateTime _dtEszkozAllapotFrissitesAdatbazisbaLogic;

        #endregion Thread logic variables

        /// <summary>
        /// Filled by the extended ID request in StartProcess. It also carries the device's log
        /// capacity (MaxNaploIndex) and the id of the last command record the device reports.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        /// <summary>
        /// Filled by the plain ID request, then replaced by the IDPacket inside the extended reply.
        /// Its serial number names the bootloader resume file.
        /// </summary>
        private IDPacketNew _idPacket;
        /// <summary>
        /// The latest status reply. Several steps overwrite its version fields and write index
        /// locally after a successful exchange, and the next status read replaces them with the
        /// device's own values.
        /// </summary>
        private StatusExtendedPacket _statusExtendedPacket;

        /// <summary>
        /// Loaded from the database in StartProcess and after a settings change. _setSettingsAll
        /// replaces it with the packet being sent, and _getSettingsAll fills it from the device;
        /// the relay command reads its relay time from it.
        /// </summary>
        private RFIDReader4PinParameters _settingsPacket;
        /// <summary>
        /// Server-side settings; only the status period and log time source are taken from it, in
        /// _calcSettingsPCVariables.
        /// </summary>
        private ParametersPC _settingsPacketPC;

        /// <summary>
        /// The display object. Each time it changes, its Verzio is increased before
        /// AddDeviceInformation is called with _dbpwd, which wraps this object.
        /// </summary>
        public DeviceInformation _deviceInformation;
        /// <summary>
        /// Created and registered in StartProcess once the serial number is known. It stays null
        /// when StartProcess stops on a serial number of 0, which is why EndProcess checks it.
        /// </summary>
        private DBCsatlakozas _dbCsatlakozas;

        /// <summary>
        /// Created in StartProcess after the firmware check, so it is still null if StartProcess
        /// returned earlier; EndProcess checks for that before saving it.
        /// </summary>
        public RFIDReader4PinAllapotPacket _ap;

        /// <summary>
        /// Milliseconds between status reads, taken from the PC settings.
        /// </summary>
        private uint _statuszLekerdezesPeriodusIdo;

        /// <summary>
        /// Number of firmware bytes per flash write packet. It is also the step by which the flash
        /// address moves and is written into the resume file.
        /// </summary>
        private static int PACKETSIZE = 192;

        /// <summary>
        /// The queue of database commands for this device. It is loaded in StartProcess and
        /// whenever IsUjParancs is set, and emptied after each run of _parancsElvegzoLogic.
        /// </summary>
        private List<DBParancs> _listCommands;

        /// <summary>
        /// When not null, _asyncParameterVerzioValaszLogic acknowledges it to the device and copies
        /// its version into the local status.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        private DateTime _dtStatusLogic;

        /// <summary>
        /// Copied into each log file header before the file is parsed; set by
        /// _calcSettingsPCVariables.
        /// </summary>
        private bool _isNaploIdoSzerver;
        #endregion

        /// <summary>
        /// Created at the start of StartProcess from the shared database manager.
        /// </summary>
        private RFIDReader4PinNaploRepository _repoRFIDReader4PinNaplo;

        #region BootLoader

        /// <summary>
        /// The firmware folder sits under the program path. It is static, so it is computed once
        /// for the type.
        /// </summary>
        private static String FIRMWAREDIRECTORY = System.IO.Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
        
        /// <summary>
        /// This method flashes the firmware with the given version byte to the device. It returns
        /// true only when every packet was written and the restart command was sent.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            // Any exception is logged and rethrown. The finally block below runs on every path,
            // including the early returns.
            try
            {
                // Stays false on every early return and becomes true only after the restart
                // command is sent.
                bool success = false;

                // The firmware is written even when the versions already match. The match is only
                // logged.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    //így is felülírja
                    DeviceLogger.AddLog(
                        String.Format("{0}", GyariSzam),
                        LogLevel.Information,
                        " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).",
                        _idPacket.SzoftverVerzio,
                        verzio);
                }
                
                    // This message is written on every call, whether or not the versions matched.
                    DeviceLogger.AddLog(
                        String.Format("{0}", GyariSzam),
                        LogLevel.Information,
                        " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!",
                        _idPacket.SzoftverVerzio,
                        verzio);
                   

                // Reads the whole file found for this device type and version; null means no
                // matching file.
                byte[] firmwareData = GetFirmwareData(verzio);
                if (firmwareData == null)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                        "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return success;
                }

                #region hexenc levagasa

                // The marker bytes are compared one by one with the start of the file.
                byte[] hexenc = TalsaTix.Communications.Packets.GetBytesFromString("HEXENC");
                bool isHEXENC = true;
                // This loop indexes firmwareData up to the marker length, so the file must be at
                // least six bytes long.
                for (int i = 0; i < hexenc.Length; i++)
                {
                    // The first differing byte ends the comparison.
                    if (firmwareData[i] != hexenc[i])
                    {
                        isHEXENC = false;
                        break;
                    }
                }
                // Only files that start with the marker lose their header; plain files are sent as
                // read.
                if (isHEXENC)
                {
                    #region hexcenc levágása
                    // When the file starts with the "HEXENC" marker, a fixed 16-byte header is
                    // dropped before flashing, so the device receives only the payload. A file of
                    // 1,040 bytes, for example, leaves 1,024 bytes to write.
                    byte[] firmwarewithoutHEXENC = new byte[firmwareData.Length - 16];
                    // Copies everything after the first 16 bytes into the shorter array.
                    Buffer.BlockCopy(firmwareData, 16, firmwarewithoutHEXENC, 0, firmwarewithoutHEXENC.Length);
                    firmwareData = firmwarewithoutHEXENC;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,"A firmware elejerol a hexenc levagva!");

                    #endregion
                }

                #endregion
                #region Eszközcím szinkornizálás

                // k counts the synchronisation attempts.
                int k;
                k = 0;
                bool isAddressSynced = false;
                // Address synchronisation is tried up to five times. If all five attempts fail,
                // the update stops before anything is erased.
                for (k = 0; k < 5; k++)
                {
                    // Each attempt passes the device address, the device type id and the serial
                    // number. The first true result ends the loop.
                    if (_pd._AddrSyncLogic(DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                    {
                        isAddressSynced = true;
                        break;
                    }
                }

                // A failed synchronisation returns false before any command reaches the flash.
                if (!isAddressSynced) return false;

                #endregion

                #region Clear command
                
                // The flag is false when tested, so the clear command is sent on each call.
                bool sikeresenFelaStorClear = false;
                if (!sikeresenFelaStorClear)
                {
                    BasePacket clearPacket = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray clearPacketResponse = new BasePacketWithDataArray();
                    // The clear command must be acknowledged with a nonzero first data byte before
                    // the flash is written. A zero byte or no reply at all stops the update.
                    if (!CallCommand(clearPacket, clearPacketResponse, Timeout))
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                           "Clear parancsra nem érkezett válasz.");
                        return success;
                    }
                    // The first data byte of the reply is the acknowledgement tested here.
                    if (clearPacketResponse.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                            "Clear parancs végrehajtása sikertelen volt.");
                        return success;
                    }
                }

                #endregion

                // The request starts at flash address 0 with a PACKETSIZE buffer. The same request
                // and response objects are reused for every packet, and ms.Read fills Data in
                // place.
                FlashWriteRequestPacket fwreqp = new FlashWriteRequestPacket(0x00000000,
                    new byte[PACKETSIZE]);
                BasePacketWithData fwreq = new BasePacketWithData(fwreqp);
                fwreq.Command = Command.FLASH_IRAS;
                // fwresp is read after each call through its wrapper fwrep.
                FlashWriteResponsePacket fwresp = new FlashWriteResponsePacket();
                BasePacketWithData fwrep = new BasePacketWithData(fwresp);

                //szektor írás
                int hibaCounter = 0;
                // The stream reads the image in PACKETSIZE pieces. An image of 400 bytes gives
                // reads of 192, 192, 16 and then 0.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(firmwareData))
                {
                    // The first piece is read before the loop so the loop condition can test it.
                    int bytes = ms.Read(fwreqp.Data, 0, PACKETSIZE);

                    // i starts at 1 and grows after each confirmed packet, so after the increment
                    // it holds the number of the next packet, which is what the resume file
                    // stores.
                    int i = 1;
                    // ms.Read returns 0 at the end of the image, which ends the loop. The last
                    // packet can be partly filled; its remaining bytes still hold data from the
                    // previous read, because the buffer is reused.
                    while (bytes > 0)
                    {
                        if (bytes <= 0)
                        {
                            break;
                        }

                        // Each write waits a fixed 10,000 ms instead of Timeout. No reply at all
                        // ends the update at once, while a rejected write is retried.
                        if (!CallCommand(fwreq, fwrep, 10000))
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", fwreq.PacketID,
                                fwreqp.FlashAddress);
                            return success;
                        }
                        // A reply arrived but reports failure.
                        if (!fwresp.IsSuccess)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", fwreq.PacketID,
                                fwreqp.FlashAddress, fwresp.IsSuccess);
                            hibaCounter++;
                            // hibaCounter is reset after each success, so only failures that
                            // follow one another directly count toward the limit.
                            if (hibaCounter > 5)
                            {
                                // The sixth consecutive rejection of the same packet ends the
                                // update with false.
                                DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return success;
                            }

                        }
                        else
                        {
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug,
                                "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}",
                                fwreq.PacketID,
                                fwreqp.FlashAddress, i);

                            // A success clears the count of consecutive rejections.
                            hibaCounter = 0;
                            
                            // The flash address moves forward only after a confirmed write. A
                            // rejected packet is resent at the same address with the same data,
                            // and a sixth consecutive rejection ends the update.
                            fwreqp.FlashAddress += (uint)PACKETSIZE;
                            // The next piece is read only after a confirmed write, so a retry
                            // resends the same bytes.
                            bytes = ms.Read(fwreqp.Data, 0,PACKETSIZE);

                            // The progress is the share of the file written so far, as a
                            // percentage. With 192-byte packets and a 19,200-byte image, the tenth
                            // successful packet gives 10 * 192 / 19200 * 100 = 10.
                            byte ido = (byte)(((double)(i++) * (double)PACKETSIZE / firmwareData.Length) * 100);
                            DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug,"Letöltése állapota: {0}%", ido);

                            // A failure to save the resume file is only logged; flashing
                            // continues.
                            try
                            {
                                // The resume file is named after the serial number and holds three
                                // lines: the version, the packet size and the next packet counter.
                                System.IO.File.WriteAllLines(System.IO.Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), i.ToString()});
                            }
                            catch (Exception e)
                            {
                                this.LogException(e, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            // The progress is shown by raising Verzio and handing the display
                            // packet to the form.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = ido;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);

                        }
                        
                        FileInfo fi;
                        bool isHex;
                        // The firmware file is looked up again after every packet. If it
                        // disappears from the directory while flashing is in progress, the update
                        // stops, the progress resets and the resume file is deleted.
                        if (GetFirmware(verzio,out fi, out isHex) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);

                            if (System.IO.File.Exists(System.IO.Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                System.IO.File.Delete(System.IO.Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                            }

                            return success;
                        }

                    }
                }

                // After the last packet the resume file is removed, since there is nothing left to
                // resume.
                if (System.IO.File.Exists(System.IO.Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    System.IO.File.Delete(System.IO.Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, String.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }

                // The progress bar is cleared and the display refreshed before the restart
                // command.
                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                // The device address is added to the restart packet, unlike the clear packet
                // above.
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
                // The command that starts the bootloader is sent without waiting for a reply,
                // because the device restarts after receiving it.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes(), null);

                // Success here means every packet was acknowledged and the restart command was
                // sent; no reply from the restarted device is read.
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                success = true;
                return success;
            }
            catch (Exception ex)
            {
                // The rethrown exception reaches the caller: from StartProcess it leaves the
                // method, and in _parancsElvegzoLogic it is caught and the command state is
                // lowered.
                this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
            finally
            {
                // Whatever the outcome, the progress bar is cleared and the display is marked for
                // a refresh on the next cycle.
                _isDeviceInformationChanged = true;
                // The progress is reset again here because the early returns skip the reset above.
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        /// <summary>
        /// This method returns the index of the first occurrence of value within data, or -1 when
        /// there is none.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            // Each start position is tried in turn and bytes are compared while they match. For
            // data {1, 2, 3} and value {2, 3}, position 1 matches both bytes and 1 is returned.
            for (var i = 0; i < data.Length; i++)
            {
                var j = 0;

                // j counts how many bytes of value already match at position i.
                while (data[i + j] == value[j])
                {
                    j++;
                    if (j == value.Length) return i;
                }
            }

            // No start position matched the whole value.
            return -1;
        }

        /// <summary>
        /// This method searches the firmware directory for a file of this device type whose name
        /// carries the requested version. Plain hex files are checked before HEXENC files. It
        /// returns the version when a file is found, otherwise -1.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            // Both outputs are set first, so callers can test fi for null after a failed search.
            fi = null;
            isHexEnc = false;

            // A missing firmware folder gives -1 without searching.
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists) return -1;

            //név eleji azonosító alapján válogatunk
            List<FileInfo> fis = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            // Both lists are built for this device's type id. Plain files are searched first, so
            // when both kinds exist for the same version the plain file is chosen and isHexEnc
            // stays false.
            List<FileInfo> fisEnc = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

            // No candidate files of either kind gives -1.
            if (fis.Count == 0 && fisEnc.Count == 0) return -1;

            foreach (FileInfo f in fis)
            {
                try
                {
                    // An exception while reading one file's version is logged and the search moves
                    // on to the next file.
                    if (GetFileVersion(f) == verzio)
                    {
                        fi = f;
                        return verzio;
                    }
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }

            foreach (FileInfo f in fisEnc)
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
                    this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }
            // No file in either list carries the requested version.
            return -1;
        }

        /// <summary>
        /// The version is the second dot-separated part of the file name. A name with fewer than
        /// three parts, or a part that is not a number, gives version 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            // For a name like name.12.hex the parts are name, 12 and hex, and the version is 12.
            String[] sFile = a.Name.Split('.');
            // A name like name.hex has two parts and gives 0.
            if (sFile.Length < 3) return 0;

            int iVersion = 0;
            // TryParse leaves 0 when the part is not a number, so such a file matches only a
            // request for version 0.
            int.TryParse(sFile[1], out iVersion);

            return iVersion;
        }

        /// <summary>
        /// This method returns the raw bytes of the matching firmware file, or null when no file
        /// matches. It also logs the hardware string so the file name can be checked against it.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            FileInfo fi;
            bool isHex = false;
            // The return value is not used; the found file is taken from fi, and isHex is not used
            // here because BootLoader detects the marker from the bytes.
            GetFirmware(verzio, out fi, out isHex);
            // fi is null when no file carries this version; Exists guards against the file being
            // removed after the search.
            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }

            #region setup
            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), TalsaTix.Log.LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            #endregion
            // The whole file is read into memory, including any marker header, which BootLoader
            // removes.
            byte[] data = System.IO.File.ReadAllBytes(fi.FullName);


            return data;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The log table names carry the device record id, so each device writes to its own tables.
        /// </summary>
        public RFIDReader4PinDevice(DBDevice device)
        {
            // All identifying values come from the database record given here, not from the
            // device.
            DBDevice = device;

            // With record id 7 the tables are ESZKOZ_NAPLO_7 and ESZKOZ_NAPLO_SPEC_7.
            _naploTablaNev = String.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = String.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);

            // The address and serial number from the record are used until StartProcess reads the
            // serial number from the device.
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;
            // MaxErrorCount is the amount by which a failed command's state is lowered. A command
            // at state 5 goes to 2 after one failure.
            MaxErrorCount = 3;
            

            // All timers start at the current time, so every periodic step runs on the first
            // MainProcess cycle.
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtKartyaCsoportTablaLogic = DateTime.Now;
            _dtKartyaTablaLogic = DateTime.Now;
            _dtIndexTablaLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;


            // The error list is new and empty; StartProcess copies flags into it from the
            // database.
            _hibaItemList = new HibaItemList();

            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            _statusExtendedPacket = new StatusExtendedPacket();
            
            // The device starts as connected; the steps set IsConnected to false to end the
            // connection.
            IsConnected = true;
        }

        #endregion

        #region Device fgv.

        /// <summary>
        /// This method runs once per connection. It identifies the device, registers the
        /// connection, runs any pending firmware update and then loads the state, settings and log
        /// position that MainProcess relies on.
        /// </summary>
        public override void StartProcess()
        {
            // The log repository is created for each start from the shared database manager.
            _repoRFIDReader4PinNaplo = new RFIDReader4PinNaploRepository(new DatabaseManager.RepositoryInfo(_dm));
            
            #region ID

            // The result of the ID request is not tested; the serial number read from the packet
            // decides below whether the device is usable.
            _getID(_idPacket);
            _idExtendedPacket.IDPacket = _idPacket;
            // The serial number reported by the device replaces the one taken from the record.
            GyariSzam = _idPacket.GyariSzam;

            // A serial number of 0 in the ID reply means the device cannot be identified, so the
            // channel is dropped before any database record is touched.
            if (_idPacket.GyariSzam == 0)
            {
                Babilon.Szerver.Program.LogInformation(String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(String.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, String.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

            #endregion
            
            
            Babilon.Szerver.Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}",NAME,GyariSzam,DBDevice.Nev,_idPacket.HardverString,_idPacket.SzoftverString,DBDevice.Id));
            // The database record is updated with the data from the ID reply.
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            #region Eszköz entitás integrálása Device entitásba

            
            #region Eszköz hibák
                
            // Only the IsGenerated flag is taken from the stored list, and only for error types
            // already present in _hibaItemList.
            foreach (var hi in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if (_hibaItemList.DictHibaItem.ContainsKey(hi.Tipus))
                    _hibaItemList[hi.Tipus].IsGenerated = hi.IsGenerated;
            }

            #endregion


            // The display object is built from the record, and _dbpwd wraps it so later changes
            // are sent through _dbpwd.
            _deviceInformation = new DeviceInformation(DBDevice);
            _deviceInformation.Verzio = 2;
            // _dbpwd is first created here, so any display update before this point has nothing to
            // send.
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            DBEszkozSeged eszkozSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
            // Reading resumes at the file after the last one stored in the database.
            _adatbazisFileSorszam = (uint)(eszkozSeged.FileSorszam + 1);
            // Both counters start equal. If the stored last file number is 41, both start at 42.
            _olvasasiFileSorszam = _adatbazisFileSorszam;
            
            // The connection is registered with the channel name and the server time, before any
            // command can end the connection, so EndProcess can close the record.
            _dbCsatlakozas = new DBCsatlakozas() { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            #endregion

            // Commands are loaded before the extended ID and status reads, so a firmware update
            // runs as early as possible.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            
            #region BootLoader

            // A queued firmware update is handled before anything else. Whether it succeeds or
            // not, the connection ends, so the rest of the start-up is skipped. On failure the
            // command's state is reduced as in the command logic, so it is not retried forever.
            foreach (var parancs in _listCommands)
            {
                // Only the firmware command is acted on in this loop; other commands wait for
                // MainProcess.
                DeviceLogger.AddLog(String.Format("DeviceID: {0}",GyariSzam), LogLevel.Debug, String.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}",parancs.Kod.ToString("X2"),parancs.Id));
                //szoftverfrissítés - új szoftvert tartalmazó EXE-s küldése az eszköz újraindítása
                if (parancs.Kod == Command.BOOT_LOADER)
                {
                    // The first parameter byte is the firmware version to flash. An exception from
                    // BootLoader is not caught here and leaves StartProcess.
                    if (BootLoader(parancs.Parameterek[0]))
                    {
                        // A successful update marks the command done and ends the connection,
                        // because the device restarts.
                        _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);
                        IsConnected = false;
                        return;
                    }
                    // States below the configured threshold are lowered and the command deleted;
                    // otherwise the state is only lowered.
                    if (((short)parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar))
                    {
                        _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                        _repoParancs.ParancsTorles(parancs);
                    }
                    else _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                    // A one-second pause before the connection is ended.
                    System.Threading.Thread.Sleep(1000);
                    IsConnected = false;
                    return;
                }

            }
            #endregion

            // The extended ID reply also carries an ID packet, which replaces the one read
            // earlier.
            _getIDExtended(_idExtendedPacket);
            _idPacket = _idExtendedPacket.IDPacket;

            //Status
            _getStatusExtended(_statusExtendedPacket);

            //parancs státusz frissítés
            if (_idExtendedPacket.ParancsTablaRekordId != 0 &&
                _idExtendedPacket.ParancsTablaRekordId != uint.MaxValue)
            {
                // The device reports the record id of a command it has already carried out; 0 and
                // uint.MaxValue mean none. The command is marked done only when its code is
                // positive and its state is still below done.
                DBParancs dparancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
                if (dparancs.Kod > 0 && dparancs.Allapot < ((short)DBParancsAllapot.Elvegezve))
                {
                        _repoParancs.ParancsAllapot(dparancs, ((short)DBParancsAllapot.Elvegezve));
                }
            }
            // Reloaded so the queue reflects the state change just made.
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);


            //Devices táblából letöltéskor - _ap létrehozása. Az éppen futó csatorna fogja tudni majd update-elni. 
            _ap = new RFIDReader4PinAllapotPacket();

            // The last saved state is stored as hex text. A parse error is logged and the new,
            // empty packet is kept.
            string s = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            if (!String.IsNullOrEmpty(s))
            {
                try
                {
                    // The hex text is turned into bytes before the packet reads them.
                    _ap.FromBytes(Packets.GetByteArrayFromHexText(s));
                }
                catch (Exception ex)
                {
                    this.LogException(ex, "StartProcess", String.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
                }
            }

            // Fresh status values and the current server time overwrite the stored state.
            _ap.RefreshFromStatusPacket(_statusExtendedPacket);
            _ap.DTDatumIdo = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            ((RFIDReader4PinDisplayStatusBasePacket)_ap.StatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
            // The display object now shares this packet, so later changes to _ap are visible on
            // the display.
            _deviceInformation.AllapotPacket = _ap;


            // The as cast gives null when the stored settings are not of this type.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDReader4PinParameters;
            // This version is what _beallitasLogic later compares with the device's ParamsVersion.
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            // Computes the backlog from the read index and the write index in the status just
            // read.
            _setSzinkronizalatlanNaplokSzama();

            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            // Takes the status period and log time source from the PC settings.
            _calcSettingsPCVariables();

            // The first display update of this connection.
            _form.AddDeviceInformation(_dbpwd);

            
        }

        /// <summary>
        /// This method runs one cycle of all the periodic steps in a fixed order. Commands and
        /// settings are handled before status, so the status read can see their effect. A
        /// communication error ends the connection; any other error is reported and the cycle is
        /// retried.
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // The loggers are handed to the channel and database manager at the start of each
                // cycle.
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;

                // The cycle start time that _ciklusIdoRefreshLogic measures against.
                _tickcount = System.Environment.TickCount;

                // The step order matters: device and command changes come before settings and
                // status, and the status read comes before the table and log steps that use its
                // versions and write index.
                _deviceInformationRefreshLogic();
                _eszkozFrisstioLogic();
                _parancsElvegzoLogic();
                // Settings run before the status read, so a freshly pushed version is checked
                // against the device in the same cycle.
                _beallitasLogic();
                _beallitasPCLogic();
                // The status read refreshes the write index used by the log reader further down.
                _statusLogic();
                _kartyaCsoportTablaLogic();

                _kartyaTablaLogic();
                _indexTablaLogic();
                // At most one log file is read per cycle.
                _naploOlvasoLogicWithFileId();
                _oraFrissitoLogic();
                _ciklusIdoRefreshLogic();

                // The saved state is written last, after all changes of the cycle.
                _eszkozAllapotFrissitesAdatbazisbaLogic();
            }
            catch (CommunicationException ex)
            {
                // A communication failure ends the connection after a short pause.
                this.LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                System.Threading.Thread.Sleep(100);
                IsConnected = false;
            }
            catch (Exception ex)
            {
                // Other errors are logged and mailed, and the connection stays open for the next
                // cycle.
                this.LogException(ex, "MainProcess", String.Format("Hiba a {0} Main Processzben", NAME));
                try
                {
                    // A failure to send the mail is only logged, so it cannot escape MainProcess.
                    Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                        NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                }
                catch (Exception e)
                {
                    this.LogException(e, "MainProcess", String.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
                System.Threading.Thread.Sleep(100);
            }
        }


        public override void EndProcess()
        {
            #region Lecsatlakozás idő rögzítése

            // The record is null when StartProcess stopped before registering the connection.
            if(_dbCsatlakozas != null)
            {
                _dbCsatlakozas.DTLecsatlakozas = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            #endregion

            

            if (DBDevice != null)
            {
                #region Küldött fogadott csomagok száma
                // The packet counters are saved whenever a device record exists.
                _kuldottFogadottCsomagokSzamaFrissitoLogic();

                #endregion


                // The restart counter is saved, including increments counted from log entries of
                // type 1.
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                // State and error flags are saved only when StartProcess finished, because _ap and
                // the display are built there.
                if (isStartProcessFinished)
                {
                    

                    // The state is saved as raw bytes, the same form
                    // _eszkozAllapotFrissitesAdatbazisbaLogic uses.
                    if (_ap != null)
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
                    //eszköz XML tartalmát frissíteni kell! a hibákat elmenteni
                    DBDevice.HibaItemList = _hibaItemList;
                    // The error list is saved inside the device's XML.
                    XmlExtendedDocument xml = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);

                    if (_deviceInformation != null)
                    {
                        _deviceInformation.Verzio++;
                        _form.AddDeviceInformation(_dbpwd);
                    }
                }
            }

        }
        public override void DisposeDevice()
        {
            // References are dropped so the packets and display objects can be collected.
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


        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            // Each received packet is counted; the count reaches the database in EndProcess.
            DBDevice.FogadottCsomagok++;
        }
        #endregion

        #region Logic

        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            // Both counters are written from the values held in DBDevice.
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);

        }


        /// <summary>
        /// The display update is limited to at most one every 10 ms and happens only when something
        /// has marked the information as changed.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            // The check runs at most every 10 ms, but the form is updated only when the flag is
            // set.
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);

                    _isDeviceInformationChanged = false;
                }
                // The next check time is set even when nothing changed.
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }





        

        /// <summary>
        /// This method runs every queued command exactly once. A command that fails has its state
        /// lowered by MaxErrorCount, and it is deleted when its state falls below the configured
        /// threshold. The list is always cleared at the end.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            // The flag set elsewhere causes a fresh load of the queue from the database.
            if (IsUjParancs)
            {
                _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
                IsUjParancs = false;
            }

            // A ping is sent before the commands. If it fails, the whole batch is left for a later
            // cycle.
            if (_listCommands.Count > 0)
            {
                try
                {
                    _ping();
                }
                catch (Exception eping)
                {
                    this.LogException(eping, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return;
                }
            }

            // Each command is tried once; success or failure, the queue is emptied afterwards, and
            // failed commands come back only through the database.
            foreach (DBParancs parancs in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
                    //szoftverfrissítés - új szoftvert tartalmazó EXE-s küldése az eszköz újraindítása
                    if (parancs.Kod == Command.BOOT_LOADER)
                    {
                        // A failed update becomes an exception so that the catch below lowers the
                        // command state.
                        if (!BootLoader(parancs.Parameterek[0])) throw new Exception("Szoftverfrissítés sikertelen!");
                        IsConnected = false;
                    }
                    //Gyári állapot
                    else if (parancs.Kod == Command.GYARI_ALLAPOT)
                    {
                        try
                        {
                            // The file number sent is the one after the last file stored in the
                            // database. The finally ends the connection even when the call fails.
                            _gyariAllapot(_adatbazisFileSorszam, parancs);

                        }
                        finally { IsConnected = false; }
                    }
                    //Reset
                    else if (parancs.Kod == Command.RESET)
                    {
                        try
                        {
                            _reset(parancs);
                        }
                        finally { IsConnected = false; }
                    }
                    //inic
                    else if (parancs.Kod == Command.INICIALIZALAS)
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, parancs);
                        }
                        finally { IsConnected = false; }
                    }
                    //reboot stat torles
                    else if (parancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // The counter is reset in both the database and the display.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    //küldött fogadott csomagok nullázása
                    else if (parancs.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    //óra pontosítás        
                    else if (parancs.Kod == Command.SET_DATETIME)
                    {
                        // Sends the local time with the command, so its state is tracked through
                        // CallCommand.
                        _sendDateTime(parancs);

                    }
                    //paraméter küldés
                    else if (parancs.Kod == Command.SET_SETTINGS_ALL)
                    {
                        // The command bytes are parsed as settings and stored, which gives them a
                        // new version in the database.
                        RFIDReader4PinParameters ep3p = new RFIDReader4PinParameters();
                        ep3p.FromBytes(parancs.Parameterek);

                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, ep3p);
                        // The new version is read back so it can be compared with the device.
                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

                        //frissítjük csak a beállításokat, ha a parancs beírása miatt frissült. 
                        //Ha mar be volt irva egy masik parancsal mindenkepp, akkor nem irjuk ki.
                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(ep3p, parancs);
                        }
                    }
                    //CommandType.NYITNI
                    else if (parancs.Kod == Command.RELE_BE)
                    {
                        // The command code is mapped to the device's command byte for this type.
                        byte bParancs = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);
                        BasePacketWithDataArray bpr = new BasePacketWithDataArray();
                        bpr.Adatok = new byte[0];
                        // The relay time from the settings is sent as the four bytes of a uint,
                        // after a leading 0x05.
                        uint iRele = UInt32.Parse(_settingsPacket[RFIDReader4PinParameterName.ReleIdo].Value);
                        byte[] bReleIdo = BitConverter.GetBytes(iRele);

                        // On a little-endian host a relay time of 3 gives 05 03 00 00 00.
                        byte[] bNyitni = new byte[5];
                        bNyitni[0] = 0x05;
                        for (int i = 0; i < bReleIdo.Length; i++)
                        {
                            bNyitni[i + 1] = bReleIdo[i];
                        }

                        CallCommand(new BasePacketWithDataArray(bParancs, bNyitni), bpr, Timeout, parancs);
                    }
                    //parancsok küldése egy blokban
                    else
                    {
                        //ez alapból itt van bent. Nem olyan logikájú parancs, hanem abszolút továbbító kód - fw oldali továbbító kodrészlet
                        if (parancs.Kod < 0xFF)
                        {
                            BasePacketWithDataArray bpr = new BasePacketWithDataArray();
                            bpr.Adatok = new byte[0];
                            BasePacketWithDataArray response = bpr;
                            // Codes below 0xFF are sent as they are, with the code itself as the
                            // command byte and the stored parameters as data.
                            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), response, Timeout, parancs);
                            
                        }
                        //böngészőből érkező parancsok, itt értelmezzük
                        else
                        {
                            // Larger codes are mapped to a device command byte before sending.
                            byte bParancs = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);

                            if (parancs.Kod == Command.RELE_KI)
                            {
                                BasePacketWithDataArray bpr = new BasePacketWithDataArray();
                                bpr.Adatok = new byte[0];
                                BasePacketWithDataArray response = bpr;
                                // Code 100012 sends 0x05 followed by a zero relay time.
                                CallCommand(new BasePacketWithDataArray(bParancs, new byte[] { 0x05, 0x00, 0x00, 0x00, 0x00 }), response, Timeout, parancs);
                            }
                            //minden más
                            else
                            {
                                BasePacketWithDataArray bpr = new BasePacketWithDataArray();
                                bpr.Adatok = new byte[0];
                                BasePacketWithDataArray response = bpr;
                                // Every other mapped command is sent with its stored parameters
                                // unchanged.
                                CallCommand(new BasePacketWithDataArray(bParancs, parancs.Parameterek), response, Timeout, parancs);
                            }
                        }
                    }

                    // A command that ran without exception is marked done, and any reply text is
                    // saved.
                    _repoParancs.ParancsAllapot(parancs, ((short)DBParancsAllapot.Elvegezve));
                    if (!String.IsNullOrEmpty(parancs.Valasz)) _repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    //mindegyik parancsnál kritikus volt, hogy csak 1x próbálkozzon. 
                    try
                    {
                        // The threshold decides whether the failed command is deleted or only
                        // lowered, as in StartProcess.
                        if (((short)parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar))
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // The queue is emptied even when commands failed.
            _listCommands.Clear();
        }

        #region Beállítások
        /// <summary>
        /// This method runs every 5 seconds. The version 0xFFFE marks a device in factory state:
        /// its settings are read back into the database. Any other version that differs from the
        /// database version causes the database settings to be pushed to the device.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    // The settings are reloaded only when the stored version has changed.
                    ushort b = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (b != _beallitasVerzio)
                    {
                        _beallitasVerzio = b;
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RFIDReader4PinParameters;
                    }
                    IsUjBeallitas = false;
                }

                //ha gyári állapoban van, akkor kiolvassuk a beállításait
                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE)
                {
                    // Reads the device's settings into the database.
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
        /// This method stores the settings read from the device, which gives them a new version
        /// number in the database, and then writes that version to the device so the two agree.
        /// </summary>
        private void _getSettingsAll()
        {
            // The result of the read is not tested; whatever _settingsPacket holds is stored.
            _getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            // The local status takes the new version, so the next check does not send the settings
            // again.
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;

        }

        private void _setSettingsAll(RFIDReader4PinParameters ts, DBParancs parancs = null)
        {
            // The packet given becomes the current settings, stamped with the database version.
            _settingsPacket = ts;
            _settingsPacket.Verzio = _beallitasVerzio;
            _setSettings(_settingsPacket, parancs);

            // The local status takes the sent version, so the settings are not sent again before
            // the next status read.
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                // Nothing happens until the field is set.
                if (_packetAsyncParamsVersion != null)
                {
                    BasePacket acknowledgeResponse = new BasePacket(Command.PARAMETER_VALASZ);
                    BasePacket acknowledgeAnswerEmpty = new BasePacket();
                    this.CallCommand(acknowledgeResponse, acknowledgeAnswerEmpty, Timeout);
                    // The device's announced version is adopted and the field cleared, so it is
                    // acknowledged only once.
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_asyncParameterVerzioValaszLogic", "Hiba az aszinkron paraméter verzió válasz logikában!");
                throw ex;
            }

        }
        #endregion

        #region Beállítások PC

        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                // The flag set elsewhere causes the PC settings to be reloaded and applied.
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, String.Format("Van új PC beállítás"));
                    // The settings are reloaded from the database before the derived values are
                    // recomputed.
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;

                    _isDeviceInformationChanged = true;
                }
                 
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _calcSettingsPCVariables()
        {
            // Copied unchanged; 0 turns status polling off in _statusLogic.
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
            // Any positive value means the server clock is used as the time of log entries.
            _isNaploIdoSzerver = (_settingsPacketPC.NaploIdoForras > 0) ? true : false;

            // The derived values are logged each time they are computed.
            DeviceLogger.AddLog(LogLevel.Information, String.Format("PC paraméterek: StatuszLogikaPeriódusIdő: {0}; NaploIdoSzerver: {1}", _statuszLekerdezesPeriodusIdo, _isNaploIdoSzerver));
        }
        #endregion

        /// <summary>
        /// The connection is dropped when the device record has been deleted or its serial number
        /// has changed, so a different device is never handled under a stale record.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                // The record is read again only when the flag says it changed.
                DBDevice eszkoz = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
                if (eszkoz == null)
                {
                    LogInformation(String.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }

                // A changed serial number also ends the connection, so the next connection starts
                // from the new record.
                if (eszkoz.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(String.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, eszkoz.GyariSzam));
                    IsConnected = false;
                    return;
                }

                
                // Only the zone is refreshed; a null zone leaves the current one in place.
                DBZona zona = _repoEszkoz.EszkozZonaLekerdezes(EszkozRekordId);
                if (zona != null)
                    DBDevice.Zona = zona;

                IsDBDeviceRefreshed = false;
            }
        }

        private void _statusLogic()
        {
            // A period of 0 turns status polling off. The log reader then never sees
            // WriteFileIndex grow after start-up.
            if ((_statuszLekerdezesPeriodusIdo > 0) && (_dtStatusLogic < DateTime.Now))
            {

                // Status read, backlog and display state are refreshed together.
                _getStatusExtended(_statusExtendedPacket);
                _setSzinkronizalatlanNaplokSzama();
                _refreshAllapotPacket();
                // The next read is due after the configured number of milliseconds.
                _dtStatusLogic = DateTime.Now.AddMilliseconds(_statuszLekerdezesPeriodusIdo);
            }
        }

        /// <summary>
        /// Only one log file is read per cycle, up to the device's write index. A damaged or
        /// unreadable file is still stored as a marked record, and the read index moves past it, so
        /// a single bad file cannot stall reading.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            // With read index 100 and write index 103, file 100 is requested now and three cycles
            // are needed to catch up.
            if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
            {
                // errorAdat keeps the raw bytes to store with a damaged record; it stays empty
                // when no data arrived.
                byte[] errorAdat = new byte[0];
                LogFileWithFileId logFile = new LogFileWithFileId();
                // The time source must be set before FromBytes parses the file.
                logFile.LogFileHeader.IsSzerverDatumIdo = _isNaploIdoSzerver;
                try
                {
                    #region Logfile beolvasása
                    try
                    {
                        LogReadResponseWithFileId lr = _getLogFileWithFileId(_olvasasiFileSorszam);
                        // Any leftover 0xE4 packets are cleared after the read, so they are not
                        // taken for the reply to the next request.
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);

                        // The write index in the reply replaces the local one, so the backlog
                        // stays current without a status read.
                        _statusExtendedPacket.StatusPacket.WriteFileIndex = lr.WriteIndex;

                        // Error 0 means the file arrived; any other value is mapped to a damage
                        // code.
                        if (lr.Error == 0)
                        {
                            // The parsed data is kept in errorAdat in case a later step finds the
                            // file damaged.
                            logFile.FromBytes(lr.FileAdat);
                            errorAdat = logFile.Adat;
                            if (logFile.Serult == 2) throw new LogException(0x02, LogError.GetLogErrorString(0x02));

                            #region Adatbázisba írás
                            // A database error here is rethrown, and the read index stays
                            // unchanged.
                            _naploFileAdatbazisbaIrasa(logFile);
                            _olvasasiFileSorszam++;
                            // The read index moves forward only after the file has been committed
                            // to the database.
                            _adatbazisFileSorszam = _olvasasiFileSorszam;
                            #endregion
                            
                            #region Naplók alapján műveletek
                            // Actions run after the file is stored, so a failure in them cannot
                            // undo the stored file.
                            _naploFileAction(logFile);
                            #endregion

                        }
                        else
                        {
                            // The raw reply bytes are kept with the damaged record.
                            errorAdat = lr.FileAdat;
                            // Device error codes 1 to 7 map to named damage codes; any other code
                            // is unknown.
                            switch (lr.Error)
                            {
                                case 1: logFile.Serult = LogError.TulNagyIndex; break;
                                case 2: logFile.Serult = LogError.ElsodlegesMemoriaOlvasasiHiba; break;
                                case 3: logFile.Serult = LogError.ElsodlegesMemoriaFileIndexEltero; break;
                                case 4: logFile.Serult = LogError.BackupMemoriaOlvasasiHiba; break;
                                case 5: logFile.Serult = LogError.BackupMemoriaOlvasottFileIndexEltero; break;
                                case 6: logFile.Serult = LogError.ElsodlegesMemoriaKikapcsolva; break;
                                case 7: logFile.Serult = LogError.BackupMemoriaKikapcsolva; break;
                                default: logFile.Serult = LogError.Ismeretlen; break;
                            }
                            throw new LogException(logFile.Serult, LogError.GetLogErrorString(logFile.Serult));
                        }
                    }
                    catch (PacketException)
                    {
                        // A malformed reply is treated as a damaged file, so the read index still
                        // moves on.
                        throw new LogException(LogError.PacketException, LogError.GetLogErrorString(LogError.PacketException));
                    }
                    #endregion

                }
                catch (LogException le)
                {
                    // The file number logged is the one that failed.
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Error,String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
                    DeviceLogger.AddLog(String.Format("{0}", GyariSzam), LogLevel.Debug, String.Format("_naploOlvasoLogic >> HIBA: {0}",le.ToString()));

                    //file nincs kiértékelve, hiba logikába való továbbítást kell itt megtenni
                    LogFileWithFileId lgfile = new LogFileWithFileId();
                    // The damaged record carries the damage code, the raw bytes and the file
                    // number, stamped with the server time.
                    lgfile.Serult = le.Serult;
                    lgfile.Adat = errorAdat;
                    lgfile.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    // The server time stands in because the file's own time could not be read.
                    lgfile.LogFileHeader.DateTime = new MicroDateTime(TalsaTix.Classes.DateTimeServer.Instance.DTNow);
                    lgfile.LogFileHeader.DTDatumIdo = lgfile.LogFileHeader.DateTime.ToDateTime(); 
                    
                    try
                    {
                        // The record and the last file number are written in one transaction.
                        _dm.DBPort.BeginTransaction(true);
                        _repoRFIDReader4PinNaplo.RFIDReader4PinInsertNaploFileWithFileId(EszkozRekordId, lgfile);
                        _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
                        _dm.DBPort.Commit();
                        // The read index moves past the damaged file only after the commit.
                        _olvasasiFileSorszam++;
                        _adatbazisFileSorszam = _olvasasiFileSorszam;

                        // A fresh status read gives the current write index for the overwrite
                        // check.
                        _getStatusExtended(_statusExtendedPacket);

                        // Errors 0x08, 0x0A and 0x0D can mean the device has overwritten older
                        // files. When the write index is more than MaxNaploIndex ahead, reading
                        // jumps to the oldest file still held. For example, write index 1,200 and
                        // capacity 1,000 move the read index to 200.
                        if (((le.Serult == 0x08) || (le.Serult == 0x0D)) || (le.Serult == 0x0A))
                        {
                            // The second condition lets the read index move only forward.
                            if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex && 
                                _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex > _olvasasiFileSorszam)
                                _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed write rolls back, keeps the read index and ends the connection,
                        // so the same file is tried again on the next connection.
                        _dm.DBPort.Rollback();
                        this.LogException(ex, "_naploOlvasoLogic", String.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                        IsConnected = false;
                    }

                    // The mail about the damaged file is sent even when storing the record failed.
                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, le.ToString()));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                }
                catch (DBException dbex)
                {
                    // Database errors are logged, mailed and rethrown to MainProcess.
                    this.LogException(dbex, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, dbex.ToString()));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw dbex;
                }
                catch (CommunicationException cex)
                {
                    // Communication errors are rethrown so MainProcess can end the connection.
                    this.LogException(cex, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));

                    throw cex;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, mailed and rethrown to MainProcess.
                    this.LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(String.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception e)
                    {
                        this.LogException(e, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }
                finally
                {
                    // The backlog and display are refreshed on every path, including rethrown
                    // errors.
                    _setSzinkronizalatlanNaplokSzama();
                    _isDeviceInformationChanged = true;
                }

            }
        }
        /// <summary>
        /// The raw file, the new last file number and every entry with its guest transaction are
        /// written in a single transaction. Any failure rolls all of them back and rethrows.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
        {
            #region log bejegyzések beírása
            // Holds the id returned for each inserted row.
            long iRekordId = 0;
            try
            {
                // Everything below runs inside one transaction.
                _dm.BeginTransaction(true);

                _repoRFIDReader4PinNaplo.RFIDReader4PinInsertNaploFileWithFileId(EszkozRekordId, logFile);

                // The stored last file number is the file being written.
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);

                // Splits the file data into its entries before the loop.
                LogFileWithFileId.FileAdatKibontasWithFileId(logFile);
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    List<IDbDataParameter> listParameters = new List<IDbDataParameter>();
                    // Builds the insert statement and its parameters for one entry; an empty
                    // string means no row.
                    String sql = _createRekordSqlWithFileId(baseLog, logFile, out listParameters);

                    // Rows are inserted only for entries that produced SQL.
                    if (!String.IsNullOrEmpty(sql))
                        iRekordId = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, listParameters);

                    //tranzakciós esemény beírása, ha szükséges
                    switch (baseLog.LogTipus)
                    {
                        //belépés jóváhagyott
                        case 110:

                            // The card is looked up by its number and standard.
                            PacketKartyaSzam kartyaSzamPacket110 = (PacketKartyaSzam)baseLog.ILog;
                            DBKartyaIdVendegId kartyaIdVendegId110 = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(
                                    kartyaSzamPacket110.GetKartyaSzam(DBKartya.MIFARE.Tipus), kartyaSzamPacket110.GetKartyaSzabvany());

                            // An unknown card is stored as a separate record with no transaction.
                            if (kartyaIdVendegId110 == null)
                            {
                                _ismeretlenKartyaEsemenyRegisztracio(kartyaSzamPacket110, baseLog.DTDatumIdo);
                            }
                            else
                            {
                                //csinálni kell egy tranzakciót
                                DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                                // The transaction links card, guest, device, zone, the log record
                                // id and the entry time.
                                te.BelepesiAzonosito = (uint)kartyaIdVendegId110.KartyaId;
                                te.Kartya.Id = kartyaIdVendegId110.KartyaId;
                                te.Kartya.Vendeg.Id = kartyaIdVendegId110.VendegId;
                                te.Eszkoz.Id = DBDevice.Id;
                                te.Zona.Id = DBDevice.Zona.Id;
                                te.Tipus = (int)TranzakcioEsemenyTipusEnum.Belepes;
                                // Links the transaction to the log record of this entry.
                                te.NaploRekordId = baseLog.NaploLogFileRekordId;
                                te.DatumIdo = baseLog.DTDatumIdo;
                                // The transaction is stored inside the same database transaction
                                // as the log rows.
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                                // Log type 110 records an entry for the guest in the device's
                                // zone.
                                _repoBentlevo.VendegBelepes(
                                    kartyaIdVendegId110.KartyaId,
                                    (uint)kartyaIdVendegId110.KartyaId,
                                    DBDevice.Zona,
                                    baseLog.DTDatumIdo);
                            }                            
                            break;

                        //kilépés jóváhagyott
                        case 0x78:
                            // Log type 0x78 follows the same path as 110 but records an exit.
                            PacketKartyaSzam kartyaSzamPacket120 = (PacketKartyaSzam)baseLog.ILog;
                            DBKartyaIdVendegId kartyaIdVendegId120 = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(
                                kartyaSzamPacket120.GetKartyaSzam(DBKartya.MIFARE.Tipus), kartyaSzamPacket120.GetKartyaSzabvany());

                            if (kartyaIdVendegId120 == null)
                            {
                                _ismeretlenKartyaEsemenyRegisztracio(kartyaSzamPacket120, baseLog.DTDatumIdo);
                            }
                            else
                            {
                                //csinálni kell egy tranzakciót
                                DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                                te.BelepesiAzonosito = (uint)kartyaIdVendegId120.KartyaId;
                                te.Kartya.Id = kartyaIdVendegId120.KartyaId;
                                te.Kartya.Vendeg.Id = kartyaIdVendegId120.VendegId;
                                te.Eszkoz.Id = DBDevice.Id;
                                te.Zona.Id = DBDevice.Zona.Id;
                                // The transaction type marks an exit.
                                te.Tipus = (int)TranzakcioEsemenyTipusEnum.Kilepes;
                                te.NaploRekordId = baseLog.NaploLogFileRekordId;
                                te.DatumIdo = baseLog.DTDatumIdo;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                                // Records the guest's exit from the zone.
                                _repoBentlevo.VendegKilepes(
                                    kartyaIdVendegId120.KartyaId,
                                    (uint)kartyaIdVendegId120.KartyaId,
                                    DBDevice.Zona,
                                    baseLog.DTDatumIdo);
                            }

                            break;

                        case 0x7D:
                            // Log type 0x7D follows the same path and records a passage.
                            PacketKartyaSzam kartyaSzamPacket = (PacketKartyaSzam)baseLog.ILog; 
                            DBKartyaIdVendegId kartyaIdVendegId = _repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(
                                    kartyaSzamPacket.GetKartyaSzam(DBKartya.MIFARE.Tipus), kartyaSzamPacket.GetKartyaSzabvany());

                            if (kartyaIdVendegId == null)
                            {
                                _ismeretlenKartyaEsemenyRegisztracio(kartyaSzamPacket, baseLog.DTDatumIdo);
                            }
                            else
                            {
                                //csinálni kell egy tranzakciót
                                DBTranzakcioEsemeny te = new DBTranzakcioEsemeny();
                                te.BelepesiAzonosito = (uint)kartyaIdVendegId.KartyaId;
                                te.Kartya.Id = kartyaIdVendegId.KartyaId;
                                te.Kartya.Vendeg.Id = kartyaIdVendegId.VendegId;
                                te.Eszkoz.Id = DBDevice.Id;
                                te.Zona.Id = DBDevice.Zona.Id;
                                // The transaction type marks a passage.
                                te.Tipus = (int)TranzakcioEsemenyTipusEnum.Athaladas;
                                te.NaploRekordId = baseLog.NaploLogFileRekordId;
                                te.DatumIdo = baseLog.DTDatumIdo;
                                _repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracio(te);

                                _repoBentlevo.VendegAthaladas(
                                    kartyaIdVendegId.KartyaId,
                                    (uint)kartyaIdVendegId.KartyaId,
                                    DBDevice.Zona,
                                    baseLog.DTDatumIdo);
                            }
                            break;

                        default:
                            break;

                    }
                }
                // The commit makes the file, the last file number and all entries visible
                // together.
                _dm.Commit();
            }
            catch (Exception ex)
            {
                // The rollback undoes all rows of this file before the exception is rethrown.
                _dm.Rollback();
                this.LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// This method stores a log record with type 0x217 and the card number and card standard,
        /// used for card numbers that match no guest.
        /// </summary>
        private void _ismeretlenKartyaEsemenyRegisztracio(PacketKartyaSzam pk, DateTime dt)
        {
            // Builds the column list and value list side by side so each column has its parameter.
            List<IDbDataParameter> listParameters = new List<IDbDataParameter>();
            StringBuilder strColNames = new StringBuilder();
            strColNames.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));
            StringBuilder strValues = new StringBuilder();
            strValues.Append(" values (@par_datum_ido, @par_log_tipus ");

            byte[] adat = new byte[0];

            listParameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", dt));
            // The log type written is the fixed value 0x217.
            listParameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", 0x217));

            strColNames.Append(String.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
            strColNames.Append(String.Format("{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));

            listParameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), pk.GetKartyaSzam(DBKartya.MIFARE.Tipus)));
            listParameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), pk.GetKartyaSzabvany()));

            strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
            strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));

            //id mezo return 
            listParameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
            
            strColNames.Append(")");
            strValues.Append(")");

            // The statement has the form insert into ESZKOZ_NAPLO_SPEC_7(datum_ido, log_tipus,
            // card columns) values (@par_datum_ido, @par_log_tipus, card parameters) returning id.
            String sql =
                String.Format(
                    "{0} {1} returning id",
                    strColNames.ToString(),
                    strValues.ToString());



            // The insert runs inside the caller's open transaction.
            _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, listParameters);
        }

        private void _naploFileAction(LogFileWithFileId logFile)
        {
            try
            {
                // Only type 1 entries have an action; each one adds one to the restart counter.
                foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                {
                    //Beolvasva az új firmware-hez viszonyítva. Ha az uj firmware változik, akkor itt is változni kell.
                    switch (baseLog.LogTipus)
                    {
                        //újraindulás
                        case 1:
                            // The count is kept in the display record and saved to the database in
                            // EndProcess.
                            _deviceInformation.DBDevice.UjraindulasokSzama++;
                            _isDeviceInformationChanged = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        private String _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
        {
            // The parameter list is created first, so the caller gets an empty list for type 0x0A.
            parameters = new List<IDbDataParameter>();

            // Log type 0x0A produces no SQL, so no row is inserted for it.
            if (baseLog.LogTipus == 0x0A) return "";

            else if (baseLog.ILog is RFIDReader4PinFullStatusPacket)
            {
                // Full-status entries store the status bits, error byte and alarm bits in
                // _naploTablaNev.
                StringBuilder strColNames = new StringBuilder();
                strColNames.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
                StringBuilder strValues = new StringBuilder();
                strValues.Append(" values (@par_datum_ido, @par_log_tipus ");

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                // The device log type is converted to the database log type for this device type.
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                // The three values are read from the full-status packet.
                RFIDReader4PinFullStatusPacket f = baseLog.ILog as RFIDReader4PinFullStatusPacket;
                
                strColNames.Append(String.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                strColNames.Append(String.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                strColNames.Append(String.Format("{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), f.Allapot));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), f.Error));
                parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), f.Riasztas)); 
                
                strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
                strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                strColNames.Append(")");
                strValues.Append(")");

                return String.Format("{0} {1} returning id", strColNames.ToString(), strValues.ToString());
            }
            else
            {
                // Other entries go into _naploTablaNevSpec.
                StringBuilder strColNames = new StringBuilder();
                strColNames.Append(String.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));
                StringBuilder strValues = new StringBuilder();
                strValues.Append(" values (@par_datum_ido, @par_log_tipus ");

                byte[] adat = new byte[0];

                // An entry without a payload stores empty hex text.
                if ((baseLog.ILog) != null)
                    adat = baseLog.ILog.Adat;

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                // Card entries store the card number and standard instead of the hex data.
                if (baseLog.ILog is PacketKartyaSzam)
                {
                    strColNames.Append(String.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                    strColNames.Append(String.Format("{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));

                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), ((PacketKartyaSzam)baseLog.ILog).GetKartyaSzam(DBKartya.MIFARE.Tipus)));
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), ((PacketKartyaSzam)baseLog.ILog).GetKartyaSzabvany()));

                    strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
                    strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
                }
                else
                {
                    // Other entries store their payload as hex text.
                    strColNames.Append(String.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                    // The hex text is cut to 250 characters to fit the column.
                    parameters.Add(_dm.DBPort.CreateDataParameter(String.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(adat), 250)));

                    strValues.Append(String.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                }

                // The id parameter receives the value returned by the insert.
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
                
                strColNames.Append(")");
                strValues.Append(")");

                // The column and value lists are joined into one statement that returns the new
                // id.
                return String.Format("{0} {1} returning id", strColNames.ToString(), strValues.ToString());
            }

        }

        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                // The clock is set from the server's local time once an hour.
                _sendDateTime();
                // The hour is counted from the end of the send.
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                // Sends one ping when the time is due.
                _ping();
                // The interval is read from the configuration in minutes.
                _dtPingLogic = DateTime.Now.AddMinutes(Babilon.Szerver.ConfigSettings.PingLogicTimeout);
            }
        }

        private void _ciklusIdoRefreshLogic()
        {
            if (_dtCiklusIdoRefreshLogic < DateTime.Now)
            {
                // This value is the time in milliseconds since the start of the current
                // MainProcess cycle. It is cast to ushort, so values above 65,535 wrap around.
                _ap.CiklusIdo = (ushort)(System.Environment.TickCount - _tickcount);
                // The display is marked for refresh every 10 seconds.
                _isDeviceInformationChanged = true;
                // The cycle time is sampled every 10 seconds.
                _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
            }
        }

        private void _kartyaCsoportTablaLogic()
        {
            if (_dtKartyaCsoportTablaLogic < DateTime.Now)
            {
                // The database version of the card group table for this channel.
                uint verzio = _pd.TablaVerzio.KartyaCsoportVerzioEszkoz;
                // The card group table is sent only when the database version is newer than the
                // device's. A newer version on the device is only logged, not corrected. After a
                // failed send, the next attempt still comes 30 seconds later, because the
                // 60-second delay set on failure is overwritten below.
                if (verzio > _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information,
                        String.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}",
                        verzio, _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio));

                    // The device's current version is passed to the query that supplies the groups
                    // to send.
                    if (_sendKartyaCsoportok(_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio))
                        _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio = verzio;
                    else
                        _dtKartyaCsoportTablaLogic =  DateTime.Now.AddSeconds(60);
                }
                else if(_statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio > verzio)
                {
                    String message = String.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}",
                        verzio, _statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio);
                    // A device version ahead of the database is only logged as an exception.
                    this.LogException(new MyException(message), "_kartyaCsoportTablaLogic", "");
                    
                }

                // The next check is in 30 seconds.
                _dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(30);
            }
        }

        private void _kartyaTablaLogic()
        {
            if (_dtKartyaTablaLogic < DateTime.Now)
            {
                // The database version of the card table for this channel.
                uint verzio = _pd.TablaVerzio.KartyaVerzioEszkoz;

                //ha tévednénk, akkor inkább frissitsük hátha visszajön a verzio. 
                //mert az a baj, hogy két kártyatábla verzionál van
                // ha eszközé kisebb, akkor minden jól megy
                // ha eszközé nagyobb, akkor minden nagyon rosszul van
                if (verzio > _statusExtendedPacket.StatusPacket.KartyaTablaVerzio)
                {
                        DeviceLogger.AddLog(LogLevel.Information,
                        String.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}",
                        verzio, _statusExtendedPacket.StatusPacket.KartyaTablaVerzio));

                        // Starts at the device's version, so it is unchanged if nothing is sent.
                        uint verzioOut = _statusExtendedPacket.StatusPacket.KartyaTablaVerzio;
                        // On success the device version becomes the highest version among the
                        // cards sent.
                        if (_sendKartyak(_statusExtendedPacket.StatusPacket.KartyaTablaVerzio, out verzioOut))
                        {
                            _statusExtendedPacket.StatusPacket.KartyaTablaVerzio = verzioOut;
                        }
                        else
                        {
                            // After a failure the version still moves to the last accepted chunk,
                            // so the next attempt sends only the rest.
                            _statusExtendedPacket.StatusPacket.KartyaTablaVerzio = verzioOut;
                            _dtKartyaTablaLogic = DateTime.Now.AddSeconds(60);
                        }

                }
                else if(_statusExtendedPacket.StatusPacket.KartyaTablaVerzio > verzio)
                {
                    String message = String.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}",
                        verzio, _statusExtendedPacket.StatusPacket.KartyaTablaVerzio);
                    this.LogException(new MyException(message), "_kartyaTablaLogic", "");
                }

                // The 60-second delay above is replaced here, so the next check is in 5 seconds.
                _dtKartyaTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _indexTablaLogic()
        {
            if (_dtIndexTablaLogic < DateTime.Now)
            {

                // The database version of the index table for this channel.
                uint verzio = _pd.TablaVerzio.KartyaIndexVerzioEszkoz;
                // Unlike the card tables, any difference in the index table version causes the
                // whole table to be sent again.
                if (verzio != _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio)
                {
                    DeviceLogger.AddLog(LogLevel.Information,
                            String.Format("Index tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}",
                            verzio, _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio));

                    // The database version is sent with the table and becomes the device version
                    // on success.
                    if (_sendIndexTabla(verzio))
                        _statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio = verzio;
                    else
                        _dtIndexTablaLogic = DateTime.Now.AddSeconds(60);
                }

                // The next check is in 5 seconds, also after a failure.
                _dtIndexTablaLogic = DateTime.Now.AddSeconds(5);
            }
        }

        private void _setSzinkronizalatlanNaplokSzama()
        {
            // With write index 120 and read index 100, the backlog is 20.
            _ap.ReadIndex = _olvasasiFileSorszam;
            _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
            // When the device's write index is behind the read index, the count is 0 instead of
            // wrapping around.
            if (_ap.WriteIndex >= _ap.ReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
            else
                //az új indexek amik nem lettek szinkronizálva a szerverrel, azok jo eséllyel ki vannak torolve az eszközü memóriájábol
                //nem csinálunk velük semmit ebben az esetben
                _ap.SzinkronizalatlanNaplokSzama = 0;
        }

        private void _refreshAllapotPacket()
        {
            // The full status is logged at debug level on each status read.
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Utolsó státusz: {0}", _statusExtendedPacket.RFIDReader4PinFullStatusPacket.ToStringAll()));
            _ap.DTDatumIdo = TalsaTix.Classes.DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            ((RFIDReader4PinDisplayStatusBasePacket)_ap.StatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.RFIDReader4PinFullStatusPacket);
        }

        private void _eszkozAllapotFrissitesAdatbazisbaLogic()
        {
            if (_dtEszkozAllapotFrissitesAdatbazisbaLogic < DateTime.Now)
            {
                // The state is saved every 10 minutes, as raw bytes.
                _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
                // The period is counted from this save.
                _dtEszkozAllapotFrissitesAdatbazisbaLogic = DateTime.Now.AddMinutes(10);
            }
        }
        #endregion

        #region Eszközoperációk


        private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
            LogReadResponseWithFileId log = new LogReadResponseWithFileId();
            BasePacketWithData bprLogFile = new BasePacketWithData(log);
            // The file number is sent as four bytes; the reply is parsed into log.
            this.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), bprLogFile, Timeout);
            return log;
        }

        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz beállítások lekerdezese."));
                BasePacket bprSettings = new BasePacket(Command.GET_SETTINGS_ALL);
                BasePacketWithData bprSettingsResponse = new BasePacketWithData(settingsPacket);

                // Returns whether the exchange succeeded; the settings are read into the given
                // packet.
                return CallCommand(bprSettings, bprSettingsResponse, Timeout);
        }

        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData bpr = new BasePacketWithData(settings);
            // The device address is set on this request explicitly.
            bpr.Address = DeviceAddress;
            bpr.Command = Command.SET_SETTINGS_ALL;
            BasePacket bprResponse = new BasePacket();

            // When a command is given, its state is handled through CallCommand.
            return this.CallCommand(bpr, bprResponse, Timeout, parancs);
        }

        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            // The version is sent as a 0x00 byte followed by its two bytes, low byte first.
            byte[] verz = new byte[3];
            verz[0] = 0x00;
            // For version 0x0102 the data bytes are 00 02 01 on a little-endian host.
            byte[] versioumConv = BitConverter.GetBytes(verzio);
            verz[1] = versioumConv[0];
            verz[2] = versioumConv[1];
            BasePacketWithDataArray bprVerzio = new BasePacketWithDataArray(Command.SET_SETTING, verz);

            BasePacket bprVerzioResponse = new BasePacket();
            this.CallCommand(bprVerzio, bprVerzioResponse, Timeout);
        }

        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
            // Uses the local clock, not DateTimeServer.
            PacketOraPontositoSzerver opsz = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData bprOra = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, opsz);

            BasePacket bprOraResponse = new BasePacket();
            this.CallCommand(bprOra, bprOraResponse, Timeout, parancs);
        }

        private bool _getID(IDPacketNew idPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData bprIDResponse = new BasePacketWithData(idPacket);
            // The reply is parsed into the given packet.
            return this.CallCommand(new BasePacket(Command.ID_NEW), bprIDResponse, Timeout);
        }
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, String.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData bprIDExtendedResponse = new BasePacketWithData(idExtendedPacket);
            // The same ID command with one extra data byte gives the extended reply.
            return this.CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 69 }), bprIDExtendedResponse, Timeout);
        }
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData bprStatusRD4PinResponse = new BasePacketWithData(statusPacket);
            // The status request also carries one extra data byte and is parsed into the extended
            // status packet.
            return this.CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 69 }), bprStatusRD4PinResponse, Timeout);
        }

        private void _reset(DBParancs parancs)
        {
            // The command record id is sent inside the reset packet.
            BasePacketWithData bprReset = new BasePacketWithData(Command.RESET,new ResetPacket(parancs.Id));

            BasePacket bprResetResponse = new BasePacket();
            this.CallCommand(bprReset, bprResetResponse, Timeout, parancs);
        }
        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            // Both the command record id and the file number go into the packet.
            PacketGyariAllapotWithFileId pga = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);

            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", pga.RecordId, pga.FileIndex)); 
            BasePacketWithData bprGyAllapot = new BasePacketWithData(Command.GYARI_ALLAPOT, pga);

            BasePacket bprGyAllapotResponse = new BasePacket();
            return this.CallCommand(bprGyAllapot, bprGyAllapotResponse, Timeout, parancs);
        }
        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            // The settings version is set to 0 before initialisation, so the settings are sent
            // again afterwards.
            _setSettingsVersion(0);
            // The file number and command record id go into the packet.
            PacketInicWithFileId pic = new PacketInicWithFileId(fileSorszam, parancs.Id);
            DeviceLogger.AddLog(LogLevel.Debug, String.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            BasePacketWithData bprInit = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, pic);

            BasePacket bprInitResponse = new BasePacket();
            // The command's state is handled through CallCommand.
            this.CallCommand(bprInit, bprInitResponse, Timeout, parancs);
        }

        private bool _sendKartyaCsoportok(uint kartyaCsoportVerzio)
        {
            try
            {
                // The rows to send depend on the version passed in.
                DataTable dtKp = _repoKartyaCsoport.KartyaCsoportTablaLekerdezes(
                    kartyaCsoportVerzio);

                int maxKartyaCsoportSzam = dtKp.Rows.Count;
                // The full table size is sent in every chunk.
                int kartyaCsoportTableSize = _repoKartyaCsoport.KartyaCsoportTablaMeretLekerdezes();

                // Each packet carries at most 17 card groups. For 40 groups, that means packets of
                // 17, 17 and 6.
                int kartyaCsoportSzamPacket = 17;
                int dataTablaIndex = 0;

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya csoport tábla mérete: {0}, leküldendő kártya csoportok száma: {1} ", kartyaCsoportTableSize, maxKartyaCsoportSzam);

                PacketKartyaCsoportTabla pkp = new PacketKartyaCsoportTabla();
                // One request wrapper is reused; its Data is replaced for each chunk.
                BasePacketWithData kartyaCsoportSend = new BasePacketWithData(0x64, DeviceAddress, pkp);
                BasePacketWithDataArray kartyaCsoportRecieve = new BasePacketWithDataArray();

                while (maxKartyaCsoportSzam > 0)
                {
                    pkp = new PacketKartyaCsoportTabla();
                    pkp.TableSize = (ushort)kartyaCsoportTableSize;
                    // k is the number of rows in this chunk.
                    int k = maxKartyaCsoportSzam;
                    if (k > kartyaCsoportSzamPacket)
                        k = kartyaCsoportSzamPacket;
                    int cnt = 0;
                    while (cnt < k)
                    {
                        // Rows are taken in order, so chunks follow the table order.
                        pkp.AddKartyaCsoport(dtKp.Rows[dataTablaIndex++]);
                        cnt++;
                    }

                    kartyaCsoportSend.Data = pkp;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                        "Kártya csoportok küldése.");

                    // The counter restarts for each chunk, so rejections of different chunks do
                    // not add up.
                    int tries = 0;
                    int maxtries = 3;
                    while (tries < maxtries)
                    {
                        CallCommand(kartyaCsoportSend, kartyaCsoportRecieve, Timeout);
                        // Each packet is tried up to three times, 100 ms apart. A zero first byte
                        // in the reply counts as a rejection, and a third rejection ends the whole
                        // send with false.
                        if (kartyaCsoportRecieve.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Az eszköz hibával válaszolt a kártya csoport tábla küldésekor!");
                            tries++;
                            System.Threading.Thread.Sleep(100);
                            if (tries == maxtries) return false;
                        }
                        else break;
                    }
                    // The remaining count falls only after the chunk is accepted.
                    maxKartyaCsoportSzam -= k;

                }

                // With no rows, nothing is sent and true is returned.
                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "SendKartyaCsoportok", "Hiba a kártya csoportok küldésekor");
                throw ex;
            }
        }

        private bool _sendKartyak(uint kartyaVerzio, out uint ujVerzio)
        {
            // The output starts at the version passed in, so it is valid on every return.
            ujVerzio = kartyaVerzio;
            try
            {
                // The rows depend on this device and on the version passed in.
                DataTable dtKp = _repoKartya.KartyaTablaLekerdezesEszkozhoz(EszkozRekordId, kartyaVerzio);
                int maxKartyaCsoportSzam = dtKp.Rows.Count;
                int kartyaTableSize = _repoKartya.KartyaTablaMeretLekerdezes();

                // Each packet carries at most 13 cards.
                int kartyaSzamPacket = 13;
                int dataTablaIndex = 0;

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya tábla mérete: {0}, leküldendő kártyák száma: {1} ", kartyaTableSize, maxKartyaCsoportSzam);

                PacketKartyaTabla pkp = new PacketKartyaTabla();
                // One request wrapper is reused; its Data is replaced for each chunk.
                BasePacketWithData kartyaCsoportSend = new BasePacketWithData(0x62, DeviceAddress, pkp);
                BasePacketWithDataArray kartyaCsoportRecieve = new BasePacketWithDataArray();

                // Numbers the chunks in the log.
                int packetcnt = 0;

                while (maxKartyaCsoportSzam > 0)
                {
                    pkp = new PacketKartyaTabla();
                    pkp.TableSize = (ushort)kartyaTableSize;
                    int k = maxKartyaCsoportSzam;
                    if (k > kartyaSzamPacket)
                        k = kartyaSzamPacket;
                    int cnt = 0;
                    while (cnt < k)
                    {
                        pkp.AddCard(dtKp.Rows[dataTablaIndex++]);
                        cnt++;
                    }

                    kartyaCsoportSend.Data = pkp;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                        "Kártya tábla küldése. Szelet: {0}", packetcnt++);

                    int tries = 0;
                    int maxtries = 3;
                    while (tries < maxtries)
                    {
                        CallCommand(kartyaCsoportSend, kartyaCsoportRecieve, Timeout);
                        if (kartyaCsoportRecieve.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Az eszköz hibával válaszolt a kártya tábla küldésekor!");
                            tries++;
                            System.Threading.Thread.Sleep(100);
                            if (tries == maxtries) return false;
                        }
                        else
                        {
                            // The highest card version among accepted chunks becomes the new
                            // version.
                            uint max_verzio = pkp.GetMaxVerzio();
                            if (max_verzio > ujVerzio) ujVerzio = max_verzio;
                            break;
                        }
                    }
                    maxKartyaCsoportSzam -= k;

                }
                // With no rows, nothing is sent and the version stays unchanged.
                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "SendKartyak", "Hiba a kártyák küldésekor");
                throw ex;
            }
        }
        private bool _sendIndexTabla(uint indexTableVerzio)
        {
            try
            {
                // The whole index table is read each time; nothing depends on the version passed
                // in.
                DataTable dtP = _repoKartya.KartyaIndexTabla2();
                int indexTableSizeSql = dtP.Rows.Count;

                // Each packet carries at most 110 index rows. It holds the index of its first row
                // and the full row count, so the device knows where the chunk belongs.
                int indexSzamPacket = 110;
                int dataTablaIndex = 0;

                DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Kártya index tábla mérete: {0} ", indexTableSizeSql);

                PacketIndexTabla pip = new PacketIndexTabla();
                BasePacketWithData indexTabla = new BasePacketWithData(0x66, DeviceAddress, pip);
                BasePacketWithDataArray indexTablaResponse = new BasePacketWithDataArray();


                while (indexTableSizeSql > 0)
                {
                    pip = new PacketIndexTabla();
                    // Every chunk carries the version, the full row count and the index of its
                    // first row.
                    pip.Verzio = indexTableVerzio;
                    pip.TableSize = (ushort)dtP.Rows.Count;
                    pip.Index = (ushort)dataTablaIndex;

                    // With 250 rows the chunks start at 0, 110 and 220 and hold 110, 110 and 30
                    // rows.
                    int k = indexTableSizeSql;

                    if (k > indexSzamPacket)
                        k = indexSzamPacket;

                    int cnt = 0;
                    while (cnt < k)
                    {
                        // dataTablaIndex is the next row to send and the start index of the next
                        // chunk.
                        pip.AddIndex(dtP.Rows[dataTablaIndex++]);
                        cnt++;
                    }


                    indexTabla.Data = pip;

                    DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug,
                        "Index Tábla kuldese.");


                    // Only one request is sent per chunk. The retry loop below checks the same
                    // reply again and does not send the packet again.
                    CallCommand(indexTabla, indexTablaResponse, Timeout);

                    int tries = 0;
                    int maxtries = 3;

                    while (tries < maxtries)
                    {
                        if (indexTablaResponse.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(String.Format("DeviceID: {0}", GyariSzam), LogLevel.Error,
                                "Az eszköz hibával válaszolt az Index tábla küldésekor!");
                            tries++;
                            System.Threading.Thread.Sleep(100);
                            if (tries == maxtries) return false;
                        }
                        else break;
                    }

                    indexTableSizeSql -= k;

                }

                // With no rows, nothing is sent and true is returned.
                return true;
            }
            catch (Exception ex)
            {
                this.LogException(ex, "_sendIndexTabla", "Hiba az index tábla küldésekor");
                throw ex;
            }
        }

        private bool _ping()
        {
            // The ping carries one data byte.
            BasePacketWithDataArray bprPing = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
            BasePacketWithDataArray bprPingResponse = new BasePacketWithDataArray();
            // The reply buffer holds one byte.
            bprPingResponse.Adatok = new byte[1];
            // The result is returned, but in _parancsElvegzoLogic only an exception stops the
            // commands.
            return CallCommand(bprPing, bprPingResponse, Timeout);
        }
        #endregion
    }
}
