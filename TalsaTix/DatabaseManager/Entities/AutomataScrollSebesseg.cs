namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Automata felirat lassúság / kiskörúság gyorsaság.
    /// </summary>
    public enum AutomataScrollSebesseg : int
    {
        /// <summary>
        /// Speed levels ordered from slow to fast, starting at 0.
        /// </summary>
        Lassu = 0,
        Kozepes = 1,
        Gyors = 2
    }
}
