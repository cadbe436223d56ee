/*
 * Static helpers for packet building and decoding. They turn strings into fixed-length byte fields
 * and back, render byte arrays as hex text, parse hex text into bytes, and read typed values from
 * a BinaryReader. The fixed-length writers truncate or pad to the requested length, and the string
 * readers treat a zero byte as a terminator. The reader helpers come in two kinds: plain ones that
 * read unconditionally, and CheckLength ones that skip the read and leave the target unchanged
 * when too few bytes remain. GetSize adds up the wire size of a mixed list of values.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace TalsaTix.Communications
{
    public static class Packets
    {
        /// <summary>
        /// Produces a zero-terminated code page 1250 field of exactly length bytes. The text is cut
        /// to length-1 characters to leave room for the terminator, and the remaining bytes stay
        /// zero. Example: "ABCDE", 4 gives 41 42 43 00, and "AB", 4 gives 41 42 00 00.
        /// </summary>
        public static byte[] GetBytesEncoding1250(string s, int length)
        {
            if (s.Length >= length)
                s = s.Substring(0, length - 1);

            s += "\0";

            Encoding u = Encoding.Unicode;
            Encoding c = Encoding.GetEncoding(1250);

            byte[] unicodeBytes = u.GetBytes(s);
            byte[] charBytes = Encoding.Convert(u, c, unicodeBytes);

            byte[] result = new byte[length];
            Array.Copy(charBytes, result, charBytes.Length);
            return result;
        }

        /// <summary>
        /// Same truncate, terminate and zero-pad steps, but with the caller's encoding. The cut is
        /// counted in characters, so the encoded bytes must still fit in length for the copy to
        /// succeed.
        /// </summary>
        public static byte[] GetBytesWithEncoding(string s, int length, Encoding encoding)
        {
            if (s.Length >= length)
                s = s.Substring(0, length - 1);

            s += "\0";
            byte[] charBytes = encoding.GetBytes(s);

            byte[] result = new byte[length];
            Array.Copy(charBytes, result, charBytes.Length);
            return result;
        }

        /// <summary>
        /// Fills the whole field with fillByte first and then overlays the text with no terminator,
        /// so the text may use all length characters. Example: "AB", 4, 0x20 gives 41 42 20 20, and
        /// "ABCDE", 4 gives 41 42 43 44.
        /// </summary>
        public static byte[] GetBytesEncoding1250WithFillCharacterNoZeroEnding(string s, int length, byte fillByte)
        {
            if (s.Length > length)
                s = s.Substring(0, length);

            Encoding u = Encoding.Unicode;
            Encoding c = Encoding.GetEncoding(1250);

            byte[] unicodeBytes = u.GetBytes(s);
            byte[] charBytes = Encoding.Convert(u, c, unicodeBytes);

            byte[] result = new byte[length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = fillByte;
            }
            Array.Copy(charBytes, result, charBytes.Length);

            return result;
        }

        /// <summary>
        /// Like the previous method, but the text keeps one byte free for the zero terminator, and
        /// only the bytes after it take fillByte. Example: "AB", 4, 0x20 gives 41 42 00 20.
        /// </summary>
        public static byte[] GetBytesEncoding1250WithFillCharacterWithZeroEnding(string s, int length, byte fillByte = 0)
        {
            if (s.Length >= length)
                s = s.Substring(0, length - 1);

            s += "\0";

            Encoding u = Encoding.Unicode;
            Encoding c = Encoding.GetEncoding(1250);

            byte[] unicodeBytes = u.GetBytes(s);
            byte[] charBytes = Encoding.Convert(u, c, unicodeBytes);

            byte[] result = new byte[length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = fillByte;
            }
            Array.Copy(charBytes, result, charBytes.Length);

            return result;
        }

        /// <summary>
        /// Takes byte 0 of BitConverter's encoding of each char, which on little-endian platforms
        /// is the low byte. So 'A' (0x0041) becomes 0x41, and the high byte of wider characters is
        /// lost. The result has one byte per character.
        /// </summary>
        public static byte[] GetBytesFromString(string s)
        {

            char[] c = s.ToCharArray();
            byte[] bStr;
            int iLen = s.Length;
            byte[] msg = new byte[iLen];
            int count;

            for (int i = 0; i < msg.Length; i++)
                msg[i] = 0x00;

            if (c.Length < iLen)
                count = c.Length;
            else
                count = iLen;
            for (int i = 0; i < count; i++)
            {
                bStr = BitConverter.GetBytes(c[i]);
                msg[i] = bStr[0];
            }

            return msg;
        }

        /// <summary>
        /// Fixed-length, zero-terminated variant of the method above: cut to length-1 characters,
        /// append '\0', and leave the remaining bytes zero. Example: "Hi", 4 gives 48 69 00 00.
        /// </summary>
        public static byte[] GetBytesFromString(string s, int length)
        {
            if (s.Length >= length)
                s = s.Substring(0, length - 1);

            s += "\0";
            char[] c = s.ToCharArray();

            byte[] bStr;
            byte[] msg = new byte[length];
            int count;

            for (int i = 0; i < msg.Length; i++)
                msg[i] = 0x00;

            if (c.Length < length)
                count = c.Length;
            else
                count = length;
            for (int i = 0; i < count; i++)
            {
                bStr = BitConverter.GetBytes(c[i]);
                msg[i] = bStr[0];
            }

            return msg;
        }

        /// <summary>
        /// Copies at most length low bytes with no terminator. A shorter string is padded with
        /// zeros and a longer one is cut, so "Hello", 3 gives 48 65 6C.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string s, int length)
        {
            char[] c = s.ToCharArray();

            byte[] bStr;
            byte[] msg = new byte[length];
            int count;

            for (int i = 0; i < msg.Length; i++)
                msg[i] = 0x00;

            if (c.Length < length)
                count = c.Length;
            else
                count = length;
            for (int i = 0; i < count; i++)
            {
                bStr = BitConverter.GetBytes(c[i]);
                msg[i] = bStr[0];
            }

            return msg;
        }

        /// <summary>
        /// Right-pads input to maxLength with character, so "12", 5, '0' gives "12000". Input
        /// longer than maxLength yields an empty string instead.
        /// </summary>
        public static string FillStringWithCharacter(string input, int maxLength, char character)
        {
            if (input.Length > maxLength)
                return "";

            char[] s = new char[maxLength];

            for (int i = 0; i < maxLength; i++)
            {
                s[i] = character;
            }

            char[] c = input.ToCharArray();
            for (int i = 0; i < input.Length; i++)
            {
                s[i] = c[i];
            }

            return new string(s);
        }

        /// <summary>
        /// Formats bytes as space-separated two-digit uppercase hex and starts a new line after
        /// every 32 bytes. A partial last line also gets a line break, so the text ends with a
        /// newline unless data is empty.
        /// </summary>
        public static string ByteDump(byte[] data)
        {
            StringBuilder sBuilder = new StringBuilder();
            int b = 0;
            foreach (byte t in data)
            {
                if (b > 0)
                    sBuilder.Append(" ");
                b++;
                sBuilder.Append(t.ToString("X2"));
                // Resetting b also suppresses the leading space at the start of each new line.
                if (b == 32)
                {
                    sBuilder.AppendLine();
                    b = 0;
                }
            }

            if (b != 0)
                sBuilder.AppendLine();

            return sBuilder.ToString();
        }

        /// <summary>
        /// Same 32-per-line layout, but each byte is written as "0xNN, ". Entries after the first
        /// in a line also get the separator space, so {0x41, 0x42} gives "0x41,  0x42, " followed
        /// by a newline.
        /// </summary>
        public static string ByteDumpTAMAS(byte[] data)
        {
            StringBuilder sBuilder = new StringBuilder();
            int b = 0;
            foreach (byte t in data)
            {
                if (b > 0)
                    sBuilder.Append(" ");
                b++;
                sBuilder.Append(string.Format("0x{0}, ", t.ToString("X2")));
                if (b == 32)
                {
                    sBuilder.AppendLine();
                    b = 0;
                }
            }

            if (b != 0)
                sBuilder.AppendLine();

            return sBuilder.ToString();
        }

        /// <summary>
        /// Single-line hex dump with lineEnd appended, so {0x0A, 0xFF} gives "0A FF ". An empty
        /// array returns "" without lineEnd.
        /// </summary>
        public static string ByteDumpWithoutAppendLine(this byte[] data, string lineEnd = " ")
        {
            if (data.Length == 0)
                return "";
            StringBuilder sBuilder = new StringBuilder();
            int b = 0;
            foreach (byte t in data)
            {
                if (b > 0)
                    sBuilder.Append(" ");
                b++;
                sBuilder.Append(t.ToString("X2"));
            }

            return sBuilder.Append(lineEnd).ToString();
        }

        /// <summary>
        /// Hex digits with no separators: {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string GetHexStringFromByteArray(this byte[] data)
        {
            if (data.Length == 0)
                return "";
            StringBuilder sBuilder = new StringBuilder();
            foreach (byte t in data)
            {
                sBuilder.Append(t.ToString("X2"));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// With isSpaces, each byte is followed by a space, so the result ends in a trailing space:
        /// "0A FF ".
        /// </summary>
        public static string GetHexStringFromByteArray(this byte[] data, Boolean isSpaces)
        {
            if (data.Length == 0)
                return "";
            StringBuilder sBuilder = new StringBuilder();
            foreach (byte t in data)
            {
                sBuilder.Append(t.ToString("X2"));
                if (isSpaces)
                    sBuilder.Append(" ");
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// Turns each byte from offset on into the character with that code, using b[0] as the low
        /// byte on little-endian platforms. It stops at the first zero byte. That zero and the
        /// unfilled tail stay '\0' and are then removed by Replace, so 41 42 00 43 gives "AB".
        /// </summary>
        public static string GetStringFromBytes(byte[] message, int offset = 0)
        {
            string sDate = "";
            char[] c = new char[message.Length - offset];
            byte[] b = new byte[2];
            b[1] = 0x00;

            for (int i = 0; i < c.Length; i++)
            {
                b[0] = message[i + offset];
                c[i] = BitConverter.ToChar(b, 0);
                if (b[0] == 0x00)
                {
                    break;
                }
            }

            sDate = new String(c);
            return sDate.Replace("\0", "");
        }

        /// <summary>
        /// Reads at most count bytes starting at index and stops after a zero byte, but does not
        /// strip '\0'. The result always has count characters, so 41 42 00 43 with count 4 gives
        /// "AB\0\0".
        /// </summary>
        public static string GetStringFromBytes(byte[] message, int index, int count)
        {
            string sDate = "";
            char[] c = new char[count];
            byte[] b = new byte[2];
            b[1] = 0x00;

            int itemp = 0;
            for (int i = index; i < index + count; i++)
            {
                b[0] = message[i];
                c[itemp++] = BitConverter.ToChar(b, 0);

                if (b[0] == 0x00)
                {
                    break;
                }
            }

            sDate = new String(c);
            return sDate;
        }

        /// <summary>
        /// Parses hex text case-insensitively into bytes, two digits per byte. Any non-hex
        /// character ends the pending group, so a lone digit between separators becomes its own
        /// byte. Example: "1 2a3" gives 01 2A 03, and "abc" gives AB 0C.
        /// </summary>
        public static byte[] GetByteArrayFromHexText(this string text)
        {
            byte[] result = new byte[] { };
            char[] chars = new char[2];
            int count = 0;
            bool append = false;

            using (MemoryStream byteCodeStream = new MemoryStream())
            {
                string lwr = text.ToLower();
                for (int i = 0; i < lwr.Length; i++)
                {
                    char c = lwr[i];
                    if ((c >= '0') && (c <= '9'))
                        chars[count++] = c;
                    else if ((c >= 'a') && (c <= 'f'))
                        chars[count++] = c;
                    else
                        append = true;
                    // A full pair is flushed at once, so runs of digits are split into bytes from
                    // left to right.
                    if (count == 2)
                        append = true;
                    if (append)
                    {
                        if (count > 0)
                            byteCodeStream.WriteByte(byte.Parse(new String(chars, 0, count),
                                System.Globalization.NumberStyles.HexNumber));
                        append = false;
                        count = 0;
                    }
                }
                // Flushes a trailing single digit or pair left over when the text ends.
                if (count > 0)
                    byteCodeStream.WriteByte(byte.Parse(new String(chars, 0, count),
                        System.Globalization.NumberStyles.HexNumber));

                result = byteCodeStream.ToArray();
            }
            return result;
        }

        public static void InitByteArray(byte[] bytaArray, byte b)
        {
            for (int i = 0; i < bytaArray.Length; i++)
            {
                bytaArray[i] = b;
            }
        }


        #region ReadFromReader

        /// <summary>
        /// Each overload reads the item's size from the current position and advances the reader.
        /// BinaryReader reads multi-byte values in little-endian order.
        /// </summary>
        public static void ReadFromReader(this BinaryReader reader, ref byte item)
        {
            item = reader.ReadByte();
        }

        public static void ReadFromReader(this BinaryReader reader, ref sbyte item)
        {
            item = reader.ReadSByte();
        }

        public static void ReadFromReader(this BinaryReader reader, ref UInt16 item)
        {
            item = reader.ReadUInt16();
        }

        public static void ReadFromReader(this BinaryReader reader, ref UInt32 item)
        {
            item = reader.ReadUInt32();
        }

        public static void ReadFromReader(this BinaryReader reader, ref UInt64 item)
        {
            item = reader.ReadUInt64();
        }

        public static void ReadFromReader(this BinaryReader reader, ref Int16 item)
        {
            item = reader.ReadInt16();
        }

        public static void ReadFromReader(this BinaryReader reader, ref Int32 item)
        {
            item = reader.ReadInt32();
        }

        public static void ReadFromReader(this BinaryReader reader, ref Int64 item)
        {
            item = reader.ReadInt64();
        }

        public static void ReadFromReader(this BinaryReader reader, ref bool item)
        {
            item = reader.ReadBoolean();
        }

        public static void ReadFromReader(this BinaryReader reader, ref char item)
        {
            item = reader.ReadChar();
        }

        public static void ReadFromReader(this BinaryReader reader, ref float item)
        {
            item = reader.ReadSingle();
        }

        public static void ReadFromReader(this BinaryReader reader, ref double item)
        {
            item = reader.ReadDouble();
        }

        public static void ReadFromReader(this BinaryReader reader, IPacket item)
        {
            // Reads item.GetSize() bytes and lets the packet parse them. If the stream ends first,
            // ReadBytes returns a shorter array and that is what the packet receives.
            item.FromBytes(reader.ReadBytes(item.GetSize()));
        }

        public static void ReadFromReader(this BinaryReader reader, IPacket item, int count)
        {
            item.FromBytes(reader.ReadBytes(count));
        }


        /// <summary>
        /// The existing array's length sets how many elements to read, and the array is then
        /// replaced by a new one. For char[] the count is in characters of the reader's encoding,
        /// not bytes.
        /// </summary>
        public static void ReadFromReader(this BinaryReader reader, ref char[] item)
        {
            item = reader.ReadChars(item.Length);
        }

        public static void ReadFromReader(this BinaryReader reader, ref byte[] item)
        {
            item = reader.ReadBytes(item.Length);
        }

        /// <summary>
        /// Numeric arrays are filled in place one element at a time, so their current length sets
        /// the count.
        /// </summary>
        public static void ReadFromReader(this BinaryReader reader, ref UInt16[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = reader.ReadUInt16();
            }
        }

        public static void ReadFromReader(this BinaryReader reader, ref UInt32[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = reader.ReadUInt32();
            }
        }

        public static void ReadFromReader(this BinaryReader reader, ref UInt64[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = reader.ReadUInt64();
            }
        }

        public static void ReadFromReader(this BinaryReader reader, ref Int16[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = reader.ReadInt16();
            }
        }

        public static void ReadFromReader(this BinaryReader reader, ref Int32[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = reader.ReadInt32();
            }
        }

        public static void ReadFromReader(this BinaryReader reader, ref Int64[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i] = reader.ReadInt64();
            }
        }

        /// <summary>
        /// Every element must already be constructed, and each one reads its own GetSize() bytes in
        /// array order.
        /// </summary>
        public static void ReadFromReader(this BinaryReader reader, IPacket[] item)
        {
            for (int i = 0; i < item.Length; i++)
            {
                item[i].FromBytes(reader.ReadBytes(item[i].GetSize()));
            }
        }

        /// <summary>
        /// Reads a fixed field of length bytes and keeps the text before the first zero byte, with
        /// all '\0' removed. The reader advances by the whole field length.
        /// </summary>
        public static void ReadFromReader(this BinaryReader reader, ref string item,int length)
        {
            item = GetStringFromBytes(reader.ReadBytes(length));
        }

        #endregion ReadFromReader

        /// <summary>
        /// Like ReadFromReader for a packet, but also returns the raw bytes the packet was parsed
        /// from.
        /// </summary>
        public static byte[] ReadFromReaderReturnValue(this BinaryReader reader, IPacket item)
        {
            byte[] bData = reader.ReadBytes(item.GetSize());
            item.FromBytes(bData);
            return bData;
        }

        /// <summary>
        /// The CheckLength readers read only when enough bytes remain; otherwise they leave item
        /// unchanged and do not move the reader. The test Position &lt; Length - (n-1) means at
        /// least n bytes remain. With Length 10 and Position 7, an Int32 (n = 4) gives 7 &lt; 7,
        /// which is false, so the read is skipped.
        /// </summary>
        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref byte item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                item = reader.ReadByte();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref bool item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length)
                item = reader.ReadBoolean();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref Int16 item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 1)
                item = reader.ReadInt16();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref UInt16 item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 1)
                item = reader.ReadUInt16();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref Int32 item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 3)
                item = reader.ReadInt32();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref UInt32 item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 3)
                item = reader.ReadUInt32();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref UInt64 item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 7)
                item = reader.ReadUInt64();
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref double item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 7)
                item = reader.ReadDouble();
        }

        /// <summary>
        /// For a byte array, n is the existing length. A zero-length array passes the test and
        /// reads nothing.
        /// </summary>
        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref byte[] item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - (item.Length - 1))
                item = reader.ReadBytes(item.Length);
        }

        /// <summary>
        /// Unlike the other CheckLength overloads, this one returns whether the packet was read.
        /// </summary>
        public static bool ReadFromReaderCheckLength(this BinaryReader reader, IPacket item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - (item.GetSize() - 1))
            {
                item.FromBytes(reader.ReadBytes(item.GetSize()));
                return true;
            }
            else
                return false;
        }

        public static void ReadFromReaderCheckLength(this BinaryReader reader, ref float item)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length - 3)
                item = reader.ReadSingle();
        }


        /// <summary>
        /// Adds up the wire size of the given values: 2, 4 or 8 bytes for the integer widths,
        /// GetSize() for packets, and element count times width for arrays. A string counts one
        /// byte per character. Example: GetSize((byte)1, (ushort)2, new int[3]) is 1 + 2 + 12 = 15.
        /// A value matching none of the listed types adds nothing.
        /// </summary>
        public static int GetSize(params object[] objectList)
        {
            int size = 0;

            foreach (object item in objectList)
            {
                // char counts as one byte here, matching the low-byte string helpers above rather
                // than the two bytes of a .NET char. An IPacket array counts as its length times
                // the size of its first element.
                if (item is byte || item is sbyte || item is bool || item is char) size += 1;
                else if (item is UInt16 || item is Int16) size += 2;
                else if (item is UInt32 || item is Int32) size += 4;
                else if (item is UInt64 || item is Int64) size += 8;
                else if (item is IPacket) size += ((IPacket)item).GetSize();
                else if (item is byte[]) size += ((byte[])item).Length;
                else if (item is sbyte[]) size += ((sbyte[])item).Length;
                else if (item is bool[]) size += ((bool[])item).Length;
                else if (item is char[]) size += ((char[])item).Length;
                else if (item is UInt16[]) size += ((UInt16[])item).Length * 2;
                else if (item is Int16[]) size += ((Int16[])item).Length * 2;
                else if (item is UInt32[]) size += ((UInt32[])item).Length * 4;
                else if (item is Int32[]) size += ((Int32[])item).Length * 4;
                else if (item is UInt64[]) size += ((UInt64[])item).Length * 8;
                else if (item is Int64[]) size += ((Int64[])item).Length * 8;
                else if (item is IPacket[]) size += ((IPacket[])item).Length * ((IPacket[])item)[0].GetSize();
                else if (item is string) size += ((string)item).Length;
                
            }

            return size;
        }
    }
}
