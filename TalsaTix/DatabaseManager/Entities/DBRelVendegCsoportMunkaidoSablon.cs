/*
 * Holds one link between a VendegCsoportId and a MunkaidoSablonId. There is no DataRow
 * constructor, so callers fill it by calling the three SetXFromRow methods themselves.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBRelVendegCsoportMunkaidoSablon : EntityBase
    {
        public DBRelVendegCsoportMunkaidoSablon()
        {
        }

        /// <summary>
        /// Auto-properties, so assignments raise no property-change notification.
        /// </summary>
        public int Id { get; set; }
        public int VendegCsoportId { get; set; }
        public int MunkaidoSablonId { get; set; }




        public void SetIdFromRow(DataRow dr)
        {
            this.Id = DataRowValue.GetRowValue(dr, "ID", 0);
        }		public void SetVendegCsoportIdFromRow(DataRow dr)
        {
            this.VendegCsoportId = DataRowValue.GetRowValue(dr, "VENDEG_CSOPORT_ID", 0);
        }		public void SetMunkaidoSablonIdFromRow(DataRow dr)
        {
            this.MunkaidoSablonId = DataRowValue.GetRowValue(dr, "MUNKAIDO_SABLON_ID", 0);
        }
    }

	
}
