// Stand-in for J#'s java.sql.Connection (JDBC 1): the members velmeren.sql.Connection implements and delegates.
namespace java.sql
{
    public interface Connection
    {
        /// <summary>
        /// Java's Connection also defines TRANSACTION_NONE (0), which this stub leaves out.
        /// </summary>
        const int TRANSACTION_READ_UNCOMMITTED = 1;
        const int TRANSACTION_READ_COMMITTED = 2;
        const int TRANSACTION_REPEATABLE_READ = 4;
        const int TRANSACTION_SERIALIZABLE = 8;

        void clearWarnings();
        void close();
        void commit();
        Statement createStatement();
        bool getAutoCommit();
        string getCatalog();
        DatabaseMetaData getMetaData();
        int getTransactionIsolation();
        SQLWarning getWarnings();
        bool isClosed();
        bool isReadOnly();
        string nativeSQL(string sql);
        CallableStatement prepareCall(string sql);
        PreparedStatement prepareStatement(string sql);
        void rollback();
        void setAutoCommit(bool autoCommit);
        void setCatalog(string catalog);
        void setReadOnly(bool readOnly);
        void setTransactionIsolation(int level);
    }
}
