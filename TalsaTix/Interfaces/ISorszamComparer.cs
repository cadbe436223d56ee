/*
 * Orders ISorszam items by ascending Sorszam, returning -1, 0 or 1, and dereferences both
 * arguments.
 */
using System.Collections.Generic;

namespace TalsaTix.Interfaces
{
    public class ISorszamComparer : IComparer<ISorszam>
    {
        public int Compare(ISorszam x, ISorszam y)
        {
            return x.Sorszam < y.Sorszam ? -1 : (x.Sorszam == y.Sorszam) ? 0 : 1;
        }
    }
}
