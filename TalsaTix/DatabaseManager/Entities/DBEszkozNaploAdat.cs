/*
 * Describes each logged device value as a descriptor with a numeric id, a display name, a DataRow
 * column name and a column type, and holds a static catalogue of those descriptors. A descriptor's
 * FromRow reads its own column from a row, converts the text according to the column type's Id,
 * and stores the converted object in Ertek and its string form in ErtekString. Flag values become
 * one of two circle characters, both in FromRow and in FromBool; StaticFromBool does the same
 * mapping for a loose object without touching any instance. The static fields are shared instances
 * with public setters, so calling FromRow or FromBool on one of them changes it for every caller
 * that uses that field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Threading;

using TalsaTix.Classes;



namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// Each instance pairs one column description with the last value read for it; the descriptor
    /// fields and the value fields live on the same object, so reading a new row overwrites the
    /// previous value.
    /// </summary>
    public class DBEszkozNaploAdat : EntityBase
    {
        /// <summary>
        /// Stored in Ertek for a true flag: FromRow uses it for the cell text "T", FromBool and
        /// StaticFromBool use it for true. It is a char, so ErtekString becomes a one-character
        /// string.
        /// </summary>
        public const char TELI_KARIKA = '●';
        /// <summary>
        /// Default Ertek from the parameterless constructor, and the value for false or for any
        /// flag text other than "T". Because FromRow skips null and empty cells, a descriptor that
        /// never got a value still holds this mark.
        /// </summary>
        public const char URES_KARIKA = '◌';
        /// <summary>
        /// Every static descriptor passes an explicit id, a display text, the column name FromRow
        /// will index the row with, and an AdatbazisTipus whose Id later picks the parse branch.
        /// Ids climb from here with gaps, e.g. none of these descriptors uses 6, and nothing in the
        /// class checks ids for uniqueness.
        /// </summary>
        public static DBEszkozNaploAdat ADAT_HEX_STRING_250 = new DBEszkozNaploAdat(1, "Adat (hex)", "ADAT_STRING", AdatbazisTipus.STRING_250);


        /// <summary>
        /// These four share the CHAR type; which FromRow branch they take is decided by the Id that
        /// AdatbazisTipus.CHAR carries.
        /// </summary>
        public static DBEszkozNaploAdat MOZGAS_RIASZTAS = new DBEszkozNaploAdat(2, "Mozgás riasztás", "MOZGAS_RIASZTAS", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat TAPFESZULTSEG_MEGVALTOZOTT_RIASZTAS = new DBEszkozNaploAdat(3, "Tápfeszültség megváltozott", "TAPFESZULTSEG_RIASZTAS", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat HIVAS_RIASZTAS = new DBEszkozNaploAdat(4, "Hívás riasztás", "HIVAS_RIASZTAS", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat PANIK_RIASZTAS = new DBEszkozNaploAdat(5, "Pánik riasztás", "PANIK_RIASZTAS", AdatbazisTipus.CHAR);

        /// <summary>
        /// Reads column HIBA_BYTE as BYTE; HIBA_BITEK_INT further down reads the same column name
        /// as INT32, so the two descriptors differ only in id and in the parse branch FromRow
        /// takes.
        /// </summary>
        public static DBEszkozNaploAdat HIBA_BYTE = new DBEszkozNaploAdat(7, "Hiba", "HIBA_BYTE", AdatbazisTipus.BYTE);
        /// <summary>
        /// From here through WATCHDOG_JELZES every descriptor is a CHAR-typed single value, each
        /// read from its own column named like the field.
        /// </summary>
        public static DBEszkozNaploAdat GSZENZOR_HIBA = new DBEszkozNaploAdat(8, "G szenzor hiba", "G_SZENZOR_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat RTC_HIBA = new DBEszkozNaploAdat(9, "RTC hiba", "RTC_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat SD_KARTYA_HIBA = new DBEszkozNaploAdat(10, "SD kártya hiba", "SD_KARTYA_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat W1_HOMERO_HIBA = new DBEszkozNaploAdat(11, "W1 hőmérő hiba", "W1_HOMERO_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat GPS_HIBA = new DBEszkozNaploAdat(12, "GPS hiba", "GPS_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat GSM_HIBA = new DBEszkozNaploAdat(13, "GSM hiba", "GSM_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat FLASH_HIBA = new DBEszkozNaploAdat(14, "Flash hiba", "FLASH_HIBA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat TAP = new DBEszkozNaploAdat(15, "Táp", "TAP", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat GSM_BEKAPCSOLVA = new DBEszkozNaploAdat(16, "GSM bekapcsolva", "GSM_BEKAPCSOLVA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat GSM_KAPCSOLAT_AKTIV = new DBEszkozNaploAdat(17, "GSM kapcsolat aktív", "GSM_KAPCSOLAT_AKTIV", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat GPRS_KAPCSOLAT_AKTIV = new DBEszkozNaploAdat(18, "GPRS kapcsolat aktív", "GPRS_KAPCSOLAT_AKTIV", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat GPS_VALOS = new DBEszkozNaploAdat(19, "GPS valós", "GPS_VALOS", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat RFID_BEKAPCSOLVA = new DBEszkozNaploAdat(20, "RFID bekapcsolva", "RFID_BEKAPCSOLVA", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat MOZGAS = new DBEszkozNaploAdat(21, "Mozgás", "MOZGAS", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat WATCHDOG_JELZES = new DBEszkozNaploAdat(22, "Watchdog jelzés", "WATCHDOG_JELZES", AdatbazisTipus.CHAR);

        /// <summary>
        /// The unit in square brackets belongs only to the display name, so ToString shows it,
        /// while FromRow stores the number exactly as the cell holds it with no unit conversion.
        /// </summary>
        public static DBEszkozNaploAdat GSM_TERERO = new DBEszkozNaploAdat(23, "GSM térerő [%]", "GSM_TERERO", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat AKKU_SZINT_SZAZALEK = new DBEszkozNaploAdat(24, "Akku szint [%]", "AKKU_SZINT_SZAZALEK", AdatbazisTipus.BYTE);
        /// <summary>
        /// Declared as INT32 rather than BYTE, so a reading such as 12500 fits, where a byte-sized
        /// column would top out at 255.
        /// </summary>
        public static DBEszkozNaploAdat TAPFESZULTSEG = new DBEszkozNaploAdat(25, "Tápfeszültség [mV]", "TAPFESZULTSEG", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat GPS_SEBESSEG = new DBEszkozNaploAdat(26, "GPS sebesség [km/h]", "GPS_SEBESSEG", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat GPS_MUHOLDAK_SZAMA = new DBEszkozNaploAdat(27, "GPS műholdak száma", "GPS_MUHOLDAK_SZAMA", AdatbazisTipus.BYTE);
        /// <summary>
        /// Latitude and longitude are the two DOUBLE_PRECISION descriptors in the catalogue; their
        /// text goes through whichever branch that type's Id selects.
        /// </summary>
        public static DBEszkozNaploAdat GPS_SZELESSEG = new DBEszkozNaploAdat(28, "GPS szélesség", "GPS_SZELESSEG", AdatbazisTipus.DOUBLE_PRECISION);
        public static DBEszkozNaploAdat GPS_HOSSZUSAG = new DBEszkozNaploAdat(29, "GPS hosszúság", "GPS_HOSSZUSAG", AdatbazisTipus.DOUBLE_PRECISION);
        /// <summary>
        /// Declared UINT32; the .NET type left in Ertek still depends on the FromRow branch chosen
        /// by this type's Id, not on the name UINT32.
        /// </summary>
        public static DBEszkozNaploAdat KARTYA_SZAM = new DBEszkozNaploAdat(30, "Kártya szám", "KARTYA_SZAM", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat KARTYA_SZABVANY = new DBEszkozNaploAdat(31, "Kártya szabvány", "KARTYA_SZABVANY", AdatbazisTipus.BYTE);


        /// <summary>
        /// Display names and column names differ in form here ("In11" versus "IN_11"), so a lookup
        /// against a row has to use OszlopNev, never Nev.
        /// </summary>
        public static DBEszkozNaploAdat IN11 = new DBEszkozNaploAdat(32, "In11", "IN_11", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat IN10 = new DBEszkozNaploAdat(33, "In10", "IN_10", AdatbazisTipus.CHAR);
        public static DBEszkozNaploAdat IN02 = new DBEszkozNaploAdat(34, "In02", "IN_02", AdatbazisTipus.CHAR);

        public static DBEszkozNaploAdat KILOMETERORA = new DBEszkozNaploAdat(35, "Kilóméteróra", "KILOMETERORA", AdatbazisTipus.INT32);

        /// <summary>
        /// These two hold a packed byte rather than a single flag; RIASZTAS_BITEK_INT later reads
        /// the same RIASZTAS_BITEK column as INT32.
        /// </summary>
        public static DBEszkozNaploAdat RIASZTAS_BITEK = new DBEszkozNaploAdat(36, "Riasztás", "RIASZTAS_BITEK", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat STATUSZ_BITEK = new DBEszkozNaploAdat(37, "Státusz", "STATUSZ_BITEK", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat GSM_STATUSZ = new DBEszkozNaploAdat(38, "GSM státusz", "GSM_STATUSZ", AdatbazisTipus.BYTE);

        /// <summary>
        /// In this block the M_ prefix appears only on the field; the column name drops it, e.g.
        /// M_W1_HOMERSEKLET reads column W1_HOMERSEKLET.
        /// </summary>
        public static DBEszkozNaploAdat M_MOZGAS_INTENZITAS = new DBEszkozNaploAdat(39, "Mozgás intenzitás", "MOZGAS_INTENZITAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat M_W1_HOMERSEKLET = new DBEszkozNaploAdat(40, "W1 hőmérséklet", "W1_HOMERSEKLET", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat M_AT30_HOMERSEKLET = new DBEszkozNaploAdat(41, "AT30 hőmérséklet", "AT30_HOMERSEKLET", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat M_SZINTJEL1 = new DBEszkozNaploAdat(42, "Szintjel 1", "SZINTJEL_1", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_ANALOG_MULTI_IN0 = new DBEszkozNaploAdat(43, "Analóg 1", "ANALOG_1", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_ANALOG_MULTI_IN1 = new DBEszkozNaploAdat(44, "Analóg 2", "ANALOG_2", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_ANALOG_FENY = new DBEszkozNaploAdat(45, "Analóg fény 1 ", "ANALOG_FENY", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_FREKVENCIA_MULTI_IN0 = new DBEszkozNaploAdat(46, " Frekvencia 1", "FREKVENCIA_1", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_FREKVENCIA_MULTI_IN1 = new DBEszkozNaploAdat(47, "Frekvencia 2", "FREKVENCIA_2", AdatbazisTipus.INT32);

        /// <summary>
        /// The column name does not follow the field name: this descriptor reads
        /// DIGITALIS_BEMENETEK.
        /// </summary>
        public static DBEszkozNaploAdat M_MULTI_IN = new DBEszkozNaploAdat(48, "Multi In", "DIGITALIS_BEMENETEK", AdatbazisTipus.BYTE);

        /// <summary>
        /// Converted values sit in their own columns beside the raw ones, so FromRow never derives
        /// one from the other; each is read as stored.
        /// </summary>
        public static DBEszkozNaploAdat M_ANALOG_1_KONVERTALT = new DBEszkozNaploAdat(49, "Analóg 1 konvertált", "ANALOG_1_KONVERTALT", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_ANALOG_2_KONVERTALT = new DBEszkozNaploAdat(50, "Analóg 2 konvertált", "ANALOG_2_KONVERTALT", AdatbazisTipus.INT32);

        public static DBEszkozNaploAdat MOZGAS_JOGCIM = new DBEszkozNaploAdat(51, "Mozgás jogcím", "MOZGAS_JOGCIM", AdatbazisTipus.BYTE);


        /// <summary>
        /// The third channel's ids, 52 raw and 53 converted, do not continue the first two channels
        /// (43 and 44 raw, 49 and 50 converted), so a channel's id cannot be computed from
        /// another's by an offset.
        /// </summary>
        public static DBEszkozNaploAdat M_ANALOG_MULTI_IN2 = new DBEszkozNaploAdat(52, "Analóg 3", "ANALOG_3", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_ANALOG_3_KONVERTALT = new DBEszkozNaploAdat(53, "Analóg 3 konvertált", "ANALOG_3_KONVERTALT", AdatbazisTipus.INT32);

        public static DBEszkozNaploAdat M_FORDULATSZAM_1_ANALOG = new DBEszkozNaploAdat(54, "Fordulatszám 1", "FORDULATSZAM_1", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat M_FORDULATSZAM_1_KONVERTALT = new DBEszkozNaploAdat(55, "Fordulatszám 1 konvertált", "FORDULATSZAM_1_KONVERTALT", AdatbazisTipus.INT32);
        /// <summary>
        /// Input and output states are INT32 here, while the LC1 block further down has separate
        /// BYTE-typed state-bit descriptors with their own columns.
        /// </summary>
        public static DBEszkozNaploAdat BEMENETEK = new DBEszkozNaploAdat(56, "Bemenetek", "BEMENETEK", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat KIMENETEK = new DBEszkozNaploAdat(57, "Kimenetek", "KIMENETEK", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat HOMERSEKLET = new DBEszkozNaploAdat(58, "Hőmérséklet", "HOMERSEKLET", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat PAPIR_MERET = new DBEszkozNaploAdat(59, "Papír méret", "PAPIR_MERET", AdatbazisTipus.UINT32);
        /// <summary>
        /// Six CSO_ERME descriptors take ids 60 to 65 and six CSO_PAPIR descriptors ids 66 to 71;
        /// each is BYTE and reads a column spelled exactly like its field.
        /// </summary>
        public static DBEszkozNaploAdat CSO_ERME_1 = new DBEszkozNaploAdat(60, "Cső érme 1", "CSO_ERME_1", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_ERME_2 = new DBEszkozNaploAdat(61, "Cső érme 2", "CSO_ERME_2", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_ERME_3 = new DBEszkozNaploAdat(62, "Cső érme 3", "CSO_ERME_3", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_ERME_4 = new DBEszkozNaploAdat(63, "Cső érme 4", "CSO_ERME_4", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_ERME_5 = new DBEszkozNaploAdat(64, "Cső érme 5", "CSO_ERME_5", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_ERME_6 = new DBEszkozNaploAdat(65, "Cső érme 6", "CSO_ERME_6", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_PAPIR_1 = new DBEszkozNaploAdat(66, "Cső papír 1", "CSO_PAPIR_1", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_PAPIR_2 = new DBEszkozNaploAdat(67, "Cső papír 2", "CSO_PAPIR_2", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_PAPIR_3 = new DBEszkozNaploAdat(68, "Cső papír 3", "CSO_PAPIR_3", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_PAPIR_4 = new DBEszkozNaploAdat(69, "Cső papír 4", "CSO_PAPIR_4", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_PAPIR_5 = new DBEszkozNaploAdat(70, "Cső papír 5", "CSO_PAPIR_5", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CSO_PAPIR_6 = new DBEszkozNaploAdat(71, "Cső papír 6", "CSO_PAPIR_6", AdatbazisTipus.BYTE);
        /// <summary>
        /// The two UINT32 totals and the balances that follow keep their own columns; nothing in
        /// this class sums or cross-checks them.
        /// </summary>
        public static DBEszkozNaploAdat ERME_GYUJTO = new DBEszkozNaploAdat(72, "Érme gyűjtő", "ERME_GYUJTO", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat PAPIR_GYUJTO = new DBEszkozNaploAdat(73, "Papír gyűjtő", "PAPIR_GYUJTO", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat EGYENLEG = new DBEszkozNaploAdat(74, "Egyenleg", "EGYENLEG", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat FIZETENDO_PARKOLASI_DIJ = new DBEszkozNaploAdat(75, "Fizetendő parkolási díj", "FIZETENDO_PARKOLASI_DIJ", AdatbazisTipus.UINT32);
        /// <summary>
        /// One of three STRING_32 descriptors, with VONALKOD and MSG; ADAT_HEX_STRING_250 is the
        /// only STRING_250 one.
        /// </summary>
        public static DBEszkozNaploAdat RENDSZAM = new DBEszkozNaploAdat(76, "Rendszám", "RENDSZAM", AdatbazisTipus.STRING_32);


        /// <summary>
        /// From here to JOGCIM_ID the identifiers mix UINT32, INT32 and BYTE, so two look-alike ids
        /// such as JARMU_ID and CEG_ID can leave different .NET types in Ertek.
        /// </summary>
        public static DBEszkozNaploAdat BELEPESI_AZONOSITO = new DBEszkozNaploAdat(77, "Belépési azonosító", "BELEPESI_AZONOSITO", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat JARMU_ID = new DBEszkozNaploAdat(78, "Jármű Id", "JARMU_ID", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat FIZETETT_OSSZEG = new DBEszkozNaploAdat(79, "Fizetett összeg", "FIZETETT_OSSZEG", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat POTDIJ_KISZABOTT = new DBEszkozNaploAdat(80, "Pótdíj kiszabott", "POTDIJ_KISZABOTT", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat POTDIJ_BEFIZETETT = new DBEszkozNaploAdat(81, "Pótdíj befizetett", "POTDIJ_BEFIZETETT", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat CEG_ID = new DBEszkozNaploAdat(82, "Cég Id", "CEG_ID", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat HOSSZ = new DBEszkozNaploAdat(83, "Hossz", "HOSSZ", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat DIJ_KATEGORIA_ID = new DBEszkozNaploAdat(84, "Díj kategória Id", "DIJ_KATEGORIA_ID", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat JOGCIM_ID = new DBEszkozNaploAdat(85, "Jogcím Id", "JOGCIM_ID", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat ELLENORIZENDO = new DBEszkozNaploAdat(86, "Ellenőrizendő", "ELLENORIZENDO", AdatbazisTipus.INT32);
        /// <summary>
        /// The only DATETIME descriptor in the catalogue.
        /// </summary>
        public static DBEszkozNaploAdat RENDSZAM_DATUM_IDO = new DBEszkozNaploAdat(87, "Rendszám dátum idő", "RENDSZAM_DATUM_IDO", AdatbazisTipus.DATETIME);
        public static DBEszkozNaploAdat KARTYA_ID = new DBEszkozNaploAdat(88, "Kártya Id", "KARTYA_ID", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat VONALKOD = new DBEszkozNaploAdat(89, "Vonalkód", "VONALKOD", AdatbazisTipus.STRING_32);
        public static DBEszkozNaploAdat NYITVA = new DBEszkozNaploAdat(90, "Nyitva", "NYITVA", AdatbazisTipus.BYTE);

        public static DBEszkozNaploAdat NYOMTATO_STATUSZ = new DBEszkozNaploAdat(91, "Nyomtató státusz", "NYOMTATO_STATUSZ", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat FIZETENDO_POTDIJ = new DBEszkozNaploAdat(92, "Fizetendő pótdíj", "FIZETENDO_POTDIJ", AdatbazisTipus.UINT32);



        public static DBEszkozNaploAdat PAPIR_GYUJTO_DARAB = new DBEszkozNaploAdat(93, "Papír gyűjtő darab", "PAPIR_GYUJTO_DARAB", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat ERMEKEZELO_STATUSZ = new DBEszkozNaploAdat(94, "Érmekezelő státusz", "ERMEKEZELO_STATUSZ", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CCTALK_STATUSZ = new DBEszkozNaploAdat(95, "CCTalk státusz", "CCTALK_STATUSZ", AdatbazisTipus.BYTE);


        public static DBEszkozNaploAdat BENTTARTOZKODASI_IDO = new DBEszkozNaploAdat(96, "Benttartózkodási idő", "BENTTARTOZKODASI_IDO", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat FELHASZNALO_ID = new DBEszkozNaploAdat(97, "Felhasználó id", "FELHASZNALO_ID", AdatbazisTipus.INT32);

        // UPS
        public static DBEszkozNaploAdat SICK_STATUSZ = new DBEszkozNaploAdat(98, "Sick státusz", "SICK_STATUSZ", AdatbazisTipus.BYTE);
        /// <summary>
        /// TRIGGER_AKTIV is BYTE, TRIGGER_TICK UINT32 and TRIGGER_HOSSZ INT32, so the three trigger
        /// values are read through different type Ids.
        /// </summary>
        public static DBEszkozNaploAdat TRIGGER_AKTIV = new DBEszkozNaploAdat(99, "Trigger aktív", "TRIGGER_AKTIV", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat TRIGGER_TICK = new DBEszkozNaploAdat(100, "Trigger tick", "TRIGGER_TICK", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat TRIGGER_HOSSZ = new DBEszkozNaploAdat(101, "Trigger hossz", "TRIGGER_HOSSZ", AdatbazisTipus.INT32);

        // Forest
        public static DBEszkozNaploAdat AUTO = new DBEszkozNaploAdat(102, "Auto", "AUTO", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat LOGIKAI_LEPES = new DBEszkozNaploAdat(103, "Logikai lépés", "LOGIKAI_LEPES", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat STATUSZ_BITEK_2 = new DBEszkozNaploAdat(104, "Státusz2", "STATUSZ_BITEK_2", AdatbazisTipus.BYTE);
        /// <summary>
        /// In this block the column name keeps the M_CR1000_ prefix; the display names of ids 105
        /// to 108, 138 and 139 omit the leading M_, while the rest use the field name as display
        /// text too.
        /// </summary>
        public static DBEszkozNaploAdat M_CR1000_DATA_1 = new DBEszkozNaploAdat(105, "CR1000_DATA_1", "M_CR1000_DATA_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_DATA_2 = new DBEszkozNaploAdat(106, "CR1000_DATA_2", "M_CR1000_DATA_2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_DATA_3 = new DBEszkozNaploAdat(107, "CR1000_DATA_3", "M_CR1000_DATA_3", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_DATA_4 = new DBEszkozNaploAdat(108, "CR1000_DATA_4", "M_CR1000_DATA_4", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_BATTV = new DBEszkozNaploAdat(109, "M_CR1000_BATTV", "M_CR1000_BATTV", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_PTEMP_C = new DBEszkozNaploAdat(110, "M_CR1000_PTEMP_C", "M_CR1000_PTEMP_C", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_AIRTC = new DBEszkozNaploAdat(111, "M_CR1000_AIRTC", "M_CR1000_AIRTC", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RH = new DBEszkozNaploAdat(112, "M_CR1000_RH", "M_CR1000_RH", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_SLRW = new DBEszkozNaploAdat(113, "M_CR1000_SLRW", "M_CR1000_SLRW", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_SLRKJ = new DBEszkozNaploAdat(114, "M_CR1000_SLRKJ", "M_CR1000_SLRKJ", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_T107_C = new DBEszkozNaploAdat(115, "M_CR1000_T107_C", "M_CR1000_T107_C", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_LWMW = new DBEszkozNaploAdat(116, "M_CR1000_LWMW", "M_CR1000_LWMW", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_LWMDRY = new DBEszkozNaploAdat(117, "M_CR1000_LWMDRY", "M_CR1000_LWMDRY", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_LWMCON = new DBEszkozNaploAdat(118, "M_CR1000_LWMCON", "M_CR1000_LWMCON", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_LWMWET = new DBEszkozNaploAdat(119, "M_CR1000_LWMWET", "M_CR1000_LWMWET", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_VW_1 = new DBEszkozNaploAdat(120, "M_CR1000_VW_1", "M_CR1000_VW_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_PA_US_1 = new DBEszkozNaploAdat(121, "M_CR1000_PA_US_1", "M_CR1000_PA_US_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_VW_2 = new DBEszkozNaploAdat(122, "M_CR1000_VW_2", "M_CR1000_VW_2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_PA_US_2 = new DBEszkozNaploAdat(123, "M_CR1000_PA_US_2", "M_CR1000_PA_US_2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_VW_3 = new DBEszkozNaploAdat(124, "M_CR1000_VW_3", "M_CR1000_VW_3", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_PA_US_3 = new DBEszkozNaploAdat(125, "M_CR1000_PA_US_3", "M_CR1000_PA_US_3", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_WS_MS = new DBEszkozNaploAdat(126, "M_CR1000_WS_MS", "M_CR1000_WS_MS", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_WINDDIR = new DBEszkozNaploAdat(127, "M_CR1000_WINDDIR", "M_CR1000_WINDDIR", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RAIN_MM = new DBEszkozNaploAdat(128, "M_CR1000_RAIN_MM", "M_CR1000_RAIN_MM", AdatbazisTipus.D_FLOAT);
        /// <summary>
        /// RTIME_1 to RTIME_9 take the consecutive ids 129 to 137.
        /// </summary>
        public static DBEszkozNaploAdat M_CR1000_RTIME_1 = new DBEszkozNaploAdat(129, "M_CR1000_RTIME_1", "M_CR1000_RTIME_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_2 = new DBEszkozNaploAdat(130, "M_CR1000_RTIME_2", "M_CR1000_RTIME_2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_3 = new DBEszkozNaploAdat(131, "M_CR1000_RTIME_3", "M_CR1000_RTIME_3", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_4 = new DBEszkozNaploAdat(132, "M_CR1000_RTIME_4", "M_CR1000_RTIME_4", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_5 = new DBEszkozNaploAdat(133, "M_CR1000_RTIME_5", "M_CR1000_RTIME_5", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_6 = new DBEszkozNaploAdat(134, "M_CR1000_RTIME_6", "M_CR1000_RTIME_6", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_7 = new DBEszkozNaploAdat(135, "M_CR1000_RTIME_7", "M_CR1000_RTIME_7", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_8 = new DBEszkozNaploAdat(136, "M_CR1000_RTIME_8", "M_CR1000_RTIME_8", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RTIME_9 = new DBEszkozNaploAdat(137, "M_CR1000_RTIME_9", "M_CR1000_RTIME_9", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_DATA_5 = new DBEszkozNaploAdat(138, "CR1000_DATA_5", "M_CR1000_DATA_5", AdatbazisTipus.D_FLOAT);
        /// <summary>
        /// Numbered 139 right after DATA_5 at 138, so the DATA suffix does not map to an id by
        /// arithmetic.
        /// </summary>
        public static DBEszkozNaploAdat M_CR1000_DATA_35 = new DBEszkozNaploAdat(139, "CR1000_DATA_35", "M_CR1000_DATA_35", AdatbazisTipus.D_FLOAT);

        //LORA eszkozok D-s naplóba 1 READING feltétele
        //Ha nem tartalamz becsatolan adatot akkor gondoskodjunk arról hogy hiba byteként mentünk le byteként

        public static DBEszkozNaploAdat HIBA_BITEK_INT = new DBEszkozNaploAdat(141, "Hiba", "HIBA_BYTE", AdatbazisTipus.INT32);
        /// <summary>
        /// Declared after id 141 yet numbered 140: declaration order in this class does not follow
        /// id order.
        /// </summary>
        public static DBEszkozNaploAdat RIASZTAS_BITEK_INT = new DBEszkozNaploAdat(140, "Riasztás", "RIASZTAS_BITEK", AdatbazisTipus.INT32); //INT32-es 


        /// <summary>
        /// Sensor state and sensor error are BYTE, one column each; the _2 pair at 156 and 157
        /// reads separate columns.
        /// </summary>
        public static DBEszkozNaploAdat M_SZENZOR_ALLAPOT = new DBEszkozNaploAdat(142, "M_SZENZOR_ALLAPOT", "M_SZENZOR_ALLAPOT", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat M_SZENZOR_HIBA = new DBEszkozNaploAdat(143, "M_SZENZOR_HIBA", "M_SZENZOR_HIBA", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat LORA_PKTRSSI = new DBEszkozNaploAdat(144, "LORA_PKTRSSI", "LORA_PKTRSSI", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat LORA_CURRENTRSSI = new DBEszkozNaploAdat(145, "LORA_CURRENTRSSI", "LORA_CURRENTRSSI", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat LORA_SNR = new DBEszkozNaploAdat(146, "LORA_SNR", "LORA_SNR", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat BEACONLOST = new DBEszkozNaploAdat(147, "BEACONLOST", "BEACONLOST", AdatbazisTipus.BYTE);
        /// <summary>
        /// A separate column from TAPFESZULTSEG, with the same INT32 type.
        /// </summary>
        public static DBEszkozNaploAdat TAPFESZULTSEG_2 = new DBEszkozNaploAdat(148, "TAPFESZULTSEG_2", "TAPFESZULTSEG_2", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat RADIO_ON_TIME = new DBEszkozNaploAdat(149, "RADIO_ON_TIME", "RADIO_ON_TIME", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat FIFO_CNT = new DBEszkozNaploAdat(150, "FIFO_CNT", "FIFO_CNT", AdatbazisTipus.BYTE);

        /// <summary>
        /// Stored like the other STRING_32 descriptors; the text is not parsed into anything.
        /// </summary>
        public static DBEszkozNaploAdat MSG = new DBEszkozNaploAdat(151, "MSG", "MSG", AdatbazisTipus.STRING_32);


        //MSW
        public static DBEszkozNaploAdat GSM_SOCKET_READY = new DBEszkozNaploAdat(152, "GSM_SOCKET_READY", "GSM_SOCKET_READY", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat M_CR1000_AIRTC2 = new DBEszkozNaploAdat(153, "M_CR1000_AIRTC2", "M_CR1000_AIRTC2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_RH2 = new DBEszkozNaploAdat(154, "M_CR1000_RH2", "M_CR1000_RH2", AdatbazisTipus.D_FLOAT);
        /// <summary>
        /// INT32, unlike the D_FLOAT descriptors around it, so its cell goes through an integer
        /// branch of FromRow.
        /// </summary>
        public static DBEszkozNaploAdat M_CR1000_FROST = new DBEszkozNaploAdat(155, "M_CR1000_FROST", "M_CR1000_FROST", AdatbazisTipus.INT32);

        public static DBEszkozNaploAdat M_SZENZOR_ALLAPOT_2 = new DBEszkozNaploAdat(156, "M_SZENZOR_ALLAPOT_2", "M_SZENZOR_ALLAPOT_2", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat M_SZENZOR_HIBA_2 = new DBEszkozNaploAdat(157, "M_SZENZOR_HIBA_2", "M_SZENZOR_HIBA_2", AdatbazisTipus.BYTE);

        public static DBEszkozNaploAdat M_CR1000_T107_C_2 = new DBEszkozNaploAdat(158, "M_CR1000_T107_C_2", "M_CR1000_T107_C_2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_T107_C_3 = new DBEszkozNaploAdat(159, "M_CR1000_T107_C_3", "M_CR1000_T107_C_3", AdatbazisTipus.D_FLOAT);

        public static DBEszkozNaploAdat M_CR1000_WEC_1 = new DBEszkozNaploAdat(160, "M_CR1000_WEC_1", "M_CR1000_WEC_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_WEC_2 = new DBEszkozNaploAdat(161, "M_CR1000_WEC_2", "M_CR1000_WEC_2", AdatbazisTipus.D_FLOAT);

        public static DBEszkozNaploAdat M_CR1000_WP_1 = new DBEszkozNaploAdat(162, "M_CR1000_WP_1", "M_CR1000_WP_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat M_CR1000_WP_2 = new DBEszkozNaploAdat(163, "M_CR1000_WP_2", "M_CR1000_WP_2", AdatbazisTipus.D_FLOAT);

        //LC1
        public static DBEszkozNaploAdat INPUT_RIASZRAS = new DBEszkozNaploAdat(164, "Bemenetek riasztás", "INPUT_RIASZRAS", AdatbazisTipus.INT32);
        /// <summary>
        /// Within the LC1 alarms the input and DS temperature alarms are INT32 while the remaining
        /// ones are BYTE, so they reach FromRow through different type Ids.
        /// </summary>
        public static DBEszkozNaploAdat DS_HOMERSEKLET_RIASZTAS = new DBEszkozNaploAdat(165, "DS hőmérséklet riasztás", "DS_HOMERSEKLET_RIASZTAS", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat SHT_PARATARTALOM_RIASZTAS = new DBEszkozNaploAdat(166, "SHT páratartalom riasztás", "SHT_PARATARTALOM_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat SHT_HOMERSEKLET_RIASZTAS = new DBEszkozNaploAdat(167, "SHT hőmérséklet riasztás", "SHT_HOMERSEKLET_RIASZTAS", AdatbazisTipus.BYTE);
        /// <summary>
        /// The column name does not follow the field: this descriptor reads AJTO_NYITAS_RIASZTAS.
        /// </summary>
        public static DBEszkozNaploAdat DOOR_RASZTAS = new DBEszkozNaploAdat(168, "Ajtó nyitás riasztás", "AJTO_NYITAS_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat PING_RIASZTAS = new DBEszkozNaploAdat(169, "Ping riasztás", "PING_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat CHARGE_ERROR_RIASZTAS = new DBEszkozNaploAdat(170, "Nincs töltés riasztás", "CHARGE_ERROR_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat POWER_ERROR_RIASZTAS = new DBEszkozNaploAdat(171, "Nincs táp riasztás", "POWER_ERROR_RIASZTAS", AdatbazisTipus.BYTE);

        /// <summary>
        /// The LC1 error descriptors are all BYTE, each with its own column named like the field.
        /// </summary>
        public static DBEszkozNaploAdat DS_HOMERSEKLET_HIBA = new DBEszkozNaploAdat(172, "DS hőmérő hiba", "DS_HOMERSEKLET_HIBA", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat ORNO_HIBA = new DBEszkozNaploAdat(173, "Orno hiba", "ORNO_HIBA", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat EEPROM_HIBA = new DBEszkozNaploAdat(714, "EEPROM hiba", "EEPROM_HIBA", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat STS_HIBA = new DBEszkozNaploAdat(175, "Panel hőmérő szenzor hiba", "STS_HIBA", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat SHT_HIBA = new DBEszkozNaploAdat(176, "Külső hőmérő + páratartalom szenzor hiba", "SHT_HIBA", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat TAVOLSAGMERO_HIBA = new DBEszkozNaploAdat(177, "Távolságmérő szenzor hiba", "TAVOLSAGMERO_HIBA", AdatbazisTipus.BYTE);

        /// <summary>
        /// Packed state bits are BYTE, in separate columns from the INT32 BEMENETEK and KIMENETEK
        /// above.
        /// </summary>
        public static DBEszkozNaploAdat INPUT_ALLAPOT_BITEK = new DBEszkozNaploAdat(178, "Bemenetek állapot bitek", "INPUT_ALLAPOT_BITEK", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat OUTPUT_ALLAPOT_BITEK = new DBEszkozNaploAdat(179, "Kimenetek állapot bitek", "OUTPUT_ALLAPOT_BITEK", AdatbazisTipus.BYTE);
        /// <summary>
        /// Presence indicators are BYTE, one column each, read like any other byte value.
        /// </summary>
        public static DBEszkozNaploAdat SHT_ENABLED = new DBEszkozNaploAdat(180, "SHT Szenzor megléte", "SHT_ENABLED", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat DS_ENABLED = new DBEszkozNaploAdat(181, "DS szenzorok megléte", "DS_ENABLED", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat ORNO_MODULOK_MEGLETE = new DBEszkozNaploAdat(182, "Orno modulok megléte", "ORNO_MODULOK_MEGLETE", AdatbazisTipus.BYTE);

        /// <summary>
        /// Column names use the UNA_ prefix rather than the field's UNACKNOWLEDGED_ one; the first
        /// two are INT32 like INPUT_RIASZRAS and DS_HOMERSEKLET_RIASZTAS, the others BYTE like
        /// their counterparts.
        /// </summary>
        public static DBEszkozNaploAdat UNACKNOWLEDGED_INPUT_RIASZTAS = new DBEszkozNaploAdat(183, "Nyugtázatlan bemenetek riasztás", "UNA_INPUT_RIASZTAS", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_DS_HOMERSEKLET_RIASZTAS = new DBEszkozNaploAdat(184, "Nyugtázatlan DS hőmérséklet riasztás", "UNA_DS_HOMERSEKLET_RIASZTAS", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_SHT_PARATARTALOM_RIASZTAS = new DBEszkozNaploAdat(185, "Nyugtázatlan SHT páratartalom riasztás", "UNA_SHT_PARATARTALOM_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_SHT_HOMERSEKLET_RIASZTAS = new DBEszkozNaploAdat(186, "Nyugtázatlan SHT hőmérséklet riasztás", "UNA_SHT_HOMERSEKLET_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_DOOR_RIASZTAS = new DBEszkozNaploAdat(187, "Nyugtázatlan ajtó nyitás riasztás", "UNA_AJTO_NYITAS_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_PING_RIASZTAS = new DBEszkozNaploAdat(188, "Nyugtázatlan ping riasztás", "UNA_PING_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_CHARGE_RIASZTAS = new DBEszkozNaploAdat(189, "Nyugtázatlan nincs töltés riasztás", "UNA_CHARGE_RIASZTAS", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat UNACKNOWLEDGED_POWER_RIASZTAS = new DBEszkozNaploAdat(190, "Nyugtázatlan nincs táp riasztás", "UNA_POWER_RIASZTAS", AdatbazisTipus.BYTE);

        /// <summary>
        /// Three BYTE state-bit descriptors, one column each.
        /// </summary>
        public static DBEszkozNaploAdat LAN_TCP_ALLAPOT_BITEK = new DBEszkozNaploAdat(191, "LAN-TCP állapot bitek", "LAN_TCP_ALLAPOT_BITEK", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat LAN_UDP_ALLAPOT_BITEK = new DBEszkozNaploAdat(192, "LAN-UDP állapot bitek", "LAN_UDP_ALLAPOT_BITEK", AdatbazisTipus.BYTE);
        public static DBEszkozNaploAdat LAN_UHTTPD_ALLAPOT_BITEK = new DBEszkozNaploAdat(193, "LAN-UHTTPD állapot bitek", "LAN_UHTTPD_ALLAPOT_BITEK", AdatbazisTipus.BYTE);

        /// <summary>
        /// Both are INT32, while the sensor temperatures that follow are D_FLOAT, so integer and
        /// fractional readings sit side by side here.
        /// </summary>
        public static DBEszkozNaploAdat AJTO_TAVOLSAG = new DBEszkozNaploAdat(194, "Ajtó távolság", "AJTO_TAVOLSAG", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat MCU_HOMERSEKLET = new DBEszkozNaploAdat(195, "MCU hőmérséklet", "MCU_HOMERSEKLET", AdatbazisTipus.INT32);
        public static DBEszkozNaploAdat STS_SZENZOR_HOMERSEKLET = new DBEszkozNaploAdat(196, "STS szenzor hőmérséklet", "STS_SZENZOR_HOMERSEKLET", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat SHT_HOMERSEKLET = new DBEszkozNaploAdat(197, "SHT szenzor hőmérséklet", "SHT_HOMERSEKLET", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat SHT_PARATARTALOM = new DBEszkozNaploAdat(198, "SHT szenzor páratartalom", "SHT_PARATARTALOM", AdatbazisTipus.D_FLOAT);
        /// <summary>
        /// DS_HOMERSEKLET_1 to _8 take the consecutive ids 199 to 206, all D_FLOAT.
        /// </summary>
        public static DBEszkozNaploAdat DS_HOMERSEKLET_1 = new DBEszkozNaploAdat(199, "DS hőmérséklet 1", "DS_HOMERSEKLET_1", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_2 = new DBEszkozNaploAdat(200, "DS hőmérséklet 2", "DS_HOMERSEKLET_2", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_3 = new DBEszkozNaploAdat(201, "DS hőmérséklet 3", "DS_HOMERSEKLET_3", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_4 = new DBEszkozNaploAdat(202, "DS hőmérséklet 4", "DS_HOMERSEKLET_4", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_5 = new DBEszkozNaploAdat(203, "DS hőmérséklet 5", "DS_HOMERSEKLET_5", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_6 = new DBEszkozNaploAdat(204, "DS hőmérséklet 6", "DS_HOMERSEKLET_6", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_7 = new DBEszkozNaploAdat(205, "DS hőmérséklet 7", "DS_HOMERSEKLET_7", AdatbazisTipus.D_FLOAT);
        public static DBEszkozNaploAdat DS_HOMERSEKLET_8 = new DBEszkozNaploAdat(206, "DS hőmérséklet 8", "DS_HOMERSEKLET_8", AdatbazisTipus.D_FLOAT);
        /// <summary>
        /// The eight numbered UINT32 descriptors take the consecutive ids 207 to 214 and end the
        /// catalogue.
        /// </summary>
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_1 = new DBEszkozNaploAdat(207, "Orno áramerősség 1", "ORNO_ARAMEROSSEG_1", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_2 = new DBEszkozNaploAdat(208, "Orno áramerősség 2", "ORNO_ARAMEROSSEG_2", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_3 = new DBEszkozNaploAdat(209, "Orno áramerősség 3", "ORNO_ARAMEROSSEG_3", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_4 = new DBEszkozNaploAdat(210, "Orno áramerősség 4", "ORNO_ARAMEROSSEG_4", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_5 = new DBEszkozNaploAdat(211, "Orno áramerősség 5", "ORNO_ARAMEROSSEG_5", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_6 = new DBEszkozNaploAdat(212, "Orno áramerősség 6", "ORNO_ARAMEROSSEG_6", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_7 = new DBEszkozNaploAdat(213, "Orno áramerősség 7", "ORNO_ARAMEROSSEG_7", AdatbazisTipus.UINT32);
        public static DBEszkozNaploAdat ORNO_ARAMEROSSEG_8 = new DBEszkozNaploAdat(214, "Orno áramerősség 8", "ORNO_ARAMEROSSEG_8", AdatbazisTipus.UINT32);

        /// <summary>
        /// Gives every property a starting value: id 0, empty strings, a newly constructed
        /// AdatbazisTipus and the empty circle in Ertek. Every other constructor chains here first,
        /// so their arguments overwrite these defaults but ErtekString always starts empty.
        /// </summary>
        public DBEszkozNaploAdat()
        {
            this.Id = 0;
            this.Nev = "";
            this.OszlopNev = "";
            this.OszlopTipus = new AdatbazisTipus();
            this.Ertek = URES_KARIKA;
            this.ErtekString = "";
        }

        /// <summary>
        /// Maps a boxed bool to a flag mark without an instance: null stays null, true gives the
        /// filled circle, false the empty one. The result is a boxed char, not a string. A non-null
        /// argument that is not a bool makes the unboxing cast throw InvalidCastException.
        /// </summary>
        public static object StaticFromBool(object b)
        {
            if (b == null)
                return null;
            else if ((bool)b)
                return TELI_KARIKA;
            else
                return URES_KARIKA;
        }


        /// <summary>
        /// Builds a descriptor without an id, so Id keeps the 0 from the parameterless constructor,
        /// which runs first and also sets Ertek and ErtekString.
        /// </summary>
        public DBEszkozNaploAdat(string nev, string oszlopNev, AdatbazisTipus tipus)
            : this()
        {
            this.Nev = nev;
            this.OszlopNev = oszlopNev;
            this.OszlopTipus = tipus;
        }

        /// <summary>
        /// Every static descriptor above uses this overload; chaining to this() first means Ertek
        /// starts as the empty circle and ErtekString as empty before the four arguments are
        /// applied.
        /// </summary>
        public DBEszkozNaploAdat(int id, string nev, string oszlopNev, AdatbazisTipus tipus)
            : this()
        {
            this.Id = id;
            this.Nev = nev;
            this.OszlopNev = oszlopNev;
            this.OszlopTipus = tipus;
        }

        /// <summary>
        /// Converts the EszkozNaploAdat argument with an int cast and delegates to the int-id
        /// constructor, so both paths start from the same Ertek and ErtekString.
        /// </summary>
        public DBEszkozNaploAdat(EszkozNaploAdat id, string nev, string oszlopNev, AdatbazisTipus tipus)
            : this((int)id, nev, oszlopNev, tipus)
        {
        }

        /// <summary>
        /// Numeric key of the descriptor; no member of this class reads it.
        /// </summary>
        public int Id { get; set; }
        public string Nev { get; set; }
        /// <summary>
        /// Column key that FromRow indexes the row with; a name that is not a column of the row's
        /// table makes the DataRow indexer throw ArgumentException.
        /// </summary>
        public string OszlopNev { get; set; }
        /// <summary>
        /// Only its Id is read, in FromRow's switch, to choose the conversion.
        /// </summary>
        public AdatbazisTipus OszlopTipus { get; set; }
        /// <summary>
        /// Holds the converted value as an object: a char circle, a string, or a boxed short, int,
        /// long, double or DateTime, depending on the branch FromRow took.
        /// </summary>
        public object Ertek { get; set; }
        /// <summary>
        /// Set from Ertek.ToString() by FromRow and FromBool; right after construction it is empty
        /// even though Ertek already holds the empty circle.
        /// </summary>
        public string ErtekString { get; set; }


        /// <summary>
        /// Reads this descriptor's own column from the row and converts it by OszlopTipus.Id. A
        /// DBNull or empty cell leaves Ertek and ErtekString untouched, so a reused descriptor
        /// keeps the previous row's value. An Id outside 1 to 9 also leaves Ertek untouched, yet
        /// ErtekString is still rebuilt. Parse failures surface as FormatException or
        /// OverflowException and are not caught here.
        /// </summary>
        public void FromRow(DataRow dr)
        {
            // DBNull's text is empty, so the second test alone would catch it, but text made only
            // of spaces is not empty and does pass on to the parsers, where Int32.Parse(" ")
            // throws FormatException.
            if (!(dr[OszlopNev] is DBNull) && !String.IsNullOrEmpty(dr[OszlopNev].ToString()))
            {
                // The branch depends on the type's numeric Id, so two AdatbazisTipus values
                // carrying the same Id are converted identically.
                switch (this.OszlopTipus.Id)
                {
                    case 1:
                        {
                            // Exact, case-sensitive match: "T" gives the filled circle, while any
                            // other non-empty text, e.g. "t", "1" or "F", gives the empty circle.
                            if (dr[OszlopNev].ToString() == "T")
                                this.Ertek = TELI_KARIKA;
                            else
                                this.Ertek = URES_KARIKA;
                        } break;

                    // Ids 2 and 3 both keep the cell's text as a string, so Ertek and ErtekString
                    // end up equal.
                    case 2:
                        {
                            this.Ertek = dr[OszlopNev].ToString();
                        } break;

                    case 3:
                        {
                            this.Ertek = dr[OszlopNev].ToString();
                        } break;

                    case 4:
                        {
                            // Int16 accepts -32768 to 32767; a cell holding 40000 throws
                            // OverflowException, which leaves the method before ErtekString is
                            // updated.
                            this.Ertek = Int16.Parse(dr[OszlopNev].ToString());
                        } break;

                    case 5:
                        {
                            // Ids 5 and 6 run the same Int32 parse; a cell such as 3000000000
                            // exceeds Int32.MaxValue (2147483647) and throws OverflowException.
                            this.Ertek = Int32.Parse(dr[OszlopNev].ToString());
                        } break;

                    case 6:
                        {
                            this.Ertek = Int32.Parse(dr[OszlopNev].ToString());
                        } break;

                    case 7:
                        {
                            // The Int64 parse covers values beyond the Int32 range, so 3000000000
                            // succeeds here.
                            this.Ertek = Int64.Parse(dr[OszlopNev].ToString());
                        } break;

                    case 8:
                        {
                            // The cell is turned into text and parsed back with the current
                            // culture on both sides, so a numeric cell round-trips; a text cell
                            // written with a different decimal separator, e.g. "47.5" under a
                            // comma culture, can throw or parse to another number.
                            this.Ertek = Double.Parse(dr[OszlopNev].ToString());
                        } break;

                    case 9:
                        {
                            // Parsing also follows the current culture; a DateTime cell
                            // round-trips through its default ToString text, but that text carries
                            // no milliseconds, so they are lost.
                            this.Ertek = DateTime.Parse(dr[OszlopNev].ToString());
                        } break;
                }
                // Runs after every branch, including when no case matched, so for an unknown type
                // Id ErtekString is rebuilt from whatever Ertek already held, e.g. the
                // constructor's empty circle.
                this.ErtekString = Ertek.ToString();
            }

        }


        /// <summary>
        /// Same mapping as StaticFromBool but for a non-nullable bool, storing the circle on this
        /// instance and refreshing ErtekString to the one-character string, so both value
        /// properties stay in step.
        /// </summary>
        public void FromBool(bool b)
        {
            if (b)
                this.Ertek = TELI_KARIKA;
            else
                this.Ertek = URES_KARIKA;
            this.ErtekString = Ertek.ToString();

        }


        /// <summary>
        /// Returns the display name, so anything that formats a descriptor through ToString shows
        /// Nev, not Ertek.
        /// </summary>
        public override string ToString()
        {
            return this.Nev;
        }
    }
}
