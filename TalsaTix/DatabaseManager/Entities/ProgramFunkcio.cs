/*
 * Lists user-reachable functions with explicit, sparse values. Related functions share a numeric
 * band: a parent sits on a round number and its items sit just above it, as KIMUTATAS 500 with 501
 * to 503, or ERTESITESEK 1000 with 1010 and 1020. C# allows two members with one value without
 * error, so a new member has to be checked against every existing number.
 */
using System;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A programban a felhasználó által elérhető funkciók Enum-a. A programfunkcio DB táblában ezen értékek beolvasásával.
    /// </summary>
    public enum ProgramFunkcio
    {
        RENDSZER = 0,
        PROGRAM = 100,
        DISPLAY_SZOFTVER = 101,

        /// <summary>
        /// Managed entities run from 200 to 360 in steps of 10.
        /// </summary>
        REGISZTRACIO = 200,
        FELHASZNALO_CSOPORT = 210,
        FELHASZNALO = 220,
        VENDEG_CSOPORT_TULAJDONSAG = 230,
        VENDEG_CSOPORT = 240,
        VENDEG = 250,
        KARTYA_CSOPORT = 260,
        KARTYA = 270,
        ZONA = 280,
        CSATORNA = 290,
        ESZKOZ = 300,
        SAJAT_ESZKOZ_CSOPORT = 310,
        MERO_MODUL = 320,
        TERULET = 330,
        JARMU = 340,
        CEG = 350,
        CSATOLO = 360,

        /// <summary>
        /// Movement title and route functions continue the 10-step series at 370 to 390.
        /// </summary>
        MOZGAS_JOGCIM = 370,
        UTVONAL = 380,
        UTVONAL_CSOMOPONT = 390,

        ESZKOZ_MENU = 400,

        /// <summary>
        /// Report parent at 500, with device, guest and vehicle reports at 501 to 503.
        /// </summary>
        KIMUTATAS = 500,
        KIMUTATAS_ESZKOZ = 501,
        KIMUTATAS_VENDEG = 502,
        KIMUTATAS_JARMU = 503,

        /// <summary>
        /// TABLO at 509 sits just below its guest variant at 510, between the report band and the
        /// log band.
        /// </summary>
        TABLO = 509,
        TABLO_VENDEG = 510,

        NAPLO = 520,
        CSATLAKOZAS = 530,
        ESEMENY = 540,
        PARANCS = 550,

        TRANZAKCIO = 560,
        MUNKAIDO = 570,

        /// <summary>
        /// The parking board and its editing take 580 and 581, and user login follows at 590.
        /// </summary>
        TABLO_PARKOLO = 580,
        TABLO_PARKOLO_SZERKESZTES = 581,
        FELHASZNALO_BEJELENTKEZES = 590,

        VENDEG_TARTOZKODAS_HELY = 600,
        VENDEG_MOZGAS_JOGCIMMEL = 610,
        VENDEG_OSSZESITETT_MOZGAS_JOGCIMMEL = 620,

        TRANZAKCIO_ESEMENY = 630,
        KIMUTATAS_VENDEG_BEJART_UTVONAL = 640,
        VENDEG_KORRIGALT_MUNKAIDO = 650,

        BEALLITAS_MENU = 690,
        PROGRAM_BEALLITAS = 700,
        PROFIL = 710,

        FEJLESZTO = 800,

        SEGITSEG = 900,

        FORGALMAZO = 920,
        FORGALMAZO_BANNER_SZERKESZTES = 921,

        HIBAJELENTES_KULDESE = 930,

        ERTESITESEK = 1000,
        ERTESITESEK_OSSZES = 1010,
        ERTESITESEK_SAJAT = 1020,

        PROGRAM_MODUL = 2000,
        PROGRAM_MODUL_VASARLAS = 2010,

        TERKEP_ESZKOZ_CSOPORT = 4010,
        ESZKOZ_BEALLITAS_MODOSITAS = 4100,
        ESZKOZ_BEALLITAS_ENGEDELYEZES = 4101,
        ESZKOZ_TELEPITES_ABLAK = 4200,

        /// <summary>
        /// The members after IMPORT_MENU carry report names in 5021 to 5044: 5021 guest, 5031 and
        /// 5032 vehicle, 5033 onward device and card.
        /// </summary>
        IMPORT_MENU = 5000,
        KIMUTATAS_VENDEG_HAVI_VEZETOI = 5021,
        KIMUTATAS_JARMU_EGYSZERUSITETT_MENETLEVEL = 5031,
        KIMUTATAS_JARMU_HAVI = 5032,
        KIMUTATAS_ESZKOZ_MENETLEVEL = 5033,
        KIMUTATAS_ESZKOZ_TAP = 5034,
        KIMUTATAS_ESZKOZ_AKKU = 5035,
        KIMUTATAS_ESZKOZ_GSM_TERERO = 5036,
        KIMUTATAS_ESZKOZ_GPS_SEBESSEG = 5037,
        KIMUTATAS_ESZKOZ_HOMERSEKLET = 5038,
        KIMUTATAS_ESZKOZ_ERTESITES = 5039,
        KIMUTATAS_ESZKOZ_MERRE_JART = 5040,
        KIMUTATAS_ESZKOZ_KARTYA_ERKEZETT = 5041,
        KIMUTATAS_ESZKOZ_UTVONAL_CSOMOPONT = 5042,
        KIMUTATAS_KARTYA_ESZKOZ_JOG = 5043,
        KIMUTATAS_ESZKOZ_HASZNALAT = 5044,


        EXPORT_MENU = 6000,

        /// <summary>
        /// Archive parent at 7000, device items at 7001 and 7002, vehicle items from 7100, guest
        /// items from 7200.
        /// </summary>
        ARCHIVUM_MENU = 7000,
        ARCHIVUM_ESZKOZ = 7001,
        ARCHIVUM_ESZKOZ_MENETLEVEL = 7002,
        ARCHIVUM_JARMU = 7100,
        ARCHIVUM_JARMU_EGYSZERUSITETT_MENETLEVEL = 7101,
        ARCHIVUM_JARMU_HAVI = 7102,
        ARCHIVUM_VENDEG = 7200,
        ARCHIVUM_VENDEG_HAVI_VEZETOI = 7201,

        /// <summary>
        /// These three continue the 7200 guest archive numbering at 7202 to 7204, so a further
        /// guest archive member cannot take those values.
        /// </summary>
        MUNKAIDO_SABLON = 7202,

        REGISZTRACIO_KAPU = 7203,

        KALENDAR = 7204,

        /// <summary>
        /// Web functions start at 10000, with tracking at 10010 and its route and device-setting
        /// items at 10011 and 10012.
        /// </summary>
        WEB = 10000,
        WEB_NYOMKOVETES = 10010,
        WEB_NYOMKOVETES_UTVONAL = 10011,
        WEB_NYOMKOVETES_ESZKOZ_BEALLITAS = 10012,
    }
}
