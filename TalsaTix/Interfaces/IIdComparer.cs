/*
 * Orders IId items by ascending Id, returning -1, 0 or 1, and reads both arguments without a null
 * check.
 */
using System.Collections.Generic;

namespace TalsaTix.Interfaces
{
    public class IIdComparer : IComparer<IId>
    {
        public int Compare(IId x, IId y)
        {
            return ((x.Id < y.Id) ? -1 : ((x.Id == y.Id) ? 0 : 1));
        }
    }
}
