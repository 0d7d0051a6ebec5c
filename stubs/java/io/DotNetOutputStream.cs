// Helper for the java.io stand-ins (not a Java type): an OutputStream over a .NET Stream, for files, the console and sockets.
using System;
using System.Runtime.InteropServices;

namespace java.io
{
    internal sealed class DotNetOutputStream : OutputStream
    {
        private readonly System.IO.Stream stream;
        private bool closed;

        internal DotNetOutputStream(System.IO.Stream stream)
        {
            this.stream = stream;
        }

        public override void write(int b)
        {
            Check();
            try
            {
                stream.WriteByte((byte)b);
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override void write(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            Check();
            try
            {
                stream.Write(MemoryMarshal.Cast<sbyte, byte>(b.AsSpan(off, len)));
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override void flush()
        {
            Check();
            try
            {
                stream.Flush();
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        public override void close()
        {
            if (closed)
                return;
            closed = true;
            try
            {
                stream.Dispose();
            }
            catch (Exception e)
            {
                throw IOChecks.Translate(e);
            }
        }

        private void Check()
        {
            if (closed)
                throw new IOException("Stream Closed");
        }
    }
}
