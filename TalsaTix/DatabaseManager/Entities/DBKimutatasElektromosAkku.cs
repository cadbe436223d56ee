/*
 * Holds one DBKimutatasElektromosAkku reading: AkkuSzint, taken from the
 * ELEKTROMOS_AKKU_FESZULTSEG column, and its timestamp from DATUM_IDO. The row constructor fills
 * only these two; Id is set only when SetIdFromRow is called separately. The properties are plain
 * auto-properties and raise no change notifications.
 */
using System;
using System.Data;
using TalsaTix.Database;
using TalsaTix.Classes;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasElektromosAkku : EntityBase
    {
        #region ctor

        public DBKimutatasElektromosAkku()
            : base()
        {
            // Az alapértelmezett konstruktort a WebService hívja meg létrehodásnál,
            // ezért szükséges
        }

        public DBKimutatasElektromosAkku(DataRow dr)
            : this()
        {
            SetAkkuSzintFromRow(dr);
            SetDatumIdoFromRow(dr);
        }
        #endregion

        #region Properties
        public uint Id { get; set; }

        public int AkkuSzint { get; set; }

        public DateTime DatumIdo { get; set; }

        public string DatumIdoString
        {
            get
            {
                // "G" is the current culture's general pattern, a short date followed by a long
                // time.
                return DatumIdo.ToString("G");
            }
        }
        #endregion

        #region Set fromrowok

        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetAkkuSzintFromRow(DataRow dr)
        {
            AkkuSzint = DataRowValue.GetRowValue(dr, "ELEKTROMOS_AKKU_FESZULTSEG", 0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parses the cell's text with the current culture, the same culture DataRow uses to
            // format a DateTime cell. A DBNull cell gives an empty string and throws
            // FormatException.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
        #endregion
    }
}
