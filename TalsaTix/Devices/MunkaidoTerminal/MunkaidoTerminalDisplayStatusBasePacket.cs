/*
 * Decodes and encodes the terminal's display-level status: a state word, an error word, an alarm
 * word and a maximum file count. A state or error word can arrive from bytes, from another
 * instance through Refresh, or from a MunkaidoTerminalFullStatusPacket. Each time, the matching
 * _refresh helper splits it into boolean flags, and two bit-string properties render the raw words
 * as text. FromBytes also builds ErrorString from the error flags. Setters raise PropertyChanged
 * only on a real change, except that the alarm and state setters always announce their bit string.
 */
namespace TalsaTix.Devices.MunkaidoTerminal
{
    using TalsaTix.Communications;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class MunkaidoTerminalDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// The 14 bytes ToBytes writes: 4 for Allapot, 4 for Riasztas and 2 for MaxFileSzam,
        /// leaving 4 counted for Error.
        /// </summary>
        public static int MinSize = 14;
        public static int Size = MinSize;

        private bool _isLed1 = false;
        private bool _isLed2 = false;
        private bool _isLed3 = false;
        private bool _isZummer = false;
        private bool _isRele = false;
        private bool _isVilagitas = false;

        private uint _riasztas = 0;
        private uint _allapot = 0;

        private bool _isRTCHiba = false;
        private bool _isEPROMHiba = false;
        private bool _isTouchHiba = false;

        private ushort _maxFileSzam = 0;

        public MunkaidoTerminalDisplayStatusBasePacket()
        {
        }

        public MunkaidoTerminalDisplayStatusBasePacket(MunkaidoTerminalFullStatusPacket pfsp)
            : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        #region IBasePacket Members

        public bool IsLed1
        {
            get { return _isLed1; }
            set
            {
                if (_isLed1 != value)
                {
                    _isLed1 = value;
                    OnPropertyChanged("IsLed1");
                }
            }
        }

        public bool IsLed2
        {
            get { return _isLed2; }
            set
            {
                if (_isLed2 != value)
                {
                    _isLed2 = value;
                    OnPropertyChanged("IsLed2");
                }
            }
        }

        public bool IsLed3
        {
            get { return _isLed3; }
            set
            {
                if (_isLed3 != value)
                {
                    _isLed3 = value;
                    OnPropertyChanged("IsLed3");
                }
            }
        }

        public bool IsZummer
        {
            get { return _isZummer; }
            set
            {
                if (_isZummer != value)
                {
                    _isZummer = value;
                    OnPropertyChanged("IsZummer");
                }
            }
        }

        public bool IsRele
        {
            get { return _isRele; }
            set
            {
                if (_isRele != value)
                {
                    _isRele = value;
                    OnPropertyChanged("IsRele");
                }
            }
        }

        public bool IsVilagitas
        {
            get { return _isVilagitas; }
            set
            {
                if (_isVilagitas != value)
                {
                    _isVilagitas = value;
                    OnPropertyChanged("IsVilagitas");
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
                // Raised even when the value is unchanged, so RiasztasBitString is re-read after
                // any assignment.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        public string RiasztasBitString
        {
            // Binary text padded to at least 8 digits: 5 gives "00000101". PadLeft never shortens,
            // so a value above 255 gives more digits.
            get { return Convert.ToString(_riasztas, 2).PadLeft(8, '0'); }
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
                // Raised on every assignment, like the alarm setter's bit-string notice.
                OnPropertyChanged("AllapotBitString");
            }
        }

        public string AllapotBitString
        {
            // Same idea padded to 10 digits: 0x21 gives "0000100001".
            get { return Convert.ToString(_allapot, 2).PadLeft(10, '0'); }
        }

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

        public bool IsEPROMHiba
        {
            get { return _isEPROMHiba; }
            set
            {
                if (_isEPROMHiba != value)
                {
                    _isEPROMHiba = value;
                    OnPropertyChanged("IsEPROMHiba");
                }
            }
        }

        public bool IsTouchHiba
        {
            get { return _isTouchHiba; }
            set
            {
                if (_isTouchHiba != value)
                {
                    _isTouchHiba = value;
                    OnPropertyChanged("IsTouchHiba");
                }
            }
        }

        public ushort MaxFileSzam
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

        private void _refreshRiasztas()
        {

        }

        private void _refreshError()
        {
            // Bits 0, 1 and 2 of the error word set the RTC, EPROM and Touch flags, and higher
            // bits are ignored. For example, _error = 5 sets IsRTCHiba and IsTouchHiba.
            IsRTCHiba = ((_error & 0x1) != 0);
            IsEPROMHiba = ((_error & 0x2) != 0);
            IsTouchHiba = ((_error & 0x4) != 0);
        }

        private void _refreshAllapot()
        {
            // Bits 0–5 of the state word map, in order, to IsLed1, IsLed2, IsLed3, IsZummer,
            // IsRele and IsVilagitas. For Allapot = 0x21 only IsLed1 and IsVilagitas become true.
            // Higher bits show only through AllapotBitString.
            IsLed1 = ((_allapot & 0x1) != 0);
            IsLed2 = ((_allapot & 0x2) != 0);
            IsLed3 = ((_allapot & 0x4) != 0);
            IsZummer = ((_allapot & 0x8) != 0);
            IsRele = ((_allapot & 0x10) != 0);
            IsVilagitas = ((_allapot & 0x20) != 0);
        }

        public override void Refresh(AStatusBasePacket s)
        {
            // The cast throws InvalidCastException for any other AStatusBasePacket subtype. Each
            // raw word is assigned before its flags are derived, because the _refresh helpers read
            // this instance's fields, not d's. ErrorString is copied across rather than rebuilt.
            var d = (MunkaidoTerminalDisplayStatusBasePacket)s;

            Allapot = d.Allapot;
            _refreshAllapot();
            Error = d.Error;
            _refreshError();
            ErrorString = d.ErrorString;
            Riasztas = d.Riasztas;
            _refreshRiasztas();
            MaxFileSzam = d.MaxFileSzam;
        }

        public override AStatusBasePacket Copy()
        {
            // Fills an empty instance through Refresh, so the copy's flags are recomputed from the
            // copied words.
            MunkaidoTerminalDisplayStatusBasePacket d = new MunkaidoTerminalDisplayStatusBasePacket();
            d.Refresh(this);
            return d;
        }

        /// <summary>
        /// Unlike Refresh, this leaves ErrorString and MaxFileSzam as they were. The full status
        /// packet's byte fields are widened into the word properties.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(MunkaidoTerminalFullStatusPacket sbp)
        {
            Allapot = sbp.Allapot;
            _refreshAllapot();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
            Error = sbp.Error;
            _refreshError();
        }

        /// <summary>
        /// Reports no error whatever the decoded error flags hold; GetError likewise returns 0.
        /// </summary>
        public override bool IsError
        {
            get { return false; }
        }

        public override uint GetError()
        {
            return 0;
        }

        private void _setErrorString()
        {
            // Appends one line per set flag, in the order RTC, EPROM, Touch, then drops the final
            // character of the result. With no flag set the string stays empty and nothing is
            // removed.
            StringBuilder sb = new StringBuilder();
            if (IsRTCHiba)
                sb.AppendLine("RTC hiba");
            if (IsEPROMHiba)
                sb.AppendLine("EPROM hiba");
            if (IsTouchHiba)
                sb.AppendLine("Touch hiba");
            ErrorString = sb.ToString();
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        public override int GetSize()
        {
            return Size;
        }

        /// <summary>
        /// Size and MinSize are both 14, so the output length and the minimum input length agree.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            return MinSize;
        }

        public override byte[] ToBytes()
        {
            using (var ms = new MemoryStream(GetSize()))
            {
                var bw = new BinaryWriter(ms);
                // The write order Allapot, Error, Riasztas, MaxFileSzam must match the read order
                // in FromBytes. GetBuffer returns the whole internal array, which is 14 bytes when
                // the writes fill that capacity exactly.
                bw.Write(Allapot);
                bw.Write(Error);
                bw.Write(Riasztas);
                bw.Write(MaxFileSzam);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Longer input is accepted; only the leading values are read.
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (var ms = new MemoryStream(data))
            {
                var br = new BinaryReader(ms);
                // Reading by ref into the backing fields raises no PropertyChanged for the four
                // words. The flag setters called afterwards still notify for any flag that
                // changes.
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _riasztas);
                Packets.ReadFromReaderCheckLength(br, ref _maxFileSzam);

                // The flags are derived only after all reads. _setErrorString must run after
                // _refreshError, because it reads the flags that call sets.
                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();
                _setErrorString();
            }
        }
        #endregion
    }
}
