/*
*	Binary-Stream-Serial-Device (BSSD)
*	Generating date: 2015.01.29. 10:26:55
*/

using TalsaTix.Classes;
using Newtonsoft.Json;
using System.ComponentModel;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Editable view of a door alert. It adds Treshold, a byte in centimetres according to its
    /// description, to the user and output bitfields and the name, and Update fills all four from a
    /// TEE_Data_AlertDoor_CS150.
    /// </summary>
    public class TEE_Data_AlertDoor_CS150_Visual :  EntityBase, ITEE_Data_Alerts
    {
        /// <summary>
        /// (bitmező)
        /// </summary>
        [DisplayName("Felhasználó"), Description("(bitmező)")]
        public byte User
        {
            get
			{
                return _user;
            }
            set
            {
                // Skips the notification when the byte is unchanged, so repeated Update calls with
                // the same data raise nothing for this field.
                if (_user != value)
                {
                    _user = value;
                    OnPropertyChanged("User");

                }
            }
        }
        private byte _user;

        /// <summary>
        /// Kimenetek be legyenek e kapcsolva riasztás esetén (bitmező)
        /// </summary>
        [DisplayName("Kimenet bekapcsolva"), Description("Kimenetek be legyenek e kapcsolva riasztás esetén (bitmező)")]
        public byte OutOn
        {
            get
			{
                return _outOn;
            }
            set
            {
                if (_outOn != value)
                {
                    _outOn = value;
                    OnPropertyChanged("OutOn");

                }
            }
        }
        private byte _outOn;

        /// <summary>
        /// Ezen az értéken túl lesz riasztva az ajtónyitás [cm]
        /// </summary>
        [DisplayName("Küszöb"), Description("Ezen az értéken túl lesz riasztva az ajtónyitás [cm]")]
        public byte Treshold
        {
            get
			{
                return _treshold;
            }
            set
            {
                // Same guard as the other setters. Being a byte, the threshold is limited to 0
                // through 255, and the setter does no range checking beyond that.
                if (_treshold != value)
                {
                    _treshold = value;
                    OnPropertyChanged("Treshold");

                }
            }
        }
        private byte _treshold;

        /// <summary>
        /// (0-12 karakter)
        /// </summary>
        [DisplayName("Riasztás neve"), Description("(0-12 karakter)")]
        public string AlertName
        {
            get
			{
                return _alertName;
            }
            set
            {
                if (_alertName != value)
                {
                    _alertName = value;
                    OnPropertyChanged("AlertName");

                }
            }
        }
        private string _alertName;

        /// <summary>
        /// Copies User, OutOn and Treshold byte for byte with no scaling, unlike the temperature
        /// view, which divides by ten. Only AlertName is converted, through ToNormalString. The
        /// assignments run in declaration order, so any change notifications arrive in that order.
        /// </summary>
        public void Update(TEE_Data_AlertDoor_CS150 door)
        {
            this.User = door.User;
            this.OutOn = door.OutOn;
            this.Treshold = door.Treshold;
            this.AlertName = door.AlertName.ToNormalString();
        }

        /// <summary>
        /// Returns empty text rather than a label.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }

}
