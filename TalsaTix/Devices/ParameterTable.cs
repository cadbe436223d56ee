/*
 * Defines four enums used to describe parameters: a three-member StructureParameter, the integer
 * types a value can have, named control kinds, and the byte-valued ParameterNamePC codes. The
 * first three are plain int enums with small values. ParameterNamePC runs from 0x01 to 0xAA in
 * declaration order without gaps. Several numbered families inside it follow fixed offsets, given
 * below, that code can use to compute a member from its index.
 */
namespace TalsaTix.Devices
{
 
    /// <summary>
    /// Members are 0, 1 and 2 in order, so each can serve as a zero-based position, and
    /// default(StructureParameter) is Offset.
    /// </summary>
    public enum StructureParameter
    {
        Offset = 0,
        Divider = 1,
        Type = 2,
    }

    /// <summary>
    /// Each member names a .NET integer type. Values run 1 to 6 and then jump to 8 for Int64, so no
    /// member has 0 or 7. default(ParameterType) is therefore an unnamed value that a switch over
    /// the members will not match.
    /// </summary>
    public enum ParameterType
    {
        Byte = 1,
        SByte = 2,
        UInt16 = 3,
        Int16 = 4,
        UInt32 = 5,
        Int32 = 6,
        Int64 = 8,
    }

    /// <summary>
    /// Numbered 1 to 6 with no zero member, so an unassigned VisualType field holds 0, which
    /// matches no name and falls through any switch over the members.
    /// </summary>
    public enum VisualType
    {
        TextBox = 1,
        NumBox = 2,
        ComboBox = 3,
        CheckBox = 4,
        UCDecimalNumericUpDown = 5,
        BitField = 6,
    }

    public enum ParameterNamePC : byte
    {    
        //Ennek elsőnek kell lennie
        IS_RIASZTAS_HA_OFFLINE = 0x01,
        RIASZTAS_HA_OFFLINE_HATARIDO = 0x02,
        
        UZEMEN_KIVUL	=	0x03,
        PF_UZEMEN_KIVUL	=	0x04,
        STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO	=	0x05,
        HOMERSEKLETOSZTO	=	0x06,
        NAPLO_IDO_FORRAS	=	0x07,
        IS_TERULETFIGYELES	=	0x08,
        TERULETFIGYELES_KOORDINATA_1_SZELESSEG	=	0x09,
        TERULETFIGYELES_KOORDINATA_1_HOSSZUSAG	=	0x0A,
        TERULETFIGYELES_KOORDINATA_2_SZELESSEG	=	0x0B,
        TERULETFIGYELES_KOORDINATA_2_HOSSZUSAG	=	0x0C,
        KULDOTT_SMS_DARAB	=	0x0D,
        KULDOTT_SMS_HATAR	=	0x0E,
        K3_TEMPLATE	=	0x0F,
        IS_MOZGAS_RIASZTAS	=	0x10,
        IS_TAPFESZULTSEG_RIASZTAS	=	0x11,
        IS_HIVAS_RIASZTAS	=	0x12,
        IS_GOMB_RIASZTAS	=	0x13,
        IS_GYUJTAS_RIASZTAS	=	0x14,
        IS_FENYERZEKELO_RIASZTAS	=	0x15,
        IS_SZABOTAZS_RIASZTAS	=	0x16,
        IS_SEBESSEG_HATAR_RIASZTAS	=	0x17,
        IS_FELBORULT_RIASZTAS	=	0x18,
        /// <summary>
        /// TEXT_1_ codes run 0x19 to 0x21, and TEXT_2_ repeats the same suffixes nine higher. For
        /// example, TEXT_1_J3 is 0x1C and TEXT_2_J3 is 0x25.
        /// </summary>
        TEXT_1_H1	=	0x19,
        TEXT_1_J1	=	0x1A,
        TEXT_1_J2	=	0x1B,
        TEXT_1_J3	=	0x1C,
        TEXT_1_J4	=	0x1D,
        TEXT_1_B1	=	0x1E,
        TEXT_1_B2	=	0x1F,
        TEXT_1_B3	=	0x20,
        TEXT_1_B4	=	0x21,
        TEXT_2_H1	=	0x22,
        TEXT_2_J1	=	0x23,
        TEXT_2_J2	=	0x24,
        TEXT_2_J3	=	0x25,
        TEXT_2_J4	=	0x26,
        TEXT_2_B1	=	0x27,
        TEXT_2_B2	=	0x28,
        TEXT_2_B3	=	0x29,
        TEXT_2_B4	=	0x2A,
        /// <summary>
        /// Only the first two LITER_KONVERZIO and MM_LITER codes are adjacent. LITER_KONVERZIO_3 is
        /// 0x46 and MM_LITER_3 is 0x47, so the third member cannot be computed by adding one to the
        /// second.
        /// </summary>
        LITER_KONVERZIO_1	=	0x2B,
        LITER_KONVERZIO_2	=	0x2C,
        MOZDONY_ID	=	0x2D,
        MM_LITER_1	=	0x2E,
        MM_LITER_2	=	0x2F,
        MM_FEK_RPM	=	0x30,
        MM_FEK_INPUT	=	0x31,
        MM_FEK_INPUT_POL	=	0x32,
        MM_FEK_RPM_LIMIT	=	0x33,
        KULSO_ANTENNA	=	0x34,
        DISPLAY_PORT	=	0x35,
        /// <summary>
        /// JOGCIM_n is 0x35 + n for n from 1 to 16. For example, JOGCIM_1 is 0x36 and JOGCIM_16 is
        /// 0x45.
        /// </summary>
        JOGCIM_1	=	0x36,
        JOGCIM_2	=	0x37,
        JOGCIM_3	=	0x38,
        JOGCIM_4	=	0x39,
        JOGCIM_5	=	0x3A,
        JOGCIM_6	=	0x3B,
        JOGCIM_7	=	0x3C,
        JOGCIM_8	=	0x3D,
        JOGCIM_9	=	0x3E,
        JOGCIM_10	=	0x3F,
        JOGCIM_11	=	0x40,
        JOGCIM_12	=	0x41,
        JOGCIM_13	=	0x42,
        JOGCIM_14	=	0x43,
        JOGCIM_15	=	0x44,
        JOGCIM_16	=	0x45,
        LITER_KONVERZIO_3	=	0x46,
        MM_LITER_3	=	0x47,
        MM_FORDULATSZAM	=	0x48,
        FORDULATSZAM_SZORZO	=	0x49,
        IS_WATCHDOG_RIASZTAS	=	0x4A,
        ZONA_ID	=	0x4B,
        PAPIRTEKERCS_TELJES_HOSSZ	=	0x4C,
        DATUM_IDO_PONTOSITAS_PERIODUSIDO	=	0x4D,
        ESZKOZ_IP	=	0x4E,
        RENDSZAMFELISMERO_IP	=	0x4F,
        KAMERA_IP	=	0x50,
        GLCD_GYARI_SZAM	=	0x51,
        LED_MATRIX_GYARI_SZAM	=	0x52,
        BILLENTYUZET_GYARI_SZAM	=	0x53,
        RFID_GYARI_SZAM	=	0x54,
        PING_LOGIC_PERIODUSIDO	=	0x55,
        KREDIT_FIZETES_HATARIDO	=	0x56,
        IS_HO_PARA_RIASZTAS	=	0x57,
        IS_NYOMAS_RIASZTAS	=	0x58,
        /// <summary>
        /// The TALAJNEDVESSEG_1 to _3 suffixes appear in three runs of consecutive codes: _RIASZTAS
        /// at 0x59 to 0x5B, _MELYSEG at 0x65 to 0x67, and _SZENZOR at 0x78 to 0x7A.
        /// </summary>
        IS_TALAJNEDVESSEG_1_RIASZTAS	=	0x59,
        IS_TALAJNEDVESSEG_2_RIASZTAS	=	0x5A,
        IS_TALAJNEDVESSEG_3_RIASZTAS	=	0x5B,
        IS_PIRANOMETER_RIASZTAS	=	0x5C,
        IS_LEVEL_RIASZTAS	=	0x5D,
        IS_CSAPADEK_RIASZTAS	=	0x5E,
        IS_SZELSEBESSEG_RIASZTAS	=	0x5F,
        IS_SZELIRANY_RIASZTAS	=	0x60,
        IS_HO_RIASZTAS	=	0x61,
        IS_ALLOMAS_DOLES_RIASZTAS	=	0x62,
        GPS_SZELESSEG	=	0x63,
        GPS_HOSSZUSAG	=	0x64,
        TALAJNEDVESSEG_1_MELYSEG	=	0x65,
        TALAJNEDVESSEG_2_MELYSEG	=	0x66,
        TALAJNEDVESSEG_3_MELYSEG	=	0x67,
        ESZKOZ_ALLAPOT	=	0x68,
        /// <summary>
        /// NODEn is 0x68 + n, so NODE1 is 0x69 and NODE10 is 0x72.
        /// </summary>
        NODE1	=	0x69,
        NODE2	=	0x6A,
        NODE3	=	0x6B,
        NODE4	=	0x6C,
        NODE5	=	0x6D,
        NODE6	=	0x6E,
        NODE7	=	0x6F,
        NODE8	=	0x70,
        NODE9	=	0x71,
        NODE10	=	0x72,
        IS_CSAPADEK_SZENZOR	=	0x73,
        IS_SZEL_SZENZOR	=	0x74,
        IS_PARATARTALOM_SZENZOR	=	0x75,
        IS_BESUGARZAS_SZENZOR	=	0x76,
        IS_TALAJHOMERO_SZENZOR	=	0x77,
        IS_TALAJNEDVESSEG_1_SZENZOR	=	0x78,
        IS_TALAJNEDVESSEG_2_SZENZOR	=	0x79,
        IS_TALAJNEDVESSEG_3_SZENZOR	=	0x7A,
        IS_LEVEL_SZENZOR	=	0x7B,
        IS_SZENZOR_HIBA_RIASZTAS	=	0x7C,
        ESO_KALIBRACIO	=	0x7D,
        MM_TANKOLAS_JELZO_INPUT	=	0x7E,
        MM_TANKOLAS_JELZO_INPUT_POL	=	0x7F,
        MM_FREKVENCIA	=	0x80,
        IS_FAGYAS_RIASZTAS	=	0x81,
        /// <summary>
        /// IS_INPUT_n_ALERT is 0x81 + n and IS_DS_TEMP_n_ALERT is 0x91 + n, each for n from 1 to
        /// 16. For example, IS_INPUT_16_ALERT is 0x91, directly before IS_DS_TEMP_1_ALERT at 0x92.
        /// </summary>
        IS_INPUT_1_ALERT	=	0x82,
        IS_INPUT_2_ALERT	=	0x83,
        IS_INPUT_3_ALERT	=	0x84,
        IS_INPUT_4_ALERT	=	0x85,
        IS_INPUT_5_ALERT	=	0x86,
        IS_INPUT_6_ALERT	=	0x87,
        IS_INPUT_7_ALERT	=	0x88,
        IS_INPUT_8_ALERT	=	0x89,
        IS_INPUT_9_ALERT	=	0x8A,
        IS_INPUT_10_ALERT	=	0x8B,
        IS_INPUT_11_ALERT	=	0x8C,
        IS_INPUT_12_ALERT	=	0x8D,
        IS_INPUT_13_ALERT	=	0x8E,
        IS_INPUT_14_ALERT	=	0x8F,
        IS_INPUT_15_ALERT	=	0x90,
        IS_INPUT_16_ALERT	=	0x91,
        IS_DS_TEMP_1_ALERT	=	0x92,
        IS_DS_TEMP_2_ALERT	=	0x93,
        IS_DS_TEMP_3_ALERT	=	0x94,
        IS_DS_TEMP_4_ALERT	=	0x95,
        IS_DS_TEMP_5_ALERT	=	0x96,
        IS_DS_TEMP_6_ALERT	=	0x97,
        IS_DS_TEMP_7_ALERT	=	0x98,
        IS_DS_TEMP_8_ALERT	=	0x99,
        IS_DS_TEMP_9_ALERT	=	0x9A,
        IS_DS_TEMP_10_ALERT	=	0x9B,
        IS_DS_TEMP_11_ALERT	=	0x9C,
        IS_DS_TEMP_12_ALERT	=	0x9D,
        IS_DS_TEMP_13_ALERT	=	0x9E,
        IS_DS_TEMP_14_ALERT	=	0x9F,
        IS_DS_TEMP_15_ALERT	=	0xA0,
        IS_DS_TEMP_16_ALERT	=	0xA1,
        /// <summary>
        /// The SHT codes are grouped by kind, not by index: both HUM codes (0xA2, 0xA3) come before
        /// both TEMP codes (0xA4, 0xA5).
        /// </summary>
        IS_SHT_HUM_1_ALERT	=	0xA2,
        IS_SHT_HUM_2_ALERT	=	0xA3,
        IS_SHT_TEMP_1_ALERT	=	0xA4,
        IS_SHT_TEMP_2_ALERT	=	0xA5,
        IS_DOOR_ALERT	=	0xA6,
        IS_PING_ALERT	=	0xA7,
        IS_CHARGE_ERROR_ALERT	=	0xA8,
        IS_POWER_ERROR_ALERT	=	0xA9,
        /// <summary>
        /// ESZKOZ_HIBA at 0xAA is the highest code, so a new member takes 0xAB. The byte type caps
        /// the list at 0xFF.
        /// </summary>
        ESZKOZ_HIBA	=	0xAA,
    };
  
}
