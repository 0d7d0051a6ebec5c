// Stand-in for J#'s java.sql.ResultSet: the rows of a query, read forward with next(); columns are 1-based or by name.
namespace java.sql
{
    public interface ResultSet
    {
        bool next();

        /// <summary>True if the last column read was SQL NULL.</summary>
        bool wasNull();

        string getString(int columnIndex);
        string getString(string columnName);
        int getInt(int columnIndex);
        int getInt(string columnName);
        long getLong(int columnIndex);
        long getLong(string columnName);
        Timestamp getTimestamp(int columnIndex);
        Timestamp getTimestamp(string columnName);
        sbyte[] getBytes(int columnIndex);
        sbyte[] getBytes(string columnName);
        java.io.InputStream getBinaryStream(int columnIndex);
        java.io.InputStream getBinaryStream(string columnName);
        object getObject(int columnIndex);
        object getObject(string columnName);
        void close();
    }
}
