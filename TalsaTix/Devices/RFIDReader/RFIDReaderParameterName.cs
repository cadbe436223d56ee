/*
 * Byte codes 1–5; the same names carry other codes in RFIDReader4ParameterName.
 */
namespace TalsaTix.Devices.RFIDReader
{
    public enum RFIDReaderParameterName : byte
    {
        SorosPortSebesseg = 1,
        EszkozFunkcio = 2,
        ReleIdo = 3,
        FileLezarasHatarido = 4,
        RekordDarabszam = 5,
    }
}
