/*
 * Describes one traversal of a device route: the device, the guest, start and end times, the route
 * definition and the nodes actually touched. Derived properties judge the traversal: IsTeljesitve
 * checks that every route node was touched, IsIdotullepes compares the duration with the route's
 * deadline, and IsRosszSorrend compares the order after sorting both lists with the same comparer.
 * Allapot combines these into one of the four codes held in BejartUtvonalAllapot, and
 * AllapotString turns that code into display text. The DataRow constructor reads nothing from the
 * row, so callers fill every property themselves.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Database;
    using TalsaTix.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;


    public class DBKimutatasBejartUtvonal : EntityBase
    {
        public DBKimutatasBejartUtvonal()
        {
            // These defaults keep the name getters and the node loops from meeting null on a fresh
            // instance.
            EszkozNev = "";
            VendegNev = "";
            OCErintettUtvonalCsomopont = new ObservableCollection<DBKimutatasErintettUtvonalCsomopont>();
        }
        public DBKimutatasBejartUtvonal(DataRow dr) : this()
        {
            
        }

        public uint Id { get; set; }

        public string EszkozNev { get; set; }
        public int VendegId { get; set; }
        public string VendegNev { get; set; }

        public DBEszkozUtvonal Utvonal { get; set;}
        public ObservableCollection<DBKimutatasErintettUtvonalCsomopont> OCErintettUtvonalCsomopont { get; set; }

        public DateTime DatumIdoKezdo { get; set; }
        public string DatumIdoKezdoString
        {
            get { return DatumIdoKezdo.ToString("G"); }
        }
        public DateTime DatumIdoVeg { get; set; }
        public string DatumIdoVegString
        {
            get { 
                // DateTime.MinValue marks an end time that was never set, so it is shown as an
                // empty string.
                if(DatumIdoVeg == DateTime.MinValue)
                    return "";
                else
                    return DatumIdoVeg.ToString("G"); 
            }
        }

        public TimeSpan Idotartam
        {
            get {
                // A missing end time (MinValue) or an end before the start both give zero duration
                // instead of a negative span.
                if (DatumIdoVeg <= DatumIdoKezdo)
                    return new TimeSpan(0);
                else
                    return DatumIdoVeg - DatumIdoKezdo; 
            }
        }

        public int IdotartamPerc
        {
            // The cast truncates, so a duration of 90.9 minutes reports 90.
            get { return (int)Idotartam.TotalMinutes; }
        }
        public string IdotartamPercString
        {
            get { return string.Format("{0}", IdotartamPerc); }
        }

        public bool IsTeljesitve
        {
            get
            {
                // Without a route the traversal cannot be complete, so Allapot becomes HIANYOS.
                if (Utvonal == null)
                    return false;
                bool IsJo = true;

                
                // Matches are removed from this copy, leaving the observable collection untouched,
                // and each touched node can satisfy only one route node, so a node listed twice in
                // the route needs two touches.
                List<DBKimutatasErintettUtvonalCsomopont> LocalOC = new List<DBKimutatasErintettUtvonalCsomopont>();
                foreach (DBKimutatasErintettUtvonalCsomopont Item in OCErintettUtvonalCsomopont)
                {
                    LocalOC.Add(Item);
                }

                // Ciklus ahol az útvonal összes poiontjén végigmegyünk, és csak ezelet nézzük, hogy útvonal minden pontja lett e érintve.
                // Nem pedig azt, hogy most minden érintet pont benne van-e az útvonalban. Csak az eredetit vizsgáljuk.
                foreach (DBEszkozUtvonalCsomopont ItemU in Utvonal.OCEszkozUtvonalCsomopont)
                {
                    DBKimutatasErintettUtvonalCsomopont FoundedItem = null;

                    foreach (DBKimutatasErintettUtvonalCsomopont ItemOC in LocalOC)
                    {
                        // Nodes are matched by the Id of the touched item's route node against the
                        // route node's Id.
                        if (ItemOC.UtvonalCsomopont.Id == ItemU.Id)
                        {
                            FoundedItem = ItemOC;
                            break;
                        }
                    }

                    if (FoundedItem != null)
                        LocalOC.Remove(FoundedItem);
                    else
                    {
                        IsJo = false;
                        break;
                    }
                }

                // An empty route has nothing to miss, so it counts as completed.
                return IsJo;
            }
        }
        /// <summary>
        /// True, ha volt id?tullépés, egyébként false.
        /// </summary>
        public bool IsIdotullepes
        {
            get {
                if (Utvonal == null)
                    return false;
                else if (Idotartam > Utvonal.Hatarido)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// True, ha nem megfelel? a sorrend. Nincs beállítnia OC itemnek, hanem: 
        /// Az útvonal pontjait már alapból rendezve tároljuk. 
        /// Ellen?rezni kell, hogy a bejártnak is ugyanott van elhelyezve 
        /// a sorszáma, mint az útvonal Érintett pont sorszáma esetén.
        /// </summary>
        public bool IsRosszSorrend
        {
            get {
                if (Utvonal == null)
                    return false;
                else
                {
                    bool IsRossz = false;
                    // Ha nem ugyanannyi elem van akkor rossz
                    // Ha nem ugyanannyi elem van akkor nem megfelelo!!!
                    if (Utvonal.OCEszkozUtvonalCsomopont.Count != OCErintettUtvonalCsomopont.Count)
                        return true;

                    // értelemszer?en OC nem rendezhet?, mert observable, ezért nézuk, hogy rendezve legyen egy localba
                    List<DBEszkozUtvonalCsomopont> LocalUtvonalOC = new List<DBEszkozUtvonalCsomopont>();
                    
                    foreach(DBEszkozUtvonalCsomopont Item in Utvonal.OCEszkozUtvonalCsomopont)
                    {
                        LocalUtvonalOC.Add(Item);
                    }
                    
                    // Both lists are sorted by the same comparer, so equal positions can be
                    // compared directly; only the local copies are reordered.
                    ISorszamComparer Comparer = new ISorszamComparer();
                    LocalUtvonalOC.Sort(Comparer);


                    List<DBKimutatasErintettUtvonalCsomopont> LocalErintettOC = new List<DBKimutatasErintettUtvonalCsomopont>();
                    foreach (DBKimutatasErintettUtvonalCsomopont Item in OCErintettUtvonalCsomopont)
                    {
                        LocalErintettOC.Add(Item);
                    }
                    LocalErintettOC.Sort(Comparer);


                    // The count check above guarantees equal lengths, so indexing stays in range.
                    // For example, a route A,B,C against touched items that sort to B,A,C fails at
                    // index 0 and returns true.
                    for (int i = 0; i < Utvonal.OCEszkozUtvonalCsomopont.Count; ++i)
                    {
                        if(LocalUtvonalOC[i].Id != LocalErintettOC[i].UtvonalCsomopont.Id)
                        {
                            IsRossz = true;
                            break;
                        }
                    }
                    return IsRossz;
                }
            }
        }

        /// <summary>
        /// Order matters: a completed route that ran over time is reported as IDOTULLEPES. A
        /// completed route within time whose nodes were touched in the wrong order is reported
        /// as ROSSZ_SORREND.
        /// </summary>
        public int Allapot
        {
            get
            {
                // Each of these getters walks the collections again, so their values are read once
                // here, and IsRosszSorrend is evaluated only when a branch needs it.
                bool IsTeljesitveValue = IsTeljesitve;
                bool IsIdotullepesValue = IsIdotullepes;

                // A traversal that is not completed always gives HIANYOS, whatever its timing or
                // order.
                if (IsTeljesitveValue && !IsIdotullepesValue && !IsRosszSorrend)
                    return BejartUtvonalAllapot.TELJESITVE.Tipus;
                else if (IsTeljesitveValue && IsIdotullepesValue)
                    return BejartUtvonalAllapot.IDOTULLEPES.Tipus;
                else if (IsTeljesitveValue && IsRosszSorrend)
                    return BejartUtvonalAllapot.ROSSZ_SORREND.Tipus;
                else
                    return BejartUtvonalAllapot.HIANYOS.Tipus;
            }
        }
        public string AllapotString
        {
            get
            {
                return BejartUtvonalAllapot.GetTipusNev(Allapot);
            }
        }
    }

    /// <summary>
    /// Static lookup of the four traversal states; the static constructor fills both the named
    /// fields and DictTipus, keyed by Tipus codes 1 to 4, before first use.
    /// </summary>
    public static class
    BejartUtvonalAllapot
    {
        public static EnumEntity TELJESITVE;
        public static EnumEntity IDOTULLEPES;
        public static EnumEntity HIANYOS;
        public static EnumEntity ROSSZ_SORREND;
        
        public static Dictionary<int, EnumEntity> DictTipus;
        static
        BejartUtvonalAllapot()
        {
            DictTipus = new Dictionary<int, EnumEntity>();

            TELJESITVE = new EnumEntity(1, "Igen");
            // Dictionary.Add throws on a duplicate key, so every state needs its own Tipus code.
            DictTipus.Add(TELJESITVE.Tipus, TELJESITVE);
            IDOTULLEPES = new EnumEntity(2, "Nem - Időtullépés");
            DictTipus.Add(IDOTULLEPES.Tipus, IDOTULLEPES);
            HIANYOS = new EnumEntity(3, "Nem - Hiányos");
            DictTipus.Add(HIANYOS.Tipus, HIANYOS);
            ROSSZ_SORREND = new EnumEntity(4, "Nem - Rossz sorrend");
            DictTipus.Add(ROSSZ_SORREND.Tipus, ROSSZ_SORREND);
        }

        public static string
        GetTipusNev(int tipus)
        {
            // A code outside the dictionary gives the text "Ismeretlen" instead of throwing.
            if (DictTipus.ContainsKey(tipus))
                return DictTipus[tipus].Nev;
            else
                return "Ismeretlen";
        }
    }
}
