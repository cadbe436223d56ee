/*
 * Decodes one fixed-layout binary record of station readings and exposes each reading as a
 * converted value or NaN. FromBytes checks the length, reads the inherited fields and then this
 * type's fields in a fixed order, and only after every field is filled builds two bit masks: one
 * marking which readings carry a value and one marking which report a sensor fault. Each
 * conversion property tests its bit in both masks before it hands the raw field to an inherited
 * Calculate helper. A reading marked missing or faulty therefore never reaches a converter.
 */
using System;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Adds analog, pulse-count and pressure/temperature/humidity fields on top of the inherited
    /// layout. Each raw field keeps its measured value in the low range and reserves its top two
    /// codes as the missing and fault markers, which the two mask builders below turn into Masures
    /// bits.
    /// </summary>
    public class Measure143Packet : Measure141Packet
    {
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...4095: mért érték
        /// </summary>
        protected ushort _analogPirano;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...4095: mért érték
        /// </summary>
        protected ushort _analogVin;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...4095: mért érték
        /// </summary>
        protected ushort _analogWindDir;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...4095: mért érték
        /// </summary>
        protected ushort _impRain;
        /// <summary>
        /// 255: nincs mérés
        /// 254: szenzorhiba
        /// 0...253: mért érték
        /// </summary>
        protected byte _impWind;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _bmePressure;
        /// <summary>
        /// 4095: nincs mérés
        /// 4094: szenzorhiba
        /// 0...4093: mért érték
        /// </summary>
        protected short _bmeTemp;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _bmeRH;


        /// <summary>
        /// Passes blp straight to the base constructor; this type adds no setup of its own.
        /// </summary>
        public Measure143Packet(BaseLogPacket blp) : base(blp)
        {
        }


        /// <summary>
        /// The first eight 2-byte terms line up with the first eight reads in FromBytes, the 1 is
        /// the single byte of _impWind, and the last three terms are the pressure, temperature and
        /// humidity words: 16 + 1 + 6 = 23.
        /// </summary>
        public static int MinSize = 2 + 2 + 2 + 2 + 2 + 2 + 2 + 2 + 1 + 2 + 2 + 2;  // 23
        /// <summary>
        /// Equals MinSize, so GetSize and GetSizeFromBytes both report 23.
        /// </summary>
        public static int Size = MinSize;  // 23

        #region Conversions

        public override float Data1 
        {
            get
            {
                // The presence bit is set in _calculateSzenzorAllapot only when _bmePressure is
                // not 65535, so a clear bit returns NaN before the raw value reaches the
                // converter.
                if ((SzenzorAllapot & (int)Masures.bmePressure) == 0) return Single.NaN;  // nem volt mérés
                // The fault test comes second; a raw 65534 sets this fault bit, so the fault code
                // is never converted as if it were a pressure.
                if ((SzenzorHiba & (int)Masures.bmePressure) > 0) return Single.NaN;  // szenzorhiba

                // Data1 carries the pressure reading; the scaling from raw units is left to the
                // inherited CalculateData1.
                return CalculateData1(_bmePressure);
            }
        }


        public override float BattV 
        {
            get 
            {
                if ((SzenzorAllapot & (int)Masures.battv) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.battv) > 0) return Single.NaN;  // szenzorhiba

                // _analogVin holds a raw count in 0...4095, which CalculateBattV scales.
                return CalculateBattV(this._analogVin);
            }
        }

        public override float AirTC 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.temperature) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.temperature) > 0) return Single.NaN;  // szenzorhiba

                // Temperature uses 4095 and 4094 as its markers instead of 65535 and 65534, and
                // the mask builders test for the same codes.
                return CalculateAirTC(this._bmeTemp);
            }
        }

        public override float RH 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.relhumidity) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.relhumidity) > 0) return Single.NaN;  // szenzorhiba

                return CalculateRH(this._bmeRH);
            }
        }

        public override float SlrW 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.piranosw) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.piranosw) > 0) return Single.NaN;  // szenzorhiba

                // SlrW and Slrkj read the same _analogPirano field and share the piranosw bit, so
                // both become NaN together; they differ only in the inherited converter.
                return CalculateSlrW(this._analogPirano);
            }
        }
        public override float Slrkj 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.piranosw) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.piranosw) > 0) return Single.NaN;  // szenzorhiba

                return CalculateSlrkj(this._analogPirano);
            }
        }

        public override float WS_ms 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.impwind) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.impwind) > 0) return Single.NaN;  // szenzorhiba

                // _impWind is a single byte, so its markers are 255 and 254 and valid readings lie
                // in 0...253.
                return CalculateWS_ms(this._impWind);
            }
        }

        public override float WindDir 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.analogwindir) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.analogwindir) > 0) return Single.NaN;  // szenzorhiba

                return CalculateWindDir(this._analogWindDir);
            }
        }

        public override float Rain_mm 
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.impraingout5mm) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.impraingout5mm) > 0) return Single.NaN;  // szenzorhiba

                return CalculateRain_mm(this._impRain);
            }
        }

        #endregion


        /// <summary>
        /// Extends the base presence mask: each field that does not hold its missing code ORs in
        /// its Masures bit. Example: if only _impWind is 255, every bit added here except impwind
        /// is set. A fault code such as 65534 still counts as present, and the fault mask marks it
        /// separately.
        /// </summary>
        protected override Int16 _calculateSzenzorAllapot()
        {
            // Starting from the base result keeps the bits that belong to the inherited fields.
            Int16 szenzorAllapot = base._calculateSzenzorAllapot();

            if (_analogPirano != 65535) szenzorAllapot |= (int)Masures.piranosw;
            if (_analogVin != 65535) szenzorAllapot |= (int)Masures.battv;
            if (_analogWindDir != 65535) szenzorAllapot |= (int)Masures.analogwindir;
            if (_impRain != 65535) szenzorAllapot |= (int)Masures.impraingout5mm;
            if (_impWind != 255) szenzorAllapot |= (int)Masures.impwind;
            if (_bmePressure != 65535) szenzorAllapot |= (int)Masures.bmePressure;
            // The signed temperature is compared against 4095, not 65535.
            if (_bmeTemp != 4095) szenzorAllapot |= (int)Masures.temperature;
            if (_bmeRH != 65535) szenzorAllapot |= (int)Masures.relhumidity;

            return szenzorAllapot;
        }

        /// <summary>
        /// Builds the fault mask the same way but tests for the fault code instead: 65534 for the
        /// word fields, 254 for _impWind and 4094 for _bmeTemp.
        /// </summary>
        protected override Int16 _calculateSzenzorHiba()
        {
            Int16 szenzorHiba = base._calculateSzenzorHiba();

            if (_analogPirano == 65534) szenzorHiba |= (int)Masures.piranosw;
            if (_analogVin == 65534) szenzorHiba |= (int)Masures.battv;
            if (_analogWindDir == 65534) szenzorHiba |= (int)Masures.analogwindir;
            if (_impRain == 65534) szenzorHiba |= (int)Masures.impraingout5mm;
            if (_impWind == 254) szenzorHiba |= (int)Masures.impwind;
            if (_bmePressure == 65534) szenzorHiba |= (int)Masures.bmePressure;
            if (_bmeTemp == 4094) szenzorHiba |= (int)Masures.temperature;
            if (_bmeRH == 65534) szenzorHiba |= (int)Masures.relhumidity;

            return szenzorHiba;
        }

        #region IPacket Members

        /// <summary>
        /// Writes name: value entries separated by spaces, starting with the two masks, so the
        /// result ends with a trailing space.
        /// </summary>
        public override string ToStringAll()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("_szenzorAllapot: {0} ", SzenzorAllapot);
            sb.AppendFormat("_szenzorHiba: {0} ", SzenzorHiba);
            sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
            sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
            sb.AppendFormat("_ec5_3_Wet: {0} ", _ec5_3_Wet);
            sb.AppendFormat("_analogLWSW1Temp: {0} ", _analogLWSW1Temp);

            return sb.ToString();
        }

        public override Int32 GetSize()
        {
            return Measure143Packet.Size;
        }
        /// <summary>
        /// FromBytes uses this value as its minimum length check.
        /// </summary>
        public override Int32 GetSizeFromBytes()
        {
            return Measure143Packet.MinSize;
        }

        /// <summary>
        /// Parses one record from the start of data; bytes past the 23-byte minimum are read by
        /// nothing here.
        /// </summary>
        public override void FromBytes(Byte[] data)
        {
            Int32 size = this.GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Checked before any read, so a short array throws PacketException before any field is
            // overwritten.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(ms);
                // The read order is the wire layout: the four inherited fields first, then this
                // type's fields in the same order as the MinSize terms. Changing either one
                // without the other breaks decoding.
                Packets.ReadFromReader(reader, ref this._ec5_1_Wet);
                Packets.ReadFromReader(reader, ref this._ec5_2_Wet);
                Packets.ReadFromReader(reader, ref this._ec5_3_Wet);
                Packets.ReadFromReader(reader, ref this._analogLWSW1Temp);
                Packets.ReadFromReader(reader, ref this._analogPirano);
                Packets.ReadFromReader(reader, ref this._analogVin);
                Packets.ReadFromReader(reader, ref this._analogWindDir);
                Packets.ReadFromReader(reader, ref this._impRain);
                Packets.ReadFromReader(reader, ref this._impWind);
                Packets.ReadFromReader(reader, ref this._bmePressure);
                Packets.ReadFromReader(reader, ref this._bmeTemp);
                Packets.ReadFromReader(reader, ref this._bmeRH);

                // The masks are built only after every field has been read, since both builders
                // inspect all of them. These are virtual calls, so a subclass override would run
                // here as well.
                _szenzorAllapot = this._calculateSzenzorAllapot();
                _szenzorHiba = this._calculateSzenzorHiba();
            }
            // The raw array is kept only once parsing has finished; an exception thrown above
            // leaves Adat unchanged.
            this.Adat = data;
        }

        #endregion
    }
}
