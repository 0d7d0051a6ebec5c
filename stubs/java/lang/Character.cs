// Stand-in for J#'s java.lang.Character (the static helpers the project calls), over System.Char.
namespace java.lang
{
    public sealed class Character
    {
        private Character() { }

        /// <summary>Java's rule: Unicode space separators other than the no-break spaces, plus \t \n \u000B \f \r and \u001C-\u001F.</summary>
        public static bool isWhitespace(char ch)
        {
            if (ch == '\u00A0' || ch == '\u2007' || ch == '\u202F')
                return false;
            if ((ch >= '\t' && ch <= '\r') || (ch >= '\u001C' && ch <= '\u001F'))
                return true;
            global::System.Globalization.UnicodeCategory category = char.GetUnicodeCategory(ch);
            return category == global::System.Globalization.UnicodeCategory.SpaceSeparator
                || category == global::System.Globalization.UnicodeCategory.LineSeparator
                || category == global::System.Globalization.UnicodeCategory.ParagraphSeparator;
        }

        public static char toLowerCase(char ch) => char.ToLowerInvariant(ch);

        public static char toUpperCase(char ch) => char.ToUpperInvariant(ch);
    }
}
