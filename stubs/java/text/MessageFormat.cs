// Stand-in for J#'s java.text.MessageFormat: fills {n}, {n,number[,style]}, {n,date|time[,style]} and {n,choice,...} placeholders, with '' quoting.
using System;
using System.Collections.Generic;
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
                    i = argument(pattern, i + 1, arguments, result);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>Formats the placeholder starting at start (after its '{') into result; gives the index of its closing '}'.</summary>
        private static int argument(string pattern, int start, object[] arguments, StringBuilder result)
        {
            StringBuilder[] parts = { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            int part = 0, depth = 0;
            bool inQuote = false;
            for (int i = start; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (inQuote)
                {
                    parts[part].Append(c);
                    if (c == '\'')
                        inQuote = false;
                    continue;
                }
                switch (c)
                {
                    case ',':
                        if (part < 2)
                            part++;
                        else
                            parts[part].Append(c);
                        break;
                    case '{':
                        depth++;
                        parts[part].Append(c);
                        break;
                    case '}':
                        if (depth == 0)
                        {
                            result.Append(subformat(parts[0].ToString(), parts[1].ToString().Trim().ToLowerInvariant(), parts[2].ToString(), arguments));
                            return i;
                        }
                        depth--;
                        parts[part].Append(c);
                        break;
                    case '\'':
                        inQuote = true;
                        parts[part].Append(c);
                        break;
                    default:
                        parts[part].Append(c);
                        break;
                }
            }
            throw new java.lang.IllegalArgumentException("Unmatched braces in the pattern.");
        }

        private static string subformat(string index, string type, string style, object[] arguments)
        {
            if (!int.TryParse(index, NumberStyles.None, CultureInfo.InvariantCulture, out int n))
                throw new java.lang.IllegalArgumentException("can't parse argument number: " + index);
            if (arguments == null || n >= arguments.Length)
                return "{" + n + "}";
            object arg = arguments[n];
            if (arg == null)
                return "null";
            string trimmed = style.Trim();
            string keyword = trimmed.ToLowerInvariant();
            switch (type)
            {
                case "":
                    if (isNumber(arg))
                        return number(arg, "#,##0.###");
                    if (arg is Date date)
                        return DateFormat.getDateTimeInstance(DateFormat.SHORT, DateFormat.SHORT).format(date);
                    return arg as string ?? JavaStrings.valueOf(arg);
                case "number":
                    if (!isNumber(arg))
                        throw new java.lang.IllegalArgumentException("Cannot format given Object as a Number");
                    switch (keyword)
                    {
                        case "": return number(arg, "#,##0.###");
                        case "integer": return number(Math.Round(Convert.ToDouble(arg, CultureInfo.InvariantCulture), MidpointRounding.ToEven), "#,##0");
                        case "currency": return number(arg, "$#,##0.00");
                        case "percent": return number(Convert.ToDouble(arg, CultureInfo.InvariantCulture) * 100, "#,##0") + "%";
                        default: return number(arg, style);
                    }
                case "date":
                case "time":
                    Date when = arg as Date ?? (isNumber(arg) ? new Date(Convert.ToInt64(arg, CultureInfo.InvariantCulture)) : null);
                    if (when == null)
                        throw new java.lang.IllegalArgumentException("Cannot format given Object as a Date");
                    int s = keyword switch { "" => DateFormat.DEFAULT, "short" => DateFormat.SHORT, "medium" => DateFormat.MEDIUM, "long" => DateFormat.LONG, "full" => DateFormat.FULL, _ => -1 };
                    if (s < 0)
                        return new SimpleDateFormat(style).format(when);
                    return (type == "date" ? DateFormat.getDateInstance(s) : DateFormat.getTimeInstance(s)).format(when);
                case "choice":
                    if (!isNumber(arg))
                        throw new java.lang.IllegalArgumentException("Cannot format given Object as a Number");
                    string chosen = choose(style, Convert.ToDouble(arg, CultureInfo.InvariantCulture));
                    return chosen.IndexOf('{') >= 0 ? format(chosen, arguments) : chosen;
                default:
                    throw new java.lang.IllegalArgumentException("unknown format type: " + type);
            }
        }

        private static bool isNumber(object o) =>
            o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong
            || o is float || o is double || o is decimal;

        private static string number(object o, string format) =>
            ((IFormattable)o).ToString(format, CultureInfo.InvariantCulture);

        /// <summary>Java's ChoiceFormat: "limit#text|limit&lt;text|...", the text of the last limit the number reaches.</summary>
        private static string choose(string pattern, double value)
        {
            List<double> limits = new List<double>();
            List<string> texts = new List<string>();
            StringBuilder[] parts = { new StringBuilder(), new StringBuilder() };
            int part = 0;
            double limit = 0;
            bool inQuote = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    if (i + 1 < pattern.Length && pattern[i + 1] == '\'')
                    {
                        parts[part].Append('\'');
                        i++;
                    }
                    else
                    {
                        inQuote = !inQuote;
                    }
                }
                else if (inQuote)
                {
                    parts[part].Append(c);
                }
                else if (part == 0 && (c == '<' || c == '#' || c == '\u2264'))
                {
                    string text = parts[0].ToString().Trim();
                    if (text == "\u221E")
                        limit = double.PositiveInfinity;
                    else if (text == "-\u221E")
                        limit = double.NegativeInfinity;
                    else if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out limit))
                        throw new java.lang.IllegalArgumentException("Choice Pattern incorrect: " + pattern);
                    if (c == '<')
                        limit = Math.BitIncrement(limit);
                    parts[0].Clear();
                    part = 1;
                }
                else if (c == '|' && part == 1)
                {
                    limits.Add(limit);
                    texts.Add(parts[1].ToString());
                    parts[1].Clear();
                    part = 0;
                }
                else
                {
                    parts[part].Append(c);
                }
            }
            if (part == 1)
            {
                limits.Add(limit);
                texts.Add(parts[1].ToString());
            }
            if (limits.Count == 0)
                return "";
            int k = 0;
            while (k < limits.Count && value >= limits[k])
                k++;
            return texts[Math.Max(k - 1, 0)];
        }
    }
}
