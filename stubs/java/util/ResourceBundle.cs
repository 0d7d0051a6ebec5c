// Stand-in for J#'s java.util.ResourceBundle: keyed strings of one locale, with a parent bundle to fall back on.
namespace java.util
{
    public abstract class ResourceBundle
    {
        protected ResourceBundle parent;

        protected ResourceBundle() { }

        protected abstract object handleGetObject(string key);

        public abstract Enumeration getKeys();

        protected virtual void setParent(ResourceBundle parent)
        {
            this.parent = parent;
        }

        public object getObject(string key)
        {
            if (key == null)
                throw new java.lang.NullPointerException();
            for (ResourceBundle bundle = this; bundle != null; bundle = bundle.parent)
            {
                object value = bundle.handleGetObject(key);
                if (value != null)
                    return value;
            }
            string name = GetType().FullName;
            throw new MissingResourceException("Can't find resource for bundle " + name + ", key " + key, name, key);
        }

        public string getString(string key) => (string)getObject(key);
    }
}
