/*
 * Hourly derived-data row that, besides the shared values, keeps a wind-speed average and a gust
 * maximum for each ten-minute slice of the hour. The suffixes 10 to 60 match the minute ranges 0–9
 * up to 50–59 into which the hourly builder in the base class sorts minute measurements. The
 * DataRow constructor reads these values from per-slice columns, and ToNaN resets them together
 * with the shared values.
 */
using System.Data;
using TalsaTix.Database;


namespace TalsaTix.DatabaseManager.Entities {
    public class DBMeteorologiaSzarmaztatottAdatOrai : ADBMeteorologiaSzarmaztatottAdat {

        /// <summary>
        /// The base constructor calls the virtual ToNaN, which runs the override below, so the
        /// twelve slice values also start as NaN.
        /// </summary>
        public DBMeteorologiaSzarmaztatottAdatOrai() {
        }

        public DBMeteorologiaSzarmaztatottAdatOrai(DataRow dr) : base(dr) {
            // NaN is the fallback for each slice column, the same value a slice gets when it has
            // no usable reading.
            SzellokesMaximum10 = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM_10", float.NaN);
            SzellokesMaximum20 = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM_20", float.NaN);
            SzellokesMaximum30 = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM_30", float.NaN);
            SzellokesMaximum40 = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM_40", float.NaN);
            SzellokesMaximum50 = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM_50", float.NaN);
            SzellokesMaximum60 = DataRowValue.GetRowValue(dr, "SZELLOKES_MAXIMUM_60", float.NaN);

            SzelsebessegAtlag10 = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG_10", float.NaN);
            SzelsebessegAtlag20 = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG_20", float.NaN);
            SzelsebessegAtlag30 = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG_30", float.NaN);
            SzelsebessegAtlag40 = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG_40", float.NaN);
            SzelsebessegAtlag50 = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG_50", float.NaN);
            SzelsebessegAtlag60 = DataRowValue.GetRowValue(dr, "SZELSEBESSEG_ATLAG_60", float.NaN);
        }

        /// <summary>
        /// Highest wind speed within each slice; for example, SzellokesMaximum10 covers minutes 0–9
        /// and SzellokesMaximum60 covers minutes 50–59.
        /// </summary>
        public float SzellokesMaximum10 { get; set; }
        public float SzellokesMaximum20 { get; set; }
        public float SzellokesMaximum30 { get; set; }
        public float SzellokesMaximum40 { get; set; }
        public float SzellokesMaximum50 { get; set; }
        public float SzellokesMaximum60 { get; set; }

        /// <summary>
        /// Mean wind speed within each slice, NaN when the slice had no non-NaN reading.
        /// </summary>
        public float SzelsebessegAtlag10 { get; set; }
        public float SzelsebessegAtlag20 { get; set; }
        public float SzelsebessegAtlag30 { get; set; }
        public float SzelsebessegAtlag40 { get; set; }
        public float SzelsebessegAtlag50 { get; set; }
        public float SzelsebessegAtlag60 { get; set; }

        public override void ToNaN() {
            // Shared values are reset first, then the slice values. Leaving out the base call
            // would keep the shared values unchanged.
            base.ToNaN();
            SzellokesMaximum10 = float.NaN;
            SzellokesMaximum20 = float.NaN;
            SzellokesMaximum30 = float.NaN;
            SzellokesMaximum40 = float.NaN;
            SzellokesMaximum50 = float.NaN;
            SzellokesMaximum60 = float.NaN;
            SzelsebessegAtlag10 = float.NaN;
            SzelsebessegAtlag20 = float.NaN;
            SzelsebessegAtlag30 = float.NaN;
            SzelsebessegAtlag40 = float.NaN;
            SzelsebessegAtlag50 = float.NaN;
            SzelsebessegAtlag60 = float.NaN;

        }
    }
}
