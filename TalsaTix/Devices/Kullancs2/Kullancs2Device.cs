/*
 * Manages one connected device over a request/response packet protocol and mirrors its logs,
 * settings and state into the database. StartProcess reads the device's identity and status,
 * registers the connection, may download new firmware, loads structure definitions, settings and
 * the saved state, and fills the fields that later steps share. MainProcess then runs a fixed
 * sequence of sub-logics; most of them check a due time held in a DateTime field and move it
 * forward after running, so a pass only does the work whose time has come. Log files are read slot
 * by slot from the device's circular index, decoded against cached structure definitions and
 * inserted as rows, while damaged files are stored as markers and, from software version 11,
 * skipped file numbers are fetched later from the device's backup. EndProcess writes the
 * disconnection time, the packet counters, the state packet and the alarm flags back to the
 * database.
 */
using System;
using System.IO;
using System.Text;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;

using Babilon.Szerver;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Xml;

namespace TalsaTix.Devices.Kullancs2
{
	/// <summary>
	/// Members used here but not declared here, such as CallCommand, the _repo... repositories,
	/// _form, _dbpwd, IsConnected and the IsUj... flags, come from the Device base class; this
	/// class adds the device-specific command sequences and the mapping of decoded logs to database
	/// rows.
	/// </summary>
	public class Kullancs2Device : Device, IDevice
	{
        /// <summary>
        /// Bytes of firmware per FLASH_IRAS packet. The value is also written into the resume file,
        /// and BootLoader only resumes when the stored size equals it, so changing the setting
        /// makes an interrupted download erase and restart from the first chunk.
        /// </summary>
        private static int PACKETSIZE = ConfigSettings.BootLoaderPacketSize;
        /// <summary>
        /// Folder searched by GetFirmware; if it does not exist GetFirmware returns -1,
        /// GetFirmwareData returns null and BootLoader gives up before touching the device.
        /// </summary>
        private static readonly string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");
        public const byte BASE_ADDRESS = 0xFF;

        /// <summary>
        /// Sequence number the next decoded log record will receive. It starts one above the record
        /// number stored for the device and is advanced by the log actions and by the marker record
        /// written in _insertJeloloNaploFile.
        /// </summary>
        private uint _rekordSorszam;
        /// <summary>
        /// Number expected for the next log file. In the file-id path it becomes the incoming
        /// file's index plus one, and a file arriving with a higher index than this registers a
        /// gap.
        /// </summary>
        private uint _fileSorszam;
        /// <summary>
        /// Settings version as stored in the database; _beallitasLogic pushes the stored settings
        /// whenever the device's ParamsVersion differs from it.
        /// </summary>
        private UInt16 _beallitasVerzio;
        /// <summary>
        /// Last slot read from the device's circular log index. It may be -1 (device read index 0
        /// minus one), in which case _lastReadIndexPlus yields slot 0.
        /// </summary>
        private int _lastReadIndex;
        /// <summary>
        /// Consecutive failed structure sends; multiplied by _structureSendInterval (seconds) to
        /// space out retries in _strukturaLogic.
        /// </summary>
        private int _structureErrorCounter;
        private int _structureSendInterval;

        /// <summary>
        /// Alarm flags keyed by log type. The constructor registers three keys, StartProcess copies
        /// their IsGenerated values from the stored device record and EndProcess saves them back,
        /// so a raised alarm stays raised across reconnections and its notice is not sent twice.
        /// </summary>
        private HibaItemList _hibaItemList;

        /// <summary>
        /// Due times of the timed sub-logics. Each logic runs when its time is earlier than
        /// DateTime.Now and then sets the next time, so the values set to DateTime.Now in the
        /// constructor make every timed logic run on the first MainProcess pass.
        /// </summary>
        private DateTime _dtDeviceInformationRefreshLogic;
        private DateTime _dtBootLoaderLogic;
        private DateTime _dtBeallitasLogic;
        private DateTime _dtBeallitasPCLogic;
        private DateTime _dtTeruletFigyelesLogic;
        private DateTime _dtStrukturaLogic;
        private DateTime _dtStrukturaSend;
        private DateTime _dtOraFrissitoLogic;
        private DateTime _dtPingLogic;
        private DateTime _dtCiklusIdoRefreshLogic;
        private DateTime _dtNaploLyukLekerdezesLogic;
        /// <summary>
        /// Filled by _getIDExtended in StartProcess. Its MaxNaploIndex is the ring size used by the
        /// read-index helpers, and its StructureParameterCount decides how many parameter tables
        /// _sendStructure sends.
        /// </summary>
        private IDExtendedPacket _idExtendedPacket;
		private IDPacket _idPacket;
		/// <summary>
		/// Status as last read from the device, then patched locally: WriteIndex from each log
		/// reply, ParamsVersion and StructureVersion after successful pushes. The timed logics
		/// compare against this copy instead of asking the device again.
		/// </summary>
		private StatusPacket _statusPacket;
        private StatusExtendedPacket _statusExtendedPacket;
        /// <summary>
        /// Settings packet for the device: loaded from the database, replaced by the device's own
        /// settings in _getSettingsAll, and consulted for DISABLE_SD before a file gap is
        /// registered.
        /// </summary>
        private Kullancs2Parameters _settingsPacket;
        private ParametersPC _settingsPacketPC;
		public DeviceInformation _deviceInformation;
		private DBCsatlakozas _dbCsatlakozas;
		/// <summary>
		/// State packet shown on the display and saved as hex in EndProcess; its StatusBasePacket
		/// is the same object as _k2sbp once StartProcess finishes.
		/// </summary>
		public Kullancs2AllapotPacket _ap;
        /// <summary>
        /// _k2sbp is the status shown through _ap; _k2sbpTemp collects the values decoded from log
        /// records. _k2sbp only takes them over through Refresh when a processed log file ends
        /// later than _ap's time, so decoding an older file does not overwrite newer state.
        /// </summary>
        public Kullancs2StatusBasePacket _k2sbp;
        public Kullancs2StatusBasePacket _k2sbpTemp;
		/// <summary>
		/// Commands waiting for the device. Reloaded when IsUjParancs is set, and emptied at the
		/// end of each _parancsElvegzoLogic pass, so a command is attempted once per load.
		/// </summary>
		private List<DBParancs> _listCommands;
		/// <summary>
		/// _utolsoStruktura is the newest structure stored for the device and the one pushed to it;
		/// _aktualisStruktura is the structure currently used to decode log records and is switched
		/// to match each file header's StructureId.
		/// </summary>
		private DBStruktura _utolsoStruktura;
		private DBStruktura _aktualisStruktura;
		/// <summary>
		/// When true, raw log files and damaged-file markers are also written to the log-file
		/// table; the constructor sets it to true.
		/// </summary>
		private bool _isNaploFileHasznalat;
        /// <summary>
        /// True while file gaps may be recorded; set in the constructor and when a gap is
        /// registered, cleared when the gap query returns no rows.
        /// </summary>
        private bool _isNaploFileLyuk;
        /// <summary>
        /// Set by an ASYNC_WRITE_INDEX notice so the next log pass reads a slot even when the read
        /// and write indexes are equal; cleared after each read attempt.
        /// </summary>
        public bool _isUjNaplo;
		// ASYNC PACKETS
		public PacketAsyncParamsVersion _packetAsyncParamsVersion;

        /// <summary>
        /// Cache of decoded structures keyed by structure Id. Decoding indexes into it directly, so
        /// any structure set as _aktualisStruktura must have been added through _strukturaTarolas
        /// first.
        /// </summary>
        private Dictionary<uint, DBStruktura> _dictStruktura;

        /// <summary>
        /// Area watch settings parsed by _calcSettingsPCVariables: the flag and two corner points
        /// (latitude psz, longitude ph) of the watched rectangle; all four at 0 turn the watch off.
        /// </summary>
        private bool _isTeruletFigyeles;
        private double psz1;
        private double ph1;
        private double psz2;
        private double ph2;

        private StrukturaRepository _repoStruktura;
        private Kullancs2NaploRepository _repoKullancs2Naplo;

		#region Start Process
		/// <summary>
		/// Downloads firmware of the given version in PACKETSIZE chunks and returns true once the
		/// BOOT_LOADER command has been sent. It returns false without contacting the device when
		/// the versions already match, and false on a missing file, a failed erase, an unanswered
		/// chunk, more than five consecutive rejected chunks or a firmware file that disappears
		/// mid-download. Progress is saved after every accepted chunk, so a later call for the same
		/// version and packet size continues where this one stopped.
		/// </summary>
		private bool BootLoader(Byte verzio)
		{
            try
            {

                var result = false;

                #region Idp ellenorzes
                // Equal versions give false; _parancsElvegzoLogic turns that into an exception, so
                // a repeated update command for the installed version ends up in the failure
                // handling rather than being marked done.
                if (_idPacket.SoftwareVersion == verzio)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).",
                    _idPacket.SoftwareVersion, verzio);
                    return result;
                }

                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!",
                    _idPacket.SoftwareVersion, verzio);
                #endregion Idp ellenorzes

                Byte[] firmware = GetFirmwareData(verzio);

                if (firmware == null)
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
                    return result;
                }

                // A firmware image that starts with the bytes of "HEXENC" has a 16-byte header;
                // only the first hexarray.Length bytes are compared, and the whole 16 bytes are
                // cut off when they match.
                Byte[] hexarray = Packets.GetBytesFromString("HEXENC");
                Boolean ishex = true;
                for (int i = 0; i < hexarray.Length; i++)
                {
                    if (firmware[i] != hexarray[i])
                    {
                        ishex = false;
                        break;
                    }
                }

                if(ishex)
                {
                    // Example: a 1040-byte image with the header becomes a 1024-byte image, and
                    // flash addresses then count from the first byte after the header.
                    Byte[] fw = new Byte[firmware.Length - 16];
                    Buffer.BlockCopy(firmware, 16, fw, 0, fw.Length);
                    firmware = fw;
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
                }


                Boolean isBootLoaderFileLetezik = false;
                int index = 0;
                // The resume file holds three lines: firmware version, packet size and the number
                // of the next chunk to send. It is only trusted when the first two equal the
                // current request; a read or parse error is logged and the download starts over.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    try
                    {
                        string[] bootLoaderFile = File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                        Byte verzioFile = Byte.Parse(bootLoaderFile[0]);
                        int packetSizeFile = int.Parse(bootLoaderFile[1]);
                        index = int.Parse(bootLoaderFile[2]);
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, string.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", verzioFile, packetSizeFile, index));

                        if (verzioFile == verzio && packetSizeFile == PACKETSIZE)
                        {
                            isBootLoaderFileLetezik = true;
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, string.Format("BootLoader letöltésének folytatása a {0}. indextől", index));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "BootLoaderFile értelmezése", "");
                    }

                }

                // The flash is erased only for a fresh download; resuming skips the erase so
                // chunks written earlier survive. The first reply byte 0 means the erase failed.
                if (!isBootLoaderFileLetezik)
                {
                    BasePacket bp = new BasePacket(Command.FLASH_TORLES);
                    BasePacketWithDataArray rp = new BasePacketWithDataArray();
                    if (!CallCommand(bp, rp, this.Timeout, null))
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Clear parancsra nem érkezett válasz.");
                        return result;
                    }

                    if (rp.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
                        return result;
                    }
                }

                // One request packet is reused: ms.Read fills its Data buffer in place and
                // FlashAddress moves on by PACKETSIZE for every chunk accepted or skipped,
                // starting from address 0.
                FlashWriteRequestPacket fwreqp = new FlashWriteRequestPacket(0x0000, new Byte[PACKETSIZE]);
                BasePacketWithData bpwd = new BasePacketWithData(fwreqp);
                bpwd.Command = Command.FLASH_IRAS;

                FlashWriteResponsePacket fwrespp = new FlashWriteResponsePacket();
                BasePacketWithData rpwd = new BasePacketWithData(fwrespp);

                int sikertelen = 0;


                using (MemoryStream ms = new MemoryStream(firmware))
                {
                    int r = ms.Read(fwreqp.Data, 0, PACKETSIZE);
                    // i is the 1-based number of the chunk currently in the buffer.
                    int i = 1;
                    while (r > 0)
                    {
                        if (isBootLoaderFileLetezik)
                        {
                            // Skips chunks already written. Example with index 4 and PACKETSIZE
                            // 256: chunks 2, 3 and 4 are read, i ends at 4 and FlashAddress at
                            // 768, which is chunk 4's offset. After the first pass i is past index
                            // and this loop does nothing.
                            while (i < index && r > 0)
                            {
                                r = ms.Read(fwreqp.Data, 0, PACKETSIZE);
                                i++;
                                fwreqp.FlashAddress += (uint)PACKETSIZE;
                            }
                        }

                        if (r <= 0)
                            break;

                        // Each chunk waits up to 10 seconds. A missing reply returns false but
                        // keeps the resume file, so the next attempt continues from this chunk.
                        if (!CallCommand(bpwd, rpwd, 10000, null))
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", bpwd.PacketID, fwreqp.FlashAddress);
                            return result;
                        }

                        // A rejected chunk is sent again with the same address and data; the
                        // counter resets on every success, and the sixth consecutive rejection
                        // aborts.
                        if (!fwrespp.IsSuccess)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", bpwd.PacketID, fwreqp.FlashAddress, fwrespp.IsSuccess);
                            sikertelen++;
                            if (sikertelen > 5)
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                                return result;
                            }
                        }
                        else
                        {
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", bpwd.PacketID, fwreqp.FlashAddress, i);
                            sikertelen = 0;

                            fwreqp.FlashAddress += (uint)PACKETSIZE;
                            r = ms.Read(fwreqp.Data, 0, PACKETSIZE);
                            // i++ yields the number of the chunk just written, so the percentage
                            // covers it. Example: chunk 3 of a 1024-byte image with PACKETSIZE 256
                            // gives 3 * 256 / 1024 * 100 = 75.
                            Byte progress = (Byte)(((double)(i++) * PACKETSIZE / firmware.Length) * 100);
                            DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, "Letöltése állapota: {0}%", progress);
                            try
                            {

                                // The saved number is i after the increment, the next chunk to
                                // send, which matches what the skip loop expects on resume.
                                File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), i.ToString() });
                            }
                            catch (Exception ex)
                            {
                                LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
                            }

                            _deviceInformation.DBDevice.FirmwareDownloadingProgress = progress;
                            _deviceInformation.Verzio++;
                            _form.AddDeviceInformation(_dbpwd);
                        }

                        bool isHexEnc = false;
                        FileInfo fi;
                        // The firmware file is looked up again after every chunk; if it can no
                        // longer be found the progress and resume file are cleared and the
                        // download stops with false.
                        if (GetFirmware(verzio, out fi, out isHexEnc) < 0)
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

                // All chunks were sent, so the resume file is deleted before the final command; a
                // later update starts fresh.
                if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
                {
                    File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "BootLoaderFile törölve");
                }

                _deviceInformation.Verzio++;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                _form.AddDeviceInformation(_dbpwd);

                //BootLoader csomag küldése
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "BootLoader parancs kuldese...");
                BasePacketWithDataArray bootloader = new BasePacketWithDataArray();
                // BOOT_LOADER goes out with _pd.Send instead of CallCommand; its result is not
                // checked and the method reports success right after.
                _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, base.DeviceAddress).ToBytes(), null);

                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, "A frissites sikeres volt.");

                result = true;
                return result;
            }
            catch (Exception ex)
            {
                // The progress is cleared and the display change flagged before the exception is
                // passed on, so a failed download does not leave a stale percentage.
                _isDeviceInformationChanged = true;
                _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
                LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
                throw ex;
            }

		}

        private static int IndexOf(byte[] data, string value)
        {
            return IndexOf(data, Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Returns the first position where the bytes of value appear in data, or -1. For each
        /// start i the inner loop walks forward while bytes match and returns i once value.Length
        /// bytes matched. Example: data "ABHEX" and value "HEX" give 2.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] value)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int j = 0;
                while (data[i + j] == value[j])
                {
                    j++;
                    if (j == value.Length) return i;
                }
            }
            return -1;
        }


		public Byte[] GetAESKey()
		{
			return Encoding.ASCII.GetBytes(
				"");
		}
		/// <summary>
		/// Two check bytes: sum0 is a byte sum and sum1 a running XOR, both seeded with fixed start
		/// values; byte addition wraps modulo 256. Example: data {0x01, 0x02} gives sum0 0xC2 + 3 =
		/// 0xC5 and sum1 0xB3 ^ 0x01 ^ 0x02 = 0xB0; a single 0x50 byte makes sum0 wrap to 0x12.
		/// </summary>
		public Byte[] GetCRCBytes(Byte[] data)
		{
			Byte sum0 = 0xC2;
			Byte sum1 = 0xB3;
			foreach (Byte b in data)
			{
				sum0 += b;
				sum1 ^= b;
			}
			return new Byte[] { sum0, sum1 };
		}
		/// <summary>
		/// Finds the firmware file for a version among the files returned for this device type.
		/// Plain files are searched before the HEXENC ones, the first file whose name version
		/// equals verzio wins, and isHexEnc tells which list it came from. The result is verzio on
		/// success and -1 when the folder is missing, both lists are empty or nothing matches.
		/// </summary>
		private int GetFirmware(Byte verzio, out FileInfo fi, out bool isHexEnc)
		{
			fi = null;
            isHexEnc = false;
			DirectoryInfo d = new DirectoryInfo(FIRMWAREDIRECTORY);
			if (!d.Exists)
				return -1;
			List<FileInfo> GPSTracker_Hex_Firmwares = Device.GetHexFirmwareFiles(d, DBDevice.EszkozTipus.Id);
            List<FileInfo> GPSTracker_Hexenc_Firmwares = Device.GetHexencFirmwareFiles(d, DBDevice.EszkozTipus.Id);

            if (GPSTracker_Hex_Firmwares.Count == 0 && GPSTracker_Hexenc_Firmwares.Count == 0)
				return -1;

            foreach (FileInfo f in GPSTracker_Hex_Firmwares)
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

            foreach (FileInfo f in GPSTracker_Hexenc_Firmwares)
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
		#region Comparers

		/// <summary>
		/// The version is the second dot-separated part of the file name, and names need at least
		/// three parts. Example: "x.12.hex" gives 12; "fw.hex" and "a.b1.hex" give 0. A request for
		/// version 0 can therefore match a file whose middle part does not parse.
		/// </summary>
		private int GetFileVersion(FileInfo a)
		{
			string[] parts = a.Name.Split(new[] { '.' });
			if (parts.Length < 3)
				return 0;
			int verzio = 0;
			int.TryParse(parts[1], out verzio);
			return verzio;
		}
		/// <summary>
		/// Orders files by descending version: with a at version 3 and b at version 5 the result is
		/// 2, so a sorts after b.
		/// </summary>
		private int FirmwareComparison(FileInfo a, FileInfo b)
		{
			return GetFileVersion(b) - GetFileVersion(a);
		}
		/// <summary>
		/// Uses only the FileInfo that GetFirmware returns, not its return value; null means no
		/// matching file and is checked by BootLoader. The whole file is read into memory.
		/// </summary>
		public Byte[] GetFirmwareData(Byte verzio)
		{
            FileInfo fileInfo;
            bool isHexEnc = false;
            GetFirmware(verzio, out fileInfo, out isHexEnc);
            if (fileInfo == null || !fileInfo.Exists)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardwareString);

                return null;
            }

            return File.ReadAllBytes(fileInfo.FullName);
		}


		#endregion
		#endregion Start Process
		#region Logic

        /// <summary>
        /// Copies address, serial number and record id from the stored device. The three alarm
        /// items added here are the only keys StartProcess takes over from the stored record, and
        /// the indexer lookups in the area and structure logics rely on them.
        /// </summary>
        public Kullancs2Device(DBDevice device)
        {
            DBDevice = device;
            _deviceAddress = DBDevice.Cim;
            _gyariSzam = DBDevice.GyariSzam;
            EszkozRekordId = DBDevice.Id;

            
            // A failed command's state is lowered by this amount in _parancsElvegzoLogic.
            MaxErrorCount = 3;
            _structureSendInterval = 20;
            _structureErrorCounter = 0;

            _dtDeviceInformationRefreshLogic = DateTime.Now;
            _dtBootLoaderLogic = DateTime.Now;
            _dtBeallitasLogic = DateTime.Now;
            _dtBeallitasPCLogic = DateTime.Now;
            _dtTeruletFigyelesLogic = DateTime.Now;
            _dtStrukturaLogic = DateTime.Now;
            _dtStrukturaSend = DateTime.Now;
            _dtOraFrissitoLogic = DateTime.Now;
            _dtPingLogic = DateTime.Now;
            _dtCiklusIdoRefreshLogic = DateTime.Now;
            _dtNaploLyukLekerdezesLogic = DateTime.Now;

            _hibaItemList = new HibaItemList();
            HibaItem hi1 = new HibaItem(LogType.HIBA_STRUKTURA);

            _hibaItemList.DictHibaItem.Add(hi1.Tipus, hi1);

            hi1 = new HibaItem(LogType.HIBA_TERULET_PC);

            _hibaItemList.DictHibaItem.Add(hi1.Tipus, hi1);

            hi1 = new HibaItem(LogType.HIBA_TERULET_PC_OK);

            _hibaItemList.DictHibaItem.Add(hi1.Tipus, hi1);


            _idExtendedPacket = new IDExtendedPacket();
            _idPacket = new IDPacket();
            _statusPacket = new StatusPacket();
            _statusExtendedPacket = new StatusExtendedPacket();
            _k2sbp = new Kullancs2StatusBasePacket();
            _k2sbpTemp = new Kullancs2StatusBasePacket();

            _dictStruktura = new Dictionary<uint, DBStruktura>();

            // Both flags start true: raw log files are stored, and the gap query runs on its first
            // due pass in case gaps were left from an earlier connection.
            _isNaploFileHasznalat = true;

            IsConnected = true;
            _isNaploFileLyuk = true;
        }


        /// <summary>
        /// Must run before MainProcess: it creates the repositories and fills _idPacket,
        /// _idExtendedPacket, _statusPacket, _ap, the structures, the settings and the sequence
        /// numbers that every sub-logic reads. The steps are ordered: identity, firmware update,
        /// status, structures, state packet, saved state, settings.
        /// </summary>
        public override void StartProcess()
        {
            _repoKullancs2Naplo = new Kullancs2NaploRepository(new RepositoryInfo(_dm));
            _repoStruktura = new StrukturaRepository(new RepositoryInfo(_dm));

			// The extended ID reply carries the plain ID packet; GyariSzam is taken from it so the
			// logs below carry the reported serial number.
			_getIDExtended(_idExtendedPacket);
			_idPacket = _idExtendedPacket.IDPacket;
			GyariSzam = _idPacket.GyariSzam;
            // Serial number 0 disconnects before anything is registered, so EndProcess finds no
            // connection record to close.
            if (_idPacket.GyariSzam == 0)
            {
                Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), Log.LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
                _pd.Disconnect();
                return;
            }

			Program.LogInformation(String.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, HARDVER: {2}, NÉV: {3}, REKORD_ID: {4}",
				NAME, GyariSzam, DBDevice.HardverString, DBDevice.Nev, DBDevice.Id));
			
			_repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);

            // Only the three keys registered in the constructor are copied; other stored alarm
            // types are logged and dropped, and EndProcess then saves only these three.
            foreach (HibaItem item in DBDevice.HibaItemList.DictHibaItem.Values)
            {
                if(_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
                    this._hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
                DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Hiba: {0}, IsGenerated: {1}",item.Tipus, item.IsGenerated));
            }

			bool isDBDeviceChanged = false;
			// The stored data and mode lists only grow to match the counts the device reports, and
			// the structure count is taken over when it differs; the device XML is written once if
			// any of them changed.
			if (DBDevice.DataList.DataCount < _idExtendedPacket.DataCount)
			{
				DBDevice.EszkozTipus.DataList = _repoEszkozTipus.EszkozTipusXmlLekerdezes(DBDevice.EszkozTipus.Id);
				DBDevice.DataList.SetDataCount(DBDevice.EszkozTipus.DataList, _idExtendedPacket.DataCount);
				isDBDeviceChanged = true;
			}

			if (DBDevice.ModeList.DataCount < _idExtendedPacket.ModeCount)
			{
				DBDevice.ModeList.SetModes(Kullancs2Mode.GetModes(), _idExtendedPacket.ModeCount);
				isDBDeviceChanged = true;
			}

			if (DBDevice.StructureCount != _idExtendedPacket.StructureCount)
			{
				DBDevice.StructureCount = _idExtendedPacket.StructureCount;
				isDBDeviceChanged = true;
			}

			if (isDBDeviceChanged)
			{
				XmlExtendedDocument xml = DBDevice.SaveToXml();
				_repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);
			}

			//--DEVICE INFORMATION
			_deviceInformation = new DeviceInformation(DBDevice);
			// Verzio is incremented before each later AddDeviceInformation call in this class.
			_deviceInformation.Verzio = 2;
			_dbpwd = new DisplayBasePacketWithData(0x02, EszkozRekordId, _deviceInformation);

			// Stored values are the last ones used, so the next record and file numbers are one
			// higher; OlvasasiIndex is the last slot already read.
			DBEszkozSeged eszkoz = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
            _rekordSorszam = (uint)(eszkoz.RekordSorszam + 1);
            _fileSorszam = (uint)(eszkoz.FileSorszam + 1);
            _lastReadIndex = (int)eszkoz.OlvasasiIndex;

			//CSATLAKOZAS REGISZTRALASA AZ ADATBAZISBA
            _dbCsatlakozas = new DBCsatlakozas { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
            _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
            _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;            
			_repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);

            _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

			//PARANCSOK LEKERDEZESE
			_listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
			// Firmware commands run before any status is read. A successful download marks the
			// command done, sets IsConnected false and leaves StartProcess. A false result falls
			// through, and since the list is reloaded below, the command is tried again by
			// _parancsElvegzoLogic.
			foreach (DBParancs parancs in _listCommands)
			{
				DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}",
					parancs.Kod.ToString("X2"), parancs.Id));

				if (parancs.Kod == Command.BOOT_LOADER)
				{
					if (BootLoader(parancs.Parameterek[0]))
					{
						_repoParancs.ParancsAllapot(parancs, (byte)DBParancsAllapotTipus.VegrehajtvaParameterekElter);
                        IsConnected = false;
						return;
					}
				}
			}

            // Software below version 11 answers only the plain status; newer software answers the
            // extended status, which contains the plain one plus the full status structure used
            // further down.
            if (_idPacket.SoftwareVersion < NAPLO_FILE_HEADER_VALTOZAS_SZOFTVER_VERZIO)
                _getStatus(_statusPacket);
            else
            {
                _getStatusExtended(_statusExtendedPacket);
                _statusPacket = _statusExtendedPacket.StatusPacket;
            }

            // A stored read index that disagrees with the device is replaced so that the next read
            // asks for the device's own read index. Example: stored 40, device 45 gives
            // _lastReadIndex 44 and a next read of 45; device 0 gives -1 and a next read of 0.
            if(_lastReadIndex != _statusPacket.ReadIndex)
                _lastReadIndex = _statusPacket.ReadIndex - 1;

			
			//STRUKTURA LEKERDEZES
            _aktualisStruktura = _repoStruktura.StrukturaLekerdezes(_statusPacket.StructureVersion);
			_strukturaTarolas(_aktualisStruktura);

			_utolsoStruktura = _repoStruktura.StrukturaUtolsoLekerdezes(EszkozRekordId);

			if (_utolsoStruktura == null)
				_utolsoStruktura = _aktualisStruktura;

			if (_aktualisStruktura.Id != _utolsoStruktura.Id)
				_strukturaTarolas(_utolsoStruktura);
			else
				_utolsoStruktura = _aktualisStruktura;

            //PARANCS LEKERDEZES
            DBParancs pr = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
            if (pr.Kod > 0 && pr.Allapot < (byte)DBParancsAllapotTipus.VegrehajtvaParameterekElter)
            {
                _repoParancs.ParancsAllapot(pr, (byte)DBParancsAllapotTipus.VegrehajtvaParameterekElter);
            }

            _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

			//ALLAPOT PACKET LETREHOZASA
			_ap = new Kullancs2AllapotPacket(_statusPacket); 
			_ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
			_ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);

            _k2sbp = _ap.StatusBasePacket as Kullancs2StatusBasePacket;

			//ALLAPOT SEGMENS ADATBAZISBOL VALO FELTOLTESE
			string strAllapot = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
			// The state saved by EndProcess is restored from its hex text; a parse failure is
			// logged and the fresh packet kept. _k2sbpTemp gets the same values so decoding starts
			// from the saved state.
			if (!string.IsNullOrEmpty(strAllapot))
			{
				try
				{
					Kullancs2AllapotPacket apAdatbazisbol = new Kullancs2AllapotPacket();
					apAdatbazisbol.FromBytes(Packets.GetByteArrayFromHexText(strAllapot));
					_k2sbp = apAdatbazisbol.StatusBasePacket as Kullancs2StatusBasePacket;
                    _k2sbpTemp.Refresh(_k2sbp);
					_ap = apAdatbazisbol;
					_ap.StatusBasePacket = _k2sbp;
				}
				catch (Exception ex)
				{
					LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
				}
			}

            // For software 11 and above the status fields come from the full structure in the
            // extended status. The last-movement time is copied over from the restored state, and
            // separate instances are built so that decoding into _k2sbpTemp does not change
            // _k2sbp.
            if (_idPacket.SoftwareVersion >= NAPLO_FILE_HEADER_VALTOZAS_SZOFTVER_VERZIO)
            {
                _k2sbp = new Kullancs2StatusBasePacket(_statusExtendedPacket.Kullancs2FullStrukturaPacket);
                _k2sbp.DTUtolsoMozgas = _k2sbpTemp.DTUtolsoMozgas;
                _k2sbpTemp = new Kullancs2StatusBasePacket(this._statusExtendedPacket.Kullancs2FullStrukturaPacket);
                _k2sbpTemp.DTUtolsoMozgas = _k2sbp.DTUtolsoMozgas;
              
                _ap.StatusBasePacket = _k2sbp;
                _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
                _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
            }

            // The ring size from the ID is narrowed to ushort for the display field.
            _k2sbp.MaxFileSzam = (ushort)_idExtendedPacket.MaxNaploIndex;
            _k2sbpTemp.MaxFileSzam = (ushort)_idExtendedPacket.MaxNaploIndex;

			_deviceInformation.AllapotPacket = _ap;

			//A naplok szinkronizalatlan rekordjainak szamat frissitjuk az allapot packetben
            _setSzinkronizalatlanNaplokSzama();
			
			//BEALLITASOK LEKERDEZESE
			_settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as Kullancs2Parameters;
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

			//PC BEALLITASOK LEKERDEZESE
			_settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
			// Parses the area watch values from the PC settings just loaded.
			_calcSettingsPCVariables();

            _form.AddDeviceInformation(_dbpwd);


		}
		/// <summary>
		/// Runs one pass of the sub-logics in a fixed order: refresh of the device record,
		/// settings, commands, area watch, version notices and structures come before log reading,
		/// and ping and cycle time come last. Communication errors are only logged; other
		/// exceptions are logged and reported by mail, so none leaves this method.
		/// </summary>
		public override void MainProcess()
		{
            try
            {
                _pd.DeviceLogger = DeviceLogger;
                _dm.DatabaseLogger = DeviceLogger;
				// Start of the pass; _ciklusIdoRefreshLogic measures the cycle time from this tick
				// count.
				_tickcount = Environment.TickCount;

				_deviceInformationRefreshLogic();
				_eszkozFrisstioLogic();
				_beallitasLogic();
				_parancsElvegzoLogic();
				_beallitasPCLogic();
				_teruletfigyelesLogic();
				_asyncParameterVerzioValaszLogic();
				_strukturaLogic();
                _oraFrissitoLogic();
                
                // Software below version 11 is read with the plain log layout; newer software is
                // read with file indexes and also gets the gap recovery.
                if (_idPacket.SoftwareVersion < NAPLO_FILE_HEADER_VALTOZAS_SZOFTVER_VERZIO)
                    _naploOlvasoLogic();
                else
                {
                    _naploOlvasoLogicWithFileId();
                    _naploLyukLekerdezesLogic();
                }

				_pingLogic();
				_ciklusIdoRefreshLogic();

            }
            catch (CommunicationException ex)
            {
                LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
            }
			catch (Exception ex)
            {
                LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));

                try
                {
                    Program.SendHibaEmail(String.Format("Kullancs2 Main Processz hiba! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                                         EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                }
                catch (Exception exx)
                {
                    LogException(exx, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
                }
			}
		}
		/// <summary>
		/// Closes the connection record only when StartProcess registered one. The packet counters,
		/// restart count and state packet are written whenever the device record exists, while the
		/// alarm flags and device XML are only saved after StartProcess finished.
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
					XmlExtendedDocument xml = DBDevice.SaveToXml();
					_repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);
                    DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz XML: {0}", xml.OuterXml));
					_deviceInformation.Verzio++;
					_form.AddDeviceInformation(_dbpwd);
				}
			}
		}
		/// <summary>
		/// Drops the references to packets and the structure cache. _dictStruktura becomes null, so
		/// no decoding or structure logic may run after this call.
		/// </summary>
		public override void DisposeDevice()
		{
			
			
			_statusPacket = null;
			_idPacket = null;
			_deviceInformation = null;
			_ap = null;
			
			_dbCsatlakozas = null;
			_dbpwd = null;
			this._settingsPacket = null;
			this._packetAsyncParamsVersion = null;
            this._dictStruktura.Clear();
            this._dictStruktura = null;
		}
        /// <summary>
        /// Counts every received packet, then dispatches on its first byte: a write-index notice
        /// sets _isUjNaplo for the next log pass, packets starting with 0xE2 are dropped, and a
        /// parameter version notice is parsed and kept for _asyncParameterVerzioValaszLogic. Empty
        /// packets are only counted.
        /// </summary>
        public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            this.DBDevice.FogadottCsomagok++;

            //KIESETT PARANCS
            if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
            {
                _isUjNaplo = true;
                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("Aszinkron Új napló bejegyzés értesítés érkezett!"));

            }//CELADAT PARANCS
            else if (rp.Packet.Length > 0 && rp.Packet[0] == 0xE2)
            {
                return;
            }
            // PARAMS VERSION NOTIFICATION PARANCS
            else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
            {
                PacketAsyncParamsVersion packet = new PacketAsyncParamsVersion();
                BasePacketWithData bpwd = new BasePacketWithData(packet);
                bpwd.FromBytes(rp.Packet);
                this._packetAsyncParamsVersion = packet;
                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", packet.Verzio));
            }
        }
        private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
        {
            _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
            _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
        }

		/// <summary>
		/// Coalesces display updates: many changes within a second lead to at most one
		/// AddDeviceInformation call, made on the first pass after the second has passed.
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
		/// Runs on every pass, not on a timer. Commands are reloaded only when IsUjParancs is set;
		/// a failed ping returns before the list is cleared so the same commands are tried again
		/// next pass. Each command is dispatched by code; success marks it done and stores its
		/// reply, and any exception lowers its state by MaxErrorCount.
		/// </summary>
		private void _parancsElvegzoLogic()
		{
			if (IsUjParancs)
			{
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Van új parancs"));
				_listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
				IsUjParancs = false;
			}

            // The ping runs only when there is work, so an unreachable device does not cause a
            // string of command failures.
            if (this._listCommands.Count > 0)
            {
                try
                {
                    this._ping();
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
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug,string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}",
                        parancs.Kod.ToString("X2"), parancs.Id));

                    #region Ha a parancs rendszerparancs
                    if (parancs.Kod == Command.BOOT_LOADER)
                    {
                        
                        if (!BootLoader(parancs.Parameterek[0]))
                            throw new Exception("Szoftverfrissítés sikertelen!");
                    }
                    else if (parancs.Kod == Command.GYARI_ALLAPOT)
                    {
                        // A marker file and record are written before the factory reset, and the
                        // variant with a file index is used for software 11 and above. IsConnected
                        // becomes false after the command.
                        _insertJeloloNaploFile();
                        if(_idPacket.SoftwareVersion < NAPLO_FILE_HEADER_VALTOZAS_SZOFTVER_VERZIO)
                            _gyariAllapot(_rekordSorszam, parancs);
                        else
                            _gyariAllapot(_fileSorszam, _rekordSorszam, parancs);

                        IsConnected = false;
                    }
                    else if (parancs.Kod == Command.RESET)
                    {
                        _reset(parancs);
                        IsConnected = false;
                    }
                    else if (parancs.Kod == Command.INICIALIZALAS)
                    {
                        // Recorded file gaps are deleted before the initialisation, so the gap
                        // logic does not ask for files numbered before it.
                        _repoNaplo.EszkozOsszesNaploFileLyukTorles(EszkozRekordId);
                        // The marker takes its record number before the numbers go to the device,
                        // as for the factory reset.
                        _insertJeloloNaploFile();
                        if (_idPacket.SoftwareVersion < NAPLO_FILE_HEADER_VALTOZAS_SZOFTVER_VERZIO)
                            _inic(_rekordSorszam, parancs);
                        else
                            _inic(_fileSorszam, _rekordSorszam, parancs);
                        
                        //ALLAPOT REKORD
                        _statusPacket.ParamsVersion = 0;
                        _statusPacket.StructureVersion = 0;
                        try
                        {
                            _getStatus(_statusPacket);
                            this._lastReadIndex = this._statusPacket.ReadIndex - 1;
                            _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                            this._isUjNaplo = false;
                        }
                        catch (Exception ex)
                        {
                            LogException(ex, "_parancsElvegzoLogic", String.Format("Nem sikerült lekérdezni a státuszt inicializálás után!"));
                            IsConnected = false;
                        }

                    }
                    else if (parancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
                    {
                        // The database counters are reset first and the displayed copy follows;
                        // the display is updated on the next refresh tick.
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
                    else if (parancs.Kod == Command.SET_DATETIME)
                    {
                        _sendDateTime(parancs);
                    }
                    else if (parancs.Kod == Command.OFF)
                    {
                        _off(parancs);

                    }
                    else if (parancs.Kod == Command.SLEEP)
                    {
                        _sleep(parancs);
                    }
                    else if (parancs.Kod == Command.SET_SETTINGS_ALL)
                    {
                        // The parameters are stored first so the database holds the new version,
                        // then they are sent only when the device's version differs from it.
                        Kullancs2Parameters p1 = new Kullancs2Parameters();
						p1.FromBytes(parancs.Parameterek);

                        this._repoBeallitasok.BeallitasokSetAll(EszkozRekordId, p1);
                        this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
						
						DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Adatbázisban levő paraméter verzió: {0}; Státuszban levő paraméter verzió: {1}",
							_beallitasVerzio, _statusPacket.ParamsVersion));
						
						if (_statusPacket.ParamsVersion != _beallitasVerzio)
						{
							this._setSettingsAll(p1, parancs);
						}
                    }
                    #endregion

                    #region Ha a parancs alapparancs vagy paraméteres
                    else
                    {
                        // Codes below 0xFF are sent as the command byte itself; larger codes are
                        // translated for this device type by Command.GetCommand. The parameters go
                        // out unchanged and the reply buffer starts empty.
                        if (parancs.Kod < 0xFF)
                        {
                            BasePacketWithDataArray rp = new BasePacketWithDataArray();
                            rp.Adatok = new byte[0];
                            this.CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), rp, this.Timeout, parancs);
                        }
                        else
                        {
                            //PARANCSOK ELKULDESE
                            byte cmd = Command.GetCommand(parancs.Kod, this.DBDevice.EszkozTipus.Id);


                            BasePacketWithDataArray rp = new BasePacketWithDataArray();
                            rp.Adatok = new byte[0];
                            this.CallCommand(new BasePacketWithDataArray(cmd, parancs.Parameterek), rp, this.Timeout, parancs);
                        }
                    }

                    #endregion

                    // Reached only when no exception occurred; a non-empty reply text is stored as
                    // well.
                    this._repoParancs.ParancsAllapot(parancs, (byte)DBParancsAllapotTipus.VegrehajtvaParameterekElter);

                    if (!string.IsNullOrEmpty(parancs.Valasz))
                        this._repoParancs.ParancsValasz(parancs);
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The limit is compared with the state before it is lowered by
                        // MaxErrorCount; when it is below the limit the command is deleted after
                        // the update, otherwise it only gets the lowered state.
                        if (parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
                        {
                            this._repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
                            _repoParancs.ParancsTorles(parancs);
                        }
                        else
                            this._repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
                    }
                    catch (Exception exx)
                    {
                        LogException(exx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
                    }                   

                    LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
                }
            }

			// Clears the list so each loaded command is attempted once; commands are loaded again
			// only when IsUjParancs is set.
			_listCommands.Clear();
		}
		/// <summary>
		/// Every 5 seconds: picks up a new stored settings version when IsUjBeallitas is set, then
		/// syncs with the device. A device reporting ParamsVersion 0xFFFE has its settings read
		/// into the database; any other mismatch with the stored version pushes the stored
		/// settings.
		/// </summary>
		private void _beallitasLogic()
		{
			if (_dtBeallitasLogic < DateTime.Now)
			{
				if (IsUjBeallitas)
				{
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Van új beállítás"));
					UInt16 versionID = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
					if (versionID != this._beallitasVerzio)
					{
						this._beallitasVerzio = versionID;
						this._settingsPacket = this._repoBeallitasok.BeallitasokLekerdezes(this.DBDevice) as Kullancs2Parameters;
					}

					IsUjBeallitas = false;
				}

				if (_statusPacket.ParamsVersion == 0xFFFE)
				{
					this._getSettingsAll();
					
				}
				else if (_statusPacket.ParamsVersion != _beallitasVerzio)
				{
					this._setSettingsAll(_settingsPacket);
				}

				_dtBeallitasLogic = DateTime.Now.AddSeconds(5);
			}
		}
		/// <summary>
		/// Reads the device's settings, stores them as a new database version, sends that version
		/// number to the device and records it locally, so the next _beallitasLogic pass sees
		/// matching versions and does nothing.
		/// </summary>
		private void _getSettingsAll()
		{
			this._getSettings(this._settingsPacket);
			this._repoBeallitasok.BeallitasokSetAll(EszkozRekordId, this._settingsPacket);

			_beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
			this._setSettingsVersion(_beallitasVerzio);
			_statusPacket.ParamsVersion = _beallitasVerzio;

		}
		/// <summary>
		/// Stamps the settings with the stored version before sending, so the version the device
		/// holds afterwards equals _beallitasVerzio; the local status copy is updated to match.
		/// </summary>
		private void _setSettingsAll(Kullancs2Parameters p, DBParancs parancs = null)
		{

            this._settingsPacket = p;
            this._settingsPacket.Verzio = _beallitasVerzio;
            this._setSettings(this._settingsPacket, parancs);
            _statusPacket.ParamsVersion = _beallitasVerzio;
			
		}
		/// <summary>
		/// Answers a pending parameter version notice and takes its version as the device's
		/// ParamsVersion. The notice is cleared only after the reply call returns, so if it throws
		/// the notice stays pending and is answered on a later pass.
		/// </summary>
		private void _asyncParameterVerzioValaszLogic()
		{
			try
			{
				if (this._packetAsyncParamsVersion != null)
				{
					BasePacket rp = new BasePacket();
					this.CallCommand(new BasePacket(Command.PARAMETER_VALASZ), rp, this.Timeout, null);
					this._statusPacket.ParamsVersion = this._packetAsyncParamsVersion.Verzio;
					this._packetAsyncParamsVersion = null;
				}
			}
			catch (Exception ex)
			{
				LogException(ex, "_asyncParameterVerzioValaszLogic", string.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
				throw ex;
			}
		}
		/// <summary>
		/// Every 5 seconds, reloads the PC-side settings when IsUjBeallitasPC is set and recomputes
		/// the area watch values from them.
		/// </summary>
		private void _beallitasPCLogic()
		{
			if (_dtBeallitasPCLogic < DateTime.Now)
			{
				if (IsUjBeallitasPC)
				{
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), Log.LogLevel.Debug, string.Format("Van új PC beállítás"));
					this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
					this._calcSettingsPCVariables();
					IsUjBeallitasPC = false;
				}

				_dtBeallitasPCLogic = DateTime.Now.AddSeconds(5);
			}
		}
		/// <summary>
		/// Dots are replaced with commas before parsing, and double.TryParse uses the current
		/// culture, so the result depends on its decimal separator. A value that fails to parse
		/// sets its coordinate to 0.
		/// </summary>
		private void _calcSettingsPCVariables()
		{
			this._isTeruletFigyeles = this._settingsPacketPC.IsTeruletfigyeles;

            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value.Replace('.', ','), out psz1);
            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value.Replace('.', ','), out ph1);

            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value.Replace('.', ','), out psz2);
            double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value.Replace('.', ','), out ph2);

			DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("PC paraméterek: Területfigyelés: {0}; PSZ1: {1}, PH1: {2}; PSZ2: {3}, PH2: {4}",
				_isTeruletFigyeles, psz1, ph1, psz2, ph2));


		}
		/// <summary>
		/// Every 5 seconds, checks the last GPS position in the state packet against the watched
		/// rectangle while the watch is on and not all four corners are 0. Leaving the area
		/// registers HIBA_TERULET_PC once, and coming back registers HIBA_TERULET_PC_OK once, using
		/// the alarm flag to detect the change; positions with GPSValos 0 are ignored.
		/// </summary>
		private void _teruletfigyelesLogic()
        {
            if (this._dtTeruletFigyelesLogic < DateTime.Now)
            {
				if(this._isTeruletFigyeles && !(psz1 == 0 && ph1 == 0 && psz2 == 0 && ph2 == 0))
				{

					Kullancs2StatusBasePacket k2sbp = _ap.StatusBasePacket as Kullancs2StatusBasePacket;
					if (k2sbp.GPSValos > 0)
					{
						if (this._checkTeruletElhagyas(k2sbp.GPSSzelesseg, k2sbp.GPSHosszusag))
						{
							if (!this._hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated)
							{
								string msgShort = string.Format("A(z) {0} eszkoz elhagyta a teruletet! GPS: {1}", DBDevice.Nev, string.Format("{0}, {1}", k2sbp.GPSSzelesseg, k2sbp.GPSHosszusag));
								this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.HIBA_TERULET_PC, _ap.DTDatumIdo, msgShort, "");

								this._hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated = true;
								DeviceLogger.AddLog(Log.LogLevel.Information, msgShort);
							}
						}
						else
						{
							if (this._hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated)
							{
								string msgShort = string.Format("A(z) {0} eszkoz visszatert a teruletre! GPS: {1}", DBDevice.Nev, string.Format("{0}, {1}", k2sbp.GPSSzelesseg, k2sbp.GPSHosszusag));
								this._repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.HIBA_TERULET_PC_OK, _ap.DTDatumIdo, msgShort, "");

								this._hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated = false;
								DeviceLogger.AddLog(Log.LogLevel.Information, msgShort);
							}
						}
					}
					
				}
				else
					this._hibaItemList[LogType.HIBA_TERULET_PC].IsGenerated = false;

                this._dtTeruletFigyelesLogic = DateTime.Now.AddSeconds(5);
            }
        }
		/// <summary>
		/// True when the point is outside the rectangle spanned by the two corners in any order;
		/// points on an edge count as inside. Example: corners 47.0/19.0 and 48.0/20.0 with point
		/// 47.5/20.5 give true, because the longitude is above both corner longitudes.
		/// </summary>
		private bool _checkTeruletElhagyas(double szelesseg, double hosszusag)
		{
			if ((szelesseg < this.psz1 && szelesseg < this.psz2) || (szelesseg > this.psz1 && szelesseg > this.psz2) || (hosszusag < this.ph1 && hosszusag < this.ph2) || (hosszusag > this.ph1 && hosszusag > this.ph2))
			{
				DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Szélesség: {0}, Hosszúság: {1}; PSZ1: {2}, PH1: {3}; PSZ2: {4}, PH2: {5}", 
					szelesseg, hosszusag, psz1, ph1, psz2, ph2));
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Acts when IsDBDeviceRefreshed is set. A deleted device or a changed serial number
		/// disconnects and leaves the flag set. Otherwise a changed data list replaces the current
		/// one, empties the structure cache and caches the newest structure again, because cached
		/// structures were built from copies of the old list.
		/// </summary>
		private void _eszkozFrisstioLogic()
		{
			if (IsDBDeviceRefreshed)
			{
				_pd.DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz rekordja megváltozott!");
				DBDevice dbd = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);

				if(dbd == null)
				{
					LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
					IsConnected = false;
				}
				else if (dbd.GyariSzam != DBDevice.GyariSzam)
				{
					LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, dbd.GyariSzam));
					IsConnected = false;
				}
				else
				{
					System.Data.DataRow r = _repoEszkoz.EszkozXmlLekerdezes(EszkozRekordId);
					if (r != null)
					{
						DBDevice dbd1 = new DBDevice();
						dbd1.SetXmlFromRow(r);
						if (!DBDevice.DataList.IsEqual(dbd1.DataList))
						{
                            this._pd.DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz adalistája megváltozott!");
							DBDevice.DataList = dbd1.DataList;
                            this._utolsoStruktura = _repoStruktura.StrukturaUtolsoLekerdezes(EszkozRekordId);
                            _dictStruktura.Clear();
							this._strukturaTarolas(this._utolsoStruktura);
							// An empty structure forces the next decoded file to look up its
							// structure again, and IsUjStruktura makes _strukturaLogic reload the
							// newest one.
							this._aktualisStruktura = new DBStruktura();
							this.IsUjStruktura = true;
                            this._pd.DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz adatlistája miatti frissítés vége!");
						}
                        else
                            this._pd.DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz adatlistája nem változott meg!");
					}

					IsDBDeviceRefreshed = false;
				}
			}
		}
        
		/// <summary>
		/// Reads the next slot when it differs from the device's write index or a write notice
		/// arrived. A good file is stored and the read index advances. A damaged reply is stored as
		/// a marker file, the read index is reset from the device status and a mail is sent;
		/// database and communication errors are passed on. The finally block updates the unread
		/// count and, when the file ends later than the state packet's time, moves the state
		/// forward.
		/// </summary>
		private void _naploOlvasoLogicWithFileId()
		{
            UInt16 readIndex = _lastReadIndexPlus();

			byte[] fileADat = new byte[0];
            LogFileWithFileId logFile = null;

            if (readIndex != _statusPacket.WriteIndex || _isUjNaplo)
            {
                try
                {
                    LogReadResponseWithFileId lrr = _getLogFileWithFileId(readIndex);

                    fileADat = lrr.LogFile.Adat;
                    // The reply covers any write notices queued so far, so they are dropped, and
                    // the reply's write index replaces the status copy.
                    _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                    _statusPacket.WriteIndex = lrr.WriteIndex;

                    logFile = lrr.LogFile;
                    // Damage codes 1 and 2 come from the reply itself, and code 3 means the file's
                    // own write index is not the slot that was asked for; all three go to the
                    // LogException branch below.
                    if (lrr.LogFile.Serult == 1)
                        throw new LogException(1, LogError.GetLogErrorString(1));
                    if (lrr.LogFile.Serult == 2)
                        throw new LogException(2, LogError.GetLogErrorString(2));
                    if (lrr.LogFile.LogFileHeader.WriteIndex != readIndex)
                        throw new LogException(3, LogError.GetLogErrorString(3));

                    _naploActionWithFileId(lrr.LogFile);

                    this._isUjNaplo = false;

                    // The read index advances only after the file and its records were committed.
                    this._incLastReadIndex();

                }
                catch(PacketException ex)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    this._isUjNaplo = false;

                    LogFileWithFileId lrr = new LogFileWithFileId();
                    lrr.Serult = 4;

                    lrr.Adat = fileADat;

                    lrr.LogFileHeader.FileIndex = this._fileSorszam;
                    lrr.LogFileHeader.WriteIndex = readIndex;
                    lrr.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    lrr.LogFileHeader.DTDatumIdo = lrr.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        if (_isNaploFileHasznalat)                        
                            _repoKullancs2Naplo.Kullancs2InsertNaploFileWithFileId(this.EszkozRekordId, lrr);

                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;

                        try
                        {
                            Program.SendHibaEmail(String.Format("Kullancs2 Sérült logfile! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                            EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                        }
                        catch (Exception exx)
                        {
                            LogException(exx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }

                    }
                    catch (Exception e)
                    {
                        LogException(e, "_naploOlvasoLogic", string.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                        IsConnected = false;
                    }
                }
                catch (LogException ex)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    this._isUjNaplo = false;

                    LogFileWithFileId lrr = new LogFileWithFileId();
                    lrr.Serult = ex.Serult;

                    lrr.Adat = fileADat;

                    lrr.LogFileHeader.FileIndex = this._fileSorszam;
                    lrr.LogFileHeader.WriteIndex = readIndex;
                    lrr.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    lrr.LogFileHeader.DTDatumIdo = lrr.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        if (_isNaploFileHasznalat)                        
                            _repoKullancs2Naplo.Kullancs2InsertNaploFileWithFileId(this.EszkozRekordId, lrr);

                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;
                        
                        if (ex.Serult == 1 || ex.Serult == 2 || ex.Serult == 3)
                            this._incLastReadIndex();

                        try
                        {
                            Program.SendHibaEmail(String.Format("Kullancs2 Sérült logfile! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                            EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                        }
                        catch (Exception exx)
                        {
                            LogException(exx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                        }

                    }
                    catch (Exception ex1)
                    {
                        LogException(ex1, "_naploOlvasoLogicWithFileId", string.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                        IsConnected = false;
                    }

                }
                catch (DBException ex)
                {
                    LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("Adatbázis hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    throw ex;
                }
                catch (CommunicationException ex)
                {
                    LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("Kommunikációs hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    throw ex;
                }
                catch (Exception ex)
                {
                    LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("Hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                    this._isUjNaplo = false;
                    try
                    {
                        Program.SendHibaEmail(String.Format("Kullancs2 napló olvasási hiba! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                        EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                    }
                    catch (Exception exx)
                    {
                        LogException(exx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                    }
                    throw ex;
                }

                finally
                {
                    //A naplok szinkronizalatlan rekordjainak szamat frissitjuk az allapot packetben
                    _setSzinkronizalatlanNaplokSzama();
                    
                    // logFile is set once a reply arrived, so the state is only moved forward for
                    // files that were at least received; BaseLogArray is only filled when decoding
                    // ran.
                    if (logFile != null)
                    {
                        if (logFile.BaseLogArray != null && logFile.BaseLogArray.Length > 0)
                        {
                            if (this._ap.DTDatumIdo < logFile.BaseLogArray[logFile.BaseLogArray.Length - 1].DTDatumIdo)
                            {
                                this._ap.DTDatumIdo = logFile.BaseLogArray[logFile.BaseLogArray.Length - 1].DTDatumIdo;
                                this._ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
                                this._k2sbp.Refresh(this._k2sbpTemp);
                                this._isDeviceInformationChanged = true;
                            }
                        }
                    }
                }
            }

			
		}

		/// <summary>
		/// Stores one log file and its records in a single transaction; on any exception Rollback
		/// is called and the exception rethrown. For a gap file (isLyuk) the device's last file and
		/// read index, the record counters and the gap registration are left alone, since the file
		/// is older than what has been read.
		/// </summary>
		private void _naploActionWithFileId(LogFileWithFileId logFile, bool isLyuk = false)
		{
            // Records are numbered consecutively from the header's RecordIndex, not from
            // _rekordSorszam.
            UInt32 rekordIndex = logFile.LogFileHeader.RecordIndex;
            Int64 logId = 0;
            try
            {
                _dm.BeginTransaction(true);

                if (_isNaploFileHasznalat)
                {
                    _repoKullancs2Naplo.Kullancs2InsertNaploFileWithFileId(this.EszkozRekordId, logFile);
                    if (!isLyuk)
                    {
                        _repoNaplo.EszkozUtolsoFileSorszamOlvasasiIndexFrissites(this.EszkozRekordId, logFile.LogFileHeader.FileIndex, logFile.LogFileHeader.WriteIndex);
                    }
                }


                if (logFile.Serult == 0)
                {
                    _fileAdatKibontasWithFileId(logFile, isLyuk);

                    // RESET records raise the restart count, four alarm log types register notices
                    // at the record time, and every record becomes one row.
                    foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
                    {
                        baseLog.Sorszam = rekordIndex++;
                        switch (baseLog.LogTipus)
                        {
                            case Kullancs2LogType.RESET:
                                this._deviceInformation.DBDevice.UjraindulasokSzama++;
                                _isDeviceInformationChanged = true;
                                break;
                            case LogType.K2_HIBA_MOZGAS:
                                _repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_HIBA_MOZGAS, baseLog.DTDatumIdo, "", "");
                                break;
                            case LogType.K2_HIBA_MOZGAS_OK:
                                _repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_HIBA_MOZGAS_OK, baseLog.DTDatumIdo, "", "");
                                break;
                            case LogType.K2_SZAKADO_SZAL_RIASZTAS:
                                _repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_SZAKADO_SZAL_RIASZTAS, baseLog.DTDatumIdo, "", "");
                                break;
                            case LogType.K2_SZAKADO_SZAL_MEGSZUNES:
                                _repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_SZAKADO_SZAL_MEGSZUNES, baseLog.DTDatumIdo, "", "");
                                break;
                        }

                        List<System.Data.IDbDataParameter> parameterek = new List<System.Data.IDbDataParameter>();
                        string sql = this._createRekordSqlWithFileId(baseLog, logFile, out parameterek);
                        logId = _repoNaplo.InsertNaploRekord(this.EszkozRekordId, sql, parameterek);
                    }
                }

                _dm.Commit();
                //A rekord sorszam frissitese a legutobb rogzitett rekordnal
                if (!isLyuk)
                {                
                    if (logFile.BaseLogArray.Length > 0)
                    {
                        _repoNaplo.EszkozUtolsoRekordSorszamFrissites(this.EszkozRekordId, rekordIndex - 1);
                    }

                    // A file index higher than expected means files were skipped; the range from
                    // the expected number to this file's index is recorded as a gap, but only
                    // while the DISABLE_SD setting is 0. Example: expected 100, received 103
                    // registers a gap between 100 and 103 and the next expected number becomes
                    // 104.
                    if (_fileSorszam < logFile.LogFileHeader.FileIndex)
                    {
						if (((ParameterNumber)_settingsPacket[Kullancs2ParameterName.DISABLE_SD]).GetValue() == 0)
						{
							this._repoNaplo.NaploFileLyukRegisztracio(this.EszkozRekordId, this._fileSorszam, logFile.LogFileHeader.FileIndex);
							this._isNaploFileLyuk = true;
						}
                    }
                    this._fileSorszam = logFile.LogFileHeader.FileIndex + 1;
                    this._rekordSorszam = rekordIndex;
                }
            }
            catch(Exception ex)
            {
                _dm.Rollback();
                LogException(ex, "_naploAction", "Hiba a logfile értelmezésekor!");
                throw ex;
            }		
		}

        /// <summary>
        /// Builds a parameterised insert with eight fixed columns plus one column and parameter per
        /// measured item of a decoded data record, named by the item's GetName, and a return
        /// parameter for the new id. The fixed parameters must keep their order, because
        /// _insertJeloloNaploFile overwrites index 6, the read index.
        /// </summary>
        private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<System.Data.IDbDataParameter> parameters)
        {
            StringBuilder sb1 = new StringBuilder();

            sb1.Append("insert into naplo_rekord_kullancs2 (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id ");
            StringBuilder sb2 = new StringBuilder();
			sb2.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset,  @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID ");

            parameters = new List<System.Data.IDbDataParameter>();

            Byte[] rekordAdat = new Byte[0];
            // Records without a decoded payload are stored with an empty hex string.
            if (baseLog.ILog != null)
                rekordAdat = baseLog.ILog.Adat;

            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_eszkoz_id", this.EszkozRekordId));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_sorszam", baseLog.Sorszam));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(rekordAdat)));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));

            if (baseLog.ILog is DataList)
            {
                DataList datalist = baseLog.ILog as DataList;
                foreach (AData d in datalist.DictDatas)
                {
                    if (d.IsMeasured)
                    {
                        sb1.Append(string.Format(", {0}", d.GetName()));
                        parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", d.GetName()), d.Value));
                        sb2.Append(string.Format(", @par_{0}", d.GetName()));
                    }
                }
            }
            parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

            sb1.Append(")");
            sb2.Append(")");

            return string.Format("{0} {1} returning id", sb1.ToString(), sb2.ToString());
        }

        /// <summary>
        /// Decodes the file's record bytes into LogFileCount records. The header's structure is
        /// switched in from the cache or the database first; records below type 0x80 are fixed
        /// packets, and data records use structure entry type - 0x80, so type 0x83 uses entry 3.
        /// Missing structure gives code 6, structure Id 0 gives code 7, other errors become code 5,
        /// and database errors pass through unchanged.
        /// </summary>
        private void _fileAdatKibontasWithFileId(LogFileWithFileId logFile, bool isLyuk = false)
        {
            try
            {
                BaseLogPacket[] packetArray = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                //STRUKTURA LETEZESE
                if (this._aktualisStruktura.Id != logFile.LogFileHeader.StructureId)
                {
                    if(this._dictStruktura.ContainsKey(logFile.LogFileHeader.StructureId))
                        this._aktualisStruktura = this._dictStruktura[logFile.LogFileHeader.StructureId];
                    else
                    {
                        DBStruktura dbs = this._strukturaLekerdezes(logFile.LogFileHeader.StructureId);
                        if (dbs == null)
                            throw new LogException(6, string.Format("Nem lehet kibontani az adat rekordot, mert a struktúra verzió nem létezik az adatbázisban! Id: {0}", logFile.LogFileHeader.StructureId));
                        else
                            this._aktualisStruktura = dbs;
                    }
                }

                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader r = new BinaryReader(ms);
                    int secOffset = 0;
                    for (int i = 0; i < packetArray.Length; i++)
                    {
                        // The type byte is read and the stream moved back one byte, so
                        // ReadFromReader reads the whole record including its type.
                        byte logTipus = r.ReadByte();
                        r.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket baseLog = new BaseLogPacket(logTipus, logFile.LogFileHeader.DTDatumIdo, secOffset);
                        Packets.ReadFromReader(r, baseLog);
                        if (logTipus < 0x80)
                        {
                            // Each record gets the running offset; only SEC_OFFSET_EXT records add
                            // to it, so later records in the file are timed relative to the sum of
                            // the extensions before them.
                            if (logTipus == Kullancs2LogType.SEC_OFFSET_EXT)
                            {
                                secOffset += baseLog.SecOffset;
                            }
                        }
                        else
                        {
                            if (logFile.LogFileHeader.StructureId == 0)
                                throw new LogException(7, string.Format("Nem lehet kibontani az adat rekordot, mert a struktúra verzió 0 a file fejlécben! Struktúra verzió: {0}", logFile.LogFileHeader.StructureId));

                            if (this._aktualisStruktura.Id != logFile.LogFileHeader.StructureId)
                                throw new LogException(6, string.Format("Nem lehet kibontani az adat rekordot, mert a struktúra verzió nem létezik az adatbázisban! Id: {0}", logFile.LogFileHeader.StructureId));

                            DataList dl = this._adatRekordKibontasa(r, this._dictStruktura[this._aktualisStruktura.Id].StructureCollection.StructureList[logTipus - 0x80], baseLog.DTDatumIdo, isLyuk);
                            baseLog.ILog = dl;
                        }

                        packetArray[i] = baseLog;
                    }
                }

                logFile.BaseLogArray = packetArray;

            }
            catch(DBException ex)
            {
                throw ex;
            }
            catch (LogException lex)
            {
                throw lex;
            }
            catch (Exception ex)
            {
                throw new LogException(5, ex.ToString());
            }
        }
		/// <summary>
		/// Same flow as _naploOlvasoLogicWithFileId for software below version 11, except that
		/// files carry no index of their own: files and markers are numbered from _fileSorszam,
		/// which each marker advances.
		/// </summary>
		private void _naploOlvasoLogic()
		{
            UInt16 readIndex = _lastReadIndexPlus();

			byte[] fileADat = new byte[0];
            LogFile logFile = null;


            if (readIndex != _statusPacket.WriteIndex || _isUjNaplo)
            {
                try
                {
                    LogReadResponse lrr = _getLogFile(readIndex);

                    fileADat = lrr.LogFile.Adat;
                    _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
                    _statusPacket.WriteIndex = lrr.WriteIndex;

                    logFile = lrr.LogFile;
                    if (lrr.LogFile.Serult == 1)
                        throw new LogException(1, LogError.GetLogErrorString(1));
                    if (lrr.LogFile.Serult == 2)
                        throw new LogException(2, LogError.GetLogErrorString(2));
                    if (lrr.LogFile.LogFileHeader.WriteIndex != readIndex)
                        throw new LogException(3, LogError.GetLogErrorString(3));

                    _naploAction(lrr.LogFile);

                    this._isUjNaplo = false;

                    this._incLastReadIndex();

                }
                catch (PacketException ex)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    this._isUjNaplo = false;

                    LogFile lrr = new LogFile();
                    lrr.Serult = 4;

                    lrr.Adat = fileADat;

                    // The marker takes the next file number and advances it, so the next good file
                    // gets the number after the marker.
                    lrr.Sorszam = this._fileSorszam++;
                    lrr.LogFileHeader.WriteIndex = readIndex;
                    lrr.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    lrr.LogFileHeader.DTDatumIdo = lrr.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        if (_isNaploFileHasznalat)
                            _repoKullancs2Naplo.Kullancs2InsertNaploFile2(EszkozRekordId, lrr);

                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;

                        try
                        {
                            Program.SendHibaEmail(String.Format("Kullancs2 Sérült logfile! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                                EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                        }
                        catch (Exception exx)
                        {
                            LogException(exx, "_naploOlvasoLogic", string.Format("Exception >> Hiba a {0} _naploOlvasoLogic eljárásban", NAME));
                        }
                    }
                    catch (Exception e)
                    {
                        LogException(e, "_naploOlvasoLogic", string.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                        IsConnected = false;
                    }
                }
                catch (LogException ex)
                {
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! ReadIndex: {0}", readIndex));
                    DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));

                    this._isUjNaplo = false;

                    LogFile lrr = new LogFile();
                    lrr.Serult = ex.Serult;

                    lrr.Adat = fileADat;

                    lrr.Sorszam = this._fileSorszam++;
                    lrr.LogFileHeader.WriteIndex = readIndex;
                    lrr.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                    lrr.LogFileHeader.DTDatumIdo = lrr.LogFileHeader.DateTime.ToDateTime();

                    try
                    {
                        if (_isNaploFileHasznalat)
                            _repoKullancs2Naplo.Kullancs2InsertNaploFile2(EszkozRekordId, lrr);

                        _getStatus(_statusPacket);
                        _lastReadIndex = _statusPacket.ReadIndex - 1;

                        //Ha a hiba LOGFILE_TOO_BIG, LOGFILE_TOO_SMALL vagy LOGFILE_INDEX_DIFFERENT,
                        //akkor most ugorjunk az utolso rekordtol kovetkezore
                        if (ex.Serult == 1 || ex.Serult == 2 || ex.Serult == 3)
                            this._incLastReadIndex();
                        try
                        {
                            Program.SendHibaEmail(String.Format("Kullancs2 Sérült logfile! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                                EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                        }
                        catch (Exception exx)
                        {
                            LogException(exx, "_naploOlvasoLogic", string.Format("Exception >> Hiba a {0} _naploOlvasoLogic eljárásban", NAME));
                        }
                    }
                    catch (Exception ex1)
                    {
                        LogException(ex1, "_naploOlvasoLogic", string.Format("Csomagértelmezési hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                        IsConnected = false;
                    }

                }
                catch (DBException ex)
                {
                    LogException(ex, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    throw ex;
                }
                catch (CommunicationException ex)
                {
                    LogException(ex, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));
                    throw ex;
                }
                catch (Exception ex)
                {
                    LogException(ex, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! ReadIndex: {0}", readIndex));

                    this._isUjNaplo = false;
                    try
                    {
                        Program.SendHibaEmail(String.Format("Kullancs2 napló olvasási hiba! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                            EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                    }
                    catch (Exception exx)
                    {
                        LogException(exx, "_naploOlvasoLogic", string.Format("Exception >> Hiba a {0} _naploOlvasoLogic eljárásban", NAME));
                    }
                    throw ex;
                }

                finally
                {
                    //A naplok szinkronizalatlan rekordjainak szamat frissitjuk az allapot packetben
                    _setSzinkronizalatlanNaplokSzama();

                    if (logFile != null)
                    {
                        if (logFile.BaseLogArray != null && logFile.BaseLogArray.Length > 0)
                        {
                            if (this._ap.DTDatumIdo < logFile.BaseLogArray[logFile.BaseLogArray.Length - 1].DTDatumIdo)
                            {
                                this._ap.DTDatumIdo = logFile.BaseLogArray[logFile.BaseLogArray.Length - 1].DTDatumIdo;
                                this._ap.DatumIdo =new MicroDateTime(_ap.DTDatumIdo);
                                this._k2sbp.Refresh(this._k2sbpTemp);
                                this._isDeviceInformationChanged = true;
                            }
                        }
                    }
                }
            }
           
		}

		/// <summary>
		/// Stores a file without its own index: it gets _fileSorszam, the device's last file number
		/// and read index are updated in the same transaction, and both counters advance before the
		/// commit. No gaps are tracked in this path.
		/// </summary>
		private void _naploAction(LogFile logFile)
		{
			UInt32 rekordIndex = logFile.LogFileHeader.RecordIndex;
            Int64 logId = 0;
            try
			{
                _dm.BeginTransaction(true);

                logFile.Sorszam = this._fileSorszam;
                if (_isNaploFileHasznalat)
                {
                    _repoKullancs2Naplo.Kullancs2InsertNaploFile2(EszkozRekordId, logFile);
                    _repoNaplo.EszkozUtolsoFileSorszamOlvasasiIndexFrissites(EszkozRekordId, logFile.Sorszam, logFile.LogFileHeader.WriteIndex);
                }

                if (logFile.Serult == 0)
				{
					_fileAdatKibontas(logFile);
					
					foreach (BaseLogPacket baseLog in logFile.BaseLogArray)
					{
						baseLog.Sorszam = rekordIndex++;
						switch (baseLog.LogTipus)
						{
							case Kullancs2LogType.RESET:
								this._deviceInformation.DBDevice.UjraindulasokSzama++;
								_isDeviceInformationChanged = true;
								break;
                            case LogType.K2_HIBA_MOZGAS:
                                _repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_HIBA_MOZGAS, baseLog.DTDatumIdo, "", "");
                                break;
                            case LogType.K2_HIBA_MOZGAS_OK:
                                _repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_HIBA_MOZGAS_OK, baseLog.DTDatumIdo, "", "");
                                break;
							case LogType.K2_SZAKADO_SZAL_RIASZTAS:
								_repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_SZAKADO_SZAL_RIASZTAS, baseLog.DTDatumIdo, "", "");
								break;
							case LogType.K2_SZAKADO_SZAL_MEGSZUNES:
								_repoErtesites.ErtesitesRegisztracio(this.EszkozRekordId, LogType.K2_SZAKADO_SZAL_MEGSZUNES, baseLog.DTDatumIdo, "", "");
								break;
                                
						}

                        List<System.Data.IDbDataParameter> parameterek = new List<System.Data.IDbDataParameter>();
                        string sql = this._createRekordSql(baseLog, logFile, out parameterek);
                        logId = _repoNaplo.InsertNaploRekord(this.EszkozRekordId, sql, parameterek);
					}
				}

				if (logFile.BaseLogArray.Length > 0)
				{
					_repoNaplo.EszkozUtolsoRekordSorszamFrissites(this.EszkozRekordId, rekordIndex - 1);
				}
				this._fileSorszam++;
				this._rekordSorszam = rekordIndex;
                _dm.Commit();
			}
            catch (Exception ex)
            {
                _dm.Rollback();
                LogException(ex, "_naploAction", "Hiba a logfile értelmezésekor!");
                throw ex;
            }
		}
        /// <summary>
        /// Same layout as _createRekordSqlWithFileId for files without a file index;
        /// _insertJeloloNaploFile also uses it and overwrites parameter 6, the read index.
        /// </summary>
        private string _createRekordSql(BaseLogPacket baseLog, LogFile logFile, out List<System.Data.IDbDataParameter> parameters)
        {
            StringBuilder sb1 = new StringBuilder();
            sb1.Append("insert into naplo_rekord_kullancs2 (eszkoz_id, sorszam, datum_ido, log_tipus, secoffset, adat_string, read_index, naplo_file_id ");
            StringBuilder sb2 = new StringBuilder();
            sb2.Append(" values (@par_eszkoz_id, @par_sorszam, @par_datum_ido, @par_log_tipus, @par_secoffset,  @par_adat_string, @par_read_index, @PAR_NAPLO_FILE_ID ");

            parameters = new List<System.Data.IDbDataParameter>();

            Byte[] rekordAdat = new Byte[0];
            if (baseLog.ILog != null)
                rekordAdat = baseLog.ILog.Adat;

            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_eszkoz_id", this.EszkozRekordId));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_sorszam", baseLog.Sorszam));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", baseLog.LogTipus));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_secoffset", baseLog.SecOffset));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_adat_string", Packets.GetHexStringFromByteArray(rekordAdat)));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_read_index", logFile.LogFileHeader.WriteIndex));
            parameters.Add(this._dm.DBPort.CreateDataParameter("@par_naplo_file_id", logFile.RekordId));

            if (baseLog.ILog is DataList)
            {
                DataList datalist = baseLog.ILog as DataList;
                foreach (AData d in datalist.DictDatas)
                {
                    if (d.IsMeasured)
                    {
                        sb1.Append(string.Format(", {0}", d.GetName()));
                        parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", d.GetName()), d.Value));
                        sb2.Append(string.Format(", @par_{0}", d.GetName()));
                    }
                }
            }
            parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", System.Data.DbType.Int64, System.Data.ParameterDirection.ReturnValue));

            sb1.Append(")");
            sb2.Append(")");

            return string.Format("{0} {1} returning id", sb1.ToString(), sb2.ToString());
        }

        /// <summary>
        /// Same decoding as _fileAdatKibontasWithFileId, but a missing or zero structure raises a
        /// plain Exception, which the catch below turns into LogException code 5 rather than 6 or
        /// 7.
        /// </summary>
        private void _fileAdatKibontas(LogFile logFile)
        {
            try
            {
                BaseLogPacket[] packetArray = new BaseLogPacket[logFile.LogFileHeader.LogFileCount];

                //STRUKTURA LETEZESE
                if (this._aktualisStruktura.Id != logFile.LogFileHeader.StructureId)
                {
                    if (this._dictStruktura.ContainsKey(logFile.LogFileHeader.StructureId))
                        this._aktualisStruktura = this._dictStruktura[logFile.LogFileHeader.StructureId];
                    else
                    {
                        DBStruktura dbs = this._strukturaLekerdezes(logFile.LogFileHeader.StructureId);
                        if (dbs == null)
                            throw new Exception(string.Format("Nem lehet kibontani az adat rekordot, mert a struktúra verzió nem létezik az adatbázisban! Id: {0}", logFile.LogFileHeader.StructureId));
                        else
                            this._aktualisStruktura = dbs;
                    }
                }


                using (MemoryStream ms = new MemoryStream(logFile.RekordData))
                {
                    BinaryReader r = new BinaryReader(ms);
                    int secOffset = 0;
                    for (int i = 0; i < packetArray.Length; i++)
                    {
                        byte logTipus = r.ReadByte();
                        r.BaseStream.Seek(-1, SeekOrigin.Current);
                        BaseLogPacket baseLog = new BaseLogPacket(logTipus, logFile.LogFileHeader.DTDatumIdo, secOffset);
                        Packets.ReadFromReader(r, baseLog);
                        if (logTipus < 0x80)
                        {
                            if (logTipus == Kullancs2LogType.SEC_OFFSET_EXT)
                            {
                                secOffset += baseLog.SecOffset;
                            }
                        }
                        else
                        {
                            if (logFile.LogFileHeader.StructureId == 0)
                                throw new Exception(string.Format("Nem lehet kibontani az adat rekordot, mert a struktúra verzió 0 a file fejlécben! Struktúra verzió: {0}", logFile.LogFileHeader.StructureId));

                            if (this._aktualisStruktura.Id != logFile.LogFileHeader.StructureId)
                                throw new Exception(string.Format("Nem lehet kibontani az adat rekordot, mert a struktúra verzió nem létezik az adatbázisban! Id: {0}", logFile.LogFileHeader.StructureId));

                            DataList dl = this._adatRekordKibontasa(r, this._dictStruktura[this._aktualisStruktura.Id].StructureCollection.StructureList[logTipus - 0x80],baseLog.DTDatumIdo);
                            baseLog.ILog = dl;
                        }

                        packetArray[i] = baseLog;
                    }
                }

                logFile.BaseLogArray = packetArray;

            }
            catch (DBException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new LogException(5, ex.ToString());
            }
        }
        /// <summary>
        /// Decodes one data record against a structure. The structure's sorted data list is copied,
        /// each measured item reads its bytes in list order, and the raw bytes are collected into
        /// Adat for storage. Unless the file is a gap file, selected indexes are also copied into
        /// _k2sbpTemp; the last-movement time is updated in both cases.
        /// </summary>
        private DataList _adatRekordKibontasa(BinaryReader r, Structure s, DateTime dtLog, bool isLyuk = false)
        {
            DataList kiirando = s.SortedDataList.Copy();
            int bitteteBelul = 0;
            int bit = 0;
            byte mozgas = 0;
            List<Byte> adat = new List<byte>();
            foreach (AData ad in kiirando.DictDatas)
            {
                if (ad.IsMeasured)
                {
                    switch (ad.DataCommunicationType)
                    {
                        // Types 4 and 5 are single bits packed high bit first: a new byte is read
                        // when the mask reaches 0. Example: with byte 0xA0 three bit items get 1,
                        // 0, 1. Non-bit items in between do not reset the mask, so the next bit
                        // item continues in the same byte.
                        case 0x04://1-bit
                        case 0x05:
                            if (bitteteBelul == 0)
                            {
                                bitteteBelul = 0x80;
                                mozgas = r.ReadByte();
								adat.Add(mozgas);
                            }
                            bit = mozgas & bitteteBelul;
                            if (bit > 0)
                                ad.Value = 0x01;
                            else
                                ad.Value = 0x00;
                            bitteteBelul >>= 1;
                            break;
						case 0:
						case 1:
						case 2:
						case 3:
						case 6:
						case 7:
						case 8:
						case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                            // These types are read through ReadFromReaderReturnValue and then
                            // converted by ConvertValue; type 9 is read the same way without
                            // conversion, and types not listed here read no bytes.
                            Byte[] loggedData = Packets.ReadFromReaderReturnValue(r, ad);
                            for(int i = 0; i < loggedData.Length; i++)
							{
								adat.Add(loggedData[i]);
							}
							ad.ConvertValue();
							break;
						case 9:
							Byte[] loggedString = Packets.ReadFromReaderReturnValue(r, ad);
							for (int i = 0; i < loggedString.Length; i++)
							{
								adat.Add(loggedString[i]);
							}
							break;
					}

                    // The item index decides the status field; values go through their string form
                    // into the field's type.
                    if (!isLyuk)
                    {
                        switch (ad.Index)
                        {
                            case 0:
                                this._k2sbpTemp.Tap = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 1:
                                this._k2sbpTemp.GSMPowerOn = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 2:
                                this._k2sbpTemp.GSMConnectionActive = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 3:
                                this._k2sbpTemp.GPRSConnectionActive = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 4:
                                this._k2sbpTemp.Mozgas = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 15: //GSMTereroSzazalek
                                this._k2sbpTemp.GSMTereroSzazalek = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 17:
                                this._k2sbpTemp.AkkumulatorSzintSzazalek = (UInt16)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 19:
                                this._k2sbpTemp.Homerseklet = (Int16)Int64.Parse(ad.Value.ToString());
                                break;
                            case 21:
                                this._k2sbpTemp.GPSValos = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 22:
                                this._k2sbpTemp.GPSSebessegKMH = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 23:
                                this._k2sbpTemp.MuholdakSzama = (byte)UInt32.Parse(ad.Value.ToString());
                                break;
                            case 24:
                                this._k2sbpTemp.GPSSzelesseg = double.Parse(ad.Value.ToString());
                                break;
                            case 25:
                                this._k2sbpTemp.GPSHosszusag = double.Parse(ad.Value.ToString());
                                break;
                            case 16:
                                break;
                            case 18:
                                break;
                            case 20:
                                break;
                        }
                    }

                    switch (ad.Index)
                    {
                        // A non-zero movement value moves the last-movement time forward to the
                        // record time, never backward.
                        case 4:
                            if ((byte)UInt32.Parse(ad.Value.ToString()) > 0)
                            {
                                if (dtLog > this._k2sbpTemp.DTUtolsoMozgas)
                                {
                                    this._k2sbpTemp.DTUtolsoMozgas = dtLog;
                                    this._k2sbpTemp.DTUtolsoMozgas = this._k2sbpTemp.DTUtolsoMozgas;
                                }
                            }
                            break;

                        default:
                            break;
                    }

                }
            }
			kiirando.Adat = adat.ToArray();
            return kiirando;
        }

        /// <summary>
        /// Advances around the ring; the slot before MaxNaploIndex wraps to 0. Example with
        /// MaxNaploIndex 1000: 999 becomes 0, and -1 becomes 0.
        /// </summary>
        private void _incLastReadIndex()
        {
            if (_lastReadIndex == _idExtendedPacket.MaxNaploIndex - 1)
                _lastReadIndex = 0;
            else
                _lastReadIndex++;
        }

        /// <summary>
        /// Returns the slot after _lastReadIndex without changing it, wrapping the same way as
        /// _incLastReadIndex.
        /// </summary>
        private UInt16 _lastReadIndexPlus()
        {
            if (_lastReadIndex == _idExtendedPacket.MaxNaploIndex - 1)
                return 0;
            else
                return (UInt16)(_lastReadIndex + 1);
        }

        /// <summary>
        /// Writes a marker: a file with damage code 255 under the current _fileSorszam, the
        /// device's last read index set to -1, and a record of type 255 with read index -1 that
        /// takes _rekordSorszam and advances it. _fileSorszam itself is not advanced here. The
        /// record is written even when raw files are not stored.
        /// </summary>
        private void _insertJeloloNaploFile()
        {
            LogFile lf = new LogFile();
            lf.Serult = 255;
            lf.Sorszam = this._fileSorszam;
            lf.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
            lf.LogFileHeader.DTDatumIdo = lf.LogFileHeader.DateTime.ToDateTime();

            if (_isNaploFileHasznalat)
            {
                _repoKullancs2Naplo.Kullancs2InsertJeloloNaploFile(EszkozRekordId, lf, -1);

                //AZ UTOLSO NAPLO FILE SORSZAMANAK FRISSITESE            
                _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, lf.Sorszam);

                //AZ UTOLSO OLVASASI INDEX FRISSITESE
                _repoNaplo.EszkozUtolsoOlvasasiIndexFrissites(EszkozRekordId, -1);
            }

            //JELOLONAPLO REKORD BESZURASA ES AZ UTOLSO NAPLO REKORD ID-JANAK FRISSITESE
            BaseLogPacket br = new BaseLogPacket();
            br.LogTipus = 255;
            br.DTDatumIdo = DateTimeServer.Instance.DTNow;
            br.Sorszam = this._rekordSorszam++;

            List<System.Data.IDbDataParameter> parameterek = new List<System.Data.IDbDataParameter>();
            string sql = this._createRekordSql(br, lf, out parameterek);
            // Parameter 6 is the read index in the order built by _createRekordSql.
            parameterek[6].Value = -1;
            Int64 logId = _repoNaplo.InsertNaploRekord(this.EszkozRekordId, sql, parameterek);
            _repoNaplo.EszkozUtolsoNaploRekordIdFrissites(this.EszkozRekordId, logId);
        }

        /// <summary>
        /// Every 5 seconds, while gaps may exist and fewer than 50 log files are waiting, asks the
        /// device's backup for each recorded gap file. A reply with write index 0xFFFF or another
        /// file index is only logged, a good file is stored as a gap file, and a damaged one
        /// becomes a marker. Communication and database errors are passed on and keep that gap;
        /// after any other outcome the gap record is deleted.
        /// </summary>
        private void _naploLyukLekerdezesLogic()
        {
            if (_dtNaploLyukLekerdezesLogic < DateTime.Now)
            {
                // The threshold keeps gap recovery from competing with normal reading while many
                // files are still waiting.
                if (this._isNaploFileLyuk && this._ap.SzinkronizalatlanNaplokSzama < 50)
                {
                    List<DBNaploFileLyuk> lyukak = _repoNaplo.NaploFileLyukLekerdezes(EszkozRekordId);
                    if (lyukak.Count == 0)
                        this._isNaploFileLyuk = false;
                    else
                    {
                        foreach (DBNaploFileLyuk lyuk in lyukak)
                        {
                            LogFileWithFileId logFileWithFileId = null;
                            byte[] fileADat = new byte[0];
                            try
                            {
                                LogFileWithFileId lff = _getLogFileFromSD(lyuk.Sorszam);
                                logFileWithFileId = lff;
                                fileADat = logFileWithFileId.Adat;
                                if (lff.LogFileHeader.WriteIndex == 0xFFFF || lff.LogFileHeader.FileIndex != lyuk.Sorszam)
                                {
                                    DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Nincs ilyen sorszámú file az SD kártyán. FileSorszám: {0}", lyuk.Sorszam));
                                }
                                else
                                    this._naploActionWithFileId(lff, true);
                            }
                            catch (LogException ex)
                            {
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", lyuk.Sorszam));
                                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), Log.LogLevel.Debug, string.Format("_naploLyukLekerdezesLogic >> HIBA: {0}", ex.ToString()));

                                LogFileWithFileId lrr = new LogFileWithFileId();
                                lrr.Serult = ex.Serult;

                                lrr.Adat = fileADat;

                                lrr.LogFileHeader.FileIndex = lyuk.Sorszam;
                                lrr.LogFileHeader.WriteIndex = 0;
                                lrr.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
                                lrr.LogFileHeader.DTDatumIdo = lrr.LogFileHeader.DateTime.ToDateTime();

                                try
                                {
                                    if (_isNaploFileHasznalat)
                                        _repoKullancs2Naplo.Kullancs2InsertNaploFileWithFileId(EszkozRekordId, lrr);
                                    try
                                    {
                                        Program.SendHibaEmail(String.Format("Kullancs2 Sérült logfile! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                                        EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, ex.ToString()));
                                    }
                                    catch (Exception exx)
                                    {
                                        LogException(exx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
                                    }
                                }
                                catch (DBException ex1)
                                {
                                    LogException(ex1, "_naploLyukLekerdezesLogic", "Hiba a lyuk lekérdező logikában");
                                    throw ex1;
                                }
                                catch (Exception ex1)
                                {
                                    LogException(ex1, "_naploLyukLekerdezesLogic", "");
                                }
                            }
                            catch (CommunicationException ex)
                            {
                                this.LogException(ex, "_naploLyukLekerdezesLogic", "Hiba a lyuk lekérdező logikában");
                                throw ex;
                            }
                            catch (DBException ex)
                            {
                                this.LogException(ex, "_naploLyukLekerdezesLogic", "Hiba a lyuk lekérdező logikában");
                                throw ex;
                            }
                            catch (Exception ex)
                            {
                                this.LogException(ex, "_naploLyukLekerdezesLogic", "Hiba a lyuk lekérdező logikában");
                            }

                            _repoNaplo.NaploFileLyukTorles(lyuk);

                        }
                    }
                }

                _dtNaploLyukLekerdezesLogic = DateTime.Now.AddSeconds(5);
            }
        }

		/// <summary>
		/// Every 5 seconds: reloads the newest structure when IsUjStruktura is set, then pushes it
		/// while its Id is higher than the device's StructureVersion, so structure Ids must grow. A
		/// failed send waits _structureErrorCounter * 20 seconds, capped at 300: 20, 40, 60 and so
		/// on up to 300 from the fifteenth failure. Only the first failure after a success sends a
		/// mail.
		/// </summary>
		private void _strukturaLogic()
		{
			if (_dtStrukturaLogic < DateTime.Now)
			{
				if (IsUjStruktura)
				{
					DeviceLogger.AddLog(Log.LogLevel.Debug, "Van új struktúra!");
					DBStruktura dbs = this._repoStruktura.StrukturaUtolsoLekerdezes(EszkozRekordId);
                    if (dbs != null && !_dictStruktura.ContainsKey(dbs.Id))
					{
						this._pd.DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Az új struktúra mentése a listába, Id: {0}", dbs.Id));
						this._utolsoStruktura = dbs;
						this._strukturaTarolas(this._utolsoStruktura);
					}
					else
						this._pd.DeviceLogger.AddLog(Log.LogLevel.Debug, "Az új struktúra már megtalálható a listában");
					
					this.IsUjStruktura = false;
				}


                if (this._utolsoStruktura != null && this._utolsoStruktura.Id > this._statusPacket.StructureVersion)
                {

                    if (this._dtStrukturaSend < DateTime.Now)
                    {
                        if (this._sendStructure(this._utolsoStruktura))
                        {
                            this._statusPacket.StructureVersion = this._utolsoStruktura.Id;
                            // The send time is set to now on success, so a newer structure can go
                            // out on the next due pass without waiting.
                            this._dtStrukturaSend = DateTime.Now;
                            this._structureErrorCounter = 0;
                            this._hibaItemList[LogType.HIBA_STRUKTURA].IsGenerated = false;
                        }
                        else
                        {
                            this._structureErrorCounter++;
                            int addTime = _structureErrorCounter * _structureSendInterval;
                            if (addTime > 300)
                                addTime = 300;
                            this._dtStrukturaSend = DateTime.Now.AddSeconds(addTime);
                            if (!this._hibaItemList[LogType.HIBA_STRUKTURA].IsGenerated)
                            {
                                try
                                {
                                    Program.SendHibaEmail(String.Format("Kullancs2 Struktúra hiba! EszközId: {0}; gyári szám:{1}, szoftververzió: {2}; HIBA: {3}",
                                                                        EszkozRekordId, _idPacket.GyariSzam, _idPacket.SoftwareString, String.Format("A(z) {0} eszköz hibával válaszolt a struktúra küldésre", DBDevice.Nev)));
                                }
                                catch (Exception ex)
                                {
                                    LogException(ex, "EndProcess", string.Format("Exception >> Hiba a {0} END Processzben", NAME));
                                }
                                this._hibaItemList[LogType.HIBA_STRUKTURA].IsGenerated = true;
                            }
                        }
                    }
                }
				_dtStrukturaLogic = DateTime.Now.AddSeconds(5);
			}
		}
		/// <summary>
		/// Loads a structure by Id and caches it; a null result is returned without caching, and
		/// callers treat it as a missing structure.
		/// </summary>
		private DBStruktura _strukturaLekerdezes(UInt32 id)
		{
            DBStruktura dbs = this._repoStruktura.StrukturaLekerdezes(id);
			_strukturaTarolas(dbs);
			return dbs;
		}
		/// <summary>
		/// The first stored object for an Id is kept. Its StructureCollection is built from copies
		/// of the device's current data and mode lists, then filled from the structure XML and
		/// sorted, which _adatRekordKibontasa relies on through SortedDataList.
		/// </summary>
		private void _strukturaTarolas(DBStruktura dbs)
		{
			if (dbs != null)
			{
				if (!_dictStruktura.ContainsKey(dbs.Id))
				{
					_dictStruktura.Add(dbs.Id, dbs);
					dbs.StructureCollection = new StructureCollection(DBDevice.DataList.Copy(), DBDevice.ModeList.Copy());
					dbs.StructureCollection.LoadFromXml(dbs.Xml);

					dbs.StructureCollection.SortStructureDataList();

				}
			}
		}
		/// <summary>
		/// Sends the server's UTC time once an hour; the first send happens on the first pass.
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
		/// Pings on an interval of ConfigSettings.PingLogicTimeout minutes.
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
		/// Every 10 seconds, stores the milliseconds since this MainProcess pass began. The value
		/// is cast to UInt16, so 65600 ms shows as 64.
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
        /// Counts unread slots from the next read slot to the write index around the ring. Example
        /// with MaxNaploIndex 1000, next slot 990 and write index 5: 5 + (1000 - 990) = 15; equal
        /// indexes give 0.
        /// </summary>
        private void _setSzinkronizalatlanNaplokSzama()
        {
            UInt16 ri = _lastReadIndexPlus();
            if (_statusPacket.WriteIndex > ri)
                _ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex - ri);
            else if (_statusPacket.WriteIndex < ri)
                _ap.SzinkronizalatlanNaplokSzama = (ushort)(_statusPacket.WriteIndex + (_idExtendedPacket.MaxNaploIndex - ri));
            else
                _ap.SzinkronizalatlanNaplokSzama = 0;
            _ap.ReadIndex = ri;
            _ap.WriteIndex = _statusPacket.WriteIndex;
        }		

        /// <summary>
        /// Asks for the log file in one slot; the slot goes out as two bytes in BitConverter's
        /// machine byte order and the reply is parsed into the returned object.
        /// </summary>
        LogReadResponse _getLogFile(UInt16 readIndex)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Naplo logfile lekérdezése. readIndex: {0}", readIndex));
            LogReadResponse lrr = new LogReadResponse();
            BasePacketWithData pwd = new BasePacketWithData(lrr);
            this.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), pwd, Timeout, null);
            return lrr;
        }

        /// <summary>
        /// Same request as _getLogFile, parsed into the layout that carries a file index.
        /// </summary>
        LogReadResponseWithFileId _getLogFileWithFileId(UInt16 readIndex)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Naplo logfile lekérdezése. readIndex: {0}", readIndex));
            LogReadResponseWithFileId lrr = new LogReadResponseWithFileId();
            BasePacketWithData pwd = new BasePacketWithData(lrr);
            this.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(readIndex)), pwd, Timeout, null);
            return lrr;

        }

        /// <summary>
        /// Asks for a file from the backup by its file index, sent as four bytes; the reply is
        /// parsed as a file with file index.
        /// </summary>
        LogFileWithFileId _getLogFileFromSD(UInt32 fileSorszam)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Naplo logfile lekérdezése SD kártyáról. fileSorszam: {0}", fileSorszam));
            LogFileWithFileId lrr = new LogFileWithFileId();
            BasePacketWithData pwd = new BasePacketWithData(lrr);
            this.CallCommand(new BasePacketWithDataArray(Command.GET_NAPLO_BACKUP, BitConverter.GetBytes(fileSorszam)), pwd, Timeout, null);
            return lrr;
        }
        bool _getSettings(AParameters settingsPacket)
        {
			DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese."));

            BasePacket bp = new BasePacket(Command.GET_SETTINGS_ALL);
            var packetWithData = new BasePacketWithData(settingsPacket);
            return CallCommand(bp, packetWithData, this.Timeout, null);
        }
        /// <summary>
        /// Sends the settings under SET_SETTINGS_ALL to this device's address; the reply carries no
        /// data.
        /// </summary>
        public bool _setSettings(AParameters settings, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz beállítások kuldese.");
            BasePacketWithData bpwd = new BasePacketWithData(settings);
            bpwd.Address = this.DeviceAddress;
            bpwd.Command = Command.SET_SETTINGS_ALL;
            BasePacket bp = new BasePacket();
            
            return CallCommand(bpwd, bp, this.Timeout, parancs);
        }

        /// <summary>
        /// Sends a structure in steps: START_STRUCTURE, then up to five parameter tables depending
        /// on StructureParameterCount (a count of 3 sends types, offsets and dividers), then the
        /// structure entries in batches, and finally the version. Each table and batch is checked
        /// through reply byte 0, and a 0 there stops with false; the START_STRUCTURE reply is not
        /// checked.
        /// </summary>
        public bool _sendStructure(DBStruktura struktura, DBParancs parancs = null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúra küldés Start parancs.");
            BasePacket bp = new BasePacket(Command.START_STRUCTURE);
            BasePacket rp = new BasePacket();
            this.CallCommand(bp, rp, this.Timeout, parancs);

            if(_idExtendedPacket.StructureParameterCount > 0)
            {
                DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúra paraméter tipusok küldése.");
                Byte[] stParamTypes = struktura.StructureCollection.ToStructureParameterTypeBytes();
                // Each table goes out prefixed by its table number, 0 to 4, so one command carries
                // all five kinds.
                Byte[] bp1 = new Byte[stParamTypes.Length + 1];
                if(bp1.Length > 0)
                    bp1[0] = 0; //STRUKTURA PARAMETER TIPUS
                Buffer.BlockCopy(stParamTypes, 0, bp1, 1, stParamTypes.Length);
                BasePacketWithDataArray bp2 = new BasePacketWithDataArray(Command.SET_STRUCTURE_PARAMETER, bp1);
                BasePacketWithDataArray rp2 = new BasePacketWithDataArray();
                this.CallCommand(bp2, rp2, this.Timeout, parancs);
                
                if(rp2.Adatok[0] == 0)
                {
                    DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúra paraméter tipusok küldésére."));
                    return false;
                }
            }

            if (_idExtendedPacket.StructureParameterCount > 1)
            {
                DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúra paraméter offsetek küldése.");
                Byte[] stParamOffsets = struktura.StructureCollection.ToStructureParameterOffsetBytes();
                Byte[] bp1 = new Byte[stParamOffsets.Length + 1];
                if (bp1.Length > 0)
                    bp1[0] = 1; //STRUKTURA PARAMETER TIPUS
                Buffer.BlockCopy(stParamOffsets, 0, bp1, 1, stParamOffsets.Length);
                BasePacketWithDataArray bp2 = new BasePacketWithDataArray(Command.SET_STRUCTURE_PARAMETER, bp1);
                BasePacketWithDataArray rp2 = new BasePacketWithDataArray();
                this.CallCommand(bp2, rp2, this.Timeout, parancs);

                if (rp2.Adatok[0] == 0)
                {
                    DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúra paraméter offsetek küldésére."));
                    return false;
                }
            }

            if(_idExtendedPacket.StructureParameterCount > 2)
            {
                DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúra paraméter osztók küldése.");
                Byte[] stParamDividers = struktura.StructureCollection.ToStructureParameterDividerBytes();
                Byte[] bp1 = new Byte[stParamDividers.Length + 1];
                if (bp1.Length > 0)
                    bp1[0] = 2; //STRUKTURA PARAMETER TIPUS
                Buffer.BlockCopy(stParamDividers, 0, bp1, 1, stParamDividers.Length);
                BasePacketWithDataArray bp2 = new BasePacketWithDataArray(Command.SET_STRUCTURE_PARAMETER, bp1);
                BasePacketWithDataArray rp2 = new BasePacketWithDataArray();
                this.CallCommand(bp2, rp2, this.Timeout, parancs);

                if (rp2.Adatok[0] == 0)
                {
                    DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúra paraméter osztók küldésére."));
                    return false;
                }
            }

            if(_idExtendedPacket.StructureParameterCount > 3)
            {
                DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúra paraméter tipus méretek küldése.");
                Byte[] stParamTypeLengths = struktura.StructureCollection.ToStructureParameterTypeLengthBytes();
                Byte[] bp1 = new Byte[stParamTypeLengths.Length + 1];
                if(bp1.Length > 0)
                    bp1[0] = 3; //STRUKTURA PARAMETER TIPUS
                Buffer.BlockCopy(stParamTypeLengths, 0, bp1, 1, stParamTypeLengths.Length);
                BasePacketWithDataArray bp2 = new BasePacketWithDataArray(Command.SET_STRUCTURE_PARAMETER, bp1);
                BasePacketWithDataArray rp2 = new BasePacketWithDataArray();
                this.CallCommand(bp2, rp2, this.Timeout, parancs);

                if (rp2.Adatok[0] == 0)
                {
                    DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúra paraméter tipus méretek küldésére."));
                    return false;
                }
            }

            if(_idExtendedPacket.StructureParameterCount > 4)
            {
                DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúra paraméter adat eltolások küldése.");
                Byte[] stParamDataOffsets = struktura.StructureCollection.ToStructureParameterDataOffsetBytes();
                Byte[] bp1 = new Byte[stParamDataOffsets.Length + 1];
                if(bp1.Length > 0)
                    bp1[0] = 4; //STRUKTURA PARAMETER TIPUS
                Buffer.BlockCopy(stParamDataOffsets, 0, bp1, 1, stParamDataOffsets.Length);
                BasePacketWithDataArray bp2 = new BasePacketWithDataArray(Command.SET_STRUCTURE_PARAMETER, bp1);
                BasePacketWithDataArray rp2 = new BasePacketWithDataArray();
                this.CallCommand(bp2, rp2, this.Timeout, parancs);

                if (rp2.Adatok[0] == 0)
                {
                    DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúra paraméter adat eltolások küldésére."));
                    return false;
                }
            }

            DeviceLogger.AddLog(Log.LogLevel.Debug, "Eszköz struktúrák küldése.");
            // Entries are grouped into packets of the size the collection allows, each with the
            // index of its first entry. Example with 7 entries and 3 per packet: start 0 with
            // entries 0 to 2, start 3 with 3 to 5, start 6 with entry 6. A size of 0 sends no
            // entries, but the version still follows.
            byte structureCountInOnePacket = struktura.StructureCollection.GetStructureCountInOnePacket();
            if(structureCountInOnePacket > 0)
            {
                byte counter = 0;
                PacketStructure ps = new PacketStructure();
                ps.StartIndex = 0;
                int i = 0;
                for(i = 0; i< struktura.StructureCollection.StructureList.Count; i++)
                {
                    if(counter < structureCountInOnePacket)
                    {
                        ps.ListStructure.Add(struktura.StructureCollection.StructureList[i]);
                        counter++;
                    }
                    else
                    {
                        BasePacketWithData bpwd = new BasePacketWithData(Command.SET_STRUCTURE, ps);
                        BasePacketWithDataArray rpwda = new BasePacketWithDataArray();
                        this.CallCommand(bpwd, rpwda, this.Timeout, parancs);

                        if(rpwda.Adatok[0] == 0)
                        {
                            DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúrák küldésére."));
                            return false;
                        }
                        ps = new PacketStructure();
                        ps.StartIndex = (Byte)i;
                        ps.ListStructure.Add(struktura.StructureCollection.StructureList[i]);
                        counter = 1;
                    }
                }
                if (ps.ListStructure.Count > 0)
                {
                    BasePacketWithData bpwd = new BasePacketWithData(Command.SET_STRUCTURE, ps);
                    BasePacketWithDataArray rpwda = new BasePacketWithDataArray();
                    this.CallCommand(bpwd, rpwda, this.Timeout, parancs);

                    if (rpwda.Adatok[0] == 0)
                    {
                        DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúrák küldésére."));
                        return false;
                    }
                }
            }

            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz struktúra verzió küldése. Verzió: {0}", struktura.Id));
            // The version is sent last, so the device takes over the new Id only after all tables
            // and entries were accepted.
            BasePacketWithDataArray bp3 = new BasePacketWithDataArray(Command.SET_STRUCTURE_VERSION, BitConverter.GetBytes(struktura.Id));
            PacketStructureVersionResponse psv = new PacketStructureVersionResponse();
            BasePacketWithData bpwd1 = new BasePacketWithData(psv);
            this.CallCommand(bp3, bpwd1, this.Timeout, parancs);

            if(psv.Success == 0)
            {
                DeviceLogger.AddLog(Log.LogLevel.Error, string.Format("Eszköz hibával válaszolt a struktúra verzió küldésére."));
                return false;
            }
            
            return true;


        }
        /// <summary>
        /// Tells the device its settings version: a leading 0 byte followed by the two version
        /// bytes in BitConverter order.
        /// </summary>
        private void _setSettingsVersion(UInt16 verzio)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
			Byte[] sendData = new Byte[3];
			sendData[0] = 0x00;
            Byte[] verzioBytes = BitConverter.GetBytes(verzio);
            sendData[1] = verzioBytes[0];
			sendData[2] = verzioBytes[1];

			BasePacketWithDataArray bp = new BasePacketWithDataArray(Command.SET_SETTING, sendData);
			this.CallCommand(bp, new BasePacket(), this.Timeout, null);
            
        }
        private void _sendDateTime(DBParancs parancs = null)
        {
            DeviceLogger.AddLog(Log.LogLevel.Debug, "Ora pontosito.");
            PacketOraPontositoSzerver opu = new PacketOraPontositoSzerver(DateTime.UtcNow);
            BasePacketWithData pwd = new BasePacketWithData(Command.SET_DATETIME, base.DeviceAddress, opu);
            this.CallCommand(pwd, new BasePacket(), this.Timeout, parancs);

        }

        bool _getID(IDPacket idPacket)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszköz azonositó lekérdezése."));
            BasePacketWithData bpwd = new BasePacketWithData(idPacket);
            return CallCommand(new BasePacket(Command.ID), bpwd, this.Timeout, null);
         }
        /// <summary>
        /// Same ID command with a one-byte argument; the reply is parsed into the extended layout,
        /// which contains the plain ID packet.
        /// </summary>
        bool _getIDExtended(IDExtendedPacket idExtendedPacket)
        {
            DeviceLogger.AddLog(Log.LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése."));
            BasePacketWithData bpwd = new BasePacketWithData(idExtendedPacket);
            return CallCommand(new BasePacketWithDataArray(Command.ID, new Byte[] {0x45}), bpwd, this.Timeout, null);
        }
		bool _getStatus(StatusPacket statusPacket)
		{
            BasePacketWithData bpwd = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacket(Command.STATUS), bpwd, this.Timeout, null);
		}
        /// <summary>
        /// Same STATUS command with the one-byte argument used for the extended ID; the reply
        /// contains the plain status and the full status structure.
        /// </summary>
        bool _getStatusExtended(StatusExtendedPacket statusPacket)
        {
            BasePacketWithData bpwd = new BasePacketWithData(statusPacket);
            return CallCommand(new BasePacketWithDataArray(Command.STATUS, new Byte[] { 0x45 }), bpwd, this.Timeout, null);
        }
        void _reset(DBParancs parancs)
        {

            // The reset packet carries the command record id.
            BasePacketWithData bpwd = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
            BasePacket bp = new BasePacket();
            CallCommand(bpwd, bp, this.Timeout, parancs);
        }
        /// <summary>
        /// The record number goes to the device with the command id; the timeout gets 15 extra
        /// seconds for this command.
        /// </summary>
        bool _gyariAllapot(UInt32 rekordSorszam, DBParancs parancs)
        {
            PacketGyariAllapot gyariAllapot = new PacketGyariAllapot(parancs.Id, rekordSorszam);
            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. RecrodId: {0}", gyariAllapot.RecordId));
            BasePacket bp = new BasePacket();
            return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gyariAllapot), bp, this.Timeout + 15000, parancs);
        }

		bool _gyariAllapot(UInt32 fileSorszam, UInt32 rekordSorszam, DBParancs parancs)
		{
			PacketGyariAllapotWithFileId gyariAllapot = new PacketGyariAllapotWithFileId(parancs.Id, rekordSorszam, fileSorszam);
			DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, rekord Sorszám: {1}, file sorszám: {2}",
				gyariAllapot.RecordId, gyariAllapot.RecordIndex, gyariAllapot.FileIndex));
			BasePacket bp = new BasePacket();
			return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gyariAllapot), bp, this.Timeout + 15000, parancs);
		}
        /// <summary>
        /// Sends the record number to continue from; the timeout gets 12 extra seconds.
        /// </summary>
        void _inic(UInt32 rekordSorszam, DBParancs parancs = null)
        {
            PacketInic inic = new PacketInic(rekordSorszam);
            DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Inicializálás parancs. RekordId: {0}", rekordSorszam));
            BasePacketWithData bpwd = new BasePacketWithData(Command.INICIALIZALAS, this.DeviceAddress, inic);
            this.CallCommand(bpwd, new BasePacket(), this.Timeout + 12000, parancs);

        }

        void _inic(UInt32 fileSorszam, UInt32 rekordSorszam, DBParancs parancs = null)
		{
			PacketInicWithFileId inic = new PacketInicWithFileId(fileSorszam, rekordSorszam);
			DeviceLogger.AddLog(Log.LogLevel.Debug, string.Format("Inicializálás parancs. Rekord sorszám: {0}, File sorszám: {1}", rekordSorszam, fileSorszam));
			BasePacketWithData bpwd = new BasePacketWithData(Command.INICIALIZALAS, this.DeviceAddress, inic);
			this.CallCommand(bpwd, new BasePacket(), this.Timeout + 12000, parancs);

		}

		/// <summary>
		/// PING with one data byte; the reply buffer is sized for one byte.
		/// </summary>
		bool _ping()
		{
			BasePacketWithDataArray bp = new BasePacketWithDataArray(Command.PING, new Byte[] { 0xAF });
			BasePacketWithDataArray rp = new BasePacketWithDataArray();
			rp.Adatok = new Byte[1];
			return CallCommand(bp, rp, this.Timeout, null);
		}
		void _off(DBParancs parancs = null)
		{
		    OffPacket offPacket = new OffPacket();
		    BasePacketWithData bpwd = new BasePacketWithData(Command.OFF, DeviceAddress, offPacket);
            this.CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
		}
		void _sleep(DBParancs parancs = null)
		{
		    PacketSleep sleepPacket = new PacketSleep();
		    BasePacketWithData bpwd = new BasePacketWithData(Command.SLEEP, DeviceAddress, sleepPacket);
            this.CallCommand(bpwd, new BasePacket(), this.Timeout, parancs);
		}
		#endregion 

        /// <summary>
        /// Software version from which the device uses the extended status, log files with file
        /// indexes, backup gap recovery and the file-index variants of factory reset and
        /// initialisation.
        /// </summary>
        public const int NAPLO_FILE_HEADER_VALTOZAS_SZOFTVER_VERZIO = 11;

        
	}
}
