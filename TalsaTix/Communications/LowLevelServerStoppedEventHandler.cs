/*
 * Callback signature for a stopped server, carrying only the sender object.
 */
namespace TalsaTix.Communications
{
    public delegate void LowLevelServerStoppedEventHandler(object sender);
}
