/*
 * Holds one SMS sent to a device, read from a DataRow: the target device's id, name and phone
 * number, the message text and its timestamp.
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
    public class DBKuldottSMSEszkoz : EntityBase
    {
        public DBKuldottSMSEszkoz()
        {
            // Both DBDevice objects are created here because the row setters write into their
            // members rather than assigning new objects.
            this.Eszkoz = new DBDevice();
            this.CelEszkoz = new DBDevice();

            this.DatumIdo = new DateTime();
        }

        public DBKuldottSMSEszkoz(DataRow dr) : this()
        {
            // Eszkoz is not filled by this constructor; call SetEszkozFromRow separately when the
            // row carries ESZKOZ_ID and ESZKOZ_NEV.
            SetIdFromRow(dr);            
            SetCelEszkozFromRow(dr);
            SetCelEszkozTelefonszamFromRow(dr);
            SetSMSUzenetFromRow(dr);
            SetDatumIdoFromRow(dr);            
        }

        public int Id { get; set; }
        public DBDevice Eszkoz { get; set; }
        public DBDevice CelEszkoz { get; set; }
        public string SMSUzenet { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("G"); } }

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetEszkozFromRow(DataRow dr)
        {
            Eszkoz.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", (uint)0);
            Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }

        public void SetCelEszkozFromRow(DataRow dr)
        {
            CelEszkoz.Id = DataRowValue.GetRowValue(dr, "CEL_ESZKOZ_ID", (uint)0);
            CelEszkoz.Nev = DataRowValue.GetRowValue(dr, "CEL_ESZKOZ_NEV", "");
        }

        public void SetCelEszkozTelefonszamFromRow(DataRow dr)
        {
            // The number is stored on CelEszkoz; a DBNull column becomes an empty string, and a
            // missing TELEFONSZAM column throws.
            CelEszkoz.Telefonszam = dr["TELEFONSZAM"].ToString();
        }

        public void SetSMSUzenetFromRow(DataRow dr)
        {
            SMSUzenet = DataRowValue.GetRowValue(dr, "SMS_UZENET", "");
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Read through the helper, with DateTime.MinValue as the fallback.
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }
    }
}
