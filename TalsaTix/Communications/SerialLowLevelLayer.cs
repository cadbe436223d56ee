/*
 * Serial-port transport. ReceiveData copies the bytes the port reports as waiting into the ring
 * buffer and runs frame parsing. SendData writes a packet unchanged, and both throw when the port
 * is not open.
 */
using System;
using Collections = TalsaTix.Collections;
using Log = TalsaTix.Log;

namespace TalsaTix.Communications
{
    public class SerialLowLevelLayer : LowLevelLayer
    {
        #region [Private members]
        System.IO.Ports.SerialPort _serialPort;
        #endregion

        #region [Constructors and destructors]
        /// <summary>
        /// The port is neither opened nor configured here; its port name becomes the layer name.
        /// </summary>
        internal SerialLowLevelLayer(System.IO.Ports.SerialPort serialPort)
        {
            _serialPort = serialPort;
            Name = serialPort.PortName;
        }
        #endregion

        #region [Publicok]
        public override void ReceiveData()
        {
            if (!_serialPort.IsOpen)
            {
                throw new Exception("A soros porti kapcsolat megszunt!");
            }

            int bytes = _serialPort.BytesToRead;
            if (bytes > 0)
            {
                // Helyes meretu az adat, mehet tovabb
                if ((RingByteArray.DataLength + bytes) < RingByteArray.Size)
                {
                    byte[] data = new byte[bytes];
                    _serialPort.Read(data, 0, data.Length);
                    RingByteArray.AddRange(data);
                }
            }

            ReceiveCore();
        }

        public override void SendData(byte[] outputPacket)
        {
            if (!_serialPort.IsOpen)
            {
                throw new Exception("A soros porti kapcsolat megszunt!");
            }

            _serialPort.Write(outputPacket, 0, outputPacket.Length);
        }

        #endregion

        #region [IDisposebol szarmazo]

        /// <summary>
        /// The ring buffer is released first, and every exception from closing the port is
        /// swallowed.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    RingByteArray = null;

                    _serialPort.Close();
                    _serialPort.Dispose();
                }
                catch (System.UnauthorizedAccessException) { }
                catch (System.ObjectDisposedException) { }
                catch { }
            }
        }
        #endregion
    }
}
