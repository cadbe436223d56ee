using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One calendar day, marking whether it is a work day. Verzio and DatumIdo are read from the
    /// row as they stand; nothing in this class increments them.
    /// </summary>
    public class DBKalendar : EntityBase, Interfaces.IRekord
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                if (value != this._id)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        private DateTime _datum;
        public DateTime Datum
        {
            get { return this._datum; }
            set
            {
                if (_datum != value)
                {
                    this._datum = value;
                    this.OnPropertyChanged("Datum");
                }
            }
        }
        
        private bool _isMunkanap;
        public bool IsMunkanap
        {
            get { return _isMunkanap; }
            set
            {
                if (value != this._isMunkanap)
                {
                    this._isMunkanap = value;
                    this.OnPropertyChanged("IsMunkanap");
                }
            }
        }

        private String _megjegyzes;
        public String Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (value != this._megjegyzes)
                {
                    this._megjegyzes = value;
                    this.OnPropertyChanged("Megjegyzes");
                }
            }
        }

        private long _verzio;
        public long Verzio
        {
            get { return _verzio; }
            set
            {
                if (value != _verzio)
                {
                    _verzio = value;
                    this.OnPropertyChanged("Verzio");
                }
            }
        }

        private DateTime _datumIdo;
        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (value != _datumIdo)
                {
                    _datumIdo = value;
                    this.OnPropertyChanged("DatumIdo");
                }
            }
        }
        
        /// <summary>
        /// Megjegyzes starts as an empty string rather than null. The other properties keep their
        /// CLR defaults: 0, false and DateTime.MinValue.
        /// </summary>
        public DBKalendar()
        {
            this.Megjegyzes = "";
        }
        /// <summary>
        /// Kontruktor a DBKalendar tulajdonságainak SELECT hívásból származó DataRow alapján való beállítására.
        /// </summary>
        /// <param name="dr">DataRow típus ami tartalmazza a DBKalendar tulajdonságainak SELECT hívásból származó DataRow típusú paraméterét.</param>
        public DBKalendar(DataRow dr)
            : this()
        {
            // Each column falls back to a default when it is NULL or missing: 0,
            // DateTime.MinValue, false or "". A partial SELECT therefore still builds an object.
            this.SetIdFromRow(dr, "ID");
            this.SetDatumFromRow(dr, "DATUM");
            this.SetIsMunkanapFromRow(dr, "MUNKANAP");
            this.SetMegjegyzesFromRow(dr, "MEGJEGYZES");
            this.SetVerzioFromRow(dr, "VERZIO");
            this.SetDatumIdoFromRow(dr, "DATUM_IDO");
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték Id tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az id oszlop neve.</param>
        public void SetIdFromRow(DataRow dr, string column = "ID")
        {
            this.Id = DataRowValue.GetRowValue<int>(dr, column, 0);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az iratáshoz használt tutajdonság id-je.</param>
        public void SetDatumFromRow(DataRow dr, string column = "DATUM")
        {
            this.Datum = DataRowValue.GetRowValue<DateTime>(dr, column, DateTime.MinValue);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az iratáshoz használt tutajdonság id-je.</param>
        public void SetIsMunkanapFromRow(DataRow dr, string column = "MUNKANAP")
        {
            // Only a positive MUNKANAP marks a work day. Zero, NULL and negative values are read
            // as a day off.
            this.IsMunkanap = DataRowValue.GetRowValue<int>(dr, column, 0) > 0;
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az iratáshoz használt tutajdonság id-je.</param>
        public void SetMegjegyzesFromRow(DataRow dr, string column = "MEGJEGYZES")
        {
            this.Megjegyzes = DataRowValue.GetRowValue<String>(dr, column, "");
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az iratáshoz használt tutajdonság id-je.</param>
        public void SetVerzioFromRow(DataRow dr, string column = "VERZIO")
        {
            // The default is written as 0L so the generic type is inferred as long and matches
            // Verzio.
            this.Verzio = DataRowValue.GetRowValue<Int64>(dr, column, 0L);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az iratáshoz használt tutajdonság id-je.</param>
        public void SetDatumIdoFromRow(DataRow dr, string column = "DATUM_IDO")
        {
            this.DatumIdo = DataRowValue.GetRowValue<DateTime>(dr, column, DateTime.MinValue);
        }

        /// <summary>
        /// Visszaadja a rekord egyedi azonosítóját.
        /// </summary>
        /// <returns></returns>
        public Int64 GetId()
        {
            // The int Id widens to Int64 to satisfy IRekord without any loss.
            return this.Id;
        }
        /// <summary>
        /// Az entitás értékeivel frissít.
        /// </summary>
        /// <param name="d"></param>
        public void Refresh(DBKalendar d)
        {
            // Fields are copied one by one through the setters, so only the values that differ
            // raise PropertyChanged on this instance.
            this.Id = d.Id;
            this.Datum = d.Datum;
            this.Megjegyzes = d.Megjegyzes;
            this.IsMunkanap = d.IsMunkanap;
            this.Verzio = d.Verzio;
            this.DatumIdo = d.DatumIdo;
        }

        /// <summary>
        /// Az entitáshoz társított név string-jével tér vissza.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Id.ToString();
        }

        /// <summary>
        /// Az entitás tulajdonságaival tér vissza.
        /// </summary>
        /// <returns></returns>
        public string ToStringAll()
        {
            // This serializes every public readable property with Newtonsoft.Json, including
            // values inherited from EntityBase.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
