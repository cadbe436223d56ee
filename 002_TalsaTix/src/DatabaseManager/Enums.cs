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
    }
}
