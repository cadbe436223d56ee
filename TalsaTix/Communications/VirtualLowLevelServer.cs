/*
 * Serves one device on a VirtualLowLevelLayer, whose send and receive do nothing. While the server
 * runs, a new device replaces the previous one whenever it disconnects.
 */
namespace TalsaTix.Communications
{
    using System.Threading;
    using TalsaTix.Log;

    /// <summary>
    /// Teszt jellegű alkalmazások tesztelését végző osztály. Mindig csatlakozott állapotot ad vissza.
    /// </summary>
    public class VirtualLowLevelServer : LowLevelServer
    {
        private ILowLevelDevice _device;
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualLowLevelServer" /> class.
        /// </summary>
        /// <param name="name">
        /// A szerver neve.
        /// </param>
        /// <param name="logPath">
        /// Log mappa
        /// </param>
        public VirtualLowLevelServer(ILowLevelDeviceImplementation deviceImplementation, string name, string logPath, int filesize=10485760, int filecount=50) 
            : base(name, logPath, filesize, filecount)
        {
            this.DeviceImplementation = deviceImplementation;
            _device = null;
        }

        /// <summary>
        /// szerver szála
        /// </summary>
        protected override void ThreadProcess()
        {
            try
            {
                while (IsActive)
                {
                    // A new device is created on the pass after the previous one was removed,
                    // about 100 ms later.
                    if (_device == null)
                    {
                        _device = DeviceImplementation.CreateDevice();
                        DeviceCollection.Add(_device);
                        _device.Init(this, new VirtualLowLevelLayer());
                        OnItemConnected(new LowLevelDeviceEventArgs(_device));
                        _device.Start();
                    }
                    else if (!_device.IsConnected)
                    {
                        _device.Thread.Join();
                        OnItemDisconnected(new LowLevelDeviceEventArgs(_device));
                        DeviceCollection.Remove(_device);
                        _device = null;
                    }

                    Thread.Sleep(100);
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
