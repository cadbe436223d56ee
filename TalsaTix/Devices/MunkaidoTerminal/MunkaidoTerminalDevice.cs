/*
 * Drives one terminal: StartProcess reads its identity and status, registers the connection, runs
 * any pending firmware command first and loads stored status and settings. MainProcess then runs a
 * fixed sequence of steps, most gated by their own next-run DateTime field. Those steps execute
 * queued database commands, reconcile settings and card, card-group and index table versions, read
 * one log file per cycle into the database, resync the clock and refresh display data.
 * _statusExtendedPacket holds the terminal's last reported versions and write index, and is
 * updated locally after successful sends. EndProcess records the disconnect and persists counters,
 * status and XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.Xml;
using Babilon.Szerver;
namespace TalsaTix.Devices.MunkaidoTerminal
{
	/// <summary>
	/// Drives one terminal: reads its logs into the database, runs queued commands and keeps its
	/// tables, settings, clock and movement-reason menus in sync.
	/// </summary>
	public class MunkaidoTerminalDevice : Device, IDevice
	{
		/// <summary>
		/// Number of firmware bytes sent in each flash write. FlashAddress advances by this amount
		/// after every accepted block, and the value is also written into the progress file.
		/// </summary>
		private static int PACKETSIZE = 192;

		/// <summary>
		/// Folder searched by GetFirmware, under Program.ProgramPath.
		/// </summary>
		private static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");

		/// <summary>
		/// Main log table for this device, named in the constructor from the device record id.
		/// _createRekordSqlWithFileId writes full status events here.
		/// </summary>
		private string _naploTablaNev;

		/// <summary>
		/// Second log table for this device. Card events, unknown-card events and raw payload
		/// events are inserted here.
		/// </summary>
		private string _naploTablaNevSpec;

		/// <summary>
		/// Next file index expected in the database. It starts one past the stored last file index
		/// and is set equal to the read position after each stored file. Factory reset and
		/// initialisation send it to the terminal.
		/// </summary>
		private uint _adatbazisFileSorszam;

		/// <summary>
		/// Next log file index to request from the terminal. Reading goes on while it is below the
		/// terminal's WriteFileIndex.
		/// </summary>
		private uint _olvasasiFileSorszam;

		/// <summary>
		/// Settings version stored in the database for this device. A different ParamsVersion in
		/// the terminal's status triggers a push of the stored settings.
		/// </summary>
		private ushort _beallitasVerzio;

		/// <summary>
		/// Error items for this device. StartProcess copies IsGenerated flags into it from the
		/// stored record, and EndProcess saves it back with the XML.
		/// </summary>
		private HibaItemList _hibaItemList;

		/// <summary>
		/// Next time the display refresh may run. This and the other _dt...Logic fields are set to
		/// DateTime.Now in the constructor, so each timed step runs on the first MainProcess cycle
		/// and then reschedules itself.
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
		/// Next time the status bytes of _ap are written to the database.
		/// </summary>
		private DateTime _dtEszkozAllapotFrissitesAdatbazisbaLogic;

		/// <summary>
		/// Filled once in StartProcess. It supplies the embedded ID packet, the record id of the
		/// last command the terminal ran, and MaxNaploIndex, which is used for the log skip and the
		/// display.
		/// </summary>
		private IDExtendedPacket _idExtendedPacket;

		/// <summary>
		/// Serial number, hardware and software data of the terminal. StartProcess replaces the
		/// constructor's empty packet with the one inside _idExtendedPacket.
		/// </summary>
		private IDPacketNew _idPacket;

		/// <summary>
		/// Last status read from the terminal. Its table versions, ParamsVersion and WriteFileIndex
		/// are also changed locally after successful sends and log reads, until the next status
		/// poll overwrites them.
		/// </summary>
		private StatusExtendedPacket _statusExtendedPacket;

		/// <summary>
		/// Terminal settings loaded from the database. They are pushed on a version mismatch and
		/// overwritten from the terminal when it reports 65534. The relay command reads RELE_IDO
		/// from them.
		/// </summary>
		private MunkaidoTerminalParameters _settingsPacket;

		/// <summary>
		/// Server-side settings for this device: the status poll period, the log time source, and
		/// the menu texts and movement-reason ids that _sendDatas sends.
		/// </summary>
		private ParametersPC _settingsPacketPC;

		/// <summary>
		/// Display record for this device. Each change increments Verzio before
		/// AddDeviceInformation is called with _dbpwd.
		/// </summary>
		public DeviceInformation _deviceInformation;

		/// <summary>
		/// Connection record, created and registered in StartProcess and closed in EndProcess. It
		/// stays null until StartProcess gets that far.
		/// </summary>
		private DBCsatlakozas _dbCsatlakozas;

		/// <summary>
		/// Status shown on the display and stored as bytes in the database. It starts from the
		/// stored copy and is refreshed from live status.
		/// </summary>
		public MunkaidoTerminalAllapotPacket _ap;

		/// <summary>
		/// Status poll period in milliseconds, copied from the PC settings.
		/// </summary>
		private uint _statuszLekerdezesPeriodusIdo;

		/// <summary>
		/// Commands waiting for this device. The list is refetched when IsUjParancs is set and
		/// emptied after each pass of _parancsElvegzoLogic.
		/// </summary>
		private List<DBParancs> _listCommands;

		private DateTime _dtStatusLogic;

		/// <summary>
		/// Copied into every log file header before parsing. It is true when the PC setting
		/// NaploIdoForras is non-zero.
		/// </summary>
		private bool _isNaploIdoSzerver;

		private MunkaidoTerminalNaploRepository _repoMunkaidoTerminalNaplo;

		/// <summary>
		/// Writes the firmware file for version verzio into the terminal's flash. It returns true
		/// only after all blocks were accepted and the final BOOT_LOADER command was sent. The
		/// steps run in this order: version check, file load, header strip, address sync, flash
		/// clear, block writes with progress, and progress file cleanup. Every early exit returns
		/// false. Exceptions are logged and rethrown, and the finally block resets the progress
		/// shown.
		/// </summary>
		private bool BootLoader(byte verzio)
		{
			bool result;
			try
			{
				result = false;
				// An equal version skips the update and returns false, so the caller treats it
				// like a failed update.
				if (this._idPacket.SzoftverVerzio == verzio)
				{
					base.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).",
						new object[]
						{
							this._idPacket.SzoftverVerzio,
							verzio,
						});
					return result;
				}
				base.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!",
					new object[]
					{
						this._idPacket.SzoftverVerzio,
						verzio,
					});

				byte[] firmwareData = this.GetFirmwareData(verzio);
				if (firmwareData == null)
				{
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
					return result;
				}
				// The first bytes of the file are compared with the "HEXENC" marker bytes to
				// decide whether a header is present.
				byte[] bytesFromString = Packets.GetBytesFromString("HEXENC");
				bool isHexEnc = true;
				for (int i = 0; i < bytesFromString.Length; i++)
				{
					if (firmwareData[i] != bytesFromString[i])
					{
						isHexEnc = false;
						break;
					}
				}
				if (isHexEnc)
				{
					// A file that starts with the "HEXENC" marker carries a 16-byte header, which
					// is cut off here so that flashing starts at the first payload byte. Files
					// without the marker are flashed whole.
					byte[] hexEncData = new byte[firmwareData.Length - 16];
					Buffer.BlockCopy(firmwareData, 16, hexEncData, 0, hexEncData.Length);
					firmwareData = hexEncData;
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
				}
				// Address sync is tried up to 5 times. If none succeeds, the method returns false
				// before the flash is cleared.
				int startCounter = 0;
				bool syncLogic = false;
				while (startCounter < 5)
				{
					if (this._pd._AddrSyncLogic(this.DeviceAddress, (ushort)base.DBDevice.EszkozTipus.Id, this.DBDevice.GyariSzam))
					{
						syncLogic = true;
						break;
					}
					startCounter++;
				}
				if (!syncLogic)
				{
					return false;
				}
				bool folytatas = false;
				if (!folytatas)
				{
					BasePacket request = new BasePacket(Command.FLASH_TORLES);
					BasePacketWithDataArray response = new BasePacketWithDataArray();
					// The clear command must succeed before any flash write. A missing reply or a
					// first data byte of 0 stops the update.
					if (!base.CallCommand(request, response, this.Timeout, null))
					{
						this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
						return result;
					}
					if (response.Adatok[0] == 0)
					{
						this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
						return result;
					}
				}
				// One request and one response object are reused for every block.
				// memoryStream.Read fills packet.Data in place, so the request carries the current
				// block. FlashAddress starts at 0.
				FlashWriteRequestPacket packet = new FlashWriteRequestPacket(0u, new byte[MunkaidoTerminalDevice.PACKETSIZE]);
				BasePacketWithData writeRequest = new BasePacketWithData(packet);
				writeRequest.Command = Command.FLASH_IRAS;
				FlashWriteResponsePacket responsePacket = new FlashWriteResponsePacket();
				BasePacketWithData writeResponse = new BasePacketWithData(responsePacket);
				int retryCount = 0;
				using (MemoryStream memoryStream = new MemoryStream(firmwareData))
				{
					// The first block is read before the loop. count drops to 0 once the stream is
					// exhausted, which ends the loop.
					int count = memoryStream.Read(packet.Data, 0, MunkaidoTerminalDevice.PACKETSIZE);
					int packetCount = 1;
					while (count > 0)
					{
						if (folytatas)
						{
							break;
						}
						if (count <= 0)
						{
							break;
						}
						// Each block waits up to 10000 ms for a reply. A write with no reply
						// aborts the update at once, while a negative reply is retried below.
						if (!base.CallCommand(writeRequest, writeResponse, 10000, null))
						{
							this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", new object[]
							{
								writeRequest.PacketID,
								packet.FlashAddress
							});
							return result;
						}
						if (!responsePacket.IsSuccess)
						{
							this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", new object[]
							{
								writeRequest.PacketID,
								packet.FlashAddress,
								responsePacket.IsSuccess
							});

							// Up to 5 consecutive failed writes are retried. The counter resets
							// after each success, and on the sixth failure in a row the update is
							// abandoned.
							retryCount++;
							if (retryCount > 5)
							{
								this.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
								return result;
							}
						}
						else
						{
							this.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", new object[]
							{
								writeRequest.PacketID,
								packet.FlashAddress,
								packetCount
							});
							retryCount = 0;

							// The flash address and the stream advance only after a successful
							// write. A failed write resends the same data to the same address.
							packet.FlashAddress += (uint)MunkaidoTerminalDevice.PACKETSIZE;
							count = memoryStream.Read(packet.Data, 0, MunkaidoTerminalDevice.PACKETSIZE);
							// Percent done is derived from packets sent times packet size over the
							// firmware length. Example: packet 10 of a 19200-byte image gives 10 *
							// 192 / 19200 * 100 = 10. It is kept as a byte, so it assumes the
							// result stays below 256.
							byte allapot = (byte)((double)(packetCount++) * (double)MunkaidoTerminalDevice.PACKETSIZE / (double)firmwareData.Length * 100.0);
							this.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", new object[]
							{
								allapot,
							});

							try
							{
								// The progress file holds three lines: the version, the packet
								// size and the next packet number. It is named after the serial
								// number. A failure to write it is only logged, so the download
								// goes on.
								File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", this._idPacket.GyariSzam)), new string[]
								{
									verzio.ToString(),
									MunkaidoTerminalDevice.PACKETSIZE.ToString(),
									packetCount.ToString(),
								});
							}
							catch (Exception ex)
							{
								this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
							}

							// After each accepted block the display gets the new percentage, and
							// Verzio is increased so the form takes the change.
							this._deviceInformation.DBDevice.FirmwareDownloadingProgress = allapot;
							this._deviceInformation.Verzio += 1u;
							this._form.AddDeviceInformation(this._dbpwd);
						}

						bool isHexEncFile = false;
						// The firmware file is looked up again after every packet. If it is no
						// longer found, the download is aborted and the progress file is removed.
						if (this.GetFirmware(verzio, out FileInfo fileInfo, out isHexEncFile) < 0)
						{
							this._deviceInformation.Verzio += 1u;
							this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
							this._form.AddDeviceInformation(this._dbpwd);
							if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", this._idPacket.GyariSzam))))
							{
								File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", this._idPacket.GyariSzam)));
							}
							return result;
						}
					}
				}
				// The progress file is removed before the final command is sent, so a finished
				// update leaves no progress record behind.
				if (File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", this._idPacket.GyariSzam))))
				{
					File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", this._idPacket.GyariSzam)));
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
				}
				// Verzio is bumped and progress is reset before the final command, so the display
				// shows the finished state.
				this._deviceInformation.Verzio += 1u;
				this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
				this._form.AddDeviceInformation(this._dbpwd);
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
				// This final command is sent without waiting for a reply, and success is reported
				// as soon as it has been sent.
				this._pd.Send(this._pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, this.DeviceAddress).ToBytes(), null);
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");

				result = true;
			}
			catch (Exception ex)
			{
				this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
				throw ex;
			}
			finally
			{
				// Whatever the outcome, progress is reset to 0 and the display is flagged for
				// refresh.
				this._isDeviceInformationChanged = true;
				this._deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
			}
			return result;
		}

		/// <summary>
		/// Encodes value as ASCII and searches with the byte-array overload.
		/// </summary>
		private static int IndexOf(byte[] data, string value)
		{
			return MunkaidoTerminalDevice.IndexOf(data, Encoding.ASCII.GetBytes(value));
		}

		private static int IndexOf(byte[] data, byte[] value)
		{
			// Returns the first index where value occurs in data, or -1 if it does not.
			for (int i = 0; i < data.Length; i = checked(i + 1))
			{
				int j = 0;
				// A match must fit before the end of data. Example: for data {1, 2, 3} and value
				// {2, 3}, at i = 0 the first byte differs, and at i = 1 both bytes match, so 1 is
				// returned.
				while (i + j < data.Length && data[i + j] == value[j])
				{
					j = checked(j + 1);
					if (j == value.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public byte[] GetAESKey()
		{
			return Encoding.ASCII.GetBytes("");
		}

		/// <summary>
		/// Returns two bytes, the sum first and the XOR second. For an empty array the loop does
		/// not run, and the seeds 194 and 179 come back unchanged.
		/// </summary>
		public byte[] GetCRCBytes(byte[] data)
		{
			// Checksum over the data: a byte sum seeded with 194 and a byte XOR seeded with 179.
			// Both wrap at 8 bits. Example: {1, 2} gives 197 and 176.
			byte osszeg = 194;
			byte xorOsszeg = 179;
			for (int i = 0; i < data.Length; i = checked(i + 1))
			{
				byte adat = data[i];
				osszeg += adat;
				xorOsszeg ^= adat;
			}
			return new byte[]
			{
                osszeg,
                xorOsszeg
			};
		}

		/// <summary>
		/// Looks in FIRMWAREDIRECTORY for the file of version verzio among this device type's plain
		/// and HEXENC files. On a match it sets fi, sets isHexEnc for a HEXENC file and returns the
		/// version as an int. A missing folder, no files or no match return -1 with fi null.
		/// BootLoader calls it after every block to check that the file is still there.
		/// </summary>
		private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
		{
			fi = null;
			isHexEnc = false;
			DirectoryInfo directoryInfo = new DirectoryInfo(MunkaidoTerminalDevice.FIRMWAREDIRECTORY);
			int result;
			if (!directoryInfo.Exists)
			{
				result = -1;
			}
			else
			{
				List<FileInfo> hexFirmwareFiles = Device.GetHexFirmwareFiles(directoryInfo, DBDevice.EszkozTipus.Id);
				List<FileInfo> hexencFirmwareFiles = Device.GetHexencFirmwareFiles(directoryInfo, DBDevice.EszkozTipus.Id);
				// When both lists are empty, there is no firmware for this device type.
				if (hexFirmwareFiles.Count == 0 && hexencFirmwareFiles.Count == 0)
				{
					result = -1;
				}
				else
				{
					// Plain files are searched before HEXENC files, so a plain file wins when both
					// carry the same version.
					foreach (FileInfo fileInfo in hexFirmwareFiles)
					{
						try
						{
							// GetFileVersion returns an int and verzio is a byte, so a file
							// numbered above 255 never matches. A file whose version lookup throws
							// is logged and skipped.
							if (this.GetFileVersion(fileInfo) == verzio)
							{
								fi = fileInfo;
								result = (int)verzio;
								return result;
							}
						}
						catch (Exception ex)
						{
							this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
						}
					}
					foreach (FileInfo fileInfo in hexencFirmwareFiles)
					{
						try
						{
							if (this.GetFileVersion(fileInfo) == verzio)
							{
								fi = fileInfo;
								isHexEnc = true;
								result = (int)verzio;
								return result;
							}
						}
						catch (Exception ex2)
						{
							this.LogException(ex2, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
						}
					}
					result = -1;
				}
			}
			return result;
		}

		private int GetFileVersion(FileInfo a)
		{
			// The version is the second dot-separated part of the file name. Example: "x.12.hex"
			// gives 12. Names with fewer than three parts, or a part that does not parse, give 0.
			string[] reszek = a.Name.Split(new char[]
			{
				'.'
			});
			int result;
			if (reszek.Length < 3)
			{
				result = 0;
			}
			else
			{
				int verzio = 0;
				int.TryParse(reszek[1], out verzio);
				result = verzio;
			}
			return result;
		}

		private int FirmwareComparison(FileInfo a, FileInfo b)
		{
			// Comparing b against a sorts the files by version, highest first.
			return this.GetFileVersion(b) - this.GetFileVersion(a);
		}

		/// <summary>
		/// Loads the whole firmware file for verzio into memory. When no existing file matches, it
		/// logs the version and the terminal's hardware string and returns null, which BootLoader
		/// treats as a failed update.
		/// </summary>
		public byte[] GetFirmwareData(byte verzio)
		{
			this.GetFirmware(verzio, out FileInfo fileInfo, out bool isHexEnc);

			if (fileInfo == null || !fileInfo.Exists)
			{
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", new object[]
				{
					verzio,
				});
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", new object[]
				{
					this._idPacket.HardverString,
				});
				return null;
			}
			this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Firmware file: {0}", new object[]
			{
				fileInfo.FullName
			});
			return File.ReadAllBytes(fileInfo.FullName);
		}

		/// <summary>
		/// Takes identity from the database record: address, serial number, record id, and
		/// per-device table names built from the id. MaxErrorCount 3 is the amount subtracted from
		/// a failed command's state. The packets created here stay empty until StartProcess fills
		/// or replaces them.
		/// </summary>
		public MunkaidoTerminalDevice(DBDevice device)
		{
			base.DBDevice = device;
			this._naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", this.DBDevice.Id);
			this._naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", this.DBDevice.Id);
			this._deviceAddress = this.DBDevice.Cim;
			this._gyariSzam = this.DBDevice.GyariSzam;
			this.EszkozRekordId = this.DBDevice.Id;
			this.MaxErrorCount = 3;
			this._dtDeviceInformationRefreshLogic = DateTime.Now;
			this._dtBootLoaderLogic = DateTime.Now;
			this._dtBeallitasLogic = DateTime.Now;
			this._dtBeallitasPCLogic = DateTime.Now;
			this._dtOraFrissitoLogic = DateTime.Now;
			this._dtPingLogic = DateTime.Now;
			this._dtCiklusIdoRefreshLogic = DateTime.Now;
			this._dtKartyaCsoportTablaLogic = DateTime.Now;
			this._dtKartyaTablaLogic = DateTime.Now;
			this._dtIndexTablaLogic = DateTime.Now;
			this._dtStatusLogic = DateTime.Now;

			this._dtEszkozAllapotFrissitesAdatbazisbaLogic = DateTime.Now;
			this._hibaItemList = new HibaItemList();
			this._idExtendedPacket = new IDExtendedPacket();
			this._idPacket = new IDPacketNew();
			this._statusExtendedPacket = new StatusExtendedPacket();
			
			// IsConnected starts true. The logic methods set it false to end the connection.
			base.IsConnected = true;
		}

		/// <summary>
		/// Runs once per connection before any MainProcess cycle. The ID must be read first,
		/// because its serial number replaces the stored one and a zero ends the connection.
		/// Pending firmware commands run before the status read and end the connection. The stored
		/// status is loaded before live status overlays it, and settings and PC settings are loaded
		/// before the menus are sent.
		/// </summary>
		public override void StartProcess()
		{
			this._repoMunkaidoTerminalNaplo = new MunkaidoTerminalNaploRepository(new RepositoryInfo(this._dm));
			// The extended ID reply fills _idExtendedPacket. Its embedded IDPacket then becomes
			// _idPacket, and its serial number becomes the device's.
			this._getIDExtended(this._idExtendedPacket);
			this._idPacket = this._idExtendedPacket.IDPacket;
			base.GyariSzam = this._idPacket.GyariSzam;
			// A terminal reporting serial number 0 is disconnected before anything is registered.
			if (this._idPacket.GyariSzam == 0u)
			{
				Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!", new object[0]));
				base.DeviceLogger.AddLog(string.Format("{0}", this._idPacket.GyariSzam), LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!", new object[0]));
				this._pd.Disconnect();
				return;
			}
			Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", new object[]
			{
				NAME,
				this.GyariSzam,
				this.DBDevice.Nev,
				this._idPacket.HardverString,
				this._idPacket.SzoftverString,
				this.DBDevice.Id
			}));
			// The device record in the database is updated with the data from the ID reply.
			this._repoEszkoz.EszkozAdatainakFrissitese(this.DBDevice, this._idPacket);
			// Only error types already in the local list take the stored IsGenerated flag. Other
			// stored types are skipped.
			foreach (HibaItem hibaItem in this.DBDevice.HibaItemList.DictHibaItem.Values)
			{
				if (this._hibaItemList.DictHibaItem.ContainsKey(hibaItem.Tipus))
				{
					this._hibaItemList[hibaItem.Tipus].IsGenerated = hibaItem.IsGenerated;
				}
			}
			// Display data starts at Verzio 2, and each later change increments it.
			this._deviceInformation = new DeviceInformation(this.DBDevice)
			{
				Verzio = 2u
			};
			// _dbpwd wraps _deviceInformation, and every later AddDeviceInformation call sends it
			// to the form.
			this._dbpwd = new DisplayBasePacketWithData(2, this.EszkozRekordId, this._deviceInformation);
			DBEszkozSeged dbeszkozSeged = this._repoNaplo.EszkozSegedLekerdezes(this.EszkozRekordId);
			// Reading starts at the file after the last one stored in the database, so a reconnect
			// does not reinsert files already saved.
			this._adatbazisFileSorszam = (uint)(dbeszkozSeged.FileSorszam + 1L);
			this._olvasasiFileSorszam = this._adatbazisFileSorszam;
			// The connection record stores the channel name as the IP and the server time, both as
			// DateTime and as MicroDateTime.
			this._dbCsatlakozas = new DBCsatlakozas
			{
				IP = this._pd.LowLevelLayer.Name,
				DTCsatlakozas = DateTimeServer.Instance.DTNow
			};
			this._dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTCsatlakozas);
			this._dbCsatlakozas.Eszkoz.Id = this.EszkozRekordId;
			this._repoCsatlakozas.CsatlakozasRegisztacio(this._dbCsatlakozas);
			this._deviceInformation.DBCsatlakozas = this._dbCsatlakozas;
			// This first read is used only to find a firmware command. The whole list is read
			// again after the status check below.
			this._listCommands = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);
			foreach (DBParancs dbparancs in this._listCommands)
			{
				base.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dbparancs.Kod.ToString("X2"), dbparancs.Id));
				// A pending firmware command is run before status and settings are read, and the
				// connection is closed afterwards whatever the result. On failure the command's
				// state is reduced as in the command logic, so it is not retried forever.
				if (dbparancs.Kod == Command.BOOT_LOADER)
				{
					// The first parameter byte is the firmware version to install.
					if (this.BootLoader(dbparancs.Parameterek[0]))
					{
						this._repoParancs.ParancsAllapot(dbparancs, (short)DBParancsAllapot.Elvegezve);
						base.IsConnected = false;
						return;
					}
					if ((short)dbparancs.Allapot < ConfigSettings.ParancsAllapotHatar)
					{
						this._repoParancs.ParancsAllapot(dbparancs, (short)((short)dbparancs.Allapot - this.MaxErrorCount));
						this._repoParancs.ParancsTorles(dbparancs);
					}
					else
					{
						this._repoParancs.ParancsAllapot(dbparancs, (short)((short)dbparancs.Allapot - this.MaxErrorCount));
					}
					// After a failed update, the method waits one second before ending the
					// connection.
					Thread.Sleep(1000);
					base.IsConnected = false;
					return;
				}
			}
			// The extended status supplies the versions, write index and ParamsVersion that the
			// MainProcess steps compare against.
			this._getStatusExtended(this._statusExtendedPacket);
			// Record id 0 and 0xFFFFFFFF are treated as "no command". Otherwise the command the
			// terminal reports as last run is marked done, if it is still below state 2.
			if (this._idExtendedPacket.ParancsTablaRekordId != 0u && this._idExtendedPacket.ParancsTablaRekordId != 4294967295u)
			{
				DBParancs dbparancs = this._repoParancs.ParancsLekerdezes(this._idExtendedPacket.ParancsTablaRekordId);
				if (dbparancs.Kod > 0u && (short)dbparancs.Allapot < (short)DBParancsAllapot.Elvegezve)
				{
					this._repoParancs.ParancsAllapot(dbparancs, (short)DBParancsAllapot.Elvegezve);
				}
			}
			// Read again after the state update above.
			this._listCommands = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);
			// _ap is first loaded from the hex text stored in the database and then refreshed from
			// the live status. Text that fails to parse is only logged, and the live status is
			// used on its own.
			this._ap = new MunkaidoTerminalAllapotPacket();
			string eszkozAllapotHexText = this._repoEszkoz.EszkozAllapotLekerdezes(this.EszkozRekordId);
			if (!string.IsNullOrEmpty(eszkozAllapotHexText))
			{
				try
				{
					this._ap.FromBytes(Packets.GetByteArrayFromHexText(eszkozAllapotHexText));
				}
				catch (Exception ex)
				{
					this.LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
				}
			}
			this._ap.RefreshFromStatusPacket(this._statusExtendedPacket);
			// The display status is stamped with server time, not local time.
			this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
			this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
			(this._ap.StatusBasePacket as MunkaidoTerminalDisplayStatusBasePacket).MaxFileSzam = this._idExtendedPacket.MaxNaploIndex;
			this._deviceInformation.AllapotPacket = this._ap;
			// Settings and their version come from the database. _beallitasLogic compares this
			// version with the terminal's ParamsVersion.
			this._settingsPacket = (this._repoBeallitasok.BeallitasokLekerdezes(this.DBDevice) as MunkaidoTerminalParameters);
			this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
			// Needs both _ap and the fresh status, so it comes after them.
			this._setSzinkronizalatlanNaplokSzama();
			this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
			// Sets the status poll period and the log time source from the PC settings before the
			// first cycle.
			this._calcSettingsPCVariables();
			// Movement-reason menus are sent on every connect. Later they are resent only by the
			// SEND_MOZGAS_JOGCIM command.
			this._sendMozgasJogcim();
			this._form.AddDeviceInformation(this._dbpwd);
		}

		/// <summary>
		/// Runs one polling cycle, with _tickcount marking its start for the cycle-time
		/// measurement. Steps not yet due return at once. Commands run before settings and status,
		/// and status runs before the table and log steps that compare against it. A
		/// CommunicationException ends the connection. Any other exception is logged and mailed,
		/// and the connection stays up for the next cycle.
		/// </summary>
		public override void MainProcess()
		{
			try
			{
				// Device and database messages from this cycle go to this device's log.
				this._pd.DeviceLogger = this.DeviceLogger;
				this._dm.DatabaseLogger = this.DeviceLogger;
				this._tickcount = Environment.TickCount;
				this._deviceInformationRefreshLogic();
				this._eszkozFrisstioLogic();
				this._parancsElvegzoLogic();
				this._beallitasLogic();
				this._beallitasPCLogic();
				this._statusLogic();
				this._kartyaCsoportTablaLogic();
				this._kartyaTablaLogic();
				this._indexTablaLogic();
				this._naploOlvasoLogicWithFileId();
				this._oraFrissitoLogic();
				this._ciklusIdoRefreshLogic();
				this._eszkozAllapotFrissitesAdatbazisbaLogic();
			}
			catch (CommunicationException ex)
			{
				this.LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
				// A communication failure waits 100 ms and then ends the connection.
				Thread.Sleep(100);
				base.IsConnected = false;
			}
			catch (Exception ex2)
			{
				this.LogException(ex2, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
				// A failure to send the mail is only logged, so it cannot hide the original error.
				try
				{
					Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[]
					{
						NAME,
						this.EszkozRekordId,
						this._idPacket.GyariSzam,
						this.DBDevice.Nev,
						this.DBDevice.Megjegyzes,
						this._idPacket.SzoftverString,
						this._pd.Csatorna.Nev,
						ex2.ToString()
					}));
				}
				catch (Exception ex3)
				{
					this.LogException(ex3, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
				}
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Records the disconnect time if StartProcess registered a connection, then writes the
		/// packet counters and restart count. Status, error items and XML are saved only after a
		/// finished StartProcess.
		/// </summary>
		public override void EndProcess()
		{
			if (this._dbCsatlakozas != null)
			{
				this._dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
				this._dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(this._dbCsatlakozas.DTLecsatlakozas);
				this._repoCsatlakozas.Lecsatlakozas(this._dbCsatlakozas);
			}
			if (base.DBDevice != null)
			{
				this._kuldottFogadottCsomagokSzamaFrissitoLogic();
				this._repoEszkoz.UpdateUjraindulasokSzama(this.EszkozRekordId, base.DBDevice.UjraindulasokSzama);
				// The status and the XML are saved only if StartProcess finished, because the
				// fields they use are set there.
				if (base.isStartProcessFinished)
				{
					if (this._ap != null)
					{
						this._repoEszkoz.EszkozAllapotFrissites(this.EszkozRekordId, this._ap.ToBytes());
					}
					// The local error list is attached to the record before it is serialised to
					// XML.
					DBDevice.HibaItemList = this._hibaItemList;
					XmlExtendedDocument xmlExtendedDocument = DBDevice.SaveToXml();
					this._repoEszkoz.EszkozXmlFrissites(this.EszkozRekordId, xmlExtendedDocument.OuterXml);
					this._deviceInformation.Verzio += 1u;
					this._form.AddDeviceInformation(this._dbpwd);
				}
			}
		}

		/// <summary>
		/// Clears the references to the packets and records built for this connection.
		/// </summary>
		public override void DisposeDevice()
		{
			this._statusExtendedPacket = null;
			this._idExtendedPacket = null;
			this._idPacket = null;
			this._deviceInformation = null;
			this._ap = null;
			this._dbCsatlakozas = null;
			this._dbpwd = null;
			this._settingsPacket = null;
		}

		/// <summary>
		/// Each packet received from the terminal adds one to FogadottCsomagok, and EndProcess
		/// writes the count to the database.
		/// </summary>
		public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
		{
			base.DBDevice.FogadottCsomagok += 1u;
		}

		/// <summary>
		/// Writes the sent and received packet counters to the database. EndProcess calls it.
		/// </summary>
		private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
		{
			this._repoEszkoz.KuldottCsomagokFrissites(this.EszkozRekordId, base.DBDevice.KuldottCsomagok);
			this._repoEszkoz.FogadottCsomagokFrissites(this.EszkozRekordId, base.DBDevice.FogadottCsomagok);
		}

		/// <summary>
		/// Pushes the display only when a step has set _isDeviceInformationChanged. Several changes
		/// within one interval produce a single push.
		/// </summary>
		private void _deviceInformationRefreshLogic()
		{
			if (this._dtDeviceInformationRefreshLogic < DateTime.Now)
			{
				if (this._isDeviceInformationChanged)
				{
					this._deviceInformation.Verzio += 1u;
					this._form.AddDeviceInformation(this._dbpwd);
					this._isDeviceInformationChanged = false;
				}
				// Display changes are pushed at most every 10 ms.
				this._dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10.0);
			}
		}

		/// <summary>
		/// Runs every pending command in list order and then empties the list. Commands that end
		/// the connection set IsConnected false, but later commands in the same pass still run.
		/// Each command is marked done on success. On any exception its state is lowered, the error
		/// is logged and the loop goes on with the next command.
		/// </summary>
		private void _parancsElvegzoLogic()
		{
			if (this.IsUjParancs)
			{
				this._listCommands = this._repoParancs.EszkozParancsLekerdezes(this.EszkozRekordId);
				this.IsUjParancs = false;
			}
			// A ping goes first when commands are pending. If it fails, the list is kept and the
			// commands are tried again next cycle.
			if (this._listCommands.Count > 0)
			{
				try
				{
					this._ping();
				}
				catch (Exception ex)
				{
					this.LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
					return;
				}
			}
			foreach (DBParancs dbparancs in this._listCommands)
			{
				try
				{
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", dbparancs.Kod.ToString("X2"), dbparancs.Id));
					// A false result from BootLoader is turned into an exception, so the failure
					// handling below lowers the command's state.
					if (dbparancs.Kod == Command.BOOT_LOADER)
					{
						if (!this.BootLoader(dbparancs.Parameterek[0]))
						{
							throw new Exception("Szoftverfrissítés sikertelen!");
						}
						base.IsConnected = false;
					}
					else if (dbparancs.Kod == Command.GYARI_ALLAPOT)
					{
						// Factory reset, reset and initialisation end the connection in finally,
						// whether the call succeeds or throws.
						try
						{
							// The terminal receives the next database file index with the command.
							this._gyariAllapot(this._adatbazisFileSorszam, dbparancs);
						}
						finally
						{
							base.IsConnected = false;
						}
					}
					else if (dbparancs.Kod == Command.RESET)
					{
						try
						{
							this._reset(dbparancs);
						}
						finally
						{
							base.IsConnected = false;
						}
					}
					else if (dbparancs.Kod == Command.INICIALIZALAS)
					{
						try
						{
							this._inic(this._adatbazisFileSorszam, dbparancs);
						}
						finally
						{
							base.IsConnected = false;
						}
					}
					else if (dbparancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA)
					{
						// The restart count is cleared in the database and on the display.
						this._repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(this.EszkozRekordId);
						this._deviceInformation.DBDevice.UjraindulasokSzama = 0u;
						this._isDeviceInformationChanged = true;
					}
					else if (dbparancs.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA)
					{
						// Sent and received packet counters are cleared in the database and on the
						// display.
						this._repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(this.EszkozRekordId);
						this._deviceInformation.DBDevice.KuldottCsomagok = 0u;
						this._deviceInformation.DBDevice.FogadottCsomagok = 0u;
						this._isDeviceInformationChanged = true;
					}
					else if (dbparancs.Kod == Command.SET_DATETIME)
					{
						this._sendDateTime(dbparancs);
					}
					else if (dbparancs.Kod == Command.SET_SETTINGS_ALL)
					{
						// The command's parameter bytes are parsed as terminal settings and stored
						// first, so the database version advances before the comparison below.
						MunkaidoTerminalParameters munkaidoTerminalParameters = new MunkaidoTerminalParameters();
						munkaidoTerminalParameters.FromBytes(dbparancs.Parameterek);
						this._repoBeallitasok.BeallitasokSetAll(this.EszkozRekordId, munkaidoTerminalParameters);
						this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
						// The settings are sent to the terminal only if its reported version
						// differs from the newly stored one.
						if (!(this._statusExtendedPacket.StatusPacket.ParamsVersion == (uint)this._beallitasVerzio))
						{
							this._setSettingsAll(munkaidoTerminalParameters, dbparancs);
						}
					}
					else if (dbparancs.Kod == Command.SEND_MOZGAS_JOGCIM)
					{
						// PC settings are reloaded so the menus use the latest texts and
						// movement-reason ids.
						this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
						this._sendMozgasJogcim();
					}
					else if (dbparancs.Kod == Command.RELE_BE)
					{
						// RELE_BE is mapped to this device type's command byte by
						// Command.GetCommand.
						byte command = Command.GetCommand(dbparancs.Kod, this.DBDevice.EszkozTipus.Id);
						BasePacketWithDataArray response = new BasePacketWithDataArray();
						response.Adatok = new byte[0];
						// The relay time is sent as 4 bytes in BitConverter order after a leading
						// byte of 5.
						uint value = uint.Parse(this._settingsPacket[MunkaidoTerminalParameterName.RELE_IDO].Value);
						// Example on a little-endian machine: RELE_IDO "1000" is 0x3E8, so the
						// payload is {5, 232, 3, 0, 0}.
						byte[] bytes = BitConverter.GetBytes(value);
						byte[] parancsAdat = new byte[]
						{
							5,
							bytes[0],
							bytes[1],
							bytes[2],
							bytes[3]
						};
						this.CallCommand(new BasePacketWithDataArray(command, parancsAdat), response, this.Timeout, dbparancs);
					}
					else if (dbparancs.Kod < 255u)
					{
						// Codes below 255 are sent as the command byte itself, with the stored
						// parameters unchanged.
						BasePacketWithDataArray response = new BasePacketWithDataArray();
						response.Adatok = new byte[0];
						this.CallCommand(new BasePacketWithDataArray((byte)dbparancs.Kod, dbparancs.Parameterek), response, this.Timeout, dbparancs);
					}
					else
					{
						// Codes of 255 and above are mapped to a device-specific byte before
						// sending.
						byte command = Command.GetCommand(dbparancs.Kod, this.DBDevice.EszkozTipus.Id);
						if (dbparancs.Kod == Command.RELE_BE)
						{
							BasePacketWithDataArray response = new BasePacketWithDataArray();
							response.Adatok = new byte[0];
							this.CallCommand(new BasePacketWithDataArray(command, new byte[]
							{
								5,
								byte.MaxValue,
								byte.MaxValue,
								byte.MaxValue,
								byte.MaxValue
							}), response, this.Timeout, dbparancs);
						}
						else if (dbparancs.Kod == Command.RELE_KI)
						{
							// RELE_KI sends the same five-byte layout with a zero time.
							BasePacketWithDataArray response = new BasePacketWithDataArray();
							response.Adatok = new byte[0];
							this.CallCommand(new BasePacketWithDataArray(command, new byte[]
							{
								5,
								0,
								0,
								0,
								0
							}), response, this.Timeout, dbparancs);
						}
						else
						{
							// Other mapped codes carry the stored parameters unchanged.
							BasePacketWithDataArray response = new BasePacketWithDataArray();
							response.Adatok = new byte[0];
							this.CallCommand(new BasePacketWithDataArray(command, dbparancs.Parameterek), response, this.Timeout, dbparancs);
						}
					}
					// A command counts as done (state 2) only if nothing threw. Any reply text is
					// stored as well.
					this._repoParancs.ParancsAllapot(dbparancs, (short)DBParancsAllapot.Elvegezve);
					if (!string.IsNullOrEmpty(dbparancs.Valasz))
					{
						this._repoParancs.ParancsValasz(dbparancs);
					}
				}
				catch (Exception ex2)
				{
					try
					{
						if ((short)dbparancs.Allapot < ConfigSettings.ParancsAllapotHatar)
						{
							// On failure the stored state drops by MaxErrorCount. Once the current
							// state is below ConfigSettings.ParancsAllapotHatar, the command is
							// also deleted so it is not fetched again.
							this._repoParancs.ParancsAllapot(dbparancs, (short)((short)dbparancs.Allapot - this.MaxErrorCount));
							this._repoParancs.ParancsTorles(dbparancs);
						}
						else
						{
							this._repoParancs.ParancsAllapot(dbparancs, (short)((short)dbparancs.Allapot - this.MaxErrorCount));
						}
					}
					catch (Exception ex3)
					{
						this.LogException(ex3, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
					}
					this.LogException(ex2, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
				}
			}
			// The list is emptied even when commands have failed. They run again only if they are
			// fetched from the database again.
			this._listCommands.Clear();
		}

		/// <summary>
		/// Reads every movement reason from the database and sends the two menu pages built from
		/// them and the PC settings.
		/// </summary>
		private void _sendMozgasJogcim()
		{
			MozgasJogcimRepository mozgasJogcimRepository = new MozgasJogcimRepository(new RepositoryInfo(this._dm));
			ObservableDictionary<short, DBMozgasJogcim> odMozgasJogcim = mozgasJogcimRepository.MozgasJogcimOsszesLekerdezes();
			this._sendDatas(odMozgasJogcim);
		}

		/// <summary>
		/// Every 5 seconds, reconciles the settings version with the terminal. IsUjBeallitas
		/// reloads the settings only when the stored version has changed.
		/// </summary>
		private void _beallitasLogic()
		{
			if (this._dtBeallitasLogic < DateTime.Now)
			{
				if (this.IsUjBeallitas)
				{
					ushort ujVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
					if (ujVerzio != this._beallitasVerzio)
					{
						this._beallitasVerzio = ujVerzio;
						this._settingsPacket = (this._repoBeallitasok.BeallitasokLekerdezes(this.DBDevice) as MunkaidoTerminalParameters);
					}
					this.IsUjBeallitas = false;
				}
				// ParamsVersion 65534 makes the server read the settings from the terminal and
				// store them, instead of pushing its own. Any other mismatch pushes the stored
				// settings to the terminal.
				if (this._statusExtendedPacket.StatusPacket.ParamsVersion == 65534u)
				{
					this._getSettingsAll();
				}
				else if (this._statusExtendedPacket.StatusPacket.ParamsVersion != (uint)this._beallitasVerzio)
				{
					this._setSettingsAll(this._settingsPacket, null);
				}
				this._dtBeallitasLogic = DateTime.Now.AddSeconds(5.0);
			}
		}

		/// <summary>
		/// Reads the terminal's settings into _settingsPacket and stores them in the database. It
		/// then sends the new database version to the terminal and records it locally, so the next
		/// check finds both sides equal.
		/// </summary>
		private void _getSettingsAll()
		{
			this._getSettings(this._settingsPacket);
			this._repoBeallitasok.BeallitasokSetAll(this.EszkozRekordId, this._settingsPacket);
			this._beallitasVerzio = this._repoBeallitasok.BeallitasokVerzioLekerdezes(this.EszkozRekordId);
			this._setSettingsVersion(this._beallitasVerzio);
			this._statusExtendedPacket.StatusPacket.ParamsVersion = this._beallitasVerzio;
		}

		/// <summary>
		/// Stamps p with the current database version, sends it and records that version as the
		/// terminal's, so the next _beallitasLogic check finds no mismatch. When parancs is given,
		/// it is passed on to CallCommand with the request.
		/// </summary>
		private void _setSettingsAll(MunkaidoTerminalParameters p, DBParancs parancs = null)
		{
			this._settingsPacket = p;
			this._settingsPacket.Verzio = this._beallitasVerzio;
			this._setSettings(this._settingsPacket, parancs);
			this._statusExtendedPacket.StatusPacket.ParamsVersion = this._beallitasVerzio;
		}

		/// <summary>
		/// When IsDBDeviceRefreshed is set, rereads this device's record. A removed record or a
		/// changed serial number ends the connection and leaves the flag set. Otherwise only the
		/// zone is taken over, and a null zone keeps the current one.
		/// </summary>
		private void _eszkozFrisstioLogic()
		{
			if (base.IsDBDeviceRefreshed)
			{
				DBDevice dbdevice = this._repoEszkoz.EszkozLekerdezes(this.EszkozRekordId);
				if (dbdevice == null)
				{
					LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", this.EszkozRekordId));
					base.IsConnected = false;
					return;
				}
				if (dbdevice.GyariSzam != this.DBDevice.GyariSzam)
				{
					LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", this.EszkozRekordId, dbdevice.GyariSzam));
					base.IsConnected = false;
					return;
				}
				DBZona dbzona = this._repoEszkoz.EszkozZonaLekerdezes(this.EszkozRekordId);
				if (dbzona != null)
				{
					this.DBDevice.Zona = dbzona;
				}
				base.IsDBDeviceRefreshed = false;
			}
		}

		/// <summary>
		/// Reads fresh status, then updates the unsynced count and the display packet from it.
		/// </summary>
		private void _statusLogic()
		{
			if (this._statuszLekerdezesPeriodusIdo > 0u && this._dtStatusLogic < DateTime.Now)
			{
				// The reply replaces the locally updated table versions, ParamsVersion and write
				// index with the terminal's own values.
				this._getStatusExtended(this._statusExtendedPacket);
				this._setSzinkronizalatlanNaplokSzama();
				this._refreshAllapotPacket();
				// The status period is in milliseconds. A period of 0 turns status polling off.
				this._dtStatusLogic = DateTime.Now.AddMilliseconds(unchecked((double)this._statuszLekerdezesPeriodusIdo));
			}
		}

		/// <summary>
		/// Reads the log file at _olvasasiFileSorszam and stores it. A good file is written with
		/// its events, and the read position moves on. A terminal error, a file flagged 2 or a
		/// malformed reply becomes a LogException: a placeholder row is stored, the position moves
		/// past it and a mail is sent. Database and communication errors are logged and rethrown to
		/// MainProcess.
		/// </summary>
		private void _naploOlvasoLogicWithFileId()
		{
			// At most one log file is read per MainProcess cycle.
			if (this._olvasasiFileSorszam < this._statusExtendedPacket.StatusPacket.WriteFileIndex)
			{
				byte[] adat = new byte[0];
				LogFileWithFileId logFileWithFileId = new LogFileWithFileId();
				// The time-source flag from the PC settings is set on the header before the file
				// is parsed.
				logFileWithFileId.LogFileHeader.IsSzerverDatumIdo = this._isNaploIdoSzerver;
				try
				{
					try
					{
						try
						{
							LogReadResponseWithFileId logReadResponseWithFileId = this._getLogFileWithFileId(this._olvasasiFileSorszam);
							// Received packets of type 228 still in the list are dropped after
							// each log read.
							this._pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
							// The write index from each log reply replaces the status value, so
							// the loop condition follows the terminal between status polls.
							this._statusExtendedPacket.StatusPacket.WriteFileIndex = logReadResponseWithFileId.WriteIndex;
							// Terminal error codes are mapped to damage codes. Codes outside 1 to
							// 7 map to 254. Every error path is recorded as a damaged file.
							if (logReadResponseWithFileId.Error == 0)
							{
								logFileWithFileId.FromBytes(logReadResponseWithFileId.FileAdat);
								adat = logFileWithFileId.Adat;
								// A parsed file flagged 2 goes through the same damaged-file path,
								// with code 2.
								if (logFileWithFileId.Serult == 2)
								{
									throw new LogException(2, LogError.GetLogErrorString(2));
								}
								this._naploFileAdatbazisbaIrasa(logFileWithFileId);
								// The read position advances only after the file and its events
								// are committed. A failed write therefore reads the same file
								// index again on the next cycle.
								this._olvasasiFileSorszam += 1u;
								this._adatbazisFileSorszam = this._olvasasiFileSorszam;
								this._naploFileAction(logFileWithFileId);
							}
							else
							{
								// The raw bytes of an error reply are kept so the placeholder row
								// can store them.
								adat = logReadResponseWithFileId.FileAdat;
								switch (logReadResponseWithFileId.Error)
								{
									case 1:
										logFileWithFileId.Serult = LogError.TulNagyIndex;
										break;
									case 2:
										logFileWithFileId.Serult = LogError.ElsodlegesMemoriaOlvasasiHiba;
										break;
									case 3:
										logFileWithFileId.Serult = LogError.ElsodlegesMemoriaFileIndexEltero;
										break;
									case 4:
										logFileWithFileId.Serult = LogError.BackupMemoriaOlvasasiHiba;
										break;
									case 5:
										logFileWithFileId.Serult = LogError.BackupMemoriaOlvasottFileIndexEltero;
										break;
									case 6:
										logFileWithFileId.Serult = LogError.ElsodlegesMemoriaKikapcsolva;
										break;
									case 7:
										logFileWithFileId.Serult = LogError.BackupMemoriaKikapcsolva;
										break;
									default:
										logFileWithFileId.Serult = LogError.Ismeretlen;
										break;
								}
								throw new LogException(logFileWithFileId.Serult, LogError.GetLogErrorString(logFileWithFileId.Serult));
							}
						}
						catch (PacketException)
						{
							// A malformed reply is treated as damage code 4.
							throw new LogException(LogError.PacketException, LogError.GetLogErrorString(LogError.PacketException));
						}
					}
					catch (LogException ex)
					{
						this.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", this._olvasasiFileSorszam));
						this.DeviceLogger.AddLog(string.Format("{0}", this.GyariSzam), LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", ex.ToString()));
						LogFileWithFileId serultNaploFile = new LogFileWithFileId
						{
							Serult = ex.Serult
						};
						// The placeholder keeps whatever bytes were received, which is none if the
						// request itself failed. It is stamped with server time.
						serultNaploFile.Adat = adat;
						serultNaploFile.LogFileHeader.FileIndex = this._olvasasiFileSorszam;
						serultNaploFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
						serultNaploFile.LogFileHeader.DTDatumIdo = serultNaploFile.LogFileHeader.DateTime.ToDateTime();
						try
						{
							// A damaged file still gets a placeholder row and the stored last file
							// index is moved past it. Both happen in one transaction so the
							// position and the row stay consistent. The read position advances
							// only after Commit.
							this._dm.DBPort.BeginTransaction(true);
							this._repoMunkaidoTerminalNaplo.MunkaidoTerminalInsertNaploFileWithFileId(this.EszkozRekordId, serultNaploFile);
							this._repoNaplo.EszkozUtolsoFileSorszamFrissites(this.EszkozRekordId, this._olvasasiFileSorszam);
							this._dm.DBPort.Commit();
							this._olvasasiFileSorszam += 1u;
							this._adatbazisFileSorszam = this._olvasasiFileSorszam;
							// Status is read again so the skip check below uses the current write
							// index.
							this._getStatusExtended(this._statusExtendedPacket);
							// After a damaged file that maps to code 8, 13 or 10, the read
							// position may jump ahead. It moves to WriteFileIndex - MaxNaploIndex
							// when that is further on. Example: with write index 1500, max index
							// 1000 and read position 300, reading resumes at 500. The guard
							// WriteFileIndex > MaxNaploIndex keeps the uint subtraction from
							// wrapping.
							if ((ex.Serult == 8 || ex.Serult == 13 || ex.Serult == 10) && this._statusExtendedPacket.StatusPacket.WriteFileIndex > this._idExtendedPacket.MaxNaploIndex && this._statusExtendedPacket.StatusPacket.WriteFileIndex - this._idExtendedPacket.MaxNaploIndex > this._olvasasiFileSorszam)
							{
								this._olvasasiFileSorszam = this._statusExtendedPacket.StatusPacket.WriteFileIndex - this._idExtendedPacket.MaxNaploIndex;
							}
						}
						catch (Exception ex2)
						{
							// If storing the placeholder fails, the transaction is rolled back,
							// the read position stays where it was and the connection ends. The
							// next connection resumes from the file index stored in the database.
							this._dm.DBPort.Rollback();
							this.LogException(ex2, "_naploOlvasoLogic", string.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", this._olvasasiFileSorszam));
							base.IsConnected = false;
						}
						try
						{
							// A mail goes out for every damaged file, whether or not its
							// placeholder was stored.
							Program.SendHibaEmail(string.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[]
							{
								NAME,
								this.EszkozRekordId,
								this._idPacket.GyariSzam,
								this.DBDevice.Nev,
								this.DBDevice.Megjegyzes,
								this._idPacket.SzoftverString,
								this._pd.Csatorna.Nev,
								ex.ToString()
							}));
						}
						catch (Exception ex3)
						{
							this.LogException(ex3, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
						}
					}
					catch (DBException ex4)
					{
						// Database errors are mailed and then rethrown to MainProcess.
						this.LogException(ex4, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", this._olvasasiFileSorszam));
						try
						{
							Program.SendHibaEmail(string.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[]
							{
								NAME,
								this.EszkozRekordId,
								this._idPacket.GyariSzam,
								this.DBDevice.Nev,
								this.DBDevice.Megjegyzes,
								this._idPacket.SzoftverString,
								this._pd.Csatorna.Nev,
								ex4.ToString()
							}));
						}
						catch (Exception ex5)
						{
							this.LogException(ex5, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
						}
						throw ex4;
					}
					catch (CommunicationException ex6)
					{
						// Communication errors are rethrown without a mail, and MainProcess then
						// ends the connection.
						this.LogException(ex6, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", this._olvasasiFileSorszam));
						throw ex6;
					}
					catch (Exception ex7)
					{
						// Any other error is mailed and rethrown.
						this.LogException(ex7, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", this._olvasasiFileSorszam));
						try
						{
							Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[]
							{
								NAME,
								this.EszkozRekordId,
								this._idPacket.GyariSzam,
								this.DBDevice.Nev,
								this.DBDevice.Megjegyzes,
								this._idPacket.SzoftverString,
								this._pd.Csatorna.Nev,
								ex7.ToString()
							}));
						}
						catch (Exception ex8)
						{
							this.LogException(ex8, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
						}
						throw ex7;
					}
				}
				finally
				{
					// Runs on success and on failure, so the unsynced count shown always reflects
					// the current read position.
					this._setSzinkronizalatlanNaplokSzama();
					this._isDeviceInformationChanged = true;
				}
			}
		}

		/// <summary>
		/// Stores one log file and its events in a single transaction. The transaction holds the
		/// file row, the device's last file index and one row per event, plus a transaction event
		/// and a presence update for card events. Any failure rolls back everything and rethrows,
		/// so the caller does not advance the read position.
		/// </summary>
		private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile)
		{
			long tranzakcioEsemenyId = 0L;
			try
			{
				this._dm.BeginTransaction(true);
				this._repoMunkaidoTerminalNaplo.MunkaidoTerminalInsertNaploFileWithFileId(this.EszkozRekordId, logFile);
				this._repoNaplo.EszkozUtolsoFileSorszamFrissites(this.EszkozRekordId, this._olvasasiFileSorszam);
				// The events are unpacked into BaseLogArray only after the file row is inserted.
				LogFileWithFileId.FileAdatKibontasWithFileId(logFile);
				foreach (BaseLogPacket baseLogPacket in logFile.BaseLogArray)
				{
					List<IDbDataParameter> parameters;
					string sql = this._createRekordSqlWithFileId(baseLogPacket, logFile, out parameters);
					if (!string.IsNullOrEmpty(sql))
					{
						// Events with empty SQL get no row, but the card handling below still runs
						// for them.
						tranzakcioEsemenyId = this._repoNaplo.InsertNaploRekord(this.EszkozRekordId, sql, parameters);
					}
					// Card events add a transaction and a presence update. Type 110 records an
					// entry (Tipus 1), 120 an exit (Tipus 4) and 125 a pass (Tipus 3). A card
					// number not found in the database is stored as an unknown-card row instead.
					switch (baseLogPacket.LogTipus)
					{
						case (byte)enmLogTipus.Belepes:
							{
								// The card number is read as MIFARE type and looked up with its
								// card standard to find the card and guest ids.
								PacketKartyaSzam packetKartyaSzam = baseLogPacket.ILog as PacketKartyaSzam;
								DBKartyaIdVendegId dbkartyaIdVendegId = this._repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(packetKartyaSzam.GetKartyaSzam(DBKartya.MIFARE.Tipus), packetKartyaSzam.GetKartyaSzabvany());
								if (dbkartyaIdVendegId == null)
								{
									this._ismeretlenKartyaEsemenyRegisztracio(packetKartyaSzam, baseLogPacket.DTDatumIdo);
								}
								else
								{
									DBTranzakcioEsemeny dbtranzakcioEsemeny = new DBTranzakcioEsemeny();
									// The card id serves both as card reference and as entry
									// identifier. The zone comes from DBDevice.Zona, which
									// _eszkozFrisstioLogic can replace.
									dbtranzakcioEsemeny.BelepesiAzonosito = (uint)dbkartyaIdVendegId.KartyaId;
									dbtranzakcioEsemeny.Kartya.Id = dbkartyaIdVendegId.KartyaId;
									dbtranzakcioEsemeny.Kartya.Vendeg.Id = dbkartyaIdVendegId.VendegId;
									dbtranzakcioEsemeny.Eszkoz.Id = this.DBDevice.Id;
									dbtranzakcioEsemeny.Zona.Id = this.DBDevice.Zona.Id;
									dbtranzakcioEsemeny.Tipus = (int)TranzakcioEsemenyTipusEnum.Belepes;
									// Links the transaction event to the log row of this event.
									dbtranzakcioEsemeny.NaploRekordId = baseLogPacket.NaploLogFileRekordId;
									dbtranzakcioEsemeny.DatumIdo = baseLogPacket.DTDatumIdo;
									dbtranzakcioEsemeny.MozgasJogcimId = packetKartyaSzam.MozgasJogcim;
									this._repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracioMozgasJogcimmel(dbtranzakcioEsemeny);
									// The presence table records the guest as inside the device's
									// zone at the event time.
									this._repoBentlevo.VendegBelepes(dbkartyaIdVendegId.KartyaId, (uint)dbkartyaIdVendegId.KartyaId, this.DBDevice.Zona, baseLogPacket.DTDatumIdo);
								}
								break;
							}
						case (byte)enmLogTipus.Kilepes:
							{
								PacketKartyaSzam packetKartyaSzam = baseLogPacket.ILog as PacketKartyaSzam;
								DBKartyaIdVendegId dbkartyaIdVendegId = this._repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(packetKartyaSzam.GetKartyaSzam(DBKartya.MIFARE.Tipus), packetKartyaSzam.GetKartyaSzabvany());
								if (dbkartyaIdVendegId == null)
								{
									this._ismeretlenKartyaEsemenyRegisztracio(packetKartyaSzam, baseLogPacket.DTDatumIdo);
								}
								else
								{
									DBTranzakcioEsemeny dbtranzakcioEsemeny = new DBTranzakcioEsemeny();
									dbtranzakcioEsemeny.BelepesiAzonosito = (uint)dbkartyaIdVendegId.KartyaId;
									dbtranzakcioEsemeny.Kartya.Id = dbkartyaIdVendegId.KartyaId;
									dbtranzakcioEsemeny.Kartya.Vendeg.Id = dbkartyaIdVendegId.VendegId;
									dbtranzakcioEsemeny.Eszkoz.Id = this.DBDevice.Id;
									dbtranzakcioEsemeny.Zona.Id = this.DBDevice.Zona.Id;
									dbtranzakcioEsemeny.Tipus = (int)TranzakcioEsemenyTipusEnum.Kilepes;
									dbtranzakcioEsemeny.NaploRekordId = baseLogPacket.NaploLogFileRekordId;
									dbtranzakcioEsemeny.DatumIdo = baseLogPacket.DTDatumIdo;
									dbtranzakcioEsemeny.MozgasJogcimId = packetKartyaSzam.MozgasJogcim;
									this._repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracioMozgasJogcimmel(dbtranzakcioEsemeny);
									// Presence is updated as an exit from the device's zone.
									this._repoBentlevo.VendegKilepes(dbkartyaIdVendegId.KartyaId, (uint)dbkartyaIdVendegId.KartyaId, this.DBDevice.Zona, baseLogPacket.DTDatumIdo);
								}
								break;
							}
						case (byte)enmLogTipus.Athaladas:
							{
								PacketKartyaSzam packetKartyaSzam = baseLogPacket.ILog as PacketKartyaSzam;
								DBKartyaIdVendegId dbkartyaIdVendegId = this._repoVendeg.KartyaIdVendegIdLekerdezesKartyaszamAlapjan(packetKartyaSzam.GetKartyaSzam(DBKartya.MIFARE.Tipus), packetKartyaSzam.GetKartyaSzabvany());
								if (dbkartyaIdVendegId == null)
								{
									this._ismeretlenKartyaEsemenyRegisztracio(packetKartyaSzam, baseLogPacket.DTDatumIdo);
								}
								else
								{
									DBTranzakcioEsemeny dbtranzakcioEsemeny = new DBTranzakcioEsemeny();
									dbtranzakcioEsemeny.BelepesiAzonosito = (uint)dbkartyaIdVendegId.KartyaId;
									dbtranzakcioEsemeny.Kartya.Id = dbkartyaIdVendegId.KartyaId;
									dbtranzakcioEsemeny.Kartya.Vendeg.Id = dbkartyaIdVendegId.VendegId;
									dbtranzakcioEsemeny.Eszkoz.Id = this.DBDevice.Id;
									dbtranzakcioEsemeny.Zona.Id = this.DBDevice.Zona.Id;
									dbtranzakcioEsemeny.Tipus = (int)TranzakcioEsemenyTipusEnum.Athaladas;
									dbtranzakcioEsemeny.NaploRekordId = baseLogPacket.NaploLogFileRekordId;
									dbtranzakcioEsemeny.DatumIdo = baseLogPacket.DTDatumIdo;
									dbtranzakcioEsemeny.MozgasJogcimId = packetKartyaSzam.MozgasJogcim;
									this._repoTranzakcioEsemeny.TranzakcioEsemenyRegisztracioMozgasJogcimmel(dbtranzakcioEsemeny);
									// Presence is updated as a pass through the device's zone.
									this._repoBentlevo.VendegAthaladas(dbkartyaIdVendegId.KartyaId, (uint)dbkartyaIdVendegId.KartyaId, this.DBDevice.Zona, baseLogPacket.DTDatumIdo);
								}
								break;
							}
					}
				}
				// The commit comes only after every event of the file has been handled.
				this._dm.Commit();
			}
			catch (Exception ex)
			{
				this._dm.Rollback();
				this.LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
				throw ex;
			}
		}

		/// <summary>
		/// Stores a card event whose card number is not in the database, inside the caller's
		/// transaction. It builds an insert into the special log table. Table and column names are
		/// formatted into the text, and only the values are parameters.
		/// </summary>
		private void _ismeretlenKartyaEsemenyRegisztracio(PacketKartyaSzam pk, DateTime dt)
		{
			List<IDbDataParameter> parameters = new List<IDbDataParameter>();
			StringBuilder oszlopok = new StringBuilder();
			oszlopok.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", this._naploTablaNevSpec));
			StringBuilder ertekek = new StringBuilder();
			ertekek.Append(" values (@par_datum_ido, @par_log_tipus ");
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", dt));
			// Unknown-card rows are written to the special log table with log type 535.
			parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", 535));
			oszlopok.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
			oszlopok.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
			oszlopok.Append(string.Format("{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));
			parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), pk.GetKartyaSzam(TalsaTix.DatabaseManager.Entities.DBKartya.MIFARE.Tipus)));
			parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), pk.GetKartyaSzabvany()));
			parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev), pk.MozgasJogcim));
			ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
			ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
			ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));
			// @id is a return-value parameter paired with the "returning id" clause.
			parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
			oszlopok.Append(")");
			ertekek.Append(")");
			string sql = string.Format("{0} {1} returning id", oszlopok.ToString(), ertekek.ToString());
			this._repoNaplo.InsertNaploRekord(this.EszkozRekordId, sql, parameters);
		}

		/// <summary>
		/// Applies side effects of a stored file. Each power reset event adds one to the restart
		/// count on the display, and EndProcess writes the count to the database. Errors are only
		/// logged, since the file is already committed.
		/// </summary>
		private void _naploFileAction(LogFileWithFileId logFile)
		{
			try
			{
				foreach (BaseLogPacket baseLogPacket in logFile.BaseLogArray)
				{
					switch (baseLogPacket.LogTipus)
					{
						case (byte)enmLogTipus.PowerReset:
							this._deviceInformation.DBDevice.UjraindulasokSzama += 1u;
							this._isDeviceInformationChanged = true;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				this.LogException(ex, "_naploAction", "Hiba a napló file akció során!");
			}
		}

		/// <summary>
		/// Builds the insert for one event and fills parameters. Full status packets go to the main
		/// table with status, error and alarm columns. Card events and all other events go to the
		/// special table, with card columns or a hex payload.
		/// </summary>
		private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
		{
			parameters = new List<IDbDataParameter>();
			string result;
			// Log type 10 produces no SQL, so the caller inserts no record for it.
			if (baseLog.LogTipus == (byte)enmLogTipus.IdoEltolas)
			{
				result = "";
			}
			else if (baseLog.ILog is MunkaidoTerminalFullStatusPacket)
			{
				StringBuilder oszlopok = new StringBuilder();
				oszlopok.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", this._naploTablaNev));
				StringBuilder ertekek = new StringBuilder();
				ertekek.Append(" values (@par_datum_ido, @par_log_tipus ");
				parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
				// The stored log type is mapped from the terminal's type for this device type by
				// LogType.GetEszkozLogTipus.
				parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(this.DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
				MunkaidoTerminalFullStatusPacket munkaidoTerminalFullStatusPacket = baseLog.ILog as MunkaidoTerminalFullStatusPacket;
				oszlopok.Append(string.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
				oszlopok.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
				oszlopok.Append(string.Format("{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
				parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), munkaidoTerminalFullStatusPacket.Allapot));
				parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), munkaidoTerminalFullStatusPacket.Error));
				parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), munkaidoTerminalFullStatusPacket.Riasztas));
				ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
				ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
				ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
				parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
				oszlopok.Append(")");
				ertekek.Append(")");
				result = string.Format("{0} {1} returning id", oszlopok.ToString(), ertekek.ToString());
			}
			else
			{
				StringBuilder oszlopok = new StringBuilder();
				oszlopok.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", this._naploTablaNevSpec));
				StringBuilder ertekek = new StringBuilder();
				ertekek.Append(" values (@par_datum_ido, @par_log_tipus ");
				// A null ILog stores an empty payload, which becomes an empty hex string.
				byte[] adat = new byte[0];
				if (baseLog.ILog != null)
				{
					adat = baseLog.ILog.Adat;
				}
				parameters.Add(this._dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
				parameters.Add(this._dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(this.DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
				if (baseLog.ILog is PacketKartyaSzam)
				{
					oszlopok.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
					oszlopok.Append(string.Format("{0},", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
					oszlopok.Append(string.Format("{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));
					parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev), (baseLog.ILog as PacketKartyaSzam).GetKartyaSzam(TalsaTix.DatabaseManager.Entities.DBKartya.MIFARE.Tipus)));
					parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev), (baseLog.ILog as PacketKartyaSzam).GetKartyaSzabvany()));
					parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev), (baseLog.ILog as PacketKartyaSzam).MozgasJogcim));
					ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZAM.OszlopNev));
					ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.KARTYA_SZABVANY.OszlopNev));
					ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.MOZGAS_JOGCIM.OszlopNev));
				}
				else
				{
					oszlopok.Append(string.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
					// Raw payloads are stored as hex text cut to 250 characters.
					parameters.Add(this._dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(adat), 250)));
					ertekek.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
				}
				parameters.Add(this._dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
				oszlopok.Append(")");
				ertekek.Append(")");
				result = string.Format("{0} {1} returning id", oszlopok.ToString(), ertekek.ToString());
			}
			return result;
		}

		/// <summary>
		/// Every 5 seconds, reloads the PC settings when IsUjBeallitasPC is set and recomputes the
		/// values derived from them. The menus are not resent here.
		/// </summary>
		private void _beallitasPCLogic()
		{
			if (this._dtBeallitasPCLogic < DateTime.Now)
			{
				if (this.IsUjBeallitasPC)
				{
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, string.Format("Van új PC beállítás", new object[0]));
					this._settingsPacketPC = this._repoBeallitasokPC.BeallitasokPCLekerdezes(this.DBDevice);
					this._calcSettingsPCVariables();
					this.IsUjBeallitasPC = false;
					this._isDeviceInformationChanged = true;
				}
				this._dtBeallitasPCLogic = DateTime.Now.AddSeconds(5.0);
			}
		}

		/// <summary>
		/// Copies the status poll period and the log time source out of the PC settings. Both take
		/// effect on the next status poll and log read.
		/// </summary>
		private void _calcSettingsPCVariables()
		{
			this._statuszLekerdezesPeriodusIdo = this._settingsPacketPC.StatuszLekerdezesPeriodusIdo;
			// Any non-zero NaploIdoForras selects server time for log entries.
			this._isNaploIdoSzerver = (this._settingsPacketPC.NaploIdoForras > 0u);
			base.DeviceLogger.AddLog(LogLevel.Information, string.Format("PC paraméterek: StatuszLogikaPeriódusIdő: {0}; NaploIdoSzerver: {1}", this._statuszLekerdezesPeriodusIdo, this._isNaploIdoSzerver));
		}

		/// <summary>
		/// Once an hour, sends the PC's clock to the terminal without a command record.
		/// </summary>
		private void _oraFrissitoLogic()
		{
			if (this._dtOraFrissitoLogic < DateTime.Now)
			{
				this._sendDateTime(null);
				// The clock is resynchronised once an hour.
				this._dtOraFrissitoLogic = DateTime.Now.AddHours(1.0);
			}
		}

		/// <summary>
		/// Pings at most once per ConfigSettings.PingLogicTimeout minutes.
		/// </summary>
		private void _pingLogic()
		{
			if (this._dtPingLogic < DateTime.Now)
			{
				this._ping();
				this._dtPingLogic = DateTime.Now.AddMinutes(ConfigSettings.PingLogicTimeout);
			}
		}

		/// <summary>
		/// Every 10 seconds, stores how long the current cycle has run so far, which covers the
		/// steps before it in MainProcess.
		/// </summary>
		private void _ciklusIdoRefreshLogic()
		{
			if (this._dtCiklusIdoRefreshLogic < DateTime.Now)
			{
				// Cycle time is the TickCount difference since the start of MainProcess, cast to
				// ushort. A value over 65535 ms wraps around.
				this._ap.CiklusIdo = (ushort)(Environment.TickCount - this._tickcount);
				this._isDeviceInformationChanged = true;
				this._dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10.0);
			}
		}

		/// <summary>
		/// Every 30 seconds, compares the database card-group version in _pd.TablaVerzio with the
		/// terminal's.
		/// </summary>
		private void _kartyaCsoportTablaLogic()
		{
			if (this._dtKartyaCsoportTablaLogic < DateTime.Now)
			{
				uint kartyaCsoportVerzioEszkoz = this._pd.TablaVerzio.KartyaCsoportVerzioEszkoz;
				// Card groups are pushed only when the database version is ahead of the terminal.
				// A terminal that is ahead only produces a logged exception.
				if (kartyaCsoportVerzioEszkoz > this._statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio)
				{
					this.DeviceLogger.AddLog(LogLevel.Information, string.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaCsoportVerzioEszkoz, this._statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio));
					// The terminal's current version is passed to the query that selects the
					// groups to send.
					if (this._sendKartyaCsoportok(this._statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio))
					{
						// On success the local copy takes the database version, so the next check
						// finds no difference before a fresh status arrives.
						this._statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio = kartyaCsoportVerzioEszkoz;
					}
					else
					{
						this._dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(60.0);
					}
				}
				else if (this._statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio > kartyaCsoportVerzioEszkoz)
				{
					string msg = string.Format("Kártya csoport tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaCsoportVerzioEszkoz, this._statusExtendedPacket.StatusPacket.KartyaCsoportTablaVerzio);
					this.LogException(new MyException(msg), "_kartyaCsoportTablaLogic", "");
				}
				this._dtKartyaCsoportTablaLogic = DateTime.Now.AddSeconds(30.0);
			}
		}

		/// <summary>
		/// Every 5 seconds, compares the database card table version with the terminal's and sends
		/// newer cards when the database is ahead.
		/// </summary>
		private void _kartyaTablaLogic()
		{
			if (this._dtKartyaTablaLogic < DateTime.Now)
			{
				uint kartyaVerzioEszkoz = this._pd.TablaVerzio.KartyaVerzioEszkoz;
				if (kartyaVerzioEszkoz > this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio)
				{
					this.DeviceLogger.AddLog(LogLevel.Information, string.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaVerzioEszkoz, this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio));
					// Starts at the terminal's version, and _sendKartyak replaces it with the
					// highest version accepted.
					uint statusPacket = this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio;
					// The card table version advances to the highest version in the slices that
					// were accepted. After a failure, the progress made so far is kept, so the
					// next attempt sends only the newer cards.
					if (this._sendKartyak(this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio, out statusPacket))
					{
						this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio = statusPacket;
					}
					else
					{
						this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio = statusPacket;
						this._dtKartyaTablaLogic = DateTime.Now.AddSeconds(60.0);
					}
				}
				else if (this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio > kartyaVerzioEszkoz)
				{
					string msg = string.Format("Kártya tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaVerzioEszkoz, this._statusExtendedPacket.StatusPacket.KartyaTablaVerzio);
					this.LogException(new MyException(msg), "_kartyaTablaLogic", "");
				}
				this._dtKartyaTablaLogic = DateTime.Now.AddSeconds(5.0);
			}
		}

		/// <summary>
		/// Every 5 seconds, compares the index table versions and resends the whole table on a
		/// difference.
		/// </summary>
		private void _indexTablaLogic()
		{
			if (this._dtIndexTablaLogic < DateTime.Now)
			{
				uint kartyaIndexVerzioEszkoz = this._pd.TablaVerzio.KartyaIndexVerzioEszkoz;
				// Unlike the card tables, the index table is resent on any version difference, in
				// either direction.
				if (kartyaIndexVerzioEszkoz != this._statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio)
				{
					this.DeviceLogger.AddLog(LogLevel.Information, string.Format("Index tábla verzió eltér! Adatbázis verzió: {0}, eszköz verzió: {1}", kartyaIndexVerzioEszkoz, this._statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio));
					// The database version is sent in every slice and becomes the terminal's local
					// version on success.
					if (this._sendIndexTabla(kartyaIndexVerzioEszkoz))
					{
						this._statusExtendedPacket.StatusPacket.KartyaIndexTablaVerzio = kartyaIndexVerzioEszkoz;
					}
					else
					{
						this._dtIndexTablaLogic = DateTime.Now.AddSeconds(60.0);
					}
				}
				this._dtIndexTablaLogic = DateTime.Now.AddSeconds(5.0);
			}
		}

		/// <summary>
		/// Publishes the read and write positions and the unsynced count on the display packet.
		/// Example: a write index of 120 and a read position of 100 give 20.
		/// </summary>
		private void _setSzinkronizalatlanNaplokSzama()
		{
			this._ap.ReadIndex = this._olvasasiFileSorszam;
			this._ap.WriteIndex = this._statusExtendedPacket.StatusPacket.WriteFileIndex;
			// If the write index is behind the read position, the unsynced count is set to 0
			// instead of letting the uint subtraction wrap.
			if (this._ap.WriteIndex >= this._ap.ReadIndex)
			{
				this._ap.SzinkronizalatlanNaplokSzama = this._ap.WriteIndex - this._ap.ReadIndex;
				return;
			}
			this._ap.SzinkronizalatlanNaplokSzama = 0u;
		}

		/// <summary>
		/// Stamps the display status with server time and copies the full status of the last poll
		/// into it.
		/// </summary>
		private void _refreshAllapotPacket()
		{
			this.DeviceLogger.AddLog(LogLevel.Debug, string.Format("Utolsó státusz{0}", this._statusExtendedPacket.MunkaidoTerminalFullStatusPacket.ToStringAll()));
			this._ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
			this._ap.DatumIdo = new MicroDateTime(this._ap.DTDatumIdo);
			(this._ap.StatusBasePacket as MunkaidoTerminalDisplayStatusBasePacket).RefreshFromFullStatusPacket(this._statusExtendedPacket.MunkaidoTerminalFullStatusPacket);
		}

		private void _eszkozAllapotFrissitesAdatbazisbaLogic()
		{
			if (this._dtEszkozAllapotFrissitesAdatbazisbaLogic < DateTime.Now)
			{
				this._repoEszkoz.EszkozAllapotFrissites(this.EszkozRekordId, this._ap.ToBytes());
				// The device status is written to the database every 10 minutes.
				this._dtEszkozAllapotFrissitesAdatbazisbaLogic = DateTime.Now.AddMinutes(10.0);
			}
		}

		/// <summary>
		/// Builds two menu pages from the PC settings. Each page has a header text and eight
		/// movement reasons in four B and four J slots, each given as a name and an id cast to
		/// ushort.
		/// </summary>
		private void _sendDatas(ObservableDictionary<short, DBMozgasJogcim> odMozgasJogcim)
		{
			MenuTextPacket menuTextPacket = new MenuTextPacket();
			menuTextPacket.H1 = this._settingsPacketPC[ParameterNamePC.TEXT_1_H1].Value;
			DBMozgasJogcim dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_1], odMozgasJogcim);
			menuTextPacket.B1 = dbMozgasJogcim.Nev;
			menuTextPacket.IB1 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_2], odMozgasJogcim);
			menuTextPacket.B2 = dbMozgasJogcim.Nev;
			menuTextPacket.IB2 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_3], odMozgasJogcim);
			menuTextPacket.B3 = dbMozgasJogcim.Nev;
			menuTextPacket.IB3 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_4], odMozgasJogcim);
			menuTextPacket.B4 = dbMozgasJogcim.Nev;
			menuTextPacket.IB4 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_5], odMozgasJogcim);
			menuTextPacket.J1 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ1 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_6], odMozgasJogcim);
			menuTextPacket.J2 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ2 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_7], odMozgasJogcim);
			menuTextPacket.J3 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ3 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_8], odMozgasJogcim);
			menuTextPacket.J4 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ4 = (ushort)dbMozgasJogcim.Id;
			// Page 0 carries movement reasons 1 to 8, and page 1 below carries 9 to 16.
			DataPacket dp = new DataPacket(0, menuTextPacket.ToBytes());
			this._sendData(dp);

			menuTextPacket = new MenuTextPacket();
			menuTextPacket.H1 = this._settingsPacketPC[ParameterNamePC.TEXT_2_H1].Value;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_9], odMozgasJogcim);
			menuTextPacket.B1 = dbMozgasJogcim.Nev;
			menuTextPacket.IB1 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_10], odMozgasJogcim);
			menuTextPacket.B2 = dbMozgasJogcim.Nev;
			menuTextPacket.IB2 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_11], odMozgasJogcim);
			menuTextPacket.B3 = dbMozgasJogcim.Nev;
			menuTextPacket.IB3 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_12], odMozgasJogcim);
			menuTextPacket.B4 = dbMozgasJogcim.Nev;
			menuTextPacket.IB4 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_13], odMozgasJogcim);
			menuTextPacket.J1 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ1 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_14], odMozgasJogcim);
			menuTextPacket.J2 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ2 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_15], odMozgasJogcim);
			menuTextPacket.J3 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ3 = (ushort)dbMozgasJogcim.Id;
			dbMozgasJogcim = this._getMozgasJogcim(this._settingsPacketPC[ParameterNamePC.JOGCIM_16], odMozgasJogcim);
			menuTextPacket.J4 = dbMozgasJogcim.Nev;
			menuTextPacket.IJ4 = (ushort)dbMozgasJogcim.Id;
			dp = new DataPacket(1, menuTextPacket.ToBytes());
			this._sendData(dp);
		}

		/// <summary>
		/// Turns the movement-reason id held in a PC setting into an entry from the dictionary.
		/// </summary>
		private DBMozgasJogcim _getMozgasJogcim(AParameter ap, ObservableDictionary<short, DBMozgasJogcim> odMozgasJogcim)
		{
			short key = 0;
			// A value that does not parse, or an unknown key, also maps to id 0 with an empty
			// name.
			bool ervenyes = short.TryParse(ap.Value, out key);
			DBMozgasJogcim result;
			if (!ervenyes)
			{
				result = new DBMozgasJogcim
				{
					Id = 0, Nev = "" };
			}
			else
			{
				if (odMozgasJogcim.ContainsKey(key))
				{
					DBMozgasJogcim dbmozgasJogcim = odMozgasJogcim[key];
					// The "no movement reason" entry is sent as id 0 with an empty name. This
					// changes the entry in the dictionary that was passed in.
					if (dbmozgasJogcim.Id == DBMozgasJogcim.NINCS_JOGCIM.Id)
					{
						dbmozgasJogcim.Id = 0;
						dbmozgasJogcim.Nev = "";
						result = dbmozgasJogcim;
						return result;
					}
					result = dbmozgasJogcim;
				}
				else
				{
					result = new DBMozgasJogcim
					{
						Id = 0,
						Nev = ""
					};
				}
			}
			return result;
		}

		/// <summary>
		/// Sends one menu page with command byte 80 and expects a reply without data.
		/// </summary>
		private void _sendData(DataPacket dp)
		{
			this.DeviceLogger.AddLog(LogLevel.Debug, string.Format("Data packet, NUM: {0}", dp.Num));
			BasePacketWithData request = new BasePacketWithData(80, this.DeviceAddress, dp);
			base.CallCommand(request, new BasePacket(), this.Timeout, null);
		}

		/// <summary>
		/// Requests log file fileSorszam. The index goes as 4 bytes in BitConverter order, and the
		/// reply is parsed into the returned object.
		/// </summary>
		private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
		{
			this.DeviceLogger.AddLog(LogLevel.Information, string.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
			LogReadResponseWithFileId logReadResponseWithFileId = new LogReadResponseWithFileId();
			BasePacketWithData response = new BasePacketWithData(logReadResponseWithFileId);
			base.CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), response, this.Timeout, null);
			return logReadResponseWithFileId;
		}

		/// <summary>
		/// The reply is parsed into settingsPacket itself, so its values are replaced in place.
		/// Returns the CallCommand result.
		/// </summary>
		private bool _getSettings(AParameters settingsPacket)
		{
			this.DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese.", new object[0]));
			BasePacket request = new BasePacket(Command.GET_SETTINGS_ALL);
			BasePacketWithData response = new BasePacketWithData(settingsPacket);
			return base.CallCommand(request, response, this.Timeout, null);
		}

		/// <summary>
		/// Sends the settings to this terminal's address. When parancs is given, it goes to
		/// CallCommand with the request.
		/// </summary>
		public bool _setSettings(AParameters settings, DBParancs parancs = null)
		{
			this.DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");
			BasePacketWithData request = new BasePacketWithData(settings);
			request.Address = this.DeviceAddress;
			request.Command = Command.SET_SETTINGS_ALL;
			BasePacket response = new BasePacket();
			return base.CallCommand(request, response, this.Timeout, parancs);
		}

		private void _setSettingsVersion(ushort verzio)
		{
			this.DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
			byte[] adatok = new byte[3];
			adatok[0] = 0;
			// The version is sent as two bytes in BitConverter order after a leading 0.
			byte[] bytes = BitConverter.GetBytes(verzio);
			// Example on a little-endian machine: version 258 is 0x0102, so the payload is {0, 2,
			// 1}.
			adatok[1] = bytes[0];
			adatok[2] = bytes[1];
			BasePacketWithDataArray request = new BasePacketWithDataArray(Command.SET_SETTING, adatok);
			base.CallCommand(request, new BasePacket(), this.Timeout, null);
		}

		/// <summary>
		/// Sends the local PC time from DateTime.Now, whereas status and placeholder rows use
		/// DateTimeServer.
		/// </summary>
		private void _sendDateTime(DBParancs parancs = null)
		{
			this.DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
			PacketOraPontositoSzerver dataPacket = new PacketOraPontositoSzerver(DateTime.Now);
			BasePacketWithData request = new BasePacketWithData(Command.SET_DATETIME, this.DeviceAddress, dataPacket);
			base.CallCommand(request, new BasePacket(), this.Timeout, parancs);
		}

		/// <summary>
		/// The ID and status requests both carry the single payload byte 69, and their replies are
		/// parsed into the packet passed in.
		/// </summary>
		private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
		{
			this.DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése.", new object[0]));
			BasePacketWithData response = new BasePacketWithData(idExtendedPacket);
			return base.CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[]
			{
				69
			}), response, this.Timeout, null);
		}

		private bool _getStatusExtended(StatusExtendedPacket statusPacket)
		{
			BasePacketWithData response = new BasePacketWithData(statusPacket);
			return base.CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[]
			{
				69
			}), response, this.Timeout, null);
		}

		/// <summary>
		/// The reset packet carries the command record id.
		/// </summary>
		private void _reset(DBParancs parancs)
		{
			BasePacketWithData request = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
			BasePacket basePacket = new BasePacket();
			base.CallCommand(request, basePacket, this.Timeout, parancs);
		}

		/// <summary>
		/// The packet carries the command record id and the next database file index.
		/// </summary>
		private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
		{
			PacketGyariAllapotWithFileId packetGyariAllapotWithFileId = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
			this.DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", packetGyariAllapotWithFileId.RecordId, packetGyariAllapotWithFileId.FileIndex));
			return base.CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, packetGyariAllapotWithFileId), new BasePacket(), this.Timeout, parancs);
		}

		private void _inic(uint fileSorszam, DBParancs parancs)
		{
			// The settings version is set to 0 before initialisation, so a mismatch follows and
			// the settings are pushed again.
			this._setSettingsVersion(0);
			PacketInicWithFileId packetInicWithFileId = new PacketInicWithFileId(fileSorszam, parancs.Id);
			this.DeviceLogger.AddLog(LogLevel.Debug, string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
			BasePacketWithData request = new BasePacketWithData(Command.INICIALIZALAS, this.DeviceAddress, packetInicWithFileId);
			base.CallCommand(request, new BasePacket(), this.Timeout, parancs);
		}

		/// <summary>
		/// Sends the card groups read for the terminal's version. Example: 40 rows go out as slices
		/// of 17, 17 and 6. An empty result sends nothing and returns true. Exceptions are logged
		/// and rethrown.
		/// </summary>
		private bool _sendKartyaCsoportok(uint kartyaCsoportVerzio)
		{
			bool result;
			try
			{
				DataTable dataTable = this._repoKartyaCsoport.KartyaCsoportTablaLekerdezes(kartyaCsoportVerzio);
				int maxKartyaCsoportSzam = dataTable.Rows.Count;
				int kartyaCsoportTableSize = this._repoKartyaCsoport.KartyaCsoportTablaMeretLekerdezes();
				// Card groups are sent 17 per packet. Every packet repeats the full table size
				// read from the database.
				int kartyaCsoportSzamPacket = 17;
				int dataTablaIndex = 0;
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Kártya csoport tábla mérete: {0}, leküldendő kártya csoportok száma: {1} ", new object[]
				{
					kartyaCsoportTableSize,
					maxKartyaCsoportSzam
				});
				PacketKartyaCsoportTabla packetKartyaCsoportTabla = new PacketKartyaCsoportTabla();
				// Card groups use command byte 100, cards 98 and the index table 102.
				BasePacketWithData request = new BasePacketWithData(100, this.DeviceAddress, packetKartyaCsoportTabla);
				BasePacketWithDataArray response = new BasePacketWithDataArray();
				while (maxKartyaCsoportSzam > 0)
				{
					packetKartyaCsoportTabla = new PacketKartyaCsoportTabla();
					packetKartyaCsoportTabla.TableSize = (ushort)kartyaCsoportTableSize;
					int k = maxKartyaCsoportSzam;
					if (k > kartyaCsoportSzamPacket)
					{
						k = kartyaCsoportSzamPacket;
					}
					for (int i = 0; i < k; i++)
					{
						// Rows are taken in order, so after each slice dataTablaIndex points at
						// the first row of the next one.
						packetKartyaCsoportTabla.AddKartyaCsoport(dataTable.Rows[dataTablaIndex++]);
					}
					request.Data = packetKartyaCsoportTabla;
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Kártya csoportok küldése.");
					int j = 0;
					int maxtries = 3;
					while (j < maxtries)
					{
						this.CallCommand(request, response, this.Timeout, null);
						// A first reply byte of 0 means the terminal rejected the slice. Each
						// slice is tried up to 3 times, 100 ms apart, and the whole send returns
						// false after the third rejection.
						if (response.Adatok[0] == 0)
						{
							this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt a kártya csoport tábla küldésekor!");
							j++;
							Thread.Sleep(100);
							if (j == maxtries)
							{
								return false;
							}
						}
						else
						{
							break;
						}
					}
					maxKartyaCsoportSzam -= k;
				}
				result = true;
			}
			catch (Exception ex)
			{
				this.LogException(ex, "SendKartyaCsoportok", "Hiba a kártya csoportok küldésekor");
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Sends the cards newer than kartyaVerzio for this device. Example: 30 cards go out as 13,
		/// 13 and 4. ujVerzio starts at kartyaVerzio, so if no slice is accepted the version stays
		/// unchanged.
		/// </summary>
		private bool _sendKartyak(uint kartyaVerzio, out uint ujVerzio)
		{
			ujVerzio = kartyaVerzio;
			bool result;
			try
			{
				DataTable dataTable = this._repoKartya.KartyaTablaLekerdezesEszkozhoz(this.EszkozRekordId, kartyaVerzio);
				int maxKartyaSzam = dataTable.Rows.Count;
				int kartyaTableSize = this._repoKartya.KartyaTablaMeretLekerdezes();
				// Cards are sent 13 per packet.
				int kartyaSzamPacket = 13;
				int dataTablaIndex = 0;
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Kártya tábla mérete: {0}, leküldendő kártyák száma: {1} ", new object[]
				{
					kartyaTableSize,
					maxKartyaSzam
				});
				PacketKartyaTabla packetKartyaTabla = new PacketKartyaTabla();
				BasePacketWithData request = new BasePacketWithData(98, this.DeviceAddress, packetKartyaTabla);
				BasePacketWithDataArray response = new BasePacketWithDataArray();
				int packetcnt = 0;
				while (maxKartyaSzam > 0)
				{
					packetKartyaTabla = new PacketKartyaTabla();
					packetKartyaTabla.TableSize = (ushort)kartyaTableSize;
					int k = maxKartyaSzam;
					if (k > kartyaSzamPacket)
					{
						k = kartyaSzamPacket;
					}
					for (int i = 0; i < k; i++)
					{
						packetKartyaTabla.AddCard(dataTable.Rows[dataTablaIndex++]);
					}
					request.Data = packetKartyaTabla;
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Kártya tábla küldése. Szelet: {0}", new object[]
					{
						packetcnt++
					});
					int j = 0;
					int maxtries = 3;
					while (j < maxtries)
					{
						// The same response object is reused for every try and every slice.
						this.CallCommand(request, response, this.Timeout, null);
						if (response.Adatok[0] == 0)
						{
							this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt a kártya tábla küldésekor!");
							j++;
							Thread.Sleep(100);
							if (j == maxtries)
							{
								return false;
							}
						}
						else
						{
							// A slice's highest card version is taken only after the terminal has
							// accepted it.
							uint maxVerzio = packetKartyaTabla.GetMaxVerzio();
							if (maxVerzio > ujVerzio)
							{
								ujVerzio = maxVerzio;
							}
							break;
						}
					}
					maxKartyaSzam -= k;
				}
				result = true;
			}
			catch (Exception ex)
			{
				this.LogException(ex, "SendKartyak", "Hiba a kártyák küldésekor");
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Sends the whole index table from the database. Example: 250 rows go out at offsets 0,
		/// 110 and 220 with 110, 110 and 30 rows, and each slice is stamped with indexTableVerzio.
		/// </summary>
		private bool _sendIndexTabla(uint indexTableVerzio)
		{
			bool result;
			try
			{
				DataTable dataTable = this._repoKartya.KartyaIndexTabla2();
				int indexTableSizeSql = dataTable.Rows.Count;
				// The index table is sent in slices of at most 110 rows.
				int indexSzamPacket = 110;
				int dataTablaIndex = 0;
				this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Kártya index tábla mérete: {0} ", new object[]
				{
					indexTableSizeSql
				});
				PacketIndexTabla packetIndexTabla = new PacketIndexTabla();
				BasePacketWithData request = new BasePacketWithData(102, this.DeviceAddress, packetIndexTabla);
				BasePacketWithDataArray response = new BasePacketWithDataArray();
				while (indexTableSizeSql > 0)
				{
					packetIndexTabla = new PacketIndexTabla();
					packetIndexTabla.Verzio = indexTableVerzio;
					// Every index slice carries the full table size and its own starting row
					// offset, so the terminal can place each slice.
					packetIndexTabla.TableSize = (ushort)dataTable.Rows.Count;
					packetIndexTabla.Index = (ushort)dataTablaIndex;
					int k = indexTableSizeSql;
					if (k > indexSzamPacket)
					{
						k = indexSzamPacket;
					}
					for (int i = 0; i < k; i++)
					{
						packetIndexTabla.AddIndex(dataTable.Rows[dataTablaIndex++]);
					}
					request.Data = packetIndexTabla;
					this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Debug, "Index Tábla kuldese.");
					int j = 0;
					int maxtries = 3;
					while (j < maxtries)
					{
						this.CallCommand(request, response, this.Timeout, null);
						if (response.Adatok[0] == 0)
						{
							this.DeviceLogger.AddLog(string.Format("DeviceID: {0}", this.GyariSzam), LogLevel.Error, "Az eszköz hibával válaszolt az Index tábla küldésekor!");
							j++;
							Thread.Sleep(100);
							if (j == maxtries)
							{
								return false;
							}
						}
						else
						{
							break;
						}
					}
					indexTableSizeSql -= k;
				}
				result = true;
			}
			catch (Exception ex)
			{
				this.LogException(ex, "_sendIndexTabla", "Hiba az index tábla küldésekor");
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Sends the ping command with payload byte 175 and a one-byte reply buffer, and returns
		/// the CallCommand result. _parancsElvegzoLogic calls it before running queued commands.
		/// </summary>
		private bool _ping()
		{
			byte[] pingAdat = new byte[1] { 175 };
			BasePacketWithDataArray request = new BasePacketWithDataArray(Command.PING, pingAdat);
			BasePacketWithDataArray response = new BasePacketWithDataArray();
			response.Adatok = new byte[1];
			return CallCommand(request, response, Timeout, null);
		}
	}
}
