// Stand-in for J#'s java.lang.IllegalArgumentException.
namespace java.lang
{
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}
