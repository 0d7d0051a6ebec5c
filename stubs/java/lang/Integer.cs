// Stand-in for J#'s java.lang.Integer (the static helpers the project calls).
namespace java.lang
{
    public sealed class Integer
    {
        private Integer() { }

        /// <summary>Java's parseInt: an optional sign and decimal digits, nothing else (no blanks).</summary>
        public static int parseInt(string s)
        {
            if (s == null)
                throw new NumberFormatException("null");
            if (!int.TryParse(s, global::System.Globalization.NumberStyles.AllowLeadingSign,
                    global::System.Globalization.CultureInfo.InvariantCulture, out int value))
                throw new NumberFormatException("For input string: \"" + s + "\"");
            return value;
        }
    }
}
