/*
 * Serves one device over a serial port. It keeps trying to open the port and wraps the port in a
 * device once it opens. After the device disconnects it builds a new port object with the same
 * settings and tries again, until Stop.
 */
namespace TalsaTix.Communications
{
    using System.Threading;
    using System.IO.Ports;

    using TalsaTix.Log;    

        /// <summary>
    /// Soros port figyelést végző osztály
    /// </summary>
    public class SerialLowLevelServer : LowLevelServer
    {
        /// <summary>
        /// Replaced by a new SerialPort each time a device disconnects, so the constructor argument
        /// is used only for the first connection.
        /// </summary>
        private SerialPort _serialPort;
        private ILowLevelDevice _device;
        private int _baudRate;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialLowLevelServer" /> class.
        /// </summary>
        /// <param name="serial_port">
        /// Soros port.
        /// </param>
        /// <param name="name">
        /// szerver neve
        /// </param>
        /// <param name="logPath">
        /// SZerver log fájlja
        /// </param>
        public SerialLowLevelServer(ILowLevelDeviceImplementation deviceImplementation, SerialPort serial_port, string name, string logPath, int filesize=10485760, int filecount=50) 
            : base(name, logPath, filesize, filecount)
        {
            _serialPort = serial_port;
            this.DeviceImplementation = deviceImplementation;
            PortName = serial_port.PortName;
            _baudRate = serial_port.BaudRate;
            _device = null;
        }

        public int BaudRate { get { return _baudRate; } }

        /// <summary>
        /// Szerver szála
        /// </summary>
        protected override void ThreadProcess()
        {
            try
            {
                while (IsActive)
                {
                    if (_device == null)
                    {
                        // When Open throws, the thread sleeps 250 ms and leaves this loop. The
                        // outer loop then sleeps 50 ms and retries, so a port that cannot be
                        // opened is retried about every 300 ms.
                        while (!_serialPort.IsOpen)
                        {
                            try
                            {
                                _serialPort.Open();
                            }
                            catch
                            {
                                Thread.Sleep(250);
                                break;
                            }
                            
                            if (_serialPort.IsOpen)
                            {
                                // The device is added to DeviceCollection before Init, which the
                                // socket servers do after Init. Once the port is open, IsOpen is
                                // true and the inner loop ends.
                                _device = DeviceImplementation.CreateDevice();
                                DeviceCollection.Add(_device);
                                _device.Init(this, new SerialLowLevelLayer(_serialPort));
                                OnItemConnected(new LowLevelDeviceEventArgs(_device));
                                _device.Start();
                            }
                        }
                        
                    }
                    else if (!_device.IsConnected)
                    {
                        // Waits for the device's own thread to finish before reporting the
                        // disconnect, so handlers see a device whose thread has ended.
                        _device.Thread.Join();
                        OnItemDisconnected(new LowLevelDeviceEventArgs(_device));
                        DeviceCollection.Remove(_device);
                        _device = null;
                        SerialPort previousPort = _serialPort;
                        // Only the port name, baud rate, parity, data bits, stop bits and
                        // handshake carry over to the new port. Other properties of the previous
                        // port are not copied.
                        _serialPort = new SerialPort(PortName, BaudRate, previousPort.Parity, previousPort.DataBits, previousPort.StopBits);
                        _serialPort.Handshake = previousPort.Handshake;
                    }

                    Thread.Sleep(50);
                }
            }
            finally
            {
                // On shutdown the device is disconnected, joined and removed, without raising
                // DeviceDisconnected.
                if (_device != null)
                {
                    _device.Disconnect();
                    _device.Thread.Join();
                    DeviceCollection.Remove(_device);
                    _device = null;
                }                
            }
        }
    }
}
