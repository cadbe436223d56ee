/*
 * String helpers for hashing, Base64 in a standard and a character-substituted form, fixed-size
 * byte buffers, hex parsing, casing conversions, type-name lookup, single-quote wrapping and a
 * hash that depends only on the characters. Several methods pair with ByteArrayExtensions.
 * ToNormalByteArray writes the zero-terminated buffers that ToNormalString reads, and
 * ToAsciiHexByteArray parses the text that ToAsciiHexString writes. Null or empty input is mostly
 * returned as it is or mapped to an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using TalsaTix;

namespace TalsaTix
{
    public static class StringExtensions
	{
		/// <summary>
		/// Null or empty input gives an empty array, not the digest of an empty string; any other
		/// text is hashed as its UTF-8 bytes.
		/// </summary>
		public static byte[] ToSHA256Hash(this string str)
		{
			if (string.IsNullOrEmpty(str)) return new byte[0];

			byte[] bytes = Encoding.UTF8.GetBytes(str);
			SHA256Managed hashstring = new SHA256Managed();
			return hashstring.ComputeHash(bytes);
		}

		public static byte[] ToSHA1Hash(this string str)
		{
			if (string.IsNullOrEmpty(str)) return new byte[0];

			byte[] bytes = Encoding.UTF8.GetBytes(str);
			SHA1Managed hashstring = new SHA1Managed();
			return hashstring.ComputeHash(bytes);
		}

		/// <summary>
		/// Whitespace-only text gives null, while FromBase64String maps null or empty input to an
		/// empty string.
		/// </summary>
		public static string ToBase64String(this string plainText)
		{
			if (!string.IsNullOrWhiteSpace(plainText))
			{
				var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
				return Convert.ToBase64String(plainTextBytes);
			}
			else return null;
		}

		public static string FromBase64String(this string base64EncodedData)
		{
			if (string.IsNullOrEmpty(base64EncodedData)) return "";
			var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
			return Encoding.UTF8.GetString(base64EncodedBytes);
		}

		public static byte[] FromBase64StringToArray(this string base64EncodedData)
		{
			if (string.IsNullOrEmpty(base64EncodedData)) return new byte[0];
			return Convert.FromBase64String(base64EncodedData);
		}




		/// <summary>
		/// base 64 bejovobol string ter vissza.
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static string Base64Decode(this string self)
		{
			//Android-en all _ - encode jelekkel
			self = self.Replace('-', '+');
			self = self.Replace('_', '/');
			self = self.Replace('*', '=');
			// The three swaps undo the substitution made by Base64Encode; the result is then
			// standard Base64, decoded as UTF-8.
			byte[] data = Convert.FromBase64String(self);
			return Encoding.UTF8.GetString(data);
		}

		public static string NormalBase64Decode(this string self, Encoding encoding)
		{
			byte[] data = Convert.FromBase64String(self);
			return encoding.GetString(data);
		}


		/// <summary>
		/// / _ =  Ezeket has string forma szeretnek.
		/// </summary>
		/// <param name="self"></param>
		/// <returns>Bease64 encd.. string.</returns>
		public static string Base64Encode(this string self)
		{
			// Encodes the UTF-8 bytes and then swaps the three Base64 symbols, so "a" becomes
			// "YQ==" and then "YQ**"; Base64Decode reverses this.
			byte[] buffer = Encoding.UTF8.GetBytes(self);
			string str = Convert.ToBase64String(buffer);

			str = str.Replace('+', '-');
			str = str.Replace('/', '_');
			str = str.Replace('=', '*');
			return str;
		}


		public static string Base64EncodeWithLineBreaks(this string self)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(self);
			// InsertLineBreaks splits the Base64 text into lines of 76 characters before the
			// symbol swap, and the line breaks stay in the result.
			string str = Convert.ToBase64String(buffer, Base64FormattingOptions.InsertLineBreaks);

			str = str.Replace('+', '-');
			str = str.Replace('/', '_');
			str = str.Replace('=', '*');
			return str;
		}

		public static string NormalBase64Encode(this string self, Encoding encoding)
		{
			byte[] buffer = encoding.GetBytes(self);
			return Convert.ToBase64String(buffer);
		}

		public static string NormalBase64EncodeWithLineBreaks(this string self)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(self);
			return Convert.ToBase64String(buffer, Base64FormattingOptions.InsertLineBreaks);
		}

		/// <summary>
		/// Clears the whole array and then copies at most a.Length - 1 bytes, so the last byte
		/// always stays zero and ToNormalString can find the end. With a 5-byte array, "ABCDEFG"
		/// leaves "ABCD" followed by a zero byte. An empty array is left untouched.
		/// </summary>
		public static void ToNormalByteArray(this string self, byte[] a)
		{
			if (self == null) self = string.Empty;
			if (a.Length < 1) return;

			byte[] temp = Encoding.GetEncoding(1250).GetBytes(self);

			int n = a.Length - 1;
			if (temp.Length < n) n = temp.Length;


			Array.Clear(a, 0, a.Length);
			Array.Copy(temp, 0, a, 0, n);
		}



		public static string Truncate(this string self, int max)
		{
			if (String.IsNullOrEmpty(self)) return self;
			return self.Length <= max ? self : self.Substring(0, max);
		}


		/// <summary>
		/// Counts the positions where both strings hold the same character, over the length of the
		/// shorter one; "abcd" and "abxd" give 3. If either string is null, the result is -1.
		/// </summary>
		public static int CompareCount(this string self, string another)
		{
			if (self == null || another == null) return -1;

			int n = self.Length, r = 0;
			if (another.Length < n) n = another.Length;

			for (int i = 0; i < n; i++)
			{
				if (self[i] == another[i]) r++;
			}
			return r;
		}


		/// <summary>
		/// Parses pairs of hex digits, taking the first of each pair as the high nibble, and drops
		/// a trailing odd character: "A5f0" gives {0xA5, 0xF0} and "1aF" gives {0x1A}. Characters
		/// above 'Z' are treated as lowercase letters.
		/// </summary>
		public static byte[] ToAsciiHexByteArray(this string self)
		{
			int n = (self.Length / 2) * 2;
			byte[] r = new byte[n / 2];
			char c;
			bool g = true;
			int j = 0;
			for (int i = 0; i < n; i++)
			{
				c = self[i];
				if (g)
				{
					r[j] = (byte)(((c > '9' ? (c > 'Z' ? c - 'a' + 10 : c - 'A' + 10) : c - '0')) << 4);
				}
				else
				{
					r[j] = (byte)( r[j] | (byte)(c > '9' ? (c > 'Z' ? c - 'a' + 10 : c - 'A' + 10) : c - '0'));
					j++;
				}
				g = !g;
			}
			return r;
		}

		/// <summary>
		/// Unlike ToNormalByteArray, this may fill the whole array: shorter input is padded with
		/// zero bytes and longer input is cut to the array length.
		/// </summary>
		public static void ToAsciiHexByteArrayFixSize(this string self, byte[] a)
		{
			if (self == null) self = string.Empty;
			if (a.Length < 1) return;

			var temp = self.ToAsciiHexByteArray();

			int n = a.Length < temp.Length ? a.Length : temp.Length;
			Array.Clear(a, 0, a.Length);
			Array.Copy(temp, 0, a, 0, n);
		}

		/// <summary>
		/// Removes the end-string of the specified string.
		/// </summary>
		/// <param name="self">A self.</param>
		/// <param name="value">The value to drop end-string from.</param>
		/// <returns>Returns string that doesn't end with the specified end-string</returns>
		public static string TrimEnd(this string self, string value)
		{
			if (String.IsNullOrEmpty(self) || String.IsNullOrEmpty(value)) return self;
			if (!self.EndsWith(value))
				return self;
			// Removes only one occurrence, so "a.txt.txt" with ".txt" gives "a.txt".
			return self.Substring(0, (self.Length - value.Length));
		}

		/// <summary>
		/// Removes the start-string of the specified string.
		/// </summary>
		/// <param name="self">A self.</param>
		/// <param name="value">The value to drop start-string from.</param>
		/// <returns>Returns string that doesn't start with the specified start-string</returns>
		public static string TrimStart(this string self, string value)
		{
			if (String.IsNullOrEmpty(self) || String.IsNullOrEmpty(value)) return self;
			if (!self.StartsWith(value))
				return self;
			return self.Substring(value.Length, (self.Length - value.Length));
		}


		/// <summary>
		/// EGyteni voltol ALA_MA aztis ALA_MA 
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static string ToUpperCaseWithUnderLine(this string self)
		{
			// Puts an underscore before each uppercase letter except at index 0 and uppercases
			// every letter: "camelCase" gives "CAMEL_CASE" and "ABc" gives "A_BC".
			if (string.IsNullOrEmpty(self)) return self;

			StringBuilder compositeKey = new StringBuilder();

			int i = 0;
			foreach (char c in self.ToCharArray())
			{
				if (Char.IsUpper(c) && i > 0)
				{
					compositeKey.Append("_");
				}
				compositeKey.Append(Char.ToUpper(c));
				i++;
			}
			return compositeKey.ToString();
		}

		public static string ToPascalCase(this string self)
		{
			if (string.IsNullOrEmpty(self)) return self;

			// Lowercases each underscore-separated part and capitalizes its first letter, so
			// "CAMEL_CASE" gives "CamelCase"; empty parts from doubled underscores add nothing.
			string[] arr = self.Split('_');
			for (int i = 0; i < arr.Length; i++)
			{
				string word = arr[i].ToLower();
				if (word.Length > 0)
				{
					word = word.Substring(0, 1).ToUpper() + word.Substring(1);
					arr[i] = word;
				}
			}
			return String.Concat(arr);
		}

		public static uint IPAddressStringToUInt32(this string self)
		{
			if (string.IsNullOrEmpty(self)) return 0U;
			// The four address bytes are read in the machine's byte order; ToIPAddressString in
			// UIntExtensions turns the value back into the same address.
			return BitConverter.ToUInt32(IPAddress.Parse(self).GetAddressBytes(), 0);
		}

		public static bool HasValue(this string str)
		{
			if (string.IsNullOrEmpty(str)) return false;
			return true;
		}

		public static string ReplaceBackSlashToSlash(this string str)
		{
			if (string.IsNullOrEmpty(str)) return str;
			return str.Replace("\\", "/");
		}

		public static string ReplaceEx(this string self, string oldValue, string newValue, StringComparison comparisonType)
		{
			newValue = newValue ?? string.Empty;

			// The check that newValue differs from oldValue skips the work when the
			// replacement equals the search text.
			if (string.IsNullOrEmpty(self) || string.IsNullOrEmpty(oldValue) || oldValue.Equals(newValue, comparisonType)) return self;

			// With OrdinalIgnoreCase, replacing "a" with "b" in "aAa" matches at 0, 1 and 2 in
			// turn and gives "bbb".
			int i, start = 0;
			// The search continues after each inserted newValue, so text it contains is not
			// matched again.
			while ((i = self.IndexOf(oldValue, start, comparisonType)) != -1)
			{
				self = self.Remove(i, oldValue.Length).Insert(i, newValue);
				start = i + newValue.Length;
			}                               
			return self;
		}

		public static Type ToType(this string str)
		{
			if (!HasValue(str)) return null;
			// Trimming and lowercasing make " Int " map to Int32. Names outside this list,
			// including "string?" and any list type other than list<long>, give null.
			String t =  str.Trim().ToLower();
			switch (t)
			{
				case "sbyte": return typeof(sbyte);
				case "byte": return typeof(byte);
				case "short": return typeof(Int16);
				case "ushort": return typeof(UInt16);
				case "int": return typeof(Int32);
				case "uint": return typeof(UInt32);
				case "long": return typeof(Int64);
				case "ulong": return typeof(UInt64);
				case "datetime": return typeof(DateTime);
				case "string": return typeof(string);
				case "bool": return typeof(bool);
				case "byte[]": return typeof(byte[]);
				case "decimal": return typeof(decimal);
				case "double": return typeof(double);
				case "float": return typeof(float);
				case "list<long>": return typeof(List<Int64>);

				//nullable
				case "sbyte?": return typeof(SByte?);
				case "byte?": return typeof(Byte?);
				case "short?": return typeof(Int16?);
				case "ushort?": return typeof(UInt16?);
				case "int?": return typeof(Int32?);
				case "uint?": return typeof(UInt32?);
				case "long?": return typeof(Int64?);
				case "ulong?": return typeof(UInt64?);
				case "datetime?": return typeof(DateTime?);
				case "bool?": return typeof(bool?);
				case "decimal?": return typeof(decimal?);
				case "double?": return typeof(double?);
				case "float?": return typeof(float?);
				default: return null;
			}
		}


		/// <summary>
		/// String truriba tétel.. csak annyi hogy elott es utana sehova sem teszt szokozt..
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static string SimpleQuote(this string self)
		{
			if (self == null) return self;
			if (self == "") return "''";
			// Doubles each single quote before wrapping the text, so it's becomes 'it''s'.
			self = self.Replace("'", "''");
			return string.Format("'{0}'", self);
		}

		/// <summary>
		/// The result depends only on the characters, unlike string.GetHashCode, which .NET may
		/// randomize per process. Even-indexed characters feed hash1 and odd-indexed ones feed
		/// hash2; for an odd length, the loop breaks after the last character goes into hash1.
		/// </summary>
		public static int GetDeterministicHashCode(this string self)
		{
			int hash1 = 352654597;
			int hash2 = hash1;
			for (int index = 0; index < self.Length; index += 2)
			{
				hash1 = (hash1 << 5) + hash1 ^ (int)self[index];
				if (index == self.Length - 1)
					break;
				hash2 = (hash2 << 5) + hash2 ^ (int)self[index + 1];
			}
			return hash1 + hash2 * 1566083941;
		}



	}
}
