// Stand-in for J#'s java.text.MessageFormat: fills {n} placeholders, with '' quoting.
using System;
using System.Globalization;
using System.Text;
using java.util;

namespace java.text
{
    public class MessageFormat
    {
        public static string format(string pattern, params object[] arguments)
        {
            StringBuilder result = new StringBuilder();
            bool inQuote = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    if (i + 1 < pattern.Length && pattern[i + 1] == '\'')
                    {
                        result.Append('\'');
                        i++;
                    }
                    else
                    {
                        inQuote = !inQuote;
                    }
                }
                else if (c == '{' && !inQuote)
                {
                    int close = pattern.IndexOf('}', i + 1);
                    if (close < 0)
                        throw new java.lang.IllegalArgumentException("Unmatched braces in the pattern.");
                    result.Append(subformat(pattern.Substring(i + 1, close - i - 1), arguments));
                    i = close;
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>Numbers as "#,##0.###", dates as short date and time, anything else as its text.</summary>
        private static string subformat(string index, object[] arguments)
        {
            // Java also accepts a format type after a comma, as in {0,number,integer} or
            // {1,date,short}; here the text between the braces must be a bare argument number, and
            // anything else throws.
            if (!int.TryParse(index, NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                throw new java.lang.IllegalArgumentException("can't parse argument number: " + index);
            if (arguments == null || n >= arguments.Length)
                return "{" + n + "}";
            object arg = arguments[n];
            if (isNumber(arg))
                return ((IFormattable)arg).ToString("#,##0.###", CultureInfo.InvariantCulture);
            if (arg is Date date)
                return DateFormat.getDateTimeInstance(DateFormat.SHORT, DateFormat.SHORT, Locale.getDefault()).format(date);
            return com.ms.vjsharp.lang.StringImpl.valueOf(arg);
        }

        private static bool isNumber(object o) =>
            o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong
            || o is float || o is double || o is decimal;
    }
}
