/*
 * Drives one connected device for the length of a connection. StartProcess reads the device's
 * identity and status, records the connection, runs any pending firmware update command and loads
 * settings; MainProcess is then called over and over and runs a chain of self-timed logics;
 * EndProcess writes counters, the last state and the end of the connection back to the database.
 * State is shared through fields: the receive handler raises the device's write index and stores
 * parameter version notices, and the log reader and settings logics consume them on the next
 * MainProcess pass. The log reader fetches stored log files one index at a time, from the read
 * index up to the write index, and inserts each file and its events into per-device tables; a
 * failed read becomes a placeholder row so the index can move on. Database commands run one by
 * one, each ending with state 2 or a lowered state, and several of them end the connection, while
 * BootLoader sends firmware in 128-byte chunks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Data;

using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Communications;
using TalsaTix.Xml;
using TalsaTix.Log;
using TalsaTix.Classes;
using Babilon.Szerver;

namespace TalsaTix.Devices.GsmAtjelzo
{
    /// <summary>
    /// One connected device, driven by the base class through StartProcess, MainProcess,
    /// DeviceReceivedPacketListProcess, EndProcess and DisposeDevice. Commands go out through
    /// CallCommand with a reply packet to fill. _pd is the connection, which the logics close with
    /// Disconnect after setting IsConnected to false.
    /// </summary>
    public class GSMAtjelzoDevice : Device
    {
        #region DEFINES
        /// <summary>
        /// Per-device table names built from the record id in the constructor. With Id 42, status
        /// events go to ESZKOZ_NAPLO_42 and the other events go to ESZKOZ_NAPLO_SPEC_42 (see
        /// _createRekordSqlWithFileId).
        /// </summary>
        private string _naploTablaNev;
        private string _naploTablaNevSpec;
        private string _naploTablaNevMeres;
        /// <summary>
        /// Index of the last log file handled, as written to the database. It follows the read
        /// index after each stored file or committed placeholder, and it is passed to the
        /// factory-state and initialisation commands.
        /// </summary>
        private uint _adatbazisFileSorszam;
        /// <summary>
        /// Index of the next log file to fetch from the device. It starts one past the last stored
        /// file and is compared with _packetStatusExtended.WriteFileIndex to decide whether a read
        /// is due. A damaged file still advances it, and some read errors make it jump forward.
        /// </summary>
        private uint _olvasasiFileSorszam;

        /// <summary>
        /// Handed to DBDevice.HibaItemList in EndProcess before the device XML is saved.
        /// </summary>
        private HibaItemList _hibaItemList;

        /// <summary>
        /// Each of these holds the earliest moment its logic may run again; the logic runs once the
        /// value is in the past and then pushes it forward. All six start at construction time, so
        /// the first MainProcess pass runs each one whose period allows it.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtStatusLogic;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;

        /// <summary>
        /// Device settings loaded from the database. Its Verzio is compared with the version the
        /// device reports to decide whether to send settings to the device or read them from it.
        /// </summary>
        private ParametersGSMAtjelzo _parameters;
        /// <summary>
        /// Server-side settings; _calcBeallitasPCVariables copies their three periods into the
        /// fields below.
        /// </summary>
        private ParametersPC _parametersPC;

        /// <summary>
        /// After StartProcess this points to the same object as _packetIDExtended, so the serial
        /// and software version read from either are the same values.
        /// </summary>
        private IDPacketNew _packetID;
        private PacketIDExtended _packetIDExtended;
        /// <summary>
        /// Last extended status reply. Besides the status itself, its WriteFileIndex and
        /// ParamsVersion are shared state: the receive handler, the log reader and the settings
        /// logics all change them between status reads.
        /// </summary>
        private PacketStatusExtended _packetStatusExtended;
        /// <summary>
        /// Set by the receive handler when the device announces a new parameter version, and
        /// cleared by _beallitasAsyncValaszLogic once it has answered.
        /// </summary>
        private PacketAsyncParamsChanged _packetAsyncParamsChanged;

        /// <summary>
        /// Newest status log event seen so far. StartProcess seeds it from the status reply,
        /// stamped with local time, and _naploFileAdatbazisbaIrasa replaces it with any stored
        /// status event that has a later timestamp; _refreshAPFromNaplo builds the displayed state
        /// from it.
        /// </summary>
        private LogEventBase _utolsoNaploStatus;

        /// <summary>
        /// Data handed to _form through _dbpwd. Later hand-offs increment Verzio first, so a change
        /// can be told apart from the previous copy.
        /// </summary>
        public DeviceInformation _deviceInformation;

        /// <summary>
        /// State snapshot shown for the device and saved to the database as bytes. It holds the
        /// status data, a timestamp, the read and write indexes and the count of unread log files.
        /// </summary>
        public GsmAtjelzoAllapotPacket _ap;

        /// <summary>
        /// Periods in seconds, taken from the server-side settings. Zero turns the matching logic
        /// off.
        /// </summary>
        private uint _datumIdoPontositasPeriodusIdo;
        private uint _pingLogicPeriodusIdo;
        private uint _statuszLekerdezesPeriodusIdo;
        #endregion

        #region LOGs
        /// <summary>
        /// Writes to the device log under the boot loader tag at the given level.
        /// </summary>
        private void BootLoaderLog(LogLevel level, string text)
        {
            DeviceLogger.AddLog("-- BOOTLOADER --", level, text);
        }
        /// <summary>
        /// Same tag as BootLoaderLog but fixed at Error level. The update milestones, success
        /// included, go through here.
        /// </summary>
        private void BootLoaderMessage(string text)
        {
            DeviceLogger.AddLog("-- BOOTLOADER --", LogLevel.Error, text);
        }
        #endregion

        #region BootLoader
        /// <summary>
        /// Reports download progress: stores the percentage on the database device object,
        /// increments Verzio and hands _dbpwd to the form, so the new value is published at once
        /// instead of waiting for the refresh logic.
        /// </summary>
        private void BootLoaderProgress(byte progress)
        {
            _deviceInformation.DBDevice.FirmwareDownloadingProgress = progress;
            _deviceInformation.Verzio++;
            _form.AddDeviceInformation(_dbpwd);
        }
        /// <summary>
        /// Sends new firmware to the device and returns true once the closing BOOT_LOADER packet
        /// has gone out. The target version comes from the caller, as the first parameter byte of a
        /// database command. The firmware bytes are loaded from hex files, the flash is cleared
        /// unless an earlier download is being resumed, and the data is written in 128-byte chunks
        /// with FLASH_IRAS, each acknowledged before the next. Ordinary failures return false;
        /// exceptions are logged and rethrown, so the caller's own handling decides what happens to
        /// the command.
        /// </summary>
        private bool BootLoader(int verzio)
        {
            try
            {
                // Chunk size in bytes. It is also saved in the progress file and checked on
                // resume, so a saved index from a different chunk size is not used.
                int packetSize = 128; // az egyszerre beirt adatok bajtszama.
                // When nonzero, the version comparison below is skipped and the progress file is
                // neither read nor written, so the run starts with a flash clear from address 0.
                int kenyszeritve = 1;
                string szerverFolderPath = Babilon.Szerver.Program.FirmwareFolderPath;
                string localFolderPath = Babilon.Szerver.Program.BootLoaderFolderPath;
                FileInfo hexFile = null;
                // File name stems handed to BootLoaderHelper. The first is tried before the
                // second, and the first also names the progress file.
                String egyvkfHexFilePath = "210.1.0";
                String cs012HexFilePath = "CS012";

        	    String type = "hexenc";//"hex" vagy "hexenc"

                // The serial goes into the progress file name, so each device keeps its own resume
                // point.
                uint eszkozGyariSzam = GyariSzam;

                // Software version from the ID reply that StartProcess stored in _packetID.
                byte eszkozSzoftverVerzio = _packetID.SzoftverVerzio;

                if (kenyszeritve != 0)
                {
                    BootLoaderLog(LogLevel.Information, "Kényszerített frissítés!");

                }
                else if (eszkozSzoftverVerzio >= verzio)
                {
                    // The device already has the same or newer firmware: nothing is sent and false
                    // is returned, which the callers handle as a failed command.
                    if (eszkozSzoftverVerzio == verzio)
                        BootLoaderMessage("Az eszközön levő szoftver verzió és a file-ban található verzió megegyezik!");
                    else
                        BootLoaderMessage("Az eszközön frissebb szoftver található!");
                    return false;
                }

                BootLoaderMessage(String.Format("Szoftverfrissítés... új verzió: {0}", verzio));

                byte[] firmwareData = null;
                // verzio is cast to byte for every helper call, which keeps its low 8 bits, so 260
                // would be looked up as 4. With no file chosen, the first stem is tried, and the
                // second only if the first gives no data.
                if (hexFile == null)
                {
                     if (firmwareData == null)
                        firmwareData = BootLoaderHelper.GetFirmwareData((byte)verzio, egyvkfHexFilePath, szerverFolderPath, type);
                    // ez lesz a default a frissitéskor
                    if (firmwareData == null)
                        firmwareData = BootLoaderHelper.GetFirmwareData((byte)verzio, cs012HexFilePath, szerverFolderPath, type);
                }
                else
                {
                    // ez csak fejlesztői megoldés a szoftverfrissítésre, ha nem a jó verziójú szoftvert szeretnénk frissíteni

                    // frissítés kiválasztott szoftverrel
                    firmwareData = BootLoaderHelper.GetSelectedFirmwareData((byte)verzio, cs012HexFilePath, szerverFolderPath, type, hexFile);
                }

                // Neither file gave firmware bytes: stop before any command is sent to the device.
                if (firmwareData == null)
                {
                    BootLoaderMessage("A firmware adatok betöltése a fájlból sikertelen!");
                    return false;
                }

                // vane marks a resumed download, and index is the 1-based chunk number it
                // continues from.
                bool vane = false;
                int index = 0;

                //megnezem, hogy van-e bootloader file
                string bootLoaderFileName = Path.Combine(localFolderPath, String.Format("{0}-{1}.txt", egyvkfHexFilePath, eszkozGyariSzam));
                // The progress file sits in the local boot loader folder as <first
                // stem>-<serial>.txt and holds three lines: version, chunk size and the next chunk
                // number. It is used only when both the version and the chunk size match the
                // current run. Unreadable content, such as a missing line or a non-numeric value,
                // is caught and leads to a full download.
                if (kenyszeritve == 0 && File.Exists(bootLoaderFileName))
                {
                    try
                    {
                        string[] abl = File.ReadAllLines(bootLoaderFileName);
                        byte software = Byte.Parse(abl[0]);
                        int packet = Int32.Parse(abl[1]);
                        index = Int32.Parse(abl[2]);
                        BootLoaderLog(LogLevel.Information, string.Format("BootLoader file tartalma: software: {0}, packetSize: {1}, index: {2}", software, packet, index));
                        if (software == verzio && packet == packetSize)
                        {
                            vane = true;
                            BootLoaderLog(LogLevel.Information, string.Format(string.Format("BootLoader letöltésének folytatása a {0}. indextől", index)));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "BootLoader", "Bootloader értelmezése");
                        vane = false;
                    }
                }
                // A fresh download clears the flash first. A resumed one skips this, so the chunks
                // already written stay in place.
                if (!vane)
                {
                    // The clear and every chunk write wait up to 8000 ms for a reply.
                    BasePacket clear = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray bp = new BasePacketWithDataArray();
                    // ez a clear, hogy az eszközt bootloader üzemmódba teszem
                    if (!CallCommand(clear, bp, 8000, null))
                    {
                        BootLoaderLog(LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return false;
                    }
                    // A reply whose first data byte is 0 means the clear failed. A reply with no
                    // data bytes would throw here and reach the outer catch, which rethrows.
                    if (bp.Adatok[0] == 0x00)
                    {
                        BootLoaderLog(LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return false;
                    }
                }

                // One request packet is reused for all chunks: ms.Read refills its Data buffer,
                // and FlashAddress grows by 128 after each acknowledged chunk. A chunk that was
                // refused is therefore sent again unchanged on the next pass.
                FlashWriteRequestPacket p1 = new FlashWriteRequestPacket(0, new byte[packetSize]);
                BasePacketWithData bp1 = new BasePacketWithData(Command.FLASH_IRAS, p1);
                FlashWriteResponsePacket p2 = new FlashWriteResponsePacket();
                BasePacketWithData bp2 = new BasePacketWithData(p2);
                // Count of refusals in a row. A success resets it, and the sixth refusal in a row
                // aborts the update.
                int veszteseg = 0;

                using (MemoryStream ms = new MemoryStream(firmwareData))
                {
                    // The first chunk is loaded before the loop, so indexnovelo is the 1-based
                    // number of the chunk now in the buffer.
                    int db = ms.Read(p1.Data, 0, packetSize);
                    int indexnovelo = 1;
                    while (db > 0)
                    {
                        // On resume, skip forward until the buffer holds chunk number index,
                        // moving the address along with it. With a saved index of 5 this reads
                        // chunks 2 to 5 and leaves FlashAddress at 4 * 128 = 512. Once indexnovelo
                        // has reached index, the inner loop does nothing on later passes.
                        if (vane)
                        {
                            while (indexnovelo < index && db > 0)
                            {
                                db = ms.Read(p1.Data, 0, packetSize);
                                indexnovelo++;
                                p1.FlashAddress += (uint)packetSize;
                            }
                        }

                        // The firmware ran out while skipping, because the saved index lies beyond
                        // its end: go straight to the closing steps.
                        if (db <= 0)
                            break;

                        //fogadjuk a valaszt is
                        if (!this.CallCommand(bp1, bp2, 8000, null))
                        {
                            BootLoaderLog(LogLevel.Error, String.Format("Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", bp1.PacketID, p1.FlashAddress));
                            return false;
                        }

                        // A refused chunk is logged and retried, because neither the address nor
                        // the buffer moves.
                        if (!p2.IsSuccess)
                        {
                            BootLoaderLog(LogLevel.Error, String.Format("Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", bp1.PacketID, p1.FlashAddress, p2.IsSuccess));
                            veszteseg++;
                            if (veszteseg > 5)
                            {
                                BootLoaderLog(LogLevel.Error, String.Format("Szektor irasa sikertelen volt, a parancs válasza miatt"));
                                return false;
                            }
                        }
                        else
                        {
                            BootLoaderLog(LogLevel.Debug, String.Format("Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", bp1.PacketID, p1.FlashAddress, indexnovelo));
                            veszteseg = 0;
                            // Move past the acknowledged chunk and load the next one. A short
                            // final read still counts as a chunk, and a read of 0 ends the loop.
                            p1.FlashAddress += (uint)packetSize;
                            db = ms.Read(p1.Data, 0, packetSize);
                            // indexnovelo++ yields the number of the chunk just written and then
                            // advances to the chunk now in the buffer. With 10240 bytes of
                            // firmware and chunk 40 written, 40 * 128 / 10240 * 100 gives 50. The
                            // double cast keeps the division from truncating to 0.
                            byte k = (byte)((double)indexnovelo++ * packetSize / firmwareData.Length * 100);
                            BootLoaderLog(LogLevel.Information, String.Format("Letöltés állapota: {0}%", k));
                            BootLoaderProgress(k);

                            // The saved number is the next chunk to send, which is what the resume
                            // loop above expects in index. A failed save is only logged, and the
                            // download goes on.
                            if (kenyszeritve == 0)
                            {
                                try
                                {
                                    File.WriteAllLines(bootLoaderFileName, new String[] { verzio.ToString(), packetSize.ToString(), indexnovelo.ToString() });
                                }
                                catch (Exception ex)
                                {
                                    LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                                }
                            }

                        }

                        // After every chunk the firmware files are looked up again. If GetFirmware
                        // returns a negative value for both stems, the download stops and the
                        // progress file is removed, so a later run starts over.
                        FileInfo fi;
                        if (BootLoaderHelper.GetFirmware((byte)verzio, egyvkfHexFilePath, szerverFolderPath, type, out fi) < 0 &&
                            BootLoaderHelper.GetFirmware((byte)verzio, cs012HexFilePath, szerverFolderPath, type, out fi) < 0)
                        {
                            BootLoaderLog(LogLevel.Information, string.Format("Letöltés a a hex fájl törlése miatt megszakítva!"));
                            if (File.Exists(bootLoaderFileName)) File.Delete(bootLoaderFileName);
                            return false;
                        }
                    }
                } 
                // All chunks are sent, so the progress file is no longer needed.
                BootLoaderLog(LogLevel.Debug, "BootLoader file törlése");
                if (File.Exists(bootLoaderFileName))
                {
                    File.Delete(bootLoaderFileName);
                }

                BootLoaderLog(LogLevel.Information, "Lezáró parancs kuldese...");
                // Sent directly through _pd with the device address instead of through
                // CallCommand, so nothing waits for a reply.
                _pd.Send(_pd.PacketInterpreter, (new BasePacket(Command.BOOT_LOADER, DeviceAddress)).ToBytes(), null); // ez után nem jön válasz

                BootLoaderMessage("Szoftverfrissítés sikeres");

                return true;
            }
            catch (Exception ex)
            {
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Copies the address, serial and record id from the database record and builds the
        /// per-device table names. No device traffic happens here; that starts in StartProcess.
        /// </summary>
        public GSMAtjelzoDevice(DBDevice device)
            : base()
        {
            DBDevice = device;
            _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
            _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
            _naploTablaNevMeres = string.Format("ESZKOZ_NAPLO_MERES_{0}", DBDevice.Id);

            this._deviceAddress = DBDevice.Cim;
            this._gyariSzam = DBDevice.GyariSzam;
            this._eszkozRekordId = DBDevice.Id;

            // Also the amount by which a failed command's state is lowered in StartProcess and
            // _parancsElvegzoLogic; a command with state 0 goes to -3 on failure.
            MaxErrorCount = 3;

            this._dtDeviceInformationRefreshLogic = DateTime.Now;
            this._dtBeallitasLogic = DateTime.Now;
            this._dtBeallitasPCLogic = DateTime.Now;
            this._dtOraFrissitoLogic = DateTime.Now;
            this._dtPingLogic = DateTime.Now;
            this._dtStatusLogic = DateTime.Now;

            this._hibaItemList = new HibaItemList();
            
            this._packetIDExtended = new PacketIDExtended();
            this._packetID = new IDPacketNew();
            this._packetStatusExtended = new PacketStatusExtended();

            // The device counts as connected from construction; the logics clear this before each
            // Disconnect.
            IsConnected = true;
        }

        #region OVERRIDES
        /// <summary>
        /// Connection handshake. The device's ID decides whether to go on. A pending command with
        /// code 0x0C runs the firmware update and ends the connection whatever the result.
        /// Otherwise status, settings and the displayed state are set up for MainProcess. The order
        /// matters: _deviceInformation and _dbpwd must exist before BootLoader reports progress,
        /// and _ap, _parameters and the periods must exist before MainProcess uses them.
        /// </summary>
        public override void StartProcess()
        {
            // The serial reported by the device replaces the one copied from the database record
            // in the constructor.
            this._CmdIdExtended(_packetIDExtended);
            this._packetID = _packetIDExtended;
            this._gyariSzam = _packetID.GyariSzam;
            // A serial of 0 ends the connection at once. _deviceInformation stays null, which
            // EndProcess checks for.
            if (_packetID.GyariSzam == 0)
            {
                Babilon.Szerver.Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                this._pd.Disconnect();
            }
            else
            {
                Babilon.Szerver.Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}",
                    NAME,  GyariSzam, DBDevice.Nev, _packetID.HardverString, _packetID.SzoftverString, DBDevice.Id));


                // The database record is updated from the ID reply.
                this._repoEszkoz.EszkozAdatainakFrissitese(DBDevice, this._packetID);

                _deviceInformation = new DeviceInformation(DBDevice) { Verzio = 2 };
                // _dbpwd wraps _deviceInformation and is what every later hand-off to _form sends.
                this._dbpwd = new DisplayBasePacketWithData(0x02, EszkozRekordId, this._deviceInformation);
                DBNaploFile3 dbnf = this._repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)this.EszkozRekordId);
                // Reading resumes one past the last file stored for this device; with a last
                // Sorszam of 99, the first request is for file 100.
                this._adatbazisFileSorszam = (uint)(dbnf.Sorszam + 1);
                this._olvasasiFileSorszam = this._adatbazisFileSorszam;

                //csatlakozás eltárolása az adatbázisban
                DBCsatlakozas dBCsatlakozas = new DBCsatlakozas();
                // The connection is recorded with the low-level layer name as IP and with server
                // time. The record is kept on _deviceInformation so EndProcess can close it.
                dBCsatlakozas.IP = this._pd.LowLevelLayer.Name;
                dBCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
                dBCsatlakozas.UDTCsatlakozas = new MicroDateTime(dBCsatlakozas.DTCsatlakozas);
                dBCsatlakozas.Eszkoz.Id = this.EszkozRekordId;
                this._repoCsatlakozas.CsatlakozasRegisztacio(dBCsatlakozas);
                this._deviceInformation.DBCsatlakozas = dBCsatlakozas;

                //parancs lekérdezés
                List<DBParancs> parancsok = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);

                // Before anything else, pending commands are scanned for code 0x0C, whose first
                // parameter byte is the target firmware version. The first match ends
                // StartProcess. On success the command is set to 2 and the connection closes. On
                // failure its state is lowered by MaxErrorCount, it is also deleted if the state
                // was already below ConfigSettings.ParancsAllapotHatar, and the connection closes
                // after a one-second pause. Other codes are left for _parancsElvegzoLogic.
                foreach (DBParancs dBParancs in parancsok)
                {
                    this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dBParancs.Kod.ToString("X2"), dBParancs.Id));
                    if (dBParancs.Kod == 0x0C)
                    {
                        if (this.BootLoader((int)dBParancs.Parameterek[0]))
                        {
                            this._repoParancs.ParancsAllapot(dBParancs, 2);
                            this.IsConnected = false;
                            this._pd.Disconnect();
                            return;
                        }
                        else
                        {
                            if ((short)dBParancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                            {
                                this._repoParancs.ParancsAllapot(dBParancs, (short)((short)dBParancs.Allapot - MaxErrorCount));
                                this._repoParancs.ParancsTorles(dBParancs);
                            }
                            else
                                this._repoParancs.ParancsAllapot(dBParancs, (short)((short)dBParancs.Allapot - MaxErrorCount));
                            System.Threading.Thread.Sleep(1000);
                            this.IsConnected = false;
                            this._pd.Disconnect();
                            return;
                        }
                    }
                }

                #region STATUSZ
                // The first status read seeds _utolsoNaploStatus, stamped with local time, so
                // _refreshAPFromNaplo has a status to show before any log file is stored.
                this._CmdStatusExtended(_packetStatusExtended);
                this._utolsoNaploStatus = new LogEventBase();
                this._utolsoNaploStatus.DTDatumIdo = DateTime.Now;
                this._utolsoNaploStatus.ILog = this._packetStatusExtended.GSMAtjelzoFullStatusPacket;
                #endregion

                Babilon.Szerver.Program.LogInformation("ID:" + this._packetIDExtended.ToString());
                // ellenőrzi a parancs  változót, hogy volt-e frissítés, hogy ne legyen adatbázis lekérdezés
                if (this._packetIDExtended.ParancsTablaRekordId != 0 &&
                    this._packetIDExtended.ParancsTablaRekordId != UInt32.MaxValue)
                {
                    //adatbázisból kiolvassuk a parancsot
                    DBParancs dbParancs = this._repoParancs.ParancsLekerdezes(this._packetIDExtended.ParancsTablaRekordId);
                    // Zero and UInt32.MaxValue were treated above as "no record id". Otherwise the
                    // command record the device reports is loaded and, if it has a positive code
                    // and a state below 2, set to 2, the state _parancsElvegzoLogic gives a
                    // command after it ran.
                    if (dbParancs.Kod > 0 && dbParancs.Allapot < 2)
                    {
                        //parancs állapot átállítása befejezett
                        this._repoParancs.ParancsAllapot(dbParancs, 2);
                    }
                }
                // Queried again so that commands closed above drop out. If any remain, IsUjParancs
                // makes the first MainProcess pass run them.
                parancsok = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);
                this._ap = new GsmAtjelzoAllapotPacket();
                _deviceInformation.AllapotPacket = _ap;

                // The displayed state starts from the status reply with server time, and the read
                // and write indexes come from the same reply.
                GsmAtjelzoDisplayStatusBasePacket st = this._ap.StatusBasePacket as GsmAtjelzoDisplayStatusBasePacket;
                st.RefreshFromFullStatusPacket(this._packetStatusExtended.GSMAtjelzoFullStatusPacket);
                this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
                this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
                this._ap.ReadIndex = this._packetStatusExtended.ReadFileIndex;
                this._ap.WriteIndex = this._packetStatusExtended.WriteFileIndex;
                //ez csak a max fájl szám miatt kell
                st.MaxFileSzam = _packetIDExtended.MaxNaploIndex;

                #region ELSŐ PÁR
                if (parancsok.Count > 0) IsUjParancs = true;
                // Settings and their version from the database, followed by the server-side
                // settings whose periods switch on the status, clock and ping logics.
                this._parameters = this._repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ParametersGSMAtjelzo;
                this._parameters.Verzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
                this._calcBeallitasVariables();
                this._parametersPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
                this._calcBeallitasPCVariables();
                #endregion

                // Publishes the seeded status: writes _ap to the database, sets the count of
                // unread log files and marks the information changed; the form receives it right
                // after.
                this._refreshAPFromNaplo();
                this._form.AddDeviceInformation(this._dbpwd);
            }
        }

        /// <summary>
        /// One pass of the device loop. Each logic checks its own flag or deadline and returns
        /// quickly when nothing is due. The device record check comes first because it may close
        /// the connection, commands run before settings and status, and the status read comes
        /// before the log reader so the write index it compares with is current. Several logics
        /// don't catch errors, so an exception from one of them leaves this method and skips the
        /// later logics for that pass.
        /// </summary>
        public override void MainProcess()
        {
            _deviceInformationRefreshLogic();
            _eszkozFrisstioLogic();
            _parancsElvegzoLogic();
            _beallitasLogic();
            _beallitasPCLogic();
            _statusLogic();
            _beallitasAsyncValaszLogic();
            _oraFrissitoLogic();
            _naploOlvasoLogicWithFileId();
            _pingLogic();
        }

        /// <summary>
        /// Runs at the end of a connection. It closes the connection record with server time and
        /// saves the packet counters and restart count. When StartProcess finished, it also saves
        /// the last state bytes and the device XML together with _hibaItemList. The null checks
        /// cover a StartProcess that stopped early, for example on a zero serial.
        /// </summary>
        public override void EndProcess()
        {
            DBCsatlakozas csatlakozas = this._deviceInformation != null ? this._deviceInformation.DBCsatlakozas : null;
            if (csatlakozas != null)
            {
                csatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
                csatlakozas.UDTLecsatlakozas = new MicroDateTime(csatlakozas.DTLecsatlakozas);
                this._repoCsatlakozas.Lecsatlakozas(csatlakozas);
            }

            if (DBDevice != null)
            {
                _kuldottFogadottCsomagokSzamaFrissitoLogic();
                _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

                if (isStartProcessFinished)
                {
                    //ez akkor fut le, ha nem disconnect miatt fut le az endProcess
                    if (_ap != null)
                    {
                        byte[] buf = _ap.ToBytes();
                        _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, buf);
                        LogInformation(String.Format("Adatbázisba írt állapot: {0}", TalsaTix.Communications.Packets.GetHexStringFromByteArray(buf)));
                    }
        
                    DBDevice.HibaItemList = _hibaItemList;
    	            XmlExtendedDocument xdoc = DBDevice.SaveToXml();
                    _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xdoc.OuterXml);
                }

                // Publish the final data once more under a new Verzio.
                if (this._deviceInformation != null)
                {
                    this._deviceInformation.Verzio++;
                    this._form.AddDeviceInformation(this._dbpwd);
                }
            }
        }

        /// <summary>
        /// Drops the packets and display objects; after this, MainProcess would no longer find _ap,
        /// _parameters or the status packet.
        /// </summary>
        public override void DisposeDevice()
        {
            _packetStatusExtended = null;
            _packetIDExtended = null;
            _packetID = null;
            _deviceInformation = null;
            _dbpwd = null;
            _parameters = null;
            _packetAsyncParamsChanged = null;
            _ap = null;
        }

        /// <summary>
        /// Called for packets the device sends on its own. Each call counts one received packet,
        /// and the first byte picks the kind. A write index notice here only raises WriteFileIndex,
        /// so a late or repeated notice cannot move it back: with 120 stored and a notice of 118,
        /// nothing changes. A parameter version notice is stored for _beallitasAsyncValaszLogic to
        /// answer.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            DBDevice.FogadottCsomagok++;
	        if (rp.Packet.Length > 0 && (rp.Packet[0] == Command.ASYNC_WRITE_INDEX))
            {
			    //aszinkron új naplóbejegyzés üzenet érkezett
			    PacketAsyncIndexChanged pac = new PacketAsyncIndexChanged();
			    BasePacketWithData p5 = new BasePacketWithData( pac);
			    p5.FromBytes(rp.Packet);
				LogDebug(String.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}", pac.WriteIndex, this._packetStatusExtended.WriteFileIndex));
			    if (pac.WriteIndex > this._packetStatusExtended.WriteFileIndex)
				    this._packetStatusExtended.WriteFileIndex = pac.WriteIndex;
	        }
	        else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
            {

                PacketAsyncParamsChanged papc = new PacketAsyncParamsChanged();
                BasePacketWithData bpwd = new BasePacketWithData(papc);
                bpwd.FromBytes(rp.Packet);
                LogInformation(String.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", papc.Verzio));
                this._packetAsyncParamsChanged = papc;
	        }
        }
        #endregion

        #region LOGIC
        /// <summary>
        /// Copies the in-memory sent and received counters to the database.
        /// </summary>
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

        /// <summary>
        /// Checked at most every 10 ms. _form gets new data only when some logic has set
        /// _isDeviceInformationChanged since the last hand-off.
        /// </summary>
        private void _deviceInformationRefreshLogic()
        {
            if (_dtDeviceInformationRefreshLogic < DateTime.Now)
            {
                //ez csak azért szerepel a logikában, hogy lehetőleg csak akkor kerüljön ki a website felé küldésre, ha éppen változott az adat
                if (_isDeviceInformationChanged)
                {
                    this._deviceInformation.Verzio++;
		            LogDebug(String.Format("_deviceInformationRefreshLogic"));
                    this._form.AddDeviceInformation(this._dbpwd);
                    _isDeviceInformationChanged = false;
                }
                _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10);
            }
        }

        /// <summary>
        /// Runs when IsDBDeviceRefreshed was set from outside. The record is loaded again; if it is
        /// gone or its serial differs from the connected one, the connection is closed; otherwise
        /// the in-memory record is refreshed and the flag is cleared.
        /// </summary>
        private void _eszkozFrisstioLogic()
        {
            if (IsDBDeviceRefreshed)
            {
                DBDevice dbEszkoz = this._repoEszkoz.EszkozLekerdezes(this.EszkozRekordId);
                if( dbEszkoz == null )
                {
                    LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
                    IsConnected = false;
                    this._pd.Disconnect();
		        }
                else if (dbEszkoz.GyariSzam != DBDevice.GyariSzam)
                {
                    LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, dbEszkoz.GyariSzam));
                    IsConnected = false;
                    this._pd.Disconnect();
                }
                else
                {
                    DBDevice.Refresh(dbEszkoz);
                    this._isDeviceInformationChanged = true;
                    IsDBDeviceRefreshed = false;
                }
            }

        }

        /// <summary>
        /// Runs the device's database commands when IsUjParancs is set. The flag is cleared first,
        /// the list is queried, and a ping checks the link before any command is sent; a failed
        /// ping closes the connection. Each command runs in its own try. On success it is set to 2
        /// and its reply is saved. On failure its state drops by MaxErrorCount, and it is deleted
        /// when the state was already below ConfigSettings.ParancsAllapotHatar.
        /// </summary>
        private void _parancsElvegzoLogic()
        {
            //ha átmentették a parancsot, akkor a ping-nál derül ki
            List<DBParancs> parancsok = null;
            if (IsUjParancs)
            {
                IsUjParancs = false;
                parancsok = this._repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
            }

            if (parancsok != null && parancsok.Count > 0)
            {
                LogDebug(String.Format("Van új parancs"));
                //kicsit száz, mert a parancs után nem jön válasz, és nem tudunk figyelni a kapcsolat végét
                //ilyenkor nem tudnánk folytatni megszakította az idő miatt a szakította a kapcsolatot -> nem lenne meg a következő ping
                try
                {
                    _CmdPing();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
                    IsConnected = false;
                    this._pd.Disconnect();
                    return;
                }
            }
            else
            {
                return;
            }

            foreach (DBParancs dbParancs in parancsok)
            {
                try
                {
                    LogDebug(String.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", dbParancs.Kod.ToString("X2"), dbParancs.Id));
                    switch (dbParancs.Kod)
                    {
                        // Zeroes both the database field and the copy shown on the form.
                        case Command.UJRAINDULASOK_SZAMANAK_NULLAZASA:
                            //Újraindulások számának nullázása
                            _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
                            this._deviceInformation.DBDevice.UjraindulasokSzama = 0;
                            this._isDeviceInformationChanged = true;
                            break;

                        case Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA:
                            //Send-Receive counter
                            _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
                            this._deviceInformation.DBDevice.KuldottCsomagok = 0;
                            this._deviceInformation.DBDevice.FogadottCsomagok = 0;
                            this._isDeviceInformationChanged = true;
                            break;

                        // A false result becomes an exception, so the failure path lowers the
                        // command state; on success the connection is closed.
                        case Command.BOOT_LOADER:
                            if (!this.BootLoader((int)dbParancs.Parameterek[0])) throw new Exception("Szoftverfrissítés sikertelen!");
                            this.IsConnected = false;
                            this._pd.Disconnect();
                            break;

                        // The connection is closed even if the reset command fails. A failure
                        // still reaches the catch below and lowers the state.
                        case Command.RESET:
                            try
                            {
                                _CmdReset(dbParancs);
                            }
                            finally
                            {
                                IsConnected = false;
                                this._pd.Disconnect();
                            }
                            break;

                        //fileSzam nem memóriacím!
                        case Command.GYARI_ALLAPOT:
                            // Both this and the initialisation command pass _adatbazisFileSorszam,
                            // the last handled log file index, together with the command id, and
                            // close the connection afterwards.
                            try
                            {
                                _CmdDefault(_adatbazisFileSorszam, dbParancs);
                            }
                            finally
                            {
                                IsConnected = false;
                                this._pd.Disconnect();
                            }
                            break;

                        //fileSzam nem memóriacím!
                        case Command.INICIALIZALAS:
                            try
                            {
                                _CmdInic(_adatbazisFileSorszam, dbParancs);
                            }
                            finally
                            {
                                IsConnected = false;
                                this._pd.Disconnect();
                            }
                            break;

                        // The port is read from the first four parameter bytes in the machine's
                        // byte order. _CmdSetParamsPort sends only its low 16 bits, so 70000 would
                        // go out as 4464.
                        case Command.ATKULDES_MASIK_SZERVERRE:
                            int port = BitConverter.ToInt32(dbParancs.Parameterek, 0);
                            _atkuldesMasikSzerverre(port, dbParancs);
                            break;

                        case Command.SET_DATETIME:
                            _CmdSetDateTime(dbParancs);
                            break;

                        // Index 1 here and 0 for RELE_KI, both with time UInt32.MaxValue.
                        // _CmdControl first sets the device's settings version to 0.
                        case Command.RELE_BE:
                            _CmdControl(1, UInt32.MaxValue, dbParancs);
                            break;

                        case Command.RELE_KI:
                            _CmdControl(0, UInt32.MaxValue, dbParancs);
                            break;

                        // Codes below 0xFF go out unchanged as the command byte; larger codes are
                        // mapped to a command byte for this device type by Command.GetCommand.
                        // Either way the parameters are sent as data and an empty array reply is
                        // expected.
                        default:
                            //ha a SGB kisebb, mint 255, akkor azt azt jelenti, hogy nem felismert SGB van, amit csak a paraméter miatt ismerünk fel
                            if (dbParancs.Kod < 0xFF)
                            {
                                BasePacketWithDataArray valasz = new BasePacketWithDataArray();
                                valasz.Adatok = new byte[0];
                                CallCommand(new BasePacketWithDataArray((byte)dbParancs.Kod, dbParancs.Parameterek), valasz, Timeout, dbParancs);
                            }
                            else
                            {
                                byte sgb = Command.GetCommand(dbParancs.Kod, DBDevice.EszkozTipus.Id);

                                BasePacketWithDataArray bp2 = new BasePacketWithDataArray();
                                bp2.Adatok = new byte[0];

                                CallCommand(new BasePacketWithDataArray(sgb, dbParancs.Parameterek), bp2, Timeout, dbParancs);
                            }
                            break;
                    }
                    
                    // Reached only if no exception was thrown. Valasz is saved only when it holds
                    // text.
                    this._repoParancs.ParancsAllapot(dbParancs, 2);
                    if (! String.IsNullOrEmpty(dbParancs.Valasz)) _repoParancs.ParancsValasz(dbParancs);
                }


                catch (Exception ex)
                {
                    // A failure while updating the state is logged on its own, so the original
                    // error is still logged after it.
                    try
                    {
                        if ((short)dbParancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            this._repoParancs.ParancsAllapot(dbParancs, (short)((short)dbParancs.Allapot - MaxErrorCount));
                            this._repoParancs.ParancsTorles(dbParancs);
                        }
                        else
                            this._repoParancs.ParancsAllapot(dbParancs, (short)((short)dbParancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception exp)
                    {
                        LogException(exp, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }
                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }
        }

        /// <summary>
        /// Every 5 seconds. A database change flagged by IsUjBeallitas reloads the settings only if
        /// the stored version moved. Then the version the device reports decides the direction.
        /// With 0xFFFE, the server reads all settings from the device, stores them and writes the
        /// new database version back to the device; any other mismatch sends the database settings
        /// to the device. In both cases the local ParamsVersion is set at once, so the transfer is
        /// not repeated until the device reports a different version.
        /// </summary>
        private void _beallitasLogic()
        {
            if (this._dtBeallitasLogic < DateTime.Now)
            {
                if (this.IsUjBeallitas == true)
                {
                    this.IsUjBeallitas = false;
                    LogDebug(String.Format("Van új beállítás"));
                    UInt16 ver = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    if (ver != this._parameters.Verzio)
                    {
                        this._parameters = this._repoBeallitasok.BeallitasokLekerdezes(DBDevice) as ParametersGSMAtjelzo;
                        this._parameters.Verzio = ver;
                    }
                }

                //ha a verzió még ff szóval lett felparaméterezve
                if (this._packetStatusExtended.ParamsVersion == 0xFFFE)
                {
                    _CmdGetParamsAll(_parameters);
                    this._repoBeallitasok.BeallitasokSetAll(EszkozRekordId, this._parameters);
                    _parameters.Verzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
                    _CmdSetParamsVersion(_parameters.Verzio);
                    this._packetStatusExtended.ParamsVersion = _parameters.Verzio;
                    this._calcBeallitasVariables();
                }
                else if (this._packetStatusExtended.ParamsVersion != this._parameters.Verzio)
                {
                    _CmdSetParamsAll(_parameters, null);
                    this._packetStatusExtended.ParamsVersion = _parameters.Verzio;
                    this._calcBeallitasVariables();
                }

                this._dtBeallitasLogic = DateTime.Now.AddSeconds(5);
            }

        }

        /// <summary>
        /// Only logs the current device settings as XML; it sets no fields.
        /// </summary>
        private void _calcBeallitasVariables()
        {
            LogInformation(String.Format("Paraméterek: {0}; ",
                this._parameters.SaveToXmlDocument().OuterXml
            ));
        }

        /// <summary>
        /// Answers a parameter version notice with PARAMETER_VALASZ and adopts the announced
        /// version, so _beallitasLogic compares the database version with what the device now
        /// holds. The field is cleared only after the answer has gone out; if CallCommand throws,
        /// the field stays set and the error leaves MainProcess.
        /// </summary>
        private void _beallitasAsyncValaszLogic()
        {
            try
            {
                if (this._packetAsyncParamsChanged != null)
                {
                    this.CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), this.Timeout, null);
                    this._packetStatusExtended.ParamsVersion = _packetAsyncParamsChanged.Verzio;
                    this._packetAsyncParamsChanged = null;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_asyncParameterVerzioValaszLogic", String.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
                throw ex;
            }
        }

        /// <summary>
        /// Every 5 seconds. When IsUjBeallitasPC is set, reloads the server-side settings and
        /// applies their periods.
        /// </summary>
        private void _beallitasPCLogic()
        {
            if (this._dtBeallitasPCLogic < DateTime.Now)
            {
                if (this.IsUjBeallitasPC == true)
                {
                    this.IsUjBeallitasPC = false;
                    LogDebug(String.Format("Van új PC beállítás"));
                    this._parametersPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);

                    this._calcBeallitasPCVariables();

                    this._isDeviceInformationChanged = true;
                }

                this._dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// New periods take effect when each logic next reschedules itself: a ping deadline already
        /// 60 seconds away is kept even if the period drops to 10.
        /// </summary>
        private void _calcBeallitasPCVariables()
        {
            LogInformation(String.Format("PC paraméterek: {0}",
                this._parametersPC.SaveToXmlDocument().OuterXml
            ));
            this._datumIdoPontositasPeriodusIdo = this._parametersPC.DatumIdoPontositasPeriodusIdo;
            this._pingLogicPeriodusIdo = this._parametersPC.PingLogicPeriodusIdo;
            this._statuszLekerdezesPeriodusIdo = this._parametersPC.StatuszLekerdezesPeriodusIdo;
        }

        /// <summary>
        /// Skipped while the period is 0. The status reply refills _packetStatusExtended, including
        /// the WriteFileIndex and ParamsVersion that other logics compare with, and the displayed
        /// state is stamped with server time.
        /// </summary>
        private void _statusLogic()
        {
            if (this._statuszLekerdezesPeriodusIdo > 0 && this._dtStatusLogic < DateTime.Now)
            {
                this._CmdStatusExtended(this._packetStatusExtended);
                _refreshAPFromStatusz();
                this._dtStatusLogic = DateTime.Now.AddSeconds((double)this._statuszLekerdezesPeriodusIdo);
            }
        }

        /// <summary>
        /// Skipped while the period is 0. Sends this server's local clock, not DateTimeServer time.
        /// </summary>
        private void _oraFrissitoLogic()
        {
            if (this._datumIdoPontositasPeriodusIdo > 0 && this._dtOraFrissitoLogic < DateTime.Now)
            {
                _CmdSetDateTime(null);
                this._dtOraFrissitoLogic = DateTime.Now.AddSeconds((double)this._datumIdoPontositasPeriodusIdo);
            }
        }

        /// <summary>
        /// A failed ping closes the connection but still sets the next deadline.
        /// </summary>
        private void _pingLogic()
        {
            if (this._pingLogicPeriodusIdo > 0 && this._dtPingLogic < DateTime.Now)
            {
                try
                {
                    _CmdPing();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_pingLogic", "");
                    IsConnected = false;
                    this._pd.Disconnect();
                }

                this._dtPingLogic = DateTime.Now.AddSeconds((double)this._pingLogicPeriodusIdo);
            }
        }

        /// <summary>
        /// Reads at most one log file per MainProcess pass, while the read index is behind the
        /// device's write index. A good file is stored with its events, and then both indexes
        /// advance. A device error, or a packet error that counts as a lost link (code 0x04),
        /// becomes a LogException with a damage code, which stores a placeholder row for that index
        /// and moves on. Database, communication and other errors are logged, some of them mailed,
        /// and rethrown.
        /// </summary>
        private void _naploOlvasoLogicWithFileId()
        {
            if (this._olvasasiFileSorszam < this._packetStatusExtended.WriteFileIndex)
            {
                byte[] fileAdat = new byte[0];
                LogFile lf = new LogFile();
                try
                {
                    try
                    {
                        PacketLogRead spl = new PacketLogRead();
                        _CmdLogRead(this._olvasasiFileSorszam, spl);
                        // _pd._clearReceivedPacketList is called with ASYNC_WRITE_INDEX, and the
                        // reply's own write index is taken as it is, which, unlike the receive
                        // handler, can also lower it.
                        _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                        this._packetStatusExtended.WriteFileIndex = spl.WriteIndex;
                        // Error 0 means the file arrived. It is read from the reply, and a damage
                        // mark of 0x02 in the file is handled like a device error.
                        if (spl.Error == 0)
                        {

                            //megkapta a package-t, ezért lekezeljük...
                            lf.FromBytes(spl.FileAdat);
                            fileAdat = lf.Adat;
                            if (lf.Serult == 0x02)
                                throw new LogException(0x02, LogError.GetLogErrorString(0x02));


                            // Stored first, then advanced: if storing throws, the index stays
                            // where it is, so a retry asks for the same file.
                            _naploFileAdatbazisbaIrasa(lf);
                            _olvasasiFileSorszam++;
                            this._adatbazisFileSorszam = this._olvasasiFileSorszam;
                            _naploFileAction(lf);
                        }
                        else
                        {
                            fileAdat = spl.FileAdat;
                            // Device error codes 1 to 7 map to damage codes, and anything else
                            // maps to 0xFE; error 3, for example, becomes 0x0A. The code then
                            // travels in the LogException.
                            switch (spl.Error)
                            {
                                case 1:
                                    lf.Serult = 0x08;
                                    break;
                                case 2:
                                    lf.Serult = 0x09;
                                    break;
                                case 3:
                                    lf.Serult = 0x0A;
                                    break;
                                case 4:
                                    lf.Serult = 0x0B;
                                    break;
                                case 5:
                                    lf.Serult = 0x0C;
                                    break;
                                case 6:
                                    lf.Serult = 0x0F;
                                    break;
                                case 7:
                                    lf.Serult = 0x0D;
                                    break;
                                default:
                                    lf.Serult = 0xFE;
                                    break;
                            }
                            throw new LogException(lf.Serult, LogError.GetLogErrorString(lf.Serult));
                        }
                    }
                    catch (PacketException)
                    {
                        //eszközről  leszakadt
                        throw new LogException(0x04, LogError.GetLogErrorString(0x04));
                    }
                }
                catch (LogException mex)
                {
                    // Damaged or unreadable file: a row is written for its index with the damage
                    // code, whatever raw bytes were received and server time, inside its own
                    // transaction, and the read index moves on by one.
                    LogException(mex, "_naploOlvasoLogicWithFileId", String.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
                    LogFile qlf = new LogFile();
                    qlf.Serult = mex.Serult;
                    qlf.Adat = fileAdat;
                    qlf.LogFileHeader.FileIndex = _olvasasiFileSorszam;
                    qlf.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    qlf.LogFileHeader.DTDatumIdo = qlf.LogFileHeader.DateTime.ToDateTime();
                    _olvasasiFileSorszam++;

                    try
                    {
                        this._dm.DBPort.BeginTransaction(true);

                        DBNaploFile3 dbnaplo = new DBNaploFile3((int)EszkozRekordId, (long)qlf.LogFileHeader.FileIndex, qlf.LogFileHeader.ReadFileIndex,
                            (short)qlf.LogFileHeader.LogFileCount, (int)qlf.LogFileHeader.LogFileLength,
                            (short)qlf.LogFileHeader.SzoftverVerzio, (short)qlf.CRC[0], (short)qlf.CRC[1],
                            qlf.LogFileHeader.DTDatumIdo, qlf.Serult, this._packetStatusExtended.WriteFileIndex, fileAdat);
                        _repoNaplo.NaploFileRegisztracio(dbnaplo);
                        this._dm.DBPort.Commit();
                        // After the commit, a fresh status read syncs WriteFileIndex before the
                        // jump below is decided.
                        this._adatbazisFileSorszam = this._olvasasiFileSorszam;

                        //amiatt, hogy lyukkor a masolatot is rekordba hozza, szinkronizálni kell a gsm statusszal is
                        _CmdStatusExtended(_packetStatusExtended);

                        //a memóriacímet lépteti, de nem ir rekordot, mert csak azok a rekordok mentek le, amik pontos fileba mutattak
                        if (mex.Serult == 0x08 || mex.Serult == 0x0D || mex.Serult == 0x0A)
                        {
                            // For damage codes 0x08, 0x0D and 0x0A, the read index may jump to
                            // WriteFileIndex minus MaxNaploIndex when that is further ahead: with
                            // a write index of 1500, a maximum of 1000 and a read index of 300, it
                            // becomes 500. The subtraction happens only when the write index is
                            // larger, so the unsigned values cannot wrap.
                            if (this._packetStatusExtended.WriteFileIndex > this._packetIDExtended.MaxNaploIndex && this._packetStatusExtended.WriteFileIndex - this._packetIDExtended.MaxNaploIndex > this._olvasasiFileSorszam)
                                this._olvasasiFileSorszam = this._packetStatusExtended.WriteFileIndex - this._packetIDExtended.MaxNaploIndex;

                            LogInformation(string.Format("OlvasásiFileSorszám átállítása {0}-re", this._olvasasiFileSorszam));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Writing the placeholder failed: roll back and close the connection. The
                        // read index has already moved on.
                        this._dm.DBPort.Rollback();
                        LogException(ex, "_naploOlvasoLogic", String.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
                        this.IsConnected = false;
                        this._pd.Disconnect();
                    }
                }
                catch (DBException dbEx)
                {
                    // Database errors from storing a good file end up here: they are logged, sent
                    // through SendHibaEmail and rethrown. A failure to send the mail is only
                    // logged.
                    LogException(dbEx, "_naploOlvasoLogic", String.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, this._packetID.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, this._packetID.SzoftverString, this._pd.Csatorna.Nev, dbEx.ToString()));
                    }
                    catch (Exception exEmail)
                    {
                        LogException(exEmail, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw dbEx;

                }
                catch (CommunicationException ex)
                {
                    // Communication errors are logged and rethrown without a mail.
                    LogException(ex, "_naploOlvasoLogic", String.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    throw ex;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, sent through SendHibaEmail and rethrown.
                    LogException(ex, "_naploOlvasoLogic", String.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
                    try
                    {
                        Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}",
                            NAME, EszkozRekordId, this._packetID.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, this._packetID.SzoftverString, this._pd.Csatorna.Nev, ex.ToString()));
                    }
                    catch (Exception exEmail)
                    {
                        LogException(exEmail, "_naploOlvasoLogicWithFileId", String.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }
                finally
                {
                    // Runs on every path, rethrows included, so _ap, its database copy and the
                    // unread count follow whatever was stored.
                    _refreshAPFromNaplo();
                }
            }
        }

        /// <summary>
        /// Stores one good log file. The file row is built from lf.Adat before LogFile.Kibontas(lf)
        /// runs; then the file row and one row per event are inserted in one transaction. Status
        /// events newer than _utolsoNaploStatus replace it along the way. Any error rolls back and
        /// is rethrown to the log reader, which then leaves the read index unchanged.
        /// </summary>
        private void _naploFileAdatbazisbaIrasa(LogFile lf)
        {

            long rowID = 0;
            try
            {
                DBNaploFile3 dbnaplo = new DBNaploFile3((int)EszkozRekordId, (long)lf.LogFileHeader.FileIndex, lf.LogFileHeader.ReadFileIndex,
                (short)lf.LogFileHeader.LogFileCount, (int)lf.LogFileHeader.LogFileLength,
                (short)lf.LogFileHeader.SzoftverVerzio, (short)lf.CRC[0], (short)lf.CRC[1],
                lf.LogFileHeader.DTDatumIdo, lf.Serult, this._packetStatusExtended.WriteFileIndex, lf.Adat);
                LogFile.Kibontas(lf);

                this._dm.BeginTransaction(true);
                _repoNaplo.NaploFileRegisztracio(dbnaplo);

                foreach (LogEventBase logRecord in lf.LogEventArray)
                {
                    if (logRecord.ILog is LogEventStatusGSMAtjelzo)
                    {
                        if (logRecord.DTDatumIdo > this._utolsoNaploStatus.DTDatumIdo)
                        {
                            this._utolsoNaploStatus = logRecord;
                        }
                    }

                    List<IDbDataParameter> pl;
                    string sql = this._createRekordSqlWithFileId(logRecord, lf, out pl);
                    // An empty string means the event is not stored.
                    if (!String.IsNullOrEmpty(sql))
                        rowID = this._repoNaplo.InsertNaploRekord(EszkozRekordId, sql, pl);
                }
                this._dm.Commit();
            }
            catch (Exception ex)
            {
                this._dm.Rollback();
                LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
                throw ex;
            }
        }

        /// <summary>
        /// Applies the side effects of stored events: each event of type 0x01 adds one to the
        /// restart count shown for the device. Errors are logged and not passed on, and the file
        /// stays stored.
        /// </summary>
        private void _naploFileAction(LogFile logFile, bool isLyuk = false)
        {
            try
            {
                foreach (LogEventBase logRecord in logFile.LogEventArray)
                {
                    switch (logRecord.LogTipus)
                    {
                        case 0x01:
			                this._deviceInformation.DBDevice.UjraindulasokSzama++;
                            this._isDeviceInformationChanged = true;
                            break;
                        default: break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_naploAction", "Hiba a napló file akció során!");
            }
        }

        private string _createRekordSqlWithFileId(LogEventBase baseLog, LogFile logFile, out List<IDbDataParameter> parameters)
        {
            parameters = new List<IDbDataParameter>();
            if (baseLog.LogTipus == 0x0A) return ""; //komment

            if (baseLog.ILog is LogEventStatusGSMAtjelzo)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
                StringBuilder sb2 = new StringBuilder();
                sb2.Append(" values (@par_datum_ido, @par_log_tipus ");
                parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                // The event type is mapped to the stored type for this device type.
                parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                LogEventStatusGSMAtjelzo eft = baseLog.ILog as LogEventStatusGSMAtjelzo;

                // Column names go into sb and placeholders into sb2 in the same order, so the nth
                // column takes the nth value. A new column needs an entry in both lists and a
                // parameter.
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev)); //ALLAPOT_BITEK
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev)); //HIBA_BYTE
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev)); //RIASZTAS_BITEK
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev)); //GSM_STATUSZ
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_TERERO.OszlopNev)); //GSM_TERERO
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev)); //TAPFESZULTSEG
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.FIFO_CNT.OszlopNev)); //FIFO_CNT
                sb.Append(string.Format("{0},", DBEszkozNaploAdat.MSG.OszlopNev)); //MSG
                sb.Append(string.Format("{0}", DBEszkozNaploAdat.GSM_SOCKET_READY.OszlopNev)); //GSM_SOCKET_READY

                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), eft.Allapot));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), eft.Hiba));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), eft.Riasztas));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev), eft.GSMStatusz));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev), eft.GSMTereroSzazalek));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev), eft.Tapfeszultseg));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.FIFO_CNT), eft.FifoCnt));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.MSG), eft.MsgString));
                parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_SOCKET_READY), eft.GSMSocketReady));

                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev)); //ALLAPOT_BITEK
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.FIFO_CNT.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.MSG.OszlopNev));
                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_SOCKET_READY.OszlopNev));

                // Receives the id from the returning clause.
                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                sb.Append(")");
                sb2.Append(")");
                return String.Format("{0} {1} returning id", sb.ToString(), sb2.ToString());
            }
            else
            {

                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("insert into {0}(datum_ido, log_tipus, ",  _naploTablaNevSpec));
                StringBuilder sb2 = new StringBuilder();
                sb2.Append(" values (@par_datum_ido, @par_log_tipus ");

                // An event without ILog is stored with an empty hex string.
                byte[] baseData = new byte[0];
                if (baseLog.ILog != null) baseData = baseLog.ILog.Adat;

                parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
                parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));

                sb.Append(string.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
                parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(baseData), 250)));

                sb2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));

                parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));

                sb.Append(")");
                sb2.Append(")");
                return String.Format("{0} {1} returning id", sb.ToString(), sb2.ToString());
            }

        }

        #region STATUS
        /// <summary>
        /// The unread log file count is the write index minus the read index, or 0 when the read
        /// index is ahead; the check keeps the unsigned subtraction from wrapping. With write 130
        /// and read 125, the count is 5.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            this._ap.ReadIndex = this._olvasasiFileSorszam;
            this._ap.WriteIndex = this._packetStatusExtended.WriteFileIndex;
            if (!(this._ap.WriteIndex < this._ap.ReadIndex))
            {
                //ha lyuk van
                this._ap.SzinkronizalatlanNaplokSzama = this._ap.WriteIndex - this._ap.ReadIndex;
            }
            else this._ap.SzinkronizalatlanNaplokSzama = 0;
        }

        /// <summary>
        /// Shows the newest stored status event: its timestamp and status go into _ap, the bytes
        /// are written through EszkozAllapotFrissites, and the unread count is recalculated before
        /// the form is told.
        /// </summary>
        private void _refreshAPFromNaplo()
        {
	        this.LogDebug(string.Format("Utolsó napló státusz{0}", (this._utolsoNaploStatus.ILog as LogEventStatusGSMAtjelzo).ToStringAll()));
            this._ap.DTDatumIdo = this._utolsoNaploStatus.DTDatumIdo;
            this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
            GsmAtjelzoDisplayStatusBasePacket st = this._ap.StatusBasePacket as GsmAtjelzoDisplayStatusBasePacket;
            st.RefreshFromFullStatusPacket(this._utolsoNaploStatus.ILog as LogEventStatusGSMAtjelzo);
            this._repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, this._ap.ToBytes());

            this._setSzinkronizalatlanNaplokSzama();

            this._isDeviceInformationChanged = true;
        }

        /// <summary>
        /// Like _refreshAPFromNaplo, but from the last status reply with server time, and without
        /// writing to the database or touching the indexes.
        /// </summary>
        private void _refreshAPFromStatusz()
        {
            this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
            this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
            GsmAtjelzoDisplayStatusBasePacket st = this._ap.StatusBasePacket as GsmAtjelzoDisplayStatusBasePacket;
            st.RefreshFromFullStatusPacket(this._packetStatusExtended.GSMAtjelzoFullStatusPacket);

            this._isDeviceInformationChanged = true;
        }
        #endregion

        #region ATKULDESEK
        /// <summary>
        /// Sends the new port setting and then a reset, closing the connection afterwards. A failed
        /// reset is only logged. If setting the port throws, that happens before the try, so the
        /// connection is not closed here and the command fails in _parancsElvegzoLogic.
        /// </summary>
        private void _atkuldesMasikSzerverre(int port, DBParancs parancs)
        {
            _CmdSetParamsPort(port);

            try
            {
                _CmdReset(parancs);
            }
            catch (Exception ex)
            {
                LogException(ex, "_atkuldesMasikSzerverre", "");
            }
            finally
            {
                IsConnected = false;
                this._pd.Disconnect();
            }
        }
        #endregion

        #endregion

        #region COMMANDS
        /// <summary>
        /// The file index goes out as four bytes from BitConverter, in the machine's byte order.
        /// The reply fills data, whose Error, WriteIndex and FileAdat the log reader then uses.
        /// </summary>
        private void _CmdLogRead(uint fileSorszam, PacketLogRead data)
        {
            LogDebug(String.Format("Naplo logfile lekérdezése. fileSorszam: {0}", fileSorszam));
            byte[] adat = BitConverter.GetBytes(fileSorszam);
            CallCommand(new BasePacketWithDataArray(Command.NAPLO, adat), new BasePacketWithData(data), Timeout, null);
        }

        /// <summary>
        /// The request carries no data, and the device's full settings are read into
        /// settingsPacket.
        /// </summary>
        private void _CmdGetParamsAll(AParameters settingsPacket)
        {
            LogDebug(String.Format("Eszköz beállítások lekerdezese."));
            CallCommand(new BasePacket(Command.GET_SETTINGS_ALL), new BasePacketWithData(settingsPacket), Timeout, null);
        }
        /// <summary>
        /// Sends the full settings and expects an empty reply; parancs, when given, is passed to
        /// CallCommand with the request.
        /// </summary>
        public void _CmdSetParamsAll(AParameters settings, DBParancs parancs = null)
        {
            LogDebug(String.Format("Eszköz beállítások kuldese."));
            CallCommand(new BasePacketWithData(Command.SET_SETTINGS_ALL, settings), new BasePacket(), Timeout, parancs);
        }
        /// <summary>
        /// The port is cast to ushort and sent as two bytes.
        /// </summary>
        public void _CmdSetParamsPort(int port)
        {
            LogDebug(String.Format("Eszköz beállítás port beállítás. {0}", port));
            PacketParamSet pP = new PacketParamSet(2, BitConverter.GetBytes((ushort)port));
            CallCommand(new BasePacketWithData(Command.SET_SETTING, pP), new BasePacket(), Timeout, null);
        }
        /// <summary>
        /// _CmdInic and _CmdControl send version 0 here first. Only the device changes;
        /// _packetStatusExtended.ParamsVersion keeps its value until the next status read or
        /// notice, after which _beallitasLogic sees the mismatch and sends the full settings,
        /// unless the database version is 0.
        /// </summary>
        private void _CmdSetParamsVersion(ushort verzio)
        {
            LogDebug(String.Format("Eszkoz beállítás verzió beállítása. {0}", verzio));
            PacketParamSet pP = new PacketParamSet(0, BitConverter.GetBytes(verzio));
            CallCommand(new BasePacketWithData(Command.SET_SETTING, pP), new BasePacket(), Timeout, null);
        }

        /// <summary>
        /// Uses this server's DateTime.Now.
        /// </summary>
        private void _CmdSetDateTime(DBParancs parancs = null)
        {
            LogDebug(String.Format("Óra pontositás"));
            PacketDateTime pA = new PacketDateTime(DateTime.Now);
            CallCommand(new BasePacketWithData(Command.SET_DATETIME, pA), new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// The request carries one data byte, and the reply fills resp.
        /// </summary>
        private void _CmdIdExtended(PacketIDExtended resp)
        {
            LogDebug(String.Format("Eszköz azonositó bővített."));
            byte[] cmd = new byte[] { 0x45 };
            CallCommand(new BasePacketWithDataArray(Command.ID_NEW, cmd), new BasePacketWithData(resp), Timeout, null);
        }

        /// <summary>
        /// Same one-byte argument as the ID request; the reply fills resp.
        /// </summary>
        private void _CmdStatusExtended(PacketStatusExtended resp)
        {
            LogDebug(String.Format("Státusz bővített."));
            byte[] cmd = new byte[] { 0x45 };
            CallCommand(new BasePacketWithDataArray(Command.STATUS, cmd), new BasePacketWithData(resp), Timeout, null);
        }

        /// <summary>
        /// The reset packet carries the command record id.
        /// </summary>
        private void _CmdReset(DBParancs parancs)
        {
            LogDebug(String.Format("Reset. parancs.id: {0} ", parancs.Id));
            PacketReset pr = new PacketReset(parancs.Id);
            CallCommand(new BasePacketWithData(Command.RESET, pr), new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// The packet carries the command record id and the log file index.
        /// </summary>
        private void _CmdDefault(uint fileSorszam, DBParancs parancs)
        {
            LogDebug(String.Format("Gyári Állapot. parancs.id: {0}, fileSorszam: {1}", parancs.Id, fileSorszam));
            PacketDefault pr = new PacketDefault(parancs.Id, fileSorszam);
            CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, pr), new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// Settings version 0 is sent before the initialisation packet, which carries the command
        /// record id and the log file index.
        /// </summary>
        private void _CmdInic(uint fileSorszam, DBParancs parancs)
        {
            this._CmdSetParamsVersion(0);
            LogDebug(String.Format("Inicializálás. parancs.id: {0}, fileSorszam: {1}", parancs.Id, fileSorszam));
            PacketInic pr = new PacketInic(parancs.Id, fileSorszam);
            CallCommand(new BasePacketWithData(Command.INICIALIZALAS, pr), new BasePacket(), Timeout, parancs);
        }

        /// <summary>
        /// One fixed data byte goes out, and the reply is read as a one-byte data array. Both
        /// callers treat an exception from here as a lost link and close the connection.
        /// </summary>
        private void _CmdPing()
        {
            LogDebug(String.Format("Ping Parancs."));
            byte nullPacket = 0xAF;
            PacketPing pa = new PacketPing(new byte[]{ nullPacket });
            CallCommand(new BasePacketWithData(Command.PING, pa), new BasePacketWithDataArray(0x00, 0x00, new byte[1]), Timeout, null);
        }

        /// <summary>
        /// index is 1 from RELE_BE and 0 from RELE_KI, and time is passed through as given.
        /// </summary>
        private void _CmdControl(byte index, uint time, DBParancs parancs)
        {
            this._CmdSetParamsVersion(0);
            LogDebug(String.Format("Control. parancs.id: {0}, index: {1} time: {2}", parancs.Id, index, time));
            PacketControl pr = new PacketControl(index, time);
            CallCommand(new BasePacketWithData(GSMAtjelzo.GSM_ATJELZO_CONTROL, pr), new BasePacket(), Timeout, parancs);
        }

        #endregion

    }
}
