/*
 * Builds the BSSD device's parameter set: a dictionary of fifty typed parameter entries, each
 * keyed by its TalsaTixBSSDParameterName name and sorted into an idle-state or network group for
 * display. The binary form is a version value followed by the entries numbered 1 to 34, taken in
 * that numeric order through the enum indexer rather than in dictionary order. Entries 35 to 50
 * are per-sensor and per-input checkboxes; they are counted by GetSize and copied, but are not
 * written or read. The copy constructor and Copy rebuild the dictionary and then point
 * ListAzonosErtekuParameterek at the copied entries, so the copy shares no entry objects with the
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalsaTix;
using TalsaTix.Communications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// BSSD paraméterek
    /// </summary>
    public class TalsaTixBSSDParameters : AParameters
    {
        /// <summary>
        /// Paraméterek száma
        /// </summary>
        private const int MIN_PARAMETER_COUNT = 35;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TalsaTixBSSDParameters()
        {
            // Starts empty in a new instance; the copy paths rebuild it so that it refers to
            // entries of the copy's own dictionary.
            ListAzonosErtekuParameterek = new System.Collections.Generic.List<AParameter>();
            // Keys are the enum member names, so the indexer, ToBytes and FromBytes can reach an
            // entry from its numeric enum value. Dictionary.Add throws on a duplicate key, so each
            // name may be registered only once.
            DictParameters = new Dictionary<string, AParameter>();

            // DEVICE_DISTANCE_SENSOR_ENABLED=1
            AParameter acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DISTANCE_SENSOR_ENABLED.ToString(), 1, "0", ParameterType.Byte, "Ajtó nyitás érzékelő engedélyezése", "Ajtó nyitás érzékelő engedélyezése", VisualType.CheckBox, true, 0, 1);
            // The group only decides where the entry is listed. The wire order comes from the enum
            // number passed to the constructor above, not from the group or from the order of
            // insertion here.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            // Insertion order is not the wire order. Entries 35 to 42 and 43 to 50 are added
            // between 3 and 4 and between 8 and 9. Only GetSizeFromBytes walks the dictionary in
            // its enumeration order.
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_SHT_ENABLED=2
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_SHT_ENABLED.ToString(), 2, "0", ParameterType.Byte, "SHT Szenzor megléte", "SHT Szenzor megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_ENABLED=3
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_ENABLED.ToString(), 3, "0", ParameterType.Byte, "DS szenzorok megléte", "DS szenzorok megléte [BITDEF], 0: Nincs, 1: Van, Adott bit jelöli ki, mely szenzor port aktív!", VisualType.NumBox, true);
            // The description of entry 3 says that each bit of this byte marks one sensor port, so
            // it is a NumBox with no min/max pair rather than a 0..1 checkbox.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_1_ENABLED=35
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_1_ENABLED.ToString(), MIN_PARAMETER_COUNT, "0", ParameterType.Byte, "DS szenzor 1 megléte", "DS szenzor 1 megléte", VisualType.CheckBox, true, 0, 1);
            // The entry built above uses MIN_PARAMETER_COUNT, 35, as its number. That is the first
            // number past the 1..34 range that ToBytes and FromBytes loop over, so this and the
            // later DS and INPUT_STATE checkboxes are not serialized.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_2_ENABLED=36
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_2_ENABLED.ToString(), 36, "0", ParameterType.Byte, "DS szenzor 2 megléte", "DS szenzor 2 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_3_ENABLED=37
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_3_ENABLED.ToString(), 37, "0", ParameterType.Byte, "DS szenzor 3 megléte", "DS szenzor 3 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_4_ENABLED=38
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_4_ENABLED.ToString(), 38, "0", ParameterType.Byte, "DS szenzor 4 megléte", "DS szenzor 4 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_5_ENABLED=39
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_5_ENABLED.ToString(), 39, "0", ParameterType.Byte, "DS szenzor 5 megléte", "DS szenzor 5 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_6_ENABLED=40
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_6_ENABLED.ToString(), 40, "0", ParameterType.Byte, "DS szenzor 6 megléte", "DS szenzor 6 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_7_ENABLED=41
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_7_ENABLED.ToString(), 41, "0", ParameterType.Byte, "DS szenzor 7 megléte", "DS szenzor 7 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_DS_8_ENABLED=42
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_DS_8_ENABLED.ToString(), 42, "0", ParameterType.Byte, "DS szenzor 8 megléte", "DS szenzor 8 megléte", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_PING_TIMEOUT=4
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_PING_TIMEOUT.ToString(), 4, "100", ParameterType.UInt16, "Ping timeout [ms]", "Ennyit várunk egy ping válaszra", VisualType.NumBox, true);
            // The ping timeout is a UInt16 in milliseconds (default 100), while the two polling
            // times below are single bytes in seconds, which caps them at 255 s.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_PING_POLLING_TIME=5
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_PING_POLLING_TIME.ToString(), 5, "10", ParameterType.Byte, "Ping polling idő [s]", "Ennyi idő telik el a ping ciklusok közt", VisualType.NumBox, true);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_SENSOR_POLLING_TIME=6
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_SENSOR_POLLING_TIME.ToString(), 6, "10", ParameterType.Byte, "Szenzor polling idő [s]", "Ennyi időnként mérünk", VisualType.NumBox, true);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_SMS_CYCLE_TIME=7
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_SMS_CYCLE_TIME.ToString(), 7, "10", ParameterType.Byte, "SMS küldések közti idő", "Ennyi időnként küldjük újra az sms-eket! (Min: 10 Max: 255)", VisualType.NumBox, true, 10, 255);
            // The trailing 10 and 255 match the Min/Max stated in the description. 255 is also the
            // largest value a Byte-typed parameter can hold.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_INPUT_ACTIVE_STATE=8
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE.ToString(), 8, "0", ParameterType.Byte, "Bemenetek aktív állapota", "Bemenetek aktív állapota, 0: Alacsony aktív, 1: Magas aktív, Adott bit jelöli ki, 1 input állapotát.", VisualType.NumBox, true);
            // The description gives one bit per input, where 1 means active high. Checkbox entries
            // 43 to 50 below describe single inputs, but nothing in this class links their values
            // to this byte.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_1=43
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_1.ToString(), 43, "0", ParameterType.Byte, "Bemenet 1 aktív állapota", "Bemenet 1 magas aktív", VisualType.CheckBox, true, 0, 1);
            // INPUT_STATE_1 through INPUT_STATE_8 take numbers 43 to 50, all above 34, so they
            // exist only on the application side of this class.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_2=44
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_2.ToString(), 44, "0", ParameterType.Byte, "Bemenet 2 aktív állapota", "Bemenet 2 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_3=45
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_3.ToString(), 45, "0", ParameterType.Byte, "Bemenet 3 aktív állapota", "Bemenet 3 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_4=46
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_4.ToString(), 46, "0", ParameterType.Byte, "Bemenet 4 aktív állapota", "Bemenet 4 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_5=47
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_5.ToString(), 47, "0", ParameterType.Byte, "Bemenet 5 aktív állapota", "Bemenet 5 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_6=48
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_6.ToString(), 48, "0", ParameterType.Byte, "Bemenet 6 aktív állapota", "Bemenet 6 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_7=49
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_7.ToString(), 49, "0", ParameterType.Byte, "Bemenet 7 aktív állapota", "Bemenet 7 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // INPUT_STATE_8=50
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.INPUT_STATE_8.ToString(), 50, "0", ParameterType.Byte, "Bemenet 8 aktív állapota", "Bemenet 8 magas aktív", VisualType.CheckBox, true, 0, 1);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_HTTP_USER=9
            acParameter = new ParameterString(TalsaTixBSSDParameterName.DEVICE_HTTP_USER.ToString(), 9, "", "HTTP szerver felhasználói név", "HTTP szerver felhasználói név (Max 8 karakter):", VisualType.TextBox, true, 9);
            // For string parameters the last argument is one more than the maximum length given in
            // the description. Here it is 9 for "Max 8 karakter", and 31, 33 and 17 appear below
            // for limits of 30, 32 and 16.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_HTTP_PASSWD=10
            acParameter = new ParameterString(TalsaTixBSSDParameterName.DEVICE_HTTP_PASSWD.ToString(), 10, "", "HTTP szerver jelszó", "HTTP szerver jelszó (Max 8 karakter)", VisualType.TextBox, true, 9);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_NAME=11
            acParameter = new ParameterString(TalsaTixBSSDParameterName.DEVICE_NAME.ToString(), 11, "", "SMS-ben megjelenő eszköznév", "SMS-ben megjelenő eszköznév (Max 30 karakter)", VisualType.TextBox, true, 31);
            // DEVICE_NAME is a string but belongs to the idle-state group, not the network group
            // like the other strings.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // DEVICE_RS485C_BAUD=12
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.DEVICE_RS485C_BAUD.ToString(), 12, "115200", ParameterType.UInt32, "Babilonos RS485 Baudrate", "Babilonos RS485 Baudrate", VisualType.NumBox, true);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            // UInt32 is needed because the default 115200 exceeds the UInt16 limit of 65535.
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_IP_CIM=13
            acParameter = new ParameterString(TalsaTixBSSDParameterName.GSM_IP_CIM.ToString(), 13, "203.0.113.10", "GPRS szerver ip cím", "Gprs kapcsolódási IP cím", VisualType.TextBox, true, 17);
            // This address field is given 17, while the NET_* IPv4 fields below use 16. A dotted
            // IPv4 text is at most 15 characters, for example 255.255.255.255.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_PORT=14
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.GSM_PORT.ToString(), 14, "19902", ParameterType.UInt16, "GPRS szerver port", "Ezen a porton csatlakozik az eszköz", VisualType.NumBox, true);
            acParameter.ParameterGroup = ParameterGroup.NetGroup; 
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_TCP_UDP=15
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.GSM_TCP_UDP.ToString(), 15, "0", ParameterType.Byte, "GPRS Kapcsolat tipus", "GPRS Kapcsolat tipus", VisualType.ComboBox, false, new List<string>() { "TCP", "UDP" });
            // A ComboBox entry passes its option list in place of a min/max pair; here the options
            // are TCP and UDP, with default "0".
            acParameter.ParameterGroup = ParameterGroup.NetGroup; 
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_APN=16
            acParameter = new ParameterString(TalsaTixBSSDParameterName.GSM_APN.ToString(), 16, "DEFAULTAPN", "GPRS Apn név", "GPRS Apn neve (Max 32 karakter):", VisualType.TextBox, true, 33);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            //GSM_PPP_FELHASZNALO=17 
            acParameter = new ParameterString(TalsaTixBSSDParameterName.GSM_PPP_FELHASZNALO.ToString(), 17, "", "GPRS PPP felhasználói név", "GPRS PPP felhasználói név (Max 16 karakter)", VisualType.TextBox, true, 17);
            acParameter.ParameterGroup = ParameterGroup.NetGroup; 
            DictParameters.Add(acParameter.DBName, acParameter);

            //GSM_PPP_JELSZO=18
            acParameter = new ParameterString(TalsaTixBSSDParameterName.GSM_PPP_JELSZO.ToString(), 18, "", "GPRS PPP jelszó", "GPRS PPP jelszó (Max 16 karakter)", VisualType.TextBox, true, 17);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);


            // GSM_MAX_HIBA_SZAM=19
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.GSM_MAX_HIBA_SZAM.ToString(), 19, "20", ParameterType.Byte, "GSM Max hiba szám [darab]:", "GSM AT parancs hibaszámláló (Feladatra vonatkozó)", VisualType.NumBox, true, 10, 255);
            // The per-task AT error limit defaults to 20 within 10..255, while the global limit
            // below defaults to 40 within 20..255.
            acParameter.ParameterGroup = ParameterGroup.NetGroup; 
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_TOTAL_HIBA_SZAM=20
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.GSM_TOTAL_HIBA_SZAM.ToString(), 20, "40", ParameterType.Byte, "GSM Total hiba szám [darab]:", "GSM AT parancs hibaszámláló (Globális)", VisualType.NumBox, true, 20, 255);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_NO_GPRS_DATA_RESTART=21
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.GSM_NO_GPRS_DATA_RESTART.ToString(), 21, "1", ParameterType.Byte, "GSM Modul újraindítás idő", "Ha ennyi ideig nem kap a GPRS csatornán üzenetet akkor újraindítja a gsm modult [óra], 0: Kikapcsolva", VisualType.NumBox, true);
            // The description makes 0 turn the GSM restart off. The default of 1 is one hour
            // without GPRS data.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // GSM_ONLINE=22 
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.GSM_ONLINE.ToString(), 22, "1", ParameterType.Byte, "GSM Online mód", "GSM Online mód", VisualType.CheckBox, true);
            // Unlike the other CheckBox entries, GSM_ONLINE passes no 0..1 bounds.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_IP_ADDRESS=23
            acParameter = new ParameterString(TalsaTixBSSDParameterName.NET_IP_ADDRESS.ToString(), 23, "192.168.1.100", "Ip cím [IPV4]", "Ip cím [IPV4]", VisualType.TextBox, true, 16);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_IP_GATEWAY=24
            acParameter = new ParameterString(TalsaTixBSSDParameterName.NET_IP_GATEWAY.ToString(), 24, "192.168.1.1", "Alapértelmezett Átjáró [IPV4]", "Alapértelmezett Átjáró [IPV4]", VisualType.TextBox, true, 16);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_IP_MASK=25
            acParameter = new ParameterString(TalsaTixBSSDParameterName.NET_IP_MASK.ToString(), 25, "255.255.255.0", "Alhálózati Maszk [IPV4]", "Alhálózati Maszk [IPV4]", VisualType.TextBox, true, 16);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_MODE_REG=26
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.NET_MODE_REG.ToString(), 26, "2", ParameterType.Byte, "Ping be, PPPoE ki, Reset ki, Wol ki , Arp be", "Ping be, PPPoE ki, Reset ki, Wol ki , Arp be", VisualType.NumBox, true);
            // The value 2 is packed register flags. The short and long texts both list the
            // settings it holds, but how the bits map to them is not shown here.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_RTR_REG=27
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.NET_RTR_REG.ToString(), 27, "2000", ParameterType.UInt16, "Válasz timeout (ARP,TCP) [100us]", "Válasz timeout (ARP,TCP) [100us], Min-Max: 1 - 20000", VisualType.NumBox, true, 1, 20000);
            // The unit is 100 µs, so the default 2000 means 2000 × 100 µs = 200 ms, and the upper
            // bound 20000 means 2 s.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_RCR_REG=28
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.NET_RCR_REG.ToString(), 28, "8", ParameterType.Byte, "Küldés ismétlés hiba esetén [db]", "Küldés ismétlés hiba esetén [db], Min-Max: 1 - 32", VisualType.NumBox, true, 1, 32);
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_0_PROTOCOL=29
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.NET_0_PROTOCOL.ToString(), 29, "1", ParameterType.Byte, "Protokol", "Protokol", VisualType.ComboBox, false, new List<string>() { "Tiltva", "TCP", "UDP" });
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_0_IP=30
            acParameter = new ParameterString(TalsaTixBSSDParameterName.NET_0_IP.ToString(), 30, "", "Babilon Szerver Ip cím [IPV4]", "Babilon Szerver Ip cím [IPV4], 0: szerver, nem 0: kliens", VisualType.TextBox, true, 16);
            // The description says 0 makes the device a server and a nonzero address makes it a
            // client, yet the default here is an empty string.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // NET_0_PORT=31
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.NET_0_PORT.ToString(), 31, "20299", ParameterType.UInt16, "Szerver esetén port szám [UDP/TCP]", "Szerver esetén port szám [UDP/TCP], Min-Max: 1 - 49152", VisualType.NumBox, true, 1, 49152);
            // The bounds 1..49152 match the description. Since the type is UInt16, values above
            // 49152 are kept out only by this bound, not by the type.
            acParameter.ParameterGroup = ParameterGroup.NetGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // LOG_MAX_COUNT=32
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.LOG_MAX_COUNT.ToString(), 32, "10", ParameterType.Byte, "Log rekord egy file-ba [db]", "Maximum ennyi log rekord lehet egy file-ban", VisualType.NumBox, true);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // LOG_CLOSE_PERIOD_TIME=33
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.LOG_CLOSE_PERIOD_TIME.ToString(), 33, "600", ParameterType.UInt16, "Log zárási idő [s]", "Ennyi időnként mindenképp zárjuk a log file-t", VisualType.NumBox, true);
            // The two log periods are UInt16 seconds, so the default 600 is ten minutes.
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            DictParameters.Add(acParameter.DBName, acParameter);

            // LOG_STATUS_PERIOD_TIME=34
            acParameter = new ParameterNumber(TalsaTixBSSDParameterName.LOG_STATUS_PERIOD_TIME.ToString(), 34, "600", ParameterType.UInt16, "Log státusz periódus idő [s]", "Ennyi időnként loggoljuk a státuszt", VisualType.NumBox, true);
            acParameter.ParameterGroup = ParameterGroup.IdleStateGroup;
            // This is the last entry, number 34, which is also the upper limit of the
            // serialization loops. The dictionary now holds 50 entries.
            DictParameters.Add(acParameter.DBName, acParameter);
        }

        /// <summary>
        /// Másoló konstruktor
        /// </summary>
        /// <param name="p"></param>
        public TalsaTixBSSDParameters(TalsaTixBSSDParameters p)
        {
            // Builds a fresh dictionary from each source entry's own Copy(), keyed by DBName. A
            // duplicate DBName among the source entries would make Add throw.
            DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter acPar in p.DictParameters.Values)
            {
                DictParameters.Add(acPar.DBName, acPar.Copy());
            }

            // The list is rebuilt after the dictionary because each item is looked up by DBName in
            // the new dictionary. A list item whose DBName is missing there throws
            // KeyNotFoundException.
            ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter acPar in p.ListAzonosErtekuParameterek)
            {
                // The copied list holds the same objects as the copied dictionary, matching the
                // source's arrangement without pointing back into the source.
                ListAzonosErtekuParameterek.Add(DictParameters[acPar.DBName]);
            }
        }

        /// <summary>
        /// Indexer mely csak a default BSSD paramétereket veszi figyelembe
        /// </summary>
        /// <param name="dpn"></param>
        /// <returns></returns>
        public AParameter this[TalsaTixBSSDParameterName dpn]
        {
            // The key is the enum name from ToString(). A cast integer with no named member yields
            // its digits, such as "51", which is not a key and throws KeyNotFoundException.
            get { return DictParameters[dpn.ToString()]; }
            // The setter replaces the dictionary slot only. ListAzonosErtekuParameterek may still
            // hold the previous object, and the new value's DBName is not checked against the key.
            set { DictParameters[dpn.ToString()] = value; }
        }

        /// <summary>
        /// Másolatot készít a paraméterekről
        /// </summary>
        /// <returns></returns>
        public override IParameters Copy()
        {
            // The default constructor fills in all fifty default entries, which the next line then
            // discards by assigning a new dictionary.
            TalsaTixBSSDParameters dpCopy = new TalsaTixBSSDParameters();
            dpCopy.DictParameters = new Dictionary<string, AParameter>();
            foreach (AParameter acPar in this.DictParameters.Values)
            {
                // Same remapping as the copy constructor: entries are copied one by one, then list
                // items are resolved by DBName against dpCopy's dictionary so the two stay linked.
                dpCopy.DictParameters.Add(acPar.DBName, acPar.Copy());
            }

            dpCopy.ListAzonosErtekuParameterek = new List<AParameter>();
            foreach (AParameter acPar in this.ListAzonosErtekuParameterek)
            {
                dpCopy.ListAzonosErtekuParameterek.Add(dpCopy.DictParameters[acPar.DBName]);
            }

            // The object is already a TalsaTixBSSDParameters, so the as-cast to IParameters cannot
            // yield null here.
            return dpCopy as IParameters;
        }

        /// <summary>
        /// Visszaadja a paraméterek méretét bájtokban
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // Two bytes are reserved for Verzio, matching the ReadUInt16 in FromBytes.
            int iRetVal = 2; //Verzio paraméter

            foreach (AParameter acPar in DictParameters.Values)
            {
                // Every dictionary entry is counted, including 35 to 50. The result is therefore
                // larger than the bytes that ToBytes actually writes for entries 1 to 34.
                iRetVal += acPar.GetSize();
            }

            return iRetVal;
        }

        /// <summary>
        /// Visszaadja a paraméterek méretét bájtokban a bájtokból kiindulva
        /// </summary>
        /// <returns></returns>
        public override int GetSizeFromBytes()
        {
            int iRetVal = 2; //Verzio paraméter
            // The counter runs from 1, so the break fires right after the 35th entry's size has
            // been added. The sum covers 2 plus the first MIN_PARAMETER_COUNT entries, or all of
            // them if the dictionary is smaller.
            int paramIndex = 1;//Verzió után rögtön 1 .paraméter,

            foreach (AParameter acPar in DictParameters.Values)
            {
                // The entries are taken in the dictionary's enumeration order, not by enum number,
                // so which 35 of the 50 are counted depends on that order.
                iRetVal += acPar.GetSize();
                if (paramIndex == MIN_PARAMETER_COUNT)
                    break;
                paramIndex++;
            }

            return iRetVal;
        }

        #region IPacket tagok

        /// <summary>
        /// Byte tömbbé alakítja a csomagot
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // The initial capacity comes from GetSize(), which counts all fifty entries.
            using (MemoryStream memStream = new MemoryStream(GetSize()))
            {
                BinaryWriter writer = new BinaryWriter(memStream);

                // The version goes first, ahead of every parameter, matching the order FromBytes
                // reads.
                writer.Write(Verzio);

                // Parameters go out strictly by enum number from 1 to 34. This fixed order is the
                // layout FromBytes expects, and each step depends on a named enum member with that
                // value being a dictionary key.
                for (int paramIndex = 1; paramIndex <= 34; paramIndex++)
                {
                    AParameter par = this[(TalsaTixBSSDParameterName)paramIndex];
                    // Each entry supplies its own bytes. The next entry starts right after them,
                    // with no length prefix or separator.
                    writer.Write(par.ToBytes());
                }

                writer.Flush();
                // GetBuffer returns the whole underlying array, whose length is the capacity from
                // GetSize() unless writing outgrew it. Bytes past the written data stay zero.
                return memStream.GetBuffer();
            }
        }

        /// <summary>
        /// Byte tömbből kiolvassa a csomagot
        /// </summary>
        /// <param name="data"></param>
        public override void FromBytes(byte[] data)
        {
            // The minimum length comes from GetSizeFromBytes. A null data fails on the Length
            // access below, not with an ArgumentNullException.
            int iPacketSize = GetSizeFromBytes();
            // A shorter array is rejected before reading starts, and the message reports both the
            // actual and the minimum sizes. A longer array is accepted, and its extra bytes are
            // ignored.
            if (data.Length < iPacketSize)
                throw new PacketException(string.Format("A csomag mérete túl kicsi. csomag mérete: {0}, min méret: {1}", data.Length, iPacketSize));

            using (Stream s = new MemoryStream(data))
            {
                BinaryReader reader = new BinaryReader(s);

                // BinaryReader reads the version as two little-endian bytes, which matches the 2
                // counted in GetSize and GetSizeFromBytes.
                Verzio = reader.ReadUInt16();


                // The loop mirrors ToBytes exactly: enum numbers 1 to 34 in ascending order.
                // Entries 35 to 50 keep whatever values they already had.
                for (int paramIndex = 1; paramIndex <= 34; paramIndex++)
                {
                    AParameter par = this[(TalsaTixBSSDParameterName)paramIndex];
                    // Each entry takes exactly its own GetSize() bytes. If the stream runs out,
                    // ReadBytes returns a shorter array instead of throwing, and that shorter
                    // array is what gets passed on.
                    par.FromBytes(reader.ReadBytes(par.GetSize()));
                }
            } 
        }
        #endregion
    }
}
