/*
 * Extends the power and GPS sample with an odometer reading in metres and a GPS speed, both read
 * from the row after the base constructor has read its own columns. Setting Kilometerora also sets
 * KilometeroraKM, so the two agree only while the metre value is written through Kilometerora.
 */
using TalsaTix.Database;
using System;
using System.Data;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Power and GPS sample that adds an odometer reading kept in metres.
    /// </summary>
    public class DBKimutatasTapGPSKilometerora : DBKimutatasTapGPS
    {
        /// <summary>
        /// _kilometeroraKM holds _kilometerora divided by 1000.
        /// </summary>
        private int _kilometerora;
        private Double _kilometeroraKM;

        #region Constructor

        /// <summary>
        /// Leaves the reading and its kilometre form at zero.
        /// </summary>
        public DBKimutatasTapGPSKilometerora()
        {
        }

        public DBKimutatasTapGPSKilometerora(DataRow dr)
            :base(dr)
        {
            // Runs after base(dr); it throws if KILOMETERORA is null or is not an integer.
            SetKilometerOraFromRow(dr);
            SetGPSSebessegFromRow(dr);
        }

        #endregion Constructor

        #region Properties

        public int Kilometerora
        {
            get { return _kilometerora; }
            set
            {
                // The kilometre value is refreshed on every set, e.g. 15300 gives 15.3.
                KilometeroraKM = value / 1000.0;
                if (_kilometerora != value)
                {
                    _kilometerora = value;
                    OnPropertyChanged("Kilometerora");
                }
            }
        }

        public Double KilometeroraKM
        {
            get { return _kilometeroraKM; }
            set
            {
                 if (_kilometeroraKM != value)
                {
                    _kilometeroraKM = value;
                    OnPropertyChanged("KilometeroraKM");
                }
            }
        }


        public UInt16 GPSSebesseg { get; set; }

        public String GPSSebessegKMH
        {
            // Shows the raw whole number, e.g. 87 gives "87 km/h".
            get { return String.Format("{0} km/h", GPSSebesseg); }
        }

        #endregion Properties

        #region Methods

        public void SetKilometerOraFromRow(DataRow dr)
        {
            Kilometerora = int.Parse(dr["KILOMETERORA"].ToString());
        }

        public void SetGPSSebessegFromRow(DataRow dr)
        {
            // The default is cast to UInt16 so that it matches the property's type; the 0 passed
            // here is the fallback value.
            GPSSebesseg = DataRowValue.GetRowValue(dr, "GPS_SEBESSEG", (UInt16)0);
        }

        #endregion Methods
    }
}
