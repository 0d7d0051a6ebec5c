// Stand-in for J#'s java.sql.DatabaseMetaData: only passed on by velmeren.sql.Connection.getMetaData(); nothing reads it.
namespace java.sql
{
    public interface DatabaseMetaData
    {
    }
}
