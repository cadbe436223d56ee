/*
 * Factory contract producing an IInterpreter array through its single CreateInterpreters method.
 */
namespace TalsaTix.Communications
{
    public interface ILowLevelInterpreterImplementation
    {
        IInterpreter[] CreateInterpreters();
    }
}
