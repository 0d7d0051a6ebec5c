// Stand-in for J#'s java.text.DateFormat: the date/time styles and the factories giving a SimpleDateFormat for a locale.
using System.Globalization;
using System.Text;
using java.util;

namespace java.text
{
    public abstract class DateFormat
    {
        public const int FULL = 0, LONG = 1, MEDIUM = 2, SHORT = 3;

        // Java's en_US patterns, by style (FULL, LONG, MEDIUM, SHORT).
        private static readonly string[] EnglishDates = { "EEEE, MMMM d, yyyy", "MMMM d, yyyy", "MMM d, yyyy", "M/d/yy" };
        private static readonly string[] EnglishTimes = { "h:mm:ss a z", "h:mm:ss a z", "h:mm:ss a", "h:mm a" };

        private TimeZone zone = TimeZone.getDefault();

        protected DateFormat() { }

        public abstract string format(Date date);

        public virtual void setTimeZone(TimeZone zone)
        {
            this.zone = zone;
        }

        public virtual TimeZone getTimeZone() => zone;

        public static DateFormat getDateInstance(int style, Locale locale)
        {
            locale ??= Locale.getDefault();
            return new SimpleDateFormat(datePattern(style, locale), locale);
        }

        public static DateFormat getTimeInstance(int style, Locale locale)
        {
            locale ??= Locale.getDefault();
            return new SimpleDateFormat(timePattern(style, locale), locale);
        }

        public static DateFormat getDateTimeInstance(int dateStyle, int timeStyle, Locale locale)
        {
            locale ??= Locale.getDefault();
            return new SimpleDateFormat(datePattern(dateStyle, locale) + " " + timePattern(timeStyle, locale), locale);
        }

        private static void checkStyle(int style)
        {
            if (style < FULL || style > SHORT)
                throw new java.lang.IllegalArgumentException("Illegal style " + style);
        }

        /// <summary>Java's patterns for English without a country or for the US; else the .NET culture's, in Java letters.</summary>
        private static string datePattern(int style, Locale locale)
        {
            checkStyle(style);
            // For other locales Java uses its own locale data, while this stub converts the .NET
            // culture's patterns, so the output can differ. For example, SHORT and MEDIUM both
            // take ShortDatePattern, which for German gives a four-digit year where Java's SHORT
            // German pattern has two.
            CultureInfo culture = usesEnglishPatterns(locale) ? null : locale.toCulture();
            if (culture == null)
                return EnglishDates[style];
            DateTimeFormatInfo info = culture.DateTimeFormat;
            return toJava(style >= MEDIUM ? info.ShortDatePattern : info.LongDatePattern, info);
        }

        private static string timePattern(int style, Locale locale)
        {
            checkStyle(style);
            CultureInfo culture = usesEnglishPatterns(locale) ? null : locale.toCulture();
            if (culture == null)
                return EnglishTimes[style];
            DateTimeFormatInfo info = culture.DateTimeFormat;
            if (style == SHORT)
                return toJava(info.ShortTimePattern, info);
            return toJava(info.LongTimePattern, info) + (style <= LONG ? " z" : "");
        }

        private static bool usesEnglishPatterns(Locale locale) =>
            locale.getLanguage().Length == 0 || (locale.getLanguage() == "en" && (locale.getCountry().Length == 0 || locale.getCountry() == "US"));

        /// <summary>Turns a .NET custom date/time pattern into a Java one.</summary>
        private static string toJava(string pattern, DateTimeFormatInfo info)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pattern.Length;)
            {
                char c = pattern[i];
                int n = 1;
                while (i + n < pattern.Length && pattern[i + n] == c && char.IsAsciiLetter(c))
                    n++;
                switch (c)
                {
                    case 'd': sb.Append(n <= 2 ? new string('d', n) : n == 3 ? "EEE" : "EEEE"); break;
                    case 'M': case 'h': case 'H': case 'm': case 's': sb.Append(c, n); break;
                    case 'y': sb.Append(n <= 2 ? "yy" : "yyyy"); break;
                    case 't': sb.Append('a'); break;
                    case 'f': case 'F': sb.Append('S', n); break;
                    case 'g': sb.Append('G'); break;
                    case 'z': case 'K': sb.Append("XXX"); break;
                    case '/': literal(sb, info.DateSeparator); break;
                    case ':': literal(sb, info.TimeSeparator); break;
                    case '\'':
                    case '"':
                        int close = pattern.IndexOf(c, i + 1);
                        if (close < 0)
                            close = pattern.Length;
                        literal(sb, pattern.Substring(i + 1, close - i - 1));
                        n = close - i + 1;
                        break;
                    case '\\':
                        if (i + 1 < pattern.Length)
                            literal(sb, pattern[i + 1].ToString());
                        n = 2;
                        break;
                    default: literal(sb, new string(c, n)); break;
                }
                i += n;
            }
            return sb.ToString();
        }

        private static void literal(StringBuilder sb, string text)
        {
            foreach (char c in text)
            {
                if (c == '\'')
                    sb.Append("''");
                else if (char.IsAsciiLetter(c))
                    sb.Append('\'').Append(c).Append('\'');
                else
                    sb.Append(c);
            }
        }
    }
}
