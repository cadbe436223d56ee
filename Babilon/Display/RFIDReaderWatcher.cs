/*
 * Polls a serial card reader on a background thread and reports each card number it reads as a
 * uint through KartyaErkezettEvent. The constructor captures the caller's SynchronizationContext
 * and, through _init, starts the polling thread only when a port name and a non-zero baud rate are
 * configured. Each cycle writes two fixed commands, collects reply bytes for up to 500 ms, checks
 * a frame against an XOR checksum and posts the four card bytes to the captured context.
 * IsRunning, guarded by a lock, is shared by the thread and Stop, which clears it and waits for
 * the thread to end.
 */
using TalsaTix.Log;
using System;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using TalsaTix.Communications;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;
using TalsaTix;
using System.Linq;

namespace Babilon.Display
{
    public class RFIDReaderWatcher
    {
        #region Private változók
        private const string NAME = "RFIDReaderWatcher";

        private ILogger _logger;
        private Thread _Thread;
        private SynchronizationContext _context;

        /// <summary>
        /// The receive buffer persists across cycles, so a reply split over two cycles can still be
        /// parsed. It is cleared after each accepted frame or once it grows past 5000 bytes.
        /// </summary>
        SerialPort _serialPort;
        Collection<Byte> _collection;
        byte[] _response;

        string _portnev;
        int _baudRate;

        Byte[] _message1;
        Byte[] _message2;

        /// <summary>
        /// Deadline of the current read window.
        /// </summary>
        DateTime _dt;

        object _isRunningLock;
        bool _isRunning;
        #endregion

        #region Event
        public event KartyaErkezettEventHandler KartyaErkezettEvent;
        #endregion

        #region Konstruktor, Property-k

        /// <summary>
        /// Build the object on the thread that should receive KartyaErkezettEvent, because events
        /// are posted to the context that is current here. The polling thread starts before the
        /// constructor returns.
        /// </summary>
        public RFIDReaderWatcher(ILogger logger)
        {
            _logger = logger;
            _context = SynchronizationContext.Current;
            _isRunningLock = new object();

            _init();
        }

        public bool IsRunning
        {
            get { lock (_isRunningLock) { return _isRunning; } }
            private set { lock (_isRunningLock) { _isRunning = value; } }
        }

        #endregion

        #region Public fuggvenyek

        /// <summary>
        /// Join blocks until the loop notices the cleared flag, which can take a whole cycle: about
        /// 500 ms of reading plus 50 ms, or about 1050 ms while the port keeps failing to open.
        /// When no thread was started, Stop returns at once.
        /// </summary>
        public void Stop()
        {
            IsRunning = false;
            if (_Thread != null) _Thread.Join();
        }

        #endregion

        #region Naplózások

        public void _logException(Exception ex, string function = "", string message = "")
        {
            _logger.AddLog(NAME, LogLevel.Error, message);
            if (ex != null) _logger.AddLog(NAME, LogLevel.ErrorForDeveloper, string.Format("{0} >> HIBA: {1}", function, ex.ToString()));
        }

        public void _logInformation(string message)
        {
            _logger.AddLog(NAME, LogLevel.Information, message);
        }

        public void _logDebug(string message)
        {
            _logger.AddLog(NAME, LogLevel.Debug, message);
        }

        public void _logError(string message)
        {
            _logger.AddLog(NAME, LogLevel.Error, message);
        }

        #endregion

        #region Szál fuggvenyek
        private void _init()
        {
            try
            {
                _response = new byte[10];
                _message1 = new Byte[] { (byte)0xAA, (byte)0xBB, (byte)0x06, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x02, (byte)0x26, (byte)0x25 };
                _message2 = new Byte[] { (byte)0xAA, (byte)0xBB, (byte)0x06, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x02, (byte)0x02, (byte)0x04, (byte)0x04 };
                _dt = DateTime.Now;
                _collection = new Collection<byte>();
                _portnev = ConfigSettings.KartyaOlvasoSorosPortNev;
                _baudRate = ConfigSettings.KartyaOlvasoSorosPortBitsebesseg;

                // Missing settings leave _serialPort and _Thread null, so IsRunning stays false
                // and Stop has nothing to wait for.
                if (string.IsNullOrEmpty(_portnev) || _baudRate == 0)
                {
                    _logInformation("Nincs beállítva kártya olvasó soros port és sebesség!");
                    return;
                }
                else
                {
                    _serialPort = new SerialPort(_portnev, _baudRate, Parity.None, 8, StopBits.One);

                    IsRunning = true;
                    _Thread = new Thread(new ThreadStart(_threadProcess));
                    // As a background thread, it does not keep the process alive when the
                    // application exits.
                    _Thread.IsBackground = true;
                    _Thread.Name = "KartyaOlvasoThread";
                    _Thread.Start();
                }
            }
            catch (Exception ex)
            {
                _logException(ex, "_init", "Hiba az inicializalas soran!");
            }
        }

        private void _threadProcess()
        {
            byte[] response = new byte[4];
            _logInformation("START");
            while (IsRunning)
            {
                try
                {
                    // A failed Open waits one second before the next attempt. A successful Open
                    // only logs, and writing starts on the next pass.
                    if (_serialPort.IsOpen == false)
                    {
                        try
                        {
                            _serialPort.Open();
                            _logInformation(string.Format("Kartyaolvasó Soros Port megnyitva. Név: {0}, Sebesség: {1}", _portnev, _baudRate));
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        // The read window starts before both commands are written, so the 50 ms
                        // pause between them counts against the 500 ms.
                        _dt = DateTime.Now.AddMilliseconds(500);
                        _serialPort.Write(_message1, 0, _message1.Length);
                        Thread.Sleep(50);
                        _serialPort.Write(_message2, 0, _message2.Length);
                        while (DateTime.Now < _dt)
                        {
                            int receivedBytesCount = _serialPort.BytesToRead;
                            // Only the bytes already reported by BytesToRead are read, so ReadByte
                            // does not wait for more data.
                            for (int i = 0; i < receivedBytesCount; i++) _collection.Add((byte)_serialPort.ReadByte());

                            // Parsing waits for at least 14 bytes and then examines one leading
                            // byte per pass. A leading byte other than 0xAA is dropped, and only
                            // the run 0xAA, 0xBB, 10 removes all three bytes and moves on to the
                            // payload. With exactly 14 bytes buffered, 11 remain afterwards.
                            if (_collection.Count >= 14)
                            {
                                byte b = _collection[0]; _collection.RemoveAt(0);
                                if (b == 0xAA)
                                {
                                    byte b1 = _collection[0];
                                    if (b1 == 0xBB)
                                    {
                                        _collection.RemoveAt(0);
                                        b1 = _collection[0];//12-es üzenet válasza
                                        if (b1 == 10)
                                        {
                                            _collection.RemoveAt(0);

                                            // With 11 bytes left, index 10 must equal the XOR of
                                            // indexes 0 to 9, and indexes 6 to 9 become the card
                                            // number. BitConverter uses the machine's byte order,
                                            // so on little-endian Windows index 6 is the lowest
                                            // byte.
                                            if (_collection.Count == 11)
                                            {
                                                if (CheckSum(_collection.ToArray(), _collection.Count - 1) == _collection[10])
                                                {
                                                    Buffer.BlockCopy(_collection.ToArray(), 6, response, 0, 4);
                                                    // A card is reported only when its four bytes do not
                                                    // XOR to zero; for example, 01 02 03 00 gives 0 and
                                                    // is dropped. Clearing the buffer and breaking out
                                                    // ends the read window early.
                                                    if (CheckSum(response, 4) != 0) RaiseKartyaErkezettEvent(this, BitConverter.ToUInt32(response, 0));
                                                    _collection.Clear();
                                                    break;
                                                }
                                            }
                                            else //17 (1)-es üzenet válasza (esetleg ha összeakad a csomag)
                                            {
                                                // A longer remainder must end with the XOR of every
                                                // byte before it. After that check, each 0x00 that
                                                // follows an 0xAA from index 6 onward is removed,
                                                // and then the card bytes are taken.
                                                if (CheckSum(_collection.ToArray(), _collection.Count - 1) == _collection[_collection.Count - 1])
                                                {
                                                    List<int> poz = new List<int>();
                                                    for (int i = 6; i < _collection.Count; i++)
                                                    {
                                                        if (_collection[i] == 0xAA)
                                                        {
                                                            if (i < _collection.Count - 1)
                                                            {
                                                                if (_collection[i + 1] == 0)//betoltöttek csomagjai
                                                                    poz.Add(i + 1);
                                                            }
                                                        }
                                                    }

                                                    // Removing from the highest position downward keeps
                                                    // the earlier recorded positions valid.
                                                    for (int i = poz.Count - 1; i >= 0; i--)
                                                    {
                                                        _collection.RemoveAt(poz[i]);
                                                    }

                                                    Buffer.BlockCopy(_collection.ToArray(), 6, response, 0, 4);
                                                    if (CheckSum(response, 4) != 0) RaiseKartyaErkezettEvent(this, BitConverter.ToUInt32(response, 0));
                                                    _collection.Clear();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            Thread.Sleep(1);
                        }
                    }

                    // Otherwise unparsed bytes carry over to the next cycle, and this cap limits
                    // memory use when no valid frame arrives.
                    if (_collection.Count > 5000) _collection.Clear();
                }
                catch (Exception ex)
                {
                    _logException(ex, "_threadProcess", "Hiba a kártyaolvasó szálban!");
                }
                Thread.Sleep(50);
            }
            _logInformation("END");
        }

        /// <summary>
        /// XOR of the first border bytes; for example, 0x12 and 0x34 give 0x26, and a border of 0
        /// gives 0.
        /// </summary>
        private byte CheckSum(byte[] array, int border)
        {
            byte xor = 0x00;
            for (int i = 0; i < border; i++)
            {
                xor ^= array[i];
            }
            return xor;
        }
        #endregion

        #region RaiseEvent
        /// <summary>
        /// Post is asynchronous, so the reader thread does not wait for handlers. The card number
        /// travels boxed in the state object, and the subscriber check runs on the context's thread
        /// when the callback executes.
        /// </summary>
        private void RaiseKartyaErkezettEvent(object sender, uint b)
        {
            SendOrPostCallback d = (o) =>
            {
                uint u = (uint)o;
                if (KartyaErkezettEvent != null) KartyaErkezettEvent(sender, u);
            };
            _context.Post(d, b);
        }
        #endregion

        #region Eventek
        public delegate void KartyaErkezettEventHandler(object sender, uint e);
        #endregion

    }
}
