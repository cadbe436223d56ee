/*
 * Holds one temperature sample with its timestamp; the DataRow constructor reads HOMERSEKLET and
 * DATUM_IDO, SetKullancs3HomersekletFromRow reads W1_HOMERSEKLET for that layout instead, and Id
 * is set only through SetIdFromRow.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using System;
    using System.Data;

    public class DBKimutatasHomerseklet : EntityBase
    {
        public uint Id { get; set; }
        public int Homerseklet { get; set; }
        public DateTime DatumIdo { get; set; }
        public string DatumIdoString
        {
            get { return DatumIdo.ToString("G"); }
        }

        public DBKimutatasHomerseklet()
        { }
        public DBKimutatasHomerseklet(DataRow dr)
            : this()
        {
            SetHomersekletFromRow(dr);
            SetDatumIdoFromRow(dr);
        }


        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }
        public void SetHomersekletFromRow(DataRow dr)
        {
            // The helper is given 0 as its fallback, so a fallback result reads as 0 degrees.
            Homerseklet = DataRowValue.GetRowValue<int>(dr, "HOMERSEKLET", 0);
        }
        public void SetKullancs3HomersekletFromRow(DataRow dr)
        {
            Homerseklet = DataRowValue.GetRowValue<int>(dr, "W1_HOMERSEKLET", 0);
        }
        public void SetDatumIdoFromRow(DataRow dr)
        {
            // An empty or unparseable DATUM_IDO value makes DateTime.Parse throw.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }
    }
}
