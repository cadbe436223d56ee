/*
 * Serves as the abstract base for log records: it holds the id, timestamp and log type that every
 * record shares, plus the device name, log file serial and line index. Each setter raises a
 * property-changed notification only when the value actually differs. A record is filled from a
 * DataRow through the column setters, and their single-argument virtual forms let device records
 * read their own columns. Records compare by timestamp alone, so sorting a list of them orders it
 * in time, and ToStringAll dumps the whole object as JSON.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Devices;
using TalsaTix.Interfaces;
using Newtonsoft.Json;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Alkalmazás napló rekord, minden megjelenő rekord típusnak ez az alaposztály
    /// </summary>
    public abstract class ANaploRekord : EntityBase, IComparable, IDBLog, IDatumIdo
    {
        private uint _id;
        private DateTime _datumIdo;
        private int _logTipus;

        private string _eszkozNev;
        private long _fileSorszam;
        private int _index;

        #region ctor
        public ANaploRekord()
        {
            // The device name starts as an empty string rather than null, because no column of the
            // row fills it here.
            EszkozNev = "";
        }

        public ANaploRekord(DataRow dr)
            : this()
        {
            // Passing the column name explicitly selects the two-parameter overloads, so a device
            // record's overrides of the virtual single-argument setters are not invoked from this
            // constructor.
            SetIdFromRow(dr, "ID");
            SetDatumIdoFromRow(dr, "DATUM_IDO");
            SetLogTipusFromRow(dr, "LOG_TIPUS");
        }
        #endregion

        #region Properties
        public uint Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public DateTime DatumIdo
        {
            get
            {
                return _datumIdo;
            }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                    // DatumIdoString is derived from this field, so bound views are told that it
                    // changed too.
                    OnPropertyChanged("DatumIdoString");
                }
            }
        }

        public string DatumIdoString
        {
            get
            {
                // Uses a 24-hour format with dot-separated date parts; a record whose timestamp
                // was never set shows DateTime.MinValue in this format.
                return _datumIdo.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }

        public int LogTipus
        {
            get
            {
                return _logTipus;
            }
            set
            {
                if (value != _logTipus)
                {
                    _logTipus = value;
                    OnPropertyChanged("LogTipus");
                    OnPropertyChanged("LogTipusString");
                }
            }
        }

        public string LogTipusString
        {
            get
            {
                // Looked up on every read from the current LogTipus, which is why the LogTipus
                // setter also raises a change for this property.
                return LogType.GetErtesitesTipusNev(LogTipus);
            }
        }

        public string EszkozNev
        {
            get
            {
                return _eszkozNev;
            }
            set
            {
                if (_eszkozNev != value)
                {
                    _eszkozNev = value;
                    OnPropertyChanged("EszkozNev");
                }
            }
        }

        /// <summary>
        /// NAPLO_FILES fájlteábla sorszama
        /// </summary>
        public long FileSorszam
        {
            get
            {
                return _fileSorszam;
            }
            set
            {
                if (_fileSorszam != value)
                {
                    _fileSorszam = value;
                    OnPropertyChanged("FileSorszam");
                }
            }
        }

        /// <summary>
        /// Az index jelenti, hogy a naplófájlon belül hányadik sorban van
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        #endregion

        /// <summary>
        /// Each of these three setters reads the named column through DataRowValue.GetRowValue with
        /// a default whose type matches the property (0u, DateTime.MinValue, 0), and assigns it
        /// through the property, so a notification fires only if the value changes.
        /// </summary>
        public void SetIdFromRow(DataRow dr, string column = "ID")
        {
            Id = DataRowValue.GetRowValue(dr, column, 0u);
        }

        // Az adatbázisban szereplő DATUM_IDO mezőt állítja be
        public void SetDatumIdoFromRow(DataRow dr, string column = "DATUM_IDO")
        {
            DatumIdo = DataRowValue.GetRowValue(dr, column, DateTime.MinValue);
        }

        public void SetLogTipusFromRow(DataRow dr, string column = "LOG_TIPUS")
        {
            LogTipus = DataRowValue.GetRowValue(dr, column, 0);
        }

        // Single-argument forms that the device records override with their own column reading.
        public virtual void SetIdFromRow(DataRow dr)
        {
            // A one-argument call resolves to this overload rather than to the one with an
            // optional column, because C# prefers a candidate that needs no default arguments.
            SetIdFromRow(dr, "ID");
        }

        public virtual void SetDatumIdoFromRow(DataRow dr)
        {
            SetDatumIdoFromRow(dr, "DATUM_IDO");
        }

        public virtual void SetLogTipusFromRow(DataRow dr)
        {
            SetLogTipusFromRow(dr, "LOG_TIPUS");
        }

        // The base record has no ADAT_STRING column of its own.
        public virtual void SetAdatStringFromRow(DataRow dr)
        {
        }

        public string ToStringAll()
        {
            // Newtonsoft serializes the runtime type, so the public properties of a derived record
            // appear in the JSON too.
            return JsonConvert.SerializeObject(this);
        }

        public int CompareTo(object obj)
        {
            // Only DatumIdo is compared: an earlier record gives -1, the same instant 0 and a
            // later one 1; for example, 10:00:00 against 10:00:05 yields -1. List.Sort is not
            // stable, so records with equal timestamps keep no defined order.
            ANaploRekord n2 = obj as ANaploRekord;
            if (this.DatumIdo < n2.DatumIdo)
            {
                return -1;
            }
            else if (this.DatumIdo == n2.DatumIdo)
            {
                return 0;
            }

            return 1;
        }
    }
}
