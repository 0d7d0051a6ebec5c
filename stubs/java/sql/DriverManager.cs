// Stand-in for J#'s java.sql.DriverManager: opens "jdbc:postgresql://host[:port]/database" with Npgsql.
using System;
using Npgsql;

namespace java.sql
{
    public class DriverManager
    {
        private const string Prefix = "jdbc:postgresql:";

        /// <summary>Connects to PostgreSQL with the "user" and "password" of info.</summary>
        public static Connection getConnection(string url, java.util.Properties info)
        {
            if (url == null)
                throw new SQLException("The url cannot be null");
            // Only PostgreSQL URLs are accepted and no registered driver is consulted; of info
            // only "user" and "password" are read, while Java passes every property to the driver.
            if (!url.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                throw new SQLException("No suitable driver found for " + url);

            // no pooling in Npgsql: Connection.close() closes the database connection, as JDBC's does
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder { Pooling = false };
            if (!Uri.TryCreate(url.Substring("jdbc:".Length), UriKind.Absolute, out Uri uri))
                throw new SQLException("Invalid url " + url);
            builder.Host = uri.IdnHost.Length == 0 ? "localhost" : uri.IdnHost;
            if (uri.Port > 0)
                builder.Port = uri.Port;
            string database = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
            if (database.Length > 0)
                builder.Database = database;
            if (info?.get("user") is string user)
                builder.Username = user;
            if (info?.get("password") is string password)
                builder.Password = password;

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
    }
}
