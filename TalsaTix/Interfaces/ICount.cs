/*
 * Read-only int Count; the contract sets no range.
 */
namespace TalsaTix.Interfaces
{
    public interface ICount
    {
        int Count { get; }
    }
}
