// Stand-in for the PostgreSQL JDBC driver's result set: the rows of the first result of a query, read in full
// from an NpgsqlDataReader; getters convert as the Java driver does (NULL gives null, 0 or false; wasNull tells).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Npgsql;

namespace java.sql
{
    internal sealed class PgResultSet : ResultSet
    {
        private readonly string[] names;
        private List<object[]> rows;
        private int row = -1;
        private bool lastNull;

        private PgResultSet(string[] names, List<object[]> rows)
        {
            this.names = names;
            this.rows = rows;
        }

        internal static PgResultSet Read(NpgsqlDataReader reader)
        {
            string[] names = new string[reader.FieldCount];
            for (int i = 0; i < names.Length; i++)
                names[i] = reader.GetName(i);
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[names.Length];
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
            return new PgResultSet(names, rows);
        }

        public bool next()
        {
            CheckOpen();
            if (row < rows.Count)
                row++;
            return row < rows.Count;
        }

        public bool wasNull() => lastNull;

        public void close() => rows = null;

        private void CheckOpen()
        {
            if (rows == null)
                throw new SQLException("This ResultSet is closed.");
        }

        private int Index(string columnName)
        {
            for (int i = 0; i < names.Length; i++)
                if (string.Equals(names[i], columnName, StringComparison.OrdinalIgnoreCase))
                    return i + 1;
            throw new SQLException("The column name " + columnName + " was not found in this ResultSet.");
        }

        /// <summary>The value of a column of the current row, null for SQL NULL.</summary>
        private object Value(int columnIndex)
        {
            CheckOpen();
            if (row < 0 || row >= rows.Count)
                throw new SQLException("ResultSet not positioned properly, perhaps you need to call next.");
            if (columnIndex < 1 || columnIndex > names.Length)
                throw new SQLException("The column index is out of range: " + columnIndex + ", number of columns: " + names.Length + ".");
            object value = rows[row][columnIndex - 1];
            lastNull = value == null || value is DBNull;
            return lastNull ? null : value;
        }

        public string getString(int columnIndex) => Text(Value(columnIndex));

        public string getString(string columnName) => getString(Index(columnName));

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

        public int getInt(string columnName) => getInt(Index(columnName));

        public long getLong(int columnIndex) => Integral(Value(columnIndex), long.MinValue, long.MaxValue, "long");

        public long getLong(string columnName) => getLong(Index(columnName));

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

        /// <summary>TIMESTAMP values are local time, TIMESTAMPTZ values an instant.</summary>
        public Timestamp getTimestamp(int columnIndex)
        {
            object value = Value(columnIndex);
            switch (value)
            {
                case null:
                    return null;
                case DateTime d:
                    return new Timestamp(new DateTimeOffset(d).ToUnixTimeMilliseconds());
                case DateTimeOffset o:
                    return new Timestamp(o.ToUnixTimeMilliseconds());
                case string s when DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime parsed):
                    return new Timestamp(new DateTimeOffset(parsed).ToUnixTimeMilliseconds());
                default:
                    throw new SQLException("Cannot convert the column of type " + value.GetType().Name + " to requested type timestamp.");
            }
        }

        public Timestamp getTimestamp(string columnName) => getTimestamp(Index(columnName));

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

        public sbyte[] getBytes(string columnName) => getBytes(Index(columnName));

        public java.io.InputStream getBinaryStream(int columnIndex)
        {
            sbyte[] bytes = getBytes(columnIndex);
            return bytes == null ? null : new java.io.ByteArrayInputStream(bytes);
        }

        public java.io.InputStream getBinaryStream(string columnName) => getBinaryStream(Index(columnName));

        /// <summary>The .NET value Npgsql gives, except bytea as sbyte[] and date/time values as Timestamp.</summary>
        public object getObject(int columnIndex)
        {
            object value = Value(columnIndex);
            if (value is byte[] || value is DateTime || value is DateTimeOffset)
                return value is byte[] ? getBytes(columnIndex) : getTimestamp(columnIndex);
            return value;
        }

        public object getObject(string columnName) => getObject(Index(columnName));
    }
}
