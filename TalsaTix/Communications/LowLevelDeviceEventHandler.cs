/*
 * Callback signature for device events carrying a LowLevelDeviceEventArgs instance.
 */
namespace TalsaTix.Communications
{
    public delegate void LowLevelDeviceEventHandler(object sender, LowLevelDeviceEventArgs e);
}
