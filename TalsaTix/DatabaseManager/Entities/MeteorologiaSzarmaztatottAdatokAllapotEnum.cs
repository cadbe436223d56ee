/*
 * Generation states of derived weather data; an unset value equals GENERALNI_KELL.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum MeteorologiaSzarmaztatottAdatokAllapotEnum
    {
        GENERALNI_KELL = 0,
        FOLYAMATBAN = 1,
        GENERALVA = 2,
        NINCS_ADAT = 3,
    }
}
