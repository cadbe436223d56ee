/*
 * Numbers interpreter kinds: UNKOWN 0, two named kinds 1 and 2, ANY 10.
 */
namespace TalsaTix.Communications
{
    public enum InterpreterTypes : int
    {
        UNKOWN = 0,
        SLDAXE = 1,
        SL2DAXE = 2,

        ANY = 10
    }
}
