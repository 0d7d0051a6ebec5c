// Stand-in for J#'s java.net.ProtocolException: an error in the protocol spoken over a socket.
namespace java.net
{
    public class ProtocolException : java.io.IOException
    {
        public ProtocolException(string message) : base(message) { }
    }
}
