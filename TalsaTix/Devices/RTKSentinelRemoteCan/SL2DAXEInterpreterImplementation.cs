/*
 * Supplies the interpreters for a device: each call returns a new array holding a new
 * SL2DAXEPacketInterpreter followed by a new AnyPacketInterpreter.
 */
using TalsaTix.Communications;

namespace TalsaTix.Devices.RTKSentinelRemoteCan
{
    public class SL2DAXEInterpreterImplementation : ILowLevelInterpreterImplementation
    {
        #region ILowLevelInterpreter Members

        public IInterpreter[] CreateInterpreters()
        {
            return new IInterpreter[] {
                    new SL2DAXEPacketInterpreter(),
                    new AnyPacketInterpreter()
            };
        }

        #endregion
    }
}
