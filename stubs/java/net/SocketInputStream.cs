// Stand-in for the JDK's socket input stream: what java.net.Socket.getInputStream() gives, over a NetworkStream.
using System;
using System.Runtime.InteropServices;
using NetworkStream = System.Net.Sockets.NetworkStream;

namespace java.net
{
    internal sealed class SocketInputStream : java.io.InputStream
    {
        private readonly Socket socket;
        private readonly NetworkStream stream;
        private int appliedTimeout = System.Threading.Timeout.Infinite;

        internal SocketInputStream(Socket socket, NetworkStream stream)
        {
            this.socket = socket;
            this.stream = stream;
        }

        public override int read()
        {
            Span<byte> one = stackalloc byte[1];
            return Read(one) <= 0 ? -1 : one[0];
        }

        public override int read(sbyte[] b, int off, int len)
        {
            if (b == null)
                throw new java.lang.NullPointerException();
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new java.lang.IndexOutOfBoundsException();
            if (len == 0)
                return 0;
            int n = Read(MemoryMarshal.Cast<sbyte, byte>(b.AsSpan(off, len)));
            return n <= 0 ? -1 : n;
        }

        public override int available()
        {
            try
            {
                return socket.Available;
            }
            catch (Exception e)
            {
                throw Socket.Translate(e);
            }
        }

        public override void close() => socket.close();

        private int Read(Span<byte> buffer)
        {
            try
            {
                int timeout = socket.ReadTimeout;
                if (timeout != appliedTimeout)
                    stream.ReadTimeout = appliedTimeout = timeout;
                return stream.Read(buffer);
            }
            catch (Exception e)
            {
                throw Socket.Translate(e);
            }
        }
    }
}
