/*
 * Holds status values for display and derives texts and bit strings from them. The values are
 * seven GSM flags, GSMTereroSzazalek, Tapfeszultseg, Allapot, Error, Riasztas, MaxFileSzam and a
 * GPS position. The instance is filled from a WeatherStationFullStatusPacket, from another
 * instance by Refresh, or from bytes by FromBytes, and the GPS coordinates can also come from PC
 * parameters. In each path the error word is decoded into three flag properties before ErrorString
 * is built from those flags. ToBytes and FromBytes share one 44-byte layout, of which FromBytes
 * requires only the first 28 bytes.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.WeatherStation
{
    public class WeatherStationDisplayStatusBasePacket : AStatusBasePacket, IGPS
    {
        #region Attributes

        /// <summary>
        /// Seven bool flags and GSMTereroSzazalek take one byte each, followed by five 4-byte
        /// values, for 28 bytes. Size adds the two 8-byte GPS doubles, giving 44.
        /// </summary>
        public static int MinSize = 28;
        public static int Size = MinSize + 8 + 8;
        private bool _isRTCHiba;
        private bool _isFlashHiba;
        private bool _isCr1000Hiba;
        private bool _isGSMTap;
        private bool _isGSMSorosPortiKommunikacio;
        private bool _isGSMPinKodOk;
        private bool _isGSMKapcsolat;
        private bool _isGSMSMSFogadas;
        private bool _isGPRSKapcsolat;
        private bool _isGSMSzerverKommunikacio;
        private byte _gsmTereroSzazalek;
        private int _tapfeszultseg;
        private uint _riasztas;
        private string _gsmStatuszString;
        private uint _allapot;
        private uint _maxFileSzam;
        private double _gpsSzelesseg;
        private double _gpsHosszusag;

        #endregion

        #region Constructor

        public WeatherStationDisplayStatusBasePacket()
        {
            ErrorString = "";
            GSMStatuszString = "";
        }

        public WeatherStationDisplayStatusBasePacket(WeatherStationFullStatusPacket pfsp) : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        #endregion

        #region Properties

       
        /// <summary>
        /// This flag and the other two hiba flags are set only by _refreshError from the error
        /// word. They are never written to or read from bytes themselves.
        /// </summary>
        public bool IsRTCHiba
        {
            get { return _isRTCHiba; }
            set
            {
                if (_isRTCHiba != value)
                {
                    _isRTCHiba = value;
                    OnPropertyChanged("IsRTCHiba");
                }
            }
        }
        public bool IsFlashHiba
        {
            get { return _isFlashHiba; }
            set
            {
                if (_isFlashHiba != value)
                {
                    _isFlashHiba = value;
                    OnPropertyChanged("IsFlashHiba");
                }
            }
        }

        public bool IsCr1000Hiba
        {
            get { return _isCr1000Hiba; }
            set
            {
                if (_isCr1000Hiba != value)
                {
                    _isCr1000Hiba = value;
                    OnPropertyChanged("IsCr1000Hiba");
                }
            }
        }

        /// <summary>
        /// This is constant true; no field or byte of the packet backs it.
        /// </summary>
        public bool IsTap { get { return true; } }
        public bool IsGSMTap
        {
            get { return _isGSMTap; }
            set
            {
                if (_isGSMTap != value)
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
                if (_isGSMSorosPortiKommunikacio != value)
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
                if (_isGSMPinKodOk != value)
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
                if (_isGSMKapcsolat != value)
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
                if (_isGSMSMSFogadas != value)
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
                if (_isGPRSKapcsolat != value)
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
                if (_isGSMSzerverKommunikacio != value)
                {
                    _isGSMSzerverKommunikacio = value;
                    OnPropertyChanged("IsGSMSzerverKommunikacio");
                }
            }
        }

        public byte GSMTereroSzazalek
        {
            get { return _gsmTereroSzazalek; }
            set
            {
                if (_gsmTereroSzazalek != value)
                {
                    _gsmTereroSzazalek = value;
                    OnPropertyChanged("GSMTereroSzazalek");
                }
            }
        }

        public int Tapfeszultseg
        {
            get { return _tapfeszultseg; }
            set
            {
                if (_tapfeszultseg != value)
                {
                    _tapfeszultseg = value;
                    OnPropertyChanged("Tapfeszultseg");
                }
            }
        }

        public uint Riasztas
        {
            get { return _riasztas; }
            set
            {
                if (_riasztas != value)
                {
                    _riasztas = value;
                    OnPropertyChanged("Riasztas");
                }
                // This is raised outside the change check, so it fires on every assignment, even
                // an unchanged one.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        public string RiasztasBitString
        {
            // The binary text is padded to at least 9 digits, so 5 gives "000000101". Values over
            // 511 give longer strings, and nothing is truncated.
            get { return Convert.ToString(_riasztas, 2).PadLeft(9, '0'); }
        }

        public string GSMStatuszString
        {
            get { return _gsmStatuszString; }
            set
            {
                if (_gsmStatuszString != value)
                {
                    _gsmStatuszString = value;
                    OnPropertyChanged("GSMStatuszString");
                }
            }
        }

        public uint Allapot
        {
            get { return _allapot; }
            set
            {
                if (_allapot != value)
                {
                    _allapot = value;
                    OnPropertyChanged("Allapot");
                }
                // Like RiasztasBitString, this notification fires on every assignment.
                OnPropertyChanged("AllapotBitString");
            }
        }

        public string AllapotBitString
        {
            // The binary text is padded to at least 8 digits, so 6 gives "00000110" and 256 gives
            // nine digits.
            get { return Convert.ToString(_allapot, 2).PadLeft(8, '0'); }
        }

        public uint MaxFileSzam
        {
            get { return _maxFileSzam; }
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
            // This is constant 0; no field or byte of the packet backs it.
            get { return (byte)(0); }
        }

        public double GPSSzelesseg
        {
            get { return _gpsSzelesseg; }
            set
            {
                if (_gpsSzelesseg != value)
                {
                    _gpsSzelesseg = value;
                    OnPropertyChanged("GPSSzelesseg");
                    // The direction text depends on the sign, so it is notified together with the
                    // coordinate.
                    OnPropertyChanged("GPSSzelessegiIrany");
                }
            }
        }

        public double GPSHosszusag
        {
            get { return _gpsHosszusag; }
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

        public string GPSSzelessegiIrany
        {
            get
            {
                // Only a negative latitude gives "D"; zero counts as "É".
                if (GPSSzelesseg < 0.0)
                {
                    return "D";
                }
                return "É";
            }
        }

        public string GPSHosszusagiIrany
        {
            get
            {
                // Only a negative longitude gives "Ny"; zero counts as "K".
                if (GPSHosszusag < 0.0)
                {
                    return "Ny";
                }
                return "K";
            }
        }

        public string GPSSzelessegString
        {
            // This uses the current culture, so 47.5 may come out as "47,5".
            get { return GPSSzelesseg.ToString(); }
        }

        public string GPSHosszusagString
        {
            get { return GPSHosszusag.ToString(); }
        }

        public string GPSSzelessegStringJS
        {
            // A comma separator is swapped for a dot, so "47,5" becomes "47.5".
            get { return GPSSzelessegString.Replace(",", "."); }
        }

        public string GPSHosszusagStringJS
        {
            get { return GPSHosszusagString.Replace(",", "."); }
        }

        #endregion
        #region Methods
       
        private void _refreshAllapot()
        {
        }

        /// <summary>
        /// The low three bits of _error are decoded: bit 0 to IsRTCHiba, bit 1 to IsFlashHiba and
        /// bit 2 to IsCr1000Hiba, and higher bits are ignored. For example, _error = 5 sets the RTC
        /// and Cr1000 flags and clears Flash.
        /// </summary>
        private void _refreshError()
        {
            IsRTCHiba = (_error & (1 << 0)) > 0;
            IsFlashHiba = (_error & (1 << 1)) > 0;
            IsCr1000Hiba = (_error & (1 << 2)) > 0;
        }

        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// The argument is cast, so another AStatusBasePacket type throws InvalidCastException. The
        /// three hiba flags are not copied but re-derived from the copied Error by _refreshError.
        /// ErrorString and GSMStatuszString are copied as text rather than rebuilt. Every value
        /// goes through a setter, so only changed values raise PropertyChanged.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            var p = (WeatherStationDisplayStatusBasePacket) s;
            IsGSMTap = p.IsGSMTap;
            IsGSMSorosPortiKommunikacio = p.IsGSMSorosPortiKommunikacio;
            IsGSMPinKodOk = p.IsGSMPinKodOk;
            IsGSMKapcsolat = p.IsGSMKapcsolat;
            IsGSMSMSFogadas = p.IsGSMSMSFogadas;
            IsGPRSKapcsolat = p.IsGPRSKapcsolat;
            IsGSMSzerverKommunikacio = p.IsGSMSzerverKommunikacio;
            GSMTereroSzazalek = p.GSMTereroSzazalek;
            Tapfeszultseg = p.Tapfeszultseg;
            Error = p.Error;
            _refreshError();
            ErrorString = p.ErrorString;
            Riasztas = p.Riasztas;
            _refreshRiasztas();
            GSMStatuszString = p.GSMStatuszString;
            MaxFileSzam = p.MaxFileSzam;
            Allapot = p.Allapot;
            _refreshAllapot();
            GPSSzelesseg = p.GPSSzelesseg;
            GPSHosszusag = p.GPSHosszusag;
        }

        public override AStatusBasePacket Copy()
        {
            // The new instance gets every value Refresh copies, including MaxFileSzam and the GPS
            // coordinates.
            var p = new WeatherStationDisplayStatusBasePacket();
            p.Refresh(this);
            return p;
        }

        /// <summary>
        /// Unlike Refresh, this takes Tapfeszultseg from AkkuFeszultseg and builds ErrorString and
        /// GSMStatuszString from the flags instead of copying text. It leaves MaxFileSzam and the
        /// GPS coordinates unchanged.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(WeatherStationFullStatusPacket sbp)
        {
            IsGSMTap = sbp.IsGSMTap;
           IsGSMSorosPortiKommunikacio = sbp.IsGSMSorosPortiKommunikacio;
            IsGSMPinKodOk = sbp.IsGSMPinKodOk;
            IsGSMKapcsolat = sbp.IsGSMKapcsolat;
            IsGSMSMSFogadas = sbp.IsGSMSMSFogadas;
            IsGPRSKapcsolat = sbp.IsGPRSKapcsolat;
            IsGSMSzerverKommunikacio = sbp.IsGSMSzerverKommunikacio;
            GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            Tapfeszultseg = sbp.AkkuFeszultseg;
            Allapot = sbp.Allapot;
            _refreshAllapot();
            // Error is assigned before _refreshError decodes it, and _setErrorString then reads
            // the flags that call set. _setGSMSTatuszString reads the GSM flags assigned above.
            Error = sbp.Error;
            _refreshError();
            _setErrorString();
            _setGSMSTatuszString();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
        }

        public override bool IsError
        {
            // This is constant false, whatever Error or the decoded flags hold.
            get { return false;}
        }

        public override uint GetError()
        {
            // This returns 0 whatever Error holds.
            return 0;
        }

        /// <summary>
        /// Appends one line per set flag in RTC, Flash, Cr1000 order, then removes the last
        /// character, which comes from the final AppendLine line break. With no flag set the text
        /// is empty and the removal is skipped.
        /// </summary>
        private void _setErrorString()
        {
            var sb = new StringBuilder();
            if (IsRTCHiba)
                sb.AppendLine("RTC hiba");
            if (IsFlashHiba)
                sb.AppendLine("Flash hiba");
            if (IsCr1000Hiba)
                sb.AppendLine("Cr1000 hiba");
            ErrorString = sb.ToString();
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        /// <summary>
        /// Always appends seven lines, one per GSM flag, using either the positive or the negative
        /// wording. The text is therefore never empty, and its last character, from the final line
        /// break, is removed.
        /// </summary>
        private void _setGSMSTatuszString()
        {
            var sb = new StringBuilder();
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
            GSMStatuszString = sb.ToString();
            if (GSMStatuszString.Length > 0)
                GSMStatuszString = GSMStatuszString.Remove(GSMStatuszString.Length - 1);
        }

        /// <summary>
        /// The two GPS parameters are parsed with the current culture, and TryParse writes 0 when a
        /// value cannot be parsed. The fields are set directly, so no PropertyChanged is raised for
        /// the coordinates or their direction texts.
        /// </summary>
        public void RefreshFromParametersPC(ParametersPC p)
        {
            double.TryParse(p[ParameterNamePC.GPS_SZELESSEG].Value, out _gpsSzelesseg);
            double.TryParse(p[ParameterNamePC.GPS_HOSSZUSAG].Value, out _gpsHosszusag);
        }

        #endregion

        #region ABasePacket Members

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
            // The layout puts the flags at offsets 0 to 6 and GSMTereroSzazalek at 7.
            // Tapfeszultseg, Allapot, Error, Riasztas and MaxFileSzam follow at 8, 12, 16, 20 and
            // 24, then latitude at 28 and longitude at 36.
            using (var stream = new MemoryStream(GetSize()))
            {
                var wr = new BinaryWriter(stream);
                wr.Write(IsGSMTap); //1
                wr.Write(IsGSMSorosPortiKommunikacio); //1
                wr.Write(IsGSMPinKodOk); //1
                wr.Write(IsGSMKapcsolat); //1
                wr.Write(IsGSMSMSFogadas); //1
                wr.Write(IsGPRSKapcsolat); //1
                wr.Write(IsGSMSzerverKommunikacio); //1
                wr.Write(GSMTereroSzazalek); //1
                wr.Write(Tapfeszultseg); //4
                wr.Write(Allapot); //4
                wr.Write(Error); //4
                wr.Write(Riasztas); //4
                wr.Write(MaxFileSzam); //4
                wr.Write(GPSSzelesseg); //8
                wr.Write(GPSHosszusag); //8
                wr.Flush();
                return stream.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Only MinSize (28) bytes are required up front. The two GPS doubles beyond that are
            // read with the CheckLength variant of the reader helper.
            int len = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < len)
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (var stream = new MemoryStream(data))
            {
                var rd = new BinaryReader(stream);
                // Values go straight into the backing fields, so none of these reads raises
                // PropertyChanged.
                Packets.ReadFromReader(rd, ref _isGSMTap); //1
                Packets.ReadFromReader(rd, ref _isGSMSorosPortiKommunikacio); //1
                Packets.ReadFromReader(rd, ref _isGSMPinKodOk); //1
                Packets.ReadFromReader(rd, ref _isGSMKapcsolat); //1
                Packets.ReadFromReader(rd, ref _isGSMSMSFogadas); //1
                Packets.ReadFromReader(rd, ref _isGPRSKapcsolat); //1
                Packets.ReadFromReader(rd, ref _isGSMSzerverKommunikacio); //1
                Packets.ReadFromReader(rd, ref _gsmTereroSzazalek); //1
                Packets.ReadFromReader(rd, ref _tapfeszultseg); //4
                Packets.ReadFromReader(rd, ref _allapot); //4
                Packets.ReadFromReader(rd, ref _error); //4
                Packets.ReadFromReader(rd, ref _riasztas); //4
                Packets.ReadFromReader(rd, ref _maxFileSzam); //4
                Packets.ReadFromReaderCheckLength(rd, ref _gpsSzelesseg); //8
                Packets.ReadFromReaderCheckLength(rd, ref _gpsHosszusag); //8
                _refreshAllapot();
                // The flags are decoded from the new _error before _setErrorString reads them.
                // _setGSMSTatuszString then rebuilds the GSM text from the flags just read,
                // replacing any earlier text.
                _refreshError();
                _refreshRiasztas();
                _setErrorString();
                _setGSMSTatuszString();
            }
        }

        #endregion
    }
}
