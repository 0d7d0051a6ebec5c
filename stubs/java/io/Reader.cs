// Stand-in for J#'s java.io.Reader: an abstract character source (read gives a count of chars, or -1 at the end).
namespace java.io
{
    public abstract class Reader
    {
        public virtual int read(char[] cbuf) => read(cbuf, 0, cbuf.Length);

        public abstract int read(char[] cbuf, int off, int len);

        public virtual void close()
        {
        }
    }
}
