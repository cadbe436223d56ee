/*
 * Drives one connected device through a session over a packet channel. StartProcess reads the
 * extended ID, registers the connection and runs any pending BOOT_LOADER command first; it then
 * restores the stored state packet and loads device and PC settings. MainProcess is called
 * repeatedly and runs a fixed sequence of timed logic steps that share the status packet, the
 * settings version and the display information. EndProcess writes the disconnect time, counters
 * and state back to the database. Any step can end the session by setting IsConnected to false.
 * StartProcess has to complete before MainProcess, because it creates _ap, _deviceInformation,
 * _statusExtendedPacket and the command list that the later steps dereference.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using static TalsaTix.Communications.Packets;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace TalsaTix.Devices.Adagolo
{
    /// <summary>
    /// Device subclass whose request/response traffic goes through the inherited CallCommand, _pd
    /// and repository members. The per-connection state is kept in the fields below and persisted
    /// through those repositories.
    /// </summary>
    public class AdagoloDevice : Device, IDevice
    {
        #region Private fields

        /// <summary>
        /// Number of firmware bytes carried by each FLASH_IRAS packet. The flash address advances
        /// by this step, progress is computed in units of it, and it is written into the bootloader
        /// progress file.
        /// </summary>
        private static int PACKETSIZE = 192;
        /// <summary>
        /// Folder that GetFirmware searches for .hex and hexenc images of this device type.
        /// </summary>
        private static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
        /// <summary>
        /// Built in the constructor from the record id; for example, id 7 gives ESZKOZ_NAPLO_7, or
        /// ESZKOZ_NAPLO_SPEC_7 for the field below.
        /// </summary>
        private string _naploTablaNev;
        private string _naploTablaNevSpec;
        /// <summary>
        /// Set in StartProcess to the stored FileSorszam plus one. It is passed as the file index
        /// to the GYARI_ALLAPOT and INICIALIZALAS commands.
        /// </summary>
        private uint _adatbazisFileSorszam = 0;
        /// <summary>
        /// Starts equal to _adatbazisFileSorszam and is copied into _ap.ReadIndex when the
        /// unsynchronised count is computed.
        /// </summary>
        private uint _olvasasiFileSorszam = 0;
        /// <summary>
        /// Settings version as stored in the database. When the ParamsVersion reported by the
        /// device differs from it, the settings are pushed to the device.
        /// </summary>
        private ushort _beallitasVerzio = 0;
        /// <summary>
        /// Fresh list whose IsGenerated flags are copied from the database in StartProcess and
        /// saved back into DBDevice in EndProcess.
        /// </summary>
        private HibaItemList _hibaItemList;

        #region Logics
        /// <summary>
        /// Each timestamp is the earliest moment its logic step may run again. All of them are set
        /// to now in the constructor, so every step runs on its first call.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        #endregion
       
        /// <summary>
        /// Response containers filled by CallCommand. _idPacket is replaced by the one inside
        /// _idExtendedPacket once the ID reply has been read.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
        private IDPacketNew _idPacket;
        private StatusExtendedPacket _statusExtendedPacket;

        /// <summary>
        /// Device settings loaded from the database and pushed to the device, or read back from it
        /// when it reports 0xFFFE.
        /// </summary>
        private AdagoloParameters _settingsPacket;
        /// <summary>
        /// PC-side settings; they supply the status poll period and the values sent by _sendDatas.
        /// </summary>
        private ParametersPC _settingsPacketPC;
        /// <summary>
        /// Object shown through _form. Verzio is incremented before every AddDeviceInformation call
        /// so the change is picked up.
        /// </summary>
        public DeviceInformation _deviceInformation = null;
        private DBCsatlakozas _dbCsatlakozas;
        /// <summary>
        /// State packet restored from stored hex text, refreshed from each status read and written
        /// back on every poll and in EndProcess.
        /// </summary>
        public AdagoloAllapotPacket _ap;
        /// <summary>
        /// Seconds between status polls, taken from the PC settings. A value of 0 switches
        /// _statusLogic off.
        /// </summary>
        private uint _statuszLekerdezesPeriodusIdo;
        /// <summary>
        /// Pending commands for this device. It is reloaded only when IsUjParancs is set and
        /// cleared after each pass of _parancsElvegzoLogic.
        /// </summary>
        private List<DBParancs> _listCommands = null;
        /// <summary>
        /// When non-null, _asyncParameterVerzioValaszLogic answers it with PARAMETER_VALASZ, adopts
        /// its Verzio and sets it back to null.
        /// </summary>
        public PacketAsyncParamsVersion _packetAsyncParamsVersion = null;

        private DateTime _dtStatusLogic;
        #endregion

        /// <summary>
        /// Writes the firmware image for the given version to the device and returns true only
        /// after every chunk is accepted and BOOT_LOADER has been sent. It returns false when the
        /// device already runs that version, the file is missing, address sync or flash clear
        /// fails, a write times out, six writes in a row are refused, or the firmware file
        /// disappears midway. Exceptions are logged and rethrown, and the finally block always
        /// clears the progress shown.
        /// </summary>
        private bool BootLoader(byte verzio)
        {
            try
            {
                Boolean retValue = false;
                // Equal versions also return false, so callers must compare versions themselves to
                // tell this case from a failure, as StartProcess does.
                if (_idPacket.SzoftverVerzio == verzio)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
                    return retValue;
                }

                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);
                byte[] bootFile = GetFirmwareData(verzio);
                if (bootFile == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return retValue;
                }

                // If the image begins with the bytes of "HEXENC", a 16-byte header is cut off
                // before sending; for example, a 1000-byte file sends 984 bytes.
                Byte[] HEXENC = Packets.GetBytesFromString("HEXENC");
                bool vanHexEnc = true;
                for (int i = 0; i < HEXENC.Length; i++)
                {
                    if (bootFile[i] != HEXENC[i])
                    {
                        vanHexEnc = false;
                        break;
                    }
                }

                if (vanHexEnc)
                {
                    byte[] buffer = new byte[bootFile.Length - 16];
                    System.Buffer.BlockCopy(bootFile, 16, buffer, 0, buffer.Length);
                    bootFile = buffer;
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }

                // Address synchronisation is tried at most five times; if none succeeds, the
                // update is abandoned without touching flash.
                int db = 0;
                bool isSynchAddressingLogic = false;
                while (db < 5)
                {
                    if (_pd._AddrSyncLogic(this.DeviceAddress, (ushort)DBDevice.EszkozTipus.Id, DBDevice.GyariSzam))
                    {
                        isSynchAddressingLogic = true;
                        break;
                    }
                    else
                    {
                        db++;
                    }
                }

                if (!isSynchAddressingLogic)
                    return false;

                // Flash is erased before writing. A first response data byte of 0 means the erase
                // failed, and the update stops.
                bool clearWasPerformed = false;
                if (!clearWasPerformed)
                {
                    BasePacket bpClearRequest = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray bpwdClearResponse = new BasePacketWithDataArray();
                    if (!CallCommand(bpClearRequest, bpwdClearResponse, Timeout)) //nincs válasz
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return retValue;
                    }

                    if (bpwdClearResponse.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return retValue;
                    }
                }

                // One request object is reused for every chunk. FlashAddress starts at 0, and its
                // Data buffer of PACKETSIZE bytes is refilled by each ms.Read.
                FlashWriteRequestPacket fwreqp = new FlashWriteRequestPacket(0x00, new byte[PACKETSIZE]);
                BasePacketWithData fwreq = new BasePacketWithData(fwreqp)
                {
                    Command = Command.FLASH_IRAS
                };
                FlashWriteResponsePacket fwresp = new FlashWriteResponsePacket();
                BasePacketWithData fwres = new BasePacketWithData(fwresp);

                // Counts refusals in a row for the same chunk. On a refusal the address and data
                // stay unchanged, so the same chunk is resent; the seventh refusal in a row
                // aborts, and a success resets the count.
                int sdCardErrorCount = 0;
                using (MemoryStream ms = new MemoryStream(bootFile))
                {
                    int read = ms.Read(fwreqp.Data, 0, PACKETSIZE);
                    int byteTombIndex = 1;
                    while (read > 0)
                    {
                        // Each chunk waits up to 10000 ms for an answer. No answer at all aborts
                        // the update at once.
                        if (!this.CallCommand(fwreq, fwres, 10000))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", fwreq.PacketID, fwreqp.FlashAddress);
                            return retValue;
                        }

                        if (!fwresp.IsSuccess)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", fwreq.PacketID, fwreqp.FlashAddress, fwresp.IsSuccess);
                            sdCardErrorCount++;
                            if (sdCardErrorCount > 5)
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return retValue;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", fwreq.PacketID, fwreqp.FlashAddress, byteTombIndex);
                            sdCardErrorCount = 0;
                            // The address advances and the next chunk is read only after a
                            // success. Progress uses the chunk index before the post-increment:
                            // for a 1920-byte image, chunk 1 gives 192 / 1920 * 100 = 10%.
                            fwreqp.FlashAddress += (uint)PACKETSIZE;
                            read = ms.Read(fwreqp.Data, 0, PACKETSIZE);
                            byte percent = (byte)(((double)(byteTombIndex++ * PACKETSIZE) / (double)bootFile.Length) * 100);
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", percent);

                            //Frissítés állapotának a kiírása
                            try
                            {
                                // Progress file named after the serial number, with three lines:
                                // version, chunk size and the already incremented chunk index.
                                // Failing to write it is only logged.
                                File.WriteAllLines(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)),
                                    new string[] { verzio.ToString(), PACKETSIZE.ToString(), byteTombIndex.ToString() });
                            }
                            catch (Exception e)
                            {
                                this.LogException(e, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }
                            // The progress is published through _form right away rather than
                            // waiting for _deviceInformationRefreshLogic.
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        //Ha közben a firmware-t kitörölték a servicerűl, akkor vissza kell lépni a bootloadert
                        bool isHexEnc = false;
                        FileInfo fiNew;
                        // The firmware is looked up again after every chunk, whether it succeeded
                        // or failed. If the file is gone, progress is reset, the progress file is
                        // deleted and the update stops with false.
                        if (this.GetFirmware(verzio, out fiNew, out isHexEnc) < 0)
                        {
                            _deviceInformation.Verzio++;
                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                            _form.AddDeviceInformation(_dbpwd);
                            if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                            {
                                File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                            }

                            return retValue;
                        }
                    }
                }

                // The progress file is deleted only after the whole image has been written.
                if (File.Exists(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
                }
                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");

                BasePacketWithDataArray bpwdaota = new BasePacketWithDataArray();
                // BOOT_LOADER is sent directly through _pd.Send with no reply awaited; the method
                // then reports success.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes());

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
                retValue = true;
                return retValue;
            }
            catch (Exception e)
            {
                this.LogException(e, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw e;
            }
            finally
            {
                // The finally block runs on every early return too, so progress is always zeroed
                // and the next _deviceInformationRefreshLogic republishes the information.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
            }
        }

        /// <summary>
        /// Searches for the ASCII bytes of the string using the byte overload.
        /// </summary>
        static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Naive search returning the first index where the whole value matches, or -1 if there is
        /// none; for example, "ABCD" searched for "CD" gives 2.
        /// </summary>
        static int IndexOf(byte[] data, byte[] value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int j = 0;
                while (data[i + j] == value[j])
                {
                    j++;
                    if (j == value.Length)
                        return i;
                }
            }
            return -1;
        }

        #region intarface members

        public byte[] GetAESKey()
        {
            byte[] data = Encoding.ASCII.GetBytes("");           
            return data;
        }

        /// <summary>
        /// Two-byte checksum: b1 is the byte sum mod 256 seeded with 0xC2, and b2 is the XOR of all
        /// bytes seeded with 0xB3. For { 0x01, 0x02 } this gives { 0xC5, 0xB0 }, and empty data
        /// returns the two seeds.
        /// </summary>
        public byte[] GetCRCBytes(byte[] data)
        {
            byte b1 = 0xC2;
            byte b2 = 0xB3;
            foreach (var b in data)
            {
                b1 = (byte)(b1 + b);
                b2 = (byte)(b2 ^ b);
            }

            return new byte[] { b1, b2 };
        }

        /// <summary>
        /// Returns verzio and the matching file, or -1 with fi left null. Plain .hex files are
        /// checked before hexenc ones, so a .hex file wins over a hexenc file of the same version,
        /// and isHexEnc is set only for the latter. A file whose version lookup throws is logged
        /// and skipped.
        /// </summary>
        private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
        {
            fi = null;
            isHexEnc = false;
            DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
            if (!di.Exists)
                return -1;

            // Both lists are filtered by the device type id. Having neither kind of file is
            // treated like a missing folder.
            List<FileInfo> fihexs = Device.GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            List<FileInfo> fihexencs = Device.GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);
            if (fihexs.Count == 0 && fihexencs.Count == 0)
                return -1;
            foreach (FileInfo item in fihexs)
            {
                try
                {
                    var v = this.GetFileVersion(item);
                    if (v == verzio)
                    {
                        fi = item;
                        return verzio;
                    }
                }
                catch (Exception e)
                {
                    this.LogException(e, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }
            foreach (FileInfo item in fihexencs)
            {
                try
                {
                    var v = this.GetFileVersion(item);
                    if (v == verzio)
                    {
                        fi = item;
                        isHexEnc = true;
                        return verzio;
                    }
                }
                catch (Exception e)
                {
                    this.LogException(e, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
                }
            }
            return -1;
        }

        /// <summary>
        /// The version is the second dot-separated part of the file name, which must have at least
        /// three parts. For example, "x.12.hex" gives 12, while "x.hex" or a non-numeric middle
        /// part gives 0.
        /// </summary>
        private int GetFileVersion(FileInfo a)
        {
            string[] b = a.Name.Split('.');
            if (b.Length < 3)
                return 0;
            int v = 0;
            int.TryParse(b[1], out v);
            return v;
        }

        /// <summary>
        /// Comparison that orders files by descending version: a at version 3 and b at version 5
        /// returns 2, which puts b first.
        /// </summary>
        private int FirmwareComparison(FileInfo a, FileInfo b)
        {
            return GetFileVersion(b) - GetFileVersion(a);
        }

        /// <summary>
        /// Returns the whole firmware file, or null after logging the hardware string so the file
        /// name can be checked. The hexenc flag found here is not used; BootLoader detects the
        /// header from the content itself.
        /// </summary>
        public byte[] GetFirmwareData(byte verzio)
        {
            // Betöltjük a file tartalmát
            FileInfo fi;
            bool isHexEnc = false;

            this.GetFirmware(verzio, out fi, out isHexEnc);

            if (fi == null || !fi.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
                return null;
            }

            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);
            return File.ReadAllBytes(fi.FullName);
        }
        #endregion

        /// <summary>
        /// Copies the identity fields from the database record and builds the log table names.
        /// MaxErrorCount 3 is the amount by which a failed command's state is lowered.
        /// </summary>
        public AdagoloDevice(DBDevice device)
        {
            DBDevice = device;
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            this.EszkozRekordId = DBDevice.Id;
            MaxErrorCount = 3;
            
            #region Logic times init
            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtStatusLogic = DateTime.Now;
            #endregion

            _hibaItemList = new HibaItemList();
            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacketNew();
            this.IsConnected = true;
        }

        #region Override methods

        #region StartProcess
        /// <summary>
        /// Értéket ad minden olyam változónak amely szükséges a Main Process futtatásához.
        /// </summary>
        public override void StartProcess()
        {
            #region ID lekérdezés
            // id lekérdezése
            this._getIDExtended(_idExtendedPacket);
            // The serial number comes from the extended ID reply. A value of 0 logs, disconnects
            // and returns before any other setup, so fields such as _ap and _deviceInformation
            // stay null.
            _idPacket = _idExtendedPacket.IDPacket;
            GyariSzam = _idPacket.GyariSzam;
            if (_idPacket.GyariSzam == 0) // Hibás gyári szám 
            {
                Babilon.Szerver.Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }
            #endregion

            _statusExtendedPacket = new StatusExtendedPacket();
            Babilon.Szerver.Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", this.NAME, _idPacket.GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));

            // The device record is updated from the ID packet before the connection is registered.
            _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            #region Update hibalista from databese
            //A hibaitem és a hibaitemlista új referenciát kap ezért a hibaitemek az új listához kell hozzáadni 
            foreach (HibaItem dbHiba in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                // Only error types already present in the new list take over IsGenerated from the
                // database; other stored types are not carried over.
                if (_hibaItemList.DictHibaItem.ContainsKey(dbHiba.Tipus))
                    _hibaItemList[dbHiba.Tipus].IsGenerated = dbHiba.IsGenerated;
            }
            #endregion

            _deviceInformation = new DeviceInformation(DBDevice);
            // Verzio starts at 2 and is incremented on every later publish.
            _deviceInformation.Verzio = 2;

            // The display packet wraps _deviceInformation itself, so later changes to that object
            // are published through the same packet.
            _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

            DBEszkozSeged deviceSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
            
            // Example: a stored FileSorszam of 41 gives 42 for both the database and the read
            // index.
            _adatbazisFileSorszam = (uint)(deviceSeged.FileSorszam + 1);
            _olvasasiFileSorszam = _adatbazisFileSorszam;

            // The connection is recorded with the channel name and server time before any command
            // runs, so EndProcess can close it even if startup returns early.
            _dbCsatlakozas = new DBCsatlakozas() { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);

            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
            _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

            #region parancs ellenorzes szoftverfrissites parancs ellenorzes
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            // A pending firmware update is run before anything else; the connection is then closed
            // and the rest of startup is skipped, unless the device already runs that version.
            foreach (DBParancs parancs in _listCommands)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
                if (parancs.Kod == Command.BOOT_LOADER)
                {
                    // A successful update marks the command done (state 2) and ends the session,
                    // because the device restarts into its new firmware.
                    if (this.BootLoader(parancs.Parameterek[0]))
                    {
                        _repoParancs.ParancsAllapot(parancs, 2);
                        this.IsConnected = false;
                        return;
                    }
                    else if (_idPacket.SzoftverVerzio == parancs.Parameterek[0])
                    {
                        _repoParancs.ParancsAllapot(parancs, 2);
                        break;
                    }
                    else
                    {
                        // After a failed update the command's state is lowered as in the command
                        // logic, so it is retried on a later connection until it is deleted.
                        if ((short)parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            // Example: a command in state 5 drops to 2.
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                        // The one-second pause comes before the session is ended after a failed
                        // update.
                        Thread.Sleep(1000);
                        this.IsConnected = false;
                        return;
                    }
                }
            }
            #endregion

            // Status is read and the command list reloaded only after the firmware check, so the
            // later steps see the device as it now runs.
            _getStatusExtended(_statusExtendedPacket);
            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

            _ap = new AdagoloAllapotPacket();
            // The previous state is stored as hex text. A parse failure is only logged, so _ap
            // keeps its defaults.
            string hexString = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
            if (!string.IsNullOrEmpty(hexString))
            {
                try
                {
                    _ap.FromBytes(Packets.GetByteArrayFromHexText(hexString));
                }
                catch (Exception e)
                {
                    this.LogException(e, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", this.NAME));
                }
            }

            // Live status is overlaid on the restored state, and MaxFileSzam in the display status
            // is reset to 0.
            _ap.RefreshFromStatusPacket(_statusExtendedPacket);
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            ((_ap.StatusBasePacket) as AdagoloDisplayStatusBasePacket).MaxFileSzam = 0;
            _deviceInformation.AllapotPacket = _ap;

            // The database settings and their version are what _beallitasLogic later compares with
            // the device's ParamsVersion.
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as AdagoloParameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

            #region SzinkronizalatlanNaplokSzama
            // Needs both _ap and _olvasasiFileSorszam, which are set above.
            _setSzinkronizalatlanNaplokSzama();
            #endregion

            // The PC settings supply the status poll period through _calcSettingsPCVariables.
            _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
            this._calcSettingsPCVariables();

            _form.AddDeviceInformation(_dbpwd);
        }
        #endregion

        #region MainProcess, Process logic
        /// <summary>
        /// Eszköz repsonseit kezelő metódus
        /// </summary>
        public override void MainProcess()
        {
            try
            {
                // The loggers are attached on every cycle.
                _pd.DeviceLogger = this.DeviceLogger;
                this._dm.DatabaseLogger = this.DeviceLogger;

                // Start time of this cycle, used by _ciklusIdoRefreshLogic to measure cycle time.
                _tickcount = Environment.TickCount;
                #region Logika hívások
                // The steps run in a fixed order. _eszkozFrisstioLogic may clear IsConnected, but
                // the remaining steps of this cycle still run.
                this._deviceInformationRefreshLogic(); //******************* Device Informationok frissítése

                this._eszkozFrisstioLogic(); //******************* Eszkoz frissitese a databasebol
                this._beallitasLogic(); //************************************ Eszköz paraméterek beállítása
                this._parancsElvegzoLogic(); //********************************** Parancs végrehajtó logika
                this._beallitasPCLogic(); //************************************ PC paraméterek frissítése
                this._asyncParameterVerzioValaszLogic(); //********************** Async választ kell küldeni

                this._statusLogic();

                this._ciklusIdoRefreshLogic(); //******************************** Ciklusidő frissítés
                #endregion
            }
            catch (CommunicationException commex)
            {
                // A communication error ends the session after a short pause.
                this.LogException(commex, "MainProcess", string.Format("Hiba a {0} Main Processzben", this.NAME));
                System.Threading.Thread.Sleep(100);
                this.IsConnected = false;
            }
            catch (Exception e)
            {
                // Any other error is logged and emailed, and the session stays open for the next
                // cycle.
                this.LogException(e, "MainProcess", string.Format("Hiba a {0} Main Processzben", this.NAME));
                try
                {
                    // A failure while sending the email is caught here so it cannot escape
                    // MainProcess.
                    Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", this.NAME, this.EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, e.ToString()));
                }
                catch (Exception e1)
                {
                    this.LogException(e1, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", this.NAME));
                }
                System.Threading.Thread.Sleep(100);
            }
        }
        #endregion

        #region EndProcess
        /// <summary>
        /// Rekord frissítése a databasbe
        /// </summary>
        public override void EndProcess()
        {
            // csatlakozás rögzítsése a database-be
            if (_dbCsatlakozas != null)
            {
                // Runs only if StartProcess got as far as registering the connection.
                _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
                _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
            }

            if (DBDevice != null)
            {
                // Packet counters are written even when startup did not finish.
                this._kuldottFogadottCsomagokSzamaFrissitoLogic();

                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                // State, error list and XML are saved only after a finished startup, because _ap,
                // _deviceInformation and _dbpwd are created there.
                if (isStartProcessFinished)
                {
                    if (_ap != null)
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());

                    DBDevice.HibaItemList = _hibaItemList;
                    XmlExtendedDocument xdoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xdoc.OuterXml);

                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                }
            }
        }
        #endregion

        /// <summary>
        /// Drops the references to packets and display objects. The process methods dereference
        /// these fields, so this call belongs after EndProcess.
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

        #region DeviceReceivedPacketListProcess
        /// <summary>
        /// Beérkezett válaszokat kezelő metódus
        /// </summary>
        /// <param name="rp">Beérkező válasz üzenetek listája</param>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            // Only counts received packets; the counter is persisted in EndProcess.
            DBDevice.FogadottCsomagok++;
        }
        #endregion

        #endregion

        #region Logic methods

        /// <summary>
        /// Writes both in-memory counters to the device record.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Runs at most every 10 ms and publishes only when something set the flag, so several
        /// changes between runs end up in a single Verzio increment.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            if (_dtDeviceInformationRefreshLogic < DateTime.Now) // logika hívási idő
            {
                if (_isDeviceInformationChanged)
                {
                    _deviceInformation.Verzio++;
                    _form.AddDeviceInformation(_dbpwd);
                    _isDeviceInformationChanged = false;
                }
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10); //Utolso hivas idopontja
            }
        }

        /// <summary>
        /// Runs on every cycle with no timer. The list is reloaded only when IsUjParancs is set,
        /// and one ping is sent before any command. If the ping throws, the method returns and the
        /// list is kept for the next cycle. A command that succeeds gets state 2 and its stored
        /// response. A command that fails has its state lowered by MaxErrorCount and is deleted
        /// once the state is already below the configured limit.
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
                    this._ping();
                }
                catch (Exception e)
                {
                    this.LogException(e, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    return;
                }
            }

            foreach (DBParancs parancs in _listCommands)
            {
                try
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));

                    if (parancs.Kod == Command.BOOT_LOADER) //SW frissites
                    {
                        // Unlike StartProcess, a false result here, including the same-version
                        // case, is treated as failure and lowers the command's state.
                        if (!this.BootLoader(parancs.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");
                        this.IsConnected = false;
                    }
                    else if (parancs.Kod == Command.GYARI_ALLAPOT) //GyariAllapot
                    {
                        // The finally block ends the session even if the command throws; the
                        // exception still reaches the catch below and lowers the state.
                        try
                        {
                            _gyariAllapot(_adatbazisFileSorszam, parancs);
                        }
                        finally
                        {
                            this.IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == Command.RESET) //Reset
                    {
                        try
                        {
                            _reset(parancs);
                        }
                        finally
                        {
                            this.IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == Command.INICIALIZALAS) //INIC
                    {
                        try
                        {
                            _inic(_adatbazisFileSorszam, parancs);
                        }
                        finally
                        {
                            this.IsConnected = false;
                        }
                    }
                    else if (parancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // Zeroed both in the database and in the displayed copy, then republished
                        // on the next refresh.
                        _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.UjraindulasokSzama = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
                    {
                        _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                        _deviceInformation.DBDevice.KuldottCsomagok = 0;
                        _deviceInformation.DBDevice.FogadottCsomagok = 0;
                        _isDeviceInformationChanged = true;
                    }
                    else if (parancs.Kod == Command.SET_DATETIME) // Idő beállítása
                    {
                        _sendDateTime(parancs);
                    }
                    else if (parancs.Kod == Command.SET_SETTINGS_ALL) // Eszköz paraméter beállítása
                    {
                        // The parameters from the command are stored first, and the fresh version
                        // is read back. The device is written only if the ParamsVersion it
                        // reported differs from that version.
                        AdagoloParameters p = new AdagoloParameters();
                        p.FromBytes(parancs.Parameterek);
                        _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, p);

                        _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                        if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
                        {
                            _setSettingsAll(p, parancs);
                        }
                    }
                    else if (parancs.Kod == Command.SEND_DATAS) // Beallitások PC beállítása
                    {
                        // The PC settings are reloaded so _sendDatas uses the current conversion
                        // values.
                        _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
                        _sendDatas();
                    }
                    else
                    {
                        // Codes below 0xFF are sent as a one-byte command with the raw parameters.
                        // Larger codes are mapped to a device command by Command.GetCommand for
                        // this device type.
                        if (parancs.Kod < 0xFF)
                        {
                            this.CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[] { } }, Timeout, parancs);
                        }
                        else
                        {
                            #region CommandParameterek (0xFF)
                            byte c = Command.GetCommand(parancs.Kod, this.DBDevice.EszkozTipus.Id);
                            // RELE_BE and RELE_KI send a fixed five-byte payload whose first byte
                            // is 1 or 0; the stored parameters are not used.
                            if (parancs.Kod == Command.RELE_BE)
                            {
                                this.CallCommand(new BasePacketWithDataArray(c, new byte[] { 0x01, 0xFF, 0xFF, 0xFF, 0xFF }), new BasePacketWithDataArray() { Adatok = new byte[] { } }, Timeout, parancs);
                            }
                            else if (parancs.Kod == Command.RELE_KI)
                            {
                                this.CallCommand(new BasePacketWithDataArray(c, new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF }), new BasePacketWithDataArray() { Adatok = new byte[] { } }, Timeout, parancs);
                            }
                            else
                            {
                                this.CallCommand(new BasePacketWithDataArray(c, parancs.Parameterek), new BasePacketWithDataArray() { Adatok = new byte[] { } }, Timeout, parancs);
                            }
                            #endregion
                        }
                    }

                    // Reached only when nothing above threw.
                    _repoParancs.ParancsAllapot(parancs, 2);

                    if (!string.IsNullOrEmpty(parancs.Valasz))
                        _repoParancs.ParancsValasz(parancs);

                }
                catch (Exception e)
                {
                    try
                    {
                        // Example: with a limit of 0, a command in state -1 drops to -4 and is
                        // deleted, while one in state 5 drops to 2 and is kept.
                        if ((short)parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
                        {
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception e1)
                    {
                        this.LogException(e1, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }

                    this.LogException(e, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
            // Each loaded command is tried once. Those neither done nor deleted stay in the
            // database and return only on the next reload.
            _listCommands.Clear();
        }

        /// <summary>
        /// Runs every 5 s. When IsUjBeallitas is set, the settings are reloaded only if their
        /// database version changed. The device's reported ParamsVersion then decides whether to
        /// read the settings from the device or push them to it.
        /// </summary>
        private void _beallitasLogic()
        {
            if (_dtBeallitasLogic < DateTime.Now)
            {
                if (IsUjBeallitas)
                {
                    ushort ujVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (ujVerzio != _beallitasVerzio)
                    {
                        _beallitasVerzio = ujVerzio; //Beallitasok verziojat frissitjuk
                        _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as AdagoloParameters;
                    }

                    IsUjBeallitas = false;
                }

                if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE) // Eszközön fut UART HIDRA Scheduler és fizikai consolon lehetett a paramétereket változtatni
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
        /// Reads the device's settings into _settingsPacket and stores them, which yields a new
        /// database version. That version is then written to the device and into the local status,
        /// so the next comparison matches. The version must be read after the store.
        /// </summary>
        private void _getSettingsAll()
        {
            this._getSettings(_settingsPacket);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            _setSettingsVersion(_beallitasVerzio);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// ParamsVersion is set locally whatever _setSettings returns, so the next comparison
        /// matches until a status read brings in the device's own value again.
        /// </summary>
        private void _setSettingsAll(AdagoloParameters p, DBParancs parancs = null)
        {
            _settingsPacket = p;
            _settingsPacket.Verzio = _beallitasVerzio;
            this._setSettings(_settingsPacket, parancs);
            _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
        }

        /// <summary>
        /// Exceptions are rethrown to MainProcess; a CommunicationException there ends the session.
        /// </summary>
        private void _asyncParameterVerzioValaszLogic()
        {
            try
            {
                if (_packetAsyncParamsVersion != null)
                {
                    this.CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout);
                    _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
                    _packetAsyncParamsVersion = null;
                }
            }
            catch (Exception e)
            {
                this.LogException(e, "_asyncParameterVerzioValaszLogic", string.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                throw e;
            }
        }

        /// <summary>
        /// When the record has been flagged as refreshed, the session ends if the record is gone or
        /// its serial number changed. In those cases the flag is left set, because the method
        /// returns before clearing it.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice device = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

                if (device == null)
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    return;
                }
                if (device.GyariSzam != this.DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, device.GyariSzam));
                    IsConnected = false;
                    return;
                }
                IsDBDeviceRefreshed = false;
            }
        }

        /// <summary>
        /// Polls only when a positive period is configured and due. It reads status, recomputes the
        /// unsynchronised count, then refreshes and stores the state packet.
        /// </summary>
        private void _statusLogic()
        {
            if (_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
            {
                #region Status
                _getStatusExtended(_statusExtendedPacket);
                _setSzinkronizalatlanNaplokSzama();
                _refreshAllapotPacket();
                #endregion

                _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
            }
        }

        /// <summary>
        /// Checks every 5 s. New PC settings update the poll period and mark the information for
        /// republishing.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (_dtBeallitasPCLogic < DateTime.Now)
            {
                if (IsUjBeallitasPC)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Van új PC beállítás"));
                    _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);                  
                    _calcSettingsPCVariables();
                    IsUjBeallitasPC = false;
                    _isDeviceInformationChanged = true;
                }
                _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Example: a configured value of 30 makes _statusLogic poll every 30 s.
        /// </summary>
        private void _calcSettingsPCVariables()
        {
            _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
            DeviceLogger.AddLog(LogLevel.Information, string.Format("PC paraméterek: StatuszLogikaPeriódusIdő: {0};", _statuszLekerdezesPeriodusIdo));
        }

        /// <summary>
        /// When due, the clock is sent to the device and the next run is scheduled an hour later.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (_dtOraFrissitoLogic < DateTime.Now)
            {
                this._sendDateTime();
                _dtOraFrissitoLogic = DateTime.Now.AddHours(1);
            }
        }

        /// <summary>
        /// When due, the device is pinged, and the next run comes after the configured number of
        /// minutes.
        /// </summary>
        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                this._ping();
                _dtPingLogic = DateTime.Now.AddMinutes(Babilon.Szerver.ConfigSettings.PingLogicTimeout);
            }
        }

        /// <summary>
        /// Every 10 s, stores the milliseconds from the start of this cycle, truncated to ushort;
        /// for example, a start tick of 1000 and a current tick of 1250 give 250. Being the last
        /// step, it covers nearly the whole cycle.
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

        #region Methods


        /// <summary>
        /// Example: WriteIndex 50 with ReadIndex 42 gives 8. A WriteIndex below ReadIndex gives 0,
        /// so the unsigned difference never wraps around.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            _ap.ReadIndex = _olvasasiFileSorszam;
            if (_ap.WriteIndex >= _ap.ReadIndex)
                _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex ;
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Stamps server time, copies the full status into the display status and stores the packet
        /// bytes on every poll.
        /// </summary>
        private void _refreshAllapotPacket()
        {
            _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            (_ap.StatusBasePacket as AdagoloDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.AdagoloFullStatusPacket);
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
        }

        /// <summary>
        /// Sends three data packets numbered 0, 1 and 2: the conversion table from
        /// LITER_KONVERZIO_1, the table derived from it by CreateMul, and four byte settings.
        /// int.Parse throws on non-numeric text, which makes the SEND_DATAS command count as
        /// failed. The byte cast keeps only the low 8 bits, so 300 becomes 44.
        /// </summary>
        private void _sendDatas()
        {
            DeviceLogger.AddLog(LogLevel.Debug, "LITER 1 KONVERZIO: {0}", _settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_1].Value);
            LiterConvPacket liter = new LiterConvPacket(_settingsPacketPC[ParameterNamePC.LITER_KONVERZIO_1].Value); // Head table
            DataPacket datap = new DataPacket(0, liter.ToBytes());
            this._sendData(datap);

            LiterConvPacket literMul = new LiterConvPacket();
            literMul.CreateMul(liter.List); // Tail table
            datap = new DataPacket(1, literMul.ToBytes());
            this._sendData(datap);

            LiterPacket p = new LiterPacket();
            p.MMLiter1 = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_LITER_1].Value);
            p.MMInput = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT].Value);
            p.MMInputPol = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_TANKOLAS_JELZO_INPUT_POL].Value);
            p.MMFreq = (byte)int.Parse(_settingsPacketPC[ParameterNamePC.MM_FREKVENCIA].Value);
            datap = new DataPacket(2, p.ToBytes());
            this._sendData(datap);
        }

        /// <summary>
        /// Each packet goes to DeviceAddress as ADAGOLO_SET_DATA with an empty reply container.
        /// </summary>
        private void _sendData(DataPacket dp)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Data packet, NUM: {0}", dp.Num));
            BasePacketWithData data = new BasePacketWithData(Command.ADAGOLO_SET_DATA, DeviceAddress, dp);
            this.CallCommand(data, new BasePacket(), Timeout);
        }

        /// <summary>
        /// The reply is parsed into the packet passed in; the return value is CallCommand's result.
        /// </summary>
        private bool _getSettings(AParameters settingsPacket)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese."));

            BasePacket request = new BasePacket(Command.GET_SETTINGS_ALL);
            BasePacketWithData response = new BasePacketWithData(settingsPacket);
            return this.CallCommand(request, response, Timeout);
        }

        /// <summary>
        /// Passing parancs lets CallCommand associate the exchange with that command.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz beállítások kuldese."));
            BasePacketWithData request = new BasePacketWithData(settings);
            request.Address = this.DeviceAddress;
            request.Command = Command.SET_SETTINGS_ALL;
            return this.CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// The payload is three bytes: 0x00, then the version in BitConverter's machine byte order.
        /// On little-endian machines, version 0x0102 is sent as 00 02 01.
        /// </summary>
        private void _setSettingsVersion(ushort verzio)
        {
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
            byte[] buffer = new byte[3];
            buffer[0] = (byte)0x00;
            byte[] versionBytes = BitConverter.GetBytes(verzio);
            buffer[1] = versionBytes[0];
            buffer[2] = versionBytes[1];
            BasePacketWithDataArray request = new BasePacketWithDataArray(Command.SET_SETTING, buffer);
            this.CallCommand(request, new BasePacket(), Timeout);
        }

        /// <summary>
        /// Uses the local DateTime.Now rather than DateTimeServer.
        /// </summary>
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Ora pontosito."));

            PacketOraPontositoSzerver datetime = new PacketOraPontositoSzerver(DateTime.Now);
            BasePacketWithData request = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, datetime);
            this.CallCommand(request, new BasePacket(), Timeout, parancs);

        }

        //Eszköz azonosítása bővített verzióval
        private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            // Sends ID_NEW with a one-byte payload, and the reply fills the packet passed in;
            // StartProcess uses its serial number to accept the device.
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData response = new BasePacketWithData(idExtendedPacket);
            return this.CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), response, Timeout);
        }

        /// <summary>
        /// Same request shape as the ID query, using STATUS; the reply fills the given status
        /// packet, whose ParamsVersion drives the settings logic.
        /// </summary>
        private bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData response = new BasePacketWithData(statusPacket);
            return this.CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 0x45 }), response, Timeout);
        }

        private void _reset(DBParancs parancs)
        {
            // The reset packet carries the command's record id.
            BasePacketWithData request = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            this.CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
        {
            // The record id comes first and the file index second here, whereas
            // PacketInicWithFileId takes them in the opposite order.
            PacketGyariAllapotWithFileId gyariAllapot = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", gyariAllapot.RecordId, gyariAllapot.FileIndex));
            return this.CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gyariAllapot), new BasePacket(), Timeout, parancs);
        }

        private void _inic(uint fileSorszam, DBParancs parancs)
        {
            // The file index is passed first and the command id second.
            PacketInicWithFileId inic = new PacketInicWithFileId(fileSorszam, parancs.Id);
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
            BasePacketWithData request = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, inic);
            this.CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        private bool _ping()
        {
            // Sends a one-byte ping payload and expects a one-byte reply.
            BasePacketWithDataArray request = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
            BasePacketWithDataArray response = new BasePacketWithDataArray { Adatok = new byte[1] };
            return this.CallCommand(request, response, Timeout);
        }

        private void _off(DBParancs parancs = null)
        {
            // Sends a default OffPacket to DeviceAddress; _sleep and _keep below follow the same
            // pattern with their own packets.
            OffPacket offp = new OffPacket();
            BasePacketWithData request = new BasePacketWithData(Command.OFF, DeviceAddress, offp);
            this.CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        private void _sleep(DBParancs parancs = null)
        {
            PacketSleep sleepp = new PacketSleep();
            BasePacketWithData request = new BasePacketWithData(Command.SLEEP, DeviceAddress, sleepp);
            this.CallCommand(request, new BasePacket(), Timeout, parancs);
        }

        private void _keep(DBParancs parancs = null)
        {
            KeepPacket keepp = new KeepPacket();
            BasePacketWithData request = new BasePacketWithData(Command.KEEP, DeviceAddress, keepp);
            this.CallCommand(request, new BasePacket(), Timeout, parancs);
        }
        #endregion
    }
}
