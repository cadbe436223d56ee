/*
 * Models the dosing device's display status block: alarm and state bitfields, an error value, a
 * file count, and the measurement, fueling and injector readings. Values arrive three ways:
 * FromBytes parses a 35-byte block, RefreshFromFullStatusPacket copies readings from an
 * AdagoloFullStatusPacket, and Refresh copies another instance of this class. ToBytes and
 * FromBytes share one field order, so a change to one must be mirrored in the other and in Size.
 * Setters raise change notifications, and the two bitfields also notify their derived bit strings.
 * Copy builds a default instance and refreshes it from this one.
 */
using System;
using System.IO;

namespace TalsaTix.Devices.Adagolo
{
    using System.Text;
    using Communications;

    public class AdagoloDisplayStatusBasePacket : AStatusBasePacket
    {
        /// <summary>
        /// Excluding Error, the fields that ToBytes writes add up to 31 bytes: 4 + 4 + 2 for the
        /// bitfields and file count, 14 for seven UInt16 readings, 2 for Vin and 5 single bytes. So
        /// 35 holds only with a four-byte Error. MinSize equals Size, so FromBytes accepts no
        /// shorter buffer.
        /// </summary>
        public static int MinSize = 35;
        public static int Size = 35;

        #region Privát mezők
        
        // 3 bit
        private UInt16 _maxFileSzam;

        // _riasztas a bit-ek: szám ( bit No = bit érték ) logikai jelentés
        // 0 = 1 = OFF        / 1 = 1 = ON LIQ_LOW_LEVEL
        // 1 = 2 = AVERAGE    / 2 = 2 = Nem használjuk
        // 2 = 4 = ABOVE      / 4 = 4 = AUX DIGITAL 1
        // 3 = 8 = AUX DIG 0  / 8 = 8 = LIQ HI HI DIG 
        // 4 = 16 = AUX DIG 1 /16 = 16 = LIQ HI DIG  
        // 5 = 32 = LIQ LO    /32 = 32 = RESET__GROUND 
        // 6 = 64 = LIQ HI    /64 = 64                 
        //                   /128 = 128 =  PRESS ALARM 
        private UInt32 _riasztas;

        //1024 = 1024 = 0/1   -   Azt írja ki 0-át, ha nem megyen a tankolás, amikor ment et 1-át
        //512  = 512  = 10/11 -   Leveszi, ha megvan a minimális futási idő
        //256  = 256  = 8/9   -   Azt írja ki 0-át, ha nem megyen a tankolás, amikor ment et 1-át
        //128  = 128  = 7     -   Nem fog ugrani, max futási idő elérése, rögzítés nem ugrik be R130-ig, hiába van jelen
        //64   = 64   = 6/2   -   Azt írja ki 0-át, ha nem megyen a tankolás, amikor ment et 1-át
        //32   = 32   = 5     -   Rögzítés megtörténik, de nem ugrik be
        //16   = 16   = 4     -   Rögzítés megtörténik, de nem ugrik be
        //8    = 8    = 3     -   Nem tankol, N130-ban vált az R131 állapotba
        //4    = 4    = 2     -   Nem tankol, N19-ben vált az R20 állapotba
        //2    = 2    = 1     -   Nem tankol, N11-ben vált az R12 állapotba
        //1    = 1    = 0     -   Azt  írja ki 0-át, ha nem megyen a tankolás, amíg ment et 1-át.
        private UInt32 _allapot;

        // 01 02
        private UInt16 _mmLiter1Analog;

        // 01 02
        private UInt16 _mmLiter1Konvertalt;

        // 02 04
        private UInt16 _mmInput;

        // 01 02
        private UInt16 _fuelStart;

        // 01 02
        private UInt16 _fuelStop;

        // 02 04
        private UInt16 _fuelLiter;

        // 02 04 Mért bedugódások L * 10 számból
        private UInt16 _injected;

        // 01,   00,     10,   20,      31,      32,30000,    33,60000,        40,average 
        // finish, empty, start, startup, step0, step1, step2, step3, pausestep
        private byte _fueling;

        // 48
        private byte _fuelError;

        // 02 04
        private UInt16 _vin;

        // 8 bit
        private byte _input;

        // 1B 27
        private byte _injectorInUse;

        // 1D 29
        private byte _injectorError;

        #endregion
        
        #region Publikus tulajdonságok

        public UInt16 MaxFileSzam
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

        public UInt32 Riasztas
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

                // The bit string has no setter of its own, so it is notified here on every
                // assignment, even when the value is unchanged.
                OnPropertyChanged("RiasztasBitString");
            }
        }

        public string RiasztasBitString
        {
            get
            {
                // Gives the binary form padded to at least 8 digits, for example 5 gives 00000101.
                // Values above 255 give longer strings, because PadLeft never truncates.
                return Convert.ToString(_riasztas, 2).PadLeft(8, '0');
            }
        }

        public UInt32 Allapot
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

                // Notified on every assignment for the same reason as RiasztasBitString.
                OnPropertyChanged("AllapotBitString");
            }
        }

        public string AllapotBitString
        {
            get
            {
                // Padded to 10 digits, for example 6 gives 0000000110, but 1024 yields an 11-digit
                // string.
                return Convert.ToString(_allapot, 2).PadLeft(10, '0');
            }
        }

        public UInt16 MMLiter1Analog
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

        public UInt16 MMLiter1Konvertalt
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

        public UInt16 MMInput
        {
            get
            {
                return _mmInput;
            }
            set
            {
                if (_mmInput != value)
                {
                    _mmInput = value;
                    OnPropertyChanged("MMInput");
                }
            }
        }

        public UInt16 FuelStart
        {
            get
            {
                return _fuelStart;
            }
            set
            {
                if (_fuelStart != value)
                {
                    _fuelStart = value;
                    OnPropertyChanged("FuelStart");
                }
            }
        }

        public UInt16 FuelStop
        {
            get
            {
                return _fuelStop;
            }
            set
            {
                if (_fuelStop != value)
                {
                    _fuelStop = value;
                    OnPropertyChanged("FuelStop");
                }
            }
        }

        public UInt16 FuelLiter
        {
            get
            {
                return _fuelLiter;
            }
            set
            {
                if (_fuelLiter != value)
                {
                    _fuelLiter = value;
                    OnPropertyChanged("FuelLiter");
                }
            }
        }

        public UInt16 Injected
        {
            get
            {
                return _injected;
            }
            set
            {
                if (_injected != value)
                {
                    _injected = value;
                    OnPropertyChanged("Injected");
                    // InjectedML is derived from _injected, so it is notified together with it.
                    OnPropertyChanged("InjectedML");
                }
            }
        }

        public float InjectedML
        {
            get
            {
                // Divides the stored count by ten as a float, for example 25 becomes 2.5.
                return ((float)_injected) / 10;
            }
        }

        public byte Fueling
        {
            get
            {
                return _fueling;
            }
            set
            {
                if (_fueling != value)
                {
                    _fueling = value;
                    OnPropertyChanged("Fueling");
                }
            }
        }

        public byte FuelError
        {
            get
            {
                return _fuelError;
            }
            set
            {
                if (_fuelError != value)
                {
                    _fuelError = value;
                    OnPropertyChanged("FuelError");
                }
            }
        }

        public UInt16 Vin
        {
            get
            {
                return _vin;
            }
            set
            {
                if (_vin != value)
                {
                    _vin = value;
                    OnPropertyChanged("Vin");
                }
            }
        }

        public byte Input
        {
            get
            {
                return _input;
            }
            set
            {
                if (_input != value)
                {
                    _input = value;
                    OnPropertyChanged("Input");
                }
            }
        }

        public byte InjectorInUse
        {
            get
            {
                return _injectorInUse;
            }
            set
            {
                if (_injectorInUse != value)
                {
                    _injectorInUse = value;
                    OnPropertyChanged("InjectorInUse");
                }
            }
        }

        public byte InjectorError
        {
            get
            {
                return _injectorError;
            }
            set
            {
                if (_injectorError != value)
                {
                    _injectorError = value;
                    OnPropertyChanged("InjectorError");
                }
            }
        }

        #endregion

        #region Privát metódusok
        /// <summary>
        /// Összeállítja az Allapot logikai tömbjét a belső Allapot változó alapján
        /// </summary>
        private void _refreshAllapot()
        {
        }

        /// <summary>
        /// Összeállítja a riasztás logikai tömbjét a belső Riasztas változó alapján
        /// </summary>
        private void _refreshRiasztas()
        {
        }

        /// <summary>
        /// Összeállítja az Error logikai tömbjét a belső Error változó alapján
        /// </summary>
        private void _refreshError()
        {
        }

        #endregion

        #region Publikus metódusok

        public override void Refresh(AStatusBasePacket s)
        {
            // Throws InvalidCastException for any other AStatusBasePacket subtype.
            AdagoloDisplayStatusBasePacket a = (AdagoloDisplayStatusBasePacket)s;

            // Every value goes through its setter, so listeners see a notification for each
            // changed field. Error and ErrorString are base-class members and are copied here too.
            Allapot = a.Allapot;
            _refreshAllapot();
            Error = a.Error;
            _refreshError();
            ErrorString = a.ErrorString;
            Riasztas = a.Riasztas;
            _refreshRiasztas();

            MaxFileSzam = a.MaxFileSzam;

            MMLiter1Analog = a.MMLiter1Analog;
            MMLiter1Konvertalt = a.MMLiter1Konvertalt;
            MMInput = a.MMInput;

            FuelStart = a.FuelStart;
            FuelStop = a.FuelStop;
            FuelLiter = a.FuelLiter;
            Injected = a.Injected;
            Fueling = a.Fueling;
            FuelError = a.FuelError;

            Vin = a.Vin;

            Input = a.Input;

            InjectorInUse = a.InjectorInUse;

            InjectorError = a.InjectorError;
        }

        public override AStatusBasePacket Copy()
        {
            AdagoloDisplayStatusBasePacket adsp = new AdagoloDisplayStatusBasePacket();

            adsp.Refresh(this);

            return adsp;
        }

        public AdagoloDisplayStatusBasePacket()
        {

        }

        public AdagoloDisplayStatusBasePacket(AdagoloFullStatusPacket pfsp)
            : this()
        {
            RefreshFromFullStatusPacket(pfsp);
        }

        public virtual void RefreshFromFullStatusPacket(AdagoloFullStatusPacket sbp)
        {
            // Takes only the readings present in the full status packet. Allapot, Error, Riasztas
            // and MaxFileSzam keep their current values, and the full packet's MMFreq is not
            // carried over.
            _refreshAllapot();
            _refreshRiasztas();
            _refreshError();

            MMLiter1Analog = sbp.MMLiter1Analog;
            MMLiter1Konvertalt = sbp.MMLiter1Konvertalt;
            MMInput = sbp.MMInput;

            FuelStart = sbp.FuelStart;
            FuelStop = sbp.FuelStop;
            FuelLiter = sbp.FuelLiter;
            Injected = sbp.Injected;
            Fueling = sbp.Fueling;
            FuelError = sbp.FuelError;

            Vin = sbp.Vin;

            Input = sbp.Input;

            InjectorInUse = sbp.InjectorInUse;

            InjectorError = sbp.InjectorError;
        }

        public override UInt32 GetError()
        {
            // Always reports zero, whatever Error holds.
            return 0;
        }

        /// <summary>
        /// Összeállítja a Táblázatban megjeleníthető stringet a belső Error logikai tömb alapján.
        /// </summary>
        private void _setErrorString()
        {
            StringBuilder sbErrorString = new StringBuilder();
            ErrorString = sbErrorString.ToString();

            if (ErrorString.Length > 0)
                ErrorString = ErrorString.Remove(ErrorString.Length - 1);
        }

        public override int GetSize()
        {
            return Size;
        }

        public override int GetSizeFromBytes()
        {
            // MinSize and Size are both 35, so GetSize and GetSizeFromBytes agree.
            return MinSize;
        }

        public override byte[] ToBytes()
        {
            using (MemoryStream ms = new MemoryStream(GetSize()))
            {
                BinaryWriter bw = new BinaryWriter(ms);

                // The order and widths here define the wire layout and must match FromBytes field
                // for field. BinaryWriter writes multi-byte integers little-endian. Some values
                // are written through properties and some through fields, with the same result.
                bw.Write(Allapot);
                bw.Write(Error);
                bw.Write(Riasztas);

                bw.Write(MaxFileSzam);

                bw.Write(MMLiter1Analog);
                bw.Write(MMLiter1Konvertalt);
                bw.Write(_mmInput);

                bw.Write(_fuelStart);
                bw.Write(_fuelStop);
                bw.Write(_fuelLiter);
                bw.Write(_injected);
                bw.Write(_fueling);
                bw.Write(_fuelError);

                bw.Write(_vin);

                bw.Write(_input);
                bw.Write(_injectorInUse);
                bw.Write(_injectorError);

                bw.Flush();
                // GetBuffer returns the whole underlying array, whose length is the GetSize()
                // capacity as long as the writes fit.
                return ms.GetBuffer();
            }
        }

        public override void FromBytes(byte[] data)
        {
            int sizeFromBytes = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException(@"A 'data' értéke null.");
            // A buffer shorter than 35 bytes is rejected before anything is read. Longer buffers
            // are accepted, and their extra bytes are ignored.
            if (data.Length < sizeFromBytes)
                throw new PacketException(@"A 'data' mérete túl kicsi.");

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);

                // Values are read straight into the backing fields in ToBytes order, so parsing
                // raises no change notifications, including the bit-string ones.
                Packets.ReadFromReader(br, ref _allapot);
                Packets.ReadFromReader(br, ref _error);
                Packets.ReadFromReader(br, ref _riasztas);                
                // MaxFileSzam is the only field in this block read with ReadFromReaderCheckLength
                // rather than ReadFromReader.
                Packets.ReadFromReaderCheckLength(br, ref _maxFileSzam);

                Packets.ReadFromReader(br, ref _mmLiter1Analog);
                Packets.ReadFromReader(br, ref _mmLiter1Konvertalt);
                Packets.ReadFromReader(br, ref _mmInput);

                Packets.ReadFromReader(br, ref _fuelStart);
                Packets.ReadFromReader(br, ref _fuelStop);
                Packets.ReadFromReader(br, ref _fuelLiter);
                Packets.ReadFromReader(br, ref _injected);
                Packets.ReadFromReader(br, ref _fueling);
                Packets.ReadFromReader(br, ref _fuelError);

                Packets.ReadFromReader(br, ref _vin);

                Packets.ReadFromReader(br, ref _input);
                Packets.ReadFromReader(br, ref _injectorInUse);
                Packets.ReadFromReader(br, ref _injectorError);

                _refreshAllapot();
                _refreshRiasztas();
                _refreshError();

                _setErrorString();
            }
        }
        #endregion
    }
}
