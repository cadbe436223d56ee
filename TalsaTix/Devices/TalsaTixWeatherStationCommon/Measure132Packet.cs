/*
 * Decodes a record that starts with the same seven short fields, in the same order, as
 * Measure131Packet. It continues with _analog_Pirano, _analog_Vin, wind direction, rain and wind
 * pulse counts, and three BME readings. Every scaled property goes through the public static
 * Calculate methods of Measure130Packet. Here the air temperature and humidity come from the BME
 * fields, and the battery value uses CalculateBattVNagyNode. As in Measure131Packet, the RTime
 * properties read their date from the BaseLogPacket given to the constructor. FromBytes checks the
 * length, reads the fields in wire order and keeps the array in Adat.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{	
	public class Measure132Packet : TalsaTix.Classes.EntityBase, ILog, TalsaTix.Communications.IPacket, IMeasurePacket
	{
		/// <summary>
		/// The RTime properties dereference this object, so it must be non-null before they are
		/// read.
		/// </summary>
		private BaseLogPacket _blp;
		

		private short _szenzorAllapot;
		private short _szenzorHiba;
		private short _ec5_1_Wet;
		private short _ec5_2_Wet;
		private short _ec5_3_Wet;
		private short _analogLWS;
		private short _ds1820_Temp;
		

		/// <summary>
		/// Extension fields, read after the seven fields shared with Measure131Packet.
		/// </summary>
		private short _analog_Pirano;
		private ushort _analog_Vin;
		private ushort _analog_Winddir;
		private ushort _imp_Rain;
		private ushort _imp_Wind;

		/// <summary>
		/// Pressure here is a ushort, widened to uint when passed to CalculateData1.
		/// </summary>
		private ushort _bme_Pressure;
		private short _bme_Temp;
		private ushort _bme_RH;

		protected short? _szenzorAllapot2;
		protected short? _szenzorHiba2;

        /// <summary>
        /// Public, static and writable, so every instance shares them. FromBytes rejects arrays
        /// shorter than MinSize.
        /// </summary>
        public static int MinSize = 30;
		public static int Size = 30;

		public Measure132Packet(BaseLogPacket blp)
		{
			_blp = blp;			
		}

		public DateTime DatumIdo
        {
			get { return _blp.DTDatumIdo; }
		}
		#region IMeasurePacket Members

		public float Data1
		{
			// Tenths to units: raw 10132 gives 1013.2.
			get { return Measure130Packet.CalculateData1(_bme_Pressure); }
		}

		public float Data2 
		{
			get { return float.NaN; } 
		}

		public float Data3 
		{
			get { return float.NaN; }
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
			// Factor 1.11 rather than the 3.8 of CalculateBattV: raw 3000 gives 3330.
			get { return Measure130Packet.CalculateBattVNagyNode(_analog_Vin); }
        }
		
		public float PTemp_C
        {			 
			get { return float.NaN; }
        }

        public float AirTC
        { 
			// Hundredths from the BME fields: raw 2150 gives 21.5 and raw 5500 gives 55.0 for RH.
			get { return Measure130Packet.CalculateAirTC(_bme_Temp); }
        }

        public float RH
        {
			get { return Measure130Packet.CalculateRH(_bme_RH); }
        }
		
		public float SlrW
        {
			// Direct scaling with no per-second averaging: raw 200 gives 1000. Slrkj gives 60 for
			// the same raw value.
			get { return Measure130Packet.CalculateSlrW(_analog_Pirano); }
        }
		
		public float Slrkj
		{
			get { return Measure130Packet.CalculateSlrkj(_analog_Pirano); }
		}

		public float T107_C
        {			
			get { return Measure130Packet.CalculateT107_C(_ds1820_Temp); }
		}

		public float LWmW
		{			
			get { return Measure130Packet.CalculateLWmW(_analogLWS); }
		}

		public float LWMDry 
		{
			get { return Measure130Packet.CalculateLWMDry(_analogLWS); }			
		}

		public float LWMCon 
		{
			get { return Measure130Packet.CalculateLWMCon(_analogLWS); }
		}
		
		public float LWMWet 
		{			
			get { return Measure130Packet.CalculateLWMWet(_analogLWS);  }
		}
		
		public float VW_1
		{
			get { return Measure130Packet.CalculateVW_1(_ec5_1_Wet); }
		}

		public float PA_uS_1
		{
			get { return Measure130Packet.CalculatePA_uS_1(VW_1); }
		}

		public float VW_2
		{
			get { return Measure130Packet.CalculateVW_2(_ec5_2_Wet); }
		}

		public float PA_uS_2
		{
			get { return Measure130Packet.CalculatePA_uS_2(VW_2); }
		}

		public float VW_3
		{
			get { return Measure130Packet.CalculateVW_3(_ec5_3_Wet); }
		}

		public float PA_uS_3
		{
			get { return Measure130Packet.CalculatePA_uS_3(VW_3); }
		}

		public float WS_ms
		{
			// Sixtieths to units: raw 120 gives 2.0.
			get{ return Measure130Packet.CalculateWS_ms(_imp_Wind); }
		}

		public float WindDir
		{
			// Clamped to 450..2800 and mapped to 0..359 degrees, so raw 1625 gives 180.
			get { return Measure130Packet.CalculateWindDir(_analog_Winddir); }
		}

		public float Rain_mm
		{
			// Each pulse is 0.2, so raw 5 gives 1.0.
			get { return Measure130Packet.CalculateRain_mm(_imp_Rain); }
		}

		public float RTime_1
		{
			get { return (int)DatumIdo.Year; }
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
			// Sunday maps to 1 and Saturday to 7.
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
			get { return _szenzorAllapot; }
		}
        
		public short SzenzorHiba
		{
			get { return _szenzorHiba; }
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
			// Nothing in this class assigns these, so they read null unless a derived class sets
			// them.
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
				if (_adat != value)
				{
					_adat = value;					
				}
			}
		}
		
		#region ILog Members

		/// <summary>
		/// Logs only the seven shared fields; the extension fields read after them are not
		/// included.
		/// </summary>
		public string ToStringAll()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("_szenzorAllapot: {0} ", _szenzorAllapot);
			sb.AppendFormat("_szenzorHiba: {0} ", _szenzorHiba);
			sb.AppendFormat("_analogLWS: {0} ", _analogLWS);
			sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
			sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
			sb.AppendFormat("_ec5_3_Wet: {0} ", _ec5_3_Wet);
			sb.AppendFormat("_ds1820_Temp: {0} ", _ds1820_Temp);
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
		/// Decode-only; encoding throws.
		/// </summary>
		public virtual byte[] ToBytes()
		{
			throw new NotSupportedException();
		}

		public virtual void FromBytes(byte[] data)
		{
			// Virtual, so a derived class can raise the minimum. A null array throws
			// ArgumentNullException and a shorter one throws PacketException.
			var minsize = GetSizeFromBytes(); ;

			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < minsize)
				throw new TalsaTix.Communications.PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream mem = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(mem);
				
				// The first seven reads match Measure131Packet exactly; the extension fields
				// follow in the order below.
				Packets.ReadFromReader(reader, ref _szenzorAllapot);
				Packets.ReadFromReader(reader, ref _szenzorHiba);
				Packets.ReadFromReader(reader, ref _ec5_1_Wet);
				Packets.ReadFromReader(reader, ref _ec5_2_Wet);
				Packets.ReadFromReader(reader, ref _ec5_3_Wet);
				Packets.ReadFromReader(reader, ref _analogLWS);
				Packets.ReadFromReader(reader, ref _ds1820_Temp);

				Packets.ReadFromReader(reader, ref _analog_Pirano);
				Packets.ReadFromReader(reader, ref _analog_Vin);
				Packets.ReadFromReader(reader, ref _analog_Winddir);
				Packets.ReadFromReader(reader, ref _imp_Rain);
				Packets.ReadFromReader(reader, ref _imp_Wind);
				Packets.ReadFromReader(reader, ref _bme_Pressure);
				Packets.ReadFromReader(reader, ref _bme_Temp);
				Packets.ReadFromReader(reader, ref _bme_RH);
			}

			// Stored only after every read succeeds; a failed read leaves the previous array here.
			Adat = data;			
		}

		#endregion
	}
}
