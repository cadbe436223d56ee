/*
 * Read-only string Nev; the contract does not rule out null.
 */
namespace TalsaTix.Interfaces
{
    public interface INev
    {
        string Nev { get; }
    }
}
