// Stand-in for J#'s java.net.SocketException: a socket error.
namespace java.net
{
    public class SocketException : java.io.IOException
    {
        public SocketException(string message) : base(message) { }
    }
}
