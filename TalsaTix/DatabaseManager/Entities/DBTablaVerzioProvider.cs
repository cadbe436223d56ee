/*
 * Keeps the current table-version entity behind a lock, for other providers such as
 * DBProgramBeallitasProvider to compare their own versions against.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// DBTablaVerzioProvider, Singleton
    /// </summary>
    public class DBTablaVerzioProvider : DBProviderBase
    {
        private static DBTablaVerzioProvider _instance;
        /// <summary>
        /// Null until assigned from outside through Entity; Init leaves it unchanged.
        /// </summary>
        private DBTablaVerzio _entity;
        private object _lockEntity = new object();

        static DBTablaVerzioProvider()
        {
            _instance = new DBTablaVerzioProvider();
        }

        private DBTablaVerzioProvider()
            : base()
        {
        }

        public static DBTablaVerzioProvider Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Each get and set takes _lockEntity, so callers on different threads see whole
        /// assignments.
        /// </summary>
        public DBTablaVerzio Entity
        {
            get
            {
                lock(_lockEntity)
                {
                    return _entity;
                }
            }
            set
            {
                lock (_lockEntity)
                {
                    _entity = value;
                }
            }
        }

        public override void Init()
        {
            IsOsszesLekerdezve = false;
        }

    }
}
