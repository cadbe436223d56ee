/*
 * Creates this device's interpreter list as a new two-element array on each call, with
 * SL2DAXEPacketInterpreter placed before AnyPacketInterpreter.
 */
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class SL2DAXEInterpreterImplementation : ILowLevelInterpreterImplementation
    {
        #region ILowLevelInterpreterImplementation Members

        public IInterpreter[] CreateInterpreters()
        {
            return new IInterpreter[]{
                new SL2DAXEPacketInterpreter(),
                new AnyPacketInterpreter()};
        }

        #endregion
    }
}
