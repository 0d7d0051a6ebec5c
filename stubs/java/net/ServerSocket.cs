// Stand-in for J#'s java.net.ServerSocket: a listening TCP socket, over System.Net.Sockets.Socket.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetSocket = System.Net.Sockets.Socket;

namespace java.net
{
    public class ServerSocket
    {
        private readonly NetSocket listener;
        private readonly CancellationTokenSource closing = new CancellationTokenSource();
        private volatile bool closed;

        public ServerSocket(int port) : this(port, 50, null) { }

        public ServerSocket(int port, int backlog) : this(port, backlog, null) { }

        /// <summary>Listens on the port (0 = any free port); bindAddr null listens on every local address.</summary>
        public ServerSocket(int port, int backlog, InetAddress bindAddr)
        {
            if (port < 0 || port > 65535)
                throw new java.lang.IllegalArgumentException("Port value out of range: " + port);
            if (backlog <= 0)
                backlog = 50;
            try
            {
                listener = bindAddr != null ? Bind(bindAddr.Address, port, false, backlog) : BindAny(port, backlog);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                if (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                    throw new BindException("Address already in use: " + port);
                if (e.SocketErrorCode == SocketError.AccessDenied)
                    throw new BindException("Permission denied: " + port);
                throw new SocketException(e.Message);
            }
        }

        private static NetSocket BindAny(int port, int backlog)
        {
            if (NetSocket.OSSupportsIPv6)
            {
                try
                {
                    return Bind(IPAddress.IPv6Any, port, true, backlog);
                }
                catch (System.Net.Sockets.SocketException e)
                    when (e.SocketErrorCode != SocketError.AddressAlreadyInUse && e.SocketErrorCode != SocketError.AccessDenied)
                {
                    // No IPv6 here: listen on IPv4 only.
                }
            }
            return Bind(IPAddress.Any, port, false, backlog);
        }

        private static NetSocket Bind(IPAddress address, int port, bool dualMode, int backlog)
        {
            NetSocket s = new NetSocket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                if (dualMode)
                    s.DualMode = true;
                // As Java on Unix: SO_REUSEADDR alone, so a restart can bind at once while old connections linger
                // (.NET's ReuseAddress would also set SO_REUSEPORT, letting two servers share the port).
                if (OperatingSystem.IsLinux())
                    s.SetRawSocketOption(1, 2, BitConverter.GetBytes(1));
                else if (OperatingSystem.IsMacOS() || OperatingSystem.IsFreeBSD())
                    s.SetRawSocketOption(0xffff, 4, BitConverter.GetBytes(1));
                s.Bind(new IPEndPoint(address, port));
                s.Listen(backlog);
                return s;
            }
            catch
            {
                s.Dispose();
                throw;
            }
        }

        /// <summary>Waits for a connection; SocketException once close() has been called.</summary>
        public Socket accept()
        {
            if (closed)
                throw new SocketException("Socket is closed");
            try
            {
                NetSocket accepted = listener.AcceptAsync(closing.Token).AsTask().GetAwaiter().GetResult();
                return new Socket(accepted);
            }
            catch (Exception e)
            {
                if (closed)
                    throw new SocketException("Socket closed");
                throw Socket.Translate(e);
            }
        }

        /// <summary>Stops listening; an accept() blocked in another thread throws SocketException.</summary>
        public void close()
        {
            if (closed)
                return;
            closed = true;
            closing.Cancel();
            listener.Dispose();
        }
    }
}
