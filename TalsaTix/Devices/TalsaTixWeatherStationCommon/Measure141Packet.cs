/*
 * Decodes an eight-byte weather-station record and exposes it through the AMeasurePacket
 * properties. The record holds three soil-moisture readings and one word that packs a leaf-wetness
 * state with a 1-Wire temperature. FromBytes reads the four 16-bit words and then derives two bit
 * masks: a sensor's presence bit is set when its raw value is not the inactive marker, and its
 * fault bit is set when the value equals the error marker. Each overridden getter returns NaN
 * unless its bit is present and not faulty; otherwise it converts the raw value with the base
 * class helpers. The mask builders and size getters are virtual, so Measure142Packet can read a
 * longer record and add bits 0x0020 to 0x1000.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    using TalsaTix.Classes;
    using TalsaTix.Communications;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;

    #region DOCUMENTATION ENGINE 1.1;

    [Documentation(
        Type = "Packet",
        Name = "Measure141Packet",
        Description = "TalsaTixWeatherStationCommon Measure141_T://TalsaTixWeatherStationCommon measure141Packet csomag"
        )]
    [LogTable(Table = "AMERO_MEAS_141", Host = "WMCombinedRecord")]

    #endregion DOCUMENTATION ENGINE 1.1;

    public class Measure141Packet : AMeasurePacket, ILog, IPacket
    {
        #region Packet Members
        #region Extraction Enums
        #endregion Extraction Enums
        #region Transfer Protocols
        /// <summary>
        /// Size of <see cref="Measure141Packet" /> in the Flash in bytes.
        /// </summary>
        public static int MinSize = 8;

        /// <summary>
        /// Size of <see cref="Measure141Packet" /> in the Flash in bytes.
        /// </summary>
        public static int Size = 8;

        /// <summary>
        /// Set once by the constructor and read only by DatumIdo to supply the measurement time.
        /// </summary>
        protected BaseLogPacket _blp;

        /// <summary>
        /// EC5 Talaj nedvesség 1
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure141_T" member="_ec5_1_Wet" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        protected UInt16 _ec5_1_Wet;

        /// <summary>
        /// EC5 Talaj nedvesség 2
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure141_T" member="_ec5_2_Wet" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        protected UInt16 _ec5_2_Wet;

        /// <summary>
        /// EC5 Talaj nedvesség 3
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure141_T" member="_ec5_3_Wet" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        protected UInt16 _ec5_3_Wet;

        /// <summary>
        /// Levélnedvesség: 0-száraz, 1-közötte, 2-nedves<br />
        /// Levélfelszíni hőmérséklet<br />
        /// </summary>
        /// <remarks>
        /// inaktiv: 4095 = 0xFFF; hiba: 4094 = 0xFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure141_T" member="_analogLWSW1Temp" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        protected UInt16 _analogLWSW1Temp;

        /// <summary>
        /// Holds the array last passed to FromBytes as the same reference, not a copy.
        /// </summary>
        private Byte[] _adat;

        #endregion Transfer Protocols

        #region Get-Set Properties

        #endregion Get-Set Properties

        #endregion Packet Members

        #region Constructor

        public Measure141Packet(BaseLogPacket blp)
            : base()
        {
            _blp = blp;
        }

        #endregion Constructor

        #region implements abstract members of MeasurePacket

        public override DateTime DatumIdo
        {
            get { return _blp.DTDatumIdo; }
        }

        public override float T107_C
        {
            get
            {
                // Bit 0x0010 stands for the 1-Wire temperature in both masks, so an absent or
                // faulty sensor yields NaN rather than a converted marker value.
                if ((SzenzorAllapot & 0x0010) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0010) > 0) return float.NaN;
                // Example: raw word 0x0053 gives GetW1Temp (0x0050 >> 3) = 10, and CalculateT107_C
                // turns that into 10 / 10 = 1.0. The low three bits (here 3) hold the leaf-wetness
                // state and are dropped.
                return CalculateT107_C(GetW1Temp(_analogLWSW1Temp));
            }
        }

        public override float LWMDry
        {
            get
            {
                // The three leaf-wetness getters share bit 0x0008 and read the same low three
                // bits. State 0 makes only Dry 1, state 1 only Con, state 2 only Wet; states 3 to
                // 5 give 0 in all three, and states 6 and 7 give NaN through the masks.
                if ((SzenzorAllapot & 0x0008) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0008) > 0) return float.NaN;
                return CalculateLWMDry(GetLws(_analogLWSW1Temp));
            }
        }

        public override float LWMCon
        {
            get
            {
                if ((SzenzorAllapot & 0x0008) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0008) > 0) return float.NaN;
                return CalculateLWMCon(GetLws(_analogLWSW1Temp));
            }
        }

        public override float LWMWet
        {
            get
            {
                if ((SzenzorAllapot & 0x0008) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0008) > 0) return float.NaN;
                return CalculateLWMWet(GetLws(_analogLWSW1Temp));
            }
        }

        public override float VW_1
        {
            get
            {
                // Soil-moisture channels 1 to 3 use bits 0x0001, 0x0002 and 0x0004. A valid raw
                // value is divided by 10000, so 2500 becomes 0.25.
                if ((SzenzorAllapot & 0x0001) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0001) > 0) return float.NaN;
                return CalculateVW_1(_ec5_1_Wet);
            }
        }

        public override float VW_2
        {
            get
            {
                if ((SzenzorAllapot & 0x0002) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0002) > 0) return float.NaN;
                return CalculateVW_2(_ec5_2_Wet);
            }
        }

        public override float VW_3
        {
            get
            {
                if ((SzenzorAllapot & 0x0004) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0004) > 0) return float.NaN;
                return CalculateVW_3(_ec5_3_Wet);
            }
        }

        [PgsqlField(IsJson = true)]
        public Byte[] Adat
        {
            get { return _adat; }
            set
            {
                if (_adat != value)
                {
                    _adat = value;
                }
            }
        }

        protected virtual Int16 _calculateSzenzorAllapot()
        {
            Int16 rtn = 0;
            // 0xFFFF marks an inactive channel. Any other value, including the 0xFFFE error
            // marker, counts as present, and _calculateSzenzorHiba then flags the error case.
            if (_ec5_1_Wet != 0xffff) rtn |= 0x0001;
            if (_ec5_2_Wet != 0xffff) rtn |= 0x0002;
            if (_ec5_3_Wet != 0xffff) rtn |= 0x0004;
            // One packed word yields two sensors: state 7 in the low three bits means inactive
            // leaf wetness, and a decoded temperature of 0x0FFF (4095) means an inactive 1-Wire
            // sensor. A word with bit 15 set decodes to a negative number, so it always counts as
            // present.
            if (GetLws(_analogLWSW1Temp) != 0x0007) rtn |= 0x0008;
            if (GetW1Temp(_analogLWSW1Temp) != 0x0FFF) rtn |= 0x0010;
            return rtn;
        }

        protected virtual Int16 _calculateSzenzorHiba()
        {
            Int16 rtn = 0;
            // Fault bits use the same positions as the presence bits: 0xFFFE for soil moisture,
            // state 6 for leaf wetness and a decoded 0x0FFE (4094) for the temperature.
            if (_ec5_1_Wet == 0xfffe) rtn |= (Int16)0x0001;
            if (_ec5_2_Wet == 0xfffe) rtn |= (Int16)0x0002;
            if (_ec5_3_Wet == 0xfffe) rtn |= (Int16)0x0004;
            if (GetLws(_analogLWSW1Temp) == 0x0006) rtn |= (Int16)0x0008;
            if (GetW1Temp(_analogLWSW1Temp) == 0x0FFE) rtn |= (Int16)0x0010;
            return rtn;
        }

        public virtual string ToStringAll()
        {
            var sb = new StringBuilder();
            // Prints the derived masks, followed by the four raw words as stored.
            sb.AppendFormat("_szenzorAllapot: {0} ", SzenzorAllapot);
            sb.AppendFormat("_szenzorHiba: {0} ", SzenzorHiba);
            sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
            sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
            sb.AppendFormat("_ec5_3_Wet: {0} ", _ec5_3_Wet);
            sb.AppendFormat("_analogLWSW1Temp: {0} ", _analogLWSW1Temp);
            return sb.ToString();
        }

        /// <summary>
        /// For each of bits 0x0020 through 0x1000 set in the argument, sets that bit in both masks,
        /// which makes the matching Measure142Packet getters return NaN. Bits 0x0001 to 0x0010 are
        /// ignored and bits are only added. FromBytes overwrites both masks, so this must run after
        /// decoding.
        /// </summary>
        public void CalculateSzenzorAllapotHiba(UInt16 szenzorAllapot)
        {
            if ((szenzorAllapot & 0x0020) > 0) { _szenzorAllapot |= 0x0020; _szenzorHiba |= 0x0020; }
            if ((szenzorAllapot & 0x0040) > 0) { _szenzorAllapot |= 0x0040; _szenzorHiba |= 0x0040; }
            if ((szenzorAllapot & 0x0080) > 0) { _szenzorAllapot |= 0x0080; _szenzorHiba |= 0x0080; }
            if ((szenzorAllapot & 0x0100) > 0) { _szenzorAllapot |= 0x0100; _szenzorHiba |= 0x0100; }
            if ((szenzorAllapot & 0x0200) > 0) { _szenzorAllapot |= 0x0200; _szenzorHiba |= 0x0200; }
            if ((szenzorAllapot & 0x0400) > 0) { _szenzorAllapot |= 0x0400; _szenzorHiba |= 0x0400; }
            if ((szenzorAllapot & 0x0800) > 0) { _szenzorAllapot |= 0x0800; _szenzorHiba |= 0x0800; }
            if ((szenzorAllapot & 0x1000) > 0) { _szenzorAllapot |= 0x1000; _szenzorHiba |= 0x1000; }
        }
        #endregion implements abstract members of MeasurePacket

        #region public methods

        #region methods of IPacket members

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <returns>The size in bytes.</returns>
        /// <seealso cref="Size"/>
        public virtual int GetSize() { return Size; }

        /// <summary>
        /// Gets the minimum size of the data.
        /// </summary>
        /// <remarks>The min length of array is <see cref="MinSize"/>.</remarks>
        /// <returns>Inform the caller of the number of bytes extracted from the array.</returns>
        /// <seealso cref="MinSize"/>
        public virtual int GetSizeFromBytes() { return MinSize; }
        public virtual byte[] ToBytes()
        {
            // Packets of this type are decoded only; no byte form is produced.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resets the <see cref="Measure141Packet"/> from bytes.
        /// </summary>
        /// <param name="data">The client data.</param>
        /// <seealso cref="GetSizeFromBytes" />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Documentation doesn't matter.")]
        public virtual void FromBytes(byte[] data)
        {
            // Eight bytes cover the four 16-bit reads below. Shorter or null input throws before
            // any field is touched, so the previous state stays intact.
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");
            // start
            using (var stream = new System.IO.MemoryStream(data))
            {
                var reader = new BinaryReader(stream);
                // Read order is the record layout: soil moisture 1, 2 and 3, then the packed
                // leaf-wetness and temperature word.
                Packets.ReadFromReader(reader, ref _ec5_1_Wet);
                Packets.ReadFromReader(reader, ref _ec5_2_Wet);
                Packets.ReadFromReader(reader, ref _ec5_3_Wet);
                Packets.ReadFromReader(reader, ref _analogLWSW1Temp);
                // The masks are derived from the fields, so they are computed only after every
                // read. The virtual calls let Measure142Packet add its own bits.
                _szenzorAllapot = _calculateSzenzorAllapot();
                _szenzorHiba = _calculateSzenzorHiba();
            }
            // end
            Adat = data;
        }
        #endregion methods of IPacket members

        #endregion public methods

    }
}
