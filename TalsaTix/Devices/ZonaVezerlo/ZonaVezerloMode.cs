/*
 * Supplies the zone controller's mode list; GetModes builds and returns a new, empty list on each
 * call.
 */
using System.Collections.Generic;


namespace TalsaTix.Devices.ZonaVezerlo
{
    public static class ZonaVezerloMode
    {
        #region Metódusok
        public static List<Mode> GetModes()
        {
            List<Mode> modes = new List<Mode>();

            return modes;
        }
        #endregion
    }
}
