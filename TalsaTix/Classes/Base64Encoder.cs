/*
 * Converts text to and from Base64 in two alphabets. The first is a variant that swaps '+', '/'
 * and '=' for '-', '_' and '*' and always uses UTF-8. The second is standard Base64 with UTF-8 or
 * a caller-chosen encoding.
 */
using System;
using System.Text;

namespace TalsaTix.Classes
{
    public static class Base64Encoder
    {
        /// <summary>
        /// Base64 decoder.
        /// </summary>
        public static string Base64Decode(string base64EncodedData) {
            // Undoes Base64Encode's substitutions before decoding, so "YQ**" becomes "YQ==" and
            // decodes to "a". Standard Base64 also passes, because none of its characters are
            // replaced.
            base64EncodedData = base64EncodedData.Replace('-', '+');
            base64EncodedData = base64EncodedData.Replace('_', '/');
            base64EncodedData = base64EncodedData.Replace('*', '=');
            byte[] data = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(data);
        }


        public static string NormalBase64Decode(string base64EncodedData, Encoding encoding) {
            byte[] data = System.Convert.FromBase64String(base64EncodedData);
            return encoding.GetString(data);
        }

        /// <summary>
        /// Base64 encoder.
        /// </summary>
        public static string Base64Encode(string text) {

            byte[] data = Encoding.UTF8.GetBytes(text);

            string b64 = Convert.ToBase64String(data);
            // Example: "~~~" encodes to "fn5+" and is returned as "fn5-".
            b64 = b64.Replace('+', '-');
            b64 = b64.Replace('/', '_');
            b64 = b64.Replace('=', '*');
            return b64;
        }

            public static string Base64EncodeWithLineBreaks(string text) {

            byte[] data = Encoding.UTF8.GetBytes(text);

            // Line breaks are CRLF every 76 characters. Convert.FromBase64String ignores such
            // whitespace, so Base64Decode can still read the result.
            string b64 = Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks);
            b64 = b64.Replace('+', '-');
            b64 = b64.Replace('/', '_');
            b64 = b64.Replace('=', '*');
            return b64;

        }

            public static string NormalBase64Encode(string text, Encoding encoding) {

            byte[] data = encoding.GetBytes(text);

            return Convert.ToBase64String(data);
        }


        public static string NormalBase64EncodeWithLineBreaks(string text) {

            byte[] data = Encoding.UTF8.GetBytes(text);

            return Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks);
        }
    }

}
