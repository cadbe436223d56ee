/*
 * Per-peer view of a shared UDPLowLevelServer2. Reading asks the server for data queued under this
 * layer's Name, which is the peer's IP address without port. Writing sends through the server to
 * the stored endpoint.
 */
using System;
using System.Net;

namespace TalsaTix.Communications
{
    public class UDPServer2LowLevelLayer : LowLevelLayer
    {
        #region [Private members]
        UDPLowLevelServer2 _server;
        IPEndPoint _endPoint;
        #endregion

        #region [Constructors and destructors]
        /// <summary>
        /// Leaves the server and endpoint unset; only the other constructor produces a layer that
        /// can send and receive.
        /// </summary>
        internal UDPServer2LowLevelLayer(System.Net.Sockets.Socket socket)
        {

        }

        internal UDPServer2LowLevelLayer(UDPLowLevelServer2 server, System.Net.IPEndPoint ipEndpoint)
        {
            _server = server;
            EndPoint = ipEndpoint;
            Name = ipEndpoint.Address.ToString();
        }
        #endregion

        #region [Properties]
        public IPEndPoint EndPoint
        {
            get { return _endPoint; }
            private set { _endPoint = value; }
        }

        public EndPoint ClientEndPoint => EndPoint;
        #endregion

        #region [Publicok]
        public override void ReceiveData()
        {
            int bytes = _server.Available(Name);
            if (bytes > 0)
            {
                // Helyes meretu az adat, mehet tovabb
                if ((RingByteArray.DataLength + bytes) < RingByteArray.Size)
                {
                    byte[] data = _server.Receive(Name);
                    RingByteArray.AddRange(data);
                }
            }

            ReceiveCore();
        }

        public override void SendData(byte[] outputPacket)
        {
            _server.Send(outputPacket, EndPoint);
        }
        #endregion

        #region [IDisposebol szarmazo]

        /// <summary>
        /// Only the ring buffer is released; the server passed to the constructor is not closed
        /// here.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    RingByteArray = null;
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
