// Stand-in for J#'s java.sql.ResultSet: the rows of a query, read forward with next(); columns are 1-based.
namespace java.sql
{
    public interface ResultSet
    {
        bool next();
        string getString(int columnIndex);
        int getInt(int columnIndex);
        long getLong(int columnIndex);
        sbyte[] getBytes(int columnIndex);
        void close();
    }
}
