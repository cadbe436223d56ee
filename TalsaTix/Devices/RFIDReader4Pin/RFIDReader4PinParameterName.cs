/*
 * Same sixteen members and codes as RFIDReader4ParameterName. SorosPortSebesseg is 9 here but 1 in
 * RFIDReaderParameterName, so match parameters by name, not by number.
 */
namespace TalsaTix.Devices.RFIDReader4Pin
{
    public enum RFIDReader4PinParameterName : byte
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
