/*
 * Builds low-level devices around the interpreter implementation given at construction; every
 * CreateDevice call returns a new LowLevelDeviceBase that shares that same implementation.
 */
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class DeviceImplementation : ILowLevelDeviceImplementation
    {
        #region Private Members
        private ILowLevelInterpreterImplementation _interpreterImplementation;
        #endregion

        #region Constructors
        public DeviceImplementation(ILowLevelInterpreterImplementation interpreterImplementation)
        {
            _interpreterImplementation = interpreterImplementation;
        }
        #endregion

        #region ILowLevelDevice Members

        public ILowLevelDevice CreateDevice()
        {
            // 1024 * 1024 = 1,048,576 bytes, the same for every device created here.
            int commandBufferSize = 1024 * 1024;
            return new LowLevelDeviceBase(_interpreterImplementation, commandBufferSize);
        }

        #endregion
    }
}
