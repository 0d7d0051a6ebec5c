// Stand-in for J#'s java.net.UnknownHostException: a host name that does not resolve.
namespace java.net
{
    public class UnknownHostException : java.io.IOException
    {
        public UnknownHostException(string message) : base(message) { }
    }
}
