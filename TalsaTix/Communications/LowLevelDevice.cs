using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TalsaTix.Log;
using TalsaTix.Collections;

namespace TalsaTix.Communications
{
    /// <summary>
    /// Alsó szintű eszközök absztrakt őskomponense
    /// </summary>
    public abstract class LowLevelDevice : ILowLevelDevice, IDisposable
    {
        #region Changeables

        /// <summary>
        /// Eszköz azonosítója
        /// </summary>
        private object _lockDeviceID;
        /// <summary>
        /// Eszköz azonosítója
        /// </summary>
        private string _deviceID;
        private int _maxStackSize;
        private int _deviceTimeout;
        private object _lockIsDeviceTimeout;
        private bool _isDeviceTimeout;

        /// <summary>
        /// Eszköz címe
        /// </summary>
        private object _lockDeviceAddress;
        /// <summary>
        /// Eszköz címe
        /// </summary>
        private byte _deviceAddress;
        /// <summary>
        /// Eszköz eseménynapló
        /// </summary>

        private ILogger _deviceLogger;

        /// <summary>
        /// Alsó szintű réteg
        /// </summary>
        private LowLevelLayer _lowLevelLayer;
        /// <summary>
        /// Csomag azonosító
        /// </summary>
        private byte _packetId;
        /// <summary>
        /// Csomag értelmező
        /// </summary>
        private object _lockPacketInterpreter;
        /// <summary>
        /// Csomag értelmező
        /// </summary>
        private IInterpreter _packetInterpreter;
        /// <summary>
        /// Kapcsolat állapota
        /// </summary>
        private object _lockIsConnected;
        /// <summary>
        /// Kapcsolat állapota
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Eszköz fő szálja
        /// </summary>
        private object _lockThread;
        /// <summary>
        /// Eszköz fő szálja
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Utolsó üzenet érkezésének ideje
        /// </summary>
        private DateTime _lastReceivedPacketTime;
        /// <summary>
        /// Szerver eszköz
        /// </summary>
        private ILowLevelServer _server;

        /// <summary>
        /// Csomag értelmezők
        /// </summary>
        private object _lockInterpreters;
        /// <summary>
        /// Csomag értelmezők
        /// </summary>
        private List<IInterpreter> _interpreters;

        /// <summary>
        /// Fogadott üzenetek listája
        /// </summary>
        private SynchronizedList<ReceivedPacket> _receivedPacketList;
        /// <summary>
        /// Elküldött üzenetek listája
        /// </summary>
        private SynchronizedList<CommunicationPacket> _sendedPacketList;
        /// <summary>
        /// Üzenet csomagok listája
        /// </summary>
        private SynchronizedList<MessagePacket> _messagePacketList;

        /// <summary>
        /// Eszközhöz kötődő tárgy
        /// </summary>
        private object _lockTag;
        /// <summary>
        /// Eszközhöz kötődő tárgy
        /// </summary>
        private object _tag;
        #endregion
        /// <summary>
        /// An AnyPacketInterpreter is always present in the list. The default maxStackSize of
        /// 1048576 bytes gives the device thread a 1 MiB stack.
        /// </summary>
        protected LowLevelDevice(ILowLevelInterpreterImplementation interpreterImplementation, int maxStackSize = 1048576)
        {
            _maxStackSize = maxStackSize;

            IInterpreter[] interpreters = interpreterImplementation.CreateInterpreters();

            bool metdVan = false;
            for (int i = 0; i < interpreters.Length; i++)
            {
                if (interpreters[i] is AnyPacketInterpreter)
                {
                    metdVan = true;
                    break;
                }
            }

            _interpreters = new List<IInterpreter>();
            foreach (IInterpreter interpreter in interpreters)
            {
                interpreter.DataInterpretedEvent += new DataInterpretedEventHandler(interpreter_DataInterpretedEvent);
                _interpreters.Add(interpreter);
            }
            // The added interpreter goes last, so it becomes the default PacketInterpreter below
            // only when the implementation returned no interpreters.
            if (!metdVan)
            {
                IInterpreter ap = new AnyPacketInterpreter();
                ap.DataInterpretedEvent += new DataInterpretedEventHandler(interpreter_DataInterpretedEvent);
                _interpreters.Add(ap);
            }


            // The lock objects must exist before the first locked property access, which is the
            // DeviceID assignment below.
            _lockThread = new object();
            _lockDeviceID = new object();
            _lockIsConnected = new object();
            _lockDeviceAddress = new object();
            _lockPacketInterpreter = new object();
            _lockInterpreters = new object();
            _lockTag = new object();
            _lockIsDeviceTimeout = new object();

            // Init overwrites this with the low level layer's name.
            DeviceID = "";
            // Alapértelmezett csomag értelmező beállítása: az első értelmező
            _packetInterpreter = _interpreters[0];
            _receivedPacketList = new SynchronizedList<ReceivedPacket>();
            _sendedPacketList = new SynchronizedList<CommunicationPacket>();
            _messagePacketList = new SynchronizedList<MessagePacket>();
            _isDeviceTimeout = false;
            // Eszköz létrehozásakor még a kapcsolat létre van hozva
            _isConnected = true;
            // Csomag azonosító
            _packetId = 0;
            // Eszközhöz kapcsolható objektum
            _tag = null;
            // Üzenet érkezésének ideje
            _lastReceivedPacketTime = DateTime.Now;

            // 600000 ms is 10 minutes.
            _deviceTimeout = 600000;

            // The thread is only created here and is started by Start. As a background thread it
            // does not keep the process alive.
            _thread = new Thread(threadBody, MaxStackSize);
            // Fixes the culture of the device thread, so culture-dependent string conversions done
            // there do not follow the host settings.
            _thread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("hu-HU");
            _thread.IsBackground = true;
        }


        #region Properties

        /// <summary>
        /// Eszköz azonosítója
        /// </summary>
        public string DeviceID
        {
            get
            {
                lock (_lockDeviceID)
                {
                    return _deviceID;
                }
            }
            set
            {
                lock (_lockDeviceID)
                {
                    _deviceID = value;
                }
            }
        }
        /// <summary>
        /// Only read in the constructor when the thread is created.
        /// </summary>
        protected int MaxStackSize
        {
            get { return _maxStackSize; }
        }
        /// <summary>
        /// Eszköz válaszidejének maximális idejének beállítása
        /// </summary>
        protected int DeviceTimeout
        {
            get { return _deviceTimeout; }
            set { _deviceTimeout = value; }
        }
        /// <summary>
        /// Eszköz timeout engedélyezve van
        /// </summary>
        protected bool IsDeviceTimeout
        {
            get
            {
                lock (_lockIsDeviceTimeout)
                {
                    return _isDeviceTimeout;
                }
            }
            set
            {
                lock (_lockIsDeviceTimeout)
                {
                    _isDeviceTimeout = value;
                }
            }
        }
        /// <summary>
        /// Eszköz címe
        /// </summary>
        public byte DeviceAddress
        {
            get
            {
                lock (_lockDeviceAddress)
                {
                    return _deviceAddress;
                }
            }
            set
            {
                lock (_lockDeviceAddress)
                {
                    _deviceAddress = value;
                }
            }
        }
        /// <summary>
        /// Eszköz eseménynapló
        /// </summary>
        public ILogger DeviceLogger
        {
            get { return _deviceLogger; }
            set { _deviceLogger = value; }
        }
        /// <summary>
        /// Alsó szintű réteg
        /// </summary>
        public LowLevelLayer LowLevelLayer
        {
            get { return _lowLevelLayer; }
        }
        /// <summary>
        /// Csomag azonosító
        /// </summary>
        protected byte PacketId
        {
            get { return _packetId; }
            set { _packetId = value; }
        }
        /// <summary>
        /// Csomag értelmező
        /// </summary>
        public IInterpreter PacketInterpreter
        {
            get
            {
                lock (_lockPacketInterpreter)
                {
                    return _packetInterpreter;
                }
            }
            set
            {
                lock (_lockPacketInterpreter)
                {
                    _packetInterpreter = value;
                }
            }
        }

        /// <summary>
        /// Kapcsolat állapota
        /// </summary>
        public bool IsConnected
        {
            get
            {
                lock (_lockIsConnected)
                {
                    return _isConnected;
                }
            }
            private set
            {
                lock (_lockIsConnected)
                {
                    _isConnected = value;
                }
            }
        }
        /// <summary>
        /// Eszköz szála
        /// </summary>
        public Thread Thread
        {
            get
            {
                lock (_lockThread)
                {
                    return _thread;
                }
            }
        }
        /// <summary>
        /// Utolsó üzenet idpöpjének lekérdezése, beállítása
        /// </summary>
        protected DateTime LastReceivedPacketTime
        {
            get { return _lastReceivedPacketTime; }
            set { _lastReceivedPacketTime = value; }
        }
        /// <summary>
        /// Szerver 
        /// </summary>
        public ILowLevelServer Server
        {
            get { return _server; }
        }
        /// <summary>
        /// Csomag értelmezők
        /// </summary>
        public List<IInterpreter> Interpreters
        {
            // The lock only guards reading the reference; the returned list is shared and is not
            // locked.
            get
            {
                lock (_lockInterpreters)
                {
                    return _interpreters;
                }
            }
        }
        /// <summary>
        /// Fogadott üzenetek listája
        /// </summary>
        protected SynchronizedList<ReceivedPacket> ReceivedPacketList
        {
            get { return _receivedPacketList; }
        }
        /// <summary>
        /// Elküldött üzenetek listája
        /// </summary>
        protected SynchronizedList<CommunicationPacket> SendedPacketList
        {
            get { return _sendedPacketList; }
        }
        /// <summary>
        /// Üzenet csomagok
        /// </summary>
        protected SynchronizedList<MessagePacket> MessagePacketList
        {
            get { return _messagePacketList; }
        }
        /// <summary>
        /// Eszközhöz kapcsolható objektum
        /// </summary>
        public object Tag
        {
            get
            {
                lock (_lockTag)
                {
                    return _tag;
                }
            }
            set
            {
                lock (_lockTag)
                {
                    _tag = value;
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Eszköz válaszának megkapása manuális vagy ütemezett üzenet esetén
        /// </summary>
        public event LowLevelDevicePacketEventHandler PacketReceived;
        /// <summary>
        /// Device subscribers are called before the server is notified.
        /// </summary>
        protected void OnDataReceived(LowLevelDevicePacketEventArgs e) { if (PacketReceived != null) PacketReceived(this, e); }

        /// <summary>
        /// Eszköz válaszának megkapása manuális vagy ütemezett üzenet esetén
        /// </summary>
        public event LowLevelDeviceAnswerEventHandler AnswerReceived;
        protected void OnAnswerReceived(CommunicationPacket e) { if (AnswerReceived != null) AnswerReceived(this, e); }

        /// <summary>
        /// Üzenet végrehajtása
        /// </summary>
        public event LowLevelDeviceMessageExecutedEventHandler MessageExecuted;
        protected void OnMessageExecuted(MessagePacket e) { if (MessageExecuted != null) MessageExecuted(this, e); }

        #endregion

        #region Public methods

        /// <summary>
        /// Eszköz inicializálása
        /// </summary>
        /// <param name="server">Szerver példány</param>
        /// <param name="lowLevelLayer">Alsó szintű réteg</param>
        public virtual void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer)
        {
            // The server must be assigned before initLogger, which reads Server.ServerLogger.
            _server = server;
            initLogger();
            _lowLevelLayer = lowLevelLayer;
            // The layer receives the same list instance, so changes made through Interpreters are
            // seen by the layer too.
            _lowLevelLayer.Interpreters = Interpreters;
            _lowLevelLayer.Logger = DeviceLogger;

            // Only socket layers switch the device timeout on here; other layers keep the current
            // setting.
            if (_lowLevelLayer is SocketLowLevelLayer)
            {
                _isDeviceTimeout = true;
            }

            // Written to the field directly, bypassing the DeviceID lock.
            _deviceID = _lowLevelLayer.Name;

            // Thread.Name can be set only once, so a second Init on the same device throws
            // InvalidOperationException.
            Thread.Name = String.Format("Project Device Thread: {0};", lowLevelLayer.Name);
            // CurrentThread here is the caller's thread, not the device thread.
            _deviceLogger.AddLog(LogLevel.Information, string.Format("THREAD: {0}; DeviceID: {1}; LOW LEVEL DEVICE INICIALIZALAS SIKERES",
                System.Threading.Thread.CurrentThread.Name, DeviceID));
        }

        /// <summary>
        /// Projekt eszköz szétkapcsolása
        /// </summary>
        public void Disconnect()
        {
            // Only the first call logs. Clearing the flag makes the loop in threadBody exit at its
            // next check, after which the thread disposes the device.
            if (IsConnected)
            {
                IsConnected = false;
                if (DeviceLogger != null) DeviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Information, string.Format(
                    "THREAD: {0}; DeviceID: {1}; PROJECT DEVICE SZETKAPCSOLASA; ",
                    System.Threading.Thread.CurrentThread.Name, DeviceID));
            }
        }

        /// <summary>
        /// Eszköz indítása
        /// </summary>
        public void Start()
        {
            // A thread can be started only once; a second call throws ThreadStateException. Init
            // must come first, because the thread body logs through DeviceLogger.
            Thread.Start();
        }

        public void DeviceTimeoutOn()
        {
            IsDeviceTimeout = true;
        }

        public void DeviceTimeoutOff()
        {
            IsDeviceTimeout = false;
        }

        /// <summary>
        /// Erőforrások felszabadítása
        /// </summary>
        public void Dispose()
        {
            // Suppresses the finalizer so Dispose(false) does not run again later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Csomag értelmezésekor meghívódó metódus
        /// </summary>
        /// <param name="sender">Értelmező példány</param>
        /// <param name="packet">Csomag</param>
        /// <param name="packetWithFrame">Csomag kerettel</param>
        protected void interpreter_DataInterpretedEvent(object sender, byte[] packet, byte[] packetWithFrame)
        {
            // Both the AnyPacketInterpreter and the specific interpreters report through this
            // handler. The ring buffer bookkeeping below runs only for specific interpreters, but
            // every recognised packet, of either kind, is logged, queued and raised.
            IInterpreter ip = (IInterpreter)sender;

            if (!(ip is AnyPacketInterpreter))
            {
                // Azt csomag felismertetése AnyPacketInterpreterrel, ha nem az normalisan lett felismerve
                if (LowLevelLayer.RingByteArray.AnyDataLength > 0)
                {
                    foreach (IInterpreter interpreter in _interpreters)
                    {
                        if (interpreter is AnyPacketInterpreter)
                        {
                            // The AnyPacketInterpreter may raise this same handler from inside
                            // DecodeAll. That nested call skips this block because its sender is
                            // the AnyPacketInterpreter, so it does not recurse further.
                            interpreter.DecodeAll(LowLevelLayer.RingByteArray);
                        }
                    }
                }

                // A normal packetInterpreter altal felismert mmar fel lett dolgozva,
                // elizni kell a RingByteArray readIndex-bol azt a hosszusagu darabot,
                // hogy ne legyen atugorva az AnyData, ami lehet hogy szintén felismerhato
                // masik packetkent a felismeres alatt!
                LowLevelLayer.RingByteArray.IncReadIndex(packetWithFrame.Length);

            }

            // Runs for every packet, including ones found by the AnyPacketInterpreter, so the last
            // processed position follows the latest recognition whichever interpreter made it.
            LowLevelLayer.RingByteArray.LastDataBufferIndex = LowLevelLayer.RingByteArray.DataBufferIndex;

            DeviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Communication, "Bejovo: " + ByteDump(packet) + "; Ertelmezo: " + ip.Name);
            LowLevelDevicePacketEventArgs a = new LowLevelDevicePacketEventArgs(this, ip , packet, packetWithFrame);
            // The packet is queued before the events fire, so a Communicate loop polling the list
            // can pick it up. Subscribers still see it even if a waiting Communicate then removes
            // it.
            ReceivedPacketList.Add(new ReceivedPacket(ip , packet, packetWithFrame));
            OnDataReceived(a);
            // Requires Init to have run, because _server is null before Init and after Dispose.
            _server.OnDataReceived(a);
            _lastReceivedPacketTime = DateTime.Now;


        }

        /// <summary>
        /// Csomag küldése alsó szinten
        /// </summary>
        /// <param name="outputPacket">Kimenő csomag</param>
        /// <returns>Igaz, ha a csomag küldése sikeres volt</returns>
        public bool Send(byte[] outputPacket)
        {
            // Every failure, including the not-connected case thrown below, ends in a catch block.
            // There it is logged, the device is disconnected and false is returned, so callers get
            // a bool rather than an exception. LogException needs the logger, so Init must have
            // run.
            try
            {
                if (IsConnected)
                {
                    LowLevelLayer.SendData(outputPacket);
                    return true;
                }
                else
                {
                    throw new Exception(String.Format("Hiba a byte[] kikuldesekor! Az eszkoz mar nincs csatlakozva! Kimeno kerelem: {0}",
                        ByteDump(outputPacket)));
                }
            }
            catch (ObjectDisposedException ex)
            {
                LogException(ex, "Send", "Hiba a bytok kiküldésekor!"); ;
                Disconnect();
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                LogException(ex, "Send", "Hiba a bytok kiküldésekor!"); ;
                Disconnect();
                return false;
            }
            catch (Exception ex)
            {
                LogException(ex, "Send", "Hiba a bytok kiküldésekor!"); ;
                Disconnect();
                return false;
            }
        }

        /// <summary>
        /// Csomag fogadása alsó szinten
        /// </summary>
        /// <returns>Igaz, ha a csomag fogadása sikeres volt</returns>
        protected bool Receive()
        {
            // Same contract as Send: any failure logs, disconnects and returns false.
            try
            {
                if (IsConnected)
                {
                    LowLevelLayer.ReceiveData();
                    return true;
                }
                else
                {
                    throw new Exception(String.Format("Hiba a bytok fogadásakor! Az eszkoz mar nincs csatlakozva!"));
                }

            }
            catch (ObjectDisposedException ex)
            {
                LogException(ex, "Receive", "Hiba a bytok fogadasakor!"); ;
                Disconnect();
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                LogException(ex, "Receive", "Hiba a bytok fogadasakor!"); ;
                Disconnect();
                return false;
            }
            catch (Exception ex)
            {
                LogException(ex, "Receive", "Hiba a bytok fogadasakor!"); ;
                Disconnect();
                return false;
            }

        }

        /// <summary>
        /// Csomag küldése adott csomag értelmezővel
        /// </summary>
        /// <param name="interpreter">Csomag értelmező</param>
        /// <param name="packet">Kimenő csomag</param>
        /// <returns>Igaz, ha a csomag küldése sikeres volt</returns>
        public virtual bool Send(IInterpreter interpreter, byte[] packet)
        {
            // The unencoded payload is logged after the attempt, even when the send failed.
            bool sendRet = Send(interpreter.Encode(packet));
            DeviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Communication, "Kimeno: " + ByteDump(packet));
            return sendRet;
        }

        /// <summary>
        /// Eszközzel történő kommunikáció, egy kimenő csomag elküldése és válaszának fogadása
        /// </summary>
        /// <param name="outputPacket">Kimenő csomag</param>
        /// <returns>Eszköz válaszának csomagja</returns>
        protected byte[] Communicate(byte[] outputPacket)
        {
            // Checking here makes the not-connected case throw directly, instead of going through
            // Send, which would log an error and call Disconnect again.
            if (!IsConnected) throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");
            if (!Send(outputPacket)) throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");

            DeviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Communication, "Kimeno: " + ByteDump(outputPacket));

            // The snapshot is taken after sending, and only entries added after this point count
            // as the answer.
            int rpLDeb = ReceivedPacketList.Count; // A jelenlegi vett csomagok hossza

            // Exactly one receive pass is made with no waiting, so null is returned when nothing
            // was interpreted during it.
            if (!Receive()) throw new Exception("Csomag fogadasa sikertelen! Az eszkoz mar nincs csatlakozva!");

            // Ha nagyobb a puffer hossza mint az elejen akkor csak 1 hozzaadas van azt ki kell szedni

            if(ReceivedPacketList.Count > rpLDeb)
            {
                // The first packet added since the snapshot is taken, whichever interpreter found
                // it, and only that one is removed.
                ReceivedPacket recPack = ReceivedPacketList[rpLDeb];
                ReceivedPacketList.Remove(recPack);
                return recPack.Packet;
            }

            return null;
        }

        ///<summary>
        /// A válasz nem a küldött csomag értelmezőjével azonosítható, mivel a válasz az operációs
        /// rendszertől függően minden esetben visszaérkezhet egyetlen Ack üzenetként is. (Elfutási idő: [1 -100 ms] + timeout)
        /// </summary>
        /// <param name="interpreter">Csomag értelmező</param>
        /// <param name="outputPacket">Kimenő csomag</param>
        /// <param name="timeout">Várakozási idő ezredmásodpercben</param>
        /// <returns>Eszköz válaszának csomagja</returns>
        protected byte[] Communicate(IInterpreter interpreter, byte[] outputPacket, int timeout)
        {
            if (!IsConnected) throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");
            if (!Send(interpreter, outputPacket)) throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");

            // A timeout of zero or less skips the loop and returns null right after sending.
            DateTime TIMEOUT = DateTime.Now.AddMilliseconds(timeout);

            int rpLDeb = ReceivedPacketList.Count; // A jelenlegi vett csomagok hossza

            while (TIMEOUT > DateTime.Now)
            {
                if (!Receive()) throw new Exception("Csomag fogadasa sikertelen! Az eszkoz mar nincs csatlakozva!");

                // A fogadott csomagok kozott kell visszaadni a választ, amik a kuldes ota keletkeztek !

                for (int i = rpLDeb; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket recPack = ReceivedPacketList[i];

                    // Answers are matched by interpreter reference only. Packets from other
                    // interpreters stay in the list, untouched by this call.
                    if (recPack.Interpreter == interpreter)
                    {
                        ReceivedPacketList.Remove(recPack);
                        return recPack.Packet;
                    }
                }

                // Moves the scan start past the entries already checked, so each packet is
                // examined once per call. Unmatched entries are never removed here.
                rpLDeb = ReceivedPacketList.Count; // A jelenlegi vett csomagok hossza

                // Yields between receive passes so the wait does not spin the processor. The total
                // wait can exceed timeout by one receive pass plus this sleep.
                Thread.Sleep(1);
            }

            return null;
        }

        /// <summary>
        /// Eszközzel történő kommunikáció, egy kimenő csomag elküldése és válaszának fogadása egy igazolási validátor segítségével
        /// </summary>
        /// <param name="interpreter">Csomag értelmező</param>
        /// <param name="outputPacket">Kimenő csomag</param>
        /// <param name="timeout">Várakozási idő ezredmásodpercben</param>
        /// <param name="validator">Válasz ellenőrző</param>
        /// <returns>Eszköz válaszának csomagja</returns>
        protected virtual byte[] Communicate(IInterpreter interpreter, byte[] outputPacket, int timeout, IDataValidator validator)
        {
            if (!IsConnected) throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");
            if (!Send(interpreter, outputPacket)) throw new Exception("Csomag kikuldese sikertelen! Az eszkoz mar nincs csatlakozva!");

            DateTime TIMEOUT = DateTime.Now.AddMilliseconds(timeout);

            int rpLDeb = ReceivedPacketList.Count; // A jelenlegi vett csomagok hossza

            while (TIMEOUT > DateTime.Now)
            {
                if (!Receive()) throw new Exception("Csomag fogadasa sikertelen! Az eszkoz mar nincs csatlakozva!");

                // A fogadott csomagok kozott kell visszaadni a választ, amik a kuldes ota keletkeztek !

                for (int i = rpLDeb; i < ReceivedPacketList.Count; i++)
                {
                    ReceivedPacket recPack = ReceivedPacketList[i];

                    // Ha a kuldott csomag interpreterevel megegyezik a beolvasottevel es a validator szerint ez a jo valasz akkor kell visszaadni
                    if (recPack.Interpreter == interpreter)
                    {
                        // Ellenorzi a validator, hogy helyes valaszt vett-e a kuldott kerelemre
                        if(validator.Validate(recPack))
                        {
                            // A packet from the same interpreter that fails validation stays in
                            // the list. Once the start index moves past it, this call does not
                            // check it again.
                            ReceivedPacketList.Remove(recPack);
                            return recPack.Packet;
                        }
                    }
                }

                rpLDeb = ReceivedPacketList.Count; // A jelenlegi vett csomagok hossza

                Thread.Sleep(1);
            }

            return null;
        }

        /// <summary>
        /// Bytetömb könnyebb értelmezhetőségi céllal történő átalakítása karakterlánccá
        /// </summary>
        /// <param name="data">Bytetömb</param>
        /// <returns>Karakterlánc</returns>
        protected string ByteDump(byte[] data)
        {
            // Each byte becomes two uppercase hex digits separated by spaces, with 32 bytes per
            // line. For example, { 0x0A, 0xFF } gives "0A FF", and 33 bytes give one full line, a
            // line break, then the 33rd byte alone. An empty array gives an empty string.
            StringBuilder sb = new StringBuilder();
            int perRowCount = 0;
            foreach (byte b in data)
            {
                if (perRowCount > 0) sb.Append(" ");
                perRowCount++;
                sb.Append(b.ToString("X2"));
                // After exactly 32, 64 and so on bytes, the result ends with a line break.
                if (perRowCount == 32)
                {
                    sb.AppendLine();
                    perRowCount = 0;
                }
            }

            return sb.ToString();
        }

        #endregion

        #region Overridable events

        /// <summary>
        /// Fő szál indulása
        /// </summary>
        protected virtual void StartProcess() { }

        /// <summary>
        /// Fő szál működése
        /// </summary>
        protected virtual void MainProcess() { Thread.Sleep(1); }

        /// <summary>
        /// Fő szál befejezése
        /// </summary>
        protected virtual void EndProcess() { }

        #endregion

        /// <summary>
        /// Erőforrások felszabadítása
        /// </summary>
        /// <param name="disposing">Igaz, ha destruktorból nem hívtuk meg</param>
        protected virtual void Dispose(bool disposing)
        {
            // Disconnect comes first so the main loop stops before the layer and the lists are
            // released.
            Disconnect();
            if (_lowLevelLayer != null)
            {
                _lowLevelLayer.Dispose(disposing);
            }
            _server = null;
            if (ReceivedPacketList != null) ReceivedPacketList.Clear();
            _receivedPacketList = null;
            if (SendedPacketList != null) SendedPacketList.Clear();
            _sendedPacketList = null;
            if (MessagePacketList != null) MessagePacketList.Clear();
            _messagePacketList = null;
            if (Interpreters != null) Interpreters.Clear();
            _interpreters = null;
            _packetInterpreter = null;
            // Later logging calls such as LogException need this logger, so the device is not
            // usable after disposal.
            DeviceLogger = null;
        }

        /// <summary>
        /// Kivétel esemény eseménynaplóba íráshoz
        /// </summary>
        /// <param name="ex">Kivétel példány</param>
        /// <param name="function">Függvény megnevezése</param>
        /// <param name="message">Hibaüzenet</param>
        public virtual void LogException(Exception ex, string function, string message = "")
        {
            // The short message is logged at Error level and the full exception text at Debug
            // level.
            _deviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Error, message);
            _deviceLogger.AddLog(String.Format("{0}", DeviceID), LogLevel.Debug, String.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }

        /// <summary>
        /// Eseménynapló inicializálása
        /// </summary>
        private void initLogger()
        {
            // The device uses the server's logger rather than one of its own, so Server must
            // already be set.
            _deviceLogger = Server.ServerLogger;
        }

        /// <summary>
        /// Fő szál törzse
        /// </summary>
        private void threadBody()
        {
            // StartProcess runs once, MainProcess repeats while connected, and EndProcess runs
            // once after a disconnect. An exception in any of them skips EndProcess and ends the
            // thread.
            ILogger logger = DeviceLogger;
            try
            {

                try
                {

                    logger.AddLog(String.Format("{0}", DeviceID), LogLevel.Information,
                        String.Format("PROJECT DEVICE START PROCESS;"));

                    StartProcess();

                    logger.AddLog(String.Format("{0}", DeviceID), LogLevel.Information,
                        String.Format("PROJECT DEVICE MAIN PROCESS"));
                    while (IsConnected)
                    {
                        MainProcess();
                    }

                    logger.AddLog(String.Format("{0}", DeviceID), LogLevel.Information,
                        String.Format("PROJECT DEVICE END PROCESS"));
                    EndProcess();
                }
                catch (ThreadAbortException ex)
                {
                    // The runtime rethrows ThreadAbortException at the end of this catch, but the
                    // finally block below still runs.
                    logger.AddLog(String.Format("{0}", DeviceID), LogLevel.Error,
                        String.Format("THREAD ABORT EXCEPTION! {0}", ex.ToString()));
                }
                catch (Exception ex)
                {
                    logger.AddLog(String.Format("{0}", DeviceID), LogLevel.Error,
                       String.Format("PROJECT DEVICE EXCEPTION, HIBA: {0}; HELYE: {1};", ex.Message, ex.StackTrace));
                }
            }
            finally
            {
                logger.AddLog(String.Format("{0}", DeviceID), LogLevel.Information,
                    String.Format("PROJECT DEVICE THREAD BEFEJEZTE FUTASAT;"));
                // The thread always ends by disposing its own device, whether the loop stopped
                // through Disconnect or through an exception.
                Dispose();
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~LowLevelDevice()
        {
            Dispose(false);
        }
    }
}
