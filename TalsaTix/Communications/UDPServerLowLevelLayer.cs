/*
 * UDP transport over a UdpClient. ReceiveData reads one datagram into the ring buffer and records
 * its sender in EndPoint, and SendData replies to that last sender. Dispose closes the client.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace TalsaTix.Communications
{
    public class UDPServerLowLevelLayer : LowLevelLayer
    {
        #region [Private members]
        IPEndPoint _endPoint;
        #endregion

        #region [Constructors and destructors]
        /// <summary>
        /// Sets only the name; Client stays null, so only the UdpClient constructor produces a
        /// working layer.
        /// </summary>
        internal UDPServerLowLevelLayer(Socket socket)
        {
            Name = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        internal UDPServerLowLevelLayer(UdpClient client)
        {
            Name = "UDP szerver";
            Client = client;
        }
        #endregion

        #region [Properties]
        public UdpClient Client { get; private set; }

        public IPEndPoint EndPoint
        {
            get { return _endPoint; }
            private set { _endPoint = value; }
        }
        #endregion

        #region [Publicok]
        public override void ReceiveData()
        {
            int bytes = Client.Available;
            if (bytes > 0)
            {
                // Helyes meretu az adat, mehet tovabb
                if ((RingByteArray.DataLength + bytes) < RingByteArray.Size)
                {
                    // Receive returns a single datagram, which can be shorter than Available when
                    // several are queued, and replaces EndPoint with that datagram's sender.
                    byte[] data = Client.Receive(ref _endPoint);
                    RingByteArray.AddRange(data);
                }
            }

            ReceiveCore();
        }

        public override void SendData(byte[] outputPacket)
        {
            // Until a datagram has arrived EndPoint is null, and outgoing packets are dropped
            // without error.
            if (EndPoint != null)
            {
                Client.Send(outputPacket, outputPacket.Length, EndPoint);
            }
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

                    // Closing and clearing Client makes a repeated Dispose skip this step;
                    // failures are logged through Logger.
                    if (Client != null)
                    {
                        Client.Close();
                        Client = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.AddLog(TalsaTix.Log.LogLevel.Error, string.Format("LowLevelLayer Dispose Exception! Hiba: {0}", ex.ToString()));
            }
        }
        #endregion
    }
}
