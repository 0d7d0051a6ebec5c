// Stand-in for J#'s java.util.Calendar (a Gregorian calendar, weeks from Sunday) in the local time zone.
using System;

namespace java.util
{
    public class Calendar
    {
        public const int ERA = 0, YEAR = 1, MONTH = 2, WEEK_OF_YEAR = 3, WEEK_OF_MONTH = 4, DATE = 5, DAY_OF_MONTH = 5,
            DAY_OF_YEAR = 6, DAY_OF_WEEK = 7, DAY_OF_WEEK_IN_MONTH = 8, AM_PM = 9, HOUR = 10, HOUR_OF_DAY = 11,
            MINUTE = 12, SECOND = 13, MILLISECOND = 14, ZONE_OFFSET = 15, DST_OFFSET = 16;

        private long time;
        private readonly TimeZone zone;

        protected Calendar(TimeZone zone, long time)
        {
            this.zone = zone;
            this.time = time;
        }

        /// <summary>A calendar at the current time in the local time zone.</summary>
        public static Calendar getInstance() => new Calendar(TimeZone.getDefault(), java.lang.System.currentTimeMillis());

        public virtual int get(int field)
        {
            DateTime w = zone.toWall(time);
            switch (field)
            {
                case ERA: return 1;
                case YEAR: return w.Year;
                case MONTH: return w.Month - 1;
                // WEEK_OF_YEAR and WEEK_OF_MONTH use fixed US rules here: weeks start on Sunday,
                // and one day is enough for week 1. Java takes both from the default locale, so
                // elsewhere (Germany, for one, with Monday and four days) its numbers can differ.
                case WEEK_OF_YEAR: return weekOfYear(w);
                case WEEK_OF_MONTH: return weekOfMonth(w);
                case DATE: return w.Day;
                case DAY_OF_YEAR: return w.DayOfYear;
                case DAY_OF_WEEK: return (int)w.DayOfWeek + 1;
                case DAY_OF_WEEK_IN_MONTH: return (w.Day - 1) / 7 + 1;
                case AM_PM: return w.Hour < 12 ? 0 : 1;
                case HOUR: return w.Hour % 12;
                case HOUR_OF_DAY: return w.Hour;
                case MINUTE: return w.Minute;
                case SECOND: return w.Second;
                case MILLISECOND: return w.Millisecond;
                case ZONE_OFFSET: return zone.getRawOffset();
                case DST_OFFSET: return zone.getOffset(time) - zone.getRawOffset();
                default: throw new java.lang.IndexOutOfBoundsException(field.ToString());
            }
        }

        /// <summary>Sets the local date and time (month 0-11), keeping the milliseconds; out-of-range values roll over, as in Java.</summary>
        public virtual void set(int year, int month, int date, int hourOfDay, int minute, int second)
        {
            int millis = get(MILLISECOND);
            long months = (long)year * 12 + month;
            long y = months >= 0 ? months / 12 : (months - 11) / 12;
            try
            {
                DateTime w = new DateTime((int)y, (int)(months - y * 12) + 1, 1)
                    .AddDays(date - 1).AddHours(hourOfDay).AddMinutes(minute).AddSeconds(second).AddMilliseconds(millis);
                time = zone.toMillis(w);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Java's lenient calendar takes any year. Here a result outside DateTime's years 1
                // to 9999 throws instead.
                throw new java.lang.IllegalArgumentException("date out of range");
            }
        }

        public Date getTime() => new Date(time);

        /// <summary>Week of the year, weeks starting on Sunday, week 1 holding January 1.</summary>
        internal static int weekOfYear(DateTime d)
        {
            int week = (d.DayOfYear - 1 + (int)new DateTime(d.Year, 1, 1).DayOfWeek) / 7 + 1;
            if (d.Month == 12 && d.Year < 9999)
            {
                int nextJan1 = (int)new DateTime(d.Year + 1, 1, 1).DayOfWeek;
                if (nextJan1 != 0 && 32 - d.Day <= nextJan1)
                    week = 1;
            }
            return week;
        }

        /// <summary>Week of the month, weeks starting on Sunday, week 1 holding the first.</summary>
        internal static int weekOfMonth(DateTime d) => (d.Day - 1 + (int)new DateTime(d.Year, d.Month, 1).DayOfWeek) / 7 + 1;
    }
}
