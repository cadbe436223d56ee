/*
 * Provides the device's mode list, building a new list on each call that holds one measurable mode
 * named "Aktív".
 */
using System.Collections.Generic;
using TalsaTix.Database;

namespace TalsaTix.Devices.Kullancs2
{
    public static class Kullancs2Mode
    {
        public static List<Mode> GetModes()
        {
            List<Mode> result = new List<Mode>();
            Mode mode = new Mode() { OriginalName = "Aktív", IsMeasureable = true };
            result.Add(mode);

            return result;
        }
    }
}
