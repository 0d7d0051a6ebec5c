// Stand-in for J#'s java.util.MissingResourceException, thrown by ResourceBundle.getString.
namespace java.util
{
    public class MissingResourceException : java.lang.RuntimeException
    {
        private readonly string className;
        private readonly string key;

        public MissingResourceException(string s, string className, string key) : base(s)
        {
            this.className = className;
            this.key = key;
        }

        public virtual string getClassName() => className;

        public virtual string getKey() => key;
    }
}
