/*
 * Device report kinds numbered 1 to 15; with no zero member, default(EszkozKimutatasTipus) is 0,
 * which matches no name and fails Enum.IsDefined.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TalsaTix.Classes;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Windows
{
    public enum EszkozKimutatasTipus
    {
        Csatlakozas = 1,
        Terkep = 2,
        Naplo = 3,
        GPSSebesseg = 4,
        Akku = 5,
        GSMTerero = 6,
        Tap = 7,
        Homerseklet = 8,
        Szintjel1 = 9,
        Mozgas = 10,
        MerreJart = 11,
        Bekapcsolva = 12,
        Meres = 13,
        MeteorologiOrai = 14,
        ElektromosAkku = 15,
    }
}
