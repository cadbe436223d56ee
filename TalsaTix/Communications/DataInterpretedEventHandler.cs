/*
 * Callback signature carrying an interpreted packet, both without its frame and with it.
 */
namespace TalsaTix.Communications
{
    public delegate void DataInterpretedEventHandler(object sender, byte[] packet, byte[] packetWithFrame);
}
