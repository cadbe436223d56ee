/*
 * Decodes a record variant that shares the first nine fields of the 143 layout but replaces the
 * pressure/temperature/humidity block with two temperature/humidity pairs and a frost word.
 * FromBytes checks the length, reads every field in order and then builds the presence and fault
 * masks, which here also carry the temperature2 and relhumidity2 bits. The conversion properties
 * gate each reading on its mask bits and return NaN, or null for Frost, when a reading is missing
 * or faulty. The class derives from Measure141Packet directly, so none of Measure143Packet's
 * fields or overrides apply here.
 */
using System;
using System.Text;
using TalsaTix.Communications;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    /// <summary>
    /// Declares its own copies of the analog and pulse fields because it does not inherit from
    /// Measure143Packet. There is no pressure field, and Data1 is not overridden here.
    /// </summary>
    public class Measure145Packet : Measure141Packet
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
        /// 4095: nincs mérés
        /// 4094: szenzorhiba
        /// 0...4093: mért érték
        /// </summary>
        protected short _shtTemp1;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _shtRH1;
        /// <summary>
        /// 4095: nincs mérés
        /// 4094: szenzorhiba
        /// 0...4093: mért érték
        /// </summary>
        protected short _shtTemp2;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _shtRH2;
        /// <summary>
        /// 65535: nincs mérés
        /// 65534: szenzorhiba
        /// 0...65533: mért érték
        /// </summary>
        protected ushort _frost;


        public Measure145Packet(BaseLogPacket blp) : base(blp)
        {
        }


        /// <summary>
        /// The first eight terms match the first eight reads in FromBytes, the 1 is _impWind, and
        /// the five 2-byte terms are the two temperature/humidity pairs plus _frost: 16 + 1 + 10 =
        /// 27.
        /// </summary>
        public static int MinSize = 2 + 2 + 2 + 2 + 2 + 2 + 2 + 2 + 1 + 2 + 2 + 2 + 2 + 2;  // 27
        /// <summary>
        /// Equals MinSize, so GetSize and GetSizeFromBytes both report 27.
        /// </summary>
        public static int Size = MinSize;  // 27

        #region Conversions

        public override float BattV
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.battv) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.battv) > 0) return Single.NaN;  // szenzorhiba

                // Gated and converted the same way as in Measure143Packet.
                return CalculateBattV(this._analogVin);
            }
        }

        public override float AirTC
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.temperature) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.temperature) > 0) return Single.NaN;  // szenzorhiba

                // The first temperature/humidity pair feeds AirTC and RH through the same
                // inherited converters that the 143 record uses.
                return CalculateAirTC(this._shtTemp1);
            }
        }

        public override float RH
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.relhumidity) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.relhumidity) > 0) return Single.NaN;  // szenzorhiba

                return CalculateRH(this._shtRH1);
            }
        }

        public override float SlrW
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.piranosw) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.piranosw) > 0) return Single.NaN;  // szenzorhiba

                // SlrW and Slrkj share _analogPirano and the piranosw bit, so they turn NaN
                // together.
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

                // _impRain is a word field, so its markers are 65535 and 65534.
                return CalculateRain_mm(this._impRain);
            }
        }

        public override float AirTC2
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.temperature2) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.temperature2) > 0) return Single.NaN;  // szenzorhiba

                // The second temperature reuses CalculateAirTC but is gated by the temperature2
                // bits instead of temperature.
                return CalculateAirTC(this._shtTemp2);
            }
        }

        public override float RH2
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.relhumidity2) == 0) return Single.NaN;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.relhumidity2) > 0) return Single.NaN;  // szenzorhiba

                // The second humidity reuses CalculateRH, gated by the relhumidity2 bits.
                return CalculateRH(this._shtRH2);
            }
        }

        /// <summary>
        /// Frost needs both pairs: it returns null if any of the four presence bits is clear or any
        /// of the four fault bits is set, even when only one sensor is affected. For example, a
        /// fault on _shtRH2 alone returns null.
        /// </summary>
        public override Nullable<int> Frost
        {
            get
            {
                if ((SzenzorAllapot & (int)Masures.temperature) == 0 ||
                    (SzenzorAllapot & (int)Masures.relhumidity) == 0 ||
                    (SzenzorAllapot & (int)Masures.temperature2) == 0 ||
                    (SzenzorAllapot & (int)Masures.relhumidity2) == 0) return null;  // nem volt mérés
                if ((SzenzorHiba & (int)Masures.temperature) > 0 ||
                    (SzenzorHiba & (int)Masures.relhumidity) > 0 ||
                    (SzenzorHiba & (int)Masures.temperature2) > 0 ||
                    (SzenzorHiba & (int)Masures.relhumidity2) > 0) return null;  // szenzorhiba

                // Only the pair bits gate this call; the builders below give _frost no bit of its
                // own.
                return CalculateFrost(this._frost);
            }
        }

        #endregion


        /// <summary>
        /// Adds the bits for this layout's fields onto the base mask. The two pairs map to
        /// temperature/relhumidity and temperature2/relhumidity2, and _frost is not tested.
        /// </summary>
        protected override Int16 _calculateSzenzorAllapot()
        {
            // Starting from the base result keeps the inherited fields' bits.
            Int16 szenzorAllapot = base._calculateSzenzorAllapot();

            if (_analogPirano != 65535) szenzorAllapot |= (int)Masures.piranosw;
            if (_analogVin != 65535) szenzorAllapot |= (int)Masures.battv;
            if (_analogWindDir != 65535) szenzorAllapot |= (int)Masures.analogwindir;
            if (_impRain != 65535) szenzorAllapot |= (int)Masures.impraingout5mm;
            if (_impWind != 255) szenzorAllapot |= (int)Masures.impwind;
            // Both temperature fields use 4095, not 65535, as their missing code.
            if (_shtTemp1 != 4095) szenzorAllapot |= (int)Masures.temperature;
            if (_shtRH1 != 65535) szenzorAllapot |= (int)Masures.relhumidity;
            if (_shtTemp2 != 4095) szenzorAllapot |= (int)Masures.temperature2;
            if (_shtRH2 != 65535) szenzorAllapot |= (int)Masures.relhumidity2;

            return szenzorAllapot;
        }

        /// <summary>
        /// Mirrors the presence builder with fault codes: 65534 for the word fields, 254 for
        /// _impWind and 4094 for both temperatures. A field holding its missing code sets no fault
        /// bit.
        /// </summary>
        protected override Int16 _calculateSzenzorHiba()
        {
            Int16 szenzorHiba = base._calculateSzenzorHiba();

            if (_analogPirano == 65534) szenzorHiba |= (int)Masures.piranosw;
            if (_analogVin == 65534) szenzorHiba |= (int)Masures.battv;
            if (_analogWindDir == 65534) szenzorHiba |= (int)Masures.analogwindir;
            if (_impRain == 65534) szenzorHiba |= (int)Masures.impraingout5mm;
            if (_impWind == 254) szenzorHiba |= (int)Masures.impwind;
            if (_shtTemp1 == 4094) szenzorHiba |= (int)Masures.temperature;
            if (_shtRH1 == 65534) szenzorHiba |= (int)Masures.relhumidity;
            if (_shtTemp2 == 4094) szenzorHiba |= (int)Masures.temperature2;
            if (_shtRH2 == 65534) szenzorHiba |= (int)Masures.relhumidity2;

            return szenzorHiba;
        }

        #region IPacket Members

        /// <summary>
        /// Writes name: value entries separated by spaces, beginning with the two masks, and ends
        /// with a trailing space.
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
            return Measure145Packet.Size;
        }
        public override Int32 GetSizeFromBytes()
        {
            return Measure145Packet.MinSize;
        }

        /// <summary>
        /// Parses from the start of data; the reads cover the first 27 bytes, and nothing here
        /// reads any bytes past them.
        /// </summary>
        public override void FromBytes(Byte[] data)
        {
            Int32 size = this.GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Checked before reading, so a short array throws before any field changes.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(ms);
                // Reads follow the MinSize layout: the first nine reads match the 143 record, then
                // the pairs are read as temp1, RH1, temp2, RH2, and _frost comes last.
                Packets.ReadFromReader(reader, ref this._ec5_1_Wet);
                Packets.ReadFromReader(reader, ref this._ec5_2_Wet);
                Packets.ReadFromReader(reader, ref this._ec5_3_Wet);
                Packets.ReadFromReader(reader, ref this._analogLWSW1Temp);
                Packets.ReadFromReader(reader, ref this._analogPirano);
                Packets.ReadFromReader(reader, ref this._analogVin);
                Packets.ReadFromReader(reader, ref this._analogWindDir);
                Packets.ReadFromReader(reader, ref this._impRain);
                Packets.ReadFromReader(reader, ref this._impWind);
                Packets.ReadFromReader(reader, ref this._shtTemp1);
                Packets.ReadFromReader(reader, ref this._shtRH1);
                Packets.ReadFromReader(reader, ref this._shtTemp2);
                Packets.ReadFromReader(reader, ref this._shtRH2);
                Packets.ReadFromReader(reader, ref this._frost);

                // The masks are built only after all reads, because both builders inspect every
                // field.
                _szenzorAllapot = this._calculateSzenzorAllapot();
                _szenzorHiba = this._calculateSzenzorHiba();
            }
            // The raw array is stored only after parsing succeeds.
            this.Adat = data;
        }

        #endregion
    }
}
