/*
 * Represents one logged event in a report, with Id, log type and timestamp. The DataRow
 * constructor fills all three through its setters. Each property raises a change notification only
 * when its value actually changes.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Data;
using System.Text;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasLogEsemeny : EntityBase, IDatumIdo
    {
        private long _id;

        private int _logTipus;

        private DateTime _datumIdo;

        #region Constructor

        public DBKimutatasLogEsemeny()
        {
        }

        public DBKimutatasLogEsemeny(DataRow dr)
            : this()
        {
            SetIdFromRow(dr);
            // Log type and time go through DataRowValue.GetRowValue with fallbacks of 0 and
            // DateTime.MinValue. The Id, however, is parsed directly and needs a valid ID column.
            SetLogTipusFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public long Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public int LogTipus
        {
            get { return _logTipus; }
            set
            {
                if (_logTipus != value)
                {
                    _logTipus = value;
                    OnPropertyChanged("LogTipus");
                }
            }
        }

        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public String DatumIdoString
        {
            // Fixed order with a four-digit year and a 24-hour clock, so the text does not follow
            // the culture's date order.
            get { return DatumIdo.ToString("yyyy.MM.dd. HH:mm:ss"); }
        }

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            Id = long.Parse(dr["ID"].ToString());
        }

        public void SetLogTipusFromRow(DataRow dr)
        {
            LogTipus = DataRowValue.GetRowValue(dr, "LOG_TIPUS", 0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DatumIdo = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }

        public String ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            // Produces text such as "Id: 7, LogTipus: 3; Dátum idő: " followed by DatumIdoString.
            sb.Append(String.Format("Id: {0}, ", Id));
            sb.Append(String.Format("LogTipus: {0}; ", LogTipus));
            sb.Append(String.Format("Dátum idő: {0}; ", DatumIdoString));
            return sb.ToString();
        }

        #endregion Methods
    }
}
