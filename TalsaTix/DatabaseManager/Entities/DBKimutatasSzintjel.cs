/*
 * Represents one level-signal sample: a raw integer reading plus its timestamp. The DataRow
 * constructor reads SZINTJEL_1 and DATUM_IDO, and the display properties rescale the reading on
 * each access.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasSzintjel : EntityBase
    {
        #region Constructor

        public DBKimutatasSzintjel()
        {
        }

        public DBKimutatasSzintjel(DataRow dr)
            :this()
        {
            SetSzintjelFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public uint Id { get; set; }
        public int Szintjel1 { get; set; }

        public double Szintjel1Konvertalt
        {
            // Divides the raw integer by 1000 in floating point; 12345 becomes 12.345.
            get { return Szintjel1 / 1000.0; }
        }

        public String Szintjel1String
        {
            // "N3" keeps three decimals with the current culture's group separator, so 1234567
            // shows as 1,234.567 under an English culture.
            get { return Szintjel1Konvertalt.ToString("N3"); }
        }

        public DateTime DatumIdo { get; set; }

        public String DatumIdoString
        {
            get { return DatumIdo.ToString("G"); }
        }

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetSzintjelFromRow(DataRow dr)
        {
            // Parses the column's text as an integer; a decimal or empty value throws.
            Szintjel1 = int.Parse(dr["SZINTJEL_1"].ToString());
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        #endregion Methods
    }
}
