/*
 * Parses the device's six-byte full status message and exposes both its raw values and the flags
 * derived from them. FromBytes reads one byte each for the alarm, error and state words, then a
 * combined GSM byte and a two-byte supply value. After the words are read, the private _refresh
 * methods unpack their bits into change-notifying bool properties and a mode text. The combined
 * GSM byte is split into a signal strength, which ConvertGSMTerero scales to a percentage, and a
 * stage number, which _refreshGSMAllapot expands into seven cumulative flags. The display status
 * packet copies these results through its RefreshFromFullStatusPacket method.
 */
#region Using

using System;
using System.IO;
using TalsaTix.Communications;

#endregion

namespace TalsaTix.Devices.RTKSentinelRemoteCan {
    /// <summary>
    ///     Ez a csomag tartalmazza a legfrissebb eszköz adatokat
    /// </summary>
    public class RTKSentinelRemoteCanFullStatusPacket : Classes.EntityBase, ILog, IPacket {
        #region Properties

        /// <summary>
        /// Bytes FromBytes needs: three one-byte words, the GSM byte and a ushort, 1+1+1+1+2 = 6.
        /// </summary>
        public static int MinSize = 6;
        /// <summary>
        /// Returned by GetSize; as a public static field, it is shared by all instances.
        /// </summary>
        public static int Size = MinSize;

        /// <summary>
        /// Raw words that FromBytes fills; assigning these public fields directly raises no change
        /// notification and does not update the derived flags.
        /// </summary>
        public byte Riasztas;
        public byte Error;
        public byte Allapot;
        /// <summary>
        /// Packed GSM byte: the low five bits hold the signal strength and the high three bits hold
        /// the stage.
        /// </summary>
        public byte GSMStatuszTerero;
        public ushort Tapfeszultseg;

        /// <summary>
        /// Alarm flags from bits 0 to 2 of Riasztas, set by _refreshRiasztas.
        /// </summary>
        private bool _isHivasRiasztas;

        private bool _isIn0Riasztas;

        private bool _isIn1Riasztas;

        /// <summary>
        /// Error flags from bits 0 to 2 of Error, set by _refreshError.
        /// </summary>
        private bool _isRTCHiba;

        private bool _isFlashHiba;

        private bool _isCanHiba;

        /// <summary>
        /// GSM flags are never read from the data directly; they are derived from the stage number
        /// in GSMStatusz.
        /// </summary>
        private bool _isGSMTap;
        private bool _isGSMSorosPortiKommunikacio;
        private bool _isGSMPinKodOk;
        private bool _isGSMKapcsolat;
        private bool _isGSMSMSFogadas;
        private bool _isGPRSKapcsolat;
        private bool _isGSMSzerverKommunikacio;

        /// <summary>
        /// Input and output flags from bits 0 to 3 of Allapot.
        /// </summary>
        private bool _in0;

        private bool _in1;

        private bool _out1;

        private bool _out2;

        private byte _uzemmod;

        private string _uzemmodString;

        /// <summary>
        /// Stage number 0 to 7, taken from the top three bits of GSMStatuszTerero.
        /// </summary>
        private byte _gsmStatusz;
        /// <summary>
        /// Signal strength as a 0 to 100 percentage, produced by ConvertGSMTerero.
        /// </summary>
        private byte _gsmTereroSzazalek;
        #region Riasztas

        public  bool IsHivasRiasztas {
            get { return _isHivasRiasztas; }
            set {
                if (_isHivasRiasztas == value) return;
                _isHivasRiasztas = value;OnPropertyChanged("IsHivasRiasztas");
            }
        }

        public  bool IsIn0Riasztas {
            get { return _isIn0Riasztas; }
            set {
                if (_isIn0Riasztas == value) return;
                _isIn0Riasztas = value;OnPropertyChanged("IsIn0Riasztas");
            }
        }

        public  bool IsIn1Riasztas {
            get { return _isIn1Riasztas; }
            set {
                if (_isIn1Riasztas == value) return;
                _isIn1Riasztas = value;OnPropertyChanged("IsIn1Riasztas");
            }
        }

        #endregion

        #region Error

        public  bool IsRTCHiba {
            get { return _isRTCHiba; }
            set {
                if (_isRTCHiba == value) return;
                _isRTCHiba = value;OnPropertyChanged("IsRTCHiba");
            }
        }

        public  bool IsFlashHiba {
            get { return _isFlashHiba; }
            set {
                if (_isFlashHiba == value) return;
                _isFlashHiba = value;OnPropertyChanged("IsFlashHiba");
            }
        }

        public  bool IsCanHiba {
            get { return _isCanHiba; }
            set {
                if (_isCanHiba == value) return;
                _isCanHiba = value;OnPropertyChanged("IsCanHiba");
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
        public  bool IsGSMSorosPortiKommunikacio {
            get { return _isGSMSorosPortiKommunikacio; }
            set {
                if (_isGSMSorosPortiKommunikacio == value) return;
                _isGSMSorosPortiKommunikacio = value; OnPropertyChanged("IsGSMSorosPortiKommunikacio");
            }
        }
        public  bool IsGSMPinKodOk {
            get { return _isGSMPinKodOk; }
            set {
                if (_isGSMPinKodOk == value) return;
                _isGSMPinKodOk = value; OnPropertyChanged("IsGSMPinKodOk");
            }
        }
        public  bool IsGSMKapcsolat {
            get { return _isGSMKapcsolat; }
            set {
                if (_isGSMKapcsolat == value) return;
                _isGSMKapcsolat = value; OnPropertyChanged("IsGSMKapcsolat");
            }
        }
        public  bool IsGSMSMSFogadas {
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
        public  bool IsGSMSzerverKommunikacio {
            get { return _isGSMSzerverKommunikacio; }
            set {
                if (_isGSMSzerverKommunikacio == value) return;
                _isGSMSzerverKommunikacio = value; OnPropertyChanged("IsGSMSzerverKommunikacio");
            }
        }
        public  bool In0 {
            get { return _in0; }
            set {
                if (_in0 == value) return;
                _in0 = value;OnPropertyChanged("In0");
            }
        }

        public  bool In1 {
            get { return _in1; }
            set {
                if (_in1 == value) return;
                _in1 = value;OnPropertyChanged("In1");
            }
        }

        public  bool Out1 {
            get { return _out1; }
            set {
                if (_out1 == value) return;
                _out1 = value;OnPropertyChanged("Out1");
            }
        }

        public  bool Out2 {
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

        #region GSMStatusz

        public byte GSMStatusz {
            get{ return _gsmStatusz;}
            set {
                if (_gsmStatusz == value) return;
                _gsmStatusz = value; OnPropertyChanged("GSMStatusz");
            }
        }

        public  byte GSMTereroSzazalek {
            get { return _gsmTereroSzazalek; }
            set {
                if (_gsmTereroSzazalek == value) return;
                _gsmTereroSzazalek = value; OnPropertyChanged("GSMTereroSzazalek");
            }
        }
        #endregion
        
        /// <summary>
        /// The array last passed to FromBytes, stored by reference once reading has finished.
        /// </summary>
        public byte[] Adat { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Mode text starts empty so it is not null before the first parse.
        /// </summary>
        public RTKSentinelRemoteCanFullStatusPacket() {
            UzemmodString = "";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Caps the raw value at 31 and scales it to a percentage, truncating the fraction. For
        /// example, 16 gives 16/31*100 = 51.6, stored as 51, and 31 or above gives 100. FromBytes
        /// passes only five-bit values, so the cap only matters for other callers.
        /// </summary>
        public static byte ConvertGSMTerero(byte val) {
            if (val > 31) val = 31;
            return (byte) ((val / 31.0) * 100);
        }
        /// <summary>
        /// Tests each masked bit with &gt; 0, e.g. Riasztas 1 sets only IsHivasRiasztas.
        /// </summary>
        private void _refreshRiasztas() {
            IsHivasRiasztas = (Riasztas & 0x01) > 0;
            IsIn0Riasztas = (Riasztas & 0x02) > 0;
            IsIn1Riasztas = (Riasztas & 0x04) > 0;
        }
        /// <summary>
        /// Error byte 5 (binary 101), for example, sets IsRTCHiba and IsCanHiba but not
        /// IsFlashHiba.
        /// </summary>
        private void _refreshError() {
            IsRTCHiba = (Error & 1) > 0;
            IsFlashHiba = (Error & 2) > 0;
            IsCanHiba = (Error & 4) > 0;
        }
        /// <summary>
        /// Allapot bits 0..3 are In0, In1, Out1, Out2, and bits 4 and 5 hold the mode.
        /// </summary>
        private void _refreshAllapot() {
            In0 = (Allapot & 1) > 0;
            In1 = (Allapot & 2) > 0;
            Out1 = (Allapot & 4) > 0;
            Out2 = (Allapot & 8) > 0;
            // Only 0 to 3 can result; Allapot 0x30, for example, gives mode 3, which takes the
            // empty default text.
            Uzemmod = (byte) ((Allapot & 0x30) >> 4);
            switch (Uzemmod) {
                case 0:UzemmodString = "Normál";break;
                case 1:UzemmodString = "GSDisplay";break;
                case 2:UzemmodString = "Diagnosztika";break;
                default:UzemmodString = "";break;
            }
        }
        /// <summary>
        /// Sets the first GSMStatusz flags in a fixed order (power, serial link, PIN, network, SMS,
        /// GPRS, server), so each stage implies all earlier ones. For example, stage 3 sets
        /// IsGSMTap, IsGSMSorosPortiKommunikacio and IsGSMPinKodOk and leaves the rest false; stage
        /// 0 leaves all seven false.
        /// </summary>
        private void _refreshGSMAllapot() {
            // The reset is needed because the branches below only set flags to true; without it,
            // flags left true by an earlier, higher stage would stay on.
            IsGSMTap = false;IsGSMSorosPortiKommunikacio = false;IsGSMPinKodOk = false;IsGSMKapcsolat = false;
            IsGSMSMSFogadas = false;IsGPRSKapcsolat = false;IsGSMSzerverKommunikacio = false;
            // Stage 7 is the highest value the three-bit field can hold and turns on all seven
            // flags.
            if (GSMStatusz > 6) {//7
                IsGSMTap = true;IsGSMSorosPortiKommunikacio = true;IsGSMPinKodOk = true;IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;IsGPRSKapcsolat = true;IsGSMSzerverKommunikacio = true;
            }else if (GSMStatusz > 5) {//6
                IsGSMTap = true;IsGSMSorosPortiKommunikacio = true;IsGSMPinKodOk = true;IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;IsGPRSKapcsolat = true;
            }else if (GSMStatusz > 4) {//5
                IsGSMTap = true;IsGSMSorosPortiKommunikacio = true;IsGSMPinKodOk = true;IsGSMKapcsolat = true;
                IsGSMSMSFogadas = true;
            } else if (GSMStatusz > 3) {//4
                IsGSMTap = true;IsGSMSorosPortiKommunikacio = true;IsGSMPinKodOk = true;IsGSMKapcsolat = true;
            } else if (GSMStatusz > 2) {//3
                IsGSMTap = true;IsGSMSorosPortiKommunikacio = true;IsGSMPinKodOk = true;
            } else if (GSMStatusz > 1) {//2
                IsGSMTap = true;IsGSMSorosPortiKommunikacio = true;
            }else if (GSMStatusz > 0) {//1
                IsGSMTap = true;
            }
            
        }
        /// <summary>
        /// Visszaadja az eszköz statisztikáját egy sztringként.
        /// </summary>
        /// <returns>Az eszköz statisztikáájnak sztring reprezentációja.</returns>
        public string ToStringAll() {
            // Shows the raw Riasztas, Error and Allapot numbers, the signal percentage, the stage
            // number and the mode text.
            return string.Format("Riasztás: {0}; Hiba: {1}; Állapot: {2}; GSMSTérerő: {3}%; GSMStátusz: {4}; Uzemmod: {5}", Riasztas, Error, Allapot, GSMTereroSzazalek, GSMStatusz,UzemmodString);
        }
        public virtual int GetSize() {
            return Size;
        }

        // Megadja hogy melyik méretet kell visszaadnia a GetSize() metódusnak a FromBytes-ból létrehozott csomag esetén.
        public virtual int GetSizeFromBytes() {
            return MinSize;
        }

        public virtual byte[] ToBytes() {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the three one-byte words and unpacks them, then the GSM byte and the supply value;
        /// only the first six bytes are read and the rest is ignored.
        /// </summary>
        public virtual void FromBytes(byte[] data) {
            int s = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            // Arrays shorter than MinSize are rejected before anything is read, so on this error
            // the fields keep their previous values.
            if (data.Length < s) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var ms = new MemoryStream(data)) {
                var br = new BinaryReader(ms);
                Packets.ReadFromReader(br, ref Riasztas);
                Packets.ReadFromReader(br, ref Error);
                Packets.ReadFromReader(br, ref Allapot);
                // These run before the GSM byte is read because they depend only on the three
                // words already read.
                _refreshRiasztas();
                _refreshError();
                _refreshAllapot();
                Packets.ReadFromReader(br, ref GSMStatuszTerero);
                // For example, GSMStatuszTerero 0xE5 (binary 1110 0101) gives a raw strength of 5,
                // so 5/31*100 = 16.1, stored as 16, and stage 7.
                GSMTereroSzazalek = ConvertGSMTerero((byte)(GSMStatuszTerero & 0x1F));
                GSMStatusz = (byte)((GSMStatuszTerero & 0xE0) >> 5);
                _refreshGSMAllapot();

                Packets.ReadFromReader(br, ref Tapfeszultseg);
                
            }

            // Assigned after all fields have been read and refreshed.
            Adat = data;
        }

        #endregion
    }
}
