namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    using TalsaTix.Classes;
    using TalsaTix.Communications;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;

    #region DOCUMENTATION ENGINE 1.1;

    // Decodes a 30-byte record. It keeps the station's own sensor state and error words as sent,
    // instead of deriving them from sentinel values the way Measure141Packet and Measure142Packet
    // do.
    [Documentation(
        Type = "Packet",
        Name = "Measure133Packet",
        Description = "TalsaTixWeatherStationCommon Measure133_T://TalsaTixWeatherStationCommon measure133Packet csomag"
        )]
    [LogTable(Table = "AMERO_MEAS_133", Host = "WMCombinedRecord")]

    #endregion DOCUMENTATION ENGINE 1.1;

    public class Measure133Packet : EntityBase, ILog, IPacket, IMeasurePacket
    {
        #region Packet Members
        #region Extraction Enums
        #endregion Extraction Enums
        #region Transfer Protocols
        /// <summary>
        /// Szenzorok állapota
        /// </summary>
        /// <remarks>
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_szenzorAllapot" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _szenzorAllapot;

        /// <summary>
        /// Szenzorok hibaállapota
        /// </summary>
        /// <remarks>
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_szenzorHiba" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _szenzorHiba;

        /// <summary>
        /// EC5 Talaj nedvesség 1
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_ec5_1_Wet" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _ec5_1_Wet;

        /// <summary>
        /// EC5 Talaj nedvesség 2
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_ec5_2_Wet" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _ec5_2_Wet;

        /// <summary>
        /// EC5 Talaj nedvesség 3
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_ec5_3_Wet" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _ec5_3_Wet;

        /// <summary>
        /// Levélnedvesség: 0-száraz, 1-közötte, 2-nedves<br />
        /// Levélfelszíni hőmérséklet<br />
        /// </summary>
        /// <remarks>
        /// inaktiv: 4095 = 0xFFF; hiba: 4094 = 0xFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_analogLWS" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _analogLWS;

        /// <summary>
        /// 1-Wire szenzor levélhőmérséklet ("QUARINOR-7x")
        /// </summary>
        /// <remarks>
        /// A mérési tartomány alsó vége 0,0625 C, de -5,9 C alatt is pontos a mérés.
        /// A mérés felbontása 0x0001 – 0,0625 C.<br />
        /// inaktiv: 4095 = 0xFFF; hiba: 4094 = 0xFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_ds1820_Temp" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _ds1820_Temp;

        /// <summary>
        /// Napsugárzás WPi Pyranometer("SQ-x")-re
        /// </summary>
        /// <remarks>
        /// Power 2,5 W; Mért értékből 25 mV x Érzékenység/1000, pl.: 2,8 A/W x Mért érték: 25/1000 = Teljesítmény
        /// 
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_analog_Pirano" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _analog_Pirano;

        /// <summary>
        /// Tápellátás feszültsége
        /// </summary>
        /// <remarks>
        /// Táp>0; Mért érték : 1,25(mintavétel ellenállás)x3(táp feszültség 1/3-a)
        /// 
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_analog_Vin" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private ushort _analog_Vin;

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
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_analog_Winddir" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private ushort _analog_Winddir;

        /// <summary>
        /// Eső jeladó (ello)
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_imp_Rain" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private ushort _imp_Rain;

        /// <summary>
        /// Szélsebesség jeladó
        /// </summary>
        /// <remarks>
        /// inaktiv: 255 = 0xFF; inaktv/hiba: 254 = 0xFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_imp_Wind" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private ushort _imp_Wind;

        /// <summary>
        /// Légnyomás BME280
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_bme_Pressure" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private ushort _bme_Pressure;

        /// <summary>
        /// Levegő hőmérséklet (BME280
        /// </summary>
        /// <remarks>
        /// inaktiv: 4095 = 0xFFF; hiba: 4094 = 0xFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_bme_Temp" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private short _bme_Temp;

        /// <summary>
        /// Légnedvesség
        /// </summary>
        /// <remarks>
        /// inaktiv: 65535 = 0xFFFF; hiba: 65534 = 0xFFFE
        /// 
        /// Documentation :
        /// <card package="Quarinor.KFT_WeatherStation.Common" type="Measure133_T" member="_bme_RH" />
        /// 
        /// Card tag is not supported with Doxygen engine.
        /// </remarks>
        private ushort _bme_RH;

        /// <summary>
        /// Nothing shown here assigns these, so SzenzorAllapot2 and SzenzorHiba2 stay null for this
        /// packet.
        /// </summary>
        protected short? _szenzorAllapot2;
        protected short? _szenzorHiba2;

        /// <summary>
        /// Size of <see cref="Measure133Packet" /> in the Flash in bytes.
        /// </summary>
        public static int MinSize = 30;

        /// <summary>
        /// Size of <see cref="Measure133Packet" /> in the Flash in bytes.
        /// </summary>
        public static int Size = 30;

        #endregion Transfer Protocols

        #region Get-Set Properties

        #endregion Get-Set Properties

        #endregion Packet Members

        #region Constructor

        /// <summary>
        /// The timestamp comes from the log packet passed in, so a null blp makes DatumIdo and
        /// every RTime_* getter throw.
        /// </summary>
        public Measure133Packet(BaseLogPacket blp)
            : base()
        {
            _blp = blp;
        }

        #endregion Constructor

        #region implemented abstract members of MeasurePacket
        public DateTime DatumIdo
        {
            get { return _blp.DTDatumIdo; }
        }

        public float Data1
        {
            get
            {
                // Scaling lives in Measure130Packet. This class only chooses which raw field feeds
                // each output.
                return Measure130Packet.CalculateData1(_bme_Pressure);
            }
        }

        public float Data2
        {
            // Outputs this record type does not carry return NaN, so consumers can tell "not
            // measured" from a real zero.
            get { return float.NaN; }
        }

        public float Data3
        {
            get { return float.NaN; }
        }

        public float Data4
        {
            get { return float.NaN; }
        }

        public float Data5
        {
            get { return float.NaN; }
        }

        public float BattV
        {
            get { return Measure130Packet.CalculateBattV(_analog_Vin); }
        }

        public float PTemp_C
        {
            get { return float.NaN; }
        }

        public float AirTC
        {
            get
            {
                return Measure130Packet.CalculateAirTC(_bme_Temp);
            }
        }

        public float RH
        {
            get
            {
                return Measure130Packet.CalculateRH(_bme_RH);
            }
        }

        public float SlrW
        {
            get
            {
                return Measure130Packet.CalculateSlrW(_analog_Pirano);
            }
        }

        public float Slrkj
        {
            get
            {
                return Measure130Packet.CalculateSlrkj(_analog_Pirano);
            }
        }

        public float T107_C
        {
            get { return Measure130Packet.CalculateT107_C(_ds1820_Temp); }
        }

        public float LWmW
        {
            get { return Measure130Packet.CalculateLWmW(_analogLWS); }
        }

        public float LWMDry
        {
            get { return Measure130Packet.CalculateLWMDry(_analogLWS); }
        }

        public float LWMCon
        {
            get { return Measure130Packet.CalculateLWMCon(_analogLWS); }
        }

        public float LWMWet
        {
            get { return Measure130Packet.CalculateLWMWet(_analogLWS); }
        }

        public float VW_1
        {
            get { return Measure130Packet.CalculateVW_1(_ec5_1_Wet); }
        }

        public float PA_uS_1
        {
            get { return Measure130Packet.CalculatePA_uS_1(VW_1); }
        }

        public float VW_2
        {
            get { return Measure130Packet.CalculateVW_2(_ec5_2_Wet); }
        }

        public float PA_uS_2
        {
            get { return Measure130Packet.CalculatePA_uS_2(VW_2); }
        }

        public float VW_3
        {
            get { return Measure130Packet.CalculateVW_3(_ec5_3_Wet); }
        }

        public float PA_uS_3
        {
            get { return Measure130Packet.CalculatePA_uS_3(VW_3); }
        }

        public float WS_ms
        {
            get { return Measure130Packet.CalculateWS_ms(_imp_Wind); }
        }

        public float WindDir
        {
            get { return Measure130Packet.CalculateWindDir(_analog_Winddir); }
        }

        public float Rain_mm
        {
            get { return Measure130Packet.CalculateRain_mm(_imp_Rain); }
        }

        /// <summary>
        /// RTime_1 to RTime_9 split DatumIdo into separate float parts, so each reading of DatumIdo
        /// goes back to _blp.
        /// </summary>
        public float RTime_1
        {
            get { return DatumIdo.Year; }
        }

        public float RTime_2
        {
            get { return DatumIdo.Month; }
        }

        public float RTime_3
        {
            get { return DatumIdo.Day; }
        }

        public float RTime_4
        {
            get { return DatumIdo.Hour; }
        }

        public float RTime_5
        {
            get { return DatumIdo.Minute; }
        }

        public float RTime_6
        {
            get { return DatumIdo.Second; }
        }

        public float RTime_7
        {
            get { return float.NaN; }
        }

        public float RTime_8
        {
            // DayOfWeek counts from Sunday = 0, so the +1 gives Sunday = 1 through Saturday = 7.
            get { return (int)DatumIdo.DayOfWeek + 1; }
        }

        public float RTime_9
        {
            get { return DatumIdo.DayOfYear; }
        }

        public float Data35
        {
            get { return float.NaN; }
        }

        public short SzenzorAllapot
        {
            get
            {
                return _szenzorAllapot;
            }
        }

        public short SzenzorHiba
        {
            get
            {
                return _szenzorHiba;
            }
        }

        public float AirTC2
        {
            get { return float.NaN; }
        }

        public float RH2
        {
            get { return float.NaN; }
        }
        public int? Frost
        {
            get { return null; }
        }

        public short? SzenzorAllapot2
        {
            get
            {
                return _szenzorAllapot2;
            }
        }

        public short? SzenzorHiba2
        {
            get
            {
                return _szenzorHiba2;
            }
        }

        public float T107_C_2
        {
            get { return float.NaN; }
        }

        public float T107_C_3
        {
            get { return float.NaN; }
        }
        public float WEC_1
        {
            get { return float.NaN; }
        }
        public float WEC_2
        {
            get { return float.NaN; }
        }
        public float WP_1
        {
            get { return float.NaN; }
        }
        public float WP_2
        {
            get { return float.NaN; }
        }
        #endregion

        [PgsqlField(IsJson = true)]
        public byte[] Adat
        {
            get { return _adat; }
            set
            {
                // This is a reference comparison, so reassigning the same array does nothing. The
                // array is stored as is, not copied, so later changes by the caller show through.
                if (_adat != value)
                {
                    _adat = value;
                }
            }
        }
        private byte[] _adat;

        /// <summary>
        /// Lists only the status words and the soil and leaf fields. The remaining raw fields are
        /// left out of this dump.
        /// </summary>
        public string ToStringAll()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("_szenzorAllapot: {0} ", _szenzorAllapot);
            sb.AppendFormat("_szenzorHiba: {0} ", _szenzorHiba);
            sb.AppendFormat("_analogLWS: {0} ", _analogLWS);
            sb.AppendFormat("_ec5_1_Wet: {0} ", _ec5_1_Wet);
            sb.AppendFormat("_ec5_2_Wet: {0} ", _ec5_2_Wet);
            sb.AppendFormat("_ec5_3_Wet: {0} ", _ec5_3_Wet);
            sb.AppendFormat("_ds1820_Temp: {0} ", _ds1820_Temp);
            return sb.ToString();
        }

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
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resets the <see cref="Measure133Packet"/> from bytes.
        /// </summary>
        /// <param name="data">The client data.</param>
        /// <seealso cref="GetSizeFromBytes" />
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Documentation doesn't matter.")]
        public virtual void FromBytes(byte[] data)
        {
            // 15 two-byte fields give 30 bytes, which must equal MinSize. Adding or reordering a
            // field shifts every field after it, so MinSize and Size must change with it.
            int size = GetSizeFromBytes();

            if (data == null)
                throw new ArgumentNullException("A 'data' értéke null.");

            // Extra bytes past MinSize are accepted and ignored, but they are still kept in Adat.
            if (data.Length < size)
                throw new PacketException("A 'data' mérete túl kicsi.");
            // start
            using (var stream = new System.IO.MemoryStream(data))
            {
                var reader = new BinaryReader(stream);
                // Read order is the wire layout: status, error, three soil moisture values, LWS,
                // 1-Wire temperature, pyranometer, Vin, wind direction, rain, wind, pressure, air
                // temperature, RH.
                Packets.ReadFromReader(reader, ref _szenzorAllapot);
                Packets.ReadFromReader(reader, ref _szenzorHiba);
                Packets.ReadFromReader(reader, ref _ec5_1_Wet);
                Packets.ReadFromReader(reader, ref _ec5_2_Wet);
                Packets.ReadFromReader(reader, ref _ec5_3_Wet);
                Packets.ReadFromReader(reader, ref _analogLWS);
                Packets.ReadFromReader(reader, ref _ds1820_Temp);
                Packets.ReadFromReader(reader, ref _analog_Pirano);
                Packets.ReadFromReader(reader, ref _analog_Vin);
                Packets.ReadFromReader(reader, ref _analog_Winddir);
                Packets.ReadFromReader(reader, ref _imp_Rain);
                Packets.ReadFromReader(reader, ref _imp_Wind);
                Packets.ReadFromReader(reader, ref _bme_Pressure);
                Packets.ReadFromReader(reader, ref _bme_Temp);
                Packets.ReadFromReader(reader, ref _bme_RH);
            }
            // end
            Adat = data;
        }

        #endregion methods of IPacket members
        #endregion public methods

        private BaseLogPacket _blp;

    }
}
