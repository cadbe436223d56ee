/*
 * Transaction event kinds; an unset value equals Ismeretlen (0).
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum TranzakcioEsemenyTipusEnum
    {
        Ismeretlen = 0,
        Belepes = 1,
        Fizetes = 2,
        Athaladas = 3,
        Kilepes = 4,
    }
}
