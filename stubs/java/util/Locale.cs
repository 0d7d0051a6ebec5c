// Stand-in for J#'s java.util.Locale: language, country and variant, mapped to a .NET CultureInfo where one is needed.
using System.Globalization;

namespace java.util
{
    public sealed class Locale
    {
        public static readonly Locale US = new Locale("en", "US");
        public static readonly Locale ENGLISH = new Locale("en", "");

        private static Locale defaultLocale;

        private readonly string language;
        private readonly string country;
        private readonly string variant;

        public Locale(string language, string country) : this(language, country, "") { }

        public Locale(string language, string country, string variant)
        {
            if (language == null || country == null || variant == null)
                throw new java.lang.NullPointerException();
            this.language = language.ToLowerInvariant();
            this.country = country.ToUpperInvariant();
            this.variant = variant;
        }

        /// <summary>The locale of the process's current culture; plain English where that is the invariant culture.</summary>
        public static Locale getDefault()
        {
            if (defaultLocale == null)
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                if (string.IsNullOrEmpty(culture.Name))
                {
                    defaultLocale = ENGLISH;
                }
                else
                {
                    string[] parts = culture.Name.Split('-');
                    string region = parts.Length > 1 && parts[parts.Length - 1].Length == 2 ? parts[parts.Length - 1] : "";
                    defaultLocale = new Locale(parts[0], region);
                }
            }
            return defaultLocale;
        }

        public string getLanguage() => language;

        public string getCountry() => country;

        public string getVariant() => variant;

        public override string ToString()
        {
            if (country.Length == 0 && variant.Length == 0)
                return language;
            string s = language + "_" + country;
            return variant.Length == 0 ? s : s + "_" + variant;
        }

        /// <summary>True for English and for no language at all (the names Java uses by default).</summary>
        internal bool isEnglish() => language.Length == 0 || language == "en";

        /// <summary>The .NET culture for this locale, or null when .NET does not know it.</summary>
        internal CultureInfo toCulture()
        {
            if (language.Length == 0)
                return null;
            try
            {
                CultureInfo culture = CultureInfo.GetCultureInfo(country.Length == 0 ? language : language + "-" + country);
                return string.IsNullOrEmpty(culture.Name) ? null : culture;
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
