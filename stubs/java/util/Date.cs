// Stand-in for J#'s java.util.Date: an instant in milliseconds since 1970, read in the local time zone by the deprecated getters.
using System;

namespace java.util
{
    public class Date
    {
        private long time;

        public Date() : this(java.lang.System.currentTimeMillis()) { }

        public Date(long date)
        {
            time = date;
        }

        public virtual long getTime() => time;

        private DateTime local() => TimeZone.getDefault().toWall(time);

        /// <summary>The local year minus 1900.</summary>
        public virtual int getYear() => local().Year - 1900;

        /// <summary>The local month, 0 to 11.</summary>
        public virtual int getMonth() => local().Month - 1;

        /// <summary>The local day of the month, 1 to 31.</summary>
        public virtual int getDate() => local().Day;

        /// <summary>The local day of the week, 0 (Sunday) to 6.</summary>
        public virtual int getDay() => (int)local().DayOfWeek;

        public virtual int getHours() => local().Hour;

        public virtual int getMinutes() => local().Minute;

        public virtual int getSeconds() => local().Second;

        /// <summary>Minutes to add to local time to get UTC (positive west of Greenwich).</summary>
        public virtual int getTimezoneOffset() => -TimeZone.getDefault().getOffset(time) / 60000;

        /// <summary>Like "5 Jan 2024 13:04:05 GMT".</summary>
        public virtual string toGMTString()
        {
            java.text.SimpleDateFormat format = new java.text.SimpleDateFormat("d MMM yyyy HH:mm:ss 'GMT'", Locale.US);
            format.setTimeZone(TimeZone.getTimeZone("GMT"));
            return format.format(this);
        }

        /// <summary>Like Java's "Fri Jan 05 13:04:05 CET 2024", in the local time zone.</summary>
        public override string ToString() => new java.text.SimpleDateFormat("EEE MMM dd HH:mm:ss zzz yyyy", Locale.US).format(this);
    }
}
