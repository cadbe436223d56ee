/*
 * Decodes a fixed 41-byte binary status record into flag, sensor, power, temperature and GPS
 * fields, then derives four display values from them. FromBytes checks the input length against
 * GetSizeFromBytes and reads each field in declaration order straight into its backing field. It
 * then computes the signal and battery percentages and a signed latitude and longitude, and
 * assigns them through the public setters. During decoding only those derived setters raise change
 * notifications, because the raw fields are filled by reference and bypass their setters. The
 * input array is kept in Adat once decoding finishes.
 */
using TalsaTix.Communications;
using System;
using System.Text;
using TalsaTix.Classes;
using System.IO;

namespace TalsaTix.Devices.Kullancs2
{
	/// <summary>
	/// Kullancs FullStruktura csomag
	/// </summary>
	public class Kullancs2FullStrukturaPacket : EntityBase, IPacket
	{
		/// <summary>
		/// The fields read total 41 bytes: 16 single-byte flags and values, three ushorts, two
		/// shorts, three bytes, two uints and two ushorts.
		/// </summary>
		public const int BaseSize = 41;

		/// <summary>
		/// The fields from here down to _mcmdHiba are declared in the same order FromBytes reads
		/// them from the buffer. Reordering either list changes which bytes land in which field.
		/// </summary>
		private byte _isTap;
		private byte _gsmPowerOn;
		private byte _gsmConnectionActive;
		private byte _gprsConnectionActive;
		private byte _gSensorAlert;
		private byte _tapfeszultsegMegvaltozott;
		private byte _csorgetesJelzes;
		private byte _gSensorHiba;
		private byte _tempW1Hiba;
		private byte _tempTCN75Hiba;
		private byte _rtcHiba;
		private sbyte _gSensorVec0;
		private sbyte _gSensorVec1;
		private sbyte _gSensorVec2;
		private byte _gSensorDiffMax;
		private byte _gsmTereroRaw;
		private ushort _gsmTap;
		private ushort _akkumulatorSzintMV;
		private ushort _tapfeszultseg;
		private short _tempW1;
		private short _tempTCN75;
		private byte _gpsValos;
		private byte _sebesseg;
		private byte _muholdakSzama;
		/// <summary>
		/// These are kept exactly as read. The signed values in _szelesseg and _hosszusag are
		/// recomputed from them on each FromBytes call.
		/// </summary>
		private UInt32 _szelessegRaw;
		private UInt32 _hosszusagRaw;
		private ushort _mode;
		private ushort _mcmdHiba;
		/// <summary>
		/// These two are not part of the byte layout. FromBytes computes them after all raw fields
		/// have been read.
		/// </summary>
		private byte _akkumulatorSzintSzazalek;
		private byte _gsmTereroSzazalek;
		/// <summary>
		/// These are also derived and never read from the buffer. They change only when FromBytes
		/// or a caller sets them.
		/// </summary>
		private double _szelesseg;
		private double _hosszusag;

		public Kullancs2FullStrukturaPacket()
		{
			// Starts as an empty array, so reading Adat before any FromBytes call gives an empty
			// array rather than null.
			Adat = new byte[0];
		}

		/// <summary>
		/// Unlike the other setters, this one raises no change notification.
		/// </summary>
		public byte IsTap
		{
			get
			{
				return _isTap;
			}
			set
			{
				if (_isTap != value)
				{
					_isTap = value;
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

		public byte GSensorAlert
		{
			get
			{
				return _gSensorAlert;
			}
			set
			{
				if (_gSensorAlert != value)
				{
					_gSensorAlert = value;
					OnPropertyChanged("GSensorAlert");
				}
			}
		}

		public byte TapfeszultsegMegvaltozott
		{
			get
			{
				return _tapfeszultsegMegvaltozott;
			}
			set
			{
				if (_tapfeszultsegMegvaltozott != value)
				{
					_tapfeszultsegMegvaltozott = value;
					OnPropertyChanged("TapfeszultsegMegvaltozott");
				}
			}
		}

		public byte CsorgetesJelzes
		{
			get
			{
				return _csorgetesJelzes;
			}
			set
			{
				if (_csorgetesJelzes != value)
				{
					_csorgetesJelzes = value;
					OnPropertyChanged("CsorgetesJelzes");
				}
			}
		}

		public byte GSensorHiba
		{
			get
			{
				return _gSensorHiba;
			}
			set
			{
				if (_gSensorHiba != value)
				{
					_gSensorHiba = value;
					OnPropertyChanged("GSensorHiba");
				}
			}
		}

		public byte TempW1Hiba
		{
			get
			{
				return this._tempW1Hiba;
			}
			set
			{
				if (_tempW1Hiba != value)
				{
					_tempW1Hiba = value;
					OnPropertyChanged("TempW1Hiba");
				}
			}
		}

		public byte TempTCN75Hiba
		{
			get
			{
				return this._tempTCN75Hiba;
			}
			set
			{
				if (_tempTCN75Hiba != value)
				{
					_tempTCN75Hiba = value;
					OnPropertyChanged("TempTCN75Hiba");
				}
			}
		}

		public byte RTCHiba
		{
			get
			{
				return this._rtcHiba;
			}
			set
			{
				if (_rtcHiba != value)
				{
					_rtcHiba = value;
					OnPropertyChanged("RTCHiba");
				}
			}
		}

		public sbyte GSensorVec0
		{
			get
			{
				return _gSensorVec0;
			}
			set
			{
				if (_gSensorVec0 != value)
				{
					_gSensorVec0 = value;
					OnPropertyChanged("GSensorVec0");
				}
			}
		}

		public sbyte GSensorVec1
		{
			get
			{
				return this._gSensorVec1;
			}
			set
			{
				if (_gSensorVec1 != value)
				{
					_gSensorVec1 = value;
					OnPropertyChanged("GSensorVec1");
				}
			}
		}

		public sbyte GSensorVec2
		{
			get
			{
				return _gSensorVec2;
			}
			set
			{
				if (_gSensorVec2 != value)
				{
					_gSensorVec2 = value;
					OnPropertyChanged("GSensorVec2");
				}
			}
		}

		public byte GSensorDiffMax
		{
			get
			{
				return this._gSensorDiffMax;
			}
			set
			{
				if (this._gSensorDiffMax != value)
				{
					this._gSensorDiffMax = value;
					OnPropertyChanged("GSensorDiffMax");
				}
			}
		}

		/// <summary>
		/// The percentage is derived from this value only inside FromBytes. Setting this property
		/// directly does not update GSMTereroSzazalek.
		/// </summary>
		public byte GSMTereroRaw
		{
			get
			{
				return _gsmTereroRaw;
			}
			set
			{
				if (_gsmTereroRaw != value)
				{
					_gsmTereroRaw = value;
					OnPropertyChanged("GSMTereroRaw");
				}
			}
		}

		public ushort GSMTap
		{
			get
			{
				return _gsmTap;
			}
			set
			{
				if (_gsmTap != value)
				{
					_gsmTap = value;
					OnPropertyChanged("GSMTap");
				}
			}
		}

		/// <summary>
		/// AkkumulatorSzintSzazalek is converted from this value only inside FromBytes. Changing it
		/// here leaves the percentage as it was.
		/// </summary>
		public ushort AkkumulatorSzintMV
		{
			get
			{
				return this._akkumulatorSzintMV;
			}
			set
			{
				if (_akkumulatorSzintMV != value)
				{
					_akkumulatorSzintMV = value;
					OnPropertyChanged("AkkumulatorSzintMV");
				}
			}
		}

		public ushort Tapfeszultseg
		{
			get
			{
				return _tapfeszultseg;
			}
			set
			{
				if (_tapfeszultseg != value)
				{
					_tapfeszultseg = value;
					OnPropertyChanged("Tapfeszultseg");
				}
			}
		}

		public short TempW1
		{
			get
			{
				return _tempW1;
			}
			set
			{
				if (_tempW1 != value)
				{
					_tempW1 = value;
					OnPropertyChanged("TempW1");
				}
			}
		}

		public short TempTCN75
		{
			get
			{
				return _tempTCN75;
			}
			set
			{
				if (_tempTCN75 != value)
				{
					_tempTCN75 = value;
					OnPropertyChanged("TempTCN75");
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

		public byte Sebesseg
		{
			get
			{
				return _sebesseg;
			}
			set
			{
				if (_sebesseg != value)
				{
					_sebesseg = value;
					OnPropertyChanged("Sebesseg");
				}
			}
		}

		public byte MuholdakSzama
		{
			get
			{
				return this._muholdakSzama;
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

		/// <summary>
		/// Setting this or HosszusagRaw directly does not recompute Szelesseg or Hosszusag. Only
		/// FromBytes decodes the coordinates.
		/// </summary>
		public UInt32 SzelessegRaw
		{
			get
			{
				return _szelessegRaw;
			}
			set
			{
				if (_szelessegRaw != value)
				{
					_szelessegRaw = value;
					OnPropertyChanged("SzelessegRaw");
				}
			}
		}

		public UInt32 HosszusagRaw
		{
			get
			{
				return _hosszusagRaw;
			}
			set
			{
				if (_hosszusagRaw != value)
				{
					_hosszusagRaw = value;
					OnPropertyChanged("HosszusagRaw");
				}
			}
		}

		public ushort Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				if (_mode != value)
				{
					_mode = value;
					OnPropertyChanged("Mode");
				}
			}
		}

		public ushort MCMDHiba
		{
			get
			{
				return _mcmdHiba;
			}
			set
			{
				if (_mcmdHiba != value)
				{
					_mcmdHiba = value;
					OnPropertyChanged("MCMDHiba");
				}
			}
		}

		public byte AkkumulatorSzintSzazalek
		{
			get
			{
				return _akkumulatorSzintSzazalek;
			}
			set
			{
				if (_akkumulatorSzintSzazalek != value)
				{
					_akkumulatorSzintSzazalek = value;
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

		public double Szelesseg
		{
			get
			{
				return this._szelesseg;
			}
			set
			{
				if (_szelesseg != value)
				{
					_szelesseg = value;
					OnPropertyChanged("Szelesseg");
				}
			}
		}

		public double Hosszusag
		{
			get
			{
				return _hosszusag;
			}
			set
			{
				if (_hosszusag != value)
				{
					_hosszusag = value;
					OnPropertyChanged("Hosszusag");
				}
			}
		}

		/// <summary>
		/// FromBytes stores the same array reference it received, not a copy. Later changes to that
		/// array show here, and any bytes beyond BaseSize are kept.
		/// </summary>
		public byte[] Adat { get; set; }

		#region IPacket Members

		/// <summary>
		/// Returns BaseSize whatever the current field values are.
		/// </summary>
		public virtual int GetSize()
		{
			return BaseSize;
		}

		/// <summary>
		/// FromBytes uses this as the minimum input length. Longer input is accepted, and its extra
		/// bytes are not decoded.
		/// </summary>
		public virtual int GetSizeFromBytes()
		{
			return BaseSize;
		}

		public virtual byte[] ToBytes()
		{
			using (MemoryStream ms = new MemoryStream(GetSize()))
			{
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Flush();
				return ms.GetBuffer();
			}
		}

		public virtual void FromBytes(byte[] data)
		{
			// The cast to UInt16 loses nothing while the size stays below 65536. With BaseSize it
			// is 41.
			UInt16 size = (UInt16)GetSizeFromBytes();

			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");

			// Input of 40 bytes or fewer throws here before any field is touched, so the previous
			// values stay in place.
			if (data.Length < size)
				throw new PacketException("A 'data' mérete túl kicsi.");

			using (MemoryStream ms = new MemoryStream(data))
			{
				BinaryReader br = new BinaryReader(ms);
				// Reading by ref writes the backing fields directly. None of these reads compares
				// values or raises OnPropertyChanged.
				Packets.ReadFromReader(br, ref _isTap);
				Packets.ReadFromReader(br, ref _gsmPowerOn);
				Packets.ReadFromReader(br, ref _gsmConnectionActive);
				Packets.ReadFromReader(br, ref _gprsConnectionActive);
				Packets.ReadFromReader(br, ref _gSensorAlert);
				Packets.ReadFromReader(br, ref _tapfeszultsegMegvaltozott);
				Packets.ReadFromReader(br, ref _csorgetesJelzes);
				Packets.ReadFromReader(br, ref _gSensorHiba);
				Packets.ReadFromReader(br, ref _tempW1Hiba);
				Packets.ReadFromReader(br, ref _tempTCN75Hiba);
				Packets.ReadFromReader(br, ref _rtcHiba);
				Packets.ReadFromReader(br, ref _gSensorVec0);
				Packets.ReadFromReader(br, ref _gSensorVec1);
				Packets.ReadFromReader(br, ref _gSensorVec2);
				Packets.ReadFromReader(br, ref _gSensorDiffMax);
				Packets.ReadFromReader(br, ref _gsmTereroRaw);
				Packets.ReadFromReader(br, ref _gsmTap);
				Packets.ReadFromReader(br, ref _akkumulatorSzintMV);
				Packets.ReadFromReader(br, ref _tapfeszultseg);
				Packets.ReadFromReader(br, ref _tempW1);
				Packets.ReadFromReader(br, ref _tempTCN75);
				Packets.ReadFromReader(br, ref _gpsValos);
				Packets.ReadFromReader(br, ref _sebesseg);
				Packets.ReadFromReader(br, ref _muholdakSzama);
				Packets.ReadFromReader(br, ref _szelessegRaw);
				Packets.ReadFromReader(br, ref _hosszusagRaw);
				Packets.ReadFromReader(br, ref _mode);
				Packets.ReadFromReader(br, ref _mcmdHiba);
				// The raw signal value is scaled against 31 as the maximum. For example, 31 gives
				// 100 and 15 gives 48 after truncation.
				GSMTereroSzazalek = (byte) ((GSMTereroRaw/31.0)*100.0);
				// This reads the AkkumulatorSzintMV getter only after _akkumulatorSzintMV has been
				// filled above. The converted result is truncated to a byte.
				AkkumulatorSzintSzazalek = (byte)AData.ConvertKullancs2Akku(AkkumulatorSzintMV);
				// BitConverter follows machine byte order. On little-endian hosts, index 3 is the
				// most significant byte of the raw value.
				byte[] szelBytes = BitConverter.GetBytes(_szelessegRaw);
				// The top byte is passed to FokPerc as its first argument, and the low 24 bits
				// carry the rest of the coordinate.
				byte szelH = (byte)szelBytes.GetValue(3);
				// A new array holds only zero bytes, so index 3 stays 0 and the rebuilt value
				// never includes the top byte.
				byte[] szelBytesTmp = new byte[4];
				// Copies indices 0 to 2. On little-endian hosts these are the low 24 bits of the
				// raw value.
				Buffer.BlockCopy(szelBytes, 0, szelBytesTmp, 0, 3);

				// Bit 23 of the raw value is the hemisphere flag. It is masked off before the
				// 24-bit value is rebuilt. For example, 0x2F812345 gives a top byte of 0x2F, the
				// flag set, and a value of 0x012345.
				byte szelDi = (byte) (szelBytesTmp[2] & 0x80);
				// Clears only bit 7 of index 2, which is bit 23 of the rebuilt value. The 23 bits
				// below it are left unchanged.
				szelBytesTmp[2] &= 0x7f;
				// ToUInt32 uses the same machine byte order as GetBytes, so the three copied bytes
				// return to their original positions.
				UInt32 szelTmp = BitConverter.ToUInt32(szelBytesTmp, 0);

				// FokPerc receives the top byte and the 24-bit value with the flag already
				// removed. The sign is applied after it returns.
				double szel = AData.FokPerc(szelH, szelTmp);
				// A cleared flag means a negative coordinate. Latitude and longitude use the same
				// rule.
				if (szelDi == 0)
					szel *= -1;

				// Assigned through the setter, so a change notification fires whenever the decoded
				// latitude differs from the previous one.
				Szelesseg = szel;

				// Longitude is decoded with the same byte split and the same sign bit as latitude.
				byte[] hosBytes = BitConverter.GetBytes(_hosszusagRaw);
				// For example, a raw value of 0x13054321 gives a top byte of 0x13 and a byte 0x05
				// with a cleared flag, leaving a value of 0x054321. The result is then negated.
				byte hosH = (byte)hosBytes.GetValue(3);
				byte[] hosBytesTmp = new byte[4];
				Buffer.BlockCopy(hosBytes, 0, hosBytesTmp, 0, 3);

				byte hosDi = (byte)(hosBytesTmp[2] & 0x80);
				hosBytesTmp[2] &= 0x7f;
				UInt32 hosTmp = BitConverter.ToUInt32(hosBytesTmp, 0);

				double hos = AData.FokPerc(hosH, hosTmp);
				if (hosDi == 0)
					hos *= -1;

				// Set last among the derived values, after Szelesseg, so listeners notified for
				// Hosszusag see every other decoded field already updated.
				Hosszusag = hos;
			}
			// Adat holds the input array as given, after every derived value has been set.
			Adat = data;
		}
		#endregion
	}
}
