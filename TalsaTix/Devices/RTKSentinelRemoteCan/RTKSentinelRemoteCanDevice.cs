/*
 * Drives one connected RTKSentinelRemoteCan device. StartProcess reads the device's identity, runs
 * any pending firmware command, and loads its state, settings and command list. MainProcess is
 * then called repeatedly and runs a fixed sequence of timed logic steps, and EndProcess saves the
 * connection, counters and state to the database. The steps share the extended status packet, the
 * read and write log indices and the _ap state packet: the log reader copies one log file per call
 * into the database while the read index lags the device's write index, and the settings, clock,
 * ping, status and command steps each run on their own timer. A TCP listener relays framed bytes
 * between display clients and the device, and firmware is written in fixed-size chunks with a
 * resume file so an interrupted download can continue where it stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.Classes;
using static TalsaTix.Communications.Packets;
using Babilon.Szerver;
using TalsaTix.Devices;
using System.Data;
using System.IO;
using TalsaTix.Xml;
using System.Net;
using System.Net.Sockets;
using TalsaTix.Collections;
using TalsaTix.DatabaseManager;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
  /// <summary>
  /// The base Device supplies the helpers used throughout: CallCommand, the repositories (_repo*),
  /// the packet channel _pd, the database manager _dm, the form link _form and flags such as
  /// IsConnected, IsUjParancs and IsUjBeallitas.
  /// </summary>
  public class RTKSentinelRemoteCanDevice : Device, IDevice
  {
    #region konstansok
    /// <summary>
    /// Number of firmware bytes sent in each FLASH_IRAS packet. It is also stored in the resume
    /// file, and a resume file written with a different size is ignored, so the download then
    /// restarts from a cleared flash.
    /// </summary>
    static int PACKETSIZE = 128;
    /// <summary>
    /// Folder searched by GetFirmware for the firmware files of every device type.
    /// </summary>
    static string FIRMWAREDIRECTORY = Path.Combine(Program.ProgramPath, "Firmware");
    #endregion

    #region LOGIKA VÁLTOZÓK
    /// <summary>
    /// Name of the per-device table for full status records, built from the database id in the
    /// constructor (for example ESZKOZ_NAPLO_17 for id 17). It is formatted straight into the
    /// INSERT text by _createRekordSqlWithFileId.
    /// </summary>
    private string _naploTablaNev; //IDC
    /// <summary>
    /// Name of the per-device table for every log record that is not a full status packet. It is
    /// filled with a truncated hex dump of the record's data.
    /// </summary>
    private string _naploTablaNevSpec; //IDC
    private uint _adatbazisFileSorszam;
    /// <summary>
    /// Index of the next log file to request from the device. It only moves forward: by one after a
    /// stored or damaged file, or by a jump to the oldest index still on the device.
    /// _adatbazisFileSorszam follows it after every stored file.
    /// </summary>
    private uint _olvasasiFileSorszam;
    /// <summary>
    /// Settings version known to the database. _beallitasLogic compares it with the device's
    /// ParamsVersion, and a mismatch makes it send the database settings to the device.
    /// </summary>
    private ushort _beallitasVerzio;
    private HibaItemList _hibaItemList;
    /// <summary>
    /// The _dt* fields hold the next time each timed logic may run. They are set to the
    /// construction time, so each step runs on its first pass and then reschedules itself.
    /// </summary>
    private DateTime _dtDeviceInformationRefreshLogic;
    private DateTime _dtBootLoaderLogic;
    private DateTime _dtBeallitasLogic;
    private DateTime _dtBeallitasPCLogic;
    private DateTime _dtOraFrissitoLogic;
    private DateTime _dtPingLogic;
    private DateTime _dtCiklusIdoRefreshLogic;
    private DateTime _dtListenerCreate;

    private IDExtendedPacket _idExtendedPacket; //IDC
    private IDPacketNew _idPacket; //IDC
    private StatusExtendedPacket _statusExtendedPacket; //IDC
    private RTKSentinelRemoteCanParameters _settingsPacket; //IDC
    private ParametersPC _settingsPacketPC; //IDC
    public DeviceInformation _deviceInformation; //IDC
    private DBCsatlakozas _dbCsatlakozas; //IDC
    public RTKSentinelRemoteCanAllapotPacket _ap; //IDC
    public BaseLogPacket _utolsoNaploStatus; //IDC
    public BaseLogPacket _utolsoNaplo; //IDC
    private List<DBParancs> _listCommands; //IDC
    public PacketAsyncParamsVersion _packetAsyncParamsVersion; //IDC
    private DateTime _dtStatusLogic;
    private TcpListener _listener; //IDC
    private List<TcpClient> _listClient; //IDC
    private List<TcpClient> _listDisconnected;
    /// <summary>
    /// Encodes device packets for display clients and decodes their frames, working together with
    /// _ringByteArray.
    /// </summary>
    private SL2DAXEPacketInterpreter _sl2daxe;
    /// <summary>
    /// Receive buffer shared by all display clients. Its 16384-byte size caps how many unread bytes
    /// _gsDisplayLogic may hold at once.
    /// </summary>
    private RingByteArray _ringByteArray;
    /// <summary>
    /// The three periods are in seconds, loaded from the PC settings. A value of 0 disables the
    /// matching timed logic.
    /// </summary>
    private uint _datumIdoPontositasPeriodusIdo;
    private uint _pingLogicPeriodusIdo;
    private uint _statuszLekerdezesPeriodusIdo;
    /// <summary>
    /// TCP port for display clients. 0, also the result of an unparsable setting, means that no
    /// listener is started.
    /// </summary>
    private int _displayPort;
    private RTKSentinelRemoteCanNaploRepository _repoRTKSentinelRemoteCanNaplo;

    /// <summary>
    /// Writes firmware version verzio to the device and returns true only when the final
    /// BOOT_LOADER command has been sent. Returns false without contacting the device when the
    /// device already runs that version, when the file is missing, or when the clear or write steps
    /// fail. Each accepted chunk rewrites the resume file "&lt;serial&gt;.txt" with the version,
    /// the chunk size and the 1-based number of the next chunk. The finally block always resets the
    /// progress shown on the form.
    /// </summary>
    private bool BootLoader(byte verzio)
    {
      try
      {
        bool result = false;
        if (_idPacket.SzoftverVerzio == verzio)
        {
          DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója ({0}) megegyezik frissíteni kívánt szoftververzióval ({1}).", _idPacket.SzoftverVerzio, verzio);
          return result;
        }
        else
        {
          DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Information, " Az eszköz szoftververziója {0} nem egyezik a frissíteni kívánt szoftververzióval {1}. Szoftverfrissítés kezdése!", _idPacket.SzoftverVerzio, verzio);
        }

        byte[] firmwareData = GetFirmwareData(verzio);
        if (firmwareData == null)
        {
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Az eszkoz szamara a firmware elokeszitese sikertelen!");
          return result;
        }

        // Files that begin with the ASCII bytes "HEXENC" carry a 16-byte header. It is cut off so
        // that only the image bytes are written, starting at flash address 0.
        byte[] hexStrHeader = Packets.GetBytesFromString("HEXENC");
        bool isHexEncType = true;
        for (int i = 0; i < hexStrHeader.Length; i++)
        {
          if (firmwareData[i] != hexStrHeader[i])
          {
            isHexEncType = false;
            break;
          }
        }

        if (isHexEncType)
        {
          byte[] buffer = new byte[firmwareData.Length - 16];
          Buffer.BlockCopy(firmwareData, 16, buffer, 0, buffer.Length);
          firmwareData = buffer;
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A firmware elejerol a hexenc levagva!");
        }

        // Boot loader valtozok elokeszitese
        bool isBootLoaderReload = false;
        int bootLoaderIndex = 0;
        // A resume file is used only when its version and chunk size both match this run.
        // Otherwise the flash is cleared and writing starts from chunk 1. Parse errors are logged
        // and also lead to a fresh start.
        if (System.IO.File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
        {
          try
          {
            string[] strArray = System.IO.File.ReadAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
            byte sw = Byte.Parse(strArray[0]);
            int packetsize = Int32.Parse(strArray[1]);
            bootLoaderIndex = Int32.Parse(strArray[2]);
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader file tartalma: szoftverVerzio: {0}, packetSize: {1}, index: {2}", sw, packetsize, bootLoaderIndex));
            if (sw == verzio && packetsize == PACKETSIZE)
            {
              isBootLoaderReload = true;
              DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, string.Format("BootLoader letöltésének folytatása a {0}. indextől", bootLoaderIndex));
            }
          }
          catch (Exception ex)
          {
            LogException(ex, "BootLoaderFile értelmezése", "");
          }
        }

        if (!isBootLoaderReload)
        {
          BasePacket clearRequest = new BasePacket(Command.FLASH_TORLES);
          BasePacketWithDataArray clearResponse = new BasePacketWithDataArray();
          // Flash clearing is skipped when resuming, because the chunks written earlier must stay
          // in place. A reply whose first data byte is 0 counts as a failed clear.
          if (!CallCommand(clearRequest, clearResponse, Timeout))
          {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancsra nem érkezett válasz.");
            return result;
          }
          if (clearResponse.Adatok[0] == 0)
          {
            DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Clear parancs végrehajtása sikertelen volt.");
            return result;
          }
        }

        // BootLoader elindítása
        FlashWriteRequestPacket flashPacket = new FlashWriteRequestPacket(0, new byte[PACKETSIZE]);
        BasePacketWithData writeRequest = new BasePacketWithData(flashPacket);
        writeRequest.Command = Command.FLASH_IRAS;

        FlashWriteResponsePacket flashResponse = new FlashWriteResponsePacket();
        BasePacketWithData writeResponse = new BasePacketWithData(flashResponse);
        int sdErrorCount = 0;
        using (MemoryStream ms = new MemoryStream(firmwareData))
        {
          int byteReadCount = ms.Read(flashPacket.Data, 0, PACKETSIZE);
          // The number of the chunk now held in flashPacket.Data, counted from 1.
          int byteArrayIndex = 1;

          while (byteReadCount > 0)
          {
            // Skips the chunks that are already written. For example, a resume file with index 3
            // reads chunks 2 and 3 and moves the address to 256, so chunk 3 is the next one
            // written. Once the index reaches bootLoaderIndex this loop does nothing on later
            // passes.
            if (isBootLoaderReload)
            {
              while (byteArrayIndex < bootLoaderIndex && byteReadCount > 0)
              {
                byteReadCount = ms.Read(flashPacket.Data, 0, PACKETSIZE);
                byteArrayIndex++;
                flashPacket.FlashAddress += (uint)PACKETSIZE;
              }
            }

            if (byteReadCount <= 0) break;

            // A missing reply aborts the update at once. A negative reply keeps the same chunk and
            // address so the chunk is resent on the next pass, and the update stops at the sixth
            // refusal in a row.
            if (!CallCommand(writeRequest, writeResponse, 10000))
            {
              DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt: PacketID:{0}, Address:{1}", writeRequest.PacketID, flashPacket.FlashAddress);
              return result;
            }
            else if (!flashResponse.IsSuccess)
            {
              DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen: PacketID:{0}, Address:{1}, ValaszKod:{2}", writeRequest.PacketID, flashPacket.FlashAddress, flashResponse.IsSuccess);
              sdErrorCount++;
              if (sdErrorCount > 5)
              {
                DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, "Szektor irasa sikertelen volt, az SD kartya miatt.");
                return result;
              }
            }
            else
            {
              DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Szektor irasa sikeres: PacketID:{0}, Address:{1}, ByteTömbIndex: {2}", writeRequest.PacketID, flashPacket.FlashAddress, byteArrayIndex);

              sdErrorCount = 0;
              flashPacket.FlashAddress += (uint)PACKETSIZE;
              byteReadCount = ms.Read(flashPacket.Data, 0, PACKETSIZE);
              // Progress is computed from the chunk just written. For example, chunk 1 of a
              // 12800-byte image gives 1*128/12800*100 = 1%. byteArrayIndex is increased
              // afterwards, and that new value is the one saved to the resume file.
              byte percent = (byte)((byteArrayIndex++ * PACKETSIZE / (double)firmwareData.Length) * 100);
              DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, "Letöltése állapota: {0}%", percent);

              try
              {
                System.IO.File.WriteAllLines(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)), new string[] { verzio.ToString(), PACKETSIZE.ToString(), byteArrayIndex.ToString() });
              }
              catch (Exception ex)
              {
                LogException(ex, "BootLoader", "Hiba a boot loader állapotának file-ba mentésekor!");
              }
              _deviceInformation.DBDevice.FirmwareDownloadingProgress = percent;
              _deviceInformation.Verzio++;
              _form.AddDeviceInformation(_dbpwd);
            }
            FileInfo fi;
            bool isHexEnc;
            // The firmware file is looked up again after every chunk. If it can no longer be
            // found, the resume file is deleted and the update stops with false.
            if (GetFirmware(verzio, out fi, out isHexEnc) < 0)
            {
              _deviceInformation.Verzio++;
              _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
              _form.AddDeviceInformation(_dbpwd);
              if (System.IO.File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
              {
                System.IO.File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
              }
              return result;
            }
          }
        }

        // After the last chunk the resume file is removed, so a later update of the same device
        // starts from a cleared flash.
        if (System.IO.File.Exists(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam))))
        {
          System.IO.File.Delete(Path.Combine(Program.BootLoaderFolderPath, string.Format("{0}.txt", _idPacket.GyariSzam)));
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoaderFile törölve");
        }
        _deviceInformation.Verzio++;
        _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
        _form.AddDeviceInformation(_dbpwd);

        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "BootLoader parancs kuldese...");
        BasePacketWithDataArray basePacket12Response = new BasePacketWithDataArray();
        // BOOT_LOADER is sent without waiting for a reply. The method returns true as soon as it
        // is sent.
        _pd.Send(_pd.PacketInterpreter, (new BasePacket(Command.BOOT_LOADER, DeviceAddress)).ToBytes());
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "A frissites sikeres volt.");
        result = true;

        return result;
      }
      catch (Exception ex)
      {
        LogException(ex, "BootLoader", "Hiba a boot loader futtatasakor!");
        throw ex;
      }
      finally
      {
        _isDeviceInformationChanged = true;
        _deviceInformation.DBDevice.FirmwareDownloadingProgress = 0;
      }
    }

    /// <summary>
    /// Returns the first position where the ASCII bytes of value occur in data, or -1.
    /// </summary>
    static int IndexOf(byte[] data, string value)
    {
      return IndexOf(data, Encoding.ASCII.GetBytes(value));
    }

    /// <summary>
    /// Simple byte-by-byte search that returns the start of the first full match, or -1. An empty
    /// value never matches, because the inner loop never runs, so it also gives -1. A match that
    /// would run past the end of data is not counted.
    /// </summary>
    static int IndexOf(byte[] data, byte[] value)
    {
      int hit;
      for (int i = 0; i < data.Length; i++)
      {
        hit = 0;
        while (hit < value.Length && i + hit < data.Length && data[i + hit] == value[hit])
        {
          hit++;
          if (hit == value.Length)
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
    /// Returns two check bytes: a running byte sum, wrapping modulo 256, and a running XOR over
    /// data, each starting from a fixed seed. For empty data the two seeds are returned unchanged.
    /// </summary>
    public byte[] GetCRCBytes(byte[] data)
    {
      byte checkSum = 0xC2;
      byte BCC;
      BCC = 0xB3;
      foreach (byte b in data)
      {
        checkSum += b;
        BCC ^= b;
      }

      return new byte[] { checkSum, BCC };
    }

    /// <returns>
    /// Ha nem létezik a keresett verzió akkor -1
    /// Ha létezik akkor a verziót adja vissza
    /// </returns>
    private int GetFirmware(byte verzio, out FileInfo fi, out bool isHexEnc)
    {
      fi = null;
      isHexEnc = false;
      DirectoryInfo di = new DirectoryInfo(FIRMWAREDIRECTORY);
      if (!di.Exists) return -1;

      List<FileInfo> hexFiles = GetHexFirmwareFiles(di, DBDevice.EszkozTipus.Id);
      List<FileInfo> hexEncFiles = GetHexencFirmwareFiles(di, DBDevice.EszkozTipus.Id);

      if (hexFiles.Count == 0 && hexEncFiles.Count == 0)
        return -1;

      foreach (FileInfo item in hexFiles)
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
          LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
        }
      }
      foreach (FileInfo item in hexEncFiles)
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
          LogException(ex, "GetFirmware", "Hiba a file verziójának meghatározásakor!");
        }
      }

      return -1;
    }

    /// <summary>
    /// Reads the version from the second dot-separated part of the file name, so a name like
    /// "x.12.hex" gives 12. Names with fewer than three parts, or with a non-numeric second part,
    /// give 0.
    /// </summary>
    private int GetFileVersion(FileInfo a)
    {
      string[] strArray = a.Name.Split('.');
      if (strArray.Length < 3) return 0;
      int i = 0;
      if (int.TryParse(strArray[1], out i))
        return i;
      else
        return 0;
    }

    /// <summary>
    /// Comparison that orders files by version from highest to lowest, because it subtracts a's
    /// version from b's.
    /// </summary>
    private int FirmwareComparison(FileInfo a, FileInfo b)
    {
      return GetFileVersion(b) - GetFileVersion(a);
    }

    /// <summary>
    /// Returns the raw bytes of the firmware file for verzio, or null after logging the hardware
    /// string when no matching file exists.
    /// </summary>
    public byte[] GetFirmwareData(byte verzio)
    {
      FileInfo fi;
      bool isHexEnc = false;
      GetFirmware(verzio, out fi, out isHexEnc);

      if (fi == null || !fi.Exists)
      {
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Hiba a firmware file keresésekor! Verzio: {0}", verzio);
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Error, "Kérem ellenőrizze a file nevét! Az eszköz hardverazonosítója: {0}", _idPacket.HardverString);
        return null;
      }
      DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, "Firmware file: {0}", fi.FullName);

      byte[] data = System.IO.File.ReadAllBytes(fi.FullName);

      return data;
    }

    #endregion

    /// <summary>
    /// Only prepares local state. No device traffic happens here, and StartProcess must run before
    /// MainProcess because it creates _deviceInformation, _ap and the settings objects.
    /// </summary>
    public RTKSentinelRemoteCanDevice(DBDevice device)
    {
      DBDevice = device;
      _naploTablaNev = string.Format("ESZKOZ_NAPLO_{0}", DBDevice.Id);
      _naploTablaNevSpec = string.Format("ESZKOZ_NAPLO_SPEC_{0}", DBDevice.Id);
      _deviceAddress = DBDevice.Cim;
      _gyariSzam = DBDevice.GyariSzam;

      EszkozRekordId = DBDevice.Id;
      MaxErrorCount = 3;

      //Logic változók inicializálása
      _dtDeviceInformationRefreshLogic = DateTime.Now;
      _dtBootLoaderLogic = DateTime.Now;
      _dtBeallitasLogic = DateTime.Now;
      _dtBeallitasPCLogic = DateTime.Now;
      _dtOraFrissitoLogic = DateTime.Now;
      _dtPingLogic = DateTime.Now;
      _dtCiklusIdoRefreshLogic = DateTime.Now;
      _dtStatusLogic = DateTime.Now;
      _dtListenerCreate = DateTime.Now;

      _hibaItemList = new HibaItemList();
      // Only error types already in _hibaItemList are tracked. StartProcess copies IsGenerated
      // from the database for these types alone.
      HibaItem hi = new HibaItem(258);
      _hibaItemList.DictHibaItem.Add(hi.Tipus, hi);

      _idExtendedPacket = new IDExtendedPacket();
      _idPacket = new IDPacketNew();
      _statusExtendedPacket = new StatusExtendedPacket();
      IsConnected = true;

      _listClient = new List<TcpClient>();
      _listDisconnected = new List<TcpClient>();
      _sl2daxe = new SL2DAXEPacketInterpreter();
      _ringByteArray = new RingByteArray(16384);
    }

    /// <summary>
    /// The order matters. The ID is read first because the serial number and software version
    /// decide everything else. Pending BOOT_LOADER commands run before status or settings are
    /// loaded, and _setSzinkronizalatlanNaplokSzama needs _ap, so it comes after _ap is created.
    /// </summary>
    public override void StartProcess()
    {
      _repoRTKSentinelRemoteCanNaplo = new RTKSentinelRemoteCanNaploRepository(new RepositoryInfo(_dm));
      //ID
      _getIDExtended(_idExtendedPacket);
      _idPacket = _idExtendedPacket.IDPacket;
      GyariSzam = _idPacket.GyariSzam;

      // A reply with serial number 0 ends the connection before any database record is touched.
      if(_idPacket.GyariSzam == 0)
      {
        Program.LogInformation(string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
        DeviceLogger.AddLog(string.Format("{0}", _idPacket.GyariSzam), LogLevel.Information, string.Format("Az eszköz gyári száma az ID válaszban: 0!"));
        _pd.Disconnect();
        return;
      }

      Program.LogInformation(string.Format("{0} CSATLAKOZOTT, GYÁRI SZÁM: {1}, NÉV: {2}, HARDVER: {3}, SZOFTVER: {4}, REKORD_ID: {5}", NAME, GyariSzam, DBDevice.Nev, _idPacket.HardverString, _idPacket.SzoftverString, DBDevice.Id));
      _repoEszkoz.EszkozAdatainakFrissitese(DBDevice, _idPacket);
      foreach (HibaItem item in DBDevice.HibaItemList.DictHibaItem.Values)
      {
        if (_hibaItemList.DictHibaItem.ContainsKey(item.Tipus))
          _hibaItemList[item.Tipus].IsGenerated = item.IsGenerated;
      }

      _deviceInformation = new DeviceInformation(DBDevice);
      _deviceInformation.Verzio = 2;
      _dbpwd = new DisplayBasePacketWithData(2, EszkozRekordId, _deviceInformation);

      //Napló állapot lekérdezése
      DBEszkozSeged dbEszkozSeged = _repoNaplo.EszkozSegedLekerdezes(EszkozRekordId);
      // Reading resumes at the file after the last one stored in the database. For example, a
      // stored FileSorszam of 41 makes file 42 the next request.
      _adatbazisFileSorszam = (uint)(dbEszkozSeged.FileSorszam + 1);
      _olvasasiFileSorszam = _adatbazisFileSorszam;

      //Eszköz csatlakozás létrehozása
      _dbCsatlakozas = new DBCsatlakozas();
      _dbCsatlakozas.IP = _pd.LowLevelLayer.Name;
      _dbCsatlakozas.DTCsatlakozas = DateTimeServer.Instance.DTNow;
      _dbCsatlakozas.UDTCsatlakozas = new MicroDateTime(_dbCsatlakozas.DTCsatlakozas);
      _dbCsatlakozas.Eszkoz.Id = EszkozRekordId;
      _repoCsatlakozas.CsatlakozasRegisztacio(_dbCsatlakozas);
      _deviceInformation.DBCsatlakozas = _dbCsatlakozas;

      // Parancsok lekérdezése az adatbázisból és Firmware update parancs keresése
      _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
      foreach (DBParancs dbParancs in _listCommands)
      {
        DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs vizsgálása, hogy szoftverfrissítés parancs-e. Parancs kód (hex): {0}, Parancs Id: {1}", dbParancs.Kod.ToString("X2"), dbParancs.Id));
        // On success the device reboots into the new firmware, so the command is closed and the
        // connection dropped. If the device already has the requested version, the command is
        // closed and the remaining commands continue. Any other failure lowers the command's
        // Allapot, deletes the command below the configured limit, waits a second and disconnects.
        if (dbParancs.Kod == Command.BOOT_LOADER) //Firmware update Command
        {
          if (BootLoader(dbParancs.Parameterek[0]))
          {
            _repoParancs.ParancsAllapot(dbParancs, (short)DBParancsAllapot.Elvegezve);
            IsConnected = false;
            return;
          }
          else if (_idPacket.SzoftverVerzio == dbParancs.Parameterek[0])
          {
            _repoParancs.ParancsAllapot(dbParancs, (short)DBParancsAllapot.Elvegezve);
            break;
          }
          else
          {
            if ((short)dbParancs.Allapot < ConfigSettings.ParancsAllapotHatar)
            {
              _repoParancs.ParancsAllapot(dbParancs, (short)((short)dbParancs.Allapot - MaxErrorCount));
              _repoParancs.ParancsTorles(dbParancs);
            }
            else
              _repoParancs.ParancsAllapot(dbParancs, (short)((short)dbParancs.Allapot - MaxErrorCount));
            Thread.Sleep(1000);
            IsConnected = false;
            return;
          }
        }
      }

      _getStatusExtended(_statusExtendedPacket);
      LogInformation(string.Format("Státusz: {0}", _statusExtendedPacket.RTKSentinelRemoteCanFullStatusPacket.ToStringAll()));
      _utolsoNaploStatus = new BaseLogPacket();
      _utolsoNaploStatus.DTDatumIdo = DateTime.Now;
      _utolsoNaploStatus.ILog = _statusExtendedPacket.RTKSentinelRemoteCanFullStatusPacket;

      _utolsoNaplo = new BaseLogPacket();
      _utolsoNaplo.DTDatumIdo = DateTime.MinValue;

      //Ha szükséges parancs állapot javítása
      if (_idExtendedPacket.ParancsTablaRekordId != 0 && _idExtendedPacket.ParancsTablaRekordId != uint.MaxValue)
      {
        DBParancs egysegParancs = _repoParancs.ParancsLekerdezes(_idExtendedPacket.ParancsTablaRekordId);
        if (egysegParancs.Kod > 0 && egysegParancs.Allapot < (short)DBParancsAllapot.Elvegezve)
        {
          _repoParancs.ParancsAllapot(egysegParancs, (short)DBParancsAllapot.Elvegezve);
        }
      }

      //Parancsok lekérdezése az adatbázisból
      _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);

      //Állapot packet létrehozása az adatbázis állapot mentéséből, vagy üres confirm packet lesz
      _ap = new RTKSentinelRemoteCanAllapotPacket(_statusExtendedPacket);
      _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
      _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
      // The stored state only supplies the time of the last status log. This lets the log reader
      // decide whether a newer status log should replace _ap.
      string hexStr = _repoEszkoz.EszkozAllapotLekerdezes(EszkozRekordId);
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Adatbázisból kiolvasott állapot: {0}", hexStr));
      if (!string.IsNullOrEmpty(hexStr))
      {
        try
        {
          RTKSentinelRemoteCanAllapotPacket allapotpacket = new RTKSentinelRemoteCanAllapotPacket();
          allapotpacket.FromBytes(Packets.GetByteArrayFromHexText(hexStr));
          _utolsoNaploStatus.DTDatumIdo = allapotpacket.DTDatumIdo;
          _utolsoNaploStatus.UDatumIdo = allapotpacket.DatumIdo;
        }
        catch (Exception ex)
        {
          LogException(ex, "StartProcess", string.Format("Eszköz állapot értelmezés >> Hiba a {0} Start Processzben", NAME));
        }
      }
      (_ap.StatusBasePacket as RTKSentinelRemoteCanDisplayStatusBasePacket).MaxFileSzam = _idExtendedPacket.MaxNaploIndex;
      _deviceInformation.AllapotPacket = _ap;

      //Eszköz Beállítások lekérdezése
      _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RTKSentinelRemoteCanParameters;
      _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);

      //szinkronizalatlan naplok beallitasa
      _setSzinkronizalatlanNaplokSzama();

      //PC beállítások lekérdezése
      _settingsPacketPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(DBDevice);
      _calcSettingsPCVariables();

      _form.AddDeviceInformation(_dbpwd);
    }

    /// <summary>
    /// Each call runs every logic step once, in this order. The steps check their own timers, so
    /// most of them do nothing on a given pass. Communication errors are logged and followed by a
    /// 100 ms pause. Any other error is also reported by email.
    /// </summary>
    public override void MainProcess()
    {
      try
      {
        _pd.DeviceLogger = DeviceLogger;
        _dm.DatabaseLogger = DeviceLogger;
        // Start of the cycle measured by _ciklusIdoRefreshLogic.
        _tickcount = Environment.TickCount;
        _deviceInformationRefreshLogic();
        _eszkozFrisstioLogic();
        _parancsElvegzoLogic();
        _beallitasLogic();
        _beallitasPCLogic();
        _asyncParameterVerzioValaszLogic();
        _statusLogic();
        _oraFrissitoLogic();
        _naploOlvasoLogicWithFileId();
        _pingLogic();
        _ciklusIdoRefreshLogic();
        _gsDisplayLogic();
      }
      catch (CommunicationException ex)
      {
        LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
        System.Threading.Thread.Sleep(100);
      }
      catch (Exception ex)
      {
        LogException(ex, "MainProcess", string.Format("Hiba a {0} Main Processzben", NAME));
        try
        {
          Program.SendHibaEmail(string.Format("{7} Main Processz hiba! EszközId: {0}; gyári szám:{1}, Név: {2}, Megjegyzés: {3}, szoftververzió: {4}; Csatorna: {5}; HIBA: {6}", EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex, NAME));
        }
        catch (Exception eex)
        {
          LogException(eex, "MainProcess", string.Format("Exception >> Hiba a {0} Main Processzben", NAME));
        }
        System.Threading.Thread.Sleep(100);
      }
    }

    /// <summary>
    /// Safe to call after an early return from StartProcess: each stored object is null-checked,
    /// and the state and XML are written only when StartProcess finished.
    /// </summary>
    public override void EndProcess()
    {
      // csatlakozás utolsó mentése
      if (_dbCsatlakozas != null)
      {
        _dbCsatlakozas.DTLecsatlakozas = DateTimeServer.Instance.DTNow;
        _dbCsatlakozas.UDTLecsatlakozas = new MicroDateTime(_dbCsatlakozas.DTLecsatlakozas);
        _repoCsatlakozas.Lecsatlakozas(_dbCsatlakozas);
      }

      if (DBDevice != null)
      {
        // The packet counters and restart count are saved even for connections that ended during
        // startup.
        _kuldottFogadottCsomagokSzamaFrissitoLogic();
        _repoEszkoz.UpdateUjraindulasokSzama(EszkozRekordId, DBDevice.UjraindulasokSzama);

        // Ha nem volt Lefutva a start process akkor nem mentünk adatbázisba, mert akkor sok adatot felülírnánk üresen
        // Az ilyen bontásokat nem is menti le.
        if (isStartProcessFinished)
        {
          if (_ap != null)
          {
            byte[] data = _ap.ToBytes();
            _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, data);
            DeviceLogger.AddLog(LogLevel.Information, string.Format("Adatbázisba írt állapot: {0}", Packets.GetHexStringFromByteArray(data)));
          }

          DBDevice.HibaItemList = _hibaItemList;
          XmlExtendedDocument xml = DBDevice.SaveToXml();
          _repoEszkoz.EszkozXmlFrissites(EszkozRekordId, xml.OuterXml);
          if (_deviceInformation != null)
          {
            _deviceInformation.Verzio++;
            _form.AddDeviceInformation(_dbpwd);
          }
        }
      }
      if(_listener != null)
        _listener.Stop();
    }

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
      _listClient.Clear();
      _listDisconnected.Clear();
    }

    /// <summary>
    /// Handles packets the device sends without a request. A write-index notice can only raise the
    /// known WriteFileIndex, never lower it. A parameter-version notice is kept for
    /// _asyncParameterVerzioValaszLogic to acknowledge. Packets starting with 230 or 232 are
    /// encoded and sent to every connected display client.
    /// </summary>
    public override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
    {
      DBDevice.FogadottCsomagok++;
      if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_WRITE_INDEX)
      {
        PacketAsyncWriteIndex asyncWriteIndex = new PacketAsyncWriteIndex();
        BasePacketWithData bpwd = new BasePacketWithData(asyncWriteIndex);
        bpwd.FromBytes(rp.Packet);
        LogDebug(String.Format("Aszinkron Új napló bejegyzés értesítés érkezett! Új file Index: {0}; Státuszban levő file index: {1}"
          , asyncWriteIndex.WriteIndex, _statusExtendedPacket.StatusPacket.WriteFileIndex));
        if (asyncWriteIndex.WriteIndex > _statusExtendedPacket.StatusPacket.WriteFileIndex)
          _statusExtendedPacket.StatusPacket.WriteFileIndex = asyncWriteIndex.WriteIndex;
      }
      else if (rp.Packet.Length > 0 && rp.Packet[0] == Command.ASYNC_PARAMETER_VERZIO)
      {
        PacketAsyncParamsVersion asyncParameterVersion = new PacketAsyncParamsVersion();
        BasePacketWithData bpwd = new BasePacketWithData(asyncParameterVersion);
        bpwd.FromBytes(rp.Packet);
        _packetAsyncParamsVersion = asyncParameterVersion;
        DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, string.Format("Aszinkron Paraméter verzió érkezett: Verzio:{0} !", asyncParameterVersion.Verzio));
      }
      else if (rp.Packet.Length > 0 && (rp.Packet[0] == 230 || rp.Packet[0] == 232))
      {
        if (_listClient.Count > 0)
        {
          foreach (TcpClient client in _listClient)
          {
            byte[] data = _sl2daxe.Encode(rp.Packet);
            client.Client.Send(data);
          }
        }
      }
    }

    private void _kuldottFogadottCsomagokSzamaFrissitoLogic()
    {
      _repoEszkoz.KuldottCsomagokFrissites(EszkozRekordId, DBDevice.KuldottCsomagok);
      _repoEszkoz.FogadottCsomagokFrissites(EszkozRekordId, DBDevice.FogadottCsomagok);
    }

    /// <summary>
    /// Adat felküldő logika
    /// Ha a _isDeviceInformationChanged true akkor felküldi a feleltrethez az adatokat
    /// </summary>
    private void _deviceInformationRefreshLogic()
    {
      // Publishes the changed device information at most once every 10 ms, and only when some step
      // has set _isDeviceInformationChanged.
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
    /// FONTOS!!!
    /// Ha új parancs kerül a listába akkor nem tudjuk, hogy milyen parancs jött, ezért
    /// 1. Mindig a lista elejéről veszünk le parancsott
    /// 2. A parancs elvégzése előtt frissítjük a listát
    /// </summary>
    private void _parancsElvegzoLogic()
    {
      if (IsUjParancs)
      {
        // parancsok lekérdezése az adatbázisból
        _listCommands = _repoParancs.EszkozParancsLekerdezes(EszkozRekordId);
        IsUjParancs = false;
      }

      // A failed ping skips the whole run and returns before the list is cleared, so the same
      // commands are tried again on the next pass.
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

      // paranscok végrehajtása
      foreach (DBParancs parancs in _listCommands)
      {
        try
        {
          DeviceLogger.AddLog(string.Format("DeviceID: {0}", GyariSzam), LogLevel.Debug, string.Format("Parancs végrehajtása... Parancs kód (hex): {0}, Parancs Id: {1}", parancs.Kod.ToString("X2"), parancs.Id));
          // A failed update is turned into an exception so that the error path below lowers the
          // command's state.
          if (parancs.Kod == Command.BOOT_LOADER) //Firmware update Command
          {
            if (!BootLoader(parancs.Parameterek[0]))
              throw new Exception("Szoftverfrissítés sikertelen!");
            IsConnected = false;
          }
          else if (parancs.Kod == Command.GYARI_ALLAPOT) // Gyari kukab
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
          else if (parancs.Kod == Command.RESET) // Reset kukab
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
          else if (parancs.Kod == Command.INICIALIZALAS) // Inicializálás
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
          else if (parancs.Kod == Command.UJRAINDULASOK_SZAMANAK_NULLAZASA) //Eszköz újraindulásokSzáma nullázása
          {
            _repoEszkoz.EszkozUjraindulasokSzamanakNullazasa(EszkozRekordId);
            _deviceInformation.DBDevice.UjraindulasokSzama = 0;
            _isDeviceInformationChanged = true;
          }
          else if (parancs.Kod == Command.KULDOTT_FOGADOTT_CSOMAGOK_NULLAZASA) //Eszköz küldött és fogadott csomagok nullázása
          {
            _repoEszkoz.EszkozKuldottFogadottCsomagokNullazasa(EszkozRekordId);
            _deviceInformation.DBDevice.KuldottCsomagok = 0;
            _deviceInformation.DBDevice.FogadottCsomagok = 0;
            _isDeviceInformationChanged = true;
          }
          else if (parancs.Kod == Command.SET_DATETIME) // Ora pontosito
          {
            _sendDateTime(parancs);
          }
          else if (parancs.Kod == Command.OFF) // Eszköz inaktivvá tétele
          {
            _off(parancs);
          }
          else if (parancs.Kod == Command.SLEEP) // Eszköz mélyalvásban tartása
          {
            _sleep(parancs);
          }
          else if (parancs.Kod == Command.KEEP) // Eszköz üzemben tartása
          {
            _keep(parancs);
          }
          else if (parancs.Kod == Command.SET_SETTINGS_ALL) // Új eszköz paraméter beállítása
          {
            // The new settings are saved to the database first, which gives the new version. They
            // are sent only when the device reports a different ParamsVersion.
            RTKSentinelRemoteCanParameters rp = new RTKSentinelRemoteCanParameters();
            rp.FromBytes(parancs.Parameterek);
            _repoBeallitasok.BeallitasokSetAll(EszkozRekordId, rp);
            _beallitasVerzio = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
            if (_statusExtendedPacket.StatusPacket.ParamsVersion != _beallitasVerzio)
            {
              _setSettingsAll(rp, parancs);
            }
          }
          else if (parancs.Kod == Command.ROUTER_UTANI_SZOFTVERFRISSITES) // Szoftverfrissítés router utáni eszközre
          {
            RouterUtaniEszkozPacket rueP = new RouterUtaniEszkozPacket();
            rueP.FromBytes(parancs.Parameterek);
            _routerUtaniSzoftverFrissites(rueP);
          }
          else if (parancs.Kod == Command.ATKULDES_MASIK_SZERVERRE) //Átküldés másik szerverre
          {
            // The target port comes from the first four parameter bytes read as Int32. Only its
            // low 16 bits are sent by _setPortSetting.
            int port = BitConverter.ToInt32(parancs.Parameterek, 0);
            _atkuldesMasikSzerverre(port, parancs);
          }
          else
          {
            // Codes below 0xFF are device commands and are sent unchanged with their parameters.
            // Larger codes are mapped to a device command byte for this device type by
            // Command.GetCommand.
            if (parancs.Kod < 0xFF) //Konverzió nélkül küldendő parancsok
            {
              BasePacketWithDataArray basePacketResponse = new BasePacketWithDataArray();
              basePacketResponse.Adatok = new byte[0];
              CallCommand(new BasePacketWithDataArray((byte)parancs.Kod, parancs.Parameterek), basePacketResponse, Timeout, parancs);
            }
            else //Konverziós parancsok
            {
              byte command = Command.GetCommand(parancs.Kod, DBDevice.EszkozTipus.Id);
              if (parancs.Kod == Command.RELE_BE) //Be
              {
                BasePacketWithDataArray basePacketResponse = new BasePacketWithDataArray();
                basePacketResponse.Adatok = new byte[0];
                // Each mapped relay and tank command sends five bytes: one selector byte (1, 0, 3
                // or 2 for the four cases) followed by four 255 bytes.
                BasePacketWithDataArray bpwdaPacket = new BasePacketWithDataArray(command, new byte[] { (byte)1, (byte)255, (byte)255, (byte)255, (byte)255 });
                CallCommand(bpwdaPacket, basePacketResponse, Timeout, parancs);
              }
              else if (parancs.Kod == Command.RELE_KI) //Ki
              {
                BasePacketWithDataArray basePacketResponse = new BasePacketWithDataArray();
                basePacketResponse.Adatok = new byte[0];
                BasePacketWithDataArray bpwdaPacket = new BasePacketWithDataArray(command, new byte[] { (byte)0, (byte)255, (byte)255, (byte)255, (byte)255 });
                CallCommand(bpwdaPacket, basePacketResponse, Timeout, parancs);
              }
              else if (parancs.Kod == 100014) //OROMTARTALY_TOLTES_ELSO
              {
                BasePacketWithDataArray basePacketResponse = new BasePacketWithDataArray();
                basePacketResponse.Adatok = new byte[0];
                BasePacketWithDataArray bpwdaPacket = new BasePacketWithDataArray(command, new byte[] { (byte)3, (byte)255, (byte)255, (byte)255, (byte)255 });
                CallCommand(bpwdaPacket, basePacketResponse, Timeout, parancs);
              }
              else if (parancs.Kod == 100016) //OROMTARTALY_TOLTES_MASODIK
              {
                BasePacketWithDataArray basePacketResponse = new BasePacketWithDataArray();
                basePacketResponse.Adatok = new byte[0];
                BasePacketWithDataArray bpwdaPacket = new BasePacketWithDataArray(command, new byte[] { (byte)2, (byte)255, (byte)255, (byte)255, (byte)255 });
                CallCommand(bpwdaPacket, basePacketResponse, Timeout, parancs);
              }
              else //Konverziót csak tartalmazó parancsok
              {
                BasePacketWithDataArray basePacketResponse = new BasePacketWithDataArray();
                basePacketResponse.Adatok = new byte[0];
                BasePacketWithDataArray bpwdaPacket = new BasePacketWithDataArray(command, parancs.Parameterek);
                CallCommand(bpwdaPacket, basePacketResponse, Timeout, parancs);
              }

            }
          }
          // Reached only when no exception was thrown. The reply text is stored only if
          // CallCommand set one.
          _repoParancs.ParancsAllapot(parancs, (short)DBParancsAllapot.Elvegezve);
          if (!string.IsNullOrEmpty(parancs.Valasz))
            _repoParancs.ParancsValasz(parancs);
        }
        catch (Exception ex)
        {
          try
          {
            // Each failure lowers Allapot by MaxErrorCount. For example, with MaxErrorCount 3 a
            // state of 0 becomes -3. Once the state falls below ConfigSettings.ParancsAllapotHatar
            // the command is deleted. Errors while updating the state are logged so the loop can
            // continue.
            if ((short)parancs.Allapot < ConfigSettings.ParancsAllapotHatar)
            {
              _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
              _repoParancs.ParancsTorles(parancs);
            }
            else
              _repoParancs.ParancsAllapot(parancs, (short)((short)parancs.Allapot - MaxErrorCount));
          }
          catch (Exception pEx)
          {
            LogException(pEx, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!- Parancs állapot frissítés");
          }
          LogException(ex, "_parancsElvegzoLogic", "Hiba a prancs elvégző logikában!");
        }
      }
      // Every command is tried only once per list. A failed command returns only when the list is
      // read from the database again.
      _listCommands.Clear();
    }

    /// <summary>
    /// Eszköz beállítása:
    /// Iniciálása esetén kiolvassa az összes beállítást az eszközből
    /// </summary>
    private void _beallitasLogic()
    {
      // Runs every 5 seconds. New database settings are reloaded only when their version changed.
      if (_dtBeallitasLogic < DateTime.Now)
      {
        if (IsUjBeallitas)
        {
          ushort temp = _repoBeallitasok.BeallitasokVerzioLekerdezes(EszkozRekordId);
          if (temp != _beallitasVerzio)
          {
            _beallitasVerzio = temp;
            _settingsPacket = _repoBeallitasok.BeallitasokLekerdezes(DBDevice) as RTKSentinelRemoteCanParameters;
          }
          IsUjBeallitas = false;
        }

        // A device reporting 0xFFFE has its settings read back and adopted as the database
        // version. Any other mismatch pushes the database settings to the device.
        if (_statusExtendedPacket.StatusPacket.ParamsVersion == 0xFFFE) //Iniciáltaj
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
    /// Beállítások lekérdezése az eszköztől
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
    /// Stamps the database version into the packet and sends it. The local status copy is then set
    /// to that version, so the settings are not sent again unless the device reports a different
    /// version.
    /// </summary>
    private void _setSettingsAll(RTKSentinelRemoteCanParameters p, DBParancs parancs = null)
    {
      _settingsPacket = p;
      _settingsPacket.Verzio = _beallitasVerzio;
      _setSettings(_settingsPacket, parancs);
      _statusExtendedPacket.StatusPacket.ParamsVersion = _beallitasVerzio;
    }

    /// <summary>
    /// Acknowledges a parameter version the device sent by itself and adopts it as the device's
    /// ParamsVersion. The pending packet is cleared only after the acknowledgement, so after an
    /// exception the acknowledgement is retried on the next pass.
    /// </summary>
    private void _asyncParameterVerzioValaszLogic()
    {
      try
      {
        if (_packetAsyncParamsVersion != null)
        {
          CallCommand(new BasePacket(Command.PARAMETER_VALASZ), new BasePacket(), Timeout);
          _statusExtendedPacket.StatusPacket.ParamsVersion = _packetAsyncParamsVersion.Verzio;
          _packetAsyncParamsVersion = null;
        }
      }
      catch (Exception ex)
      {
        LogException(ex, "_asyncParameterVerzioValaszLogic", string.Format("Hiba az aszinkron paraméter verzió válasz logikában!"));
        throw ex;
      }
    }

    /// <summary>
    /// Eszköz akkor frissül ha megváltozott az eszköz törzs adatai, 
    /// Csak a gyári szám tud megváltozni-hiba esetén
    /// </summary>
    private void _eszkozFrisstioLogic()
    {
      // When the device record is deleted or its serial number changes, the connection ends. The
      // flag stays set in that case, because those paths return before clearing it.
      if (IsDBDeviceRefreshed)
      {
        DBDevice dbDevice = _repoEszkoz.EszkozLekerdezes(EszkozRekordId);
        if (dbDevice == null)
        {
          LogInformation(string.Format("Az eszköz már nem szerepel az adatbázisban! eszközId: {0}", EszkozRekordId));
          IsConnected = false;
          return;
        }
        if (dbDevice.GyariSzam != DBDevice.GyariSzam)
        {
          LogInformation(string.Format("Az eszköz gyári szám megváltozott! eszközId: Id:{0} Gyári szám: {1}", EszkozRekordId, dbDevice.GyariSzam));
          IsConnected = false;
          return;
        }
        IsDBDeviceRefreshed = false;
      }
    }

    private void _statusLogic()
    {
      // A period of 0 turns off status polling. Each poll also updates the display state from the
      // live status with the current server time.
      if(_statuszLekerdezesPeriodusIdo > 0 && _dtStatusLogic < DateTime.Now)
      {
        _getStatusExtended(_statusExtendedPacket);
        _refreshAllapotPacketFromStatusz();
        _dtStatusLogic = DateTime.Now.AddSeconds(_statuszLekerdezesPeriodusIdo);
      }
    }

    /// <summary>
    /// Reads at most one log file per call and only while _olvasasiFileSorszam is below the
    /// device's WriteFileIndex. A good file is stored and the index advanced. A damaged or
    /// unreadable file is stored as an error record and also skipped, so the reader never stops on
    /// one bad file. Database and communication errors are rethrown to MainProcess without
    /// advancing.
    /// </summary>
    private void _naploOlvasoLogicWithFileId()
    {
      if (_olvasasiFileSorszam < _statusExtendedPacket.StatusPacket.WriteFileIndex)
      {
        // napló beolvasása
        byte[] fileAdat = new byte[0];
        LogFileWithFileId logFile = new LogFileWithFileId();
        try
        {
          LogReadResponseWithFileId responsePacket;
          try
          {
            responsePacket = _getLogFileWithFileId(_olvasasiFileSorszam);
            // The reply carries the current write index, so queued write-index notices are dropped
            // as out of date.
            _pd._clearReceivedPacketList(Command.ASYNC_WRITE_INDEX);
            _statusExtendedPacket.StatusPacket.WriteFileIndex = responsePacket.WriteIndex;
            if (responsePacket.Error == 0)
            {
              logFile.FromBytes(responsePacket.FileAdat);
              fileAdat = logFile.Adat;
              // A file that parses but reports Serult 2 goes through the damaged-file path instead
              // of being stored normally.
              if (logFile.Serult == 2) //Elmentünk sérülésként
                throw new LogException(2, LogError.GetLogErrorString(2));

              _naploFileAdatbazisbaIrasa(logFile);
              _olvasasiFileSorszam++;
              _adatbazisFileSorszam = _olvasasiFileSorszam;
              _naploFileAction(logFile);
            }
            else
            {
              fileAdat = responsePacket.FileAdat;
              // Maps the device's read error code to a LogError value, which becomes the Serult of
              // the stored error record.
              switch (responsePacket.Error)
              {
                case 1:
                  logFile.Serult = LogError.TulNagyIndex;
                  break;
                case 2:
                  logFile.Serult = LogError.ElsodlegesMemoriaOlvasasiHiba;
                  break;
                case 3:
                  logFile.Serult = LogError.ElsodlegesMemoriaFileIndexEltero;
                  break;
                case 4:
                  logFile.Serult = LogError.BackupMemoriaOlvasasiHiba;
                  break;
                case 5:
                  logFile.Serult = LogError.BackupMemoriaOlvasottFileIndexEltero;
                  break;
                case 6:
                  logFile.Serult = LogError.ElsodlegesMemoriaKikapcsolva;
                  break;
                case 7:
                  logFile.Serult = LogError.BackupMemoriaKikapcsolva;
                  break;
                default:
                  logFile.Serult = LogError.Ismeretlen;
                  break;
              }
              throw new LogException(logFile.Serult, LogError.GetLogErrorString(logFile.Serult));
            }
          }
          catch (PacketException)
          {
            throw new LogException(LogError.PacketException, LogError.GetLogErrorString(LogError.PacketException));
          }
        }
        catch (LogException lex)
        {
          DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Error, string.Format("SÉRÜLT NAPLÓBEJEGYZÉS! fileSorszám: {0}", _olvasasiFileSorszam));
          DeviceLogger.AddLog(string.Format("{0}", GyariSzam), LogLevel.Debug, string.Format("_naploOlvasoLogic >> HIBA: {0}", lex.ToString()));
          // The placeholder record keeps the error code, any bytes received, the file index and
          // the server time. It is written together with the new last-index in one transaction.
          LogFileWithFileId lfwfid = new LogFileWithFileId();
          lfwfid.Serult = lex.Serult;
          lfwfid.Adat = fileAdat;
          lfwfid.LogFileHeader.FileIndex = _olvasasiFileSorszam;
          lfwfid.LogFileHeader.DateTime = new MicroDateTime(DateTimeServer.Instance.DTNow);
          lfwfid.LogFileHeader.DTDatumIdo = lfwfid.LogFileHeader.DateTime.ToDateTime();
          try
          {
            _dm.DBPort.BeginTransaction(true);
            _repoRTKSentinelRemoteCanNaplo.RTKSentinelRemoteCanInsertNaploFileWithFileId(EszkozRekordId, lfwfid);
            _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
            _dm.DBPort.Commit();

            _olvasasiFileSorszam++;
            _adatbazisFileSorszam = _olvasasiFileSorszam;

            _getStatusExtended(_statusExtendedPacket);
            // For these three error codes the reader jumps to the oldest file the device may still
            // hold. For example, with WriteFileIndex 1500, MaxNaploIndex 1000 and read index 300,
            // reading continues at 500. The jump never moves backwards.
            if (lex.Serult == 8 || lex.Serult == 13 || lex.Serult == 10)
            {// Ha elégszer lefutottunk hibásra, akkor átállunk a legkorábbi fileindexre
              if (_statusExtendedPacket.StatusPacket.WriteFileIndex > _idExtendedPacket.MaxNaploIndex)
                if (_statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex > _olvasasiFileSorszam)
                  _olvasasiFileSorszam = _statusExtendedPacket.StatusPacket.WriteFileIndex - _idExtendedPacket.MaxNaploIndex;
            }
          }
          catch (Exception dex)
          {
            _dm.DBPort.Rollback();
            LogException(dex, "_naploOlvasoLogic", string.Format("Hiba napló értelmezési logikában! fileSorszám: {0}", _olvasasiFileSorszam));
            // When even the error record cannot be stored, the connection is dropped so the next
            // connection retries the same index.
            IsConnected = false;
          }

          try
          {
            Program.SendHibaEmail(string.Format("{0} Sérült logfile! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, lex));
          }
          catch (Exception ex)
          {
            LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
          }
        }
        catch (DBException dbEx)
        {
          LogException(dbEx, "_naploOlvasoLogic", string.Format("Adatbázis hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
          try
          {
            Program.SendHibaEmail(string.Format("{0} Adatbázis hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, dbEx));
          }
          catch (Exception ex)
          {
            LogException(ex, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
          }
          throw dbEx;
        }
        catch (CommunicationException cEx)
        {
          LogException(cEx, "_naploOlvasoLogic", string.Format("Kommunikációs hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
          throw cEx;
        }
        catch (Exception ex)
        {
          LogException(ex, "_naploOlvasoLogic", string.Format("Hiba a napló olvasó logikában! FileSorszám: {0}", _olvasasiFileSorszam));
          try
          {
            Program.SendHibaEmail(string.Format("{0} Hiba a napló olvasó logikában! EszközId: {1}; gyári szám:{2}, Név: {3}, Megjegyzés: {4}, szoftververzió: {5}; Csatorna: {6}; HIBA: {7}", NAME, EszkozRekordId, _idPacket.GyariSzam, DBDevice.Nev, DBDevice.Megjegyzes, _idPacket.SzoftverString, _pd.Csatorna.Nev, ex));
          }
          catch (Exception eex)
          {
            LogException(eex, "_naploOlvasoLogicWithFileId", string.Format("Exception >> Hiba a {0} _naploOlvasoLogicWithFileId eljárásban", NAME));
          }
          throw ex;
        }
        finally
        {
          // Runs after every attempt. The display state takes the newest status log when that log
          // is not older than the state's current time, equal times included.
          _setSzinkronizalatlanNaplokSzama();
          DeviceLogger.AddLog(LogLevel.Debug, string.Format("Utolsó napló státusz DT: {0}, ÁllapotPacket DT: {1}", _utolsoNaploStatus.DTDatumIdo.ToString("G"), _ap.DTDatumIdoString));
          if (_utolsoNaploStatus.DTDatumIdo >= _ap.DTDatumIdo)
          {
            _refreshAllapotPacket();
            _isDeviceInformationChanged = true;
          }
        }
      }
    }

    /// <summary>
    /// Stores the raw file, the last file index (skipped when isLyuk is true) and every decoded
    /// record in one transaction. Any failure rolls all of it back and is rethrown, so the caller
    /// does not advance the read index and the same file is requested again.
    /// </summary>
    private void _naploFileAdatbazisbaIrasa(LogFileWithFileId logFile, bool isLyuk = false)
    {
      long id = 0;
      try
      {
        _dm.BeginTransaction(true);
        _repoRTKSentinelRemoteCanNaplo.RTKSentinelRemoteCanInsertNaploFileWithFileId(EszkozRekordId, logFile);
        if (!isLyuk)
        {
          _repoNaplo.EszkozUtolsoFileSorszamFrissites(EszkozRekordId, _olvasasiFileSorszam);
        }
        LogFileWithFileId.FileAdatKibontasWithFileId(logFile, isLyuk);
        foreach (BaseLogPacket item in logFile.BaseLogArray)
        {
          if (item.ILog is RTKSentinelRemoteCanFullStatusPacket)
          {
            // Tracks the newest full status record across files for _refreshAllapotPacket.
            if (item.DTDatumIdo > _utolsoNaploStatus.DTDatumIdo)
            {
              _utolsoNaploStatus = item;
            }
          }
          List<IDbDataParameter> parameterList = new List<IDbDataParameter>();
          string sql = _createRekordSqlWithFileId(item, logFile, out parameterList);
          if (!string.IsNullOrEmpty(sql))
            id = _repoNaplo.InsertNaploRekord(EszkozRekordId, sql, parameterList);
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
    /// Runs after the file is committed. It tracks the newest record and counts power-up or reset
    /// records as restarts. Errors here are only logged, so they do not undo the stored file.
    /// </summary>
    private void _naploFileAction(LogFileWithFileId logFile, bool isLyuk = false)
    {
      try
      {
        foreach (BaseLogPacket item in logFile.BaseLogArray)
        {
          if(item.DTDatumIdo > _utolsoNaplo.DTDatumIdo)
          {
            _utolsoNaplo = item;
          }

          switch (item.LogTipus)
          {
            case 0x14: //Override 2 állapotváltozása
              break;
            case 0x01: // Power up vagy Reset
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
      if (baseLog.LogTipus == 0x0A) //Power MAIN Mute esemény - sehova nem tároljuk el
        return "";
      else if (baseLog.ILog is RTKSentinelRemoteCanFullStatusPacket)
      {// Státusz vagy Get_Parameters_Response
        StringBuilder queryString = new StringBuilder();
        queryString.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNev));
        StringBuilder queryString2 = new StringBuilder();
        queryString2.Append(" values (@par_datum_ido, @par_log_tipus ");
        parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
        parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
        RTKSentinelRemoteCanFullStatusPacket logPacket = baseLog.ILog as RTKSentinelRemoteCanFullStatusPacket;
        queryString.Append(string.Format("{0},", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
        queryString.Append(string.Format("{0},", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
        queryString.Append(string.Format("{0},", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
        queryString.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev));
        queryString.Append(string.Format("{0},", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
        queryString.Append(string.Format("{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev), logPacket.Allapot));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev), logPacket.Error));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev), logPacket.Riasztas));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev), logPacket.GSMStatusz));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev), logPacket.GSMTereroSzazalek));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev), logPacket.Tapfeszultseg));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.STATUSZ_BITEK.OszlopNev));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.HIBA_BYTE.OszlopNev));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.RIASZTAS_BITEK.OszlopNev));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_STATUSZ.OszlopNev));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.GSM_TERERO.OszlopNev));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.TAPFESZULTSEG.OszlopNev));
        parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
        queryString.Append(")");
        queryString2.Append(")");
        return string.Format("{0} {1} returning id", queryString.ToString(), queryString2.ToString());
      }
      else
      {// LOGPACKET, STATUSZ VÁLTOZÁS ÉS MINDEN EGYÉB
        StringBuilder queryString = new StringBuilder();
        queryString.Append(string.Format("insert into {0}(datum_ido, log_tipus, ", _naploTablaNevSpec));
        StringBuilder queryString2 = new StringBuilder();
        queryString2.Append(" values (@par_datum_ido, @par_log_tipus ");
        byte[] param = new byte[0];
        if (baseLog.ILog != null)
          param = baseLog.ILog.Adat;
        parameters.Add(_dm.DBPort.CreateDataParameter("@par_datum_ido", baseLog.DTDatumIdo));
        parameters.Add(_dm.DBPort.CreateDataParameter("@par_log_tipus", LogType.GetEszkozLogTipus(DBDevice.EszkozTipus.Id, baseLog.LogTipus)));
        queryString.Append(string.Format("{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
        parameters.Add(_dm.DBPort.CreateDataParameter(string.Format("@par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev), DM.StaticCutString(Packets.GetHexStringFromByteArray(param), 250)));
        queryString2.Append(string.Format(", @par_{0}", DBEszkozNaploAdat.ADAT_HEX_STRING_250.OszlopNev));
        parameters.Add(_dm.DBPort.CreateDataParameter("@id", "", DbType.Int64, ParameterDirection.ReturnValue));
        queryString.Append(")");
        queryString2.Append(")");
        return string.Format("{0} {1} returning id", queryString.ToString(), queryString2.ToString());
      }
    }

    private void _beallitasPCLogic()
    {
      if (_dtBeallitasPCLogic < DateTime.Now)
      {
        // When new PC settings are flagged, checked every 5 seconds, they are reloaded, the
        // periods recalculated and the listener restarted if its port changed.
        if (IsUjBeallitasPC)
        {
          LogDebug("Van új PC beállítás");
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
      LogInformation(string.Format("PC paraméterek: {0}", _settingsPacketPC.SaveToXmlDocument().OuterXml));
      _datumIdoPontositasPeriodusIdo = _settingsPacketPC.DatumIdoPontositasPeriodusIdo;
      _pingLogicPeriodusIdo = _settingsPacketPC.PingLogicPeriodusIdo;
      _statuszLekerdezesPeriodusIdo = _settingsPacketPC.StatuszLekerdezesPeriodusIdo;
      // TryParse leaves _displayPort at 0 for a missing or non-numeric value, and _startListener
      // then creates no listener.
      int.TryParse(_settingsPacketPC[ParameterNamePC.DISPLAY_PORT].Value, out _displayPort);
      _startListener();
    }

    /// <summary>
    /// Keeps the current listener when the port is unchanged. Otherwise it stops the old listener,
    /// drops its client list and listens on every local address on the new port. On failure
    /// _listener is null, and _gsDisplayLogic tries again every two minutes.
    /// </summary>
    private void _startListener()
    {
      try
      {
        if (_listener != null)
        {
          if (((IPEndPoint)_listener.LocalEndpoint).Port == _displayPort)
            return;
          _listener.Stop();
          _listClient.Clear();
          _listener = null;
        }

        if (_displayPort != 0)
        {
          IPAddress localAddr;
          localAddr = IPAddress.Parse("0.0.0.0");
          _listener = new TcpListener(localAddr, _displayPort);
          _listener.Start();
          LogInformation(String.Format("Display port figyelése elindítva! Port: {0}", _displayPort));
        }
      }
      catch (Exception ex)
      {
        LogException(ex, "_startListener", String.Format("Hiba a Display Listener elindításakor!"));
        _listener = null;
      }
    }

    private void _oraFrissitoLogic()
    {
      if (_datumIdoPontositasPeriodusIdo > 0 && _dtOraFrissitoLogic < DateTime.Now)
      {
        _sendDateTime();
        _dtOraFrissitoLogic = DateTime.Now.AddSeconds(_datumIdoPontositasPeriodusIdo);
      }
    }

    private void _pingLogic()
    {
      // A failed ping ends the connection. The next ping is still scheduled after the period.
      if (_pingLogicPeriodusIdo > 0 && _dtPingLogic < DateTime.Now)
      {
        try
        {
          _ping();
        }
        catch (Exception ex)
        {
          LogException(ex, "_pingLogic", "");
          IsConnected = false;
                _pd.Disconnect();
        }
        _dtPingLogic = DateTime.Now.AddSeconds(_pingLogicPeriodusIdo);
      }
    }

    private void _ciklusIdoRefreshLogic()
    {
      if (_dtCiklusIdoRefreshLogic < DateTime.Now)
      {
        // Milliseconds from the start of this MainProcess call up to this step, stored as ushort
        // and refreshed every 10 seconds. Values above 65535 wrap around.
        _ap.CiklusIdo = (ushort)(Environment.TickCount - _tickcount);
        _isDeviceInformationChanged = true;
        _dtCiklusIdoRefreshLogic = DateTime.Now.AddSeconds(10);
      }
    }

    /// <summary>
    /// Accepts at most one new display client per call, then polls each client. A socket that is
    /// readable with nothing available is treated as closed. Bytes are taken only when they fit
    /// into the ring buffer, and each decoded frame's payload is sent to the device.
    /// </summary>
    private void _gsDisplayLogic()
    {
      try
      {
        if (_listener != null)
        {
          if (_listener.Pending())
          {
            TcpClient clientSocket = _listener.AcceptTcpClient();
            DeviceLogger.AddLog(LogLevel.Debug, string.Format("Display csatlakozott: {0}", ((IPEndPoint)clientSocket.Client.RemoteEndPoint).Address.ToString()));
            _listClient.Add(clientSocket);
          }

          _listDisconnected.Clear();
          foreach (TcpClient client in _listClient)
          {
            try
            {
              if (!client.Client.Connected || (client.Client.Poll(1000, SelectMode.SelectRead) && (client.Client.Available == 0)))
              {
                throw new Exception("A socket kapcsolat megszunt!");
              }
              else
              {
                int availableCount = client.Client.Available;
                if (availableCount > 0)
                {
                  
                  // When the data would overflow the ring buffer it is left in the socket for a
                  // later call, but any frames already buffered are still decoded.
                  if (_ringByteArray.DataLength + availableCount < _ringByteArray.Size)
                  {
                    byte[] buffer = new byte[availableCount];
                    client.Client.Receive(buffer, availableCount, SocketFlags.None);
                    _ringByteArray.AddRange(buffer);
                  }

                  byte[] data = _sl2daxe.DecodeAll(_ringByteArray);
                  while (data != null)
                  {
                    // Stops relaying as soon as either side disconnects, and leaves the remaining
                    // buffered bytes in place.
                    if (false == IsConnected || false == _pd.IsConnected)
                      return;

                    // Moves past the whole frame: the payload plus the framing bytes of the
                    // interpreter.
                    _ringByteArray.IncReadIndex(data.Length + _sl2daxe.FrameSize);
                    _pd.Send(_pd.PacketInterpreter, data);

                    data = _sl2daxe.DecodeAll(_ringByteArray);
                  }

                  // Discards any incomplete frame left after decoding, so partial data is not
                  // carried over to the next read.
                  _ringByteArray.RemoveAll();
                }
              }
            }
            catch (Exception ex)
            {
              LogException(ex, "_gsDisplayLogic", String.Format("Hiba a byte-okfogadásakor a Displaytől"));
              _listDisconnected.Add(client);
            }
          } // foreach

          // Failed clients are removed after the loop, because _listClient cannot change while it
          // is being enumerated.
          foreach (TcpClient client in _listDisconnected)
          {
            _listClient.Remove(client);
          }
        }
        else
        {
          if (_dtListenerCreate < DateTime.Now)
          {
            _dtListenerCreate = DateTime.Now.AddMinutes(2);
            _startListener();
          }
        }
      }
      catch (Exception ex)
      {
        LogException(ex, "_gsDisplayLogic", String.Format("Hiba a GS Display logikában"));
      }
    }

    /// <summary>
    /// The number of unsynchronised logs is write index minus read index. For example, 120 and 100
    /// give 20. A read index ahead of the write index gives 0 instead of wrapping the unsigned
    /// subtraction.
    /// </summary>
    private void _setSzinkronizalatlanNaplokSzama()
    {
      _ap.ReadIndex = _olvasasiFileSorszam;
      _ap.WriteIndex = _statusExtendedPacket.StatusPacket.WriteFileIndex;
      if (_ap.WriteIndex >= _ap.ReadIndex)
        _ap.SzinkronizalatlanNaplokSzama = _ap.WriteIndex - _ap.ReadIndex;
      else
        _ap.SzinkronizalatlanNaplokSzama = 0;
    }

    /// <summary>
    /// Copies the newest logged status and its time into _ap and saves _ap to the database.
    /// </summary>
    private void _refreshAllapotPacket()
    {
      DeviceLogger.AddLog(LogLevel.Debug, string.Format("Utolsó napló státusz{0}", (_utolsoNaploStatus.ILog as RTKSentinelRemoteCanFullStatusPacket).ToStringAll()));
      _ap.DTDatumIdo = _utolsoNaploStatus.DTDatumIdo;
      _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
      (_ap.StatusBasePacket as RTKSentinelRemoteCanDisplayStatusBasePacket).RefreshFromFullStatusPacket(_utolsoNaploStatus.ILog as RTKSentinelRemoteCanFullStatusPacket);
      _repoEszkoz.EszkozAllapotFrissites(EszkozRekordId, _ap.ToBytes());
    }

    /// <summary>
    /// Uses the live status with the current server time and only marks the information as changed.
    /// Unlike _refreshAllapotPacket, it writes nothing to the database.
    /// </summary>
    private void _refreshAllapotPacketFromStatusz()
    {
      _ap.DTDatumIdo = DateTimeServer.Instance.DTNow;
      _ap.DatumIdo = new MicroDateTime(_ap.DTDatumIdo);
      (_ap.StatusBasePacket as RTKSentinelRemoteCanDisplayStatusBasePacket).RefreshFromFullStatusPacket(_statusExtendedPacket.RTKSentinelRemoteCanFullStatusPacket);
      _isDeviceInformationChanged = true;
    }

    /// <summary>
    /// Sets the device port, then resets the device and always ends this connection. Reset errors
    /// are only logged, but a failing port setting propagates to the command loop's error path.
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
        LogException(ex, "_atkuldesMasikSzerverre", "");
      }
      finally
      {
        IsConnected = false;
      }
    }

    #region tranzakciók
    private LogReadResponseWithFileId _getLogFileWithFileId(uint fileSorszam)
    {
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Naplo logfile lekérdezése. file sorszám: {0}", fileSorszam));
      LogReadResponseWithFileId lrwfidPacket = new LogReadResponseWithFileId();
      BasePacketWithData bpwd = new BasePacketWithData(lrwfidPacket);
      // The request payload is the file index as BitConverter bytes. The reply fills lrwfidPacket
      // through the wrapper.
      CallCommand(new BasePacketWithDataArray(Command.NAPLO, BitConverter.GetBytes(fileSorszam)), bpwd, Timeout);
      return lrwfidPacket;
    }

    private bool _getSettings(AParameters settingsPacket)
    {
      DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz beállítások lekerdezese."));
      BasePacket requestPacket = new BasePacket(Command.GET_SETTINGS_ALL);
      BasePacketWithData responsePacket = new BasePacketWithData(settingsPacket);
      return CallCommand(requestPacket, responsePacket, Timeout);
    }

    /// <summary>
    /// Sends every setting in one SET_SETTINGS_ALL packet. The result reports whether CallCommand
    /// succeeded.
    /// </summary>
    public bool _setSettings(AParameters settings, DBParancs parancs = null)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Eszköz beállítások kuldese.");
      BasePacketWithData bpwdRequest = new BasePacketWithData(settings);
      bpwdRequest.Address = DeviceAddress;
      bpwdRequest.Command = Command.SET_SETTINGS_ALL;
      BasePacket bpResponse = new BasePacket();
      return CallCommand(bpwdRequest, bpResponse, Timeout, parancs);
    }

    public bool _setPortSetting(int port)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Eszköz port beállításának küldése. port: {0}", port);
      // SET_SETTING payload: selector byte 0x02 followed by the port's two ushort bytes in
      // BitConverter order.
      byte opcode = 0x02;
      byte[] value = BitConverter.GetBytes((ushort)port);
      BasePacketWithDataArray bpwdRequest = new BasePacketWithDataArray();
      bpwdRequest.Adatok = new byte[] { opcode, value[0], value[1] };
      bpwdRequest.Command = Command.SET_SETTING;
      BasePacket bpResponse = new BasePacket();
      return CallCommand(bpwdRequest, bpResponse, Timeout);
    }

    private void _setSettingsVersion(ushort verzio)
    {
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszkoz beállítás verzió beállítása. Verzio: {0}", verzio));
      // Same SET_SETTING layout with selector byte 0 and the two bytes of the version.
      byte[] settingsVersion = new byte[3];
      settingsVersion[0] = 0;
      byte[] temp = BitConverter.GetBytes(verzio);
      settingsVersion[1] = temp[0];
      settingsVersion[2] = temp[1];
      BasePacketWithDataArray requestPacket = new BasePacketWithDataArray(Command.SET_SETTING, settingsVersion);
      CallCommand(requestPacket, new BasePacket(), Timeout);
    }

    private void _sendDateTime(DBParancs parancs = null)
    {
      DeviceLogger.AddLog(LogLevel.Debug, "Ora pontosito.");
      // Sends the current UTC time to the device. When parancs is given, CallCommand also receives
      // the command being executed.
      PacketOraPontositoSzerver packetOraPont = new PacketOraPontositoSzerver(DateTime.UtcNow);
      BasePacketWithData basePacket = new BasePacketWithData(Command.SET_DATETIME, DeviceAddress, packetOraPont);
      CallCommand(basePacket, new BasePacket(), Timeout, parancs);
    }

    private bool _getIDExtended(IDExtendedPacket idExtendedPacket)
    {
      DeviceLogger.AddLog(LogLevel.Information, string.Format("Eszköz azonositó kibővített változatának lekérdezése."));
      BasePacketWithData bpwd = new BasePacketWithData(idExtendedPacket);
      // The ID and status requests both send the single byte 0x45 and read the extended reply into
      // the given packet.
      return CallCommand(new BasePacketWithDataArray(Command.ID_NEW, new byte[] { 0x45 }), bpwd, Timeout);
    }

    private bool _getStatusExtended(StatusExtendedPacket statusPacket)
    {
      BasePacketWithData bpwd = new BasePacketWithData(statusPacket);
      return CallCommand(new BasePacketWithDataArray(Command.STATUS, new byte[] { 0x45 }), bpwd, Timeout);
    }

    private void _reset(DBParancs parancs)
    {
      BasePacketWithData bpwd = new BasePacketWithData(Command.RESET, new ResetPacket(parancs.Id));
      BasePacket bp = new BasePacket();
      CallCommand(bpwd, bp, Timeout, parancs);
    }

    private bool _gyariAllapot(uint fileSorszam, DBParancs parancs)
    {
      PacketGyariAllapotWithFileId gaPacket = new PacketGyariAllapotWithFileId(parancs.Id, fileSorszam);
      DeviceLogger.AddLog(LogLevel.Debug, string.Format("Eszköz gyári állapotba állítása. ParancsRecrodId: {0}, file sorszám: {1}", gaPacket.RecordId, gaPacket.FileIndex));
      BasePacket bp = new BasePacket();
      return CallCommand(new BasePacketWithData(Command.GYARI_ALLAPOT, gaPacket), bp, Timeout, parancs);
    }

    private void _inic(uint fileSorszam, DBParancs parancs)
    {
      // The settings version is set to 0 before initialisation.
      _setSettingsVersion(0);
      PacketInicWithFileId inicPacket = new PacketInicWithFileId(fileSorszam, parancs.Id);
      DeviceLogger.AddLog(LogLevel.Debug, string.Format("Inicializálás parancs. File sorszám: {0}", fileSorszam));
      BasePacketWithData bpwd = new BasePacketWithData(Command.INICIALIZALAS, DeviceAddress, inicPacket);
      CallCommand(bpwd, new BasePacket(), Timeout, parancs);
    }

    private bool _ping()
    {
      BasePacketWithDataArray bpwdRequest = new BasePacketWithDataArray(Command.PING, new byte[] { 0xAF });
      BasePacketWithDataArray bpwdResponse = new BasePacketWithDataArray();
      // One data byte is reserved for the device's ping reply.
      bpwdResponse.Adatok = new byte[1];
      //Az eszköz válaszból leellenőrizhetjük a remote vagy service üzemmódot
      return CallCommand(bpwdRequest, bpwdResponse, Timeout);
    }

    private void _off(DBParancs parancs = null)
    {
      OffPacket packetOff = new OffPacket();
      BasePacketWithData basePacket = new BasePacketWithData(Command.OFF, DeviceAddress, packetOff);
      CallCommand(basePacket, new BasePacket(), Timeout, parancs);
    }

    private void _sleep(DBParancs parancs = null)
    {
      PacketSleep packetSleep = new PacketSleep();
      BasePacketWithData basePacket = new BasePacketWithData(Command.SLEEP, DeviceAddress, packetSleep);
      CallCommand(basePacket, new BasePacket(), Timeout, parancs);
    }

    private void _keep(DBParancs parancs = null)
    {
      KeepPacket packetKeep = new KeepPacket();
      BasePacketWithData basePacket = new BasePacketWithData(Command.KEEP, DeviceAddress, packetKeep);
      CallCommand(basePacket, new BasePacket(), Timeout, parancs);
    }
    #endregion

  }
}
