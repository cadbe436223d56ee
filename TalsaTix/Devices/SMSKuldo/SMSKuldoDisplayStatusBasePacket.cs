/*
 * Holds an SMS-sending device's display status as change-notifying properties and converts it to
 * and from a fixed binary layout. That status covers the GSM signal percent, power and connection
 * flags, SMS counters and whether sending is enabled. Each setter raises OnPropertyChanged only
 * when the value actually differs. Refresh copies another instance through those setters, so
 * listeners hear only about fields that changed. Copy builds a fresh instance and fills it through
 * Refresh. RefreshFromStatus takes only the four GSM fields from a decoded StatusPacket and leaves
 * the counters and error as they are.
 */
using System;
using System.IO;
using TalsaTix.Classes;
using TalsaTix.Communications;

namespace TalsaTix.Devices.SMSKuldo
{
	public class SMSKuldoDisplayStatusBasePacket : AStatusBasePacket
	{
		/// <summary>
		/// FromBytes rejects data shorter than 8 bytes. Every field is read through
		/// Packets.ReadFromReaderCheckLength, so how shorter payloads fill the later fields depends
		/// on that helper.
		/// </summary>
		public const int MinSize = 8;
		/// <summary>
		/// 21 bytes: a 4-byte uint Error, four single bytes, three 4-byte uint counters (12) and a
		/// 1-byte bool.
		/// </summary>
		public const int Size = 21;
		
		private byte _gsmTereroSzazalek;
		private byte _gsmPowerOn;
		private byte _gsmConnectionActive;
		private byte _gprsConnectionActive;
		private uint _osszKuldottSMSDarab;
		private uint _sikeresKuldottSMSDarab;
		private uint _fogadottSMSDarab;
		private bool _isSMSKuldesEngedelyezve;
		
		public SMSKuldoDisplayStatusBasePacket()
		{
			IsSMSKuldesEngedelyezve = true;
			ErrorString = "";
		}

		public byte GSMTereroSzazalek {
			get {
				return _gsmTereroSzazalek;
			}
			set {
				if (_gsmTereroSzazalek != value)
				{
					_gsmTereroSzazalek = value;
					OnPropertyChanged("GSMTereroSzazalek");
				}
			}
		}

		public byte GSMPowerOn {
			get {
				return _gsmPowerOn;
			}
			set {
				if (_gsmPowerOn != value)
				{
					_gsmPowerOn = value;
					OnPropertyChanged("GSMPowerOn");
				}
			}
		}
		
		public byte GSMConnectionActive {
			get {
				return _gsmConnectionActive;
			}
			set {
				if (_gsmConnectionActive != value)
				{
					_gsmConnectionActive = value;
					OnPropertyChanged("GSMConnectionActive");
				}
			}
		}
		
		public byte GPRSConnectionActive {
			get {
				return _gprsConnectionActive;
			}
			set {
				if (_gprsConnectionActive != value)
				{
					_gprsConnectionActive = value;
					OnPropertyChanged("GPRSConnectionActive");
				}
			}
		}
		
		public uint OsszKuldottSMSDarab {
			get {
				return _osszKuldottSMSDarab;
			}
			set {
				if (_osszKuldottSMSDarab != value)
				{
					_osszKuldottSMSDarab = value;
					OnPropertyChanged("OsszKuldottSMSDarab");
				}
			}
		}
		
		public uint SikeresKuldottSMSDarab {
			get {
				return _sikeresKuldottSMSDarab;
			}
			set {
				if (_sikeresKuldottSMSDarab != value)
				{
					_sikeresKuldottSMSDarab = value;
					OnPropertyChanged("SikeresKuldottSMSDarab");
				}
			}
		}
		
		public uint FogadottSMSDarab {
			get {
				return _fogadottSMSDarab;
			}
			set {
				if (_fogadottSMSDarab != value)
				{
					_fogadottSMSDarab = value;
					OnPropertyChanged("FogadottSMSDarab");
				}
			}
		}
		
		public bool IsSMSKuldesEngedelyezve {
			get {
				return _isSMSKuldesEngedelyezve;
			}
			set {
				if (_isSMSKuldesEngedelyezve != value)
				{
					_isSMSKuldesEngedelyezve = value;
					OnPropertyChanged("IsSMSKuldesEngedelyezve");
				}
			}
		}
		
		public override string ToString()
		{
			return String.Format("Hiba {0}; ", ErrorString);
		}
		
		public override void Refresh(AStatusBasePacket s)
		{
			// The cast throws InvalidCastException if s is a different AStatusBasePacket subtype.
			var st = (SMSKuldoDisplayStatusBasePacket)s;
			Error = st.Error;
			ErrorString = st.ErrorString;
			GSMTereroSzazalek = st.GSMTereroSzazalek;
			GSMPowerOn = st.GSMPowerOn;
			GSMConnectionActive = st.GSMConnectionActive;
			GPRSConnectionActive = st.GPRSConnectionActive;
			OsszKuldottSMSDarab = st.OsszKuldottSMSDarab;
			SikeresKuldottSMSDarab = st.SikeresKuldottSMSDarab;
			FogadottSMSDarab = st.FogadottSMSDarab;
			IsSMSKuldesEngedelyezve = st.IsSMSKuldesEngedelyezve;
		}
		
		public override AStatusBasePacket Copy()
		{
			var a = new SMSKuldoDisplayStatusBasePacket();
			// Refresh goes through the setters, so the new instance raises change notifications
			// for every field that differs from its constructor defaults.
			a.Refresh(this);
			return a;
		}
		
		public void RefreshFromStatus(StatusPacket s)
		{
			GSMTereroSzazalek = s.GSMTereroSzazalek;
			GSMPowerOn = s.GSMPowerOn;
			GSMConnectionActive = s.GSMConnectionActive;
			GPRSConnectionActive = s.GPRSConnectionActive;
		}
		
		public override uint GetError()
		{
			return Error;
		}

		private void _setErrorString()
		{
		}
		
		public override int GetSize()
		{
			return Size;
		}
		
		
		public override int GetSizeFromBytes()
		{
			return MinSize;
		}
				
		public override byte[] ToBytes()
		{
			// The write order must stay identical to the read order in FromBytes. GetBuffer
			// returns the stream's whole internal array, which is exactly Size long only while the
			// writes total 21 bytes.
			using (var memoryStream = new MemoryStream(GetSize())) {
				var writer = new BinaryWriter(memoryStream);
				writer.Write(Error); //4
				writer.Write(GSMTereroSzazalek);
				writer.Write(GSMPowerOn);
				writer.Write(GSMConnectionActive);
				writer.Write(GPRSConnectionActive);
				writer.Write(OsszKuldottSMSDarab);
				writer.Write(SikeresKuldottSMSDarab);
				writer.Write(FogadottSMSDarab);
				writer.Write(IsSMSKuldesEngedelyezve);

				writer.Flush();
				return memoryStream.GetBuffer();
			}
		}
		
		public override void FromBytes(byte[] data)
		{
			var minSize = GetSizeFromBytes();
			if(data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < minSize)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (var memoryStream = new MemoryStream(data)) {
				var reader = new BinaryReader(memoryStream);
				// Values are read into the backing fields by ref, bypassing the setters, so
				// decoding raises no property-change notifications.
				Packets.ReadFromReaderCheckLength(reader, ref _error);
				Packets.ReadFromReaderCheckLength(reader, ref _gsmTereroSzazalek);
				Packets.ReadFromReaderCheckLength(reader, ref _gsmPowerOn);
				Packets.ReadFromReaderCheckLength(reader, ref _gsmConnectionActive);
				Packets.ReadFromReaderCheckLength(reader, ref _gprsConnectionActive);
				Packets.ReadFromReaderCheckLength(reader, ref _osszKuldottSMSDarab);
				Packets.ReadFromReaderCheckLength(reader, ref _sikeresKuldottSMSDarab);
				Packets.ReadFromReaderCheckLength(reader, ref _fogadottSMSDarab);
				Packets.ReadFromReaderCheckLength(reader, ref _isSMSKuldesEngedelyezve);
				_setErrorString();
			}
		}

	}
}
