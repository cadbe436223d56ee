/*
 * Holds one GSM status sample: three connection flags, a signal-strength value and a timestamp.
 * The DataRow constructor reads the standard column set. The Kullancs, Kullancs2, Kullancs3 and
 * Patrol setters decode the same fields from other row layouts, and the caller picks the set that
 * matches the source. Id is read only through SetIdFromRow.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using System;
    using System.Data;

    public class DBKimutatasGSMTerero : EntityBase
    {
        public uint Id { get; set; }
        public bool IsGSMBekapcsolva { get; set; }
        public bool IsGSMKapcsolatAktiv { get; set; }
        public bool IsGPRSKapcsolatAktiv { get; set; }
        
        /// <summary>
        /// Typed as object; the setters here store a boxed ushort.
        /// </summary>
        public object GSMTerero { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString
        {
            get { return DatumIdo.ToString("G"); }
        }

        public DBKimutatasGSMTerero()
        { }
        public DBKimutatasGSMTerero(DataRow dr)
            : this()
        {
            SetGSMBekapcsolvaFromRow(dr);
            SetGSMKapcsolatAktivFromRow(dr);
            SetGPRSKapcsolatAktivFromRow(dr);
            SetGSMTereroFromRow(dr);
            SetDatumIdoFromRow(dr);
        }


        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        public void SetGSMBekapcsolvaFromRow(DataRow dr)
        {
            // The standard layout reads these flags with GetBoolCharRowValue, while the other
            // layouts read a short and treat any value above 0 as true.
            IsGSMBekapcsolva = DataRowValue.GetBoolCharRowValue(dr, "GSM_BEKAPCSOLVA");
        }
        public void SetGSMKapcsolatAktivFromRow(DataRow dr)
        {
            IsGSMKapcsolatAktiv = DataRowValue.GetBoolCharRowValue(dr, "GSM_KAPCSOLAT_AKTIV");
        }
        public void SetGPRSKapcsolatAktivFromRow(DataRow dr)
        {
            IsGPRSKapcsolatAktiv = DataRowValue.GetBoolCharRowValue(dr, "GPRS_KAPCSOLAT_AKTIV");
        }
        public void SetGSMTereroFromRow(DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue<ushort>(dr, "GSM_TERERO", 0);
        }


        public void SetKullancsGSMBekapcsolvaFromRow(DataRow dr)
        {
            // Zero, a negative value and the fallback 0 all give false.
            IsGSMBekapcsolva = (DataRowValue.GetRowValue<short>(dr, "GSM_BEKAPCSOLVA", 0) > 0 ? true : false);
        }
        public void SetKullancsGSMKapcsolatAktivFromRow(DataRow dr)
        {
            IsGSMKapcsolatAktiv = (DataRowValue.GetRowValue<short>(dr, "GSM_KAPCSOLAT_AKTIV", 0) > 0 ? true : false);
        }
        public void SetKullancsGPRSKapcsolatAktivFromRow(DataRow dr)
        {
            IsGPRSKapcsolatAktiv = (DataRowValue.GetRowValue<short>(dr, "GPRS_KAPCSOLAT_AKTIV", 0) > 0 ? true : false);
        }


        public void SetKullancs2GSMBekapcsolvaFromRow(DataRow dr)
        {
            // This layout carries the flags in the generic columns ADAT1 to ADAT3 and the signal
            // strength in ADAT15.
            IsGSMBekapcsolva = (DataRowValue.GetRowValue<short>(dr, "ADAT1", 0) > 0 ? true : false);
        }
        public void SetKullancs2GSMKapcsolatAktivFromRow(DataRow dr)
        {
            IsGSMKapcsolatAktiv = (DataRowValue.GetRowValue<short>(dr, "ADAT2", 0) > 0 ? true : false);
        }
        public void SetKullancs2GPRSKapcsolatAktivFromRow(DataRow dr)
        {
            IsGPRSKapcsolatAktiv = (DataRowValue.GetRowValue<short>(dr, "ADAT3", 0) > 0 ? true : false);
        }
        public void SetKullancs2GSMTereroFromRow(DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue<ushort>(dr, "ADAT15", 0);
        }

        public void SetKullancs3GSMStatuszFromRow(DataRow dr)
        {
            // All flags are reset first, so each one reflects only this row.
            IsGSMBekapcsolva = false;
            IsGSMKapcsolatAktiv = false;
            IsGPRSKapcsolatAktiv = false;

            short Rv = DataRowValue.GetRowValue<short>(dr, "GSM_STATUSZ", 0);
            // The thresholds are cumulative: 5 sets the first two flags but not GPRS, 6 or more
            // sets all three, and 0 or less sets none.
            if ((Rv >= 1))
                IsGSMBekapcsolva = true;
            if ((Rv >= 4))
                IsGSMKapcsolatAktiv = true;
            if ((Rv >= 6))
                IsGPRSKapcsolatAktiv = true;
        }
        public void SetPatrolGSMStatuszFromRow(DataRow dr)
        {
            IsGSMBekapcsolva = false;
            IsGSMKapcsolatAktiv = false;
            IsGPRSKapcsolatAktiv = false;

            // Here each flag is a separate bit and the flags are independent; for example, 0x0A
            // (10) sets GSM on and GPRS active, leaves the GSM connection false, and bit 0x01 is
            // ignored.
            short Rv = DataRowValue.GetRowValue<short>(dr, "STATUSZ_BITEK", 0);
            if ((Rv & 0x02) > 0)
                IsGSMBekapcsolva = true;
            if ((Rv & 0x04) > 0)
                IsGSMKapcsolatAktiv = true;
            if ((Rv & 0x08) > 0)
                IsGPRSKapcsolatAktiv = true;
        }
    }
}
