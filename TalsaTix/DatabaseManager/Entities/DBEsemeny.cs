/*
 * Holds one event-log record, created either in code from an EsemenyTipus value and message texts
 * or from a database row. The properties are plain, with no change events. The row constructor
 * reads each column through its own setter. The numeric type becomes the enum member's name when
 * the enum defines that number, and the number's text otherwise. Two static helpers list the
 * enum's names, one of them paired with their numeric values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Database;
using TalsaTix.Classes;
using TalsaTix.Devices;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEsemeny : EntityBase
    {
        public DBEsemeny()
        {
            this.Id = 0;
            this.Uzenet = "";
            this.Megjegyzes1 = "";
            this.Megjegyzes2 = "";
            this.Felhasznalo = new DBFelhasznalo();
            this.Eszkoz = new DBDevice();
        }

        /// <summary>
        /// Id and DatumIdo keep their defaults here (0 and DateTime.MinValue). EsemenyTipusString
        /// stays null, because only SetEsemenyTipus fills it. The user object stays empty.
        /// </summary>
        public DBEsemeny(EsemenyTipus tipus, string uzenet, uint rekordId = 0, string megjegyzes1 = "", string megjegyzes2 = "", uint eszkozId = 0)
            : this()
        {
            this.Eszkoz.Id = eszkozId;
            this.EsemenyTipus = (int)tipus;
            this.Uzenet = uzenet;
            this.RekordId = rekordId;
            this.Megjegyzes1 = megjegyzes1;
            this.Megjegyzes2 = megjegyzes2;
        }
        /// <summary>
        /// TIPUS and ID are parsed with int.Parse, so a row without them or with empty text throws.
        /// The other columns fall back to the defaults passed to DataRowValue.GetRowValue.
        /// </summary>
        public DBEsemeny(DataRow dr) : this()
        {
            SetIdFromRow(dr);
            SetUzenetFromRow(dr);
            SetRekordIdFromRow(dr);
            SetMegjegyzes1FromRow(dr);
            SetMegjegyzes2FromRow(dr);
            SetEsemenyTipusFromRow(dr);
            SetFelhasznaloFromRow(dr);
            SetEszkozFromRow(dr);
            SetDatumIdoFromRow(dr);
        }
        public int Id { get; set; }
        public UInt32 RekordId { get; set; }
        public string Uzenet { get; set; }
        public int EsemenyTipus { get; set; }
        public string EsemenyTipusString { get; set; }
        public string Megjegyzes1 { get; set; }
        public string Megjegyzes2 { get; set; }
        public DBFelhasznalo Felhasznalo { get; set; }
        public DBDevice Eszkoz { get; set; }

        public DateTime DatumIdo { get; set; }
        /// <summary>
        /// The pattern is fixed rather than culture-based, but ":" still takes the current
        /// culture's time separator. DateTime.MinValue gives "0001.01.01 00:00:00".
        /// </summary>
        public string DatumIdoString { get { return DatumIdo.ToString("yyyy.MM.dd HH:mm:ss"); } }

        /// <summary>
        /// The list follows the order Enum.GetValues returns, sorted by the underlying value, with
        /// one entry per value.
        /// </summary>
        public static List<string> GetEsemenyTipusok()
        {
            Array esemenyTipusok = Enum.GetValues(typeof(EsemenyTipus));
            List<string> esemenyTipusString = new List<string>(esemenyTipusok.Length);
            for (int i = 0; i < esemenyTipusok.Length; i++)
                esemenyTipusString.Add(esemenyTipusok.GetValue(i).ToString());
            return esemenyTipusString;
        }

        /// <summary>
        /// Each name is parsed back to the enum and cast to int, which pairs it with its number.
        /// Dictionary.Add throws if two members share a value, because both then format to the same
        /// name.
        /// </summary>
        public static Dictionary<string, int> GetEsemenyTipusok2()
        {
            Array esemenyTipusok = Enum.GetValues(typeof(EsemenyTipus));
            Dictionary<string, int> esemenyTipusString = new Dictionary<string, int>(esemenyTipusok.Length);
            for (int i = 0; i < esemenyTipusok.Length; i++)
            {
                var value = esemenyTipusok.GetValue(i).ToString();
                esemenyTipusString.Add(value, (int)(EsemenyTipus)Enum.Parse(typeof(EsemenyTipus), value));
            }
            return esemenyTipusString;
        }
        #region adatok a datarow-bol
        public void SetIdFromRow(DataRow dr)
        {
            this.Id = int.Parse(dr["ID"].ToString());
        }
        public void SetRekordIdFromRow(DataRow dr)
        {
            this.RekordId = DataRowValue.GetRowValue(dr, "REKORD_ID", (uint)0);
        }
        public void SetUzenetFromRow(DataRow dr)
        {
            this.Uzenet = DataRowValue.GetRowValue(dr, "UZENET", "");
        }
        public void SetMegjegyzes1FromRow(DataRow dr)
        {
            this.Megjegyzes1 = DataRowValue.GetRowValue(dr, "MEGJEGYZES_1", "");
        }
        public void SetMegjegyzes2FromRow(DataRow dr)
        {
            this.Megjegyzes2 = DataRowValue.GetRowValue(dr, "MEGJEGYZES_2", "");
        }
        public void SetEsemenyTipusFromRow(DataRow dr)
        {
            int tipus = int.Parse(dr["TIPUS"].ToString());
            SetEsemenyTipus(tipus);
        }
        /// <summary>
        /// The raw number is always stored. For a defined number the string is the member name, and
        /// an undefined number such as 999 gives "999".
        /// </summary>
        public void SetEsemenyTipus(int i)
        {
            this.EsemenyTipus = i;
            if (Enum.IsDefined(typeof(EsemenyTipus), i))
                this.EsemenyTipusString = ((EsemenyTipus)Enum.Parse(typeof(EsemenyTipus), i.ToString())).ToString();
            else
                this.EsemenyTipusString = i.ToString();
        }
        public void SetFelhasznaloFromRow(DataRow dr)
        {
            this.Felhasznalo.Id = DataRowValue.GetRowValue(dr, "FELHASZNALO_ID", (int)0);
            this.Felhasznalo.Nev = DataRowValue.GetRowValue(dr, "FELHASZNALO_NEV", "");
        }
        public void SetEszkozFromRow(DataRow dr)
        {
            this.Eszkoz.Id = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", (uint)0);
            this.Eszkoz.Nev = DataRowValue.GetRowValue(dr, "ESZKOZ_NEV", "");
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }
        #endregion
        /// <summary>
        /// Lists and logs that format this object show the message text.
        /// </summary>
        public override string ToString()
        {
            return this.Uzenet;
        }
    }
}
