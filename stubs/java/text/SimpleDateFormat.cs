// Stand-in for J#'s java.text.SimpleDateFormat: formats dates with Java's pattern letters, in a settable time zone.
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

        private static readonly string[] EnglishMonths =
            { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        private static readonly string[] EnglishShortMonths =
            { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        private static readonly string[] EnglishDays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        private static readonly string[] EnglishShortDays = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
        private static readonly string[] EnglishAmPm = { "AM", "PM" };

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
                    case 'G': sb.Append("AD"); break;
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
                    // Java rejects a pattern with four or more X letters when it is compiled; here
                    // such a run is accepted and formats like XXX, as +hh:mm.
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
    }
}
