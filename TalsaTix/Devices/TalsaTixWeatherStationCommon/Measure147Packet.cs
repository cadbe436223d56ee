using System;

namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    public class Measure147Packet :
        AMeasurePacket,
        ILog,
        Communications.IPacket
    {
        protected BaseLogPacket _blp;

        protected UInt16 _s5te_1_wwc;
        protected UInt16 _s5te_2_wwc;

        protected Int16 _s5te_1_temp;
        protected Int16 _s5te_2_temp;

        protected UInt16 _s5te_1_ec;
        protected UInt16 _s5te_2_ec;

        protected Int32 _mps6_1_wp;
        protected Int32 _mps6_2_wp;

        protected UInt16 _analogLWSW1Temp;
        protected UInt16 _analogPirano;
        protected UInt16 _analogVin;

        protected UInt16 _analogWindDir;

        protected UInt16 _impRain;

        protected Byte _impWind;

        protected UInt16 _bmePressure;

        protected Int16 _bmeTemp;

        protected UInt16 _bmeRH;

        /// <summary>
        /// MinSize and Size must both equal the byte count read in FromBytes (37). They are public
        /// static, not readonly, so any assignment elsewhere changes the length check for every
        /// instance.
        /// </summary>
        public static Int32 MinSize = 37;
        public static Int32 Size = 37;

        // Description:
        // Gets the date time of the measurement.
        public override DateTime DatumIdo
        {
            get { return _blp.DTDatumIdo; }
        }
        // Description:
        // Gets the 'data1'.
        public override Single Data1
        {
            get
            {
                // A value is returned only when its "measured" bit is set and its error bit is
                // clear. Otherwise the result is NaN, never the raw marker value.
                if ((SzenzorAllapot & 0x400) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x400) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateData1(_bmePressure);
            }
        }
        // Description:
        // Gets the batery voltage.
        public override Single BattV
        {
            get
            {
                if ((SzenzorAllapot & 0x40) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x40) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateBattV(_analogVin);
            }
        }
        // Description:
        // Gets the air temperature in celcius.
        public override Single AirTC
        {
            get
            {
                if ((SzenzorAllapot & 0x800) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x800) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateAirTC(_bmeTemp);
            }
        }
        // Description:
        // Gets the relative humidity in percents.
        public override Single RH
        {
            get
            {
                if ((SzenzorAllapot & 0x1000) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x1000) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateRH(_bmeRH);
            }
        }
        // Description:
        // Gets the total irradiation in Watt/m2.
        public override Single SlrW
        {
            get
            {
                if ((SzenzorAllapot & 0x20) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x20) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateSlrW(_analogPirano);
            }
        }
        // Description:
        // Gets the total Solar radiation in kJ/m2.
        public override Single Slrkj
        {
            // This shares bit 0x20 and the raw field with SlrW. Both values are present or absent
            // together and differ only in the conversion applied.
            get
            {
                if ((SzenzorAllapot & 0x20) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x20) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateSlrkj(_analogPirano);
            }
        }
        // Description:
        // Gets the 'T107_C'.
        public override Single T107_C
        {
            get
            {
                if ((SzenzorAllapot & 0x10) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x10) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                // The raw word is shared with leaf wetness. GetW1Temp extracts the temperature
                // part, and that same extracted value is what the 0x10 flag tests.
                return CalculateT107_C(GetW1Temp(_analogLWSW1Temp));
            }
        }
        // Description:
        // Gets the Leaf Wetness dry.
        public override Single LWMDry
        {
            get
            {
                if ((SzenzorAllapot & 0x8) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x8) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateLWMDry(GetLws(_analogLWSW1Temp));
            }
        }
        // Description:
        // Gets the Leaf Wetness condensation.
        public override Single LWMCon
        {
            // The three leaf wetness values share bit 0x8 and the same raw word. Only the
            // conversion step differs between them.
            get
            {
                if ((SzenzorAllapot & 0x8) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x8) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateLWMCon(GetLws(_analogLWSW1Temp));
            }
        }
        // Description:
        // Gets the Leaf Wetness wet.
        public override Single LWMWet
        {
            get
            {
                if ((SzenzorAllapot & 0x8) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x8) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateLWMWet(GetLws(_analogLWSW1Temp));
            }
        }
        // Description:
        // Gets the 'VW_1'.
        public override Single VW_1
        {
            get
            {
                if ((SzenzorAllapot & 0x1) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x1) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateVW_1FromS5Te(_s5te_1_wwc);
            }
        }
        // Description:
        // Gets the 'VW_2'.
        public override Single VW_2
        {
            get
            {
                if ((SzenzorAllapot & 0x2) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x2) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateVW_2FromS5Te(_s5te_2_wwc);
            }
        }
        // Description:
        // Gets the Wind speed.
        public override Single WS_ms
        {
            get
            {
                if ((SzenzorAllapot & 0x200) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x200) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateWS_ms(_impWind);
            }
        }
        // Description:
        // Gets the 'WindDir'.
        public override Single WindDir
        {
            get
            {
                if ((SzenzorAllapot & 0x80) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x80) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateWindDir(_analogWindDir);
            }
        }
        // Description:
        // Gets the 'ImpRain'.
        public override Single Rain_mm 
        {
            get
            {
                if ((SzenzorAllapot & 0x100) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba & 0x100) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateRain_mm(_impRain);

            }
        }
        // Description:
        // Gets the temperature 2.
        public override Single T107_C_2 
        {
            get
            {
                // This uses the second flag pair. Its bit values overlap with the first pair, so a
                // bit must always be tested against the matching mask.
                if ((SzenzorAllapot2 & 1) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba2 & 1) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateT107_C_2(_s5te_1_temp);
            }
        }
        // Description:
        // Gets the temperature 3.
        public override Single T107_C_3 
        {
            get
            {
                if ((SzenzorAllapot2 & 2) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba2 & 2) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateT107_C_3(_s5te_2_temp);
            }
        }
        // Description:
        // Gets the electrical conductivity 1.
        public override Single WEC_1
        {
            get
            {
                if ((SzenzorAllapot2 & 4) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba2 & 4) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateWEC_1(_s5te_1_ec);
            }
        }
        // Description:
        // Gets the electrical conductivity 2.
        public override Single WEC_2 
        {
            get
            {
                if ((SzenzorAllapot2 & 8) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba2 & 8) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateWEC_2(_s5te_2_ec);
            }
        }
        // Description:
        // Gets the water potential 1.
        public override Single WP_1 
        {
            get
            {
                if ((SzenzorAllapot2 & 16) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba2 & 16) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateWP_1(_mps6_1_wp);
            }
        }
        // Description:
        // Gets the water potential 2.
        public override Single WP_2 
        {
            get
            {
                if ((SzenzorAllapot2 & 32) == 0)
                    // property was not measured
                    return Single.NaN;
                if ((SzenzorHiba2 & 32) > 0)
                    // property was measured, however some error occured
                    return Single.NaN;

                return CalculateWP_2(_mps6_2_wp);
            }
        }

        private Byte[] _adat;
        public Measure147Packet(BaseLogPacket blp)
        {
            _blp = blp;
        }
        public Byte[] Adat
        {
            get { return _adat; }
            set
            {
                // This is a reference comparison. Assigning an array with the same contents but a
                // different instance still replaces the stored one.
                if (_adat != value)
                {
                    _adat = value;
                }
            }
        }

        /// <summary>
        /// This builds the "measured" bit mask. A bit is set when its raw field differs from that
        /// field's missing marker. Bit 0x4 is never set, so any reader of this mask must not treat
        /// it as a sensor. The first four bits use += and the rest use |=. Both give the same
        /// result only because each bit is added at most once.
        /// </summary>
        protected virtual Int16 _calculateSzenzorAllapot()
        {
            Int16 sa = 0;
            //S5TE_Vol_Wat_Eq (volumetric water content equivalent)
            //Note: 0xFFFF indicates an invalid parameter.
            //S5TE_Vol_Wat_Eq_1
            if (_s5te_1_wwc != 0xFFFF)
                sa += 0x1;
            //S5TE_Vol_Wat_Eq_2
            if (_s5te_2_wwc != 0xFFFF)
                sa += 0x2;
            //Note: 0x7 indicates an invalid parameter.
            //LWSW1_Temp_Leaf_Wet (LWSW1 [LWT-SW] LEAF WETNESS)
            if (GetLws(_analogLWSW1Temp) != 0x7)
                sa += 0x8;

            //ACR_SW1_Temp
            //ACR-SW1 [LWT-SW] LEAF WETNESS Temperature
            //Note: 0xFFF indicates an invalid parameter.
            if (GetW1Temp(_analogLWSW1Temp) != 0xFFF)
                sa += 0x10;
            // AnalogPIRano
            if (_analogPirano != 0xffff)
                sa |= 0x20;
            // AnalogVin
            if (_analogVin != 0xffff)
                sa |= 0x40;
            // AnalogWind
            if (_analogWindDir != 0xffff)
                sa |= 0x80;
            if (_impRain != 0xffff)
                sa |= 0x100;
            // The wind count is a single byte, so its missing marker is 0xFF and its error marker
            // is 0xFE.
            if (_impWind != 0xff)
                sa |= 0x200;
            if (_bmePressure != 0xffff)
                sa |= 0x0400;
            // The temperature marker is 0x0FFF (4095), not 0xFFFF, because this field is a signed
            // 16-bit value. The matching error marker below is 0x0FFE.
            if (_bmeTemp != 0x0fff)
                sa |= 0x0800;
            if (_bmeRH != 0xffff)
                sa |= 0x1000;
            return sa;
        }
        /// <summary>
        /// This is the second "measured" mask, for the soil temperature, conductivity and water
        /// potential fields. The temperatures use 4095 (0x0FFF), the conductivities use 65535
        /// (0xFFFF), and the water potentials use 268435455 (0x0FFFFFFF).
        /// </summary>
        protected virtual Int16 _calculateSzenzorAllapot2()
        {
            Int16 sa = 0;
            // S5.te 1 temp
            if (_s5te_1_temp != 4095)
                sa |= 0x1;
            // S5.te 2 temp
            if (_s5te_2_temp != 4095)
                sa |= 0x2;
            // S5.te 1 EC
            if (_s5te_1_ec != 65535)
                sa |= 0x4;
            // S5.te 2 EC
            if (_s5te_2_ec != 65535)
                sa |= 0x8;
            // MPS-6 1 WP
            if (_mps6_1_wp != 268435455)
                sa |= 0x10;
            // MPS-6 2 WP
            if (_mps6_2_wp != 268435455)
                sa |= 0x20;
            return sa;
        }
        /// <summary>
        /// This is the error mask. A field equal to its error marker, one below its missing marker
        /// (for example 0xFFFE against 0xFFFF), sets its bit here. Bits 0x1 and 0x2 are never set,
        /// so the two VW values can only be reported as missing, never as failed.
        /// </summary>
        protected virtual Int16 _calculateSzenzorHiba()
        {
            Int16 sh = 0;
            if (GetLws(_analogLWSW1Temp) == 0x6)
                sh |= 0x8;
            if (GetW1Temp(_analogLWSW1Temp) == 0xffe)
                sh |= 0x10;
            // AnalogPIRano
            if (_analogPirano == 0xfffe)
                sh |= 0x20;
            // AnalogVin
            if (_analogVin == 0xfffe)
                sh |= 0x40;
            // AnalogWind
            if (_analogWindDir == 0xfffe)
                sh |= 0x80;
            // ImpRain
            if (_impRain == 0xfffe)
                sh |= 0x100;
            // ImpWind
            if (_impWind == 0xfe)
                sh |= 0x200;
            // BMEP
            if (_bmePressure == 0xfffe)
                sh |= 0x0400;
            // BME T
            if (_bmeTemp == 0x0ffe)
                sh |= 0x0800;
            // BME RH
            if (_bmeRH == 0xfffe)
                sh |= 0x1000;
            return sh;

        }
        /// <summary>
        /// Only the water potentials have an error marker, 268435454 (0x0FFFFFFE). For the soil
        /// temperatures and conductivities, bits 0x1 to 0x8 are never set, so an error value in
        /// those fields passes through as a reading.
        /// </summary>
        protected virtual Int16 _calculateSzenzorHiba2()
        {
            Int16 sh = 0;
            // MPS-6 1 WP
            if (_mps6_1_wp == 268435454)
                sh |= 0x10;
            // MPS-6 2 WP
            if (_mps6_2_wp == 268435454)
                sh |= 0x20;
            return sh;
        }

        public virtual Int32 GetSize()
        {
            return Size;
        }
        public virtual Int32 GetSizeFromBytes()
        {
            return MinSize;
        }
    
        /// <summary>
        /// Only decoding is supported. Encoding throws.
        /// </summary>
        public virtual Byte[] ToBytes()
        {
            throw new NotImplementedException();
        }
        public virtual void FromBytes(Byte[] data)
        {
            Int32 ms = GetSizeFromBytes();
            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");
            // Longer arrays are accepted. Only the first 37 bytes are read and the rest are
            // ignored.
            if (data.Length < ms)
                throw new Communications.PacketException("A 'data' mérete túl kicsi.");
            using (System.IO.MemoryStream ms2 = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader sr = new System.IO.BinaryReader(ms2);
                Communications.Packets.ReadFromReader(sr, ref _s5te_1_wwc);
                Communications.Packets.ReadFromReader(sr, ref _s5te_2_wwc);
                // The field reads must stay in this exact order and with these exact types,
                // because each read consumes the next bytes of the record. The sizes add up to 37
                // bytes: six 2-byte soil fields (12), two 4-byte water potentials (20), four
                // 2-byte analog words (28), rain (30), a 1-byte wind count (31), then pressure,
                // temperature and humidity at 2 bytes each (37). Changing a type or the order
                // shifts every field that follows.
                Communications.Packets.ReadFromReader(sr, ref _s5te_1_temp);
                Communications.Packets.ReadFromReader(sr, ref _s5te_2_temp);
                Communications.Packets.ReadFromReader(sr, ref _s5te_1_ec);
                Communications.Packets.ReadFromReader(sr, ref _s5te_2_ec);
                Communications.Packets.ReadFromReader(sr, ref _mps6_1_wp);
                Communications.Packets.ReadFromReader(sr, ref _mps6_2_wp);
                Communications.Packets.ReadFromReader(sr, ref _analogLWSW1Temp);
                Communications.Packets.ReadFromReader(sr, ref _analogPirano);
                Communications.Packets.ReadFromReader(sr, ref _analogVin);
                Communications.Packets.ReadFromReader(sr, ref _analogWindDir);
                Communications.Packets.ReadFromReader(sr, ref _impRain);
                Communications.Packets.ReadFromReader(sr, ref _impWind);
                Communications.Packets.ReadFromReader(sr, ref _bmePressure);
                Communications.Packets.ReadFromReader(sr, ref _bmeTemp);
                Communications.Packets.ReadFromReader(sr, ref _bmeRH);
                // The flag words are derived only from the raw fields, so they are recomputed here
                // after all fields have been read. Each property getter checks these flags before
                // it converts a value.
                _szenzorAllapot = _calculateSzenzorAllapot();
                _szenzorHiba = _calculateSzenzorHiba();
                _szenzorAllapot2 = _calculateSzenzorAllapot2();
                _szenzorHiba2 = _calculateSzenzorHiba2();
                
            }
            // Adat is assigned only after parsing succeeds. If a read throws, the fields may be
            // partly overwritten, but Adat keeps the previous array.
            Adat = data;
        }
    }
}
