// Stand-in for the Servlet 2.2 API's javax.servlet.ServletInputStream: a request body stream that can read line by line.
namespace javax.servlet
{
    public abstract class ServletInputStream : java.io.InputStream
    {
        /// <summary>Reads bytes into b from off until a '\n' (kept) or len bytes; gives the count, or -1 at the end of the stream.</summary>
        public virtual int readLine(sbyte[] b, int off, int len)
        {
            if (len <= 0)
                return 0;
            int count = 0;
            int c;
            while ((c = read()) != -1)
            {
                b[off++] = (sbyte)c;
                count++;
                if (c == '\n' || count == len)
                    break;
            }
            return count > 0 ? count : -1;
        }
    }
}
