// Stand-in for J#'s java.net.BindException: a ServerSocket could not bind its port (in use or not permitted).
namespace java.net
{
    public class BindException : SocketException
    {
        public BindException(string message) : base(message) { }
    }
}
