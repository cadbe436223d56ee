/*
 * Server contract bound to a named port. It runs on its own Thread and keeps its devices in a
 * SynchronizedList shared through DeviceCollection. Start and Stop control it, and its events
 * report received packets, device connection and disconnection, thread exceptions and stopping.
 * OnDataReceived is public on the contract and takes packet event arguments. ServerLogger is
 * settable.
 */
namespace TalsaTix.Communications
{
    using System;
    using System.Threading;
    using TalsaTix.Collections;
    using TalsaTix.Log;

    public interface ILowLevelServer : IDisposable
    {
        #region properties

        string Name { get; }

        Thread Thread { get; }

        bool IsActive { get; }

        string PortName { get; }

        object Tag { get; set; }

        ILogger ServerLogger { get; set; }

        SynchronizedList<ILowLevelDevice> DeviceCollection { get; }

        #endregion properties

        #region events

        event LowLevelDevicePacketEventHandler PacketReceived;

        event LowLevelDeviceEventHandler DeviceConnected;

        event ThreadExceptionEventHandler ThreadException;

        event LowLevelDeviceEventHandler DeviceDisconnected;

        event LowLevelServerStoppedEventHandler ServerStopped;

        #endregion events

        #region methods

        void Start();

        void Stop();

        void OnDataReceived(LowLevelDevicePacketEventArgs e);

        #endregion methods
    }
}
