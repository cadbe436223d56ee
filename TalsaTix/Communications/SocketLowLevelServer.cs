/*
 * Listens for TCP connections and makes one device for each accepted client. One thread polls for
 * new clients and sweeps out disconnected devices. On Stop it disconnects and joins all remaining
 * devices before stopping the listener.
 */
namespace TalsaTix.Communications
{
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;

    using TalsaTix.Log;    

        /// <summary>
    /// TCP/IP figyelést végző osztály
    /// </summary>
    public class SocketLowLevelServer : LowLevelServer
    {
        private IPAddress _ipAddress;
        private int _listenerPort;

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketLowLevelServer" /> class.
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
        public SocketLowLevelServer(ILowLevelDeviceImplementation deviceImplementation, IPAddress ip_address, int listener_port, string name, string logPath, int filesize=10485760, int filecount=50) 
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
            ILowLevelDevice device;
            // The listener is started outside the try. If Start throws, for example because the
            // port is in use, the finally block does not run and the exception reaches ThreadBody.
            TcpListener listener = new TcpListener(_ipAddress, _listenerPort);
            listener.Start();
            try
            {
                while (IsActive)
                {
                    // Pending is checked first, so AcceptTcpClient does not block here and
                    // IsActive is read again about every 50 ms.
                    if (listener.Pending())
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        device = DeviceImplementation.CreateDevice();
                        device.Init(this, new SocketLowLevelLayer(client.Client, client));
                        ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszkoz csatlakozott. Azonosito: {0}", device.LowLevelLayer.Name));
                        DeviceCollection.Add(device);
                        OnItemConnected(new LowLevelDeviceEventArgs(device));
                        device.Start();
                        Thread.Sleep(50);
                    }

                    // i advances only past connected devices, because removing a device shifts the
                    // next one into slot i. Example: A, B and C with B disconnected: A stays and i
                    // becomes 1, B is removed, C moves to slot 1 and is checked next.
                    for (int i = 0; i < DeviceCollection.Count; )
                    {
                        device = DeviceCollection[i];
                        if (!device.IsConnected)
                        {
                            device.Thread.Join();
                            ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszkoz lecsatlakozott. Azonosito: {0}", device.LowLevelLayer.Name));
                            OnItemDisconnected(new LowLevelDeviceEventArgs(device));
                            DeviceCollection.Remove(device);
                            Thread.Sleep(50);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    Thread.Sleep(50);
                }
            }
            finally
            {
                // All devices are told to disconnect first, using i++ because nothing is removed.
                // The second loop then joins each thread and removes the device, so no join starts
                // before every device has been told to stop.
                for (int i = 0; i < DeviceCollection.Count; i++)
                {
                    device = DeviceCollection[i];
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszköz disconnectálása. Azonosito: {0}", device.LowLevelLayer.Name));
                    device.Disconnect();
                }
                
                for (int i = 0; i < DeviceCollection.Count; )
                {
                    device = DeviceCollection[i];
                    device.Thread.Join();
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszköz lecsatlakoztatása, mert a szerver szála leállt!. Azonosito: {0}", device.LowLevelLayer.Name));
                    DeviceCollection.Remove(device);
                }

                // The listener stops only after every device thread has ended.
                listener.Stop();                
            }
        }
    }
}
