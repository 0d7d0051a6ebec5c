// Stand-in for J#'s java.sql.SQLWarning: a notice or warning the server sent, chained to the ones after it.
namespace java.sql
{
    public class SQLWarning : SQLException
    {
        private SQLWarning next;

        public SQLWarning() { }
        public SQLWarning(string reason) : base(reason) { }

        public SQLWarning getNextWarning() => next;

        internal void Append(SQLWarning warning)
        {
            SQLWarning last = this;
            while (last.next != null)
                last = last.next;
            last.next = warning;
        }
    }
}
