// Stand-in for J#'s java.lang.Long: a boxed long with Java's equality and hash code, and the static helpers the project calls.
namespace java.lang
{
    [global::System.Serializable]
    public sealed class Long : java.io.Serializable
    {
        private readonly long value;

        public Long(long value)
        {
            this.value = value;
        }

        public long longValue() => value;

        /// <summary>Java's parseLong: an optional sign and decimal digits, nothing else (no blanks).</summary>
        public static long parseLong(string s)
        {
            if (s == null)
                throw new NumberFormatException("null");
            if (!long.TryParse(s, global::System.Globalization.NumberStyles.AllowLeadingSign,
                    global::System.Globalization.CultureInfo.InvariantCulture, out long result))
                throw new NumberFormatException("For input string: \"" + s + "\"");
            return result;
        }

        /// <summary>The value as an unsigned hexadecimal number, lower case, without leading zeros.</summary>
        public static string toHexString(long i) => unchecked((ulong)i).ToString("x");

        public override string ToString() => value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is Long other && other.value == value;

        public override int GetHashCode() => unchecked((int)(value ^ (long)((ulong)value >> 32)));
    }
}
