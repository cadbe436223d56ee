/*
 * Defines the weather station's log record types and a few fixed-layout binary packets. Each
 * record class is built either from a database DataRow, reading named columns through
 * DataRowValue.GetRowValue, or from a received BaseLogPacket. In the packet case it maps the raw
 * log type through LogType.GetEszkozLogTipus and copies fields from the typed ILog payload. The
 * status record also turns its raw error byte and GSM level into bool flags. The packet classes
 * implement Communications.IPacket: ToBytes writes fields with a BinaryWriter, and FromBytes reads
 * them back in the same order after a null and minimum-length check.
 */
using System;
using System.Windows.Forms;
using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;

namespace TalsaTix.Devices.WeatherStation
{
    #region DB

    /// <summary>
    /// Holds one measurement record: 35 float readings plus a few derived views, such as a date
    /// from Data5, a rounded LWMDry value and VW values scaled to percent.
    /// </summary>
    public class WeatherStationDBNaploMeresRekord : ANaploRekord, IMeteorologiaMeres
    {
        #region Publikus

        public WeatherStationDBNaploMeresRekord()
            : base()
        {
        }

        /// <summary>
        /// Calls every Set…FromRow method, so all 35 readings, including Data5 and Data35, come
        /// from their M_CR1000_* columns. The base(dr) call runs first, so base fields are
        /// populated before these readings.
        /// </summary>
        public WeatherStationDBNaploMeresRekord(System.Data.DataRow dr)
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
        }

        /// <summary>
        /// Chains to the empty constructor, so any reading not assigned below keeps the float
        /// default 0. Data5 and Data35 are never copied from the packet, so on this path
        /// Data5DateTime always gives 1990-01-01 00:00:00.
        /// </summary>
        public WeatherStationDBNaploMeresRekord(BaseLogPacket blp)
            : this()
        {
            // DatumIdo and LogTipus are set before the payload type check, so a record whose ILog
            // is not a measurement packet still carries its time and type, with every reading left
            // at 0.
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(46, blp.LogTipus);

            // The as-cast yields null for any other payload type; the null check then skips the
            // copy instead of throwing.
            WeatherStationMeasure130Packet pp = blp.ILog as WeatherStationMeasure130Packet;
            if (pp != null)
            {
                Data1 = pp.Data1;
                Data2 = pp.Data2;
                Data3 = pp.Data3;
                Data4 = pp.Data4;
                BattV = pp.BattV;
                PTemp_C = pp.PTemp_C;
                AirTC = pp.AirTC;
                RH = pp.RH;
                SlrW = pp.SlrW;
                Slrkj = pp.Slrkj;
                T107_C = pp.T107_C;
                LWmW = pp.LWmW;
                LWMDry = pp.LWMDry;
                LWMCon = pp.LWMCon;
                LWMWet = pp.LWMWet;
                VW_1 = pp.VW_1;
                PA_uS_1 = pp.PA_uS_1;
                VW_2 = pp.VW_2;
                PA_uS_2 = pp.PA_uS_2;
                VW_3 = pp.VW_3;
                PA_uS_3 = pp.PA_uS_3;
                WS_ms = pp.WS_ms;
                WindDir = pp.WindDir;
                Rain_mm = pp.Rain_mm;
                RTime_1 = pp.RTime_1;
                RTime_2 = pp.RTime_2;
                RTime_3 = pp.RTime_3;
                RTime_4 = pp.RTime_4;
                RTime_5 = pp.RTime_5;
                RTime_6 = pp.RTime_6;
                RTime_7 = pp.RTime_7;
                RTime_8 = pp.RTime_8;
                RTime_9 = pp.RTime_9;
            }
        }

        /// <summary>
        /// Read-only view of the inherited DatumIdo, which is set from the row by base(dr) or from
        /// blp.DTDatumIdo in the packet constructor.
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
        /// <summary>
        /// Treats Data5 as a count of seconds after 1990-01-01 00:00:00. For example, Data5 = 86400
        /// gives 1990-01-02 00:00:00, and Data5 = 90061 gives 1990-01-02 01:01:01.
        /// </summary>
        public DateTime Data5DateTime
        {
            get
            {
                DateTime date = new DateTime(1990, 1, 1);
                return date.AddSeconds(Data5);
            }
        }
        public string Data5DateTimeString
        {
            get
            {
                // The format yields text like "1990.01.02. 01:01:01", with a 24-hour clock and a
                // trailing dot after the day.
                return Data5DateTime.ToString("yyyy.MM.dd. HH:mm:ss");
            }
        }
        public float BattV { get; set; }
        public float PTemp_C { get; set; }
        public float AirTC { get; set; }
        public float RH { get; set; }
        public float SlrW { get; set; }
        public float Slrkj { get; set; }
        public float T107_C { get; set; }
        public float LWmW { get; set; }
        public float LWMDry { get; set; }
        //Csak a tájékoztató szerinti 6 tizedesekkel, kerekítés miatt
        public float LWMDryString
        {
            get
            {
                // Returns a float, not text, rounded to six decimals. For example, 0.12345678
                // becomes 0.123457. Math.Round works in double, so the result is cast back to
                // float.
                return (float)Math.Round(LWMDry, 6);
            }
        }
        public float LWMCon { get; set; }
        public float LWMWet { get; set; }
        public float VW_1 { get; set; }
        /// <summary>
        /// Scales the fraction by 100, so VW_1 = 0.235 gives 23.5. A NaN set by ToNaN stays NaN.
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
        /// <summary>
        /// Same scaling as VW_1_Szazalek, applied to VW_2.
        /// </summary>
        public float VW_2_Szazalek
        {
            get
            {
                return VW_2 * 100;
            }
        }
        public float PA_uS_2 { get; set; }
        public float VW_3 { get; set; }
        /// <summary>
        /// Same scaling as VW_1_Szazalek, applied to VW_3.
        /// </summary>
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

        /// <summary>
        /// Marks every one of the 35 stored readings as NaN, including Data5 and Data35, so a
        /// caller can tell "no value" apart from a real 0. The derived percent properties follow as
        /// NaN. LWMDryString also returns NaN, because rounding NaN keeps it NaN.
        /// </summary>
        public void ToNaN()
        {
            Data1 = float.NaN;
            Data2 = float.NaN;
            Data3 = float.NaN;
            Data4 = float.NaN;
            Data5 = float.NaN;
            BattV = float.NaN;
            PTemp_C = float.NaN;
            AirTC = float.NaN;
            RH = float.NaN;
            SlrW = float.NaN;
            Slrkj = float.NaN;
            T107_C = float.NaN;
            LWmW = float.NaN;
            LWMDry = float.NaN;
            LWMCon = float.NaN;
            LWMWet = float.NaN;
            VW_1 = float.NaN;
            PA_uS_1 = float.NaN;
            VW_2 = float.NaN;
            PA_uS_2 = float.NaN;
            VW_3 = float.NaN;
            PA_uS_3 = float.NaN;
            WS_ms = float.NaN;
            WindDir = float.NaN;
            Rain_mm = float.NaN;
            RTime_1 = float.NaN;
            RTime_2 = float.NaN;
            RTime_3 = float.NaN;
            RTime_4 = float.NaN;
            RTime_5 = float.NaN;
            RTime_6 = float.NaN;
            RTime_7 = float.NaN;
            RTime_8 = float.NaN;
            RTime_9 = float.NaN;
            Data35 = float.NaN;
        }

        #endregion // Publikus

        #region Privát

        /// <summary>
        /// Each Set…FromRow method below reads one column into one property, passing 0F as the
        /// default; the float literal also fixes the call's result type to float. They are public,
        /// so a caller can refresh single fields from another row.
        /// </summary>
        public void SetData1FromRow(System.Data.DataRow dr)
        {
            Data1 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_1", 0F);
        }

        public void SetData2FromRow(System.Data.DataRow dr)
        {
            Data2 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_2", 0F);
        }

        public void SetData3FromRow(System.Data.DataRow dr)
        {
            Data3 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_3", 0F);
        }

        public void SetData4FromRow(System.Data.DataRow dr)
        {
            Data4 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_4", 0F);
        }

        public void SetData5FromRow(System.Data.DataRow dr)
        {
            // Data5 is stored as a plain float here; Data5DateTime interprets it as seconds after
            // 1990-01-01.
            Data5 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_5", 0F);
        }

        public void SetBattVFromRow(System.Data.DataRow dr)
        {
            BattV = DataRowValue.GetRowValue(dr, "M_CR1000_BATTV", 0F);
        }

        public void SetPTempCFromRow(System.Data.DataRow dr)
        {
            PTemp_C = DataRowValue.GetRowValue(dr, "M_CR1000_PTEMP_C", 0F);
        }

        public void SetAirTCFromRow(System.Data.DataRow dr)
        {
            AirTC = DataRowValue.GetRowValue(dr, "M_CR1000_AIRTC", 0F);
        }

        public void SetRHFromRow(System.Data.DataRow dr)
        {
            RH = DataRowValue.GetRowValue(dr, "M_CR1000_RH", 0F);
        }

        public void SetSlrWFromRow(System.Data.DataRow dr)
        {
            SlrW = DataRowValue.GetRowValue(dr, "M_CR1000_SLRW", 0F);
        }

        public void SetSlrkjFromRow(System.Data.DataRow dr)
        {
            Slrkj = DataRowValue.GetRowValue(dr, "M_CR1000_SLRKJ", 0F);
        }

        public void SetT107CFromRow(System.Data.DataRow dr)
        {
            T107_C = DataRowValue.GetRowValue(dr, "M_CR1000_T107_C", 0F);
        }

        public void SetLWmWFromRow(System.Data.DataRow dr)
        {
            LWmW = DataRowValue.GetRowValue(dr, "M_CR1000_LWMW", 0F);
        }

        public void SetLWMDryFromRow(System.Data.DataRow dr)
        {
            LWMDry = DataRowValue.GetRowValue(dr, "M_CR1000_LWMDRY", 0F);
        }

        public void SetLWMConFromRow(System.Data.DataRow dr)
        {
            LWMCon = DataRowValue.GetRowValue(dr, "M_CR1000_LWMCON", 0F);
        }

        public void SetLWMWetFromRow(System.Data.DataRow dr)
        {
            LWMWet = DataRowValue.GetRowValue(dr, "M_CR1000_LWMWET", 0F);
        }

        public void SetVW_1FromRow(System.Data.DataRow dr)
        {
            VW_1 = DataRowValue.GetRowValue(dr, "M_CR1000_VW_1", 0F);
        }

        public void SetPA_uS_1FromRow(System.Data.DataRow dr)
        {
            PA_uS_1 = DataRowValue.GetRowValue(dr, "M_CR1000_PA_US_1", 0F);
        }

        public void SetVW_2FromRow(System.Data.DataRow dr)
        {
            VW_2 = DataRowValue.GetRowValue(dr, "M_CR1000_VW_2", 0F);
        }

        public void SetPA_uS_2FromRow(System.Data.DataRow dr)
        {
            PA_uS_2 = DataRowValue.GetRowValue(dr, "M_CR1000_PA_US_2", 0F);
        }

        public void SetVW_3FromRow(System.Data.DataRow dr)
        {
            VW_3 = DataRowValue.GetRowValue(dr, "M_CR1000_VW_3", 0F);
        }

        public void SetPA_uS_3FromRow(System.Data.DataRow dr)
        {
            PA_uS_3 = DataRowValue.GetRowValue(dr, "M_CR1000_PA_US_3", 0F);
        }

        public void SetWS_msFromRow(System.Data.DataRow dr)
        {
            WS_ms = DataRowValue.GetRowValue(dr, "M_CR1000_WS_MS", 0F);
        }

        public void SetWindDirFromRow(System.Data.DataRow dr)
        {
            WindDir = DataRowValue.GetRowValue(dr, "M_CR1000_WINDDIR", 0F);
        }

        public void SetRain_mmFromRow(System.Data.DataRow dr)
        {
            Rain_mm = DataRowValue.GetRowValue(dr, "M_CR1000_RAIN_MM", 0F);
        }

        public void SetRTime_1FromRow(System.Data.DataRow dr)
        {
            RTime_1 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_1", 0F);
        }

        public void SetRTime_2FromRow(System.Data.DataRow dr)
        {
            RTime_2 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_2", 0F);
        }

        public void SetRTime_3FromRow(System.Data.DataRow dr)
        {
            RTime_3 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_3", 0F);
        }

        public void SetRTime_4FromRow(System.Data.DataRow dr)
        {
            RTime_4 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_4", 0F);
        }

        public void SetRTime_5FromRow(System.Data.DataRow dr)
        {
            RTime_5 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_5", 0F);
        }

        public void SetRTime_6FromRow(System.Data.DataRow dr)
        {
            RTime_6 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_6", 0F);
        }

        public void SetRTime_7FromRow(System.Data.DataRow dr)
        {
            RTime_7 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_7", 0F);
        }

        public void SetRTime_8FromRow(System.Data.DataRow dr)
        {
            RTime_8 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_8", 0F);
        }

        public void SetRTime_9FromRow(System.Data.DataRow dr)
        {
            RTime_9 = DataRowValue.GetRowValue(dr, "M_CR1000_RTIME_9", 0F);
        }

        public void SetData35FromRow(System.Data.DataRow dr)
        {
            // Data35 is filled only by this row reader and by ToNaN; the packet constructor never
            // touches it.
            Data35 = DataRowValue.GetRowValue(dr, "M_CR1000_DATA_35", 0F);
        }

        #endregion // Privát

    }

    /// <summary>
    /// Holds one status record: raw state, error and alarm words, GSM level, signal strength and
    /// supply voltage. The error word and GSM level are also decoded into bool flags.
    /// </summary>
    public class WeatherStationDBNaploRekord : ANaploRekord
    {
        #region Publikus

        public WeatherStationDBNaploRekord()
            : base()
        {
        }

        /// <summary>
        /// Each raw value is read first and its refresh method runs right after. The refresh
        /// methods take the freshly set property, so swapping the pairs would decode the previous
        /// value, which is 0 on a new object.
        /// </summary>
        public WeatherStationDBNaploRekord(System.Data.DataRow dr)
            : base(dr)
        {
            SetAllapotFromRow(dr);
            _refreshStatuszBitek(Allapot);
            SetHibaFromRow(dr);
            _refreshError(Hiba);
            SetRiasztasFromRow(dr);
            _refreshRiasztas(Riasztas);
            SetGSMStatuszFromRow(dr);
            _refreshGSMStatusz(GSMStatusz);
            SetGSMTereroFromRow(dr);
            SetTapfeszultsegFromRow(dr);
        }

        /// <summary>
        /// Copies the full status payload only when ILog is a WeatherStationFullStatusPacket.
        /// Otherwise every field and flag keeps its default: 0 or false.
        /// </summary>
        public WeatherStationDBNaploRekord(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(46, blp.LogTipus);

            WeatherStationFullStatusPacket wsfsp = blp.ILog as WeatherStationFullStatusPacket;
            if (wsfsp != null)
            {
                Riasztas = wsfsp.Riasztas;
                _refreshRiasztas(Riasztas);
                Hiba = wsfsp.Error;
                _refreshError(Hiba);
                Allapot = wsfsp.Allapot;
                _refreshStatuszBitek(Allapot);
                GSMStatusz = wsfsp.GSMStatusz;
                // The byte cast keeps only the low 8 bits before the value widens back to short.
                // For example, -1 becomes 255 and sets all seven GSM flags, while 300 becomes 44
                // and also sets all seven.
                _refreshGSMStatusz((byte)GSMStatusz);
                GSMTerero = wsfsp.GSMTereroSzazalek;
                // AkkuFeszultseg is stored unchanged as an Int32. On the row path the same
                // property comes from the TAPFESZULTSEG column.
                Tapfeszultseg = wsfsp.AkkuFeszultseg;
            }
        }

        /// <summary>
        /// Raw state word from the STATUSZ_BITEK column or the payload's Allapot.
        /// </summary>
        public short Allapot { get; set; }
        public string AllapotHexString
        {
            get
            {
                // "X2" pads to at least two uppercase hex digits, so 10 gives "0A" and 300 gives
                // "12C". A negative short prints all four digits, so -1 gives "FFFF".
                return Allapot.ToString("X2");
            }
        }

        public short Hiba { get; set; }
        public string HibaHexString
        {
            get
            {
                return Hiba.ToString("X2");
            }
        }
        /// <summary>
        /// These three flags are recomputed from Hiba by _refreshError whenever either constructor
        /// sets Hiba; setting Hiba directly afterwards leaves them unchanged.
        /// </summary>
        public bool IsRTCHiba { get; set; }
        public bool IsFlashHiba { get; set; }
        public bool IsCR1000Hiba { get; set; }

        public short Riasztas { get; set; }
        public string RiasztasHexString
        {
            get
            {
                return Riasztas.ToString("X2");
            }
        }
        /// <summary>
        /// These seven flags are recomputed from GSMStatusz by _refreshGSMStatusz. They form a
        /// ladder in this declaration order: a level n sets the first n flags.
        /// </summary>
        public bool IsGSMTap { get; set; }
        public bool IsGSMSorosPortiKommunikacio { get; set; }
        public bool IsGSMPinKodOk { get; set; }
        public bool IsGSMKapcsolat { get; set; }
        public bool IsGSMSMSFogadas { get; set; }
        public bool IsGPRSKapcsolat { get; set; }
        public bool IsGSMSzerverKommunikacio { get; set; }

        public short GSMStatusz { get; set; }
        /// <summary>
        /// Signal strength, read from GSM_TERERO on the row path and from GSMTereroSzazalek on the
        /// packet path.
        /// </summary>
        public short GSMTerero { get; set; }
        public Int32 Tapfeszultseg { get; set; }

        #endregion // Publikus

        #region Privát

        private void _refreshStatuszBitek(short allapot)
        {
        }

        /// <summary>
        /// Tests bits 0, 1 and 2 of the error word. For example, error = 5 (binary 101) sets
        /// IsRTCHiba and IsCR1000Hiba and clears IsFlashHiba. Higher bits are ignored.
        /// </summary>
        private void _refreshError(short error)
        {
            IsRTCHiba = (error & 1) > 0;
            IsFlashHiba = (error & 2) > 0;
            IsCR1000Hiba = (error & 4) > 0;
        }

        private void _refreshRiasztas(short riasztas)
        {
        }

        /// <summary>
        /// Maps a level to cumulative flags. Levels 1 to 6 set that many flags in the order Tap,
        /// serial port, PIN, connection, SMS receive, GPRS. Any level of 7 or more also sets server
        /// communication.
        /// </summary>
        private void _refreshGSMStatusz(short GSMStatusz)
        {
            // Clearing everything first means a lower level, zero or a negative value leaves no
            // flag set by an earlier call still true.
            IsGSMTap = false;
            IsGSMSorosPortiKommunikacio = false;
            IsGSMPinKodOk = false;
            IsGSMKapcsolat = false;
            IsGSMSMSFogadas = false;
            IsGPRSKapcsolat = false;
            IsGSMSzerverKommunikacio = false;

            // The checks run from the highest level down, so the first match wins. For example,
            // GSMStatusz = 4 skips the >6, >5 and >4 branches, hits >3, and sets the first four
            // flags.
            if (GSMStatusz > 6)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
                IsGPRSKapcsolat = true;
                IsGSMSzerverKommunikacio = true;
            }
            else if (GSMStatusz > 5)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
                IsGPRSKapcsolat = true;
            }
            else if (GSMStatusz > 4)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
            }
            else if (GSMStatusz > 3)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
                IsGSMKapcsolat = true;
            }
            else if (GSMStatusz > 2)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
                IsGSMPinKodOk = true;
            }
            else if (GSMStatusz > 1)
            {
                IsGSMTap = true;
                IsGSMSorosPortiKommunikacio = true;
            }
            else if (GSMStatusz > 0)
            {
                IsGSMTap = true;
            }
        }

        public void SetAllapotFromRow(System.Data.DataRow dr)
        {
            // The (short)0 default makes the call produce a short, matching the short property.
            // The next three readers use the same pattern.
            Allapot = DataRowValue.GetRowValue(dr, "STATUSZ_BITEK", (short)0);
        }

        public void SetHibaFromRow(System.Data.DataRow dr)
        {
            Hiba = DataRowValue.GetRowValue(dr, "HIBA_BYTE", (short)0);
        }

        public void SetRiasztasFromRow(System.Data.DataRow dr)
        {
            Riasztas = DataRowValue.GetRowValue(dr, "RIASZTAS_BITEK", (short)0);
        }

        public void SetGSMStatuszFromRow(System.Data.DataRow dr)
        {
            GSMStatusz = DataRowValue.GetRowValue(dr, "GSM_STATUSZ", (short)0);
        }

        public void SetGSMTereroFromRow(System.Data.DataRow dr)
        {
            GSMTerero = DataRowValue.GetRowValue(dr, "GSM_TERERO", (short)0);
        }

        public void SetTapfeszultsegFromRow(System.Data.DataRow dr)
        {
            // The int literal 0 makes this call produce an Int32, matching Tapfeszultseg.
            Tapfeszultseg = DataRowValue.GetRowValue(dr, "TAPFESZULTSEG", 0);
        }

        #endregion // Privát

    }

    /// <summary>
    /// Holds a special-event record. Depending on the log type, it keeps a debug message, a command
    /// record id with an initialization file sequence number, or a formatted adjusted date-time.
    /// </summary>
    public class WeatherStationDBNaploRekordSpec : ANaploRekord
    {
        #region Publikus

        public WeatherStationDBNaploRekordSpec()
            : base()
        {
        }

        /// <summary>
        /// AdatString is read before the switch, because the ELSO_BEKAPCSOLAS, INICIALIZALAS,
        /// PARAMETER and DATUM_IDO branches decode their values from that hex text.
        /// </summary>
        public WeatherStationDBNaploRekordSpec(System.Data.DataRow dr)
            : base(dr)
        {
            SetAdatStringFromRow(dr);

            // LogTipus is compared with the enum values cast to int, as it stands after base(dr).
            // Any other type keeps only AdatString, with the ids at 0 and the date string null.
            switch (LogTipus)
            {
                case (int)LogType.WEATHERSTATIONLOGTIPUS.ELSO_BEKAPCSOLAS:
                case (int)LogType.WEATHERSTATIONLOGTIPUS.INICIALIZALAS:
                case (int)LogType.WEATHERSTATIONLOGTIPUS.PARAMETER:
                    {
                        // The hex text must decode to at least 8 bytes: bytes 0–3 become
                        // ParancsRekordId and bytes 4–7 become InicializalasFileSorszam, in
                        // machine byte order. Fewer bytes make BitConverter throw.
                        byte[] bytes = Communications.Packets.GetByteArrayFromHexText(AdatString);
                        ParancsRekordId = BitConverter.ToUInt32(bytes, 0);
                        InicializalasFileSorszam = BitConverter.ToUInt32(bytes, 4);
                    }
                    break;
                case (int)LogType.WEATHERSTATIONLOGTIPUS.DATUM_IDO:
                    {
                        byte[] bytes = Communications.Packets.GetByteArrayFromHexText(AdatString);
                        MicroDateTime mdt = new MicroDateTime();
                        mdt.FromBytes(bytes);
                        // The decoded bytes are handed to MicroDateTime.FromBytes and then
                        // converted to a DateTime, the same conversion the packet constructor gets
                        // through PacketDatumIdo.DatumIdo.
                        DateTime dt = mdt.ToDateTime();
                        // ToLocalTime shifts the value into the machine's time zone, unless its
                        // Kind is already Local.
                        dt = dt.ToLocalTime();
                        // "G" uses the current culture's short date plus long time pattern, so the
                        // stored text depends on the machine's regional settings.
                        DatumIdoPontositasString = dt.ToString("G");
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike the row constructor, this one switches on blp.LogTipus cast to the enum. On this
        /// path AdatString is set only for DEBUG and stays null otherwise.
        /// </summary>
        public WeatherStationDBNaploRekordSpec(BaseLogPacket blp)
            : this()
        {
            DatumIdo = blp.DTDatumIdo;
            LogTipus = LogType.GetEszkozLogTipus(46, blp.LogTipus);

            // Each branch expects ILog to be the matching payload type. The as-cast result is
            // dereferenced without a null check, so a mismatched payload raises
            // NullReferenceException.
            switch ((LogType.WEATHERSTATIONLOGTIPUS)blp.LogTipus)
            {
                case LogType.WEATHERSTATIONLOGTIPUS.DEBUG:
                    {
                        DebugPacket pp = blp.ILog as DebugPacket;
                        AdatString = pp.UzenetString;
                    }
                    break;
                case LogType.WEATHERSTATIONLOGTIPUS.ELSO_BEKAPCSOLAS:
                case LogType.WEATHERSTATIONLOGTIPUS.INICIALIZALAS:
                case LogType.WEATHERSTATIONLOGTIPUS.PARAMETER:
                    {
                        // The three reset-style log types share one payload layout, the record id
                        // plus the initialization file sequence number.
                        PacketResetLog pp = blp.ILog as PacketResetLog;
                        ParancsRekordId = pp.RekordId;
                        InicializalasFileSorszam = pp.InicializalasFileSorszam;
                    }
                    break;
                case LogType.WEATHERSTATIONLOGTIPUS.DATUM_IDO:
                    {
                        // Same conversion to a local, culture-formatted string as the DATUM_IDO
                        // branch of the row constructor.
                        PacketDatumIdo pp = blp.ILog as PacketDatumIdo;
                        DateTime dt = pp.DatumIdo.ToDateTime();
                        dt = dt.ToLocalTime();
                        DatumIdoPontositasString = dt.ToString("G");
                    }
                    break;
            }
        }

        /// <summary>
        /// Branches that do not set these values leave them at the defaults: 0 for the ids and null
        /// for the strings.
        /// </summary>
        public UInt32 ParancsRekordId { get; set; }
        public UInt32 InicializalasFileSorszam { get; set; }
        public string DatumIdoPontositasString { get; set; }
        public string AdatString { get; set; }

        #endregion // Publikus

        #region Privát

        public void SetAdatStringFromRow(System.Data.DataRow dr)
        {
            // The empty-string default keeps AdatString non-null for rows without a value; an
            // empty string yields no bytes, so the reset branches would then throw in
            // BitConverter.
            AdatString = DataRowValue.GetRowValue(dr, "ADAT_STRING", "");
        }

        #endregion // Privát

    }

    #endregion // DB

    #region Weather Station aszinkron köztes struktúrák

    /// <summary>
    /// Wraps an IDPacketNew and appends a UInt16 MaxNaploIndex and a UInt32 ParancsTablaRekordId.
    /// The layout is the ID packet bytes, then 2 bytes, then 4 bytes, little-endian as BinaryWriter
    /// writes them.
    /// </summary>
    public class IDExtendedPacket : Communications.IPacket
    {
        #region Members

        /// <summary>
        /// 6 = 2 bytes for MaxNaploIndex + 4 bytes for ParancsTablaRekordId. The ID packet's own
        /// size is added on top.
        /// </summary>
        public const int BaseSize = 6;

        private IDPacketNew _idPacket;
        public IDPacketNew IDPacket
        {
            get { return _idPacket; }
        }

        /// <summary>
        /// Backing field kept separate so FromBytes can fill it by ref through
        /// Communications.Packets.ReadFromReader.
        /// </summary>
        private UInt16 _maxNaploIndex;

        public UInt16 MaxNaploIndex
        {
            get { return _maxNaploIndex; }
            set { _maxNaploIndex = value; }
        }

        // az előző cikből kiolvasta, ide eltette, majd amikor elfogynak a rekordból az adatcsomagok 
        // a 102.-es t&#225;blába teszi ezt, hogy mostmár elfogyott
        private UInt32 _parancsTablaRekordId;
        /// <summary>
        /// Read and written by ToBytes and FromBytes as the last 4 bytes of the layout.
        /// </summary>
        public UInt32 ParancsTablaRekordId
        {
            get { return _parancsTablaRekordId; }
            set { _parancsTablaRekordId = value; }
        }

        #endregion // Members

        public IDExtendedPacket()
        {
            // The inner packet is created here and has no setter, so FromBytes fills this same
            // instance in place.
            _idPacket = new IDPacketNew();
        }

        #region ILog Members

        public int GetSize()
        {
            // The total depends on the inner packet. For example, if IDPacket.GetSize() returned
            // 20, the result would be 26.
            return IDExtendedPacket.BaseSize + IDPacket.GetSize();
        }

        public int GetSizeFromBytes()
        {
            // The result does not inspect incoming data; it is the same fixed total as GetSize,
            // used as the minimum length FromBytes accepts.
            return IDExtendedPacket.BaseSize + IDPacket.GetSize();
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(IDPacket.ToBytes());
                bw.Write(MaxNaploIndex);
                bw.Write(ParancsTablaRekordId);
                bw.Flush();

                // GetBuffer returns the stream's whole internal array. Because capacity is preset
                // to GetSize(), the result is exactly that long only while the bytes written match
                // it; if more are written, the array grows and may carry unused trailing bytes.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Accepts any array at least GetSizeFromBytes() long and reads the fields in the order
        /// ToBytes wrote them. Bytes beyond that point are ignored.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new Communications.PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

                // The ID packet is read first, then the two trailing fields. This order must match
                // ToBytes, or the fields would pick up each other's bytes.
                Communications.Packets.ReadFromReader(br, IDPacket);
                Communications.Packets.ReadFromReader(br, ref _maxNaploIndex);
                Communications.Packets.ReadFromReader(br, ref _parancsTablaRekordId);
            }
        }

        #endregion // ILog Members
    }

    /// <summary>
    /// Fixed 10-byte status packet holding the parameter version and the write and read file
    /// indexes.
    /// </summary>
    public class StatusPacket : Communications.IPacket
    {
        #region Members

        /// <summary>
        /// 2 bytes for the UInt16 ParamsVersion plus 4 each for the two UInt32 indexes, giving 10.
        /// </summary>
        public const int Size = 2 + 4 + 4;

        private UInt16 _paramsVersion;
        public UInt16 ParamsVersion
        {
            get { return _paramsVersion; }
            set { _paramsVersion = value; }
        }

        private UInt32 _writeFileIndex;
        public UInt32 WriteFileIndex
        {
            get { return  _writeFileIndex; }
            set { _writeFileIndex = value;  }
        }

        private UInt32 _readFileIndex;
        public UInt32 ReadFileIndex
        {
            get { return _readFileIndex; }
            set { _readFileIndex = value; }
        }

        #endregion // Members

        public StatusPacket()
        {
        }

        public int GetSize()
        {
            return StatusPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                // Little-endian layout. For example, ParamsVersion 3, WriteFileIndex 256 and
                // ReadFileIndex 1 give 03 00 | 00 01 00 00 | 01 00 00 00.
                bw.Write(ParamsVersion);
                bw.Write(WriteFileIndex);
                bw.Write(ReadFileIndex);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new Communications.PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

                // Reads back in the order ToBytes writes: version, then write index, then read
                // index. A longer input's extra bytes are ignored.
                Communications.Packets.ReadFromReader(br, ref _paramsVersion);
                Communications.Packets.ReadFromReader(br, ref _writeFileIndex);
                Communications.Packets.ReadFromReader(br, ref _readFileIndex);
            }
        }
    }

    /// <summary>
    /// Concatenates a StatusPacket and a WeatherStationFullStatusPacket into one packet, status
    /// part first.
    /// </summary>
    public class StatusExtendedPacket : Communications.IPacket
    {
        #region Members

        /// <summary>
        /// A static field, not a const, because its value is computed at type initialization from
        /// the two parts' Size values: 10 plus the full status packet's size.
        /// </summary>
        public static int Size = StatusPacket.Size + WeatherStationFullStatusPacket.Size;

        private StatusPacket _statusPacket;
        public StatusPacket StatusPacket
        {
            get { return _statusPacket; }
            set { _statusPacket = value; }
        }

        private WeatherStationFullStatusPacket _WeatherStationFullStatusPacket;

        public WeatherStationFullStatusPacket WeatherStationFullStatusPacket
        {
            get { return _WeatherStationFullStatusPacket; }
            set { _WeatherStationFullStatusPacket = value; }
        }

        #endregion // Members

        /// <summary>
        /// Both parts are created here because ToBytes and FromBytes use them without null checks.
        /// </summary>
        public StatusExtendedPacket()
        {
            StatusPacket = new StatusPacket();
            WeatherStationFullStatusPacket = new WeatherStationFullStatusPacket(); ;
        }

        public int GetSize()
        {
            return StatusExtendedPacket.Size;
        }

        public int GetSizeFromBytes()
        {
            return StatusExtendedPacket.Size;
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                bw.Write(StatusPacket.ToBytes());
                bw.Write(WeatherStationFullStatusPacket.ToBytes());
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new Communications.PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

                // The first 10 bytes go to the StatusPacket.
                _statusPacket.FromBytes(br.ReadBytes(StatusPacket.Size));
                // The full status part gets all remaining bytes, not just its own Size. For
                // example, a 3-byte-longer input passes those 3 extra bytes on to
                // WeatherStationFullStatusPacket.FromBytes.
                _WeatherStationFullStatusPacket.FromBytes(br.ReadBytes(data.Length - StatusPacket.Size));
            }
        }
    }

    /// <summary>
    /// Two-byte packet carrying only a UInt16 parameter version.
    /// </summary>
    public class PacketAsyncParamsVersion : Communications.IPacket
    {
        #region Members

        public const int BaseSize = 2;

        private UInt16 _verzio;
        public UInt16 Verzio
        {
            get { return _verzio; }
            set { _verzio = value; }
        }

        #endregion // Members

        public PacketAsyncParamsVersion()
        {
        }

        #region ILog Members

        public int GetSize()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncParamsVersion.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

                // Written little-endian, so Verzio 513 gives the bytes 01 02.
                bw.Write(Verzio);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new Communications.PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

                // Reads the first 2 bytes into the version; any further bytes are ignored.
                Communications.Packets.ReadFromReader(br, ref _verzio);
            }
        }

        #endregion // ILog Members
    }

    /// <summary>
    /// Four-byte packet carrying only a UInt32 write index.
    /// </summary>
    public class PacketAsyncWriteIndex : Communications.IPacket
    {
        #region Members

        public const int BaseSize = 4;

        private UInt32 _writeIndex;
        public UInt32 WriteIndex
        {
            get { return _writeIndex; }
            set { _writeIndex = value; }
        }

        #endregion // Members

        public PacketAsyncWriteIndex()
        {
        }

        #region ILog Members

        public int GetSize()
        {
            return PacketAsyncWriteIndex.BaseSize;
        }

        public int GetSizeFromBytes()
        {
            return PacketAsyncWriteIndex.BaseSize;
        }

        public byte[] ToBytes()
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(GetSize()))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                // Written little-endian, so WriteIndex 258 gives the bytes 02 01 00 00.
                bw.Write(WriteIndex);
                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size)
                throw new Communications.PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(ms);

                // Reads the first 4 bytes into the write index; any further bytes are ignored.
                Communications.Packets.ReadFromReader(br, ref _writeIndex);
            }
        }

        #endregion // ILog Members
    }

    #endregion // Weather Station aszinkron köztes struktúrák
}
