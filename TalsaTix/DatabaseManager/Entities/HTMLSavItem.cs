/*
 * Describes one segment of a row in an HTML-oriented timeline. Each segment has an ItemType drawn
 * from three constants, a width, and a start and end time whose difference gives its length. Each
 * settable property raises PropertyChanged through EntityBase only when the new value differs. The
 * string properties and Idotartam are computed on every read and hold no state of their own.
 * HTMLSavRow collects these items and sums only the valid ones.
 */
using System;
using TalsaTix.Classes;
namespace TalsaTix.DatabaseManager.Entities
{
    public class HTMLSavItem : EntityBase
    {
        /// <summary>
        /// Codes for ItemType. HTMLSavRow.OsszesitettIdo counts only ValidItem, so VirtualItem and
        /// InvalidItem segments add nothing to a row's total.
        /// </summary>
        public const int VirtualItem = 0;
        public const int ValidItem = 1;
        public const int InvalidItem = 2;

        private int _itemType;
        private int _width;
        private DateTime _kezdoDatumIdo;
        private DateTime _vegDatumIdo;

        public HTMLSavItem() { }
        /// <summary>
        /// Assigns through the properties, so PropertyChanged fires for any non-zero argument
        /// because both fields start at zero. Both times stay at DateTime.MinValue until they are
        /// set.
        /// </summary>
        public HTMLSavItem(int itemType, int width)
        {
            ItemType = itemType;
            Width = width;
        }

        #region Properties
        public int ItemType
        {
            get { return _itemType; }
            set
            {
                if (value != _itemType)
                {
                    _itemType = value;
                    OnPropertyChanged("ItemType");
                }
            }
        }

        public int Width
        {
            get { return _width; }
            set
            {
                if (value != _width)
                {
                    _width = value;

                    OnPropertyChanged("Width");
                }

            }
        }

        public DateTime KezdoDatumIdo
        {
            get { return _kezdoDatumIdo; }
            set
            {
                if (_kezdoDatumIdo != value)
                {
                    _kezdoDatumIdo = value;

                    OnPropertyChanged("DatumIdo");
                }
            }
        }
        public string KezdoDatumIdoString
        {
            // G formats with the current culture's short date and long time pattern, so the text
            // differs between machines.
            get { return KezdoDatumIdo.ToString("G"); }
        }

        public DateTime VegDatumIdo
        {
            get { return _vegDatumIdo; }
            set
            {
                if (_vegDatumIdo != value)
                {
                    _vegDatumIdo = value;

                    OnPropertyChanged("VegDatumIdo");
                }
            }
        }
        public string VegDatumIdoString
        {
            get { return VegDatumIdo.ToString("G"); }
        }
        public TimeSpan Idotartam
        {
            // Plain subtraction with no check, so an end before the start gives a negative span.
            // For example, start 12:00 and end 11:30 give -00:30.
            get { return VegDatumIdo - KezdoDatumIdo; }
        }
#endregion

    }
}
