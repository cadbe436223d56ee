/*
 * Carries one row of a guest-location listing: the guest's id and name, the zone's id and name,
 * and a timestamp, read from a DataRow by the SetXFromRow helpers. The properties are plain
 * auto-properties, so no change notification is raised when they are set.
 */
using System;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBVendegTartozkodasHely : TalsaTix.Classes.EntityBase
    {
        public DBVendegTartozkodasHely()
        {
            Id = 0;
            Nev = "";
            ZonaNev = "";
            DatumIdo = DateTime.MinValue;
        }

        public DBVendegTartozkodasHely(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetZonaIdFromRow(dr);
            SetZonaNevFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        public int Id { get; set; }
        public string Nev { get; set; }
        public int ZonaId { get; set; }
        public string ZonaNev { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString
        {
            // Computed on every read. DateTime.MinValue, which is both the constructor's value and
            // the default passed for DATUM_IDO, shows as an empty string.
            get { if (DatumIdo == DateTime.MinValue) return ""; else return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); }
        }

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["VENDEG_ID"].ToString());
        }
        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "VENDEG_NEV", "");
        }
        public void SetZonaIdFromRow(DataRow dr)
        {
            ZonaId = DataRowValue.GetRowValue(dr, "ZONA_ID", 0);
        }
        public void SetZonaNevFromRow(DataRow dr)
        {
            // DBZona.KULTER's name, "KÜLTÉR", is passed as the default for ZONA_NAME, while
            // ZONA_ID gets 0.
            ZonaNev = DataRowValue.GetRowValue(dr, "ZONA_NEV", DBZona.KULTER.Nev);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }


        public override string ToString()
        {
            return Nev;
        }

    }
}
