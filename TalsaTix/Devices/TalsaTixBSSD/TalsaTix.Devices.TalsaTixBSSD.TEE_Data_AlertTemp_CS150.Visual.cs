/*
*	Binary-Stream-Serial-Device (BSSD)
*	Generating date: 2015.01.29. 10:26:55
*/

using System;
using TalsaTix.Classes;
using Newtonsoft.Json;
using System.ComponentModel;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Editable view of a temperature alert whose threshold and hysteresis are shown as decimals,
    /// scaled down by ten from the device record. It also implements ITEE_Data_Alerts_Temp_Hum, as
    /// does the humidity view below, which copies its values without scaling. Every setter calls
    /// OnPropertyChanged only when the value changes.
    /// </summary>
    public class TEE_Data_AlertTemp_CS150_Visual : EntityBase, ITEE_Data_Alerts_Temp_Hum, ITEE_Data_Alerts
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
                if (_outOn != value)
                {
                    _outOn = value;
                    OnPropertyChanged("OutOn");

                }
            }
        }
        private byte _outOn;
        
        /// <summary>
        /// Detektálás típusa: 0: küszöbszintre, 1: deltára (relatív eltérésre)
        /// </summary>
        [DisplayName("Riasztás típusa"), Description("Detektálás típusa: 0: küszöbszintre, 1: deltára (relatív eltérésre)")]
        public byte Type
        {
            get
			{
                return _type;
            }
            set
            {
                // Type selects how the two following values are read. The setter stores any byte,
                // not only 0 or 1.
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");

                }
            }
        }
        private byte _type;

        /// <summary>
        /// Típustól függően hőmérséklet küszöbszint vagy adott időn belüli
        /// 	változás [%]
        /// </summary>
        [DisplayName("Hőmérséklet küszöbszint"), Description("Típustól függően hőmérséklet küszöbszint vagy adott időn belüli változás [%]")]
        public decimal Threshold_DeltaT
        {
            get
			{
                return _threshold_DeltaT;
            }
            set
            {
                // Decimal equality ignores trailing zeros, so replacing 23.5 with 23.50 counts as
                // no change and calls no OnPropertyChanged.
                if (_threshold_DeltaT != value)
                {
                    _threshold_DeltaT = value;
                    OnPropertyChanged("Threshold_DeltaT");

                }
            }
        }
        private decimal _threshold_DeltaT;

        /// <summary>
        /// Típustól függően idő hiszterézis 
        /// 	vagy adott időn belüli változás [%]
        /// </summary>
        [DisplayName("Hőmérséklet hiszterézis"), Description("Típustól függően idő hiszterézis  vagy adott időn belüli változás [%]")]
        public decimal Hysteresis_DeltaT
        {
            get
			{
                return _hysteresis_DeltaT;
            }
            set
            {
                // Held as a decimal so that the tenths produced by Update are exact; for example,
                // a raw 15 becomes 1.5.
                if (_hysteresis_DeltaT != value)
                {
                    _hysteresis_DeltaT = value;
                    OnPropertyChanged("Hysteresis_DeltaT");

                }
            }
        }
        private decimal _hysteresis_DeltaT;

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
        /// Copies the bitfields and Type as they are, divides both raw temperature values by ten
        /// and converts the name through ToNormalString.
        /// </summary>
        public void Update(TEE_Data_AlertTemp_CS150 temp)
        {
            this.User = temp.User;
            this.OutOn = temp.OutOn;
            this.Type = temp.Type;
            // Convert.ToDecimal turns the raw value into a decimal before dividing, so the
            // division keeps the fraction. For example, a raw 235 gives 23.5, where integer
            // division would give 23.
            this.Threshold_DeltaT = Convert.ToDecimal(temp.Threshold_DeltaT) / 10;
            // Uses the same tenths scaling as the threshold; for example, a raw 5 gives 0.5.
            this.Hysteresis_DeltaT = Convert.ToDecimal(temp.Hysteresis_DeltaT) / 10 ;
            this.AlertName = temp.AlertName.ToNormalString();
        }

        public override string ToString()
        {
            // Returns a fixed label, the same for every temperature alert instance.
            return "Hőmérséklet riasztás";
        }
    }

    /// <summary>
    /// Editable view of a humidity alert. Unlike the temperature view, its threshold is a byte and
    /// its hysteresis a ushort, and both are copied from the device record without scaling.
    /// </summary>
    public class TEE_Data_AlertHumidity_CS150_Visual : EntityBase, ITEE_Data_Alerts_Temp_Hum, ITEE_Data_Alerts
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
                if (_outOn != value)
                {
                    _outOn = value;
                    OnPropertyChanged("OutOn");

                }
            }
        }
        private byte _outOn;

        /// <summary>
        /// Detektálás típusa: 0: küszöbszintre, 1: deltára (relatív eltérésre)
        /// </summary>
        [DisplayName("Riasztás típusa"), Description("Detektálás típusa: 0: küszöbszintre, 1: deltára (relatív eltérésre)")]
        public byte Type
        {
            get
			{
                return _type;
            }
            set
            {
                // Same setter guard as the temperature view. Type is copied from the record as it
                // is.
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");

                }
            }
        }
        private byte _type;

        /// <summary>
        /// Típustól függően páratartalom küszöbszint vagy adott időn belüli
        /// 	változás [%] két mérés intervallum között.
        /// </summary>
        [DisplayName("Páratartalom küszöbszint"), Description("Típustól függően páratartalom küszöbszint vagy adott időn belüli változás [%]")]
        public byte Threshold_DeltaH
        {
            get
			{
                return _threshold_DeltaH;
            }
            set
            {
                // As a byte, the threshold spans 0 to 255 in whole steps only, so no tenths can be
                // stored here.
                if (_threshold_DeltaH != value)
                {
                    _threshold_DeltaH = value;
                    OnPropertyChanged("Threshold_DeltaH");

                }
            }
        }
        private byte _threshold_DeltaH;

        /// <summary>
        /// Típustól függően idő hiszterézis
        /// 	vagy adott időn belüli változás [%]
        /// </summary>
        [DisplayName("Páratartalom hiszterézis"), Description("Típustól függően idő hiszterézis vagy adott időn belüli változás [%]")]
        public ushort Hysteresis_DeltaT
        {
            get
			{
                return _hysteresis_DeltaT;
            }
            set
            {
                // A ushort, unlike the byte threshold above, so it spans 0 to 65535. The guard
                // skips the notification when the value is unchanged.
                if (_hysteresis_DeltaT != value)
                {
                    _hysteresis_DeltaT = value;
                    OnPropertyChanged("Hysteresis_DeltaT");

                }
            }
        }
        private ushort _hysteresis_DeltaT;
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
        /// Copies every numeric field unchanged, so a raw threshold of 60 shows as 60, not as 6.0
        /// the way the temperature view would show it. Only AlertName passes through
        /// ToNormalString.
        /// </summary>
        public void Update(TEE_Data_AlertHumidity_CS150 temp)
        {
            this.User = temp.User;
            this.OutOn = temp.OutOn;
            this.Type = temp.Type;
            this.Threshold_DeltaH = temp.Threshold_DeltaH;
            this.Hysteresis_DeltaT = temp.Hysteresis_DeltaT;
            this.AlertName = temp.AlertName.ToNormalString();
        }

        public override string ToString()
        {
            // Returns a fixed label shared by every humidity alert instance.
            return "Páratartalom riasztás";
        }
    }

}
