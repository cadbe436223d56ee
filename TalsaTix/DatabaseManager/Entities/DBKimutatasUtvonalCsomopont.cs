/*
 * Holds one route checkpoint reading for a report, filled from a DataRow: the checkpoint number,
 * its standard code and name, and a timestamp. The standard code is turned into a display name
 * through DBKartya.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasUtvonalCsomopont : EntityBase, IDatumIdo
    {
        public DBKimutatasUtvonalCsomopont()
        {
            EszkozNev = "";
            UtvonalCsomopontNev = "";
        }

        /// <summary>
        /// EszkozNev is not read here and stays empty unless SetEszkozNevFromRow is called
        /// separately.
        /// </summary>
        public DBKimutatasUtvonalCsomopont(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetUtvonalCsomopontSzamFromRow(dr);
            SetUtvonalCsomopontSzabvanyFromRow(dr);
            SetUtvonalCsomopontNevFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        public UInt32 Id { get; set; }
        public string EszkozNev { get; set; }
        public long UtvonalCsomopontSzam { get; set; }
        public Int16 UtvonalCsomopontSzabvany { get; set; }
        /// <summary>
        /// Recomputed on every read from the current UtvonalCsomopontSzabvany value.
        /// </summary>
        public string UtvonalCsomopontSzabvanyString { get { return DBKartya.GetKartyaSzabvanyNev(UtvonalCsomopontSzabvany); } }
        public string UtvonalCsomopontNev { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString { get { return DatumIdo.ToString("G"); } }

        public void SetIdFromRow(DataRow dr)
        {
            Id = UInt32.Parse(dr["ID"].ToString());
        }
        public void SetEszkozNevFromRow(DataRow dr)
        {
            EszkozNev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }
        public void SetUtvonalCsomopontSzamFromRow(DataRow dr)
        {
            // Parsing the column text throws on DBNull or on a value outside the type's range,
            // unlike the name readers, which fall back to an empty string.
            UtvonalCsomopontSzam = Int64.Parse(dr["UTVONAL_CSOMOPONT_SZAM"].ToString());
        }
        public void SetUtvonalCsomopontSzabvanyFromRow(DataRow dr)
        {
            UtvonalCsomopontSzabvany = Int16.Parse(dr["UTVONAL_CSOMOPONT_SZABVANY"].ToString());
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        public void SetUtvonalCsomopontNevFromRow(DataRow dr)
        {
            UtvonalCsomopontNev = DataRowValue.GetRowValue(dr, "UTVONAL_CSOMOPONT_NEV", "");
        }
    }
}
