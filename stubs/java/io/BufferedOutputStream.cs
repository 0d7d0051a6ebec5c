// Stand-in for J#'s java.io.BufferedOutputStream: collects writes in a buffer and hands them on when it fills or on flush.
using System;

namespace java.io
{
    public class BufferedOutputStream : FilterOutputStream
    {
        protected sbyte[] buf;
        protected int count;

        public BufferedOutputStream(OutputStream @out) : this(@out, 8192)
        {
        }

        public BufferedOutputStream(OutputStream @out, int size) : base(@out)
        {
            if (size <= 0)
                throw new java.lang.IllegalArgumentException("Buffer size <= 0");
            buf = new sbyte[size];
        }

        private void FlushBuffer()
        {
            if (count > 0)
            {
                @out.write(buf, 0, count);
                count = 0;
            }
        }

        public override void write(int b)
        {
            lock (this)
            {
                if (count >= buf.Length)
                    FlushBuffer();
                buf[count++] = (sbyte)b;
            }
        }

        public override void write(sbyte[] b, int off, int len)
        {
            lock (this)
            {
                IOChecks.Range(b, off, len);
                if (len >= buf.Length)
                {
                    FlushBuffer();
                    @out.write(b, off, len);
                    return;
                }
                if (len > buf.Length - count)
                    FlushBuffer();
                Array.Copy(b, off, buf, count, len);
                count += len;
            }
        }

        public override void flush()
        {
            lock (this)
            {
                FlushBuffer();
                @out.flush();
            }
        }
    }
}
