/*
 * Holds one device status snapshot for display: alert, error and state bitmasks, GSM status,
 * supply voltage, temperatures, humidity and eight active power values. Each value is exposed as a
 * property that raises a change notification only when the value differs. Values arrive by three
 * paths: RefreshFromFullStatusPacket copies from a full status packet and takes its computed
 * values, Refresh copies from another instance of this type, and FromBytes reads a binary buffer
 * into a scratch instance and then calls Refresh. Every path assigns through the setters and ends
 * by rebuilding ErrorString and NyugtazatlanRiasztasString from the new bitmasks. ToBytes writes
 * the fields in the same order that FromBytes reads them, so the two must always be changed
 * together.
 */
using System;
using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.Devices;
using System.Text;
using System.IO;

namespace TalsaTix.Devices.TalsaTixBSSD
{
	/// <summary>
	/// Derives from AStatusBasePacket and overrides its size, serialisation, copy and error
	/// members. Change notifications go through the inherited OnPropertyChanged.
	/// </summary>
	public class TalsaTixBSSDDisplayStatusBasePacket : AStatusBasePacket
	{
		/// <summary>
		/// The smallest buffer FromBytes accepts. GetSizeFromBytes returns it, so a shorter array
		/// is rejected before any reading starts. It is a public static field that is not readonly,
		/// so assigning it affects every instance.
		/// </summary>
		public static int MinSize = 162;

		/// <summary>
		/// Returned by GetSize, which ToBytes uses as the initial capacity of its MemoryStream.
		/// </summary>
		public static int Size = 162;

		/// <summary>
		/// Raw alert, error and state masks as carried in the packet. Several of the byte masks are
		/// decoded bit by bit by the read-only Is... properties below.
		/// </summary>
		int _alertInput;
		int _alertDsTemp;
		byte _alertShtHum;
		byte _alertShtTemp;
		byte _alertOther;
		byte _errorDs;
		byte _errorOrno;
		byte _errorOther;
		byte _stateInput;
		byte _stateOutput;
		byte _stateShtEnabled;
		byte _stateDsEnabled;
		byte _stateOrwe514ActiveModules;
		/// <summary>
		/// Unacknowledged counterparts of the alert masks. _setNyugtazatlanRiasztasString turns
		/// their set bits into text lines.
		/// </summary>
		int _unacknowledgedAlertInput;
		int _unacknowledgedAlertDsTemp;
		byte _unacknowledgedAlertShtHum;
		byte _unacknowledgedAlertShtTemp;
		byte _unacknowledgedAlertOther;
		byte _ch0Status;
		byte _ch1Status;
		byte _ch2Status;
		/// <summary>
		/// A packed byte. GsmTereroSzazalek extracts its low five bits and GsmStatusz its top three
		/// bits.
		/// </summary>
		byte _gsmStatuszTerero;
		/// <summary>
		/// _vin is divided by 1000 for TapFeszultsegString.
		/// </summary>
		int _distance;
		int _vin;
		byte _battery;
		int _mcuTemp;
		/// <summary>
		/// Floating-point readings. Each one has a ...String property that formats it for display.
		/// </summary>
		float _sts;
		float _shtTemp;
		float _shtHum;
		float _dsTemp1;
		float _dsTemp2;
		float _dsTemp3;
		float _dsTemp4;
		float _dsTemp5;
		float _dsTemp6;
		float _dsTemp7;
		float _dsTemp8;
		/// <summary>
		/// Eight 64-bit power values, filled from indices 0 to 7 of the full packet's
		/// OrnoActivePower.
		/// </summary>
		long _ornoActivePower1;
		long _ornoActivePower2;
		long _ornoActivePower3;
		long _ornoActivePower4;
		long _ornoActivePower5;
		long _ornoActivePower6;
		long _ornoActivePower7;
		long _ornoActivePower8;

		/// <summary>
		/// Refresh, RefreshFromFullStatusPacket, ToBytes and FromBytes do not touch this field. It
		/// keeps whatever was last assigned through MaxFileSzam, and a Copy starts it at 0.
		/// </summary>
		uint _maxFileSzam = 0;

		/// <summary>
		/// Built by _setNyugtazatlanRiasztasString. It is null until the first refresh, and an
		/// empty string when no unacknowledged bit is set.
		/// </summary>
		string _nyugtazatlanRiasztasString;

	    /// <summary>
	    /// Leaves every field at its default: zero, or null for the string. Copy and FromBytes
	    /// start from this state.
	    /// </summary>
	    public TalsaTixBSSDDisplayStatusBasePacket() 
	        : base() { }
	    /// <summary>
	    /// Fills the new instance from a full status packet. A null argument fails inside
	    /// RefreshFromFullStatusPacket when its first property is read.
	    /// </summary>
	    public TalsaTixBSSDDisplayStatusBasePacket(TalsaTixBSSDFullStatusPacket pfsp)
			: this()
		{
			RefreshFromFullStatusPacket(pfsp);
		}

#region Properties

		/// <summary>
		/// Setters in this region follow one pattern: assign the value and raise OnPropertyChanged
		/// only when it differs, so repeated refreshes with equal data raise nothing. Where a
		/// computed property depends on the field, the setter raises that name too, which keeps
		/// views of the decoded bits current.
		/// </summary>
		public int AlertInput
		{
			get { return _alertInput; }
			set
			{
				if (_alertInput != value)
				{
					_alertInput = value;
					OnPropertyChanged("AlertInput");
				}
			}
		}

		public int AlertDsTemp
		{
			get { return _alertDsTemp; }
			set
			{
				if (_alertDsTemp != value)
				{
					_alertDsTemp = value;
					OnPropertyChanged("AlertDsTemp");
				}
			}
		}

		public byte AlertShtHum
		{
			get { return _alertShtHum; }
			set
			{
				if (_alertShtHum != value)
				{
					_alertShtHum = value;
					OnPropertyChanged("AlertShtHum");
				}
			}
		}

		public byte AlertShtTemp
		{
			get { return _alertShtTemp; }
			set
			{
				if (_alertShtTemp != value)
				{
					_alertShtTemp = value;
					OnPropertyChanged("AlertShtTemp");
				}
			}
		}

		/// <summary>
		/// Besides its own name, this setter raises the four flag properties derived from bits 0 to
		/// 3. Higher bits are stored but not decoded.
		/// </summary>
		public byte AlertOther
		{
			get { return _alertOther; }
			set
			{
				if (_alertOther != value)
				{
					_alertOther = value;
					OnPropertyChanged("AlertOther");
					OnPropertyChanged("IsAlertDoor");
					OnPropertyChanged("IsAlertPing");
					OnPropertyChanged("IsAlertChargeError");
					OnPropertyChanged("IsAlertPowerError");
				}
			}
		}

		/// <summary>
		/// Bit 0x01 of AlertOther. For example, AlertOther = 0x05 makes IsAlertDoor and
		/// IsAlertChargeError true and the other two flags false.
		/// </summary>
		public bool IsAlertDoor
		{
			get { return (_alertOther & 0x01) > 0; }
		}

		public bool IsAlertPing
		{
			get { return (_alertOther & 0x02) > 0; }
		}

		public bool IsAlertChargeError
		{
			get { return (_alertOther & 0x04) > 0; }
		}

		public bool IsAlertPowerError
		{
			get { return (_alertOther & 0x08) > 0; }
		}

		/// <summary>
		/// True when any bit of ErrorDs, ErrorOrno or ErrorOther is set, because the ErrorOther
		/// &gt; 0 term covers every bit of that byte. The ErrorDs, ErrorOrno and ErrorOther setters
		/// all raise this name.
		/// </summary>
		public override bool IsError
		{
			get { return IsErrorDistance || IsErrorDs || IsErrorEeprom || IsErrorFlash || IsErrorOrno || ErrorOther > 0; }
		}

		/// <summary>
		/// One bit per DS sensor, from bit 0 for sensor 1 to bit 7 for sensor 8. The setter raises
		/// all eight decoded flags plus IsErrorDs and IsError.
		/// </summary>
		public byte ErrorDs
		{
			get { return _errorDs; }
			set
			{
				if (_errorDs != value)
				{
					_errorDs = value;
					OnPropertyChanged("ErrorDs");
					OnPropertyChanged("IsErrorDs");
					OnPropertyChanged("IsErrorDs1");
					OnPropertyChanged("IsErrorDs2");
					OnPropertyChanged("IsErrorDs3");
					OnPropertyChanged("IsErrorDs4");
					OnPropertyChanged("IsErrorDs5");
					OnPropertyChanged("IsErrorDs6");
					OnPropertyChanged("IsErrorDs7");
					OnPropertyChanged("IsErrorDs8");
					OnPropertyChanged("IsError");
				}
			}
		}
		/// <summary>
		/// True for any nonzero mask. For example, ErrorDs = 0x40 makes both IsErrorDs and
		/// IsErrorDs7 true.
		/// </summary>
		public bool IsErrorDs
		{
			get { return _errorDs > 0; }
		}

		public bool IsErrorDs1
		{
			get { return (ErrorDs & 0x01) > 0; }
		}

		public bool IsErrorDs2
		{
			get { return (ErrorDs & 0x02) > 0; }
		}

		public bool IsErrorDs3
		{
			get { return (ErrorDs & 0x04) > 0; }
		}

		public bool IsErrorDs4
		{
			get { return (ErrorDs & 0x08) > 0; }
		}

		public bool IsErrorDs5
		{
			get { return (ErrorDs & 0x10) > 0; }
		}

		public bool IsErrorDs6
		{
			get { return (ErrorDs & 0x20) > 0; }
		}

		public bool IsErrorDs7
		{
			get { return (ErrorDs & 0x40) > 0; }
		}

		public bool IsErrorDs8
		{
			get { return (ErrorDs & 0x80) > 0; }
		}

		/// <summary>
		/// Same layout as ErrorDs: bit 0 is module 1 and bit 7 is module 8. The setter raises the
		/// decoded flags and IsError.
		/// </summary>
		public byte ErrorOrno
		{
			get { return _errorOrno; }
			set
			{
				if (_errorOrno != value)
				{
					_errorOrno = value;
					OnPropertyChanged("ErrorOrno");
					OnPropertyChanged("IsErrorOrno");
					OnPropertyChanged("IsErrorOrno");
					OnPropertyChanged("IsErrorOrno1");
					OnPropertyChanged("IsErrorOrno2");
					OnPropertyChanged("IsErrorOrno3");
					OnPropertyChanged("IsErrorOrno4");
					OnPropertyChanged("IsErrorOrno5");
					OnPropertyChanged("IsErrorOrno6");
					OnPropertyChanged("IsErrorOrno7");
					OnPropertyChanged("IsErrorOrno8");
					OnPropertyChanged("IsError");
				}
			}
		}
		public bool IsErrorOrno
		{
			get { return _errorOrno > 0; }
		}

		/// <summary>
		/// For example, ErrorOrno = 0x81 makes IsErrorOrno1 and IsErrorOrno8 true.
		/// </summary>
		public bool IsErrorOrno1
		{
			get { return (ErrorOrno & 0x01) > 0; }
		}

		public bool IsErrorOrno2
		{
			get { return (ErrorOrno & 0x02) > 0; }
		}

		public bool IsErrorOrno3
		{
			get { return (ErrorOrno & 0x04) > 0; }
		}

		public bool IsErrorOrno4
		{
			get { return (ErrorOrno & 0x08) > 0; }
		}

		public bool IsErrorOrno5
		{
			get { return (ErrorOrno & 0x10) > 0; }
		}

		public bool IsErrorOrno6
		{
			get { return (ErrorOrno & 0x20) > 0; }
		}

		public bool IsErrorOrno7
		{
			get { return (ErrorOrno & 0x40) > 0; }
		}

		public bool IsErrorOrno8
		{
			get { return (ErrorOrno & 0x80) > 0; }
		}

		/// <summary>
		/// The setter raises the six named flags and IsError, because every one of them reads this
		/// byte.
		/// </summary>
		public byte ErrorOther
		{
			get { return _errorOther; }
			set
			{
				if (_errorOther != value)
				{
					_errorOther = value;
					OnPropertyChanged("ErrorOther");
					OnPropertyChanged("IsErrorRtc");
					OnPropertyChanged("IsErrorEeprom");
					OnPropertyChanged("IsErrorFlash");
					OnPropertyChanged("IsErrorSts");
					OnPropertyChanged("IsErrorSht");
					OnPropertyChanged("IsErrorDistance");
					OnPropertyChanged("IsError");
				}
			}
		}

		/// <summary>
		/// Bits 0x01 to 0x20 map one to one onto IsErrorRtc, IsErrorEeprom, IsErrorFlash,
		/// IsErrorSts, IsErrorSht and IsErrorDistance, in that order.
		/// </summary>
		public bool IsErrorRtc
		{
			get { return (_errorOther & 0x01) > 0; }
		}

		public bool IsErrorEeprom
		{
			get { return (_errorOther & 0x02) > 0; }
		}

		public bool IsErrorFlash
		{
			get { return (_errorOther & 0x04) > 0; }
		}

		public bool IsErrorSts
		{
			get { return (_errorOther & 0x08) > 0; }
		}

		public bool IsErrorSht
		{
			get { return (_errorOther & 0x10) > 0; }
		}

		public bool IsErrorDistance
		{
			get { return (_errorOther & 0x20) > 0; }
		}

		/// <summary>
		/// Raises the eight input flags that decode this byte.
		/// </summary>
		public byte StateInput
		{
			get { return _stateInput; }
			set
			{
				if (_stateInput != value)
				{
					_stateInput = value;
					OnPropertyChanged("StateInput");
					OnPropertyChanged("IsBemenet1");
					OnPropertyChanged("IsBemenet2");
					OnPropertyChanged("IsBemenet3");
					OnPropertyChanged("IsBemenet4");
					OnPropertyChanged("IsBemenet5");
					OnPropertyChanged("IsBemenet6");
					OnPropertyChanged("IsBemenet7");
					OnPropertyChanged("IsBemenet8");
				}
			}
		}

		/// <summary>
		/// The sense is inverted: the flag is true when the bit is clear. With StateInput = 0x05,
		/// IsBemenet1 and IsBemenet3 are false and the other six are true. With 0x00, all eight are
		/// true.
		/// </summary>
		public bool IsBemenet1
		{
			get { return (_stateInput & 0x01) == 0; }
		}

		public bool IsBemenet2
		{
			get { return (_stateInput & 0x02) == 0; }
		}

		public bool IsBemenet3
		{
			get { return (_stateInput & 0x04) == 0; }
		}

		public bool IsBemenet4
		{
			get { return (_stateInput & 0x08) == 0; }
		}

		public bool IsBemenet5
		{
			get { return (_stateInput & 0x10) == 0; }
		}

		public bool IsBemenet6
		{
			get { return (_stateInput & 0x20) == 0; }
		}

		public bool IsBemenet7
		{
			get { return (_stateInput & 0x40) == 0; }
		}

		public bool IsBemenet8
		{
			get { return (_stateInput & 0x80) == 0; }
		}

		public byte StateOutput
		{
			get { return _stateOutput; }
			set
			{
				if (_stateOutput != value)
				{
					_stateOutput = value;
					OnPropertyChanged("StateOutput");
					OnPropertyChanged("IsKimenet1");
					OnPropertyChanged("IsKimenet2");
					OnPropertyChanged("IsKimenet3");
					OnPropertyChanged("IsKimenet4");
					OnPropertyChanged("IsKimenet5");
					OnPropertyChanged("IsKimenet6");
					OnPropertyChanged("IsKimenet7");
					OnPropertyChanged("IsKimenet8");
				}
			}
		}

		/// <summary>
		/// Unlike the input flags, output flags are true when the bit is set. StateOutput = 0x05
		/// makes IsKimenet1 and IsKimenet3 true.
		/// </summary>
		public bool IsKimenet1
		{
			get { return (_stateOutput & 0x01) > 0; }
		}

		public bool IsKimenet2
		{
			get { return (_stateOutput & 0x02) > 0; }
		}

		public bool IsKimenet3
		{
			get { return (_stateOutput & 0x04) > 0; }
		}

		public bool IsKimenet4
		{
			get { return (_stateOutput & 0x08) > 0; }
		}

		public bool IsKimenet5
		{
			get { return (_stateOutput & 0x10) > 0; }
		}

		public bool IsKimenet6
		{
			get { return (_stateOutput & 0x20) > 0; }
		}

		public bool IsKimenet7
		{
			get { return (_stateOutput & 0x40) > 0; }
		}

		public bool IsKimenet8
		{
			get { return (_stateOutput & 0x80) > 0; }
		}

		public byte StateShtEnabled
		{
			get { return _stateShtEnabled; }
			set
			{
				if (_stateShtEnabled != value)
				{
					_stateShtEnabled = value;
					OnPropertyChanged("StateShtEnabled");
					OnPropertyChanged("IsShtEnabled");
				}
			}
		}

		/// <summary>
		/// Any nonzero byte counts as enabled, not just the value 1.
		/// </summary>
		public bool IsShtEnabled
		{
			get { return _stateShtEnabled > 0; }
		}

		public byte StateDsEnabled
		{
			get { return _stateDsEnabled; }
			set
			{
				if (_stateDsEnabled != value)
				{
					_stateDsEnabled = value;
					OnPropertyChanged("StateDsEnabled");
					OnPropertyChanged("IsDsEnabled1");
					OnPropertyChanged("IsDsEnabled2");
					OnPropertyChanged("IsDsEnabled3");
					OnPropertyChanged("IsDsEnabled4");
					OnPropertyChanged("IsDsEnabled5");
					OnPropertyChanged("IsDsEnabled6");
					OnPropertyChanged("IsDsEnabled7");
					OnPropertyChanged("IsDsEnabled8");
				}
			}
		}

		/// <summary>
		/// Reads through StateDsEnabled rather than the field, which gives the same result. Bit 0
		/// is sensor 1 and bit 7 is sensor 8.
		/// </summary>
		public bool IsDsEnabled1
		{
			get { return (StateDsEnabled & 0x01) > 0; }
		}

		public bool IsDsEnabled2
		{
			get { return (StateDsEnabled & 0x02) > 0; }
		}

		public bool IsDsEnabled3
		{
			get { return (StateDsEnabled & 0x04) > 0; }
		}

		public bool IsDsEnabled4
		{
			get { return (StateDsEnabled & 0x08) > 0; }
		}

		public bool IsDsEnabled5
		{
			get { return (StateDsEnabled & 0x10) > 0; }
		}

		public bool IsDsEnabled6
		{
			get { return (StateDsEnabled & 0x20) > 0; }
		}

		public bool IsDsEnabled7
		{
			get { return (StateDsEnabled & 0x40) > 0; }
		}

		public bool IsDsEnabled8
		{
			get { return (StateDsEnabled & 0x80) > 0; }
		}

		/// <summary>
		/// Only stored, copied and serialised. No flag property decodes it.
		/// </summary>
		public byte StateOrwe514ActiveModules
		{
			get { return _stateOrwe514ActiveModules; }
			set
			{
				if (_stateOrwe514ActiveModules != value)
				{
					_stateOrwe514ActiveModules = value;
					OnPropertyChanged("StateOrwe514ActiveModules");
				}
			}
		}

		/// <summary>
		/// Bits 0 to 15 produce lines in NyugtazatlanRiasztasString. Setting this property alone
		/// does not rebuild that text; only the refresh paths call _setNyugtazatlanRiasztasString.
		/// </summary>
		public int UnacknowledgedAlertInput
		{
			get { return _unacknowledgedAlertInput; }
			set
			{
				if (_unacknowledgedAlertInput != value)
				{
					_unacknowledgedAlertInput = value;
					OnPropertyChanged("UnacknowledgedAlertInput");
				}
			}
		}

		public int UnacknowledgedAlertDsTemp
		{
			get { return _unacknowledgedAlertDsTemp; }
			set
			{
				if (_unacknowledgedAlertDsTemp != value)
				{
					_unacknowledgedAlertDsTemp = value;
					OnPropertyChanged("UnacknowledgedAlertDsTemp");
				}
			}
		}

		public byte UnacknowledgedAlertShtHum
		{
			get { return _unacknowledgedAlertShtHum; }
			set
			{
				if (_unacknowledgedAlertShtHum != value)
				{
					_unacknowledgedAlertShtHum = value;
					OnPropertyChanged("UnacknowledgedAlertShtHum");
				}
			}
		}

		public byte UnacknowledgedAlertShtTemp
		{
			get { return _unacknowledgedAlertShtTemp; }
			set
			{
				if (_unacknowledgedAlertShtTemp != value)
				{
					_unacknowledgedAlertShtTemp = value;
					OnPropertyChanged("UnacknowledgedAlertShtTemp");
				}
			}
		}

		/// <summary>
		/// Raises the four unacknowledged flag properties for bits 0 to 3. Like the other
		/// unacknowledged setters, it leaves NyugtazatlanRiasztasString and IsUnacknowledgedAlert
		/// unchanged until the next refresh.
		/// </summary>
		public byte UnacknowledgedAlertOther
		{
			get { return _unacknowledgedAlertOther; }
			set
			{
				if (_unacknowledgedAlertOther != value)
				{
					_unacknowledgedAlertOther = value;
					OnPropertyChanged("UnacknowledgedAlertOther");
					OnPropertyChanged("IsUnacknowledgedAlertDoor");
					OnPropertyChanged("IsUnacknowledgedAlertPing");
					OnPropertyChanged("IsUnacknowledgedAlertChargeError");
					OnPropertyChanged("IsUnacknowledgedAlertPowerError");
				}
			}
		}

		/// <summary>
		/// Uses the same bit layout as the AlertOther flags: 0x01, 0x02, 0x04 and 0x08.
		/// </summary>
		public bool IsUnacknowledgedAlertDoor
		{
			get { return (_unacknowledgedAlertOther & 0x01) > 0; }
		}

		public bool IsUnacknowledgedAlertPing
		{
			get { return (_unacknowledgedAlertOther & 0x02) > 0; }
		}

		public bool IsUnacknowledgedAlertChargeError
		{
			get { return (_unacknowledgedAlertOther & 0x04) > 0; }
		}

		public bool IsUnacknowledgedAlertPowerError
		{
			get { return (_unacknowledgedAlertOther & 0x08) > 0; }
		}

		public byte Ch0Status
		{
			get { return _ch0Status; }
			set
			{
				if (_ch0Status != value)
				{
					_ch0Status = value;
					OnPropertyChanged("Ch0Status");
				}
			}
		}

		public byte Ch1Status
		{
			get { return _ch1Status; }
			set
			{
				if (_ch1Status != value)
				{
					_ch1Status = value;
					OnPropertyChanged("Ch1Status");
				}
			}
		}

		public byte Ch2Status
		{
			get { return _ch2Status; }
			set
			{
				if (_ch2Status != value)
				{
					_ch2Status = value;
					OnPropertyChanged("Ch2Status");
				}
			}
		}

		/// <summary>
		/// Raises both split views, since both are computed from this single byte.
		/// </summary>
		public byte GsmStatuszTerero
		{
			get { return _gsmStatuszTerero; }
			set
			{
				if (_gsmStatuszTerero != value)
				{
					_gsmStatuszTerero = value;
					OnPropertyChanged("GsmStatuszTerero");
                    OnPropertyChanged("GsmTereroSzazalek");
                    OnPropertyChanged("GsmStatusz");
                }
            }
        }

        /// <summary>
        /// The low five bits, range 0 to 31. For 0xA7 (binary 1010 0111) this gives 7.
        /// </summary>
        public byte GsmTereroSzazalek
        {
            get { return (byte) (_gsmStatuszTerero & 0x1F); }
        }

        /// <summary>
        /// The top three bits shifted down, range 0 to 7. For 0xA7 this gives binary 101, which is
        /// 5.
        /// </summary>
        public byte GsmStatusz
        {
            get { return (byte)((_gsmStatuszTerero & 0xE0) >> 5); }
        }

        public int Distance
		{
			get { return _distance; }
			set
			{
				if (_distance != value)
				{
					_distance = value;
					OnPropertyChanged("Distance");
				}
			}
		}

		public int Vin
		{
			get { return _vin; }
			set
			{
				if (_vin != value)
				{
					_vin = value;
					OnPropertyChanged("Vin");
                    OnPropertyChanged("TapFeszultsegString");
                }
            }
        }

        /// <summary>
        /// Vin divided by 1000, shown with two decimals and the current culture's separators. For
        /// example, Vin = 13800 gives "13.80 V" under an invariant culture.
        /// </summary>
        public string TapFeszultsegString
        {
            get { return string.Format("{0} V", (((float) Vin)/1000.0d).ToString("n2")); }
        }

		public byte Battery
		{
			get { return _battery; }
			set
			{
				if (_battery != value)
				{
					_battery = value;
					OnPropertyChanged("Battery");
				}
			}
		}

		public int McuTemp
		{
			get { return _mcuTemp; }
			set
			{
				if (_mcuTemp != value)
				{
					_mcuTemp = value;
					OnPropertyChanged("McuTemp");
                    OnPropertyChanged("McuTempString");
                }
            }
        }

        /// <summary>
        /// McuTemp is an int, so the optional decimals never appear: 25 gives "25 °C".
        /// </summary>
        public string McuTempString
        {
            get { return McuTemp.ToString("0.## °C"); }
        }

		public float Sts
		{
			get { return _sts; }
			set
			{
				// For NaN this comparison is always true, so a NaN reading raises the notification
				// on every refresh. The same holds for the other float setters.
				if (_sts != value)
				{
					_sts = value;
					OnPropertyChanged("Sts");
                    OnPropertyChanged("StsString");
                }
            }
        }

        /// <summary>
        /// Shows up to two decimals with trailing zeros dropped: 21.456 gives "21.46 °C" and 21.5
        /// gives "21.5 °C". The decimal separator follows the current culture.
        /// </summary>
        public string StsString
        {
            get { return Sts.ToString("0.## °C"); }
        }

		public float ShtTemp
		{
			get { return _shtTemp; }
			set
			{
				if (_shtTemp != value)
				{
					_shtTemp = value;
					OnPropertyChanged("ShtTemp");
                    OnPropertyChanged("ShtTempString");
                }
            }
        }

        public string ShtTempString
        {
            get { return ShtTemp.ToString("0.## °C"); }
        }

		public float ShtHum
		{
			get { return _shtHum; }
			set
			{
				if (_shtHum != value)
				{
					_shtHum = value;
					OnPropertyChanged("ShtHum");
                    OnPropertyChanged("ShtHumString");
                }
            }
        }

        /// <summary>
        /// Unlike the temperature strings, this uses default float formatting, so the value is not
        /// rounded to two decimals.
        /// </summary>
        public string ShtHumString
        {
            get { return string.Format("{0} %", ShtHum); }
        }

		public float DsTemp1
		{
			get { return _dsTemp1; }
			set
			{
				if (_dsTemp1 != value)
				{
					_dsTemp1 = value;
					OnPropertyChanged("DsTemp1");
                    OnPropertyChanged("DsTemp1String");
                }
            }
        }

		public float DsTemp2
		{
			get { return _dsTemp2; }
			set
			{
				if (_dsTemp2 != value)
				{
					_dsTemp2 = value;
					OnPropertyChanged("DsTemp2");
                    OnPropertyChanged("DsTemp2String");
                }
            }
        }

		public float DsTemp3
		{
			get { return _dsTemp3; }
			set
			{
				if (_dsTemp3 != value)
				{
					_dsTemp3 = value;
					OnPropertyChanged("DsTemp3");
                    OnPropertyChanged("DsTemp3String");
                }
            }
        }

		public float DsTemp4
		{
			get { return _dsTemp4; }
			set
			{
				if (_dsTemp4 != value)
				{
					_dsTemp4 = value;
					OnPropertyChanged("DsTemp4");
                    OnPropertyChanged("DsTemp4String");
                }
            }
        }

		public float DsTemp5
		{
			get { return _dsTemp5; }
			set
			{
				if (_dsTemp5 != value)
				{
					_dsTemp5 = value;
					OnPropertyChanged("DsTemp5");
                    OnPropertyChanged("DsTemp5String");
                }
            }
        }

		public float DsTemp6
		{
			get { return _dsTemp6; }
			set
			{
				if (_dsTemp6 != value)
				{
					_dsTemp6 = value;
					OnPropertyChanged("DsTemp6");
                    OnPropertyChanged("DsTemp6String");
                }
            }
        }

		public float DsTemp7
		{
			get { return _dsTemp7; }
			set
			{
				if (_dsTemp7 != value)
				{
					_dsTemp7 = value;
					OnPropertyChanged("DsTemp7");
                    OnPropertyChanged("DsTemp7String");
                }
            }
        }

		public float DsTemp8
		{
			get { return _dsTemp8; }
			set
			{
				if (_dsTemp8 != value)
				{
					_dsTemp8 = value;
					OnPropertyChanged("DsTemp8");
                    OnPropertyChanged("DsTemp8String");
                }
            }
        }

		/// <summary>
		/// The DsTemp setters raise these names, so each string updates together with its reading.
		/// </summary>
		public string DsTemp1String
		{
			get { return DsTemp1.ToString("0.## °C");}
		}

		public string DsTemp2String
		{
			get { return DsTemp2.ToString("0.## °C"); }
		}

		public string DsTemp3String
		{
			get { return DsTemp3.ToString("0.## °C"); }
		}

		public string DsTemp4String
		{
			get { return DsTemp4.ToString("0.## °C"); }
		}

		public string DsTemp5String
		{
			get { return DsTemp5.ToString("0.## °C"); }
		}

		public string DsTemp6String
		{
			get { return DsTemp6.ToString("0.## °C"); }
		}

		public string DsTemp7String
		{
			get { return DsTemp7.ToString("0.## °C"); }
		}

		public string DsTemp8String
		{
			get { return DsTemp8.ToString("0.## °C"); }
		}

		/// <summary>
		/// The setters for the eight power values raise only their own names, because no formatted
		/// view depends on them.
		/// </summary>
		public long OrnoActivePower1
		{
			get { return _ornoActivePower1; }
			set
			{
				if (_ornoActivePower1 != value)
				{
					_ornoActivePower1 = value;
					OnPropertyChanged("OrnoActivePower1");
				}
			}
		}

		public long OrnoActivePower2
		{
			get { return _ornoActivePower2; }
			set
			{
				if (_ornoActivePower2 != value)
				{
					_ornoActivePower2 = value;
					OnPropertyChanged("OrnoActivePower2");
				}
			}
		}

		public long OrnoActivePower3
		{
			get { return _ornoActivePower3; }
			set
			{
				if (_ornoActivePower3 != value)
				{
					_ornoActivePower3 = value;
					OnPropertyChanged("OrnoActivePower3");
				}
			}
		}

		public long OrnoActivePower4
		{
			get { return _ornoActivePower4; }
			set
			{
				if (_ornoActivePower4 != value)
				{
					_ornoActivePower4 = value;
					OnPropertyChanged("OrnoActivePower4");
				}
			}
		}

		public long OrnoActivePower5
		{
			get { return _ornoActivePower5; }
			set
			{
				if (_ornoActivePower5 != value)
				{
					_ornoActivePower5 = value;
					OnPropertyChanged("OrnoActivePower5");
				}
			}
		}

		public long OrnoActivePower6
		{
			get { return _ornoActivePower6; }
			set
			{
				if (_ornoActivePower6 != value)
				{
					_ornoActivePower6 = value;
					OnPropertyChanged("OrnoActivePower6");
				}
			}
		}

		public long OrnoActivePower7
		{
			get { return _ornoActivePower7; }
			set
			{
				if (_ornoActivePower7 != value)
				{
					_ornoActivePower7 = value;
					OnPropertyChanged("OrnoActivePower7");
				}
			}
		}

		public long OrnoActivePower8
		{
			get { return _ornoActivePower8; }
			set
			{
				if (_ornoActivePower8 != value)
				{
					_ornoActivePower8 = value;
					OnPropertyChanged("OrnoActivePower8");
				}
			}
		}

		public uint MaxFileSzam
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

	    /// <summary>
	    /// Assigned by _setNyugtazatlanRiasztasString on each refresh. Its setter also raises
	    /// IsUnacknowledgedAlert, because that flag is derived from this text.
	    /// </summary>
	    public string NyugtazatlanRiasztasString
	    {
	        get { return _nyugtazatlanRiasztasString; }
	        set
	        {
	            if (_nyugtazatlanRiasztasString != value)
	            {
	                _nyugtazatlanRiasztasString = value;
	                OnPropertyChanged("NyugtazatlanRiasztasString");
	                OnPropertyChanged("IsUnacknowledgedAlert");
	            }
	        }
	    }
	    /// <summary>
	    /// False both before the first refresh (when the text is null) and when no unacknowledged
	    /// bit produced a line (when it is empty).
	    /// </summary>
	    public bool IsUnacknowledgedAlert
	    {
	        get { return !string.IsNullOrEmpty(NyugtazatlanRiasztasString); }
	    }
#endregion

        /// <summary>
        /// Copies every packet field from s through the setters, so notifications fire only for
        /// values that differ, then rebuilds both derived texts. Any other AStatusBasePacket type
        /// makes the cast throw InvalidCastException. A null s passes the cast and fails at the
        /// first property read. MaxFileSzam is not copied, and ErrorString is recomputed rather
        /// than taken from s.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            // s must be a TalsaTixBSSDDisplayStatusBasePacket or a subclass of it.
            TalsaTixBSSDDisplayStatusBasePacket sbp = (TalsaTixBSSDDisplayStatusBasePacket)s;
            this.AlertInput = sbp.AlertInput;
            this.AlertDsTemp = sbp.AlertDsTemp;
            this.AlertShtHum = sbp.AlertShtHum;
            this.AlertShtTemp = sbp.AlertShtTemp;
            this.AlertOther = sbp.AlertOther;
            this.ErrorDs = sbp.ErrorDs;
            this.ErrorOrno = sbp.ErrorOrno;
            this.ErrorOther = sbp.ErrorOther;
            this.StateInput = sbp.StateInput;
            this.StateOutput = sbp.StateOutput;
            this.StateShtEnabled = sbp.StateShtEnabled;
            this.StateDsEnabled = sbp.StateDsEnabled;
            this.StateOrwe514ActiveModules = sbp.StateOrwe514ActiveModules;
            this.UnacknowledgedAlertInput = sbp.UnacknowledgedAlertInput;
            this.UnacknowledgedAlertDsTemp = sbp.UnacknowledgedAlertDsTemp;
            this.UnacknowledgedAlertShtHum = sbp.UnacknowledgedAlertShtHum;
            this.UnacknowledgedAlertShtTemp = sbp.UnacknowledgedAlertShtTemp;
            this.UnacknowledgedAlertOther = sbp.UnacknowledgedAlertOther;
            this.Ch0Status = sbp.Ch0Status;
            this.Ch1Status = sbp.Ch1Status;
            this.Ch2Status = sbp.Ch2Status;
            this.GsmStatuszTerero = sbp.GsmStatuszTerero;
            this.Distance = sbp.Distance;
            this.Vin = sbp.Vin;
            this.Battery = sbp.Battery;
            this.McuTemp = sbp.McuTemp;
            this.Sts = sbp.Sts;
            this.ShtTemp = sbp.ShtTemp;
            this.ShtHum = sbp.ShtHum;
            this.DsTemp1 = sbp.DsTemp1;
            this.DsTemp2 = sbp.DsTemp2;
            this.DsTemp3 = sbp.DsTemp3;
            this.DsTemp4 = sbp.DsTemp4;
            this.DsTemp5 = sbp.DsTemp5;
            this.DsTemp6 = sbp.DsTemp6;
            this.DsTemp7 = sbp.DsTemp7;
            this.DsTemp8 = sbp.DsTemp8;
            this.OrnoActivePower1 = sbp.OrnoActivePower1;
            this.OrnoActivePower2 = sbp.OrnoActivePower2;
            this.OrnoActivePower3 = sbp.OrnoActivePower3;
            this.OrnoActivePower4 = sbp.OrnoActivePower4;
            this.OrnoActivePower5 = sbp.OrnoActivePower5;
            this.OrnoActivePower6 = sbp.OrnoActivePower6;
            this.OrnoActivePower7 = sbp.OrnoActivePower7;
            this.OrnoActivePower8 = sbp.OrnoActivePower8;
            // These calls must follow all the setters above, because both builders read the newly
            // assigned fields.
            _setErrorString();
            _setNyugtazatlanRiasztasString();
        }

        /// <summary>
        /// Builds a fresh instance and fills it through Refresh. The result is always this exact
        /// type, even when called on a subclass that does not override Copy, and its MaxFileSzam
        /// stays 0.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            TalsaTixBSSDDisplayStatusBasePacket sbp = new TalsaTixBSSDDisplayStatusBasePacket();
            sbp.Refresh(this);
            return sbp;
        }

	    /// <summary>
	    /// For battery and the float readings, this takes the full packet's computed ...Szamitott
	    /// values rather than raw ones. Every other field is copied directly. Derived types may
	    /// override it, and the constructor that takes a full packet calls it.
	    /// </summary>
	    public virtual void RefreshFromFullStatusPacket(TalsaTixBSSDFullStatusPacket sbp)
		{
			this.AlertInput = sbp.AlertInput;
			this.AlertDsTemp = sbp.AlertDsTemp;
			this.AlertShtHum = sbp.AlertShtHum;
			this.AlertShtTemp = sbp.AlertShtTemp;
			this.AlertOther = sbp.AlertOther;
			this.ErrorDs = sbp.ErrorDs;
			this.ErrorOrno = sbp.ErrorOrno;
			this.ErrorOther = sbp.ErrorOther;
			this.StateInput = sbp.StateInput;
			this.StateOutput = sbp.StateOutput;
			this.StateShtEnabled = sbp.StateShtEnabled;
			this.StateDsEnabled = sbp.StateDsEnabled;
			this.StateOrwe514ActiveModules = sbp.StateOrwe514ActiveModules;
			this.UnacknowledgedAlertInput = sbp.UnacknowledgedAlertInput;
			this.UnacknowledgedAlertDsTemp = sbp.UnacknowledgedAlertDsTemp;
			this.UnacknowledgedAlertShtHum = sbp.UnacknowledgedAlertShtHum;
			this.UnacknowledgedAlertShtTemp = sbp.UnacknowledgedAlertShtTemp;
			this.UnacknowledgedAlertOther = sbp.UnacknowledgedAlertOther;
			this.Ch0Status = sbp.Ch0Status;
			this.Ch1Status = sbp.Ch1Status;
			this.Ch2Status = sbp.Ch2Status;
            this.GsmStatuszTerero = sbp.GsmStatuszTerero;
            this.Distance = sbp.Distance;
			this.Vin = sbp.Vin;
			this.Battery = sbp.BatterySzamitott;
			this.McuTemp = sbp.McuTemp;
			this.Sts = sbp.StsSzamitott;
			this.ShtTemp = sbp.ShtTempSzamitott;
			this.ShtHum = sbp.ShtHumSzamitott;
			this.DsTemp1 = sbp.DsTemp1Szamitott;
			this.DsTemp2 = sbp.DsTemp2Szamitott;
			this.DsTemp3 = sbp.DsTemp3Szamitott;
			this.DsTemp4 = sbp.DsTemp4Szamitott;
			this.DsTemp5 = sbp.DsTemp5Szamitott;
			this.DsTemp6 = sbp.DsTemp6Szamitott;
			this.DsTemp7 = sbp.DsTemp7Szamitott;
			this.DsTemp8 = sbp.DsTemp8Szamitott;
			// OrnoActivePower must hold at least eight entries. A shorter collection makes this
			// indexing throw, after the fields above have already been updated.
			this.OrnoActivePower1 = sbp.OrnoActivePower[0];
			this.OrnoActivePower2 = sbp.OrnoActivePower[1];
			this.OrnoActivePower3 = sbp.OrnoActivePower[2];
			this.OrnoActivePower4 = sbp.OrnoActivePower[3];
			this.OrnoActivePower5 = sbp.OrnoActivePower[4];
			this.OrnoActivePower6 = sbp.OrnoActivePower[5];
			this.OrnoActivePower7 = sbp.OrnoActivePower[6];
			this.OrnoActivePower8 = sbp.OrnoActivePower[7];
			// These calls run last, once every bitmask holds its new value.
			_setErrorString();
			_setNyugtazatlanRiasztasString();
        }
        /// <summary>
        /// Always returns 0, whatever the error masks hold. Error state is exposed through IsError
        /// and ErrorString instead.
        /// </summary>
        public override uint GetError()
        {
            return 0;
        }
        /// <summary>
        /// Builds one line per set bit, in a fixed order: the four UnacknowledgedAlertOther flags,
        /// then bits 0 to 15 of the input mask, bits 0 to 15 of the DS temperature mask, and bits 0
        /// and 1 of the two SHT masks. Bits above 15 in the int masks and above 1 in the SHT masks
        /// add nothing. AppendLine ends each line with Environment.NewLine.
        /// </summary>
        private void _setNyugtazatlanRiasztasString()
        {
            StringBuilder sb = new StringBuilder();

            if (IsUnacknowledgedAlertDoor) sb.AppendLine("Nyugtázatlan ajtó nyitás riasztás");
            if (IsUnacknowledgedAlertPing) sb.AppendLine("Nyugtázatlan ping riasztás");
            if (IsUnacknowledgedAlertChargeError) sb.AppendLine("Nyugtázatlan nincs töltés riasztás");
            if (IsUnacknowledgedAlertPowerError) sb.AppendLine("Nyugtázatlan nincs táp riasztás");

            if ((_unacknowledgedAlertInput & 0x01) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 1");
            if ((_unacknowledgedAlertInput & 0x02) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 2");
            if ((_unacknowledgedAlertInput & 0x04) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 3");
            if ((_unacknowledgedAlertInput & 0x08) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 4");
            if ((_unacknowledgedAlertInput & 0x10) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 5");
            if ((_unacknowledgedAlertInput & 0x20) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 6");
            if ((_unacknowledgedAlertInput & 0x40) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 7");
            if ((_unacknowledgedAlertInput & 0x80) > 0) sb.AppendLine("Nyugtázatlan valós input riasztás 8");
            if ((_unacknowledgedAlertInput & 0x0100) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 1");
            if ((_unacknowledgedAlertInput & 0x0200) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 2");
            if ((_unacknowledgedAlertInput & 0x0400) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 3");
            if ((_unacknowledgedAlertInput & 0x0800) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 4");
            if ((_unacknowledgedAlertInput & 0x1000) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 5");
            if ((_unacknowledgedAlertInput & 0x2000) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 6");
            if ((_unacknowledgedAlertInput & 0x4000) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 7");
            if ((_unacknowledgedAlertInput & 0x8000) > 0) sb.AppendLine("Nyugtázatlan virtuális input riasztás 8");

            if ((_unacknowledgedAlertDsTemp & 0x0001) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 1");
            if ((_unacknowledgedAlertDsTemp & 0x0002) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 2");
            if ((_unacknowledgedAlertDsTemp & 0x0004) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 3");
            if ((_unacknowledgedAlertDsTemp & 0x0008) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 4");
            if ((_unacknowledgedAlertDsTemp & 0x0010) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 5");
            if ((_unacknowledgedAlertDsTemp & 0x0020) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 6");
            if ((_unacknowledgedAlertDsTemp & 0x0040) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 7");
            if ((_unacknowledgedAlertDsTemp & 0x0080) > 0) sb.AppendLine("Nyugtázatlan valós ds hőmérséklet riasztás 8");
            if ((_unacknowledgedAlertDsTemp & 0x0100) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 1");
            if ((_unacknowledgedAlertDsTemp & 0x0200) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 2");
            if ((_unacknowledgedAlertDsTemp & 0x0400) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 3");
            if ((_unacknowledgedAlertDsTemp & 0x0800) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 4");
            if ((_unacknowledgedAlertDsTemp & 0x1000) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 5");
            if ((_unacknowledgedAlertDsTemp & 0x2000) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 6");
            if ((_unacknowledgedAlertDsTemp & 0x4000) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 7");
            if ((_unacknowledgedAlertDsTemp & 0x8000) > 0) sb.AppendLine("Nyugtázatlan virtuális ds hőmérséklet riasztás 8");

            // For both SHT masks, bit 0 gives a valós line numbered 1 and bit 1 gives a virtuális
            // line numbered 2.
            if ((_unacknowledgedAlertShtHum & 0x01) > 0) sb.AppendLine("Nyugtázatlan valós sht pára riasztás 1");
            if ((_unacknowledgedAlertShtHum & 0x02) > 0) sb.AppendLine("Nyugtázatlan virtuális sht pára riasztás 2");
            if ((_unacknowledgedAlertShtTemp & 0x01) > 0) sb.AppendLine("Nyugtázatlan valós sht hőm riasztás 1");
            if ((_unacknowledgedAlertShtTemp & 0x02) > 0) sb.AppendLine("Nyugtázatlan virtuális sht hőm riasztás 2");

            // Assigning through the property raises NyugtazatlanRiasztasString and
            // IsUnacknowledgedAlert only when the text changed. An empty builder yields an empty
            // string, not null.
            NyugtazatlanRiasztasString = sb.ToString();
        }
        /// <summary>
        /// Rebuilds the inherited ErrorString from the decoded flags. ErrorOther bits 0 to 5 come
        /// first, then the eight DS bits, then the eight Orno bits, one line per set bit.
        /// </summary>
        private void _setErrorString()
		{
			StringBuilder sb = new StringBuilder();
			if (this.IsErrorRtc) sb.AppendLine("Hibás óra adatok");
			if (this.IsErrorEeprom) sb.AppendLine("Külső EEPROM hiba");
			if (this.IsErrorFlash) sb.AppendLine("Külső FLASH hiba");
			if (this.IsErrorSts) sb.AppendLine("Panel hőmérő szenzor hiba");
			if (this.IsErrorSht) sb.AppendLine("Külső hőmérő + páratartalom szenzor hiba");
			if (this.IsErrorDistance) sb.AppendLine("Távolságmérő szenzor hiba");
			if (this.IsErrorDs1) sb.AppendLine("DS 1 hőmérő hiba");
			if (this.IsErrorDs2) sb.AppendLine("DS 2 hőmérő hiba");
			if (this.IsErrorDs3) sb.AppendLine("DS 3 hőmérő hiba");
			if (this.IsErrorDs4) sb.AppendLine("DS 4 hőmérő hiba");
			if (this.IsErrorDs5) sb.AppendLine("DS 5 hőmérő hiba");
			if (this.IsErrorDs6) sb.AppendLine("DS 6 hőmérő hiba");
			if (this.IsErrorDs7) sb.AppendLine("DS 7 hőmérő hiba");
			if (this.IsErrorDs8) sb.AppendLine("DS 8 hőmérő hiba");
			if (this.IsErrorOrno1) sb.AppendLine("Orno 1 hiba");
			if (this.IsErrorOrno2) sb.AppendLine("Orno 2 hiba");
			if (this.IsErrorOrno3) sb.AppendLine("Orno 3 hiba");
			if (this.IsErrorOrno4) sb.AppendLine("Orno 4 hiba");
			if (this.IsErrorOrno5) sb.AppendLine("Orno 5 hiba");
			if (this.IsErrorOrno6) sb.AppendLine("Orno 6 hiba");
			if (this.IsErrorOrno7) sb.AppendLine("Orno 7 hiba");
			if (this.IsErrorOrno8) sb.AppendLine("Orno 8 hiba");
			this.ErrorString = sb.ToString();
		}

		/// <summary>
		/// The expected packet length, taken from the shared Size field.
		/// </summary>
		public override int GetSize()
        {
			return Size;
        }

		/// <summary>
		/// FromBytes compares the input length against this value before reading anything.
		/// </summary>
		public override int GetSizeFromBytes()
        {
            return MinSize;
        }

        /// <summary>
        /// Writes each field with BinaryWriter's little-endian encoding (int and float take 4
        /// bytes, long 8, byte 1), in exactly the order FromBytes reads them. Adding, removing or
        /// reordering a field here needs the same change in FromBytes.
        /// </summary>
        public override byte[] ToBytes()
		{
			using (MemoryStream m = new MemoryStream(GetSize()))
			{
				BinaryWriter writer = new BinaryWriter(m);
				writer.Write(this.AlertInput);
				writer.Write(this.AlertDsTemp);
				writer.Write(this.AlertShtHum);
				writer.Write(this.AlertShtTemp);
				writer.Write(this.AlertOther);
				writer.Write(this.ErrorDs);
				writer.Write(this.ErrorOrno);
				writer.Write(this.ErrorOther);
				writer.Write(this.StateInput);
				writer.Write(this.StateOutput);
				writer.Write(this.StateShtEnabled);
				writer.Write(this.StateDsEnabled);
				writer.Write(this.StateOrwe514ActiveModules);
				writer.Write(this.UnacknowledgedAlertInput);
				writer.Write(this.UnacknowledgedAlertDsTemp);
				writer.Write(this.UnacknowledgedAlertShtHum);
				writer.Write(this.UnacknowledgedAlertShtTemp);
				writer.Write(this.UnacknowledgedAlertOther);
				writer.Write(this.Ch0Status);
				writer.Write(this.Ch1Status);
				writer.Write(this.Ch2Status);
				writer.Write(this.GsmStatuszTerero);
				writer.Write(this.Distance);
				writer.Write(this.Vin);
				writer.Write(this.Battery);
				writer.Write(this.McuTemp);
				writer.Write(this.Sts);
				writer.Write(this.ShtTemp);
				writer.Write(this.ShtHum);
				writer.Write(this.DsTemp1);
				writer.Write(this.DsTemp2);
				writer.Write(this.DsTemp3);
				writer.Write(this.DsTemp4);
				writer.Write(this.DsTemp5);
				writer.Write(this.DsTemp6);
				writer.Write(this.DsTemp7);
				writer.Write(this.DsTemp8);
				writer.Write(this.OrnoActivePower1);
				writer.Write(this.OrnoActivePower2);
				writer.Write(this.OrnoActivePower3);
				writer.Write(this.OrnoActivePower4);
				writer.Write(this.OrnoActivePower5);
				writer.Write(this.OrnoActivePower6);
				writer.Write(this.OrnoActivePower7);
				writer.Write(this.OrnoActivePower8);
				// Flush pushes any data buffered in the writer into the stream before its buffer
				// is taken.
				writer.Flush();
				return m.GetBuffer();
			}
		}

		/// <summary>
		/// Validates the input, parses it into a scratch instance, then copies that into this one
		/// through Refresh. This instance therefore changes only after every read has succeeded,
		/// and notifications fire only for values that differ. Bytes beyond the last field are
		/// ignored.
		/// </summary>
		public override void FromBytes(byte[] data)
		{
			int size = GetSizeFromBytes();
			// Null is rejected first. Buffers shorter than GetSizeFromBytes then throw
			// PacketException.
			if (data == null)
				throw new ArgumentNullException("A 'data' értéke null.");
			if (data.Length < size)
				throw new PacketException("A 'data' mérete túl kicsi.");
			using (MemoryStream m = new MemoryStream(data))
			{
				BinaryReader reader = new BinaryReader(m);
                var sbp = new TalsaTixBSSDDisplayStatusBasePacket();
				// Packets.ReadFromReader fills the scratch instance's private fields by reference,
				// in the same order that ToBytes writes them.
				Packets.ReadFromReader(reader, ref sbp._alertInput);
				Packets.ReadFromReader(reader, ref sbp._alertDsTemp);
				Packets.ReadFromReader(reader, ref sbp._alertShtHum);
				Packets.ReadFromReader(reader, ref sbp._alertShtTemp);
				Packets.ReadFromReader(reader, ref sbp._alertOther);
				Packets.ReadFromReader(reader, ref sbp._errorDs);
				Packets.ReadFromReader(reader, ref sbp._errorOrno);
				Packets.ReadFromReader(reader, ref sbp._errorOther);
				Packets.ReadFromReader(reader, ref sbp._stateInput);
				Packets.ReadFromReader(reader, ref sbp._stateOutput);
				Packets.ReadFromReader(reader, ref sbp._stateShtEnabled);
				Packets.ReadFromReader(reader, ref sbp._stateDsEnabled);
				Packets.ReadFromReader(reader, ref sbp._stateOrwe514ActiveModules);
				Packets.ReadFromReader(reader, ref sbp._unacknowledgedAlertInput);
				Packets.ReadFromReader(reader, ref sbp._unacknowledgedAlertDsTemp);
				Packets.ReadFromReader(reader, ref sbp._unacknowledgedAlertShtHum);
				Packets.ReadFromReader(reader, ref sbp._unacknowledgedAlertShtTemp);
				Packets.ReadFromReader(reader, ref sbp._unacknowledgedAlertOther);
				Packets.ReadFromReader(reader, ref sbp._ch0Status);
				Packets.ReadFromReader(reader, ref sbp._ch1Status);
				Packets.ReadFromReader(reader, ref sbp._ch2Status);
				Packets.ReadFromReader(reader, ref sbp._gsmStatuszTerero);
				Packets.ReadFromReader(reader, ref sbp._distance);
				Packets.ReadFromReader(reader, ref sbp._vin);
				Packets.ReadFromReader(reader, ref sbp._battery);
				Packets.ReadFromReader(reader, ref sbp._mcuTemp);
				Packets.ReadFromReader(reader, ref sbp._sts);
				Packets.ReadFromReader(reader, ref sbp._shtTemp);
				Packets.ReadFromReader(reader, ref sbp._shtHum);
				Packets.ReadFromReader(reader, ref sbp._dsTemp1);
				Packets.ReadFromReader(reader, ref sbp._dsTemp2);
				Packets.ReadFromReader(reader, ref sbp._dsTemp3);
				Packets.ReadFromReader(reader, ref sbp._dsTemp4);
				Packets.ReadFromReader(reader, ref sbp._dsTemp5);
				Packets.ReadFromReader(reader, ref sbp._dsTemp6);
				Packets.ReadFromReader(reader, ref sbp._dsTemp7);
				Packets.ReadFromReader(reader, ref sbp._dsTemp8);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower1);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower2);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower3);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower4);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower5);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower6);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower7);
				Packets.ReadFromReader(reader, ref sbp._ornoActivePower8);
			    // Moves all parsed values into this instance through the setters, so bound views
			    // see each change.
			    Refresh(sbp);
                _setErrorString();
				_setNyugtazatlanRiasztasString();
			}
		}
	}
}
