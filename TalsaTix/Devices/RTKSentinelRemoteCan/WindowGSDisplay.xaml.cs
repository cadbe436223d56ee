/*
 * Shows a remote graphic display in a WPF window and forwards operator input back to it. When the
 * window loads, it reads the device's parameters on a background thread and opens a socket client
 * to the server IP from the configuration, using the port from the PC parameters. Packets the
 * client receives go into a GSDisplay, whose bitmap is copied into the image control on the UI
 * thread; button clicks and key presses become key strings that GSDisplay turns into packets sent
 * to the first connected device. A one-second timer restarts the client when it is inactive and
 * sends the "!" key every 30 seconds. All UI updates from other threads go through the
 * SynchronizationContext captured in the constructor, so the window must be created on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GSDisplay_Simulator;
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Log;
using TalsaTix.WPF.Controls;
using System.ComponentModel;
using Babilon.Display;
using Babilon.Display.Properties;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    /// <summary>
    /// Interaction logic for WindowGSDisplay.xaml
    /// </summary>
    public partial class WindowGSDisplay : TalsaTix.WPF.Controls.MyWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Signature of _lekerdezes, so it can run through BeginInvoke; the delegate instance is
        /// passed as AsyncState so the callback can call EndInvoke on it.
        /// </summary>
        public delegate void AsyncLekerdezesDelegate();

        #region Constructor, Destructor

        private const int DISPLAY_WIDTH = 200;
        private const int DISPLAY_HEIGHT = 313;

        private const string WINDOW_NAME = "GS Display";
        /// <summary>
        /// Captured on the constructing thread and used by _refresh, LekerdezesCallbackMethod and
        /// _lekerdezes; Send is synchronous, so the calling thread blocks until the UI thread has
        /// run the callback.
        /// </summary>
        SynchronizationContext _context;

        DeviceInformation _deviceInformation;
        DM _dm;
        GSDisplay _gsDisplay;
        ILowLevelServer _clientServer;
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that started
        /// it, which is the UI thread here because it is started in the Loaded handler.
        /// </summary>
        System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first timer tick always sends the "!" key; after
        /// that it is pushed 30 seconds ahead each time.
        /// </summary>
        DateTime _dtTimeout;
        bool _isChanged;

        BeallitasokRepository _repoBeallitasok;
        BeallitasokPCRepository _repoBeallitasokPC;

        public WindowGSDisplay(DeviceInformation di)
        {
            InitializeComponent();

            // If this ran off the UI thread, Current could be null and every later _context.Send
            // would fail.
            _context = SynchronizationContext.Current;
            _deviceInformation = di;
            _dm = DataSources.Instance.DataManager;

            this.Title = string.Format("GS Display - Eszköz: {0}", di.DBDevice.Nev);

            // 1000 ms interval; the handler is attached now, but the timer only starts once the
            // client has been created in the Loaded handler.
            _timer = new System.Windows.Forms.Timer() { Interval = 1000 };
            _timer.Tick += new EventHandler(_timer_Tick);

            // GSDisplay receives eleven bitmaps in this order: eight copies of the base image,
            // then the refresh, arrow and return images; if loading a resource throws, the empty
            // catch leaves only the images added before the failure.
            List<Bitmap> l = new List<Bitmap>();
            try
            {
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplay);
                l.Add(Babilon.Display.Properties.Resources.GSDisplayRefresh);
                l.Add(Babilon.Display.Properties.Resources.GSDisplayArrow);
                l.Add(Babilon.Display.Properties.Resources.GSDisplayReturn);
            }
            catch
            {
                
            }
            _gsDisplay = new GSDisplay(null, l);

            // Both handlers unsubscribe themselves, so each runs at most once per window.
            this.Loaded += WindowGSDisplay_Loaded;
            this.Closed += WindowGSDisplay_Closed;

            _repoBeallitasok = new BeallitasokRepository(DataSources.Instance.CreateRepositoryInfo());
            _repoBeallitasokPC = new BeallitasokPCRepository(DataSources.Instance.CreateRepositoryInfo());
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null until _lekerdezes has finished and assigned it on the UI thread; the PC parameters
        /// supply the display port used in the Loaded handler.
        /// </summary>
        public TalsaTix.Devices.IParameters OriginalParameters { get; private set; }
        public TalsaTix.Devices.ParametersPC OriginalParametersPC { get; private set; }

        string _deviceName;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so bindings are not
        /// refreshed for repeated assignments.
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set 
            {
                if (_deviceName != value)
                {
                    _deviceName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Events - GS Display

        /// <summary>
        /// Raised by the communication client; when PutData returns true, the redraw is marshalled
        /// to the UI thread, otherwise the packet only updates GSDisplay's state. Exceptions are
        /// logged here so they do not propagate back into the client.
        /// </summary>
        void _clientServer_PacketReceived(object sender, TalsaTix.Communications.LowLevelDevicePacketEventArgs e)
        {
            try
            {
                if (_gsDisplay.PutData(e.Packet))
                {
                    _refresh();
                }
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogException(ex, "_clientServer_PacketReceived", "Hiba az GS Display packet received eseményben!");
            }
        }

        /// <summary>
        /// A new connection triggers the same "!" key as the Run button and the periodic timer.
        /// </summary>
        void _clientServer_DeviceConnected(object sender, TalsaTix.Communications.LowLevelDeviceEventArgs e)
        {
            try
            {
                Babilon.Display.Program.LogInformation(string.Format("Kliens becsatlakozott: {0}", e.Device.LowLevelLayer.Name));
                _sendKey("!");
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogException(ex, "_clientServer_PacketReceived", "Hiba az GS Display packet received eseményben!");
            }
        }

        /// <summary>
        /// On disconnect the "!" key is also sent; if no device remains in the collection, _send
        /// drops the packets without error.
        /// </summary>
        void _clientServer_DeviceDisconnected(object sender, TalsaTix.Communications.LowLevelDeviceEventArgs e)
        {
            try
            {
                Babilon.Display.Program.LogInformation(string.Format("Kliens lecsatlakozott: {0}", e.Device.LowLevelLayer.Name));
                _sendKey("!");
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogException(ex, "_clientServer_PacketReceived", "Hiba az GS Display packet received eseményben!");
            }
        }

        /// <summary>
        /// Only logs; the next timer tick calls Start again because IsActive is then false.
        /// </summary>
        void _clientServer_ServerStopped(object sender)
        {
            try
            {
                Babilon.Display.Program.LogInformation(string.Format("Szerver leállt", new object[] { }));
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogException(ex, "_clientServer_PacketReceived", "Hiba az GS Display packet received eseményben!");
            }
        }
        #endregion

        /// <summary>
        /// The image control may only be touched on the UI thread, so the bitmap conversion and
        /// assignment are posted with Send, which also blocks the packet thread until the new frame
        /// is set.
        /// </summary>
        private void _refresh()
        {
            SendOrPostCallback postDataCallBack = delegate(object o)
            {
                try
                {
                    image.Source = TalsaTix.Classes.ImageProcessing.ConvertBitmapToBitmapImage(_gsDisplay.Bmp, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                catch (Exception ex)
                {
                    Babilon.Display.Program.LogException(ex, "_refresh", "Hiba a kép frissítésekor!");
                }
            };
            _context.Send(postDataCallBack, null);
        }

        /// <summary>
        /// Runs on the UI thread each second. Start is called only here, whenever IsActive is
        /// false, so the first tick after loading starts the client and later ticks reconnect it
        /// after a stop.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!_clientServer.IsActive)
                    _clientServer.Start();

                // Example: on the first tick _dtTimeout is MinValue, so "!" is sent and the
                // deadline moves to now + 30 s; the next 29 or so ticks skip this block.
                if (_dtTimeout < DateTime.Now)
                {
                    bRun_Click(null, null);
                    _dtTimeout = DateTime.Now.AddSeconds(30);
                }
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogException(ex, "_timer_Tick", "Hiba az GS Display timerében!");
            }
        }

        private void WindowGSDisplay_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detached first so the connection setup cannot run twice.
                this.Loaded -= WindowGSDisplay_Loaded;

                // Starts the parameter query on a worker thread and shows a progress bar; the port
                // is then read from OriginalParametersPC below.
                this.LekerdezesAsync();

                string ip = Babilon.Display.ConfigSettings.ServerIPAddress;
                // IPAddress.Parse throws on malformed text; the catch below then shows an error
                // and closes the window.
                System.Net.IPAddress addr = System.Net.IPAddress.Parse(ip);
                int portNum = 0;
                // If the value does not parse, TryParse leaves portNum at 0.
                int.TryParse(this.OriginalParametersPC[ParameterNamePC.DISPLAY_PORT.ToString()].Value, out portNum);
          
                Babilon.Display.Program.LogInformation(string.Format("GSDisplay >> Szerver kapcsolat létrehozása! IP: {0}, Port: {1}", ip, portNum));
                // The client is only constructed here, not started; the timer's first tick starts
                // it.
                _clientServer = new SocketClientLowLevelServer(new DeviceImplementation(new SL2DAXEInterpreterImplementation()), addr, portNum, "GSDisplay", Babilon.Display.Program.LogFolderPath, 10485760, 50);
                _clientServer.ServerLogger.IsEnabled = false;
                Babilon.Display.Program.LogInformation(string.Format("GSDisplay >> Szerver kapcsolat létrejött! Port: {0}", portNum));
                _clientServer.PacketReceived += new TalsaTix.Communications.LowLevelDevicePacketEventHandler(_clientServer_PacketReceived);
                _clientServer.DeviceConnected += new TalsaTix.Communications.LowLevelDeviceEventHandler(_clientServer_DeviceConnected);
                _clientServer.DeviceDisconnected += new TalsaTix.Communications.LowLevelDeviceEventHandler(_clientServer_DeviceDisconnected);
                _clientServer.ServerStopped += new TalsaTix.Communications.LowLevelServerStoppedEventHandler(_clientServer_ServerStopped);
                // Started after all four handlers are attached, so no event from the client is
                // missed once it is started.
                _timer.Start();
            }
            catch (Exception ex)
            {
                Babilon.Display.Program.LogExceptionAndMessageBox(ex, "WindowGSDisplay_Loaded", "Hiba a GS Display ablak megnyitásakor!", null);
                // Closing raises Closed, whose handler checks _clientServer for null because setup
                // may have failed before it was assigned.
                this.Close();
            }
        }

        /// <summary>
        /// The timer is stopped first so a tick cannot restart the client while it is being shut
        /// down. Removing freshly created delegates works because delegate equality compares target
        /// and method.
        /// </summary>
        private void WindowGSDisplay_Closed(object sender, EventArgs e)
        {
            _timer.Stop();
            if (_clientServer != null)
            {
                _clientServer.PacketReceived -= new TalsaTix.Communications.LowLevelDevicePacketEventHandler(_clientServer_PacketReceived);
                _clientServer.DeviceConnected -= new TalsaTix.Communications.LowLevelDeviceEventHandler(_clientServer_DeviceConnected);
                _clientServer.DeviceDisconnected -= new TalsaTix.Communications.LowLevelDeviceEventHandler(_clientServer_DeviceDisconnected);
                _clientServer.ServerStopped -= new TalsaTix.Communications.LowLevelServerStoppedEventHandler(_clientServer_ServerStopped);
                _clientServer.Stop();
            }

            this.Closed -= WindowGSDisplay_Closed;
        }

        /// <summary>
        /// Each packet goes to the first device in the collection through that device's first
        /// interpreter. The count is checked per packet, so if the device disconnects partway
        /// through, the remaining packets are skipped silently.
        /// </summary>
        private void _send(List<byte[]> l)
        {
            try
            {
                if (_clientServer != null)
                {
                    foreach (byte[] data in l)
                    {
                        if (_clientServer.DeviceCollection.Count > 0)
                        {
                            TalsaTix.Communications.LowLevelDeviceBase device = _clientServer.DeviceCollection[0] as LowLevelDeviceBase;
                            TalsaTix.Communications.IInterpreter interpreter = device.Interpreters[0];
                            device.Send(interpreter, data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "_send", "Hiba a byte[] küldésekor!");
            }
        }

        /// <summary>
        /// GSDisplay.SendKey turns the key string into a list of packets; a null list means there
        /// is nothing to send. Failures are logged, not rethrown, because this is called from UI
        /// and client event handlers.
        /// </summary>
        private void _sendKey(string key)
        {
            try
            {
                Program.LogDebug(string.Format("Gomb küldése: {0}", key));
                List<byte[]> l = _gsDisplay.SendKey(key);
                if (l != null)
                    _send(l);
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "SendKey", "Hiba a gomb megnyomásakor");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            // The button's content text is the key string, for example a digit button sends its
            // digit.
            _sendKey(b.Content.ToString());
        }

        /// <summary>
        /// The dedicated buttons send fixed keys: C sends "X", Page "P", Setup "S", Info "I" and
        /// Run "!".
        /// </summary>
        private void bC_Click(object sender, EventArgs e)
        {
            _sendKey("X");
        }

        private void bPage_Click(object sender, EventArgs e)
        {
            _sendKey("P");
        }

        private void bSetup_Click(object sender, EventArgs e)
        {
            _sendKey("S");
        }

        private void bInfo_Click(object sender, EventArgs e)
        {
            _sendKey("I");
        }

        private void bRun_Click(object sender, EventArgs e)
        {
            _sendKey("!");
        }

        /// <summary>
        /// A fixed sequence of hex packet strings, some written with spaces between bytes and some
        /// without, each handed to _testDraw.
        /// </summary>
        private void _test()
        {
            _testDraw("E0FF5B1B");
            _testDraw("E0FF5C12010026");
            _testDraw("E0FF5D1500C80002");
            _testDraw("E0FF5E120000FC");
            _testDraw("E0FF5F1500C80001");
            _testDraw("E0FF60120000D2");
            _testDraw("E0 FF 61 15 00 C8 00 01");
            _testDraw("E0 FF 62 12 00 00 A8");
            _testDraw("E0 FF 63 15 00 C8 00 01");
            _testDraw("E0 FF 64 12 00 00 7E");
            _testDraw("E0 FF 65 15 00 C8 00 01");
            _testDraw("E0 FF 66 12 00 00 54");
            _testDraw("E0 FF 67 15 00 C8 00 01");
            _testDraw("E0 FF 68 12 00 00 2A");
            _testDraw("E0 FF 69 15 00 C8 00 01");
            _testDraw("E0 FF 6A 12 01 00 29");
            _testDraw("E0 FF 6B 11 10 01");
            _testDraw("E0 FF 6C 14 20 53 45 54 55 50 20");
            _testDraw("E0 FF 6D 12 01 00 39");
            _testDraw("E0 FF 6E 15 00 3A 00 04");
            _testDraw("E0 FF 6F 11 10 00");
            _testDraw("E0 FF 70 12 01 67 29");
            _testDraw("E0 FF 71 14 4A 44 20 47 50 53 00");
            _testDraw("E0 FF 72 11 0E 00");
            _testDraw("E0 FF 73 12 01 00 14");
            _testDraw("E0 FF 74 14 4C 69 63 65 6E 63 20");
            _testDraw("E0 FF 75 14 2F 20 41 6B 74 69 76");
            _testDraw("E0 FF 76 14 E1 6C E1 73 00");
            _testDraw("E0 FF 77 12 00 00 FF");
            _testDraw("E0 FF 78 14 4D 65 67 6D 61 72 61");
            _testDraw("E0 FF 79 14 64 74 20 6C 69 63 65");
            _testDraw("E0 FF 7A 14 6E 63 20 28 6E 61 70");
            _testDraw("E0 FF 7B 14 29 00");
            _testDraw("E0 FF 7C 11 10 00");
            _testDraw("E0 FF 7D 12 00 B2 FE");
            _testDraw("E0 FF 7E 4D 00 09 00");
            _testDraw("E0 FF 7F 11 0E 00");
            _testDraw("E0 FF 80 12 00 95 FF");
            _testDraw("E0 FF 81 14 0E 0E 30 00");
            _testDraw("E0 FF 82 11 10 00");
            _testDraw("E0 FF 83 12 00 00 E8");
            _testDraw("E0 FF 84 14 51 75 69 63 6B 53 74");
            _testDraw("E0 FF 85 14 61 72 74 20 E9 73 00");
            _testDraw("E0 FF 86 12 00 00 D5");
            _testDraw("E0 FF 87 14 C1 72 6E 79 E9 6B 6F");
            _testDraw("E0 FF 88 14 6C E1 73 20 6F 70 74");
            _testDraw("E0 FF 89 14 69 6D E1 6C E1 73 61");
            _testDraw("E0 FF 8A 12 00 B2 D4");
            _testDraw("E0 FF 8B 4D 00 09 00");
            _testDraw("E0 FF 8C 12 00 00 B4");
            _testDraw("E0 FF 8D 14 54 43 4D 20 62 65 E1");
            _testDraw("E0 FF 8E 14 6C 6C ED 74 E1 73 00");
            _testDraw("E0 FF 8F 12 00 B2 AA");
            _testDraw("E0 FF 90 4D 00 09 00");
            _testDraw("E0 FF 91 12 00 00 8A");
            _testDraw("E0 FF 92 14 44 69 66 66 2E 20 6B");
            _testDraw("E0 FF 93 14 6F 72 72 65 6B 63 69");
            _testDraw("E0 FF 94 14 F3 20 62 65 E1 6C 6C");
            _testDraw("E0 FF 95 14 ED 74 E1 73 00");
            _testDraw("E0 FF 96 12 00 B2 80");
            _testDraw("E0 FF 97 4D 00 09 00");
            _testDraw("E0 FF 98 12 00 00 60");
            _testDraw("E0 FF 99 14 53 6F 72 6F 73 20 52");
            _testDraw("E0 FF 9A 14 53 32 33 32 20 6B 69");
            _testDraw("E0 FF 9B 14 6D 65 6E 65 74 00");
            _testDraw("E0 FF 9C 12 00 B2 56");
            _testDraw("E0 FF 9D 4D 00 09 00");
            _testDraw("E0 FF 9E 11 0C 00");
            _testDraw("E0 FF 9F 12 00 00 44");
            _testDraw("E0 FF A0 14 4D FC 6B F6 64 E9 73");
            _testDraw("E0 FF A1 14 69 20 69 64 F6 20 6C");
            _testDraw("E0 FF A2 14 65 E1 6C 6C E1 73 20");
            _testDraw("E0 FF A3 14 75 74 E1 6E 00");
            _testDraw("E0 FF A4 11 10 00");
            _testDraw("E0 FF A5 12 00 B2 2C");
            _testDraw("E0 FF A6 4D 00 08 00");
            _testDraw("E0 FF A7 12 00 A6 2D");
            _testDraw("E0 FF A8 14 33 00E0 FF A8 14 33 00");
            _testDraw("E0 FF A9 10 00 FF");
        }

        private void _testDraw(string t)
        {
            byte[] b = TalsaTix.Communications.Packets.GetByteArrayFromHexText(t);
        }

        /// <summary>
        /// Maps the keyboard to the same key strings the buttons send. e.Handled is not set, so the
        /// key keeps routing to other handlers.
        /// </summary>
        private void grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Top-row and numeric-keypad digits send the same digit string.
                case Key.D0:
                case Key.NumPad0:
                    _sendKey("0");
                    break;
                case Key.D1:
                case Key.NumPad1:
                    _sendKey("1");
                    break;
                case Key.D2:
                case Key.NumPad2:
                    _sendKey("2");
                    break;
                case Key.D3:
                case Key.NumPad3:
                    _sendKey("3");
                    break;
                case Key.D4:
                case Key.NumPad4:
                    _sendKey("4");
                    break;
                case Key.D5:
                case Key.NumPad5:
                    _sendKey("5");
                    break;
                case Key.D6:
                case Key.NumPad6:
                    _sendKey("6");
                    break;
                case Key.D7:
                case Key.NumPad7:
                    _sendKey("7");
                    break;
                case Key.D8:
                case Key.NumPad8:
                    _sendKey("8");
                    break;
                case Key.D9:
                case Key.NumPad9:
                    _sendKey("9");
                    break;
                case Key.A:
                case Key.B:
                case Key.C:
                case Key.D:
                case Key.E:
                case Key.F:
                case Key.G:
                case Key.I:
                case Key.P:
                case Key.S:
                case Key.OemPeriod:
                    // Sends the enum name: Key.P gives "P", as the Page button does, and
                    // Key.OemPeriod gives "OemPeriod".
                    _sendKey(e.Key.ToString());
                    break;
                case Key.H:
                    break;
                case Key.J:
                    break;
                case Key.K:
                    break;
                case Key.L:
                    break;
                case Key.M:
                    break;
                case Key.N:
                    break;
                case Key.O:
                    break;
                case Key.Q:
                    break;
                case Key.R:
                    // R acts as the Run button and sends "!".
                    bRun_Click(null, null);
                    break;
                case Key.T:
                    break;
                case Key.U:
                    break;
                case Key.V:
                    break;
                case Key.W:
                    break;
                case Key.X:
                    break;
                case Key.Y:
                    break;
                case Key.Z:
                    break;
                case Key.Back:
                    // Backspace acts as the C button and sends "X".
                    bC_Click(null, null);
                    break;
                case Key.LWin:
                    break;
                case Key.RWin:
                    break;
                case Key.Apps:
                    break;
                case Key.Sleep:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// BeginInvoke runs _lekerdezes on a thread-pool thread, so the progress bar appears while
        /// the query is already running; it is closed in LekerdezesCallbackMethod.
        /// </summary>
        private void LekerdezesAsync()
        {
            AsyncLekerdezesDelegate AsyncLekerdezesDelegateInstance = new AsyncLekerdezesDelegate(_lekerdezes);
            AsyncLekerdezesDelegateInstance.BeginInvoke(new AsyncCallback(LekerdezesCallbackMethod), AsyncLekerdezesDelegateInstance);
            Program.ShowProgressBar(string.Format("{0} lekérdezése...", WINDOW_NAME), 100, false, "Kérem várjon");
        }

        /// <summary>
        /// Called on the worker thread when _lekerdezes ends, whether it returns or throws; the
        /// delegate instance is recovered from AsyncState.
        /// </summary>
        void LekerdezesCallbackMethod(IAsyncResult ar)
        {
            // EndInvoke is called on the UI thread, so an exception from the query is logged and
            // reported there. The progress bar closes whether or not the query fails.
            SendOrPostCallback callBack = delegate(object o)
            {
                try
                {
                    IAsyncResult result = (IAsyncResult)o;
                    AsyncLekerdezesDelegate d = (AsyncLekerdezesDelegate)result.AsyncState;
                    d.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    Babilon.Display.Program.LogExceptionAndMessageBox(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
                finally
                {
                    Babilon.Display.Program.CloseProgressBar();
                }
            };
            // Send blocks the worker thread until the UI thread has run EndInvoke and closed the
            // progress bar.
            _context.Send(callBack, ar);
        }

        /// <summary>
        /// Both repository queries run on the worker thread, and only the property assignment is
        /// marshalled. If a query throws, nothing is assigned and the exception reaches the UI
        /// through EndInvoke in LekerdezesCallbackMethod.
        /// </summary>
        void _lekerdezes()
        {
            IParameters parameters = _repoBeallitasok.BeallitasokLekerdezes(this._deviceInformation.DBDevice);
            ParametersPC parametersPC = _repoBeallitasokPC.BeallitasokPCLekerdezes(this._deviceInformation.DBDevice);
            SendOrPostCallback callBack = delegate(object o)
            {
                try
                {
                    // Assigned on the UI thread, so code reading these properties on the UI thread
                    // never sees a half-finished update.
                    this.OriginalParameters = parameters;
                    this.OriginalParametersPC = parametersPC;
                }
                catch (Exception ex)
                {
                    Babilon.Display.Program.LogException(ex, "LekerdezesCallbackMethod", string.Format("Hiba a {0} lekérdezésekor!", WINDOW_NAME));
                }
            };
            _context.Send(callBack, null);
        }
    }
}
