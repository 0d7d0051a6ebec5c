// Stand-in for J#'s java.io.Reader: an abstract character source (read gives a char, or -1 at the end).
namespace java.io
{
    public abstract class Reader
    {
        public virtual int read()
        {
            char[] one = new char[1];
            return read(one, 0, 1) == -1 ? -1 : one[0];
        }

        public virtual int read(char[] cbuf) => read(cbuf, 0, cbuf.Length);

        public abstract int read(char[] cbuf, int off, int len);

        public virtual long skip(long n)
        {
            if (n < 0)
                throw new java.lang.IllegalArgumentException("skip value is negative");
            char[] buffer = new char[(int)global::System.Math.Min(n, 8192)];
            long remaining = n;
            while (remaining > 0)
            {
                int read = this.read(buffer, 0, (int)global::System.Math.Min(remaining, buffer.Length));
                if (read == -1)
                    break;
                remaining -= read;
            }
            return n - remaining;
        }

        public virtual bool ready() => false;

        public virtual bool markSupported() => false;

        public virtual void mark(int readAheadLimit) => throw new IOException("mark() not supported");

        public virtual void reset() => throw new IOException("reset() not supported");

        public virtual void close()
        {
        }
    }
}
