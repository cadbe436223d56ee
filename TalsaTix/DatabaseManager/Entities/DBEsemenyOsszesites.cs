/*
 * Holds a summary row: a name, a total time spent inside, and an event count. The auto-properties
 * raise no change notification.
 */
using TalsaTix.Classes;
using System;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBEsemenyOsszesites : EntityBase
    {
        public DBEsemenyOsszesites()
        {
            Nev = "";
            TSBenttartozkodasiIdo = new TimeSpan();
        }
        public string Nev { get; set; }
        public TimeSpan TSBenttartozkodasiIdo { get; set; }
        /// <summary>
        /// Shows days, hours and minutes and drops the seconds, e.g. 1 day 2 h 30 min 15 s gives "1
        /// nap 2 óra 30 perc".
        /// </summary>
        public string TSBenttartozkodasiIdoString { get { return string.Format("{0:%d} nap {0:%h} óra {0:%m} perc", TSBenttartozkodasiIdo); } }
        public int EsemenyekSzama { get; set; }
    }
}
