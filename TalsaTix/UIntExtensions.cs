/*
 * Converts a 32-bit value into a bit-map string, an IPv4 address string, or a signed degree value
 * read from a packed degree-and-minute layout.
 */
using System;
using System.Linq;
using System.Text;

namespace TalsaTix
{
    public static class UIntExtensions
	{
		#region GetUnderlineString

		private static readonly char[] CHARACTERS = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F',
															  'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};
		private static readonly char UNDERLINE_CHARACTER = '_';

		/// <summary>
		/// Writes bit 0 first: a set bit i gives array[i] and a clear bit gives '_'. For 5, the
		/// result is "0_2" followed by 29 underscores. A custom array needs an entry for each index
		/// whose bit is set.
		/// </summary>
		public static string GetUnderlineString(this uint val, char[] array = null)
		{
			var NumberArray = array;
			if (NumberArray == null)
			{
				NumberArray = CHARACTERS;
			}

			var res = new StringBuilder();
			for (int i = 0; i < 32; i++)
			{
				if ((val & (1U << i)) != 0)
					res.Append(NumberArray[i]);
				else
					res.Append(UNDERLINE_CHARACTER);
			}
			return res.ToString();

		}
		#endregion

		public static string ToIPAddressString(this UInt32 self)
		{
			return new System.Net.IPAddress(BitConverter.GetBytes(self)).ToString();
		}


		public static Double ToDoubleFromRawGps(this uint raw)
		{
			// On a little-endian machine, byte 3 holds the whole degrees, the low 23 bits hold the
			// minute value and bit 23 holds the sign, where a clear bit gives a negative result.
			// So 0x2F8493E0 gives 47.5 and 0x2F0493E0 gives -47.5.
			byte[] bytes = BitConverter.GetBytes(raw);

			byte fok = bytes[3];
			byte[] fokperc = new byte[4];
			Buffer.BlockCopy(bytes, 0, fokperc, 0, 3);
			byte fokish = (byte)(fokperc[2] & 0x80);
			fokperc[2] = (byte)(fokperc[2] & 0x7F);

			uint fokpercUnsinged = BitConverter.ToUInt32(fokperc, 0);

			double retFokPos = _convertFokPercToDouble(fok, fokpercUnsinged);

			if (fokish == 0) retFokPos *= -1.0;
			return retFokPos;
		}

		private static double _convertFokPercToDouble(byte fok, uint fokperc)
		{
			// The minutes are converted to a fraction of a degree, and its decimals are joined as
			// text after the degree byte. For example, 300000 gives 0.50000, so 47 degrees becomes
			// 47.50000. Any whole degrees in the rounded fraction are added to the result.
			var doubleString = ((double)fokperc / 600000d).ToString("N5", System.Globalization.CultureInfo.InvariantCulture);
			// A minute value of 900000 gives "1.50000", so with 47 degrees the result is 1 +
			// 47.50000 = 48.5.
			var doubleParts = doubleString.Split('.');
			var fokpercString = doubleParts[1];
			return int.Parse(doubleParts[0], System.Globalization.CultureInfo.InvariantCulture) + double.Parse(string.Format("{0}.{1}", fok, fokpercString), System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
