// Stand-in for J#'s java.io.OutputStream: an abstract byte sink (write(int) keeps the low 8 bits).
namespace java.io
{
    public abstract class OutputStream
    {
        public abstract void write(int b);

        /// <summary>
        /// Null b gives NullReferenceException, not Java's NullPointerException.
        /// </summary>
        public virtual void write(sbyte[] b) => write(b, 0, b.Length);

        public virtual void write(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            for (int i = 0; i < len; i++)
                write(b[off + i]);
        }

        public virtual void flush()
        {
        }

        public virtual void close()
        {
        }
    }
}
