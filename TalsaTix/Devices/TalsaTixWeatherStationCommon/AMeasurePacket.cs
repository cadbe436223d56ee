namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    using TalsaTix.Classes;
    using TalsaTix.Communications;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Shared base for the measure packets. Every output defaults to NaN, or null for Frost, and
    /// subclasses override only the values their record carries. The static Calculate* helpers hold
    /// the raw-to-unit scaling.
    /// </summary>
    public abstract class AMeasurePacket : EntityBase, IMeasurePacket
    {
        #region Transfer Protocols
        #region Constants
        /// <summary>Talajnedvesség Hibaüzenet</summary>
        public const UInt16 TALAJNEDVESSEG_HIBA = 65534;

        /// <summary>Talajhőmérséklet Hibaüzenet</summary>
        public const UInt16 TALAJHOMERSEKLET_HIBA = 4094;

        /// <summary>Besugárzás Hibaüzenet</summary>
        public const UInt16 BESUGARZAS_HIBA = 65534;

        /// <summary>Vin Hibaüzenet</summary>
        public const UInt16 VIN_HIBA = 65534;

        /// <summary>Szélirány Hibaüzenet</summary>
        public const UInt16 SZELIRANY_HIBA = 65534;

        /// <summary>Eső Hibaüzenet</summary>
        public const UInt16 ESO_HIBA = 65534;

        /// <summary>Szélerősség Hibaüzenet</summary>
        public const Byte SZELEROSSEG_HIBA = 254;

        /// <summary>Nyomás Hibaüzenet</summary>
        public const UInt16 NYOMAS_HIBA = 65534;

        /// <summary>Hőmérséklet Hibaüzenet</summary>
        public const Int16 HOMERSEKLET_HIBA = 4094;

        /// <summary>Páratartalom Hibaüzenet</summary>
        public const UInt16 PARATARTALOM_HIBA = 65534;

        /// <summary>Hőmérséklet2 Hibaüzenet</summary>
        public const Int16 HOMERSEKLET_2_HIBA = 4094;

        /// <summary>Páratartalom2 Hibaüzenet</summary>
        public const UInt16 PARATARTALOM_2_HIBA = 65534;

        /// <summary>Frost Hibaüzenet</summary>
        public const UInt16 FROST_HIBA = 65534;

        /// <summary>Talajhőmérséklet2 Hibaüzenet</summary>
        public const UInt16 TALAJHOMERSEKLET_2_HIBA = 4094;

        /// <summary>Talajhőmérséklet3 Hibaüzenet</summary>
        public const UInt16 TALAJHOMERSEKLET_3_HIBA = 4094;

        /// <summary>Talaj vezetőképesség 1st Hibaüzenet</summary>
        public const UInt16 TALAJ_VEZETOKEPESSEG_1_HIBA = 65534;

        /// <summary>Talaj vezetőképesség 2nd Hibaüzenet</summary>
        public const UInt16 TALAJ_VEZETOKEPESSEG_2_HIBA = 65534;

        /// <summary>Talajnedvesség potenciál 1 Hibaüzenet</summary>
        public const UInt32 TALAJNEDVESSEG_POTENCIAL_1_HIBA = 268435454;

        /// <summary>Talajnedvesség potenciál 2 Hibaüzenet</summary>
        public const UInt32 TALAJNEDVESSEG_POTENCIAL_2_HIBA = 268435454;

        /// <summary>Talajnedvesség Inaktív</summary>
        public const UInt16 TALAJNEDVESSEG_INAKTIV = 65535;

        /// <summary>Talajhőmérséklet Inaktív</summary>
        public const UInt16 TALAJHOMERSEKLET_INAKTIV = 4095;

        /// <summary>Besugárzás Inaktív</summary>
        public const UInt16 BESUGARZAS_INAKTIV = 65535;

        /// <summary>Vin Inaktív</summary>
        public const UInt16 VIN_INAKTIV = 65535;

        /// <summary>Szélirány Inaktív</summary>
        public const UInt16 SZELIRANY_INAKTIV = 65535;

        /// <summary>Eső Inaktív</summary>
        public const UInt16 ESO_INAKTIV = 65535;

        /// <summary>Szélerősség Inaktív</summary>
        public const Byte SZELEROSSEG_INAKTIV = 255;

        /// <summary>Nyomás Inaktív</summary>
        public const UInt16 NYOMAS_INAKTIV = 65535;

        /// <summary>Hőmérséklet Inaktív</summary>
        public const Int16 HOMERSEKLET_INAKTIV = 4095;

        /// <summary>Páratartalom Inaktív</summary>
        public const UInt16 PARATARTALOM_INAKTIV = 65535;

        /// <summary>Hőmérséklet2 Inaktív</summary>
        public const Int16 HOMERSEKLET_2_INAKTIV = 4095;

        /// <summary>Páratartalom2 Inaktív</summary>
        public const UInt16 PARATARTALOM_2_INAKTIV = 65535;

        /// <summary>Frost Inaktív</summary>
        public const UInt16 FROST_INAKTIV = 65535;

        /// <summary>Talajhőmérséklet2 Inaktív</summary>
        public const UInt16 TALAJHOMERSEKLET_2_INAKTIV = 4095;

        /// <summary>Talajhőmérséklet3 Inaktív</summary>
        public const UInt16 TALAJHOMERSEKLET_3_INAKTIV = 4095;

        /// <summary>Talaj vezetőképesség 1st Inaktív</summary>
        public const UInt16 TALAJ_VEZETOKEPESSEG_1_INAKTIV = 65535;

        /// <summary>Talaj vezetőképesség 2nd Inaktív</summary>
        public const UInt16 TALAJ_VEZETOKEPESSEG_2_INAKTIV = 65535;

        /// <summary>Talajnedvesség potenciál 1 Inaktív</summary>
        public const UInt32 TALAJNEDVESSEG_POTENCIAL_1_INAKTIV = 268435455;

        /// <summary>Talajnedvesség potenciál 2 Inaktív</summary>
        public const UInt32 TALAJNEDVESSEG_POTENCIAL_2_INAKTIV = 268435455;
        #endregion Constants

        /// <summary>Szenzorok állapota</summary>
        protected Int16 _szenzorAllapot;

        /// <summary>Szenzorok hibaállapota</summary>
        protected Int16 _szenzorHiba;

        /// <summary>
        /// These stay null unless a subclass sets them, and null means the record has no second
        /// status word.
        /// </summary>
        protected Int16? _szenzorAllapot2;
        protected Int16? _szenzorHiba2;
        #endregion Transfer Protocols

        /// <summary>
        /// A mérés időpontja
        /// </summary>
        public abstract DateTime DatumIdo
        {
            get;
        }

        #region Haszonkulcs helpers
        /// <summary>
        /// The leaf wetness state sits in the low 3 bits of the combined LWS/1-Wire word. 0 means
        /// dry, 1 in between, 2 wet. Measure141Packet treats 7 as inactive and 6 as error.
        /// </summary>
        public static UInt16 GetLws(UInt16 raw)
        {
            return (UInt16)(raw & 0x0007);
        }

        /// <summary>
        /// The 1-Wire temperature sits in the upper 13 bits of the same word. Clearing the low 3
        /// bits and shifting right by 3 leaves the value in tenths of a degree. For example, 0x0190
        /// gives 50, which is 5.0 °C through CalculateT107_C.
        /// </summary>
        public static Int16 GetW1Temp(UInt16 raw)
        {
            Int16 rtn = (Int16)(raw & 0x0FFF8);
            rtn >>= 3;
            // When bit 15 is set, the top nibble is forced to ones so a negative reading keeps its
            // sign after the shift.
            if ((raw & 0x8000) > 0) rtn |= unchecked((Int16)0xF000);
            return rtn;
        }

        /// <summary>
        /// Scaled in tenths. For example, 10132 gives 1013.2.
        /// </summary>
        public static float CalculateData1(UInt32 raw)
        {
            return 1f * raw / 10.0f;
        }

        /// <summary>
        /// Scaled in hundredths. For example, -150 gives -1.5.
        /// </summary>
        public static float CalculateData2(Int16 raw)
        {
            return 1f * raw / 100.0f;
        }

        public static float CalculateData3(UInt32 raw)
        {
            return 1f * raw / 100.0f;
        }

        /// <summary>
        /// Passes the raw count through unscaled.
        /// </summary>
        public static float CalculateBattV(UInt16 raw)
        {
            return raw;
        }

        /// <summary>
        /// Scaled in tenths. For example, 215 gives 21.5.
        /// </summary>
        public static float CalculateAirTC(Int16 raw)
        {
            return 1f * raw / 10.0f;
        }

        /// <summary>
        /// Scaled in hundredths. For example, 4550 gives 45.5.
        /// </summary>
        public static float CalculateRH(UInt16 raw)
        {
            return 1f * raw / 100.0f;
        }

        public static float CalculateSlrW(int raw)
        {
            return raw;
        }

        /// <summary>
        /// Divides by 5, then multiplies by 0.3. For example, 500 gives 100 × 0.3 = 30.
        /// </summary>
        public static float CalculateSlrkj(int raw)
        {
            return raw / 5.0f * 0.3f;
        }

        public static float CalculateT107_C(Int16 raw)
        {
            return 1f * raw / 10.0f;
        }

        /// <summary>
        /// LWMDry, LWMCon and LWMWet are one-hot: for a state of 0, 1 or 2, exactly one of them
        /// returns 1. For any other value, all three return 0.
        /// </summary>
        public static float CalculateLWMDry(int raw)
        {
            return (raw == 0) ? 1 : 0f;
        }

        public static float CalculateLWMCon(int raw)
        {
            return (raw == 1) ? 1f : 0f;
        }

        public static float CalculateLWMWet(int raw)
        {
            return (raw == 2) ? 1f : 0f;
        }

        /// <summary>
        /// Scaled in ten-thousandths. For example, 2500 gives 0.25.
        /// </summary>
        public static float CalculateVW_1(UInt16 raw)
        {
            return (float)(1f * raw / 10000.0f);
        }

        public static float CalculateVW_2(UInt16 raw)
        {
            return (float)(1f * raw / 10000.0f);
        }

        public static float CalculateVW_3(UInt16 raw)
        {
            return (float)(1f * raw / 10000.0f);
        }

        /// <summary>
        /// WS_ms and WindDir pass the raw value through unscaled.
        /// </summary>
        public static float CalculateWS_ms(UInt16 raw)
        {
            return raw;
        }

        public static float CalculateWindDir(UInt16 raw)
        {
            return raw;
        }

        /// <summary>
        /// Scaled in hundredths. For example, 125 gives 1.25.
        /// </summary>
        public static float CalculateRain_mm(UInt16 raw)
        {
            return 1f * raw / 100.0f;
        }

        /// <summary>
        /// Never returns null, even though the return type is nullable.
        /// </summary>
        public static int? CalculateFrost(UInt16 raw)
        {
            return (int)raw;
        }

        public static float CalculateVW_1FromS5Te(UInt16 raw)
        {
            return (float)(1f * raw / 10000.0f);
        }

        public static float CalculateVW_2FromS5Te(UInt16 raw)
        {
            return (float)(1f * raw / 10000.0f);
        }

        public static float CalculateT107_C_2(Int16 raw)
        {
            return 1f * raw / 10.0f;
        }

        public static float CalculateT107_C_3(Int16 raw)
        {
            return 1f * raw / 10.0f;
        }
        public static float CalculateWEC_1(UInt16 raw)
        {
            return (float)(1f * raw / 100.0f);
        }

        public static float CalculateWEC_2(UInt16 raw)
        {
            return (float)(1f * raw / 100.0f);
        }
        /// <summary>
        /// Takes an int so it can hold 32-bit potential values. Scaled in tenths. For example, 1234
        /// gives 123.4.
        /// </summary>
        public static float CalculateWP_1(int raw)
        {
            return (float)(1f * raw / 10.0f);
        }
        public static float CalculateWP_2(int raw)
        {
            return (float)(1f * raw / 10.0f);
        }

        #endregion

        #region abstract members of MeasurePacket
        /// <summary>
        /// Adcs_1
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40601
        /// </remarks>
        public virtual float Data1
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Adcs_2
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40602
        /// </remarks>
        public virtual float Data2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Adcs_3
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40603
        /// </remarks>
        public virtual float Data3
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Adcs_4
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40604
        /// </remarks>
        public virtual float Data4
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Adcs_5
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40605
        /// </remarks>
        public virtual float Data5
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Akku feszültségérték
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40606
        /// </remarks>
        public virtual float BattV
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Procesor junction hőmérséklete
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40607
        /// </remarks>
        public virtual float PTemp_C
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Levegő hőmérséklet
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40608
        /// </remarks>
        public virtual float AirTC
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Légnedvesség relatív
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40609
        /// </remarks>
        public virtual float RH
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Napsugárzás teljesítmény 1 W négyzetméterenként
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40610
        /// </remarks>
        public virtual float SlrW
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Napsugárzás teljesítmény 1 Kj négyzetméterenként
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40611
        /// </remarks>
        public virtual float Slrkj
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talajhőmérséklet C
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40612
        /// </remarks>
        public virtual float T107_C
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Levélnedvesség mWatt-ban
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40613
        /// </remarks>
        public virtual float LWmW
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Levélnedvesség Dry (Y/N) - Száraz
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40614
        /// </remarks>
        public virtual float LWMDry
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Levélnedvesség Cond (Y/N) - Benne vagyunk
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40615
        /// </remarks>
        public virtual float LWMCon
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Levélnedvesség Wet (Y/N) - Nedves
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40616
        /// </remarks>
        public virtual float LWMWet
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj nedvesség 
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40617
        /// </remarks>
        public virtual float VW_1
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj nedvesség potenciál javított (feszt Pa)
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40620
        /// 
        /// Nincs más oldalon
        /// </remarks>
        public virtual float PA_uS_1
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj nedvesség 
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40619
        /// 
        /// Nincs más oldalon
        /// </remarks>
        public virtual float VW_2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj nedvesség potenciál javított (feszt Pa)
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40624
        /// </remarks>
        public virtual float PA_uS_2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj nedvesség 
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40621
        /// </remarks>
        public virtual float VW_3
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj nedvesség potenciál javított (feszt Pa)
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40626
        /// </remarks>
        public virtual float PA_uS_3
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Szélsebesség m/s-ban
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40627
        /// </remarks>
        public virtual float WS_ms
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Szélirány in Decimal Inverted
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40628
        /// </remarks>
        public virtual float WindDir
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Eső csapadék (RainMM) mm-ben
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40629
        /// </remarks>
        public virtual float Rain_mm
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Minimum Időbélyeg 1
        /// </summary>
        /// <remarks>
        /// Évszám
        /// 
        /// modbus regiszter?
        /// - 40594
        /// </remarks>
        public virtual float RTime_1
        {
            get { return DatumIdo.Year; }
        }

        /// <summary>
        /// Minimum Időbélyeg 2
        /// </summary>
        /// <remarks>
        /// Hónap (1-tól)
        /// 
        /// modbus regiszter?
        /// - 40595
        /// </remarks>
        public virtual float RTime_2
        {
            get { return DatumIdo.Month; }
        }

        /// <summary>
        /// Minimum Időbélyeg 3
        /// </summary>
        /// <remarks>
        /// Nap
        /// 
        /// modbus regiszter?
        /// - 40596
        /// </remarks>
        public virtual float RTime_3
        {
            get { return DatumIdo.Day; }
        }

        /// <summary>
        /// Minimum Időbélyeg 4
        /// </summary>
        /// <remarks>
        /// Óra
        /// 
        /// modbus regiszter?
        /// - 40597
        /// </remarks>
        public virtual float RTime_4
        {
            get { return DatumIdo.Hour; }
        }

        /// <summary>
        /// Minimum Időbélyeg 5
        /// </summary>
        /// <remarks>
        /// Perc
        /// 
        /// modbus regiszter?
        /// - 40598
        /// </remarks>
        public virtual float RTime_5
        {
            get { return DatumIdo.Minute; }
        }

        /// <summary>
        /// Minimum Időbélyeg 6
        /// </summary>
        /// <remarks>
        /// Másodperc
        /// 
        /// modbus regiszter?
        /// - 40599
        /// </remarks>
        public virtual float RTime_6
        {
            get { return DatumIdo.Second; }
        }

        /// <summary>
        /// Minimum Időbélyeg 7
        /// </summary>
        /// <remarks>
        /// Ezred másodperc
        /// 
        /// modbus regiszter?
        /// - 40600
        /// </remarks>
        public virtual float RTime_7
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Minimum Időbélyeg 8
        /// </summary>
        /// <remarks>
        /// Hét napja (1-tól)
        /// 
        /// Nincs más oldalon
        /// </remarks>
        public virtual float RTime_8
        {
            // DayOfWeek counts from Sunday = 0, so the +1 gives Sunday = 1 through Saturday = 7.
            get { return (int)DatumIdo.DayOfWeek + 1; }
        }

        /// <summary>
        /// Minimum Időbélyeg 9
        /// </summary>
        /// <remarks>
        /// Hónap napja (1-tól)
        /// 
        /// Nincs más oldalon
        /// </remarks>
        public virtual float RTime_9
        {
            get { return DatumIdo.DayOfYear; }
        }

        /// <summary>
        /// Minimum Időbélyeg
        /// </summary>
        /// <remarks>
        /// Data35
        /// 
        /// Nincs más oldalon
        /// </remarks>
        public virtual float Data35
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Szenzorok állapota
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40632
        /// </remarks>
        public short SzenzorAllapot
        {
            get
            {
                return _szenzorAllapot;
            }
        }

        /// <summary>
        /// Szenzorok hibaállapota
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40634
        /// </remarks>
        public short SzenzorHiba
        {
            get
            {
                return _szenzorHiba;
            }
        }

        /// <summary>
        /// Előkezelt AIRT1 érték
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// 
        /// Nincs más oldalon
        /// 
        /// </remarks>
        public virtual float AirTC2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Előkezelt RH1 érték
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// 
        /// Nincs más oldalon
        /// 
        /// </remarks>
        public virtual float RH2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Előkezelt Frost érték
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// 
        /// Nincs más oldalon
        /// 
        /// </remarks>
        public virtual int? Frost
        {
            get { return null; }
        }

        /// <summary>
        /// Szenzorok állapota
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40632
        /// </remarks>
        public short? SzenzorAllapot2
        {
            get
            {
                return _szenzorAllapot2;
            }
        }

        /// <summary>
        /// Szenzorok hibaállapota
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40634
        /// </remarks>
        public short? SzenzorHiba2
        {
            get
            {
                return _szenzorHiba2;
            }
        }

        /// <summary>
        /// Talajhőmérséklet2 C
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40635
        /// </remarks>
        public virtual float T107_C_2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talajhőmérséklet3 C
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// - 40636
        /// </remarks>
        public virtual float T107_C_3
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj vezetőképesség 1
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// </remarks>
        public virtual float WEC_1
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talaj vezetőképesség 2
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// </remarks>
        public virtual float WEC_2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talajnedvesség potenciál 1
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// </remarks>
        public virtual float WP_1
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Talajnedvesség potenciál 2
        /// </summary>
        /// <remarks>
        /// modbus regiszter?
        /// </remarks>
        public virtual float WP_2
        {
            get { return float.NaN; }
        }

        /// <summary>
        /// Serializes every public property, so the NaN defaults and the raw Adat bytes appear in
        /// the JSON too.
        /// </summary>
        public String ToJson()
        {
            return (JsonConvert.SerializeObject(this));
        }
        #endregion
    }
}
