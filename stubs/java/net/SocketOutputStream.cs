// Stand-in for the JDK's socket output stream: what java.net.Socket.getOutputStream() gives, over a NetworkStream.
using System;
using System.Runtime.InteropServices;
using NetworkStream = System.Net.Sockets.NetworkStream;

namespace java.net
{
    internal sealed class SocketOutputStream : java.io.OutputStream
    {
        private readonly Socket socket;
        private readonly NetworkStream stream;

        internal SocketOutputStream(Socket socket, NetworkStream stream)
        {
            this.socket = socket;
            this.stream = stream;
        }

        public override void write(int b)
        {
            try
            {
                stream.WriteByte((byte)b);
            }
            catch (Exception e)
            {
                throw Socket.Translate(e);
            }
        }

        public override void write(sbyte[] b, int off, int len)
        {
            if (b == null)
                throw new java.lang.NullPointerException();
            if (off < 0 || len < 0 || len > b.Length - off)
                throw new java.lang.IndexOutOfBoundsException();
            try
            {
                stream.Write(MemoryMarshal.Cast<sbyte, byte>(b.AsSpan(off, len)));
            }
            catch (Exception e)
            {
                throw Socket.Translate(e);
            }
        }

        public override void flush()
        {
            // Nothing is buffered here: each write goes to the socket.
        }

        public override void close() => socket.close();
    }
}
