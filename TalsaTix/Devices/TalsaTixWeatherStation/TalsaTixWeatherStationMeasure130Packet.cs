/*
 * Decodes a fixed-layout measurement packet from the weather station and turns its raw sensor
 * counters into scaled readings. FromBytes checks the length, reads each raw field in wire order
 * from a BinaryReader, then the timestamp, and finally keeps the source array in Adat. The reading
 * properties compute their values from those fields on every call, so they reflect the last
 * successful FromBytes. The packet only goes one way: it can be parsed, but ToBytes throws.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Classes;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
	public class TalsaTixWeatherStationMeasure130Packet : EntityBase, ILog, Communications.IPacket
	{

		/// <summary>
		/// Raw values as received, filled only by FromBytes and in the order listed there; for the
		/// leaf-wetness counters that order differs from the declaration order here.
		/// </summary>
		System.UInt16 _analogVin;
		System.Int16 _at30Temp;
		System.Int16 _sht21Temp;
		System.UInt16 _sht21RH;
		System.UInt32 _bme280_Pressure;
		System.Int16 _bme280_Temp;
		System.UInt32 _bme280_RH;
		System.Int32 _analogSP110_Sum;
		System.UInt16 _analogSP110_Sec;
		System.Int16 _ds1820Temp;
		System.Int32 _analogLWS_Sum;
		System.UInt16 _analogLWS_Dry_Cnt;
		System.UInt16 _analogLWS_Con_Cnt;
		System.UInt16 _analogLWS_Wet_Cnt;
		System.UInt16 _analogLWS_Sec;
		System.Int16 _te5Wet;
		System.Int16 _ec5_1_Wet;
		System.Int16 _ec5_2_Wet;
		System.UInt16 _impWind;
		System.UInt16 _secWind;
		System.UInt16 _analogWindDir;
		System.UInt16 _impRain;
		System.UInt16 _secRain;
		/// <summary>
		/// Created in the constructor so DatumIdo and FromBytes have an instance to work on;
		/// FromBytes fills it from the bytes that follow the raw fields.
		/// </summary>
		MicroDateTime _dt;
		
		public const float LEVEL_HATAR_1 = 274;
		public const float LEVEL_HATAR_2 = 284;
		public const float A = 0.0007f;
		public const float B = -0.0063f;
		public const float C1 = -0.0663f;

		private DateTime DatumIdo
		{
			get{
				// Converted from _dt again on every access, so each RTime property below does its
				// own conversion.
				return _dt.ToDateTime();
			}
		}

		public TalsaTixWeatherStationMeasure130Packet()
			:base()
		{
			_dt = new MicroDateTime();
		}

		public float Data1{
			get{
				// Example: raw 101325 gives 1013.25.
				return ((float)_bme280_Pressure / 100f);
			}
		}

		public float Data2{
			get{
				// Signed raw value in hundredths, e.g. 2150 gives 21.5 and -500 gives -5.
				return _bme280_Temp / 100f;
			}
		}

		public float Data3{
			get{
				// Example: raw 45000 gives 45.
				return ((float)_bme280_RH / 1000f);
			}
		}

		public float Data4{
			get{
				return 0;
			}
		}

		public float Data5{
			get{
				return 0;
			}
		}

		public float BattV {
			get {
				// Example: raw 3700 gives 3.7.
				return _analogVin / 1000.0f;
			}
		}

		public float PTemp_C {
			get {
				return _at30Temp;
			}
		}

		public float AirTC {
			get {
				// Computes 175.72 · raw / 65536 − 46.85; raw 26214 gives 0.4 · 175.72 − 46.85 ≈
				// 23.44.
				return -46.85f + (float)(175.72f * (_sht21Temp / 65536.0f));
			}
		}

		public float RH {
			get {
				// Computes 125 · raw / 65536 − 6; raw 32768 gives 62.5 − 6 = 56.5.
				return -6f + 125f * (_sht21RH / (float)(65536.0f));
			}
		}

		public float SlrW {
			get {
				// Averages the summed samples over the seconds they cover, then multiplies by 5: a
				// sum of 1000 over 100 s gives 50. With no seconds recorded the result is NaN, so
				// there is no division by zero.
				if (_analogSP110_Sec == 0) return float.NaN;
				else return (float)_analogSP110_Sum / (float)_analogSP110_Sec * 5f;
			}
		}

		public float Slrkj {
			get {
				// Scales the plain sum with no time division; a sum of 4000 gives 100.
				return _analogSP110_Sum * 0.025f;
			}
		}

		public float T107_C {
			get {
				// Raw value in sixteenths; 400 gives 25.
				return (float)_ds1820Temp / 16;
			}
		}

		public float LWmW {
			get {
				// Mean of the summed samples per second, e.g. 600 over 60 s gives 10.
				return (float)_analogLWS_Sum / (float)_analogLWS_Sec;
			}
		}

		public float LWMDry {
			get {
				if (_analogLWS_Sec == 0) return float.NaN;
				// Fraction of the interval's seconds counted as dry, e.g. 30 of 60 gives 0.5.
				// LWMCon and LWMWet follow the same pattern, and all three return NaN when no
				// seconds were recorded.
				return (float)_analogLWS_Dry_Cnt / (float)_analogLWS_Sec;
			}
		}

		public float LWMCon {
			get {
				if (_analogLWS_Sec == 0) return float.NaN;
				return (float)_analogLWS_Con_Cnt / (float)_analogLWS_Sec;
			}
		}

		public float LWMWet {
			get {
				if (_analogLWS_Sec == 0) return float.NaN;
				return (float)_analogLWS_Wet_Cnt / (float)_analogLWS_Sec;
			}
		}

		public float VW_1 {
			get {
				// Linear scaling of the raw reading; raw 1000 gives 1.19 − 0.4 = 0.79.
				return (float)(0.00119f * _te5Wet - 0.4f);
			}
		}

		public float PA_uS_1	//MicroSiemens/m
		{
			get {
				// Solves A·x² + B·x + (C1 − VW_1) = 0 for its larger root, and a negative
				// discriminant gives NaN. Example: VW_1 = 0.79 gives b24ac ≈ 0.002437, a root of ≈
				// 0.04937 and a result of (0.0063 + 0.04937) / 0.0014 ≈ 39.76.
				float b24ac = ((float)(B * B) - 4 * A * (C1 - VW_1));
				if (b24ac < 0) {
					return float.NaN;
				}
				float Pa = (float)Math.Sqrt(b24ac);
				if (Pa < 0) Pa = Pa * -1;
				return (-B + Pa) / (2 * A);
			}
		}

		public float VW_2 {
			get {
				return (float)(0.00119 * _ec5_1_Wet - 0.4);
			}
		}

		public float PA_uS_2 { //MicroSiemens/m
			get {
				// Same quadratic as PA_uS_1, applied to VW_2; PA_uS_3 repeats it for VW_3, which
				// comes from _ec5_2_Wet.
				float b24ac = ((float)(B * B) - 4 * A * (C1 - VW_2));
				if (b24ac < 0) {
					return float.NaN;
				}
				float Pa = (float)Math.Sqrt(b24ac);
				if (Pa < 0) Pa = Pa * -1;
				return (-B + Pa) / (2 * A);
			}
		}

		public float VW_3 {
			get {
				return (float)(0.00119 * _ec5_2_Wet - 0.4);
			}
		}

		public float PA_uS_3	//MicroSiemens/m
		{
			get {
				float b24ac = ((float)(B * B) - 4 * A * (C1 - VW_3));
				if (b24ac < 0) {
					return float.NaN;
				}
				float Pa = (float)Math.Sqrt(b24ac);
				if (Pa < 0) Pa = Pa * -1;
				return (-B + Pa) / (2 * A);
			}
		}

		public float WS_ms {
			get {
				// Impulses per second: 120 impulses in 60 s give 2. With no seconds counted the
				// result is NaN.
				if (_secWind == 0) return float.NaN;
				else return (float)_impWind / (float)_secWind;
			}
		}

		public float WindDir {
			get {
				// Raw readings above 3700 report 0. Below that, the value is offset by 50 and
				// mapped through 900·v / (13200 − v), so raw 1000 gives 945000 / 12150 ≈ 77.8 and
				// raw 3700 gives about 357.1.
				if (3700 < _analogWindDir) return 0;
				else {
					return (float)(900 * (_analogWindDir + 50)) / (13200 - (_analogWindDir + 50));
				}
			}
		}

		public float Rain_mm {
			get {
				// Each impulse counts 0.2, so 15 impulses give 3.0.
				return (float)(0.2 * _impRain);
			}
		}

		#region Dátum

		public float RTime_1 {
			get {
				return (float)(DatumIdo.Year);
			}
		}

		public float RTime_2 {
			get {
				return (float)(DatumIdo.Month);
			}
		}

		public float RTime_3 {
			get {
				return (float)(DatumIdo.Day);
			}
		}

		public float RTime_4 {
			get {
				return (float)(DatumIdo.Hour);
			}
		}

		public float RTime_5 {
			get {
				return (float)(DatumIdo.Minute);
			}
		}

		public float RTime_6 {
			get {
				return (float)(DatumIdo.Second);
			}
		}

		public float RTime_7 {
			get {
				return 0;
			}
		}

		public float RTime_8 {
			get {
				// DayOfWeek counts Sunday as 0, so this yields 1 for Sunday through 7 for
				// Saturday.
				return (float)DatumIdo.DayOfWeek + 1;
			}
		}

		public float RTime_9 {
			get {
				return (float)DatumIdo.DayOfYear;
			}
		}

		public float Data35
		{
			get{
				return 0;
			}
		}
		#endregion
		
		private	byte[] _adat;

		public byte[] Adat
		{
			get { return _adat; }
			set {
				// Compares references only, so assigning the same array again changes nothing.
				if(_adat != value){
					_adat = value;
				}
			}
		}


	
		/// <summary>
		/// Dumps the raw counters for logging plus the computed wind speed; the timestamp is not
		/// included.
		/// </summary>
		public string ToStringAll()
		{
			var sb = new StringBuilder();

			sb.AppendFormat("_analogVin: {0} ", this._analogVin);
			sb.AppendFormat("_at30Temp: {0} ", this._at30Temp);
			sb.AppendFormat("_sht21Temp: {0} ", this._sht21Temp);
			sb.AppendFormat("_sht21RH: {0} ", this._sht21RH);
			sb.AppendFormat("_bme280_Pressure: {0} ", this._bme280_Pressure);
			sb.AppendFormat("_bme280_Temp: {0} ", this._bme280_Temp);
			sb.AppendFormat("_bme280_RH: {0} ", this._bme280_RH);
			sb.AppendFormat("_analogSP110_Sum: {0} ", this._analogSP110_Sum);
			sb.AppendFormat("_analogSP110_Sec: {0} ", this._analogSP110_Sec);
			sb.AppendFormat("_ds1820Temp: {0} ", this._ds1820Temp);
			sb.AppendFormat("_analogLWS_Sum: {0} ", this._analogLWS_Sum);
			sb.AppendFormat("_analogLWS_Dry_Cnt: {0} ", this._analogLWS_Dry_Cnt);
			sb.AppendFormat("_analogLWS_Con_Cnt: {0} ", this._analogLWS_Con_Cnt);
			sb.AppendFormat("_analogLWS_Wet_Cnt: {0} ", this._analogLWS_Wet_Cnt);
			sb.AppendFormat("_analogLWS_Sec: {0} ", this._analogLWS_Sec);
			sb.AppendFormat("_te5Wet: {0} ", this._te5Wet);
			sb.AppendFormat("_ec5_1_Wet: {0} ", this._ec5_1_Wet);
			sb.AppendFormat("_ec5_2_Wet: {0} ", this._ec5_2_Wet);
			sb.AppendFormat("IMPWind: {0} ", this._impWind);
			sb.AppendFormat("SecWind: {0} ", this._secWind);
			sb.AppendFormat("WM_ms: {0} ", WS_ms);
			sb.AppendFormat("_analogWindDir: {0} ", this._analogWindDir);
			sb.AppendFormat("_impRain: {0} ", this._impRain);
			sb.AppendFormat("_secRain: {0} ", this._secRain);

			return sb.ToString();
			}
				
		
		
		
		
		/// <summary>
		/// Both are 60. FromBytes uses MinSize, through GetSizeFromBytes, as the shortest data it
		/// accepts.
		/// </summary>
		public static int MinSize = 60;
		public static int Size = 60;
		
		public virtual int GetSize()
		{	
			return Size;
		}
		
		public virtual int GetSizeFromBytes()
		{	
			return MinSize;
		}
		
		public virtual byte[] ToBytes()
		{	
			throw new NotSupportedException();
		}
		
		public virtual void FromBytes(byte[] data)
		{
			int min = GetSizeFromBytes();
			// A null array or one shorter than MinSize is rejected before any field is
			// overwritten.
			if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < min) throw new Communications.PacketException("A 'data' mérete túl kicsi.");
			using(MemoryStream mem = new MemoryStream(data)){
				BinaryReader read = new BinaryReader(mem);
				// This sequence is the wire layout. _analogLWS_Sec is read before the three LWS
				// count fields, unlike the declaration order and ToStringAll, so keep this order
				// when editing.
				Communications.Packets.ReadFromReader(read, ref _analogVin);
				Communications.Packets.ReadFromReader(read, ref _at30Temp);
				Communications.Packets.ReadFromReader(read, ref _sht21Temp);
				Communications.Packets.ReadFromReader(read, ref _sht21RH);
				Communications.Packets.ReadFromReader(read, ref _bme280_Pressure);
				Communications.Packets.ReadFromReader(read, ref _bme280_Temp);
				Communications.Packets.ReadFromReader(read, ref _bme280_RH);
				Communications.Packets.ReadFromReader(read, ref _analogSP110_Sum);
				Communications.Packets.ReadFromReader(read, ref _analogSP110_Sec);
				Communications.Packets.ReadFromReader(read, ref _ds1820Temp);
				Communications.Packets.ReadFromReader(read, ref _analogLWS_Sum);
				Communications.Packets.ReadFromReader(read, ref _analogLWS_Sec);
				Communications.Packets.ReadFromReader(read, ref _analogLWS_Dry_Cnt);
				Communications.Packets.ReadFromReader(read, ref _analogLWS_Con_Cnt);
				Communications.Packets.ReadFromReader(read, ref _analogLWS_Wet_Cnt);
				Communications.Packets.ReadFromReader(read, ref _te5Wet);
				Communications.Packets.ReadFromReader(read, ref _ec5_1_Wet);
				Communications.Packets.ReadFromReader(read, ref _ec5_2_Wet);
				Communications.Packets.ReadFromReader(read, ref _impWind);
				Communications.Packets.ReadFromReader(read, ref _secWind);
				Communications.Packets.ReadFromReader(read, ref _analogWindDir);
				Communications.Packets.ReadFromReader(read, ref _impRain);
				Communications.Packets.ReadFromReader(read, ref _secRain);
				// The timestamp takes as many bytes as MicroDateTime reports it needs, directly
				// after the last raw field.
				_dt.FromBytes(read.ReadBytes(_dt.GetSizeFromBytes()));
			}
			// Adat is set only after every read has succeeded, so a read that throws leaves the
			// previous array in place.
			Adat = data;
		}
		
	}
}
