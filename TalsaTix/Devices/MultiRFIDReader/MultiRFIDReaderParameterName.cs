/*
 * Byte codes 1–12, numbered identically to the first twelve members of RFIDReader4ParameterName
 * and RFIDReader4PinParameterName.
 */
namespace TalsaTix.Devices.MultiRFIDReader
{
    public enum MultiRFIDReaderParameterName : byte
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
    }
}
