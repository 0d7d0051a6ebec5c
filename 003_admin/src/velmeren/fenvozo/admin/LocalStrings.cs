/*
 * Looks up localized message patterns in a properties file found as a class resource, and fills in
 * their placeholders. The constructor resolves the bundle once, trying the most specific locale
 * file first. Every getLocalString overload packs its string arguments into an array for the one
 * formatting method.
 */
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo.admin
{
	
    
	public sealed class LocalStrings
	{
		public LocalStrings(string bundle)
		{
			// The bundle is resolved with the default locale at construction, so a later change of
			// the default locale does not affect this instance.
			resource_bundle = getBundle(bundle);
		}
		
		[JavaFlags(0x11)]
		public string getLocalString(string id)
		{
			return getLocalString(id, new System.Object[0]);
		}
		
		[JavaFlags(0x11)]
		public string getLocalString(string id, System.Object[] parameters)
		{
			string message;
			message = resource_bundle.getString(id);
			// MessageFormat replaces {0}, {1}, ... with the array entries in order; for example,
			// the pattern "Bad form {0}" with "x" gives "Bad form x". Single quotes in a pattern
			// quote text, so a literal apostrophe has to be doubled.
			message = java.text.MessageFormat.format(message, parameters);
			return message;
		}
		
		[JavaFlags(0x11)]
		public string getLocalString(string id, string parameter)
		{
			return getLocalString(id, new System.Object[]{parameter});
		}
		
		[JavaFlags(0x11)]
		public string getLocalString(string id, string parameter1, string parameter2)
		{
			return getLocalString(id, new System.Object[]{parameter1, parameter2});
		}
		
		[JavaFlags(0x11)]
		public string getLocalString(string id, string parameter1, string parameter2, string parameter3)
		{
			return getLocalString(id, new System.Object[]{parameter1, parameter2, parameter3});
		}
		
		[JavaFlags(0x11)]
		public string getLocalString(string id, string parameter1, string parameter2, string parameter3, string parameter4)
		{
			return getLocalString(id, new System.Object[]{parameter1, parameter2, parameter3, parameter4});
		}

		[JavaFlags(0x1a)]
		private static java.util.ResourceBundle getBundle(string name)
		{
			return getBundle(name, java.util.Locale.getDefault());
		}
		
		[JavaFlags(0x1a)]
		private static java.util.ResourceBundle getBundle(string name, java.util.Locale locale)
		{
			// Dots become slashes, and the leading slash makes the resource name absolute, so
			// "a.b.msgs" becomes "/a/b/msgs".
			name = new System.Text.StringBuilder().Append('/').Append(com.ms.vjsharp.lang.StringImpl.replace(name, '.', '/')).ToString();
			if (locale == null)
				return _getBundle(new System.Text.StringBuilder().Append(name).Append("_").ToString() + ".properties");
			System.Text.StringBuilder language = new System.Text.StringBuilder();
			System.Text.StringBuilder country = new System.Text.StringBuilder();
			System.Text.StringBuilder variant = new System.Text.StringBuilder();
			System.Text.StringBuilder languageName = new System.Text.StringBuilder();
			System.Text.StringBuilder countryName = new System.Text.StringBuilder();
			System.Text.StringBuilder variantName = new System.Text.StringBuilder();
			language.Append(locale.getLanguage());
			country.Append(locale.getCountry());
			variant.Append(locale.getVariant());
			languageName.Append(name).Append("_").Append(language);
			countryName.Append(name).Append("_").Append(language).Append("_").Append(country);
			variantName.Append(name).Append("_").Append(language).Append("_").Append(country).Append("_").Append(variant);
			// Falls back from most to least specific and stops at the first file found: for
			// "/a/b/msgs" and locale en_US with no variant, it tries msgs_en_US_.properties, then
			// msgs_en_US.properties, msgs_en.properties and finally msgs.properties.
			java.util.ResourceBundle bundle = _getBundle(System.Convert.ToString(variantName) + ".properties");
			if (bundle == null)
			{
				bundle = _getBundle(System.Convert.ToString(countryName) + ".properties");
				if (bundle == null)
				{
					bundle = _getBundle(System.Convert.ToString(languageName) + ".properties");
					if (bundle == null)
					{
						bundle = _getBundle(name + ".properties");
					}
				}
			}
			return bundle;
		}
		
		[JavaFlags(0x1a)]
		private static java.util.ResourceBundle _getBundle(string name)
		{
			// Returns null both when the resource is absent and when reading it fails, which lets
			// getBundle move on to the next candidate.
			java.io.InputStream @in = java.lang.Class.FromType(typeof(velmeren.fenvozo.admin.LocalStrings)).getResourceAsStream(name);
			if (@in == null)
				return null;
			try
			{
				return new java.util.PropertyResourceBundle(@in);
			}
			catch (java.io.IOException)
			{
				return null;
			}
			finally
			{
				// The stream is closed after the bundle has read it, and any failure while closing
				// is ignored.
				try
				{
					@in.close();
				}
				catch (java.io.IOException)
				{
				}
			}
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
		public object MemberwiseClone()
		{
			return com.ms.vjsharp.lang.ObjectImpl.clone(this);
		}
		
		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
		private java.util.ResourceBundle resource_bundle;
	}
}
