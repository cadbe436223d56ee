/*
 * Holds the decoded status shown to users: Allapot, Error, Riasztas and MaxFileSzam. Allapot is
 * split into eight on/off flags and Error into RTC and flash flags, and each flag raises a
 * property-change notice when it changes. Data comes in three ways: FromBytes parses the 14-byte
 * layout, Refresh copies another instance of this type, and RefreshFromFullStatusPacket takes the
 * byte fields of a RFIDReader4FullStatusPacket. After each raw value is stored, the matching
 * _refresh method has to run so the flag properties agree with it. ToBytes writes the fields in
 * the same order FromBytes reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;
using System.Text;

namespace TalsaTix.Devices.RFIDReader4
{
    public class RFIDReader4DisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// MinSize and Size are equal, so FromBytes requires the full layout and ToBytes sizes its
        /// stream for the same number of bytes.
        /// </summary>
        public static int MinSize = 14;
        public static int Size = 14;

        public RFIDReader4DisplayStatusBasePacket() { }
        /// <summary>
        /// Builds a display packet straight from a full status packet. MaxFileSzam and ErrorString
        /// keep their defaults because RefreshFromFullStatusPacket does not set them.
        /// </summary>
        public RFIDReader4DisplayStatusBasePacket(RFIDReader4FullStatusPacket pfsp)
            : this()
        {
            this.RefreshFromFullStatusPacket(pfsp);
        }
        #region State
        #region Property
        //********Állapot********

        private bool _isLed1;
        private bool _isLed2;
        private bool _isZummer;
        private bool _isRele;
        private bool _isIn1;
        private bool _isIn2;
        private bool _isOut1;
        private bool _isOut2;

        /// <summary>
        /// Each flag setter raises a change notice only when the value actually changes, so
        /// repeated refreshes with the same Allapot or Error raise no notices.
        /// </summary>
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
        public bool IsIn1
        {
            get { return _isIn1; }
            set
            {
                if (_isIn1 != value)
                {
                    _isIn1 = value;
                    OnPropertyChanged("IsIn1");
                }
            }
        }
        public bool IsIn2
        {
            get { return _isIn2; }
            set
            {
                if (_isIn2 != value)
                {
                    _isIn2 = value;
                    OnPropertyChanged("IsIn2");
                }
            }
        }
        public bool IsOut1
        {
            get { return _isOut1; }
            set
            {
                if (_isOut1 != value)
                {
                    _isOut1 = value;
                    OnPropertyChanged("IsOut1");
                }
            }
        }
        public bool IsOut2
        {
            get { return _isOut2; }
            set
            {
                if (_isOut2 != value)
                {
                    _isOut2 = value;
                    OnPropertyChanged("IsOut2");
                }
            }
        }
        //********Riasztás********

        private uint _riasztas;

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
                // RiasztasBitString is notified even when the value is unchanged, so bound views
                // re-read it on every assignment.
                OnPropertyChanged("RiasztasBitString");
            }
        }
        public string RiasztasBitString
        {
            get
            {
                // Binary form padded to at least eight digits: Riasztas 5 gives "00000101". Values
                // above 255 give more digits, since PadLeft never truncates.
                return Convert.ToString(_riasztas, 2).PadLeft((8), '0');
            }
        }

        //********Állapot********

        private uint _allapot;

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
                OnPropertyChanged("AllapotBitString");
            }
        }
        public string AllapotBitString
        {
            get
            {
                // Padded to ten digits, two more than the eight flags decoded from Allapot. For
                // example, Allapot 9 gives "0000001001".
                return Convert.ToString(_allapot, 2).PadLeft(10, '0');
            }
        }

        //********Hiba********

        private bool _isRTCHiba;
        private bool _isFlashHiba;
        /// <summary>
        /// Set by Refresh and FromBytes. RefreshFromFullStatusPacket leaves it unchanged.
        /// </summary>
        private ushort _maxFileSzam;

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
        #endregion

        #region Refresh
        /// <summary>
        /// Riasztás refresh.
        /// </summary>
        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// Error refresh.
        /// </summary>
        private void _refreshError()
        {
            // Bit 0 of the base-class error value is the RTC flag and bit 1 the flash flag. Error
            // 3 sets both, and higher bits are not decoded here.
            IsRTCHiba = (_error & 1u) != 0;
            IsFlashHiba = (_error & 2u) != 0;
        }

        /// <summary>
        /// Állapot refresh.
        /// </summary>
        private void _refreshAllapot()
        {
            // Each of the low eight bits of Allapot maps to one flag. Allapot 41 (binary 00101001)
            // sets IsLed1, IsRele and IsIn2 and clears the other five; bits above 128 are ignored.
            IsLed1 = ((_allapot & 1u) != 0);
            IsLed2 = ((_allapot & 2u) != 0);
            IsZummer = ((_allapot & 4u) != 0);
            IsRele = ((_allapot & 8u) != 0);
            IsIn1 = ((_allapot & 16u) != 0);
            IsIn2 = ((_allapot & 32u) != 0);
            IsOut1 = ((_allapot & 64u) != 0);
            IsOut2 = ((_allapot & 128u) != 0);
        }

        #endregion

        #region Override Methods

        public override void Refresh(AStatusBasePacket s)
        {
            // The cast throws InvalidCastException if s is another AStatusBasePacket subtype, so
            // only display packets may be passed in.
            RFIDReader4DisplayStatusBasePacket n = (RFIDReader4DisplayStatusBasePacket)s;
            // Each raw value is assigned before its _refresh call because the decoders read the
            // backing fields the setters just updated.
            Allapot = n.Allapot;
            _refreshAllapot();
            Error = n.Error;
            _refreshError();
            // ErrorString is copied as it is from the source instead of being rebuilt from the
            // decoded flags.
            ErrorString = n.ErrorString;
            Riasztas = n.Riasztas;
            _refreshRiasztas();
            MaxFileSzam = n.MaxFileSzam;
        }

        /// <summary>
        /// Copy goes through Refresh, so the new instance gets the same raw values and freshly
        /// decoded flags.
        /// </summary>
        public override AStatusBasePacket Copy()
        {
            var result = new RFIDReader4DisplayStatusBasePacket();
            result.Refresh(this);
            return result;
        }

        public virtual void RefreshFromFullStatusPacket(RFIDReader4FullStatusPacket sbp)
        {
            // The full packet's fields are bytes and widen to uint here, so only the low eight
            // bits of each value can be set this way.
            Allapot = sbp.Allapot;
            _refreshAllapot();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
            Error = sbp.Error;
            _refreshError();
        }

        /// <summary>
        /// Reports no error for the packet itself. The RTC and flash conditions are exposed through
        /// IsRTCHiba, IsFlashHiba and ErrorString instead.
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
            // One line is added per set flag; with neither flag set, ErrorString ends up empty.
            StringBuilder sb = new StringBuilder();
            if (IsRTCHiba) sb.AppendLine("RTC hiba");
            if (IsFlashHiba) sb.AppendLine("Flash hiba");
            this.ErrorString = sb.ToString();
            // Drops the last character of the text, which belongs to the line terminator
            // AppendLine added after the final entry.
            if (ErrorString.Length > 0) this.ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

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
            using (var ms = new MemoryStream(GetSize()))
            {
                // Fields are written in BinaryWriter's little-endian form and in the order
                // FromBytes reads them: Allapot, Error, Riasztas, MaxFileSzam.
                var bw = new BinaryWriter(ms);
                bw.Write(this.Allapot);
                bw.Write(this.Error);
                bw.Write(this.Riasztas);
                bw.Write(this.MaxFileSzam);
                bw.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            // Only the length is checked against MinSize before reading. A null array raises
            // ArgumentNullException and a shorter one raises PacketException.
            int packetSize = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < packetSize) throw new PacketException("A 'data' mérete túl kicsi.");

            using (var stream = new MemoryStream(data))
            {
                var br = new BinaryReader(stream);
                // Values go straight into the backing fields, so no change notice is raised for
                // Allapot, Riasztas or MaxFileSzam. The refresh calls below then update the
                // derived flags and raise their notices.
                Communications.Packets.ReadFromReader(br, ref _allapot);
                Communications.Packets.ReadFromReader(br, ref _error);
                Communications.Packets.ReadFromReader(br, ref _riasztas);
                Communications.Packets.ReadFromReaderCheckLength(br, ref _maxFileSzam);
                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();
                // _setErrorString runs last because it reads IsRTCHiba and IsFlashHiba, which
                // _refreshError has just set.
                _setErrorString();
            }
        }

        #endregion
        #endregion
    }
}
