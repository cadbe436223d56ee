namespace TalsaTix.Communications
{
    using System;
    using TalsaTix.Log;

    /// <summary>
    /// Virtual Low Level Layer.
    /// </summary>
    public class VirtualLowLevelLayer : LowLevelLayer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualLowLevelLayer" /> class.
        /// </summary>
        internal VirtualLowLevelLayer()
        {
            // There is no connection: ReceiveData and SendData do nothing, sent bytes are dropped,
            // and unlike the UDP layer ReceiveCore is never called, so nothing comes out of the
            // ring buffer.
            Name = "Virtuális";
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
        }

        /// <summary>
        /// dispose hívás
        /// </summary>
        /// <param name="disposing">
        /// Disposing.
        /// </param>
        public override void Dispose(bool disposing)
        {
            // Only the ring buffer is released; there is no socket, and any exception is logged
            // rather than thrown.
            try
            {
                if (disposing)
                {
                    RingByteArray = null;
                }
            }
            catch (Exception ex)
            {
                Logger.AddLog(LogLevel.Error, string.Format("LowLevelLayer Dispose Exception! Hiba: {0}", ex.ToString()));
            }
        }
    }
}
