using System;

namespace TalsaTix
{
    /// <summary>
    /// Helpers the devices, the reports and the display share.
    /// </summary>
    public static class Functions
    {
        private const double FoldSugarMeter = 6371000.0;

        /// <summary>
        /// Great-circle (haversine) distance in metres between two GPS points given in degrees.
        /// </summary>
        public static double CalculateDistanceInMeter(double szelesseg1, double hosszusag1, double szelesseg2, double hosszusag2)
        {
            double dSzelesseg = (szelesseg2 - szelesseg1) * Math.PI / 180.0;
            double dHosszusag = (hosszusag2 - hosszusag1) * Math.PI / 180.0;
            double a = Math.Sin(dSzelesseg / 2) * Math.Sin(dSzelesseg / 2) +
                Math.Cos(szelesseg1 * Math.PI / 180.0) * Math.Cos(szelesseg2 * Math.PI / 180.0) *
                Math.Sin(dHosszusag / 2) * Math.Sin(dHosszusag / 2);
            return FoldSugarMeter * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// The text as a whole number, or defaultValue when it is not one.
        /// </summary>
        public static int CheckIsInt(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, out value) ? value : defaultValue;
        }
    }
}
