// Stand-in for the PostgreSQL JDBC driver class: it is empty and only makes Class.forName("org.postgresql.Driver")
// succeed; java.sql.DriverManager opens PostgreSQL connections itself, with Npgsql.
namespace org.postgresql
{
    public class Driver
    {
    }
}
