/*
 * Decodes the Kullancs3 device's binary status records into change-notifying properties.
 * Kullancs3FullStatusPacket.FromBytes reads a fixed sequence of fields with a little-endian
 * BinaryReader. It splits the alarm, error, status and GSM bytes into bool flags and derives a
 * battery percentage, a signal percentage, a km/h speed and signed decimal coordinates.
 * Kullancs3AllapotPacket reads and writes a header (length, read and write indexes, unsynchronised
 * log count, cycle time, MicroDateTime) and hands the rest of the bytes to its StatusBasePacket.
 * Its Refresh copies state from another instance, and Copy is built on Refresh.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices.Kullancs3
{
	#region Kullancs3FullStatusPacket

	/// <summary>
	/// Read-only decoder for one full status record: FromBytes is the only path that fills it from
	/// bytes, and ToBytes is not supported.
	/// </summary>
	public class Kullancs3FullStatusPacket : EntityBase, ILog, IPacket
	{
		/// <summary>
		/// The widths read by FromBytes sum to this value: 2+1+1+1+2+2+1+1+4+4 = 19. It is a
		/// static, non-readonly field, so changing it changes the check for every instance.
		/// </summary>
		public static int MinSize = 19;
		/// <summary>
		/// Returned by GetSize. It is kept separate from MinSize, which FromBytes uses for its
		/// length check.
		/// </summary>
		public static int Size = 19; // A csomag hossza, amivel frissítünk

		/// <summary>
		/// Multiplier that turns the raw speed byte into GPSSebessegKMH in FromBytes.
		/// </summary>
		public const double KNOT_TO_KMH = 1.852;

		/// <summary>
		/// Raw GSM byte: the low 5 bits are signal strength and the high 3 bits are the status
		/// level, split apart in FromBytes.
		/// </summary>
		private byte _gsmStatuszTerero;
		private ushort _akkuFeszultseg;
		private ushort _tapFeszultseg;
		private byte _gpsSebesseg;
		private byte _gpsMuholdakSzama;
		/// <summary>
		/// Raw 4-byte values exactly as read, still carrying the degree byte and direction bit; the
		/// decoded forms are the Double fields below.
		/// </summary>
		private uint _gpsSzelesseg;
		private uint _gpsHosszusag;
		private bool _isMozgasRiasztas;
		private bool _isTapfeszultsegMegvaltozottRiasztas;
		private bool _isHivasRiasztas;
		private bool _isNyomogombRiasztas;
		private bool _isGyujtasRiasztas;
		private bool _isFenyerzekeloRiasztas;
		private bool _isKulsoSzabotazsRiasztas;
		private bool _isSebessegHatarRiasztas;
		private bool _isFelborultRiasztas;
		private bool _isGSzenzorHiba;
		private bool _isRTCHiba;
		private bool _isGPSHiba;
		private bool _isFlashHiba;
		private bool _isW1HomeroHiba;
		private bool _isAT30HomeroHiba;
		private bool _isSzintjelHiba;
		private bool _isKulsoAntennaHiba;
		private bool _isTap;
		private bool _isGSMTap;
		private bool _isGSMSorosPortiKommunikacio;
		private bool _isGSMPinKodOk;
		private bool _isGSMKapcsolat;
		private bool _isGSMSMSFogadas;
		private bool _isGPRSKapcsolat;
		private bool _isGSMSzerverKommunikacio;
		private bool _isGPSValos;
		private bool _in0;
		private bool _in1;
		private bool _out1;
		private bool _out2;
		private bool _fenyerzekeloIn;
		private bool _w1In;
		private byte _gsmStatusz;
		private byte _gsmTereroSzazalek;
		private byte _akkuSzintSzazalek;
		private byte _gpsSebessegKMH;
		/// <summary>
		/// FromBytes writes these and the raw fields above through ref or direct assignment, so no
		/// PropertyChanged is raised for them; only values assigned through property setters
		/// notify.
		/// </summary>
		private double _gpsSzelessegDouble;
		private double _gpsHosszusagDouble;
		private uint _kilometerora;

		#region Riasztás

		/// <summary>
		/// Bit field whose bits 0..8 are expanded by _refreshRiasztas; higher bits have no flag.
		/// </summary>
		private Int16 _riasztas;
		private byte _error;
		private byte _allapot;

		/// <summary>
		/// Like every property here, the setter notifies only when the value changes. Setting it
		/// does not recompute the Is...Riasztas flags; only FromBytes does that.
		/// </summary>
		public Int16 Riasztas
		{
			get { return _riasztas; }
			set
			{
				if (_riasztas != value)
				{
					_riasztas = value;
					OnPropertyChanged("Riasztas");
				}
			}
		}

		public byte Error
		{
			get { return _error; }
			set
			{
				if (_error != value)
				{
					_error = value;
					OnPropertyChanged("Error");
				}
			}
		}

		public byte Allapot
		{
			get { return _allapot; }
			set
			{
				if (_allapot!=value)
				{
					_allapot = value;
					OnPropertyChanged("Allapot");
				}
			}
		}

		public bool IsMozgasRiasztas
		{
			get { return _isMozgasRiasztas; }
			set
			{
				if (_isMozgasRiasztas!=value)
				{
					_isMozgasRiasztas = value;
					OnPropertyChanged("IsMozgasRiasztas");
				}
			}
		}

		public bool IsTapfeszultsegMegvaltozottRiasztas
		{
			get { return _isTapfeszultsegMegvaltozottRiasztas; }
			set
			{
				if (_isTapfeszultsegMegvaltozottRiasztas != value)
				{
					_isTapfeszultsegMegvaltozottRiasztas = value;
					OnPropertyChanged("IsTapfeszultsegMegvaltozottRiasztas");
				}
			}
		}

		public bool IsHivasRiasztas
		{
			get { return _isHivasRiasztas; }
			set
			{
				if (_isHivasRiasztas!=value)
				{
					_isHivasRiasztas = value;
					OnPropertyChanged("IsHivasRiasztas");
				}
			}
		}

		public bool IsNyomogombRiasztas
		{
			get { return _isNyomogombRiasztas; }
			set
			{
				if (_isNyomogombRiasztas!=value)
				{
					_isNyomogombRiasztas = value;
					OnPropertyChanged("IsNyomogombRiasztas");
				}
			}
		}

		public bool IsGyujtasRiasztas
		{
			get { return _isGyujtasRiasztas; }
			set
			{
				if (_isGyujtasRiasztas!=value)
				{
					_isGyujtasRiasztas = value;
					OnPropertyChanged("IsGyujtasRiasztas");
				}
			}
		}

		public bool IsFenyerzekeloRiasztas
		{
			get { return _isFenyerzekeloRiasztas; }
			set
			{
				if (_isFenyerzekeloRiasztas!=value)
				{
					_isFenyerzekeloRiasztas = value;
					OnPropertyChanged("IsFenyerzekeloRiasztas");
				}
			}
		}

		public bool IsKulsoSzabotazsRiasztas
		{
			get { return _isKulsoSzabotazsRiasztas; }
			set
			{
				if (_isKulsoSzabotazsRiasztas!=value)
				{
					_isKulsoSzabotazsRiasztas = value;
					OnPropertyChanged("IsKulsoSzabotazsRiasztas");
				}
			}
		}

		public bool IsSebessegHatarRiasztas
		{
			get { return _isSebessegHatarRiasztas; }
			set
			{
				if (_isSebessegHatarRiasztas!=value)
				{
					_isSebessegHatarRiasztas = value;
					OnPropertyChanged("IsSebessegHatarRiasztas");
				}
			}
		}

		public bool IsFelborultRiasztas
		{
			get { return _isFelborultRiasztas; }
			set
			{
				if (_isFelborultRiasztas!=value)
				{
					_isFelborultRiasztas = value;
					OnPropertyChanged("IsFelborultRiasztas");
				}
			}
		}

		#endregion Riasztás

		#region Error
		
		/// <summary>
		/// Filled by _refreshError, whose bit order differs from the declaration order here: RTC is
		/// bit 0, Flash bit 1 and G-sensor bit 2.
		/// </summary>
		public bool IsGSzenzorHiba
		{
			get { return _isGSzenzorHiba; }
			set
			{
				if (_isGSzenzorHiba!=value)
				{
					_isGSzenzorHiba = value;
					OnPropertyChanged("IsGSzenzorHiba");
				}
			}
		}

		public bool IsRTCHiba
		{
			get { return _isRTCHiba; }
			set
			{
				if (_isRTCHiba!=value)
				{
					_isRTCHiba = value;
					OnPropertyChanged("IsRTCHiba");
				}
			}
		}

		public bool IsGPSHiba
		{
			get { return _isGPSHiba; }
			set
			{
				if (_isGPSHiba!=value)
				{
					_isGPSHiba = value;
					OnPropertyChanged("IsGPSHiba");
				}
			}
		}

		public bool IsFlashHiba
		{
			get { return _isFlashHiba; }
			set
			{
				if (_isFlashHiba!=value)
				{
					_isFlashHiba = value;
					OnPropertyChanged("IsFlashHiba");
				}
			}
		}

		public bool IsW1HomeroHiba
		{
			get { return _isW1HomeroHiba; }
			set
			{
				if (_isW1HomeroHiba!=value)
				{
					_isW1HomeroHiba = value;
					OnPropertyChanged("IsW1HomeroHiba");
				}
			}
		}

		public bool IsAT30HomeroHiba
		{
			get { return _isAT30HomeroHiba; }
			set
			{
				if (_isAT30HomeroHiba!=value)
				{
					_isAT30HomeroHiba = value;
					OnPropertyChanged("IsAT30HomeroHiba");
				}
			}
		}

		public bool IsSzintjelHiba
		{
			get { return _isSzintjelHiba; }
			set
			{
				if (_isSzintjelHiba!=value)
				{
					_isSzintjelHiba = value;
					OnPropertyChanged("IsSzintjelHiba");
				}
			}
		}

		public bool IsKulsoAntennaHiba
		{
			get { return _isKulsoAntennaHiba; }
			set
			{
				if (_isKulsoAntennaHiba!=value)
				{
					_isKulsoAntennaHiba = value;
					OnPropertyChanged("IsKulsoAntennaHiba");
				}
			}
		}

		#endregion Error

		#region Allapot

		/// <summary>
		/// Bit 0 of the status byte; the other bits map to IsGPSValos, In0, In1, Out1, Out2,
		/// FenyerzekeloIn and W1In in that order.
		/// </summary>
		public bool IsTap
		{
			get { return _isTap; }
			set
			{
				if (_isTap!=value)
				{
					_isTap = value;
					OnPropertyChanged("IsTap");
				}
			}
		}

		// General Purpose Inputs

		public bool In0
		{
			get { return _in0; }
			set
			{
				if (_in0!=value)
				{
					_in0 = value;
					OnPropertyChanged("In0");
				}
			}
		}

		public bool In1
		{
			get { return _in1; }
			set
			{
				if (_in1!=value)
				{
					_in1 = value;
					OnPropertyChanged("In1");
				}
			}
		}

		// General Purpose Outputs

		public bool Out1
		{
			get { return _out1; }
			set
			{
				if (_out1!=value)
				{
					_out1 = value;
					OnPropertyChanged("Out1");
				}
			}
		}

		public bool Out2
		{
			get { return _out2; }
			set
			{
				if (_out2!=value)
				{
					_out2 = value;
					OnPropertyChanged("Out2");
				}
			}
		}

		// Fényerősségérzékelő

		public bool FenyerzekeloIn
		{
			get { return _fenyerzekeloIn; }
			set
			{
				if (_fenyerzekeloIn!=value)
				{
					_fenyerzekeloIn = value;
					OnPropertyChanged("FenyerzekeloIn");
				}
			}
		}

		// Hőmérő érzékelő

		public bool W1In
		{
			get { return _w1In; }
			set
			{
				if (_w1In!=value)
				{
					_w1In = value;
					OnPropertyChanged("W1In");
				}
			}
		}

		// GPS

		public bool IsGPSValos
		{
			get { return _isGPSValos; }
			set
			{
				if (_isGPSValos!=value)
				{
					_isGPSValos = value;
					OnPropertyChanged("IsGPSValos");
				}
			}
		}		

		#endregion Allapot

		#region GSM

		#region GSM Allapot

		/// <summary>
		/// Level 0..7 taken from the top three bits of the GSM byte; _refreshGSMAllapot turns it
		/// into the cumulative IsGSM... flags.
		/// </summary>
		public byte GSMStatusz
		{
			get { return _gsmStatusz; }
			set
			{
				if (_gsmStatusz!=value)
				{
					_gsmStatusz = value;
					OnPropertyChanged("GSMStatusz");
				}
			}
		}

		public bool IsGSMTap
		{
			get { return _isGSMTap; }
			set
			{
				if (_isGSMTap!=value)
				{
					_isGSMTap = value;
					OnPropertyChanged("IsGSMTap");
				}
			}
		}

		public bool IsGSMSorosPortiKommunikacio
		{
			get { return _isGSMSorosPortiKommunikacio; }
			set
			{
				if (_isGSMSorosPortiKommunikacio!=value)
				{
					_isGSMSorosPortiKommunikacio = value;
					OnPropertyChanged("IsGSMSorosPortiKommunikacio");
				}
			}
		}

		public bool IsGSMPinKodOk
		{
			get { return _isGSMPinKodOk; }
			set
			{
				if (_isGSMPinKodOk!=value)
				{
					_isGSMPinKodOk = value;
					OnPropertyChanged("IsGSMPinKodOk");
				}
			}
		}

		public bool IsGSMKapcsolat
		{
			get { return _isGSMKapcsolat; }
			set
			{
				if (_isGSMKapcsolat!=value)
				{
					_isGSMKapcsolat = value;
					OnPropertyChanged("IsGSMKapcsolat");
				}
			}
		}

		public bool IsGSMSMSFogadas
		{
			get { return _isGSMSMSFogadas; }
			set
			{
				if (_isGSMSMSFogadas!=value)
				{
					_isGSMSMSFogadas = value;
					OnPropertyChanged("IsGSMSMSFogadas");
				}
			}
		}

		public bool IsGPRSKapcsolat
		{
			get { return _isGPRSKapcsolat; }
			set
			{
				if (_isGPRSKapcsolat!=value)
				{
					_isGPRSKapcsolat = value;
					OnPropertyChanged("IsGPRSKapcsolat");
				}
			}
		}

		public bool IsGSMSzerverKommunikacio
		{
			get { return _isGSMSzerverKommunikacio; }
			set
			{
				if (_isGSMSzerverKommunikacio!=value)
				{
					_isGSMSzerverKommunikacio = value;
					OnPropertyChanged("IsGSMSzerverKommunikacio");
				}
			}
		}

		#endregion GSM Allapot

		/// <summary>
		/// Combined raw byte; setting it does not update GSMStatusz or GSMTereroSzazalek.
		/// </summary>
		public byte GSMStatuszTerero
		{
			get { return _gsmStatuszTerero; }
			set
			{
				if (_gsmStatuszTerero!=value)
				{
					_gsmStatuszTerero = value;
					OnPropertyChanged("GSMStatuszTerero");
				}
			}
		}

		/// <summary>
		/// 0..100 percentage computed by ConvertGSMTerero from the low 5 bits of the GSM byte.
		/// </summary>
		public byte GSMTereroSzazalek
		{
			get { return _gsmTereroSzazalek; }
			set
			{
				if (_gsmTereroSzazalek!=value)
				{
					_gsmTereroSzazalek = value;
					OnPropertyChanged("GSMTereroSzazalek");
				}
			}
		}

		#endregion GSM

		#region Akkutöltés

		/// <summary>
		/// Raw battery reading on the same scale ConvertAkku expects (3580..4100 for 3.58 V..4.10
		/// V).
		/// </summary>
		public ushort AkkuFeszultseg
		{
			get { return _akkuFeszultseg; }
			set
			{
				if (_akkuFeszultseg!=value)
				{
					_akkuFeszultseg = value;
					OnPropertyChanged("AkkuFeszultseg");
				}
			}
		}

		public ushort TapFeszultseg
		{
			get { return _tapFeszultseg; }
			set
			{
				if (_tapFeszultseg!=value)
				{
					_tapFeszultseg = value;
					OnPropertyChanged("TapFeszultseg");
				}
			}
		}

		public byte AkkuSzintSzazalek
		{
			get { return _akkuSzintSzazalek; }
			set
			{
				if (_akkuSzintSzazalek!=value)
				{
					_akkuSzintSzazalek = value;
					OnPropertyChanged("AkkuSzintSzazalek");
				}
			}
		}

		#region Konvertálás

		/// <summary>
		/// Feszültség érték konvertálása töltöttséggé.
		/// A 3.58V-4.10V értékeket 0-100 skálára alakítja át
		/// </summary>
		public static byte ConvertAkku(ushort val)
		{
			// Clamping maps every input into 0..100. For example, 3840 gives (3840-3580)/520*100 =
			// 50. Values at or below 3580 give 0, and values at or above 4100 give 100.
			if (val > 4100) val = 4100;
			else if (val < 3580) val = 3580;

			// The byte cast truncates, so 3600 gives 20/520*100 = 3.85, which becomes 3.
			return (byte) ((val - 3580) / 520d * 100d);
		}

		/// <summary>
		/// Konvertálja a GSM térerő értéket tényleges százalékos formába
		/// </summary>
		/// <param name="val">Érték</param>
		/// <returns>Átváltott érték</returns>
		public static byte ConvertGSMTerero(byte val)
		{
			// Caps the input at 31. FromBytes passes only the low 5 bits, which are already within
			// 0..31. For example, 15 gives 15/31*100 = 48.39, truncated to 48.
			if (val > 31) val = 31;

			return (byte) ((val / 31d)*100d);
		}

		#endregion Konvertálás	

		#endregion Akkutöltés

		#region GPS

		/// <summary>
		/// Raw speed byte, converted to km/h with KNOT_TO_KMH.
		/// </summary>
		public byte GPSSebesseg
		{
			get { return _gpsSebesseg; }
			set
			{
				if (_gpsSebesseg!=value)
				{
					_gpsSebesseg = value;
					OnPropertyChanged("GPSSebesseg");
				}
			}
		}

		public byte GPSMuholdakSzama
		{
			get { return _gpsMuholdakSzama; }
			set
			{
				if (_gpsMuholdakSzama!=value)
				{
					_gpsMuholdakSzama = value;
					OnPropertyChanged("GPSMuholdakSzama");
				}
			}
		}

		/// <summary>
		/// The whole 4 raw bytes read as a little-endian uint, degree byte and direction bit
		/// included; it is not a usable coordinate on its own.
		/// </summary>
		public uint GPSSzelesseg
		{
			get { return _gpsSzelesseg; }
			set
			{
				if (_gpsSzelesseg!=value)
				{
					_gpsSzelesseg = value;
					OnPropertyChanged("GPSSzelesseg");
				}
			}
		}

		public uint GPSHosszusag
		{
			get { return _gpsHosszusag; }
			set
			{
				if (_gpsHosszusag!=value)
				{
					_gpsHosszusag = value;
					OnPropertyChanged("GPSHosszusag");
				}
			}
		}
		public uint Kilometerora
		{
			get { return _kilometerora; }
			set
			{
				if (_kilometerora!=value)
				{
					_kilometerora = value;
					OnPropertyChanged("Kilometerora");
				}
			}
		}
		#region Konvertálás

		/// <summary>
		/// Truncated by the byte cast. For example, 100 becomes 185.2, stored as 185.
		/// </summary>
		public byte GPSSebessegKMH
		{
			get { return _gpsSebessegKMH; }
			set
			{
				if (_gpsSebessegKMH!=value)
				{
					_gpsSebessegKMH = value;
					OnPropertyChanged("GPSSebessegKMH");
				}
			}
		}

		public double GPSSzelessegDouble
		{
			get { return _gpsSzelessegDouble; }
			set
			{
				if (_gpsSzelessegDouble!=value)
				{
					_gpsSzelessegDouble = value;
					OnPropertyChanged("GPSSzelessegDouble");
				}
			}
		}

		public double GPSHosszusagDouble
		{
			get { return _gpsHosszusagDouble; }
			set
			{
				if (_gpsHosszusagDouble!=value)
				{
					_gpsHosszusagDouble = value;
					OnPropertyChanged("GPSHosszusagDouble");
				}
			}
		}

		#endregion Konvertálás

		#endregion GPS

		/// <summary>
		/// Holds the very array passed to FromBytes, not a copy. It is assigned only after all
		/// fields have been parsed.
		/// </summary>
		public Byte[] Adat { get; set; }

		#region Konstruktorok

		/// <summary>
		/// Leaves every field at its default until FromBytes is called.
		/// </summary>
		public Kullancs3FullStatusPacket(){}

		#endregion Konstruktorok

		// Konvertálások, számítások

		#region Konvertálások

		#region Fok, Perc konvertálása

		/// <summary>
		/// Fok, perc átalakítása tizedes formátumra.
		/// </summary>
		/// <param name="fok">Fok</param>
		/// <param name="fokperc">Fok perc</param>
		public static double FokPerc(byte fok, uint fokperc)
		{
			// Divides fokperc by 600000 and formats the result to 8 decimals. Only the digits
			// after the dot are kept and appended to the degrees. For example, fok 47 and fokperc
			// 300000 give 0.5, then "47.50000000", then 47.5. The integer part of the quotient is
			// discarded, so the result only adds up while fokperc is below 600000. The float
			// division limits precision to about 7 significant digits.
			string s = (fokperc / 600000.0f).ToString("0.00000000", System.Globalization.CultureInfo.InvariantCulture);

			// The degrees are joined to the fraction's digits with a dot and parsed back, both in
			// the invariant culture.
			return double.Parse(String.Format("{0}.{1}", fok.ToString(), s.Split('.')[1]), System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion Fok, Perc konvertálása

		#region Koordináta átalakítása

		/// <summary>
		/// GPS adatokból koordináta átalakítása double formátumra
		/// </summary>
		/// <param name="val">Fok es fokperc tömb</param>
		/// <returns>Átalakított tizedes formátum</returns>
		public static double GPSKoordinata(byte[] val)
		{
			// Negyedik byte a fok
			byte fok = val[3];

			// utolsó byte irányát el kell távolítani

			// byte-ok lemásolása
			byte[] ba = new byte[4];
			// Only bytes 0..2 are copied, so ba[3] stays zero and the degree byte does not enter
			// the uint. val must hold at least 4 bytes.
			Buffer.BlockCopy(val, 0, ba, 0, 3);

			// utolsó byte irányának kiszedése
			byte ir = (byte) (ba[2] & 128); // 0x80
			// Bit 7 of byte 2 is the direction flag and is cleared before conversion. Example:
			// bytes E0 93 84 2F give 0x0493E0 = 300000 and degree 47, with the flag set.
			ba[2] &= 127; // 0x7F

			// uint32 konvertálás
			uint fokperc = BitConverter.ToUInt32(ba, 0);
			// Perc átalakítása tizedessé
			double d = FokPerc(fok, fokperc);

			// A cleared direction bit makes the value negative. With the example bytes the flag is
			// set, so the result stays +47.5; if byte 2 were 0x04 it would be -47.5.
			if (ir == 0) d *= -1;

			// Tizedes szám visszatérése
			return d;
		}

		#endregion Koordináta átalakítása	

		#endregion Konvertálások

		#region Riasztások

		/// <summary>
		/// Expands bits 0..8 through the setters, so only flags that actually change raise
		/// PropertyChanged.
		/// </summary>
		private void _refreshRiasztas()
		{
			IsMozgasRiasztas = (_riasztas & 0x0001) > 0;
			IsTapfeszultsegMegvaltozottRiasztas = (_riasztas & 0x0002) > 0;
			IsHivasRiasztas = (_riasztas & 0x0004) > 0;
			IsNyomogombRiasztas = (_riasztas & 0x0008) > 0;
			IsGyujtasRiasztas = (_riasztas & 0x0010) > 0;
			IsFenyerzekeloRiasztas = (_riasztas & 0x0020) > 0;
			IsKulsoSzabotazsRiasztas = (_riasztas & 0x0040) > 0;
			IsSebessegHatarRiasztas = (_riasztas & 0x0080) > 0;
			IsFelborultRiasztas = (_riasztas & 0x0100) > 0;
		}

		#endregion Riasztások

		#region Hibák

		/// <summary>
		/// Maps bits 0..7 of the error byte, all eight of them.
		/// </summary>
		private void _refreshError()
		{
			IsRTCHiba = (_error & 0x0001) > 0;
			IsFlashHiba = (_error & 0x0002) > 0;
			IsGSzenzorHiba = (_error & 0x0004) > 0;
			IsGPSHiba = (_error & 0x0008) > 0;
			IsW1HomeroHiba = (_error & 0x0010) > 0;
			IsAT30HomeroHiba = (_error & 0x0020) > 0;
			IsSzintjelHiba = (_error & 0x0040) > 0;
			IsKulsoAntennaHiba = (_error & 0x0080) > 0;
		}

		#endregion Hibák

		#region Allapot

		/// <summary>
		/// Maps bits 0..7 of the status byte; bit 1 drives IsGPSValos, which ToStringGPS reports.
		/// </summary>
		private void _refreshAllapot()
		{
			IsTap = (_allapot & 0x0001) > 0;
			IsGPSValos = (_allapot & 0x0002) > 0;
			In0 = (_allapot & 0x0004) > 0;
			In1 = (_allapot & 0x0008) > 0;
			Out1 = (_allapot & 0x0010) > 0;
			Out2 = (_allapot & 0x0020) > 0;
			FenyerzekeloIn = (_allapot & 0x0040) > 0;
			W1In = (_allapot & 0x0080) > 0;
		}

		#endregion Allapot

		#region GSM allapot

		/// <summary>
		/// All seven flags are cleared first, so a lower level read after a higher one leaves no
		/// stale true values.
		/// </summary>
		private void _refreshGSMAllapot()
		{
			IsGSMTap = false;
			IsGSMSorosPortiKommunikacio = false;
			IsGSMPinKodOk = false;
			IsGSMKapcsolat = false;
			IsGSMSMSFogadas = false;
			IsGPRSKapcsolat = false;
			IsGSMSzerverKommunikacio = false;

			// The levels are cumulative: level n sets the first n flags in the order Tap,
			// SorosPort, PinKod, Kapcsolat, SMS, GPRS, Szerver. For example, level 3 sets only the
			// first three, and level 0 leaves all of them false.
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

		#endregion GSM allapot

		/// <summary>
		/// Beolvassa a korrekt adatokat
		/// </summary>
		public virtual void FromBytes(byte[] data)
		{
			// Taken from the virtual GetSizeFromBytes, so a subclass can change the length
			// required here.
			int minsize= GetSizeFromBytes();

			if (data == null) throw new ArgumentNullException("A \'data\' értéke null.");
			// Short input is rejected before any field is touched, so a failed call leaves the
			// previous values intact.
			if (data.Length < minsize) throw new PacketException("A \'data\' mérete túl kicsi.");

			using (var ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

				// Riasztás

				Packets.ReadFromReader(br, ref _riasztas);
				Packets.ReadFromReader(br, ref _error);
				Packets.ReadFromReader(br, ref _allapot);
				// The flags are derived only after all three raw fields are read; each helper
				// reads only its own field.
				_refreshRiasztas();
				_refreshError();
				_refreshAllapot();

				// GSM
				Packets.ReadFromReader(br, ref _gsmStatuszTerero);
				// Example byte 0xAF (1010 1111): the low 5 bits are 15, which gives 48%, and the
				// top 3 bits are 5.
				GSMTereroSzazalek = ConvertGSMTerero((byte) (_gsmStatuszTerero & 0x1F));
				// With level 5, _refreshGSMAllapot then sets five flags.
				GSMStatusz = (byte) ((_gsmStatuszTerero & 0xE0) >> 5);
				_refreshGSMAllapot();

				// Akku
				Packets.ReadFromReader(br, ref _akkuFeszultseg);
				AkkuSzintSzazalek = ConvertAkku(_akkuFeszultseg);

				// Tápfeszültség
				Packets.ReadFromReader(br, ref _tapFeszultseg);

				// GPS sebesség
				Packets.ReadFromReader(br, ref _gpsSebesseg);

				// The GPSSebesseg property reads the field filled just above, so this line must
				// stay after the read.
				GPSSebessegKMH = (byte)(GPSSebesseg * KNOT_TO_KMH);

				// GPS használt (látszó) műholdak száma
				Packets.ReadFromReader(br, ref _gpsMuholdakSzama);

				// Szélesség
				byte[] ba = br.ReadBytes(4);

				// The raw uint and the decoded double come from the same 4 bytes; GPSKoordinata
				// does not modify ba, because it works on its own copy.
				_gpsSzelesseg = (BitConverter.ToUInt32(ba, 0));
				_gpsSzelessegDouble = GPSKoordinata(ba);

				// Hosszúság
				ba = br.ReadBytes(4);
				_gpsHosszusag = (BitConverter.ToUInt32(ba, 0));
				_gpsHosszusagDouble= GPSKoordinata(ba);
			}

			// Reached only if no read threw, so Adat always matches the decoded fields.
			Adat = data;
		}

		#region ToString

		/// <summary>
		/// The coordinates are formatted with the current culture, unlike the invariant parsing in
		/// FokPerc.
		/// </summary>
		public string ToStringGPS()
		{
			return
				String.Format("GPS érvényesség: {0}; GPS szélesség: {1}; GPS hosszúság: {2}; ", IsGPSValos ? "Érvényes" : "Érvénytelen",
					GPSSzelessegDouble,
					GPSHosszusagDouble);
		}

		/// <summary>
		/// Prints the three raw bit fields as numbers, not the decoded flags.
		/// </summary>
		public string ToStringAll()
		{
			return String.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", _riasztas, _error, _allapot);
		}

		#endregion ToString

		#region IPacket

		public virtual int GetSize()
		{
			return Size;
		}

		public virtual int GetSizeFromBytes()
		{
			return MinSize;
		}

		/// <summary>
		/// Only decoding is implemented, so encoding callers get NotSupportedException.
		/// </summary>
		public virtual byte[] ToBytes()
		{
			throw new NotSupportedException();
		}

		#endregion IPacket
	}

	#endregion Kullancs3FullStatusPacket

	#region Kullancs3AllapotPacket

	/// <summary>
	/// Header record that wraps a status base packet. The header fields come first, in the same
	/// order in ToBytes and FromBytes, followed by the base packet's bytes.
	/// </summary>
	public class Kullancs3AllapotPacket : AAllapotPacket
	{
		/// <summary>
		/// Added to the base packet's sizes in GetSize and GetSizeFromBytes, and subtracted from
		/// the data length in FromBytes to find the base packet's share.
		/// </summary>
		public const int BaseSize = 24;

		/// <summary>
		/// A csomag hossza
		/// </summary>
		private UInt16 _length;

		/// <summary>
		/// Copied from the source record's read and write file indexes by the conversion
		/// constructor.
		/// </summary>
		private UInt32 _readIndex;
		private UInt32 _writeIndex;
		private UInt32 _szinkronizalatlanNaplokSzama;
		private UInt32 _ciklusIdo;

		/// <summary>
		/// Alakítható jelen formába, egyenlőre csak erre van szükség
		/// </summary>
		private MicroDateTime _datumIdo;

		public UInt16 Length
		{
			get { return _length; }
			set
			{
				if (_length!=value)
				{
					_length = value;
					OnPropertyChanged("Length");
				}
			}
		}

		public uint ReadIndex
		{
			get { return _readIndex; }
			set
			{
				if (_readIndex != value)
				{
					_readIndex = value;
					OnPropertyChanged("ReadIndex");
				}
			}
		}

		public uint WriteIndex
		{
			get { return _writeIndex; }
			set
			{
				if (_writeIndex != value)
				{
					_writeIndex = value;
					OnPropertyChanged("WriteIndex");
				}
			}
		}

		public uint SzinkronizalatlanNaplokSzama
		{
			get { return _szinkronizalatlanNaplokSzama; }
			set
			{
				if (_szinkronizalatlanNaplokSzama != value)
				{
					_szinkronizalatlanNaplokSzama = value;
					OnPropertyChanged("SzinkronizalatlanNaplokSzama");
				}
			}
		}

		public uint CiklusIdo
		{
			get { return _ciklusIdo; }
			set
			{
				if (_ciklusIdo != value)
				{
					_ciklusIdo = value;
					OnPropertyChanged("CiklusIdo");
				}
			}
		}

		/// <summary>
		/// Alakítható jelen formába, egyenlőre csak erre van szükség
		/// </summary>
		public MicroDateTime DatumIdo
		{
			get { return _datumIdo; }
			set
			{
				// Compares references, so assigning a different instance with equal content still
				// raises PropertyChanged.
				if (!ReferenceEquals(_datumIdo, value))
				{
					_datumIdo = value;
					OnPropertyChanged("DatumIdo");
				}
			}
		}

		/// <summary>
		/// Frissíti az adatokat
		/// </summary>
		public override void Refresh(AAllapotPacket a)
		{
			// The cast throws for any other AAllapotPacket type, and a null argument fails at the
			// first member access.
			Kullancs3AllapotPacket ap = (Kullancs3AllapotPacket)a;
			
			Length = ap.Length;
			// The MicroDateTime is copied, so after Refresh or Copy each record keeps its own
			// instance.
			DatumIdo= ap.DatumIdo.Copy();
			// Copied as is rather than recomputed, so it stays whatever the source held, even if
			// DatumIdo was changed after its last FromBytes.
			DTDatumIdo= ap.DTDatumIdo;
			ReadIndex = ap.ReadIndex;
			WriteIndex = ap.WriteIndex;
			SzinkronizalatlanNaplokSzama = ap.SzinkronizalatlanNaplokSzama;
			CiklusIdo = ap.CiklusIdo;

			// The base packet is refreshed in place, so this object keeps its own
			// StatusBasePacket; that requires one to exist, as both constructors ensure.
			StatusBasePacket.Refresh(ap.StatusBasePacket);
		}

		/// <summary>
		/// Létrehoz egy szerver objektumot, ami másolat objektum
		/// </summary>
		public override AAllapotPacket Copy()
		{
			// The default constructor creates the StatusBasePacket and MicroDateTime that Refresh
			// then overwrites.
			Kullancs3AllapotPacket nsp = new Kullancs3AllapotPacket();

			nsp.Refresh(this);

			return nsp;
		}

		/// <summary>
		/// Ez a csomag hossza, és nem a byteé.
		/// </summary>
		public override int GetSize()
		{
			// Logical packet size, which also serves as the MemoryStream capacity in ToBytes.
			return StatusBasePacket.GetSize() + BaseSize;
		}

		/// <summary>
		/// Ez a beolvasandó byte-ok mérete.
		/// </summary>
		public override int GetSizeFromBytes()
		{
			return StatusBasePacket.GetSizeFromBytes() + BaseSize;
		}

		public override byte[] ToBytes()
		{
			// GetBuffer returns the stream's whole internal array, whose length is at least this
			// capacity, not only the bytes written.
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);
				// The write order must match the read order in FromBytes: Length, ReadIndex,
				// WriteIndex, unsynchronised count, CiklusIdo, DatumIdo, then the base packet.
				bw.Write(Length);
				bw.Write(ReadIndex);
				bw.Write(WriteIndex);
				bw.Write(SzinkronizalatlanNaplokSzama);
				bw.Write(CiklusIdo);
				bw.Write(DatumIdo.ToBytes());

				bw.Write(StatusBasePacket.ToBytes());

				bw.Flush();
				return ms.GetBuffer();
			}
		}

		/// <summary>
		/// Beolvassa a korrekt adatokat
		/// </summary>
		public override void FromBytes(byte[] data)
		{
			if (data == null) throw new ArgumentNullException("A \'data\' értéke null.");
			// The minimum is the header plus the base packet's required size, and the message
			// reports both numbers.
			if (data.Length < GetSizeFromBytes()) throw new PacketException(String.Format("A \'data\' mérete túl kicsi. hossz: {0}, szükséges hossz: {1}",data.Length,GetSizeFromBytes()));

			using (var ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);

				Packets.ReadFromReader(br, ref _length);
				Packets.ReadFromReader(br, ref _readIndex);
				Packets.ReadFromReader(br, ref _writeIndex);
				Packets.ReadFromReader(br, ref _szinkronizalatlanNaplokSzama);
				Packets.ReadFromReader(br, ref _ciklusIdo);
				// Passed without ref, so the existing _datumIdo instance is filled in place and no
				// PropertyChanged is raised.
				Packets.ReadFromReader(br, _datumIdo);

				// Everything after the first BaseSize bytes goes to the base packet, even when
				// data is longer than that packet needs.
				StatusBasePacket.FromBytes(br.ReadBytes(data.Length - BaseSize));				

				// The DateTime form is recomputed only after the date has been read, so the two
				// stay consistent.
				DTDatumIdo = _datumIdo.ToDateTime();
			}
		}

		#region Konstruktorok

		/// <summary>
		/// Csak hogy legyen. - ezzel sosem fogunk az üres csomgot beállítani.
		/// </summary>
		public Kullancs3AllapotPacket()
		{
			// Creates the objects that Refresh, ToBytes and FromBytes use without checking for
			// null.
			StatusBasePacket = new Kullancs3DisplayStatusBasePacket();
			_datumIdo = new MicroDateTime();
			DTDatumIdo = _datumIdo.ToDateTime();

			// Set directly, so no PropertyChanged is raised. It holds BaseSize, not the full size
			// that GetSize reports.
			_length = BaseSize;
		}

		/// <summary>
		/// Ez egy ServerObject átalakítása Allapot csomaggá.
		/// </summary>
		public Kullancs3AllapotPacket(StatusExtendedPacket sp, bool isKulsoAntenna)
		{
			// Only the length, date, indexes and base packet are set here;
			// SzinkronizalatlanNaplokSzama and CiklusIdo stay at zero.
			_length= BaseSize;
			_datumIdo= new MicroDateTime();
			_dtDatumIdo = _datumIdo.ToDateTime();

			// The indexes come from sp.StatusPacket, while the base packet wraps
			// sp.Kullancs3FullStatusPacket, stamped with the local current time.
			_readIndex = sp.StatusPacket.ReadFileIndex;
			_writeIndex = sp.StatusPacket.WriteFileIndex;

			// Adat objektum wrapperbe adása
			StatusBasePacket = new Kullancs3DisplayStatusBasePacket(DateTime.Now, isKulsoAntenna, sp.Kullancs3FullStatusPacket);
		}

		#endregion Konstruktorok
	}

	#endregion Kullancs3AllapotPacket
}
