// Stand-in for the Servlet 2.2 API's javax.servlet.ServletOutputStream: a response body stream that prints text as ISO-8859-1 bytes.
namespace javax.servlet
{
    public abstract class ServletOutputStream : java.io.OutputStream
    {
        public virtual void print(string s)
        {
            if (s == null)
                s = "null";
            sbyte[] bytes = new sbyte[s.Length];
            for (int i = 0; i < s.Length; i++)
                bytes[i] = (sbyte)(s[i] <= '\u00ff' ? s[i] : '?');
            write(bytes, 0, bytes.Length);
        }

        public virtual void print(char c) => print(c.ToString());

        public virtual void print(int i) => print(i.ToString(global::System.Globalization.CultureInfo.InvariantCulture));

        public virtual void print(long l) => print(l.ToString(global::System.Globalization.CultureInfo.InvariantCulture));

        public virtual void print(bool b) => print(b ? "true" : "false");

        public virtual void print(double d)
        {
            // Java's Double.toString: integral values keep a ".0"; NaN and infinities are spelled out.
            string s;
            if (double.IsNaN(d))
                s = "NaN";
            else if (double.IsInfinity(d))
                s = d > 0 ? "Infinity" : "-Infinity";
            else
            {
                s = d.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
                if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0)
                    s += ".0";
            }
            print(s);
        }

        public virtual void println() => print("\r\n");

        public virtual void println(string s)
        {
            print(s);
            println();
        }

        public virtual void println(char c)
        {
            print(c);
            println();
        }

        public virtual void println(int i)
        {
            print(i);
            println();
        }

        public virtual void println(long l)
        {
            print(l);
            println();
        }

        public virtual void println(bool b)
        {
            print(b);
            println();
        }

        public virtual void println(double d)
        {
            print(d);
            println();
        }
    }
}
