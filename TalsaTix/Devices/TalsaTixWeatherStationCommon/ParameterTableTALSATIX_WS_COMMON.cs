/*
 * Holds the enums and read-only packet contracts shared by the weather station namespaces.
 * SZENZOR_AKTIV_ENUM and SZENZOR_AKTIV_2_ENUM each give every name its own bit. The two HIBA enums
 * use the same bit for the same name, so one mask can be tested against either enum of its pair.
 * IMeasurePacket exposes float readings plus Int16 SzenzorAllapot and SzenzorHiba fields, with
 * nullable second versions. IFullStatusPacket adds status fields on top of ILog and IPacket.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationCommon
{
    using System;
    using TalsaTix.Communications;

    /// <summary>
    /// SZARAZ, KOSZOS and NEDVES take 0 to 2. SZENZOR_HIBA is set to 6 and INAKTIV follows at 7,
    /// leaving 3 to 5 unnamed. A cast from a raw number in that range gives a value that matches no
    /// member.
    /// </summary>
    public enum LWS_ENUM
    {
        SZARAZ = 0,
        KOSZOS,
        NEDVES,

        SZENZOR_HIBA = 6,
        INAKTIV,
    };

    /// <summary>
    /// Same members and values as the SzeliranyEnum in TalsaTixWeatherStation, but it is a distinct
    /// type, so converting between them needs a cast.
    /// </summary>
    public enum SzeliranyEnum { ESZAK = 0, ESZAK_KELET, KELET, DEL_KELET, DEL, DEL_NYUGAT, NYUGAT, ESZAK_NYUGAT };

    /// <summary>
    /// Each member is a distinct power of two, using bits 0 to 14, so names combine with | and are
    /// tested with &amp;. For example, ESO | SZELEROSSEG is 768. All fifteen together give 32767,
    /// which still fits a positive Int16. There is no Flags attribute, so ToString on a combination
    /// prints the number, not the names.
    /// </summary>
    public enum SZENZOR_AKTIV_ENUM : int
    {
        TALAJNEDVESSEG_1 = 1,
        TALAJNEDVESSEG_2 = 2,
        TALAJNEDVESSEG_3 = 4,
        LEVELNEDVESSEG = 8,

        TALAJHOMERSEKLET = 16,
        BESUGARZAS = 32,
        VIN = 64,
        SZELIRANY = 128,

        ESO = 256,
        SZELEROSSEG = 512,
        NYOMAS = 1024,
        HOMERSEKLET = 2048,

        PARATARTALOM = 4096,
        HOMERSEKLET_2 = 8192,
        PARATARTALOM_2 = 16384,
    };

    /// <summary>
    /// A second bit set using bits 0 to 5, with values that restart at 1. A bit from here means a
    /// different name when tested against a SZENZOR_AKTIV_ENUM mask: TALAJHOMERSEKLET_2 (1) is the
    /// same bit as TALAJNEDVESSEG_1 there.
    /// </summary>
    public enum SZENZOR_AKTIV_2_ENUM : int
    {
        TALAJHOMERSEKLET_2 = 1,
        TALAJHOMERSEKLET_3 = 2,
        TALAJ_VEZETOKEPESSEG_1 = 4,
        TALAJ_VEZETOKEPESSEG_2 = 8,
        TALAJNEDEVESSEG_POTENCIAL_1 = 16,
        TALAJNEDEVESSEG_POTENCIAL_2 = 32,
    };

    /// <summary>
    /// Each member is cast from the SZENZOR_AKTIV_ENUM member of the same name. Changing a value
    /// there moves the matching bit here too, so the two enums stay in step automatically.
    /// </summary>
    public enum SZENZOR_HIBA_ENUM : int
    {
        TALAJNEDVESSEG_1 = (int)SZENZOR_AKTIV_ENUM.TALAJNEDVESSEG_1,
        TALAJNEDVESSEG_2 = (int)SZENZOR_AKTIV_ENUM.TALAJNEDVESSEG_2,
        TALAJNEDVESSEG_3 = (int)SZENZOR_AKTIV_ENUM.TALAJNEDVESSEG_3,
        LEVELNEDVESSEG = (int)SZENZOR_AKTIV_ENUM.LEVELNEDVESSEG,

        TALAJHOMERSEKLET = (int)SZENZOR_AKTIV_ENUM.TALAJHOMERSEKLET,
        BESUGARZAS = (int)SZENZOR_AKTIV_ENUM.BESUGARZAS,
        VIN = (int)SZENZOR_AKTIV_ENUM.VIN,
        SZELIRANY = (int)SZENZOR_AKTIV_ENUM.SZELIRANY,

        ESO = (int)SZENZOR_AKTIV_ENUM.ESO,
        SZELEROSSEG = (int)SZENZOR_AKTIV_ENUM.SZELEROSSEG,
        NYOMAS = (int)SZENZOR_AKTIV_ENUM.NYOMAS,
        HOMERSEKLET = (int)SZENZOR_AKTIV_ENUM.HOMERSEKLET,

        PARATARTALOM = (int)SZENZOR_AKTIV_ENUM.PARATARTALOM,
        HOMERSEKLET_2 = (int)SZENZOR_AKTIV_ENUM.HOMERSEKLET_2,
        PARATARTALOM_2 = (int)SZENZOR_AKTIV_ENUM.PARATARTALOM_2,
    };

    /// <summary>
    /// Unlike SZENZOR_HIBA_ENUM, these values are written out by hand rather than taken from
    /// SZENZOR_AKTIV_2_ENUM. Any change there must be repeated here to keep the bits matched.
    /// </summary>
    public enum SZENZOR_HIBA_2_ENUM : int
    {
        TALAJHOMERSEKLET_2 = 1,
        TALAJHOMERSEKLET_3 = 2,
        TALAJ_VEZETOKEPESSEG_1 = 4,
        TALAJ_VEZETOKEPESSEG_2 = 8,
        TALAJNEDEVESSEG_POTENCIAL_1 = 16,
        TALAJNEDEVESSEG_POTENCIAL_2 = 32,
    };

    
    #region interfaces
    /// <summary>
    /// Read-only view of one set of measurements; every member has only a getter. Frost,
    /// SzenzorAllapot2 and SzenzorHiba2 are nullable, so callers must handle null for these three.
    /// All other members always yield a value.
    /// </summary>
    public interface IMeasurePacket
    {
        float Data1 { get; }
        float Data2 { get; }
        float Data3 { get; }
        float Data4 { get; }
        float Data5 { get; }
        float BattV { get; }
        float PTemp_C { get; }
        float AirTC { get; }
        float RH { get; }
        float SlrW { get; }
        float Slrkj { get; }
        float T107_C { get; }
        float LWmW { get; }
        float LWMDry { get; }
        float LWMCon { get; }
        float LWMWet { get; }
        float VW_1 { get; }
        float PA_uS_1 { get; }
        float VW_2 { get; }
        float PA_uS_2 { get; }
        float VW_3 { get; }
        float PA_uS_3 { get; }
        float WS_ms { get; }
        float WindDir { get; }
        float Rain_mm { get; }
        float RTime_1 { get; }
        float RTime_2 { get; }
        float RTime_3 { get; }
        float RTime_4 { get; }
        float RTime_5 { get; }
        float RTime_6 { get; }
        float RTime_7 { get; }
        float RTime_8 { get; }
        float RTime_9 { get; }
        float Data35 { get; }
        /// <summary>
        /// An Int16 can hold any combination of SZENZOR_AKTIV_ENUM bits, because the largest
        /// combination is 32767.
        /// </summary>
        Int16 SzenzorAllapot { get; }
        Int16 SzenzorHiba { get; }
        float AirTC2 { get; }
        float RH2 { get; }
        int? Frost { get; }
        Int16? SzenzorAllapot2 { get; }
        Int16? SzenzorHiba2 { get; }
        float T107_C_2 { get; }
        float T107_C_3 { get; }
        float WEC_1 { get; }
        float WEC_2 { get; }
        float WP_1 { get; }
        float WP_2 { get; }
    };

    /// <summary>
    /// Implementers must also satisfy ILog and IPacket. GPS coordinates are double, while the GSM
    /// and GPS counters are single bytes. The three Lora values are SByte, so they can be negative,
    /// from -128 to 127.
    /// </summary>
    public interface IFullStatusPacket : ILog, IPacket
    {
        byte GSMStatusz { get; }
        byte GSMTereroSzazalek { get; }
        byte GPSSebessegKMH { get; }
        double GPSSzelessegDouble { get; }
        double GPSHosszusagDouble { get; }
        byte GPSMuholdakSzama { get; }
        byte Allapot { get; }
        Int16 Error { get; }
        byte Riasztas { get; }
        SByte LoraPktRssi { get; }
        SByte LoraCurrentRssi { get; }
        SByte LoraSnr { get; }
        byte BeaconLost { get; }
        byte RadioOnTime { get; }
    }
    #endregion
}
