// Stand-in for J#'s java.net.MalformedURLException: a malformed URL.
namespace java.net
{
    public class MalformedURLException : java.io.IOException
    {
        public MalformedURLException(string message) : base(message) { }
    }
}
