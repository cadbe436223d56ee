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
    /// Editable view of an input alert. It holds the user and output bitfields, a sensing time in
    /// seconds stored as a ushort, and the alert name, all loaded from a TEE_Data_AlertInput_CS150
    /// through Update.
    /// </summary>
    public class TEE_Data_AlertInput_CS150_Visual : EntityBase, ITEE_Data_Alerts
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
                // OutOn is a bitfield byte, and the setter stores it whole without checking which
                // bits are set.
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
                // A ushort holds 0 to 65535 seconds. The guard calls OnPropertyChanged only on a
                // real change; for example, setting 30 twice notifies once.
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
        /// Copies SenseTime unscaled, so a raw 30 shows as 30 seconds. The bitfields are copied as
        /// they are, and AlertName goes through ToNormalString. Each assignment uses the property
        /// setter, so unchanged values raise no notification.
        /// </summary>
        public void Update(TEE_Data_AlertInput_CS150 input)
        {
            this.User = input.User;
            this.OutOn = input.OutOn;
            this.SenseTime = input.SenseTime;
            this.AlertName = input.AlertName.ToNormalString();
        }

        /// <summary>
        /// Returns a fixed Hungarian label instead of per-instance data, so every input alert gives
        /// the same text.
        /// </summary>
        public override string ToString()
        {
            return "Bemenet riasztás";
        }
    }
}
