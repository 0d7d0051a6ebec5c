// Stand-in for J#'s java.lang.InstantiationException: thrown by Class.newInstance for abstract types or types without a no-argument constructor.
namespace java.lang
{
    public class InstantiationException : Exception
    {
        public InstantiationException(string message) : base(message) { }
    }
}
