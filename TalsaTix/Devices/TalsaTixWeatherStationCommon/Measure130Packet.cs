/*
 * Decodes one fixed-layout binary measurement record into raw sensor fields and exposes them,
 * through the IMeasurePacket properties, as scaled floats. FromBytes fills the fields. It checks
 * the length against MinSize, reads each field in a set order with Packets.ReadFromReader, passes
 * the bytes that follow to a MicroDateTime, and keeps the whole array in Adat. Each property
 * getter recomputes its value on every call through one of the public static Calculate methods.
 * Measure131Packet and Measure132Packet call the same methods, so changing a formula here changes
 * their output too. Several properties return a fixed NaN, 0 or null instead of a decoded value.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{	
	/// <summary>
	/// Decode-only packet: ToBytes throws, and every value comes from the last successful FromBytes
	/// call.
	/// </summary>
	public class Measure130Packet : TalsaTix.Classes.EntityBase, ILog, TalsaTix.Communications.IPacket, IMeasurePacket
	{	
		/// <summary>
		/// Thresholds shared by CalculateLWMDry, CalculateLWMCon and CalculateLWMWet. A raw value
		/// below LEVEL_HATAR_1 is dry, one from LEVEL_HATAR_1 to LEVEL_HATAR_2 inclusive is the
		/// middle state, and one above LEVEL_HATAR_2 is wet.
		/// </summary>
		public const float LEVEL_HATAR_1 = 274;
		public const float LEVEL_HATAR_2 = 284;

		/// <summary>
		/// Coefficients of the polynomial that the CalculatePA_uS methods invert: they solve A·x² +
		/// B·x + C1 = raw for x and return the larger root.
		/// </summary>
		public const float A = 0.0007f;
		public const float B = -0.0063f;
		public const float C1 = -0.0663f;

		private BaseLogPacket _blp;

		ushort _analogVin;
		private short _at30Temp;
		private short _sht21Temp;
		private ushort _sht21RH;

		private uint _bme280_Pressure;		
		private short _bme280_Temp;
		private uint _bme280_RH;

		private int _analogSP110_Sum;
		private ushort _analogSP110_Sec;
		private short _ds1820Temp;		
		private int _analogLWS_Sum;
		
		private ushort _analogLWS_Dry_Cnt;
		private ushort _analogLWS_Con_Cnt;
		private ushort _analogLWS_Wet_Cnt;

		private ushort _analogLWS_Sec;
		
		private short _te5Wet;
		private short _ec5_1_Wet;
		private short _ec5_2_Wet;

		private ushort _impWind;
		private ushort _secWind;

		private ushort _analogWindDir;

		private ushort _impRain;
		private ushort _secRain;

		/// <summary>
		/// Filled from the bytes after all other fields. Every RTime property converts it to a
		/// DateTime again on each access.
		/// </summary>
		private MicroDateTime _dt;
		/// <summary>
		/// Nothing in this class assigns these, so they read null unless a derived class sets them.
		/// </summary>
		protected short? _szenzorAllapot2;
		protected short? _szenzorHiba2;
		
        /// <summary>
        /// Public, static and writable, so every instance shares them. GetSize and GetSizeFromBytes
        /// return them, and FromBytes rejects any shorter array.
        /// </summary>
        public static int MinSize = 60;
		public static int Size = 60;

		public Measure130Packet(BaseLogPacket blp)
		{
			_blp = blp;
			// FromBytes fills this object in place from the end of the record.
			_dt = new MicroDateTime();
		}

		/// <summary>
		/// Tenths to units: raw 10132 gives 1013.2.
		/// </summary>
		static public float CalculateData1(uint raw)
		{
			return raw / (float)10;
		}
		
		static public float CalculateData2(short raw)
		{			
			return raw / (float)100;
		}
		
		static public float CalculateData3(uint raw)
		{
			return raw / (float)100;
		}

		static public float CalculateBattV(ushort raw)
		{
			return raw * 3.8f;
		}


		/// <summary>
		/// Same as CalculateBattV but with factor 1.11, which Measure132Packet uses: raw 3000 gives
		/// 3330.
		/// </summary>
		static public float CalculateBattVNagyNode(ushort raw)
		{
			return raw * 1.11f;
		}

		static public float CalculateAirTC(short raw)
		{
			return raw / (float)100;
		}

		static public float CalculateRH(ushort raw)
		{
			return raw / (float)100;
		}
		
		/// <summary>
		/// Plain scaling with no averaging, used by Measure132Packet: raw 200 gives 1000.
		/// </summary>
		static public float CalculateSlrW(int raw)
		{
			return raw * 5f;
		}

		/// <summary>
		/// Averages a sum over its seconds count, then scales by 5. A sum of 3000 over 60 seconds
		/// gives 3000 / 60 × 5 = 250, and zero seconds gives NaN instead of a division by zero.
		/// </summary>
		static public float CalculateSlrW_OLD(int rawSum, int rawSec)
		{
			if (rawSec == 0) return float.NaN;
			return rawSum / (float)rawSec * 5;
		}

		static public float CalculateSlrkj(int raw)
		{
			return raw * 0.3f;
		}

		/// <summary>
		/// Sixteenths to units: raw 400 gives 25.0.
		/// </summary>
		static public float CalculateT107_C(short raw)
		{
			return raw / (float)16;
		}

		static public float CalculateLWmW(int raw)
		{
			return raw;		
		}

		/// <summary>
		/// For any int, exactly one of Dry, Con and Wet returns 1. For example, 270 is dry, 280 and
		/// 284 fall in the middle, and 285 is wet.
		/// </summary>
		static public float CalculateLWMDry(int raw)
		{
			return raw < LEVEL_HATAR_1 ? 1 : 0;			
		}

		static public float CalculateLWMCon(int raw)
		{
			if (raw >= LEVEL_HATAR_1 && raw <= LEVEL_HATAR_2) return 1;
			return 0;
		}

		static public float CalculateLWMWet(int raw)
		{
			return raw > LEVEL_HATAR_2 ? 1 : 0;
		}

		/// <summary>
		/// Mean of the sum per second, or NaN when the seconds count is zero.
		/// </summary>
		static public float CalculateLWMWet_OLD(int rawSum, ushort rawSec)
		{
			if (rawSec == 0) return float.NaN;
			
			return rawSum / (float)rawSec;

		}

		/// <summary>
		/// Linear map: raw 1000 gives 0.79. This variant computes in float, while VW_2 and VW_3
		/// compute in double and cast, so results can differ in the last bits.
		/// </summary>
		static public float CalculateVW_1(short raw)
		{	
			return (float) (0.00119f * raw - 0.4f);			
		}
		
		/// <summary>
		/// Positive root of A·x² + B·x + (C1 − raw) = 0. For raw 0, the discriminant is 0.00003969
		/// + 0.00018564 = 0.00022533, its root is about 0.015011, and the result is (0.0063 +
		/// 0.015011) / 0.0014 ≈ 15.22. The discriminant is negative, and the result NaN, for raw
		/// below about −0.0805.
		/// </summary>
		static public float CalculatePA_uS_1(float raw)
		{
			float x = (B*B - 4*A * (C1 - raw));

			if (x < 0) return float.NaN;

			float sq = (float)Math.Sqrt(x);

			if (sq < 0) sq *= -1;

			return (-B + sq) / (2 * A); 

		}		
	
		static public float CalculateVW_2(short raw)
		{	
			return (float)(0.00119 * raw - 0.4);			
		}

		/// <summary>
		/// Same computation as CalculatePA_uS_1, kept apart so each channel has its own entry
		/// point.
		/// </summary>
		static public float CalculatePA_uS_2(float raw)
		{
			float x = (B*B - 4*A * (C1 - raw));

			if (x < 0) return float.NaN;

			float sq = (float)Math.Sqrt(x);

			if (sq < 0) sq *= -1;

			return (-B + sq) / (2 * A); 

		}

        static public float CalculateVW_3(short raw)
		{	
			return (float) (0.00119 * raw - 0.4);			
		}		

		static public float CalculatePA_uS_3(float raw)
		{
			float x = (B*B - 4*A * (C1 - raw));

			if (x < 0) return float.NaN;

			float sq = (float)Math.Sqrt(x);
			if (sq < 0) sq *= -1;

			return (-B + sq) / (2 * A); 

		}

		/// <summary>
		/// Sixtieths to units: raw 120 gives 2.0.
		/// </summary>
		static public float CalculateWS_ms(ushort raw)
		{
			return raw / (float)60;			
		}

		/// <summary>
		/// Clamps raw to 450..2800, then spreads that span over 360 degrees at 2350 / 360 ≈ 6.528
		/// counts per degree. For example, raw 1625 gives 1175 / 6.528 = 180.
		/// </summary>
		static public float CalculateWindDir(ushort raw)
		{
			if (raw > 2800) raw = 2800;
			if (raw < 450) raw = 450;
			// The clamp above keeps this subtraction from wrapping the ushort.
			ushort raw2 = (ushort)(raw - 450);
			float b = (2800 - 450) / (float)360;			
			float v = raw2/b;
			// Values above 359, from about raw 2794 up to the 2800 limit, which gives exactly 360,
			// wrap to 0.
			if (v > 359) v = 0;
			return v;			
		}

		/// <summary>
		/// Each count is 0.2, so raw 5 gives 1.0.
		/// </summary>
		static public float CalculateRain_mm(ushort raw)
		{
			return (float)(0.2 * raw);
		}

		/// <summary>
		/// Converts _dt anew on every read, so the nine RTime properties convert it nine times.
		/// </summary>
		private DateTime DatumIdo
		{
			get { return _dt.ToDateTime(); }
		}


		#region IMeasurePacket Members

		public float Data1
		{
			get { return CalculateData1(_bme280_Pressure); }
		}

		public float Data2 
		{
			get { return CalculateData2(_bme280_Temp); } 
		}
		
		public float Data3 
		{
			get { return CalculateData3(_bme280_RH); }
		}
		
		public float Data4
		{ 
			get { return float.NaN; }
		}
		
		public float Data5
		{ 
			get { return float.NaN; }
		}
		
		public float BattV
        {
            get { return CalculateBattV(_analogVin); }
        }
		
		/// <summary>
		/// Returns the raw stored value with no scaling.
		/// </summary>
		public float PTemp_C
        {
            get { return _at30Temp; }
        }

        public float AirTC
        { 
            get { return CalculateAirTC(_sht21Temp); }
        }

        public float RH
        {
            get { return CalculateRH(_sht21RH); }
        }

		public float SlrW
		{
			// Uses the sum-per-second average, so it is NaN whenever _analogSP110_Sec is zero.
			// Slrkj scales the same sum directly.
			get { return CalculateSlrW_OLD(_analogSP110_Sum, _analogSP110_Sec); }
		}

		public float Slrkj
		{
			get { return CalculateSlrkj(_analogSP110_Sum); }
		}

		public float T107_C
        {
			get { return CalculateT107_C(_ds1820Temp); }
		}

		public float LWmW
		{
			// These return NaN even though FromBytes reads the _analogLWS fields; those fields
			// appear only in ToStringAll.
			get { return float.NaN; }
		}

		public float LWMDry 
		{
			get { return float.NaN; }			
		}

		public float LWMCon 
		{
			get { return float.NaN; }
		}
		
		public float LWMWet 
		{
			get { return float.NaN; }	
		}
		
		public float VW_1
		{
			get { return CalculateVW_1(_te5Wet); }
		}

		public float PA_uS_1
		{
			get { return CalculatePA_uS_1(VW_1); }
		}

		public float VW_2
		{
			get { return CalculateVW_2(_ec5_1_Wet); }
		}

		public float PA_uS_2
		{
			get { return CalculatePA_uS_2(VW_2); }
		}

		public float VW_3
		{
			get { return CalculateVW_3(_ec5_2_Wet); }
		}

		public float PA_uS_3
		{
			get { return CalculatePA_uS_3(VW_3); }
		}

		public float WS_ms
		{
			get{ return float.NaN; }
		}

		public float WindDir
		{
			get { return CalculateWindDir(_analogWindDir); }
		}

		public float Rain_mm
		{
			get { return CalculateRain_mm(_impRain); }
		}

		public float RTime_1
		{
   			get { return DatumIdo.Year; }
		}

		public float RTime_2
		{
   			get { return DatumIdo.Month; }
		}

		public float RTime_3
		{
			get { return DatumIdo.Day; }
		}
		
		public float RTime_4
		{
			get { return DatumIdo.Hour; }
		}

		public float RTime_5
		{
			get { return DatumIdo.Minute; }
		}

		public float RTime_6
		{
			get { return DatumIdo.Second; }
		}

		public float RTime_7
		{
			get { return float.NaN; }
		}

		public float RTime_8
		{
			// DayOfWeek numbers Sunday as 0, so adding 1 gives Sunday 1 through Saturday 7.
			get { return (int)DatumIdo.DayOfWeek + 1; }
		}

		public float RTime_9
		{
			get { return DatumIdo.DayOfYear; }
		}

		public float Data35
		{
			get { return float.NaN; }
		}

		public short SzenzorAllapot
		{
			// Fixed 0; this record carries no status or error word.
			get { return 0; }
		}

        public short SzenzorHiba
		{
			get { return 0; }
		}

		public float AirTC2
		{
			get { return float.NaN; }
		}

		public float RH2
		{
			get { return float.NaN; }
		}

		public int? Frost
		{
			get { return null; }
		}

		public short? SzenzorAllapot2
		{
			get { return _szenzorAllapot2; }
		}

		public short? SzenzorHiba2
		{
			get { return _szenzorHiba2; }
		}

		public float T107_C_2	
        {
            get { return float.NaN; }
        }
        
		public float T107_C_3	
        {
            get { return float.NaN; }
        }

        public float WEC_1
        {
            get { return float.NaN; }
        }

        public float WEC_2
        {
            get { return float.NaN; }
        }

        public float WP_1
        {
            get { return float.NaN; }
        }

        public float WP_2
        {
            get { return float.NaN; }
        }
		
		#endregion

		private byte[] _adat;
		public byte[] Adat
		{
			get { return _adat; }
			set
			{
				// Reference comparison; the array is stored without copying.
				if (_adat != value)
				{
					_adat = value;					
				}
			}
		}
		
		#region ILog Members

		/// <summary>
		/// Logs the raw field values rather than the scaled ones. WS_ms is always NaN in this
		/// class.
		/// </summary>
		public string ToStringAll()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("_analogVin: {0} ", _analogVin);
			sb.AppendFormat("_at30Temp: {0} ", _at30Temp);
			sb.AppendFormat("_sht21Temp: {0} ", _sht21Temp);
			sb.AppendFormat("_sht21RH: {0} ", _sht21RH);
			sb.AppendFormat("_bme280_Pressure: {0} ", _bme280_Pressure);
			sb.AppendFormat("_bme280_Temp: {0} ", _bme280_Temp);
			sb.AppendFormat("_bme280_RH: {0} ", _bme280_RH);
			sb.AppendFormat("_analogSP110_Sum: {0} ", _analogSP110_Sum);
			sb.AppendFormat("_analogSP110_Sec: {0} ", _analogSP110_Sec);
			sb.AppendFormat("_ds1820Temp: {0} ", _ds1820Temp);
			sb.AppendFormat("_analogLWS_Sum: {0} ", _analogLWS_Sum);
			sb.AppendFormat("_analogLWS_Dry_Cnt: {0} ", _analogLWS_Dry_Cnt);
			sb.AppendFormat("_analogLWS_Con_Cnt: {0} ", _analogLWS_Con_Cnt);
			sb.AppendFormat("_analogLWS_Wet_Cnt: {0} ", _analogLWS_Wet_Cnt);
			sb.AppendFormat("_analogLWS_Sec: {0} ", _analogLWS_Sec);
			sb.AppendFormat("_te5Wet: {0} ", _te5Wet);
			sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
			sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
			sb.AppendFormat("IMPWind: {0} ", _impWind);
			sb.AppendFormat("SecWind: {0} ", _secWind);
			sb.AppendFormat("WM_ms: {0} ", WS_ms);
			sb.AppendFormat("_analogWindDir: {0} ", _analogWindDir);
			sb.AppendFormat("_impRain: {0} ", _impRain);
			sb.AppendFormat("_secRain: {0} ", _secRain);
			return sb.ToString();
		}

		#endregion

		#region IPacket Members

		public virtual int GetSize()
		{
			return Size;
		}

		public virtual int GetSizeFromBytes()
		{
			return MinSize;
		}
		/// <summary>
		/// Encoding is not supported; the packet is decode-only.
		/// </summary>
		public virtual byte[] ToBytes()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Throws ArgumentNullException for null and PacketException when the array is shorter than
		/// GetSizeFromBytes(). Because that call is virtual, a derived class can raise the minimum.
		/// </summary>
		public virtual void FromBytes(byte[] data)
		{
			var minsize = GetSizeFromBytes(); ;

			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < minsize)
				throw new TalsaTix.Communications.PacketException("A 'data' mérete túl kicsi.");

			// The read order below is the record's byte layout; reordering these calls shifts
			// every later field.
			using (MemoryStream mem = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(mem);
				
				Packets.ReadFromReader(reader, ref _analogVin);
				Packets.ReadFromReader(reader, ref _at30Temp);
				Packets.ReadFromReader(reader, ref _sht21Temp);
				Packets.ReadFromReader(reader, ref _sht21RH);

				Packets.ReadFromReader(reader, ref _bme280_Pressure);
				Packets.ReadFromReader(reader, ref _bme280_Temp);
				Packets.ReadFromReader(reader, ref _bme280_RH);

				Packets.ReadFromReader(reader, ref _analogSP110_Sum);
				Packets.ReadFromReader(reader, ref _analogSP110_Sec);
				Packets.ReadFromReader(reader, ref _ds1820Temp);
				Packets.ReadFromReader(reader, ref _analogLWS_Sum);

				// The seconds count is read before the three counters, unlike the order in which
				// the fields are declared.
				Packets.ReadFromReader(reader, ref _analogLWS_Sec);
				Packets.ReadFromReader(reader, ref _analogLWS_Dry_Cnt);
				Packets.ReadFromReader(reader, ref _analogLWS_Con_Cnt);
				Packets.ReadFromReader(reader, ref _analogLWS_Wet_Cnt);

				Packets.ReadFromReader(reader, ref _te5Wet);
				Packets.ReadFromReader(reader, ref _ec5_1_Wet);
				Packets.ReadFromReader(reader, ref _ec5_2_Wet);

				Packets.ReadFromReader(reader, ref _impWind);
				Packets.ReadFromReader(reader, ref _secWind);

				Packets.ReadFromReader(reader, ref _analogWindDir);

				Packets.ReadFromReader(reader, ref _impRain);
				Packets.ReadFromReader(reader, ref _secRain);

				// Passes the next GetSizeFromBytes() bytes of the MicroDateTime to it; any bytes
				// after that are ignored.
				_dt.FromBytes(reader.ReadBytes(_dt.GetSizeFromBytes()));				
			}

			// Runs only if every read succeeded. If a read throws, earlier fields keep their new
			// values while Adat keeps the old array.
			Adat = data;			
		}

		#endregion
	}
}
