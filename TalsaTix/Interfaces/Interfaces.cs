/*
 * Supplies IComparer implementations for sorting. Two order ICount items by Count, ascending or
 * descending. One orders IDatumIdo items by the tick value of DatumIdo, and one orders IDBLog
 * items by DatumIdo ticks and then by Id. Each returns -1, 0 or 1 from relational tests rather
 * than a subtraction, and each reads both arguments, so a null item throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaTix.Interfaces
{
    public class ICountAscendingComparer : IComparer<ICount>
    {
        #region IComparer<ICount> Members

        public int Compare(ICount x, ICount y)
        {
            return (x.Count < y.Count ? -1 : x.Count == y.Count ? 0 : 1);
        }
        #endregion
    }
    public class ICountDescendingComparer : IComparer<ICount>
    {
        #region IComparer<ICount> Members

        public int Compare(ICount x, ICount y)
        {
            // The operands are tested in reverse, so the larger Count sorts first: Count 5 against
            // 3 returns -1.
            return (x.Count > y.Count ? -1 : x.Count == y.Count ? 0 : 1);
        }

        #endregion
    }


    public class IDatumIdoComparer : IComparer<IDatumIdo>
    {
        #region IComparer<IDatumIdo> Members

        public int Compare(IDatumIdo x, IDatumIdo y)
        {
            if (x.DatumIdo.Ticks < y.DatumIdo.Ticks)
                return -1;
            else if (x.DatumIdo.Ticks == y.DatumIdo.Ticks)
            {
                return 0;
            }
            else
                return 1;

        }

        #endregion

    }

    public class IDBLogComparer : IComparer<IDBLog>
    {
        #region IComparer<IDBLog> Members

        public int Compare(IDBLog x, IDBLog y)
        {
            if (x.DatumIdo.Ticks < y.DatumIdo.Ticks)
                return -1;
            else if (x.DatumIdo.Ticks == y.DatumIdo.Ticks)
            {
                // Entries with equal timestamps fall back to Id, so two logs at the same tick with
                // Id 4 and 9 sort 4 first; only equal time and equal Id compare as 0.
                if (x.Id < y.Id)
                    return -1;
                else if (x.Id == y.Id)
                    return 0;
                else
                    return 1;
            }
            else
                return 1;

        }

        #endregion

    }

}
