/*
 * Decodes and encodes the terminal's 14-byte display status block. The block holds a state word,
 * an error word, an alarm word and a maximum file number. The low six bits of the state word drive
 * the LED, buzzer, relay and lighting flags, and the low three bits of the error word drive the
 * RTC, EPROM and touch error flags. Raw words are stored in fields, and the private _refresh
 * methods derive the boolean properties from them, so each raw update must be followed by its
 * refresh. Data arrives from bytes, from an RFIDTerminalFullStatusPacket, or from another instance
 * via Refresh, and only the byte path rebuilds ErrorString from the flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDTerminal
{
    public class RFIDTerminalDisplayStatusBasePacket : AStatusBasePacket
    {
        private bool _isLed1;
        private bool _isLed2;
        private bool _isLed3;

        private bool _isZummer;
        private bool _isRele;
        private bool _isVilagitas;

        private uint _riasztas;

        /// <summary>
        /// This is the raw state word. Bits 0–5 map, in order, to IsLed1, IsLed2, IsLed3, IsZummer,
        /// IsRele and IsVilagitas.
        /// </summary>
        private uint _allapot;

        private bool _isRTCHiba;
        private bool _isEPROMHiba;
        private bool _isTouchHiba;

        private ushort _maxFileSzam;

        public RFIDTerminalDisplayStatusBasePacket()
        { }

        public RFIDTerminalDisplayStatusBasePacket(RFIDTerminalFullStatusPacket pfsp)
            : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        public bool IsLed1 { get { return _isLed1; } set { if (_isLed1 != value) { _isLed1 = value; OnPropertyChanged("IsLed1"); } } }
        public bool IsLed2 { get { return _isLed2; } set { if (_isLed2 != value) { _isLed2 = value; OnPropertyChanged("IsLed2"); } } }
        public bool IsLed3 { get { return _isLed3; } set { if (_isLed3 != value) { _isLed3 = value; OnPropertyChanged("IsLed3"); } } }

        public bool IsZummer { get { return _isZummer; } set { if (_isZummer != value) { _isZummer = value; OnPropertyChanged("IsZummer"); } } }
        public bool IsRele { get { return _isRele; } set { if (_isRele != value) { _isRele = value; OnPropertyChanged("IsRele"); } } }
        public bool IsVilagitas { get { return _isVilagitas; } set { if (_isVilagitas != value) { _isVilagitas = value; OnPropertyChanged("IsVilagitas"); } } }

        /// <summary>
        /// RiasztasBitString is notified on every set, even when the value is unchanged. It is the
        /// binary form padded to at least 8 digits, so 5 gives 00000101.
        /// </summary>
        public uint Riasztas { get { return _riasztas; } set { if (_riasztas != value) { _riasztas = value; OnPropertyChanged("Riasztas"); } OnPropertyChanged("RiasztasBitString"); } }
        public string RiasztasBitString { get { return Convert.ToString(_riasztas, 2).PadLeft(8, '0'); } }
        /// <summary>
        /// AllapotBitString pads to 10 digits, so state 0x15 gives 0000010101. Like the alarm
        /// string, it is notified on every set.
        /// </summary>
        public uint Allapot { get { return _allapot; } set { if (_allapot != value) { _allapot = value; OnPropertyChanged("Allapot"); } OnPropertyChanged("AllapotBitString"); } }
        public string AllapotBitString { get { return Convert.ToString(_allapot, 2).PadLeft(10, '0'); } }

        public bool IsRTCHiba { get { return _isRTCHiba; } set { if (_isRTCHiba != value) { _isRTCHiba = value; OnPropertyChanged("IsRTCHiba"); } } }
        public bool IsEPROMHiba { get { return _isEPROMHiba; } set { if (_isEPROMHiba != value) { _isEPROMHiba = value; OnPropertyChanged("IsEPROMHiba"); } } }
        public bool IsTouchHiba { get { return _isTouchHiba; } set { if (_isTouchHiba != value) { _isTouchHiba = value; OnPropertyChanged("IsTouchHiba"); } } }

        public ushort MaxFileSzam { get { return _maxFileSzam; } set { if (_maxFileSzam != value) { _maxFileSzam = value; OnPropertyChanged("MaxFileSzam"); } } }

        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// Error bit 0 sets the RTC flag, bit 1 the EPROM flag and bit 2 the touch flag. For
        /// example, error 0x05 sets the RTC and touch flags and clears EPROM.
        /// </summary>
        private void _refreshError()
        {
            IsRTCHiba = ((_error & 0x01) != 0);
            IsEPROMHiba = ((_error >> 0x01) & 0x01) != 0;
            IsTouchHiba = ((_error >> 2) & 0x01) != 0;
        }

        /// <summary>
        /// For example, state 0x15 (binary 010101) sets LED1, LED3 and the relay and clears the
        /// other three flags. Bits above 5 are ignored.
        /// </summary>
        private void _refreshAllapot()
        {
            IsLed1 = ((_allapot & 0x01) != 0);
            IsLed2 = ((_allapot >> 0x01) & 0x01) != 0;
            IsLed3 = ((_allapot >> 2) & 0x01) != 0;
            IsZummer = ((_allapot >> 3) & 0x01) != 0;
            IsRele = ((_allapot >> 4) & 0x01) != 0;
            IsVilagitas = ((_allapot >> 5) & 0x01) != 0;
        }

        public override void Refresh(AStatusBasePacket s)
        {
            // The argument must be of this type, otherwise the cast throws. Each raw word is
            // copied through its property and then decoded. ErrorString is copied as it is rather
            // than rebuilt from the flags.
            RFIDTerminalDisplayStatusBasePacket rs = (RFIDTerminalDisplayStatusBasePacket)s;

            this.Allapot = rs.Allapot;
            _refreshAllapot();

            Error = rs.Error;
            _refreshError();
            ErrorString = rs.ErrorString;

            Riasztas = rs.Riasztas;
            _refreshRiasztas();

            MaxFileSzam = rs.MaxFileSzam;
        }

        public override AStatusBasePacket Copy()
        {
            RFIDTerminalDisplayStatusBasePacket sbp = new RFIDTerminalDisplayStatusBasePacket();
            sbp.Refresh(this);
            return sbp;
        }

        /// <summary>
        /// Takes the state, alarm and error bytes of the full status packet into the word fields
        /// and decodes them. ErrorString and MaxFileSzam keep their current values.
        /// </summary>
        public virtual void RefreshFromFullStatusPacket(RFIDTerminalFullStatusPacket sbp)
        {
            this.Allapot = sbp.Allapot;
            _refreshAllapot();

            Riasztas = sbp.Riasztas;
            _refreshRiasztas();

            Error = sbp.Error;
            _refreshError();
        }

        #region AStatusBasePacket Members

        /// <summary>
        /// This reports no error whatever the error flags say, and GetError likewise returns 0.
        /// </summary>
        public override bool IsError
        {
            get { return false; }
        }

        public override uint GetError()
        {
            return 0;
        }

        /// <summary>
        /// Joins the set flags one per line, in RTC, EPROM, touch order, and strips the final
        /// newline. Error 0x05 therefore yields "RTC hiba", a newline, then "Touch hiba". When no
        /// flag is set the result is an empty string.
        /// </summary>
        private void _setErrorString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.IsRTCHiba)
                sb.AppendLine("RTC hiba");
            if (this.IsEPROMHiba)
                sb.AppendLine("EPROM hiba");
            if (this.IsTouchHiba)
                sb.AppendLine("Touch hiba");
            ErrorString = sb.ToString();
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - Environment.NewLine.Length);
        }

        #endregion

        #region AStatusBasePacket Members

        /// <summary>
        /// The 14 bytes are 4 for the state word, 4 for the alarm word and 2 for MaxFileSzam, which
        /// leaves 4 for Error. Error is written between the state and alarm words.
        /// </summary>
        public static int MinSize = 14;
        public static int Size = 14;

        public override int GetSize()
        {
            return RFIDTerminalDisplayStatusBasePacket.Size;
        }

		public override int GetSizeFromBytes()
		{
            return RFIDTerminalDisplayStatusBasePacket.MinSize;
		}

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(this.GetSize()))
            {
                var writer = new BinaryWriter(ms);
                // The wire order is state, error, alarm, max file number, and FromBytes reads in
                // the same order.
                writer.Write(Allapot);
                writer.Write(Error);
                writer.Write(Riasztas);
                writer.Write(MaxFileSzam);
                writer.Flush();
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int size = GetSizeFromBytes();
            if (data == null) throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < size) throw new PacketException("A 'data' mérete túl kicsi.");
            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(ms);

                // The raw fields are filled directly, so their own property notifications are not
                // raised here. The refresh calls that follow raise notifications for the derived
                // flags that change.
                Packets.ReadFromReader(reader, ref _allapot);
                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _riasztas);
                Packets.ReadFromReaderCheckLength(reader, ref _maxFileSzam);

                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();

                // The error string is rebuilt only after _refreshError has updated the flags it
                // reads.
                _setErrorString();
            }
        }
        #endregion
    }
}
