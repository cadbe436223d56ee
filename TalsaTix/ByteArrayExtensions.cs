/*
 * Converts byte arrays into text forms: Base64, a zero-terminated code page 1250 string, uppercase
 * hex, a spaced hex dump, and a six-byte date and time. The hex methods index the shared
 * 16-character table with each nibble of a byte.
 */
using System;
using System.Linq;
using System.Text;

namespace TalsaTix
{
    public static class ByteArrayExtensions
	{
		static readonly string _hex = "0123456789ABCDEF";

		public static string ToBase64String(this byte[] inArray)
		{
			if (inArray != null)
			{
				return Convert.ToBase64String(inArray);
			}
			return null;
		}

		/// <summary>
		/// Decodes only up to the first zero byte, so the array works as a fixed-size
		/// zero-terminated buffer; if there is no zero byte, the whole array is decoded.
		/// </summary>
		public static string ToNormalString(this byte[] a)
		{
			int n = Array.IndexOf(a, (byte)0);
			if (n == -1) n = a.Length;

			return Encoding.GetEncoding(1250).GetString(a, 0, n);
		}

		/// <summary>
		/// Writes two characters per byte, high nibble first, so {0x0A, 0xFF} gives "0AFF".
		/// </summary>
		public static string ToAsciiHexString(this byte[] a)
		{
			var hexbuffer = new char[a.Length * 2];
			int k = 0;
			for (int i = 0, size = a.Length; i < size; i++)
			{
				hexbuffer[k++] = _hex[(a[i] >> 4)];
				hexbuffer[k++] = _hex[(a[i] & 15)];
			}
			return new string(hexbuffer);
		}

		/// <summary>
		/// Puts a single space between bytes and ends the line after every 32nd byte, so no line
		/// has a trailing space. The last line has no line break unless the length is a multiple of
		/// 32.
		/// </summary>
		public static string ToDump32(this byte[] data)
		{
			StringBuilder msg = new StringBuilder();
			int c = 0;
			foreach (byte b in data)
			{
				if (c > 0) msg.Append(' ');
				c += 1;
				msg.Append(_hex[b >> 4]);
				msg.Append(_hex[b & 15]);
				if (c == 32) { msg.AppendLine(); c = 0; }
			}
			return msg.ToString();
		}

		public static void ToDump32(this byte[] data, StringBuilder sb)
		{
			int c = 0;
			foreach (byte b in data)
			{
				if (c > 0) sb.Append(' ');
				c += 1;
				sb.Append(_hex[b >> 4]);
				sb.Append(_hex[b & 15]);
				if (c == 32) { sb.AppendLine(); c = 0; }
			}
		}

		private static bool CheckDateTime(int year, int month, int day, int hour, int min, int sec)
		{
			if (year > DateTime.MaxValue.Year || year < DateTime.MinValue.Year) return false;
			if (month > 12 || month < 1) return false;
			if (day < 1) return false;
			if (DateTime.DaysInMonth(year, month) < day) return false;
			if (hour > 23 || hour < 0) return false;
			if (min > 59 || min < 0) return false;
			if (sec > 59 || sec < 0) return false;
			return true;
		}

		/// <summary>
		/// Reads six bytes starting at offset: years since 2000, month, day, hour, minute and
		/// second. An array shorter than six bytes, or values that fail CheckDateTime, give the
		/// same fixed fallback value.
		/// </summary>
		public static DateTime ToDatetime(this byte[] data, int offset = 0)
		{
			if (data.Length < 6) return new DateTime(2000, 01, 01, 0, 0, 0);

			int y, m, d, h, i, s;
			y = data[offset++]; m = data[offset++]; d = data[offset++];
			h = data[offset++]; i = data[offset++]; s = data[offset++];
			y += 2000;
			if (CheckDateTime(y, m, d, h, i, s))
			{
				return new DateTime(y, m, d, h, i, s);
			}
			else
			{
				return new DateTime(2000, 01, 01, 0, 0, 0);
			}
		}
	}
}
