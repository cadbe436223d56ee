/*
 * Holds one RFID tag record with change-notifying properties, filled from a DataRow or copied from
 * another tag. Setting Id, Szabvany or DateTime also recomputes a derived display string
 * (IdString, SzabvanyString, DatumIdoString), so those strings follow their source only when it is
 * assigned through the setter. Refresh copies field by field from another tag, and Copy builds on
 * it. The static ListColumnHeaderItem and the ICSV member ListProperties describe the tag for
 * tabular use.
 */
using TalsaTix.Classes;
using TalsaTix.Database;
using TalsaTix.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBRFIDTag :EntityBase, ICSV
    {
        private int _id;
        private string _idString;
        private string _nev;
        private string _megjegyzes;
        private long _szam;
        private int _szabvany;
        private string _szabvanyString;
        private DateTime _dateTime;
        private string _datumIdoString;
        private bool _isDeleted;
        /// <summary>
        /// Id, Szabvany and DateTime are not assigned here. IdString and SzabvanyString therefore
        /// stay null, and DatumIdoString stays empty, until those setters run.
        /// </summary>
        public DBRFIDTag()
        {
            Nev = "";
            Megjegyzes = "";
            DatumIdoString = "";
        }

        /// <summary>
        /// Each column is read through its setter, so the derived strings are filled. IsDeleted is
        /// not read from the row.
        /// </summary>
        public DBRFIDTag(DataRow dr) :
            this()
        {
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetSzamFromRow(dr);
            SetSzabvanyFromRow(dr);
            SetDatumIdoFromRow(dr);
        }

        public int Id
        {
            get { return _id; }
            set
            {
                // Recomputed before the equality check, so assigning 0 to a new tag still yields
                // "UCS000". The format pads to three digits: 7 gives "UCS007", and 1234 gives
                // "UCS1234".
                IdString = string.Format("UCS{0}", value.ToString("000"));

                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }
        }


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


        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev == value)
                {
                    return;
                }

                _nev = value;
                OnPropertyChanged("Nev");
            }
        }


        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if (_megjegyzes == value)
                {
                    return;
                }

                _megjegyzes = value;
                OnPropertyChanged("Megjegyzes");
            }
        }


        public long Szam
        {
            get { return _szam; }
            set
            {
                if (_szam != value)
                {
                    _szam = value;
                    OnPropertyChanged("Szam");
                }
            }
        }


        public int Szabvany
        {
            get { return _szabvany; }
            set
            {
                // The standard's display name is looked up on every assignment, even when the
                // number is unchanged.
                SzabvanyString  = DBKartya.GetKartyaSzabvanyNev(value);
                if (_szabvany != value)
                {
                    _szabvany = value;
                    OnPropertyChanged("Szabvany");                    
                }
            }
        }

        public string SzabvanyString
        {
            get { return _szabvanyString; }
            set
            {
                if (_szabvanyString != value)
                {
                    _szabvanyString = value;
                    OnPropertyChanged("SzabvanyString");
                }
            }
        }

        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                // Formatted with the "G" pattern in the current culture, before the equality
                // check. The DateTime.MinValue default passed in SetDatumIdoFromRow therefore
                // shows as a formatted value rather than an empty string.
                DatumIdoString = value.ToString("G");
                if (_dateTime != value)
                {
                    _dateTime = value;
                    OnPropertyChanged("DateTime");
                }
            }
        }

        public string DatumIdoString
        {
            get
            {
                return _datumIdoString;
            }
            set
            {
                if (_datumIdoString != value)
                {
                    _datumIdoString = value;
                    OnPropertyChanged("DatumIdoString");
                }
            }
        }

        
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                if (_isDeleted == value)
                {
                    return;
                }

                _isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        public void SetIdFromRow(DataRow dr)
        {
            // Throws for a null or non-integer ID cell, unlike the other readers, which pass a
            // default value to DataRowValue.GetRowValue.
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            Nev = DataRowValue.GetRowValue(dr, "nev", "");
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "megjegyzes", "");
        }


        public void SetSzamFromRow(DataRow dr)
        {
            Szam = DataRowValue.GetRowValue(dr, "SZAM", 0L);
        }

        public void SetSzabvanyFromRow(DataRow dr)
        {
            Szabvany = DataRowValue.GetRowValue(dr, "SZABVANY", 0);
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            DateTime = DataRowValue.GetRowValue(dr, "DATUM_IDO", DateTime.MinValue);
        }

        /// <summary>
        /// Copies every field except IsDeleted through the setters, so notifications and derived
        /// strings follow; this tag's IsDeleted is left as it was.
        /// </summary>
        public void Refresh(DBRFIDTag e)
        {
            Id = e.Id;
            Nev = e.Nev;
            Megjegyzes = e.Megjegyzes;
            Szam = e.Szam;
            Szabvany = e.Szabvany;
            DateTime = e.DateTime;
        }

        public DBRFIDTag Copy()
        {
            // Because Copy goes through Refresh, the new tag's IsDeleted is false whatever the
            // source holds.
            DBRFIDTag tmp = new DBRFIDTag();
            tmp.Refresh(this);
            return tmp;
        }

        public string ToStringAll()
        {
            return string.Format(
                    "ID: {0}; Név: {1}; Megjegyzés: {2};",
                    IdString,
                    Nev,
                    Megjegyzes
                );
        }

        /// <summary>
        /// Describes two display columns, Név and Megjegyzés. Each item is keyed by its own Nev, so
        /// Dictionary.Add would throw if two items shared one.
        /// </summary>
        public static Dictionary<string, ColumnHeaderItem> ListColumnHeaderItem()
        {
            Dictionary<string, ColumnHeaderItem> tmp = new Dictionary<string, ColumnHeaderItem>();
            ColumnHeaderItem item = new ColumnHeaderItem("Név", "", "Nev");
            tmp.Add(item.Nev, item);

            item = new ColumnHeaderItem("Megjegyzés", "", "Megjegyzes");
            tmp.Add(item.Nev, item);
            return tmp;
        }

        public List<string> ListProperties()
        {
            // Returns a new empty list on every call, so the tag adds no extra properties through
            // ICSV.
            return new List<string>();
        }
    }
}
