/*
 * Holds the decoded Infopult status values that InfopultAllapotPacket nests after its header, and
 * raises change notifications for them. Values arrive in three ways: parsed from bytes in
 * FromBytes, copied from another instance by Refresh, or taken from one of the two full-status
 * formats through RefreshFromFullStatusPacket or RefreshFromFullStatusPacket2. Each path stores
 * the raw Allapot, Riasztas and Error values first and then derives the menu, switch, relay, alarm
 * and error flags from their bits. ToBytes writes the same field order that FromBytes reads.
 */
using System;
using TalsaTix.Communications;
using System.IO;
using System.Windows;

namespace TalsaTix.Devices.Infopult
{
    public class InfopultDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// MinSize 20 covers the fields read with ReadFromReader. The 10 extra bytes of Size are
        /// the five ushorts read with ReadFromReaderCheckLength, so a 20-byte input passes the size
        /// check.
        /// </summary>
        public static int MinSize = 20;
        public static int Size = 30;

        private bool _isBekapcsolva = false;
        private bool _isRele = false;
        private byte _menu1 = 0;
        private byte _menu2 = 0;
        /// <summary>
        /// Kept as uint although both full-status formats supply a byte for Riasztas and a short
        /// for Allapot. The wider type is what FromBytes reads and ToBytes writes, 4 bytes each.
        /// </summary>
        private uint _riasztas = 0;
        private uint _allapot = 0;
        private ushort _mmLiter1Analog = 0;
        private ushort _mmLiter2Analog = 0;
        private ushort _mmLiter1Konvertalt = 0;
        private ushort _mmLiter2Konvertalt = 0;

        private bool _isFekRiasztas = false;
        private bool _isRTCHiba = false;
        private bool _isEPROMHiba = false;
        private bool _isRS485Hiba = false;

        /// <summary>
        /// Only FromBytes and Refresh set MaxFileSzam; neither full-status refresh touches it.
        /// </summary>
        private ushort _maxFileSzam = 0;

        private ushort _mmLiter3Analog = 0;
        private ushort _mmLiter3Konvertalt = 0;
        private ushort _mmFordulatAnalog = 0;
        private ushort _mmFordulatKonvertalt = 0;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public InfopultDisplayStatusBasePacket()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="pfsp"></param>
        public InfopultDisplayStatusBasePacket(InfopultFullStatusPacket pfsp)
            : this()
        {
            // Same as constructing an empty instance and then refreshing it, so MaxFileSzam and
            // the third channel and Fordulat values stay zero.
            RefreshFromFullStatusPacket(pfsp);
        }

        /// <summary>
        /// Bekapcsolt állapot lekérdezése
        /// </summary>
        public bool IsBekapcsolva
        {
            get
            {
                return _isBekapcsolva;
            }
            set
            {
                // Setters raise PropertyChanged only on a real change, unlike Riasztas and Allapot
                // below.
                if (_isBekapcsolva != value)
                {
                    _isBekapcsolva = value;
                    OnPropertyChanged("IsBekapcsolva");
                }
            }
        }

        public bool IsRele
        {
            get
            {
                return _isRele;
            }
            set
            {
                if (_isRele != value)
                {
                    _isRele = value;
                    OnPropertyChanged("IsRele");
                }
            }
        }

        /// <summary>
        /// Menü érték lekérdezése
        /// </summary>
        public byte Menu1
        {
            get
            {
                return _menu1;
            }
            set
            {
                if (_menu1 != value)
                {
                    _menu1 = value;
                    OnPropertyChanged("Menu1");
                }
            }
        }

        public byte Menu2
        {
            get
            {
                return _menu2;
            }
            set
            {
                if (_menu2 != value)
                {
                    _menu2 = value;
                    OnPropertyChanged("Menu2");
                }
            }
        }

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
                // Raised on every assignment, even an unchanged one, so listeners re-read the bit
                // string each time.
                OnPropertyChanged("RiasztasBitString");

            }
        }

        public string RiasztasBitString
        {
            get
            {
                // Binary text padded to at least 8 digits, so 5 gives 00000101. Values above 255
                // produce longer strings, since PadLeft never truncates.
                return Convert.ToString(_riasztas, 2).PadLeft(8, '0');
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
                }
                // As with Riasztas, the bit-string notification fires on every assignment.
                OnPropertyChanged("AllapotBitString");
            }
        }

        public string AllapotBitString
        {
            get
            {
                // Padded to 10 digits to cover bits 0 to 9 decoded by _refreshAllapot, so 0x0312
                // gives 1100010010.
                return Convert.ToString(_allapot, 2).PadLeft(10, '0');
            }
        }

        public ushort MMLiter1Analog
        {
            get
            {
                return _mmLiter1Analog;
            }
            set
            {
                if (_mmLiter1Analog != value)
                {
                    _mmLiter1Analog = value;
                    OnPropertyChanged("MMLiter1Analog");
                }
            }
        }

        public ushort MMLiter2Analog
        {
            get
            {
                return _mmLiter2Analog;
            }
            set
            {
                if (_mmLiter2Analog != value)
                {
                    _mmLiter2Analog = value;
                    OnPropertyChanged("MMLiter2Analog");
                }
            }
        }

        public ushort MMLiter1Konvertalt
        {
            get
            {
                return _mmLiter1Konvertalt;
            }
            set
            {
                if (_mmLiter1Konvertalt != value)
                {
                    _mmLiter1Konvertalt = value;
                    OnPropertyChanged("MMLiter1Konvertalt");
                }
            }
        }

        public ushort MMLiter2Konvertalt
        {
            get
            {
                return _mmLiter2Konvertalt;
            }
            set
            {
                if (_mmLiter2Konvertalt != value)
                {
                    _mmLiter2Konvertalt = value;
                    OnPropertyChanged("MMLiter2Konvertalt");
                }
            }
        }

        public bool IsFekRiasztas
        {
            get
            {
                return _isFekRiasztas;
            }
            set
            {
                if (_isFekRiasztas != value)
                {
                    _isFekRiasztas = value;
                    OnPropertyChanged("IsFekRiasztas");
                }
            }
        }

        public bool IsRTCHiba
        {
            get
            {
                return _isRTCHiba;
            }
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
            get
            {
                return _isEPROMHiba;
            }
            set
            {
                if (_isEPROMHiba != value)
                {
                    _isEPROMHiba = value;
                    OnPropertyChanged("IsEPROMHiba");
                }
            }
        }

        public bool IsRS485Hiba
        {
            get
            {
                return _isRS485Hiba;
            }
            set
            {
                if (_isRS485Hiba != value)
                {
                    _isRS485Hiba = value;
                    OnPropertyChanged("IsRS485Hiba");
                }
            }
        }

        public ushort MaxFileSzam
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

        public ushort MMLiter3Analog
        {
            get
            {
                return _mmLiter3Analog;
            }
            set
            {
                if (_mmLiter3Analog != value)
                {
                    _mmLiter3Analog = value;
                    OnPropertyChanged("MMLiter3Analog");
                }
            }
        }

        public ushort MMLiter3Konvertalt
        {
            get
            {
                return _mmLiter3Konvertalt;
            }
            set
            {
                if (_mmLiter3Konvertalt != value)
                {
                    _mmLiter3Konvertalt = value;
                    OnPropertyChanged("MMLiter3Konvertalt");
                }
            }
        }

        public ushort MMFordulatAnalog
        {
            get
            {
                return _mmFordulatAnalog;
            }
            set
            {
                if (_mmFordulatAnalog != value)
                {
                    _mmFordulatAnalog = value;
                    OnPropertyChanged("MMFordulatAnalog");
                }
            }
        }

        public ushort MMFordulatKonvertalt
        {
            get
            {
                return _mmFordulatKonvertalt;
            }
            set
            {
                if (_mmFordulatKonvertalt != value)
                {
                    _mmFordulatKonvertalt = value;
                    OnPropertyChanged("MMFordulatKonvertalt");
                }
            }
        }

        private void _refreshAllapot()
        {
            // Reads the backing field, so it also sees values that FromBytes wrote directly. For
            // example, 0x0312 gives Menu1 2 and Menu2 1, with IsBekapcsolva and IsRele both true.
            Menu1 = (byte)(_allapot & 0x000F);
            Menu2 = (byte)((_allapot & 0x00F0) >> 4);
            IsBekapcsolva = ((_allapot & 0x0100) != 0);
            IsRele = ((_allapot & 0x0200) != 0);
        }

        private void _refreshRiasztas()
        {
            // Only bit 0 of the alarm value is decoded.
            IsFekRiasztas = ((_riasztas & 0x01) != 0);
        }

        private void _refreshError()
        {
            // Uses the base class's _error field; bits 0 to 2 map to the three error flags.
            IsRTCHiba = ((_error & 0x01) != 0);
            IsEPROMHiba = ((_error & 0x02) != 0);
            IsRS485Hiba = ((_error & 0x04) != 0);
        }

        /// <summary>
        /// Frissítés
        /// </summary>
        /// <param name="s"></param>
        public override void Refresh(AStatusBasePacket s)
        {
            // The cast throws InvalidCastException for any other AStatusBasePacket subclass.
            InfopultDisplayStatusBasePacket pa = (InfopultDisplayStatusBasePacket)s;

            // Each raw value is assigned before its decoder runs, because the decoders read the
            // freshly stored field.
            Allapot = pa.Allapot;
            _refreshAllapot();
            Error = pa.Error;
            _refreshError();
            // The error text is copied as it is rather than rebuilt.
            ErrorString = pa.ErrorString;
            Riasztas = pa.Riasztas;
            _refreshRiasztas();
            MMLiter1Analog = pa.MMLiter1Analog;
            MMLiter2Analog = pa.MMLiter2Analog;
            MMLiter1Konvertalt = pa.MMLiter1Konvertalt;
            MMLiter2Konvertalt = pa.MMLiter2Konvertalt;

            MaxFileSzam = pa.MaxFileSzam;

            MMLiter3Analog = pa.MMLiter3Analog;
            MMLiter3Konvertalt = pa.MMLiter3Konvertalt;
            MMFordulatAnalog = pa.MMFordulatAnalog;
            MMFordulatKonvertalt = pa.MMFordulatKonvertalt;
        }

        public override AStatusBasePacket Copy()
        {
            // A new instance filled through Refresh, so it carries every value Refresh copies.
            InfopultDisplayStatusBasePacket buf = new InfopultDisplayStatusBasePacket();
            buf.Refresh(this);
            return buf;
        }

        public virtual void RefreshFromFullStatusPacket(InfopultFullStatusPacket sbp)
        {
            // In the default unchecked context a negative short sign-extends in the uint cast, so
            // -1 becomes 0xFFFFFFFF. _refreshAllapot still looks only at bits 0 to 9.
            Allapot = (uint)sbp.Allapot;
            _refreshAllapot();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
            Error = sbp.Error;
            _refreshError();
            // The older format has no third channel, Fordulat or MaxFileSzam values, so those keep
            // whatever this instance held before.
            MMLiter1Analog = sbp.MMLiter1Analog;
            MMLiter2Analog = sbp.MMLiter2Analog;
            MMLiter1Konvertalt = sbp.MMLiter1Konvertalt;
            MMLiter2Konvertalt = sbp.MMLiter2Konvertalt;
        }

        public virtual void RefreshFromFullStatusPacket2(InfopultFullStatusPacket2 sbp)
        {
            Allapot = (uint)sbp.Allapot;
            _refreshAllapot();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
            Error = sbp.Error;
            _refreshError();
            MMLiter1Analog = sbp.MMLiter1Analog;
            MMLiter2Analog = sbp.MMLiter2Analog;
            MMLiter1Konvertalt = sbp.MMLiter1Konvertalt;
            MMLiter2Konvertalt = sbp.MMLiter2Konvertalt;
            MMLiter3Analog = sbp.MMLiter3Analog;
            MMLiter3Konvertalt = sbp.MMLiter3Konvertalt;
            // MaxFileSzam is not part of either full-status format and is left unchanged.
            MMFordulatAnalog = sbp.MMFordulatAnalog;
            MMFordulatKonvertalt = sbp.MMFordulatKonvertalt;
        }

        public override bool IsError
        {
            get
            {
                // Always reports no error, whatever the Error bits are; the decoded flags show
                // them separately.
                return false;
            }
        }

        public override uint GetError()
        {
            // Always returns 0, independent of the stored Error value.
            return 0;
        }

        private void _setErrorString()
        {
            var sb = new System.Text.StringBuilder();

            // Ha volt hiba, akkor a hiba listájáé az utolsó vessző
            ErrorString = sb.ToString();
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        #region IPacket Members

        /// <summary>
        /// A fixed 30 bytes, which InfopultAllapotPacket adds to its header size.
        /// </summary>
        public override int GetSize() { return Size; }

        public override int GetSizeFromBytes() { return MinSize; }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The order must mirror FromBytes: Allapot, Error, Riasztas, the four channel 1
                // and 2 values, MaxFileSzam, then the four trailing values.
                bw.Write(Allapot);
                bw.Write(Error);
                bw.Write(Riasztas);
                bw.Write(MMLiter1Analog);
                bw.Write(MMLiter2Analog);
                bw.Write(MMLiter1Konvertalt);
                bw.Write(MMLiter2Konvertalt);
                bw.Write(MaxFileSzam);

                bw.Write(MMLiter3Analog);
                bw.Write(MMLiter3Konvertalt);
                bw.Write(MMFordulatAnalog);
                bw.Write(MMFordulatKonvertalt);

                bw.Flush();

                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int readSize = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Input shorter than 20 bytes is rejected. Inside InfopultAllapotPacket, this input is
            // whatever remains after its 24-byte header.
            if (data.Length < readSize)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (MemoryStream stream = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(stream);

                // Raw values go straight into the backing fields, so no PropertyChanged is raised
                // for them, including the bit-string properties.
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _riasztas);

                Packets.ReadFromReader(br, ref _mmLiter1Analog);
                Packets.ReadFromReader(br, ref _mmLiter2Analog);
                Packets.ReadFromReader(br, ref _mmLiter1Konvertalt);
                Packets.ReadFromReader(br, ref _mmLiter2Konvertalt);
                // From here on, the fields use ReadFromReaderCheckLength, and a 20-byte input ends
                // exactly before MaxFileSzam, which MinSize allows.
                Packets.ReadFromReaderCheckLength(br, ref _maxFileSzam);

                Packets.ReadFromReaderCheckLength(br, ref _mmLiter3Analog);
                Packets.ReadFromReaderCheckLength(br, ref _mmLiter3Konvertalt);
                Packets.ReadFromReaderCheckLength(br, ref _mmFordulatAnalog);
                Packets.ReadFromReaderCheckLength(br, ref _mmFordulatKonvertalt);

                // Decoding runs only after every read, so the flags reflect the new raw values,
                // and their setters do raise PropertyChanged.
                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();

                _setErrorString();
            }
        }
        #endregion
    }
}
