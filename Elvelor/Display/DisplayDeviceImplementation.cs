/*
 * Builds display devices on demand, handing each new DisplayProjectDevice the interpreter
 * implementation and synchronization context given at construction, so every device it creates
 * shares those two objects.
 */
using TalsaTix.Communications;
using System.Threading;
using Babilon.Display;
namespace Elvelor.Display
{
    public class DisplayDeviceImplementation : ILowLevelDeviceImplementation
    {
        private ILowLevelInterpreterImplementation _InterpreterImplementation;
        private SynchronizationContext _context;

        public DisplayDeviceImplementation(ILowLevelInterpreterImplementation interpreterImplementation, SynchronizationContext context)
        {
            _InterpreterImplementation = interpreterImplementation;
            _context = context;
        }

        #region ILowLevelDeviceImplementation Members

        public ILowLevelDevice CreateDevice()
        {
            // Each call returns a separate device instance rather than reusing one.
            return new DisplayProjectDevice(_InterpreterImplementation, _context);
        }

        #endregion
    }
}
