// Stand-in for the PostgreSQL JDBC driver's prepared (and callable) statement: the ? placeholders become the
// positional parameters $1, $2, ... of an NpgsqlCommand; values stay set between executions, as in JDBC.
using System;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace java.sql
{
    internal sealed class PgPreparedStatement : PgStatement, CallableStatement
    {
        private readonly string sql;
        private readonly NpgsqlParameter[] parameters;

        internal PgPreparedStatement(PgConnection connection, string jdbcSql) : base(connection)
        {
            sql = Translate(jdbcSql, out int count);
            parameters = new NpgsqlParameter[count];
        }

        /// <summary>Replaces each ? outside quoted literals and names by $n.</summary>
        private static string Translate(string text, out int count)
        {
            StringBuilder result = new StringBuilder(text.Length + 16);
            count = 0;
            char quote = '\0';
            // Only '...' and "..." are skipped, unlike the PostgreSQL JDBC driver's parser, which
            // also leaves ? alone inside comments and dollar-quoted strings and reads ?? as one
            // literal question mark.
            foreach (char c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == '?')
                {
                    result.Append('$').Append(++count);
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        public override ResultSet executeQuery(string sql) => throw NoQueryString();

        public override int executeUpdate(string sql) => throw NoQueryString();

        private static SQLException NoQueryString() =>
            new SQLException("Can't use query methods that take a query string on a PreparedStatement.");

        public ResultSet executeQuery() => Query(sql, Bound());

        public int executeUpdate() => Update(sql, Bound());

        private NpgsqlParameter[] Bound()
        {
            NpgsqlParameter[] bound = new NpgsqlParameter[parameters.Length];
            for (int n = 0; n < parameters.Length; n++)
            {
                if (parameters[n] == null)
                    throw new SQLException("No value specified for parameter " + (n + 1) + ".");
                bound[n] = parameters[n].Clone();
            }
            return bound;
        }

        private void Set(int parameterIndex, NpgsqlDbType type, object value)
        {
            if (parameterIndex < 1 || parameterIndex > parameters.Length)
                throw new SQLException("The column index is out of range: " + parameterIndex + ", number of columns: " + parameters.Length + ".");
            parameters[parameterIndex - 1] = new NpgsqlParameter { NpgsqlDbType = type, Value = value ?? DBNull.Value };
        }

        public void setString(int parameterIndex, string x) => Set(parameterIndex, NpgsqlDbType.Varchar, x);

        public void setInt(int parameterIndex, int x) => Set(parameterIndex, NpgsqlDbType.Integer, x);

        public void setLong(int parameterIndex, long x) => Set(parameterIndex, NpgsqlDbType.Bigint, x);

        /// <summary>Sent as a TIMESTAMP (without time zone) in local time, as the Java driver does.</summary>
        public void setTimestamp(int parameterIndex, Timestamp x)
        {
            object value = null;
            if (x != null)
                value = DateTime.SpecifyKind(DateTimeOffset.FromUnixTimeMilliseconds(x.getTime()).ToLocalTime().DateTime, DateTimeKind.Unspecified);
            Set(parameterIndex, NpgsqlDbType.Timestamp, value);
        }

        private static byte[] ToBytes(sbyte[] x, int length)
        {
            if (x == null)
                return null;
            byte[] bytes = new byte[length];
            Buffer.BlockCopy(x, 0, bytes, 0, length);
            return bytes;
        }

        public void setBinaryStream(int parameterIndex, java.io.InputStream x, int length)
        {
            if (x == null)
            {
                Set(parameterIndex, NpgsqlDbType.Bytea, null);
                return;
            }
            if (length < 0)
                throw new SQLException("Invalid stream length " + length + ".");
            sbyte[] buffer = new sbyte[length];
            int read = 0;
            try
            {
                while (read < length)
                {
                    int n = x.read(buffer, read, length - read);
                    if (n < 0)
                        break;
                    read += n;
                }
            }
            catch (java.io.IOException e)
            {
                throw new SQLException("Error reading the stream for parameter " + parameterIndex + ": " + e.getMessage(), e);
            }
            Set(parameterIndex, NpgsqlDbType.Bytea, ToBytes(buffer, read));
        }
    }
}
