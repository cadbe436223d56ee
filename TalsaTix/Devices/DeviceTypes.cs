/*
 * Holds the device type codes as public const ints, one static class per device type. Being
 * constants, they can be used as enum member values and switch case labels, as
 * Enums.EszkozTipusKod uses them. No two constants share a value, and the numbers have gaps: 10,
 * 15 and 16 are unused here. Each value is an ESZKOZ_TIPUS.ID, so changing one would point code at
 * another type's rows.
 */
namespace TalsaTix.Devices
{
    // Device type codes (ESZKOZ_TIPUS.ID), as the numeric cases of the display-side Parser use them.
    public static class RFIDReaderDeviceType
    {
        public const int ID = 1;
    }
    public static class KullancsDeviceType
    {
        public const int ID = 2;
        /// <summary>
        /// The same Kullancs type over RS485; Enums.EszkozTipusKod maps it as KULLANCS_BINARY, next
        /// to KULLANCS for 2.
        /// </summary>
        public const int ID_RS485 = 145;
    }
    public static class ALLEDEXUvegvizsgaloDeviceType
    {
        public const int ID = 3;
    }
    public static class Kullancs2DeviceType
    {
        public const int ID = 4;
    }
    public static class ProcesszFigyeloDeviceType
    {
        public const int ID = 5;
    }
    public static class ZonaVezerloDeviceType
    {
        public const int ID = 6;
    }
    public static class ParkolohelyFigyeloDeviceType
    {
        public const int ID = 7;
    }
    public static class TotemOszlopDeviceType
    {
        public const int ID = 8;
    }
    public static class MultiRFIDReaderDeviceType
    {
        public const int ID = 9;
    }
    public static class AtfolyasMeroDeviceType
    {
        public const int ID = 11;
    }
    public static class GSMAtjelzoDeviceType
    {
        public const int ID = 12;
    }
    public static class PatrolDeviceType
    {
        public const int ID = 13;
    }
    public static class SMSKuldoDeviceType
    {
        public const int ID = 14;
    }
    public static class Kullancs3NSDeviceType
    {
        public const int ID = 17;
    }
    public static class SMSKuldoSzerverDeviceType
    {
        public const int ID = 22;
    }
    public static class InfopultDeviceType
    {
        /// <summary>
        /// Enums.EszkozTipusKod.INFOPULT_06_00 takes this value, and the Infopult log codes of
        /// Enum_LOG_TIPUS belong to device type 24.
        /// </summary>
        public const int ID = 24;
    }
    public static class Kullancs3DeviceType
    {
        public const int ID = 25;
    }
    public static class RTKSentinelRemoteCanDeviceType
    {
        public const int ID = 26;
    }
    public static class RFIDTerminalDeviceType
    {
        public const int ID = 30;
    }
    public static class RFIDReader4DeviceType
    {
        public const int ID = 34;
        /// <summary>
        /// The RFIDReader4 variants take the codes that follow ID, 35 to 39.
        /// </summary>
        public const int ID_OMR = 35;
        public const int ID_GSB = 36;
        public const int ID_KOOP = 37;
        public const int ID_RS485 = 38;
        public const int ID_BICYCLE = 39;
    }
    public static class WeatherStationDeviceType
    {
        public const int ID = 46;
    }
    public static class TalsaTixWeatherStationDeviceType
    {
        public const int ID = 54;
    }
    public static class MunkaidoTerminalDeviceType
    {
        public const int ID = 63;
    }
    public static class TalsaTixWeatherStationRTKBazisDeviceType
    {
        public const int ID = 70;
    }
    public static class TalsaTixWeatherStationKisNodeDeviceType
    {
        public const int ID = 71;
    }
    public static class TalsaTixWeatherStationNagyNodeDeviceType
    {
        public const int ID = 72;
    }
    public static class TalsaTixWeatherSationBazisDeviceType
    {
        public const int ID = 73;
    }
    public static class AdagoloDeviceType
    {
        public const int ID = 77;
    }
    /// <summary>
    /// This type has only variant codes, 88 to 93, and no plain ID constant, so no single code
    /// names every 4-pin reader.
    /// </summary>
    public static class RFIDReader4PinDeviceType
    {
        public const int ID_4PIN_GSB = 88;
        public const int ID_4PIN_KOOP = 89;
        public const int ID_4PIN_OMR = 90;
        public const int ID_4PIN_RELAY = 91;
        public const int ID_4PIN_CMS = 92;
        public const int ID_4PIN_SHA = 93;
    }
    public static class CALNETIAMeteorologiaDeviceType
    {
        public const int ID = 96;
    }
    public static class TalsaTixBSSDDeviceType
    {
        /// <summary>
        /// At 150, this is the highest code here.
        /// </summary>
        public const int ID = 150;
    }
}
