namespace TalsaTix.HelperLibrary
{
    /// <summary>
    /// Raw log type codes of the Infopult records. The values are the case literals of
    /// InfopultDBNaploRekord and the device type 24 map of LogType (RESET, FACTORY, INIC,
    /// TIME_CHANGED, DEBUG, STATUS, MENU_SELECT, KARTYA_ERKEZETT, KARTYA_MEGSZUNT).
    /// </summary>
    public enum Enum_LOG_TIPUS : byte
    {
        RESET_NORMAL = 1,
        RESET_ELSO = 2,
        NEW_DB_FILE = 3,
        DATUM_IDO = 7,
        DEBUG = 9,
        INFO_STATUS = 20,
        MENU_VALASZTAS = 81,
        KARTYA_BEOLVASAS = 102,
        KARTYA_ELFOGADAS = 103
    }
}
