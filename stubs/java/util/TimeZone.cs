// Stand-in for J#'s java.util.TimeZone, over TimeZoneInfo; short names come from the tz database where there is one.
using System;
using System.IO;
using System.Text;

namespace java.util
{
    public class TimeZone
    {
        private static TimeZone defaultZone;

        private readonly string id;
        private readonly TimeZoneInfo info;
        private readonly string standardAbbreviation;
        private readonly string daylightAbbreviation;

        private TimeZone(string id, TimeZoneInfo info)
        {
            this.id = id;
            this.info = info;
            if (id == "GMT")
            {
                standardAbbreviation = "GMT";
            }
            else if (id == "UTC")
            {
                standardAbbreviation = "UTC";
            }
            else if (!id.StartsWith("GMT+", StringComparison.Ordinal) && !id.StartsWith("GMT-", StringComparison.Ordinal))
            {
                string[] names = abbreviations(id, info == TimeZoneInfo.Local);
                standardAbbreviation = names[0];
                daylightAbbreviation = names[1];
            }
        }

        /// <summary>The zone of the given ID: "GMT", "UTC", a custom "GMT+hh:mm", or a tz/.NET ID; GMT when unknown (as in Java).</summary>
        public static TimeZone getTimeZone(string id)
        {
            if (id == null)
                throw new java.lang.NullPointerException();
            if (id == "GMT" || id == "UTC")
                return new TimeZone(id, TimeZoneInfo.Utc);
            if (id.StartsWith("GMT", StringComparison.Ordinal))
            {
                TimeZone custom = parseCustom(id);
                return custom ?? new TimeZone("GMT", TimeZoneInfo.Utc);
            }
            try
            {
                return new TimeZone(id, TimeZoneInfo.FindSystemTimeZoneById(id));
            }
            catch (Exception e) when (e is TimeZoneNotFoundException || e is InvalidTimeZoneException)
            {
                return new TimeZone("GMT", TimeZoneInfo.Utc);
            }
        }

        /// <summary>The local time zone of the machine.</summary>
        public static TimeZone getDefault()
        {
            if (defaultZone == null)
                defaultZone = new TimeZone(TimeZoneInfo.Local.Id, TimeZoneInfo.Local);
            return defaultZone;
        }

        public virtual int getRawOffset() => (int)info.BaseUtcOffset.TotalMilliseconds;

        /// <summary>The offset from UTC, in milliseconds, at the given instant (daylight saving included).</summary>
        public virtual int getOffset(long date) => (int)info.GetUtcOffset(instant(date)).TotalMilliseconds;

        private static DateTimeOffset instant(long millis) => DateTimeOffset.FromUnixTimeMilliseconds(millis);

        /// <summary>The wall-clock time of this zone at the given instant.</summary>
        internal DateTime toWall(long millis)
        {
            DateTime utc = instant(millis).UtcDateTime;
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(utc, info), DateTimeKind.Unspecified);
        }

        /// <summary>The instant of a wall-clock time of this zone; a time skipped by a clock change counts in the offset before it.</summary>
        internal long toMillis(DateTime wall)
        {
            wall = DateTime.SpecifyKind(wall, DateTimeKind.Unspecified);
            TimeSpan offset = info.IsInvalidTime(wall) ? info.GetUtcOffset(wall.AddDays(-1)) : info.GetUtcOffset(wall);
            if (info.IsAmbiguousTime(wall))
                offset = info.BaseUtcOffset;
            return (wall.Ticks - offset.Ticks - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>The short name at the given instant, such as "GMT", "CET" or "GMT+05:30".</summary>
        internal string shortName(long millis)
        {
            bool dst = info.IsDaylightSavingTime(instant(millis));
            string name = dst ? daylightAbbreviation : standardAbbreviation;
            return name ?? offsetName(getOffset(millis));
        }

        /// <summary>The long name at the given instant, such as "Greenwich Mean Time".</summary>
        internal string longName(long millis)
        {
            if (id == "GMT")
                return "Greenwich Mean Time";
            if (id == "UTC")
                return "Coordinated Universal Time";
            if (id.StartsWith("GMT+", StringComparison.Ordinal) || id.StartsWith("GMT-", StringComparison.Ordinal))
                return id;
            return info.IsDaylightSavingTime(instant(millis)) ? info.DaylightName : info.StandardName;
        }

        internal static string offsetName(int offsetMillis)
        {
            if (offsetMillis == 0)
                return "GMT";
            int minutes = Math.Abs(offsetMillis) / 60000;
            return "GMT" + (offsetMillis < 0 ? '-' : '+') + (minutes / 60).ToString("00") + ":" + (minutes % 60).ToString("00");
        }

        private static TimeZone parseCustom(string id)
        {
            if (id.Length < 5 || (id[3] != '+' && id[3] != '-'))
                return null;
            string rest = id.Substring(4);
            int hours, minutes = 0;
            int colon = rest.IndexOf(':');
            if (colon >= 0)
            {
                if (!int.TryParse(rest.Substring(0, colon), out hours) || !int.TryParse(rest.Substring(colon + 1), out minutes)
                    || colon > 2 || rest.Length - colon - 1 != 2)
                    return null;
            }
            else if (rest.Length <= 2)
            {
                if (!int.TryParse(rest, out hours))
                    return null;
            }
            else if (rest.Length == 4 && int.TryParse(rest, out int hhmm))
            {
                hours = hhmm / 100;
                minutes = hhmm % 100;
            }
            else
            {
                // Java also reads three digits as hmm, so "GMT+530" gives GMT+05:30 there. Here
                // that ID falls back to GMT.
                return null;
            }
            if (hours > 23 || minutes > 59)
                return null;
            int offset = (hours * 60 + minutes) * 60000 * (id[3] == '-' ? -1 : 1);
            string name = offsetName(offset);
            // A zero offset is named "GMT+00:00" even for "GMT-0", which Java names "GMT-00:00".
            if (offset == 0)
                name = "GMT+00:00";
            TimeZoneInfo info = TimeZoneInfo.CreateCustomTimeZone(name, TimeSpan.FromMilliseconds(offset), name, name);
            return new TimeZone(name, info);
        }

        /// <summary>The standard and daylight abbreviations from the POSIX TZ string that ends a tz database file, or nulls.</summary>
        private static string[] abbreviations(string id, bool local)
        {
            string[] names = new string[2];
            try
            {
                string dir = Environment.GetEnvironmentVariable("TZDIR") ?? "/usr/share/zoneinfo";
                string path = Path.Combine(dir, id);
                if (!File.Exists(path) && local)
                    path = "/etc/localtime";
                if (!File.Exists(path))
                    return names;
                byte[] bytes = File.ReadAllBytes(path);
                int end = bytes.Length - 1;
                if (end < 1 || bytes[end] != '\n')
                    return names;
                int start = Array.LastIndexOf(bytes, (byte)'\n', end - 1) + 1;
                string tz = Encoding.ASCII.GetString(bytes, start, end - start);
                int pos = 0;
                names[0] = abbreviation(tz, ref pos);
                while (pos < tz.Length && "+-0123456789:".IndexOf(tz[pos]) >= 0)
                    pos++;
                names[1] = abbreviation(tz, ref pos);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return names;
        }

        private static string abbreviation(string tz, ref int pos)
        {
            int start = pos;
            if (pos < tz.Length && tz[pos] == '<')
            {
                int close = tz.IndexOf('>', pos);
                pos = close < 0 ? tz.Length : close + 1;
                return null;
            }
            while (pos < tz.Length && char.IsAsciiLetter(tz[pos]))
                pos++;
            return pos - start >= 3 ? tz.Substring(start, pos - start) : null;
        }
    }
}
