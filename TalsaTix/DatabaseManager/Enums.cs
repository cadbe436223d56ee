using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix
{
    /// <summary>
    /// Codes that the database manager and the device classes write as Enums.X. Only the members whose
    /// values the code itself gives are here.
    /// </summary>
    public static class Enums
    {
        /// <summary>TRANZAKCIO_ESEMENY.TIPUS of a guest's entry, passage and exit (TranzakcioEsemenyTipusEnum).</summary>
        public enum TranzakcioEsemenyTipus
        {
            VENDEG_BELEPES = TranzakcioEsemenyTipusEnum.Belepes,
            VENDEG_ATHALADAS = TranzakcioEsemenyTipusEnum.Athaladas,
            VENDEG_KILEPES = TranzakcioEsemenyTipusEnum.Kilepes,
        }

        /// <summary>
        /// Device type codes of the device reports (ESZKOZ_TIPUS.ID). The device types of this code take
        /// their IDs; EPCONTROL, START_FINISH_1, CONTROL_MOBIL_14/15/16 and MEROHELY_ALLOMAS_1 have no device
        /// type here, so they take negative codes that no device has.
        /// </summary>
        public enum EszkozTipusKod
        {
            RFIDREADER = Devices.RFIDReaderDeviceType.ID,
            KULLANCS = Devices.KullancsDeviceType.ID,
            KULLANCS_BINARY = Devices.KullancsDeviceType.ID_RS485,
            KULLANCS_BINARY_2 = Devices.Kullancs2DeviceType.ID,
            KULLANCS3NS = Devices.Kullancs3NSDeviceType.ID,
            KULLANCS3 = Devices.Kullancs3DeviceType.ID,
            PATROL_1 = Devices.PatrolDeviceType.ID,
            INFOPULT_06_00 = Devices.InfopultDeviceType.ID,
            EPCONTROL = -1,
            START_FINISH_1 = -2,
            CONTROL_MOBIL_14 = -3,
            CONTROL_MOBIL_15 = -4,
            CONTROL_MOBIL_16 = -5,
            MEROHELY_ALLOMAS_1 = -6,
        }

        /// <summary>
        /// LOG_TIPUS codes that the device reports select. KARTYA_ERKEZETT is the card reader's code; the
        /// others are written by no device class of this code, so they only need to be distinct bytes.
        /// </summary>
        public enum EszkozLogTipus : byte
        {
            KARTYA_ERKEZETT = Devices.RFIDReader.RFIDReaderLogType.KARTYA_ERKEZETT,
            BEKAPCSOLAS = 200,
            KIKAPCSOLAS = 201,
            TAP_BE = 202,
            TAP_KI = 203,
            GPS_MERES = 204,
            UTVONAL_2 = 205,
            PERIODIKUS_UTVONAL_2 = 206,
            KILOMETEROKORREKCIO = 207,
            UTVONAL_INDUL = 208,
            UTVONAL_CSOMOPONT_ERINTVE = 209,
            UTVONAL_CSOMOPONT_ERINTES_VEGE = 210,
        }

        /// <summary>LOG_TIPUS range of the Kullancs2 route records: its data structures.</summary>
        public enum EszkozLogTipus_2 : byte
        {
            KULLANCS_2_LOG_UTVONAL = Devices.Kullancs2.Kullancs2LogType.STRUCTURE1,
            KULLANCS_2_LOG_LAST = Devices.Kullancs2.Kullancs2LogType.STRUCTURE16,
        }
    }
}
