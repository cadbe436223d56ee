/*
 * Holds one odometer correction row read from a DataRow: its ID, the start and end readings
 * decoded from a hex packet in ADAT_STRING, and the time stamp parsed from DATUM_IDO. The row
 * constructor calls the three setters in turn. Each value goes through a property setter that
 * raises a change notification only when the value actually differs. DatumIdo also keeps
 * DatumIdoString in step as its display form.
 */
using TalsaTix.Classes;
using TalsaTix.Communications;
using TalsaTix.Interfaces;
using System;
using System.Data;
using System.Text;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// One odometer correction event holding the start and end readings and its time stamp.
    /// </summary>
    public class DBKimutatasKilometeroraKorrekcio : EntityBase, IDatumIdo
    {
        /// <summary>
        /// Backing fields are written only through the properties, so every change raises its
        /// notification.
        /// </summary>
        private uint _id;

        private uint _kezdoKilometerora;
        private uint _vegKilometerora;

        private DateTime _datumIdo;
        private String _datumIdoString;

        #region Constructor

        /// <summary>
        /// Leaves every field at its default, so DatumIdoString stays null until DatumIdo is first
        /// set.
        /// </summary>
        public DBKimutatasKilometeroraKorrekcio()
        {
        }

        public DBKimutatasKilometeroraKorrekcio(DataRow dr)
            : this()
        {
            // Each setter throws on a missing or unparsable column, so a bad row makes
            // construction fail.
            SetIdFromRow(dr);
            SetKilometeroraRow(dr);
            SetDatumIdoFromRow(dr);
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

        public uint KezdoKilometerora
        {
            get { return _kezdoKilometerora; }
            set
            {
                if (_kezdoKilometerora != value)
                {
                    _kezdoKilometerora = value;
                    OnPropertyChanged("KezdoKilometerora");
                }
            }
        }

        public uint VegKilometerora
        {
            get { return _vegKilometerora; }
            set
            {
                if (_vegKilometerora != value)
                {
                    _vegKilometerora = value;
                    OnPropertyChanged("VegKilometerora");
                }
            }
        }

        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                // The display string is refreshed before the equality check, so it is set even
                // when the time is unchanged.
                DatumIdoString = value.ToString("G");
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                }
            }
        }

        public String DatumIdoString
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

        #endregion Properties

        #region Methods

        public void SetIdFromRow(DataRow dr)
        {
            // A DBNull column turns into an empty string, which uint.Parse rejects, as it does a
            // negative number.
            Id = uint.Parse(dr["ID"].ToString());
        }

        public void SetKilometeroraRow(DataRow dr)
        {
            // Packets turns the stored hex text back into the raw bytes the reader sent.
            String hexString = dr["ADAT_STRING"].ToString();
            Byte[] byteArray = Packets.GetByteArrayFromHexText(hexString);

            // The packet holds two unsigned 32-bit values, start at byte 0 and end at byte 4, so
            // fewer than 8 bytes throws. The byte order is that of the machine running
            // BitConverter.
            uint kezdoKilometerora = BitConverter.ToUInt32(byteArray, 0);
            uint vegKilometerora = BitConverter.ToUInt32(byteArray, 4);

            // Set through the properties, so each changed reading raises its own notification, the
            // start before the end.
            KezdoKilometerora = kezdoKilometerora;
            VegKilometerora = vegKilometerora;
        }

        public void SetDatumIdoFromRow(DataRow dr)
        {
            // DateTime.Parse uses the current culture, so the stored text must match that
            // culture's date format.
            DatumIdo = DateTime.Parse(dr["DATUM_IDO"].ToString());
        }

        /// <summary>
        /// Covers only the Id and the display time; a DatumIdoString that was never set formats as
        /// an empty value.
        /// </summary>
        public String ToStringAll()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(String.Format("Id: {0}, ", Id));
            sb.Append(String.Format("Dátum idő: {0}; ", DatumIdoString));
            return sb.ToString();
        }

        #endregion Methods
    }
}
