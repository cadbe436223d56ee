/*
 * Callback signature passing a CommunicationPacket answer from a low-level device.
 */
namespace TalsaTix.Communications
{
    public delegate void LowLevelDeviceAnswerEventHandler(object sender, CommunicationPacket e);
}
