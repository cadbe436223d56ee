/// <summary>
/// LowLevel eszköz interfésze
/// </summary>
namespace TalsaTix.Communications
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using TalsaTix.Log;

    /// <summary>
    /// Device contract that is disposable and runs on its own Thread. It is bound to an
    /// ILowLevelServer and a LowLevelLayer, and holds an address byte, a string DeviceID, a logger
    /// and a list of interpreters.
    /// </summary>
    public interface ILowLevelDevice : IDisposable
    {
        #region properties

        Thread Thread { get; }

        ILowLevelServer Server { get; }

        object Tag { get; set; }

        byte DeviceAddress { get; set; }

        string DeviceID { get; }

        ILogger DeviceLogger { get; }

        bool IsConnected { get; }

        LowLevelLayer LowLevelLayer { get; }

        List<IInterpreter> Interpreters { get;}

        #endregion properties

        #region events

        event LowLevelDevicePacketEventHandler PacketReceived;

        event LowLevelDeviceAnswerEventHandler AnswerReceived;

        event LowLevelDeviceMessageExecutedEventHandler MessageExecuted;

        #endregion events

        #region methods

        /// <summary>
        /// Receives the owning server and the layer object, the same types that Server and
        /// LowLevelLayer expose.
        /// </summary>
        void Init(ILowLevelServer server, LowLevelLayer lowLevelLayer);

        void Disconnect();

        /// <summary>
        /// Paired with DeviceTimeoutOff to switch the device timeout on and off.
        /// </summary>
        void DeviceTimeoutOn();

        void DeviceTimeoutOff();

        void Start();

        #endregion methods
    }
}
