/*
 * Error flags for derived weather data. Each member is a distinct power of two from 1 to 2048, so
 * several can be joined in one integer with bitwise OR.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum METEOROLOGIA_SZARMAZTATOTT_ADAT_HIBA_ENUM
    {
        HOMERSEKLET = 1,
        CSAPADEK = 2,
        SZELIRANY = 4,
        SZELLOKES = 8,
        SZELEROSSEG = 16,
        PARATARTALOM = 32,
        BESUGARZAS = 64,
        TALAJHOMERSEKLET = 128,
        TALAJNEDVESSEG_1 = 256,
        TALAJNEDVESSEG_2 = 512,
        TALAJNEDVESSEG_3 = 1024,
        LEVELNEDVESSEG = 2048,
    }
}
