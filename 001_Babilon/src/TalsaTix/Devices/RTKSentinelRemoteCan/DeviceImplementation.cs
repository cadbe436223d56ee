/*
 * Supplies a factory that builds low-level device objects for this device family. It keeps the
 * interpreter implementation given to its constructor and passes it, with a fixed size value of
 * 1024 * 1024 (1,048,576), to every new LowLevelDeviceBase it creates.
 */
#region

using TalsaTix.Communications;

#endregion

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class DeviceImplementation : ILowLevelDeviceImplementation
    {
        #region Members

        private readonly ILowLevelInterpreterImplementation _interpreterImplementation;

        #endregion Members

        #region Constructors and Destructor

        public DeviceImplementation(ILowLevelInterpreterImplementation interpreterImplementation)
        {
            _interpreterImplementation = interpreterImplementation;
        }

        #endregion Constructors and Destructor

        #region Methods

        #region ILowLevelDeviceImplementation Members

        public ILowLevelDevice CreateDevice()
        {
            return new LowLevelDeviceBase(_interpreterImplementation, 1024 * 1024);
        }

        #endregion

        #endregion Methods
    }
}
