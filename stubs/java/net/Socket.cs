// Stand-in for J#'s java.net.Socket: a connected TCP client socket, over System.Net.Sockets.Socket.
using System;
using System.Net;
using System.Net.Sockets;
using NetSocket = System.Net.Sockets.Socket;
using NetSocketException = System.Net.Sockets.SocketException;

namespace java.net
{
    public class Socket
    {
        private readonly NetSocket socket;
        private readonly NetworkStream stream;
        private readonly InetAddress remoteAddress;
        private readonly InetAddress localAddress;
        private java.io.InputStream input;
        private java.io.OutputStream output;
        private volatile bool closed;

        public Socket(string host, int port) : this(InetAddress.getByName(host), port) { }

        public Socket(InetAddress address, int port) : this(Connect(address, port)) { }

        /// <summary>Wraps a socket that ServerSocket.accept() has accepted (or Connect has connected).</summary>
        internal Socket(NetSocket connected)
        {
            socket = connected;
            stream = new NetworkStream(connected, true);
            IPEndPoint remote = (IPEndPoint)connected.RemoteEndPoint;
            IPEndPoint local = (IPEndPoint)connected.LocalEndPoint;
            remoteAddress = new InetAddress(null, remote.Address);
            localAddress = new InetAddress(null, local.Address);
        }

        private static NetSocket Connect(InetAddress address, int port)
        {
            if (address == null)
                throw new java.lang.NullPointerException("address");
            if (port < 0 || port > 65535)
                throw new java.lang.IllegalArgumentException("port out of range:" + port);
            NetSocket s = new NetSocket(address.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.Connect(new IPEndPoint(address.Address, port));
                return s;
            }
            catch (Exception e)
            {
                s.Dispose();
                // A refused connection raises a plain SocketException here, while Java raises
                // ConnectException, a subclass of SocketException, so a catch of ConnectException
                // does not see it.
                if (e is NetSocketException se && se.SocketErrorCode == SocketError.ConnectionRefused)
                    throw new SocketException("Connection refused: " + address.getHostAddress() + ":" + port);
                throw Translate(e);
            }
        }

        public java.io.InputStream getInputStream()
        {
            CheckOpen();
            lock (this)
                return input ??= new java.io.DotNetInputStream(stream);
        }

        public java.io.OutputStream getOutputStream()
        {
            CheckOpen();
            lock (this)
                return output ??= new java.io.DotNetOutputStream(stream);
        }

        /// <summary>The address of the peer.</summary>
        public InetAddress getInetAddress() => remoteAddress;

        public InetAddress getLocalAddress() => localAddress;

        /// <summary>Read timeout in milliseconds, 0 meaning none; a read that times out throws SocketTimeoutException.</summary>
        public void setSoTimeout(int timeout)
        {
            if (timeout < 0)
                throw new java.lang.IllegalArgumentException("timeout can't be negative");
            CheckOpen();
            Option(() => socket.ReceiveTimeout = timeout);
        }

        public void setTcpNoDelay(bool on)
        {
            CheckOpen();
            Option(() => socket.NoDelay = on);
        }

        public void setSoLinger(bool on, int linger)
        {
            if (on && linger < 0)
                throw new java.lang.IllegalArgumentException("invalid value for SO_LINGER");
            CheckOpen();
            Option(() => socket.LingerState = new LingerOption(on, on ? Math.Min(linger, 65535) : 0));
        }

        public void setSendBufferSize(int size)
        {
            if (size <= 0)
                throw new java.lang.IllegalArgumentException("negative send size");
            CheckOpen();
            Option(() => socket.SendBufferSize = size);
        }

        public void setReceiveBufferSize(int size)
        {
            if (size <= 0)
                throw new java.lang.IllegalArgumentException("invalid receive size");
            CheckOpen();
            Option(() => socket.ReceiveBufferSize = size);
        }

        public void close()
        {
            if (closed)
                return;
            closed = true;
            stream.Dispose();
            socket.Dispose();
        }

        private void CheckOpen()
        {
            if (closed)
                throw new SocketException("Socket is closed");
        }

        private static void Option(Action set)
        {
            try
            {
                set();
            }
            catch (Exception e)
            {
                throw Translate(e);
            }
        }

        /// <summary>Turns a .NET socket/stream failure into the java.io exception Java would throw.</summary>
        internal static java.io.IOException Translate(Exception e)
        {
            if (e is java.io.IOException io)
                return io;
            if (e is ObjectDisposedException)
                return new SocketException("Socket closed");
            NetSocketException se = e as NetSocketException ?? e.InnerException as NetSocketException;
            if (se != null)
            {
                switch (se.SocketErrorCode)
                {
                    case SocketError.TimedOut:
                    case SocketError.WouldBlock:
                        return new SocketTimeoutException("Read timed out");
                    case SocketError.ConnectionReset:
                        return new SocketException("Connection reset");
                    case SocketError.OperationAborted:
                    case SocketError.Interrupted:
                    case SocketError.NotSocket:
                        return new SocketException("Socket closed");
                    default:
                        return new SocketException(se.Message);
                }
            }
            return new java.io.IOException(e.Message);
        }
    }
}
