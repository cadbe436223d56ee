/*
 * Byte codes 1–16. They match RFIDReader4PinParameterName exactly, and codes 1–12 match
 * MultiRFIDReaderParameterName. A cast between them keeps the same name only while the numbering
 * stays aligned.
 */
namespace TalsaTix.Devices.RFIDReader4
{
    public enum RFIDReader4ParameterName : byte
    {
        RekordDarabszam = 1,
        FileLezarasHatarido = 2,
        LedVillogasPeriodusIdeje = 3,
        KartyaMegtartasIdeje = 4,
        EszkozFunkcio = 5,
        ReleIdo = 6,
        ZummerIdejeOk = 7,
        ZummerIdejeHiba = 8,
        SorosPortSebesseg = 9,
        Uzemmod = 10,
        Szinkronizalas = 11,
        ReleInvertalas = 12,
        PinVarakozasiIdo = 13,
        NyitasErzekeles = 14,
        NyitasErzekelesTuresiIdo = 15,
        KulcsAtadasTuresiIdo = 16,
    }
}
