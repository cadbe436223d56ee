/*
 * Bundles read-only access to an IDataProvider, an ILog2 and a DBFelhasznalo.
 */
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.DatabaseManager
{
    public interface IRepositoryInfo
    {
        IDataProvider DataProvider { get; }
        ILog2 Log { get; }

        DBFelhasznalo Felhasznalo { get; }
    }
}
