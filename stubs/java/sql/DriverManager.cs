// Stand-in for J#'s java.sql.DriverManager: opens "jdbc:postgresql://host[:port]/database[?key=value&...]" with Npgsql.
using System;
using Npgsql;

namespace java.sql
{
    public class DriverManager
    {
        private const string Prefix = "jdbc:postgresql:";

        /// <summary>Connects to PostgreSQL. "user" and "password" come from info or the URL's query;
        /// also understood: connectTimeout (seconds), ApplicationName, currentSchema, sslmode.</summary>
        public static Connection getConnection(string url, java.util.Properties info)
        {
            if (url == null)
                throw new SQLException("The url cannot be null");
            if (!url.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                throw new SQLException("No suitable driver found for " + url);

            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            string rest = url.Substring(Prefix.Length);
            int question = rest.IndexOf('?');
            string query = question < 0 ? "" : rest.Substring(question + 1);
            if (question >= 0)
                rest = rest.Substring(0, question);

            if (rest.StartsWith("//"))
            {
                int slash = rest.IndexOf('/', 2);
                string hosts = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                SetHost(builder, hosts, url);
                rest = slash < 0 ? "" : rest.Substring(slash + 1);
            }
            else
            {
                builder.Host = "localhost";
            }
            if (rest.Length > 0)
                builder.Database = Uri.UnescapeDataString(rest);

            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                Apply(builder, key, value, url);
            }
            if (info != null)
            {
                foreach (string key in new[] { "user", "password", "connectTimeout", "ApplicationName", "currentSchema", "sslmode" })
                    if (info.get(key) is string value)
                        Apply(builder, key, value, url);
            }

            NpgsqlConnection connection = new NpgsqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
                return new PgConnection(connection);
            }
            catch (Exception e)
            {
                connection.Dispose();
                throw SQLException.From(e);
            }
        }

        private static void SetHost(NpgsqlConnectionStringBuilder builder, string hosts, string url)
        {
            if (hosts.Length == 0 || hosts.Contains(','))
            {
                builder.Host = hosts.Length == 0 ? "localhost" : hosts;
                return;
            }
            string host = hosts;
            string port = null;
            if (hosts.StartsWith("["))
            {
                int close = hosts.IndexOf(']');
                host = close < 0 ? hosts : hosts.Substring(1, close - 1);
                if (close >= 0 && close + 1 < hosts.Length && hosts[close + 1] == ':')
                    port = hosts.Substring(close + 2);
            }
            else if (hosts.IndexOf(':') >= 0)
            {
                host = hosts.Substring(0, hosts.IndexOf(':'));
                port = hosts.Substring(hosts.IndexOf(':') + 1);
            }
            builder.Host = host;
            if (!string.IsNullOrEmpty(port))
            {
                if (!int.TryParse(port, out int number) || number < 1 || number > 65535)
                    throw new SQLException("Invalid port number in " + url);
                builder.Port = number;
            }
        }

        private static void Apply(NpgsqlConnectionStringBuilder builder, string key, string value, string url)
        {
            switch (key)
            {
                case "user":
                    builder.Username = value;
                    break;
                case "password":
                    builder.Password = value;
                    break;
                case "connectTimeout":
                    if (!int.TryParse(value, out int seconds) || seconds < 0)
                        throw new SQLException("Invalid connectTimeout in " + url + ": " + value);
                    builder.Timeout = seconds;
                    break;
                case "ApplicationName":
                    builder.ApplicationName = value;
                    break;
                case "currentSchema":
                    builder.SearchPath = value;
                    break;
                case "sslmode":
                    if (!Enum.TryParse(value.Replace("-", ""), true, out SslMode mode))
                        throw new SQLException("Invalid sslmode in " + url + ": " + value);
                    builder.SslMode = mode;
                    break;
            }
        }
    }
}
