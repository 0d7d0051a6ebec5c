// Stand-in for J#'s java.io.EOFException: the end of a stream came in the middle of a value.
namespace java.io
{
    public class EOFException : IOException
    {
        public EOFException() { }
    }
}
