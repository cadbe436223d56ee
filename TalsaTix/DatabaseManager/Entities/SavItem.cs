/*
 * Holds a start and an end time for one segment, raising change notification from EntityBase only
 * when a value actually differs. Only the start time has a formatted string counterpart.
 */
using System;
using TalsaTix.Classes;
namespace TalsaTix.DatabaseManager.Entities
{
    public class SavItem : EntityBase
    {
        private DateTime _datumIdoKezdo;
        private DateTime _datumIdoVeg;

        public SavItem()
        {


        }
        public DateTime DatumIdoKezdo
        {
            get { return _datumIdoKezdo; }
            set
            {
                if (_datumIdoKezdo != value)
                {
                    _datumIdoKezdo = value;
                    OnPropertyChanged("DatumIdoKezdo");
                }
            }
        }
        public string DatumIdoString
        {
            // Formats DatumIdoKezdo with the culture-dependent G pattern and leaves DatumIdoVeg
            // out.
            get { return DatumIdoKezdo.ToString("G"); }
        }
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
    }
}
