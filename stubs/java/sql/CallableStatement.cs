// Stand-in for J#'s java.sql.CallableStatement: a PreparedStatement for "{call f(?, ...)}" (no OUT parameters here).
namespace java.sql
{
    public interface CallableStatement : PreparedStatement
    {
    }
}
