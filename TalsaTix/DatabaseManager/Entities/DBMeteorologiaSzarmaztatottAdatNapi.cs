/*
 * Daily derived-data row with no values beyond the shared ones its base class reads.
 */
using System.Data;

namespace TalsaTix.DatabaseManager.Entities {
    public class DBMeteorologiaSzarmaztatottAdatNapi : ADBMeteorologiaSzarmaztatottAdat {
        public DBMeteorologiaSzarmaztatottAdatNapi() {
        }

        public DBMeteorologiaSzarmaztatottAdatNapi(DataRow dr) : base(dr) {

        }
    }
}
