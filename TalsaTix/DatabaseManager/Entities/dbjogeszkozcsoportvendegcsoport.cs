using System;
using TalsaTix.Classes;
using TalsaTix.Database;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Az eszközCsoport és vendégcsoport közti kapcsolatot és jogot reprezentálja.
    /// </summary>
    public class DBJogEszkozCsoportVendegCsoport : EntityBase
    {
        /// <summary>
        /// The setters in this class raise PropertyChanged only when the value actually changes.
        /// Setting the same value again is silent.
        /// </summary>
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                if (value != _id)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        private int _eszkozCsoportId;
        public int EszkozCsoportId
        {
            get { return _eszkozCsoportId; }
            set
            {
                if (_eszkozCsoportId != value)
                {
                    _eszkozCsoportId = value;
                    this.OnPropertyChanged("EszkozCsoportId");
                }
            }
        }

        private int _vendegCsoportId;
        public int VendegCsoportId
        {
            get { return _vendegCsoportId; }
            set
            {
                if (_vendegCsoportId != value)
                {
                    _vendegCsoportId = value;
                    this.OnPropertyChanged("VendegCsoportId");
                }
            }
        }

        private bool _jog;
        public bool Jog
        {
            get { return _jog; }
            set
            {
                if (_jog != value)
                {
                    _jog = value;
                    this.OnPropertyChanged("Jog");
                }
            }
        }
        
        /// <summary>
        /// Alap kontruktor beállítja a tulajdonságokat 0-ra.
        /// </summary>
        public DBJogEszkozCsoportVendegCsoport()
        {
            // Assigning the defaults equal to the field values raises no events, because every
            // setter compares before it assigns.
            this.Id = 0;
            this.EszkozCsoportId = 0;
            this.VendegCsoportId = 0;
            this.Jog = false;
        }
        /// <summary>
        /// Kontruktor a DBJogEszkozCsoportVendegCsoport tulajdonságainak SELECT hívásból származó DataRow alapján való beállítására.
        /// </summary>
        /// <param name="dr">DataRow típus ami tartalmazza a DBJogEszkozCsoportVendegCsoport tulajdonságainak SELECT hívásból származó DataRow típusú paraméterét.</param>
        public DBJogEszkozCsoportVendegCsoport(DataRow dr)
            : this()
        {            
            // All four columns are read through DataRowValue with defaults, so a missing value
            // gives 0 or false instead of an exception.
            this.SetPropertiesFromDataRow(dr);
        }

        /// <summary>
        /// Selectből a DataRow alapján beállítja a tulajdonságokat.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetPropertiesFromDataRow(DataRow dr)
        {
            // The column names passed here match the setters' defaults. They are repeated so the
            // caller can switch to aliased columns.
            this.SetIdFromRow(dr, "ID");
            this.SetEszkozCsoportIdFromRow(dr, "ESZKOZ_CSOPORT_ID");
            this.SetVendegCsoportIdFromRow(dr, "VENDEG_CSOPORT_ID");
            this.SetJogFromRow(dr);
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
        public void SetEszkozCsoportIdFromRow(DataRow dr, string column = "ESZKOZ_CSOPORT_ID")
        {
            this.EszkozCsoportId = DataRowValue.GetRowValue<int>(dr, column, 0);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        /// <param name="column">Az iratáshoz használt tutajdonság id-je.</param>
        public void SetVendegCsoportIdFromRow(DataRow dr, string column = "VENDEG_CSOPORT_ID")
        {
            this.VendegCsoportId = DataRowValue.GetRowValue<int>(dr, column, 0);
        }
        /// <summary>
        /// Selectből a DataRow alapján beállítja az eseték kiiratáshoz használt tulajdonságát.
        /// </summary>
        /// <param name="dr">Selectből származó DataRow.</param>
        public void SetJogFromRow(DataRow dr)
        {
            // Any positive JOG value grants the right. Zero, NULL and negative values all mean no
            // right.
            this.Jog = DataRowValue.GetRowValue<int>(dr, "JOG", 0) > 0;
        }

        /// <summary>
        /// ToString felüldefiniálása.
        /// </summary>
        /// <returns>Kiiratáshoz használt string.</returns>
        public override string ToString()
        {
            // Only the Id is shown. Use ToStringAll when the group ids and the right are needed.
            return this.Id.ToString();
        }

        /// <summary>
        /// Az entitás tulajdonságaival tér vissza.
        /// </summary>
        /// <returns></returns>
        public string ToStringAll()
        {
            // Jog is written as 1 or 0, not True or False, so the text matches the numeric JOG
            // column.
            return String.Format("ID: {0}; EszközCsoport: {1}; VendégCsoport: {2}; Jog: {3}; ", this.Id, this.EszkozCsoportId, this.VendegCsoportId, (this.Jog) ? 1 : 0);
        }
    }
}
