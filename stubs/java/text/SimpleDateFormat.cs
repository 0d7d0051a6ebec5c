// Stand-in for J#'s java.text.SimpleDateFormat: formats and parses dates with Java's pattern letters, in a settable time zone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using java.util;
using Calendar = java.util.Calendar;
using TimeZone = java.util.TimeZone;

namespace java.text
{
    public class SimpleDateFormat : DateFormat
    {
        private const string Letters = "GyYMLwWDdFEuaHkKhmsSzZX";
        private const string NumericLetters = "yYwWDdFuHkKhmsS";

        private static readonly string[] EnglishMonths =
            { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        private static readonly string[] EnglishShortMonths =
            { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        private static readonly string[] EnglishDays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        private static readonly string[] EnglishShortDays = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
        private static readonly string[] EnglishAmPm = { "AM", "PM" };
        private static readonly string[] Eras = { "BC", "AD" };

        // The zone names of RFC 822, read by parse besides GMT/UTC, numeric offsets and the formatter's own zone.
        private static readonly string[] Rfc822Zones = { "UT", "EST", "EDT", "CST", "CDT", "MST", "MDT", "PST", "PDT" };
        private static readonly int[] Rfc822Hours = { 0, -5, -4, -6, -5, -7, -6, -8, -7 };

        private readonly string pattern;
        private readonly List<Token> tokens;
        private readonly string[] months, shortMonths, days, shortDays, amPm;

        /// <summary>A pattern letter repeated count times, or (letter 0) literal text.</summary>
        private struct Token
        {
            public char letter;
            public int count;
            public string text;
        }

        public SimpleDateFormat(string pattern) : this(pattern, Locale.getDefault()) { }

        public SimpleDateFormat(string pattern, Locale locale)
        {
            if (pattern == null || locale == null)
                throw new java.lang.NullPointerException();
            this.pattern = pattern;
            tokens = compile(pattern);
            CultureInfo culture = locale.isEnglish() ? null : locale.toCulture();
            if (culture == null)
            {
                months = EnglishMonths;
                shortMonths = EnglishShortMonths;
                days = EnglishDays;
                shortDays = EnglishShortDays;
                amPm = EnglishAmPm;
            }
            else
            {
                DateTimeFormatInfo info = culture.DateTimeFormat;
                months = info.MonthNames[..12];
                shortMonths = info.AbbreviatedMonthNames[..12];
                days = info.DayNames;
                shortDays = info.AbbreviatedDayNames;
                amPm = info.AMDesignator.Length == 0 ? EnglishAmPm : new[] { info.AMDesignator, info.PMDesignator };
            }
        }

        public virtual string toPattern() => pattern;

        private static List<Token> compile(string pattern)
        {
            List<Token> list = new List<Token>();
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < pattern.Length;)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    if (i + 1 < pattern.Length && pattern[i + 1] == '\'')
                    {
                        text.Append('\'');
                        i += 2;
                        continue;
                    }
                    int j = i + 1;
                    for (; j < pattern.Length; j++)
                    {
                        if (pattern[j] == '\'')
                        {
                            if (j + 1 < pattern.Length && pattern[j + 1] == '\'')
                                j++;
                            else
                                break;
                        }
                        text.Append(pattern[j]);
                    }
                    if (j >= pattern.Length)
                        throw new java.lang.IllegalArgumentException("Unterminated quote");
                    i = j + 1;
                }
                else if (char.IsAsciiLetter(c))
                {
                    if (Letters.IndexOf(c) < 0)
                        throw new java.lang.IllegalArgumentException("Illegal pattern character '" + c + "'");
                    int n = 1;
                    while (i + n < pattern.Length && pattern[i + n] == c)
                        n++;
                    if (text.Length > 0)
                    {
                        list.Add(new Token { text = text.ToString() });
                        text.Clear();
                    }
                    list.Add(new Token { letter = c, count = n });
                    i += n;
                }
                else
                {
                    text.Append(c);
                    i++;
                }
            }
            if (text.Length > 0)
                list.Add(new Token { text = text.ToString() });
            return list;
        }

        public override string format(Date date)
        {
            long millis = date.getTime();
            TimeZone zone = getTimeZone();
            DateTime w = zone.toWall(millis);
            StringBuilder sb = new StringBuilder();
            foreach (Token token in tokens)
            {
                int n = token.count;
                switch (token.letter)
                {
                    case '\0': sb.Append(token.text); break;
                    case 'G': sb.Append(Eras[1]); break;
                    case 'y':
                    case 'Y': sb.Append(n == 2 ? pad(w.Year % 100, 2) : pad(w.Year, n)); break;
                    case 'M':
                    case 'L': sb.Append(n >= 4 ? months[w.Month - 1] : n == 3 ? shortMonths[w.Month - 1] : pad(w.Month, n)); break;
                    case 'w': sb.Append(pad(Calendar.weekOfYear(w), n)); break;
                    case 'W': sb.Append(pad(Calendar.weekOfMonth(w), n)); break;
                    case 'D': sb.Append(pad(w.DayOfYear, n)); break;
                    case 'd': sb.Append(pad(w.Day, n)); break;
                    case 'F': sb.Append(pad((w.Day - 1) / 7 + 1, n)); break;
                    case 'E': sb.Append(n >= 4 ? days[(int)w.DayOfWeek] : shortDays[(int)w.DayOfWeek]); break;
                    case 'u': sb.Append(pad(w.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)w.DayOfWeek, n)); break;
                    case 'a': sb.Append(amPm[w.Hour < 12 ? 0 : 1]); break;
                    case 'H': sb.Append(pad(w.Hour, n)); break;
                    case 'k': sb.Append(pad(w.Hour == 0 ? 24 : w.Hour, n)); break;
                    case 'K': sb.Append(pad(w.Hour % 12, n)); break;
                    case 'h': sb.Append(pad(w.Hour % 12 == 0 ? 12 : w.Hour % 12, n)); break;
                    case 'm': sb.Append(pad(w.Minute, n)); break;
                    case 's': sb.Append(pad(w.Second, n)); break;
                    case 'S': sb.Append(pad(w.Millisecond, n)); break;
                    case 'z': sb.Append(n >= 4 ? zone.longName(millis) : zone.shortName(millis)); break;
                    case 'Z': sb.Append(offset(zone.getOffset(millis), false, true)); break;
                    case 'X':
                        int off = zone.getOffset(millis);
                        sb.Append(off == 0 ? "Z" : n == 1 ? offset(off, false, false) : offset(off, n >= 3, true));
                        break;
                }
            }
            return sb.ToString();
        }

        private static string pad(int value, int count) => value.ToString(CultureInfo.InvariantCulture).PadLeft(count, '0');

        private static string offset(int millis, bool colon, bool withMinutes)
        {
            int minutes = Math.Abs(millis) / 60000;
            string s = (millis < 0 ? "-" : "+") + pad(minutes / 60, 2);
            return withMinutes ? s + (colon ? ":" : "") + pad(minutes % 60, 2) : s;
        }

        /// <summary>Reads a date from the start of the text (what follows the pattern is ignored); fields not given are those of 1 January 1970 00:00.</summary>
        public override Date parse(string source)
        {
            if (source == null)
                throw new java.lang.NullPointerException();
            int pos = 0;
            int year = 1970, month = 0, day = 1, hourOfDay = 0, hour12 = -1, pm = -1, minute = 0, second = 0, millis = 0;
            int? zoneOffset = null;
            for (int t = 0; t < tokens.Count; t++)
            {
                Token token = tokens[t];
                if (token.letter == '\0')
                {
                    foreach (char c in token.text)
                    {
                        if (char.IsWhiteSpace(c))
                        {
                            while (pos < source.Length && char.IsWhiteSpace(source[pos]))
                                pos++;
                        }
                        else if (pos < source.Length && source[pos] == c)
                        {
                            pos++;
                        }
                        else
                        {
                            throw fail(source, pos);
                        }
                    }
                    continue;
                }
                while (pos < source.Length && (source[pos] == ' ' || source[pos] == '\t'))
                    pos++;
                bool abutting = t + 1 < tokens.Count && isNumeric(tokens[t + 1]);
                int maxDigits = abutting ? token.count : int.MaxValue;
                int start = pos;
                switch (token.letter)
                {
                    case 'G':
                        if (match(source, ref pos, Eras) < 0)
                            throw fail(source, pos);
                        break;
                    case 'y':
                    case 'Y':
                        year = number(source, ref pos, maxDigits);
                        if (token.count <= 2 && pos - start == 2)
                        {
                            int first = DateTime.Now.Year - 80;
                            year += first / 100 * 100;
                            if (year < first)
                                year += 100;
                        }
                        break;
                    case 'M':
                    case 'L':
                        if (token.count >= 3)
                        {
                            month = match(source, ref pos, months, shortMonths);
                            if (month < 0)
                                throw fail(source, pos);
                        }
                        else
                        {
                            month = number(source, ref pos, maxDigits) - 1;
                        }
                        break;
                    case 'E':
                        if (match(source, ref pos, days, shortDays) < 0)
                            throw fail(source, pos);
                        break;
                    case 'a':
                        pm = match(source, ref pos, amPm);
                        if (pm < 0)
                            throw fail(source, pos);
                        break;
                    case 'd': day = number(source, ref pos, maxDigits); break;
                    case 'H': hourOfDay = number(source, ref pos, maxDigits); hour12 = -1; break;
                    case 'k': hourOfDay = number(source, ref pos, maxDigits) % 24; hour12 = -1; break;
                    case 'K': hour12 = number(source, ref pos, maxDigits); break;
                    case 'h': hour12 = number(source, ref pos, maxDigits) % 12; break;
                    case 'm': minute = number(source, ref pos, maxDigits); break;
                    case 's': second = number(source, ref pos, maxDigits); break;
                    case 'S': millis = number(source, ref pos, maxDigits); break;
                    case 'z':
                    case 'Z':
                    case 'X':
                        zoneOffset = parseZone(source, ref pos);
                        if (zoneOffset == null)
                            throw fail(source, pos);
                        break;
                    default:
                        number(source, ref pos, maxDigits); // w W D F u: read and not used
                        break;
                }
            }
            int hour = hour12 >= 0 ? hour12 + (pm == 1 ? 12 : 0) : hourOfDay;
            try
            {
                long totalMonths = (long)year * 12 + month;
                long y = totalMonths >= 0 ? totalMonths / 12 : (totalMonths - 11) / 12;
                DateTime wall = new DateTime((int)y, (int)(totalMonths - y * 12) + 1, 1)
                    .AddDays(day - 1).AddHours(hour).AddMinutes(minute).AddSeconds(second).AddMilliseconds(millis);
                if (zoneOffset.HasValue)
                    return new Date((wall.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond - zoneOffset.Value);
                return new Date(getTimeZone().toMillis(wall));
            }
            catch (ArgumentOutOfRangeException)
            {
                throw fail(source, pos);
            }
        }

        private static bool isNumeric(Token token) =>
            token.letter != '\0' && (NumericLetters.IndexOf(token.letter) >= 0 || ((token.letter == 'M' || token.letter == 'L') && token.count <= 2));

        private static ParseException fail(string source, int pos) => new ParseException("Unparseable date: \"" + source + "\"", pos);

        private static int number(string s, ref int pos, int maxDigits)
        {
            int start = pos;
            long value = 0;
            while (pos < s.Length && pos - start < maxDigits && s[pos] >= '0' && s[pos] <= '9')
            {
                value = value * 10 + (s[pos] - '0');
                if (value > int.MaxValue)
                    throw fail(s, start);
                pos++;
            }
            if (pos == start)
                throw fail(s, pos);
            return (int)value;
        }

        /// <summary>The index (within its array) of the longest name found at pos, compared ignoring case; -1 if none.</summary>
        private static int match(string s, ref int pos, params string[][] names)
        {
            int best = -1, bestLength = 0;
            foreach (string[] list in names)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    string name = list[i];
                    if (name.Length > bestLength && pos + name.Length <= s.Length
                        && string.Compare(s, pos, name, 0, name.Length, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        best = i;
                        bestLength = name.Length;
                    }
                }
            }
            pos += bestLength;
            return best;
        }

        /// <summary>Reads GMT/UTC[+-hh[:mm]], +-hh[:mm] or +-hhmm, Z, an RFC 822 zone name or a name of the formatter's zone; the offset in ms.</summary>
        private int? parseZone(string s, ref int pos)
        {
            if (pos >= s.Length)
                return null;
            if (string.Compare(s, pos, "GMT", 0, 3, StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(s, pos, "UTC", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
            {
                pos += 3;
                return numericOffset(s, ref pos) ?? 0;
            }
            if (s[pos] == 'Z')
            {
                pos++;
                return 0;
            }
            int? numeric = numericOffset(s, ref pos);
            if (numeric.HasValue)
                return numeric;
            int i = match(s, ref pos, Rfc822Zones);
            if (i >= 0)
                return Rfc822Hours[i] * 3600000;
            TimeZone zone = getTimeZone();
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long halfYear = 183L * 24 * 3600000;
            foreach (long instant in new[] { now, now + halfYear })
            {
                string[] names = { zone.shortName(instant), zone.longName(instant) };
                int start = pos;
                if (match(s, ref pos, names) >= 0)
                    return zone.getOffset(instant);
                pos = start;
            }
            return null;
        }

        private static int? numericOffset(string s, ref int pos)
        {
            if (pos >= s.Length || (s[pos] != '+' && s[pos] != '-'))
                return null;
            int sign = s[pos] == '-' ? -1 : 1;
            int p = pos + 1, start = p;
            while (p < s.Length && char.IsAsciiDigit(s[p]) && p - start < 4)
                p++;
            int digits = p - start, hours, minutes = 0;
            if (digits == 0)
                return null;
            if (digits <= 2)
            {
                hours = int.Parse(s.AsSpan(start, digits));
                if (p + 2 < s.Length && s[p] == ':' && char.IsAsciiDigit(s[p + 1]) && char.IsAsciiDigit(s[p + 2]))
                {
                    minutes = int.Parse(s.AsSpan(p + 1, 2));
                    p += 3;
                }
            }
            else
            {
                int hhmm = int.Parse(s.AsSpan(start, digits));
                hours = hhmm / 100;
                minutes = hhmm % 100;
            }
            if (hours > 23 || minutes > 59)
                return null;
            pos = p;
            return sign * (hours * 60 + minutes) * 60000;
        }
    }
}
