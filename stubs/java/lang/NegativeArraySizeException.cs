// Stand-in for J#'s java.lang.NegativeArraySizeException.
namespace java.lang
{
    public class NegativeArraySizeException : RuntimeException
    {
        public NegativeArraySizeException() { }
    }
}
