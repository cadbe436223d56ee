/*
 * Holds one touched node of a walked route: the planned route node, the time it was touched and a
 * deadline. The setters raise change notifications only when a value really changes. Sorszam is
 * taken from the planned node, so the route report can sort touched entries with the same comparer
 * it uses for planned nodes. IsJoSorszam is not worked out here and has to be set by the caller.
 * Allapot combines it with the touch time and the overrun check, and AllapotString turns the
 * result into a display name through ErintettUtvonalCsomopontAllapot.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using TalsaTix.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class DBKimutatasErintettUtvonalCsomopont : EntityBase, ISorszam
    {
        public DBKimutatasErintettUtvonalCsomopont()
        {
        }
        /// <summary>
        /// Reads no columns, so every property keeps its default until the caller assigns it.
        /// </summary>
        public DBKimutatasErintettUtvonalCsomopont(DataRow dr)
            : this()
        {
        }

        DBEszkozUtvonalCsomopont _utvonalCsomopont;
        public DBEszkozUtvonalCsomopont UtvonalCsomopont
        {
            get { return _utvonalCsomopont; }
            set
            {
                // Assigning the value it already holds raises no notification.
                if (_utvonalCsomopont != value)
                {
                    _utvonalCsomopont = value;
                    OnPropertyChanged("UtvonalCsomopont");
                }
            }
        }

        DateTime _datumIdo;
        public DateTime DatumIdo
        {
            get { return _datumIdo; }
            set
            {
                if (_datumIdo != value)
                {
                    _datumIdo = value;
                    OnPropertyChanged("DatumIdo");
                    // DatumIdoString is derived from DatumIdo, so both change notifications are
                    // raised together.
                    OnPropertyChanged("DatumIdoString");
                }
            }
        }
        public string DatumIdoString
        {
            get
            {
                // MinValue marks a node that was never touched, and Allapot uses the same test to
                // choose NINCS_ERINTVE.
                if (DatumIdo == DateTime.MinValue)
                    return "";
                else
                    return DatumIdo.ToString("G");
            }
        }
        /// <summary>
        /// Az útvonal pontjának sorszáma is egyben
        /// </summary>
        public int Sorszam
        {
            get
            {
                // Throws when UtvonalCsomopont is null, and so does sorting these entries with
                // ISorszamComparer.
                return UtvonalCsomopont.Sorszam;
            }
        }
        DateTime _hatarido;
        public DateTime Hatarido
        {
            get { return _hatarido; }
            set
            {
                // Only Hatarido is announced here, though HataridoString is derived from it.
                if (_hatarido != value)
                {
                    _hatarido = value;
                    OnPropertyChanged("Hatarido");
                }
            }
        }
        public string HataridoString
        {
            get {
                if (Hatarido == DateTime.MinValue)
                    return "";
                else
                    return Hatarido.ToString("G");
            }
        }

        /// <summary>
        /// With no deadline set (MinValue), any real touch time counts as a time overrun.
        /// </summary>
        public bool IsIdotullepes
        {
            get
            {
                // With no planned node this is never an overrun, even when DatumIdo is later than
                // Hatarido.
                if (UtvonalCsomopont == null)
                    return false;
                else if (DatumIdo > Hatarido)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// The setter raises no OnPropertyChanged, so a bound view does not learn when this flag or
        /// the Allapot derived from it changes.
        /// </summary>
        bool _isJoSorszam;
        public bool IsJoSorszam
        {
            get { return _isJoSorszam; }
            set { _isJoSorszam = value; }
        }

        /// <summary>
        /// Order matters: an untouched node is NINCS_ERINTVE whatever the other flags say; a touch
        /// on time but out of order is ROSSZ_SORSZAM; an overrun is reported regardless of order.
        /// </summary>
        public int Allapot
        {
            get
            {
                // Computed once so that the three branches below test the same value.
                bool IsIdotuyllepesValue = IsIdotullepes;

                // For example, a touch at 10:05 against a 10:00 deadline skips the first two
                // branches and gives IDOTULLEPES (2), even when IsJoSorszam is true.
                if (DatumIdo != DateTime.MinValue && !IsIdotuyllepesValue && IsJoSorszam)
                    return ErintettUtvonalCsomopontAllapot.ERINTVE.Tipus;
                else if (DatumIdo != DateTime.MinValue && !IsIdotuyllepesValue)
                    return ErintettUtvonalCsomopontAllapot.ROSSZ_SORSZAM.Tipus;
                else if (DatumIdo != DateTime.MinValue && IsIdotuyllepesValue)
                    return ErintettUtvonalCsomopontAllapot.IDOTULLEPES.Tipus;
                else
                    return ErintettUtvonalCsomopontAllapot.NINCS_ERINTVE.Tipus;
            }
        }

        public string AllapotString
        {
            get
            {

                return ErintettUtvonalCsomopontAllapot.GetTipusNev(Allapot);
            }
        }
    }

    /// <summary>
    /// Codes and display names for the states of a single touched node, built once in the static
    /// constructor. Allapot above returns their Tipus values.
    /// </summary>
    public static class
    ErintettUtvonalCsomopontAllapot
    {
        public static EnumEntity ERINTVE;
        public static EnumEntity IDOTULLEPES;
        public static EnumEntity NINCS_ERINTVE;
        public static EnumEntity ROSSZ_SORSZAM;

        public static Dictionary<int, EnumEntity> DictTipus;
        static
        ErintettUtvonalCsomopontAllapot()
        {
            // Each code must be unique, because Dictionary.Add throws on a duplicate key and the
            // type initializer would then fail.
            DictTipus = new Dictionary<int, EnumEntity>();

            ERINTVE = new EnumEntity(1, "Ok");
            DictTipus.Add(ERINTVE.Tipus, ERINTVE);
            IDOTULLEPES = new EnumEntity(2, "Időtullépés");
            DictTipus.Add(IDOTULLEPES.Tipus, IDOTULLEPES);
            NINCS_ERINTVE = new EnumEntity(3, "Nem");
            DictTipus.Add(NINCS_ERINTVE.Tipus, NINCS_ERINTVE);
            ROSSZ_SORSZAM = new EnumEntity(4, "Rossz sorrend");
            DictTipus.Add(ROSSZ_SORSZAM.Tipus, ROSSZ_SORSZAM);
        }

        public static string
        GetTipusNev(int tipus)
        {
            // A code that is not registered shows as "Ismeretlen" instead of throwing.
            if (DictTipus.ContainsKey(tipus))
                return DictTipus[tipus].Nev;
            else
                return "Ismeretlen";
        }
    }
}
