/*
 * Listens on one UDP port and splits the incoming datagrams by sender IP address. The server
 * thread reads every datagram, creates a device the first time an address is seen, and appends the
 * datagram to that address's queue. Each device is initialised with this server and its sender's
 * endpoint. Send, Receive and Available give access to the shared UdpClient and to the per-address
 * queues. The thread also sweeps out disconnected devices and drops their queues. On Stop it
 * disconnects every device and closes the client.
 */
namespace TalsaTix.Communications
{
    using System.Threading;
    using System.Net;
    using System.Net.Sockets;
    using System.Collections.Generic;

    using TalsaTix.Log;
    using TalsaTix.Collections;

    /// <summary>
    /// UDP figyelést végző osztály
    /// </summary>
    public class UDPLowLevelServer2 : LowLevelServer
    {
        private IPAddress _ipAddress;
        private int _listenerPort;

        /// <summary>
        /// Keyed by the sender's IP address text only, so senders on the same address but different
        /// ports share one queue and one device. Each queue holds whole datagrams in arrival order.
        /// </summary>
        private Dictionary<string, SynchronizedQueue<byte[]>> _dictBuffer;

        /// <summary>
        /// a lock accesshez
        /// </summary>
        private object _lockSend;
        private object _lockReceive;
        private object _lockAvailable;

        private UdpClient _listener;

        /// <summary>
        /// Initializes a new instance of the <see cref="UDPLowLevelServer2" /> class.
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
        public UDPLowLevelServer2(ILowLevelDeviceImplementation deviceImplementation, IPAddress ip_address, int listener_port, string name, string logPath, int filesize=10485760, int filecount=50) 
            : base(name, logPath, filesize, filecount)
        {
            Name = string.Format("{0} : {1}", ip_address.ToString(), listener_port);

            this.DeviceImplementation = deviceImplementation;
            _ipAddress = ip_address;
            _listenerPort = listener_port;
            PortName = listener_port.ToString();

            // The port is bound in the constructor and not in Start, so a port that cannot be
            // bound fails at construction.
            _listener = new UdpClient(_listenerPort);
            _lockSend = new object();
            _lockReceive = new object();
            _lockAvailable = new object();

            _dictBuffer = new Dictionary<string, SynchronizedQueue<byte[]>>();
        }

        /// <summary>
        /// Szerver szála
        /// </summary>
        protected override void ThreadProcess()
        {
            ILowLevelDevice device;
            IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, _listenerPort);
            try
            {
                while (IsActive)
                {
                    // Available is checked first so that Receive does not block and the loop keeps
                    // checking IsActive. The 1 ms sleep at the end of each pass keeps the delay
                    // before the next datagram is read short.
                    if (_listener.Available > 0)
                    {
                        // Receive sets endpoint to the sender's endpoint, and its address text
                        // becomes the queue key.
                        byte[] buffer = _listener.Receive(ref endpoint);
                        string address = endpoint.Address.ToString();
                        if (!_dictBuffer.ContainsKey(address))
                        {
                            device = DeviceImplementation.CreateDevice();
                            device.Init(this, new UDPServer2LowLevelLayer(this, endpoint));
                            ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszkoz csatlakozott. Azonosito: {0}", device.LowLevelLayer.Name));
                            DeviceCollection.Add(device);
                            OnItemConnected(new LowLevelDeviceEventArgs(device));
                            // The new layer holds the endpoint object it was given. After this
                            // assignment, later Receive calls work through a different object.
                            endpoint = new IPEndPoint(IPAddress.Any, _listenerPort);
                            // The queue entry is added and the first datagram enqueued before
                            // device.Start, so the device's first read finds a queue that holds
                            // data.
                            lock (_dictBuffer)
                            {
                                _dictBuffer.Add(address, new SynchronizedQueue<byte[]>(true, 1000, false));
                            }
                            _dictBuffer[address].Enqueue(buffer);
                            device.Start();
                            Thread.Sleep(50);
                        }
                        else
                            _dictBuffer[address].Enqueue(buffer);
                    }

                    // The same sweep as the TCP server: i advances only past connected devices. A
                    // queue is removed under the layer's Name, when a key with that name exists.
                    for (int i = 0; i < DeviceCollection.Count; )
                    {
                        device = DeviceCollection[i];
                        if (!device.IsConnected)
                        {
                            device.Thread.Join();
                            ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszkoz lecsatlakozott. Azonosito: {0}", device.LowLevelLayer.Name));
                            OnItemDisconnected(new LowLevelDeviceEventArgs(device));
                            DeviceCollection.Remove(device);
                            lock (_dictBuffer)
                            {
                                if (_dictBuffer.ContainsKey(device.LowLevelLayer.Name))
                                    _dictBuffer.Remove(device.LowLevelLayer.Name);
                            }
                            Thread.Sleep(50);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    Thread.Sleep(1);
                }
            }
            finally
            {
                
                // Each remaining device is disconnected, joined and removed one at a time, and its
                // queue is dropped. There is no increment because Remove shrinks the list.
                for (int i = 0; i < DeviceCollection.Count; )
                {
                    device = DeviceCollection[i];
                    device.Disconnect();
                    device.Thread.Join();
                    ServerLogger.AddLog("LowLevelServer Thread", LogLevel.Information, string.Format("Eszköz lecsatlakoztatása, mert a szerver szála leállt!. Azonosito: {0}", device.LowLevelLayer.Name));
                    DeviceCollection.Remove(device);
                    lock (_dictBuffer)
                    {
                        if (_dictBuffer.ContainsKey(device.LowLevelLayer.Name))
                            _dictBuffer.Remove(device.LowLevelLayer.Name);
                    }
                }

                // Closes the client that was bound in the constructor.
                _listener.Close();
            }
        }

        public void Send(byte[] output, IPEndPoint endpoint)
        {
            // Serialises sends, so concurrent callers do not use the shared UdpClient at the same
            // time.
            lock (_lockSend)
            {
                _listener.Send(output, output.Length, endpoint);
            }
        }

        /// <summary>
        /// Returns one whole datagram from the queue of the given address text. An unknown key
        /// makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public byte[] Receive(string endpoint)
        {
            lock (_lockSend)
            {
                SynchronizedQueue<byte[]> queue;
                lock (_dictBuffer)
                {
                    queue = _dictBuffer[endpoint];
                }
                return queue.Dequeue();
            }
        }

        /// <summary>
        /// Returns the length of the oldest queued datagram, not the total. With a 12-byte and a
        /// 30-byte datagram queued it returns 12, and with an empty queue it returns 0. An unknown
        /// key throws, as in Receive.
        /// </summary>
        public int Available(string endpoint)
        {
            lock (_lockAvailable)
            {
                SynchronizedQueue<byte[]> queue;
                lock (_dictBuffer)
                {
                    queue = _dictBuffer[endpoint];
                }
                if (queue.Count > 0)
                    return queue.Peek().Length;

                return 0;
            }
        }
    }
}
