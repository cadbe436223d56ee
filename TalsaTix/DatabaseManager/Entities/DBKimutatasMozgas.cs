/*
 * Represents one movement sample in a report. The DataRow constructor sets only the timestamp, so
 * Id, LogTipus and IsMozgas are filled only when a caller runs the matching setter for its data
 * source.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasMozgas : EntityBase
    {
        #region Constructor

        public DBKimutatasMozgas()
        {
        }

        public DBKimutatasMozgas(DataRow dr)
            :this()
        {
            SetDatumIdoFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public uint Id { get; set; }
        public Int16 LogTipus { get; set; }
        public Boolean IsMozgas { get; set; }
        public DateTime DatumIdo { get; set; }

        public String DatumIdoString
        {
            get { return DatumIdo.ToString("G"); }
        }

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            LogTipus = Int16.Parse(dr["LOG_TIPUS"].ToString());
        }

        public void SetKullancs3MozgasFromRow(DataRow dr)
        {
            // Movement means a speed above 0. A speed of 0 or below, or the fallback 0 passed to
            // GetRowValue, yields false.
            IsMozgas =
                (DataRowValue.GetRowValue(dr, "GPS_SEBESSEG", 0) > 0) ?
                true : false;
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // Parses DATUM_IDO with the current culture's rules; a missing or unparseable value
            // throws.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        #endregion Methods
    }
}
