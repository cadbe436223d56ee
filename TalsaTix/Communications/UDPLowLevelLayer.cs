namespace TalsaTix.Communications
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    using TalsaTix.Log;

    /// <summary>
    /// UDP IPAdress kezeléséért felelős osztály
    /// </summary>
    public class UDPLowLevelLayer : LowLevelLayer
    {
        /// <summary>
        /// Csatlakozott socket rögzítése
        /// </summary>
        private Socket _socket;

        /// <summary>
        /// Broadcast?
        /// </summary>
        private bool _isBroadcast;

        /// <summary>
        /// Figyelés portja
        /// </summary>
        private int _port;

        /// <summary>
        /// Initializes a new instance of the <see cref="UDPLowLevelLayer" /> class.
        /// </summary>
        /// <param name="socket">
        /// A socket.
        /// </param>
        internal UDPLowLevelLayer(Socket socket)
        {
            _socket = socket;
            // The socket must already be connected: otherwise RemoteEndPoint is null and this
            // throws.
            Name = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UDPLowLevelLayer" /> class.
        /// </summary>
        /// <param name="socket">
        /// A socket.
        /// </param>
        /// <param name="client">
        /// A kliens.
        /// </param>
        internal UDPLowLevelLayer(Socket socket, UdpClient client, bool isBroadcast, int port)
        {
            _socket = socket;
            // A broadcast socket has no single remote end, so it gets a fixed name instead of an
            // address.
            if (isBroadcast)
                Name = "UDP Kliens Broadcast";
            else
                Name = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
            Client = client;
            _isBroadcast = isBroadcast;
            _port = port;
        }

        /// <summary>
        /// Csatlakozott socket lekérdezése
        /// </summary>
        public Socket Socket
        {
            get
            {
                return _socket;
            }
        }

        /// <summary>
        /// A kliens elérése
        /// </summary>
        public UdpClient Client
        {
            get;
            private set;
        }

        /// <summary>
        /// A lecsatlakozott eszköz endpointja
        /// </summary>
        /// <value>
        /// The client end point.
        /// </value>
        public EndPoint ClientEndPoint
        {
            get
            {
                return _socket.RemoteEndPoint;
            }
        }

        /// <summary>
        /// Eszközről jövő adatok fogadása.
        /// </summary>
        /// <remarks>
        /// Ez az összes eszközre publikus. 
        /// Ez az eszközre hívott meghívásával az <see cref="ILowLevelDevice.ReceiveData"/> hívja meg
        /// </remarks>
        public override void ReceiveData()
        {
            // A broadcast socket is never connected, so the connection check applies only to a
            // connected socket.
            if (!_isBroadcast)
            {
                // Megszakad a kapcsolat
                if (!_socket.Connected || (_socket.Poll(1000, SelectMode.SelectRead) && _socket.Available == 0))
                {
                    throw new Exception("Az udp kapcsolat megszűnt!");
                }
            }

            // Ha van adat, akkor berakjuk a gyűrűbe
            int available = Client.Available;
            if (available > 0)
            {
                // Ellenőrizzük, hogy van-e még hely
                if (RingByteArray.DataLength + available < RingByteArray.Size)
                {
                    byte[] tempBuffer = new byte[available];

                    SocketError socketError;
                    int receivedBytes=0;
                    if (_isBroadcast)
                    {
                        EndPoint endpoint = new IPEndPoint(IPAddress.Any, _port);
                        // ReceiveFrom overwrites endpoint with the sender, which is not kept.
                        receivedBytes = _socket.ReceiveFrom(tempBuffer, 0, available, SocketFlags.None, ref endpoint);
                    }
                    else
                        receivedBytes = _socket.Receive(tempBuffer, 0, available, SocketFlags.None, out socketError);
                    
                    // Fewer bytes than available may arrive, so only the bytes actually read go
                    // into the ring.
                    byte[] buffer = new byte[receivedBytes];
                    Buffer.BlockCopy(tempBuffer, 0, buffer, 0, receivedBytes);

                    RingByteArray.AddRange(buffer);
                }
            }

            // Called even when nothing new arrived, so bytes already in the ring are still
            // processed.
            ReceiveCore();


        }

        /// <summary>
        /// Eszköznek adatok küldése.
        /// </summary>
        /// <remarks>
        /// Ez az összes eszközre publikus. 
        /// Ez az eszközre hívott meghívásával az <see cref="ILowLevelDevice.SendData"/> hívja meg
        /// </remarks>
        /// <param name="outputPacket">
        /// Küldendő bytetömb.
        /// </param>
        public override void SendData(byte[] outputPacket)
        {
            if (!_isBroadcast)
            {
                if (!_socket.Connected)
                {
                    throw new Exception("Az udp kapcsolat megszűnt!");
                }
            }

            // The int difference of TickCount values stays right across its wraparound, so the
            // logged send time is in milliseconds.
            int tick = Environment.TickCount;
           if (!_isBroadcast)
               _socket.Send(outputPacket);
           else
           {
               IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse("255.255.255.255"), _port);               
               Client.Send(outputPacket, outputPacket.Length, endpoint);
           }
        
            Logger.AddLog(LogLevel.Communication, string.Format("SEND IDŐ: {0}", Environment.TickCount - tick));
        }

        /// <summary>
        /// dispose hívás
        /// </summary>
        /// <param name="disposing">
        /// Disposing.
        /// </param>
        public override void Dispose(bool disposing)
        {
            // Exceptions are logged, never rethrown, so disposing never fails to the caller.
            try
            {
                if (disposing)
                {
                    RingByteArray = null;
                    if (_socket != null)
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                        _socket.Close();
                        _socket = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.AddLog(LogLevel.Error, string.Format("LowLevelLayer Dispose Exception! Hiba: {0}", ex.ToString()));
            }
        }

    }
}
