// Stand-in for J#'s java.io.IOException.
namespace java.io
{
    public class IOException : java.lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }
}
