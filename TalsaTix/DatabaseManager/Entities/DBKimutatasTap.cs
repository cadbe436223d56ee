/*
 * Represents one power-state sample with its timestamp. Several setters read the same flag from
 * different device row layouts: a character column, a numeric column, or a bit in STATUSZ_BITEK.
 * The DataRow constructor uses the character form, SetTapFromRow. Callers with other layouts
 * create an empty instance and call the setter that matches their source.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasTap : EntityBase
    {
        #region Constructor

        public DBKimutatasTap()
        {
        }

        public DBKimutatasTap(DataRow dr)
            :this()
        {
            SetTapFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public uint Id { get; set; }
        public Boolean IsTap { get; set; }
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

        public void SetTapFromRow(DataRow dr)
        {
            // Used by the DataRow constructor; the TAP column is read as a character flag by
            // DataRowValue.
            IsTap = DataRowValue.GetBoolCharRowValue(dr, "TAP");
        }

        public void SetKullancsTapFromRow(DataRow dr)
        {
            // Any positive value in the numeric TAP column counts as on; 0, or the 0 fallback,
            // counts as off.
            IsTap =
                (DataRowValue.GetRowValue(dr, "TAP", (Int16)0) > 0) ?
                true : false;
        }

        public void SetKullancs2TapFromRow(DataRow dr)
        {
            IsTap =
                (DataRowValue.GetRowValue(dr, "ADAT0", (Int16)0) > 0) ?
                true : false;
        }

        public void SetKullancs3TapFromRow(DataRow dr)
        {
            // Tests bit 0x0001 of the status word. For example, 0x0021 gives true and 0x0020 gives
            // false.
            IsTap =
                ((DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (Int16)0) & 0x0001) > 0) ?
                true : false;
        }

        public void SetTalsaTixWeatherStationBazisTapFromRow(DataRow dr)
        {
            // Tests bit 0x0020 instead, so 0x0021 and 0x0020 both give true here.
            IsTap =
                ((DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (Int16)0) & 0x0020) > 0) ?
                true : false;
        }

        public void SetPatrolTapFromRow(DataRow dr)
        {
            IsTap =
                ((DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (Int16)0) & 0x0001) > 0) ?
                true : false;
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        #endregion Methods
    }
}
