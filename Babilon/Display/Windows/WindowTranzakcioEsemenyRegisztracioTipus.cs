/*
 * Kinds of transaction event registration, 0 to 5; Altalanos at 0 is the default value.
 */
namespace Babilon.Display.Windows
{
    /// <summary>
    /// Tranzakció esemény regisztrálásának típusa
    /// </summary>
    public enum WindowTranzakcioEsemenyRegisztracioTipus
    {
        Altalanos = 0,
        Beleptetes = 1,
        Kileptetes = 2,
        JogcimValtas = 3,
        KilepesJogcimValtas = 4,
        UjJogcimFelvetele = 5,
    }
}
