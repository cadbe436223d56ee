/*
 * TCP socket transport. ReceiveData checks that the peer is still there, copies all available
 * bytes into the ring buffer and runs frame parsing. SendData writes a packet unchanged, and
 * Dispose shuts the socket down in both directions and closes it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Log = TalsaTix.Log;


namespace TalsaTix.Communications
{
    public class SocketLowLevelLayer : LowLevelLayer
    {
        #region [Private members]
        private Socket _socket;
        #endregion

        #region [Constructors and destructors]
        /// <summary>
        /// The socket must already be connected to an IP endpoint, since the layer name is the
        /// remote address text.
        /// </summary>
        internal SocketLowLevelLayer(Socket socket)
        {
            _socket = socket;
            Name = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        internal SocketLowLevelLayer(Socket socket, TcpClient client)
        {
            _socket = socket;
            Name = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
            Client = client;
        }
        #endregion

        #region [Properties]
        public Socket Socket => _socket;

        /// <summary>
        /// Set only by the second constructor; null otherwise.
        /// </summary>
        public TcpClient Client { get; private set; }

        public EndPoint ClientEndPoint => _socket.RemoteEndPoint;
        #endregion

        #region [Publicok]
        public override void ReceiveData()
        {
            // A socket that polls readable within 1 ms yet has no bytes available means the peer
            // has closed the connection, so that case is treated as a lost link.
            if (!(_socket.Connected) || ((_socket.Poll(1000, SelectMode.SelectRead)) && (_socket.Available == 0)))
            {
                throw new Exception("A socket kapcsolat megszunt!");
            }

            int bytes = _socket.Available;
            if (bytes > 0)
            {
                // Helyes meretu az adat, mehet tovabb
                if ((RingByteArray.DataLength + bytes) < RingByteArray.Size)
                {
                    byte[] data = new byte[bytes];
                    _socket.Receive(data, bytes, SocketFlags.None);
                    RingByteArray.AddRange(data);
                }
            }

            ReceiveCore();
        }

        public override void SendData(byte[] outputPacket)
        {
            if (!_socket.Connected)
            {
                throw new Exception("A socket kapcsolat megszunt!");
            }

            _socket.Send(outputPacket);
        }
        #endregion

        #region [IDisposebol szarmazo]

        public override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    RingByteArray = null;

                    // The null check and reset make a second Dispose skip this block; any failure
                    // is logged through Logger, which therefore must be set.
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
                Logger.AddLog(TalsaTix.Log.LogLevel.Error, $"LowLevelLayer Dispose Exception! Hiba: {ex.ToString()}");
            }
        }
        #endregion
    }
}
