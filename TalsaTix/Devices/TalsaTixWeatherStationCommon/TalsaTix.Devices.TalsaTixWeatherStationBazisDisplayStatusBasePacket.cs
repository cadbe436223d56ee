/*
 * Holds one status snapshot of a weather-station base unit: state and alarm bit words, LoRa link
 * figures, a GSM stage, supply voltage and battery level, GPS position, sensor readings and three
 * error words. Each value is a property that raises change notifications, and derived text and
 * flags are built on top of them. Values arrive in several ways. FromBytes decodes a packed binary
 * layout straight into the fields. Refresh copies another instance through the setters.
 * RefreshFromFullStatusPacket, RefreshFromIMeasurePacket and RefreshFromParametersPC each fill a
 * different subset. ToBytes writes the same 132-byte layout that FromBytes reads, so the two must
 * keep identical field order and widths.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using TalsaTix.Communications;
using static TalsaTix.Communications.Packets;
using TalsaTix.Classes;
using System.Xml.Serialization;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Refresh and Copy work only with instances of this class (or a subclass), and ToBytes and
    /// FromBytes define its wire form.
    /// </summary>
    public class TalsaTixWeatherStationBazisDisplayStatusBasePacket : AStatusBasePacket, IGPS
    {
        /// <summary>
        /// Length of the leading block that FromBytes requires. It covers every field from Allapot
        /// through the radio-on-time byte: 12 (three uints) + 4 (three sbytes and the beacon byte)
        /// + 9 (GSM, battery, voltage, file count) + 2 (GPS speed and satellites) + 16 (two
        /// doubles) + 28 (seven floats) + 12 (three leaf floats) + 4 (two shorts) + 1 = 88.
        /// </summary>
        public static int MinSize = 88;
        /// <summary>
        /// Length of the full layout written by ToBytes: the 88-byte block plus nine floats (36),
        /// the base id uint (4) and the two second sensor words (4), giving 132. ToBytes sizes its
        /// stream with this value, so it has to match the bytes actually written.
        /// </summary>
        public static int Size = 132;


        /// <summary>
        /// GSM stage as an ordered level. The Is… GSM properties each compare it against one of the
        /// thresholds 0 to 6.
        /// </summary>
        private byte _gsmStatusz;
        private byte _gsmTereroSzazalek;
        private byte _akkuSzintSzazalek;
        /// <summary>
        /// Supply voltage as a whole number. RefreshFromIMeasurePacket derives AkkuSzintSzazalek
        /// from it.
        /// </summary>
        private ushort _tapFeszultseg;
        /// <summary>
        /// Alarm bit word. Bit 0x20 drives IsOntozes.
        /// </summary>
        private uint _riasztas;
        /// <summary>
        /// State bit word. Bits 0x01, 0x02, 0x04, 0x08, 0x10 and 0x20 are read in that order by
        /// IsGPSValos, IsKalibracio, IsGPSBekapcsolva, IsSzenzorokBekapcsolva, IsRadioBekapcsolva
        /// and IsTap.
        /// </summary>
        private uint _allapot;
        private sbyte _loraPktRssi;
        private sbyte _loraCurrentRssi;
        private sbyte _loraSnr;
        private byte _beaconLost;
        private byte _radioOnTime;
        private uint _maxFileSzam;
        private byte _gpsSebessegKMH;
        private byte _gpsMuholdakSzama;
        /// <summary>
        /// Signed coordinates. The sign picks the hemisphere letter in the direction properties.
        /// RefreshFromParametersPC writes these two fields directly.
        /// </summary>
        private double _gpsSzelesseg;
        private double _gpsHosszusag;

        /// <summary>
        /// Measurement values. The …String properties below treat NaN as a missing reading and show
        /// an empty string for it.
        /// </summary>
        private float _airTC;
        private float _t107_C;
        private float _rh;
        private float _nyomas;
        private float _ws_ms;
        private float _windDir;
        private float _rain_mm;
        private float _lwmDry;
        private float _lwmCon;
        private float _lwmWet;
        /// <summary>
        /// Sensor state bit word. Its bit positions match the labels of GetSzenzorHibaString; for
        /// example, 0x0010 is tested by IsTalajHomero and 0x0400 by IsNyomas.
        /// </summary>
        private short _szenzorAllapot;
        /// <summary>
        /// Sensor error word, decoded by GetSzenzorHibaString. Its bit 0x0008 alone drives
        /// IsLevelError.
        /// </summary>
        private short _szenzorHiba;

        /// <summary>
        /// These values live only in the optional tail of the binary layout, after the 88-byte
        /// block.
        /// </summary>
        private float _lwmW;
        private float _slrW;
        private float _slrkj;
        private float _vw_1;
        private float _pa_uS_1;
        private float _vw_2;
        private float _pa_uS_2;
        private float _vw_3;
        private float _pa_uS_3;
        private uint _bazisId;

        /// <summary>
        /// Second sensor state and error words. They take the last four bytes of the layout, and
        /// the error word is decoded by GetSzenzorHiba2String.
        /// </summary>
        private short _szenzorAllapot2;
        private short _szenzorHiba2;

        public TalsaTixWeatherStationBazisDisplayStatusBasePacket()
            : base()
        {

        }

        /// <summary>
        /// Only the status fields taken by RefreshFromFullStatusPacket are set. Position, voltage,
        /// battery and all measurements stay at their default values until another refresh fills
        /// them.
        /// </summary>
        public TalsaTixWeatherStationBazisDisplayStatusBasePacket(IFullStatusPacket pfsp) : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        /// <summary>
        /// Decodes the device error word one bit at a time and appends one line for each set bit
        /// from 0x0001 to 0x2000; for example, 0x0012 yields the Flash and GPS lines. Bits above
        /// 0x2000 have no message, and 0 yields no lines.
        /// </summary>
        public static string GetHibaString(int _error)
        {
            var hiba = new MyStringBuilder();

            //0.bit hibakodok
            if ((_error & 0x0001) > 0)
                hiba.AppendLine("RTC hiba");
            if ((_error & 0x0002) > 0)
                hiba.AppendLine("Flash hiba");
            if ((_error & 0x0004) > 0)
                hiba.AppendLine("Rádió hiba");
            if ((_error & 0x0008) > 0)
                hiba.AppendLine("G szenzor hiba");
            if ((_error & 0x0010) > 0)
                hiba.AppendLine("GPS hiba");
            if ((_error & 0x0020) > 0)
                hiba.AppendLine("4CH I2C A/D átalakító kommunikáció hiba");
            if ((_error & 0x0040) > 0)
                hiba.AppendLine("1CH I2C A/D átalakító kommunikáció hiba");
            if ((_error & 0x0080) > 0)
                hiba.AppendLine("BME szenzor kommunikáció hiba");

            // The upper byte of the word starts here with the individual sensor bits.
            if ((_error & 0x0100) > 0)
                hiba.AppendLine("SHT35 szenzor 1 hiba");
            if ((_error & 0x0200) > 0)
                hiba.AppendLine("SHT35 szenzor 2 hiba");
            if ((_error & 0x0400) > 0)
                hiba.AppendLine("MPS6 szenzor 1 hiba");
            if ((_error & 0x0800) > 0)
                hiba.AppendLine("MPS6 szenzor 2 hiba");
            if ((_error & 0x1000) > 0)
                hiba.AppendLine("5TE szenzor 1 hiba");
            if ((_error & 0x2000) > 0)
                hiba.AppendLine("5TE szenzor 2 hiba");


            return hiba.ToString();
        }

        /// <summary>
        /// Same scheme for the sensor error word, covering bits 0x0001 to 0x4000. Callers pass a
        /// short, which widens to int with sign extension, so a set bit 15 only affects bits that
        /// no mask here tests.
        /// </summary>
        public static string GetSzenzorHibaString(int _error)
        {
            var hiba = new MyStringBuilder();

            //1.bit hibakodok
            if ((_error & 0x0001) > 0)
                hiba.AppendLine("Talajnedvesség szenzor 1 hiba");
            if ((_error & 0x0002) > 0)
                hiba.AppendLine("Talajnedvesség szenzor 2 hiba");
            if ((_error & 0x0004) > 0)
                hiba.AppendLine("Talajnedvesség szenzor 3 hiba");
            if ((_error & 0x0008) > 0)
                hiba.AppendLine("Levél szenzor hiba");
            if ((_error & 0x0010) > 0)
                hiba.AppendLine("Talajhőmérő szenzor hiba");
            if ((_error & 0x0020) > 0)
                hiba.AppendLine("Piranometer szenzor hiba");
            if ((_error & 0x0040) > 0)
                hiba.AppendLine("Bemenő feszültség adat hiba");
            if ((_error & 0x0080) > 0)
                hiba.AppendLine("Szél irány adat hiba");
            if ((_error & 0x0100) > 0)
                hiba.AppendLine("Csapadék mennyiség adat hiba");
            if ((_error & 0x0200) > 0)
                hiba.AppendLine("Szél sebesség adat hiba");
            if ((_error & 0x0400) > 0)
                hiba.AppendLine("Nyomás adat hiba");
            if ((_error & 0x0800) > 0)
                hiba.AppendLine("Hőmérséklet adat hiba");
            if ((_error & 0x1000) > 0)
                hiba.AppendLine("Páratartalom adat hiba");
            if ((_error & 0x2000) > 0)
                hiba.AppendLine("Hőmérséklet 2 adat hiba");
            if ((_error & 0x4000) > 0)
                hiba.AppendLine("Páratartalom 2 adat hiba");

            return hiba.ToString();
        }

        /// <summary>
        /// Same scheme for the second sensor error word. Only its low six bits, 0x01 to 0x20, have
        /// messages.
        /// </summary>
        public static string GetSzenzorHiba2String(int error)
        {
            var hiba = new MyStringBuilder();

            //2.bit hibakodok
            if ((error & 0x0001) > 0)
                hiba.AppendLine("Talajhőmérő szenzor 2 hiba");
            if ((error & 0x0002) > 0)
                hiba.AppendLine("Talajhőmérő szenzor 3 hiba");
            if ((error & 0x0004) > 0)
                hiba.AppendLine("Talaj vezetőképesség szenzor 1 hiba");
            if ((error & 0x0008) > 0)
                hiba.AppendLine("Talaj vezetőképesség szenzor 2 hiba");
            if ((error & 0x10) > 0)
                hiba.AppendLine("Talajnedvesség potenciál szenzor 1 hiba");
            if ((error & 0x20) > 0)
                hiba.AppendLine("Talajnedvesség potenciál szenzor 2 hiba");

            return hiba.ToString();
        }


        /// <summary>
        /// Replaces the inherited error word. Changing it also notifies every property derived from
        /// the error state, so bound views refresh together.
        /// </summary>
        public override uint Error
        {
            get { return _error; }
            set
            {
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

        /// <summary>
        /// Joins the device, sensor and second-sensor error blocks in that order, each followed by
        /// a line break. The result therefore contains line breaks even when no error bit is set.
        /// </summary>
        public override string ErrorString
        {
            get
            {
                var sb = new StringBuilder();
                sb.AppendLine(GetHibaString((int)_error));
                sb.AppendLine(GetSzenzorHibaString(_szenzorHiba));
                sb.AppendLine(GetSzenzorHiba2String(_szenzorHiba2));

                return sb.ToString();
            }
        }

        public bool IsLevelError
        {
            get
            {
                // Tests the same bit that GetSzenzorHibaString reports as the leaf sensor error.
                if ((_szenzorHiba & 0x8) > 0)
                    return true;
                else
                    return false;
            }
        }

        public override bool IsError
        {
            get
            {
                // Any nonzero device error word counts. The two sensor words are signed shorts
                // compared with > 0, so a word with bit 15 set is negative and does not count on
                // its own; for example, 0x8000 read as a short is -32768.
                return (_error > 0 || _szenzorHiba > 0 || _szenzorHiba2 > 0);
            }
        }

        /// <summary>
        /// The raw stage, all seven stage flags and the summary text are notified together, because
        /// all of them derive from this one value.
        /// </summary>
        public byte GSMStatusz
        {
            get
            {
                return _gsmStatusz;
            }
            set
            {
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
        /// The GSM stages are cumulative thresholds. A status of 4 makes IsGSMTap,
        /// IsGSMSorosPortiKommunikacio, IsGSMPinKodOk and IsGSMKapcsolat true and the three later
        /// stages false. A status of 7 or more makes every stage true, and 0 makes every stage
        /// false.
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

        /// <summary>
        /// Emits one positive or negative message for each of the seven stages, in threshold order,
        /// so the text always holds seven messages whatever the stage.
        /// </summary>
        public string GSMStatuszString
        {
            get
            {
                var sb = new MyStringBuilder();
                if (IsGSMTap)
                    sb.AppendLine("Van gsm táp");
                else
                    sb.AppendLine("Nincs gsm táp");

                if (IsGSMSorosPortiKommunikacio)
                    sb.AppendLine("Van gsm soros porti kommunikáció");
                else
                    sb.AppendLine("Nincs gsm soros porti kommunikáció");

                if (IsGSMPinKodOk)
                    sb.AppendLine("GSM PIN kód rendben");
                else
                    sb.AppendLine("GSM PIN kód nem megfelelő");

                if (IsGSMKapcsolat)
                    sb.AppendLine("GSM hálózatra felcsatlakozott");
                else
                    sb.AppendLine("GSM hálózatra nincs felcsatlakozva");

                if (IsGSMSMSFogadas)
                    sb.AppendLine("SMS fogadásra képes");
                else
                    sb.AppendLine("SMS fogadásra nem képes");


                if (IsGPRSKapcsolat)
                    sb.AppendLine("Van GPRS kapcsolat");
                else
                    sb.AppendLine("Nincs GPRS kapcsolat");

                if (IsGSMSzerverKommunikacio)
                    sb.AppendLine("Van kommunikáció a szerverrel");
                else
                    sb.AppendLine("Nincs kommunikáció a szerverrel");

                return sb.ToString();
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

        /// <summary>
        /// Unlike most setters here, RiasztasBitString and IsOntozes are notified on every
        /// assignment, even when the value is unchanged.
        /// </summary>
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

                OnPropertyChanged("RiasztasBitString");
                OnPropertyChanged("IsOntozes");
            }
        }

        public string RiasztasBitString
        {
            // Binary digits of the alarm word, padded to at least nine. Wider values keep all
            // their digits; for example, 0x21 (33) gives 000100001.
            get { return Convert.ToString(_riasztas, 2).PadLeft(9, '0'); }
        }

        public bool IsOntozes
        {
            get
            {
                // Reads through the property, so it follows the same field that RiasztasBitString
                // shows.
                return (Riasztas & 0x20) != 0;
            }
        }

        public uint Allapot
        {
            get
            {
                return _allapot;
            }
            set
            {
                if (_allapot != value)
                {
                    _allapot = value;
                    OnPropertyChanged("Allapot");
                    OnPropertyChanged("AllapotBitString");
                    OnPropertyChanged("IsGPSValos");
                    OnPropertyChanged("IsGPSValosString");
                    OnPropertyChanged("IsNyomogomb");
                    OnPropertyChanged("IsGPSBekapcsolva");
                    OnPropertyChanged("IsSzenzorokBekapcsolva");
                    OnPropertyChanged("IsRadioBekapcsolva");
                    OnPropertyChanged("IsTap");
                }
            }
        }

        public string AllapotBitString
        {
            get
            {
                // At least eight binary digits; for example, 0x05 gives 00000101.
                return Convert.ToString(_allapot, 2).PadLeft(8, '0');
            }
        }

        public bool IsGPSValos
        {
            get
            {
                return ((_allapot & 0x01) != 0);
            }
        }

        public string IsGPSValosString
        {
            get
            {
                // Display text for bit 0x01 of the state word.
                return IsGPSValos ? "Érvényes" : "Érvénytelen";
            }
        }

        public bool IsKalibracio
        {
            get
            {
                return ((_allapot & 0x02) != 0);
            }
        }

        public bool IsGPSBekapcsolva
        {
            get
            {
                return (_allapot & 0x04) != 0;
            }
        }

        public bool IsSzenzorokBekapcsolva
        {
            get
            {
                return (_allapot & 0x08) != 0;
            }
        }

        public bool IsRadioBekapcsolva
        {
            get
            {
                return (_allapot & 0x10) != 0;
            }
        }

        public bool IsTap
        {
            get
            {
                return (_allapot & 0x20) != 0;
            }
        }

        /// <summary>
        /// The three LoRa setters have no equality check, so every assignment raises a
        /// notification, including one that does not change the value.
        /// </summary>
        public sbyte LoraPktRssi
        {
            get
            {
                return _loraPktRssi;
            }
            set
            {
                _loraPktRssi = value;
                OnPropertyChanged("LoraPktRssi");
            }
        }

        public sbyte LoraCurrentRssi
        {
            get
            {
                return _loraCurrentRssi;
            }
            set
            {
                _loraCurrentRssi = value;
                OnPropertyChanged("LoraCurrentRssi");
            }
        }

        public sbyte LoraSnr
        {
            get
            {
                return _loraSnr;
            }
            set
            {
                _loraSnr = value;
                OnPropertyChanged("LoraSnr");
            }
        }

        public byte BeaconLost
        {
            get
            {
                return _beaconLost;
            }
            set
            {
                if (_beaconLost != value)
                {
                    _beaconLost = value;
                    OnPropertyChanged("BeaconLost");
                }
            }
        }

        public byte RadioOnTime
        {
            get
            {
                return _radioOnTime;
            }
            set
            {
                if (_radioOnTime != value)
                {
                    _radioOnTime = value;
                    OnPropertyChanged("RadioOnTime");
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
                    OnPropertyChanged("GPSSzelessegiIrany");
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
                    OnPropertyChanged("GPSHosszusagiIrany");
                }
            }
        }

        /// <summary>
        /// Zero counts as É; only a strictly negative latitude gives D.
        /// </summary>
        public string GPSSzelessegiIrany
        {
            get
            {
                if (GPSSzelesseg < 0)
                {
                    return ("D");
                }
                else
                    return ("É");
            }
        }

        /// <summary>
        /// Zero counts as K; only a strictly negative longitude gives Ny.
        /// </summary>
        public string GPSHosszusagiIrany
        {
            get
            {
                if (GPSHosszusag < 0)
                {
                    return ("Ny");
                }
                else
                    return ("K");
            }
        }

        /// <summary>
        /// Formatted with the current culture, so the decimal separator may be a comma.
        /// </summary>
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
        /// Turns a comma decimal separator into a dot so the text reads as a script number; for
        /// example, 47,125 becomes 47.125. The default double format emits no group separators, so
        /// only the decimal separator is affected.
        /// </summary>
        public string GPSSzelessegStringJS
        {
            get
            {
                return GPSSzelessegString.Replace(",", ".");
            }
        }

        public string GPSHosszusagStringJS
        {
            get
            {
                return GPSHosszusagString.Replace(",", ".");
            }
        }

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

        /// <summary>
        /// Shows up to two decimals followed by the unit; for example, 21.456 gives 21.46 °C and 21
        /// gives 21 °C, using the current culture's separator.
        /// </summary>
        public string AirTCString
        {
            get
            {
                if (float.IsNaN(this.AirTC)) return "";
                else return this.AirTC.ToString("0.## °C");
            }
        }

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

        /// <summary>
        /// Same rules as AirTCString, applied to T107_C.
        /// </summary>
        public string T107_CString
        {
            get
            {
                if (float.IsNaN(this.T107_C)) return "";
                else return this.T107_C.ToString("0.## °C");
            }
        }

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
                // The cast truncates toward zero rather than rounding, so 65.9 shows as 65 %.
                if (float.IsNaN(this.RH)) return "";
                else return string.Format("{0} %", (int)RH);
            }
        }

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
                // The cast truncates, so 1013.8 shows as 1013 hPa.
                if (float.IsNaN(this.Nyomas)) return "";
                else return string.Format("{0} hPa", (int)Nyomas);
            }
        }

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
                // Multiplies WS_ms by 3.6 and truncates; for example, 5.5 gives 19.8 and therefore
                // 19. NaN gives 0, because casting NaN would not give a usable number.
                if (float.IsNaN(this.WS_ms)) return 0;
                else return (int)(WS_ms * 3.6);
            }
        }

        public string SzelKmHString
        {
            get
            {
                // Checked separately so a missing reading shows as empty text rather than 0 km/h.
                if (float.IsNaN(this.WS_ms)) return "";
                else return string.Format("{0} km/h", this.SzelKmH);
            }
        }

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

        /// <summary>
        /// Maps the direction onto eight 45-degree sectors centred on 0, 45, … 315. Each upper
        /// boundary belongs to the lower sector: 22.5 gives 0, 30 gives 1, and 337.5 gives 7.
        /// Values above 337.5 and all negative values give 0. NaN fails every comparison and falls
        /// through to 7.
        /// </summary>
        public int Szelirany
        {
            get
            {
                if (this.WindDir > 337.5 || this.WindDir <= 22.5)
                    return 0;
                else if (this.WindDir > 22.5 && this.WindDir <= 67.5)
                    return 1;
                else if (this.WindDir > 67.5 && this.WindDir <= 112.5)
                    return 2;
                else if (this.WindDir > 112.5 && this.WindDir <= 157.5)
                    return 3;
                else if (this.WindDir > 157.5 && this.WindDir <= 202.5)
                    return 4;
                else if (this.WindDir > 202.5 && this.WindDir <= 247.5)
                    return 5;
                else if (this.WindDir > 247.5 && this.WindDir <= 292.5)
                    return 6;
                else
                    return 7;
            }
        }

        public string SzeliranyString
        {
            get 
            {
                // Szelirany only returns 0 to 7, so the default arm is never reached from it.
                switch (this.Szelirany)
                {
                    case 0:
                        return "Észak";
                    case 1:
                        return "Észak-Kelet";
                    case 2:
                        return "Kelet";
                    case 3:
                        return "Dél-Kelet";
                    case 4:
                        return "Dél";
                    case 5:
                        return "Dél-Nyugat";
                    case 6:
                        return "Nyugat";
                    case 7:
                        return "Észak-Nyugat";
                    default:
                        return "Észak";
                }
            }
        }

        public float Rain_mm
        {
            get
            {
                return _rain_mm;
            }
            set
            {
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
                // Any positive amount counts as rain. Zero, negative values and NaN do not, and
                // IsNap is simply the opposite of this flag.
                return (this.Rain_mm > 0 ? true : false);
            }
        }

        public bool IsNap
        {
            get
            {
                return !this.IsEso;
            }
        }

        /// <summary>
        /// Each of the three leaf values notifies all three leaf-state flags, because those flags
        /// compare the values with each other.
        /// </summary>
        public float LWMDry
        {
            get
            {
                return _lwmDry;
            }
            set
            {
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

        public short SzenzorAllapot
        {
            get
            {
                return _szenzorAllapot;
            }
            set
            {
                if (_szenzorAllapot != value)
                {
                    _szenzorAllapot = value;
                    OnPropertyChanged("SzenzorAllapot");
                    OnPropertyChanged("IsTalajHomero");
                    OnPropertyChanged("IsHomero");
                    OnPropertyChanged("IsLevelnedvesseg");
                    OnPropertyChanged("IsSzelSebesseg");
                    OnPropertyChanged("IsSzelIrany");
                    OnPropertyChanged("IsParatartalom");
                    OnPropertyChanged("IsNyomas");
                    OnPropertyChanged("SzenzorAllapotHexString");
                }
            }
        }

        /// <summary>
        /// Prints both state words as four hex digits each; for example, 0x0818 and 0 give 0818
        /// 0000. A negative short prints as its 16-bit pattern, so -1 gives FFFF.
        /// </summary>
        public string SzenzorAllapotHexString
        {
            get
            {
                return string.Format("{0} {1}", _szenzorAllapot.ToString("X4"), _szenzorAllapot2.ToString("X4"));
            }
        }

        public short SzenzorHiba
        {
            get
            {
                return _szenzorHiba;
            }
            set
            {
                // Notifies everything derived from this word, including the combined ErrorString
                // and IsError shared with the other two error words.
                if (_szenzorHiba != value)
                {
                    _szenzorHiba = value;
                    OnPropertyChanged("SzenzorHiba");
                    OnPropertyChanged("ErrorString");
                    OnPropertyChanged("IsError");
                    OnPropertyChanged("SzenzorHibaHexString");
                    OnPropertyChanged("IsLevelError");
                }
            }
        }

        public string SzenzorHibaHexString
        {
            get
            {
                // Same layout as SzenzorAllapotHexString: the first word's four digits, a space,
                // then the second word's.
                return string.Format("{0} {1}", _szenzorHiba.ToString("X4"), _szenzorHiba2.ToString("X4"));
            }
        }



        /// <summary>
        /// Each presence flag tests one bit of SzenzorAllapot, at the position GetSzenzorHibaString
        /// uses for the same sensor's error.
        /// </summary>
        public bool IsTalajHomero
        {
            get
            {
                return ((this.SzenzorAllapot & 0x0010) > 0);
            }
        }

        public bool IsHomero
        {
            get
            {
                return ((this.SzenzorAllapot & 0x0800) > 0);
            }
        }

        public bool IsLevelnedvesseg
        {
            get
            {
                return ((this.SzenzorAllapot & 0x0008) > 0);
            }
        }

        public bool IsSzelSebesseg
        {
            get
            {
                return ((this.SzenzorAllapot & 0x0200) > 0);
            }
        }

        public bool IsSzelIrany
        {
            get
            {
                return ((this.SzenzorAllapot & 0x0080) > 0);
            }
        }

        public bool IsParatartalom
        {
            get
            {
                return ((this.SzenzorAllapot & 0x1000) > 0);
            }
        }

        public bool IsNyomas
        {
            get
            {
                return ((this.SzenzorAllapot & 0x0400) > 0);
            }
        }

        /// <summary>
        /// The three leaf-state flags pick whichever of LWMDry, LWMCon and LWMWet is largest. Ties
        /// go to LWMDry first and then to LWMCon, so for ordinary numbers exactly one flag is true;
        /// for example, 0.2, 0.5, 0.5 gives IsLevelKoszos. Any comparison with NaN is false.
        /// </summary>
        public bool IsLevelSzaraz
        {
            get
            {
                return (this.LWMDry >= this.LWMCon && this.LWMDry >= this.LWMWet);
            }
        }

        public bool IsLevelKoszos
        {
            get
            {
                // The strict comparison with LWMDry hands a tie with the dry value to
                // IsLevelSzaraz.
                return (this.LWMCon > this.LWMDry && this.LWMCon >= this.LWMWet);
            }
        }

        public bool IsLevelNedves
        {
            get
            {
                // Strict on both sides, so a tie with either of the other values never selects
                // this flag.
                return (this.LWMWet > this.LWMDry && this.LWMWet > this.LWMCon);
            }
        }

        public float LWmW
        {
            get
            {
                return _lwmW;
            }
            set
            {
                if (_lwmW != value)
                {
                    _lwmW = value;
                    OnPropertyChanged("LWmW");
                }
            }
        }

        public float SlrW
        {
            get
            {
                return _slrW;
            }
            set
            {
                if (_slrW != value)
                {
                    _slrW = value;
                    OnPropertyChanged("SlrW");
                }
            }
        }

        public float Slrkj
        {
            get
            {
                return _slrkj;
            }
            set
            {
                if (_slrkj != value)
                {
                    _slrkj = value;
                    OnPropertyChanged("Slrkj");
                }
            }
        }

        public float VW_1
        {
            get
            {
                return _vw_1;
            }
            set
            {
                if (_vw_1 != value)
                {
                    _vw_1 = value;
                    OnPropertyChanged("VW_1");
                }
            }
        }

        public float PA_uS_1
        {
            get
            {
                return _pa_uS_1;
            }
            set
            {
                if (_pa_uS_1 != value)
                {
                    _pa_uS_1 = value;
                    OnPropertyChanged("PA_uS_1");
                }
            }
        }

        public float VW_2
        {
            get
            {
                return _vw_2;
            }
            set
            {
                if (_vw_2 != value)
                {
                    _vw_2 = value;
                    OnPropertyChanged("VW_2");
                }
            }
        }

        public float PA_uS_2
        {
            get
            {
                return _pa_uS_2;
            }
            set
            {
                if (_pa_uS_2 != value)
                {
                    _pa_uS_2 = value;
                    OnPropertyChanged("PA_uS_2");
                }
            }
        }

        public float VW_3
        {
            get
            {
                return _vw_3;
            }
            set
            {
                if (_vw_3 != value)
                {
                    _vw_3 = value;
                    OnPropertyChanged("VW_3");
                }
            }
        }

        public float PA_uS_3
        {
            get
            {
                return _pa_uS_3;
            }
            set
            {
                if (_pa_uS_3 != value)
                {
                    _pa_uS_3 = value;
                    OnPropertyChanged("PA_uS_3");
                }
            }
        }

        public uint BazisId
        {
            get
            {
                return _bazisId;
            }
            set
            {
                if (_bazisId != value)
                {
                    _bazisId = value;
                    OnPropertyChanged("BazisId");
                }
            }
        }

        public short SzenzorAllapot2
        {
            get
            {
                return _szenzorAllapot2;
            }
            set
            {
                // The combined hex string includes this word, so it is notified as well.
                if (_szenzorAllapot2 != value)
                {
                    _szenzorAllapot2 = value;
                    OnPropertyChanged("SzenzorAllapot2");
                    OnPropertyChanged("SzenzorAllapotHexString");
                }
            }
        }

        public short SzenzorHiba2
        {
            get
            {
                return _szenzorHiba2;
            }
            set
            {
                if (_szenzorHiba2 != value)
                {
                    _szenzorHiba2 = value;
                    OnPropertyChanged("SzenzorHiba2");
                    OnPropertyChanged("SzenzorHibaHexString");
                    OnPropertyChanged("ErrorString");
                    OnPropertyChanged("IsError");
                    OnPropertyChanged("IsLevelError");
                }
            }
        }

        /// <summary>
        /// Copies every field this class declares, plus Error, through the setters. Only values
        /// that differ raise notifications, apart from the setters that always notify.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            // An argument of any other packet type throws InvalidCastException here.
            TalsaTixWeatherStationBazisDisplayStatusBasePacket sBase = (TalsaTixWeatherStationBazisDisplayStatusBasePacket)s;
            this.GSMStatusz = sBase.GSMStatusz;
            this.GSMTereroSzazalek = sBase.GSMTereroSzazalek;
            this.AkkuSzintSzazalek = sBase.AkkuSzintSzazalek;
            this.TapFeszultseg = sBase.TapFeszultseg;
            this.Error = sBase.Error;
            this.Riasztas = sBase.Riasztas;
            this.MaxFileSzam = sBase.MaxFileSzam;
            this.Allapot = sBase.Allapot;
            this.LoraPktRssi = sBase.LoraPktRssi;
            this.LoraCurrentRssi = sBase.LoraCurrentRssi;
            this.LoraSnr = sBase.LoraSnr;
            this.BeaconLost = sBase.BeaconLost;
            this.RadioOnTime = sBase.RadioOnTime;
            this.GPSSebessegKMH = sBase.GPSSebessegKMH;
            this.GPSSzelesseg = sBase.GPSSzelesseg;
            this.GPSHosszusag = sBase.GPSHosszusag;
            this.GPSMuholdakSzama = sBase.GPSMuholdakSzama;
            this.AirTC = sBase.AirTC;
            this.T107_C = sBase.T107_C;
            this.RH = sBase.RH;
            this.Nyomas = sBase.Nyomas;
            this.WS_ms = sBase.WS_ms;
            this.WindDir = sBase.WindDir;
            this.Rain_mm = sBase.Rain_mm;
            this.LWMDry = sBase.LWMDry;
            this.LWMCon = sBase.LWMCon;
            this.LWMWet = sBase.LWMWet;
            this.SzenzorAllapot = sBase.SzenzorAllapot;
            this.SzenzorHiba = sBase.SzenzorHiba;
            this.LWmW = sBase.LWmW;
            this.SlrW = sBase.SlrW;
            this.Slrkj = sBase.Slrkj;
            this.VW_1 = sBase.VW_1;
            this.PA_uS_1 = sBase.PA_uS_1;
            this.VW_2 = sBase.VW_2;
            this.PA_uS_2 = sBase.PA_uS_2;
            this.VW_3 = sBase.VW_3;
            this.PA_uS_3 = sBase.PA_uS_3;
            this.BazisId = sBase.BazisId;
            this.SzenzorAllapot2 = sBase.SzenzorAllapot2;
            this.SzenzorHiba2 = sBase.SzenzorHiba2;
        }

        /// <summary>
        /// The new instance starts at default values and is then filled by Refresh, so the copy
        /// holds exactly what Refresh copies.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            TalsaTixWeatherStationBazisDisplayStatusBasePacket sp = new TalsaTixWeatherStationBazisDisplayStatusBasePacket();
            sp.Refresh(this);
            return sp;
        }

        /// <summary>
        /// Takes only the status part of a full status packet: GSM stage and signal, GPS speed and
        /// satellite count, state, error, alarm, LoRa figures, beacon and radio time. Position,
        /// voltage, battery and measurements keep their current values. Because the method is
        /// virtual, a subclass may override it.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(IFullStatusPacket sbp)
        {
            this.GSMStatusz = sbp.GSMStatusz;
            this.GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            this.GPSSebessegKMH = sbp.GPSSebessegKMH;
            this.GPSMuholdakSzama = sbp.GPSMuholdakSzama;
            this.Allapot = sbp.Allapot;
            this.Error = (uint)sbp.Error;
            this.Riasztas = sbp.Riasztas;
            this.LoraPktRssi = sbp.LoraPktRssi;
            this.LoraCurrentRssi = sbp.LoraCurrentRssi;
            this.LoraSnr = sbp.LoraSnr;
            this.BeaconLost = sbp.BeaconLost;
            this.RadioOnTime = sbp.RadioOnTime;
        }

        /// <summary>
        /// Writes the two coordinate fields directly instead of through the setters, so no change
        /// notifications are raised. double.TryParse uses the current culture and stores 0 when the
        /// text does not parse, so an unreadable entry sets that coordinate to 0.
        /// </summary>
        public void RefreshFromParametersPC(ParametersPC p)
        {
            double.TryParse(p[ParameterNamePC.GPS_SZELESSEG].Value, out _gpsSzelesseg);
            double.TryParse(p[ParameterNamePC.GPS_HOSSZUSAG].Value, out _gpsHosszusag);
        }

        /// <summary>
        /// Fills the measurement fields through the setters, narrowing each value to float.
        /// Pressure is taken from the packet's Data1 value.
        /// </summary>
        public virtual void RefreshFromIMeasurePacket(IMeasurePacket sbp)
        {
            this.AirTC = (float)sbp.AirTC;
            this.T107_C = (float)sbp.T107_C;
            this.RH = (float)sbp.RH;
            this.Nyomas = (float)sbp.Data1;
            this.WS_ms = (float)sbp.WS_ms;
            this.WindDir = (float)sbp.WindDir;
            this.Rain_mm = (float)sbp.Rain_mm;
            this.LWMDry = (float)sbp.LWMDry;
            this.LWMCon = (float)sbp.LWMCon;
            this.LWMWet = (float)sbp.LWMWet;
            this.SzenzorAllapot = (short)sbp.SzenzorAllapot;
            this.SzenzorHiba = sbp.SzenzorHiba;

            // Stays 0 when the value is not a number or falls outside the unsigned 16-bit range. In
            // that case the voltage is 0 and the battery percentage computed from it clamps to 0.
            ushort valNum = 0;
            float battV = (float)sbp.BattV;
            // The cast to ushort drops the fraction; for example, 3825.7 becomes 3825.
            if (battV >= 0 && battV <= ushort.MaxValue)
                valNum = (ushort)battV;

            this.TapFeszultseg = valNum;
            // The battery percentage is computed from the voltage just stored, not taken from the
            // packet.
            this.AkkuSzintSzazalek = _calculateAkkuSzazalek(this.TapFeszultseg);

            this.LWmW = (float)sbp.LWmW;
            this.SlrW = (float)sbp.SlrW;
            this.Slrkj = (float)sbp.Slrkj;
            this.VW_1 = (float)sbp.VW_1;
            this.PA_uS_1 = (float)sbp.PA_uS_1;
            this.VW_2 = (float)sbp.VW_2;
            this.PA_uS_2 = (float)sbp.PA_uS_2;
            this.VW_3 = (float)sbp.VW_3;
            this.PA_uS_3 = (float)sbp.PA_uS_3;

            // The second state and error words are optional in the source. When one is absent, the
            // value already held is kept rather than reset.
            if (sbp.SzenzorAllapot2.HasValue)
                this.SzenzorAllapot2 = sbp.SzenzorAllapot2.Value;
            if (sbp.SzenzorHiba2.HasValue)
                this.SzenzorHiba2 = sbp.SzenzorHiba2.Value;
        }

        public override uint GetError()
        {
            return this.Error;
        }

        /// <summary>
        /// Clamps the voltage to the range 3450 to 4200 and maps that range linearly onto 0 to 100,
        /// then truncates. For example, 3825 gives 375 / 750 * 100 = 50, and 3460 gives 1.33 and
        /// therefore 1. A value of 4500 clamps to 4200 and gives 100, and 3000 clamps to 3450 and
        /// gives 0.
        /// </summary>
        private byte _calculateAkkuSzazalek(ushort val)
        {
            if (val > 4200)
                val = 4200;
            else if (val < 3450)
                val = 3450;

            // The offset is an int, but dividing by the double 750 keeps the fraction until the
            // final cast to byte.
            double szazalek = ((val - 3450) / (7.5 * 100)) * 100.0;
            return (byte)szazalek;
        }

        /// <summary>
        /// Full layout length, used by ToBytes to size its stream.
        /// </summary>
        public override int GetSize()
        {
            return TalsaTixWeatherStationBazisDisplayStatusBasePacket.Size;
        }

        /// <summary>
        /// The shortest input FromBytes accepts, not the full packet length.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return TalsaTixWeatherStationBazisDisplayStatusBasePacket.MinSize;
        }

        /// <summary>
        /// Writes the fields in the exact order FromBytes reads them. BinaryWriter packs values
        /// little-endian with no padding, so offsets follow from the field widths: Allapot at 0,
        /// Error at 4, Riasztas at 8, TapFeszultseg at 19, MaxFileSzam at 21, AirTC at 43.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                BinaryWriter wr = new BinaryWriter(ms);

                wr.Write(this.Allapot);
                wr.Write(this.Error);
                wr.Write(this.Riasztas);

                // One byte each for the three signed LoRa values and the lost-beacon counter, at
                // offsets 12 to 15.
                wr.Write(this.LoraPktRssi);
                wr.Write(this.LoraCurrentRssi);
                wr.Write(this.LoraSnr);
                wr.Write(this.BeaconLost);

                wr.Write(this.GSMStatusz);
                wr.Write(this.GSMTereroSzazalek);
                wr.Write(this.AkkuSzintSzazalek);
                wr.Write(this.TapFeszultseg);
                wr.Write(this.MaxFileSzam);

                wr.Write(this.GPSSebessegKMH);
                wr.Write(this.GPSMuholdakSzama);

                // Two 8-byte doubles, at offsets 27 and 35.
                wr.Write(this.GPSSzelesseg);
                wr.Write(this.GPSHosszusag);

                wr.Write(this.AirTC);
                wr.Write(this.T107_C);
                wr.Write(this.RH);
                wr.Write(this.Nyomas);
                wr.Write(this.WS_ms);
                wr.Write(this.WindDir);
                wr.Write(this.Rain_mm);

                wr.Write(this.LWMDry);
                wr.Write(this.LWMCon);
                wr.Write(this.LWMWet);

                // The two sensor words sit at offsets 83 and 85, and the radio-on-time byte at 87
                // closes the 88-byte block. RadioOnTime is therefore written here, apart from the
                // other radio fields.
                wr.Write(this.SzenzorAllapot);
                wr.Write(this.SzenzorHiba);
                wr.Write(this._radioOnTime);

                // Everything from here, offsets 88 to 131, is the tail that FromBytes reads with
                // ReadFromReaderCheckLength.
                wr.Write(this.LWmW);
                wr.Write(this.SlrW);
                wr.Write(this.Slrkj);
                wr.Write(this.VW_1);
                wr.Write(this.PA_uS_1);
                wr.Write(this.VW_2);
                wr.Write(this.PA_uS_2);
                wr.Write(this.VW_3);
                wr.Write(this.PA_uS_3);
                // Base id at offset 124, followed by the second state word at 128 and the second
                // error word at 130.
                wr.Write(this.BazisId);

                wr.Write(this.SzenzorAllapot2);
                wr.Write(this.SzenzorHiba2);


                wr.Flush();
                // GetBuffer returns the stream's internal array. Its length equals the 132-byte
                // capacity only while the writes above total exactly Size bytes.
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Decodes the layout written by ToBytes straight into the fields. The setters are
        /// bypassed, so no change notifications are raised, and derived values such as
        /// AkkuSzintSzazalek come from the bytes rather than being recomputed.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            int minSize = this.GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Only the 88-byte block is required. A full 132-byte input fills every field,
            // including the tail.
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader rd = new BinaryReader(ms);

                // The reads must keep the ToBytes order exactly. The overload used for each call
                // is chosen by the type of the field passed by ref.
                Packets.ReadFromReader(rd, ref _allapot);

                Packets.ReadFromReader(rd, ref _error);

                Packets.ReadFromReader(rd, ref _riasztas);

                Packets.ReadFromReader(rd, ref _loraPktRssi);

                Packets.ReadFromReader(rd, ref _loraCurrentRssi);

                Packets.ReadFromReader(rd, ref _loraSnr);

                Packets.ReadFromReader(rd, ref _beaconLost);

                Packets.ReadFromReader(rd, ref _gsmStatusz);

                Packets.ReadFromReader(rd, ref _gsmTereroSzazalek);

                Packets.ReadFromReader(rd, ref _akkuSzintSzazalek);

                Packets.ReadFromReader(rd, ref _tapFeszultseg);

                Packets.ReadFromReader(rd, ref _maxFileSzam);

                Packets.ReadFromReader(rd, ref _gpsSebessegKMH);

                Packets.ReadFromReader(rd, ref _gpsMuholdakSzama);

                Packets.ReadFromReader(rd, ref _gpsSzelesseg);

                Packets.ReadFromReader(rd, ref _gpsHosszusag);

                Packets.ReadFromReader(rd, ref _airTC);

                Packets.ReadFromReader(rd, ref _t107_C);

                Packets.ReadFromReader(rd, ref _rh);

                Packets.ReadFromReader(rd, ref _nyomas);

                Packets.ReadFromReader(rd, ref _ws_ms);

                Packets.ReadFromReader(rd, ref _windDir);

                Packets.ReadFromReader(rd, ref _rain_mm);

                Packets.ReadFromReader(rd, ref _lwmDry);

                Packets.ReadFromReader(rd, ref _lwmCon);

                Packets.ReadFromReader(rd, ref _lwmWet);

                Packets.ReadFromReader(rd, ref _szenzorAllapot);

                Packets.ReadFromReader(rd, ref _szenzorHiba);

                // This is the last field of the block guaranteed by the length check above.
                Packets.ReadFromReader(rd, ref _radioOnTime);

                // The tail past byte 88 uses ReadFromReaderCheckLength, because the check at the
                // top only guarantees the leading block.
                Packets.ReadFromReaderCheckLength(rd, ref _lwmW);
                Packets.ReadFromReaderCheckLength(rd, ref _slrW);
                Packets.ReadFromReaderCheckLength(rd, ref _slrkj);
                Packets.ReadFromReaderCheckLength(rd, ref _vw_1);
                Packets.ReadFromReaderCheckLength(rd, ref _pa_uS_1);
                Packets.ReadFromReaderCheckLength(rd, ref _vw_2);
                Packets.ReadFromReaderCheckLength(rd, ref _pa_uS_2);
                Packets.ReadFromReaderCheckLength(rd, ref _vw_3);
                Packets.ReadFromReaderCheckLength(rd, ref _pa_uS_3);
                Packets.ReadFromReaderCheckLength(rd, ref _bazisId);

                Packets.ReadFromReaderCheckLength(rd, ref _szenzorAllapot2);
                Packets.ReadFromReaderCheckLength(rd, ref _szenzorHiba2);
            }
        }
    }
}
