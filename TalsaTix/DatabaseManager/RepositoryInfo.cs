/*
 * Adapts one DM to IRepositoryInfo. The DM serves as both the data provider and the log, and the
 * current user is read from it on every access.
 */
namespace TalsaTix.DatabaseManager
{
    public class RepositoryInfo : IRepositoryInfo
    {
        private DM _dm;

        public RepositoryInfo(DM dm)
        {
            _dm = dm;
        }

        public IDataProvider DataProvider => _dm;

        public ILog2 Log => _dm;

        public Entities.DBFelhasznalo Felhasznalo
        {
            get
            {
                return _dm.GetFelhasznalo();
            }
        }
    }
}
