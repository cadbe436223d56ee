/*
 * Holds the display-side view of the device status: change-notifying properties for the GSM flags,
 * signal percentage, error, alarm and state words, supply value and file count, plus flags and
 * texts derived from those words. It can be filled in three ways: from a parsed full status packet
 * through RefreshFromFullStatusPacket, from another instance of this class through Refresh (which
 * Copy uses), or from raw bytes through FromBytes. In each path the packed words are stored first,
 * and the private _refresh methods then split them into bool flags and a mode text. Where the
 * error and GSM text builders are called, they read those flags, so they must run after them.
 * ToBytes writes the stored values in the same order that FromBytes reads them back.
 */
#region Using

using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

#endregion

// ReSharper disable CheckNamespace
namespace TalsaTix.Devices.RTKSentinelRemoteCan {
    // ReSharper restore CheckNamespace
    public class RTKSentinelRemoteCanDisplayStatusBasePacket : AStatusBasePacket {
        #region Properties

        /// <summary>
        /// Smallest byte count FromBytes accepts, returned by GetSizeFromBytes.
        /// </summary>
        public static int MinSize = 26;
        /// <summary>
        /// Returned by GetSize and used as the initial stream capacity in ToBytes; it starts equal
        /// to MinSize and, as a public static field, is shared by every instance.
        /// </summary>
        public static int Size = MinSize;

        /// <summary>
        /// Error flags taken from bits 0, 1 and 2 of the inherited _error word by _refreshError.
        /// </summary>
        private bool _isRTCHiba;
        private bool _isFlashHiba;
        private bool _isCanHiba;

        /// <summary>
        /// GSM stage flags, copied from another packet or read as single values by FromBytes;
        /// _setGSMSTatuszString turns each one into one line of text.
        /// </summary>
        private bool _isGSMTap;
        private bool _isGSMSorosPortiKommunikacio;
        private bool _isGSMPinKodOk;
        private bool _isGSMKapcsolat;
        private bool _isGSMSMSFogadas;
        private bool _isGPRSKapcsolat;
        private bool _isGSMSzerverKommunikacio;

        /// <summary>
        /// Input and output flags unpacked from bits 0 to 3 of _allapot by _refreshAllapot.
        /// </summary>
        private bool _in0;

        private bool _in1;

        private bool _out1;

        private bool _out2;

        /// <summary>
        /// Mode taken from bits 4 and 5 of _allapot, so it only ranges from 0 to 3.
        /// </summary>
        private byte _uzemmod;

        /// <summary>
        /// Mode name chosen in _refreshAllapot; it is empty for mode 3.
        /// </summary>
        private string _uzemmodString;
        private ushort _tapfeszultseg;
        private byte _gsmTereroSzazalek;
        /// <summary>
        /// Alarm word; its low three bits drive IsHivasRiasztas, IsIn0Riasztas and IsIn1Riasztas.
        /// </summary>
        private uint _riasztas;
        /// <summary>
        /// Multi-line GSM text, either built by _setGSMSTatuszString or copied as is from another
        /// packet in Refresh.
        /// </summary>
        private string _gsmStatuszString;
        private uint _allapot;
        /// <summary>
        /// Set by Refresh and FromBytes only; RefreshFromFullStatusPacket leaves it unchanged.
        /// </summary>
        private uint _maxFileSzam;
        private bool _isHivasRiasztas;
        private bool _isIn0Riasztas;
        private bool _isIn1Riasztas;
        #region Error
        /// <summary>
        /// Like the other setters here, it returns early when the value is unchanged, so
        /// OnPropertyChanged fires only on a real change.
        /// </summary>
        public bool IsRTCHiba {
            get { return _isRTCHiba; }
            set {
                if (_isRTCHiba == value) return;
                _isRTCHiba = value; OnPropertyChanged("IsRTCHiba");
            }
        }

        public  bool IsFlashHiba {
            get { return _isFlashHiba; }
            set {
                if (_isFlashHiba == value) return;
                _isFlashHiba = value; OnPropertyChanged("IsFlashHiba");
            }
        }

        public  bool IsCanHiba {
            get { return _isCanHiba; }
            set {
                if (_isCanHiba == value) return;
                _isCanHiba = value; OnPropertyChanged("IsCanHiba");
            }
        }
        #endregion

        #region Allapot
        public  bool IsGSMTap {
            get { return _isGSMTap; }
            set {
                if (_isGSMTap == value) return;
                _isGSMTap = value; OnPropertyChanged("IsGSMTap");
            }
        }
        public bool IsGSMSorosPortiKommunikacio {
            get { return _isGSMSorosPortiKommunikacio; }
            set {
                if (_isGSMSorosPortiKommunikacio == value) return;
                _isGSMSorosPortiKommunikacio = value; OnPropertyChanged("IsGSMSorosPortiKommunikacio");
            }
        }
        public bool IsGSMPinKodOk {
            get { return _isGSMPinKodOk; }
            set {
                if (_isGSMPinKodOk == value) return;
                _isGSMPinKodOk = value; OnPropertyChanged("IsGSMPinKodOk");
            }
        }
        public bool IsGSMKapcsolat {
            get { return _isGSMKapcsolat; }
            set {
                if (_isGSMKapcsolat == value) return;
                _isGSMKapcsolat = value; OnPropertyChanged("IsGSMKapcsolat");
            }
        }
        public bool IsGSMSMSFogadas {
            get { return _isGSMSMSFogadas; }
            set {
                if (_isGSMSMSFogadas == value) return;
                _isGSMSMSFogadas = value; OnPropertyChanged("IsGSMSMSFogadas");
            }
        }
        public  bool IsGPRSKapcsolat {
            get { return _isGPRSKapcsolat; }
            set {
                if (_isGPRSKapcsolat == value) return;
                _isGPRSKapcsolat = value; OnPropertyChanged("IsGPRSKapcsolat");
            }
        }
        public bool IsGSMSzerverKommunikacio {
            get { return _isGSMSzerverKommunikacio; }
            set {
                if (_isGSMSzerverKommunikacio == value) return;
                _isGSMSzerverKommunikacio = value; OnPropertyChanged("IsGSMSzerverKommunikacio");
            }
        }
        public bool In0 {
            get { return _in0; }
            set {
                if (_in0 == value) return;
                _in0 = value;OnPropertyChanged("In0");
            }
        }

        public bool In1 {
            get { return _in1; }
            set {
                if (_in1 == value) return;
                _in1 = value;OnPropertyChanged("In1");
            }
        }

        public bool Out1 {
            get { return _out1; }
            set {
                if (_out1 == value) return;
                _out1 = value;OnPropertyChanged("Out1");
            }
        }

        public bool Out2 {
            get { return _out2; }
            set {
                if (_out2 == value) return;
                _out2 = value;OnPropertyChanged("Out2");
            }
        }

        public byte Uzemmod {
            get { return _uzemmod; }
            set {
                if (_uzemmod == value) return;
                _uzemmod = value;OnPropertyChanged("Uzemmod");
            }
        }

        public  string UzemmodString {
            get { return _uzemmodString; }
            set {
                if (_uzemmodString == value) return;
                _uzemmodString = value; OnPropertyChanged("UzemmodString");
            }
        }

        #endregion

        #region

        public ushort Tapfeszultseg {
            get { return _tapfeszultseg; }
            set {
                if (_tapfeszultseg == value) return;
                _tapfeszultseg = value; OnPropertyChanged("Tapfeszultseg");
            }
        }

        public byte GSMTereroSzazalek {
            get { return _gsmTereroSzazalek; }
            set {
                if (_gsmTereroSzazalek == value) return;
                _gsmTereroSzazalek = value; OnPropertyChanged("GSMTereroSzazalek");
            }
        }
        #endregion
        #region Riasztas
        /// <summary>
        /// Announces Riasztas only when it changes, but raises the RiasztasBitString change on
        /// every set, even when the value is the same.
        /// </summary>
        public uint Riasztas {
            get { return _riasztas; }
            set {
                if (_riasztas != value) {
                    _riasztas = value; OnPropertyChanged("Riasztas");
                }
                OnPropertyChanged("RiasztasBitString");
            }
        }

        /// <summary>
        /// Binary text of the alarm word padded with zeros to at least nine digits, e.g. 5 gives
        /// "000000101"; PadLeft never shortens a longer value.
        /// </summary>
        public string RiasztasBitString {
            get { return Convert.ToString(_riasztas, 2).PadLeft(9, '0'); }
        }

        public string GSMStatuszString {
            get { return _gsmStatuszString; }
            set {
                if (_gsmStatuszString == value) return;
                _gsmStatuszString = value; OnPropertyChanged("GSMStatuszString");
            }
        }
        #endregion
        #region Allapot

        /// <summary>
        /// Like Riasztas, it always raises the change for its bit string, while Allapot itself is
        /// only announced on a real change.
        /// </summary>
        public uint Allapot {
            get { return _allapot; }
            set {
                if (_allapot != value) {
                    _allapot = value; OnPropertyChanged("Allapot");
                }
                OnPropertyChanged("AllapotBitString");
            }
        }

        /// <summary>
        /// Eight-digit padded binary form, e.g. 0x15 gives "00010101".
        /// </summary>
        public string AllapotBitString {
            get { return Convert.ToString(_allapot, 2).PadLeft(8, '0'); }
        }

        #endregion

        public uint MaxFileSzam {
            get { return _maxFileSzam; }
            set {
                if (_maxFileSzam == value) return;
                _maxFileSzam = value; OnPropertyChanged("MaxFileSzam");
            }
        }

        #region Riasztas
        //Hivás érkezett riasztás
        public bool IsHivasRiasztas {
            get { return _isHivasRiasztas; }
            set {
                if (_isHivasRiasztas == value) return;
                _isHivasRiasztas = value;OnPropertyChanged("IsHivasRiasztas");
            }
        }
        //Be0 riasztás volt
        public bool IsIn0Riasztas {
            get { return _isIn0Riasztas; }
            set {
                if (_isIn0Riasztas == value) return;
                _isIn0Riasztas = value;OnPropertyChanged("IsIn0Riasztas");
            }
        }
        //Be1 riasztás volt
        public bool IsIn1Riasztas {
            get { return _isIn1Riasztas; }
            set {
                if (_isIn1Riasztas == value) return;
                _isIn1Riasztas = value;OnPropertyChanged("IsIn1Riasztas");
            }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Starts the three texts as empty strings so they are not null before the first refresh.
        /// </summary>
        public RTKSentinelRemoteCanDisplayStatusBasePacket() {
            ErrorString = "";GSMStatuszString = "";UzemmodString = "";
        }

        /// <summary>
        /// Runs the default constructor first so the texts are non-null, then copies everything
        /// from the full status packet.
        /// </summary>
        public RTKSentinelRemoteCanDisplayStatusBasePacket(DateTime dt, RTKSentinelRemoteCanFullStatusPacket pfsp)
            : this() {
            RefreshFromFullStatusPacket(pfsp);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Splits _allapot: bit 0 In0, bit 1 In1, bit 2 Out1, bit 3 Out2, bits 4 and 5 the mode.
        /// For example, 0x15 (binary 0001 0101) gives In0 true, In1 false, Out1 true, Out2 false
        /// and mode 1, "GSDisplay".
        /// </summary>
        private void _refreshAllapot() {
            In0 = (_allapot & 0x01) != 0;
            In1 = (_allapot & 0x02) != 0;
            Out1 = (_allapot & (1 << 2)) != 0;
            Out2 = (_allapot & (1 << 3)) != 0;
            Uzemmod = (byte)((Allapot & 0x30) >> 4);
            switch (Uzemmod) {
                case 0:UzemmodString = "Normál";break;
                case 1:UzemmodString = "GSDisplay";break;
                case 2:UzemmodString = "Diagnosztika";break;
                // Only mode 3 reaches this branch, because the 0x30 mask followed by the shift
                // leaves 0 to 3.
                default:UzemmodString = "";break;
            }
        }
        /// <summary>
        /// Sets the three error flags from the low bits of the inherited _error; any higher bits
        /// are ignored.
        /// </summary>
        private void _refreshError() {
            IsRTCHiba = (_error & 0x01) != 0;
            IsFlashHiba = (_error & 0x02) != 0;
            IsCanHiba = (_error & 0x04) != 0;
        }
        /// <summary>
        /// Sets the three alarm flags from bits 0 to 2 of _riasztas, e.g. 6 sets IsIn0Riasztas and
        /// IsIn1Riasztas only.
        /// </summary>
        private void _refreshRiasztas() {
            IsHivasRiasztas = (_riasztas & 0x01) != 0;
            IsIn0Riasztas = (_riasztas & 0x02) != 0;
            IsIn1Riasztas = (_riasztas & 0x04) != 0;
        }
        /// <summary>
        /// Copies every stored value from another instance of this class; the cast throws
        /// InvalidCastException for any other AStatusBasePacket type. The derived flags are
        /// recomputed from the copied words, while the error and GSM texts are taken over as they
        /// are instead of being rebuilt.
        /// </summary>
        public override void Refresh(AStatusBasePacket s) {
            var pbsbp = (RTKSentinelRemoteCanDisplayStatusBasePacket)s;
            IsGSMTap = pbsbp.IsGSMTap;
            IsGSMSorosPortiKommunikacio = pbsbp.IsGSMSorosPortiKommunikacio;
            IsGSMPinKodOk = pbsbp.IsGSMPinKodOk;
            IsGSMKapcsolat = pbsbp.IsGSMKapcsolat;
            IsGSMSMSFogadas = pbsbp.IsGSMSMSFogadas;
            IsGPRSKapcsolat = pbsbp.IsGPRSKapcsolat;
            IsGSMSzerverKommunikacio = pbsbp.IsGSMSzerverKommunikacio;
            GSMTereroSzazalek = pbsbp.GSMTereroSzazalek;
            // The error word is assigned before _refreshError, which reads it; Riasztas and
            // Allapot follow the same set-then-split order below.
            Error = pbsbp.Error;
            _refreshError();
            //Értéke a RefreshError után jön
            ErrorString = pbsbp.ErrorString;
            Riasztas = pbsbp.Riasztas;
            _refreshRiasztas();
            GSMStatuszString = pbsbp.GSMStatuszString;
            MaxFileSzam = pbsbp.MaxFileSzam;
            Allapot = pbsbp.Allapot;
            _refreshAllapot();
            Tapfeszultseg = pbsbp.Tapfeszultseg;
        }

        /// <summary>
        /// Creates a new instance holding the same values by running its Refresh against this
        /// object.
        /// </summary>
        public override AStatusBasePacket Copy() {
            var pbsbp = new RTKSentinelRemoteCanDisplayStatusBasePacket();
            pbsbp.Refresh(this);
            return pbsbp;
        }

        /// <summary>
        /// Copies from a parsed full status packet. Its byte-wide Allapot, Error and Riasztas are
        /// widened into this class's larger words, and each word is split by the matching _refresh
        /// method right after it is set.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(RTKSentinelRemoteCanFullStatusPacket sbp) {
            IsGSMTap = sbp.IsGSMTap;
            IsGSMSorosPortiKommunikacio = sbp.IsGSMSorosPortiKommunikacio;
            IsGSMPinKodOk = sbp.IsGSMPinKodOk;
            IsGSMKapcsolat = sbp.IsGSMKapcsolat;
            IsGSMSMSFogadas = sbp.IsGSMSMSFogadas;
            IsGPRSKapcsolat = sbp.IsGPRSKapcsolat;
            IsGSMSzerverKommunikacio = sbp.IsGSMSzerverKommunikacio;
            GSMTereroSzazalek = sbp.GSMTereroSzazalek;
            Allapot = sbp.Allapot;
            _refreshAllapot();
            Error = sbp.Error;
            _refreshError();
            //Értéke a RefreshError után jön
            _setErrorString();
            // Both text builders read the flags set above, so they must come after the GSM flag
            // copies and _refreshError.
            _setGSMSTatuszString();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
            Tapfeszultseg = sbp.Tapfeszultseg;
        }

        /// <summary>
        /// Always reports no error, whatever the error flags hold; GetError likewise always returns
        /// 0.
        /// </summary>
        public override bool IsError {
            get { return false; }
        }

        public override uint GetError() {
            return 0;
        }

        /// <summary>
        /// Adds one line for each error flag that is set, in RTC, Flash, CAN order, then removes
        /// the last character of the final line break. With no flag set, the text stays empty and
        /// the Length check skips the removal.
        /// </summary>
        private void _setErrorString() {
            var sb = new StringBuilder();
            if (IsRTCHiba) sb.AppendLine("RTC hiba");
            if (IsFlashHiba) sb.AppendLine("Flash hiba");
            if (IsCanHiba) sb.AppendLine("CAN hiba");
            ErrorString = sb.ToString();
            if (ErrorString.Length>0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        /// <summary>
        /// Always produces seven lines, one per GSM flag, each stating whether that condition is
        /// present or missing, then removes the last character as _setErrorString does.
        /// </summary>
        private void _setGSMSTatuszString() {
            var sb = new StringBuilder();
            if (IsGSMTap) sb.AppendLine("Van gsm táp");else sb.AppendLine("Nincs gsm táp");
            if (IsGSMSorosPortiKommunikacio) sb.AppendLine("Van gsm soros porti kommunikáció");else sb.AppendLine("Nincs gsm soros porti kommunikáció");
            if (IsGSMPinKodOk) sb.AppendLine("GSM PIN kód rendben");else sb.AppendLine("GSM PIN kód nem megfelelő");
            if (IsGSMKapcsolat) sb.AppendLine("GSM hálózatra felcsatlakozott");else sb.AppendLine("GSM hálózatra nincs felcsatlakozva");
            if (IsGSMSMSFogadas) sb.AppendLine("SMS fogadásra képes");else sb.AppendLine("SMS fogadásra nem képes");
            if (IsGPRSKapcsolat) sb.AppendLine("Van GPRS kapcsolat");else sb.AppendLine("Nincs GPRS kapcsolat");
            if (IsGSMSzerverKommunikacio) sb.AppendLine("Van kommunikáció a szerverrel");else sb.AppendLine("Nincs kommunikáció a szerverrel");
            GSMStatuszString = sb.ToString();
            if (GSMStatuszString.Length > 0)
                GSMStatuszString = GSMStatuszString.Remove(GSMStatuszString.Length - 1);
        }
        
        public override int GetSize() {
            return Size;
        }

        // Megadja hogy melyik méretet kell visszaadnia a GetSize() metódusnak a FromBytes-ból létrehozott csomag esetén.
        public override int GetSizeFromBytes() {
            // FromBytes rejects arrays shorter than this value.
            return MinSize;
        }

        /// <summary>
        /// Writes the seven GSM flags, the signal percentage, the Allapot, Error, Riasztas and
        /// MaxFileSzam words, and the supply value, in exactly the order FromBytes reads them. The
        /// derived flags and texts are not written; the receiver rebuilds them.
        /// </summary>
        public override byte[] ToBytes() {
            using (var ms = new MemoryStream(GetSize())) {
                var bw = new BinaryWriter(ms);

                bw.Write(IsGSMTap);
                bw.Write(IsGSMSorosPortiKommunikacio);
                bw.Write(IsGSMPinKodOk);
                bw.Write(IsGSMKapcsolat);
                bw.Write(IsGSMSMSFogadas);
                bw.Write(IsGPRSKapcsolat);
                bw.Write(IsGSMSzerverKommunikacio);
                bw.Write(GSMTereroSzazalek);
                bw.Write(Allapot);
                bw.Write(Error);
                bw.Write(Riasztas);
                bw.Write(MaxFileSzam);
                bw.Write(Tapfeszultseg);
                
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        /// <summary>
        /// Parses the layout that ToBytes writes. Raw values go straight into the backing fields
        /// through ref, so those fields raise no change notification. The refresh and text calls at
        /// the end then set the derived flags and texts through their setters, which do notify. Any
        /// bytes after the last value read are ignored.
        /// </summary>
        public override void FromBytes(byte[] data) {
            int s = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Null and short arrays are rejected here, before any field is overwritten.
            if (data.Length < s) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref _isGSMTap);
                Packets.ReadFromReader(br, ref _isGSMSorosPortiKommunikacio);
                Packets.ReadFromReader(br, ref _isGSMPinKodOk);
                Packets.ReadFromReader(br, ref _isGSMKapcsolat);
                Packets.ReadFromReader(br, ref _isGSMSMSFogadas);
                Packets.ReadFromReader(br, ref _isGPRSKapcsolat);
                Packets.ReadFromReader(br, ref _isGSMSzerverKommunikacio);
                Packets.ReadFromReader(br, ref _gsmTereroSzazalek);
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _riasztas);
                Packets.ReadFromReader(br, ref _maxFileSzam);
                Packets.ReadFromReader(br, ref _tapfeszultseg);

                // These run only after every raw value has been read, since each one works only
                // from the stored words.
                _refreshAllapot();
                _refreshError();
                _refreshRiasztas();
                // The texts are built last because they read the flags set by the three calls
                // above.
                _setErrorString();
                _setGSMSTatuszString();
            }
        }

        #endregion
    }
}
