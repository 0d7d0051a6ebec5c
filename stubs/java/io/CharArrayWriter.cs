// Stand-in for J#'s java.io.CharArrayWriter: collects written chars in memory.
using System.Text;

namespace java.io
{
    public class CharArrayWriter : Writer
    {
        private readonly StringBuilder buf = new StringBuilder();

        public override void write(char[] c, int off, int len)
        {
            lock (this)
            {
                IOChecks.Range(c, off, len);
                buf.Append(c, off, len);
            }
        }

        public override void write(string str, int off, int len)
        {
            lock (this)
            {
                IOChecks.Range(str, off, len);
                buf.Append(str, off, len);
            }
        }

        public override string ToString()
        {
            lock (this)
            {
                return buf.ToString();
            }
        }
    }
}
