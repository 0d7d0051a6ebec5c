/*
 * Socket factory that creates ordinary, unencrypted java.net server sockets for listening and
 * client sockets for outgoing connections.
 */
using System;
namespace velmeren.fenvozo
{
    public sealed class PlainSocketHandler : SocketHandler
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;"), 
        com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override java.net.ServerSocket getServerSocket(int port, int backlog, System.String ip_address)
        {
            // With no address the server socket listens on all local addresses, and a backlog of
            // -1 leaves the backlog to the ServerSocket default.
            if (ip_address == null)
            {
                if (backlog == - 1)
                    return new java.net.ServerSocket(port);
                else
                    return new java.net.ServerSocket(port, backlog);
            }
            else
            {
                // Binding to one address needs an explicit backlog, so -1 is replaced by
                // Constants.DEFAULT_BACKLOG.
                if (backlog == - 1)
                    backlog = Constants.DEFAULT_BACKLOG;
                return new java.net.ServerSocket(port, backlog, java.net.InetAddress.getByName(ip_address));
            }
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;"), 
        com.ms.vjsharp.cor.JavaFlags(17)]
        public sealed override java.net.Socket getSocket(System.String hostname, int port)
        {
            // The constructor connects at once, so resolution and connection failures surface
            // here.
            return new java.net.Socket(hostname, port);
        }
        public PlainSocketHandler():base()
        {
        }
    }
}
