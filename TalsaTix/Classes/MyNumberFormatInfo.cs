/*
 * Shared format with space digit grouping and no decimals: 1234567 formatted "N" gives "1 234
 * 567".
 */
using System.Globalization;

namespace TalsaTix.Classes
{
    public static class MyNumberFormatInfo
    {
        public static NumberFormatInfo WhiteSpaceZeroDigit = new NumberFormatInfo()
        {
            NumberGroupSeparator = " ",
            NumberDecimalDigits = 0
        };
    }
}
