
/*
 * Three picture states, 0 to 2; an unset value equals NINCS.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum KameraKepEnum
    {
        NINCS = 0,
        NEM_TALALHATO = 1,
        VAN = 2,
    }
}
