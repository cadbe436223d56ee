/*
 * Report kinds with explicit values 0 to 41 and no gaps, so stored or passed numbers keep their
 * meaning if members are reordered; Nincs at 0 is the default.
 */
namespace Babilon.Display.Kimutatas
{
    /// <summary>
    /// Kimutatás típusa
    /// </summary>
    public enum KimutatasTipus
    {
        /// <summary>
        /// Fejleszto through Jarmu, values 1 to 4, line up with the same members of ArchivumTipus.
        /// </summary>
        Nincs = 0,
        Fejleszto = 1,
        Eszkoz = 2,
        Vendeg = 3,
        Jarmu = 4,
        EszkoCsatlakozas = 5,
        RendszerEsemeny = 6,
        EszkozParancs = 7,
        VendegTranzakcio = 8,
        VendegMunkaido = 9,
        EszkozErtesites = 10,
        EszkozNaploFile = 11,
        EszkozNaploFile2 = 12,
        EszkozNaploFileLyuk = 13,
        VendegTartozkodasiHely = 14,
        FelhasznaloiBejelentkezes = 15,
        EszkozMenetlevel = 16,
        /// <summary>
        /// This shares its name with an ArchivumTipus member but not its number (17 here, 5 there),
        /// so values cannot be cast between the two enums; the same holds for EszkozMenetlevel,
        /// JarmuHaviKimutatas and VendegHaviVezetoiKimutatas.
        /// </summary>
        JarmuEgyszerusitettMenetlevel = 17,
        JarmuHaviKimutatas = 18,
        VendegHaviVezetoiKimutatas = 19,
        EszkozTapKimutatas = 20,
        EszkozAkkuKimutatas = 21,
        EszkozGSMTereroKimutatas = 22,
        EszkozGPSSebessegKimutatas = 23,
        EszkozHomersekletKimutatas = 24,
        EszkozErtesitesKimutatas = 25,
        EszkozUtvonalKimutatas = 26,
        EszkozKartyaErkezettKimutatas = 27,
        EszkozOsszesitettCsatlakozas = 28,
        EszkozIsmeretlenKartyaErkezettKimutatas = 29,
        VendegMozgasJogcimmel = 30,
        VendegOsszesitettMozgasJogcimmel = 31,
        VendegTranzakcioEsemeny = 32,
        VendegBejartUtvonal = 33,
        EszkozUtvonalCsomopontKimutatas = 34,
        EszkozIsmeretlenUtvonalCsomopontKimutatas = 35,
        VendegKorrigaltMunkaido = 36,
        VendegMunkaidoTulajdonsagokkal = 37,
        VendegTranzakcioTulajdonsagokkal = 38,
        EszkozKartyaErkezettKimutatasTulajdonsagokkal = 39,
        KartyaEszkozJogKimutatas = 40,
        EszkozHasznalatKimutatas = 41,
    }
}
