/*
 * Turns a compact weather station status message into raw public byte fields plus derived
 * properties that raise change events. FromBytes reads the alarm, error and state bytes, then a
 * packed GSM byte and the battery value. After each raw read it recomputes the matching derived
 * values. The error byte becomes three fault flags, and the GSM byte becomes a signal percentage
 * and a link stage, which expands into seven cumulative flags. Serialization is one-way: ToBytes
 * throws, and GetSize and GetSizeFromBytes just return the shared static sizes.
 */
using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Classes;

namespace TalsaTix.Devices.WeatherStation
{
    public partial class WeatherStationFullStatusPacket : EntityBase, ILog, IPacket
    {
        #region Attributes

        /// <summary>
        /// Wire size: 3 single bytes (Riasztas, Error, Allapot), 1 packed GSM byte and 1 more,
        /// although AkkuFeszultseg read last is a 2-byte ushort.
        /// </summary>
        public static int MinSize = 3 + 1 + 1 + 1;
        /// <summary>
        /// Size and MinSize are static and settable, so they are shared by every instance; changing
        /// either one changes what GetSize and GetSizeFromBytes return for all packets.
        /// </summary>
        public static int Size = MinSize;
        /// <summary>
        /// These public fields are filled by reference in FromBytes; assigning them directly raises
        /// no change event and does not update the derived flags until FromBytes runs again.
        /// </summary>
        public byte Riasztas;
        public byte Error;
        public byte Allapot;
        /// <summary>
        /// Holds the undecoded packed byte; its decoded parts are kept separately in
        /// GSMTereroSzazalek and GSMStatusz.
        /// </summary>
        public byte GSMStatuszTerero;
        /// <summary>
        /// Read last in FromBytes and stored as received, with no scaling or derived property.
        /// </summary>
        public ushort AkkuFeszultseg;

        /// <summary>
        /// Backing fields for the derived flags; in this class they change only through the
        /// property setters, which FromBytes reaches through the refresh helpers.
        /// </summary>
        private bool _isRTCHiba;
        private bool _isFlashHiba;
        private bool _isCR1000Hiba;
        private bool _isGSMTap;
        private bool _isGSMSorosPortiKommunikacio;
        private bool _isGSMPinKodOk;
        private bool _isGSMKapcsolat;
        private bool _isGSMSMSFogadas;
        private bool _isGPRSKapcsolat;
        private bool _isGSMSzerverKommunikacio;
        /// <summary>
        /// After FromBytes, _gsmStatusz is in 0..7 because of the 3-bit mask, and
        /// _gsmTereroSzazalek is in 0..100 because of the clamp in ConvertGSMTerero.
        /// </summary>
        private byte _gsmStatusz;
        private byte _gsmTereroSzazalek;
       
        #endregion

        /// <summary>
        /// A new instance has every field zero or false and Adat null until FromBytes succeeds.
        /// </summary>
        public WeatherStationFullStatusPacket()
        {
        }
        
        #region Properties
       
        /// <summary>
        /// Adat is assigned only after a parse completes, so if FromBytes throws, it keeps its
        /// previous value.
        /// </summary>
        public byte[] Adat { get; set; }

        /// <summary>
        /// Like every flag property below, the setter compares first and raises OnPropertyChanged
        /// only when the value actually changes, so repeated refreshes with equal data stay silent.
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

        public bool IsCR1000Hiba
        {
            get { return _isCR1000Hiba; }
            set
            {
                if (_isCR1000Hiba != value)
                {
                    _isCR1000Hiba = value;
                    OnPropertyChanged("IsCR1000Hiba");
                }
            }
        }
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

        /// <summary>
        /// Setting GSMStatusz does not update the seven stage flags by itself; _refreshGSMAllapot
        /// has to run afterwards, as FromBytes does.
        /// </summary>
        public byte GSMStatusz
        {
            get { return _gsmStatusz; }
            set
            {
                if (_gsmStatusz != value)
                {
                    _gsmStatusz = value;
                    OnPropertyChanged("GSMStatusz");
                }
            }
        }

        /// <summary>
        /// Holds the result of ConvertGSMTerero, not the raw 0..31 level.
        /// </summary>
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

        #endregion

        #region Methods

        /// <summary>
        /// Maps the 5-bit signal level 0..31 to a percentage, clamping above 31; e.g. 15 gives
        /// 15/31*100 = 48.38, truncated to 48, and 31 gives 100.
        /// </summary>
        public static byte ConvertGSMTerero(byte val)
        {
            // FromBytes already masks the level to 0..31, so the clamp matters only for direct
            // callers; any value from 32 to 255 gives 100.
            if (val > 31) val = 31;
            // The division is done in double, then the cast truncates; e.g. 1 gives 3.22, stored
            // as 3.
            return (byte)(val / 31.0 * 100.0);
        }

        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Error bit 0 is the RTC fault, bit 1 the flash fault, bit 2 the CR1000 fault; higher
            // bits are ignored.
            IsRTCHiba = (Error & (1 << 0)) > 0;
            IsFlashHiba = (Error & (1 << 1)) > 0;
            IsCR1000Hiba = (Error & (1 << 2)) > 0;
        }

        private void _refreshAllapot()
        {
        }

        /// <summary>
        /// GSMStatusz is a stage counter: every stage up to the reported value counts as reached,
        /// so value 3 sets power, serial port and PIN OK, and 7 sets all seven flags.
        /// </summary>
        private void _refreshGSMAllapot()
        {
            // All flags are cleared first so a lower status after a higher one does not leave
            // stale true values.
            IsGSMTap = false;
            IsGSMSorosPortiKommunikacio = false;
            IsGSMPinKodOk = false;
            IsGSMKapcsolat = false;
            IsGSMSMSFogadas = false;
            IsGPRSKapcsolat = false;
            IsGSMSzerverKommunikacio = false;

            // The chain is tested from the highest stage down and only the first matching branch
            // runs; stage 0 matches nothing and leaves every flag false, and a directly set value
            // above 7 behaves like 7.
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

        public string ToStringAll()
        {
            // Prints the three raw bytes as numbers, not the decoded flags, with a trailing
            // separator after the last item.
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; ", Riasztas, Error, Allapot);
        }
        #endregion

        /// <summary>
        /// Independent of instance data, since it returns the shared static Size.
        /// </summary>
        public virtual int GetSize()
        {
            return Size;
        }

        public virtual int GetSizeFromBytes()
        {
            return MinSize;
        }
        /// <summary>
        /// Because of this throw, the packet can only be parsed, never written back.
        /// </summary>
        public virtual byte[] ToBytes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Parses the compact device status; only MinSize bytes are checked, so data shorter than
        /// the ushort read at the end makes the reader throw.
        /// </summary>
        public virtual void FromBytes(byte[] data)
        {
            // The minimum comes from the virtual GetSizeFromBytes, so a derived class can change
            // the length check without overriding FromBytes.
            int len = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < len)
                throw new PacketException("A 'data' mérete túl kicsi.");
            using (var stream = new MemoryStream(data))
            {
                var rd = new BinaryReader(stream);
                // Each read advances the same reader, so the order of these calls is the wire
                // order.
                Packets.ReadFromReader(rd, ref Riasztas);
                Packets.ReadFromReader(rd, ref Error);
                Packets.ReadFromReader(rd, ref Allapot);
                // The flag refreshes run after the three raw bytes are read because they derive
                // from Riasztas, Error and Allapot.
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();
                // The packed byte holds the signal level in bits 0..4 (mask 31) and the link stage
                // in bits 5..7 (mask 224 shifted by 5, range 0..7); e.g. 0xE5 gives level 5 and
                // stage 7.
                Packets.ReadFromReader(rd, ref GSMStatuszTerero);
                GSMTereroSzazalek = WeatherStationFullStatusPacket.ConvertGSMTerero((byte)(GSMStatuszTerero & 31));
                GSMStatusz = (byte)((GSMStatuszTerero & 224) >> 5);
                _refreshGSMAllapot();

                // The battery value is read only after the GSM flags are refreshed, because it
                // follows the packed GSM byte in the stream.
                Packets.ReadFromReader(rd, ref AkkuFeszultseg);
            }
            // Keeps the original byte array as received, not a copy.
            Adat = data;
        }
    }
}
