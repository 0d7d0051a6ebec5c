// Stand-in for J#'s java.io.ByteArrayInputStream: reads from a byte array, with mark/reset.
using System;

namespace java.io
{
    public class ByteArrayInputStream : InputStream
    {
        protected sbyte[] buf;
        protected int pos;
        protected int count;
        protected int markPos;

        public ByteArrayInputStream(sbyte[] buf)
        {
            this.buf = buf;
            // A null array throws .NET's NullReferenceException here, where Java throws
            // NullPointerException.
            count = buf.Length;
        }

        public override int read()
        {
            lock (this)
            {
                return pos < count ? buf[pos++] & 0xff : -1;
            }
        }

        public override int read(sbyte[] b, int off, int len)
        {
            lock (this)
            {
                IOChecks.Range(b, off, len);
                if (pos >= count)
                    return -1;
                int n = Math.Min(len, count - pos);
                if (n <= 0)
                    return 0;
                Array.Copy(buf, pos, b, off, n);
                pos += n;
                return n;
            }
        }

        public override long skip(long n)
        {
            lock (this)
            {
                long k = Math.Max(0, Math.Min(n, count - pos));
                pos += (int)k;
                return k;
            }
        }

        public override int available()
        {
            lock (this)
            {
                return count - pos;
            }
        }

        public override void mark(int readAheadLimit)
        {
            lock (this)
            {
                markPos = pos;
            }
        }

        public override void reset()
        {
            lock (this)
            {
                pos = markPos;
            }
        }
    }
}
