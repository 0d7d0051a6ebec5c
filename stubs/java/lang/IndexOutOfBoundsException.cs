// Stand-in for J#'s java.lang.IndexOutOfBoundsException.
namespace java.lang
{
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }
}
