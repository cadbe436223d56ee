/*
 * Registration window kinds, 0 to 22 with no gaps; Nincs is the default, and Vendeg is 5 here but
 * 3 in ArchivumTipus and KimutatasTipus.
 */
namespace Babilon.Display
{
    /// <summary>
    /// Regisztrációs ablakok típusa
    /// </summary>
    public enum RegisztracioTipus
    {
        Nincs = 0,
        Fejleszto = 1,
        FelhasznaloCsoport = 2,
        Felhasznalo = 3,
        VendegCsoport = 4,
        Vendeg = 5,
        KartyaCsoport = 6,
        Kartya = 7,
        Zona = 8,
        Csatorna = 9,
        EszkozTipus = 10,
        Eszkoz = 11,
        SajatEszkozCsoport = 12,
        MeroModul = 13,
        Terulet = 14,
        Ellenorzopont = 15,
        Utvonal = 16,
        Jarmu = 17,
        Csatolo = 18,
        Ceg = 19,
        MozgasJogcim = 20,
        MunkaidoSablon = 21,
        Kapu = 22,
    }
}
