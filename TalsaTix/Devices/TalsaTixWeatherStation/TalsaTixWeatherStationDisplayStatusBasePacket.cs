/*
 * Holds a compact weather-station status snapshot for display: device state, GSM and power status,
 * GPS position and sensor readings, plus computed flags and text for each. It serializes to and
 * from a fixed 79-byte little-endian layout with no tags or lengths, so ToBytes and FromBytes must
 * keep the same field order and types. Values arrive in several ways. RefreshFromFullStatusPacket
 * fills the status and GPS fields, RefreshFromMeasure130Packet fills the sensor fields, and
 * Refresh or FromBytes fill everything at once. The setters raise PropertyChanged only when a
 * value changes, and they also raise the names of computed properties that read that value, so
 * bound derived text and flags stay current.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using TalsaTix.Classes;

namespace TalsaTix.Devices.TalsaTixWeatherStation
{
    public class TalsaTixWeatherStationDisplayStatusBasePacket : AStatusBasePacket, IGPS
    {
        /// <summary>
        /// Leaves every field at its numeric default of zero; Copy relies on this before Refresh
        /// overwrites all fields.
        /// </summary>
        public TalsaTixWeatherStationDisplayStatusBasePacket() { }

        /// <summary>
        /// Builds the snapshot from a full status packet, which sets only status and GPS fields, so
        /// sensor readings stay zero until RefreshFromMeasure130Packet runs.
        /// </summary>
        public TalsaTixWeatherStationDisplayStatusBasePacket(TalsaTixWeatherStationFullStatusPacket pfsp)
            : this()
        {
            // RefreshFromFullStatusPacket is virtual, so a derived override runs here before the
            // derived constructor body has executed.
            RefreshFromFullStatusPacket(pfsp);
        }

        /// <summary>
        /// Serialized length is the sum of the fields ToBytes writes: three uints (12), three bytes
        /// (3), a ushort (2), a uint (4), two bytes (2), two doubles (16) and ten floats (40),
        /// giving 79. These are mutable statics shared by every instance, so changing one alters
        /// GetSize or GetSizeFromBytes everywhere.
        /// </summary>
        public static int MinSize = 79;
        /// <summary>
        /// ToBytes uses this through GetSize as the MemoryStream capacity, so it must stay equal to
        /// the written total.
        /// </summary>
        public static int Size = 79;

        public override uint Error
        {
            get
            {
                return _error;
            }
            set
            {
                // Compares against the inherited _error field. On change it also notifies
                // ErrorString, IsError and IsLevelError, because those are computed from the same
                // bits.
                if (_error != value)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                    OnPropertyChanged("ErrorString");
                    OnPropertyChanged("IsError");
                    OnPropertyChanged("IsLevelError");
                }
            }
        }

        public override string ErrorString
        {
            get
            {
                // Adds one line per set bit among the 17 bits from 0x1 to 0x10000, in ascending
                // bit order; higher bits are ignored and an error of 0 appends nothing. For
                // example, 0x00009 sets bits 0x1 and 0x8, so only the first and fourth messages
                // appear.
                var _s = new MyStringBuilder();
                if ((_error & 0x00001) != 0) _s.AppendLine("RTC hiba");
                if ((_error & 0x00002) != 0) _s.AppendLine("Flash hiba");
                if ((_error & 0x00004) != 0) _s.AppendLine("G szenzor hiba");
                if ((_error & 0x00008) != 0) _s.AppendLine("GPS hiba");
                if ((_error & 0x00010) != 0) _s.AppendLine("A30 hőmérő hiba");
                if ((_error & 0x00020) != 0) _s.AppendLine("GPS antenna hiba");
                if ((_error & 0x00040) != 0) _s.AppendLine("Hőmérséklet és pára szenzor hiba");
                if ((_error & 0x00080) != 0) _s.AppendLine("Nyomás szenzor hiba");
                if ((_error & 0x00100) != 0) _s.AppendLine("Talajnedvesség szenzor 1 hiba");
                if ((_error & 0x00200) != 0) _s.AppendLine("Talajnedvesség szenzor 2 hiba");
                if ((_error & 0x00400) != 0) _s.AppendLine("Piranometer szenzor hiba");
                if ((_error & 0x00800) != 0) _s.AppendLine("Levél szenzor hiba");
                if ((_error & 0x01000) != 0) _s.AppendLine("Csapadék szenzor hiba");
                if ((_error & 0x02000) != 0) _s.AppendLine("Szélsebesség szenzor hiba");
                if ((_error & 0x04000) != 0) _s.AppendLine("Szélirány szenzor hiba");
                if ((_error & 0x08000) != 0) _s.AppendLine("Talajnedvesség szenzor 3 hiba");
                if ((_error & 0x10000) != 0) _s.AppendLine("Hőmérséklet szenzor hiba");

                return _s.ToString();
            }
        }

        public bool IsLevelError
        {
            get
            {
                // True when bit 0x00800 is set, the same bit that adds the twelfth message in
                // ErrorString.
                if ((_error & 0x00800) != 0) return true;
                else return false;
            }
        }

        private byte _gsmStatusz;
        public byte GSMStatusz
        {
            get
            {
                return _gsmStatusz;
            }
            set
            {
                // On change it notifies all seven Is... flags and GSMStatuszString, since each is
                // derived from this single level value.
                if (_gsmStatusz != value)
                {
                    _gsmStatusz = value;
                    OnPropertyChanged("GSMStatusz");
                    OnPropertyChanged("IsGSMTap");
                    OnPropertyChanged("IsGSMSorosPortiKommunikacio");
                    OnPropertyChanged("IsGSMPinKodOk");
                    OnPropertyChanged("IsGSMKapcsolat");
                    OnPropertyChanged("IsGSMSMSFogadas");
                    OnPropertyChanged("IsGPRSKapcsolat");
                    OnPropertyChanged("IsGSMSzerverKommunikacio");
                    OnPropertyChanged("GSMStatuszString");
                }
            }
        }
        /// <summary>
        /// GSMStatusz is read as a progress level, not a bit mask: level n makes the first n of
        /// these seven flags true. For example, 4 turns on IsGSMTap through IsGSMKapcsolat, while
        /// the SMS, GPRS and server flags stay false; any value of 7 or more turns all seven on.
        /// </summary>
        public bool IsGSMTap
        {
            get { return GSMStatusz > 0; }
        }
        public bool IsGSMSorosPortiKommunikacio
        {
            get { return GSMStatusz > 1; }
        }
        public bool IsGSMPinKodOk
        {
            get { return GSMStatusz > 2; }
        }
        public bool IsGSMKapcsolat
        {
            get { return GSMStatusz > 3; }
        }
        public bool IsGSMSMSFogadas
        {
            get { return GSMStatusz > 4; }
        }
        public bool IsGPRSKapcsolat
        {
            get { return GSMStatusz > 5; }
        }
        public bool IsGSMSzerverKommunikacio
        {
            get { return GSMStatusz > 6; }
        }
        public string GSMStatuszString
        {
            get
            {
                // Always produces seven lines, one per flag in level order, taking the positive or
                // negative text for each.
                var _s = new MyStringBuilder();
                if (IsGSMTap) _s.AppendLine("Van gsm táp");
                else _s.AppendLine("Nincs gsm táp");
                if (IsGSMSorosPortiKommunikacio) _s.AppendLine("Van gsm soros porti kommunikáció");
                else _s.AppendLine("Nincs gsm soros porti kommunikáció");
                if (IsGSMPinKodOk) _s.AppendLine("GSM PIN kód rendben");
                else _s.AppendLine("GSM PIN kód nem megfelelő");
                if (IsGSMKapcsolat) _s.AppendLine("GSM hálózatra felcsatlakozott");
                else _s.AppendLine("GSM hálózatra nincs felcsatlakozva");
                if (IsGSMSMSFogadas) _s.AppendLine("SMS fogadásra képes");
                else _s.AppendLine("SMS fogadásra nem képes");
                if (IsGPRSKapcsolat) _s.AppendLine("Van GPRS kapcsolat");
                else _s.AppendLine("Nincs GPRS kapcsolat");
                if (IsGSMSzerverKommunikacio) _s.AppendLine("Van kommunikáció a szerverrel");
                else _s.AppendLine("Nincs kommunikáció a szerverrel");

                return _s.ToString();
            }
        }

        private byte _gsmTereroSzazalek;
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

        private byte _akkuSzintSzazalek;
        public byte AkkuSzintSzazalek
        {
            get
            {
                return _akkuSzintSzazalek;
            }
            set
            {
                if (_akkuSzintSzazalek != value)
                {
                    _akkuSzintSzazalek = value;
                    OnPropertyChanged("AkkuSzintSzazalek");
                }
            }
        }

        private ushort _tapFeszultseg;
        /// <summary>
        /// Stored as a ushort, so it takes two bytes in the serialized layout.
        /// </summary>
        public ushort TapFeszultseg
        {
            get
            {
                return _tapFeszultseg;
            }
            set
            {
                if (_tapFeszultseg != value)
                {
                    _tapFeszultseg = value;
                    OnPropertyChanged("TapFeszultseg");
                }
            }
        }

        private uint _riasztas;
        public uint Riasztas
        {
            get
            {
                return _riasztas;
            }
            set
            {
                if (_riasztas != value)
                {
                    _riasztas = value;
                    OnPropertyChanged("Riasztas");
                }
                // This sits outside the change check, so RiasztasBitString is raised on every
                // assignment, including each Refresh that copies an equal value.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        public string RiasztasBitString
        {
            get
            {
                // Gives the binary digits of the alarm word, left-padded to at least nine. PadLeft
                // never truncates, so set bits above the ninth still show; for example, 5 gives
                // 000000101.
                return Convert.ToString(_riasztas, 2).PadLeft(9, '0');
            }
        }

        private uint _allapot;
        public uint Allapot
        {
            get
            {
                return _allapot;
            }
            set
            {
                // On change it notifies the bit string and every flag decoded from the state bits.
                if (_allapot != value)
                {
                    _allapot = value;
                    OnPropertyChanged("Allapot");
                    OnPropertyChanged("AllapotBitString");
                    OnPropertyChanged("IsTap");
                    OnPropertyChanged("IsGPSValos");
                    OnPropertyChanged("IsGPSValosString");
                    OnPropertyChanged("Out1");
                    OnPropertyChanged("Out2");
                    OnPropertyChanged("FenyerzekeloIn");
                }
            }
        }
        public string AllapotBitString
        {
            // Padded to at least eight digits; for example, 0x13 gives 00010011.
            get { return Convert.ToString(_allapot, 2).PadLeft(8, '0'); }
        }
        /// <summary>
        /// The state word packs independent flags: 0x1 here, 0x2 for IsGPSValos, 0x4 and 0x8 for
        /// Out1 and Out2, and 0x10 for FenyerzekeloIn. For example, 0x13 makes IsTap, IsGPSValos
        /// and FenyerzekeloIn true and both outputs false.
        /// </summary>
        public bool IsTap
        {
            get
            {
                return ((_allapot & 0x001) != 0);
            }
        }
        public bool IsGPSValos
        {
            get
            {
                return ((_allapot & 0x002) != 0);
            }
        }
        public string IsGPSValosString
        {
            get
            {
                return IsGPSValos ? "Érvényes" : "Érvénytelen";
            }
        }
        public bool IsMozgas
        {
            get
            {
                // Derived from speed, not from the state word, which is why GPSSebessegKMH's
                // setter notifies it; any nonzero speed counts.
                return GPSSebessegKMH > 0 ? true : false;
            }
        }
        public bool Out1
        {
            get
            {
                return ((_allapot & 0x004) != 0);
            }
        }
        public bool Out2
        {
            get
            {
                return ((_allapot & 0x008) != 0);
            }
        }
        public bool FenyerzekeloIn
        {
            get
            {
                return ((_allapot & 0x010) != 0);
            }
        }
        private uint _maxFileSzam;
        /// <summary>
        /// Set only by Refresh and FromBytes; neither RefreshFromFullStatusPacket nor
        /// RefreshFromMeasure130Packet touches it.
        /// </summary>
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

        private byte _gpsSebessegKMH;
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
                    OnPropertyChanged("IsMozgas");
                }
            }
        }
        private byte _gpsMuholdakSzama;
        public byte GPSMuholdakSzama
        {
            get
            {
                return _gpsMuholdakSzama;
            }
            set
            {
                if (_gpsMuholdakSzama != value)
                {
                    _gpsMuholdakSzama = value;
                    OnPropertyChanged("GPSMuholdakSzama");
                }
            }
        }

        private double _gpsSzelesseg;
        public double GPSSzelesseg
        {
            get
            {
                return _gpsSzelesseg;
            }
            set
            {
                // On change it also notifies GPSSzelessegiIrany, because the sign of this value
                // picks that letter.
                if (_gpsSzelesseg != value)
                {
                    _gpsSzelesseg = value;
                    OnPropertyChanged("GPSSzelesseg");
                    OnPropertyChanged("GPSSzelessegiIrany");
                }
            }
        }
        private double _gpsHosszusag;
        public double GPSHosszusag
        {
            get
            {
                return _gpsHosszusag;
            }
            set
            {
                // On change it also notifies GPSHosszusagiIrany, because the sign of this value
                // picks that letter.
                if (_gpsHosszusag != value)
                {
                    _gpsHosszusag = value;
                    OnPropertyChanged("GPSHosszusag");
                    OnPropertyChanged("GPSHosszusagiIrany");
                }
            }
        }
        public string GPSSzelessegiIrany
        {
            get
            {
                // Only the sign decides the letter, and zero counts as non-negative, so 0.0 gets
                // É.
                if (GPSSzelesseg < 0)
                {
                    return "D";
                }
                else return "É";
            }
        }
        public string GPSHosszusagiIrany
        {
            get
            {
                // Zero counts as non-negative here too, so 0.0 gets K.
                if (GPSHosszusag < 0)
                {
                    return "Ny";
                }
                else return "K";
            }
        }
        public string GPSSzelessegString
        {
            get
            {
                // Uses the current culture's default double formatting, so the decimal separator
                // may be a comma.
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
        public string GPSSzelessegStringJS
        {
            // Swaps a comma for a dot where a dot decimal separator is required. The default
            // double format has no group separators, so the only comma is the decimal one; for
            // example, 47,5 becomes 47.5.
            get { return GPSSzelessegString.Replace(",", "."); }
        }
        public string GPSHosszusagStringJS
        {
            get { return GPSHosszusagString.Replace(",", "."); }
        }

        private float _airTC;
        public float AirTC
        {
            get
            {
                return _airTC;
            }
            set
            {
                if (_airTC != value)
                {
                    _airTC = value;
                    OnPropertyChanged("AirTC");
                    OnPropertyChanged("AirTCString");
                }
            }
        }
        public string AirTCString
        {
            get
            {
                // The custom format rounds to at most two decimals and drops trailing zeros:
                // 21.456 gives 21.46 °C and 20 gives 20 °C, with the culture's decimal separator.
                return AirTC.ToString("0.## °C");
            }
        }

        private float _t107_C;
        public float T107_C
        {
            get
            {
                return _t107_C;
            }
            set
            {
                if (_t107_C != value)
                {
                    _t107_C = value;
                    OnPropertyChanged("T107_C");
                    OnPropertyChanged("T107_CString");
                }
            }
        }
        public string T107_CString
        {
            get
            {
                return T107_C.ToString("0.## °C");
            }
        }

        private float _rh;
        public float RH
        {
            get
            {
                return _rh;
            }
            set
            {
                if (_rh != value)
                {
                    _rh = value;
                    OnPropertyChanged("RH");
                    OnPropertyChanged("RHString");
                }
            }
        }
        public string RHString
        {
            get
            {
                // The int cast truncates toward zero, so 65.9 shows as 65 %.
                return string.Format("{0} %", (int)RH);
            }
        }

        private float _nyomas;
        public float Nyomas
        {
            get
            {
                return _nyomas;
            }
            set
            {
                if (_nyomas != value)
                {
                    _nyomas = value;
                    OnPropertyChanged("Nyomas");
                    OnPropertyChanged("NyomasString");
                }
            }
        }
        public string NyomasString
        {
            get
            {
                // Truncated the same way as RHString: 1013.7 shows as 1013 hPa.
                return string.Format("{0} hPa", (int)Nyomas);
            }
        }

        private float _ws_ms;
        public float WS_ms
        {
            get
            {
                return _ws_ms;
            }
            set
            {
                if (_ws_ms != value)
                {
                    _ws_ms = value;
                    OnPropertyChanged("WS_ms");
                    OnPropertyChanged("SzelKmH");
                    OnPropertyChanged("SzelKmHString");
                }
            }
        }
        public int SzelKmH
        {
            get
            {
                // Converts m/s to km/h by the factor 3.6 and truncates; for example, 5.5 m/s gives
                // 19.8, returned as 19.
                return (int)(WS_ms * 3.6);
            }
        }
        public string SzelKmHString
        {
            get
            {
                return string.Format("{0} km/h", SzelKmH);
            }
        }

        private float _windDir;
        public float WindDir
        {
            get
            {
                return _windDir;
            }
            set
            {
                if (_windDir != value)
                {
                    _windDir = value;
                    OnPropertyChanged("WindDir");
                    OnPropertyChanged("Szelirany");
                    OnPropertyChanged("SzeliranyString");
                }
            }
        }
        public int Szelirany
        {
            get
            {
                // Maps degrees to eight 45-degree sectors centered on the compass points. Sector 0
                // covers anything up to 22.5, negatives included, and anything above 337.5,
                // including values above 360. For example, 100 falls in (67.5, 112.5] and gives 2.
                if (WindDir > 337.5 || WindDir <= 22.5) return 0;
                else if (WindDir > 22.5 && WindDir <= 67.5) return 1;
                else if (WindDir > 67.5 && WindDir <= 112.5) return 2;
                else if (WindDir > 112.5 && WindDir <= 157.5) return 3;
                else if (WindDir > 157.5 && WindDir <= 202.5) return 4;
                else if (WindDir > 202.5 && WindDir <= 247.5) return 5;
                else if (WindDir > 247.5 && WindDir <= 292.5) return 6;
                // Reached for (292.5, 337.5], and also for NaN, because every comparison above is
                // false for NaN.
                return 7;
            }
        }
        public string SzeliranyString
        {
            get
            {
                // Looks up the sector returned by Szelirany, which returns only 0 to 7.
                switch (Szelirany)
                {
                    case 0: return "Észak";
                    case 1: return "Észak-Kelet";
                    case 2: return "Kelet";
                    case 3: return "Dél-Kelet";
                    case 4: return "Dél";
                    case 5: return "Dél-Nyugat";
                    case 6: return "Nyugat";
                    case 7: return "Észak-Nyugat";
                    default: return "Észak";
                }
            }
        }

        private float _rain_mm;
        public float Rain_mm
        {
            get
            {
                return _rain_mm;
            }
            set
            {
                // On change it notifies both rain flags, since both read this value.
                if (_rain_mm != value)
                {
                    _rain_mm = value;
                    OnPropertyChanged("Rain_mm");
                    OnPropertyChanged("IsEso");
                    OnPropertyChanged("IsNap");
                }
            }
        }
        public bool IsEso
        {
            get
            {
                // Any positive amount counts as rain; IsNap is the exact negation, so zero or a
                // negative amount gives IsNap.
                return Rain_mm > 0 ? true : false;
            }
        }
        public bool IsNap
        {
            get
            {
                return !IsEso;
            }
        }

        private float _lwmDry;
        public float LWMDry
        {
            get
            {
                return _lwmDry;
            }
            set
            {
                // Each of the three LWM setters notifies all three level flags, because each flag
                // compares all three values.
                if (_lwmDry != value)
                {
                    _lwmDry = value;
                    OnPropertyChanged("LWMDry");
                    OnPropertyChanged("IsLevelSzaraz");
                    OnPropertyChanged("IsLevelKoszos");
                    OnPropertyChanged("IsLevelNedves");
                }
            }
        }

        private float _lwmCon;
        public float LWMCon
        {
            get
            {
                return _lwmCon;
            }
            set
            {
                if (_lwmCon != value)
                {
                    _lwmCon = value;
                    OnPropertyChanged("LWMCon");
                    OnPropertyChanged("IsLevelSzaraz");
                    OnPropertyChanged("IsLevelKoszos");
                    OnPropertyChanged("IsLevelNedves");
                }
            }
        }

        private float _lwmWet;
        public float LWMWet
        {
            get
            {
                return _lwmWet;
            }
            set
            {
                if (_lwmWet != value)
                {
                    _lwmWet = value;
                    OnPropertyChanged("LWMWet");
                    OnPropertyChanged("IsLevelSzaraz");
                    OnPropertyChanged("IsLevelKoszos");
                    OnPropertyChanged("IsLevelNedves");
                }
            }
        }
        public bool IsLevelSzaraz
        {
            get
            {
                // The three level flags pick whichever reading is largest, with ties broken in the
                // order Dry, Con, Wet, so for ordinary numbers exactly one flag is true. For
                // example, Dry 10, Con 30, Wet 30 gives IsLevelKoszos, and three equal values give
                // IsLevelSzaraz.
                return LWMDry >= LWMCon && LWMDry >= LWMWet ? true : false;
            }
        }
        public bool IsLevelKoszos
        {
            get
            {
                // Con must be strictly above Dry, so a tie with Dry goes to IsLevelSzaraz. It only
                // needs to be at least Wet, so a tie with Wet stays here.
                return LWMCon > LWMDry && LWMCon >= LWMWet ? true : false;
            }
        }
        public bool IsLevelNedves
        {
            get
            {
                // Strict on both sides, so Wet wins only when it alone is largest.
                return LWMWet > LWMDry && LWMWet > LWMCon ? true : false;
            }
        }


        public override void Refresh(AStatusBasePacket s)
        {
            // The cast throws InvalidCastException for any other packet type. A null argument
            // passes the cast and then fails on the first member access.
            var sbp = (TalsaTixWeatherStationDisplayStatusBasePacket)s;

            // Copies through the setters rather than the fields, so listeners hear only about
            // values that actually differ (plus the unconditional RiasztasBitString).
            GSMStatusz = sbp.GSMStatusz;
            GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            AkkuSzintSzazalek = sbp.AkkuSzintSzazalek;
            TapFeszultseg = sbp.TapFeszultseg;
            Error = sbp.Error;
            Riasztas = sbp.Riasztas;
            MaxFileSzam = sbp.MaxFileSzam;
            Allapot = sbp.Allapot;
            GPSSebessegKMH = sbp.GPSSebessegKMH;
            GPSSzelesseg = sbp.GPSSzelesseg;
            GPSHosszusag = sbp.GPSHosszusag;
            GPSMuholdakSzama = sbp.GPSMuholdakSzama;
            AirTC = sbp.AirTC;
            T107_C = sbp.T107_C;
            RH = sbp.RH;
            Nyomas = sbp.Nyomas;
            WS_ms = sbp.WS_ms;
            WindDir = sbp.WindDir;
            Rain_mm = sbp.Rain_mm;
            LWMDry = sbp.LWMDry;
            LWMCon = sbp.LWMCon;
            LWMWet = sbp.LWMWet;
        }
        public override AStatusBasePacket Copy()
        {
            TalsaTixWeatherStationDisplayStatusBasePacket sbp = new TalsaTixWeatherStationDisplayStatusBasePacket();
            // Every field is a value type, so the new instance shares no state with this one.
            sbp.Refresh(this);
            return sbp;
        }
        public virtual void RefreshFromFullStatusPacket(TalsaTixWeatherStationFullStatusPacket sbp)
        {
            // Fills only status and GPS fields, taking the GPS position from the packet's Double
            // members. Sensor readings and MaxFileSzam keep their previous values.
            GSMStatusz = sbp.GSMStatusz;
            GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            AkkuSzintSzazalek = sbp.AkkuSzintSzazalek;
            TapFeszultseg = sbp.TapFeszultseg;
            GPSSebessegKMH = sbp.GPSSebessegKMH;
            GPSSzelesseg = sbp.GPSSzelessegDouble;
            GPSHosszusag = sbp.GPSHosszusagDouble;
            GPSMuholdakSzama = sbp.GPSMuholdakSzama;
            Allapot = sbp.Allapot;
            Error = (uint)sbp.Error;
            Riasztas = (uint)sbp.Riasztas;
        }
        public virtual void RefreshFromMeasure130Packet(TalsaTixWeatherStationMeasure130Packet sbp)
        {
            // Fills only the sensor readings and leaves status, GPS and MaxFileSzam untouched.
            // Together with RefreshFromFullStatusPacket it sets every field except MaxFileSzam.
            AirTC = sbp.AirTC;
            T107_C = sbp.T107_C;
            RH = sbp.RH;
            // Pressure comes from the packet's Data1 member.
            Nyomas = sbp.Data1;
            WS_ms = sbp.WS_ms;
            WindDir = sbp.WindDir;
            Rain_mm = sbp.Rain_mm;
            LWMDry = sbp.LWMDry;
            LWMCon = sbp.LWMCon;
            LWMWet = sbp.LWMWet;
        }
        public override uint GetError()
        {
            // Returns 0 whatever _error holds; the error bits are read through Error and
            // ErrorString.
            return 0;
        }
        public override int GetSize()
        {
            return TalsaTixWeatherStationDisplayStatusBasePacket.Size;
        }
        public override int GetSizeFromBytes()
        {
            // Fixed at MinSize regardless of content, so FromBytes requires at least 79 bytes and
            // ignores anything beyond them.
            return TalsaTixWeatherStationDisplayStatusBasePacket.MinSize;
        }
        public override byte[] ToBytes()
        {
            // Initial capacity equals Size, so the 79 bytes written fill the buffer without
            // regrowth.
            MemoryStream ms = new MemoryStream(GetSize());
            BinaryWriter w = new BinaryWriter(ms);

            // BinaryWriter writes little-endian in exactly this order. FromBytes must read the
            // same types in the same sequence, and any field added here must also change Size and
            // MinSize.
            w.Write(Allapot);
            w.Write(Error);
            w.Write(Riasztas);
            w.Write(GSMStatusz);
            w.Write(GSMTereroSzazalek);
            w.Write(AkkuSzintSzazalek);
            w.Write(TapFeszultseg);
            w.Write(MaxFileSzam);
            w.Write(GPSSebessegKMH);
            w.Write(GPSMuholdakSzama);
            w.Write(GPSSzelesseg);
            w.Write(GPSHosszusag);
            w.Write(AirTC);
            w.Write(T107_C);
            w.Write(RH);
            w.Write(Nyomas);
            w.Write(WS_ms);
            w.Write(WindDir);
            w.Write(Rain_mm);
            w.Write(LWMDry);
            w.Write(LWMCon);
            w.Write(LWMWet);

            w.Flush();
            // GetBuffer returns the stream's internal array, whose length is its capacity, not the
            // written length. The two match only while the written total equals GetSize.
            byte[] data = ms.GetBuffer();
            // Closing the writer and stream does not invalidate the array reference already taken.
            w.Close();
            return data;
        }
        public override void FromBytes(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // For example, a 78-byte array fails the next check with PacketException.
            int necessarysize = GetSizeFromBytes();
            if (data.Length < necessarysize) throw new PacketException("A 'data' mérete túl kicsi.");
            MemoryStream ms = new MemoryStream(data);
            BinaryReader r = new BinaryReader(ms);

            // Reads straight into the backing fields in the same order ToBytes writes them,
            // bypassing the setters, so no PropertyChanged events fire.
            Packets.ReadFromReader(r, ref _allapot);
            Packets.ReadFromReader(r, ref _error);
            Packets.ReadFromReader(r, ref _riasztas);
            Packets.ReadFromReader(r, ref _gsmStatusz);
            Packets.ReadFromReader(r, ref _gsmTereroSzazalek);
            Packets.ReadFromReader(r, ref _akkuSzintSzazalek);
            Packets.ReadFromReader(r, ref _tapFeszultseg);
            Packets.ReadFromReader(r, ref _maxFileSzam);
            Packets.ReadFromReader(r, ref _gpsSebessegKMH);
            Packets.ReadFromReader(r, ref _gpsMuholdakSzama);
            Packets.ReadFromReader(r, ref _gpsSzelesseg);
            Packets.ReadFromReader(r, ref _gpsHosszusag);
            Packets.ReadFromReader(r, ref _airTC);
            Packets.ReadFromReader(r, ref _t107_C);
            Packets.ReadFromReader(r, ref _rh);
            Packets.ReadFromReader(r, ref _nyomas);
            Packets.ReadFromReader(r, ref _ws_ms);
            Packets.ReadFromReader(r, ref _windDir);
            Packets.ReadFromReader(r, ref _rain_mm);
            Packets.ReadFromReader(r, ref _lwmDry);
            Packets.ReadFromReader(r, ref _lwmCon);
            Packets.ReadFromReader(r, ref _lwmWet);

            // Closing the reader also closes the MemoryStream wrapping the caller's array, but the
            // array itself remains usable.
            r.Close();
        }
    }
}
