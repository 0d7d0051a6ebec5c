// Stand-in for the PostgreSQL JDBC driver's statement: java.sql.Statement over NpgsqlCommand. Rows are read
// in full when the statement runs, so a ResultSet stays readable while the connection runs other statements.
using Npgsql;

namespace java.sql
{
    internal class PgStatement : Statement
    {
        protected readonly PgConnection connection;
        private ResultSet resultSet;
        private int updateCount = -1;
        private bool closed;

        internal PgStatement(PgConnection connection)
        {
            this.connection = connection;
        }

        public virtual ResultSet executeQuery(string sql) => Query(sql, null);

        public virtual int executeUpdate(string sql) => Update(sql, null);

        public void close()
        {
            closed = true;
            resultSet?.close();
            resultSet = null;
        }

        protected ResultSet Query(string sql, NpgsqlParameter[] parameters)
        {
            if (!Execute(sql, parameters))
                throw new SQLException("No results were returned by the query.");
            return resultSet;
        }

        protected int Update(string sql, NpgsqlParameter[] parameters)
        {
            if (Execute(sql, parameters))
                throw new SQLException("A result was returned when none was expected.");
            return updateCount;
        }

        protected bool Execute(string sql, NpgsqlParameter[] parameters)
        {
            if (closed)
                throw new SQLException("This statement has been closed.");
            resultSet?.close();
            resultSet = null;
            updateCount = -1;
            connection.Run(sql, parameters, command =>
            {
                using NpgsqlDataReader reader = command.ExecuteReader();
                // Only the first result is read here; for SQL giving several results, pgjdbc's
                // executeQuery throws "Multiple ResultSets were returned by the query.", which
                // this stub does not.
                if (reader.FieldCount > 0)
                    resultSet = PgResultSet.Read(reader);
                else
                    updateCount = reader.RecordsAffected < 0 ? 0 : reader.RecordsAffected;
                return true;
            });
            return resultSet != null;
        }
    }
}
