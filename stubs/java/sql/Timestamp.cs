// Stand-in for J#'s java.sql.Timestamp: a java.util.Date bound to SQL TIMESTAMP values (milliseconds since 1970 UTC).
using System;

namespace java.sql
{
    public class Timestamp : java.util.Date
    {
        public Timestamp(long time) : base(time) { }

        /// <summary>As Java: local time as "yyyy-mm-dd hh:mm:ss.f..." (fraction without trailing zeros).</summary>
        public override string ToString()
        {
            long time = getTime();
            DateTime local = DateTimeOffset.FromUnixTimeMilliseconds(time).ToLocalTime().DateTime;
            string millis = (((time % 1000) + 1000) % 1000).ToString("000").TrimEnd('0');
            return local.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "." + (millis.Length == 0 ? "0" : millis);
        }
    }
}
