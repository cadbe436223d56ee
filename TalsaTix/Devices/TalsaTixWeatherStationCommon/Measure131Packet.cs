/*
 * Decodes a short record of seven short readings and exposes them through IMeasurePacket: a status
 * word, an error word, three _ec5 channels, one _analogLWS channel and a _ds1820 temperature. All
 * conversions reuse the public static Calculate methods of Measure130Packet, so the two classes
 * share formulas and thresholds. The record has no time stamp of its own, so the RTime properties
 * take the date from the BaseLogPacket given to the constructor. FromBytes fills the fields in
 * wire order, then keeps the array in Adat. Properties for sensors this record lacks return NaN or
 * null.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{	
	public class Measure131Packet : TalsaTix.Classes.EntityBase, ILog, TalsaTix.Communications.IPacket, IMeasurePacket
	{	
		/// <summary>
		/// The RTime properties dereference this object, so a null here makes them throw
		/// NullReferenceException.
		/// </summary>
		private BaseLogPacket _blp;
		

		private short _szenzorAllapot;
		private short _szenzorHiba;
		private short _ec5_1_Wet;
		private short _ec5_2_Wet;
		private short _ec5_3_Wet;
		private short _analogLWS;
		private short _ds1820_Temp;
		protected short? _szenzorAllapot2;
		protected short? _szenzorHiba2;
		
        /// <summary>
        /// Public, static and writable, so every instance shares them. FromBytes rejects arrays
        /// shorter than MinSize.
        /// </summary>
        public static int MinSize = 14;
		public static int Size = 14;

		public Measure131Packet(BaseLogPacket blp)
		{
			_blp = blp;			
		}

		/// <summary>
		/// Read from the base log packet on every access, not from this record's bytes.
		/// </summary>
		public DateTime DatumIdo
        {
			get { return _blp.DTDatumIdo; }
		}
		#region IMeasurePacket Members

		public float Data1
		{
			get { return float.NaN; }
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
            get { return float.NaN; }
        }
		
		public float PTemp_C
        {
            get { return float.NaN; }
        }

        public float AirTC
        { 
            get { return float.NaN; }
        }

        public float RH
        {
            get { return float.NaN; }
        }
		
		public float SlrW
        {
			get { return float.NaN; }
		}
		
		public float Slrkj
		{
			get { return float.NaN; }
		}

		/// <summary>
		/// Sixteenths to units: raw 400 gives 25.0.
		/// </summary>
		public float T107_C
        {
			get { return Measure130Packet.CalculateT107_C(_ds1820_Temp); }
		}

		public float LWmW
		{
			get { return Measure130Packet.CalculateLWmW(_analogLWS); }
		}

		/// <summary>
		/// Dry, Con and Wet classify the same _analogLWS value, so exactly one of them is 1. For
		/// example, raw 280 gives Con 1 and the other two 0.
		/// </summary>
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
		
		/// <summary>
		/// Channel mapping: _ec5_1 feeds VW_1, _ec5_2 feeds VW_2 and _ec5_3 feeds VW_3. Each PA_uS
		/// value is computed from its VW value, so a NaN there follows from VW.
		/// </summary>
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
			get{ return float.NaN; }
		}

		public float WindDir
		{
			get { return float.NaN; }
		}

		public float Rain_mm
		{
			get { return float.NaN; }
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
        
		/// <summary>
		/// Returned as stored, the first two shorts of the record.
		/// </summary>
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

		/// <summary>
		/// Nothing in this class assigns these, so they read null unless a derived class sets them.
		/// </summary>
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
				// Reference comparison; the caller's array is kept as is.
				if (_adat != value)
				{
					_adat = value;					
				}
			}
		}
		
		#region ILog Members

		/// <summary>
		/// Logs only the seven raw fields; scaled values are not included.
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
			// Virtual, so a derived class can raise the minimum length. A null array throws
			// ArgumentNullException and a shorter one throws PacketException.
			var minsize = GetSizeFromBytes(); ;

			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < minsize)
				throw new TalsaTix.Communications.PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream mem = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(mem);
				
				// This order is the wire layout: status, error, the three _ec5 channels,
				// _analogLWS, then _ds1820_Temp.
				Packets.ReadFromReader(reader, ref _szenzorAllapot);
				Packets.ReadFromReader(reader, ref _szenzorHiba);
				Packets.ReadFromReader(reader, ref _ec5_1_Wet);
				Packets.ReadFromReader(reader, ref _ec5_2_Wet);
				Packets.ReadFromReader(reader, ref _ec5_3_Wet);
				Packets.ReadFromReader(reader, ref _analogLWS);
				Packets.ReadFromReader(reader, ref _ds1820_Temp);				
			}

			// Stored only after all seven reads succeed.
			Adat = data;			
		}

		#endregion
	}
}
