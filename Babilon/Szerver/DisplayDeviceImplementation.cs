/*
 * Implements ILowLevelDeviceImplementation. Each CreateDevice call builds a new
 * DisplayProjectDevice from the interpreter implementation and form given to the constructor, so
 * every device made by one instance shares those two objects.
 */
using TalsaTix.Communications;

namespace Babilon.Szerver
{
    public class DisplayDeviceImplementation : ILowLevelDeviceImplementation
    {
        private ILowLevelInterpreterImplementation _InterpreterImplementation;
        private FormSzerver _form;

        public DisplayDeviceImplementation(ILowLevelInterpreterImplementation interpreterImplementation, FormSzerver form)
        {
            _InterpreterImplementation = interpreterImplementation;
            _form = form;
        }

        public ILowLevelDevice CreateDevice()
        {
            return new DisplayProjectDevice(_InterpreterImplementation, _form);
        }
    }
}
