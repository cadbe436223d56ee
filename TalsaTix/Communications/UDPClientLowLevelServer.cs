/*
 * Creates one UDP device for a fixed remote endpoint, or a broadcast device when the address is
 * the broadcast address. It serves that device until it disconnects or Stop is called. Like the
 * TCP client server, it does not reconnect.
 */
namespace TalsaTix.Communications
{
    using System;
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;

    using TalsaTix.Log;    

        /// <summary>
    /// UDP kliens kapcsolatot kezelő osztály
    /// </summary>
    public class UDPClientLowLevelServer : LowLevelServer
    {
        private IPAddress _serverIPAddress;
        private int _serverPort;
        private ILowLevelDevice _device;

        /// <summary>
        /// Initializes a new instance of the <see cref="UDPClientLowLevelServer" /> class.
        /// </summary>
        /// <param name="server_ip_address">
        /// IpAddress.
        /// </param>
        /// <param name="server_port">
        /// Figyelő port.
        /// </param>
        /// <param name="name">
        /// szerver neve
        /// </param>
        /// <param name="logPath">
        /// SZerver log fájlja
        /// </param>
        public UDPClientLowLevelServer(ILowLevelDeviceImplementation deviceImplementation, IPAddress server_ip_address, int server_port, string name, string logPath, int filesize=10485760, int filecount=50)
            : base(name, logPath, filesize, filecount)
        {
            Name = string.Format("{0} : {1}", server_ip_address.ToString(), server_port);

            this.DeviceImplementation = deviceImplementation;
            _serverIPAddress = server_ip_address;
            _serverPort = server_port;
            PortName = server_port.ToString();
        }

        public IPAddress ServerIPAddress
        {
            get { return _serverIPAddress; }
        }

        /// <summary>
        /// Szerver szála
        /// </summary>
        protected override void ThreadProcess()
        {
            UdpClient client = new UdpClient();
            try
            {
                try
                {
                    bool isBroadcastServer=false;
                    if (_serverIPAddress.Equals(System.Net.IPAddress.Broadcast))
                    {
                        client = new UdpClient(_serverPort);
                        isBroadcastServer = true;
                    }
                    else
                        client.Connect(_serverIPAddress, _serverPort);

                    _device = DeviceImplementation.CreateDevice();
                    // In non-broadcast mode UDPLowLevelLayer.ReceiveData throws when the socket is
                    // not connected, or when it reports readable with no bytes available. That is
                    // how the connected device can end.
                    _device.Init(this, new UDPLowLevelLayer(client.Client, client, isBroadcastServer, _serverPort));
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszkoz csatlakozott. Azonosito: {0}", _device.LowLevelLayer.Name));

                    DeviceCollection.Add(_device);
                    OnItemConnected(new LowLevelDeviceEventArgs(_device));
                    _device.Start();
                }
                catch(Exception ex)
                {
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Error, string.Format("Eszkoz létrehozáse sikertelen! hiba: {0}", ex.ToString()));
                }

                // Exits after the single device has been removed, or at once when setup failed and
                // nothing was added.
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

                // Closes whichever client is current, which is the broadcast client if it replaced
                // the first one.
                client.Close();
            }
        }
    }
}
