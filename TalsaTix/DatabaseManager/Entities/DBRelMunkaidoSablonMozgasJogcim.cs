/*
 * Holds one link row between a MunkaidoSablonId and a MozgasjJogcimId, read from a DataRow by
 * three setters that the row constructor calls in turn.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBRelMunkaidoSablonMozgasJogcim : EntityBase
    {
        public DBRelMunkaidoSablonMozgasJogcim()
        {
        }

        public DBRelMunkaidoSablonMozgasJogcim(DataRow dr) :
            this()
        {
            SetIdFromRow(dr);
            SetMunkaidoSablonIdFromRow(dr);
            SetMozgasjJogcimIdFromRow(dr);
        }

        /// <summary>
        /// Plain auto-properties: unlike most entities here, changes raise no property-change
        /// notification.
        /// </summary>
        public int Id { get; set; }
        public int MunkaidoSablonId { get; set; }
        /// <summary>
        /// Read as a short, with a (short)0 default in SetMozgasjJogcimIdFromRow, unlike the two
        /// int Ids.
        /// </summary>
        public short MozgasjJogcimId { get; set; }




        public void SetIdFromRow(DataRow dr)
        {
            this.Id = DataRowValue.GetRowValue(dr, "ID", 0);
        }		public void SetMunkaidoSablonIdFromRow(DataRow dr)
        {
            this.MunkaidoSablonId = DataRowValue.GetRowValue(dr, "MUNKAIDO_SABLON_ID", 0);
        }		public void SetMozgasjJogcimIdFromRow(DataRow dr)
        {
            this.MozgasjJogcimId = DataRowValue.GetRowValue(dr, "MOZGAS_JOGCIM_ID", (short)0);
        }
    }

	
}
