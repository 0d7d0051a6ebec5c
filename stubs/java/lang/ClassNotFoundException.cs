// Stand-in for J#'s java.lang.ClassNotFoundException.
namespace java.lang
{
    public class ClassNotFoundException : java.lang.Exception
    {
        public ClassNotFoundException(string message) : base(message) { }
    }
}
