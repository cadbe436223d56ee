/*
 * Maps one database row onto plain auto-properties. The DataRow constructor first runs the
 * parameterless constructor for defaults, then each Set...FromRow method reads one column. Id is
 * parsed strictly, while each other column goes through DataRowValue.GetRowValue with a typed
 * default. EszkozNev, DatumIdoStart and KiadottImpulzusStart are never read from the row, so they
 * keep their constructor defaults unless a caller sets them. The Id is exposed through
 * IRekord.GetId, and ToString shows the Sorszam.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using System;
    using System.Data;

    using TalsaTix.Classes;
    using TalsaTix.Database;
    using TalsaTix.Interfaces;

    public class DBAtfolyasMeroTankolas : EntityBase, IRekord
    {
        /// <summary>
        /// new DateTime() and DateTime.MinValue are the same value, so DatumIdo and DatumIdoStart
        /// both start at the minimum date.
        /// </summary>
        public DBAtfolyasMeroTankolas() {
            Id = 0;
            DatumIdo = new DateTime();
            DatumIdoStart = DateTime.MinValue;
            EszkozNev = "";
        }

        /// <summary>
        /// Each setter touches only its own property, so the order of these calls carries no
        /// meaning.
        /// </summary>
        public DBAtfolyasMeroTankolas(DataRow dr) : this() {
            SetIdFromRow(dr);
            SetEszkozIdFromRow(dr);
            SetEszkozGyariSzamFromRow(dr);
            SetSorszamFromRow(dr);
            SetDatumIdoFromRow(dr);
            SetJarmuKodFromRow(dr);
            SetKiadoKodFromRow(dr);
            SetVetelezoKodFromRow(dr);
            SetKiadottImpulzusFromRow(dr);
            SetOsszKiadottImpulzusFromRow(dr);
            SetKiadottUzemanyagFromRow(dr);
            SetHomersekletFromRow(dr);
            SetIdotartamFromRow(dr);
            SetKezdoNaploRekordIdFromRow(dr);
            SetVegNaploRekordIdFromRow(dr);
        }

        public uint Id {
            get;
            set;
        }

        public uint EszkozId {
            get;
            set;
        }

        public uint EszkozGyariSzam {
            get;
            set;
        }

        public string EszkozNev {
            get;
            set;
        }

        /// <summary>
        /// Sorszam is an int while the other numeric fields are uint; ToString returns it.
        /// </summary>
        public int Sorszam {
            get;
            set;
        }

        public DateTime DatumIdo {
            get;
            set;
        }

        /// <summary>
        /// The "G" format follows the current culture, so the text depends on the machine's
        /// regional settings.
        /// </summary>
        public string DatumIdoString => DatumIdo.ToString("G");

        public uint JarmuKod {
            get;
            set;
        }

        public uint KiadoKod {
            get;
            set;
        }

        public uint VetelezoKod {
            get;
            set;
        }

        public uint KiadottImpulzus {
            get;
            set;
        }

        public uint OsszKiadottImpulzus {
            get;
            set;
        }

        public uint KiadottUzemanyag {
            get;
            set;
        }

        public uint Homerseklet {
            get;
            set;
        }

        public uint Idotartam {
            get;
            set;
        }

        public uint KezdoNaploRekordId {
            get;
            set;
        }

        public uint VegNaploRekordId {
            get;
            set;
        }

        public DateTime DatumIdoStart {
            get;
            set;
        }

        public uint KiadottImpulzusStart {
            get;
            set;
        }

        public void SetIdFromRow(DataRow dr) {
            // Goes through ToString and uint.Parse, so the ID column must hold a whole number
            // within uint range. A DBNull value becomes an empty string and throws
            // FormatException. A negative number such as "-5" throws OverflowException.
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetEszkozIdFromRow(DataRow dr) {
            // The third argument's type matches the property being set: 0u here, 0 for Sorszam,
            // DateTime.MinValue for DatumIdo.
            EszkozId = DataRowValue.GetRowValue(dr, "ESZKOZ_ID", 0u);
        }

        public void SetEszkozGyariSzamFromRow(DataRow dr) {
            EszkozGyariSzam = DataRowValue.GetRowValue(dr, "ESZKOZ_GYARI_SZAM", 0u);
        }

        public void SetSorszamFromRow(DataRow dr) {
            Sorszam = DataRowValue.GetRowValue(dr, "SORSZAM", 0);
        }

        public void SetDatumIdoFromRow(DataRow dr) {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }

        public void SetJarmuKodFromRow(DataRow dr) {
            JarmuKod = DataRowValue.GetRowValue(dr, "JARMU_KOD", 0u);
        }

        public void SetKiadoKodFromRow(DataRow dr) {
            KiadoKod = DataRowValue.GetRowValue(dr, "KIADO_KOD", 0u);
        }

        public void SetVetelezoKodFromRow(DataRow dr) {
            VetelezoKod = DataRowValue.GetRowValue(dr, "VETELEZO_KOD", 0u);
        }

        public void SetKiadottImpulzusFromRow(DataRow dr) {
            KiadottImpulzus = DataRowValue.GetRowValue(dr, "KIADOTT_IMPULZUS", 0u);
        }

        public void SetOsszKiadottImpulzusFromRow(DataRow dr) {
            OsszKiadottImpulzus = DataRowValue.GetRowValue(dr, "OSSZ_KIADOTT_IMPULZUS", 0u);
        }

        public void SetKiadottUzemanyagFromRow(DataRow dr) {
            KiadottUzemanyag = DataRowValue.GetRowValue(dr, "KIADOTT_UZEMANYAG", 0u);
        }

        public void SetHomersekletFromRow(DataRow dr) {
            Homerseklet = DataRowValue.GetRowValue(dr, "HOMERSEKLET", 0u);
        }

        public void SetIdotartamFromRow(DataRow dr) {
            Idotartam = DataRowValue.GetRowValue(dr, "IDOTARTAM", 0u);
        }

        public void SetKezdoNaploRekordIdFromRow(DataRow dr) {
            // The column names KEZDO_NR_ID and VEG_NR_ID are shortened and do not follow the
            // property names.
            KezdoNaploRekordId = DataRowValue.GetRowValue(dr, "KEZDO_NR_ID", 0u);
        }

        public void SetVegNaploRekordIdFromRow(DataRow dr) {
            VegNaploRekordId = DataRowValue.GetRowValue(dr, "VEG_NR_ID", 0u);
        }

        #region Overrides of Object

        public override string ToString() {
            // Returns only the sequence number, for example "17" when Sorszam is 17.
            return Sorszam.ToString();
        }

        /// <summary>
        /// Lists the row-loaded fields in column order and uses DatumIdoString for the time.
        /// EszkozNev and the two Start properties are left out.
        /// </summary>
        public string ToStringAll() {
            return string.Format(
                "ID: {0}; EszkozId: {1}; Gyári szám: {2}; Sorszam: {3}; DatumIdo: {4}; JarmuKod: {5}; KiadoKod: {6}; VetelezoKod: {7}; KiadottImpulzus: {8};  OsszKiadottImpulzus: {9}; KiadottUzemanyag: {10}; Homerseklet: {11}; Idotartam: {12}; KezdoNaploRekordId: {13}; VegNaploRekordId: {14} ",
                    Id,
                    EszkozId,
                    EszkozGyariSzam,
                    Sorszam,
                    DatumIdoString,
                    JarmuKod,
                    KiadoKod,
                    VetelezoKod,
                    KiadottImpulzus,
                    OsszKiadottImpulzus,
                    KiadottUzemanyag,
                    Homerseklet,
                    Idotartam,
                    KezdoNaploRekordId,
                    VegNaploRekordId);
        }


        #endregion

        #region Implementation of IRekord

        public long GetId() {
            // The uint Id widens to long without loss.
            return Id;
        }

        #endregion
    }
}
