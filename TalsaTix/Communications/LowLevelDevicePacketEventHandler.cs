/*
 * Callback signature passing LowLevelDevicePacketEventArgs for packet events from devices.
 */
namespace TalsaTix.Communications
{
    public delegate void LowLevelDevicePacketEventHandler(object sender, LowLevelDevicePacketEventArgs e);
}
