// Stand-in for J#'s java.lang.RuntimeException.
namespace java.lang
{
    public class RuntimeException : java.lang.Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
}
