// Stand-in for J#'s java.io.DataInputStream: reads (deprecated) byte lines from a stream.
namespace java.io
{
    public class DataInputStream : FilterInputStream
    {
        // One byte read ahead by readLine after a '\r' that was not followed by '\n'.
        private int pushedBack = -1;

        public DataInputStream(InputStream @in) : base(@in)
        {
        }

        public override int read()
        {
            if (pushedBack >= 0)
            {
                int c = pushedBack;
                pushedBack = -1;
                return c;
            }
            return @in.read();
        }

        public override int read(sbyte[] b, int off, int len)
        {
            IOChecks.Range(b, off, len);
            if (len == 0)
                return 0;
            if (pushedBack >= 0)
            {
                b[off] = (sbyte)pushedBack;
                pushedBack = -1;
                if (len == 1 || @in.available() <= 0)
                    return 1;
                int n = @in.read(b, off + 1, len - 1);
                return n <= 0 ? 1 : n + 1;
            }
            return @in.read(b, off, len);
        }

        /// <summary>Java's deprecated readLine: bytes taken as ISO-8859-1 chars up to "\n", "\r\n" or "\r"; null at the end.</summary>
        public virtual string readLine()
        {
            var sb = new global::System.Text.StringBuilder();
            int c;
            while (true)
            {
                c = read();
                if (c == -1 || c == '\n')
                    break;
                if (c == '\r')
                {
                    int next = read();
                    if (next != '\n' && next != -1)
                        pushedBack = next;
                    break;
                }
                sb.Append((char)c);
            }
            if (c == -1 && sb.Length == 0)
                return null;
            return sb.ToString();
        }
    }
}
