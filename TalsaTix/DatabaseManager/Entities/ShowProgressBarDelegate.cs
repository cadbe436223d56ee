namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Megjelneítendő változó típusa.
    /// </summary>
    /// <param name="label">ProgressBarra kiírandó szöveg</param>
    /// <param name="progressBarValue">Mennyire legyen kitöltve a ProgressBar</param>
    /// <param name="isShowProgressBarValue">True, ha a kitöltöttség % ot meg kell mutatni a ProgressBar tetején</param>
    public delegate void ShowProgressBarDelegate(string label, int progressBarValue = 100, bool isShowProgressBarValue = false, string title = "Kérem várjon");
}
