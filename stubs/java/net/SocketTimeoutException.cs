// Stand-in for J#'s java.net.SocketTimeoutException: a socket read or accept that timed out (setSoTimeout).
namespace java.net
{
    public class SocketTimeoutException : java.io.IOException
    {
        public SocketTimeoutException(string message) : base(message) { }
    }
}
