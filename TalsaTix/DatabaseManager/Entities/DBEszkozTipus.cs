/*
 * Builds the catalogue of device types, gives each type its sets of log values, and turns database
 * rows into type instances. The static constructor creates one shared instance per known type. It
 * fills that instance's three log value dictionaries through the private Add helpers and registers
 * it in DictTipus by Id. GetTipusNev and GetEszkozTipusok read only from that dictionary.
 * Instances built from a DataRow go through the default constructor and then the Set...FromRow
 * steps, ending with the XML DataList, and they are never added to DictTipus. Refresh and Copy
 * move property values between instances, and the Id and IsDeleted setters keep IdString and
 * IsDeletedString in step.
 */
using System.Xml.Serialization;
using System.Data;

using TalsaTix.Database;
using TalsaTix.Xml;
using TalsaTix.Devices.Kullancs;
using TalsaTix.Devices.Kullancs2;
using TalsaTix.Devices;
using System;
using System.Collections.Generic;
using TalsaTix.Classes;
using TalsaTix.Devices.Patrol;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Catalogue of device types. The static instances are built once in the type initializer and
    /// registered in DictTipus under their Id. Further instances come from database rows, and their
    /// DataList is kept as XML under an "XML" root element.
    /// </summary>
    public class DBEszkozTipus : EntityBase
    {
        /// <summary>
        /// The four CR1000 weather station types whose measurement tables step V217 extends. This code base
        /// defines no such device type (none is in ESZKOZ_TIPUS), so the codes match no device.
        /// </summary>
        public enum EszkozTipusEnum
        {
            /// <summary>
            /// The members count down from -1, and every Id registered in DictTipus is 0 or higher.
            /// So (int)METEOROLOGIAI_AZ_M_CR1000_EURO, which is -1, has no entry there, and
            /// GetTipusNev returns "Ismeretlen" for it. A new member at -5 keeps the same
            /// separation from the registered Ids.
            /// </summary>
            METEOROLOGIAI_AZ_M_CR1000_EURO = -1,
            /// <summary>
            /// Nothing in this class converts between these members and the DBEszkozTipus
            /// instances. The enum and DictTipus are kept apart only by the sign of their values.
            /// </summary>
            METEOROLOGIAI_AZ_M_CR1000_SRBIJA = -2,
            METEOROLOGIAI_AZ_M_CR1000_ROMANIA = -3,
            METEOROLOGIAI_AZ_M_CR1000_AUSTRIA = -4,
        }

        /// <summary>
        /// The public static instances are shared and writable. Changing a property on one changes
        /// it for every caller holding it, so use Copy when an independent instance is needed.
        /// </summary>
        public static DBEszkozTipus RENDSZER;
        /// <summary>
        /// These fields are null until the static constructor assigns them. The runtime runs that
        /// constructor before the first access to any static member, so readers see the built
        /// instance. If the constructor throws, for example on a duplicate Id, every later access
        /// to the type raises TypeInitializationException instead.
        /// </summary>
        public static DBEszkozTipus RFID_READER;
        /// <summary>
        /// KULLANCS and E_KULLANCS are the two fields whose DataList comes from KullancsLogType in
        /// the static constructor. KULLANCS2 is the only one that uses Kullancs2LogType.
        /// </summary>
        public static DBEszkozTipus KULLANCS;
        /// <summary>
        /// Reassigning one of these fields after the static constructor does not update DictTipus.
        /// The dictionary keeps the instance that was registered under that Id, so the field and
        /// the dictionary entry would then refer to different objects.
        /// </summary>
        public static DBEszkozTipus ALLEDEXUvegvizsgalo;
        /// <summary>
        /// Field order and registration order match throughout this list, but neither one follows
        /// Id order.
        /// </summary>
        public static DBEszkozTipus KULLANCS2;
        public static DBEszkozTipus PROCESSZ_FIGYELO;
        public static DBEszkozTipus ZONA_VEZERLO;
        public static DBEszkozTipus PARKOLOHELY_FIGYELO;
        public static DBEszkozTipus TOTEM_OSZLOP;
        public static DBEszkozTipus MULTI_RFID_READER;
        public static DBEszkozTipus ATFOLYAS_MERO;
        public static DBEszkozTipus SMS_KULDO;
        /// <summary>
        /// PATROL (Id 13) is declared after SMS_KULDO (Id 22). This is the first place where the
        /// list leaves Id order.
        /// </summary>
        public static DBEszkozTipus PATROL;
        public static DBEszkozTipus KULLANCS3NS;
        public static DBEszkozTipus KULLANCS3;
        public static DBEszkozTipus INFOPULT;
        public static DBEszkozTipus RTK_SENTINTEL_REMOTE_CAN;
        public static DBEszkozTipus RFID_TERMINAL;
        /// <summary>
        /// RFID_READER4 opens a run of six fields, Ids 34 to 39, whose instances differ only in Id
        /// and Nev.
        /// </summary>
        public static DBEszkozTipus RFID_READER4;
        public static DBEszkozTipus RFID_READER4MIFARE;
        public static DBEszkozTipus RFID_READER4_125KHZ_MIFARE;
        public static DBEszkozTipus RFID_READER4_TIRIS;
        public static DBEszkozTipus RFID_READER4_125KHZ_TIRIS;
        public static DBEszkozTipus RFID_READER4_125KHZ_MIFARE_TIRIS;
        public static DBEszkozTipus HNPPR;
        public static DBEszkozTipus HNPPR_HOSSZ_MERO;
        /// <summary>
        /// This field, TALSATIX_WEATHER_STATION and the four fields from
        /// TALSATIX_WEATHER_STATION_KIS_NODE onward are the only instances with entries in
        /// ListNaploAdatMeres.
        /// </summary>
        public static DBEszkozTipus WEATHER_STATION;
        public static DBEszkozTipus TALSATIX_WEATHER_STATION;
        public static DBEszkozTipus MUNKAIDO_TERMINAL;
        public static DBEszkozTipus TALSATIX_WEATHER_STATION_KIS_NODE;
        public static DBEszkozTipus TALSATIX_WEATHER_STATION_NAGY_NODE;
        public static DBEszkozTipus TALSATIX_WEATHER_STATION_BAZIS;
        public static DBEszkozTipus TALSATIX_WEATHER_STATION_RTK_BAZIS;
        /// <summary>
        /// GSM_ATJELZO holds Id 12, but it is declared and registered after Ids 70 to 73.
        /// </summary>
        public static DBEszkozTipus GSM_ATJELZO;
        public static DBEszkozTipus ADAGOLO;
        /// <summary>
        /// The six RFID_READER4PIN fields, Ids 88 to 93, follow the same pattern as the
        /// RFID_READER4 run above.
        /// </summary>
        public static DBEszkozTipus RFID_READER4PIN_125KHZ;
        public static DBEszkozTipus RFID_READER4PIN_MIFARE;
        public static DBEszkozTipus RFID_READER4PIN_125KHZ_MIFARE;
        public static DBEszkozTipus RFID_READER4PIN_TIRIS;
        public static DBEszkozTipus RFID_READER4PIN_125KHZ_TIRIS;
        public static DBEszkozTipus RFID_READER4PIN_125KHZ_MIFARE_TIRIS;
        public static DBEszkozTipus CALNETIA_METEOROLOGIA;
        public static DBEszkozTipus E_KULLANCS;
        /// <summary>
        /// TALSATIX_BSSD is the last field and the last registration. The static constructor adds
        /// nothing to DictTipus after it.
        /// </summary>
        public static DBEszkozTipus TALSATIX_BSSD;
        /// <summary>
        /// This initializer runs before the static constructor body, because field initializers
        /// come first. The dictionary must already exist when the registrations below call Add on
        /// it.
        /// </summary>
        public static Dictionary<int, DBEszkozTipus> DictTipus = new Dictionary<int, DBEszkozTipus>();

        /// <summary>
        /// Each block sets Id before calling DictTipus.Add, because the key is read from Id.
        /// Dictionary.Add throws on a duplicate key, so every Id here must be distinct. The blocks
        /// are not in Id order (22 comes before 13, and 70 after 73), so check the whole list
        /// before choosing a new Id.
        /// </summary>
        static DBEszkozTipus()
        {
            // Id 0 is the system entry, the only one with IsSystem set.
            // GetNemRendszerEszkozTipusok filters it out by reference.
            RENDSZER = new DBEszkozTipus();
            // Id 0 equals the backing field's default, so no "Id" change notice fires. IdString is
            // still set to "ET00000", because the setter formats it on every assignment.
            RENDSZER.Id = 0;
            // Nev and Megjegyzes both hold "RENDSZER". GetTipusNev(0) returns that Nev, and
            // ToStringAll gives "ID: ET00000; Nev: RENDSZER; ".
            RENDSZER.Nev = "RENDSZER";
            RENDSZER.Megjegyzes = "RENDSZER";
            // "0_0_0" belongs only to this entry. PROCESSZ_FIGYELO, PARKOLOHELY_FIGYELO and
            // CALNETIA_METEOROLOGIA use "0_0_1", "0_0_2" and "0_0_3".
            RENDSZER.Hardver = "0_0_0";
            RENDSZER.IsActive = true;
            RENDSZER.IsDeleted = false;
            RENDSZER.IsSystem = true;
            // Key 0 is added first. If a later block forgets to set Id and keeps the constructor's
            // 0, that block's Add fails with a duplicate-key exception instead of replacing the
            // system entry.
            DictTipus.Add(RENDSZER.Id, RENDSZER);

            // Id 1 gives IdString "ET00001". Every static block assigns IsDeleted = false
            // explicitly. Without that line, IsDeletedString for that entry would stay at the
            // constructor's "" instead of "Nem".
            RFID_READER = new DBEszkozTipus();
            RFID_READER.Id = 1;
            RFID_READER.Nev = "RFID Olvasó";
            RFID_READER.Megjegyzes = "125 KHz-es proximity kártyaolvasó, saját belső órával és memóriával is rendelkezik, amivel offline üzemmódra is képes. Kommunikáció típusa: Soros port ( RS485 ), Kiscsomag értelmező.";
            // Hardver is not unique across types. For example, "174_1_1" is used by Id 2 and Id 3,
            // "168_4_0" by Ids 34 to 39, and "266_1_0" by Ids 88 to 93. It cannot serve as a
            // lookup key.
            RFID_READER.Hardver = "168_2_0";
            // IsActive true and IsDeleted false are the same on every static entry. IsSystem is
            // the only one of the three flags that varies among them.
            RFID_READER.IsActive = true;
            RFID_READER.IsDeleted = false;
            RFID_READER.IsSystem = false;
            DictTipus.Add(RFID_READER.Id, RFID_READER);

            // Id 2 is one of the two Ids that SetXmlFromRow maps to a preset DataList. A row with
            // ID 2 and an empty XML therefore gets a list from the same factory as this static
            // entry.
            KULLANCS = new DBEszkozTipus();
            KULLANCS.Id = 2;
            KULLANCS.Nev = "Kullancs";
            KULLANCS.Megjegyzes = "Mobil nyomkövető eszköz GPS-el, GPRS kapcsolattal, mozgásérzékelővel, saját belső akkumulátorral. Kommunikáció típusa: TCP/IP";
            KULLANCS.Hardver = "174_1_1";
            KULLANCS.IsActive = true;
            KULLANCS.IsDeleted = false;
            KULLANCS.IsSystem = false;
            // GetDefaultDataList is called separately here and for E_KULLANCS. These two are the
            // only types besides the row-loading fallback that get a preset DataList; the rest
            // keep the empty list from the constructor.
            KULLANCS.DataList = KullancsLogType.GetDefaultDataList();
            // DataList is assigned before the Add. The dictionary stores the reference, so
            // swapping these two lines would not change what DictTipus[2] holds.
            DictTipus.Add(KULLANCS.Id, KULLANCS);

            // Unlike KULLANCS at Id 2, this entry gets no preset DataList and registers no log
            // values. Its DataList is the empty one created by the constructor.
            ALLEDEXUvegvizsgalo = new DBEszkozTipus();
            ALLEDEXUvegvizsgalo.Id = 3;
            ALLEDEXUvegvizsgalo.Nev = "ALLEDEX Üvegvizsgáló";
            ALLEDEXUvegvizsgalo.Megjegyzes = "ALLEDEX Üvegvizsgáló";
            ALLEDEXUvegvizsgalo.Hardver = "174_1_1";
            ALLEDEXUvegvizsgalo.IsActive = true;
            ALLEDEXUvegvizsgalo.IsDeleted = false;
            ALLEDEXUvegvizsgalo.IsSystem = false;
            DictTipus.Add(ALLEDEXUvegvizsgalo.Id, ALLEDEXUvegvizsgalo);

            // Id 4 takes its preset from Kullancs2LogType, not KullancsLogType. SetXmlFromRow
            // makes the same choice for a row with ID 4 whose loaded list is empty.
            KULLANCS2 = new DBEszkozTipus();
            KULLANCS2.Id = 4;
            KULLANCS2.Nev = "Kullancs2";
            KULLANCS2.Megjegyzes = "Továbbfejlesztett mobil nyomkövető és adatgyűjtő eszköz GPS-el, GPRS kapcsolattal, mozgásérzékelővel, saját belső akkumulátorral, kommunikációs interfésszel. Kommunikáció típusa: TCP/IP";
            // "174_2_0" is shared with PATROL at Id 13, so this value alone does not identify the
            // type.
            KULLANCS2.Hardver = "174_2_0";
            KULLANCS2.IsActive = true;
            KULLANCS2.IsDeleted = false;
            KULLANCS2.IsSystem = false;
            KULLANCS2.DataList = Kullancs2LogType.GetDefaultDataList();
            DictTipus.Add(KULLANCS2.Id, KULLANCS2);

            // Ids 5 through 9 follow in sequence with no log values and no preset DataList. For
            // Ids 5, 6, 7 and 8, Nev and Megjegyzes hold the same text.
            PROCESSZ_FIGYELO = new DBEszkozTipus();
            PROCESSZ_FIGYELO.Id = 5;
            PROCESSZ_FIGYELO.Nev = "Processz figyelő";
            PROCESSZ_FIGYELO.Megjegyzes = "Processz figyelő";
            PROCESSZ_FIGYELO.Hardver = "0_0_1";
            PROCESSZ_FIGYELO.IsActive = true;
            PROCESSZ_FIGYELO.IsDeleted = false;
            PROCESSZ_FIGYELO.IsSystem = false;
            DictTipus.Add(PROCESSZ_FIGYELO.Id, PROCESSZ_FIGYELO);

            // "158_3_0" appears only here. The HNPPR entries at 41 and 42 share "158_4_0" instead.
            ZONA_VEZERLO = new DBEszkozTipus();
            ZONA_VEZERLO.Id = 6;
            ZONA_VEZERLO.Nev = "Zóna vezérlő";
            ZONA_VEZERLO.Megjegyzes = "Zóna vezérlő";
            ZONA_VEZERLO.Hardver = "158_3_0";
            ZONA_VEZERLO.IsActive = true;
            ZONA_VEZERLO.IsDeleted = false;
            ZONA_VEZERLO.IsSystem = false;
            DictTipus.Add(ZONA_VEZERLO.Id, ZONA_VEZERLO);

            PARKOLOHELY_FIGYELO = new DBEszkozTipus();
            PARKOLOHELY_FIGYELO.Id = 7;
            PARKOLOHELY_FIGYELO.Nev = "Parkolóhely figyelő";
            PARKOLOHELY_FIGYELO.Megjegyzes = "Parkolóhely figyelő";
            PARKOLOHELY_FIGYELO.Hardver = "0_0_2";
            PARKOLOHELY_FIGYELO.IsActive = true;
            PARKOLOHELY_FIGYELO.IsDeleted = false;
            PARKOLOHELY_FIGYELO.IsSystem = false;
            DictTipus.Add(PARKOLOHELY_FIGYELO.Id, PARKOLOHELY_FIGYELO);

            // In this block IsActive is set before Hardver, unlike the other blocks. Each setter
            // writes only its own field, so the order among these lines has no effect. Only the Id
            // line has to come before DictTipus.Add.
            TOTEM_OSZLOP = new DBEszkozTipus();
            TOTEM_OSZLOP.Id = 8;
            TOTEM_OSZLOP.Nev = "Totem oszlop";
            TOTEM_OSZLOP.Megjegyzes = "Totem oszlop";
            TOTEM_OSZLOP.IsActive = true;
            TOTEM_OSZLOP.Hardver = "177_1_0";
            TOTEM_OSZLOP.IsDeleted = false;
            TOTEM_OSZLOP.IsSystem = false;
            DictTipus.Add(TOTEM_OSZLOP.Id, TOTEM_OSZLOP);

            // Id 9 ends the unbroken run that starts at 0. Id 10 is never registered, so
            // GetTipusNev(10) returns "Ismeretlen".
            MULTI_RFID_READER = new DBEszkozTipus();
            MULTI_RFID_READER.Id = 9;
            MULTI_RFID_READER.Nev = "Multi RFID Olvasó";
            MULTI_RFID_READER.Megjegyzes = "Proximity kártyaolvasó, mely támogatja a 125 KHz-es, 13,56 MHz-es és TIRIS szabványú kártyákat is. Saját belső órával és memóriával is rendelkezik, amivel offline üzemmódra is képes. Kommunikáció típusa: Soros port ( RS485 ), Kiscsomag értelmező.";
            MULTI_RFID_READER.Hardver = "168_3_0";
            MULTI_RFID_READER.IsActive = true;
            MULTI_RFID_READER.IsDeleted = false;
            MULTI_RFID_READER.IsSystem = false;
            DictTipus.Add(MULTI_RFID_READER.Id, MULTI_RFID_READER);

            // Id 11 comes next. The following block jumps to 22, and the one after it goes back to
            // 13.
            ATFOLYAS_MERO = new DBEszkozTipus();
            ATFOLYAS_MERO.Id = 11;
            ATFOLYAS_MERO.Nev = "Átfolyás mérő";
            ATFOLYAS_MERO.Megjegyzes = "Átfolyás mérő";
            ATFOLYAS_MERO.Hardver = "145_1_0";
            ATFOLYAS_MERO.IsActive = true;
            ATFOLYAS_MERO.IsDeleted = false;
            ATFOLYAS_MERO.IsSystem = false;
            DictTipus.Add(ATFOLYAS_MERO.Id, ATFOLYAS_MERO);

            // Id 22 gives IdString "ET00022". Registering it before PATROL (13) changes nothing
            // for lookups by key, because DictTipus is keyed only by Id.
            SMS_KULDO = new DBEszkozTipus();
            SMS_KULDO.Id = 22;
            SMS_KULDO.Nev = "SMS küldő";
            SMS_KULDO.Megjegyzes = "SMS küldő";
            SMS_KULDO.Hardver = "212_1_0";
            SMS_KULDO.IsActive = true;
            SMS_KULDO.IsDeleted = false;
            SMS_KULDO.IsSystem = false;
            DictTipus.Add(SMS_KULDO.Id, SMS_KULDO);

            // PATROL is the first block that fills log value dictionaries. It adds 12 entries to
            // ListNaploAdat and 3 to ListNaploAdatSpec, and it leaves ListNaploAdatMeres empty.
            PATROL = new DBEszkozTipus();
            PATROL.Id = 13;
            PATROL.Nev = "Patrol";
            PATROL.Megjegyzes = "Patrol";
            PATROL.Hardver = "174_2_0";
            PATROL.IsActive = true;
            PATROL.IsDeleted = false;
            PATROL.IsSystem = false;
            DictTipus.Add(PATROL.Id, PATROL);
            // Registration must come after DictTipus.Add in this order only by convention.
            // AddNaploAdat works on the instance itself, so the dictionary entry sees the same
            // lists.
            AddNaploAdat(PATROL, DBEszkozNaploAdat.STATUSZ_BITEK);
            // The order of these calls only sets the insertion order into a Dictionary, and
            // Dictionary promises no enumeration order. Code that reads these lists should look
            // entries up by log value Id rather than rely on their position.
            AddNaploAdat(PATROL, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.TAP);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            AddNaploAdat(PATROL, DBEszkozNaploAdat.KILOMETERORA);
            // Spec values go to a separate dictionary from ListNaploAdat. An Id may appear in both
            // lists without a clash, but not twice in the same list.
            AddSpecNaploAdat(PATROL, DBEszkozNaploAdat.KARTYA_SZAM);
            // KARTYA_SZAM, KARTYA_SZABVANY and ADAT_HEX_STRING_250 form the spec set shared by
            // PATROL, KULLANCS3NS, KULLANCS3, INFOPULT, the RFID_READER4 run and the
            // RFID_READER4PIN run. RFID_TERMINAL and MUNKAIDO_TERMINAL add MOZGAS_JOGCIM to the
            // same three.
            AddSpecNaploAdat(PATROL, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(PATROL, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            
            // Id 17 registers 17 ListNaploAdat values, more than PATROL. Among them are
            // GSM_BEKAPCSOLVA, GSM_KAPCSOLAT_AKTIV, GPRS_KAPCSOLAT_AKTIV, GPS_VALOS, IN11, IN10
            // and IN02. It has no STATUSZ_BITEK and no RIASZTAS_BITEK.
            KULLANCS3NS = new DBEszkozTipus();
            KULLANCS3NS.Id = 17;
            KULLANCS3NS.Nev = "Kullancs3 - NS";
            KULLANCS3NS.Megjegyzes = "Kullancs3 -NS";
            KULLANCS3NS.Hardver = "213_1_0";
            KULLANCS3NS.IsActive = true;
            KULLANCS3NS.IsDeleted = false;
            KULLANCS3NS.IsSystem = false;
            DictTipus.Add(KULLANCS3NS.Id, KULLANCS3NS);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.TAP);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GSM_BEKAPCSOLVA);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GSM_KAPCSOLAT_AKTIV);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GPRS_KAPCSOLAT_AKTIV);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GPS_VALOS);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.IN11);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.IN10);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.IN02);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            AddNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.KILOMETERORA);
            AddSpecNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(KULLANCS3NS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 25 is registered before INFOPULT at 24. Its ListNaploAdat matches PATROL's except
            // that GSM_STATUSZ takes the place of TAP. Its Hardver "215_1_0" is shared with
            // TALSATIX_WEATHER_STATION at Id 54.
            KULLANCS3 = new DBEszkozTipus();
            KULLANCS3.Id = 25;
            KULLANCS3.Nev = "Kullancs3";
            KULLANCS3.Megjegyzes = "Kullancs3";
            KULLANCS3.Hardver = "215_1_0";
            KULLANCS3.IsActive = true;
            KULLANCS3.IsDeleted = false;
            KULLANCS3.IsSystem = false;
            DictTipus.Add(KULLANCS3.Id, KULLANCS3);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            AddNaploAdat(KULLANCS3, DBEszkozNaploAdat.KILOMETERORA);
            AddSpecNaploAdat(KULLANCS3, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(KULLANCS3, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(KULLANCS3, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            

            // Id 24 is the only type that registers the M_ANALOG and M_FORDULATSZAM values. It
            // puts them in ListNaploAdat, not in ListNaploAdatMeres, even though they carry the
            // same M_ prefix as the weather measurements.
            INFOPULT = new DBEszkozTipus();
            INFOPULT.Id = 24;
            INFOPULT.Nev = "Infopult";
            INFOPULT.Megjegyzes = "Infopult";
            INFOPULT.Hardver = "173_1_0";
            INFOPULT.IsActive = true;
            INFOPULT.IsDeleted = false;
            INFOPULT.IsSystem = false;
            DictTipus.Add(INFOPULT.Id, INFOPULT);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_ANALOG_MULTI_IN0);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_ANALOG_MULTI_IN1);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_ANALOG_1_KONVERTALT);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_ANALOG_2_KONVERTALT);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_ANALOG_MULTI_IN2);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_ANALOG_3_KONVERTALT);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_FORDULATSZAM_1_ANALOG);
            AddNaploAdat(INFOPULT, DBEszkozNaploAdat.M_FORDULATSZAM_1_KONVERTALT);
            AddSpecNaploAdat(INFOPULT, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(INFOPULT, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(INFOPULT, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 26 keeps Megjegyzes at "", which equals the constructor value, so that assignment
            // raises no change notice. Its six ListNaploAdat entries are the same six that
            // WEATHER_STATION (46) and GSM_ATJELZO (12) start with, and its only spec entry is
            // ADAT_HEX_STRING_250.
            RTK_SENTINTEL_REMOTE_CAN = new DBEszkozTipus();
            RTK_SENTINTEL_REMOTE_CAN.Id = 26;
            RTK_SENTINTEL_REMOTE_CAN.Nev = "RTK Sentinel Remote Can";
            RTK_SENTINTEL_REMOTE_CAN.Megjegyzes = "";
            RTK_SENTINTEL_REMOTE_CAN.Hardver = "220_1_0";
            RTK_SENTINTEL_REMOTE_CAN.IsActive = true;
            RTK_SENTINTEL_REMOTE_CAN.IsDeleted = false;
            RTK_SENTINTEL_REMOTE_CAN.IsSystem = false;
            DictTipus.Add(RTK_SENTINTEL_REMOTE_CAN.Id, RTK_SENTINTEL_REMOTE_CAN);
            AddNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddSpecNaploAdat(RTK_SENTINTEL_REMOTE_CAN, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 30 shares Hardver "173_1_0" with INFOPULT. It and MUNKAIDO_TERMINAL (63) are the
            // only two types with MOZGAS_JOGCIM in their spec list, which gives each of them four
            // spec entries.
            RFID_TERMINAL = new DBEszkozTipus();
            RFID_TERMINAL.Id = 30;
            RFID_TERMINAL.Nev = "RFID Terminál";
            RFID_TERMINAL.Megjegyzes = "";
            RFID_TERMINAL.Hardver = "173_1_0";
            RFID_TERMINAL.IsActive = true;
            RFID_TERMINAL.IsDeleted = false;
            RFID_TERMINAL.IsSystem = false;
            DictTipus.Add(RFID_TERMINAL.Id, RFID_TERMINAL);
            AddNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.MOZGAS_JOGCIM);
            AddSpecNaploAdat(RFID_TERMINAL, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Ids 34 to 39 are six registrations that differ only in Id and Nev. All six have the
            // same Hardver, the same three ListNaploAdat entries and the same three spec entries,
            // so only Id or Nev tells them apart.
            RFID_READER4 = new DBEszkozTipus();
            RFID_READER4.Id = 34;
            RFID_READER4.Nev = "Kártya olvasó - 125 kHz";
            RFID_READER4.Megjegyzes = "";
            RFID_READER4.Hardver = "168_4_0";
            RFID_READER4.IsActive = true;
            RFID_READER4.IsDeleted = false;
            RFID_READER4.IsSystem = false;
            DictTipus.Add(RFID_READER4.Id, RFID_READER4);
            AddNaploAdat(RFID_READER4, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4MIFARE = new DBEszkozTipus();
            RFID_READER4MIFARE.Id = 35;
            RFID_READER4MIFARE.Nev = "Kártya olvasó - Mifare";
            RFID_READER4MIFARE.Megjegyzes = "";
            RFID_READER4MIFARE.Hardver = "168_4_0";
            RFID_READER4MIFARE.IsActive = true;
            RFID_READER4MIFARE.IsDeleted = false;
            RFID_READER4MIFARE.IsSystem = false;
            DictTipus.Add(RFID_READER4MIFARE.Id, RFID_READER4MIFARE);
            AddNaploAdat(RFID_READER4MIFARE, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4MIFARE, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4MIFARE, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4MIFARE, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4MIFARE, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4MIFARE, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // This Nev spells "125 Khz" with a capital K, while Id 34 uses "125 kHz". GetTipusNev
            // returns the strings exactly as written, so a caller that matches on Nev must use the
            // exact text.
            RFID_READER4_125KHZ_MIFARE = new DBEszkozTipus();
            RFID_READER4_125KHZ_MIFARE.Id = 36;
            RFID_READER4_125KHZ_MIFARE.Nev = "Kártya olvasó - 125 Khz, Mifare";
            RFID_READER4_125KHZ_MIFARE.Megjegyzes = "";
            RFID_READER4_125KHZ_MIFARE.Hardver = "168_4_0";
            RFID_READER4_125KHZ_MIFARE.IsActive = true;
            RFID_READER4_125KHZ_MIFARE.IsDeleted = false;
            RFID_READER4_125KHZ_MIFARE.IsSystem = false;
            DictTipus.Add(RFID_READER4_125KHZ_MIFARE.Id, RFID_READER4_125KHZ_MIFARE);
            AddNaploAdat(RFID_READER4_125KHZ_MIFARE, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4_125KHZ_MIFARE, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4_125KHZ_MIFARE, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4_125KHZ_MIFARE, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4_125KHZ_MIFARE, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4_125KHZ_MIFARE, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4_TIRIS = new DBEszkozTipus();
            RFID_READER4_TIRIS.Id = 37;
            RFID_READER4_TIRIS.Nev = "Kártya olvasó - Tiris";
            RFID_READER4_TIRIS.Megjegyzes = "";
            RFID_READER4_TIRIS.Hardver = "168_4_0";
            RFID_READER4_TIRIS.IsActive = true;
            RFID_READER4_TIRIS.IsDeleted = false;
            RFID_READER4_TIRIS.IsSystem = false;
            DictTipus.Add(RFID_READER4_TIRIS.Id, RFID_READER4_TIRIS);
            AddNaploAdat(RFID_READER4_TIRIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4_TIRIS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4_TIRIS, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4_TIRIS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4_TIRIS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4_TIRIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4_125KHZ_TIRIS = new DBEszkozTipus();
            RFID_READER4_125KHZ_TIRIS.Id = 38;
            RFID_READER4_125KHZ_TIRIS.Nev = "Kártya olvasó - 125 Khz, Tiris";
            RFID_READER4_125KHZ_TIRIS.Megjegyzes = "";
            RFID_READER4_125KHZ_TIRIS.Hardver = "168_4_0";
            RFID_READER4_125KHZ_TIRIS.IsActive = true;
            RFID_READER4_125KHZ_TIRIS.IsDeleted = false;
            RFID_READER4_125KHZ_TIRIS.IsSystem = false;
            DictTipus.Add(RFID_READER4_125KHZ_TIRIS.Id, RFID_READER4_125KHZ_TIRIS);
            AddNaploAdat(RFID_READER4_125KHZ_TIRIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4_125KHZ_TIRIS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4_125KHZ_TIRIS, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4_125KHZ_TIRIS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4_125KHZ_TIRIS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4_125KHZ_TIRIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 39 closes this run. Id 40 is never registered.
            RFID_READER4_125KHZ_MIFARE_TIRIS = new DBEszkozTipus();
            RFID_READER4_125KHZ_MIFARE_TIRIS.Id = 39;
            RFID_READER4_125KHZ_MIFARE_TIRIS.Nev = "Kártya olvasó - 125 Khz, Mifare, Tiris";
            RFID_READER4_125KHZ_MIFARE_TIRIS.Megjegyzes = "";
            RFID_READER4_125KHZ_MIFARE_TIRIS.Hardver = "168_4_0";
            RFID_READER4_125KHZ_MIFARE_TIRIS.IsActive = true;
            RFID_READER4_125KHZ_MIFARE_TIRIS.IsDeleted = false;
            RFID_READER4_125KHZ_MIFARE_TIRIS.IsSystem = false;
            DictTipus.Add(RFID_READER4_125KHZ_MIFARE_TIRIS.Id, RFID_READER4_125KHZ_MIFARE_TIRIS);
            AddNaploAdat(RFID_READER4_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 41 has 52 ListNaploAdat entries, the most of any type except TALSATIX_BSSD.
            // ADAT_HEX_STRING_250 is its only spec entry.
            HNPPR = new DBEszkozTipus();
            HNPPR.Id = 41;
            HNPPR.Nev = "HNPPR";
            HNPPR.Megjegyzes = "";
            HNPPR.Hardver = "158_4_0";
            HNPPR.IsActive = true;
            HNPPR.IsDeleted = false;
            HNPPR.IsSystem = false;
            DictTipus.Add(HNPPR.Id, HNPPR);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.BEMENETEK);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.KIMENETEK);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.HOMERSEKLET);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.PAPIR_MERET);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_ERME_1);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_ERME_2);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_ERME_3);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_ERME_4);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_ERME_5);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_ERME_6);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_PAPIR_1);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_PAPIR_2);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_PAPIR_3);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_PAPIR_4);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_PAPIR_5);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CSO_PAPIR_6);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.ERME_GYUJTO);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.PAPIR_GYUJTO);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.EGYENLEG);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.FIZETENDO_PARKOLASI_DIJ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.RENDSZAM);
            // Unlike the card readers, HNPPR puts KARTYA_SZABVANY and KARTYA_SZAM in ListNaploAdat
            // rather than in ListNaploAdatSpec.
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.KARTYA_SZAM);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.VONALKOD);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.BELEPESI_AZONOSITO);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.JARMU_ID);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.KARTYA_ID);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.FIZETETT_OSSZEG);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.POTDIJ_KISZABOTT);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.POTDIJ_BEFIZETETT);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CEG_ID);
            // HNPPR and HNPPR_HOSSZ_MERO share Hardver "158_4_0". They also share five
            // ListNaploAdat values: STATUSZ_BITEK, HIBA_BYTE, RIASZTAS_BITEK, HOSSZ and
            // SICK_STATUSZ.
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.HOSSZ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.DIJ_KATEGORIA_ID);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.JOGCIM_ID);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.ELLENORIZENDO);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.RENDSZAM_DATUM_IDO);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.NYITVA);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.NYOMTATO_STATUSZ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.FIZETENDO_POTDIJ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.PAPIR_GYUJTO_DARAB);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.ERMEKEZELO_STATUSZ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.CCTALK_STATUSZ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.BENTTARTOZKODASI_IDO);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.FELHASZNALO_ID);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.SICK_STATUSZ);
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.LOGIKAI_LEPES);
            // Only this type registers STATUSZ_BITEK_2. The dictionary key is the log value Id, so
            // STATUSZ_BITEK and STATUSZ_BITEK_2 can both sit in this list only if their Ids
            // differ. Otherwise the static constructor fails.
            AddNaploAdat(HNPPR, DBEszkozNaploAdat.STATUSZ_BITEK_2);
            AddSpecNaploAdat(HNPPR, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 42 registers nine ListNaploAdat values. TRIGGER_AKTIV, TRIGGER_TICK,
            // TRIGGER_HOSSZ and AUTO appear in no other type.
            HNPPR_HOSSZ_MERO = new DBEszkozTipus();
            HNPPR_HOSSZ_MERO.Id = 42;
            HNPPR_HOSSZ_MERO.Nev = "HNPPR Hosszmérő";
            HNPPR_HOSSZ_MERO.Megjegyzes = "";
            HNPPR_HOSSZ_MERO.Hardver = "158_4_0";
            HNPPR_HOSSZ_MERO.IsActive = true;
            HNPPR_HOSSZ_MERO.IsDeleted = false;
            HNPPR_HOSSZ_MERO.IsSystem = false;
            DictTipus.Add(HNPPR_HOSSZ_MERO.Id, HNPPR_HOSSZ_MERO);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.TRIGGER_AKTIV);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.TRIGGER_TICK);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.TRIGGER_HOSSZ);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.HOSSZ);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.AUTO);
            AddNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.SICK_STATUSZ);
            AddSpecNaploAdat(HNPPR_HOSSZ_MERO, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // Id 46 is the first type that fills ListNaploAdatMeres. It has 6 ListNaploAdat
            // entries, 1 spec entry and 35 measurement entries, and TALSATIX_WEATHER_STATION at 54
            // repeats exactly the same 35.
            WEATHER_STATION = new DBEszkozTipus();
            WEATHER_STATION.Id = 46;
            WEATHER_STATION.Nev = "Meteorológiai állomás";
            WEATHER_STATION.Megjegyzes = "";
            WEATHER_STATION.Hardver = "228_1_0";
            WEATHER_STATION.IsActive = true;
            WEATHER_STATION.IsDeleted = false;
            WEATHER_STATION.IsSystem = false;
            DictTipus.Add(WEATHER_STATION.Id, WEATHER_STATION);
            AddNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddSpecNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            // Measurement values go to ListNaploAdatMeres, a third dictionary. Only the
            // weather-station types fill it.
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_1);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_2);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_3);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_4);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_5);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_BATTV);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PTEMP_C);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_AIRTC);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RH);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_SLRW);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_SLRKJ);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_T107_C);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMW);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMDRY);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMCON);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMWET);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_VW_1);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PA_US_1);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_VW_2);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PA_US_2);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_VW_3);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PA_US_3);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_WS_MS);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_WINDDIR);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RAIN_MM);
            // The 35 measurements are built as DATA_1 to DATA_5, then 20 named values from BATTV
            // to RAIN_MM, then RTIME_1 to RTIME_9 and DATA_35, which gives 5 + 20 + 9 + 1 = 35.
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_1);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_2);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_3);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_4);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_5);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_6);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_7);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_8);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_9);
            AddMeresNaploAdat(WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_35);

            // Id 54 uses HIBA_BITEK_INT and RIASZTAS_BITEK_INT where the earlier types use
            // HIBA_BYTE and RIASZTAS_BITEK. The four types at 70 to 73 do the same. Id 54
            // registers 11 ListNaploAdat entries and the same 35 measurements as Id 46.
            TALSATIX_WEATHER_STATION = new DBEszkozTipus();
            TALSATIX_WEATHER_STATION.Id = 54;
            TALSATIX_WEATHER_STATION.Nev = "TalsaTix. Meteorológiai állomás";
            TALSATIX_WEATHER_STATION.Megjegyzes = "";
            TALSATIX_WEATHER_STATION.Hardver = "215_1_0";
            TALSATIX_WEATHER_STATION.IsActive = true;
            TALSATIX_WEATHER_STATION.IsDeleted = false;
            TALSATIX_WEATHER_STATION.IsSystem = false;
            DictTipus.Add(TALSATIX_WEATHER_STATION.Id, TALSATIX_WEATHER_STATION);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.HIBA_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.RIASZTAS_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            AddSpecNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_BATTV);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PTEMP_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_AIRTC);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RH);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_SLRW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_SLRKJ);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_T107_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMDRY);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMCON);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_LWMWET);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_VW_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PA_US_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_VW_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PA_US_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_VW_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_PA_US_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_WS_MS);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_WINDDIR);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RAIN_MM);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_6);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_7);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_8);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_RTIME_9);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION, DBEszkozNaploAdat.M_CR1000_DATA_35);

            // Id 63 registers exactly what RFID_TERMINAL at 30 registers: three ListNaploAdat
            // entries and four spec entries. It does so under its own Hardver, "237_1_0".
            MUNKAIDO_TERMINAL = new DBEszkozTipus();
            MUNKAIDO_TERMINAL.Id = 63;
            MUNKAIDO_TERMINAL.Nev = "Munkaidő Terminál";
            MUNKAIDO_TERMINAL.Megjegyzes = "";
            MUNKAIDO_TERMINAL.Hardver = "237_1_0";
            MUNKAIDO_TERMINAL.IsActive = true;
            MUNKAIDO_TERMINAL.IsDeleted = false;
            MUNKAIDO_TERMINAL.IsSystem = false;
            DictTipus.Add(MUNKAIDO_TERMINAL.Id, MUNKAIDO_TERMINAL);
            AddNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.MOZGAS_JOGCIM);
            AddSpecNaploAdat(MUNKAIDO_TERMINAL, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            // From here the Ids jump to 71, 72, 73 and then back to 70. The order of registration
            // is not the order of Id.
            TALSATIX_WEATHER_STATION_KIS_NODE = new DBEszkozTipus();
            // Id 71 gives IdString "ET00071". This type and the three after it share one
            // measurement set of 48 entries. It is the 35 of Id 46 followed by 13 more, from
            // M_SZENZOR_ALLAPOT to M_CR1000_WP_2.
            TALSATIX_WEATHER_STATION_KIS_NODE.Id = 71;
            TALSATIX_WEATHER_STATION_KIS_NODE.Nev = "Meteorológiai állomás Kis Node";
            TALSATIX_WEATHER_STATION_KIS_NODE.Megjegyzes = "";
            TALSATIX_WEATHER_STATION_KIS_NODE.Hardver = "243_1_0";
            TALSATIX_WEATHER_STATION_KIS_NODE.IsActive = true;
            TALSATIX_WEATHER_STATION_KIS_NODE.IsDeleted = false;
            TALSATIX_WEATHER_STATION_KIS_NODE.IsSystem = false;
            DictTipus.Add(TALSATIX_WEATHER_STATION_KIS_NODE.Id, TALSATIX_WEATHER_STATION_KIS_NODE);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.HIBA_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.RIASZTAS_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            // The five values from LORA_PKTRSSI to RADIO_ON_TIME appear in the four types at 70 to
            // 73 and in no other type. KIS_NODE and NAGY_NODE have no GSM values, and BAZIS adds
            // GSM_STATUSZ and GSM_TERERO.
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.LORA_PKTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.LORA_CURRENTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.LORA_SNR);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.BEACONLOST);
            AddNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.RADIO_ON_TIME);
            AddSpecNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_DATA_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_DATA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_DATA_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_DATA_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_DATA_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_BATTV);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_PTEMP_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_AIRTC);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RH);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_SLRW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_SLRKJ);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_T107_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_LWMW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_LWMDRY);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_LWMCON);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_LWMWET);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_VW_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_PA_US_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_VW_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_PA_US_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_VW_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_PA_US_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_WS_MS);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_WINDDIR);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RAIN_MM);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_6);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_7);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_8);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_9);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_DATA_35);
            // Each type has its own ListNaploAdatMeres dictionary. Adding one of these extra
            // measurements to a single node type therefore leaves the other three unchanged, even
            // though the four lists are written out the same way.
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_SZENZOR_HIBA);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_AIRTC2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_RH2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_FROST);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_SZENZOR_HIBA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_T107_C_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_T107_C_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_WEC_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_WEC_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_WP_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_KIS_NODE, DBEszkozNaploAdat.M_CR1000_WP_2);
            // Id 72 gets the same ListNaploAdat, spec and measurement entries as KIS_NODE. Only
            // Id, Nev and Hardver "244_1_0" differ. There is no blank line before this block, but
            // it still starts with its own new instance.
            TALSATIX_WEATHER_STATION_NAGY_NODE = new DBEszkozTipus();
            TALSATIX_WEATHER_STATION_NAGY_NODE.Id = 72;
            TALSATIX_WEATHER_STATION_NAGY_NODE.Nev = "Meteorológiai állomás Nagy Node";
            TALSATIX_WEATHER_STATION_NAGY_NODE.Megjegyzes = "";
            TALSATIX_WEATHER_STATION_NAGY_NODE.Hardver = "244_1_0";
            TALSATIX_WEATHER_STATION_NAGY_NODE.IsActive = true;
            TALSATIX_WEATHER_STATION_NAGY_NODE.IsDeleted = false;
            TALSATIX_WEATHER_STATION_NAGY_NODE.IsSystem = false;
            DictTipus.Add(TALSATIX_WEATHER_STATION_NAGY_NODE.Id, TALSATIX_WEATHER_STATION_NAGY_NODE);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.HIBA_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.RIASZTAS_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.LORA_PKTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.LORA_CURRENTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.LORA_SNR);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.BEACONLOST);
            AddNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.RADIO_ON_TIME);
            AddSpecNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_DATA_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_DATA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_DATA_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_DATA_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_DATA_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_BATTV);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_PTEMP_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_AIRTC);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RH);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_SLRW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_SLRKJ);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_T107_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_LWMW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_LWMDRY);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_LWMCON);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_LWMWET);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_VW_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_PA_US_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_VW_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_PA_US_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_VW_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_PA_US_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_WS_MS);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_WINDDIR);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RAIN_MM);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_6);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_7);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_8);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RTIME_9);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_DATA_35);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_SZENZOR_HIBA);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_AIRTC2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_RH2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_FROST);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_SZENZOR_HIBA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_T107_C_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_T107_C_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_WEC_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_WEC_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_WP_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_NAGY_NODE, DBEszkozNaploAdat.M_CR1000_WP_2);
            // Id 73 shares Hardver "244_1_0" with NAGY_NODE and RTK_BAZIS. It has 14 ListNaploAdat
            // entries, two more than the nodes, because it adds GSM_STATUSZ and GSM_TERERO.
            TALSATIX_WEATHER_STATION_BAZIS = new DBEszkozTipus();
            TALSATIX_WEATHER_STATION_BAZIS.Id = 73;
            TALSATIX_WEATHER_STATION_BAZIS.Nev = "Meteorológiai állomás Bázis";
            TALSATIX_WEATHER_STATION_BAZIS.Megjegyzes = "";
            TALSATIX_WEATHER_STATION_BAZIS.Hardver = "244_1_0";
            TALSATIX_WEATHER_STATION_BAZIS.IsActive = true;
            TALSATIX_WEATHER_STATION_BAZIS.IsDeleted = false;
            TALSATIX_WEATHER_STATION_BAZIS.IsSystem = false;
            DictTipus.Add(TALSATIX_WEATHER_STATION_BAZIS.Id, TALSATIX_WEATHER_STATION_BAZIS);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.HIBA_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.RIASZTAS_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.GPS_SEBESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.GPS_MUHOLDAK_SZAMA);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.GPS_SZELESSEG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.GPS_HOSSZUSAG);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.LORA_PKTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.LORA_CURRENTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.LORA_SNR);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.BEACONLOST);
            AddNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.RADIO_ON_TIME);
            AddSpecNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_BATTV);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_PTEMP_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_AIRTC);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RH);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_SLRW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_SLRKJ);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_T107_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMDRY);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMCON);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMWET);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_VW_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_PA_US_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_VW_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_PA_US_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_VW_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_PA_US_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_WS_MS);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_WINDDIR);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RAIN_MM);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_6);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_7);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_8);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_9);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_35);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_SZENZOR_HIBA);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_AIRTC2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_RH2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_FROST);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_SZENZOR_HIBA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_T107_C_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_T107_C_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_WEC_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_WEC_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_WP_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_BAZIS, DBEszkozNaploAdat.M_CR1000_WP_2);
            // Id 70 gives IdString "ET00070". It has 8 ListNaploAdat entries, with neither the GSM
            // values nor the GPS values of the other three, and it has the same 48 measurements.
            TALSATIX_WEATHER_STATION_RTK_BAZIS = new DBEszkozTipus();
            TALSATIX_WEATHER_STATION_RTK_BAZIS.Id = 70;
            TALSATIX_WEATHER_STATION_RTK_BAZIS.Nev = "Meteorológiai állomás RTK Bázis";
            TALSATIX_WEATHER_STATION_RTK_BAZIS.Megjegyzes = "";
            TALSATIX_WEATHER_STATION_RTK_BAZIS.Hardver = "244_1_0";
            TALSATIX_WEATHER_STATION_RTK_BAZIS.IsActive = true;
            TALSATIX_WEATHER_STATION_RTK_BAZIS.IsDeleted = false;
            TALSATIX_WEATHER_STATION_RTK_BAZIS.IsSystem = false;
            DictTipus.Add(TALSATIX_WEATHER_STATION_RTK_BAZIS.Id, TALSATIX_WEATHER_STATION_RTK_BAZIS);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.HIBA_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.RIASZTAS_BITEK_INT);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.LORA_PKTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.LORA_CURRENTRSSI);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.LORA_SNR);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.BEACONLOST);
            AddNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.RADIO_ON_TIME);
            AddSpecNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_BATTV);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_PTEMP_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_AIRTC);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RH);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_SLRW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_SLRKJ);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_T107_C);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMW);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMDRY);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMCON);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_LWMWET);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_VW_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_PA_US_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_VW_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_PA_US_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_VW_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_PA_US_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_WS_MS);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_WINDDIR);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RAIN_MM);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_4);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_5);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_6);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_7);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_8);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RTIME_9);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_DATA_35);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_SZENZOR_HIBA);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_AIRTC2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_RH2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_FROST);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_SZENZOR_ALLAPOT_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_SZENZOR_HIBA_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_T107_C_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_T107_C_3);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_WEC_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_WEC_2);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_WP_1);
            AddMeresNaploAdat(TALSATIX_WEATHER_STATION_RTK_BAZIS, DBEszkozNaploAdat.M_CR1000_WP_2);

            // Id 12 is registered long after the neighbouring Ids. Its last three ListNaploAdat
            // entries, FIFO_CNT, MSG and GSM_SOCKET_READY, are registered by no other type.
            GSM_ATJELZO = new DBEszkozTipus();
            GSM_ATJELZO.Id = 12;
            GSM_ATJELZO.Nev = "GSM Atjelzo";
            GSM_ATJELZO.Megjegyzes = "";
            GSM_ATJELZO.Hardver = "210_1_0";
            GSM_ATJELZO.IsActive = true;
            GSM_ATJELZO.IsDeleted = false;
            GSM_ATJELZO.IsSystem = false;
            DictTipus.Add(GSM_ATJELZO.Id, GSM_ATJELZO);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.FIFO_CNT);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.MSG);
            AddNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.GSM_SOCKET_READY);
            AddSpecNaploAdat(GSM_ATJELZO, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
            

            // This type registers no log values, so all three of its lists stay empty.
            ADAGOLO = new DBEszkozTipus();
            // Id 77 gives IdString "ET00077". Code that looks up a log value for this type finds
            // an empty dictionary, not null, because the constructor already created all three.
            ADAGOLO.Id = 77;
            ADAGOLO.Nev = "Adagoló";
            ADAGOLO.Megjegyzes = "";
            ADAGOLO.Hardver = "257_1_0";
            ADAGOLO.IsActive = true;
            ADAGOLO.IsDeleted = false;
            ADAGOLO.IsSystem = false;
            DictTipus.Add(ADAGOLO.Id, ADAGOLO);

            // Ids 88 to 93 repeat the pattern of 34 to 39 with "PIN" in Nev. Their ListNaploAdat
            // and spec entries are identical to those of the earlier run.
            RFID_READER4PIN_125KHZ = new DBEszkozTipus();
            RFID_READER4PIN_125KHZ.Id = 88;
            RFID_READER4PIN_125KHZ.Nev = "Kártya olvasó - PIN - 125 Khz";
            RFID_READER4PIN_125KHZ.Megjegyzes = "";
            RFID_READER4PIN_125KHZ.Hardver = "266_1_0";
            RFID_READER4PIN_125KHZ.IsActive = true;
            RFID_READER4PIN_125KHZ.IsDeleted = false;
            RFID_READER4PIN_125KHZ.IsSystem = false;
            DictTipus.Add(RFID_READER4PIN_125KHZ.Id, RFID_READER4PIN_125KHZ);
            AddNaploAdat(RFID_READER4PIN_125KHZ, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4PIN_125KHZ, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4PIN_125KHZ, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4PIN_MIFARE = new DBEszkozTipus();
            RFID_READER4PIN_MIFARE.Id = 89;
            RFID_READER4PIN_MIFARE.Nev = "Kártya olvasó - PIN - Mifare";
            RFID_READER4PIN_MIFARE.Megjegyzes = "";
            RFID_READER4PIN_MIFARE.Hardver = "266_1_0";
            RFID_READER4PIN_MIFARE.IsActive = true;
            RFID_READER4PIN_MIFARE.IsDeleted = false;
            RFID_READER4PIN_MIFARE.IsSystem = false;
            DictTipus.Add(RFID_READER4PIN_MIFARE.Id, RFID_READER4PIN_MIFARE);
            AddNaploAdat(RFID_READER4PIN_MIFARE, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4PIN_MIFARE, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4PIN_MIFARE, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4PIN_MIFARE, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4PIN_MIFARE, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4PIN_MIFARE, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4PIN_125KHZ_MIFARE = new DBEszkozTipus();
            RFID_READER4PIN_125KHZ_MIFARE.Id = 90;
            // This Nev writes "125Khz" with no space, while Id 88 writes "125 Khz". These names
            // also differ in spacing from Ids 36 to 39, so text matching across the two runs must
            // allow for it.
            RFID_READER4PIN_125KHZ_MIFARE.Nev = "Kártya olvasó - PIN - 125Khz, Mifare";
            RFID_READER4PIN_125KHZ_MIFARE.Megjegyzes = "";
            RFID_READER4PIN_125KHZ_MIFARE.Hardver = "266_1_0";
            RFID_READER4PIN_125KHZ_MIFARE.IsActive = true;
            RFID_READER4PIN_125KHZ_MIFARE.IsDeleted = false;
            RFID_READER4PIN_125KHZ_MIFARE.IsSystem = false;
            DictTipus.Add(RFID_READER4PIN_125KHZ_MIFARE.Id, RFID_READER4PIN_125KHZ_MIFARE);
            AddNaploAdat(RFID_READER4PIN_125KHZ_MIFARE, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4PIN_125KHZ_MIFARE, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4PIN_125KHZ_MIFARE, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_MIFARE, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_MIFARE, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_MIFARE, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4PIN_TIRIS = new DBEszkozTipus();
            RFID_READER4PIN_TIRIS.Id = 91;
            RFID_READER4PIN_TIRIS.Nev = "Kártya olvasó - PIN - Tiris";
            RFID_READER4PIN_TIRIS.Megjegyzes = "";
            RFID_READER4PIN_TIRIS.Hardver = "266_1_0";
            RFID_READER4PIN_TIRIS.IsActive = true;
            RFID_READER4PIN_TIRIS.IsDeleted = false;
            RFID_READER4PIN_TIRIS.IsSystem = false;
            DictTipus.Add(RFID_READER4PIN_TIRIS.Id, RFID_READER4PIN_TIRIS);
            AddNaploAdat(RFID_READER4PIN_TIRIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4PIN_TIRIS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4PIN_TIRIS, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4PIN_TIRIS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4PIN_TIRIS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4PIN_TIRIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4PIN_125KHZ_TIRIS = new DBEszkozTipus();
            RFID_READER4PIN_125KHZ_TIRIS.Id = 92;
            RFID_READER4PIN_125KHZ_TIRIS.Nev = "Kártya olvasó - PIN - 125Khz, Tiris";
            RFID_READER4PIN_125KHZ_TIRIS.Megjegyzes = "";
            RFID_READER4PIN_125KHZ_TIRIS.Hardver = "266_1_0";
            RFID_READER4PIN_125KHZ_TIRIS.IsActive = true;
            RFID_READER4PIN_125KHZ_TIRIS.IsDeleted = false;
            RFID_READER4PIN_125KHZ_TIRIS.IsSystem = false;
            DictTipus.Add(RFID_READER4PIN_125KHZ_TIRIS.Id, RFID_READER4PIN_125KHZ_TIRIS);
            AddNaploAdat(RFID_READER4PIN_125KHZ_TIRIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4PIN_125KHZ_TIRIS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4PIN_125KHZ_TIRIS, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_TIRIS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_TIRIS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_TIRIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            RFID_READER4PIN_125KHZ_MIFARE_TIRIS = new DBEszkozTipus();
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.Id = 93;
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.Nev = "Kártya olvasó - PIN - 125Khz, Mifare, Tiris";
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.Megjegyzes = "";
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.Hardver = "266_1_0";
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.IsActive = true;
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.IsDeleted = false;
            RFID_READER4PIN_125KHZ_MIFARE_TIRIS.IsSystem = false;
            DictTipus.Add(RFID_READER4PIN_125KHZ_MIFARE_TIRIS.Id, RFID_READER4PIN_125KHZ_MIFARE_TIRIS);
            AddNaploAdat(RFID_READER4PIN_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.STATUSZ_BITEK);
            AddNaploAdat(RFID_READER4PIN_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.HIBA_BYTE);
            AddNaploAdat(RFID_READER4PIN_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.RIASZTAS_BITEK);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.KARTYA_SZAM);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.KARTYA_SZABVANY);
            AddSpecNaploAdat(RFID_READER4PIN_125KHZ_MIFARE_TIRIS, DBEszkozNaploAdat.ADAT_HEX_STRING_250);

            // This type has no log values and keeps the empty DataList.
            CALNETIA_METEOROLOGIA = new DBEszkozTipus();
            // Id 96, with Hardver "0_0_3", continues the "0_0_n" values used by Ids 0, 5 and 7.
            CALNETIA_METEOROLOGIA.Id = 96;
            CALNETIA_METEOROLOGIA.Nev = "CALNETIA Meteorologia";
            CALNETIA_METEOROLOGIA.Megjegyzes = "";
            CALNETIA_METEOROLOGIA.Hardver = "0_0_3";
            CALNETIA_METEOROLOGIA.IsActive = true;
            CALNETIA_METEOROLOGIA.IsDeleted = false;
            CALNETIA_METEOROLOGIA.IsSystem = false;
            DictTipus.Add(CALNETIA_METEOROLOGIA.Id, CALNETIA_METEOROLOGIA);
            

            // Id 145 gets its preset DataList from the same factory as KULLANCS. SetXmlFromRow
            // maps only Ids 2 and 4 to presets, so a row with ID 145 and an empty XML ends up with
            // an empty DataList instead.
            E_KULLANCS = new DBEszkozTipus();
            E_KULLANCS.Id = 145;
            E_KULLANCS.Nev = "eKullancs";
            E_KULLANCS.Megjegyzes = "Mobil nyomkövető eszköz GPS-el, GPRS kapcsolattal, mozgásérzékelővel, saját belső akkumulátorral. Kommunikáció típusa: TCP/IP. Eletromos kerékpárokhoz.";
            // "174_1_2" differs from KULLANCS's "174_1_1" only in its last part.
            E_KULLANCS.Hardver = "174_1_2";
            E_KULLANCS.IsActive = true;
            E_KULLANCS.IsDeleted = false;
            E_KULLANCS.IsSystem = false;
            E_KULLANCS.DataList = KullancsLogType.GetDefaultDataList();
            DictTipus.Add(E_KULLANCS.Id, E_KULLANCS);


            // Id 150 is the highest registered. IdString for it is "ET00150".
            TALSATIX_BSSD = new DBEszkozTipus();
            // Id 150 registers 57 ListNaploAdat entries, the most of any type, and only
            // ADAT_HEX_STRING_250 as its spec entry. GSM_TERERO, GSM_STATUSZ, TAPFESZULTSEG and
            // AKKU_SZINT_SZAZALEK also appear in other types. All its other values appear only
            // here.
            TALSATIX_BSSD.Id = 150;
            TALSATIX_BSSD.Nev = "Szerverfelügyeleti eszköz";
            TALSATIX_BSSD.Megjegyzes = "Szerverfelügyeleti eszköz";
            TALSATIX_BSSD.Hardver = "277_1_0";
            TALSATIX_BSSD.IsActive = true;
            TALSATIX_BSSD.IsDeleted = false;
            TALSATIX_BSSD.IsSystem = false;
            DictTipus.Add(TALSATIX_BSSD.Id, TALSATIX_BSSD);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.INPUT_RIASZRAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.SHT_PARATARTALOM_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.SHT_HOMERSEKLET_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DOOR_RASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.PING_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.CHARGE_ERROR_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.POWER_ERROR_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.RTC_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.EEPROM_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.FLASH_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.STS_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.SHT_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.TAVOLSAGMERO_HIBA);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.INPUT_ALLAPOT_BITEK);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.OUTPUT_ALLAPOT_BITEK);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.SHT_ENABLED);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_ENABLED);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_MODULOK_MEGLETE);
            // The eight UNACKNOWLEDGED_ values match the eight values at the top of this block,
            // one for each. Each is still a separate dictionary key, so every one of them must
            // have its own log value Id.
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_INPUT_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_DS_HOMERSEKLET_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_SHT_PARATARTALOM_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_SHT_HOMERSEKLET_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_DOOR_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_PING_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_CHARGE_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.UNACKNOWLEDGED_POWER_RIASZTAS);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.LAN_TCP_ALLAPOT_BITEK);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.LAN_UDP_ALLAPOT_BITEK);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.LAN_UHTTPD_ALLAPOT_BITEK);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.GSM_TERERO);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.GSM_STATUSZ);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.AJTO_TAVOLSAG);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.TAPFESZULTSEG);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.AKKU_SZINT_SZAZALEK);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.MCU_HOMERSEKLET);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.STS_SZENZOR_HOMERSEKLET);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.SHT_HOMERSEKLET);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.SHT_PARATARTALOM);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_1);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_2);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_3);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_4);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_5);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_6);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_7);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.DS_HOMERSEKLET_8);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_1);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_2);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_3);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_4);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_5);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_6);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_7);
            AddNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ORNO_ARAMEROSSEG_8);
            // Every type in this constructor that registers any log value also puts
            // ADAT_HEX_STRING_250 in its spec list, and this type follows that pattern.
            AddSpecNaploAdat(TALSATIX_BSSD, DBEszkozNaploAdat.ADAT_HEX_STRING_250);
        }

        /// <summary>
        /// Returns the display name for a type Id, or "Ismeretlen" for any Id not in DictTipus,
        /// negative values included. It never throws for a missing key.
        /// </summary>
        public static string GetTipusNev ( int tipus )
        {
            // ContainsKey followed by the indexer looks the key up twice. For Id 22 this returns
            // "SMS küldő", and for 10 it returns "Ismeretlen". A DBEszkozTipus built from a row is
            // found only if something has added it to DictTipus.
            if ( DictTipus.ContainsKey( tipus ) ) return DictTipus[ tipus ].Nev; else return "Ismeretlen";
        }

        /// <summary>
        /// Keyed by the log value's Id. Dictionary.Add throws ArgumentException if the same value
        /// is registered twice for one type.
        /// </summary>
        private static void AddNaploAdat( DBEszkozTipus et, DBEszkozNaploAdat eszkozNaploAdat )
        {
            // The target dictionary is created in the instance constructor, so this relies on et
            // having been built through it.
            et.ListNaploAdat.Add( eszkozNaploAdat.Id, eszkozNaploAdat );
        }

        /// <summary>
        /// Same rule as AddNaploAdat, applied to the spec list. A duplicate within
        /// ListNaploAdatSpec throws.
        /// </summary>
        private static void AddSpecNaploAdat( DBEszkozTipus et, DBEszkozNaploAdat eszkozNaploAdat )
        {
            // A null et throws NullReferenceException when ListNaploAdatSpec is read, and a null
            // eszkozNaploAdat throws when its Id is read. Inside the static constructor either one
            // surfaces as TypeInitializationException.
            et.ListNaploAdatSpec.Add( eszkozNaploAdat.Id, eszkozNaploAdat );
        }

        /// <summary>
        /// Same rule again, applied to the measurement list. A duplicate within ListNaploAdatMeres
        /// throws.
        /// </summary>
        private static void AddMeresNaploAdat(DBEszkozTipus et, DBEszkozNaploAdat eszkozNaploAdat)
        {
            // The measurement list uses the same key as the other two, so one value could be in
            // ListNaploAdatMeres and ListNaploAdat at the same time. In the static constructor no
            // M_CR1000 value is placed in ListNaploAdat.
            et.ListNaploAdatMeres.Add(eszkozNaploAdat.Id, eszkozNaploAdat);
        }

        /// <summary>
        /// Every collection is created here, so the Add helpers and DataList calls never meet a
        /// null list on a fresh instance. IsDeletedString starts as "" and becomes "Igen" or "Nem"
        /// only once IsDeleted is assigned.
        /// </summary>
        public DBEszkozTipus()
        {
            // The value 0 matches the field default, so this raises no change notice but does set
            // IdString to "ET00000".
            Id = 0;
            // Nev, Megjegyzes and Hardver start as "" rather than null. ToString and ToStringAll
            // therefore return text for a new instance, and a later assignment of "" raises no
            // change notice.
            Nev = "";
            Megjegyzes = "";
            Hardver = "";
            // IsDeletedString is set directly, not through IsDeleted. _isDeleted keeps its default
            // of false while the text stays empty.
            IsDeletedString = "";
            // These three dictionaries are new for each instance. The static entries fill them
            // through the Add helpers, while instances from a DataRow or from Copy keep them
            // empty.
            ListNaploAdat = new Dictionary<int, DBEszkozNaploAdat>();
            ListNaploAdatSpec = new Dictionary<int, DBEszkozNaploAdat>();
            ListNaploAdatMeres = new Dictionary<int, DBEszkozNaploAdat>();
            // LoadFromXml fills this DataList during SetXmlFromRow. The static blocks for
            // KULLANCS, KULLANCS2 and E_KULLANCS replace it outright.
            DataList = new DataList();
        }

        /// <summary>
        /// Chaining to this() must happen first, because SetXmlFromRow needs DataList to exist. The
        /// Set calls run in this order so that Id is known before SetXmlFromRow picks defaults by
        /// Id.
        /// </summary>
        public DBEszkozTipus(DataRow dr)
            : this()
        {
            // If SetIdFromRow throws, the constructor fails before any other column is read.
            SetIdFromRow(dr);
            SetNevFromRow(dr);
            SetMegjegyzesFromRow(dr);
            SetHardverFromRow(dr);
            // IsSystem has no column here and the row path never sets it. Every row-built type,
            // even one with ID 0, has IsSystem false.
            SetIsActiveFromRow(dr);
            SetIsDeletedFromRow(dr);
            // SetXmlFromRow runs last. It may replace DataList entirely, so any change made to
            // DataList before this call would be lost whenever the loaded list turns out empty.
            SetXmlFromRow(dr);
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it without touching DictTipus.
        /// Dictionary does not promise any enumeration order, so the order is not by Id.
        /// </summary>
        public static List<DBEszkozTipus> GetEszkozTipusok()
        {
            // The list is shallow: its elements are the same instances that DictTipus holds.
            // Changing a property on an element changes the catalogue entry for every caller.
            return new List<DBEszkozTipus>( DictTipus.Values );
        }

        /// <summary>
        /// Remove compares by reference against the static RENDSZER instance. A copy with Id 0 made
        /// through Copy would not be removed. The removal works on a fresh list, so DictTipus keeps
        /// the system entry.
        /// </summary>
        public static List<DBEszkozTipus> GetNemRendszerEszkozTipusok ()
        {
            List<DBEszkozTipus> DictList = GetEszkozTipusok();
            // Remove takes out at most one element. It returns false without throwing if RENDSZER
            // is not in the list, for example after a caller has removed or replaced key 0 in
            // DictTipus.
            DictList.Remove( RENDSZER );
            return DictList;
        }

        #region Properties
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                // IdString is recomputed on every set, even when the Id is unchanged. The "00000"
                // format pads to five digits: 42 gives "ET00042". Values over 99999 get more
                // digits, and -5 gives "ET-00005".
                IdString = String.Format( "ET{0}", value.ToString( "00000" ) );
                // The change notice for Id fires only on a real change, although IdString may
                // still raise its own notice.
                if ( value != _id )
                {
                    // _id is written before OnPropertyChanged, so a handler that reads Id sees the
                    // new value. IdString, set earlier in this setter, is already current as well.
                    _id = value;
                    OnPropertyChanged( "Id" );
                }
            }
        }

        private string _idString;
        public string IdString
        {
            get { return _idString; }
            set
            {
                // != on strings compares by value, so assigning an equal string that is a
                // different object raises no notice.
                if ( _idString != value )
                {
                    _idString = value;
                    OnPropertyChanged( "IdString" );
                }
            }
        }

        private string _nev;
        public string Nev
        {
            get { return _nev; }
            set
            {
                // Same compare-then-notify pattern as IdString. A null assignment is accepted, and
                // ToString would then return null.
                if ( _nev != value )
                {
                    _nev = value;
                    OnPropertyChanged( "Nev" );
                }
            }
        }

        private string _hardver;
        public string Hardver
        {
            get { return _hardver; }
            set
            {
                // Hardver is stored as given, with no format check. The static entries use three
                // underscore-separated parts, but nothing here requires that.
                if ( _hardver != value )
                {
                    _hardver = value;
                    OnPropertyChanged( "Hardver" );
                }
            }
        }

        private string _megjegyzes;
        public string Megjegyzes
        {
            get { return _megjegyzes; }
            set
            {
                if ( _megjegyzes != value )
                {
                    _megjegyzes = value;
                    OnPropertyChanged( "Megjegyzes" );
                }
            }
        }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Row loading sets this from AKTIV, and every static entry sets it to true.
                // Nothing in this class filters on IsActive, so GetEszkozTipusok also returns
                // inactive entries.
                if ( _isActive != value )
                {
                    _isActive = value;
                    OnPropertyChanged( "IsActive" );
                }
            }
        }

        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                // The text form is written on every assignment, before the equality check.
                // Assigning false to a fresh instance therefore still changes IsDeletedString from
                // "" to "Nem".
                if ( value ) IsDeletedString = "Igen"; else IsDeletedString = "Nem";
                // The IsDeletedString notice fires before the IsDeleted notice, so a handler for
                // IsDeleted already sees the matching text.
                if ( _isDeleted != value )
                {
                    _isDeleted = value;
                    OnPropertyChanged( "IsDeleted" );
                }
            }
        }

        private string _isDeletedString;
        public string IsDeletedString
        {
            get { return _isDeletedString; }
            set
            {
                // The public setter lets IsDeletedString be written out of step with IsDeleted.
                // The next assignment to IsDeleted overwrites it again.
                if ( _isDeletedString != value )
                {
                    _isDeletedString = value;
                    OnPropertyChanged( "IsDeletedString" );
                }
            }
        }

        private bool _isSystem;
        public bool IsSystem
        {
            get { return _isSystem; }
            set
            {
                // Refresh copies this flag, so a Copy of RENDSZER carries true.
                // GetNemRendszerEszkozTipusok tests the instance itself, not this flag.
                if ( _isSystem != value )
                {
                    _isSystem = value;
                    OnPropertyChanged( "IsSystem" );
                }
            }
        }

        /// <summary>
        /// DataList is replaced wholesale in SetXmlFromRow when empty, so do not keep a reference
        /// to an earlier DataList across a load.
        /// </summary>
        public DataList DataList { get; set; }
        /// <summary>
        /// These lists are public fields keyed by log value Id. Writing to them on the static
        /// instances affects every user of those instances.
        /// </summary>
        public Dictionary<int, DBEszkozNaploAdat> ListNaploAdat;
        public Dictionary<int, DBEszkozNaploAdat> ListNaploAdatSpec;
        /// <summary>
        /// Only the types at Ids 46, 54 and 70 to 73 have entries in ListNaploAdatMeres. For every
        /// other type it is an empty dictionary, not null.
        /// </summary>
        public Dictionary<int, DBEszkozNaploAdat> ListNaploAdatMeres;
        #endregion

        #region DataRow konvertálás

        /// <summary>
        /// int.Parse throws FormatException when the column holds DBNull, because its ToString is
        /// empty, or holds any non-numeric text. It throws ArgumentException if the row has no "ID"
        /// column.
        /// </summary>
        public void SetIdFromRow(DataRow dr)
        {
            // int.Parse uses the current culture. A value of "42" gives Id 42 and IdString
            // "ET00042", while text with a decimal separator throws FormatException.
            Id = int.Parse(dr["ID"].ToString());
        }

        public void SetNevFromRow(DataRow dr)
        {
            // The third argument is the fallback passed to DataRowValue.GetRowValue. Because ""
            // equals the constructor value, a row that yields it raises no Nev notice.
            Nev = DataRowValue.GetRowValue(dr, "NEV", "");
        }

        public void SetMegjegyzesFromRow(DataRow dr)
        {
            Megjegyzes = DataRowValue.GetRowValue(dr, "MEGJEGYZES", "");
        }

        public void SetHardverFromRow(DataRow dr)
        {
            // Hardver is read as text and is not compared with the static entries, so a row may
            // carry any Hardver for a given ID.
            Hardver = DataRowValue.GetRowValue(dr, "HARDVER", "");
        }

        public void SetIsActiveFromRow(DataRow dr)
        {
            // Any positive AKTIV value counts as active. A value of 0, a negative value, or the
            // fallback 0 when the value is missing gives false.
            IsActive = DataRowValue.GetRowValue(dr, "AKTIV", (short)0) > 0 ? true : false;
        }

        public void SetIsDeletedFromRow(DataRow dr)
        {
            // Read the same way as AKTIV. A positive "D" marks the row deleted, and also sets
            // IsDeletedString through the IsDeleted setter.
            IsDeleted = DataRowValue.GetRowValue(dr, "D", (short)0) > 0 ? true : false;
        }

        /// <summary>
        /// A missing XML value falls back to "&lt;XML /&gt;", an empty root, which yields an empty
        /// DataList. LoadXml throws XmlException on malformed text.
        /// </summary>
        public void SetXmlFromRow(DataRow dr)
        {
            // A new document is built on every call, so nothing from an earlier row carries over
            // into this parse.
            XmlExtendedDocument xml = new XmlExtendedDocument(false);
            xml.LoadXml(DataRowValue.GetRowValue(dr, "XML", "<XML />"));

            // LoadFromXml passes the "XML" root to DataList.LoadFromXml, which fills the DataList
            // created by the constructor. The emptiness test below runs after that load.
            this.LoadFromXml(xml);

            //Ha ürese az adatlista, azokat behúzza.
            if (this.DataList.DataCount == 0)
            {
                // The empty-list fallback chooses by Id. Ids 2 and 4 receive the same preset lists
                // as the static KULLANCS and KULLANCS2 entries, and every other Id gets a new,
                // empty DataList.
                switch (this.Id)
                {
                    // In the DataRow constructor, Id is set from the row before this method runs,
                    // so the switch sees the row's ID. Called on its own, SetXmlFromRow uses
                    // whatever Id the instance already has.
                    case 2: //Kullancs
                        this.DataList = KullancsLogType.GetDefaultDataList();
                        break;
                    case 4: //Kullancs2
                        this.DataList = Kullancs2LogType.GetDefaultDataList();
                        break;
                    // The default branch replaces the loaded empty DataList with another new one.
                    // After this method, whenever the loaded list was empty, DataList is no longer
                    // the object the constructor created.
                    default:
                        this.DataList = new DataList();
                        break;
                }
                xml = this.SaveToXml();
            }
        }
        #endregion

        /// <summary>
        /// The name is used as the display text, so an empty Nev shows as an empty entry.
        /// </summary>
        public override string ToString()
        {
            // The text is Nev, not IdString. No two static entries share a Nev, so each one shows
            // distinct text.
            return Nev;
        }

        public string ToStringAll()
        {
            // For TALSATIX_BSSD this gives "ID: ET00150; Nev: Szerverfelügyeleti eszköz; ", ending
            // with a space after the last semicolon.
            return String.Format("ID: {0}; Nev: {1}; ", IdString, Nev);
        }

        #region XML
        /// <summary>
        /// A null document leaves DataList as it was. The "as" cast gives null if the root is
        /// missing or is not an XmlExtendedElement, and that null is passed on to
        /// DataList.LoadFromXml.
        /// </summary>
        public void LoadFromXml(XmlExtendedDocument xml)
        {
            if (xml == null) return;
            // SelectSingleNode with "XML" looks only at the document's top level. An element named
            // XML nested deeper is not found, and rootElement is then null.
            XmlExtendedElement rootElement = xml.SelectSingleNode("XML") as XmlExtendedElement;

            // This call needs a non-null DataList. Both constructors set one, and it stays
            // non-null unless a caller assigns null through the public setter.
            DataList.LoadFromXml(rootElement);
        }

        /// <summary>
        /// Builds a fresh document with a single "XML" root holding the DataList. This is the same
        /// shape that LoadFromXml and the row default "&lt;XML /&gt;" expect.
        /// </summary>
        public XmlExtendedDocument SaveToXml()
        {
            XmlExtendedDocument xml = new XmlExtendedDocument(false);
            // The "as" cast gives null if AddNodeWithPath returns anything other than an
            // XmlExtendedElement, and that null would be passed to DataList.SaveToXml.
            XmlExtendedElement rootElement = xml.AddNodeWithPath("XML") as XmlExtendedElement;

            //Betjátssza többi adatot
            DataList.SaveToXml(rootElement);

            // Each call returns a new document. The caller owns it, and this class keeps no
            // reference to it.
            return xml;
        }
        #endregion

        /// <summary>
        /// Copies the listed properties from et onto this instance, so change notices fire only for
        /// values that differ. The three log value dictionaries are not part of this copy, and
        /// DataList is merged through its own Refresh.
        /// </summary>
        public void Refresh(DBEszkozTipus et)
        {
            // Id is copied first, and its setter also rewrites IdString. For et.Id 54, IdString
            // becomes "ET00054". A null et throws NullReferenceException here, before anything is
            // copied.
            this.Id = et.Id;
            this.Nev = et.Nev;
            this.Hardver = et.Hardver;
            this.Megjegyzes = et.Megjegyzes;
            this.IsActive = et.IsActive;
            // Assigning IsDeleted also sets IsDeletedString to "Igen" or "Nem", even when
            // et.IsDeletedString was "". The text form of et is never copied directly.
            this.IsDeleted = et.IsDeleted;
            this.IsSystem = et.IsSystem;
            // This instance keeps its own DataList object and passes et.DataList to
            // DataList.Refresh. It does not take over et's reference.
            this.DataList.Refresh( et.DataList);
        }

        /// <summary>
        /// Builds a separate instance from the default constructor and fills it through Refresh.
        /// The copy starts with empty log value dictionaries and its own DataList, and it does not
        /// share the static instance.
        /// </summary>
        public DBEszkozTipus Copy ()
        {
            // The default constructor gives the copy IdString "ET00000", empty text fields and
            // empty log value dictionaries. Refresh then overwrites every property it copies.
            DBEszkozTipus newItem = new DBEszkozTipus();
            // For a copy of RENDSZER, Refresh sets Id 0, which raises no change notice because the
            // copy already has 0, and it sets IsSystem to true.
            newItem.Refresh( this );
            return newItem;
        }
    }
}
