// Stand-in for J#'s java.io.Writer: an abstract character sink.
namespace java.io
{
    public abstract class Writer
    {
        public abstract void write(char[] cbuf, int off, int len);

        public virtual void write(string str) => write(str, 0, str.Length);

        public virtual void write(string str, int off, int len)
        {
            IOChecks.Range(str, off, len);
            write(str.ToCharArray(off, len), 0, len);
        }

        /// <summary>
        /// Empty here; Java's Writer declares flush and close abstract.
        /// </summary>
        public virtual void flush()
        {
        }

        public virtual void close()
        {
        }
    }
}
