// Stand-in for the Servlet 2.2 API's javax.servlet.ServletOutputStream: a response body stream that prints text as ISO-8859-1 bytes.
namespace javax.servlet
{
    public abstract class ServletOutputStream : java.io.OutputStream
    {
        public virtual void println(string s)
        {
            s = (s ?? "null") + "\r\n";
            sbyte[] bytes = new sbyte[s.Length];
            for (int i = 0; i < s.Length; i++)
                bytes[i] = (sbyte)(s[i] <= '\u00ff' ? s[i] : '?');
            write(bytes, 0, bytes.Length);
        }
    }
}
