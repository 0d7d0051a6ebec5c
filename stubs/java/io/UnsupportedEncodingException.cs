// Stand-in for J#'s java.io.UnsupportedEncodingException: thrown for a charset name that has no encoding.
namespace java.io
{
    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message) { }
    }
}
