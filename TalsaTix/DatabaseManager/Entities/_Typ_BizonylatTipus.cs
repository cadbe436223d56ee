namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Exportálható dokumentum típusa.
    /// </summary>
    public enum BizonylatTipus : int
    {
        /// <summary>
        /// Starts at 1, so 0 is not a defined document type.
        /// </summary>
        JarmuEgyszerusitettMenetlevel = 1,
        JarmuHaviKimutatas = 2,
        VendegHaviKimutatas = 3,
        EszkozMenetlevel = 4
    }

    /// <summary>
    /// Progressbar megjelenítéséhez használt metódus
    /// </summary>
    public delegate void CloseProgressBarDelegate();
}
