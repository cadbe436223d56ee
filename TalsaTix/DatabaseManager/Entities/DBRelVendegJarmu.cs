/*
 * Holds one record that ties a guest to a vehicle for a time span, with properties that raise
 * OnPropertyChanged only when a value actually changes. The DataRow constructor fills the vehicle
 * id and both timestamps. Id and Vendeg are set separately by the caller: Id through SetIdFromRow
 * or the property, Vendeg through its property. The start timestamp also writes the display string
 * DatumIdoString, so the two stay in step.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBRelVendegJarmu : EntityBase
    {
        public DBRelVendegJarmu()
        {
            DatumIdoString = "";
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so DatumIdoString is already "" before
        /// the row values arrive; the ID column is not read here.
        /// </summary>
        public DBRelVendegJarmu(DataRow dr)
            : this()
        {
            SetJarmuIdFromRow(dr);
            SetDatumIdoKezdetFromRow(dr);
            SetDatumIdoVegFromRow(dr);
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is rebuilt on every assignment, before the change check, so it is set
                // even when the new Id equals the old one. The "000" pattern only sets a minimum
                // width: 7 gives "JA007" and 1234 gives "JA1234". Until Id is first assigned,
                // IdString stays null.
                IdString = string.Format("JA{0}", value.ToString("000"));
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        private string _idString;
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString == value) return;
                _idString = value;
                OnPropertyChanged("IdString");
            }
        }

        private DBVendeg _vendeg;
        public DBVendeg Vendeg
        {
            get { return _vendeg; }
            set
            {
                if (_vendeg == value) return;
                _vendeg = value;
                OnPropertyChanged("Vendeg");
            }
        }

        private DateTime _datumIdoKezdet;
        public DateTime DatumIdoKezdet
        {
            get { return _datumIdoKezdet; }
            set
            {
                // Written before the change check and only from the start time, using the
                // culture-dependent general "G" pattern; DatumIdoVeg never updates it.
                DatumIdoString = value.ToString("G");
                if (_datumIdoKezdet != value)
                {
                    _datumIdoKezdet = value;
                    OnPropertyChanged("DatumIdoKezdet");
                }
            }
        }

        private string _datumIdoString;
        public string DatumIdoString
        {
            get { return _datumIdoString; }
            set
            {
                if (_datumIdoString != value)
                {
                    _datumIdoString = value;
                    OnPropertyChanged("DatumIdoString");
                }
            }
        }


        private DateTime _datumIdoVeg;
        public DateTime DatumIdoVeg
        {
            get { return _datumIdoVeg; }
            set
            {
                if (_datumIdoVeg != value)
                {
                    _datumIdoVeg = value;
                    OnPropertyChanged("DatumIdoVeg");
                }
            }
        }

        private int _jarmuId;
        public int JarmuId
        {
            get { return _jarmuId; }
            set
            {
                if (value != _jarmuId)
                {
                    _jarmuId = value;
                    OnPropertyChanged("JarmuId");
                }
            }
        }

        /// <summary>
        /// A row ID-ját beállítja az Id-jába
        /// </summary>
        /// <param name="dr"></param>
        public void SetIdFromRow(DataRow dr)
        {
            Id = int.Parse(dr["ID"].ToString());
        }
        /// <summary>
        /// A row KEZDO_DATUM_IDOját beállítja DatumIdoKezdetébe
        /// </summary>
        /// <param name="dr"></param>
        public void SetDatumIdoKezdetFromRow(DataRow dr)
        {
            DatumIdoKezdet = DataRowValue.GetRowValue(dr, "KEZDO_DATUM_IDO", DateTime.MinValue);
        }
        /// <summary>
        /// A row VEG_DATUM_IDOját beállítja DatumIdoVegébe
        /// </summary>
        /// <param name="dr"></param>
        public void SetDatumIdoVegFromRow(DataRow dr)
        {
            DatumIdoVeg = DataRowValue.GetRowValue(dr, "VEG_DATUM_IDO", DateTime.MinValue);
        }
        /// <summary>
        /// A row JARMU_ID-ját beállítja JarmuIdébe
        /// </summary>
        /// <param name="dr"></param>
        public void SetJarmuIdFromRow(DataRow dr)
        {
            // Read with int.Parse and no default, unlike the timestamps. A DBNull JARMU_ID turns
            // into an empty string and throws FormatException, which stops the DataRow
            // constructor.
            JarmuId = int.Parse(dr["JARMU_ID"].ToString());
        }
    }
}
