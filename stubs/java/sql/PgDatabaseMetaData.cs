// Stand-in for the PostgreSQL JDBC driver's DatabaseMetaData: what PgConnection.getMetaData() gives (nothing reads it).
namespace java.sql
{
    internal sealed class PgDatabaseMetaData : DatabaseMetaData
    {
    }
}
