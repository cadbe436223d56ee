/*
 * Defines a fixed set of three TranzakcioTipus values, each with a Nev and an integer Szin. They
 * are built once in the static constructor and handed out as one shared list, next to integer
 * event codes that callers compare against.
 */
using System.Collections.Generic;

namespace TalsaTix.DatabaseManager.Entities
{
    public class TranzakcioTipus : TalsaTix.Classes.EntityBase
    {
        /// <summary>
        /// Set only in the static constructor, but they are public static and not readonly, so they
        /// can be reassigned without affecting the list.
        /// </summary>
        public static TranzakcioTipus BENTTARTOZKODAS;
        public static TranzakcioTipus ERVENYTELEN;
        public static TranzakcioTipus MUNKAIDO;

        // TRANZAKCIO_ESEMENY.TIPUS codes of a card's use of a device (UCKimutatasEszkozHasznalat). The
        // server stores entry, passage and exit (TranzakcioEsemenyTipusEnum); it stores no failed entry.
        public const int kiotSiker = (int)TranzakcioEsemenyTipusEnum.Kilepes;
        public const int bpKerelem = (int)TranzakcioEsemenyTipusEnum.Athaladas;
        public const int belepSikeres = (int)TranzakcioEsemenyTipusEnum.Belepes;
        public const int belepSikertelen = -1;

        /// <summary>
        /// Filled in the order BENTTARTOZKODAS, ERVENYTELEN, MUNKAIDO. GetListTranzakcioTipus
        /// returns this same list instance, so any caller's Add or Remove changes it for every
        /// other caller.
        /// </summary>
        private static List<TranzakcioTipus> listTranzakcioTipus = new List<TranzakcioTipus>();
        static TranzakcioTipus()
        {
            BENTTARTOZKODAS = new TranzakcioTipus { Nev = "Benttartózkodás", Szin = 0x008000FF };
            listTranzakcioTipus.Add(BENTTARTOZKODAS);

            ERVENYTELEN = new TranzakcioTipus { Nev = "Érvénytelen", Szin = 0x3C14DCFF };
            listTranzakcioTipus.Add(ERVENYTELEN);

            MUNKAIDO = new TranzakcioTipus { Nev = "Munkaidő", Szin = 0x00FF };
            listTranzakcioTipus.Add(MUNKAIDO);
        }

        public static List<TranzakcioTipus> GetListTranzakcioTipus()
        {
            return listTranzakcioTipus;
        }

        string _nev;
        public string Nev
        {
            get { return _nev; }
            set
            {
                if (_nev != value)
                {
                    _nev = value;
                    OnPropertyChanged("Nev");
                }
            }
        }

        /// <summary>
        /// Kept as a plain int; like Nev, the setter notifies only when the value changes.
        /// </summary>
        int _szin;
        public int Szin
        {
            get { return _szin; }
            set
            {
                if (_szin != value)
                {
                    _szin = value;
                    OnPropertyChanged("Szin");
                }
            }
        }
    }
}
