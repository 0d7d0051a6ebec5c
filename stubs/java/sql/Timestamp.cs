// Stand-in for J#'s java.sql.Timestamp: a java.util.Date bound to SQL TIMESTAMP values (milliseconds since 1970 UTC).
namespace java.sql
{
    public class Timestamp : java.util.Date
    {
        public Timestamp(long time) : base(time) { }
    }
}
