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
        Name = "Measure142Packet",
        Description = "TalsaTixWeatherStationCommon Measure142_T://TalsaTixWeatherStationCommon measure142Packet csomag"
        )]
    [LogTable(Table = "AMERO_MEAS_142", Host = "WMCombinedRecord")]

    #endregion DOCUMENTATION ENGINE 1.1;

    public class Measure142Packet : Measure141Packet
    {
        #region Packet Members
        #region Extraction Enums
        #endregion Extraction Enums
        #region Transfer Protocols
        /// <summary>
        /// Size of <see cref="Measure142Packet" /> in the Flash in bytes.
        /// </summary>
        public static int MinSize = 23;

        /// <summary>
        /// Size of <see cref="Measure142Packet" /> in the Flash in bytes.
        /// </summary>
        public static int Size = 23;

        /// <summary>
        /// Besugárzás Eppley PSP
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure1X1_T" member="_analogPirano" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private UInt16 _analogPirano;

        /// <summary>
        /// Vin
        /// </remarks>
        /// <remarks>
        /// - (VREF/(2<sup>12</sup>-1))x(R1+R2>)/R2)<br />
        /// - VREF = 1,5V<br />
        /// - R1.R2
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure1X1_T" member="_analogVin" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private UInt16 _analogVin;

        /// <summary>
        /// Szélirány:<br />
        /// +-DC 180 fok, feszültség : 0V - 1,8V, felbontás: 4,4mV/fok<br />
        /// ferdeség: +-1%<br />
        /// ismétlési pontosság: +-1,8%<br />
        /// 
        /// 
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure1X1_T" member="_analogWindDir" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private UInt16 _analogWindDir;

        /// <summary>
        /// Eső jeladó (ello)
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure1X1_T" member="_impRain" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private UInt16 _impRain;

        /// <summary>
        /// Szélsebesség jeladó
        /// </summary>
        /// <remarks>
        /// inaktiv: 255 = 0xFF; hiba: 254 = 0xFE 
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure1X1_T" member="_impWind" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private Byte _impWind;

        /// <summary>Légnyomás BME280</summary>
        /// <remarks>inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// <para>
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure142_T" member="_bmePressure" />
        /// </para>
        /// <para>
        /// Card tag is not supported with Doxygen engine.
        /// </para>
        /// </remarks>
        private UInt16 _bmePressure;

        /// <summary>Levegő hőmérséklet (BME280</summary>
        /// <remarks>inaktiv: 4095 = 0xFFF; hiba: 4094 = 0xFFE
        /// <para>
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure142_T" member="_bmeTemp" />
        /// </para>
        /// <para>
        /// Card tag is not supported with Doxygen engine.
        /// </para>
        /// </remarks>
        private Int16 _bmeTemp;

        /// <summary>Légnedvesség</summary>
        /// <remarks>inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// <para>
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure142_T" member="_bmeRH" />
        /// </para>
        /// <para>
        /// Card tag is not supported with Doxygen engine.
        /// </para>
        /// </remarks>
        private UInt16 _bmeRH;
        #endregion Transfer Protocols

        #region Get-Set Properties

        #endregion Get-Set Properties

        #endregion Packet Members

        #region Constructor

        /// <summary>
        /// Shares the base constructor, so DatumIdo likewise comes from blp.
        /// </summary>
        public Measure142Packet(BaseLogPacket blp)
            : base(blp)
        {

        }

        #endregion Constructor

        #region implements abstract members of MeasurePacket

        public override float Data1
        {
            get
            {
                // Bit 0x0400 marks the pressure sensor.
                if ((SzenzorAllapot & 0x0400) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0400) > 0) return float.NaN;
                return CalculateData1(_bmePressure);
            }
        }

        public override float BattV
        {
            get
            {
                // Bit 0x0040 marks Vin.
                if ((SzenzorAllapot & 0x0040) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0040) > 0) return float.NaN;
                return CalculateBattV(_analogVin);
            }
        }

        public override float AirTC
        {
            get
            {
                // Bit 0x0800 marks BME air temperature.
                if ((SzenzorAllapot & 0x0800) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0800) > 0) return float.NaN;
                return CalculateAirTC(_bmeTemp);
            }
        }

        public override float RH
        {
            get
            {
                // Bit 0x1000 marks BME humidity.
                if ((SzenzorAllapot & 0x1000) == 0) return float.NaN;
                if ((SzenzorHiba & 0x1000) > 0) return float.NaN;
                return CalculateRH(_bmeRH);
            }
        }

        public override float SlrW
        {
            get
            {
                // Bit 0x0020 marks the pyranometer. SlrW and Slrkj share it.
                if ((SzenzorAllapot & 0x0020) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0020) > 0) return float.NaN;
                return CalculateSlrW(_analogPirano);
            }
        }

        public override float Slrkj
        {
            get
            {
                if ((SzenzorAllapot & 0x0020) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0020) > 0) return float.NaN;
                return CalculateSlrkj(_analogPirano);
            }
        }

        public override float WS_ms
        {
            get
            {
                // Bit 0x0200 marks the wind speed count.
                if ((SzenzorAllapot & 0x0200) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0200) > 0) return float.NaN;
                return CalculateWS_ms(_impWind);
            }
        }

        public override float WindDir
        {
            get
            {
                // Bit 0x0080 marks wind direction.
                if ((SzenzorAllapot & 0x0080) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0080) > 0) return float.NaN;
                return CalculateWindDir(_analogWindDir);
            }
        }

        public override float Rain_mm
        {
            get
            {
                // Bit 0x0100 marks rain.
                if ((SzenzorAllapot & 0x0100) == 0) return float.NaN;
                if ((SzenzorHiba & 0x0100) > 0) return float.NaN;
                return CalculateRain_mm(_impRain);
            }
        }

        /// <summary>
        /// Keeps the base bits 0x0001 to 0x0010 and adds this record's sensors at 0x0020 to 0x1000.
        /// </summary>
        protected override Int16 _calculateSzenzorAllapot()
        {
            Int16 rtn = base._calculateSzenzorAllapot();
            if (_analogPirano != 0xffff) rtn |= 0x0020;
            if (_analogVin != 0xffff) rtn |= 0x0040;
            if (_analogWindDir != 0xffff) rtn |= 0x0080;
            if (_impRain != 0xffff) rtn |= 0x0100;
            // The wind count is one byte, so its inactive and error sentinels are 0xFF and 0xFE,
            // not the 16-bit ones.
            if (_impWind != 0xff) rtn |= 0x0200;
            if (_bmePressure != 0xffff) rtn |= 0x0400;
            // Air temperature uses the 12-bit sentinels: 0x0FFF means inactive and 0x0FFE means
            // error.
            if (_bmeTemp != 0x0FFF) rtn |= 0x0800;
            if (_bmeRH != 0xffff) rtn |= 0x1000;
            return rtn;
        }

        protected override Int16 _calculateSzenzorHiba()
        {
            Int16 rtn = base._calculateSzenzorHiba();
            if (_analogPirano == 0xfffe) rtn |= 0x0020;
            if (_analogVin == 0xfffe) rtn |= 0x0040;
            if (_analogWindDir == 0xfffe) rtn |= 0x0080;
            if (_impRain == 0xfffe) rtn |= 0x0100;
            if (_impWind == 0xfe) rtn |= 0x0200;
            if (_bmePressure == 0xfffe) rtn |= 0x0400;
            if (_bmeTemp == 0x0FFE) rtn |= 0x0800;
            if (_bmeRH == 0xfffe) rtn |= 0x1000;
            return rtn;
        }

        /// <summary>
        /// Prints the same fields as the base version, so the fields added in this class are not
        /// included.
        /// </summary>
        public override string ToStringAll()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("_szenzorAllapot: {0} ", SzenzorAllapot);
            sb.AppendFormat("_szenzorHiba: {0} ", SzenzorHiba);
            sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
            sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
            sb.AppendFormat("_ec5_3_Wet: {0} ", _ec5_3_Wet);
            sb.AppendFormat("_analogLWSW1Temp: {0} ", _analogLWSW1Temp);
            return sb.ToString();
        }
        #endregion implements abstract members of MeasurePacket

        #region public methods

        #region methods of IPacket members

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <returns>The size in bytes.</returns>
        /// <seealso cref="Size"/>
        public override int GetSize() { return Size; }

        /// <summary>
        /// Gets the minimum size of the data.
        /// </summary>
        /// <remarks>The min length of array is <see cref="MinSize"/>.</remarks>
        /// <returns>Inform the caller of the number of bytes extracted from the array.</returns>
        /// <seealso cref="MinSize"/>
        public override int GetSizeFromBytes() { return MinSize; }

        /// <summary>
        /// Resets the <see cref="Measure142Packet"/> from bytes.
        /// </summary>
        /// <param name="data">The client data.</param>
        /// <seealso cref="GetSizeFromBytes" />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Documentation doesn't matter.")]
        public override void FromBytes(byte[] data)
        {
            // 8 + 6 × 2 + 1 + 2 = 23 bytes. This relies on _impWind being read as a single byte.
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");
            // start
            using (var stream = new System.IO.MemoryStream(data))
            {
                var reader = new BinaryReader(stream);
                // The first four reads match the Measure141Packet layout exactly. The base
                // FromBytes is not called, so both methods must keep that prefix in sync.
                Packets.ReadFromReader(reader, ref _ec5_1_Wet);
                Packets.ReadFromReader(reader, ref _ec5_2_Wet);
                Packets.ReadFromReader(reader, ref _ec5_3_Wet);
                Packets.ReadFromReader(reader, ref _analogLWSW1Temp);
                Packets.ReadFromReader(reader, ref _analogPirano);
                Packets.ReadFromReader(reader, ref _analogVin);
                Packets.ReadFromReader(reader, ref _analogWindDir);
                Packets.ReadFromReader(reader, ref _impRain);
                Packets.ReadFromReader(reader, ref _impWind);
                Packets.ReadFromReader(reader, ref _bmePressure);
                Packets.ReadFromReader(reader, ref _bmeTemp);
                Packets.ReadFromReader(reader, ref _bmeRH);
                // Runs the overridden calculations, which fill in bits for both the base and the
                // added sensors.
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
