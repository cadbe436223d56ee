/*
 * Read-only int Id, unlike the uint Id in IDBLog.
 */
namespace TalsaTix.Interfaces
{
    public interface IId
    {
        int Id { get; }
    }
}
