// Stand-in for the PostgreSQL JDBC driver's result set: the rows of the first result of a query, read in full
// from an NpgsqlDataReader; getters convert as the Java driver does (NULL gives null or 0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Npgsql;

namespace java.sql
{
    internal sealed class PgResultSet : ResultSet
    {
        private readonly int columns;
        private List<object[]> rows;
        private int row = -1;

        private PgResultSet(int columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        internal static PgResultSet Read(NpgsqlDataReader reader)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                for (int i = 0; i < values.Length; i++)
                {
                    try
                    {
                        values[i] = reader.GetValue(i);
                    }
                    catch (Exception e) when (e is InvalidCastException || e is NotSupportedException)
                    {
                        values[i] = reader.GetFieldValue<string>(i);
                    }
                }
                rows.Add(values);
            }
            return new PgResultSet(reader.FieldCount, rows);
        }

        public bool next()
        {
            CheckOpen();
            if (row < rows.Count)
                row++;
            return row < rows.Count;
        }

        public void close() => rows = null;

        private void CheckOpen()
        {
            if (rows == null)
                throw new SQLException("This ResultSet is closed.");
        }

        /// <summary>The value of a column of the current row, null for SQL NULL.</summary>
        private object Value(int columnIndex)
        {
            CheckOpen();
            if (row < 0 || row >= rows.Count)
                throw new SQLException("ResultSet not positioned properly, perhaps you need to call next.");
            if (columnIndex < 1 || columnIndex > columns)
                throw new SQLException("The column index is out of range: " + columnIndex + ", number of columns: " + columns + ".");
            object value = rows[row][columnIndex - 1];
            return value is DBNull ? null : value;
        }

        public string getString(int columnIndex) => Text(Value(columnIndex));

        private static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case bool b:
                    return b ? "t" : "f";
                case DateTime d:
                    string text = d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture).TrimEnd('.');
                    // A UTC value (as Npgsql gives for timestamptz) always gets +00 here, while
                    // the server text that pgjdbc returns shows the offset of the session's time
                    // zone, which pgjdbc sets to the JVM's default.
                    return d.Kind == DateTimeKind.Utc ? text + "+00" : text;
                case byte[] bytes:
                    return "\\x" + Convert.ToHexString(bytes).ToLowerInvariant();
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public int getInt(int columnIndex) => (int)Integral(Value(columnIndex), int.MinValue, int.MaxValue, "int");

        public long getLong(int columnIndex) => Integral(Value(columnIndex), long.MinValue, long.MaxValue, "long");

        private static long Integral(object value, long min, long max, string type)
        {
            long result;
            try
            {
                switch (value)
                {
                    case null:
                        return 0;
                    case bool b:
                        return b ? 1 : 0;
                    case string s:
                        // Text such as "3.7" throws here, whereas pgjdbc, after a failed plain
                        // integer parse, reads the text as a decimal and truncates it, giving 3.
                        result = long.Parse(s.Trim(), CultureInfo.InvariantCulture);
                        break;
                    case float or double or decimal:
                        result = (long)Math.Truncate(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                        break;
                    default:
                        result = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new SQLException("Bad value for type " + type + " : " + Text(value));
            }
            if (result < min || result > max)
                throw new SQLException("Bad value for type " + type + " : " + Text(value));
            return result;
        }

        /// <summary>bytea gives its bytes; any other column the UTF-8 bytes of its text.</summary>
        public sbyte[] getBytes(int columnIndex)
        {
            object value = Value(columnIndex);
            if (value == null)
                return null;
            byte[] bytes = value as byte[] ?? Encoding.UTF8.GetBytes(Text(value));
            sbyte[] result = new sbyte[bytes.Length];
            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            return result;
        }
    }
}
