// Stand-in for J#'s java.util.Properties: a Hashtable of strings read from and written to the .properties format.
using System;
using System.Collections.Generic;
using System.Text;

namespace java.util
{
    public class Properties : Hashtable
    {
        public Properties() { }

        public virtual string getProperty(string key, string defaultValue) => get(key) as string ?? defaultValue;

        /// <summary>Reads key/value pairs from a stream in the .properties format (ISO 8859-1 with \u escapes).</summary>
        public virtual void load(java.io.InputStream inStream)
        {
            string text = Encoding.Latin1.GetString(readAll(inStream));
            lock (this)
                parse(text, (k, v) => put(k, v));
        }

        /// <summary>Writes the pairs as key=value lines, after a comment with the header and the date.</summary>
        private void store(java.io.OutputStream outStream, string header)
        {
            StringBuilder sb = new StringBuilder();
            string nl = Environment.NewLine;
            if (header != null)
                sb.Append(comment(header)).Append(nl);
            sb.Append('#').Append(new Date().ToString()).Append(nl);
            lock (this)
            {
                Enumeration e = keys();
                while (e.hasMoreElements())
                {
                    object key = e.nextElement();
                    // Keys and values go through valueOf, so a non-string entry is written as its
                    // text. Java's Properties casts each one to String and throws
                    // ClassCastException instead.
                    sb.Append(escape(com.ms.vjsharp.lang.StringImpl.valueOf(key), true)).Append('=');
                    sb.Append(escape(com.ms.vjsharp.lang.StringImpl.valueOf(get(key)), false)).Append(nl);
                }
            }
            sbyte[] data = (sbyte[])(object)Encoding.Latin1.GetBytes(sb.ToString());
            outStream.write(data, 0, data.Length);
            outStream.flush();
        }

        /// <summary>Java's deprecated save: store, with I/O errors ignored.</summary>
        public virtual void save(java.io.OutputStream outStream, string header)
        {
            try
            {
                store(outStream, header);
            }
            catch (java.io.IOException)
            {
            }
        }

        internal static byte[] readAll(java.io.InputStream inStream)
        {
            List<byte> bytes = new List<byte>();
            sbyte[] buffer = new sbyte[8192];
            int n;
            while ((n = inStream.read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                    bytes.Add((byte)buffer[i]);
            }
            return bytes.ToArray();
        }

        /// <summary>Parses .properties text: comments (# !), key=value / key:value / key value, backslash continuation, escapes.</summary>
        internal static void parse(string text, Action<string, string> put)
        {
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            StringBuilder logical = new StringBuilder();
            bool continuing = false;
            foreach (string natural in lines)
            {
                int start = 0;
                while (start < natural.Length && isWhite(natural[start]))
                    start++;
                string line = natural.Substring(start);
                if (!continuing)
                {
                    if (line.Length == 0 || line[0] == '#' || line[0] == '!')
                        continue;
                    logical.Clear();
                }
                int slashes = 0;
                while (slashes < line.Length && line[line.Length - 1 - slashes] == '\\')
                    slashes++;
                continuing = slashes % 2 == 1;
                logical.Append(continuing ? line.Substring(0, line.Length - 1) : line);
                if (!continuing)
                    pair(logical.ToString(), put);
            }
            if (continuing)
                pair(logical.ToString(), put);
        }

        private static void pair(string line, Action<string, string> put)
        {
            int limit = line.Length, keyLen = 0, valueStart = limit;
            bool hasSep = false, backslash = false;
            while (keyLen < limit)
            {
                char c = line[keyLen];
                if ((c == '=' || c == ':') && !backslash)
                {
                    valueStart = keyLen + 1;
                    hasSep = true;
                    break;
                }
                if (isWhite(c) && !backslash)
                {
                    valueStart = keyLen + 1;
                    break;
                }
                backslash = c == '\\' && !backslash;
                keyLen++;
            }
            while (valueStart < limit)
            {
                char c = line[valueStart];
                if (!isWhite(c))
                {
                    if (!hasSep && (c == '=' || c == ':'))
                        hasSep = true;
                    else
                        break;
                }
                valueStart++;
            }
            put(unescape(line, 0, keyLen), unescape(line, valueStart, limit));
        }

        private static bool isWhite(char c) => c == ' ' || c == '\t' || c == '\f';

        private static string unescape(string s, int from, int to)
        {
            StringBuilder sb = new StringBuilder(to - from);
            for (int i = from; i < to; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= to)
                {
                    if (c != '\\')
                        sb.Append(c);
                    continue;
                }
                c = s[++i];
                if (c == 'u')
                {
                    if (i + 4 >= to)
                        throw new java.lang.IllegalArgumentException("Malformed \\uxxxx encoding.");
                    int value = 0;
                    for (int k = 1; k <= 4; k++)
                    {
                        int digit = global::System.Uri.IsHexDigit(s[i + k]) ? global::System.Uri.FromHex(s[i + k]) : -1;
                        if (digit < 0)
                            throw new java.lang.IllegalArgumentException("Malformed \\uxxxx encoding.");
                        value = (value << 4) + digit;
                    }
                    sb.Append((char)value);
                    i += 4;
                }
                else
                {
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'f' ? '\f' : c);
                }
            }
            return sb.ToString();
        }

        private static string escape(string s, bool escapeSpace)
        {
            StringBuilder sb = new StringBuilder(s.Length * 2);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case ' ': sb.Append(i == 0 || escapeSpace ? "\\ " : " "); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '=': case ':': case '#': case '!': sb.Append('\\').Append(c); break;
                    default:
                        if (c < 0x20 || c > 0x7e)
                            sb.Append("\\u").Append(((int)c).ToString("X4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        private static string comment(string header)
        {
            StringBuilder sb = new StringBuilder("#");
            string lines = header.Replace("\r\n", "\n").Replace('\r', '\n');
            for (int i = 0; i < lines.Length; i++)
            {
                char c = lines[i];
                if (c == '\n')
                {
                    sb.Append(Environment.NewLine);
                    if (i + 1 >= lines.Length || (lines[i + 1] != '#' && lines[i + 1] != '!'))
                        sb.Append('#');
                }
                else if (c > 0xff)
                {
                    sb.Append("\\u").Append(((int)c).ToString("X4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
