namespace TalsaTix.Devices.Patrol
{
    /// <summary>
    /// Command bytes of the Patrol protocol; the same numbers the Kullancs3 device sends for the
    /// same requests. Commands below DEVICE_COMMANDS are passed to the device as they are.
    /// </summary>
    public enum CommandCodes : byte
    {
        STATUS_READ = 0x10,
        ID_READ = 0x16,
        SD_WRITE = 0x0A,
        BOOT_LOADER = 0x0C,
        RESET = 0x20,
        GYARI_ALLAPOT = 0x22,
        INIC = 0x24,
        OFF = 0x26,
        SLEEP = 0x28,
        KEEP = 0x2A,
        LOG_READ = 0x30,
        SET_SETTINGS = 0x44,
        SETTINGS_WRITE = 0x44,
        SETTINGS_READ = 0x46,
        DATE_TIME_WRITE = 0x48,
        PING = 0xF0,
        DEVICE_COMMANDS = 0xFF,
    }

    /// <summary>
    /// Commands the server carries out itself (PARANCS.KOD values above the device range).
    /// </summary>
    public enum CustomCommandCodes : uint
    {
        KILOMETERORA_MODOSITAS = 302,
        ROUTER_UTANI_SZOFTVER_FRISSITES = 303,
        ATKULDES_MASIK_PORTRA = 304,
    }

    /// <summary>
    /// First byte of the packets the device sends unasked.
    /// </summary>
    public enum PacketTypes : byte
    {
        ASYNC_SETTINGS_VERSION_REPORT = 0xE0,
        ASYNC_FILE_INDEX_REPORT = 0xE4,
    }

    /// <summary>
    /// Raw Patrol log types the server acts on; KILOMETERORA is the shared code of the odometer
    /// correction row the server writes itself.
    /// </summary>
    public enum LogTypeCodes
    {
        RESET = 1,
        UGYELET_KOZBEN = 10,
        KARTYA_AZONOSITAS = 102,
        KILOMETERORA = LogType.KILOMETERORA_KORREKCIO,
    }
}
