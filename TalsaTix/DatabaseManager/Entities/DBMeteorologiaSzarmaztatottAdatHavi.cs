/*
 * Monthly derived-data row with no values beyond the shared ones its base class reads.
 */
using System.Data;


namespace TalsaTix.DatabaseManager.Entities {
    public class DBMeteorologiaSzarmaztatottAdatHavi : ADBMeteorologiaSzarmaztatottAdat {
        public DBMeteorologiaSzarmaztatottAdatHavi() {
        }

        public DBMeteorologiaSzarmaztatottAdatHavi(DataRow dr) : base(dr) {
        }
    }
}
