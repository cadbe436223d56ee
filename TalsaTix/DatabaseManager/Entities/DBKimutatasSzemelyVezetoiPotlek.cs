/*
 * Holds one person's row in a driver-allowance report: guest, number of driven workdays and
 * distance. Every property raises a change notification only when its value changes. Neither
 * constructor sets any value, and Vendeg stays null until assigned.
 */
using TalsaTix.Classes;
using TalsaTix.Interfaces;
using System;
using System.Data;
using System.Text;

namespace TalsaTix.DatabaseManager.Entities
{
    public class DBKimutatasSzemelyVezetoiPotlek : EntityBase
    {
        private uint _id;

        /// <summary>
        /// Not created by the constructors, so code reading Vendeg must assign it first.
        /// </summary>
        private DBVendeg _vendeg;
        private int _vezetettMunkanapokSzama;
        private int _megtettUt;

        #region Constructor

        public DBKimutatasSzemelyVezetoiPotlek()
        {
        }

        public DBKimutatasSzemelyVezetoiPotlek(DataRow dr)
            : this()
        {
        }

        #endregion Constructor

        #region Properties

        public uint Id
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

        public DBVendeg Vendeg
        {
            get { return _vendeg; }
            set
            {
                if (_vendeg != value)
                {
                    _vendeg = value;
                    OnPropertyChanged("Vendeg");
                }
            }
        }

        public int VezetettMunkanapokSzama
        {
            get { return _vezetettMunkanapokSzama; }
            set
            {
                if (_vezetettMunkanapokSzama != value)
                {
                    _vezetettMunkanapokSzama = value;
                    OnPropertyChanged("VezetettMunkanapokSzama");
                }
            }
        }

        public int MegtettUt
        {
            get { return _megtettUt; }
            set
            {
                if (_megtettUt != value)
                {
                    _megtettUt = value;
                    OnPropertyChanged("MegtettUt");
                }
            }
        }

        #endregion Properties

        #region Methods

        public String ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            // Only the Id goes into the text, for example "Id: 4, ".
            sb.Append(String.Format("Id: {0}, ", Id));
            return sb.ToString();
        }

        #endregion Methods
    }
}
