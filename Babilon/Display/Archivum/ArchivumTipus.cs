/*
 * Archive kinds with explicit values 0 to 8; Nincs is 0, so an unset ArchivumTipus field reads as
 * Nincs.
 */
namespace Babilon.Display.Archivum
{
    /// <summary>
    /// Archívum típusa
    /// </summary>
    public enum ArchivumTipus
    {
        Nincs = 0,
        Fejleszto = 1,
        Eszkoz = 2,
        Vendeg = 3,
        Jarmu = 4,
        JarmuEgyszerusitettMenetlevel = 5,
        JarmuHaviKimutatas = 6,
        VendegHaviVezetoiKimutatas = 7,
        EszkozMenetlevel = 8,
    }
}
