/*
 * Returns a new, empty mode list on each call, so callers never share entries.
 */
using System.Collections.Generic;

using TalsaTix.Classes;

namespace TalsaTix.Devices.ZonaVezerlo
{
    public static class ZonaVezerloMode
    {
        public static List<Mode> GetModes()
        {
            List<Mode> ms = new List<Mode>();

            return ms;
        }
    }
}
