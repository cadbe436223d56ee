using System.Collections.Generic;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// A transaction with the values of the guest's properties, one string per property column.
    /// </summary>
    public class DBTranzakcioTulajdonsagokkal : DBTranzakcio
    {
        public DBTranzakcioTulajdonsagokkal(DBTranzakcio e)
        {
            Refresh(e);
            ListTulajdonsag = new List<string>();
        }

        public List<string> ListTulajdonsag { get; set; }
    }
}
