// Stand-in for J#'s java.util.PropertyResourceBundle: a ResourceBundle read from a .properties stream.
using System.Collections.Generic;
using System.Text;

namespace java.util
{
    public class PropertyResourceBundle : ResourceBundle
    {
        private readonly Dictionary<string, object> lookup = new Dictionary<string, object>();

        /// <summary>Reads the stream as UTF-8, or as ISO 8859-1 when it is not valid UTF-8 (as Java 9 and later do).</summary>
        public PropertyResourceBundle(java.io.InputStream stream)
        {
            byte[] bytes = Properties.readAll(stream);
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(bytes);
                if (text.Length > 0 && text[0] == '\uFEFF')
                    text = text.Substring(1);
            }
            catch (DecoderFallbackException)
            {
                text = Encoding.Latin1.GetString(bytes);
            }
            Properties.parse(text, (k, v) => lookup[k] = v);
        }

        protected override object handleGetObject(string key) => lookup.TryGetValue(key, out object value) ? value : null;
    }
}
