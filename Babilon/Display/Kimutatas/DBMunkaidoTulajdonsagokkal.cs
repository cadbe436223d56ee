using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// A person's work time with the values of the person's properties, one string per property
    /// column.
    /// </summary>
    public class DBMunkaidoTulajdonsagokkal : DBMunkaido
    {
        public DBMunkaidoTulajdonsagokkal(DBMunkaido e)
        {
            Vendeg = e.Vendeg;
            LedolgozottNapokSzama = e.LedolgozottNapokSzama;
            LedolgozottOrakSzama = e.LedolgozottOrakSzama;
            ListTranzakcio = e.ListTranzakcio;
            ListTulajdonsag = new List<string>();
        }

        public List<string> ListTulajdonsag { get; set; }
    }
}
