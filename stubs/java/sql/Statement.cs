// Stand-in for J#'s java.sql.Statement: runs SQL text on a connection.
namespace java.sql
{
    public interface Statement
    {
        /// <summary>Runs a query and gives its rows; throws SQLException if the SQL returns no rows.</summary>
        ResultSet executeQuery(string sql);

        /// <summary>Runs INSERT/UPDATE/DELETE/DDL and gives the number of rows changed (0 for DDL).</summary>
        int executeUpdate(string sql);

        void close();
    }
}
