/*
 * Binds a UDP socket to a local port and wraps the whole socket in one device, so every datagram
 * reaching the port goes to that device whatever its sender. The thread only watches that device
 * until it disconnects or Stop is called.
 */
namespace TalsaTix.Communications
{
    using System;
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;

    using TalsaTix.Log;    

        /// <summary>
    /// UDP figyelést végző osztály
    /// </summary>
    public class UDPLowLevelServer : LowLevelServer
    {
        private IPAddress _ipAddress;
        private int _listenerPort;

        private ILowLevelDevice _device;

        /// <summary>
        /// Initializes a new instance of the <see cref="UDPLowLevelServer" /> class.
        /// </summary>
        /// <param name="ip_address">
        /// IpAddress.
        /// </param>
        /// <param name="listener_port">
        /// Figyelő port.
        /// </param>
        /// <param name="name">
        /// szerver neve
        /// </param>
        /// <param name="logPath">
        /// SZerver log fájlja
        /// </param>
        public UDPLowLevelServer(ILowLevelDeviceImplementation deviceImplementation, IPAddress ip_address, int listener_port, string name, string logPath, int filesize=10485760, int filecount=50) 
            : base(name, logPath, filesize, filecount)
        {
            Name = string.Format("{0} : {1}", ip_address.ToString(), listener_port);

            this.DeviceImplementation = deviceImplementation;
            _ipAddress = ip_address;
            _listenerPort = listener_port;
            PortName = listener_port.ToString();
        }

        /// <summary>
        /// Szerver szála
        /// </summary>
        protected override void ThreadProcess()
        {            
            // Created outside the try. If the port cannot be bound, the exception goes to
            // ThreadBody and DeviceCollection stays untouched.
            UdpClient listener = new UdpClient(_listenerPort);
            try
            {
                try
                {
                    _device = DeviceImplementation.CreateDevice();
                    _device.Init(this, new UDPServerLowLevelLayer(listener));
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszkoz csatlakozott. Azonosito: {0}", _device.LowLevelLayer.Name));

                    DeviceCollection.Add(_device);
                    OnItemConnected(new LowLevelDeviceEventArgs(_device));
                    _device.Start();
                }
                catch (Exception ex)
                {
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Error, string.Format("Eszkoz létrehozáse sikertelen! hiba: {0}", ex.ToString()));
                }

                // With a single device, the loop ends as soon as that device disconnects. No new
                // device is created for later datagrams.
                while (IsActive && DeviceCollection.Count > 0)
                {
                    if (!_device.IsConnected)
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
                // There is no increment because Remove shrinks the list.
                for (int i = 0; i < DeviceCollection.Count; )
                {
                    _device = DeviceCollection[i];
                    _device.Disconnect();
                    _device.Thread.Join();
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszköz lecsatlakoztatása, mert a szerver szála leállt!. Azonosito: {0}", _device.LowLevelLayer.Name));
                    DeviceCollection.Remove(_device);
                }

                // The listening socket is closed after the device thread has been joined.
                listener.Close();
            }
        }
    }
}
