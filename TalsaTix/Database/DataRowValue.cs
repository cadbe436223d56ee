/*
 * Reads typed values from DataRow columns and turns DataTables into text and back. Each
 * GetRowValue overload returns the caller's default when the column is missing, holds DBNull, or
 * has text that does not parse. The generic form dispatches to these overloads by type. The Object
 * variants return null in those cases instead, and parse strictly. T and F characters stand for
 * true and false. DataTableToString and CreateDataTableFromString use DataTable XML, while
 * SerializeDataTable and DeserializeDataTable use a line-based format with apostrophe-delimited
 * fields.
 */
using System;
using System.Data;
using System.Text;
using System.IO;

namespace TalsaTix.Database
{
    public static class DataRowValue
    {
        /// <summary>
        /// An apostrophe inside a value is written as this marker, because apostrophes delimit
        /// fields in the serialized text; DeserializeDataTable turns it back.
        /// </summary>
        private const string REPLACE = "-|@";
        /// <summary>
        /// A line break inside a value is replaced by this marker in the same way, because the
        /// line break is the row separator.
        /// </summary>
        private const string REPLACE_NEWLINE = "-|#";

        /// <summary>
        /// The numeric overloads parse the value's ToString text rather than casting. For example,
        /// a column holding 300 or "abc" gives the default for Byte, while 42 stored as a long or
        /// as a string gives 42.
        /// </summary>
        public static Byte GetRowValue(DataRow row, string column, Byte defaultValue)
        {
            Byte result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (Byte.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static sbyte GetRowValue(DataRow row, string column, sbyte defaultValue)
        {
            sbyte result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (sbyte.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static ushort GetRowValue(DataRow row, string column, ushort defaultValue)
        {
            ushort result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (ushort.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static uint GetRowValue(DataRow row, string column, uint defaultValue)
        {
            uint result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (uint.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static ulong GetRowValue(DataRow row, string column, ulong defaultValue)
        {
            ulong result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (ulong.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static Int16 GetRowValue(DataRow row, string column, Int16 defaultValue)
        {
            Int16 result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (Int16.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static Int32 GetRowValue(DataRow row, string column, Int32 defaultValue)
        {
            Int32 result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (Int32.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static long GetRowValue(DataRow row, string column, long defaultValue)
        {
            long result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (long.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        /// <summary>
        /// ToString and TryParse both use the current culture, so decimal separators round-trip
        /// only while the culture stays the same.
        /// </summary>
        public static double GetRowValue(DataRow row, string column, double defaultValue)
        {
            double result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (double.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static float GetRowValue(DataRow row, string column, float defaultValue)
        {
            float result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (float.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static bool GetRowValue(DataRow row, string column, bool defaultValue)
        {
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            try
            {
                // Convert.ToBoolean accepts bools, numbers (non-zero is true) and the strings
                // "True" and "False". Anything else, such as "T", throws and yields the default.
                return System.Convert.ToBoolean(row[column]);
            }
            catch { return defaultValue; }

        }

        public static string GetRowValue(DataRow row, string column, string defaultValue)
        {
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            string result = row[column].ToString();
            // An empty string counts as missing and also gives the default.
            if (string.IsNullOrEmpty(result)) return defaultValue;
            return result;
        }

        public static char GetRowValue(DataRow row, string column, char defaultValue)
        {
            char result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            // char.TryParse needs exactly one character, so "AB" gives the default.
            if (char.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static DateTime GetRowValue(DataRow row, string column, DateTime defaultValue)
        {
            DateTime result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (DateTime.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static TimeSpan GetRowValue(DataRow row, string column, TimeSpan defaultValue)
        {
            TimeSpan result;
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            if (TimeSpan.TryParse(row[column].ToString(), out result)) return result;
            return defaultValue;
        }

        public static byte[] GetRowValue(DataRow row, string column, byte[] defaultValue)
        {
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            try
            {
                // A value of any other type fails the cast and yields the default.
                return (byte[])row[column];
            }
            catch { return defaultValue; }
        }

        /// <summary>
        /// The generic and extension form in which callers write the overloads above
        /// (DataRowValue.GetRowValue&lt;T&gt;(row, ...) and row.GetRowValue(...)); it calls the overload for T.
        /// </summary>
        public static T GetRowValue<T>(this DataRow row, string column, T defaultValue)
        {
            // Boxing the default lets each branch unbox it to the exact type. The calls then bind
            // to the non-generic overloads, which match exactly, so the method does not call
            // itself. A T outside the list, such as decimal, throws NotSupportedException.
            object d = defaultValue;
            object r;
            if (typeof(T) == typeof(byte)) r = GetRowValue(row, column, (byte)d);
            else if (typeof(T) == typeof(sbyte)) r = GetRowValue(row, column, (sbyte)d);
            else if (typeof(T) == typeof(ushort)) r = GetRowValue(row, column, (ushort)d);
            else if (typeof(T) == typeof(uint)) r = GetRowValue(row, column, (uint)d);
            else if (typeof(T) == typeof(ulong)) r = GetRowValue(row, column, (ulong)d);
            else if (typeof(T) == typeof(short)) r = GetRowValue(row, column, (short)d);
            else if (typeof(T) == typeof(int)) r = GetRowValue(row, column, (int)d);
            else if (typeof(T) == typeof(long)) r = GetRowValue(row, column, (long)d);
            else if (typeof(T) == typeof(double)) r = GetRowValue(row, column, (double)d);
            else if (typeof(T) == typeof(float)) r = GetRowValue(row, column, (float)d);
            else if (typeof(T) == typeof(bool)) r = GetRowValue(row, column, (bool)d);
            else if (typeof(T) == typeof(string)) r = GetRowValue(row, column, (string)d);
            else if (typeof(T) == typeof(char)) r = GetRowValue(row, column, (char)d);
            else if (typeof(T) == typeof(DateTime)) r = GetRowValue(row, column, (DateTime)d);
            else if (typeof(T) == typeof(TimeSpan)) r = GetRowValue(row, column, (TimeSpan)d);
            else if (typeof(T) == typeof(byte[])) r = GetRowValue(row, column, (byte[])d);
            else throw new NotSupportedException(typeof(T).FullName);
            return (T)r;
        }

        public static bool GetBoolCharRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return false;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return false;
            // Only the exact, case-sensitive text "T" is true; "t", "F", empty text or a missing
            // column give false.
            return row[column].ToString() == "T" ? true : false;
        }

        public static object GetObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            // Empty text is treated like DBNull and gives null; otherwise the stored object is
            // returned as it is.
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            return row[column];
        }

        public static object GetByteObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            // Unlike GetRowValue, Parse throws on text that is not a valid byte instead of falling
            // back; the Int16, UInt16, Int32 and SByte variants behave the same way.
            return byte.Parse(row[column].ToString());
        }

        public static object GetSByteObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            return sbyte.Parse(row[column].ToString());
        }

        public static object GetInt16ObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            return Int16.Parse(row[column].ToString());
        }

        public static object GetUInt16ObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            return ushort.Parse(row[column].ToString());
        }

        public static object GetInt32ObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            return Int32.Parse(row[column].ToString());
        }

        /// <summary>
        /// Konvertálódik a T F karakterbõl
        /// </summary>
        public static object GetBoolObjectRowValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column)) return null;
            if (row[column] is System.DBNull || string.IsNullOrEmpty(row[column].ToString())) return null;
            // Returns a boxed bool, or null for a missing column, DBNull or empty text.
            return row[column].ToString() == "T" ? true : false;
        }

        /// <summary>
        /// T F karakter konverálása logikai értékre
        /// </summary>
        public static bool GetBoolRowValueFromChar(DataRow row, string column, bool defaultValue = false)
        {
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            try
            {
                return row[column].ToString() == "T" ? true : false;
            }
            catch { return defaultValue; }
        }

        /// <summary>
        /// Számot konvertáljuk logikai értékre
        /// </summary>
        public static bool GetBoolRowValueFromInt(DataRow row, string column, bool defaultValue = false)
        {
            if (!row.Table.Columns.Contains(column)) return defaultValue;
            if (row[column] is System.DBNull) return defaultValue;
            try
            {
                // Only text that parses as an int counts: "2" is true, "0" and "-1" are false, and
                // "1.5" falls back to the default.
                return int.Parse(row[column].ToString()) > 0 ? true : false;
            }
            catch { return defaultValue; }
        }

        public static char GetCharFromBool(bool value)
        {
            // Produces the same T/F convention that the char-based readers expect.
            if (value) return 'T';
            return 'F';
        }

        public static string DataTableToString(DataTable dt, string tableName, XmlWriteMode mode = XmlWriteMode.IgnoreSchema)
        {
            if (dt == null)
                return "";
            // Assigning TableName renames the caller's table, and WriteXml uses that name as the
            // element name of each row. With the default IgnoreSchema only data is written, and
            // CreateDataTableFromString reads it back with column types inferred from the XML.
            dt.TableName = tableName;
            StringWriter result = new StringWriter();
            dt.WriteXml(result, mode, false);
            return result.ToString();
        }


        /// <summary>
        /// Szerializáljuk a DataTable-t
        /// Mindig lesz 1 fejléc sor
        /// </summary>
        public static string SerializeDataTable(DataTable dt)
        {
            if (dt == null)
                throw new ArgumentNullException("dt");
            if (dt.Columns.Count == 0)
                throw new ArgumentException("A datatable-nek nincs oszlopa");
            // The first line lists each column as Type@Name between apostrophes, and each row
            // lists its values the same way; every line ends in \n. For example, an Int32 column
            // Id and a String column Name holding 5 and O'Neil give
            // 'System.Int32@Id'System.String@Name' and then '5'O-|@Neil'.
            int columnCount = dt.Columns.Count;
            StringBuilder sb = new StringBuilder();
            using (StringWriter w = new StringWriter(sb))
            {
                w.Write("'");
                foreach (DataColumn column in dt.Columns)
                {
                    w.Write(column.DataType);
                    w.Write("@");
                    w.Write(column.ColumnName);
                    w.Write("'");
                }
                w.Write("\n");
                foreach (DataRow row in dt.Rows)
                {
                    w.Write("'");
                    for (int i = 0; i < columnCount; i++)
                    {
                        if (row[i] is byte[])
                        {
                            // The Base64 alphabet has no apostrophe or line break, so binary
                            // values need no markers. A DBNull value writes an empty field through
                            // ToString.
                            w.Write(Convert.ToBase64String((byte[])row[i]));
                        }
                        else
                            w.Write(row[i].ToString().Replace("'", REPLACE).Replace("\n", REPLACE_NEWLINE));
                        w.Write("'");
                    }
                    w.Write("\n");
                }
            }
            return sb.ToString();
        }

        public static DataTable DeserializeDataTable(string s)
        {
            if (string.IsNullOrEmpty(s))
                throw new ArgumentNullException("s");
            //A \n-el osztom fel a sorokra
            string[] data = s.Split('\n');

            // Column types come from Type.GetType on the written full name, such as System.Int32.
            DataTable result = new DataTable();
            //az elsõ sor az oszlop fejrész
            string[] columns = data[0].Split('\'');
            //Itt egy oszlopom elõtt a \n ezért hozzáadok egyel kevesebbet
            for (int i = 1; i < columns.Length - 1; i++)
            {
                //Oszlop típus+@+neve
                string[] column = columns[i].Split(new char[] { '@' }, 2);
                //A 0. index az oszlop típusa
                Type t = Type.GetType(column[0]);
                // Because the split stops at two parts, any further @ inside a column name stays
                // in column[1].
                result.Columns.Add(column[1], t);
            }

            //Itt 1 vel korábban kezdem (mert a 0 elem a fejléc)
            //És 1 vel korábban ér véget, mert az utolsó sor üres (Az összes sor üres után van \n, és azt pedig splittem)
            for (int i = 1; i < data.Length - 1; i++)
            {
                // A row '5'Bob' splits into "", "5", "Bob" and "", so d takes the two middle
                // values and row[j + 1] is the field for column j.
                string[] row = data[i].Split('\'');
                //A 0. index és az utolsó nem kell belõle, mivel a row sora mindig 'input data', tehát az elso és utolsó elem üres
                object[] d = new object[row.Length - 2];
                Array.Copy(row, 1, d, 0, d.Length);
                for (int j = 0; j < d.Length; j++)
                {
                    // An empty field in a byte[] column decodes to an empty array, not DBNull.
                    // Empty fields in other non-string columns become DBNull, while string columns
                    // keep "".
                    if (result.Columns[j].DataType == typeof(byte[]))
                    {
                        d[j] = Convert.FromBase64String(row[j + 1]);
                    }
                    else if (string.IsNullOrEmpty(row[j + 1]) && result.Columns[j].DataType != typeof(string))
                        d[j] = System.DBNull.Value;
                    else if (row[j + 1].Contains(REPLACE) || row[j + 1].Contains(REPLACE_NEWLINE))
                        d[j] = row[j + 1].Replace(REPLACE, "'").Replace(REPLACE_NEWLINE, "\n");
                    else
                        d[j] = row[j + 1];
                }
                // The values are still strings here; Rows.Add converts each one to its column's
                // type.
                result.Rows.Add(d);
            }
            return result;
        }

        public static DataTable CreateDataTableFromString(string s)
        {
            DataTable result = new DataTable();
            DataSet ds = new DataSet();
            using (StringReader sr = new StringReader(s))
            {
                ds.ReadXml(sr);
            }
            // Input that yields no table gives a new empty DataTable.
            if (ds.Tables.Count == 0) return result;
            result = ds.Tables[0];
            // Removing the table from the temporary DataSet lets the caller add it to another
            // DataSet, which refuses a table still owned by one.
            ds.Tables.Remove(result);
            return result;
        }
    }
}
