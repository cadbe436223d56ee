/*
 * Read-only int Sorszam; no range or uniqueness is set here.
 */
namespace TalsaTix.Interfaces
{
    public interface ISorszam
    {
        int Sorszam { get; }
    }
}
