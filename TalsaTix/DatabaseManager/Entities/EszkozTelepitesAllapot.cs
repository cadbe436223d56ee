/*
 * Device installation steps from Offline (0) through addressing and initialization stages up to
 * Online (6).
 */
namespace TalsaTix.DatabaseManager.Entities
{
    public enum EszkozTelepitesAllapot
    {
        Offline = 0,
        CimzesFolyamatban = 1,
        CimzesSikertelen = 2,
        CimzesSikeres = 3,
        InicializalasFolyamatban = 4,
        InicializalasSikertelen = 5,
        Online = 6,
    }
}
