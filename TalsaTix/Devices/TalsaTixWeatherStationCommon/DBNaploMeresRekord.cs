/*
 * Holds one measurement log entry on top of ANaploRekord, which supplies DatumIdo and LogTipus. A
 * record is built from a database DataRow, from an IMeasurePacket plus a timestamp and log type,
 * or empty and then filled through the public setters. The DataRow constructor first hands the row
 * to the base and then calls one SetXFromRow method per property, and each of these reads a fixed
 * column name through DataRowValue.GetRowValue. The packet constructor copies the same properties
 * one to one. The read-only derived properties are computed on each read: hex strings, invariant
 * two-decimal text, bit tests on Frost, and VW_n scaled by 100.
 */
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using System;
using System.Data;
using System.Globalization;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Apart from the derived getters, every member is a plain auto-property. Callers can therefore
    /// set values one at a time through the public setters as well as through the constructors.
    /// </summary>
    public class DBNaploMeresRekord : ANaploRekord, IMeteorologiaMeres
    {
        /// <summary>
        /// Leaves every measurement at its type default: 0 for floats and shorts, null for the
        /// nullable ones. The DataRow path differs, because it passes float.NaN as the fallback
        /// argument for floats.
        /// </summary>
        public DBNaploMeresRekord()
            : base()
        {
        }

        /// <summary>
        /// The row goes to the base constructor first. Each setter after that reads its own column
        /// and writes only its own property, so their order does not matter. Three of them index
        /// the row directly: Frost, SzenzorAllapot2 and SzenzorHiba2. The row's table must
        /// therefore have those columns, or the DataRow indexer throws.
        /// </summary>
        public DBNaploMeresRekord(DataRow dr)
            : base(dr)
        {
            SetData1FromRow(dr);
            SetData2FromRow(dr);
            SetData3FromRow(dr);
            SetData4FromRow(dr);
            SetData5FromRow(dr);
            SetBattVFromRow(dr);
            SetPTempCFromRow(dr);
            SetAirTCFromRow(dr);
            SetRHFromRow(dr);
            SetSlrWFromRow(dr);
            SetSlrkjFromRow(dr);
            SetT107CFromRow(dr);
            SetLWmWFromRow(dr);
            SetLWMDryFromRow(dr);
            SetLWMConFromRow(dr);
            SetLWMWetFromRow(dr);
            SetVW_1FromRow(dr);
            SetPA_uS_1FromRow(dr);
            SetVW_2FromRow(dr);
            SetPA_uS_2FromRow(dr);
            SetVW_3FromRow(dr);
            SetPA_uS_3FromRow(dr);
            SetWS_msFromRow(dr);
            SetWindDirFromRow(dr);
            SetRain_mmFromRow(dr);
            SetRTime_1FromRow(dr);
            SetRTime_2FromRow(dr);
            SetRTime_3FromRow(dr);
            SetRTime_4FromRow(dr);
            SetRTime_5FromRow(dr);
            SetRTime_6FromRow(dr);
            SetRTime_7FromRow(dr);
            SetRTime_8FromRow(dr);
            SetRTime_9FromRow(dr);
            SetData35FromRow(dr);
            SetSzenzorAllapotFromRow(dr);
            SetSzenzorHibaFromRow(dr);

            // In this group, AirTC2, RH2, Frost, SzenzorAllapot2 and SzenzorHiba2 are nullable.
            // Only the Frost setter and the two *2 status setters test for DBNull themselves.
            SetAirTC2FromRow(dr);
            SetRH2FromRow(dr);            
            SetFrostFromRow(dr);
            SetSzenzorAllapot2FromRow(dr);
            SetSzenzorHiba2FromRow(dr);
            SetT107_C_2FromRow(dr);
            SetT107_C_3FromRow(dr);
            SetWEC_1FromRow(dr);
            SetWEC_2FromRow(dr);
            SetWP_1FromRow(dr);
            SetWP_2FromRow(dr);
        }

        /// <summary>
        /// There is no explicit base call, so the parameterless base constructor runs. DatumIdo and
        /// LogTipus come from the arguments, not from the packet. A newly added property must be
        /// copied here, read in the DataRow constructor and given its own SetXFromRow method, or
        /// one of the two paths leaves it at its default.
        /// </summary>
        public DBNaploMeresRekord(DateTime dt, int logTipus, IMeasurePacket m)
        {
            this.DatumIdo = dt;
            this.LogTipus = logTipus;

            this.Data1 = m.Data1;
            this.Data2 = m.Data2;
            this.Data3 = m.Data3;
            this.Data4 = m.Data4;
            this.Data5 = m.Data5;
            this.BattV = m.BattV;

            this.PTemp_C = m.PTemp_C;
            this.AirTC = m.AirTC;
            this.RH = m.RH;
            this.SlrW = m.SlrW;
            this.Slrkj = m.Slrkj;
            this.T107_C = m.T107_C;
            this.LWmW = m.LWmW;
            this.LWMDry = m.LWMDry;
            this.LWMCon = m.LWMCon;
            this.LWMWet = m.LWMWet;
            this.VW_1 = m.VW_1;
            this.PA_uS_1 = m.PA_uS_1;
            this.VW_2 = m.VW_2;
            this.PA_uS_2 = m.PA_uS_2;
            this.VW_3 = m.VW_3;
            this.PA_uS_3 = m.PA_uS_3;
            this.WS_ms = m.WS_ms;
            this.WindDir = m.WindDir;
            this.Rain_mm = m.Rain_mm;
            this.RTime_1 = m.RTime_1;
            this.RTime_2 = m.RTime_2;
            this.RTime_3 = m.RTime_3;
            this.RTime_4 = m.RTime_4;
            this.RTime_5 = m.RTime_5;
            this.RTime_6 = m.RTime_6;
            this.RTime_7 = m.RTime_7;
            this.RTime_8 = m.RTime_8;
            this.RTime_9 = m.RTime_9;
            this.Data35 = m.Data35;
            this.SzenzorAllapot = m.SzenzorAllapot;
            this.SzenzorHiba = m.SzenzorHiba;

            this.AirTC2 = m.AirTC2;
            this.RH2 = m.RH2;
            this.Frost = m.Frost;
            this.SzenzorAllapot2 = m.SzenzorAllapot2;
            this.SzenzorHiba2 = m.SzenzorHiba2;
            this.T107_C_2 = m.T107_C_2;
            this.T107_C_3 = m.T107_C_3;
            this.WEC_1 = m.WEC_1;
            this.WEC_2 = m.WEC_2;
            this.WP_1 = m.WP_1;
            this.WP_2 = m.WP_2;
        }

        #region Properties

        /// <summary>
        /// Read-only alias of the inherited DatumIdo; with no setter, the timestamp can only be
        /// changed through DatumIdo.
        /// </summary>
        public DateTime DatumIdoMeres
        {
            get { return DatumIdo; }
        }

        public float Data1 { get; set; }

        public float Data2 { get; set; }

        public float Data3 { get; set; }

        public float Data4 { get; set; }

        public float Data5 { get; set; }

        public float BattV { get; set; }

        public float PTemp_C { get; set; }

        public float AirTC { get; set; }

        public float RH { get; set; }

        public float SlrW { get; set; }

        public float Slrkj { get; set; }

        public float T107_C { get; set; }
        /// <summary>
        /// Up to two decimals with '.' as the separator in every culture: 21.456 gives "21.46", 20
        /// gives "20" and 3.5 gives "3.5".
        /// </summary>
        public string T107_CString
        {
            get
            {
                return T107_C.ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        public float LWmW { get; set; }

        /// <summary>
        /// The cast truncates toward zero: 12.9 gives 12 and -3.7 gives -3.
        /// </summary>
        public int LWmWInt
        {
            get
            {
                return (int)LWmW;
            }
        }

        public float LWMDry { get; set; }

        public float LWMCon { get; set; }

        public float LWMWet { get; set; }

        public float VW_1 { get; set; }
        /// <summary>
        /// Scales VW_1 by 100 on every read, so 0.235 gives 23.5. VW_2_Szazalek and VW_3_Szazalek
        /// follow the same rule.
        /// </summary>
        public float VW_1_Szazalek
        {
            get
            {
                return VW_1 * 100;
            }
        }

        public float PA_uS_1 { get; set; }

        public float VW_2 { get; set; }
        public float VW_2_Szazalek
        {
            get
            {
                return VW_2 * 100;
            }
        }

        public float PA_uS_2 { get; set; }

        public float VW_3 { get; set; }
        public float VW_3_Szazalek
        {
            get
            {
                return VW_3 * 100;
            }
        }

        public float PA_uS_3 { get; set; }

        public float WS_ms { get; set; }

        public float WindDir { get; set; }

        public float Rain_mm { get; set; }

        public float RTime_1 { get; set; }

        public float RTime_2 { get; set; }

        public float RTime_3 { get; set; }

        public float RTime_4 { get; set; }

        public float RTime_5 { get; set; }

        public float RTime_6 { get; set; }

        public float RTime_7 { get; set; }

        public float RTime_8 { get; set; }

        public float RTime_9 { get; set; }

        public float Data35 { get; set; }

        public short SzenzorAllapot { get; set; }
        /// <summary>
        /// X2 pads to at least two uppercase hex digits: 10 gives "0A" and 255 gives "FF". A
        /// negative short shows its 16-bit pattern, so -1 gives "FFFF".
        /// </summary>
        public string SzenzorAllapotHexString
        {
            get
            {
                return SzenzorAllapot.ToString("X2");
            }
        }

        public short SzenzorHiba { get; set; }

        public string SzenzorHibaHexString
        {
            get
            {
                return SzenzorHiba.ToString("X2");
            }
        }

        /// <summary>
        /// These are nullable, unlike the first-group floats, so code reading them must handle
        /// null.
        /// </summary>
        public float? AirTC2 { get; set; }
        public float? RH2 { get; set; }
        public int? Frost { get; set; }

        /// <summary>
        /// Tests bit 0x1 of Frost, and a null Frost reads as false. Frost = 3 makes both IsFrost1
        /// and IsFrost2 true; Frost = 2 makes this false and IsFrost2 true.
        /// </summary>
        public bool IsFrost1
        {
            get
            {
                if (Frost == null)
                    return false;
                return (Frost.Value & 0x1) > 0;
            }
        }

        /// <summary>
        /// Tests bit 0x2 of Frost, and null again reads as false.
        /// </summary>
        public bool IsFrost2
        {
            get
            {
                if (Frost == null)
                    return false;
                return (Frost.Value & 0x2) > 0;
            }
        }

        public float T107_C_2 { get; set; }
        /// <summary>
        /// Same invariant two-decimal format as T107_CString; T107_C_3String repeats it for
        /// T107_C_3.
        /// </summary>
        public string T107_C_2String
        {
            get
            {
                return T107_C_2.ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        public float T107_C_3 { get; set; }
        public string T107_C_3String
        {
            get
            {
                return T107_C_3.ToString("0.##", CultureInfo.InvariantCulture);
            }
        }

        public float WEC_1 { get; set; }

        public float WEC_2 { get; set; }

        public float WP_1 { get; set; }

        public float WP_2 { get; set; }

        public short? SzenzorAllapot2 { get; set; }
        /// <summary>
        /// Null gives "" while 0 gives "00", so a missing value stays distinguishable from zero in
        /// the text. Otherwise it uses the same X2 format as SzenzorAllapotHexString.
        /// </summary>
        public string SzenzorAllapot2HexString
        {
            get
            {
                return SzenzorAllapot2 != null ? SzenzorAllapot2.Value.ToString("X2") : "";
            }
        }

        public short? SzenzorHiba2 { get; set; }

        public string SzenzorHiba2HexString
        {
            get
            {
                return SzenzorHiba2 != null ? SzenzorHiba2.Value.ToString("X2") : "";
            }
        }
        #endregion

        #region Metodusok

        //  Public metodusok -------------------------------------------------------

        // dr -> DBNaploMeresRekord

        public void SetData1FromRow(DataRow dr)
        {
            // Each float setter reads one named column through DataRowValue.GetRowValue and passes
            // float.NaN as the default argument. The string literal is the only link between the
            // property and the database column, so renaming a column means editing it here.
            this.Data1 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_1", float.NaN);
        }

        public void SetData2FromRow(DataRow dr)
        {
            this.Data2 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_2", float.NaN);
        }

        public void SetData3FromRow(DataRow dr)
        {
            this.Data3 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_3", float.NaN);
        }

        public void SetData4FromRow(DataRow dr)
        {
            this.Data4 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_4", float.NaN);
        }

        public void SetData5FromRow(DataRow dr)
        {
            this.Data5 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_5", float.NaN);
        }

        public void SetBattVFromRow(DataRow dr)
        {
            this.BattV = DataRowValue.GetRowValue(dr, "M_CR1000_BATTV", float.NaN);
        }

        public void SetPTempCFromRow(DataRow dr)
        {
            this.PTemp_C = DataRowValue.GetRowValue(dr, "M_CR1000_PTEMP_C", float.NaN);
        }

        public void SetAirTCFromRow(DataRow dr)
        {
            this.AirTC = DataRowValue.GetRowValue(dr, "M_CR1000_AIRTC", float.NaN);
        }

        public void SetRHFromRow(DataRow dr)
        {
            this.RH = DataRowValue.GetRowValue(dr, "M_CR1000_RH", float.NaN);
        }

        public void SetSlrWFromRow(DataRow dr)
        {
            this.SlrW = DataRowValue.GetRowValue(dr, "M_CR1000_SLRW", float.NaN);
        }

        public void SetSlrkjFromRow(DataRow dr)
        {
            this.Slrkj = DataRowValue.GetRowValue(dr, "M_CR1000_SLRKJ", float.NaN);
        }

        public void SetT107CFromRow(DataRow dr)
        {
            this.T107_C = DataRowValue.GetRowValue(dr, "M_CR1000_T107_C", float.NaN);
        }

        public void SetLWmWFromRow(DataRow dr)
        {
            this.LWmW = DataRowValue.GetRowValue(dr, "M_CR1000_LWMW", float.NaN);
        }

        public void SetLWMDryFromRow(DataRow dr)
        {
            this.LWMDry = DataRowValue.GetRowValue(dr, "M_CR1000_LWMDRY", float.NaN);
        }

        public void SetLWMConFromRow(DataRow dr)
        {
            this.LWMCon = DataRowValue.GetRowValue(dr, "M_CR1000_LWMCON", float.NaN);
        }

        public void SetLWMWetFromRow(DataRow dr)
        {
            this.LWMWet = DataRowValue.GetRowValue(dr, "M_CR1000_LWMWET", float.NaN);
        }

        public void SetVW_1FromRow(DataRow dr)
        {
            this.VW_1 = DataRowValue.GetRowValue(dr, "M_CR1000_VW_1", float.NaN);
        }

        public void SetPA_uS_1FromRow(DataRow dr)
        {
            this.PA_uS_1 = DataRowValue.GetRowValue(dr, "M_CR1000_PA_US_1", float.NaN);
        }

        public void SetVW_2FromRow(DataRow dr)
        {
            this.VW_2 = DataRowValue.GetRowValue(dr, "M_CR1000_VW_2", float.NaN);
        }

        public void SetPA_uS_2FromRow(DataRow dr)
        {
            this.PA_uS_2 = DataRowValue.GetRowValue(dr, "M_CR1000_PA_US_2", float.NaN);
        }

        public void SetVW_3FromRow(DataRow dr)
        {
            this.VW_3 = DataRowValue.GetRowValue(dr, "M_CR1000_VW_3", float.NaN);
        }

        public void SetPA_uS_3FromRow(DataRow dr)
        {
            this.PA_uS_3 = DataRowValue.GetRowValue(dr, "M_CR1000_PA_US_3", float.NaN);
        }

        public void SetWS_msFromRow(DataRow dr)
        {
            this.WS_ms = DataRowValue.GetRowValue(dr, "M_CR1000_WS_MS", float.NaN);
        }

        public void SetWindDirFromRow(DataRow dr)
        {
            this.WindDir = DataRowValue.GetRowValue(dr, "M_CR1000_WINDDIR", float.NaN);
        }

        public void SetRain_mmFromRow(DataRow dr)
        {
            this.Rain_mm = DataRowValue.GetRowValue(dr, "M_CR1000_RAIN_MM", float.NaN);
        }

        public void SetRTime_1FromRow(DataRow dr)
        {
            this.RTime_1 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_1", float.NaN);
        }

        public void SetRTime_2FromRow(DataRow dr)
        {
            this.RTime_2 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_2", float.NaN);
        }

        public void SetRTime_3FromRow(DataRow dr)
        {
            this.RTime_3 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_3", float.NaN);
        }

        public void SetRTime_4FromRow(DataRow dr)
        {
            this.RTime_4 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_4", float.NaN);
        }

        public void SetRTime_5FromRow(DataRow dr)
        {
            this.RTime_5 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_5", float.NaN);
        }

        public void SetRTime_6FromRow(DataRow dr)
        {
            this.RTime_6 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_6", float.NaN);
        }

        public void SetRTime_7FromRow(DataRow dr)
        {
            this.RTime_7 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_7", float.NaN);
        }

        public void SetRTime_8FromRow(DataRow dr)
        {
            this.RTime_8 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_8", float.NaN);
        }

        public void SetRTime_9FromRow(DataRow dr)
        {
            this.RTime_9 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_9", float.NaN);
        }

        public void SetData35FromRow(DataRow dr)
        {
            this.Data35 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_35", float.NaN);
        }

        public void SetSzenzorAllapotFromRow(DataRow dr)
        {
            // The status and error words pass (short)0 as the default rather than NaN, and their
            // properties are non-nullable shorts.
            this.SzenzorAllapot = DataRowValue.GetRowValue(dr, "M_SZENZOR_ALLAPOT", (short)0);
        }

        public void SetSzenzorHibaFromRow(DataRow dr)
        {
            this.SzenzorHiba = DataRowValue.GetRowValue(dr, "M_SZENZOR_HIBA", (short)0);
        }

        public void SetAirTC2FromRow(DataRow dr)
        {
            // Unlike SetFrostFromRow, there is no DBNull test here. Whether AirTC2 can become null
            // therefore depends only on what GetRowValue returns when given float.NaN as the
            // default.
            this.AirTC2 = DataRowValue.GetRowValue(dr, "M_CR1000_AIRTC2", float.NaN);
        }

        public void SetRH2FromRow(DataRow dr)
        {
            this.RH2 = DataRowValue.GetRowValue(dr, "M_CR1000_RH2", float.NaN);
        }

        public void SetFrostFromRow(DataRow dr)
        {
            // DBNull is tested before GetRowValue is called, so a database null becomes Frost =
            // null, which IsFrost1 and IsFrost2 read as false. The other branch passes 0 as the
            // default.
            if (dr["M_CR1000_FROST"] is DBNull)
                Frost = null;
            else
                this.Frost = DataRowValue.GetRowValue(dr, "M_CR1000_FROST", 0);
        }

        public void SetT107_C_2FromRow(DataRow dr)
        {
            this.T107_C_2 = DataRowValue.GetRowValue(dr, "M_CR1000_T107_C_2", float.NaN);
        }

        public void SetT107_C_3FromRow(DataRow dr)
        {
            this.T107_C_3 = DataRowValue.GetRowValue(dr, "M_CR1000_T107_C_3", float.NaN);
        }

        public void SetWEC_1FromRow(DataRow dr)
        {
            this.WEC_1 = DataRowValue.GetRowValue(dr, "M_CR1000_WEC_1", float.NaN);
        }

        public void SetWEC_2FromRow(DataRow dr)
        {
            this.WEC_2 = DataRowValue.GetRowValue(dr, "M_CR1000_WEC_2", float.NaN);
        }

        public void SetWP_1FromRow(DataRow dr)
        {
            this.WP_1 = DataRowValue.GetRowValue(dr, "M_CR1000_WP_1", float.NaN);
        }

        public void SetWP_2FromRow(DataRow dr)
        {
            this.WP_2 = DataRowValue.GetRowValue(dr, "M_CR1000_WP_2", float.NaN);
        }

        public void SetSzenzorAllapot2FromRow(DataRow dr)
        {
            // Same DBNull-to-null rule as Frost, so SzenzorAllapot2HexString shows "" for a null
            // column rather than "00".
            if (dr["M_SZENZOR_ALLAPOT_2"] is DBNull)
                SzenzorAllapot2 = null;
            else
                this.SzenzorAllapot2 = DataRowValue.GetRowValue(dr, "M_SZENZOR_ALLAPOT_2", (short)0);
        }

        public void SetSzenzorHiba2FromRow(DataRow dr)
        {
            // Mirrors SetSzenzorAllapot2FromRow for SzenzorHiba2, with the same need for the
            // column to exist in the table.
            if (dr["M_SZENZOR_HIBA_2"] is DBNull)
                SzenzorHiba2 = null;
            else
                this.SzenzorHiba2 = DataRowValue.GetRowValue(dr, "M_SZENZOR_HIBA_2", (short)0);
        }

        #endregion

    }
}
