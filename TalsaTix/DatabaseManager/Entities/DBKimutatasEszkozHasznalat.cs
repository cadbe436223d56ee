using System.Collections.Generic;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One row of the device usage report: a card with a right on the device and, per day, "1" or
    /// "0" for whether it used the device (the total row holds the day's count).
    /// </summary>
    public class DBKimutatasEszkozHasznalat : TalsaTix.Classes.EntityBase
    {
        public long KartyaSzam { get; set; }
        public string VendegNev { get; set; }
        public List<string> ListMozgasDarabszam { get; private set; } = new List<string>();
    }
}
