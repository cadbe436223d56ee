/*
 * Byte codes 1–15. ZONA_VEZERLO_n has code n+1, so ZONA_VEZERLO_12 is 13, which leaves TERULET_ID
 * at 14.
 */
namespace TalsaTix.Devices.ParkolohelyFigyelo
{
    public enum ParkolohelyFigyeloParameterName : byte
    {
        TOTEM_OSZLOP_ID = 1,
        ZONA_VEZERLO_1 = 2,
        ZONA_VEZERLO_2 = 3,
        ZONA_VEZERLO_3 = 4,
        ZONA_VEZERLO_4 = 5,
        ZONA_VEZERLO_5 = 6,
        ZONA_VEZERLO_6 = 7,
        ZONA_VEZERLO_7 = 8,
        ZONA_VEZERLO_8 = 9,
        ZONA_VEZERLO_9 = 10,
        ZONA_VEZERLO_10 = 11,
        ZONA_VEZERLO_11 = 12,
        ZONA_VEZERLO_12 = 13,
        TERULET_ID = 14,
        UZEMEN_KIVUL = 15,
    }
}
