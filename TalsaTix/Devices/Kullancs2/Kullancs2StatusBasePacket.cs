/*
 * Holds a device status snapshot: power, battery, GSM and GPRS state, motion, GPS fix and
 * position, temperature, an error code, the last movement time and a file count. It is filled from
 * a Kullancs2FullStrukturaPacket, from hex text in a database row, or from raw bytes. ToBytes
 * writes a fixed little-endian layout that FromBytes reads back in the same order. Refresh copies
 * the readings through their setters, which raise PropertyChanged only on change, and Copy is
 * built on Refresh. Read-only string properties format the values for display.
 */
using System;
using System.Data;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.Kullancs2
{
	public class Kullancs2StatusBasePacket : AStatusBasePacket, ILog, IPacket, IGPS
	{
		/// <summary>
		/// Bytes up to and including GPSHosszusag: ten single-byte fields and one ushort make 11,
		/// plus two 8-byte doubles, giving 27, the least FromBytes accepts. Size is the full length
		/// ToBytes reserves as stream capacity.
		/// </summary>
		public const int MinSize = 27;
		public const int Size = 41;

		private byte _tap;
		private ushort _akkumulatorSzintSzazalek;
		private byte _gsmTereroSzazalek;
		private byte _gsmPowerOn;
		private byte _gsmConnectionActive;
		private byte _gprsConnectionActive;
		private byte _mozgas;
		private byte _muholdakSzama;
		private byte _gpsValos;
		private short _homerseklet;
		private DateTime _dtUtolsoMozgas;
		private ushort _maxFileSzam;
		private byte _gpsSebessegKMH;
		private double _gpsSzelesseg;
		private double _gpsHosszusag;

		/// <summary>
		/// DTUtolsoMozgas starts at DateTime's default, and Adat starts empty rather than null.
		/// </summary>
		public Kullancs2StatusBasePacket()
		{
			DTUtolsoMozgas = new DateTime();
			Adat = new byte[0];
		}

		/// <summary>
		/// Maps differently named members, such as GSensorAlert to Mozgas and TempW1 to
		/// Homerseklet; DTUtolsoMozgas, MaxFileSzam and Error keep their defaults.
		/// </summary>
		public Kullancs2StatusBasePacket(Kullancs2FullStrukturaPacket k2fsp) : this()
		{
			Tap = k2fsp.IsTap;
			AkkumulatorSzintSzazalek = k2fsp.AkkumulatorSzintSzazalek;
			GSMTereroSzazalek = k2fsp.GSMTereroSzazalek;
			GSMPowerOn = k2fsp.GSMPowerOn;
			GSMConnectionActive = k2fsp.GSMConnectionActive;
			GPRSConnectionActive = k2fsp.GPRSConnectionActive;
			Mozgas = k2fsp.GSensorAlert;
			GPSSebessegKMH = k2fsp.Sebesseg;
			MuholdakSzama = k2fsp.MuholdakSzama;
			GPSValos = k2fsp.GPSValos;
			GPSSzelesseg = k2fsp.Szelesseg;
			GPSHosszusag = k2fsp.Hosszusag;
			Homerseklet = k2fsp.TempW1;
		}
		public Kullancs2StatusBasePacket(DataRow dr) : this()
		{
			// ADAT_STRING holds the packet bytes as hex text; they go through FromBytes, so fewer
			// than MinSize decoded bytes throw PacketException.
			FromBytes(Packets.GetByteArrayFromHexText(dr["ADAT_STRING"].ToString()));
		}

		public byte Tap
		{
			get
			{
				return _tap;
			}
			set
			{
				if (_tap != value)
				{
					_tap = value;
					OnPropertyChanged("Tap");
				}
			}
		}
		public ushort AkkumulatorSzintSzazalek
		{
			get
			{
				return _akkumulatorSzintSzazalek;
			}
			set
			{
				if (_akkumulatorSzintSzazalek != value)
				{
					this._akkumulatorSzintSzazalek = value;
					OnPropertyChanged("AkkumulatorSzintSzazalek");
				}
			}
		}
		public byte GSMTereroSzazalek
		{
			get
			{
				return _gsmTereroSzazalek;
			}
			set
			{
				if (_gsmTereroSzazalek != value)
				{
					_gsmTereroSzazalek = value;
					OnPropertyChanged("GSMTereroSzazalek");
				}
			}
		}

		public byte GSMPowerOn
		{
			get
			{
				return _gsmPowerOn;
			}
			set
			{
				if (_gsmPowerOn != value)
				{
					_gsmPowerOn = value;
					OnPropertyChanged("GSMPowerOn");
				}
			}
		}

		public byte GSMConnectionActive
		{
			get
			{
				return _gsmConnectionActive;
			}
			set
			{
				if (_gsmConnectionActive != value)
				{
					_gsmConnectionActive = value;
					OnPropertyChanged("GSMConnectionActive");
				}
			}
		}

		public byte GPRSConnectionActive
		{
			get
			{
				return _gprsConnectionActive;
			}
			set
			{
				if (_gprsConnectionActive != value)
				{
					_gprsConnectionActive = value;
					OnPropertyChanged("GPRSConnectionActive");
				}
			}
		}

		public byte Mozgas
		{
			get
			{
				return _mozgas;
			}
			set
			{
				if (_mozgas != value)
				{
					_mozgas = value;
					OnPropertyChanged("Mozgas");
				}
			}
		}

		public byte MuholdakSzama
		{
			get
			{
				return _muholdakSzama;
			}
			set
			{
				if (_muholdakSzama != value)
				{
					_muholdakSzama = value;
					OnPropertyChanged("MuholdakSzama");
				}
			}
		}

		public byte GPSValos
		{
			get
			{
				return _gpsValos;
			}
			set
			{
				if (_gpsValos != value)
				{
					_gpsValos = value;
					OnPropertyChanged("GPSValos");
				}
			}
		}

		public short Homerseklet
		{
			get
			{
				return _homerseklet;
			}
			set
			{
				if (_homerseklet != value)
				{
					_homerseklet = value;
					OnPropertyChanged("Homerseklet");
				}
			}
		}

		public DateTime DTUtolsoMozgas
		{
			get
			{
				return _dtUtolsoMozgas;
			}
			set
			{
				if (_dtUtolsoMozgas != value)
				{
					_dtUtolsoMozgas = value;
					OnPropertyChanged("DTUtolsoMozgas");
					// DTUtolsoMozgasString is derived from this value, so its change is announced
					// too.
					OnPropertyChanged("DTUtolsoMozgasString");
				}
			}
		}
		public string DTUtolsoMozgasString
		{
			get
			{
				return DTUtolsoMozgas.ToString("yyyy.MM.dd HH:mm:ss");
			}
		}
		public ushort MaxFileSzam
		{
			get
			{
				return _maxFileSzam;
			}
			set
			{
				if (_maxFileSzam != value)
				{
					_maxFileSzam = value;
					OnPropertyChanged("MaxFileSzam");
				}
			}
		}
		public string SzelessegString
		{
			get
			{
				// Replacing commas gives a dot decimal separator under any culture that formats
				// with a comma, e.g. 47,5 becomes 47.5.
				return GPSSzelesseg.ToString().Replace(",", ".");
			}
		}
		public string HosszusagString
		{
			get
			{
				return GPSHosszusag.ToString().Replace(",", ".");
			}
		}

		public byte GPSSebessegKMH
		{
			get
			{
				return _gpsSebessegKMH;
			}
			set
			{
				if (_gpsSebessegKMH != value)
				{
					_gpsSebessegKMH = value;
					OnPropertyChanged("GPSSebessegKMH");
				}
			}
		}
		public double GPSSzelesseg
		{
			get
			{
				return _gpsSzelesseg;
			}
			set
			{
				if (_gpsSzelesseg != value)
				{
					_gpsSzelesseg = value;
					OnPropertyChanged("GPSSzelesseg");
				}
			}
		}
		public double GPSHosszusag
		{
			get
			{
				return _gpsHosszusag;
			}
			set
			{
				if (_gpsHosszusag != value)
				{
					_gpsHosszusag = value;
					OnPropertyChanged("GPSHosszusag");
				}
			}
		}
		public string GPSSzelessegiIrany
		{
			get
			{
				// Zero counts as northern; only a negative latitude gives D.
				if (GPSSzelesseg < 0)
					return "D";
				else
					return "É";
			}
		}

		public string GPSHosszusagiIrany
		{
			get
			{
				if (GPSHosszusag < 0)
					return "Ny";
				else
					return "K";
			}
		}

		public string GPSSzelessegString
		{
			get
			{
				return GPSSzelesseg.ToString();
			}
		}

		public string GPSHosszusagString
		{
			get
			{
				return GPSHosszusag.ToString();
			}
		}

		/// <summary>
		/// Same dot-separated form as SzelessegString, built from the culture-formatted
		/// GPSSzelessegString.
		/// </summary>
		public string GPSSzelessegStringJS
		{
			get
			{
				return GPSSzelessegString.Replace(",", ".") ;
			}
		}

		public string GPSHosszusagStringJS
		{
			get
			{
				return GPSHosszusagString.Replace(",", ".");
			}
		}

		public string GPSValosString
		{
			get
			{
				// Any nonzero GPSValos byte counts as valid.
				return GPSValos > 0 ? "Érvényes" : "Érvénytelen";
			}
		}

		/// <summary>
		/// Raw bytes last passed to FromBytes, the caller's own array, set only after parsing
		/// finishes; Refresh and Copy do not carry it over.
		/// </summary>
		public byte[] Adat { get; set; }

	    public override string ToString()
		{
			return string.Format("Akku: {0}; Táp: {1}; GSM térerő: {2}; ", AkkumulatorSzintSzazalek, Tap, GSMTereroSzazalek);
		}

		/// <summary>
		/// Throws NullReferenceException when the argument is not a Kullancs2StatusBasePacket,
		/// because the as cast yields null.
		/// </summary>
		public override void Refresh(AStatusBasePacket astatusbasepacket)
		{
			Kullancs2StatusBasePacket sbp = (astatusbasepacket as Kullancs2StatusBasePacket);
			Tap = sbp.Tap;
			Error = sbp.Error;
			ErrorString = sbp.ErrorString;
			AkkumulatorSzintSzazalek = sbp.AkkumulatorSzintSzazalek;
			GSMTereroSzazalek = sbp.GSMTereroSzazalek;
			GSMPowerOn = sbp.GSMPowerOn;
			GSMConnectionActive = sbp.GSMConnectionActive;
			GPRSConnectionActive = sbp.GPRSConnectionActive;
			Mozgas = sbp.Mozgas;
			GPSSebessegKMH = sbp.GPSSebessegKMH;
			MuholdakSzama = sbp.MuholdakSzama;
			GPSValos = sbp.GPSValos;
			GPSSzelesseg = sbp.GPSSzelesseg;
			GPSHosszusag = sbp.GPSHosszusag;
			Homerseklet = sbp.Homerseklet;
			DTUtolsoMozgas = sbp.DTUtolsoMozgas;
			MaxFileSzam = sbp.MaxFileSzam;
		}

		public override AStatusBasePacket Copy()
		{
			// Values arrive through Refresh, so the copy's Adat stays the empty array from the
			// constructor.
			Kullancs2StatusBasePacket p = new Kullancs2StatusBasePacket();
			p.Refresh(this);
			return p;
		}

		public override uint GetError()
		{
			return Error;
		}

		public virtual void FromDataRow(DataRow dr)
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

		/// <summary>
		/// Field order must match FromBytes; GPSValos comes before GPSSebessegKMH and
		/// MuholdakSzama, unlike the property order. GetBuffer returns the whole internal array,
		/// whose length is the Size capacity unless writing outgrew it.
		/// </summary>
		public override byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(this.GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write(this.Tap);
				bw.Write(this.AkkumulatorSzintSzazalek);
				bw.Write(this.GSMTereroSzazalek);
				bw.Write(this.GSMPowerOn);
				bw.Write(this.GSMConnectionActive);
				bw.Write(this.GPRSConnectionActive);
				bw.Write(this.Mozgas);
				bw.Write(this.GPSValos);
				bw.Write(this.GPSSebessegKMH);
				bw.Write(this.MuholdakSzama);
				bw.Write(this.GPSSzelesseg);
				bw.Write(this.GPSHosszusag);
				bw.Write(this.Homerseklet);
				bw.Write(this.Error);
				bw.Write(new MicroDateTime(this.DTUtolsoMozgas).ToBytes());
				bw.Write(MaxFileSzam);
				bw.Flush();
				return ms.GetBuffer();
			}
		}

		public override void FromBytes(byte[] data)
		{
			UInt16 size = (UInt16) GetSizeFromBytes();

			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			if (data.Length < size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);
				// Values land in backing fields, so these reads raise no PropertyChanged; only
				// DTUtolsoMozgas goes through its setter.
				Packets.ReadFromReader(br, ref _tap);
				Packets.ReadFromReader(br, ref _akkumulatorSzintSzazalek);
				Packets.ReadFromReader(br, ref _gsmTereroSzazalek);
				Packets.ReadFromReader(br, ref _gsmPowerOn);
				Packets.ReadFromReader(br, ref _gsmConnectionActive);
				Packets.ReadFromReader(br, ref _gprsConnectionActive);
				Packets.ReadFromReader(br, ref _mozgas);
				Packets.ReadFromReader(br, ref _gpsValos);
				Packets.ReadFromReader(br, ref _gpsSebessegKMH);
				Packets.ReadFromReader(br, ref _muholdakSzama);
				Packets.ReadFromReader(br, ref _gpsSzelesseg);
				Packets.ReadFromReader(br, ref _gpsHosszusag);
				// Beyond the 27 bytes MinSize guarantees, the input need not hold these fields, so
				// the length-checking variant reads them.
				Packets.ReadFromReaderCheckLength(br, ref _homerseklet);
				Packets.ReadFromReaderCheckLength(br, ref _error);
				var td = new MicroDateTime();
				Packets.ReadFromReaderCheckLength(br, td);
				DTUtolsoMozgas = td.ToDateTime();
				Packets.ReadFromReaderCheckLength(br, ref _maxFileSzam);
			}
			Adat = data;
		}
	}
}
