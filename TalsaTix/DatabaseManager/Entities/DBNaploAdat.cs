/*
 * Holds one double and one string value, each raising OnPropertyChanged from EntityBase when it
 * changes. The DataRow constructor reads no columns; it only runs the default constructor, so both
 * values start as 0 and an empty string.
 */
using System;
using System.Data;
using TalsaTix.Classes;
using TalsaTix.Database;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// NaploAdat entitás
    /// </summary>
    public class DBNaploAdat : EntityBase
    {
        #region Properties

        private double _ertek;
        public double Ertek
        {
            get { return _ertek; }
            set
            {
                // On a double, != treats NaN as unequal to itself, so assigning NaN always counts
                // as a change and raises the event again.
                if (_ertek != value)
                {
                    _ertek = value;
                    OnPropertyChanged("Ertek");
                }
            }
        }

        private String _ertekString;
        public String ErtekString
        {
            get { return _ertekString; }
            set
            {
                if (_ertekString != value)
                {
                    _ertekString = value;
                    OnPropertyChanged("ErtekString");
                }
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor alapértelmezett
        /// </summary>
        public DBNaploAdat()
        {
            ErtekString = "";
        }

        /// <summary>
        /// Construktor NaploAdat táblához tartozó DataRow-bol
        /// </summary>
        /// <param name="dr"></param>
        public DBNaploAdat(DataRow dr)
            : this()
        {
        }

        #endregion
    }
}
