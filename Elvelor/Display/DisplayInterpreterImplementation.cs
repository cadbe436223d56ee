/*
 * Supplies the packet interpreters used for display communication.
 */
using TalsaTix.Communications;

namespace Elvelor.Display
{
    public class DisplayInterpreterImplementation : ILowLevelInterpreterImplementation
    {
        #region ILowLevelInterpreterImplementation Members

        public IInterpreter[] CreateInterpreters()
        {
            // New instances are built per call; the SL2DAXE interpreter's data size is capped at
            // 12000.
            return new IInterpreter[] { new SL2DAXEPacketInterpreter() { DATA_MAXIMUM_SIZE = 12000 }, new AnyPacketInterpreter() };
        }

        #endregion
    }
}
