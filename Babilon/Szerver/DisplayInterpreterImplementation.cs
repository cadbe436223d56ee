/*
 * Each CreateInterpreters call returns a new array of two new interpreters: first an
 * SL2DAXEPacketInterpreter with DATA_MAXIMUM_SIZE 12000, then an AnyPacketInterpreter.
 */
using TalsaTix.Communications;

namespace Babilon.Szerver
{
    public class DisplayInterpreterImplementation : ILowLevelInterpreterImplementation
    {
        public IInterpreter[] CreateInterpreters()
        {
            return new IInterpreter[]
            {
                new SL2DAXEPacketInterpreter{ DATA_MAXIMUM_SIZE = 12000 },
                new AnyPacketInterpreter()
            };
        }
    }
}
