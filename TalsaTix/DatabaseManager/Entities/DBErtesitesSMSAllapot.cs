namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Értesítés SMS-ben bekövetkező állapotai.
    /// </summary>
    public enum DBErtesitesSMSAllapot : int
    {
        /// <summary>
        /// Same values as the e-mail states, with KuldeniKell also numbered 3 after Elkuldve.
        /// </summary>
        NincsKuldve = 0,
        Folyamatban = 1,
        Elkuldve = 2,
        KuldeniKell=3,
    }
}
