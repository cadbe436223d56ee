/*
 * Callback signature passing the MessagePacket of a message reported as executed.
 */
namespace TalsaTix.Communications
{
    public delegate void LowLevelDeviceMessageExecutedEventHandler(object sender, MessagePacket e);
}
