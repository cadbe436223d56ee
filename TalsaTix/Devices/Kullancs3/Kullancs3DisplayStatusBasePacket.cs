/*
 * Holds one device's status in two forms: change-notifying properties for display, and a fixed
 * binary layout. The layout covers GSM and GPS readings, the raw state, error and alarm masks,
 * measurement values and a driver string. The values come from several places:
 * RefreshFromFullStatusPacket and the Measure128/129 methods take them from device packets,
 * Refresh copies another instance, and FromBytes decodes what ToBytes writes. Each raw mask
 * (_allapot, _error, _riasztas) must be assigned before its _refresh method unpacks it into bool
 * properties, and _setErrorString and _setGSMSTatuszString must run after that, because they build
 * their text from those bools. Derived values such as the bit strings, direction letters and
 * converted readings are computed on each read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using TalsaTix;
using TalsaTix.Communications;
using TalsaTix.Devices;

namespace TalsaTix.Devices.Kullancs3
{
    /// <summary>
    /// Derives from AStatusBasePacket and implements IGPS. Most values sit in a private backing
    /// field with a public property that raises OnPropertyChanged.
    /// </summary>
    public class Kullancs3DisplayStatusBasePacket : AStatusBasePacket, IGPS
    {
        #region Minimális méretek
        /// <summary>
        /// The smallest byte count FromBytes accepts before it starts decoding. GetSizeFromBytes
        /// returns it.
        /// </summary>
        public static int MinSize = 79;
        /// <summary>
        /// Fixed width of the driver field in bytes: 32 * 2 = 64. ToBytes pads or truncates the
        /// encoded Sofor to exactly this many bytes and caps the length byte before it at this
        /// value.
        /// </summary>
        public static int SoforLength = 32 * 2;
        /// <summary>
        /// Packet size returned by GetSize: 111 + 64 + 1 = 176, where the last two terms are the
        /// driver buffer and its length byte. ToBytes uses it only as the initial MemoryStream
        /// capacity.
        /// </summary>
        public static int Size = 111 + Kullancs3DisplayStatusBasePacket.SoforLength + 1;
        #endregion

        #region Konstruktorok        
        /// <summary>
        /// Strings start empty rather than null because ToBytes reads Sofor.Length directly.
        /// Fenntartott gets its reserved block here.
        /// </summary>
        public Kullancs3DisplayStatusBasePacket()
            : base()
        {
            Sofor = "";
            ErrorString = "";
            GSMStatuszString = "";
            // ToBytes writes the whole array between MaxFileSzam and MozgasIntenzitas, so its
            // 22-byte length fixes the offset of every later field in the byte layout.
            Fenntartott = new byte[22];
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the defaults are in place before
        /// RefreshFromFullStatusPacket fills the status from pfsp.
        /// </summary>
        public Kullancs3DisplayStatusBasePacket(DateTime dt, bool isKulsoAntenna, Kullancs3FullStatusPacket pfsp)
            : this()
        {
            RefreshFromFullStatusPacket(dt, isKulsoAntenna, pfsp);
        }
        #endregion

        #region Meresek (Multi)
        /// <summary>
        /// Every property in this class follows one pattern: FromBytes may write the backing field
        /// directly by ref, and the setter stores a value and notifies only when it differs, so
        /// assigning the same value twice raises one change. The eight error flags are set in this
        /// class through _refreshError from the _error mask.
        /// </summary>
        private bool _isGSzenzorHiba;
        public bool IsGSzenzorHiba
        {
            get { return _isGSzenzorHiba; }
            set
            {
                if (_isGSzenzorHiba != value)
                {
                    _isGSzenzorHiba = value;
                    OnPropertyChanged("IsGSzenzorHiba");
                }
            }
        }

        private bool _isRTCHiba;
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

        private bool _isGPSHiba;
        public bool IsGPSHiba
        {
            get { return _isGPSHiba; }
            set
            {
                if (_isGPSHiba != value)
                {
                    _isGPSHiba = value;
                    OnPropertyChanged("IsGPSHiba");
                }
            }
        }

        private bool _isFlashHiba;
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

        private bool _isW1HomeroHiba;
        public bool IsW1HomeroHiba
        {
            get { return _isW1HomeroHiba; }
            set
            {
                if (_isW1HomeroHiba != value)
                {
                    _isW1HomeroHiba = value;
                    OnPropertyChanged("IsW1HomeroHiba");
                }
            }
        }

        private bool _isAT30HomeroHiba;
        public bool IsAT30HomeroHiba
        {
            get { return _isAT30HomeroHiba; }
            set
            {
                if (_isAT30HomeroHiba != value)
                {
                    _isAT30HomeroHiba = value;
                    OnPropertyChanged("IsAT30HomeroHiba");
                }
            }
        }

        private bool _isSzintjelHiba;
        public bool IsSzintjelHiba
        {
            get { return _isSzintjelHiba; }
            set
            {
                if (_isSzintjelHiba != value)
                {
                    _isSzintjelHiba = value;
                    OnPropertyChanged("IsSzintjelHiba");
                }
            }
        }

        private bool _isKulsoAntennaHiba;
        public bool IsKulsoAntennaHiba
        {
            get { return _isKulsoAntennaHiba; }
            set
            {
                if (_isKulsoAntennaHiba != value)
                {
                    _isKulsoAntennaHiba = value;
                    OnPropertyChanged("IsKulsoAntennaHiba");
                }
            }
        }

        /// <summary>
        /// Set by _refreshAllapot from bit 0x0001 of _allapot, not from the GSM group that follows.
        /// </summary>
        private bool _isTap;
        public bool IsTap
        {
            get { return _isTap; }
            set
            {
                if (_isTap != value)
                {
                    _isTap = value;
                    OnPropertyChanged("IsTap");
                }
            }
        }

        /// <summary>
        /// The seven GSM flags from here to IsGSMSzerverKommunikacio are stored directly, not
        /// unpacked from a mask. ToBytes writes them first, one byte each, and _setGSMSTatuszString
        /// turns each one into a line of text.
        /// </summary>
        private bool _isGSMTap;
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

        private bool _isGSMSorosPortiKommunikacio;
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

        private bool _isGSMPinKodOk;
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

        private bool _isGSMKapcsolat;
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

        private bool _isGSMSMSFogadas;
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

        private bool _isGPRSKapcsolat;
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

        private bool _isGSMSzerverKommunikacio;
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

        /// <summary>
        /// Driven by bit 0x0002 of _allapot through _refreshAllapot.
        /// </summary>
        private bool _isGPSValos;
        public bool IsGPSValos
        {
            get { return _isGPSValos; }
            set
            {
                if (_isGPSValos != value)
                {
                    _isGPSValos = value;
                    OnPropertyChanged("IsGPSValos");
                }

                // This line is outside the change check, so IsGPSValosString is reassigned on
                // every set. Its own setter still notifies only when the text really differs.
                IsGPSValosString = IsGPSValos ? "Érvényes" : "Érvénytelen";
            }
        }

        private string _isGPSValosString;
        public string IsGPSValosString
        {
            get { return _isGPSValosString; }
            set
            {
                if (_isGPSValosString != value)
                {
                    _isGPSValosString = value;
                    OnPropertyChanged("IsGPSValosString");
                }
            }
        }

        /// <summary>
        /// In0, In1, Out1, Out2, FenyerzekeloIn and W1In mirror bits 0x0004 through 0x0080 of
        /// _allapot, in that order.
        /// </summary>
        private bool _in0;
        public bool In0
        {
            get { return _in0; }
            set
            {
                if (_in0 != value)
                {
                    _in0 = value;
                    OnPropertyChanged("In0");
                }
            }
        }

        private bool _in1;
        public bool In1
        {
            get { return _in1; }
            set
            {
                if (_in1 != value)
                {
                    _in1 = value;
                    OnPropertyChanged("In1");
                }
            }
        }

        private bool _out1;
        public bool Out1
        {
            get { return _out1; }
            set
            {
                if (_out1 != value)
                {
                    _out1 = value;
                    OnPropertyChanged("Out1");
                }
            }
        }

        private bool _out2;
        public bool Out2
        {
            get { return _out2; }
            set
            {
                if (_out2 != value)
                {
                    _out2 = value;
                    OnPropertyChanged("Out2");
                }
            }
        }

        private bool _fenyerzekeloIn;
        public bool FenyerzekeloIn
        {
            get { return _fenyerzekeloIn; }
            set
            {
                if (_fenyerzekeloIn != value)
                {
                    _fenyerzekeloIn = value;
                    OnPropertyChanged("FenyerzekeloIn");
                }
            }
        }

        private bool _w1In;
        public bool W1In
        {
            get { return _w1In; }
            set
            {
                if (_w1In != value)
                {
                    _w1In = value;
                    OnPropertyChanged("W1In");
                }
            }
        }

        /// <summary>
        /// Stored as received. The byte type bounds the value to 0..255.
        /// </summary>
        private byte _gsmTereroSzazalek;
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

        private byte _akkuSzintSzazalek;
        public byte AkkuSzintSzazalek
        {
            get { return _akkuSzintSzazalek; }
            set
            {
                if (_akkuSzintSzazalek != value)
                {
                    _akkuSzintSzazalek = value;
                    OnPropertyChanged("AkkuSzintSzazalek");
                }
            }
        }

        /// <summary>
        /// Whole km/h in one byte, so values run from 0 to 255.
        /// </summary>
        private byte _gpsSebessegKMH;
        public byte GPSSebessegKMH
        {
            get { return _gpsSebessegKMH; }
            set
            {
                if (_gpsSebessegKMH != value)
                {
                    _gpsSebessegKMH = value;
                    OnPropertyChanged("GPSSebessegKMH");
                }
            }
        }

        private byte _gpsMuholdakSzama;
        public byte GPSMuholdakSzama
        {
            get { return _gpsMuholdakSzama; }
            set
            {
                if (_gpsMuholdakSzama != value)
                {
                    _gpsMuholdakSzama = value;
                    OnPropertyChanged("GPSMuholdakSzama");
                }
            }
        }

        /// <summary>
        /// GPSSzelessegiIrany has no field of its own and is computed from this value on each read,
        /// so the setter must raise it too.
        /// </summary>
        private double _gpsSzelesseg;
        public double GPSSzelesseg
        {
            get { return _gpsSzelesseg; }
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

        private double _gpsHosszusag;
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
        /// <summary>
        /// Only a negative latitude gives D; zero and positive values give É. Example: -33.9 gives
        /// D and 0.0 gives É.
        /// </summary>
        public string GPSSzelessegiIrany
        {
            get
            {
                if (GPSSzelesseg < 0)
                {
                    return "D";
                }
                return "É";
            }
        }
        /// <summary>
        /// Longitude follows the same rule: -0.12 gives Ny and 19.04 gives K.
        /// </summary>
        public string GPSHosszusagiIrany
        {
            get
            {
                if (GPSHosszusag < 0)
                {
                    return "Ny";
                }
                return "K";
            }
        }

        /// <summary>
        /// Alarm mask. _refreshRiasztas decodes the nine bits from 0x001 to 0x100.
        /// </summary>
        private UInt32 _riasztas;
        public UInt32 Riasztas
        {
            get { return _riasztas; }
            set
            {
                if (_riasztas != value)
                {
                    _riasztas = value;
                    OnPropertyChanged("Riasztas");
                }
                // This line is outside the change check, so listeners hear that RiasztasBitString
                // changed on every assignment, even when Riasztas itself kept its value.
                OnPropertyChanged("RiasztasBitString");
            }
        }
        /// <summary>
        /// Binary form of the mask, left-padded to nine digits for the nine alarm bits. Example:
        /// 0x05 gives 000000101. A mask with bits above 0x100 gives a longer string, because
        /// PadLeft only pads and never cuts.
        /// </summary>
        public string RiasztasBitString
        {
            get
            {
                return Convert.ToString(_riasztas, 2).PadLeft(9, '0');
            }
        }

        private string _gsmStatuszString;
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

        /// <summary>
        /// Plain double.ToString uses the current culture, so the decimal separator may be a comma.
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
        /// Replaces a culture comma with a dot to give a dotted decimal. Example: 47,4979 becomes
        /// 47.4979.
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
        #endregion

        #region Meresek (Full)
        /// <summary>
        /// Raw count. KilometeroraKM is derived from it on read, so the setter raises both names.
        /// </summary>
        private UInt32 _kilometerora;
        public UInt32 Kilometerora
        {
            get { return _kilometerora; }
            set
            {
                if (_kilometerora != value)
                {
                    _kilometerora = value;
                    OnPropertyChanged("Kilometerora");
                    OnPropertyChanged("KilometeroraKM");
                }
            }
        }
        
        /// <summary>
        /// Division by 1000.0 keeps the fraction: 123456 gives 123.456, where integer division
        /// would drop the .456.
        /// </summary>
        public double KilometeroraKM
        {
            get { return Kilometerora / 1000.0; }
        }

        /// <summary>
        /// Serialized as a length byte plus a fixed 64-byte buffer. FromBytes assigns it through
        /// this setter, so decoding does raise its change.
        /// </summary>
        private string _sofor;
        public string Sofor
        {
            get { return _sofor; }
            set
            {
                if (_sofor != value)
                {
                    _sofor = value;
                    OnPropertyChanged("Sofor");
                }
            }
        }

        private UInt32 _template;
        public UInt32 Template
        {
            get { return _template; }
            set
            {
                if (_template != value)
                {
                    _template = value;
                    OnPropertyChanged("Template");
                }
            }
        }
        /// <summary>
        /// Computed on each read from Template in Kullancs3Template.DictKullancs3Template. The
        /// Template setter does not raise TemplateNev, so listeners are not told when it changes.
        /// </summary>
        public string TemplateNev
        {
            get
            {
                return Kullancs3Template.DictKullancs3Template[Template].Nev;
            }
        }

        private UInt32 _allapot;
        public UInt32 Allapot
        {
            get { return _allapot; }
            set
            {
                if (_allapot != value)
                {
                    _allapot = value;
                    OnPropertyChanged("Allapot");
                }
                // Outside the change check, so AllapotBitString is announced on every set.
                OnPropertyChanged("AllapotBitString");
            }
        }
        /// <summary>
        /// Casts to Int64 for Convert.ToString and pads to eight digits for the eight bits
        /// _refreshAllapot reads. Example: 0x83 gives 10000011, which sets IsTap, IsGPSValos and
        /// W1In.
        /// </summary>
        public string AllapotBitString
        {
            get
            {
                return Convert.ToString((Int64)_allapot, 2).PadLeft(8, '0');
            }
        }

        /// <summary>
        /// RefreshFromFullStatusPacket only moves this forward, while Refresh and FromBytes
        /// overwrite it outright.
        /// </summary>
        private DateTime _dtUtolsoMozgas;
        public DateTime DTUtolsoMozgas
        {
            get { return _dtUtolsoMozgas; }
            set
            {
                if (_dtUtolsoMozgas != value)
                {
                    _dtUtolsoMozgas = value;
                    OnPropertyChanged("DTUtolsoMozgas");
                    OnPropertyChanged("DTUtolsoMozgasString");
                }
            }
        }
        /// <summary>
        /// HH gives a 24-hour clock, so three in the afternoon shows as 15, and the date parts are
        /// separated by dots.
        /// </summary>
        public string DTUtolsoMozgasString
        {
            get
            {
                return DTUtolsoMozgas.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Carried through Refresh and the byte form. No method in this class derives it.
        /// </summary>
        private UInt32 _maxFileSzam;
        public UInt32 MaxFileSzam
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

        /// <summary>
        /// The comparison is by reference: assigning a different array with identical bytes still
        /// notifies, and changing elements in place does not.
        /// </summary>
        private byte[] _fenntartott;
        public byte[] Fenntartott
        {
            get { return _fenntartott; }
            set
            {
                if (_fenntartott != value)
                {
                    _fenntartott = value;
                    OnPropertyChanged("Fenntartott");
                }
            }
        }
        #endregion

        #region Measure128 adatai
        /// <summary>
        /// The Measure128 fields are filled by RefreshFromMeasure128Packet, copied by Refresh and
        /// serialized after the reserved block. MozgasIntenzitas takes the packet's GSzenzor value.
        /// </summary>
        private Int16 _mozgasIntenzitas;
        public Int16 MozgasIntenzitas
        {
            get { return _mozgasIntenzitas; }
            set
            {
                if (_mozgasIntenzitas != value)
                {
                    _mozgasIntenzitas = value;
                    OnPropertyChanged("MozgasIntenzitas");
                }
            }
        }

        /// <summary>
        /// RefreshFromMeasure129Packet also updates this, and it appears twice in the byte form.
        /// </summary>
        private Int16 _w1Homerseklet;
        public Int16 W1Homerseklet
        {
            get { return _w1Homerseklet; }
            set
            {
                if (_w1Homerseklet != value)
                {
                    _w1Homerseklet = value;
                    OnPropertyChanged("W1Homerseklet");
                }
            }
        }

        private Int16 _at30Homerseklet;
        public Int16 AT30Homerseklet
        {
            get { return _at30Homerseklet; }
            set
            {
                if (_at30Homerseklet != value)
                {
                    _at30Homerseklet = value;
                    OnPropertyChanged("AT30Homerseklet");
                }
            }
        }

        private Int32 _szintjel1;
        public Int32 Szintjel1
        {
            get { return _szintjel1; }
            set
            {
                if (_szintjel1 != value)
                {
                    _szintjel1 = value;
                    OnPropertyChanged("Szintjel1");
                }
                // Both derived names are raised on every set, not only when Szintjel1 changes.
                OnPropertyChanged("Szintjel1Konvertalt");
                OnPropertyChanged("Szintjel1String");
            }
        }

        /// <summary>
        /// Integer division truncates toward zero: 12345 gives 12 and -1500 gives -1.
        /// </summary>
        public int Szintjel1Konvertalt
        {
            get { return _szintjel1 / 1000; }
        }

        /// <summary>
        /// The value is an int, so the 0.### pattern never shows decimals: 12 prints as 12.
        /// </summary>
        public string Szintjel1String
        {
            get { return Szintjel1Konvertalt.ToString("0.###"); }
        }

        private int _analogMultiIn0;
        public int AnalogMultiIn0
        {
            get { return _analogMultiIn0; }
            set
            {
                if (_analogMultiIn0 != value)
                {
                    _analogMultiIn0 = value;
                    OnPropertyChanged("AnalogMultiIn0");
                }
            }
        }

        private int _analogMultiIn1;
        public int AnalogMultiIn1
        {
            get { return _analogMultiIn1; }
            set
            {
                if (_analogMultiIn1 != value)
                {
                    _analogMultiIn1 = value;
                    OnPropertyChanged("AnalogMultiIn1");
                }
            }
        }

        private int _analogFeny;
        public int AnalogFeny
        {
            get { return _analogFeny; }
            set
            {
                if (_analogFeny != value)
                {
                    _analogFeny = value;
                    OnPropertyChanged("AnalogFeny");
                }
            }
        }

        private int _frekvenciaMultiIn0;
        public int FrekvenciaMultiIn0
        {
            get { return _frekvenciaMultiIn0; }
            set
            {
                if (_frekvenciaMultiIn0 != value)
                {
                    _frekvenciaMultiIn0 = value;
                    OnPropertyChanged("FrekvenciaMultiIn0");
                }
            }
        }

        private int _frekvenciaMultiIn1;
        public int FrekvenciaMultiIn1
        {
            get { return _frekvenciaMultiIn1; }
            set
            {
                if (_frekvenciaMultiIn1 != value)
                {
                    _frekvenciaMultiIn1 = value;
                    OnPropertyChanged("FrekvenciaMultiIn1");
                }
            }
        }

        private Int16 _multiIn;
        public Int16 MultiIn
        {
            get { return _multiIn; }
            set
            {
                if (_multiIn != value)
                {
                    _multiIn = value;
                    OnPropertyChanged("MultiIn");
                }
            }
        }

        /// <summary>
        /// The nine alarm flags from here to IsFelborultRiasztas mirror bits 0x001 through 0x100 of
        /// Riasztas in declaration order, and _refreshRiasztas sets them.
        /// </summary>
        private bool _isMozgasRiasztas;
        public bool IsMozgasRiasztas
        {
            get { return _isMozgasRiasztas; }
            set
            {
                if (_isMozgasRiasztas != value)
                {
                    _isMozgasRiasztas = value;
                    OnPropertyChanged("IsMozgasRiasztas");
                }
            }
        }

        private bool _isTapfeszultsegMegvaltozottRiasztas;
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

        private bool _isHivasRiasztas;
        public bool IsHivasRiasztas
        {
            get { return _isHivasRiasztas; }
            set
            {
                if (_isHivasRiasztas != value)
                {
                    _isHivasRiasztas = value;
                    OnPropertyChanged("IsHivasRiasztas");
                }
            }
        }

        private bool _isNyomogombRiasztas;
        public bool IsNyomogombRiasztas
        {
            get { return _isNyomogombRiasztas; }
            set
            {
                if (_isNyomogombRiasztas != value)
                {
                    _isNyomogombRiasztas = value;
                    OnPropertyChanged("IsNyomogombRiasztas");
                }
            }
        }

        private bool _isGyujtasRiasztas;
        public bool IsGyujtasRiasztas
        {
            get { return _isGyujtasRiasztas; }
            set
            {
                if (_isGyujtasRiasztas != value)
                {
                    _isGyujtasRiasztas = value;
                    OnPropertyChanged("IsGyujtasRiasztas");
                }
            }
        }

        private bool _isFenyerzekeloRiasztas;
        public bool IsFenyerzekeloRiasztas
        {
            get { return _isFenyerzekeloRiasztas; }
            set
            {
                if (_isFenyerzekeloRiasztas != value)
                {
                    _isFenyerzekeloRiasztas = value;
                    OnPropertyChanged("IsFenyerzekeloRiasztas");
                }
            }
        }

        private bool _isKulsoSzabotazsRiasztas;
        public bool IsKulsoSzabotazsRiasztas
        {
            get { return _isKulsoSzabotazsRiasztas; }
            set
            {
                if (_isKulsoSzabotazsRiasztas != value)
                {
                    _isKulsoSzabotazsRiasztas = value;
                    OnPropertyChanged("IsKulsoSzabotazsRiasztas");
                }
            }
        }

        private bool _isSebessegHatarRiasztas;
        public bool IsSebessegHatarRiasztas
        {
            get { return _isSebessegHatarRiasztas; }
            set
            {
                if (_isSebessegHatarRiasztas != value)
                {
                    _isSebessegHatarRiasztas = value;
                    OnPropertyChanged("IsSebessegHatarRiasztas");
                }
            }
        }

        private bool _isFelborultRiasztas;
        public bool IsFelborultRiasztas
        {
            get { return _isFelborultRiasztas; }
            set
            {
                if (_isFelborultRiasztas != value)
                {
                    _isFelborultRiasztas = value;
                    OnPropertyChanged("IsFelborultRiasztas");
                }
            }
        }
        #endregion

        /// <summary>
        /// Unpacks the low eight bits of _allapot through the flag setters, so each flag that
        /// changes raises its own notification, and bits above 0x0080 are ignored. Call it only
        /// after _allapot holds the new value. Example: 0x0005 sets IsTap and In0 and clears the
        /// other six.
        /// </summary>
        private void _refreshAllapot()
        {
            IsTap = (_allapot & 0x0001) != 0x0000;
            IsGPSValos = (_allapot & 0x0002) != 0x0000;
            In0 = (_allapot & 0x0004) != 0x0000;
            In1 = (_allapot & 0x0008) != 0x0000;
            Out1 = (_allapot & 0x0010) != 0x0000;
            Out2 = (_allapot & 0x0020) != 0x0000;
            FenyerzekeloIn = (_allapot & 0x0040) != 0x0000;
            W1In = (_allapot & 0x0080) != 0x0000;
        }

        /// <summary>
        /// Decodes eight error bits from RTC (0x0001) to the external antenna (0x0080). The antenna
        /// bit counts only when _isKulsoAntenna is true.
        /// </summary>
        private void _refreshError()
        {
            IsRTCHiba           = (_error & 0x0001) != 0x0000;
            IsFlashHiba         = (_error & 0x0002) != 0x0000;
            IsGSzenzorHiba      = (_error & 0x0004) != 0x0000;
            IsGPSHiba           = (_error & 0x0008) != 0x0000;
            IsW1HomeroHiba      = (_error & 0x0010) != 0x0000;
            IsAT30HomeroHiba    = (_error & 0x0020) != 0x0000;
            IsSzintjelHiba      = (_error & 0x0040) != 0x0000;
            // Example: with _error 0x0081 and _isKulsoAntenna false, only IsRTCHiba is set. With
            // _isKulsoAntenna true, IsKulsoAntennaHiba is set as well.
            IsKulsoAntennaHiba  = ((_error & 0x0080) != 0x0000) && _isKulsoAntenna;
        }

        /// <summary>
        /// Higher bits of the 32-bit mask stay in Riasztas but map to no flag. Example: 0x0101 sets
        /// IsMozgasRiasztas and IsFelborultRiasztas.
        /// </summary>
        private void _refreshRiasztas()
        {
            IsMozgasRiasztas = (_riasztas & 0x00000001U) != 0x0000;
            IsTapfeszultsegMegvaltozottRiasztas = (_riasztas & 0x00000002U) != 0x0000;
            IsHivasRiasztas = (_riasztas & 0x00000004U) != 0x0000;
            IsNyomogombRiasztas = (_riasztas & 0x00000008U) != 0x0000;
            IsGyujtasRiasztas = (_riasztas & 0x00000010U) != 0x0000;
            IsFenyerzekeloRiasztas = (_riasztas & 0x00000020U) != 0x0000;
            IsKulsoSzabotazsRiasztas = (_riasztas & 0x00000040U) != 0x0000;
            IsSebessegHatarRiasztas = (_riasztas & 0x00000080U) != 0x0000;
            IsFelborultRiasztas = (_riasztas & 0x00000100U) != 0x0000;
        }

        /// <summary>
        /// Copies the status of s, which must be this class, because the cast throws
        /// InvalidCastException for any other AStatusBasePacket. Each raw mask is assigned before
        /// its _refresh call so the flags decode the new value. The error and GSM texts are copied,
        /// not rebuilt. _isKulsoAntenna and Fenntartott are not copied, so the antenna fault is
        /// decoded with this instance's own setting.
        /// </summary>
        public override void Refresh(AStatusBasePacket s)
        {
            Kullancs3DisplayStatusBasePacket pStatus = (Kullancs3DisplayStatusBasePacket)s;
            IsGSMTap = pStatus.IsGSMTap;
            IsGSMSorosPortiKommunikacio = pStatus.IsGSMSorosPortiKommunikacio;
            IsGSMPinKodOk = pStatus.IsGSMPinKodOk;
            IsGSMKapcsolat = pStatus.IsGSMKapcsolat;
            IsGSMSMSFogadas = pStatus.IsGSMSMSFogadas;
            IsGPRSKapcsolat = pStatus.IsGPRSKapcsolat;
            IsGSMSzerverKommunikacio = pStatus.IsGSMSzerverKommunikacio;
            GSMTereroSzazalek = pStatus.GSMTereroSzazalek;
            AkkuSzintSzazalek = pStatus.AkkuSzintSzazalek;
            GPSSebessegKMH = pStatus.GPSSebessegKMH;
            GPSSzelesseg = pStatus.GPSSzelesseg;
            GPSHosszusag = pStatus.GPSHosszusag;
            GPSMuholdakSzama = pStatus.GPSMuholdakSzama;
            Error = pStatus.Error;
            _refreshError();
            // Copied as text from the source rather than rebuilt from the flags just decoded.
            ErrorString = pStatus.ErrorString;
            Riasztas = pStatus.Riasztas;
            _refreshRiasztas();
            Kilometerora = pStatus.Kilometerora;
            Sofor = pStatus.Sofor;
            GSMStatuszString = pStatus.GSMStatuszString;
            Template = pStatus.Template;
            MaxFileSzam = pStatus.MaxFileSzam;
            DTUtolsoMozgas = pStatus.DTUtolsoMozgas;
            // Assigning Allapot before _refreshAllapot also updates IsGPSValos and the input and
            // output flags, which are not copied one by one.
            Allapot = pStatus.Allapot;
            _refreshAllapot();
            /*Measure 128*/
            MozgasIntenzitas = pStatus.MozgasIntenzitas;
            W1Homerseklet = pStatus.W1Homerseklet;
            AT30Homerseklet = pStatus.AT30Homerseklet;
            Szintjel1 = pStatus.Szintjel1;
            AnalogMultiIn0 = pStatus.AnalogMultiIn0;
            AnalogMultiIn1 = pStatus.AnalogMultiIn1;
            AnalogFeny = pStatus.AnalogFeny;
            FrekvenciaMultiIn0 = pStatus.FrekvenciaMultiIn0;
            FrekvenciaMultiIn1 = pStatus.FrekvenciaMultiIn1;
            MultiIn = pStatus.MultiIn;
        }

        /// <summary>
        /// Bemásolja az objektumot, egy teljesen újat hozva létre.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            // The new instance gets the constructor defaults, including a fresh 22-byte
            // Fenntartott, before Refresh fills it. Its _isKulsoAntenna stays false.
            Kullancs3DisplayStatusBasePacket pRet = new Kullancs3DisplayStatusBasePacket();
            pRet.Refresh(this);
            return pRet;
        }

        /// <summary>
        /// Updates the GSM, GPS and mask-derived state from a full status packet. It leaves the
        /// odometer, driver, template, MaxFileSzam and measurement values untouched.
        /// _isKulsoAntenna is stored first because _refreshError reads it, and the two string
        /// builders run after the flags they read.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(DateTime dt, bool isKulsoAntenna, Kullancs3FullStatusPacket sbp)
        {
            _isKulsoAntenna = isKulsoAntenna;
            IsGSMTap = sbp.IsGSMTap;
            IsGSMSorosPortiKommunikacio = sbp.IsGSMSorosPortiKommunikacio;
            IsGSMPinKodOk = sbp.IsGSMPinKodOk;
            IsGSMKapcsolat = sbp.IsGSMKapcsolat;
            IsGSMSMSFogadas = sbp.IsGSMSMSFogadas;
            IsGPRSKapcsolat = sbp.IsGPRSKapcsolat;
            IsGSMSzerverKommunikacio = sbp.IsGSMSzerverKommunikacio;
            GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            AkkuSzintSzazalek = sbp.AkkuSzintSzazalek;
            GPSSebessegKMH = sbp.GPSSebessegKMH;
            GPSSzelesseg = sbp.GPSSzelessegDouble;
            GPSHosszusag = sbp.GPSHosszusagDouble;
            GPSMuholdakSzama = sbp.GPSMuholdakSzama;
            Allapot = sbp.Allapot;
            _refreshAllapot();
            Error = sbp.Error;
            _refreshError();
            _setErrorString();
            _setGSMSTatuszString();
            Riasztas = (UInt32)sbp.Riasztas;
            _refreshRiasztas();

            // The timestamp only advances: it moves to dt when dt is later and the packet reports
            // a movement alarm. Example: with 10:00 stored, a dt of 10:05 and sbp.IsMozgasRiasztas
            // true, it becomes 10:05, while an older dt or no alarm leaves it. A new instance
            // starts at DateTime.MinValue, so the first alarmed packet sets it.
            if (DTUtolsoMozgas < dt)
            {
                if (sbp.IsMozgasRiasztas)
                {
                    DTUtolsoMozgas = dt;
                }
            }
        }

        /// <summary>
        /// Copies measurement values only; flags, masks and texts are untouched. The W1 and level
        /// values use the packet's converted properties.
        /// </summary>
        public void RefreshFromMeasure128Packet(Kullancs3Measure128Packet m)
        {
            MozgasIntenzitas = m.GSzenzor;
            W1Homerseklet = m.W1HomersekletKonvertalt;
            AT30Homerseklet = m.At30Homerseklet;
            Szintjel1 = m.Szintjel1Konvertalt;
            AnalogMultiIn0 = m.AnalogMultiIn0;
            AnalogMultiIn1 = m.AnalogMultiIn1;
            AnalogFeny = m.AnalogFeny;
            FrekvenciaMultiIn0 = m.FrekvenciaMultiIn0;
            FrekvenciaMultiIn1 = m.FrekvenciaMultiIn1;
            MultiIn = m.MultiIn;
        }

        /// <summary>
        /// Updates only these two values, so the other measurement fields keep what they held.
        /// </summary>
        public void RefreshFromMeasure129Packet(Kullancs3Measure129Packet m)
        {
            W1Homerseklet = m.W1HomersekletKonvertalt;
            Szintjel1 = m.Szintjel1Konvertalt;
        }

        /// <summary>
        /// Returns false whatever the error flags hold. Device faults show through Error, the Hiba
        /// flags and ErrorString.
        /// </summary>
        public override bool IsError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns zero regardless of the state.
        /// </summary>
        public override uint GetError()
        {
            return 0x00000000;
        }

        /// <summary>
        /// Only RefreshFromFullStatusPacket sets it, and it defaults to false. It gates the
        /// external-antenna fault in _refreshError and is not part of the byte form.
        /// </summary>
        bool _isKulsoAntenna;
        /// <summary>
        /// Adds one line per error flag that is set, in a fixed order from RTC to the external
        /// antenna, then removes the last character written by the final AppendLine. With no flag
        /// set, the builder is empty and the guard skips Remove, so the result is an empty string.
        /// </summary>
        private void _setErrorString()
        {
            StringBuilder sb = new StringBuilder();
            if (IsRTCHiba) sb.AppendLine("RTC hiba");
            if (IsFlashHiba) sb.AppendLine("Flash hiba");
            if (IsGSzenzorHiba) sb.AppendLine("G szenzor hiba");
            if (IsGPSHiba) sb.AppendLine("GPS hiba");
            if (IsW1HomeroHiba) sb.AppendLine("W1 hőmérő hiba");
            if (IsAT30HomeroHiba) sb.AppendLine("AT30 hőmérő hiba");
            if (IsSzintjelHiba) sb.AppendLine("Szintjel hiba");
            if (IsKulsoAntennaHiba) sb.AppendLine("Külső antenna hiba");

            ErrorString = sb.ToString();
            if (ErrorString.Length > 0) ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        /// <summary>
        /// Always writes seven lines, one per GSM flag, with positive or negative wording, so the
        /// length guard always passes and Remove trims the last character of the final line ending.
        /// </summary>
        private void _setGSMSTatuszString()
        {
            StringBuilder sb = new StringBuilder();
            if (IsGSMTap) sb.AppendLine("Van gsm táp"); else sb.AppendLine("Nincs gsm táp");
            if (IsGSMSorosPortiKommunikacio) sb.AppendLine("Van gsm soros porti kommunikáció"); else sb.AppendLine("Nincs gsm soros porti kommunikáció");
            if (IsGSMPinKodOk) sb.AppendLine("GSM PIN kód rendben"); else sb.AppendLine("GSM PIN kód nem megfelelő");
            if (IsGSMKapcsolat) sb.AppendLine("GSM hálózatra felcsatlakozott"); else sb.AppendLine("GSM hálózatra nincs felcsatlakozva");
            if (IsGSMSMSFogadas) sb.AppendLine("SMS fogadásra képes"); else sb.AppendLine("SMS fogadásra nem képes");
            if (IsGPRSKapcsolat) sb.AppendLine("Van GPRS kapcsolat"); else sb.AppendLine("Nincs GPRS kapcsolat");
            if (IsGSMSzerverKommunikacio) sb.AppendLine("Van kommunikáció a szerverrel"); else sb.AppendLine("Nincs kommunikáció a szerverrel");

            GSMStatuszString = sb.ToString();
            if (GSMStatuszString.Length > 0) GSMStatuszString = GSMStatuszString.Remove(GSMStatuszString.Length - 1);
        }

        #region ToBytes
        /// <summary>
        /// Lekérdezi a csomagba belerakott bájtok számát.
        /// </summary>
        /// <returns>A csomag mérete.</returns>
        public override int GetSize()
        {
            return Kullancs3DisplayStatusBasePacket.Size;
        }

        /// <summary>
        /// Lekérdezi milyen méretű csomag olvasásához szükséges minimálisan.
        /// </summary>
        /// <returns>A csomag mérete mellyel a méret előállítható.</returns>
        public override int GetSizeFromBytes()
        {
            // FromBytes checks data.Length against this smaller value, not against GetSize, so
            // buffers shorter than 176 bytes pass the first check.
            return Kullancs3DisplayStatusBasePacket.MinSize;
        }

        /// <summary>
        /// A csomag bájtjainak előállítására szolgáló metódus.
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // The write order must match FromBytes read for read, because the layout has no tags
            // or offsets. BinaryWriter writes each bool as one byte, multi-byte integers
            // little-endian and doubles as 8-byte IEEE values.
            Byte[] ret;
            // GetSize sets only the initial capacity. The stream grows if more is written.
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                bw.Write(IsGSMTap);
                bw.Write(IsGSMSorosPortiKommunikacio);
                bw.Write(IsGSMPinKodOk);
                bw.Write(IsGSMKapcsolat);
                bw.Write(IsGSMSMSFogadas);
                bw.Write(IsGPRSKapcsolat);
                bw.Write(IsGSMSzerverKommunikacio);
                bw.Write(GSMTereroSzazalek);
                bw.Write(AkkuSzintSzazalek);
                bw.Write(GPSSebessegKMH);
                bw.Write(GPSSzelesseg);
                bw.Write(GPSHosszusag);
                bw.Write(GPSMuholdakSzama);
                // The masks are written raw. The bool flags derived from them are not serialized,
                // and FromBytes rebuilds them.
                bw.Write(Allapot);
                bw.Write(Error);
                bw.Write(Riasztas);
                bw.Write(Kilometerora);
                bw.Write(Template);
                // The timestamp uses MicroDateTime's own byte form, which FromBytes reads back
                // through MicroDateTime and ToDateTime.
                bw.Write(new MicroDateTime(DTUtolsoMozgas).ToBytes());
                bw.Write(MaxFileSzam);
                // The whole array is written, so its length shifts every field after it.
                bw.Write(Fenntartott);
                bw.Write(MozgasIntenzitas);
                bw.Write(W1Homerseklet);
                bw.Write(AT30Homerseklet);
                bw.Write(Szintjel1);
                bw.Write(AnalogMultiIn0);
                bw.Write(AnalogMultiIn1);
                bw.Write(AnalogFeny);
                bw.Write(FrekvenciaMultiIn0);
                bw.Write(FrekvenciaMultiIn1);
                bw.Write(MultiIn);
                // W1Homerseklet and Szintjel1 are written a second time here. FromBytes reads this
                // pair back into the same two fields after the first pair.
                bw.Write(W1Homerseklet);
                bw.Write(Szintjel1);

                //Sofőr mező kitöltése
                if (Sofor.Length < Kullancs3DisplayStatusBasePacket.SoforLength) bw.Write((byte)Sofor.Length); else bw.Write((byte)Kullancs3DisplayStatusBasePacket.SoforLength);
                // The length byte just written counts characters, capped at 64. Code page 1250 is
                // single-byte, so that count equals the encoded byte count. The buffer is always
                // 64 bytes: shorter names are zero-padded and longer ones truncated. Example: a
                // 5-character name writes 5, then 5 bytes and 59 zeros, while a 70-character name
                // writes 64 and its first 64 bytes.
                byte[] bytSofor = new byte[Kullancs3DisplayStatusBasePacket.SoforLength];
                byte[] bytes = Encoding.GetEncoding(1250).GetBytes(Sofor);
                int length = bytSofor.Length;
                if (bytes.Length < length) length = bytes.Length;
                Buffer.BlockCopy(bytes, 0, bytSofor, 0, length);
                bw.Write(bytSofor);

                bw.Flush();
                // ToArray copies only the bytes written, not the stream's whole internal array.
                ret = ms.ToArray();
            }
            return ret;
        }
        #endregion

        #region FromBytes
        /// <summary>
        /// A csomag bájtjainak beolvasására szolgáló metódus.
        /// </summary>
        /// <param name="data">A feldolgozandó bájtok.</param>
        public override void FromBytes(byte[] data)
        {
            // Only MinSize is checked up front. The remaining fields are read as the stream
            // advances.
            int actLength = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Nothing has been decoded yet when this throws, so the instance keeps its previous
            // values.
            if (data.Length < actLength)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                // Values are read straight into backing fields by ref, which bypasses the setters,
                // so these reads raise no OnPropertyChanged. Only DTUtolsoMozgas, Sofor and the
                // setter calls at the end notify.
                BinaryReader br = new BinaryReader(ms);
                /*EGYES és HALÓZAT*/
                Packets.ReadFromReader(br, ref _isGSMTap);
                Packets.ReadFromReader(br, ref _isGSMSorosPortiKommunikacio);
                Packets.ReadFromReader(br, ref _isGSMPinKodOk);
                Packets.ReadFromReader(br, ref _isGSMKapcsolat);
                Packets.ReadFromReader(br, ref _isGSMSMSFogadas);
                Packets.ReadFromReader(br, ref _isGPRSKapcsolat);
                Packets.ReadFromReader(br, ref _isGSMSzerverKommunikacio);
                Packets.ReadFromReader(br, ref _gsmTereroSzazalek);
                Packets.ReadFromReader(br, ref _akkuSzintSzazalek);
                Packets.ReadFromReader(br, ref _gpsSebessegKMH);
                Packets.ReadFromReader(br, ref _gpsSzelesseg);
                Packets.ReadFromReader(br, ref _gpsHosszusag);
                Packets.ReadFromReader(br, ref _gpsMuholdakSzama);
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _riasztas);
                Packets.ReadFromReader(br, ref _kilometerora);
                Packets.ReadFromReader(br, ref _template);
                MicroDateTime mdt = new MicroDateTime();
                // Reads the timestamp's byte form, converts it back with ToDateTime and assigns it
                // through the setter.
                Packets.ReadFromReaderCheckLength(br, (IPacket)mdt);
                DTUtolsoMozgas = mdt.ToDateTime();
                Packets.ReadFromReader(br, ref _maxFileSzam);
                Packets.ReadFromReader(br, ref _fenntartott);
                /*MEASURE 128*/
                Packets.ReadFromReaderCheckLength(br, ref _mozgasIntenzitas);
                Packets.ReadFromReaderCheckLength(br, ref _w1Homerseklet);
                Packets.ReadFromReaderCheckLength(br, ref _at30Homerseklet);
                Packets.ReadFromReaderCheckLength(br, ref _szintjel1);
                Packets.ReadFromReaderCheckLength(br, ref _analogMultiIn0);
                Packets.ReadFromReaderCheckLength(br, ref _analogMultiIn1);
                Packets.ReadFromReaderCheckLength(br, ref _analogFeny);
                Packets.ReadFromReaderCheckLength(br, ref _frekvenciaMultiIn0);
                Packets.ReadFromReaderCheckLength(br, ref _frekvenciaMultiIn1);
                Packets.ReadFromReaderCheckLength(br, ref _multiIn);
                // This second pair overwrites the values read just above, so the later copy in the
                // layout wins.
                Packets.ReadFromReaderCheckLength(br, ref _w1Homerseklet);
                Packets.ReadFromReaderCheckLength(br, ref _szintjel1);
                /*FULL*/
                Byte length = 0;
                // Driver length byte. It must not exceed SoforLength, because BlockCopy below
                // takes that many bytes from a 64-byte buffer and throws ArgumentException if
                // asked for more.
                Packets.ReadFromReaderCheckLength(br, ref length);
                // This local shadows the Sofor property, which is why the assignment below uses
                // this.Sofor.
                Byte[] Sofor = new byte[Kullancs3DisplayStatusBasePacket.SoforLength];
                Packets.ReadFromReaderCheckLength(br, ref Sofor);
                // Only the first length bytes are decoded, which drops the zero padding: a length
                // of 5 keeps 5 bytes out of 64.
                byte[] bytSofor = new byte[length];
                Buffer.BlockCopy(Sofor, 0, bytSofor, 0, length);
                this.Sofor = Encoding.GetEncoding(1250).GetString(bytSofor);

                // Decoding runs last, once every raw field is in place: the flags from the three
                // masks first, then the two texts that read those flags. The antenna fault uses
                // this instance's existing _isKulsoAntenna, because the byte form does not carry
                // it.
                _refreshAllapot();
                _refreshError();
                _refreshRiasztas();
                _setErrorString();
                _setGSMSTatuszString();
            }
        }

        #endregion
    }
}
