/*
 * Holds one sent or received SMS record read from a DataRow, plus a comparer for sorting such
 * records by time. The row constructor fills the text fields and the timestamp but not the
 * direction. SetIrany sets the direction code, its label and its icon afterwards. The comparer
 * orders by DatumIdo and breaks ties by Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Windows.Media.Imaging;
using System.Windows;
using TalsaTix.Interfaces;
using TalsaTix.Xml;
using System.Windows.Navigation;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKuldottFogadottSMS : EntityBase
    {
        public DBKuldottFogadottSMS()
        {
            this.DatumIdo = new DateTime();
        }

        public DBKuldottFogadottSMS(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetTelefonszamFromRow(dr);
            SetSMSUzenetFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetEszkozNevFromRow(dr);
            SetFelhasznaloNevFromRow(dr);
        }

        public int Id { get; set; }
        public string Telefonszam { get; set; }
        public string SMSUzenet { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("G"); } }
        public string EszkozNev { get; set; }
        public string FelhasznaloNev { get; set; }
        public int SMSIrany { get; set; }
        public string Irany { get; set; }
        public BitmapImage IranyImage { get; set; }

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetTelefonszamFromRow(DataRow dr)
        {
            // This is a direct indexer read: a DBNull column becomes an empty string through
            // ToString, while a missing column throws.
            Telefonszam = dr["telefonszam"].ToString();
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

        public void SetEszkozNevFromRow(DataRow dr)
        {
            EszkozNev = DataRowValue.GetRowValue(dr, "eszkoz_nev", "");
        }

        public void SetFelhasznaloNevFromRow(DataRow dr)
        {
            FelhasznaloNev = DataRowValue.GetRowValue(dr, "felhasznalo_nev", "");
        }

        public void SetIrany(int irany)
        {
            this.SMSIrany = irany;
            // Only 1 and 2 are mapped; any other value stores SMSIrany but leaves Irany and
            // IranyImage as they were.
            switch (irany)
            {
                case 1:
                    Irany = "Küldött";
                    // The icon path is resolved against the main window's base URI, so
                    // Application.Current.MainWindow must be set when this runs.
                    IranyImage = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Kilepes.png"));
                    break;
                case 2:
                    Irany = "Fogadott";
                    IranyImage = new BitmapImage(new Uri(BaseUriHelper.GetBaseUri(Application.Current.MainWindow), "Images/Belepes.png"));
                    break;
            }
        }
    }

    public class DBKuldottFogadottSMSComparer : IComparer<DBKuldottFogadottSMS>
    {
        /// <summary>
        /// Sorts ascending by DatumIdo ticks, then by Id: two records at the same instant with Id 5
        /// and 7 give -1, and the result is 0 only when both time and Id match.
        /// </summary>
        public int Compare(DBKuldottFogadottSMS x, DBKuldottFogadottSMS y)
        {
            if (x.DatumIdo.Ticks < y.DatumIdo.Ticks)
                return -1;
            else if (x.DatumIdo.Ticks == y.DatumIdo.Ticks)
            {
                if (x.Id < y.Id)
                    return -1;
                else if (x.Id == y.Id)
                    return 0;
                else
                    return 1;
            }
            else
                return 1;
        }
    }
}
