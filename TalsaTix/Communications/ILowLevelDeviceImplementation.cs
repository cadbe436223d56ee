/*
 * Factory contract producing an ILowLevelDevice through its single CreateDevice method.
 */
namespace TalsaTix.Communications
{
    public interface ILowLevelDeviceImplementation
    {
        ILowLevelDevice CreateDevice();
    }
}
