// Stand-in for J#'s java.util.MissingResourceException, thrown by ResourceBundle.getString.
namespace java.util
{
    public class MissingResourceException : java.lang.RuntimeException
    {
        public MissingResourceException(string s, string className, string key) : base(s) { }
    }
}
