/*
 * Links a device, held as an unsigned id, to a vehicle for a period from DatumIdoKezdet to
 * DatumIdoVeg, raising a change notification for each property. The DataRow constructor fills the
 * device id and both times; Id and Jarmu are set separately. Two setters keep their derived
 * display strings in step.
 */
using System;

using TalsaTix.Database;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Classes;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBRelEszkozJarmu : EntityBase
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is refreshed even when Id is unchanged. The format pads to at least
                // three digits, so 7 gives "JA007" and 1234 gives "JA1234".
                this.IdString = String.Format("JA{0}", value.ToString("000"));
                if (_id != value)
                {
                    _id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        private string _idString;
        public string IdString
        {
            get { return _idString; }
            set
            {
                if (_idString != value)
                {
                    _idString = value;
                    this.OnPropertyChanged("IdString");
                }
            }
        }

        private DBJarmu _jarmu;
        public DBJarmu Jarmu
        {
            get { return _jarmu; }
            set
            {
                if (_jarmu != value)
                {
                    _jarmu = value;
                    this.OnPropertyChanged("Jarmu");
                }
            }
        }        

        private DateTime _datumIdoKezdet;
        public DateTime DatumIdoKezdet
        {
            get { return _datumIdoKezdet; }
            set {
                // Set before the equality check, so the text stays in step even when the value is
                // unchanged. It uses the current culture's general date with long time ("G");
                // DatumIdoVeg has no such text.
                this.DatumIdoString = value.ToString("G");
                if (_datumIdoKezdet != value)
                {
                    _datumIdoKezdet = value;
                    this.OnPropertyChanged("DatumIdoKezdet");
                }
            }
        }

        private String _datumIdoString;
        public String DatumIdoString
        {
            get { return _datumIdoString; }
            set
            {
                if (_datumIdoString != value)
                {
                    _datumIdoString = value;
                    this.OnPropertyChanged("DatumIdoString");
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
                    this.OnPropertyChanged("DatumIdoVeg");
                }
            }
        }

        private uint _eszkozId;
        public uint EszkozId
        {
            get { return _eszkozId; }
            set
            {
                if (value != _eszkozId)
                {
                    _eszkozId = value;
                    this.OnPropertyChanged("EszkozId");
                }
            }
        }

        public DBRelEszkozJarmu()
        {
            // Empty until DatumIdoKezdet is assigned, which overwrites it.
            this.DatumIdoString = "";
        }
        public DBRelEszkozJarmu(DataRow dr)
            : this()
        {            
            // ESZKOZ_ID is read first and has no fallback, so a bad value throws before either
            // time is read.
            this.SetEszkozIdFromRow(dr);
            this.SetDatumIdoKezdetFromRow(dr);
            this.SetDatumIdoVegFromRow(dr);
        }

        public void SetIdFromRow(DataRow dr)
        {
            // Throws on a missing column, DBNull or text that is not an integer, since there is no
            // fallback.
            this.Id = Int32.Parse(dr["ID"].ToString());
        }
        public void SetDatumIdoKezdetFromRow(DataRow dr)
        {
            // DateTime.MinValue is the fallback passed to GetRowValue, and the setter also turns
            // it into DatumIdoString.
            this.DatumIdoKezdet = DataRowValue.GetRowValue<DateTime>(dr, "KEZDO_DATUM_IDO", DateTime.MinValue);
        }
        public void SetDatumIdoVegFromRow(DataRow dr)
        {
            this.DatumIdoVeg = DataRowValue.GetRowValue<DateTime>(dr, "VEG_DATUM_IDO", DateTime.MinValue);
        }
        public void SetEszkozIdFromRow(DataRow dr)
        {
            // UInt32.Parse rejects negative text with OverflowException, and the empty text from
            // DBNull with FormatException.
            this.EszkozId = UInt32.Parse(dr["ESZKOZ_ID"].ToString());
        }
    }
}
