// Stand-in for J#'s java.sql.SQLException: a database error (the message of a PostgreSQL error starts with its SQLSTATE).
namespace java.sql
{
    /// <summary>
    /// There is no getSQLState() here, unlike JDBC's SQLException, so the SQLSTATE is found only in
    /// the message.
    /// </summary>
    public class SQLException : java.lang.Exception
    {
        public SQLException(string reason) : base(reason) { }
        public SQLException(string reason, global::System.Exception cause) : base(reason, cause) { }

        /// <summary>Gives the SQLException for a failure of Npgsql (or returns it if it is one).</summary>
        internal static SQLException From(global::System.Exception e) => e switch
        {
            SQLException sql => sql,
            Npgsql.PostgresException pg => new SQLException(pg.SqlState + ": " + pg.MessageText + (pg.Detail != null ? " (" + pg.Detail + ")" : ""), e),
            _ => new SQLException(e.Message, e),
        };
    }
}
