/*
 * Declares two alert contracts and this device's byte-valued parameter codes, 0x01 to 0x32, in
 * declaration order without gaps. The derived interface adds a Type byte to the User and OutOn
 * bytes of its base. Any ITEE_Data_Alerts_Temp_Hum can therefore be passed wherever
 * ITEE_Data_Alerts is expected.
 */
namespace TalsaTix.Devices.TalsaTixBSSD
{
    using System;

    public interface ITEE_Data_Alerts
    {
        byte User { get; set; }
        byte OutOn { get; set; }
    }

    /// <summary>
    /// The base is named fully qualified even though it lives in this namespace. An implementer
    /// must supply all three byte properties.
    /// </summary>
    public interface ITEE_Data_Alerts_Temp_Hum : TalsaTix.Devices.TalsaTixBSSD.ITEE_Data_Alerts
    {
        byte Type { get; set; }
    }

    public enum TalsaTixBSSDParameterName : byte
    {
        DEVICE_DISTANCE_SENSOR_ENABLED = 0x01,
        DEVICE_SHT_ENABLED = 0x02,
        DEVICE_DS_ENABLED = 0x03,
        DEVICE_PING_TIMEOUT = 0x04,
        DEVICE_PING_POLLING_TIME = 0x05,
        DEVICE_SENSOR_POLLING_TIME = 0x06,
        DEVICE_SMS_CYCLE_TIME = 0x07,
        DEVICE_INPUT_ACTIVE_STATE = 0x08,
        DEVICE_HTTP_USER = 0x09,
        DEVICE_HTTP_PASSWD = 0x0A,
        DEVICE_NAME = 0x0B,
        DEVICE_RS485C_BAUD = 0x0C,
        // GSM
        GSM_IP_CIM = 0x0D,
        /// <summary>
        /// This GSM_ block starts at 0x0D with GSM_IP_CIM, unlike the 0x01 start in Kullancs and
        /// the weather station enums. A shared name therefore does not mean a shared byte value.
        /// </summary>
        GSM_PORT = 0x0E,
        GSM_TCP_UDP = 0x0F,
        GSM_APN = 0x10,
        GSM_PPP_FELHASZNALO = 0x11,
        GSM_PPP_JELSZO = 0x12,
        GSM_MAX_HIBA_SZAM = 0x13,
        GSM_TOTAL_HIBA_SZAM = 0x14,
        GSM_NO_GPRS_DATA_RESTART = 0x15,
        // MNG
        GSM_ONLINE = 0x16,
        // NET
        NET_IP_ADDRESS = 0x17,
        NET_IP_GATEWAY = 0x18,
        NET_IP_MASK = 0x19,
        NET_MODE_REG = 0x1A,
        NET_RTR_REG = 0x1B,
        NET_RCR_REG = 0x1C,
        NET_0_PROTOCOL = 0x1D,
        NET_0_IP = 0x1E,
        NET_0_PORT = 0x1F,
        // LOG
        LOG_MAX_COUNT = 0x20,
        LOG_CLOSE_PERIOD_TIME = 0x21,
        LOG_STATUS_PERIOD_TIME = 0x22,
        /// <summary>
        /// DEVICE_DS_n_ENABLED is 0x22 + n for n from 1 to 8, ending at 0x2A. It is separate from
        /// the single DEVICE_DS_ENABLED at 0x03.
        /// </summary>
        DEVICE_DS_1_ENABLED = 0x23,
        DEVICE_DS_2_ENABLED = 0x24,
        DEVICE_DS_3_ENABLED = 0x25,
        DEVICE_DS_4_ENABLED = 0x26,
        DEVICE_DS_5_ENABLED = 0x27,
        DEVICE_DS_6_ENABLED = 0x28,
        DEVICE_DS_7_ENABLED = 0x29,
        DEVICE_DS_8_ENABLED = 0x2A,
        /// <summary>
        /// INPUT_STATE_n is 0x2A + n, so INPUT_STATE_8 is 0x32, the highest code, and the next free
        /// code is 0x33.
        /// </summary>
        INPUT_STATE_1 = 0x2B,
        INPUT_STATE_2 = 0x2C,
        INPUT_STATE_3 = 0x2D,
        INPUT_STATE_4 = 0x2E,
        INPUT_STATE_5 = 0x2F,
        INPUT_STATE_6 = 0x30,
        INPUT_STATE_7 = 0x31,
        INPUT_STATE_8 = 0x32,
    }
}
