// Stand-in for J#'s java.sql.SQLWarning: a notice or warning the server sent.
namespace java.sql
{
    public class SQLWarning : SQLException
    {
        public SQLWarning(string reason) : base(reason) { }
    }
}
