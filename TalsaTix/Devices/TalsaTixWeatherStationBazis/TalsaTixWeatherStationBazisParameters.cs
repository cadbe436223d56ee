/*
 * Builds a set of 37 device settings (LoRa radio, logging, sensors, scheduling, GSM link and
 * display), each keyed in DictParameters by the name of its
 * TalsaTixWeatherStationBazisParameterName member, and converts the set to and from a binary
 * packet. The static constructor fills shared option lists that several LoRa parameters take as
 * their choices. ToBytes writes the version and then all 37 parameters by enum value 1 to 37.
 * FromBytes requires the version plus the first 35 parameters, reads those, and passes the last
 * two to a Packets helper. Both copy paths deep-copy the parameters and re-point
 * ListAzonosErtekuParameterek at the new instances, so a copy shares no parameter objects with its
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TalsaTix;
using TalsaTix.Devices;
using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationBazis;

namespace TalsaTix.Devices.TalsaTixWeatherStationBazis
{
    public class TalsaTixWeatherStationBazisParameters : AParameters
    {
        /// <summary>
        /// Choice lists are static, so every instance's LoRa parameters receive the same list
        /// objects rather than per-instance copies.
        /// </summary>
        private static List<string> _listLoraChannel;
        private static List<string> _listLoraBandwidth;
        private static List<string> _listLoraSpreadfactor;
        private static List<string> _listLoraCodingrate;
        
        /// <summary>
        /// Serves two roles: the number of parameters a packet must contain (version plus
        /// parameters 1 to 35), and the index given to DISPLAY_AUTOPWRMGM, which is the 35th
        /// parameter.
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 35;

        /// <summary>
        /// Runs once before first use of the type, so the lists exist before any instance
        /// constructor passes them to a parameter.
        /// </summary>
        static TalsaTixWeatherStationBazisParameters()
        {
            _listLoraChannel = new List<string>();

            _listLoraBandwidth = new List<string>();
            
            _listLoraSpreadfactor = new List<string>();

            _listLoraCodingrate = new List<string>();
            
            // Yields 48 entries, where entry k reads "(868+k)MHz"; for example k = 0 gives
            // "868MHz" and k = 47 gives "915MHz", since 916 is excluded.
            for (int i = 868; i < 916; i++)
            {
                _listLoraChannel.Add(String.Format("{0}MHz",i));
            }
            
            // Ten bandwidth choices in ascending order; a parameter's stored number is tied to
            // this order, so inserting or reordering entries shifts the meaning of stored values.
            _listLoraBandwidth.Add(String.Format("7.8KHz"));
            _listLoraBandwidth.Add(String.Format("10.4KHz"));
            _listLoraBandwidth.Add(String.Format("15.6KHz"));
            _listLoraBandwidth.Add(String.Format("20.8KHz"));
            _listLoraBandwidth.Add(String.Format("31.25KHz"));
            _listLoraBandwidth.Add(String.Format("41.7KHz"));
            _listLoraBandwidth.Add(String.Format("62.5KHz"));
            _listLoraBandwidth.Add(String.Format("125KHz"));
            _listLoraBandwidth.Add(String.Format("250KHz"));
            _listLoraBandwidth.Add(String.Format("500KHz"));  

            // Seven choices, doubling from 64 to 4096 chips per symbol; as with the other lists,
            // position in the list matters.
            _listLoraSpreadfactor.Add(String.Format("64  chips/symbol"));
            _listLoraSpreadfactor.Add(String.Format("128 chips/symbol"));
            _listLoraSpreadfactor.Add(String.Format("256 chips/symbol"));
            _listLoraSpreadfactor.Add(String.Format("512 chips/symbol"));
            _listLoraSpreadfactor.Add(String.Format("1024 chips/symbol"));
            _listLoraSpreadfactor.Add(String.Format("2048 chips/symbol"));
            _listLoraSpreadfactor.Add(String.Format("4096 chips/symbol"));

            // Four coding rates, from 4/5 up to 4/8.
            _listLoraCodingrate.Add(String.Format("4/5"));
            _listLoraCodingrate.Add(String.Format("4/6"));
            _listLoraCodingrate.Add(String.Format("4/7"));
            _listLoraCodingrate.Add(String.Format("4/8"));
        }

        /// <summary>
        /// Creates every parameter with its default value as a string, a display label, an optional
        /// hint and, for numbers, an inclusive-looking min and max pair; each is tagged with a
        /// ParameterGroup and added under its DBName. DictParameters.Add throws on a duplicate
        /// name, so each enum member may be used only once here.
        /// </summary>
        public TalsaTixWeatherStationBazisParameters()
        {
            // Starts with an empty ListAzonosErtekuParameterek; this constructor adds nothing to
            // it, so only later code can populate it.
            ListAzonosErtekuParameterek = new List<AParameter>();
            DictParameters = new Dictionary<string, AParameter>();
            //Parameterek inicializálása
		
			AParameter Parameter;

			#region Csomag2 radio parameterek
              
  			// The second argument is the parameter's index in the packet, running 1 to 37 through
  			// this constructor. Offset differs by parameter (1 here, 0 for bandwidth, 6 for spread
  			// factor, 1 for coding rate) and is set through an object initializer after
  			// construction.
  			Parameter =	new ParameterByteNumberWithOffset(TalsaTixWeatherStationBazisParameterName.LORA_CHANNEL.ToString(), 1, "32", "Rádió csatorna", "", true, _listLoraChannel) { Offset=1};
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

			// Transmit power is a single byte limited to 0 to 20, with default 20 at the top of
			// that range.
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LORA_POWER.ToString(), 2, "20",ParameterType.Byte,"Rádió kimenő adóteljesítmény [dBm]:", "", VisualType.NumBox, true, 0, 20);
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);	

			// Default "8" as a position in the ten-entry bandwidth list falls on "250KHz"
			// (positions counted from 0); how Offset 0 affects this is defined by
			// ParameterByteNumberWithOffset.
			Parameter =	new ParameterByteNumberWithOffset(TalsaTixWeatherStationBazisParameterName.LORA_BANDWIDTH.ToString(), 3, "8","Rádió sávszélesség","", true, _listLoraBandwidth) {Offset=0};
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            Parameter = new ParameterByteNumberWithOffset(TalsaTixWeatherStationBazisParameterName.LORA_SPREADFACTOR.ToString(), 4, "1","Rádió spreadfactor","", true, _listLoraSpreadfactor) { Offset = 6 };
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            // An ordinary byte number shown as a combo box; the two-entry list gives 0 the label
            // "Off" and 1 the label "On".
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LORA_LNABOOST.ToString(), 5, "1", ParameterType.Byte,"Rádió LnaBoost","", VisualType.ComboBox, true, new List<string> { "Off", "On" });
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            Parameter = new ParameterByteNumberWithOffset(TalsaTixWeatherStationBazisParameterName.LORA_CODINGRATE.ToString(), 6, "0","Rádió codingrate","", true, _listLoraCodingrate) {Offset=1};
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            // UInt16 wait time whose range 0 to 65535 spans the whole type, so only the type
            // itself bounds the input.
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LORA_TIMEOUT.ToString(), 7, "3000", ParameterType.UInt16, "Rádió buffer várakozási idő [ms]:", "Max ennyi ms várakozás a buffer-ra ha tele van.", VisualType.NumBox, true,0, 65535);
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

			#endregion

			#region Csomag 3
			
			// Log event count is bounded 1 to 250; zero is excluded, unlike most of the timing
			// parameters that follow.
			Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LOG_MAX_COUNT.ToString(), 8, "20", ParameterType.Byte, "Log file eseményeinek maximális száma [db]", "Log fájl események maximális száma 1 fájlon belül", VisualType.NumBox, true, 1, 250);
            Parameter.ParameterGroup = ParameterGroup.Log;
            DictParameters.Add(Parameter.DBName, Parameter);

			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LOG_CLOSE_PERIOD_TIME.ToString(),9, "600", ParameterType.UInt16, "Log file lezárásának időlimitje [másodperc]","Ennyi másodpercen belül lezárásra kerül az aktuális file", VisualType.NumBox, true, 10, 65535);
            Parameter.ParameterGroup = ParameterGroup.Log;
            DictParameters.Add(Parameter.DBName, Parameter);

			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LOG_STATUSZ_PERIOD_TIME.ToString(),10, "600", ParameterType.UInt16, "Státusz mentésének periódusideje [másodperc]","Ennyi másodpercenként ment állapot adatot az eszköz", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Log;
            DictParameters.Add(Parameter.DBName, Parameter);

			// Per the hint, 0 disables the tilt detection; otherwise the threshold is in the unit
			// shown in the label, so the default 20 is 20 of those units.
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.GSZENZOR_ELDOLES_KUSZOB.ToString(),11, "20", ParameterType.Byte, "G szenzor eldőlés küszöbérték [0,063 g]","0 = Kikapcsolva", VisualType.NumBox, true, 0, 255);
            Parameter.ParameterGroup = ParameterGroup.Meroszenzorok;
            DictParameters.Add(Parameter.DBName, Parameter);

			// No min or max is passed, so any limits come from the ParameterNumber overload and
			// the UInt16 type; the default 65535 sets all 16 bits.
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.SZENZOR_AKTIV.ToString(),12, "65535", ParameterType.UInt16, "Szenzor aktív","", VisualType.NumBox, true);
            Parameter.ParameterGroup = ParameterGroup.Meroszenzorok;
            DictParameters.Add(Parameter.DBName, Parameter);
			#endregion

			#region Csomag 4
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.LEVELNEDVESSEG_KALIBRALAS.ToString(),13, "255", ParameterType.UInt16, "Levélnedvesség szenzornál melyik AD értéktől nedvesség","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Meroszenzorok;
            DictParameters.Add(Parameter.DBName, Parameter);

			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.ESOSZENZOR_KALIBRALAS.ToString(),14, "25", ParameterType.Byte, "Esőszenzornál 107 ml folyadék hány impulzus","", VisualType.NumBox, true, 0, 255);
            Parameter.ParameterGroup = ParameterGroup.Meroszenzorok;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_RADIO_STATE_TIME.ToString(),15, "20", ParameterType.UInt16, "Rádió kommunikáció állapot ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_RADIO_PERIOD_TIME.ToString(),16, "60", ParameterType.UInt16, "Rádió kommunikáció periódus ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_MERES_STATE_TIME.ToString(),17, "1", ParameterType.UInt16, "Mérés állapot ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_MERES_PERIOD_TIME.ToString(),18, "60", ParameterType.UInt16, "Mérés periódus ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_GPS_STATE_TIME.ToString(),19, "90", ParameterType.UInt16, "GPS állapot ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_GPS_RESET_PERIOD_TIME.ToString(),20, "90", ParameterType.UInt16, "GPS resetelési idő ha nem jön adat [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_GSM_STATE_TIME.ToString(),21, "90", ParameterType.UInt16, "GSM állapot ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_GSM_PERIOD_TIME.ToString(),22, "600", ParameterType.UInt16, "GSM periódus ideje [másodperc]","", VisualType.NumBox, true, 0, 65535);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);
			#endregion

			#region Csomag 5
			
			// String parameters take a final length one greater than the maximum character count
			// in their hint (17 for 16 here, 33 for 32 on the APN, 20 for 19 on the phone number).
			Parameter =	new ParameterString(TalsaTixWeatherStationBazisParameterName.GSM_IP_CIM.ToString(), 23, "203.0.113.10","Szerver IP Cím","Erre az IP címre csatlakozik az eszköz (Max 16 karakter)", VisualType.TextBox, true, 17);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);

			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.GSM_PORT.ToString(), 24, "18699", ParameterType.UInt16, "Szerver Port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);

			// Unlike its neighbours this passes false in the boolean slot; the list maps 0 to
			// "TCP" and 1 to "UDP".
			Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.GSM_TCP_UDP.ToString(), 25, "0", ParameterType.Byte, "GSM TCP vagy UDP", "Gprs kapcsolat Tcp vagy Udp", VisualType.ComboBox, false, new List<string>() {"TCP","UDP"}); 
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterString(TalsaTixWeatherStationBazisParameterName.GSM_APN.ToString(), 26, "kite.internet.gr.hu","GSM APN","Gprs Apn neve (Max 32 karakter)", VisualType.TextBox, true, 33);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);

            Parameter =	new ParameterString(TalsaTixWeatherStationBazisParameterName.GSM_PPP_FELHASZNALO.ToString(), 27, "","GSM PPP Felhasználó","Gprs PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);

            Parameter =	new ParameterString(TalsaTixWeatherStationBazisParameterName.GSM_PPP_JELSZO.ToString(), 28, "","GSM PPP Jelszó"," Gprs PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			// The per-task error limit has range 10 to 255, and the global limit below has 20 to
			// 255; the defaults 20 and 40 keep the global one twice the per-task one.
			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.GSM_MAX_HIBA_SZAM.ToString(), 29, "20", ParameterType.Byte,"GSM Max hiba szám [darab]","Gsm AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);

			Parameter =	new ParameterNumber(TalsaTixWeatherStationBazisParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 30, "40", ParameterType.Byte,"GSM Total hiba szám [darab]","Gsm AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);
			
			Parameter =	new ParameterString(TalsaTixWeatherStationBazisParameterName.MNG_TEL.ToString(), 31 , "+36000000000","Admin Telefonszám","Telefonszám SMS-hez, csörgetéshez (Max 19 karakter)", VisualType.TextBox, true, 20);
            Parameter.ParameterGroup = ParameterGroup.Kommunikacio;
            DictParameters.Add(Parameter.DBName, Parameter);

            // Hours range 0 to 100, where the hint states that 0 disables the GSM module restart.
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.GSM_NO_GPRS_DATA_RESTART.ToString(), 32, "1", ParameterType.Byte, "GSM modul újraindítási időköz [óra]:", "Ha ennyi ideig nem kap a Gprs csatornán üzenetet, akkor újraindítja a gsm modult (0 = letiltva)", VisualType.NumBox, true, 0, 100);
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

			#endregion

            #region Csomag 6
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.DISPLAY_POLLING_TIME.ToString(), 33, "200", ParameterType.Byte, "Display polling idő [ms]", "", VisualType.NumBox, true, 0, 255);
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            // The only UInt32 parameter; its range runs up to UInt32.MaxValue, so the display time
            // in milliseconds is limited only by the type.
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.DISPLAY_ENABLE_TIME.ToString(), 34, "10000", ParameterType.UInt32, "Display enable idő [ms]", " Gombnyomás után", VisualType.NumBox, true, 0, UInt32.MaxValue);
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            // Takes MIN_PARAMETER_COUNT as its index, which places it at 35, the last parameter
            // that FromBytes requires a packet to contain.
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.DISPLAY_AUTOPWRMGM.ToString(), MIN_PARAMETER_COUNT, "1", ParameterType.Byte, "Display auto power menedzsment", "", VisualType.ComboBox, true, new List<string> { "Nem", "Igen" }); 
            Parameter.ParameterGroup = ParameterGroup.EMC;
            DictParameters.Add(Parameter.DBName, Parameter);

            // Shown as a check box; default 0 leaves online mode off. This and the next parameter
            // are the two beyond the required 35.
            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.MNG_ONLINE_MOD_ON.ToString(), 36, "0", ParameterType.Byte, "Online mód", "Az eszköz online módba állítása. Online módban nem alszik el az eszköz.", VisualType.CheckBox, true);
            Parameter.ParameterGroup = ParameterGroup.Menedzsment;
            DictParameters.Add(Parameter.DBName, Parameter);

            Parameter = new ParameterNumber(TalsaTixWeatherStationBazisParameterName.SZENZOR_AKTIV_2.ToString(), 37, "65535", ParameterType.UInt16, "Szenzor aktív 2", "", VisualType.NumBox, true);
            Parameter.ParameterGroup = ParameterGroup.Meroszenzorok;
            DictParameters.Add(Parameter.DBName, Parameter);
            #endregion 
		}
        /// <summary>
        /// Copy constructor. Every parameter is copied through AParameter.Copy into a new
        /// dictionary, then the list is rebuilt from those copies by DBName. A name in the source
        /// list that is missing from the source dictionary throws KeyNotFoundException.
        /// </summary>
        public TalsaTixWeatherStationBazisParameters(TalsaTixWeatherStationBazisParameters p)
        {
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter a in p.DictParameters.Values)
            {
                DictParameters.Add(a.DBName, a.Copy() );
            }

            ListAzonosErtekuParameterek = new List<AParameter>();
            // Looks the entry up in the new dictionary instead of adding ap itself, so the list
            // holds the same objects as this instance's dictionary and not the source's.
            foreach (AParameter ap in p.ListAzonosErtekuParameterek)
            {
                ListAzonosErtekuParameterek.Add( DictParameters[ap.DBName] );
            }
        }
        /// <summary>
        /// Looks up by the enum member's name, which matches DBName because the constructor builds
        /// each DBName from the same ToString. Getting a missing name throws KeyNotFoundException;
        /// setting replaces or adds the entry without changing its DBName.
        /// </summary>
        public AParameter this[TalsaTixWeatherStationBazisParameterName dpn]
        {
            get
            {
                return DictParameters[dpn.ToString()];
            }
            set
            {
                DictParameters[dpn.ToString()] = value;
            }
        }
        /// <summary>
        /// Builds the copy through the default constructor, which creates fresh defaults and an
        /// empty list; both are then replaced with copies of this instance's data.
        /// </summary>
        public override IParameters Copy()
        {
            TalsaTixWeatherStationBazisParameters ret = new TalsaTixWeatherStationBazisParameters();
            ret.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter ap in DictParameters.Values)
            {
                ret.DictParameters.Add(ap.DBName, ap.Copy());
            }

            ret.ListAzonosErtekuParameterek = new List<AParameter>();
            // Re-links the list to the copy's own dictionary entries, so editing a parameter in
            // the copy leaves the original untouched.
            foreach (AParameter ap in this.ListAzonosErtekuParameterek)
            {
                ret.ListAzonosErtekuParameterek.Add(ret.DictParameters[ap.DBName]);
            }

            return ret;
        }
        /// <summary>
        /// Full packet size is 2 bytes for the version plus the sum of every parameter's GetSize,
        /// which covers all 37 parameters.
        /// </summary>
        public override int GetSize()
        {
            int ret = 2;//Version
            foreach (AParameter ap in DictParameters.Values)
            {
                ret += ap.GetSize();
            }
            return ret;
        }

   

        /// <summary>
        /// Minimum packet size FromBytes will accept: 2 bytes for the version plus the sizes of the
        /// first 35 values in enumeration order. This equals the bytes the fixed loop in FromBytes
        /// consumes when the dictionary enumerates in the order entries were added, because they
        /// were added by index 1 to 35 first.
        /// </summary>
        public override int GetSizeFromBytes()
        {
            int ret = sizeof(ushort);

            {
                // Counts from 1, so after adding the 35th size the check matches and the loop
                // stops, leaving the 36th and 37th sizes out.
                int i = 1; 
                foreach (AParameter ap in DictParameters.Values)
                {
                    ret += ap.GetSize();
                    if (i == MIN_PARAMETER_COUNT)
                        break;
                    i++;
                }

            }
            return ret;
        }

        /// <summary>
        /// Writes the version first, then each parameter's bytes in enum value order; the stream
        /// starts with GetSize bytes of capacity.
        /// </summary>
        public override byte[] ToBytes()
        {
            using (System.IO.MemoryStream memStr = new System.IO.MemoryStream((int)(this.GetSize())))
            {
                System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(memStr);
                // The version is written before any parameter; FromBytes reads it back as a
                // UInt16, so the two must agree in width.
                binWriter.Write( Verzio );
                // Uses the literal 37, so all parameters are written, including the two that
                // FromBytes treats separately. Each value 1 to 37 must name an entry in the
                // dictionary, or the indexer throws.
                for (byte i = 1; i <= 37; i++)
                {
                    AParameter actParam = this[(TalsaTixWeatherStationBazisParameterName)i];
                    binWriter.Write(actParam.ToBytes());
                }

                binWriter.Flush();
                // GetBuffer returns the stream's whole internal array, so the result's length
                // equals the bytes written only while those bytes fit within the GetSize capacity
                // set above.
                return memStr.GetBuffer();
            }
        }
        /// <summary>
        /// Fills this instance in place from a packet; it throws PacketException before reading
        /// anything when data is shorter than GetSizeFromBytes.
        /// </summary>
        public override void FromBytes(byte[] data)
        {
            // Example: if the 35 required parameters total 60 bytes, a 61-byte packet is rejected
            // because the minimum is 2 + 60 = 62.
            int minLength = GetSizeFromBytes();
            if (data.Length < minLength)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}",
                                                        data.Length,
                                                        minLength));

            using (System.IO.Stream inStream = new System.IO.MemoryStream(data))
            {
                System.IO.BinaryReader binReader = new System.IO.BinaryReader(inStream);
                Verzio = binReader.ReadUInt16();
                // Reads parameters 1 to 35 unconditionally; the length check above ensures
                // ReadBytes receives the full GetSize for each.
                for (byte i = 1; i <= MIN_PARAMETER_COUNT; i++)
                {
                    AParameter actParam = this[(TalsaTixWeatherStationBazisParameterName)i];
                    // Each parameter consumes exactly its own GetSize bytes, so one parameter with
                    // a wrong size shifts every field after it.
                    actParam.FromBytes(binReader.ReadBytes(actParam.GetSize()));
                }

                // The two parameters past the minimum are read through
                // Packets.ReadFromReaderCheckLength rather than a direct ReadBytes, since the
                // earlier length check does not cover them.
                AParameter par = this[TalsaTixWeatherStationBazisParameterName.MNG_ONLINE_MOD_ON];
                Packets.ReadFromReaderCheckLength(binReader, par);

                par = this[TalsaTixWeatherStationBazisParameterName.SZENZOR_AKTIV_2];
                Packets.ReadFromReaderCheckLength(binReader, par);
            }
        }
    }
}
