/*
 * Manages one connected weather-station device for the length of a connection. StartProcess
 * identifies it, registers the connection, may run a pending firmware update through BootLoader,
 * and loads status and both settings sets; MainProcess then runs repeatedly as a fixed series of
 * timer-gated steps; EndProcess records the disconnection and saves state. Log files are fetched
 * one index at a time while the read index trails the device's WriteFileIndex, stored in
 * per-device tables in one transaction per file, and drive alarm notifications and the display
 * packet _ap. Other schedules build 10-minute, hourly, daily and monthly derived data from stored
 * rows.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text;
using TalsaTix.Communications;
using TalsaTix.Log;
using TalsaTix.Xml;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Data;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
  /// <summary>
  /// One instance serves one device connection. The three static fields are shared by every
  /// instance; the rest is per-connection state, set up by the constructor and StartProcess and
  /// partly released by DisposeDevice.
  /// </summary>
  public class TalsaTixWeatherStationDevice : Device, IDevice
  {
    /// <summary>
    /// Chunk size for firmware flash writes, read once when the type is initialized. BootLoader
    /// stores it in the resume file, so a changed setting makes a half-finished download start
    /// again from the erase instead of resuming.
    /// </summary>
    private static int PACKETSIZE = Babilon.Szerver.ConfigSettings.BootLoaderPacketSize;
    /// <summary>
    /// Folder that GetFirmware searches for firmware images, under the program path.
    /// </summary>
    private static string FIRMWAREDIRECTORY = Path.Combine(Babilon.Szerver.Program.ProgramPath, "Firmware");
    /// <summary>
    /// Static, so calls to _szarmaztatottAdatRegisztracio are serialized across every instance of
    /// this class in the process, not just within one device.
    /// </summary>
    private static object lockSzarmaztatottAdatRegisztracio = new object();

    /// <summary>
    /// Per-device table names built in the constructor from the record id;
    /// _createRekordSqlWithFileId picks one of the three for each log entry.
    /// </summary>
    private string _naploTablaNev;
    private string _naploTablaNevSpec;
    private string _naploTablaNevMeres;
    /// <summary>
    /// Sequence number of the next log file the database expects. It follows _olvasasiFileSorszam
    /// after each stored or skipped file and is handed to the factory-state and init commands.
    /// </summary>
    private uint _adatbazisFileSorszam;
    /// <summary>
    /// Index of the next log file to request from the device. _naploOlvasoLogicWithFileId reads
    /// while it is below the device's WriteFileIndex; it starts one past the last stored file.
    /// </summary>
    private uint _olvasasiFileSorszam;
    /// <summary>
    /// Settings version last read from the database, compared with the ParamsVersion the device
    /// reports to decide whether settings are pushed or pulled.
    /// </summary>
    private ushort _beallitasVerzio;
    /// <summary>
    /// Alarm items keyed by type, filled in the constructor. IsGenerated records whether a raise
    /// notification is outstanding, so an alarm is announced once until its clear entry arrives;
    /// the list is saved into the device XML in EndProcess.
    /// </summary>
    private HibaItemList _hibaItemList;
    /// <summary>
    /// Each _dt...Logic field holds the next due time of one gated step: the step runs when the
    /// value is earlier than DateTime.Now and then sets a new time.
    /// </summary>
    private DateTime _dtDeviceInformationRefreshLogic;
    private DateTime _dtBootLoaderLogic;
    private DateTime _dtBeallitasLogic;
    private DateTime _dtBeallitasPCLogic;
    private DateTime _dtOraFrissitoLogic;
    private DateTime _dtPingLogic;
    private DateTime _dtCiklusIdoRefreshLogic;
    /// <summary>
    /// Timestamp of the newest stored log file header. It is seeded from the last file in the
    /// database and drives every derived data step; DateTime.MinValue means there is no log file
    /// yet.
    /// </summary>
    private DateTime _dtUtolsoNaploFile;
    private IDExtendedPacket _idExtendedPacket;
    private IDPacketNew _idPacket;
    /// <summary>
    /// Live status from the device. Its StatusPacket.WriteFileIndex and ParamsVersion are also
    /// changed locally by async notices and settings steps between status reads.
    /// </summary>
    private StatusExtendedPacket _statusExtendedPacket;
    private TalsaTixWeatherStationParameters _settingsPacket;
    private ParametersPC _settingsPacketPC;
    /// <summary>
    /// Display record handed to _form.AddDeviceInformation; most publishes here increment its
    /// Verzio before the call.
    /// </summary>
    public DeviceInformation _deviceInformation;
    private DBCsatlakozas _dbCsatlakozas;
    /// <summary>
    /// Display status packet, filled from the newest status log entry or from live status, with its
    /// read and write indexes kept current. It is saved as bytes that StartProcess later reads back
    /// from a hex string.
    /// </summary>
    public TalsaTixWeatherStationAllapotPacket _ap;
    /// <summary>
    /// Pending database commands; emptied at the end of each _parancsElvegzoLogic pass and refilled
    /// when IsUjParancs is set.
    /// </summary>
    private List<DBParancs> _listCommands;
    /// <summary>
    /// Set by DeviceReceivedPacketListProcess when the device reports a new parameter version,
    /// consumed once by _asyncParameterVerzioValaszLogic, which nulls it.
    /// </summary>
    public PacketAsyncParamsVersion _packetAsyncParamsVersion;
    private DateTime _dtStatusLogic;
    /// <summary>
    /// The derived-data timers are not set in the constructor, so they start at DateTime.MinValue
    /// and each of these steps runs on the first MainProcess pass.
    /// </summary>
    private DateTime _dtSzarmaztatottAdatGeneralasLogic;
    private DateTime _dtSzarmaztatottAdatKeszitesOraiLogic;
    private DateTime _dtSzarmaztatottAdatKeszitesNapiLogic;
    private DateTime _dtSzarmaztatottAdatKeszitesHaviLogic;
    private DateTime _dtSzarmaztatottAdatKeszites10PercLogic;
    /// <summary>
    /// Newest full status log entry seen. StartProcess seeds it from live status dated with the
    /// saved state's time, and _naploFileAdatbazisbaIrasa replaces it only with a strictly newer
    /// entry.
    /// </summary>
    private BaseLogPacket _utolsoNaploStatus;
    /// <summary>
    /// Periods in seconds from the PC settings; 0 turns off the matching step (clock sync, ping or
    /// status poll).
    /// </summary>
    private uint _datumIdoPontositasPeriodusIdo;
    private uint _pingLogicPeriodusIdo;
    private uint _statuszLekerdezesPeriodusIdo;
    /// <summary>
    /// The area watch flag and the four values psz1, ph1, psz2 and ph2 are filled by
    /// _calcSettingsPCVariables.
    /// </summary>
    private bool _isTeruletFigyeles;
    private double psz1;
    private double ph1;
    private double psz2;
    private double ph2;
    /// <summary>
    /// Per-alarm enable flags copied from the PC settings; a log entry produces a notification only
    /// when its alarm's flag is set.
    /// </summary>
    private bool _isMozgasRiasztas;
    private bool _isTapfeszultsegRiasztas;
    private bool _isHivasRiasztas;
    private bool _isFenyerzekeloRiasztas;
    private bool _isAllomasDolesRiasztas;
    private bool _isHoParaRiasztas;
    private bool _isNyomasRiasztas;
    private bool _isTalajnedvesseg1Riasztas;
    private bool _isTalajnedvesseg2Riasztas;
    private bool _isTalajnedvesseg3Riasztas;
    private bool _isPiranometerRiasztas;
    private bool _isLevelRiasztas;
    private bool _isCsapadekRiasztas;
    private bool _isSzelsebessegRiasztas;
    private bool _isSzeliranyRiasztas;
    private bool _isHoRiasztas;
    /// <summary>
    /// Repository for measurement rows used by the hourly and 10-minute derived data steps; created
    /// in StartProcess.
    /// </summary>
    private TalsaTixWeatherStationNaploRepository _repoTalsaTixWeatherStationNaplo;

    /// <summary>
    /// Builds names, timers and alarm items from the database record alone; no device communication
    /// happens until StartProcess.
    /// </summary>
    public TalsaTixWeatherStationDevice(DBDevice device)
    {
      DBDevice = device;
      // With record id 42 the tables are ESZKOZ_NAPLO_42, ESZKOZ_NAPLO_SPEC_42 and
      // ESZKOZ_NAPLO_MERES_42.
      _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
      _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
      _naploTablaNevMeres = string.Format("ESZKOZ_NAPLO_MERES_{0}", DBDevice.Id);
      _deviceAddress = DBDevice.Cim;
      _gyariSzam = DBDevice.GyariSzam;
      EszkozRekordId = DBDevice.Id;
      // Subtracted from a command's Allapot each time it fails, in StartProcess and
      // _parancsElvegzoLogic.
      MaxErrorCount = 3;
      // Starting these timers at construction time makes them due as soon as the clock moves on,
      // so the first MainProcess pass normally runs them.
      _dtDeviceInformationRefreshLogic = DateTime.Now;
      _dtBootLoaderLogic = DateTime.Now;
      _dtBeallitasLogic = DateTime.Now;
      _dtBeallitasPCLogic = DateTime.Now;
      _dtOraFrissitoLogic = DateTime.Now;
      _dtPingLogic = DateTime.Now;
      _dtCiklusIdoRefreshLogic = DateTime.Now;
      _dtStatusLogic = DateTime.Now;
      // Every alarm type that _naploFileAdatbazisbaIrasa indexes is added here, and StartProcess
      // copies stored IsGenerated values only for types found in this list.
      _hibaItemList = new HibaItemList();
      HibaItem hibaItem = new HibaItem(258);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(259);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(508);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(526);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(512);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(504);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(514);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(516);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(520);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(522);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(765);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(743);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(745);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(747);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(749);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(761);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(751);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(753);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(755);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(757);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(759);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      hibaItem = new HibaItem(763);
      _hibaItemList.DictHibaItem.Add(hibaItem.Tipus, hibaItem);
      _idExtendedPacket = new IDExtendedPacket();
      _idPacket = new IDPacketNew();
      _statusExtendedPacket = new StatusExtendedPacket();
      // IsConnected starts true; the steps below clear it whenever they close the link.
      IsConnected = true;
    }

    /// <summary>
    /// Writes firmware of the given version to flash in PACKETSIZE chunks, then sends BOOT_LOADER.
    /// Returns false when the image is missing, the erase fails, a write gets no reply, six writes
    /// in a row are rejected, or the image disappears mid-download; returns true after the last
    /// chunk. Progress is saved after each accepted chunk so a later call can resume. Exceptions
    /// are logged and rethrown, and the finally block resets the shown progress and flags the
    /// display for refresh.
    /// </summary>
    private bool BootLoader(byte verzio)
    {
      try
      {
        bool isSikeres = false;
        // Equal versions are only logged; the download still runs.
        if (_idPacket.SzoftverVerzio == verzio)
        {
          DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", new object[] { _idPacket.SzoftverVerzio, verzio });
        }
        else
        {
          DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", new object[] { _idPacket.SzoftverVerzio, verzio });
        }

        byte[] firmware = GetFirmwareData(verzio);
        if (firmware == null)
        {
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
          return isSikeres;
        }

        // Images that begin with the ASCII bytes of HEXENC have their first 16 bytes cut off
        // before flashing; a 1040-byte image then sends 1024 bytes.
        byte[] hexencFejlec = Packets.GetBytesFromString("HEXENC");
        bool isHexEnc = true;
        for (int i = 0; i < hexencFejlec.Length; i++)
        {
          if (firmware[i] != hexencFejlec[i])
          {
            isHexEnc = false;
            break;
          }
        }
        if (isHexEnc)
        {
          byte[] levagott = new byte[firmware.Length - 16];
          Buffer.BlockCopy(firmware, 16, levagott, 0, levagott.Length);
          firmware = levagott;
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
        }

        bool isFolytatas = false;
        int folytatasIndex = 0;
        // The resume file, named after the device serial number, holds three lines: version,
        // packet size and next chunk index. It is honoured only when version and packet size both
        // match this call; a file that fails to parse is logged and the download starts from the
        // beginning.
        string bootLoaderFile = Path.Combine(Babilon.Szerver.Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam));
        if (File.Exists(bootLoaderFile))
        {
          try
          {
            string[] sorok = File.ReadAllLines(bootLoaderFile);
            byte fileSzoftverVerzio = byte.Parse(sorok[0]);
            int filePacketSize = int.Parse(sorok[1]);
            folytatasIndex = int.Parse(sorok[2]);
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", fileSzoftverVerzio, filePacketSize, folytatasIndex));
            if (fileSzoftverVerzio == verzio && filePacketSize == PACKETSIZE)
            {
              isFolytatas = true;
              DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader letöltésének folytatása a {0}. indextől", folytatasIndex));
            }
          }
          catch (Exception ex)
          {
            this.LogException(ex, "BootLoaderFile értelmezése", "");
          }
        }

        // A fresh download erases flash first; a reply whose first data byte is 0 counts as a
        // failed erase.
        if (!isFolytatas)
        {
          BasePacket clearPacket = new BasePacket(Command.FLASH_TORLES);
          BasePacketWithDataArray clearValasz = new BasePacketWithDataArray();
          if (!CallCommand(clearPacket, clearValasz, Timeout, null))
          {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
            return isSikeres;
          }
          if (clearValasz.Adatok[0] == 0)
          {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
            return isSikeres;
          }
        }

        // One request object is reused for every chunk: stream reads refill its Data buffer in
        // place, and FlashAddress starts at 0 and grows by PACKETSIZE per accepted chunk.
        FlashWriteRequestPacket flashRequest = new FlashWriteRequestPacket(0u, new byte[PACKETSIZE]);
        BasePacketWithData requestPacket = new BasePacketWithData(flashRequest);
        requestPacket.Command = Command.FLASH_IRAS;
        FlashWriteResponsePacket flashResponse = new FlashWriteResponsePacket();
        BasePacketWithData responsePacket = new BasePacketWithData(flashResponse);
        int hibaSzamlalo = 0;
        using (MemoryStream firmwareStream = new MemoryStream(firmware))
        {
          // packetIndex counts chunks from 1 and names the chunk currently held in Data.
          int olvasott = firmwareStream.Read(flashRequest.Data, 0, PACKETSIZE);
          int packetIndex = 1;
          while (olvasott > 0)
          {
            if (isFolytatas)
            {
              // Resuming skips ahead: with folytatasIndex 5 and PACKETSIZE 256 this reads chunks 2
              // to 5 and leaves FlashAddress at 1024, the start of chunk 5. After that packetIndex
              // is no longer below folytatasIndex, so later iterations skip nothing.
              while (packetIndex < folytatasIndex && olvasott > 0)
              {
                olvasott = firmwareStream.Read(flashRequest.Data, 0, PACKETSIZE);
                packetIndex++;
                flashRequest.FlashAddress += (uint)PACKETSIZE;
              }
            }
            // Stops when the resume index lies past the end of the image.
            if (olvasott <= 0)
              break;

            // A missing reply aborts at once and leaves the resume file for the next attempt.
            if (!CallCommand(requestPacket, responsePacket, 10000, null))
            {
              DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", new object[] { requestPacket.PacketID, flashRequest.FlashAddress });
              return isSikeres;
            }

            // A rejected chunk is resent on the next iteration, because neither Data nor
            // FlashAddress changed; more than five rejections in a row abort, and an accepted
            // chunk resets the count.
            if (!flashResponse.IsSuccess)
            {
              DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", new object[] { requestPacket.PacketID, flashRequest.FlashAddress, flashResponse.IsSuccess });
              hibaSzamlalo++;
              if (hibaSzamlalo > 5)
              {
                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                return isSikeres;
              }
            }
            else
            {
              DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", new object[] { requestPacket.PacketID, flashRequest.FlashAddress, packetIndex });
              hibaSzamlalo = 0;
              flashRequest.FlashAddress += (uint)PACKETSIZE;
              olvasott = firmwareStream.Read(flashRequest.Data, 0, PACKETSIZE);
              // Uses the chunk count before the increment: chunk 3 of a 1024-byte image with
              // PACKETSIZE 256 gives 3 * 256 / 1024 * 100 = 75. The resume file then records
              // packetIndex after the increment, which is the next chunk to send.
              byte allapotSzazalek = (byte)((double)packetIndex++ * PACKETSIZE / firmware.Length * 100d);
              DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", new object[] { allapotSzazalek });
              try
              {
                // Failing to write the resume file is only logged; the download goes on without a
                // resume point.
                File.WriteAllLines(bootLoaderFile, new string[] { verzio.ToString(), PACKETSIZE.ToString(), packetIndex.ToString() });
              }
              catch (Exception ex)
              {
                this.LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
              }
              // Bumping Verzio before _form.AddDeviceInformation makes the new progress visible.
              _deviceInformation.DBDevice.FirmwareDownloadingProgress = allapotSzazalek;
              _deviceInformation.Verzio++;
              _form.AddDeviceInformation(_dbpwd);
            }

            // The image is looked up again after every iteration; if it is no longer found,
            // progress is cleared, the resume file deleted and the call fails.
            FileInfo firmwareFile;
            bool isFirmwareHexEnc = false;
            if (GetFirmware(verzio, out firmwareFile, out isFirmwareHexEnc) < 0)
            {
              _deviceInformation.Verzio++;
              _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
              _form.AddDeviceInformation(_dbpwd);
              if (File.Exists(bootLoaderFile))
                File.Delete(bootLoaderFile);
              return isSikeres;
            }
          }
        }

        // A completed download deletes the resume file so the next update starts with an erase.
        if (File.Exists(bootLoaderFile))
        {
          File.Delete(bootLoaderFile);
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
        }
        _deviceInformation.Verzio++;
        _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
        _form.AddDeviceInformation(_dbpwd);
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
        // BOOT_LOADER goes out through Send rather than CallCommand, so success is reported
        // without reading a reply.
        _pd.Send(_pd.PacketInterpreter, new BasePacket(Command.BOOT_LOADER, DeviceAddress).ToBytes(), (DBDevice)null);
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
        isSikeres = true;
        return isSikeres;
      }
      catch (Exception ex)
      {
        this.LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
        throw ex;
      }
      finally
      {
        // Runs on every exit, so the shown progress returns to 0 even after a failure or
        // exception.
        _isDeviceInformationChanged = true;
        _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
      }
    }

    public byte[] GetAESKey()
    {
      return Encoding.ASCII.GetBytes("");
    }

    /// <summary>
    /// Two-byte check value: a byte sum seeded with 194 and an XOR seeded with 179, both over all
    /// data bytes with byte wrap-around. For data {1, 2} the sum is 197 and the XOR 176; empty data
    /// gives {194, 179}.
    /// </summary>
    public byte[] GetCRCBytes(byte[] data)
    {
      byte osszeg = 194;
      byte xor = 179;
      foreach (byte adat in data)
      {
        osszeg += adat;
        xor ^= adat;
      }
      return new byte[] { osszeg, xor };
    }

    /// <summary>
    /// Looks in FIRMWAREDIRECTORY for an image for this device type whose name carries the
    /// requested version, checking plain hex files before hexenc files, so a plain file wins when
    /// both exist. On a match it returns the version, sets fi, and sets isHexEnc for a hexenc file;
    /// otherwise it returns -1 with fi null, including when the folder is missing.
    /// </summary>
    private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
    {
      fi = null;
      isHexEnc = false;
      DirectoryInfo firmwareDirectory = new DirectoryInfo(FIRMWAREDIRECTORY);
      if (!firmwareDirectory.Exists)
        return -1;

      List<FileInfo> hexFiles = Device.GetHexFirmwareFiles(firmwareDirectory, DBDevice.EszkozTipus.Id);
      List<FileInfo> hexencFiles = Device.GetHexencFirmwareFiles(firmwareDirectory, DBDevice.EszkozTipus.Id);
      if (hexFiles.Count == 0 && hexencFiles.Count == 0)
        return -1;

      foreach (FileInfo file in hexFiles)
      {
        try
        {
          // An error while reading one name is logged and the search moves on to the next file.
          if (GetFileVersion(file) == verzio)
          {
            fi = file;
            return verzio;
          }
        }
        catch (Exception ex)
        {
          this.LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
        }
      }
      foreach (FileInfo file in hexencFiles)
      {
        try
        {
          if (GetFileVersion(file) == verzio)
          {
            fi = file;
            isHexEnc = true;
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
    /// Takes the second dot-separated part of the name as the version: a name with parts a, 17 and
    /// hex gives 17. Fewer than three parts, or a second part that is not an integer, gives 0.
    /// </summary>
    private int GetFileVersion(FileInfo file)
    {
      string[] nevReszek = file.Name.Split(new char[] { '.' });
      if (nevReszek.Length < 3)
        return 0;
      int verzio = 0;
      int.TryParse(nevReszek[1], out verzio);
      return verzio;
    }

    /// <summary>
    /// Returns the raw bytes of the matching image, or null after logging the device's hardware
    /// string when none exists; the HEXENC header is left for BootLoader to strip.
    /// </summary>
    public byte[] GetFirmwareData(byte verzio)
    {
      FileInfo firmwareFile;
      bool isHexEnc = false;
      GetFirmware(verzio, out firmwareFile, out isHexEnc);
      if (firmwareFile == null || !firmwareFile.Exists)
      {
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", new object[] { verzio });
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", new object[] { _idPacket.HardverString });
        return null;
      }
      DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", new object[] { firmwareFile.FullName });
      return File.ReadAllBytes(firmwareFile.FullName);
    }

    /// <summary>
    /// Runs once per connection before MainProcess. Identification comes first because the serial
    /// number is used in the logs and the resume file name, the pending firmware command is handled
    /// before any status or log work, and _ap, the status and both settings sets are all in place
    /// before the MainProcess steps read them.
    /// </summary>
    public override void StartProcess()
    {
      _repoTalsaTixWeatherStationNaplo = new TalsaTixWeatherStationNaploRepository(new RepositoryInfo(_dm));
      _getIDExtended(_idExtendedPacket);
      _idPacket = _idExtendedPacket.IDPacket;
      GyariSzam = _idPacket.GyariSzam;
      // A serial number of 0 in the ID reply ends the connection before anything is registered in
      // the database.
      if (_idPacket.GyariSzam == 0u)
      {
        Babilon.Szerver.Program.LogInformation("Az eszköz gyári száma az ID válaszban: 0!");
        LogInformation("Az eszköz gyári száma az ID válaszban: 0!");
        _pd.Disconnect();
        return;
      }

      Babilon.Szerver.Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", new object[] { NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id }));
      _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);
      // Restores alarm state saved in the device XML, only for types registered in the
      // constructor.
      foreach (HibaItem hibaItem in DBDevice.HibaItemList.DictHibaItem.Values)
      {
        if (_hibaItemList.DictHibaItem.ContainsKey(hibaItem.Tipus))
          _hibaItemList[hibaItem.Tipus].IsGenerated = hibaItem.IsGenerated;
      }
      _deviceInformation = new DeviceInformation(DBDevice) { Verzio = 2u };
      _dbpwd = new DisplayBasePacketWithData((byte)2, EszkozRekordId, _deviceInformation);
      // Reading resumes after the last stored file: a stored Sorszam of 41 makes both indexes 42.
      DBNaploFile3 utolsoNaploFile = _repoNaplo.UtolsoEszkozNaploFileLekerdezes((int)EszkozRekordId);
      _dtUtolsoNaploFile = utolsoNaploFile.FileDatumIdo;
      _adatbazisFileSorszam = (uint)(utolsoNaploFile.Sorszam + 1L);
      _olvasasiFileSorszam = _adatbazisFileSorszam;
      // The connection row takes the LowLevelLayer name as IP and the server time; EndProcess
      // fills in the disconnect time on this same object.
      _dbCsatlakozas = new DBCsatlakozas() { IP = _pd.LowLevelLayer.Name, DTCsatlakozas = DateTimeServer.Instance.DTNow };
      _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
      _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
      _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
      _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

      _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
      foreach (DBParancs parancs in _listCommands)
      {
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
        // Only the first firmware command found is executed. The connection is closed afterwards
        // whether it succeeded or not. A success marks the command done; a failure lowers its
        // state as in the command logic.
        if (parancs.Kod == 12u)
        {
          // State 2 is the value written for a finished command here and in _parancsElvegzoLogic.
          // With MaxErrorCount 3 a failing command at state 1 is set to -2, and it is deleted as
          // well when its old state was below ParancsAllapotHatar.
          if (BootLoader(parancs.Parameterek[0]))
          {
            _repoParancs.ParancsAllapot(parancs, 2);
            IsConnected = false;
            _pd.Disconnect();
            return;
          }
          if ((short)parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
          {
            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
            _repoParancs.ParancsTorles(parancs);
          }
          else
            _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
          // Waits one second before closing the link after a failed update.
          Thread.Sleep(1000);
          IsConnected = false;
          _pd.Disconnect();
          return;
        }
      }

      // Seeds _utolsoNaploStatus from live status; its time is replaced below by the saved state's
      // time when one exists, so any stored status log entry newer than that takes over.
      _getStatusExtended(_statusExtendedPacket);
      _utolsoNaploStatus = new BaseLogPacket();
      _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
      _utolsoNaploStatus.ILog = _statusExtendedPacket.TalsaTixWeatherStationFullStatusPacket;
      // 0 and uint.MaxValue mean no last command. Otherwise the command the device reports as last
      // is marked 2 when it has a nonzero code and its state is below 2.
      if (_idExtendedPacket.ParancsTablaRekordId != 0u && _idExtendedPacket.ParancsTablaRekordId != uint.MaxValue)
      {
        DBParancs utolsoParancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
        if (utolsoParancs.Kod > 0u && utolsoParancs.Allapot < 2)
        {
          _repoParancs.ParancsAllapot(utolsoParancs, 2);
        }
      }
      // _parancsElvegzoLogic runs this list on the first MainProcess pass without reloading it
      // unless IsUjParancs is set.
      _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
      _ap = new TalsaTixWeatherStationAllapotPacket(_statusExtendedPacket);
      _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
      _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
      // The state saved by EndProcess comes back as a hex string; only its time is used, to date
      // _utolsoNaploStatus. A parse failure is logged and the status keeps the current time.
      string allapot = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Adatbázisból kiolvasott állapot: {0}", allapot));
      if (!string.IsNullOrEmpty(allapot))
      {
        try
        {
          TalsaTixWeatherStationAllapotPacket mentettAllapot = new TalsaTixWeatherStationAllapotPacket();
          mentettAllapot.FromBytes(Packets.GetByteArrayFromHexText(allapot));
          _utolsoNaploStatus.DTDatumIdo = mentettAllapot.DTDatumIdo;
          _utolsoNaploStatus.UDatumIdo = mentettAllapot.DatumIdo;
        }
        catch (Exception ex)
        {
          this.LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
        }
      }
      (_ap.StatusBasePacket as TalsaTixWeatherStationDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
      _deviceInformation.AllapotPacket = _ap;
      // The PC settings loaded next set the periods that gate the status, ping and clock steps, so
      // they must be read before MainProcess starts.
      _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TalsaTixWeatherStationParameters;
      _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
      _calcSettingsVariables();
      _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
      _calcSettingsPCVariables();
      // For a device record dated before a fixed cut-off, 10-minute derived data is registered
      // from that cut-off when none exists yet.
      if (DBDevice.DatumIdo < new DateTime(2017, 1, 1))
      {
        DateTime elsoDatum = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdat10PercElsoDatumLekerdezes(EszkozRekordId);
        LogInformation(string.Format("MeteorologiaSzarmaztatottAdat10PercElsoKezdoDatumLekerdezes: {0}", elsoDatum.ToString()));
        if (elsoDatum == DateTime.MinValue)
          _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatRegisztracio10PercHonapra(EszkozRekordId, new DateTime(2017, 1, 1));
      }
      // Copies the status into _ap and stores it, then publishes the display record for the first
      // time.
      _refreshAllapotPacket();
      _form.AddDeviceInformation(_dbpwd);
    }

    /// <summary>
    /// One pass of the device loop; each step checks its own timer or flag. Command handling and
    /// settings run before status and log reading, and ping near the end. A CommunicationException
    /// costs a 100 ms pause; any other exception also triggers an error email, whose own failure is
    /// only logged.
    /// </summary>
    public override void MainProcess()
    {
      try
      {
        _pd.DeviceLogger = DeviceLogger;
        _dm.DatabaseLogger = DeviceLogger;
        // Start tick of this pass; _ciklusIdoRefreshLogic measures the pass length from it.
        _tickcount = Environment.TickCount;
        _deviceInformationRefreshLogic();
        _eszkozFrisstioLogic();
        _parancsElvegzoLogic();
        _beallitasLogic();
        _beallitasPCLogic();
        _statusLogic();
        _asyncParameterVerzioValaszLogic();
        _oraFrissitoLogic();
        _naploOlvasoLogicWithFileId();
        _szarmaztatottAdatGeneralasLogic();
        _szarmaztatottAdatKeszitesOraiLogic();
        _szarmaztatottAdatKeszitesNapiLogic();
        _szarmaztatottAdatKeszitesHaviLogic();
        _szarmaztatottAdatKeszites10PercLogic();
        _pingLogic();
        _ciklusIdoRefreshLogic();
      }
      catch (CommunicationException ex)
      {
        this.LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
        Thread.Sleep(100);
      }
      catch (Exception ex)
      {
        this.LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
        try
        {
          Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Main Processz hiba! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[] { NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString() }));
        }
        catch (Exception emailEx)
        {
          this.LogException(emailEx, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
        }
        Thread.Sleep(100);
      }
    }

    /// <summary>
    /// Closes the connection record, flushes the packet counters and restart count, and, when
    /// StartProcess finished, saves _ap's bytes and the device XML carrying _hibaItemList so the
    /// next StartProcess restores alarm state. Null checks let it run after a StartProcess that
    /// stopped early.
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
          {
            byte[] allapot = _ap.ToBytes();
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, allapot);
            LogInformation(string.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(allapot)));
          }
          DBDevice.HibaItemList = _hibaItemList;
          XmlExtendedDocument xml = DBDevice.SaveToXml();
          _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);
        }
        if (_deviceInformation != null)
        {
          _deviceInformation.Verzio++;
          _form.AddDeviceInformation(_dbpwd);
        }
      }
    }

    /// <summary>
    /// Drops references to the packets and records; the other fields keep their values.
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
    /// Handles received packets by their first byte, counting each one. A write-index notice can
    /// only raise the known WriteFileIndex: with 10 known, a notice of 12 sets 12 and a notice of 9
    /// is ignored. A parameter-version notice is kept for _asyncParameterVerzioValaszLogic to
    /// acknowledge on the next pass.
    /// </summary>
    public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
    {
      DBDevice.FogadottCsomagok++;
      if (rp.Packet.Length != 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
      {
        PacketAsyncWriteIndex writeIndexPacket = new PacketAsyncWriteIndex();
        BasePacketWithData packet = new BasePacketWithData(writeIndexPacket);
        packet.FromBytes(rp.Packet);
        LogDebug(string.Format("Aszinkron Új napló bejegyzés értesítés érkezett! File Index: {0}; Státuszban levő file index: {1}", writeIndexPacket.WriteIndex, _statusExtendedPacket.StatusPacket.WriteFileIndex));
        if (writeIndexPacket.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
          _statusExtendedPacket.StatusPacket.WriteFileIndex = writeIndexPacket.WriteIndex;
      }
      else if (rp.Packet.Length != 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
      {
        PacketAsyncParamsVersion paramsVersionPacket = new PacketAsyncParamsVersion();
        BasePacketWithData packet = new BasePacketWithData(paramsVersionPacket);
        packet.FromBytes(rp.Packet);
        _packetAsyncParamsVersion = paramsVersionPacket;
        _logError(string.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", paramsVersionPacket.Verzio));
      }
    }

    /// <summary>
    /// Writes both packet counters of DBDevice to the database; called from EndProcess.
    /// </summary>
    private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
    {
      _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
      _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
    }

    /// <summary>
    /// Publishes the display record at most once per 10 ms, and only when a step set
    /// _isDeviceInformationChanged; many steps set the flag instead of publishing themselves.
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
        _dtDeviceInformationRefreshLogic = DateTime.Now.AddMilliseconds(10d);
      }
    }

    /// <summary>
    /// When the record is flagged as refreshed, the link is closed if the record is gone or its
    /// serial number changed; the flag is cleared only when the record still matches.
    /// </summary>
    private void _eszkozFrisstioLogic()
    {
      if (IsDBDeviceRefreshed)
      {
        DBDevice eszkoz = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
        if (eszkoz == null)
        {
          LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
          IsConnected = false;
          _pd.Disconnect();
        }
        else if (eszkoz.GyariSzam != DBDevice.GyariSzam)
        {
          LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, eszkoz.GyariSzam));
          IsConnected = false;
          _pd.Disconnect();
        }
        else
        {
          IsDBDeviceRefreshed = false;
        }
      }
    }

    /// <summary>
    /// Runs pending commands. A ping comes first whenever any are pending; if it throws, the pass
    /// returns before the list is emptied, so the same commands are tried next pass. A command is
    /// marked 2 when its branch finishes without throwing; a thrown one is lowered by MaxErrorCount
    /// and deleted when its state was below ParancsAllapotHatar.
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
          this.LogException(ex, "_parancsElvegzoLogic", "Pingelés sikertelen!");
          return;
        }
      }
      foreach (DBParancs parancs in _listCommands)
      {
        try
        {
          LogDebug(string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
          // Code 12 runs BootLoader; a false result becomes an exception so the command takes the
          // failure path.
          if (parancs.Kod == 12u)
          {
            if (!BootLoader(parancs.Parameterek[0]))
              throw new Exception("Szoftverfrissítés sikertelen!");
            IsConnected = false;
            _pd.Disconnect();
          }
          else if (parancs.Kod == 34u)
          {
            try
            {
              _gyariAllapot(_adatbazisFileSorszam, parancs);
            }
            finally
            {
              IsConnected = false;
            }
          }
          else if (parancs.Kod == 32u)
          {
            try
            {
              _reset(parancs);
            }
            finally
            {
              IsConnected = false;
              _pd.Disconnect();
            }
          }
          else if (parancs.Kod == 36u)
          {
            try
            {
              _inic(_adatbazisFileSorszam, parancs);
            }
            finally
            {
              IsConnected = false;
              _pd.Disconnect();
            }
          }
          else if (parancs.Kod == 1u)
          {
            _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
            _deviceInformation.DBDevice.UjraindulasokSzama = 0u;
            _isDeviceInformationChanged = true;
          }
          else if (parancs.Kod == 5u)
          {
            _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
            _deviceInformation.DBDevice.KuldottCsomagok = 0u;
            _deviceInformation.DBDevice.FogadottCsomagok = 0u;
            _isDeviceInformationChanged = true;
          }
          else if (parancs.Kod == 72u)
          {
            _sendDateTime(parancs);
            _dtSzarmaztatottAdatGeneralasLogic = DateTime.MinValue;
            _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.MinValue;
            _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.MinValue;
            _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.MinValue;
          }
          else if (parancs.Kod == 40u)
          {
            _sleep(parancs);
          }
          else if (parancs.Kod == 68u)
          {
            TalsaTixWeatherStationParameters beallitasok = new TalsaTixWeatherStationParameters();
            beallitasok.FromBytes(parancs.Parameterek);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, beallitasok);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
            {
              _setSettingsAll(beallitasok, parancs);
            }
          }
          else if (parancs.Kod == 304u)
          {
            int port = BitConverter.ToInt32(parancs.Parameterek, 0);
            _atkuldesMasikSzerverre(port, parancs);
          }
          else if (parancs.Kod < 255u)
          {
            BasePacketWithDataArray valasz = new BasePacketWithDataArray();
            valasz.Adatok = new byte[0];
            CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), valasz, Timeout, parancs);
          }
          else
          {
            byte parancsKod = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);
            BasePacketWithDataArray valasz = new BasePacketWithDataArray();
            valasz.Adatok = new byte[0];
            CallCommand(new BasePacketWithDataArray(parancsKod, parancs.Parameterek), valasz, Timeout, parancs);
          }
          // Stores any reply text the command left in parancs.Valasz.
          _repoParancs.ParancsAllapot(parancs, 2);
          if (!string.IsNullOrEmpty(parancs.Valasz))
            _repoParancs.ParancsValasz(parancs);
        }
        catch (Exception ex)
        {
          try
          {
            // With MaxErrorCount 3 a command at state 0 becomes -3; whether it is also deleted
            // depends on its old state against ParancsAllapotHatar. An error while updating state
            // is logged separately, and the original error is still logged after it.
            if (parancs.Allapot < Babilon.Szerver.ConfigSettings.ParancsAllapotHatar)
            {
              _repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
              _repoParancs.ParancsTorles(parancs);
            }
            else
            {
              _repoParancs.ParancsAllapot(parancs, (short)(parancs.Allapot - MaxErrorCount));
            }
          }
          catch (Exception allapotEx)
          {
            this.LogException(allapotEx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
          }
          this.LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
        }
      }
      // Emptied even when some commands failed; failed ones come back only through a reload.
      _listCommands.Clear();
    }

    /// <summary>
    /// At most every 5 s, reconciles settings. A new-settings flag reloads them from the database
    /// when the stored version changed. Then a device ParamsVersion of 65534 pulls the device's
    /// settings into the database, and any other difference from _beallitasVerzio pushes the
    /// database settings to the device.
    /// </summary>
    private void _beallitasLogic()
    {
      if (_dtBeallitasLogic < DateTime.Now)
      {
        if (IsUjBeallitas)
        {
          LogDebug("Van új beállítás");
          ushort verzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
          if (verzio != _beallitasVerzio)
          {
            _beallitasVerzio = verzio;
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as TalsaTixWeatherStationParameters;
            _calcSettingsVariables();
          }
          IsUjBeallitas = false;
        }
        if (_statusExtendedPacket.StatusPacket.ParamsVersion == 65534)
        {
          _getSettingsAll();
        }
        else if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
        {
          LogInformation(string.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
          _setSettingsAll(_settingsPacket, null);
        }
        _dtBeallitasLogic = DateTime.Now.AddSeconds(5d);
      }
    }

    /// <summary>
    /// Only logs the settings as XML; unlike _calcSettingsPCVariables it sets no fields.
    /// </summary>
    private void _calcSettingsVariables()
    {
      LogInformation(string.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
    }

    /// <summary>
    /// Reads all settings from the device and saves them, then writes the version read back from
    /// the database to the device and to the local status copy, so the next _beallitasLogic pass
    /// sees the versions equal.
    /// </summary>
    private void _getSettingsAll()
    {
      _getSettings(_settingsPacket);
      _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, _settingsPacket);
      LogInformation(string.Format("Paraméterek: {0}; ", _settingsPacket.SaveToXmlDocument().OuterXml));
      _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
      _setSettingsVersion(_beallitasVerzio);
      _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
    }

    /// <summary>
    /// Stamps the current database version into the packet before sending and copies it to the
    /// local status, which keeps _beallitasLogic from resending on its next pass.
    /// </summary>
    private void _setSettingsAll(TalsaTixWeatherStationParameters p, DBParancs parancs = null)
    {
      _settingsPacket = p;
      _settingsPacket.Verzio = _beallitasVerzio;
      _setSettings(_settingsPacket, parancs);
      _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
    }

    /// <summary>
    /// Answers a parameter-version notice with PARAMETER_VALASZ and then adopts the reported
    /// version, so _beallitasLogic compares against it. Clearing the field makes this happen once
    /// per notice; exceptions go back to MainProcess.
    /// </summary>
    private void _asyncParameterVerzioValaszLogic()
    {
      try
      {
        if (_packetAsyncParamsVersion != null)
        {
          CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout, null);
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

    /// <summary>
    /// At most every 5 s, reloads the PC settings when flagged, recomputes the fields taken from
    /// them and marks the display for refresh.
    /// </summary>
    private void _beallitasPCLogic()
    {
      if (_dtBeallitasPCLogic < DateTime.Now)
      {
        if (IsUjBeallitasPC)
        {
          LogDebug("Van új PC beállítás");
          _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
          _calcSettingsPCVariables();
          IsUjBeallitasPC = false;
          _isDeviceInformationChanged = true;
        }
        _dtBeallitasPCLogic = DateTime.Now.AddSeconds(5d);
      }
    }

    /// <summary>
    /// Copies periods and alarm flags out of the PC settings. Coordinates have dots replaced by
    /// commas before double.TryParse, which uses the current culture, so they parse as decimals
    /// where the comma is the decimal separator; a value that fails to parse leaves its field at 0.
    /// </summary>
    private void _calcSettingsPCVariables()
    {
      LogInformation(string.Format("PC paraméterek: {0}", _settingsPacketPC.SaveToXmlDocument().OuterXml));
      _datumIdoPontositasPeriodusIdo = _settingsPacketPC.DatumIdoPontositasPeriodusIdo;
      _pingLogicPeriodusIdo = _settingsPacketPC.PingLogicPeriodusIdo;
      _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
      _isTeruletFigyeles = _settingsPacketPC.IsTeruletfigyeles;
      double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_SZELESSEG].Value.Replace('.', ','), out psz1);
      double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG].Value.Replace('.', ','), out ph1);
      double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_SZELESSEG].Value.Replace('.', ','), out psz2);
      double.TryParse(_settingsPacketPC[ParameterNamePC.TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG].Value.Replace('.', ','), out ph2);
      _isMozgasRiasztas = _settingsPacketPC.IsMozgasRiasztas;
      _isTapfeszultsegRiasztas = _settingsPacketPC.IsTapfeszultsegRiasztas;
      _isHivasRiasztas = _settingsPacketPC.IsHivasRiasztas;
      _isFenyerzekeloRiasztas = _settingsPacketPC.IsFenyerzekeloRiasztas;
      _isAllomasDolesRiasztas = _settingsPacketPC.IsAllomasDolesRiasztas;
      _isHoParaRiasztas = _settingsPacketPC.IsHoParaRiasztas;
      _isNyomasRiasztas = _settingsPacketPC.IsNyomasRiasztas;
      _isTalajnedvesseg1Riasztas = _settingsPacketPC.IsTalajnedvesseg1Riasztas;
      _isTalajnedvesseg2Riasztas = _settingsPacketPC.IsTalajnedvesseg2Riasztas;
      _isTalajnedvesseg3Riasztas = _settingsPacketPC.IsTalajnedvesseg3Riasztas;
      _isPiranometerRiasztas = _settingsPacketPC.IsPiranometerRiasztas;
      _isLevelRiasztas = _settingsPacketPC.IsLevelRiasztas;
      _isCsapadekRiasztas = _settingsPacketPC.IsCsapadekRiasztas;
      _isSzelsebessegRiasztas = _settingsPacketPC.IsSzelsebessegRiasztas;
      _isSzeliranyRiasztas = _settingsPacketPC.IsSzeliranyRiasztas;
      _isHoRiasztas = _settingsPacketPC.IsHoRiasztas;
    }

    /// <summary>
    /// With a period of 60 the live status is read and pushed into _ap, and the next read is due 60
    /// s later; a period of 0 turns it off.
    /// </summary>
    private void _statusLogic()
    {
      if (_statuszLekerdezesPeriodusIdo > 0u && _dtStatusLogic < DateTime.Now)
      {
        _getStatusExtended(_statusExtendedPacket);
        _refreshAllapotPacketFromStatusz();
        _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
      }
    }

    /// <summary>
    /// Sends the server clock in UTC on the same pattern; a period of 0 turns it off.
    /// </summary>
    private void _oraFrissitoLogic()
    {
      if (_datumIdoPontositasPeriodusIdo > 0u && _dtOraFrissitoLogic < DateTime.Now)
      {
        _sendDateTime(null);
        _dtOraFrissitoLogic = DateTime.Now.AddSeconds(_datumIdoPontositasPeriodusIdo);
      }
    }

    /// <summary>
    /// Registers monthly derived data records, one month per run. With no monthly record yet it
    /// registers from the device record date and checks again in 60 s if the newest log file is in
    /// another month, else in an hour. When the newest log file is later and in another month than
    /// the last registered start, the next month is registered and checked again in 60 s. Otherwise
    /// it waits until 00:30 tomorrow; an error retries in an hour.
    /// </summary>
    private void _szarmaztatottAdatGeneralasLogic()
    {
      if (_dtSzarmaztatottAdatGeneralasLogic < DateTime.Now)
      {
        try
        {
          DateTime haviUtolsoKezdoDatumIdo = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatHaviUtolsoKezdoDatumLekerdezes(EszkozRekordId);
          LogInformation(string.Format("_szarmaztatottAdatGeneralasLogic HaviUtolsoKezdoDatumIdo: {0}", haviUtolsoKezdoDatumIdo.ToString()));
          LogInformation(string.Format("_szarmaztatottAdatGeneralasLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
          if (haviUtolsoKezdoDatumIdo == DateTime.MinValue)
          {
            _szarmaztatottAdatRegisztracio(DBDevice.DatumIdo);
            if (_dtUtolsoNaploFile != DateTime.MinValue && _dtUtolsoNaploFile.Month != DBDevice.DatumIdo.Month)
              _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(60d);
            else
              _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddHours(1d);
          }
          else if (_dtUtolsoNaploFile > haviUtolsoKezdoDatumIdo && _dtUtolsoNaploFile.Month != haviUtolsoKezdoDatumIdo.Month)
          {
            // With the last registered start in month 3 and the newest log in month 5, this
            // registers month 4, then month 5 a minute later, then drops to the daily wait.
            _szarmaztatottAdatRegisztracio(haviUtolsoKezdoDatumIdo.AddMonths(1));
            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddSeconds(60d);
          }
          else
          {
            _dtSzarmaztatottAdatGeneralasLogic = DateTime.Today.AddDays(1d).AddMinutes(30d);
          }
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_szarmaztatottAdatGeneralasLogic", "");
          _dtSzarmaztatottAdatGeneralasLogic = DateTime.Now.AddMinutes(60d);
        }
      }
    }

    /// <summary>
    /// The static lock keeps registrations from different instances from running at once; errors
    /// are logged and swallowed so the caller still sets its timer.
    /// </summary>
    private void _szarmaztatottAdatRegisztracio(DateTime kezdoDatumIdo)
    {
      lock (lockSzarmaztatottAdatRegisztracio)
      {
        try
        {
          LogInformation(string.Format("_szarmaztatottAdatRegisztracio DatumIdo: {0}", kezdoDatumIdo.ToString()));
          _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatRegisztracio(EszkozRekordId, kezdoDatumIdo);
          LogInformation("_szarmaztatottAdatRegisztracio sikeres");
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_szarmaztatottAdatRegisztracio", "");
        }
      }
    }

    /// <summary>
    /// Builds one pending hourly record per run, looked up one hour before the newest log time,
    /// from the measurement rows in its range; its state is 3 when there were none, else 2. It
    /// tries again after 5 s to work through a backlog. With nothing pending it waits until two
    /// minutes past the next hour if the newest log is in the current hour, otherwise one minute;
    /// with no log at all, an hour.
    /// </summary>
    private void _szarmaztatottAdatKeszitesOraiLogic()
    {
      if (_dtSzarmaztatottAdatKeszitesOraiLogic < DateTime.Now)
      {
        try
        {
          if (_dtUtolsoNaploFile != DateTime.MinValue)
          {
            LogInformation(string.Format("_szarmaztatottAdatKeszitesOraiLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
            DBMeteorologiaSzarmaztatottAdatOrai oraiAdat = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatOraiFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddHours(-1d));
            if (oraiAdat != null)
            {
              LogInformation(string.Format("_szarmaztatottAdatKeszitesOraiLogic entity: {0}", oraiAdat.ToStringAll()));
              List<TalsaTixWeatherStationDBNaploMeresRekord> meresek = _repoTalsaTixWeatherStationNaplo.TalsaTixWeatherStationMeresLekerdezes(EszkozRekordId, oraiAdat.KezdoDatumIdo, oraiAdat.VegDatumIdo);
              ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatOraiLetrehozas(oraiAdat, meresek.ToList<IMeteorologiaMeres>());
              if (meresek.Count == 0)
                oraiAdat.Allapot = 3;
              else
                oraiAdat.Allapot = 2;
              _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatOraiGeneralva(oraiAdat);
              LogInformation(string.Format("_szarmaztatottAdatKeszitesOraiLogic sikeres: {0}", oraiAdat.ToStringAll()));
              _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddSeconds(5d);
            }
            else if (_dtUtolsoNaploFile.Hour == DateTime.Now.Hour)
            {
              // At 14:37 this gives 15:37 minus 37 minutes plus 2, that is 15:02.
              _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1d).AddMinutes(-DateTime.Now.Minute).AddMinutes(2d);
            }
            else
            {
              _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddMinutes(1d);
            }
          }
          else
          {
            _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1d);
          }
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_szarmaztatottAdatKeszitesOraiLogic", "");
          _dtSzarmaztatottAdatKeszitesOraiLogic = DateTime.Now.AddHours(1d);
        }
      }
    }

    /// <summary>
    /// Builds one pending daily record from its hourly records, looked up one day before the newest
    /// log. The range ends one minute before VegDatumIdo so an hour starting at the end is not
    /// counted. Fewer than 24 hourly records leave the record unsaved and retry in an hour; a full
    /// day is saved with state 2 and the next tried after 20 s. Nothing pending, no log or an error
    /// waits 12 hours.
    /// </summary>
    private void _szarmaztatottAdatKeszitesNapiLogic()
    {
      if (_dtSzarmaztatottAdatKeszitesNapiLogic < DateTime.Now)
      {
        try
        {
          if (_dtUtolsoNaploFile != DateTime.MinValue)
          {
            LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
            DBMeteorologiaSzarmaztatottAdatNapi napiAdat = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatNapiFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddDays(-1d));
            if (napiAdat != null)
            {
              LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic entity: {0}", napiAdat.ToStringAll()));
              List<DBMeteorologiaSzarmaztatottAdatOrai> oraiAdatok = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatOraiLekerdezes(EszkozRekordId, new FilterDateTime(napiAdat.KezdoDatumIdo, napiAdat.VegDatumIdo.AddMinutes(-1d)));
              ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatNapiLetrehozas(napiAdat, oraiAdatok.ToList<ADBMeteorologiaSzarmaztatottAdat>());
              if (oraiAdatok.Count < 24)
              {
                LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic Nincs legenerálva az összes órai származtatott adat az adott napra! count: {0}", oraiAdatok.Count));
                _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(1d);
              }
              else
              {
                napiAdat.Allapot = 2;
                _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatNapiGeneralva(napiAdat);
                LogInformation(string.Format("_szarmaztatottAdatKeszitesNapiLogic sikeres: {0}", napiAdat.ToStringAll()));
                _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddSeconds(20d);
              }
            }
            else
            {
              _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12d);
            }
          }
          else
          {
            _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12d);
          }
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_szarmaztatottAdatKeszitesNapiLogic", "");
          _dtSzarmaztatottAdatKeszitesNapiLogic = DateTime.Now.AddHours(12d);
        }
      }
    }

    /// <summary>
    /// Same pattern per month from daily records. A month needs one daily record per day, except
    /// the device's first month, which counts from its start day: a 31-day month with DatumIdo on
    /// day 10 needs 31 - 10 + 1 = 22. A short month retries in 12 hours; a complete one is saved
    /// with state 2 and the next tried after 20 s.
    /// </summary>
    private void _szarmaztatottAdatKeszitesHaviLogic()
    {
      if (_dtSzarmaztatottAdatKeszitesHaviLogic < DateTime.Now)
      {
        try
        {
          if (_dtUtolsoNaploFile != DateTime.MinValue)
          {
            LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
            DBMeteorologiaSzarmaztatottAdatHavi haviAdat = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatHaviFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddMonths(-1));
            if (haviAdat != null)
            {
              LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic entity: {0}", haviAdat.ToStringAll()));
              List<DBMeteorologiaSzarmaztatottAdatNapi> napiAdatok = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatNapiLekerdezes(EszkozRekordId, new FilterDateTime(haviAdat.KezdoDatumIdo, haviAdat.VegDatumIdo.AddMinutes(-1d)));
              ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdatHaviLetrehozas(haviAdat, napiAdatok.ToList<ADBMeteorologiaSzarmaztatottAdat>());
              int napokSzama = DateTime.DaysInMonth(haviAdat.KezdoDatumIdo.Year, haviAdat.KezdoDatumIdo.Month);
              if (DBDevice.DatumIdo.Year == haviAdat.KezdoDatumIdo.Year && DBDevice.DatumIdo.Month == haviAdat.KezdoDatumIdo.Month)
              {
                napokSzama = napokSzama - DBDevice.DatumIdo.Day + 1;
              }
              if (napiAdatok.Count < napokSzama)
              {
                LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic Nincs legenerálva az összes napi származtatott adat az adott hónapra! count: {0}", napiAdatok.Count));
                _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12d);
              }
              else
              {
                haviAdat.Allapot = 2;
                _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdatHaviGeneralva(haviAdat);
                LogInformation(string.Format("_szarmaztatottAdatKeszitesHaviLogic sikeres: {0}", haviAdat.ToStringAll()));
                _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddSeconds(20d);
              }
            }
            else
            {
              _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12d);
            }
          }
          else
          {
            _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12d);
          }
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_szarmaztatottAdatKeszitesHaviLogic", "");
          _dtSzarmaztatottAdatKeszitesHaviLogic = DateTime.Now.AddHours(12d);
        }
      }
    }

    /// <summary>
    /// Same as the hourly step with a ten-minute look-back: a pending record is filled from
    /// measurements, state 3 when empty, and the next tried after 5 s; nothing pending waits 5
    /// minutes, no log or an error 10 minutes.
    /// </summary>
    private void _szarmaztatottAdatKeszites10PercLogic()
    {
      if (_dtSzarmaztatottAdatKeszites10PercLogic < DateTime.Now)
      {
        try
        {
          if (_dtUtolsoNaploFile != DateTime.MinValue)
          {
            LogInformation(string.Format("_szarmaztatottAdatKeszites10PercLogic _dtUtolsoNaploFile: {0}", _dtUtolsoNaploFile.ToString()));
            DBMeteorologiaSzarmaztatottAdat10Perc tizPercesAdat = _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdat10PercFuggoLekerdezes(EszkozRekordId, _dtUtolsoNaploFile.AddMinutes(-10d));
            if (tizPercesAdat != null)
            {
              LogInformation(string.Format("_szarmaztatottAdatKeszites10PercLogic entity: {0}", tizPercesAdat.ToStringAll()));
              List<TalsaTixWeatherStationDBNaploMeresRekord> meresek = _repoTalsaTixWeatherStationNaplo.TalsaTixWeatherStationMeresLekerdezes(EszkozRekordId, tizPercesAdat.KezdoDatumIdo, tizPercesAdat.VegDatumIdo);
              ADBMeteorologiaSzarmaztatottAdat.SzarmaztatottAdat10PercLetrehozas(tizPercesAdat, meresek.ToList<IMeteorologiaMeres>());
              if (meresek.Count == 0)
                tizPercesAdat.Allapot = 3;
              else
                tizPercesAdat.Allapot = 2;
              _repoMeteorologiaSzarmaztatottAdat.MeteorologiaSzarmaztatottAdat10PercGeneralva(tizPercesAdat);
              LogInformation(string.Format("_szarmaztatottAdatKeszites10PercLogic sikeres: {0}", tizPercesAdat.ToStringAll()));
              _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddSeconds(5d);
            }
            else
            {
              _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(5d);
            }
          }
          else
          {
            _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(10d);
          }
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_szarmaztatottAdatKeszites10PercLogic", "");
          _dtSzarmaztatottAdatKeszites10PercLogic = DateTime.Now.AddMinutes(10d);
        }
      }
    }

    /// <summary>
    /// A ping that throws ends the connection; the next ping is scheduled either way, and a period
    /// of 0 turns it off.
    /// </summary>
    private void _pingLogic()
    {
      if (_pingLogicPeriodusIdo > 0u && _dtPingLogic < DateTime.Now)
      {
        try
        {
          _ping();
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_pingLogic", "");
          IsConnected = false;
          _pd.Disconnect();
        }
        _dtPingLogic = DateTime.Now.AddSeconds(_pingLogicPeriodusIdo);
      }
    }

    /// <summary>
    /// Reads at most one log file per pass, while the read index is below the device's
    /// WriteFileIndex. A good file is stored, then the indexes advance and its actions run. A
    /// device error code, a damaged flag or a malformed reply becomes a LogException, and the file
    /// is stored as a damaged placeholder and skipped. Database and other errors are logged,
    /// emailed and rethrown, communication errors only logged and rethrown, all without advancing,
    /// so the same file is requested again.
    /// </summary>
    private void _naploOlvasoLogicWithFileId()
    {
      if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
      {
        byte[] fileAdat = new byte[0];
        LogFileWithFileId logFile = new LogFileWithFileId();
        try
        {
          try
          {
            LogReadResponseWithFileId valasz = _getLogFileWithFileId(_olvasasiFileSorszam);
            // Queued write-index notices are discarded because the reply's WriteIndex replaces the
            // known value right after.
            _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
            _statusExtendedPacket.StatusPacket.WriteFileIndex = valasz.WriteIndex;
            if (valasz.Error == 0)
            {
              logFile.FromBytes(valasz.FileAdat);
              fileAdat = logFile.Adat;
              // A file flagged Serult 2 goes down the damaged path even though the device reported
              // no error.
              if (logFile.Serult == 2)
                throw new LogException((byte)2, LogError.GetLogErrorString(2));
              // Stored before the index moves, so if storing throws _olvasasiFileSorszam is
              // unchanged.
              _naploFileAdatbazisbaIrasa(logFile);
              if (logFile.LogFileHeader.DTDatumIdo > _dtUtolsoNaploFile)
                _dtUtolsoNaploFile = logFile.LogFileHeader.DTDatumIdo;
              _olvasasiFileSorszam++;
              _adatbazisFileSorszam = _olvasasiFileSorszam;
              _naploFileAction(logFile, false);
            }
            else
            {
              fileAdat = valasz.FileAdat;
              // Device error codes 1 to 7 each map to a fixed Serult value and any other code to
              // 254; that value marks the damage in the stored placeholder.
              switch (valasz.Error)
              {
                case 1:
                  logFile.Serult = 8;
                  break;
                case 2:
                  logFile.Serult = 9;
                  break;
                case 3:
                  logFile.Serult = 10;
                  break;
                case 4:
                  logFile.Serult = 11;
                  break;
                case 5:
                  logFile.Serult = 12;
                  break;
                case 6:
                  logFile.Serult = 15;
                  break;
                case 7:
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
            // A reply that fails to parse is treated as a damaged file with Serult 4.
            throw new LogException((byte)4, LogError.GetLogErrorString(4));
          }
        }
        catch (LogException ex)
        {
          this.LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
          // The placeholder keeps the raw bytes and the current server time, and the read index
          // moves past it so one bad file cannot stall reading.
          LogFileWithFileId serultFile = new LogFileWithFileId() { Serult = ex.Serult };
          serultFile.Adat = fileAdat;
          serultFile.LogFileHeader.FileIndex = _olvasasiFileSorszam;
          serultFile.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
          serultFile.LogFileHeader.DTDatumIdo = serultFile.LogFileHeader.DateTime.ToDateTime();
          _olvasasiFileSorszam++;
          try
          {
            _dm.DBPort.BeginTransaction(true);
            DBNaploFile3 naploFile = new DBNaploFile3((int)EszkozRekordId, (long)serultFile.LogFileHeader.FileIndex, serultFile.LogFileHeader.ReadFileIndex, (short)serultFile.LogFileHeader.LogFileCount, (int)serultFile.LogFileHeader.LogFileLength, (short)serultFile.LogFileHeader.SzoftverVerzio, (short)serultFile.CRC[0], (short)serultFile.CRC[1], serultFile.LogFileHeader.DTDatumIdo, serultFile.Serult, _statusExtendedPacket.StatusPacket.WriteFileIndex, serultFile.Adat);
            _repoNaplo.NaploFileRegisztracio(naploFile);
            _dm.DBPort.Commit();
            _adatbazisFileSorszam = _olvasasiFileSorszam;
            _getStatusExtended(_statusExtendedPacket);
            // For Serult 8, 13 or 10 the read index jumps forward to WriteFileIndex minus
            // MaxNaploIndex when that is larger: WriteFileIndex 1500, MaxNaploIndex 1000 and read
            // index 300 give 500.
            if (ex.Serult == 8 || ex.Serult == 13 || ex.Serult == 10)
            {
              if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex && _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex > _olvasasiFileSorszam)
                _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
              LogInformation(string.Format("OlvasásiFileSorszám átállítása {0}-re", _olvasasiFileSorszam));
            }
          }
          catch (Exception dbEx)
          {
            // If the placeholder cannot be stored, the transaction is rolled back and the link
            // closed; _adatbazisFileSorszam keeps its old value.
            _dm.DBPort.Rollback();
            this.LogException(dbEx, "_naploOlvasoLogic", string.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
            IsConnected = false;
            _pd.Disconnect();
          }
          try
          {
            Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[] { NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString() }));
          }
          catch (Exception emailEx)
          {
            this.LogException(emailEx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
          }
        }
        catch (DBException ex)
        {
          this.LogException(ex, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
          try
          {
            Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[] { NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString() }));
          }
          catch (Exception emailEx)
          {
            this.LogException(emailEx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
          }
          throw ex;
        }
        catch (CommunicationException ex)
        {
          this.LogException(ex, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
          throw ex;
        }
        catch (Exception ex)
        {
          this.LogException(ex, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
          try
          {
            Babilon.Szerver.Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", new object[] { NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex.ToString() }));
          }
          catch (Exception emailEx)
          {
            this.LogException(emailEx, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
          }
          throw ex;
        }
        finally
        {
          // Runs after every attempt: refreshes the unsynced count, rebuilds _ap from the newest
          // status entry only when that entry is not older than _ap's time, and flags the display
          // for refresh.
          _setSzinkronizalatlanNaplokSzama();
          if (_utolsoNaploStatus.DTDatumIdo >= _ap.DTDatumIdo)
          {
            _refreshAllapotPacket();
          }
          _isDeviceInformationChanged = true;
        }
      }
    }

    /// <summary>
    /// Stores one log file and its entries in a single transaction: the file row, one row per entry
    /// and any alarm notifications. A failure rolls back and rethrows, so
    /// _naploOlvasoLogicWithFileId retries the file. The file row is built before
    /// FileAdatKibontasWithFileId, and the loop then walks lf.BaseLogArray.
    /// </summary>
    private void _naploFileAdatbazisbaIrasa(LogFileWithFileId lf)
    {
      long rekordId = 0L;
      try
      {
        DBNaploFile3 naploFile = new DBNaploFile3((int)EszkozRekordId, (long)lf.LogFileHeader.FileIndex, lf.LogFileHeader.ReadFileIndex, (short)lf.LogFileHeader.LogFileCount, (int)lf.LogFileHeader.LogFileLength, (short)lf.LogFileHeader.SzoftverVerzio, (short)lf.CRC[0], (short)lf.CRC[1], lf.LogFileHeader.DTDatumIdo, lf.Serult, _statusExtendedPacket.StatusPacket.WriteFileIndex, lf.Adat);
        LogFileWithFileId.FileAdatKibontasWithFileId(lf);
        _dm.BeginTransaction(true);
        _repoNaplo.NaploFileRegisztracio(naploFile);
        foreach (BaseLogPacket logPacket in lf.BaseLogArray)
        {
          if (logPacket.ILog is TalsaTixWeatherStationFullStatusPacket)
          {
            // Keeps the newest full status entry for _refreshAllapotPacket.
            if (logPacket.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
            {
              _utolsoNaploStatus = logPacket;
            }
          }
          List<IDbDataParameter> parameters = new List<IDbDataParameter>();
          string sql = _createRekordSqlWithFileId(logPacket, lf, out parameters);
          // Entries of log type 10 produce no SQL and no row.
          if (!string.IsNullOrEmpty(sql))
            rekordId = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameters);

          // Log types come in raise and clear pairs for one alarm. A raise registers a
          // notification under the alarm's type and sets IsGenerated; a clear registers the next
          // code and resets it; each happens only on a change of state and only with the alarm's
          // flag set. Type 60 with _isMozgasRiasztas on registers 508, a second 60 does nothing,
          // and 61 then registers 509 and resets it.
          switch (logPacket.LogTipus)
          {
            case 60:
              if (_isMozgasRiasztas && !_hibaItemList[508].IsGenerated)
              {
                // The message text is only written to the log; the notification row gets empty
                // strings.
                string uzenet = LogType.GetErtesitesUzenet(508, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 508, logPacket.DTDatumIdo, "", "");
                _hibaItemList[508].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 61:
              if (_isMozgasRiasztas && _hibaItemList[508].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(509, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 509, logPacket.DTDatumIdo, "", "");
                _hibaItemList[508].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 62:
              {
                // Type 62 takes its direction from IsTap in the entry's status packet instead of a
                // second log type: true raises 526, false clears it with 527.
                TalsaTixWeatherStationFullStatusPacket statusz = logPacket.ILog as TalsaTixWeatherStationFullStatusPacket;
                if (statusz.IsTap)
                {
                  if (_isTapfeszultsegRiasztas && !_hibaItemList[526].IsGenerated)
                  {
                    string uzenet = LogType.GetErtesitesUzenet(526, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 526, logPacket.DTDatumIdo, "", "");
                    _hibaItemList[526].IsGenerated = true;
                    DeviceLogger.AddLog(LogLevel.Information, uzenet);
                  }
                }
                else
                {
                  if (_isTapfeszultsegRiasztas && _hibaItemList[526].IsGenerated)
                  {
                    string uzenet = LogType.GetErtesitesUzenet(527, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                    _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 527, logPacket.DTDatumIdo, "", "");
                    _hibaItemList[526].IsGenerated = false;
                    DeviceLogger.AddLog(LogLevel.Information, uzenet);
                  }
                }
              }
              break;
            case 64:
              if (_isHivasRiasztas && !_hibaItemList[512].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(512, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 512, logPacket.DTDatumIdo, "", "");
                _hibaItemList[512].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 65:
              if (_isHivasRiasztas && _hibaItemList[512].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(513, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 513, logPacket.DTDatumIdo, "", "");
                _hibaItemList[512].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 66:
              if (_isFenyerzekeloRiasztas && !_hibaItemList[516].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(516, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 516, logPacket.DTDatumIdo, "", "");
                _hibaItemList[516].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 67:
              if (_isFenyerzekeloRiasztas && _hibaItemList[516].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(517, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 517, logPacket.DTDatumIdo, "", "");
                _hibaItemList[516].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 68:
              if (_isAllomasDolesRiasztas && !_hibaItemList[765].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(765, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 765, logPacket.DTDatumIdo, "", "");
                _hibaItemList[765].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 69:
              if (_isAllomasDolesRiasztas && _hibaItemList[765].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(766, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 766, logPacket.DTDatumIdo, "", "");
                _hibaItemList[765].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 70:
              if (_isHoParaRiasztas && !_hibaItemList[743].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(743, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 743, logPacket.DTDatumIdo, "", "");
                _hibaItemList[743].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 71:
              if (_isHoParaRiasztas && _hibaItemList[743].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(744, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 744, logPacket.DTDatumIdo, "", "");
                _hibaItemList[743].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 72:
              if (_isNyomasRiasztas && !_hibaItemList[745].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(745, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 745, logPacket.DTDatumIdo, "", "");
                _hibaItemList[745].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 73:
              if (_isNyomasRiasztas && _hibaItemList[745].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(746, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 746, logPacket.DTDatumIdo, "", "");
                _hibaItemList[745].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 78:
              if (_isPiranometerRiasztas && !_hibaItemList[751].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(751, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 751, logPacket.DTDatumIdo, "", "");
                _hibaItemList[751].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 79:
              if (_isPiranometerRiasztas && _hibaItemList[751].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(752, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 752, logPacket.DTDatumIdo, "", "");
                _hibaItemList[751].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 80:
              if (_isLevelRiasztas && !_hibaItemList[753].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(753, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 753, logPacket.DTDatumIdo, "", "");
                _hibaItemList[753].IsGenerated = true;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 81:
              if (_isLevelRiasztas && _hibaItemList[753].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(754, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 754, logPacket.DTDatumIdo, "", "");
                _hibaItemList[753].IsGenerated = false;
                DeviceLogger.AddLog(LogLevel.Information, uzenet);
              }
              break;
            case 82:
              if (_isCsapadekRiasztas && !_hibaItemList[755].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(755, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 755, logPacket.DTDatumIdo, "", "");
                _hibaItemList[755].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 83:
              if (_isCsapadekRiasztas && _hibaItemList[755].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(756, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 756, logPacket.DTDatumIdo, "", "");
                _hibaItemList[755].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
            case 84:
              if (_isSzelsebessegRiasztas && !_hibaItemList[757].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(757, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 757, logPacket.DTDatumIdo, "", "");
                _hibaItemList[757].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 85:
              if (_isSzelsebessegRiasztas && _hibaItemList[757].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(758, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 758, logPacket.DTDatumIdo, "", "");
                _hibaItemList[757].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
            case 86:
              if (_isSzeliranyRiasztas && !_hibaItemList[759].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(759, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 759, logPacket.DTDatumIdo, "", "");
                _hibaItemList[759].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 87:
              if (_isSzeliranyRiasztas && _hibaItemList[759].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(760, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 760, logPacket.DTDatumIdo, "", "");
                _hibaItemList[759].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
            case 90:
              if (_isHoRiasztas && !_hibaItemList[763].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(763, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 763, logPacket.DTDatumIdo, "", "");
                _hibaItemList[763].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 91:
              if (_isHoRiasztas && _hibaItemList[763].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(764, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 764, logPacket.DTDatumIdo, "", "");
                _hibaItemList[763].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
            case 74:
              if (_isTalajnedvesseg1Riasztas && !_hibaItemList[747].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(747, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 747, logPacket.DTDatumIdo, "", "");
                _hibaItemList[747].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 75:
              if (_isTalajnedvesseg1Riasztas && _hibaItemList[747].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(748, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 748, logPacket.DTDatumIdo, "", "");
                _hibaItemList[747].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
            case 76:
              if (_isTalajnedvesseg2Riasztas && !_hibaItemList[749].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(749, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 749, logPacket.DTDatumIdo, "", "");
                _hibaItemList[749].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 77:
              if (_isTalajnedvesseg2Riasztas && _hibaItemList[749].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(750, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 750, logPacket.DTDatumIdo, "", "");
                _hibaItemList[749].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
            case 88:
              if (_isTalajnedvesseg3Riasztas && !_hibaItemList[761].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(761, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 761, logPacket.DTDatumIdo, "", "");
                _hibaItemList[761].IsGenerated = true;
                LogInformation(uzenet);
              }
              break;
            case 89:
              if (_isTalajnedvesseg3Riasztas && _hibaItemList[761].IsGenerated)
              {
                string uzenet = LogType.GetErtesitesUzenet(762, DBDevice.Nev, DateTimeServer.Instance.DTNowString);
                _repoErtesites.ErtesitesRegisztracio(EszkozRekordId, 762, logPacket.DTDatumIdo, "", "");
                _hibaItemList[761].IsGenerated = false;
                LogInformation(uzenet);
              }
              break;
          }
        }
        _dm.Commit();
      }
      catch (Exception ex)
      {
        _dm.Rollback();
        this.LogException(ex, "_naploFileAdatbazisbaIrasa", "Hiba a napló file adatbázisba írásakor!");
        throw ex;
      }
    }

    /// <summary>
    /// Runs after the file is committed: a type 1 entry adds one restart, and a type 130
    /// measurement refreshes _ap. Errors are logged and not rethrown, since the file is already
    /// stored and the index advanced.
    /// </summary>
    private void _naploFileAction(LogFileWithFileId logFile, bool isLyuk = false)
    {
      try
      {
        foreach (BaseLogPacket logPacket in logFile.BaseLogArray)
        {
          switch (logPacket.LogTipus)
          {
            case 1:
              _deviceInformation.DBDevice.UjraindulasokSzama++;
              _isDeviceInformationChanged = true;
              break;
            case 130:
              TalsaTixWeatherStationMeasure130Packet meres = logPacket.ILog as TalsaTixWeatherStationMeasure130Packet;
              (_ap.StatusBasePacket as TalsaTixWeatherStationDisplayStatusBasePacket).RefreshFromMeasure130Packet(meres);
              LogDebug(string.Format("Mérés130: {0}", meres.ToStringAll()));
              break;
          }
        }
      }
      catch (Exception ex)
      {
        this.LogException(ex, "_naploAction", "Hiba a napló file akció során!");
      }
    }

    private static KeyValuePair<string, object> _oszlop(string oszlopNev, object ertek)
    {
      return new KeyValuePair<string, object>(oszlopNev, ertek);
    }

    /// <summary>
    /// Routes each entry to a table: type 10 to none, type 130 measurements with 35 columns to the
    /// measurement table, full status packets with 11 columns to the main table, and everything
    /// else to the spec table. The type 130 check comes first. Returns the SQL and fills
    /// parameters.
    /// </summary>
    private string _createRekordSqlWithFileId(BaseLogPacket baseLog, LogFileWithFileId logFile, out List<IDbDataParameter> parameters)
    {
      parameters = new List<IDbDataParameter>();
      if (baseLog.LogTipus == 10)
        return "";

      if (baseLog.LogTipus == 130)
      {
        TalsaTixWeatherStationMeasure130Packet meres = baseLog.ILog as TalsaTixWeatherStationMeasure130Packet;
        List<KeyValuePair<string, object>> oszlopok = new List<KeyValuePair<string, object>>
        {
          _oszlop(DBEszkozNaploAdat.M_CR1000_DATA_1.OszlopNev, meres.Data1),
          _oszlop(DBEszkozNaploAdat.M_CR1000_DATA_2.OszlopNev, meres.Data2),
          _oszlop(DBEszkozNaploAdat.M_CR1000_DATA_3.OszlopNev, meres.Data3),
          _oszlop(DBEszkozNaploAdat.M_CR1000_DATA_4.OszlopNev, meres.Data4),
          _oszlop(DBEszkozNaploAdat.M_CR1000_DATA_5.OszlopNev, meres.Data5),
          _oszlop(DBEszkozNaploAdat.M_CR1000_BATTV.OszlopNev, meres.BattV),
          _oszlop(DBEszkozNaploAdat.M_CR1000_PTEMP_C.OszlopNev, meres.PTemp_C),
          _oszlop(DBEszkozNaploAdat.M_CR1000_AIRTC.OszlopNev, meres.AirTC),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RH.OszlopNev, meres.RH),
          _oszlop(DBEszkozNaploAdat.M_CR1000_SLRW.OszlopNev, meres.SlrW),
          _oszlop(DBEszkozNaploAdat.M_CR1000_SLRKJ.OszlopNev, meres.Slrkj),
          _oszlop(DBEszkozNaploAdat.M_CR1000_T107_C.OszlopNev, meres.T107_C),
          _oszlop(DBEszkozNaploAdat.M_CR1000_LWMW.OszlopNev, meres.LWmW),
          _oszlop(DBEszkozNaploAdat.M_CR1000_LWMDRY.OszlopNev, meres.LWMDry),
          _oszlop(DBEszkozNaploAdat.M_CR1000_LWMCON.OszlopNev, meres.LWMCon),
          _oszlop(DBEszkozNaploAdat.M_CR1000_LWMWET.OszlopNev, meres.LWMWet),
          _oszlop(DBEszkozNaploAdat.M_CR1000_VW_1.OszlopNev, meres.VW_1),
          _oszlop(DBEszkozNaploAdat.M_CR1000_PA_US_1.OszlopNev, meres.PA_uS_1),
          _oszlop(DBEszkozNaploAdat.M_CR1000_VW_2.OszlopNev, meres.VW_2),
          _oszlop(DBEszkozNaploAdat.M_CR1000_PA_US_2.OszlopNev, meres.PA_uS_2),
          _oszlop(DBEszkozNaploAdat.M_CR1000_VW_3.OszlopNev, meres.VW_3),
          _oszlop(DBEszkozNaploAdat.M_CR1000_PA_US_3.OszlopNev, meres.PA_uS_3),
          _oszlop(DBEszkozNaploAdat.M_CR1000_WS_MS.OszlopNev, meres.WS_ms),
          _oszlop(DBEszkozNaploAdat.M_CR1000_WINDDIR.OszlopNev, meres.WindDir),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RAIN_MM.OszlopNev, meres.Rain_mm),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_1.OszlopNev, meres.RTime_1),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_2.OszlopNev, meres.RTime_2),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_3.OszlopNev, meres.RTime_3),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_4.OszlopNev, meres.RTime_4),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_5.OszlopNev, meres.RTime_5),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_6.OszlopNev, meres.RTime_6),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_7.OszlopNev, meres.RTime_7),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_8.OszlopNev, meres.RTime_8),
          _oszlop(DBEszkozNaploAdat.M_CR1000_RTIME_9.OszlopNev, meres.RTime_9),
          _oszlop(DBEszkozNaploAdat.M_CR1000_DATA_35.OszlopNev, meres.Data35)
        };
        return _createInsertSql(_naploTablaNevMeres, baseLog, oszlopok, parameters);
      }

      if (baseLog.ILog is TalsaTixWeatherStationFullStatusPacket)
      {
        TalsaTixWeatherStationFullStatusPacket statusz = baseLog.ILog as TalsaTixWeatherStationFullStatusPacket;
        List<KeyValuePair<string, object>> oszlopok = new List<KeyValuePair<string, object>>
        {
          _oszlop(DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev, statusz.Allapot),
          _oszlop(DBEszkozNaploAdat.HIBA_BITEK_INT.OszlopNev, statusz.Error),
          _oszlop(DBEszkozNaploAdat.RIASZTAS_BITEK_INT.OszlopNev, statusz.Riasztas),
          _oszlop(DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev, statusz.GSMStatusz),
          _oszlop(DBEszkozNaploAdat.GSM_TERERO.OszlopNev, statusz.GSMTereroSzazalek),
          _oszlop(DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev, statusz.AkkuFeszultseg),
          _oszlop(DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK.OszlopNev, statusz.AkkuSzintSzazalek),
          _oszlop(DBEszkozNaploAdat.GPS_SEBESSEG.OszlopNev, statusz.GPSSebessegKMH),
          _oszlop(DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA.OszlopNev, statusz.GPSMuholdakSzama),
          _oszlop(DBEszkozNaploAdat.GPS_SZELESSEG.OszlopNev, statusz.GPSSzelessegDouble),
          _oszlop(DBEszkozNaploAdat.GPS_HOSSZUSAG.OszlopNev, statusz.GPSHosszusagDouble)
        };
        return _createInsertSql(_naploTablaNev, baseLog, oszlopok, parameters);
      }

      // Other entries store their raw data as hex passed through DM.StaticCutString with 250; an
      // entry without ILog uses an empty byte array.
      byte[] adat = new byte[0];
      if (baseLog.ILog != null)
        adat = baseLog.ILog.Adat;
      List<KeyValuePair<string, object>> specOszlopok = new List<KeyValuePair<string, object>>
      {
        _oszlop(DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev, DM.StaticCutString(Packets.GetHexStringFromByteArray(adat), 250))
      };
      return _createInsertSql(_naploTablaNevSpec, baseLog, specOszlopok, parameters);
    }

    private string _createInsertSql(string tablaNev, BaseLogPacket baseLog, List<KeyValuePair<string, object>> oszlopok, List<IDbDataParameter> parameters)
    {
      StringBuilder sbOszlopok = new StringBuilder();
      sbOszlopok.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", tablaNev));
      StringBuilder sbErtekek = new StringBuilder();
      sbErtekek.Append(" values (@par_datum_ido, @par_log_tipus ");
      parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
      // The stored log type is mapped from the entry's own code by device type.
      parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
      sbOszlopok.Append(string.Join(",", oszlopok.Select(o => o.Key).ToArray()));
      foreach (KeyValuePair<string, object> oszlop in oszlopok)
      {
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", oszlop.Key), oszlop.Value));
        sbErtekek.Append(string.Format(", @par_{0}", oszlop.Key));
      }
      // Return-value parameter that receives the id of the inserted row.
      parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
      sbOszlopok.Append(")");
      sbErtekek.Append(")");
      return string.Format("{0} {1} returning id", sbOszlopok.ToString(), sbErtekek.ToString());
    }

    /// <summary>
    /// At most every 10 s, stores the milliseconds since this pass started; the ushort cast wraps
    /// values of 65536 and above.
    /// </summary>
    private void _ciklusIdoRefreshLogic()
    {
      if (_dtCiklusIdoRefreshLogic < DateTime.Now)
      {
        _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
        _isDeviceInformationChanged = true;
        _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10d);
      }
    }

    /// <summary>
    /// Unsynced count is write index minus read index, for example 120 - 100 = 20; a read index
    /// ahead gives 0 instead of a wrapped uint.
    /// </summary>
    private void _setSzinkronizalatlanNaplokSzama()
    {
      _ap.ReadIndex = _olvasasiFileSorszam;
      _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
      if (_ap.WriteIndex >= _ap.ReadIndex)
        _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
      else
        _ap.SzinkronizalatlanNaplokSzama = 0u;
    }

    /// <summary>
    /// Copies the newest status log entry's time and content into _ap, saves _ap's bytes to the
    /// database, then refreshes the indexes. ILog is cast to the full status type.
    /// </summary>
    private void _refreshAllapotPacket()
    {
      LogDebug(string.Format("Utolsó napló státusz{0}", (_utolsoNaploStatus.ILog as TalsaTixWeatherStationFullStatusPacket).ToStringAll()));
      _ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
      _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
      (_ap.StatusBasePacket as TalsaTixWeatherStationDisplayStatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.ILog as TalsaTixWeatherStationFullStatusPacket);
      _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
      _setSzinkronizalatlanNaplokSzama();
    }

    /// <summary>
    /// Like _refreshAllapotPacket but from live status stamped with server time; nothing is saved
    /// here, EndProcess does that.
    /// </summary>
    private void _refreshAllapotPacketFromStatusz()
    {
      _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
      _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
      (_ap.StatusBasePacket as TalsaTixWeatherStationDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.TalsaTixWeatherStationFullStatusPacket);
      _isDeviceInformationChanged = true;
    }

    /// <summary>
    /// Sets the new port, then resets the device. A reset error is only logged so the command is
    /// still marked done, while an error setting the port propagates to the command's failure path.
    /// The link is closed either way.
    /// </summary>
    private void _atkuldesMasikSzerverre(int port, DBParancs parancs)
    {
      _setPortSetting(port);
      try
      {
        _reset(parancs);
      }
      catch (Exception ex)
      {
        this.LogException(ex, "_atkuldesMasikSzerverre", "");
      }
      finally
      {
        IsConnected = false;
        _pd.Disconnect();
      }
    }

    /// <summary>
    /// Requests one log file by index, sent as the four BitConverter bytes of the uint; the reply
    /// is parsed into the returned object.
    /// </summary>
    private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
    {
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
      LogReadResponseWithFileId valasz = new LogReadResponseWithFileId();
      BasePacketWithData valaszPacket = new BasePacketWithData(valasz);
      CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), valaszPacket, Timeout, null);
      return valasz;
    }

    /// <summary>
    /// Reads the full settings into the given packet in place and returns CallCommand's result.
    /// </summary>
    private bool _getSettings(AParameters settingsPacket)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások lekerdezese.");
      BasePacket keres = new BasePacket(Command.GET_SETTINGS_ALL);
      BasePacketWithData valasz = new BasePacketWithData(settingsPacket);
      return CallCommand(keres, valasz, Timeout, null);
    }

    /// <summary>
    /// Sends the full settings image addressed to this device; parancs is passed through to
    /// CallCommand.
    /// </summary>
    public bool _setSettings(AParameters settings, DBParancs parancs = null)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");
      BasePacketWithData keres = new BasePacketWithData(settings);
      keres.Address = DeviceAddress;
      keres.Command = Command.SET_SETTINGS_ALL;
      BasePacket valasz = new BasePacket();
      return CallCommand(keres, valasz, Timeout, parancs);
    }

    /// <summary>
    /// Sets a single setting: first byte 2, then the port as two BitConverter bytes, so port 8080
    /// gives {2, 144, 31} on a little-endian machine. The ushort cast drops the high bits of values
    /// above 65535.
    /// </summary>
    public bool _setPortSetting(int port)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Eszköz port beállításának küldése. port: {0}", new object[] { port });
      byte parameterKod = 2;
      byte[] portBytes = BitConverter.GetBytes((ushort)port);
      BasePacketWithDataArray keres = new BasePacketWithDataArray();
      keres.Adatok = new byte[] { parameterKod, portBytes[0], portBytes[1] };
      keres.Command = Command.SET_SETTING;
      BasePacket valasz = new BasePacket();
      return CallCommand(keres, valasz, Timeout, null);
    }

    /// <summary>
    /// Same single-setting command with first byte 0 and the version's two bytes.
    /// </summary>
    private void _setSettingsVersion(ushort verzio)
    {
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
      byte[] adatok = new byte[3];
      adatok[0] = 0;
      byte[] verzioBytes = BitConverter.GetBytes(verzio);
      adatok[1] = verzioBytes[0];
      adatok[2] = verzioBytes[1];
      BasePacketWithDataArray keres = new BasePacketWithDataArray(Command.SET_SETTING, adatok);
      CallCommand(keres, new BasePacket(), Timeout, null);
    }

    /// <summary>
    /// Sends the current UTC time; parancs is passed through to CallCommand.
    /// </summary>
    private void _sendDateTime(DBParancs parancs = null)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
      PacketOraPontositoSzerver oraPacket = new PacketOraPontositoSzerver(DateTime.UtcNow);
      BasePacketWithData keres = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, oraPacket);
      CallCommand(keres, new BasePacket(), Timeout, parancs);
    }

    /// <summary>
    /// The ID and status requests both send a one-byte argument of 69 and fill the given packet in
    /// place.
    /// </summary>
    private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
    {
      DeviceLogger.AddLog(LogLevel.Information, "Eszköz azonositó kibővített változatának lekérdezése.");
      BasePacketWithData valasz = new BasePacketWithData(idExtendedPacket);
      return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 69 }), valasz, Timeout, null);
    }

    private bool _getStatusExtended(StatusExtendedPacket statusPacket)
    {
      BasePacketWithData valasz = new BasePacketWithData(statusPacket);
      return CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 69 }), valasz, Timeout, null);
    }

    private void _reset(DBParancs parancs)
    {
      // The reset packet carries the command's id.
      BasePacketWithData keres = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
      BasePacket valasz = new BasePacket();
      CallCommand(keres, valasz, Timeout, parancs);
    }

    private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
    {
      // The factory-state packet carries the command id and the current database file index.
      PacketGyariAllapotWithFileId gyariAllapotPacket = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
      DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", gyariAllapotPacket.RecordId, gyariAllapotPacket.FileIndex));
      BasePacket valasz = new BasePacket();
      return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gyariAllapotPacket), valasz, Timeout, parancs);
    }

    private void _inic(uint fileSorszam, DBParancs parancs)
    {
      // Zeroes the device's settings version first, then sends init with the file index and
      // command id.
      _setSettingsVersion(0);
      PacketInicWithFileId inicPacket = new PacketInicWithFileId(fileSorszam, parancs.Id);
      DeviceLogger.AddLog(LogLevel.Debug, string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
      BasePacketWithData keres = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, inicPacket);
      CallCommand(keres, new BasePacket(), Timeout, parancs);
    }

    private bool _ping()
    {
      // Sends one byte, 175, and expects a one-byte reply.
      BasePacketWithDataArray keres = new BasePacketWithDataArray(Command.PING, new byte[] { 175 });
      BasePacketWithDataArray valasz = new BasePacketWithDataArray();
      valasz.Adatok = new byte[1];
      return CallCommand(keres, valasz, Timeout, null);
    }

    private void _sleep(DBParancs parancs = null)
    {
      // Sends the sleep command addressed to this device; parancs is passed through to
      // CallCommand.
      PacketSleep sleepPacket = new PacketSleep();
      BasePacketWithData keres = new BasePacketWithData(Command.SLEEP, DeviceAddress, sleepPacket);
      CallCommand(keres, new BasePacket(), Timeout, parancs);
    }
  }
}
