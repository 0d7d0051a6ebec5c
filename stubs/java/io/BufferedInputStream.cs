// Stand-in for J#'s java.io.BufferedInputStream: buffers reads and supports mark/reset, as Java's does.
using System;

namespace java.io
{
    public class BufferedInputStream : FilterInputStream
    {
        private sbyte[] buf;
        private int count;
        private int pos;
        private int markpos = -1;
        private int marklimit;

        public BufferedInputStream(InputStream @in) : this(@in, 8192)
        {
        }

        public BufferedInputStream(InputStream @in, int size) : base(@in)
        {
            if (size <= 0)
                throw new java.lang.IllegalArgumentException("Buffer size <= 0");
            buf = new sbyte[size];
        }

        private sbyte[] Buffer()
        {
            if (buf == null)
                throw new IOException("Stream closed");
            return buf;
        }

        private void Fill()
        {
            sbyte[] buffer = Buffer();
            if (markpos < 0)
                pos = 0;
            else if (pos >= buffer.Length)
            {
                if (markpos > 0)
                {
                    int keep = pos - markpos;
                    Array.Copy(buffer, markpos, buffer, 0, keep);
                    pos = keep;
                    markpos = 0;
                }
                else if (buffer.Length >= marklimit)
                {
                    markpos = -1;
                    pos = 0;
                }
                else
                {
                    int size = Math.Min(Math.Max(pos * 2, 1), marklimit);
                    sbyte[] grown = new sbyte[size];
                    Array.Copy(buffer, 0, grown, 0, pos);
                    buf = buffer = grown;
                }
            }
            count = pos;
            int n = @in.read(buffer, pos, buffer.Length - pos);
            if (n > 0)
                count = n + pos;
        }

        public override int read()
        {
            lock (this)
            {
                if (pos >= count)
                {
                    Fill();
                    if (pos >= count)
                        return -1;
                }
                return Buffer()[pos++] & 0xff;
            }
        }

        private int Read1(sbyte[] b, int off, int len)
        {
            int avail = count - pos;
            if (avail <= 0)
            {
                // A large read with no mark goes straight to the underlying stream.
                if (len >= Buffer().Length && markpos < 0)
                    return @in.read(b, off, len);
                Fill();
                avail = count - pos;
                if (avail <= 0)
                    return -1;
            }
            int cnt = Math.Min(avail, len);
            Array.Copy(Buffer(), pos, b, off, cnt);
            pos += cnt;
            return cnt;
        }

        public override int read(sbyte[] b, int off, int len)
        {
            lock (this)
            {
                Buffer();
                IOChecks.Range(b, off, len);
                if (len == 0)
                    return 0;
                int n = 0;
                while (true)
                {
                    int nread = Read1(b, off + n, len - n);
                    if (nread <= 0)
                        return n == 0 ? nread : n;
                    n += nread;
                    if (n >= len)
                        return n;
                    // Do not block for more than the underlying stream already has.
                    if (@in.available() <= 0)
                        return n;
                }
            }
        }

        public override long skip(long n)
        {
            lock (this)
            {
                Buffer();
                if (n <= 0)
                    return 0;
                long avail = count - pos;
                if (avail <= 0)
                {
                    if (markpos < 0)
                        return @in.skip(n);
                    Fill();
                    avail = count - pos;
                    if (avail <= 0)
                        return 0;
                }
                long skipped = Math.Min(avail, n);
                pos += (int)skipped;
                return skipped;
            }
        }

        public override int available()
        {
            lock (this)
            {
                Buffer();
                long n = (long)(count - pos) + @in.available();
                return (int)Math.Min(int.MaxValue, n);
            }
        }

        public override void mark(int readlimit)
        {
            lock (this)
            {
                marklimit = readlimit;
                markpos = pos;
            }
        }

        public override void reset()
        {
            lock (this)
            {
                Buffer();
                if (markpos < 0)
                    throw new IOException("Resetting to invalid mark");
                pos = markpos;
            }
        }

        public override void close()
        {
            InputStream input;
            lock (this)
            {
                if (buf == null)
                    return;
                buf = null;
                input = @in;
            }
            input?.close();
        }
    }
}
