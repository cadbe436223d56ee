/*
 * Startup steps in sequence, 0 to 4, with End marking the finished state.
 */
namespace Babilon.Display.Windows
{
    /// <summary>
    /// Indítási folyamat lépései
    /// </summary>
    public enum WindowInitStatus
    {
        SzerverCsatlakozas = 0,
        SzoftverEllenorzes = 1,
        AdatbazisCsatlakozas = 2,
        AdatokLekerdezese = 3,
        End = 4,
    }
}
