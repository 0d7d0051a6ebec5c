// Stand-in for J#'s java.io.FilterOutputStream: passes every call on to the stream it wraps.
namespace java.io
{
    public class FilterOutputStream : OutputStream
    {
        protected OutputStream @out;

        public FilterOutputStream(OutputStream @out)
        {
            this.@out = @out;
        }

        public override void write(int b) => @out.write(b);

        public override void write(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            for (int i = 0; i < len; i++)
                write(b[off + i]);
        }

        public override void flush() => @out.flush();

        public override void close()
        {
            try
            {
                flush();
            }
            finally
            {
                @out.close();
            }
        }
    }
}
