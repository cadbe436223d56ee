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
    /// Editable view of a charge alert. It holds the user and output bitfields and the alert name,
    /// which Update fills from a TEE_Data_AlertCharge_CS150. Each setter calls OnPropertyChanged
    /// with its own property name, and only when the new value differs from the stored one.
    /// </summary>
    public class TEE_Data_AlertCharge_CS150_Visual : EntityBase, ITEE_Data_Alerts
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
                // Because of this inequality guard, assigning an equal value calls no
                // OnPropertyChanged. The alert name is compared by string content, not by
                // reference, so an identical name text also counts as no change.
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
        /// Copies the two bitfield bytes as they are and converts AlertName through ToNormalString.
        /// Each assignment goes through its setter, so only the fields that actually change are
        /// announced.
        /// </summary>
        public void Update(TEE_Data_AlertCharge_CS150 charge)
        {
            this.User = charge.User;
            this.OutOn = charge.OutOn;
            this.AlertName = charge.AlertName.ToNormalString();
        }

        /// <summary>
        /// Returns empty text, unlike the input, temperature and humidity views, which return a
        /// fixed label.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }

}
