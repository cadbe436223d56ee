/*
 * Names five one-byte parameter codes, numbered 0x01 to 0x05 in declaration order without gaps.
 */
namespace TalsaTix.Devices.ALLEDEXUvegvizsgalo
{
    public enum ALLEDEXUvegvizsgaloParameterName : byte
    {
        SorosPortSebesseg = 0x01,
        EszkozFunkcio = 0x02,
        ReleIdo = 0x03,
        FileLezarasHatarido = 0x04,
        RekordDarabszam = 0x05,
    };
}
