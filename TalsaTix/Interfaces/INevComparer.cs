/*
 * Orders INev items by their Nev text using current-culture comparison, so the order follows the
 * thread's culture.
 */
using System.Collections.Generic;

namespace TalsaTix.Interfaces
{
    public class INevComparer : IComparer<INev>
    {
        public int Compare(INev x, INev y)
        {
            return string.Compare(x.Nev, y.Nev, System.StringComparison.CurrentCulture);
        }
    }
}
