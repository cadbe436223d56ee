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
    /// Editable view of a power alert. Its members match the input alert view: user and output
    /// bitfields, a sensing time in seconds and the alert name, which Update loads from a
    /// TEE_Data_AlertPower_CS150.
    /// </summary>
    public class TEE_Data_AlertPower_CS150_Visual : EntityBase, ITEE_Data_Alerts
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
                // Notification is raised only when the stored byte actually changes.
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
        /// Érzékelési idő (az adott állapot ennyi ideig kell fennálljon a riasztás küldéshez)
        /// 	[s]
        /// </summary>
        [DisplayName("Idő"), Description("Érzékelési idő (az adott állapot ennyi ideig kell fennálljon a riasztás küldéshez) [s]")]
        public ushort SenseTime
        {
            get
			{
                return _senseTime;
            }
            set
            {
                // Same change guard. The ushort caps the time at 65535 seconds, and no further
                // range is enforced here.
                if (_senseTime != value)
                {
                    _senseTime = value;
                    OnPropertyChanged("SenseTime");

                }
            }
        }
        private ushort _senseTime;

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
        /// Copies SenseTime and both bitfields with no scaling and converts AlertName through
        /// ToNormalString. Every assignment goes through a setter, so refreshing from an unchanged
        /// power record raises no notifications.
        /// </summary>
        public void Update(TEE_Data_AlertPower_CS150 power)
        {
            this.User = power.User;
            this.OutOn = power.OutOn;
            this.SenseTime = power.SenseTime;
            this.AlertName = power.AlertName.ToNormalString();
        }

        /// <summary>
        /// Returns empty text, whereas the input alert view, which has the same fields, returns a
        /// label.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }

}
