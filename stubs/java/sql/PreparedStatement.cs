// Stand-in for J#'s java.sql.PreparedStatement: SQL with ? placeholders whose values are set by 1-based index.
namespace java.sql
{
    public interface PreparedStatement : Statement
    {
        ResultSet executeQuery();
        int executeUpdate();
        void setString(int parameterIndex, string x);
        void setInt(int parameterIndex, int x);
        void setLong(int parameterIndex, long x);
        void setTimestamp(int parameterIndex, Timestamp x);

        /// <summary>Reads length bytes from the stream now and binds them as binary data (bytea).</summary>
        void setBinaryStream(int parameterIndex, java.io.InputStream x, int length);
    }
}
