/*
 * Represents one stored weather-station measurement as a set of float readings, filled either from
 * a database DataRow or from a decoded log packet. The DataRow constructor lets the base class
 * read its common columns first. It then calls one setter per reading, and each setter maps a
 * single M_CR1000_ column to its property. The packet constructor copies the log time and the
 * mapped log type, and copies readings only when the payload is a
 * TalsaTixWeatherStationMeasure130Packet. A few derived properties format values for display.
 */
using System;
using System.Linq;
using TalsaTix.DatabaseManager.Entities;
using System.Data;
using TalsaTix.Database;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	/// <summary>
	/// Inherits DatumIdo and LogTipus from ANaploRekord; the constructors set or load these before
	/// the readings.
	/// </summary>
	public class TalsaTixWeatherStationDBNaploMeresRekord : ANaploRekord, IMeteorologiaMeres
	{
		public TalsaTixWeatherStationDBNaploMeresRekord() { }

		/// <summary>
		/// The base constructor runs first, so common fields such as DatumIdo are already loaded;
		/// each setter is independent of the others, so the call order here does not matter.
		/// </summary>
		public TalsaTixWeatherStationDBNaploMeresRekord(DataRow dr)
			: base(dr)
		{
			SetData1FromRow(dr);
			SetData2FromRow(dr);
			SetData3FromRow(dr);
			SetData4FromRow(dr);
			SetData5FromRow( dr );
			// From BattV onward the readings come from named sensor columns, while Data1 to Data5
			// and Data35 use numbered columns.
			SetBattVFromRow( dr );
			SetPTempCFromRow( dr );
			SetAirTCFromRow( dr );
			SetRHFromRow( dr );
			SetSlrWFromRow( dr );
			SetSlrkjFromRow( dr );
			SetT107CFromRow( dr );
			SetLWmWFromRow( dr );
			SetLWMDryFromRow( dr );
			SetLWMConFromRow( dr );
			SetLWMWetFromRow( dr );
			SetVW_1FromRow( dr );
			SetPA_uS_1FromRow( dr );
			SetVW_2FromRow( dr );
			SetPA_uS_2FromRow( dr );
			SetVW_3FromRow( dr );
			SetPA_uS_3FromRow( dr );
			SetWS_msFromRow( dr );
			SetWindDirFromRow( dr );
			SetRain_mmFromRow( dr );
			SetRTime_1FromRow( dr );
			SetRTime_2FromRow( dr );
			SetRTime_3FromRow( dr );
			SetRTime_4FromRow( dr );
			SetRTime_5FromRow( dr );
			SetRTime_6FromRow( dr );
			SetRTime_7FromRow( dr );
			SetRTime_8FromRow( dr );
			SetRTime_9FromRow( dr );
			SetData35FromRow( dr );
		}

		/// <summary>
		/// Chains to the empty constructor, so every reading starts at 0 and stays 0 for any field
		/// the packet does not provide.
		/// </summary>
		public TalsaTixWeatherStationDBNaploMeresRekord(BaseLogPacket blp)
			: this()
		{
			DatumIdo = blp.DTDatumIdo;
			// LogTipus holds the packet's device log code translated by LogType.GetEszkozLogTipus,
			// not the raw code.
			LogTipus = LogType.GetEszkozLogTipus( 54, blp.LogTipus );

			// This is an as-cast: when the payload is another packet type, cwsb130p is null, so
			// only the time and log type are set and all readings stay 0.
			TalsaTixWeatherStationMeasure130Packet cwsb130p = blp.ILog as TalsaTixWeatherStationMeasure130Packet;
			if ( cwsb130p != null )
			{
				// Data5 and Data35 have no counterpart in this copy, so on this path they keep 0
				// and are filled only by the DataRow constructor.
				Data1 = cwsb130p.Data1;
				Data2 = cwsb130p.Data2;
				Data3 = cwsb130p.Data3;
				Data4 = cwsb130p.Data4;
				BattV = cwsb130p.BattV;
				PTemp_C = cwsb130p.PTemp_C;
				AirTC = cwsb130p.AirTC;
				RH = cwsb130p.RH;
				SlrW = cwsb130p.SlrW;
				Slrkj = cwsb130p.Slrkj;
				T107_C = cwsb130p.T107_C;
				LWmW = cwsb130p.LWmW;
				LWMDry = cwsb130p.LWMDry;
				LWMCon = cwsb130p.LWMCon;
				LWMWet = cwsb130p.LWMWet;
				VW_1 = cwsb130p.VW_1;
				PA_uS_1 = cwsb130p.PA_uS_1;
				VW_2 = cwsb130p.VW_2;
				PA_uS_2 = cwsb130p.PA_uS_2;
				VW_3 = cwsb130p.VW_3;
				PA_uS_3 = cwsb130p.PA_uS_3;
				WS_ms = cwsb130p.WS_ms;
				WindDir = cwsb130p.WindDir;
				Rain_mm = cwsb130p.Rain_mm;
				RTime_1 = cwsb130p.RTime_1;
				RTime_2 = cwsb130p.RTime_2;
				RTime_3 = cwsb130p.RTime_3;
				RTime_4 = cwsb130p.RTime_4;
				RTime_5 = cwsb130p.RTime_5;
				RTime_6 = cwsb130p.RTime_6;
				RTime_7 = cwsb130p.RTime_7;
				RTime_8 = cwsb130p.RTime_8;
				RTime_9 = cwsb130p.RTime_9;
			}
		}

		/// <summary>
		/// Alias of the inherited DatumIdo, with no setter of its own.
		/// </summary>
		public DateTime DatumIdoMeres { get { return this.DatumIdo; } }

		/// <summary>
		/// Data1 to Data5 carry no label or unit; only the DataRow path fills Data5.
		/// </summary>
		public float Data1 { get; set; }

		public float Data2 { get; set; }

		public float Data3 { get; set; }

		public float Data4 { get; set; }

		public float Data5 { get; set; }

		/// <summary>
		/// Battery Voltage		V
		///
		/// </summary>
		public float BattV { get; set; }

		/// <summary>
		/// Panel Temperature 	øC
		///
		/// </summary>
		public float PTemp_C { get; set; }

		/// <summary>
		/// Air temp				øC
		///
		/// </summary>
		public float AirTC { get; set; }

		/// <summary>
		/// Relative humitdity		%
		///
		/// </summary>
		public float RH { get; set; }

		/// <summary>
		/// Solar Radiation (Instantaneous 1 second average)	W/m2
		///
		/// </summary>
		public float SlrW { get; set; }

		/// <summary>
		/// Solar kJ per m2 in 15 minute recording interval		kJ/m2
		///
		/// </summary>
		public float Slrkj { get; set; }

		/// <summary>
		/// Soil Temp at 107 probe		øC
		///
		/// </summary>
		public float T107_C { get; set; }

		/// <summary>
		/// Formats with at most two decimals and no trailing zeros, so 12.5 gives "12.5" and 3
		/// gives "3"; the decimal separator follows the current culture.
		/// </summary>
		public string T107_CString { get { return T107_C.ToString("0.##"); } }

		/// <summary>
		/// Infrared Radiometer (Watts per square meter)	W/m2
		///
		/// </summary>
		public float LWmW { get; set; }

		/// <summary>
		/// Casting float to int drops the fraction toward zero: 245.9 gives 245 and -3.7 gives -3.
		/// </summary>
		public int LWmWInt { get { return (int)LWmW; } }

		public float LWMDry { get; set; }

		/// <summary>
		/// Infrared Sensor Body Temperature in Celsius		øC
		///
		/// </summary>
		public float LWMCon { get; set; }

		public float LWMWet { get; set; }

		/// <summary>
		/// Soil Moisture 1 (Relative water content)		%
		///
		/// </summary>
		public float VW_1 { get; set; }

		/// <summary>
		/// Soil Bulk Electrical Conductivity 1		uS/cm
		///
		/// </summary>
		public float PA_uS_1 { get; set; }

		/// <summary>
		/// Soil Moisture 2		%
		///
		/// </summary>
		public float VW_2 { get; set; }

		/// <summary>
		/// Soil Bulk Electrical Conductivity 2			uS/cm
		///
		/// </summary>
		public float PA_uS_2 { get; set; }

		/// <summary>
		/// Soil Moisture 3		%
		///
		/// </summary>
		public float VW_3 { get; set; }

		/// <summary>
		/// Soil Bulk Electrical Conductivity 3		uS/cm
		///
		/// </summary>
		public float PA_uS_3 { get; set; }

		/// <summary>
		/// Wind speed							m/s
		///
		/// </summary>
		public float WS_ms { get; set; }

		/// <summary>
		/// Wind vane calcualted in degrees 		fok
		///
		/// </summary>
		public float WindDir { get; set; }

		/// <summary>
		/// Rain 								mm
		///
		/// </summary>
		public float Rain_mm { get; set; }

		/// <summary>
		/// Time from last rain in seconds since power up			sec
		///
		/// </summary>
		public float RTime_1 { get; set; }

		/// <summary>
		/// Time of yesterdays last rain				sec
		///
		/// </summary>
		public float RTime_2 { get; set; }

		/// <summary>
		/// RTime_3 to RTime_9 carry no unit here; like RTime_1 and RTime_2, each is copied from the
		/// packet and read from its own column.
		/// </summary>
		public float RTime_3 { get; set; }

		public float RTime_4 { get; set; }

		public float RTime_5 { get; set; }

		public float RTime_6 { get; set; }

		public float RTime_7 { get; set; }

		public float RTime_8 { get; set; }

		public float RTime_9 { get; set; }

		public float Data35 { get; set; }

		/// <summary>
		/// Each SetXFromRow method reads one column, with a zero float passed as the default, and
		/// stores it in the matching property. The methods are public, so a single reading can be
		/// refreshed from a row without rebuilding the record.
		/// </summary>
		public void SetData1FromRow(DataRow dr)
		{
			this.Data1 = DataRowValue.GetRowValue( dr, "M_CR1000_DATA_1", (float)0 );
		}

		public void SetData2FromRow(DataRow dr)
		{
			this.Data2 = DataRowValue.GetRowValue( dr, "M_CR1000_DATA_2", (float)0 );
		}

		public void SetData3FromRow(DataRow dr)
		{
			this.Data3 = DataRowValue.GetRowValue( dr, "M_CR1000_DATA_3", (float)0 );
		}

		public void SetData4FromRow(DataRow dr)
		{
			this.Data4 = DataRowValue.GetRowValue( dr, "M_CR1000_DATA_4", (float)0 );
		}

		public void SetData5FromRow(DataRow dr)
		{
			this.Data5 = DataRowValue.GetRowValue( dr, "M_CR1000_DATA_5", (float)0 );
		}

		/// <summary>
		/// Each column name is the property name upper-cased behind the M_CR1000_ prefix; renaming
		/// a column means changing only the string in its setter.
		/// </summary>
		public void SetBattVFromRow(DataRow dr)
		{
			this.BattV = DataRowValue.GetRowValue( dr, "M_CR1000_BATTV", (float)0 );
		}

		public void SetPTempCFromRow(DataRow dr)
		{
			this.PTemp_C = DataRowValue.GetRowValue( dr, "M_CR1000_PTEMP_C", (float)0 );
		}

		public void SetAirTCFromRow(DataRow dr)
		{
			this.AirTC = DataRowValue.GetRowValue( dr, "M_CR1000_AIRTC", (float)0 );
		}

		public void SetRHFromRow(DataRow dr)
		{
			this.RH = DataRowValue.GetRowValue( dr, "M_CR1000_RH", (float)0 );
		}

		public void SetSlrWFromRow(DataRow dr)
		{
			this.SlrW = DataRowValue.GetRowValue( dr, "M_CR1000_SLRW", (float)0 );
		}

		public void SetSlrkjFromRow(DataRow dr)
		{
			this.Slrkj = DataRowValue.GetRowValue( dr, "M_CR1000_SLRKJ", (float)0 );
		}

		public void SetT107CFromRow(DataRow dr)
		{
			this.T107_C = DataRowValue.GetRowValue( dr, "M_CR1000_T107_C", (float)0 );
		}

		public void SetLWmWFromRow(DataRow dr)
		{
			this.LWmW = DataRowValue.GetRowValue( dr, "M_CR1000_LWMW", (float)0 );
		}

		public void SetLWMDryFromRow(DataRow dr)
		{
			this.LWMDry = DataRowValue.GetRowValue( dr, "M_CR1000_LWMDRY", (float)0 );
		}

		public void SetLWMConFromRow(DataRow dr)
		{
			this.LWMCon = DataRowValue.GetRowValue( dr, "M_CR1000_LWMCON", (float)0 );
		}

		public void SetLWMWetFromRow(DataRow dr)
		{
			this.LWMWet = DataRowValue.GetRowValue( dr, "M_CR1000_LWMWET", (float)0 );
		}

		public void SetVW_1FromRow(DataRow dr)
		{
			this.VW_1 = DataRowValue.GetRowValue( dr, "M_CR1000_VW_1", (float)0 );
		}

		public void SetPA_uS_1FromRow(DataRow dr)
		{
			// The column spells uS as US, following the upper-case pattern, while the property
			// keeps the name PA_uS_1.
			this.PA_uS_1 = DataRowValue.GetRowValue( dr, "M_CR1000_PA_US_1", (float)0 );
		}

		public void SetVW_2FromRow(DataRow dr)
		{
			this.VW_2 = DataRowValue.GetRowValue( dr, "M_CR1000_VW_2", (float)0 );
		}

		public void SetPA_uS_2FromRow(DataRow dr)
		{
			this.PA_uS_2 = DataRowValue.GetRowValue( dr, "M_CR1000_PA_US_2", (float)0 );
		}

		public void SetVW_3FromRow(DataRow dr)
		{
			this.VW_3 = DataRowValue.GetRowValue( dr, "M_CR1000_VW_3", (float)0 );
		}

		public void SetPA_uS_3FromRow(DataRow dr)
		{
			this.PA_uS_3 = DataRowValue.GetRowValue( dr, "M_CR1000_PA_US_3", (float)0 );
		}

		public void SetWS_msFromRow(DataRow dr)
		{
			this.WS_ms = DataRowValue.GetRowValue( dr, "M_CR1000_WS_MS", (float)0 );
		}

		public void SetWindDirFromRow(DataRow dr)
		{
			this.WindDir = DataRowValue.GetRowValue( dr, "M_CR1000_WINDDIR", (float)0 );
		}

		public void SetRain_mmFromRow(DataRow dr)
		{
			this.Rain_mm = DataRowValue.GetRowValue( dr, "M_CR1000_RAIN_MM", (float)0 );
		}

		public void SetRTime_1FromRow(DataRow dr)
		{
			// RTime values are floats, so past 16,777,216 not every whole second can be
			// represented exactly.
			this.RTime_1 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_1", (float)0 );
		}

		public void SetRTime_2FromRow(DataRow dr)
		{
			this.RTime_2 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_2", (float)0 );
		}

		public void SetRTime_3FromRow(DataRow dr)
		{
			this.RTime_3 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_3", (float)0 );

		}

		public void SetRTime_4FromRow(DataRow dr)
		{
			this.RTime_4 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_4", (float)0 );
		}

		public void SetRTime_5FromRow(DataRow dr)
		{
			this.RTime_5 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_5", (float)0 );
		}

		public void SetRTime_6FromRow(DataRow dr)
		{
			this.RTime_6 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_6", (float)0 );
		}

		public void SetRTime_7FromRow(DataRow dr)
		{
			this.RTime_7 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_7", (float)0 );
		}

		public void SetRTime_8FromRow(DataRow dr)
		{
			this.RTime_8 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_8", (float)0 );
		}

		public void SetRTime_9FromRow(DataRow dr)
		{
			this.RTime_9 = DataRowValue.GetRowValue( dr, "M_CR1000_RTIME_9", (float)0 );
		}

		public void SetData35FromRow(DataRow dr)
		{
			this.Data35 = DataRowValue.GetRowValue( dr, "M_CR1000_DATA_35", (float)0 );
		}
	}
}
