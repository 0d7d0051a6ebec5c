// Stand-in for J#'s java.util.ResourceBundle: keyed strings of one locale.
namespace java.util
{
    public abstract class ResourceBundle
    {
        protected abstract object handleGetObject(string key);

        public string getString(string key)
        {
            if (key == null)
                throw new java.lang.NullPointerException();
            object value = handleGetObject(key);
            if (value != null)
                return (string)value;
            // Unlike Java, no parent bundle is tried before this throws.
            string name = GetType().FullName;
            throw new MissingResourceException("Can't find resource for bundle " + name + ", key " + key, name, key);
        }
    }
}
