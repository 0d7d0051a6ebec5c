// Stand-in for J#'s java.io.InputStream: an abstract byte source with Java's contract (read gives 0-255, or -1 at the end).
namespace java.io
{
    public abstract class InputStream
    {
        public abstract int read();

        public virtual int read(sbyte[] b) => read(b, 0, b.Length);

        public virtual int read(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            if (len == 0)
                return 0;
            int c = read();
            if (c == -1)
                return -1;
            b[off] = (sbyte)c;
            int i = 1;
            try
            {
                for (; i < len; i++)
                {
                    c = read();
                    if (c == -1)
                        break;
                    b[off + i] = (sbyte)c;
                }
            }
            catch (IOException)
            {
                // Java keeps the bytes already read.
            }
            return i;
        }

        public virtual long skip(long n)
        {
            if (n <= 0)
                return 0;
            sbyte[] buffer = new sbyte[(int)global::System.Math.Min(2048, n)];
            long remaining = n;
            while (remaining > 0)
            {
                int read = this.read(buffer, 0, (int)global::System.Math.Min(buffer.Length, remaining));
                if (read < 0)
                    break;
                remaining -= read;
            }
            return n - remaining;
        }

        public virtual int available() => 0;

        public virtual void close()
        {
        }

        public virtual void mark(int readlimit)
        {
        }

        public virtual void reset() => throw new IOException("mark/reset not supported");
    }
}
