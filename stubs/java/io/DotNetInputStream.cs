// Helper for the java.io stand-ins (not a Java type): an InputStream over a .NET Stream, for files, resources, zip entries and sockets.
using System;
using System.Runtime.InteropServices;

namespace java.io
{
    internal sealed class DotNetInputStream : InputStream
    {
        private readonly System.IO.Stream stream;
        private bool closed;

        internal DotNetInputStream(System.IO.Stream stream)
        {
            this.stream = stream;
        }

        public override int read()
        {
            Check();
            try
            {
                return stream.ReadByte();
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override int read(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            Check();
            if (len == 0)
                return 0;
            try
            {
                int n = stream.Read(MemoryMarshal.Cast<sbyte, byte>(b.AsSpan(off, len)));
                return n == 0 ? -1 : n;
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override long skip(long n)
        {
            Check();
            if (n <= 0)
                return 0;
            if (!stream.CanSeek)
                return base.skip(n);
            try
            {
                long step = Math.Min(n, Math.Max(0, stream.Length - stream.Position));
                stream.Seek(step, System.IO.SeekOrigin.Current);
                return step;
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override int available()
        {
            Check();
            try
            {
                if (stream is System.Net.Sockets.NetworkStream network)
                    return network.Socket.Available;
                return stream.CanSeek ? (int)Math.Min(int.MaxValue, Math.Max(0, stream.Length - stream.Position)) : 0;
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override void close()
        {
            closed = true;
            stream.Dispose();
        }

        private void Check()
        {
            if (closed)
                throw new IOException("Stream Closed");
        }
    }
}
