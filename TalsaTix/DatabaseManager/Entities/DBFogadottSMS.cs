/*
 * Holds one received text-message row and fills its fields from a DataRow through one setter
 * method per column. The DataRow constructor calls these in turn after the default constructor has
 * set the time to DateTime.MinValue.
 */
using System;
using TalsaTix.Classes;
using System.Data;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBFogadottSMS : EntityBase
    {
        public DBFogadottSMS()
        {
            DateTime = DateTime.MinValue;
        }

        public DBFogadottSMS(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetTelefonszamFromRow(dr);
            SetSMSUzenetFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetEszkozNevFromRow(dr);
        }

        public int Id { get; set; }
        public string Telefonszam { get; set; }
        public string SMSUzenet { get; set; }
        public DateTime DateTime { get; set; }

        public string DatumIdoString
        {
            get
            {
                return DateTime.ToString("G");
            }
        }

        public string EszkozNev { get; set; }

        /// <summary>
        /// ID is parsed from its text, so a DBNull or non-numeric ID throws. The other columns are
        /// read with a fallback default through DataRowValue.
        /// </summary>
        public void SetIdFromRow(DataRow dr) { Id = int.Parse(dr["ID"].ToString()); }
        /// <summary>
        /// A DBNull phone number becomes an empty string through ToString.
        /// </summary>
        public void SetTelefonszamFromRow(DataRow dr) { Telefonszam = dr["telefonszam"].ToString(); }
        public void SetSMSUzenetFromRow(DataRow dr) { SMSUzenet = DataRowValue.GetRowValue(dr, "SMS_UZENET", ""); }
        public void SetDatumIdoFromRow(DataRow dr) { DateTime = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue); }
        public void SetEszkozNevFromRow(DataRow dr) { EszkozNev = DataRowValue.GetRowValue(dr, "eszkoz_nev", ""); }
    }
}
