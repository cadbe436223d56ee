/*
 * Maps one database row onto plain auto-properties. The DataRow constructor passes each column
 * name explicitly. Each setter's default column name equals the one passed, so a caller can read
 * the same fields from differently named columns. EszkozNev is not read from the row and stays ""
 * unless set.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using System;
    using System.Data;

    using TalsaTix.Classes;
    using TalsaTix.Database;

    using Newtonsoft.Json;

    public class DBBeallitasValtozas : EntityBase
    {
        public DBBeallitasValtozas() {
            Id = 0;
            AdatString = "";
            EszkozNev = "";
        }

        public DBBeallitasValtozas(DataRow dr) : this() {
            SetIdFromRow(dr, "ID");
            SetEszkozIdFromRow(dr, "ESZKOZ_ID");
            SetEsemenyDatumIdoFromRow(dr, "ESEMENY_DATUM_IDO");
            SetBeallitasVerzioFromRow(dr, "BEALLITAS_VERZIO");
            SetAdatStringFromRow(dr, "ADAT_STRING");
        }

        public int Id {
            get;
            set;
        }

        public uint EszkozId {
            get;
            set;
        }

        public DateTime EsemenyDatumIdo {
            get;
            set;
        }

        public int BeallitasVerzio {
            get;
            set;
        }

        public string AdatString {
            get;
            set;
        }

        public string EszkozNev {
            get;
            set;
        }

        /// <summary>
        /// Here Id is an int read through GetRowValue with a 0 default, unlike
        /// DBAtfolyasMeroTankolas, which parses its Id strictly.
        /// </summary>
        public void SetIdFromRow(DataRow dr, string column = "ID") {
            Id = DataRowValue.GetRowValue(dr, column, 0);
        }

        public void SetEszkozIdFromRow(DataRow dr, string column = "ESZKOZ_ID") {
            EszkozId = DataRowValue.GetRowValue(dr, column, 0u);
        }

        public void SetEsemenyDatumIdoFromRow(DataRow dr, string column = "ESEMENY_DATUM_IDO") {
            EsemenyDatumIdo = DataRowValue.GetRowValue(dr, column, DateTime.MinValue);
        }

        public void SetBeallitasVerzioFromRow(DataRow dr, string column = "BEALLITAS_VERZIO") {
            BeallitasVerzio = DataRowValue.GetRowValue(dr, column, 0);
        }

        public void SetAdatStringFromRow(DataRow dr, string column = "ADAT_STRING") {
            AdatString = DataRowValue.GetRowValue(dr, column, "");
        }

        public string ToStringAll() {
            // Json.NET writes the public properties, so AdatString appears as one escaped JSON
            // string value whatever its content.
            return JsonConvert.SerializeObject(this);
        }
    }
}
