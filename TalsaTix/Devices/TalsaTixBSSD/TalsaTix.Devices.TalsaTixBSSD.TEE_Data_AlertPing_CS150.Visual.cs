/*
*	Binary-Stream-Serial-Device (BSSD)
*	Generating date: 2015.01.29. 10:26:55
*/

using TalsaTix.Classes;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.Generic;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Editable view of a ping alert. Besides the user and output bitfields and the name, it holds
    /// a list of IP entry views. The default constructor pre-fills the list with 50 empty entries,
    /// and Update overwrites entries by position from the device record.
    /// </summary>
    public class TEE_Data_AlertPing_CS150_Visual : EntityBase, ITEE_Data_Alerts
	{
		/// <summary>
		/// Both constructors replace this initializer list. The default constructor assigns a fresh
		/// list through Ip, and the JSON constructor assigns the deserialized list directly.
		/// </summary>
		private List<TEE_Data_AlertPing_IP_CS150_Visual> _ip = new List<TEE_Data_AlertPing_IP_CS150_Visual>();

        public TEE_Data_AlertPing_CS150_Visual()
        {
            // The new list differs by reference from the initializer list, so going through the Ip
            // setter calls OnPropertyChanged for Ip during construction.
            this.Ip = new List<TEE_Data_AlertPing_IP_CS150_Visual>();
            for (int i = 0; i < 50; i++)
            {
                // Fifty empty-string slots give Update indexes 0 to 49 to write into. If the
                // device record holds more addresses than the list has entries, the list indexer
                // in Update throws an out-of-range exception.
                this.Ip.Add(new TEE_Data_AlertPing_IP_CS150_Visual { Ip = "" });
            }
        }


		/// <summary>
		/// Lets Json.NET build the object from the serialized ip list. The list is stored exactly
		/// as given, without the 50-entry pre-fill, so its length is whatever was saved.
		/// </summary>
		[JsonConstructor]
		public TEE_Data_AlertPing_CS150_Visual(List<TEE_Data_AlertPing_IP_CS150_Visual> ip)
		{
			_ip = ip;
		}
        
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
        /// Formátum aaa.bbb.ccc.ddd
        /// </summary>
        [DisplayName("IP"), Description("Formátum aaa.bbb.ccc.ddd")]
        public List<TEE_Data_AlertPing_IP_CS150_Visual> Ip
        {
            get
			{
                return _ip;
            }
            set
            {
                // Compares list references, not contents, so only assigning a different list
                // instance notifies.
                if (_ip != value)
                {
                    _ip = value;
                    OnPropertyChanged("Ip");

                }
            }
        }

        public void Update(TEE_Data_AlertPing_CS150 ping)
        {
            this.User = ping.User;
            this.OutOn = ping.OutOn;
            this.AlertName = ping.AlertName.ToNormalString();
            // Walks the device's Ip array by index and replaces each slot with a new entry view
            // holding the text from ToIPAddressString. Slots past ping.Ip.Length keep their old
            // values. Because elements are replaced rather than the list itself, no Ip change
            // notification is raised.
            for (int i = 0; i < ping.Ip.Length; i++)
            {
                this.Ip[i] = new TEE_Data_AlertPing_IP_CS150_Visual { Ip = ping.Ip[i].ToIPAddressString() };
            }
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }

    public class TEE_Data_AlertPing_IP_CS150_Visual : EntityBase
    {
        /// <summary>
        /// Formátum aaa.bbb.ccc.ddd
        /// </summary>
        [DisplayName("IP"), Description("Formátum aaa.bbb.ccc.ddd")]
        public string Ip
        {
            get
			{
                return _ip;
            }
            set
            {
                if (_ip != value)
                {
                    _ip = value;
                    OnPropertyChanged("Ip");

                }
            }
        }
        private string _ip;

        public override string ToString()
        {
            // Returns the address text itself, so a list of entries displays their addresses.
            return Ip;
        }
    }
}
