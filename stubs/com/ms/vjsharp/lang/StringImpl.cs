// Stand-in for J#'s com.ms.vjsharp.lang.StringImpl: the java.lang.String methods, as static helpers over System.String with Java semantics.
using System;
using System.Globalization;
using System.Text;
using java.lang;

namespace com.ms.vjsharp.lang
{
    public sealed class StringImpl
    {
        private StringImpl() { }

        /// <summary>Java's String.valueOf(Object): "null" for null, Java's text for booleans and floating point numbers.</summary>
        public static string valueOf(object obj)
        {
            switch (obj)
            {
                case null: return "null";
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case double d: return java.lang.Double.toString(d);
                case float f: return java.lang.Double.toString(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                case char[] chars: return new string(chars);
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return obj.ToString();
            }
        }

        public static string valueOf(int i) => i.ToString(CultureInfo.InvariantCulture);

        public static string valueOf(long l) => l.ToString(CultureInfo.InvariantCulture);

        /// <summary>new String(String): a copy of the string.</summary>
        public static string createString(string original) => new string(checkNull(original).AsSpan());

        public static string createString(sbyte[] bytes) => createString(checkNull(bytes), 0, bytes.Length);

        public static string createString(sbyte[] bytes, int offset, int length) => decode(bytes, offset, length, java.io.Charsets.Default);

        public static string createString(sbyte[] bytes, string charsetName) => createString(checkNull(bytes), 0, bytes.Length, charsetName);

        public static string createString(sbyte[] bytes, int offset, int length, string charsetName) => decode(bytes, offset, length, java.io.Charsets.forName(charsetName));

        private static string decode(sbyte[] bytes, int offset, int length, Encoding encoding)
        {
            checkNull(bytes);
            if (offset < 0 || length < 0 || offset > bytes.Length - length)
                throw new StringIndexOutOfBoundsException("offset " + offset + ", count " + length + ", length " + bytes.Length);
            return encoding.GetString((byte[])(object)bytes, offset, length);
        }

        /// <summary>The string's bytes in ISO-8859-1; characters it cannot hold become '?'.</summary>
        public static sbyte[] getBytes(string s) => (sbyte[])(object)java.io.Charsets.Default.GetBytes(checkNull(s));

        public static char charAt(string s, int index)
        {
            if (index < 0 || index >= checkNull(s).Length)
                throw new StringIndexOutOfBoundsException("index " + index + ", length " + s.Length);
            return s[index];
        }

        public static int length(string s) => checkNull(s).Length;

        /// <summary>Java's hashCode: s[0]*31^(n-1) + s[1]*31^(n-2) + ... + s[n-1].</summary>
        public static int hashCode(string s)
        {
            int h = 0;
            foreach (char c in checkNull(s))
                h = unchecked(31 * h + c);
            return h;
        }

        /// <summary>Java's compareTo: the difference of the first differing chars, else of the lengths.</summary>
        public static int compareTo(string s, string other)
        {
            checkNull(s);
            checkNull(other);
            int n = System.Math.Min(s.Length, other.Length);
            for (int i = 0; i < n; i++)
            {
                if (s[i] != other[i])
                    return s[i] - other[i];
            }
            return s.Length - other.Length;
        }

        public static bool equals(string s, object other) => checkNull(s).Equals(other as string, StringComparison.Ordinal);

        public static bool equalsIgnoreCase(string s, string other) => checkNull(s).Equals(other, StringComparison.OrdinalIgnoreCase);

        public static bool startsWith(string s, string prefix) => checkNull(s).StartsWith(checkNull(prefix), StringComparison.Ordinal);

        public static bool startsWith(string s, string prefix, int offset)
        {
            checkNull(s);
            checkNull(prefix);
            if (offset < 0 || offset > s.Length - prefix.Length)
                return false;
            return string.CompareOrdinal(s, offset, prefix, 0, prefix.Length) == 0;
        }

        public static bool endsWith(string s, string suffix) => checkNull(s).EndsWith(checkNull(suffix), StringComparison.Ordinal);

        public static int indexOf(string s, int ch) => indexOf(s, ch, 0);

        public static int indexOf(string s, int ch, int fromIndex)
        {
            checkNull(s);
            if (fromIndex < 0)
                fromIndex = 0;
            if (fromIndex >= s.Length || ch < 0 || ch > char.MaxValue)
                return -1;
            return s.IndexOf((char)ch, fromIndex);
        }

        public static int indexOf(string s, string str) => indexOf(s, str, 0);

        public static int indexOf(string s, string str, int fromIndex)
        {
            checkNull(s);
            checkNull(str);
            fromIndex = System.Math.Clamp(fromIndex, 0, s.Length);
            return s.IndexOf(str, fromIndex, StringComparison.Ordinal);
        }

        public static int lastIndexOf(string s, int ch)
        {
            checkNull(s);
            if (ch < 0 || ch > char.MaxValue)
                return -1;
            return s.LastIndexOf((char)ch);
        }

        public static string replace(string s, char oldChar, char newChar) => checkNull(s).Replace(oldChar, newChar);

        public static string substring(string s, int beginIndex) => substring(s, beginIndex, checkNull(s).Length);

        public static string substring(string s, int beginIndex, int endIndex)
        {
            checkNull(s);
            if (beginIndex < 0 || endIndex > s.Length || beginIndex > endIndex)
                throw new StringIndexOutOfBoundsException("begin " + beginIndex + ", end " + endIndex + ", length " + s.Length);
            return s.Substring(beginIndex, endIndex - beginIndex);
        }

        /// <summary>
        /// Always lower-cases with invariant rules, unlike Java's String.toLowerCase(), which
        /// follows the default locale. Under a Turkish locale Java turns "I" into a dotless i,
        /// while this gives "i".
        /// </summary>
        public static string toLowerCase(string s) => checkNull(s).ToLowerInvariant();

        /// <summary>Java's trim: drops the chars &lt;= ' ' at both ends.</summary>
        public static string trim(string s)
        {
            checkNull(s);
            int start = 0;
            int end = s.Length;
            while (start < end && s[start] <= ' ')
                start++;
            while (end > start && s[end - 1] <= ' ')
                end--;
            return start == 0 && end == s.Length ? s : s.Substring(start, end - start);
        }

        private static T checkNull<T>(T value) where T : class
        {
            if (value == null)
                throw new NullPointerException();
            return value;
        }
    }
}
