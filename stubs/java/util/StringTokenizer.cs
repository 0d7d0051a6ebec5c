// Stand-in for J#'s java.util.StringTokenizer: splits a string at delimiter characters.
namespace java.util
{
    /// <summary>
    /// Unlike Java's StringTokenizer, this stub has no constructor taking returnDelims and no
    /// countTokens.
    /// </summary>
    public class StringTokenizer : Enumeration
    {
        private readonly string str;
        private string delimiters;
        private int position;

        public StringTokenizer(string str) : this(str, " \t\n\r\f") { }

        public StringTokenizer(string str, string delim)
        {
            if (str == null)
                throw new java.lang.NullPointerException();
            this.str = str;
            delimiters = delim;
        }

        private bool isDelimiter(char c) => delimiters != null && delimiters.IndexOf(c) >= 0;

        private int skipDelimiters(int from)
        {
            if (delimiters == null)
                throw new java.lang.NullPointerException();
            while (from < str.Length && isDelimiter(str[from]))
                from++;
            return from;
        }

        private int scanToken(int from)
        {
            int end = from;
            while (end < str.Length && !isDelimiter(str[end]))
                end++;
            return end;
        }

        public virtual bool hasMoreTokens() => skipDelimiters(position) < str.Length;

        public virtual string nextToken()
        {
            int start = skipDelimiters(position);
            if (start >= str.Length)
                throw new NoSuchElementException();
            position = scanToken(start);
            return str.Substring(start, position - start);
        }

        /// <summary>Switches to the new delimiters, then gives the next token.</summary>
        public virtual string nextToken(string delim)
        {
            delimiters = delim;
            return nextToken();
        }

        public virtual bool hasMoreElements() => hasMoreTokens();

        public virtual object nextElement() => nextToken();
    }
}
