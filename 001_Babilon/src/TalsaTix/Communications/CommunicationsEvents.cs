/*
 * Delegate types for the low-level communication layer: packet, answer and executed-message
 * notifications, device connect and disconnect events, and a server-stopped notice that carries
 * only the sender.
 */
namespace TalsaTix.Communications
{
    /// <summary>
    /// Adattovábbitási események.
    /// </summary>
    public delegate void LowLevelDevicePacketEventHandler(object sender, LowLevelDevicePacketEventArgs e);
    public delegate void LowLevelDeviceAnswerEventHandler(object sender, CommunicationPacket e);
    public delegate void LowLevelDeviceMessageExecutedEventHandler(object sender, MessagePacket e);
    public delegate void LowLevelDeviceEventHandler(object sender, LowLevelDeviceEventArgs e);
    public delegate void LowLevelServerStoppedEventHandler(object sender);
}
