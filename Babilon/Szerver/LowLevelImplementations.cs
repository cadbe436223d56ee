/*
 * Factories that wire up the SMS sender device: one supplies the packet interpreters in a fixed
 * order, and the other hands its interpreter implementation to each SMSSenderProjectDevice it
 * creates.
 */
using TalsaTix.Communications;

namespace Babilon.Szerver
{
    public class SMSSenderInterpreterImplementation : ILowLevelInterpreterImplementation
    {
        /// <summary>
        /// A new interpreter array is built on every call.
        /// </summary>
        public IInterpreter[] CreateInterpreters()
        {
            return new IInterpreter[]
            {
                new SLDAXEPacketInterpreter(),
                new AnyPacketInterpreter(),
            };
        }
    }
    public class SMSSenderDeviceImplementation : ILowLevelDeviceImplementation
    {
        ILowLevelInterpreterImplementation _InterpreterImplementation;
        public SMSSenderDeviceImplementation(ILowLevelInterpreterImplementation interpreterImplementation)
        {
            _InterpreterImplementation = interpreterImplementation;
        }

        public ILowLevelDevice CreateDevice()
        {
            return new SMSSenderProjectDevice(_InterpreterImplementation);
        }
    }
}
