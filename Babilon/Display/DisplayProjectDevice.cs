/*
 * Drives one connection to the display server. A background device loop exchanges framed packets
 * through StartProcess, DeviceMainProcess and the sent- and received-packet handlers, and any
 * result that touches shared application state is passed to the UI thread through the stored
 * SynchronizationContext. Startup sends the program's major version; if the reply reports a higher
 * one, a sliced software download begins, is saved to resume files, is reassembled into the
 * updater executable and is launched before the application exits. Otherwise the main loop pings,
 * fetches the database connection settings once, builds the repositories and asks the UI thread to
 * connect. Table-version packets then pull only the changed rows of each outdated table and apply
 * them on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.IO;
using System.Reflection;

using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.Devices;
using TalsaTix.Xml;
using System.Threading;
using System.Windows;
using Babilon.Display.Windows;
using TalsaTix.Classes;

namespace Babilon.Display
{
    /// <summary>
    /// Az eszközzel való kommunikációt megvalósító osztály. 
    /// </summary>
    public class DisplayProjectDevice : LowLevelDeviceBase
    {
        #region Privát változók

        /// <summary>
        /// Data manager used for database access. The value taken from DataSources here is replaced
        /// in _refreshDatabaseInfo, and every repository field below is built on that replacement.
        /// </summary>
        private DM _dm = DataSources.Instance.DataManager;

        /// <summary>
        /// Created empty in the constructor; EndProcess clears it and sets it to null.
        /// </summary>
        private Dictionary<uint, DeviceInformation> _dictDeviceInformation;

        /// <summary>
        /// UI synchronization context supplied by the creator. Every _refresh and table-update
        /// helper routes its work through it, so shared DataSources collections and windows are
        /// touched only on that thread.
        /// </summary>
        public SynchronizationContext _context;

        /// <summary>
        /// A ping csomagot tartalmazó tömb
        /// </summary>
        private byte[] _ping;
        /// <summary>
        /// A ping csomag küldéséhez szükséges idő
        /// </summary>
        private DateTime _dtPingLogic;
        /// <summary>
        /// A ping csomag küldésének periodikus idejének másodpercben értelmezett értéke
        /// </summary>
        private int _intervalPingLogic;

        private DateTime _dtStartDBPortServerLogic = DateTime.MinValue;

        /// <summary>
        /// Decoder wrapper shared by several received-packet cases. Each case assigns a fresh
        /// instance before decoding, so no state carries over between packets.
        /// </summary>
        DisplayBasePacketWithData _dbpwd;

        /// <summary>
        /// Set by _displayVersionResponse when the other side reports a higher major version. While
        /// it is true, the main loop skips both database steps and further version responses are
        /// ignored.
        /// </summary>
        private bool _isNewSoftware;
        /// <summary>
        /// Version reported by the other side. It is written as the first line of the resume state
        /// file, so an interrupted download is continued only for the same version.
        /// </summary>
        private int _newDisplayVersion;
        /// <summary>
        /// Downloaded slices in arrival order, concatenated into the updater executable when the
        /// last slice arrives. During a resumed download the first entry holds the whole prefix
        /// that was saved earlier.
        /// </summary>
        private List<byte[]> _softwareParts = new List<byte[]>();

        /// <summary>
        /// Tick count taken when slice 0 arrives. It is used only to log the elapsed milliseconds
        /// for each slice and at completion.
        /// </summary>
        private int start = 0;

        /// <summary>
        /// Set only after the database info request has succeeded, so a failed request is tried
        /// again on the next main-loop pass.
        /// </summary>
        private bool _isDatabaseInfo;
        /// <summary>
        /// Set once the connect callback has run on the UI thread, whether or not the connection
        /// succeeded inside it.
        /// </summary>
        private bool _isDatabaseConnection;
        /// <summary>
        /// True when a download resumes from saved files. It keeps the stored start index for the
        /// new-display request and is cleared when the download completes.
        /// </summary>
        private bool _isContinue;

        /// <summary>
        /// The repository fields stay null until _refreshDatabaseInfo creates them on the new data
        /// manager. The table-update helpers that query them therefore depend on the database info
        /// step having run first.
        /// </summary>
        CsatornaRepository _repoCsatorna;
        CegRepository _repoCeg;
        ZonaRepository _repoZona;
        MeroModulRepository _repoMeroModul;
        JarmuRepository _repoJarmu;
        ErtesitesRepository _repoErtesites;
        EszkozUtvonalRepository _repoEszkozUtvonal;
        EszkozUtvonalCsomopontRepository _repoEszkozUtvonalCsomopont;
        VendegRepository _repoVendeg;
        VendegCsoportRepository _repoVendegCsoport;
        TulajdonsagRepository _repoTulajdonsag;
        EszkozRepository _repoEszkoz;
        KartyaRepository _repoKartya;
        KartyaCsoportRepository _repoKartyaCsoport;
        FelhasznaloRepository _repoFelhasznalo;
        FelhasznaloCsoportRepository _repoFelhasznaloCsoport;
        ParancsRepository _repoParancs;


        /// <summary>
        /// Az osztály konstruktora. Ezzel építhető fel az eszközt reprezentáló objektum.
        /// </summary>
        public DisplayProjectDevice(TalsaTix.Communications.ILowLevelInterpreterImplementation interpreterImplementation, SynchronizationContext context)
            : base(interpreterImplementation, 1048576)
        {

            // One validator serves every CallCommand: CallCommand sets its OutputPacket before
            // waiting and afterwards reads the reply bytes back from it.
            Validator = new ProjectDataValidator();
            _dictDeviceInformation = new Dictionary<uint, DeviceInformation>();

            // Two fixed bytes that _pingLogic sends as the keep-alive.
            _ping = new byte[2] { 0x99, 0x66 };
            // The due time starts at construction, so the first main-loop pass sends a ping at
            // once; after that it repeats every _intervalPingLogic seconds.
            _dtPingLogic = DateTime.Now;
            _intervalPingLogic = 60;

            _context = context;
            _softwareParts = new List<byte[]>();
        }
        #endregion

        #region ILowLevelDevice Members

        /// <summary>
        /// Az eszköz inicializálásáért felelős függvény
        /// </summary>
        /// <param name="server">A szerver osztály, amihez az eszköz tartozik</param>
        /// <param name="lowLevelLayer">Az alacsony szintű adatkapcsolati réteg (kommunikációs interface), amin keresztül az eszközhöz csatlakozni lehet</param>
        public override void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer)
        {
            // The base initialisation runs before the LowLevelLayer property is used to raise the
            // packet timeout to 10000.
            base.Init(server, lowLevelLayer);

            LowLevelLayer.PacketTimeOut = 10000;
        }

        #endregion

        /// <summary>
        /// Sends one packet, then polls the received list until a packet from the same interpreter
        /// passes the validator or the timeout, in milliseconds, runs out. It returns the matching
        /// packet's bytes, or null on timeout. It throws CommunicationException if the device is
        /// not connected before sending, if Send fails, or if the connection drops during any poll.
        /// </summary>
        protected byte[] Communicate(IInterpreter interpreter, byte[] outputPacket, int timeout, IDataValidator validator)
        {
            if ((!IsConnected))
                throw (new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));
            if (!(Send(interpreter, outputPacket)))
                throw (new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));
            // Absolute deadline. With a timeout of 3000, the loop keeps polling for three seconds
            // after the send.
            DateTime _ekkor = System.DateTime.Now.AddMilliseconds(timeout);

            // Only entries appended after the send are examined; anything already queued is left
            // for the normal received-packet processing.
            int _indLastProcessedReceivedPacket = this.ReceivedPacketList.Count;
            while (_ekkor > System.DateTime.Now)
            {
                if ((!IsConnected))
                    throw (new CommunicationException("Csomag kiküldése sikertelen! Az eszköz már nincs csatlakozva!"));

                // Each pass calls Receive first and then scans only the entries appended since the
                // previous pass.
                Receive();

                for (int i = _indLastProcessedReceivedPacket; i < this.ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket rp = this.ReceivedPacketList[i];
                    // Packets from other interpreters are skipped here without logging and remain
                    // in the list.
                    if (interpreter == rp.Interpreter)
                        if (validator.Validate(rp))
                        {
                            // The matched packet is removed so DeviceReceivedPacketListProcess
                            // never handles this reply again. Returning at once means the index
                            // shift caused by the removal cannot affect the loop.
                            this.ReceivedPacketList.Remove(rp);
                            return (rp.Packet);
                        }
                        else
                        {
                            // A packet that fails validation stays in the list for regular
                            // processing. It is not checked here again because the scan index
                            // moves past it.
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Communication, string.Format("Validalas sikertelen!"));
                        }
                }

                // Moving the start index to the current count means each entry is tested at most
                // once per call.
                _indLastProcessedReceivedPacket = this.ReceivedPacketList.Count;

                // Sleeping one millisecond between polls keeps the wait from spinning a CPU core
                // at full load.
                System.Threading.Thread.Sleep(1);
            }

            // Null tells CallCommand that the time ran out, and it counts this as one failed
            // attempt.
            return null;
        }

        /// <summary>
        /// Encodes outputPacket and retries Communicate until a validated reply arrives, then
        /// decodes the reply into resultPacket and returns true. Each failed attempt raises
        /// ErrorCounter and then sleeps ErrorCounter seconds; once ErrorCounter exceeds
        /// MaxErrorCount, the method throws. With MaxErrorCount 2, for example, the first two
        /// timeouts are followed by 1 s and 2 s pauses, and the third timeout throws. Any exception
        /// disconnects the device, is logged and is rethrown, so StartProcess and DeviceMainProcess
        /// see the failure.
        /// </summary>
        private bool CallCommand(IPacket outputPacket, IPacket resultPacket, int timeout)
        {
            try
            {
                // The counter starts at zero for every command, so earlier failures do not reduce
                // the retries left for this one.
                ErrorCounter = 0;

                byte[] bOutputPacket = outputPacket.ToBytes();

                // The validator compares reply command bytes against this packet, so it must be
                // set before Communicate starts waiting.
                Validator.OutputPacket = bOutputPacket;

                while (true)
                {
                    if ((!IsConnected))
                        throw (new CommunicationException(string.Format("Az eszköz már nincs csatlakozva!", ErrorCounter)));

                    // The same encoded bytes are sent again on every retry, with the same
                    // per-attempt timeout.
                    var ret = Communicate(PacketInterpreter, bOutputPacket, timeout, Validator);
                    if (ret != null)
                    {
                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, string.Format("Megfelelo valasz erkezett: {0}", Packets.ByteDump(Validator.ResultPacket)));

                        // Decoding uses the bytes the validator stored when it accepted the
                        // packet, which are the same reply Communicate just returned.
                        resultPacket.FromBytes(Validator.ResultPacket);
                        ErrorCounter = 0;

                        return true;
                    }
                    else
                    {
                        ErrorCounter++;

                        // The comparison is strictly greater, so MaxErrorCount failures are
                        // tolerated and the next one throws.
                        if (ErrorCounter > MaxErrorCount)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Error, string.Format("Nem erkezett valasz {0} probalkozas utan sem.", ErrorCounter));

                            throw (new CommunicationException(string.Format("Nem sikerült kommunikalni az eszkozzel {0} probalkozas utan sem!", ErrorCounter)));
                        }
                        else
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Error, string.Format("Nem erkezett megfelelo valasz {0} idon belul.", timeout));

                            // Linear back-off: the pause grows by one second with each consecutive
                            // failed attempt.
                            System.Threading.Thread.Sleep(ErrorCounter * 1000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including running out of retries, drops the connection before the
                // exception is rethrown.
                Disconnect();

                LogException(ex, "CallCommand", "Hiba a parancs kikuldesekor!");

                throw ex;
            }
        }

        /// <summary>
        /// Adds developer logging on top of the base logging. This happens only for exceptions
        /// other than CommunicationException and only when Program.DeveloperLogger exists, so lost
        /// connections stay out of the developer log.
        /// </summary>
        public override void LogException(Exception ex, string function, string message = "")
        {
            base.LogException(ex, function, message);
            if (!(ex is CommunicationException) && Program.DeveloperLogger != null)
            {
                Program.DeveloperLogger.AddLog(string.Format("DisplayProjectDevice"), LogLevel.ErrorForDeveloper,
                    string.Format("{0} >> Üzenet: {1} >> HIBA: {2}", function, message, ex.ToString()));
            }
        }
        #region LowLevelDeviceBase overrides

        /// <summary>
        /// First step after connecting is the version exchange. Any failure is logged and the
        /// device is disconnected.
        /// </summary>
        protected override void StartProcess()
        {
            try
            {
                // If this exchange finds a newer version, the download request has already been
                // sent by the time this call returns.
                _sendDisplayVersion();
            }
            catch (Exception ex)
            {
                LogException(ex, "DeviceStartProcess", "Hiba a Start Processzben");

                Disconnect();
            }
        }

        /// <summary>
        /// Each pass sends a ping when one is due. It then fetches the database settings and
        /// connects, each only while no software update is pending. Within one pass the settings
        /// are fetched before the connect, and if the fetch throws, the catch skips the connect for
        /// that pass. Exceptions are logged and not rethrown, so the next pass tries again.
        /// </summary>
        protected override void DeviceMainProcess()
        {
            try
            {
                _pingLogic();

                // After a successful fetch the flag stays set, so the settings request is made
                // only once per device object.
                if (!_isNewSoftware && !_isDatabaseInfo)
                {
                    _databaseInfoRequest();
                }
                // The connect runs after the settings request has completed, because the UI-side
                // connection uses the values that _refreshDatabaseInfo stored.
                if (!_isDatabaseConnection && !_isNewSoftware)
                {
                    _databaseConnection();
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "DeviceMainProcess", "Hiba a Main Processzben");
            }
        }


        /// <summary>
        /// Handles one queued outgoing request after the base processing. A custom-data request is
        /// sent synchronously through the base CallCommand, and its reply bytes become the
        /// response. A login request sends the user's device ids in a command-18 packet without
        /// waiting for a reply. ID and status requests need no work here.
        /// </summary>
        protected override void DeviceSendedPacketListProcess(CommunicationPacket cp)
        {
            try
            {
                try
                {
                    base.DeviceSendedPacketListProcess(cp);

                    switch (cp.RequestPacketType)
                    {
                        case PacketType.IDRequestPacket:
                            break;

                        case PacketType.StatusRequestPacket:
                            break;

                        case PacketType.SendCustomDataRequestPacket:
                            cp.ResponsePacketType = PacketType.SendCustomDataResponsePacket;
                            List<byte> result = new List<byte>();
                            // Blocks this thread until the reply arrives or the base call fails.
                            // On failure the exception skips the success flag and is caught by the
                            // inner catch.
                            _sendCustomData((byte[])cp.RequestPacket, result);
                            cp.ResponsePacket = result;
                            cp.IsCommunicationSucces = true;
                            break;
                        case PacketType.LoginRequest:
                            DBFelhasznalo felhasznalo = cp.RequestPacket as DBFelhasznalo;
                            // The device id list is built from the keys of the user's device
                            // dictionary.
                            DisplayPacketListDeviceId listDeviceId = new DisplayPacketListDeviceId(felhasznalo.ODEszkozok.Keys.ToList());
                            BasePacketWithData packet = new BasePacketWithData(18, listDeviceId);
                            // The packet is sent without waiting, so the response fields of cp
                            // stay unset for login requests.
                            Send(PacketInterpreter, packet.ToBytes());
                            break;
                    }


                }
                catch (Exception ex)
                {
                    LogException(ex, "DeviceSendedPacketListProcess", "Hiba a Küldendő csomagok Processzben");
                }
            }
            finally
            {
                // Placed in finally so the requester is always notified. IsCommunicationSucces is
                // set only by the custom-data branch when it succeeds.
                OnAnswerReceived(cp);
            }
        }

        /// <summary>
        /// Dispatches an incoming packet first by interpreter type and then, for the SL2DAXE
        /// interpreter, by its first byte. Each case decodes the payload into its entity and passes
        /// it to the matching refresh helper; other interpreter types and unlisted command bytes
        /// are ignored. A decoding failure is logged with a dump of the framed packet, and the
        /// packet is dropped.
        /// </summary>
        protected override void DeviceReceivedPacketListProcess(ReceivedPacket rp)
        {
            try
            {


                if (rp.Interpreter is SLDAXEPacketInterpreter)
                {
                    ;
                }
                else if (rp.Interpreter is SL2DAXEPacketInterpreter)
                {
                    switch (rp.Packet[0])
                    {
                        case (byte)DisplayCommand.DeviceInformation://-->2
                            _dbpwd = new DisplayBasePacketWithData(new DeviceInformation());
                            _dbpwd.FromBytes(rp.Packet);
                            DeviceInformation diVirtual = (_dbpwd.Data as DeviceInformation);
                            // Only devices already in the list are updated, and only when the
                            // version differs, so a repeated packet with the same version causes
                            // no UI work.
                            if (DataSources.Instance.ListAllDeviceInformation.ContainsKey(diVirtual.DBDevice.Id))
                            {
                                if (DataSources.Instance.ListAllDeviceInformation[diVirtual.DBDevice.Id].Verzio != diVirtual.Verzio)
                                    _refreshDeviceInformation(diVirtual);
                            }
                            break;
                        case (byte)DisplayCommand.VirtualDeviceInformation://-->52
                            _dbpwd = new DisplayBasePacketWithData(new DeviceInformation());
                            _dbpwd.FromBytes(rp.Packet);
                            DeviceInformation diSlave = (_dbpwd.Data as DeviceInformation);
                            // Same rule for virtual devices: the entry must already be listed and
                            // its version must differ.
                            if (DataSources.Instance.ListAllVirtualDeviceInformation.ContainsKey(diSlave.DBDevice.Id))
                            {
                                if (DataSources.Instance.ListAllVirtualDeviceInformation[diSlave.DBDevice.Id].Verzio != diSlave.Verzio)
                                    _refreshVirtualDeviceInformation(diSlave);
                            }
                            break;
                        // Installation data is always passed on; _refreshEszkozTelepites enriches
                        // it and shows it only if the installation window is open.
                        case (byte)DisplayCommand.EszkozTelepitesAszinkronAdat://--> 70
                            DisplayBasePacketWithData eszkozDataET = new DisplayBasePacketWithData(new EszkozTelepites());
                            eszkozDataET.FromBytes(rp.Packet);
                            EszkozTelepites et = (eszkozDataET.Data as EszkozTelepites);
                            _refreshEszkozTelepites(et);
                            break;
                        case (byte)DisplayCommand.CsatornaTelepitesAszinkronAdat://--> 71
                            DisplayBasePacketWithData csatornaDataET = new DisplayBasePacketWithData(new CsatornaTelepites());
                            csatornaDataET.FromBytes(rp.Packet);
                            CsatornaTelepites cset = (csatornaDataET.Data as CsatornaTelepites);
                            _refreshCsatornaTelepites(cset);
                            break;
                        // Clock packets set the shared server time on the UI thread.
                        case (byte)DisplayCommand.OraPontositas://--> 20
                            DisplayBasePacketWithData oraPontositasData = new DisplayBasePacketWithData(new DisplayPacketOraPontositas());
                            oraPontositasData.FromBytes(rp.Packet);
                            _refreshServerDateTime(oraPontositasData.Data as DisplayPacketOraPontositas);
                            break;
                        // Table versions are processed on this device thread; only the row updates
                        // that follow are moved to the UI thread.
                        case (byte)DisplayCommand.TablaVerzio://--> 50
                            DisplayBasePacketWithData tablaVerzioData = new DisplayBasePacketWithData(new DBTablaVerzio());
                            tablaVerzioData.FromBytes(rp.Packet);
                            _refreshTablaVerzio(tablaVerzioData.Data as DBTablaVerzio);
                            break;
                        case (byte)DisplayCommand.ListFirmwareVersion:// --> 22
                            DisplayBasePacketWithData firmwareVersionData = new DisplayBasePacketWithData(new DisplayPacketListFirmwareVersion());
                            firmwareVersionData.FromBytes(rp.Packet);
                            _refreshFirmwareVersions(firmwareVersionData.Data as DisplayPacketListFirmwareVersion);
                            break;
                        case (byte)DisplayCommand.ListEszkozTipusSzoftverVerzio:// --> 54
                            DisplayBasePacketWithData eszkozTipusSzoftverVersionData = new DisplayBasePacketWithData(new DisplayPacketListEszkozTipusSzoftverVerzio());
                            eszkozTipusSzoftverVersionData.FromBytes(rp.Packet);
                            _refreshEszkozTipusSzoftverVerzio(eszkozTipusSzoftverVersionData.Data as DisplayPacketListEszkozTipusSzoftverVerzio);
                            break;
                        case (byte)DisplayCommand.SerialPortNames://--> 48
                            DisplayBasePacketWithData serialPortNamesData = new DisplayBasePacketWithData(new DisplayPacketListSerialPorts());
                            serialPortNamesData.FromBytes(rp.Packet);
                            _refreshSerialPortNames(serialPortNamesData.Data as DisplayPacketListSerialPorts);
                            break;
                        case (byte)DisplayCommand.DisplayVersionResponse://--> 25
                            _dbpwd = new DisplayBasePacketWithData(new DisplayPacketDisplayVersion());
                            _dbpwd.FromBytes(rp.Packet);
                            DisplayPacketDisplayVersion displayVersion = (_dbpwd.Data as DisplayPacketDisplayVersion);
                            // Version responses are ignored once an update has started, so a
                            // repeated response cannot restart the download.
                            if (!_isNewSoftware)
                                _displayVersionResponse(displayVersion);
                            break;
                        case (byte)DisplayCommand.NewDisplayResponse://--> 33
                            DisplayPacketSoftwareReceive displayPacketSoftware = new DisplayPacketSoftwareReceive();
                            _dbpwd = new DisplayBasePacketWithData(displayPacketSoftware);
                            _dbpwd.FromBytes(rp.Packet);

                            // Slice 0 marks a fresh download, so earlier parts are discarded. A
                            // resumed download starts at a later index, so the prefix loaded from
                            // disk stays in the list.
                            if (displayPacketSoftware.Index == 0)
                            {
                                #region Szoftverfrissítés kezdetének logolása
                                _softwareParts.Clear();

                                start = Environment.TickCount;
                                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, string.Format("-----SZOFTVERFRISSÍTÉS START ------ TICKCOUNT:{0}", start));
                                #endregion
                            }

                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, string.Format("-----SZOFTVER SZELET ------ TICKCOUNT:{0}, Index: {1}, Count: {2} ", Environment.TickCount - start, displayPacketSoftware.Index, displayPacketSoftware.Count));

                            // Runs synchronously on the UI thread. It updates the progress bar,
                            // appends the slice to the resume data file and records the next
                            // index, all before the slice is acknowledged below.
                            _refreshSoftwareUpdateState(displayPacketSoftware);

                            _softwareParts.Add(displayPacketSoftware.Data);


                            // Acknowledges this slice by its index, after the resume files were
                            // written for it.
                            Send(PacketInterpreter.Encode(new DisplayBasePacketWithData(
                                TalsaTix.DatabaseManager.Entities.DisplayCommand.NewDisplayResponseAck,
                                new DisplayPacketSoftwareIndex(displayPacketSoftware.Index)).ToBytes()));

                            // Indexes are zero-based: with Count 5, the slice with Index 4 is the
                            // last one.
                            if (displayPacketSoftware.Index + 1 == displayPacketSoftware.Count)
                            {

                                // Two passes: the first adds up the slice lengths to size the
                                // buffer, and the second copies each slice at a running offset.
                                // Slices of 1000, 1000 and 300 bytes give a 2300-byte buffer, with
                                // copies at offsets 0, 1000 and 2000.
                                int size = 0;
                                foreach (var part in _softwareParts)
                                {
                                    size += part.Length;
                                }

                                byte[] data = new byte[size];

                                int offset = 0;
                                foreach (var part in _softwareParts)
                                {
                                    Buffer.BlockCopy(part, 0, data, offset, part.Length);
                                    offset += part.Length;
                                }

                                // The resume files are deleted before the executable is written,
                                // so a later start does not try to continue a finished download.
                                if (File.Exists(Program.UpdateStateTxtPath))
                                {
                                    File.Delete(Program.UpdateStateTxtPath);
                                }
                                if (File.Exists(Program.UpdateTxtPath))
                                {
                                    File.Delete(Program.UpdateTxtPath);
                                }
                                // The assembled bytes are written as the updater executable in the
                                // program folder, replacing any existing file with that name.
                                File.WriteAllBytes(Path.Combine(Program.ProgramPath, string.Format("{0}.exe", Program.UpdaterProgramName)), data);

                                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, string.Format("-----SZOFTVERFRISSÍTÉS KÉSZ ------ TICKCOUNT:{0} ", Environment.TickCount - start));

                                // _refreshDisplayEnd then shuts the application down and starts
                                // this executable.
                                _isContinue = false;
                                _refreshDisplayEnd();
                            }
                            break;
                    }
                }
                else if (rp.Interpreter is AnyPacketInterpreter)
                {
                    ;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "DeviceReceivedPacketListProcess",
                                                     string.Format("Hiba a fogadott csomagok Processzben >> PacketWithFrame: {0}",
                                                     Packets.ByteDump(rp.PacketWithFrame)));

            }
        }

        /// <summary>
        /// Releases the per-session collections when the device stops; both fields are null
        /// afterwards.
        /// </summary>
        protected override void EndProcess()
        {
            try
            {
                _dictDeviceInformation.Clear();
                _dictDeviceInformation = null;

                _softwareParts.Clear();
                _softwareParts = null;
            }
            catch (Exception ex)
            {
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.SOS, "EndProcess >> A Project Device hibat eszlelt!");
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Error, "EndProcess >> A Project Device hibat eszlelt!");
                DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID), LogLevel.Debug, @"EndProcess >> HIBA: {0}", ex.ToString());

                LogException(ex, "EndProcess", string.Format("Hiba az End processzben"));
            }
        }

        #endregion

        #region function
        /// <summary>
        /// Opening with FileMode.Append creates the file if it is missing and otherwise writes
        /// after its current end.
        /// </summary>
        private void _appendAllBytes(string path, byte[] bytes)
        {
            using (var stream = new FileStream(path, FileMode.Append))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        #endregion

        #region Refrech
        /// <summary>
        /// Runs on the UI thread through a synchronous Send, so the device thread waits until every
        /// control has refreshed. The stored entry is refreshed in place from the decoded data.
        /// Every registered device-info control, both in the list and in the dictionary, is then
        /// refreshed with that stored entry rather than with the decoded copy. The only caller
        /// checks first that the id is listed.
        /// </summary>
        private void _refreshDeviceInformation(DeviceInformation di)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DeviceInformation deviceInformation = o as DeviceInformation;

                    if (DataSources.Instance.ListAllDeviceInformation.ContainsKey(deviceInformation.DBDevice.Id))
                    {
                        DataSources.Instance.ListAllDeviceInformation[deviceInformation.DBDevice.Id].Refresh(
                            deviceInformation);
                    }
                    foreach (IDeviceInfoControl item in DataSources.Instance.ListIDeviceInfoControl)
                    {
                        item.RefreshDeviceInfoItem(DataSources.Instance.ListAllDeviceInformation[deviceInformation.DBDevice.Id]);
                    }

                    foreach (IDeviceInfoControl item in DataSources.Instance.ListIDeviceInfoControlSajat.Values)
                    {
                        item.RefreshDeviceInfoItem(DataSources.Instance.ListAllDeviceInformation[deviceInformation.DBDevice.Id]);
                    }

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshDeviceInformation", "Hiba az adatok frissitesekor!");
                }
            });

            _context.Send(cb, di);
        }

        /// <summary>
        /// Same in-place refresh for virtual device entries, but no controls are notified.
        /// </summary>
        private void _refreshVirtualDeviceInformation(DeviceInformation di)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DeviceInformation deviceInformation = o as DeviceInformation;

                    if (DataSources.Instance.ListAllVirtualDeviceInformation.ContainsKey(deviceInformation.DBDevice.Id))
                    {
                        DataSources.Instance.ListAllVirtualDeviceInformation[deviceInformation.DBDevice.Id].Refresh(
                            deviceInformation);
                    }

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshVirtualDeviceInformation", "Hiba a virtuális eszköz adatok frissitesekor!");
                }
            });

            _context.Send(cb, di);
        }

        /// <summary>
        /// Replaces the decoded channel with a copy of the cached channel of the same id when the
        /// cache has one. It then passes the result to the installation window if that window is
        /// open.
        /// </summary>
        private void _refreshCsatornaTelepites(CsatornaTelepites et)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    CsatornaTelepites csatornaTelepites = o as CsatornaTelepites;

                    DBCsatorna DBC = DBCsatornaProvider.Instance.GetCsatorna(csatornaTelepites.CsatornaId);
                    if (DBC != null)
                        csatornaTelepites.Csatorna = DBC.Copy();

                    if (DataSources.Instance.WindowEszkozTelepites != null)
                    {
                        DataSources.Instance.WindowEszkozTelepites.RefreshUCCsatornaTelepites(csatornaTelepites);
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshEszkozTelepites", "Hiba az eszköz telepítési információk frissitesekor!");
                }
            });

            _context.Send(cb, et);

        }

        /// <summary>
        /// Enriches decoded installation data on the UI thread before it is shown. The device is
        /// replaced by a copy of the cached device, the live sent and received packet counters are
        /// copied from the device-information list, and the channel is replaced by the cached
        /// channel. A device whose parent (ApaId not 0) is known gets the parent's channel and
        /// name, and IsApa is set. Nothing is shown unless the installation window is open.
        /// </summary>
        private void _refreshEszkozTelepites(EszkozTelepites et)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    EszkozTelepites eszkozTelepites = o as EszkozTelepites;

                    // A copy is used, so the assignments that follow do not change the cached
                    // device.
                    if (DataSources.Instance.Eszkozok.ContainsKey(eszkozTelepites.Eszkoz.Id))
                        eszkozTelepites.Eszkoz = DataSources.Instance.Eszkozok[eszkozTelepites.Eszkoz.Id].Copy();

                    //Valosidejű adok beállítása!
                    if (DataSources.Instance.ListAllDeviceInformation.ContainsKey(eszkozTelepites.Eszkoz.Id))
                    {
                        // Counters come from the device-information list because the decoded and
                        // cached device records do not carry the live values used here.
                        eszkozTelepites.Eszkoz.KuldottCsomagok = DataSources.Instance.ListAllDeviceInformation[eszkozTelepites.Eszkoz.Id].DBDevice.KuldottCsomagok;
                        eszkozTelepites.Eszkoz.FogadottCsomagok = DataSources.Instance.ListAllDeviceInformation[eszkozTelepites.Eszkoz.Id].DBDevice.FogadottCsomagok;
                    }

                    // Looked up after the copy, so the cached channel wins over whatever channel
                    // the cached device held.
                    DBCsatorna DBC = DBCsatornaProvider.Instance.GetCsatorna(eszkozTelepites.Eszkoz.Csatorna.Id);
                    if (DBC != null)
                        eszkozTelepites.Eszkoz.Csatorna = DBC.Copy();

                    // Parent data applies only when ApaId is not 0 and the parent is in the device
                    // cache; an unknown parent leaves the device's own channel and IsApa
                    // unchanged.
                    if (eszkozTelepites.Eszkoz.ApaId != 0)
                    {
                        if (DataSources.Instance.Eszkozok.ContainsKey(eszkozTelepites.Eszkoz.ApaId))
                        {
                            DBCsatorna DBCApa = DBCsatornaProvider.Instance.GetCsatorna(DataSources.Instance.Eszkozok[eszkozTelepites.Eszkoz.ApaId].Csatorna.Id);
                            if (DBCApa != null)
                                eszkozTelepites.Eszkoz.Csatorna = DBCApa.Copy();

                            eszkozTelepites.ApaNev = DataSources.Instance.Eszkozok[eszkozTelepites.Eszkoz.ApaId].Nev;
                            eszkozTelepites.IsApa = true;
                        }
                    }

                    if (DataSources.Instance.WindowEszkozTelepites != null)
                    {
                        DataSources.Instance.WindowEszkozTelepites.RefreshEszkozTelepites(eszkozTelepites);
                    }

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshEszkozTelepites", "Hiba az eszköz telepítési információk frissitesekor!");
                }
            });

            _context.Send(cb, et);
        }

        /// <summary>
        /// Sets the shared server clock from the packet's date and time, then pushes the resulting
        /// current time to the digital clock control, both on the UI thread.
        /// </summary>
        private void _refreshServerDateTime(DisplayPacketOraPontositas pops)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DisplayPacketOraPontositas oraPontositas = o as DisplayPacketOraPontositas;

                    DateTimeServer.Instance.DTServer = oraPontositas.DatumIdo.ToDateTime();
                    DataSources.Instance.UCDigitClock.SetTime(DateTimeServer.Instance.DTNow);

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshServerDateTime", "Hiba a szerver órájának frissitesekor!");
                }
            });

            _context.Send(cb, pops);
        }

        /// <summary>
        /// Runs on the device thread. It stores the incoming table versions. Then, only while a
        /// user is logged in (Id not 0), it compares each local table version with the incoming
        /// one; where the local version is lower, it pulls that table's changes and raises the
        /// local version. For example, a local KartyaVerzio of 12 and an incoming 15 call
        /// _kartyaFrissites(12) and then set the local value to 15. Tables whose versions match are
        /// skipped, so a repeated packet does nothing.
        /// </summary>
        private void _refreshTablaVerzio(DBTablaVerzio tv)
        {
            try
            {
                // The provider receives the incoming versions even when nobody is logged in; the
                // local copy in DataSources advances only through the comparisons below.
                DBTablaVerzioProvider.Instance.Entity = tv;
                if (DataSources.Instance.Felhasznalo.Id == 0)
                    return;
                if (DataSources.Instance.TablaVerzio.CsatornaVerzio < tv.CsatornaVerzio)
                {
                    // Each helper receives the old local version, and the local value is raised
                    // only after the helper returns. If a helper throws, the catch ends the pass
                    // and leaves this table and every later one at the old version, so the next
                    // packet retries them. A query that returns no rows still lets the version
                    // advance.
                    _csatornaFrissites(DataSources.Instance.TablaVerzio.CsatornaVerzio);
                    DataSources.Instance.TablaVerzio.CsatornaVerzio = tv.CsatornaVerzio;
                }
                if (DataSources.Instance.TablaVerzio.EszkozVerzio < tv.EszkozVerzio)
                {
                    _eszkozFrissites(DataSources.Instance.TablaVerzio.EszkozVerzio);
                    DataSources.Instance.TablaVerzio.EszkozVerzio = tv.EszkozVerzio;
                }
                if (DataSources.Instance.TablaVerzio.ZonaVerzio < tv.ZonaVerzio)
                {
                    _zonaFrissites(DataSources.Instance.TablaVerzio.ZonaVerzio);
                    DataSources.Instance.TablaVerzio.ZonaVerzio = tv.ZonaVerzio;
                }
                if (DataSources.Instance.TablaVerzio.VendegCsoportVerzio < tv.VendegCsoportVerzio)
                {
                    _vendegCsoportFrissites(DataSources.Instance.TablaVerzio.VendegCsoportVerzio);
                    DataSources.Instance.TablaVerzio.VendegCsoportVerzio = tv.VendegCsoportVerzio;
                }
                if (DataSources.Instance.TablaVerzio.TulajdonsagVerzio < tv.TulajdonsagVerzio)
                {
                    // A property change also reloads guest groups from version 0, so every group
                    // is refreshed regardless of VendegCsoportVerzio.
                    _tulajdonsagFrissites(DataSources.Instance.TablaVerzio.TulajdonsagVerzio);
                    _vendegCsoportFrissites(0);
                    DataSources.Instance.TablaVerzio.TulajdonsagVerzio = tv.TulajdonsagVerzio;
                }
                if (DataSources.Instance.TablaVerzio.KartyaCsoportVerzio < tv.KartyaCsoportVerzio)
                {
                    _kartyaCsoportFrissites(DataSources.Instance.TablaVerzio.KartyaCsoportVerzio);
                    DataSources.Instance.TablaVerzio.KartyaCsoportVerzio = tv.KartyaCsoportVerzio;
                }
                if (DataSources.Instance.TablaVerzio.FelhasznaloCsoportVerzio < tv.FelhasznaloCsoportVerzio)
                {
                    _felhasznaloCsoportFrissites(DataSources.Instance.TablaVerzio.FelhasznaloCsoportVerzio);
                    DataSources.Instance.TablaVerzio.FelhasznaloCsoportVerzio = tv.FelhasznaloCsoportVerzio;
                }
                if (DataSources.Instance.TablaVerzio.FelhasznaloVerzio < tv.FelhasznaloVerzio)
                {
                    _felhasznaloFrissites(DataSources.Instance.TablaVerzio.FelhasznaloVerzio);
                    DataSources.Instance.TablaVerzio.FelhasznaloVerzio = tv.FelhasznaloVerzio;
                }
                if (DataSources.Instance.TablaVerzio.VendegVerzio < tv.VendegVerzio)
                {
                    _vendegFrissites(DataSources.Instance.TablaVerzio.VendegVerzio);
                    DataSources.Instance.TablaVerzio.VendegVerzio = tv.VendegVerzio;
                }
                if (DataSources.Instance.TablaVerzio.KartyaVerzio < tv.KartyaVerzio)
                {
                    _kartyaFrissites(DataSources.Instance.TablaVerzio.KartyaVerzio);
                    DataSources.Instance.TablaVerzio.KartyaVerzio = tv.KartyaVerzio;
                }
                if (DataSources.Instance.TablaVerzio.BentlevoVerzio < tv.BentlevoVerzio)
                {
                    // No rows are fetched for this table. The version is raised first, then the
                    // board view is refreshed.
                    DataSources.Instance.TablaVerzio.BentlevoVerzio = tv.BentlevoVerzio;
                    DataSources.Instance.RefreshTablo();
                }
                if (DataSources.Instance.TablaVerzio.ParancsVerzio < tv.ParancsVerzio)
                {
                    _parancsFrissites(DataSources.Instance.TablaVerzio.ParancsVerzio);
                    DataSources.Instance.TablaVerzio.ParancsVerzio = tv.ParancsVerzio;
                }
                if (DataSources.Instance.TablaVerzio.FelhasznaloErtesitesVerzio < tv.FelhasznaloErtesitesVerzio)
                {
                    _felhasznaloErtesitesFrissites(DataSources.Instance.TablaVerzio.FelhasznaloErtesitesVerzio);
                    DataSources.Instance.TablaVerzio.FelhasznaloErtesitesVerzio = tv.FelhasznaloErtesitesVerzio;
                }
                if (DataSources.Instance.TablaVerzio.ErtesitesVerzio < tv.ErtesitesVerzio)
                {
                    _ertesitesFrissites(DataSources.Instance.TablaVerzio.ErtesitesVerzio);
                    DataSources.Instance.TablaVerzio.ErtesitesVerzio = tv.ErtesitesVerzio;
                }
                if (DataSources.Instance.TablaVerzio.MeroModulVerzio < tv.MeroModulVerzio)
                {
                    _meroModulFrissites(DataSources.Instance.TablaVerzio.MeroModulVerzio);
                    DataSources.Instance.TablaVerzio.MeroModulVerzio = tv.MeroModulVerzio;
                }
                if (DataSources.Instance.TablaVerzio.JarmuVerzio < tv.JarmuVerzio)
                {
                    _jarmuFrissites(DataSources.Instance.TablaVerzio.JarmuVerzio);
                    DataSources.Instance.TablaVerzio.JarmuVerzio = tv.JarmuVerzio;
                }
                if (DataSources.Instance.TablaVerzio.CegVerzio < tv.CegVerzio)
                {
                    _cegFrissites(DataSources.Instance.TablaVerzio.CegVerzio);
                    DataSources.Instance.TablaVerzio.CegVerzio = tv.CegVerzio;
                }
                if (DataSources.Instance.TablaVerzio.UtvonalVerzio < tv.UtvonalVerzio)
                {
                    _eszkozUtvonalFrissites(DataSources.Instance.TablaVerzio.UtvonalVerzio);
                    DataSources.Instance.TablaVerzio.UtvonalVerzio = tv.UtvonalVerzio;
                }
                if (DataSources.Instance.TablaVerzio.UtvonalCsomopontVerzio < tv.UtvonalCsomopontVerzio)
                {
                    // Only the version is recorded; no node rows are fetched.
                    DataSources.Instance.TablaVerzio.UtvonalCsomopontVerzio = tv.UtvonalCsomopontVerzio;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "_refreshTablaVerzio", "Hiba a tábla verzió frissítésekor!");
            }
        }

        /// <summary>
        /// Pattern shared by the table helpers below. The repository is queried on the device
        /// thread with the old version, and the method returns early if nothing changed. Otherwise
        /// the rows are applied on the UI thread through a synchronous Send. Errors inside the UI
        /// callback are logged there and do not stop the table pass. Query errors are logged and
        /// rethrown to _refreshTablaVerzio.
        /// </summary>
        private void _csatornaFrissites(uint verzio)
        {
            try
            {
                List<DBCsatorna> data = _repoCsatorna.CsatornaLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBCsatorna> csatornak = o as List<DBCsatorna>;
                        foreach (DBCsatorna csatorna in csatornak)
                        {
                            // The provider updates its cached entity for each returned row.
                            DBCsatornaProvider.Instance.RefreshEntity(csatorna);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_csatornaFrissites", "Hiba a csatorna frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_csatornaFrissites", "Hiba a _csatornaFrissites Logikában");
                throw ex;
            }
        }
        /// <summary>
        /// Applies device rows by presence and by the deleted flag. A known device is removed when
        /// deleted and refreshed otherwise. An unknown device is added only when it is not deleted,
        /// so a deleted row for an unknown id is ignored.
        /// </summary>
        private void _eszkozFrissites(uint verzio)
        {
            try
            {
                List<DBDevice> data = _repoEszkoz.EszkozLekerdezesVerzio(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBDevice> eszkozok = o as List<DBDevice>;
                        foreach (DBDevice eszkoz in eszkozok)
                        {
                            if (DataSources.Instance.Eszkozok.ContainsKey(eszkoz.Id))
                            {
                                if (eszkoz.IsDeleted)
                                {
                                    DataSources.Instance.RemoveDevice(eszkoz);
                                }
                                else
                                {
                                    DataSources.Instance.RefreshDevice(eszkoz);
                                }
                            }
                            else
                            {
                                if (!eszkoz.IsDeleted)
                                {
                                    DataSources.Instance.AddDevice(eszkoz);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozFrissites", "Hiba az eszköz frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozFrissites", "Hiba a _eszkozFrissites Logikában");
                throw ex;
            }
        }
        private void _zonaFrissites(uint verzio)
        {
            try
            {
                List<DBZona> data = _repoZona.ZonaLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBZona> zonak = o as List<DBZona>;
                        foreach (DBZona zona in zonak)
                        {
                            DBZonaProvider.Instance.RefreshEntity(zona);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_zonaFrissites", "Hiba a zóna frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_zonaFrissites", "Hiba a _zonaFrissites Logikában");
                throw ex;
            }
        }
        private void _vendegCsoportFrissites(uint verzio)
        {
            try
            {
                List<DBVendegCsoport> data = _repoVendegCsoport.VendegCsoportLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBVendegCsoport> vendegCsoportok = o as List<DBVendegCsoport>;
                        foreach (DBVendegCsoport vendegCsoport in vendegCsoportok)
                        {
                            DBVendegCsoportProvider.Instance.RefreshEntity(vendegCsoport);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_vendegCsoportFrissites", "Hiba a vendég csoport frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_vendegCsoportFrissites", "Hiba a _vendegCsoportFrissites Logikában");
                throw ex;
            }
        }
        private void _tulajdonsagFrissites(uint verzio)
        {
            try
            {
                List<DBTulajdonsag> data = _repoTulajdonsag.TulajdonsagLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBTulajdonsag> tulajdonsagok = o as List<DBTulajdonsag>;
                        foreach (DBTulajdonsag tulajdonsag in tulajdonsagok)
                        {
                            DBTulajdonsagProvider.Instance.RefreshEntity(tulajdonsag);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_tulajdonsagFrissites", "Hiba a tulajdonság frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_tulajdonsagFrissites", "Hiba a _tulajdonsagFrissites Logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Same add, refresh and remove rule as for devices, applied directly to the card group
        /// dictionary. An existing entry keeps its object and is updated in place.
        /// </summary>
        private void _kartyaCsoportFrissites(uint verzio)
        {
            try
            {
                List<DBKartyaCsoport> data = _repoKartyaCsoport.KartyaCsoportLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBKartyaCsoport> kartyaCsoportok = o as List<DBKartyaCsoport>;
                        foreach (DBKartyaCsoport kartyaCsoport in kartyaCsoportok)
                        {
                            if (DataSources.Instance.KartyaCsoportok.ContainsKey(kartyaCsoport.Id))
                            {
                                if (kartyaCsoport.IsDeleted)
                                    DataSources.Instance.KartyaCsoportok.Remove(kartyaCsoport.Id);
                                else
                                    DataSources.Instance.KartyaCsoportok[kartyaCsoport.Id].Refresh(kartyaCsoport);
                            }
                            else
                            {
                                if (!kartyaCsoport.IsDeleted)
                                    DataSources.Instance.KartyaCsoportok.Add(kartyaCsoport.Id, kartyaCsoport);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_kartyaCsoportFrissites", "Hiba a kártya csoport frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_kartyaCsoportFrissites", "Hiba a _kartyaCsoportFrissites Logikában");
                throw ex;
            }
        }
        private void _felhasznaloCsoportFrissites(uint verzio)
        {
            try
            {
                List<DBFelhasznaloCsoport> data = _repoFelhasznaloCsoport.FelhasznaloCsoportLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBFelhasznaloCsoport> felhasznaloCsoportok = o as List<DBFelhasznaloCsoport>;
                        foreach (DBFelhasznaloCsoport felhasznaloCsoport in felhasznaloCsoportok)
                        {
                            DBFelhasznaloCsoportProvider.Instance.RefreshEntity(felhasznaloCsoport);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_felhasznaloCsoportFrissites", "Hiba a felhasználó csoport frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_felhasznaloCsoportFrissites", "Hiba a _felhasznaloCsoportFrissites Logikában");
                throw ex;
            }
        }
        private void _felhasznaloFrissites(uint verzio)
        {
            try
            {
                List<DBFelhasznalo> data = _repoFelhasznalo.FelhasznaloLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBFelhasznalo> felhasznalok = o as List<DBFelhasznalo>;
                        foreach (DBFelhasznalo felhasznalo in felhasznalok)
                        {
                            DBFelhasznaloProvider.Instance.RefreshEntity(felhasznalo);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_felhasznaloFrissites", "Hiba a felhasználó frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_felhasznaloFrissites", "Hiba a _felhasznaloFrissites Logikában");
                throw ex;
            }
        }
        /// <summary>
        /// Before the UI step, each guest's properties are loaded on the device thread and attached
        /// to the guest keyed by property id. The UI callback then only builds the attachment image
        /// and refreshes the provider.
        /// </summary>
        private void _vendegFrissites(uint verzio)
        {
            try
            {
                List<DBVendeg> data = _repoVendeg.VendegLekerdezes(verzio);
                if (data.Count == 0)
                    return;

                //Kör a vendégek tulajdonságainak lekérdezésére
                foreach (DBVendeg v in data)
                {
                    //Visszatérési érték a tulajdonságok
                    Dictionary<int, DBVendegTulajdonsag> dictVt = _repoVendeg.VendegTulajdonsagLekerdezes(v);
                    // One extra query runs per changed guest, so a batch of 50 guests means 50
                    // property queries.
                    foreach (DBVendegTulajdonsag dbvt in dictVt.Values)
                    {
                        v.ODTulajdonsag.Add(dbvt.Tulajdonsag.Id, dbvt);
                    }
                }

                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {
                    try
                    {
                        List<DBVendeg> vendegek = o as List<DBVendeg>;
                        foreach (DBVendeg vendeg in vendegek)
                        {
                            // The image is built only for guests whose attachment holds data.
                            if (vendeg.Csatolmany.Length != 0)
                                vendeg.SetCsatolmanyKepFromCsatlomany();
                            DBVendegProvider.Instance.RefreshEntity(vendeg);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_vendegFrissites", "Hiba a vendég frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_vendegFrissites", "Hiba a _vendegFrissites Logikában");
                throw ex;
            }
        }
        private void _kartyaFrissites(uint verzio)
        {
            try
            {
                List<DBKartya> data = _repoKartya.KartyaLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBKartya> kartyak = o as List<DBKartya>;
                        foreach (DBKartya kartya in kartyak)
                        {
                            DBKartyaProvider.Instance.RefreshEntity(kartya);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_kartyaFrissites", "Hiba a kártya frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_vendegFrissites", "Hiba a _vendegFrissites Logikában");
                throw ex;
            }
        }
        /// <summary>
        /// Logs the row count to both the device log and the program log before the empty check, so
        /// empty results are logged too. The UI callback passes the captured list to
        /// DataSources.ParancsFrissites and has no catch of its own.
        /// </summary>
        private void _parancsFrissites(uint verzio)
        {
            try
            {
                List<DBParancs> listEntity = _repoParancs.ParancsLekerdezesVerzio(verzio);
                DeviceLogger.AddLog(LogLevel.Debug, string.Format("Parancs lekérdezés sikeres; {0}", listEntity.Count));
                Program.Logger.AddLog(LogLevel.Debug, string.Format("Parancs lekérdezés sikeres; {0}", listEntity.Count));
                if (listEntity.Count == 0)
                    return;

                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {
                    DataSources.Instance.ParancsFrissites(listEntity);
                });

                _context.Send(cb, listEntity);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_parancsFrissites", "Hiba a _parancsFrissites Logikában");
                throw ex;
            }
        }
        /// <summary>
        /// Applies only the logged-in user's notifications. Rows that are not deleted are refreshed
        /// in place or inserted at position 0, and deleted rows are removed. CheckIsNewHiba runs
        /// once if any of the user's rows were present. Nothing happens when no user is set.
        /// </summary>
        private void _felhasznaloErtesitesFrissites(uint verzio)
        {
            try
            {
                List<DBErtesites> data = _repoErtesites.FelhasznaloErtesitesLekerdezesVerzio(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {
                    List<DBErtesites> ertesitesek = o as List<DBErtesites>;
                    bool isUpdateErtesites = false;
                    if (DataSources.Instance.Felhasznalo != null)
                    {
                        foreach (DBErtesites ertesites in ertesitesek)
                        {
                            if (ertesites.Felhasznalo.Id == DataSources.Instance.Felhasznalo.Id)
                            {
                                if (!ertesites.IsFelhasznaloErtesitesDeleted)
                                {
                                    if (DataSources.Instance.Ertesitesek.ContainsKey(ertesites.FelhasznaloErtesitesId))
                                        DataSources.Instance.Ertesitesek[ertesites.FelhasznaloErtesitesId].Refresh(ertesites);
                                    else
                                        DataSources.Instance.Ertesitesek.Insert(0, ertesites.FelhasznaloErtesitesId, ertesites);
                                }
                                else
                                {
                                    if (DataSources.Instance.Ertesitesek.ContainsKey(ertesites.FelhasznaloErtesitesId))
                                        DataSources.Instance.Ertesitesek.Remove(ertesites.FelhasznaloErtesitesId);
                                }
                                isUpdateErtesites = true;
                            }
                        }
                        if (isUpdateErtesites)
                            DataSources.Instance.CheckIsNewHiba();
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_hibalistaFrissites", "Hiba a _hibalistaFrissites Logikában");
                throw ex;
            }
        }
        /// <summary>
        /// Queries notifications for the given version and passes them to the UI thread, returning
        /// early when there are none.
        /// </summary>
        private void _ertesitesFrissites(uint verzio)
        {
            try
            {
                List<DBErtesites> data = _repoErtesites.ErtesitesLekerdezesVerzio(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {
                    List<DBErtesites> ertesitesek = o as List<DBErtesites>;
                    bool isUpdateErtesites = false;
                    if (DataSources.Instance.Felhasznalo != null)
                    {
                        foreach (DBErtesites ertesites in ertesitesek)
                        {
                            if (ertesites.Felhasznalo.Id == DataSources.Instance.Felhasznalo.Id)
                            {
                            }
                        }
                        if (isUpdateErtesites)
                            DataSources.Instance.CheckIsNewHiba();
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_hibalistaFrissites", "Hiba a _hibalistaFrissites Logikában");
                throw ex;
            }
        }
        private void _meroModulFrissites(uint verzio)
        {
            try
            {
                List<DBMeroModul> data = _repoMeroModul.MeroModulLekerdezes(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBMeroModul> meroModulok = o as List<DBMeroModul>;
                        foreach (DBMeroModul meroModul in meroModulok)
                        {
                            DBMeroModulProvider.Instance.RefreshEntity(meroModul);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_meroModulFrissites", "Hiba a mérő modul frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_meroModulFrissites", "Hiba a _meroModulFrissites Logikában");
                throw ex;
            }
        }
        private void _jarmuFrissites(uint verzio)
        {
            try
            {
                List<DBJarmu> data = _repoJarmu.JarmuLekerdezesVerzio(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBJarmu> jarmuvek = o as List<DBJarmu>;
                        foreach (DBJarmu jarmu in jarmuvek)
                        {
                            DBJarmuProvider.Instance.RefreshEntity(jarmu);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_jarmuFrissites", "Hiba a jármű frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_jarmuFrissites", "Hiba a _jarmuFrissites Logikában");
                throw ex;
            }
        }
        private void _cegFrissites(uint verzio)
        {
            try
            {
                List<DBCeg> data = _repoCeg.CegLekerdezesVerzio(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBCeg> cegek = o as List<DBCeg>;
                        foreach (DBCeg ceg in cegek)
                        {
                            DBCegProvider.Instance.RefreshEntity(ceg);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_cegFrissites", "Hiba a cég frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_cegFrissites", "Hiba a _cegFrissites Logikában");
                throw ex;
            }
        }
        private void _eszkozUtvonalFrissites(uint verzio)
        {
            try
            {
                List<DBEszkozUtvonal> data = _repoEszkozUtvonal.EszkozUtvonalLekerdezesVerzio(verzio);
                if (data.Count == 0)
                    return;
                SendOrPostCallback cb = new SendOrPostCallback(o =>
                {

                    try
                    {
                        List<DBEszkozUtvonal> eszkozUtvonalak = o as List<DBEszkozUtvonal>;
                        foreach (DBEszkozUtvonal eszkozUtvonal in eszkozUtvonalak)
                        {
                            DBEszkozUtvonalProvider.Instance.RefreshEntity(eszkozUtvonal);
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.LogException(ex, "_eszkozUtvonalFrissites", "Hiba az eszköz útvonal frissítő logikában");
                    }
                });

                _context.Send(cb, data);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_eszkozUtvonalFrissites", "Hiba a _eszkozUtvonalFrissites Logikában");
                throw ex;
            }
        }

        /// <summary>
        /// Replaces the firmware version list in DataSources with the decoded list, on the UI
        /// thread.
        /// </summary>
        private void _refreshFirmwareVersions(DisplayPacketListFirmwareVersion dplfv)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DisplayPacketListFirmwareVersion firmwareVersions = o as DisplayPacketListFirmwareVersion;

                    DataSources.Instance.ListFirmwareVersion = firmwareVersions.ListFirmwareVersion;
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshFirmwareVersions", "Hiba a firmware verziók frissitesekor!");
                }
            });

            _context.Send(cb, dplfv);
        }
        /// <summary>
        /// Rebuilds the per-device-type version dictionary from scratch. Each entry's version is
        /// added under its type, the collection is created on first use, and duplicates are
        /// skipped. Entries (3, 10), (3, 10) and (3, 11) give key 3 with versions 10 and 11.
        /// </summary>
        private void _refreshEszkozTipusSzoftverVerzio(DisplayPacketListEszkozTipusSzoftverVerzio dplfv)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DisplayPacketListEszkozTipusSzoftverVerzio firmwareVersions = o as DisplayPacketListEszkozTipusSzoftverVerzio;

                    DataSources.Instance.DictEszkozTipusSzoftverVerzio.Clear();
                    foreach (DisplayPacketEszkozTipusSzoftverVerzio dispEleme in firmwareVersions.ListFirmwareVersion)
                    {
                        if (DataSources.Instance.DictEszkozTipusSzoftverVerzio.ContainsKey((int)dispEleme.EszkozTipus))
                        {
                            if (!DataSources.Instance.DictEszkozTipusSzoftverVerzio[(int)dispEleme.EszkozTipus].Contains(dispEleme.SzoftverVerzio))
                                DataSources.Instance.DictEszkozTipusSzoftverVerzio[(int)dispEleme.EszkozTipus].Add(dispEleme.SzoftverVerzio);
                        }
                        else
                        {
                            DataSources.Instance.DictEszkozTipusSzoftverVerzio.Add((int)dispEleme.EszkozTipus, new System.Collections.ObjectModel.ObservableCollection<uint>());
                            DataSources.Instance.DictEszkozTipusSzoftverVerzio[(int)dispEleme.EszkozTipus].Add(dispEleme.SzoftverVerzio);
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshEszkozTipusSzoftverVerzio", "Hiba a firmware verziók frissitesekor!");
                }
            });

            _context.Send(cb, dplfv);
        }

        /// <summary>
        /// Replaces the serial port name list in DataSources, on the UI thread.
        /// </summary>
        private void _refreshSerialPortNames(DisplayPacketListSerialPorts dplfv)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DisplayPacketListSerialPorts sp = o as DisplayPacketListSerialPorts;

                    DataSources.Instance.ListSerialPortNames = sp.ListSerialPorts;
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshSerialPortNames", "Hiba a soros port nevek frissitésekor!");
                }
            });

            _context.Send(cb, dplfv);
        }

        /// <summary>
        /// Copies the received database connection settings into DataSources on the UI thread. Back
        /// on the device thread, it obtains a data manager from DataSources, routes that manager's
        /// logging to this device's logger and builds every repository on it. The synchronous Send
        /// means the settings are stored before GetDataManager runs. A failure while building is
        /// logged and the device is disconnected.
        /// </summary>
        private void _refreshDatabaseInfo(DisplayPacketDatabaseInfoFull di)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DisplayPacketDatabaseInfoFull databaseInfo = o as DisplayPacketDatabaseInfoFull;

                    DataSources.Instance.DBDatasource = databaseInfo.Datasource;
                    DataSources.Instance.DBDatabase = databaseInfo.Database;
                    DataSources.Instance.DBPort = databaseInfo.DBPort;
                    DataSources.Instance.DBUsername = databaseInfo.Username;
                    DataSources.Instance.DBPassword = databaseInfo.Password;

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshDatabaseInfo", "Hiba az adatbázis információk frissitesekor!");
                }
            });

            _context.Send(cb, di);

            try
            {
                // The new manager replaces the one taken from DataSources at construction; each
                // repository gets its own RepositoryInfo wrapping this manager.
                _dm = DataSources.Instance.GetDataManager();
                _dm.DatabaseLogger = DeviceLogger;

                _repoCsatorna = new CsatornaRepository(new RepositoryInfo(_dm));
                _repoCeg = new CegRepository(new RepositoryInfo(_dm));
                _repoZona = new ZonaRepository(new RepositoryInfo(_dm));
                _repoMeroModul = new MeroModulRepository(new RepositoryInfo(_dm));
                _repoJarmu = new JarmuRepository(new RepositoryInfo(_dm));
                _repoErtesites = new ErtesitesRepository(new RepositoryInfo(_dm));
                _repoEszkozUtvonal = new EszkozUtvonalRepository(new RepositoryInfo(_dm));
                _repoEszkozUtvonalCsomopont = new EszkozUtvonalCsomopontRepository(new RepositoryInfo(_dm));
                _repoVendeg = new VendegRepository(new RepositoryInfo(_dm));
                _repoVendegCsoport = new VendegCsoportRepository(new RepositoryInfo(_dm));
                _repoTulajdonsag = new TulajdonsagRepository(new RepositoryInfo(_dm));
                _repoEszkoz = new EszkozRepository(new RepositoryInfo(_dm));
                _repoKartya = new KartyaRepository(new RepositoryInfo(_dm));
                _repoKartyaCsoport = new KartyaCsoportRepository(new RepositoryInfo(_dm));
                _repoFelhasznalo = new FelhasznaloRepository(new RepositoryInfo(_dm));
                _repoFelhasznaloCsoport = new FelhasznaloCsoportRepository(new RepositoryInfo(_dm));
                _repoParancs = new ParancsRepository(new RepositoryInfo(_dm));
            }
            catch (Exception ex)
            {
                LogException(ex, @"databaseconnection", "");
                Disconnect();
            }
        }
        /// <summary>
        /// Asks DataSources to connect on the UI thread; a failure there is logged and the device
        /// is disconnected. The flag is set after the Send returns, so the main loop does not retry
        /// a failed connection.
        /// </summary>
        private void _databaseConnection()
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DataSources.Instance.ConnectToDatabase();
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshDatabaseInfo", "Hiba az adatbázis információk frissitesekor!");
                    Disconnect();
                }
            });

            _context.Send(cb, null);
            _isDatabaseConnection = true;
        }
        /// <summary>
        /// Asks the user on the UI thread whether to update; declining shuts the application down
        /// and exits the process. Because Send is synchronous, isRefresh already holds the answer
        /// when it is boxed for the following Post. That Post opens the progress window without
        /// making the device thread wait.
        /// </summary>
        private void _refreshDisplay()
        {
            bool isRefresh = false;
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    if (Program.ShowQuestionMessageBox("Újabb szoftververzió érhető el!\nA folytatáshoz frissíteni kell a szoftvert!", null) == MessageBoxResult.Yes)
                    {
                        Program.Logger.AddLog(LogLevel.Information, "Szoftverfrissítés elfogadva");
                        isRefresh = true;
                    }
                    else
                    {

                        Program.Logger.AddLog(LogLevel.Information, "Szoftverfrissítés elutasítva");

                        System.Windows.Application.Current.Shutdown();
                        Environment.Exit(0);

                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshDisplay", "Hiba a szoftver frissitesekor!");
                }
            });
            _context.Send(cb, null);

            cb = new SendOrPostCallback(o =>
            {
                try
                {
                    if ((bool)o)
                    {
                        Program.ShowProgressBarSoftwareUpdate("Szoftverfrissítés", "Kérem várjon");
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshDisplay", "Hiba a szoftver frissitesekor!");
                }
            });
            _context.Post(cb, isRefresh);
        }
        /// <summary>
        /// Progress is (Index+1)/Count as a percentage, truncated: Index 2 of Count 8 gives 37. The
        /// slice is then appended to the resume data file. The state file is rewritten with the new
        /// version on its first line and the next index on its second; _displayVersionResponse
        /// reads that file on the next start.
        /// </summary>
        private void _refreshSoftwareUpdateState(DisplayPacketSoftwareReceive dps)
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DisplayPacketSoftwareReceive progressPacket = o as DisplayPacketSoftwareReceive;

                    Program.ChangeStateProgressBarSoftwareUpdate((int)(((double)(progressPacket.Index + 1) / (double)progressPacket.Count) * 100));
                    _appendAllBytes(Program.UpdateTxtPath, progressPacket.Data);

                    File.WriteAllLines(Program.UpdateStateTxtPath, new[] { _newDisplayVersion.ToString(), (progressPacket.Index + 1).ToString() });
                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshSoftwareUpdateState", "Hiba a szoftverfrissítés állapotának frissitesekor!");
                }
            });

            _context.Send(cb, dps);
        }
        /// <summary>
        /// Ends the update on the UI thread: it closes the progress window, requests application
        /// shutdown, starts the updater executable written by the received-packet handler and ends
        /// the process with exit code 0.
        /// </summary>
        private void _refreshDisplayEnd()
        {
            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                        LogLevel.Debug, string.Format("Progress bar bezárása"));
                    Program.CloseProgressBarSoftwareUpdate();

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                        LogLevel.Debug, string.Format("Application bezárása"));
                    System.Windows.Application.Current.Shutdown();

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                        LogLevel.Debug, string.Format("Updater exe futtatása"));
                    System.Diagnostics.Process.Start(Path.Combine(Program.ProgramPath, string.Format("{0}.exe", Program.UpdaterProgramName)), "");

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                        LogLevel.Debug, string.Format("Enrionment.Exit"));
                    Environment.Exit(0);

                    DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                        LogLevel.Debug, string.Format("Environment.Exit után"));

                }
                catch (Exception ex)
                {
                    LogException(ex, "_refreshDisplayEnd", "Hiba a szoftver frissités befejezésekor!");
                }
            });

            _context.Send(cb, null);
        }
        #endregion

        #region Logic
        /// <summary>
        /// Sends the keep-alive once its due time has passed and schedules the next one
        /// _intervalPingLogic (60) seconds later. The main loop calls it on every pass.
        /// </summary>
        private void _pingLogic()
        {
            if (_dtPingLogic < DateTime.Now)
            {
                Send(PacketInterpreter, _ping);
                _dtPingLogic = DateTime.Now.AddSeconds(_intervalPingLogic);
            }
        }
        /// <summary>
        /// Decides whether an update is needed by comparing the reported version with this
        /// assembly's major version: local 3 and reported 4 start an update, while equal or lower
        /// does nothing. On update it asks the user, then tries to resume from the state and data
        /// files. A matching version restores the saved bytes as one part and requests slices from
        /// the stored index; otherwise slices are requested from 0.
        /// </summary>
        private void _displayVersionResponse(DisplayPacketDisplayVersion d)
        {
            _isNewSoftware = d.DisplayVersion > Assembly.GetExecutingAssembly().GetName().Version.Major;
            _newDisplayVersion = d.DisplayVersion;
            if (_isNewSoftware)
            {

                // The user's answer is collected before any request is sent; declining ends the
                // process here.
                _refreshDisplay();

                ushort index = 0;

                // Resuming needs both files; with only one present the download starts at 0.
                if (File.Exists(Program.UpdateStateTxtPath) && File.Exists(Program.UpdateTxtPath))
                {
                    try
                    {
                        string[] s = File.ReadAllLines(Program.UpdateStateTxtPath);

                        // The state file's first line holds the version and its second the next
                        // slice index. For example, lines "4" and "7" with reported version 4 mean
                        // slices 0 to 6 are in the data file, so the request asks for index 7. A
                        // parse failure is logged and the download starts at 0.
                        byte szoftverVerzio = byte.Parse(s[0]);

                        index = ushort.Parse(s[1]);

                        DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                            LogLevel.Error, string.Format("update file tartalma: szoftverVerzio: {0}, index: {1}", szoftverVerzio, index));

                        if (szoftverVerzio == d.DisplayVersion)
                        {
                            DeviceLogger.AddLog(string.Format("DeviceID: {0}", DeviceID),
                                                    LogLevel.Error, string.Format("Szoftver letöltésének folytatása a {0}. indextől", index));

                            // The whole saved prefix becomes a single entry, and later slices are
                            // appended after it, so the final concatenation keeps the original
                            // order.
                            _softwareParts.Clear();
                            _softwareParts.Add(File.ReadAllBytes(Program.UpdateTxtPath));
                            _isContinue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, "update.txt file értelmezése", "");
                    }
                }

                DeviceLogger.AddLog(LogLevel.Information, string.Format("Új Display kérése"));

                // An index read from a state file that belongs to a different version is discarded
                // here.
                if (!_isContinue)
                    index = 0;

                DisplayPacketSoftwareIndex displayPacketIndex = new DisplayPacketSoftwareIndex(index);
                DisplayBasePacketWithData dbpw = new DisplayBasePacketWithData(DisplayCommand.NewDisplayRequest, displayPacketIndex);
                Send(PacketInterpreter.Encode(dbpw.ToBytes()));
            }
        }
        #endregion

        #region Custom AddCommand
        /// <summary>
        /// Queues arbitrary bytes for sending by adding them directly to SendedPacketList.
        /// DeviceSendedPacketListProcess sends them through the base CallCommand and stores the
        /// reply as the packet's response.
        /// </summary>
        public void SendCustomData(object sender, byte[] customData)
        {
            SendedPacketList.Add(new CommunicationPacket(sender, customData, PacketType.SendCustomDataRequestPacket));
        }
        /// <summary>
        /// Queues a login request; the sent-packet handler turns the user's device ids into a
        /// packet and sends it.
        /// </summary>
        public void AddFelhasznalo(DBFelhasznalo f)
        {
            _putPacketIntoQueue(new CommunicationPacket(null,f,PacketType.LoginRequest));
        }
        /// <summary>
        /// Wraps the start command as a custom-data packet, so it is sent and awaited like
        /// SendCustomData.
        /// </summary>
        public void StartEszkozTelepites()
        {
            _putPacketIntoQueue(new CommunicationPacket(null, new DisplayBasePacket(DisplayCommand.EszkozTelepitesStartRequest).ToBytes(), PacketType.SendCustomDataRequestPacket));
        }
        public void StopEszkozTelepites()
        {
            _putPacketIntoQueue(new CommunicationPacket(null, new DisplayBasePacket(DisplayCommand.EszkozTelepitesStopRequest).ToBytes(), PacketType.SendCustomDataRequestPacket));
        }
        #endregion
        /// <summary>
        /// Queues only while connected, while the send list exists and while it holds at most 1000
        /// entries; otherwise it returns false without queuing.
        /// </summary>
        private bool _putPacketIntoQueueLimited(CommunicationPacket cp)
        {
            if (!IsConnected)
                return false;
            if (SendedPacketList == null)
                return false;
            if (SendedPacketList.Count > 1000)
                return false;
            return _putPacketIntoQueue(cp);
        }

        #region Display Parancsok Mx

        /// <summary>
        /// Passes resultPacket to the base class CallCommand overload for raw bytes, with the
        /// Timeout property as the wait time.
        /// </summary>
        private void _sendCustomData(byte[] customData, List<byte> resultPacket)
        {
            DeviceLogger.AddLog(LogLevel.Information, string.Format("DeviceID:{0}; Tetszoleges adat kuldese.", DeviceID));
            base.CallCommand(customData, resultPacket, Timeout);
        }
        /// <summary>
        /// Sends this assembly's major version and blocks until the reply arrives, using
        /// ConfigSettings.CsomagVarakozasiIdo as the timeout for each attempt. The reply is decoded
        /// into dpvResponse and passed to _displayVersionResponse. Only after that does the init
        /// window switch to the database-connection status, so a failed exchange throws before the
        /// status changes.
        /// </summary>
        private void _sendDisplayVersion()
        {
            int verzio = Assembly.GetExecutingAssembly().GetName().Version.Major;

            DeviceLogger.AddLog(LogLevel.Information, string.Format("Display verzio küldése, Verzió : {0}", verzio));

            DisplayBasePacketWithData dbpw = new DisplayBasePacketWithData(DisplayCommand.DisplayVersion, new DisplayPacketDisplayVersion(verzio));
            DisplayPacketDisplayVersion dpvResponse = new DisplayPacketDisplayVersion();
            DisplayBasePacketWithData dbpwResponse = new DisplayBasePacketWithData(dpvResponse);
            CallCommand(dbpw, dbpwResponse, ConfigSettings.CsomagVarakozasiIdo);
            _displayVersionResponse(dpvResponse);

            SendOrPostCallback cb = new SendOrPostCallback(o =>
            {
                try
                {
                    Program.SetWindowInitStatus(WindowInitStatus.AdatbazisCsatlakozas);
                }
                catch (Exception ex)
                {
                    LogException(ex, "_sendDisplayVersion", "Hiba az Init ablak állapotának módosításakor frissitesekor!");
                }
            });

            _context.Send(cb, null);
        }
        /// <summary>
        /// Requests the connection settings with a command-only packet and blocks until the full
        /// reply is decoded into dpdi. The flag is set only after success, and _refreshDatabaseInfo
        /// then stores the settings and builds the repositories.
        /// </summary>
        private void _databaseInfoRequest()
        {
            int verzio = Assembly.GetExecutingAssembly().GetName().Version.Major;

            DeviceLogger.AddLog(LogLevel.Information, string.Format("Adatbázis információk lekérdezése"));

            DisplayBasePacket db = new DisplayBasePacket(DisplayCommand.DatabaseInfoRequest);
            DisplayPacketDatabaseInfoFull dpdi = new DisplayPacketDatabaseInfoFull();
            
            DisplayBasePacketWithData dbpw = new DisplayBasePacketWithData(dpdi);

            CallCommand(db, dbpw, ConfigSettings.CsomagVarakozasiIdo);
            _isDatabaseInfo = true;
            _refreshDatabaseInfo(dpdi);
        }

        #endregion

        #region classes

        /// <summary>
        /// Matches replies to the last request. OutputPacket must hold the sent bytes, and Validate
        /// accepts a packet whose first byte is one more than the request's command: a request with
        /// command 24 accepts a reply starting with 25. On acceptance, the reply is kept both with
        /// and without its framing for the caller.
        /// </summary>
        public class ProjectDataValidator : IDataValidator
        {
            private byte[] _OutputPacket;
            private byte[] _ResultPacket;
            private byte[] _ResultPacketWithFrame;

            public byte[] OutputPacket
            {
                get { return _OutputPacket; }
                set { _OutputPacket = value; }
            }

            public byte[] ResultPacket
            {
                get { return _ResultPacket; }
            }


            public byte[] ResultPacketWithFrame
            {
                get { return _ResultPacketWithFrame; }
            }

            public ProjectDataValidator()
            {
            }

            public ProjectDataValidator(byte[] outputPacket)
            {
                _OutputPacket = outputPacket;
            }

            #region IDataValidator Members

            public bool Validate(ReceivedPacket data)
            {
                // An empty packet has no command byte to compare, so it is rejected before the
                // first byte is read.
                if (data.Packet.Length < 1)
                    return false;

                // The request is parsed again on every call, which is why OutputPacket must be set
                // before validating.
                BasePacket bp = new BasePacket(_OutputPacket);

                if (!((bp.Command == (byte)(data.Packet[0] - 1))))
                    return false;

                // The result fields change only on acceptance; a rejected packet leaves the
                // previous reply in place.
                _ResultPacket = data.Packet;
                _ResultPacketWithFrame = data.PacketWithFrame;

                return true;
            }

            #endregion
        }
        #endregion
    }
}
