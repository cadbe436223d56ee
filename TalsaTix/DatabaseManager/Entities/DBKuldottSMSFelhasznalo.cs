/*
 * Holds one SMS sent to a user, read from a DataRow: the user's id, name and phone number, the
 * message text and its timestamp.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Windows;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKuldottSMSFelhasznalo : EntityBase
    {
        public DBKuldottSMSFelhasznalo()
        {
            // Felhasznalo is created so the row setters can write into its members; Eszkoz is not
            // created and stays null until assigned.
            Felhasznalo = new DBFelhasznalo();

            DatumIdo = new DateTime();
        }

        public DBKuldottSMSFelhasznalo(DataRow dr) : this()
        {
            SetIdFromRow(dr);            
            SetFelhasznaloFromRow(dr);
            SetFelhasznaloTelefonszamFromRow(dr);
            SetSMSUzenetFromRow(dr);
            SetDatumIdoFromRow(dr);            
        }

        public int Id { get; set; }
        public DBDevice Eszkoz { get; set; }
        public DBFelhasznalo Felhasznalo { get; set; }
        public string SMSUzenet { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("G"); } }

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        /// <summary>
        /// Writes into the existing Eszkoz, so Eszkoz must be assigned first; the row constructor
        /// does not call this method.
        /// </summary>
        public void SetEszkozFromRow(DataRow dr)
        {
            Eszkoz.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", (uint)0);
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public void SetFelhasznaloFromRow(DataRow dr)
        {
            // The fallbacks passed to the helper are 0 for the id and an empty string for the
            // name.
            Felhasznalo.Id = DataRowValue.GetRowValue(dr, "FELHASZNALO_ID", 0);
            Felhasznalo.Nev = DataRowValue.GetRowValue(dr, "FELHASZNALO_NEV", "");
        }

        public void SetFelhasznaloTelefonszamFromRow(DataRow dr)
        {
            // Reads the lowercase telefonszam column directly; DBNull becomes an empty string, and
            // a missing column throws.
            Felhasznalo.Telefonszam = dr["telefonszam"].ToString();
        }

        public void SetSMSUzenetFromRow(DataRow dr)
        {
            SMSUzenet = DataRowValue.GetRowValue(dr, "SMS_UZENET", "");
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }
    }
}
