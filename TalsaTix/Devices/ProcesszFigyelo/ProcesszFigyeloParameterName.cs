/*
 * Byte codes with six general members, 1–6, then ten per-process blocks spaced six apart. Block n
 * starts at 4 + 6n; e.g. for process 3, NEV is 22, CPU_HATAR is 23 and MEMORIA_HATAR is 25.
 * Offsets +2, +4 and +5 in each block are unassigned, as are codes 7–9.
 */
namespace TalsaTix.Devices.ProcesszFigyelo
{
    public enum ProcesszFigyeloParameterName : byte
    {
        PROCESSZ_ELLENORZESI_IDOKOZ = 1,
        ALLAPOT_ATKULDESI_IDOKOZ = 2,
        HIBA_FENNALLASS_HATARIDO = 3,
        PROCESSZ_ERTESITES_NEM_FUT = 4,
        PROCESSZ_CPU_HATAR_ERTESITES = 5,
        PROCESSZ_MEMORIA_HATAR_ERTESITES = 6,

        PROCESSZ_1_NEV = 10,
        PROCESSZ_1_CPU_HATAR = 11,
        PROCESSZ_1_MEMORIA_HATAR = 13,

        PROCESSZ_2_NEV = 16,
        PROCESSZ_2_CPU_HATAR = 17,
        PROCESSZ_2_MEMORIA_HATAR = 19,

        PROCESSZ_3_NEV = 22,
        PROCESSZ_3_CPU_HATAR = 23,
        PROCESSZ_3_MEMORIA_HATAR = 25,

        PROCESSZ_4_NEV = 28,
        PROCESSZ_4_CPU_HATAR = 29,
        PROCESSZ_4_MEMORIA_HATAR = 31,

        PROCESSZ_5_NEV = 34,
        PROCESSZ_5_CPU_HATAR = 35,
        PROCESSZ_5_MEMORIA_HATAR = 37,

        PROCESSZ_6_NEV = 40,
        PROCESSZ_6_CPU_HATAR = 41,
        PROCESSZ_6_MEMORIA_HATAR = 43,

        PROCESSZ_7_NEV = 46,
        PROCESSZ_7_CPU_HATAR = 47,
        PROCESSZ_7_MEMORIA_HATAR = 49,

        PROCESSZ_8_NEV = 52,
        PROCESSZ_8_CPU_HATAR = 53,
        PROCESSZ_8_MEMORIA_HATAR = 55,

        PROCESSZ_9_NEV = 58,
        PROCESSZ_9_CPU_HATAR = 59,
        PROCESSZ_9_MEMORIA_HATAR = 61,

        /// <summary>
        /// The last block ends at 67; a further block on the same pattern would start at 70.
        /// </summary>
        PROCESSZ_10_NEV = 64,
        PROCESSZ_10_CPU_HATAR = 65,
        PROCESSZ_10_MEMORIA_HATAR = 67,
    }
}
