/*
 * Names one-byte command codes for the SMS sender link: ID, status, reset, log, settings, ping,
 * SMS send, get and clear, and Async messages.
 */
namespace Babilon.Szerver.SMSSender
{
    public enum SMSSenderCommand : byte
    {
        GetID = 0x12,
        GetStatus = 0x10,
        Reset = 0x20,
        GyariAllapot = 0x22,
        Inicializalas = 0x24,
        GetNaploRequest = 0x30,
        GetNaploResponse = 0x31,
        SetSetting = 0x40,
        GetSetting = 0x42,
        SetSettingsAll = 0x44,
        GetSettingsAll = 0x46,
        Ping = 0xF0,

        SMSSend = 0x50,
        SMSGet = 0x52,
        SMSClear = 0x54,

        AsyncNaplo = 0xE0,
        AsyncStatusLog =0xE2,
        AsyncParamsVersion = 0xE4,
    }
}
