// Stand-in for J#'s java.io.FilterInputStream: passes every call on to the stream it wraps.
namespace java.io
{
    public class FilterInputStream : InputStream
    {
        protected InputStream @in;

        protected FilterInputStream(InputStream @in)
        {
            this.@in = @in;
        }

        public override int read() => @in.read();

        public override int read(sbyte[] b, int off, int len) => @in.read(b, off, len);

        public override long skip(long n) => @in.skip(n);

        public override int available() => @in.available();

        public override void close() => @in.close();
    }
}
