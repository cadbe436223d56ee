/*
 * Holds one row that links an UtvonalId and an UtvonalCsomopontId together with a Sorszam value.
 * The row constructor fills it through four setters that parse each cell strictly.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBRelUtvonalUtvonalCsomopont : EntityBase
    {
        public DBRelUtvonalUtvonalCsomopont()
        {
        }

        /// <summary>
        /// All four columns are required. Each setter runs int.Parse on the cell text, so a null
        /// cell (empty text) or non-integer value throws, and the object is not built.
        /// </summary>
        public DBRelUtvonalUtvonalCsomopont(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            SetUtvonalIdFromRow(dr);
            SetUtvonalCsomopontIdFromRow(dr);
            SetSorszamFromRow(dr);
        }

        /// <summary>
        /// Auto-properties, so later assignments raise no change notification.
        /// </summary>
        public int Id { get; set; }
        public int UtvonalId { get; set; }
        public int UtvonalCsomopontId { get; set; }
        public int Sorszam { get; set; }

        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetUtvonalIdFromRow(DataRow dr)
        {
            UtvonalId = int.Parse(dr["UTVONAL_ID"].ToString());
        }
        
        public void SetUtvonalCsomopontIdFromRow(DataRow dr)
        {
            UtvonalCsomopontId = int.Parse(dr["UTVONAL_CSOMOPONT_ID"].ToString());
        }

        public void SetSorszamFromRow(DataRow dr)
        {
            Sorszam = int.Parse(dr["SORSZAM"].ToString());
        }

        /// <summary>
        /// Returns the Id only; the linked Ids are not included.
        /// </summary>
        public override string ToString()
        {
            return Id.ToString();
        }
    }

	
}
