/*
 * Numbers the program settings with one explicit value per member, running without a gap from 1 to
 * 18. Mail and general settings come first and the camera settings continue the series from 11.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>
    /// A DBProgramBeallitas tábla enum értékei.
    /// </summary>
    public enum DBProgramBeallitasNev
    {
        SMTP_SZERVER_CIM = 1,
        SMTP_SZERVER_PORT = 2,
        SZERVER_EMAIL_CIM = 3,
        SZERVER_EMAIL_FELHASZNALO = 4,
        SZERVER_EMAIL_JELSZO = 5,
        SSL_ENGEDELYEZES = 6,
        EMAIL_TARGYA = 7,
        TOOLTIP_HATARIDO = 8,
        BENTLEVO_KAPACITAS = 9,
        KARTYA_JOG_KEZELES = 10,

        KAMERA_TEMP_MAPPA = 11,
        KAMERA_VEGLEGES_MAPPA = 12,
        KAMERA_KEP_KERESES_INTERVAL = 13,
        KAMERA_KEP_AUTOMATIKUS_TORLES = 14,
        KAMERE_KEP_TORLES_HATARIDO = 15,
        KAMERA_KEP_MENTES_INTERVAL = 16,
        KAMERA_FELHASZNALONEV = 17,
        KAMERA_JELSZO = 18
    }

}
