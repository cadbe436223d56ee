/*
 * Holds a device status for display as bindable properties: a raw state word, an error value, an
 * alarm word and a file count, with the state and error values unpacked into individual flags.
 * Data arrives through FromBytes from a byte packet, through RefreshFromFullStatusPacket from the
 * three-byte full status packet, or through Refresh and Copy from another instance. After each raw
 * value is stored, the matching _refresh method recomputes the flag properties. The flag setters
 * raise a change notification only when a flag actually changes. ToBytes and FromBytes share one
 * field order, so the two must be changed together.
 */
using System;
using System.IO;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.RFIDReader4Pin
{
    public class RFIDReader4PinDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// MinSize is the shortest array FromBytes accepts and Size the capacity ToBytes allocates;
        /// both are public static and writable, so changing one affects every instance.
        /// </summary>
        public static int MinSize = 14;
        public static int Size = 14;

        // Digitális bemenetek, kimenetek
        private bool _isLed1;
        private bool _isLed2;
        private bool _isZummer;
        private bool _isRele;
        private bool _isIn1;
        private bool _isIn2;
        private bool _isOut1;
        private bool _isOut2;

        // Riasztás és Allapot
        private uint _riasztas;
        /// <summary>
        /// Raw state word; only its low eight bits are decoded into the flags, while
        /// AllapotBitString shows ten digits.
        /// </summary>
        private uint _allapot;

        // Hibák - kiegészítve annyiban, hogy a valós 1 érték esetén a TRUE értéket tároljuk.
        private bool _isRTCHiba;

        private bool _isFlashHiba;

        /// <summary>
        /// Read from the last field of the byte packet and written back by ToBytes;
        /// RefreshFromFullStatusPacket leaves it untouched.
        /// </summary>
        private ushort _maxFileSzam;

        // konstruktorok
        public RFIDReader4PinDisplayStatusBasePacket()
        {
        }

        public RFIDReader4PinDisplayStatusBasePacket(RFIDReader4PinFullStatusPacket pfsp)
            : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        // Propertyk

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
                // Raised on every set, even when the value is unchanged, so a bound bit-string
                // display is refreshed each time Riasztas is assigned.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        public string RiasztasBitString
        {
            // Binary text of the alarm word padded to at least eight digits, e.g. 5 gives
            // "00000101"; values above 255 produce more digits and are not cut.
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
                OnPropertyChanged("AllapotBitString");
            }
        }

        public string AllapotBitString
        {
            // Padded to ten digits, e.g. 9 (Led1 and relay bits) gives "0000001001".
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

        #region Bitmezök számolása

        // bitmezők
        private void _refreshRiasztas()
        {
        }

        private void _refreshError()
        {
            // Bit 0 of the error value drives the RTC flag and bit 1 the flash flag; other bits
            // are ignored here.
            IsRTCHiba = ((_error & 1) != 0);
            IsFlashHiba = ((_error & 2) != 0);
        }

        private void _refreshAllapot()
        {
            // Decodes bits 0-7 in order: 1 Led1, 2 Led2, 4 buzzer, 8 relay, 16 and 32 inputs, 64
            // and 128 outputs; e.g. 0x49 = 64+8+1 sets IsLed1, IsRele and IsOut1 and clears the
            // rest.
            IsLed1 = ((_allapot & 1) != 0);
            IsLed2 = ((_allapot & 2) != 0);
            IsZummer = ((_allapot & 4) != 0);
            IsRele = ((_allapot & 8) != 0);
            IsIn1 = ((_allapot & 16) != 0);
            IsIn2 = ((_allapot & 32) != 0);
            IsOut1 = ((_allapot & 64) != 0);
            IsOut2 = ((_allapot & 128) != 0);
        }

        #endregion Bitmezök számolása

        public override void Refresh(AStatusBasePacket s)
        {
            // Direct cast, so passing an AStatusBasePacket of an unrelated type throws
            // InvalidCastException.
            RFIDReader4PinDisplayStatusBasePacket p = (RFIDReader4PinDisplayStatusBasePacket)s;

            // Each raw value is assigned before its _refresh call, because those methods decode
            // the stored value into flags.
            Allapot = p.Allapot;
            _refreshAllapot();
            Error = p.Error;
            _refreshError();
            // The error text is taken over as is rather than rebuilt from the flags.
            ErrorString = p.ErrorString;
            Riasztas = p.Riasztas;
            _refreshRiasztas();
            MaxFileSzam = p.MaxFileSzam;
        }

        public override AStatusBasePacket Copy()
        {
            // Copy goes through Refresh, so the new instance receives the same raw values, error
            // text and file count, and decodes its own flags from them.
            RFIDReader4PinDisplayStatusBasePacket p = new RFIDReader4PinDisplayStatusBasePacket();
            p.Refresh(this);
            return p;
        }

        public virtual void RefreshFromFullStatusPacket(RFIDReader4PinFullStatusPacket sbp)
        {
            // Only the three bytes of the full packet are taken, widened to this class's field
            // types; MaxFileSzam and ErrorString keep their previous values.
            Allapot = sbp.Allapot;
            _refreshAllapot();
            Riasztas = sbp.Riasztas;
            _refreshRiasztas();
            Error = sbp.Error;
            _refreshError();
        }

        // Interfész függvények

        public override bool IsError
        {
            // Reports no error whatever IsRTCHiba or IsFlashHiba hold; the flags and ErrorString
            // carry the error details instead.
            get { return false; }
        }

        public override uint GetError()
        {
            // Always 0, independent of the stored error value.
            return 0;
        }

        private void _setErrorString()
        {
            // Builds one line per set flag, e.g. both set gives "RTC hiba" and "Flash hiba" on
            // separate lines; with neither set the text is empty and nothing is trimmed.
            StringBuilder sb = new StringBuilder();
            if (IsRTCHiba) sb.AppendLine("RTC hiba");
            if (IsFlashHiba) sb.AppendLine("Flash hiba");

            ErrorString = sb.ToString();
            // Az utolsó karaktert ki kell szedni
            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        // Teljes méret, ami lefoglalódik
        public override int GetSize()
        {
            return Size;
        }

        // Kiolvasott csomagból a valós méret
        public override int GetSizeFromBytes()
        {
            return MinSize;
        }

        // Csomggá alakítás
        public override byte[] ToBytes()
        {
            // The stream starts with capacity GetSize(); GetBuffer returns the whole internal
            // array, so while the written bytes fit, the result is that many bytes long with any
            // unused tail left zero.
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);
                // This write order is the packet layout and must match the read order in
                // FromBytes.
                writer.Write(Allapot);
                writer.Write(Error);
                writer.Write(Riasztas);
                writer.Write(MaxFileSzam);
                writer.Flush();
                return memStream.GetBuffer();
            }
        }

        // Belerakás csomagból
        public override void FromBytes(byte[] data)
        {
            int minSize = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            if (data.Length < minSize)
                throw new PacketException("A 'data' mérete túl kicsi.");
            // Memory stream beolvasása
            using (MemoryStream memStream = new MemoryStream(data))
            {
                // Memory streamből reader létrehozása
                BinaryReader reader = new BinaryReader(memStream);
                // Values are read into the backing fields by ref, bypassing their property
                // setters, so only the flag setters called afterwards raise change notifications.
                Packets.ReadFromReader(reader, ref _allapot);
                Packets.ReadFromReader(reader, ref _error);
                Packets.ReadFromReader(reader, ref _riasztas);
                Packets.ReadFromReaderCheckLength(reader, ref _maxFileSzam);
                // Bitmezők számolása
                _refreshAllapot();
                _refreshRiasztas();
                // _refreshError must run before _setErrorString, which reads the flags it sets.
                _refreshError();
                // Hiba string létrehozása
                _setErrorString();
            }
        }
    }
}
