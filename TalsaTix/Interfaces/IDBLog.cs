/*
 * Extends IDatumIdo, so implementers expose DatumIdo beside an unsigned Id.
 */
namespace TalsaTix.Interfaces
{
    public interface IDBLog : IDatumIdo
    {
        uint Id { get; }
    }
}
